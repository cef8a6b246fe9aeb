/*
 * Inputs for an R75 fetch: a read-only CvrSe value and a settable LoadFromFile switch.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75TaskArgs
    {
        bool LoadFromFile { get; set; }
        string CvrSe { get; }
    }
}
