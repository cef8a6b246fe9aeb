/*
 * Typed startup parameters on top of IFilePaths, such as Cpr, Aar, Prod, SeNr and the result XML
 * path.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IProgramParams : IFilePaths
    {
        int Person { get; }
        string Cpr { get; }
        int Aar { get; }
        bool Prod { get; }
        string SeNr { get; }
        bool SeNrInCall { get; }
        string ResultatXmlFilePath { get; }
    }
}
