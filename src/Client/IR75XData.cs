/*
 * Exposes three read-only strings: a raw mapping document and two type values.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75XData
    {
        string RawMappingXDocument { get; }
        string VaerdipapirType { get; }
        string SelvangivelseType { get; }
    }
}
