/*
 * Supplies the taxpayer folder, the field-data and jump file paths, and maps any other file name
 * to a path.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IPathBuilder
    {
        string TaxPayerFolderPath { get; }
        string FeltDataFilePath { get; }

        string JumpToFeltFilePath { get; }
        string ResolveFilePathFor(string fileName);
    }
}
