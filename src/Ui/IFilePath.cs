/*
 * Contract for an object exposing a read-only FilePath string.
 */
namespace Dk.Zentevia.Tax.SAPro.Ui
{
	internal interface IFilePath
	{
		string FilePath { get; }
	}
}
