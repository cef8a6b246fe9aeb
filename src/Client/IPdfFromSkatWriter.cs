/*
 * Contract for saving an IPdfData instance, with a read-only FilePath string alongside.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
	internal interface IPdfFromSkatWriter
	{
		string FilePath { get; }

		void Save(IPdfData pdfData);
	}
}
