
/*
 * Supplies the path of the general layout file.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IFilePaths
    {
        string GeneralLayoutFilePath { get; }
    }
}
