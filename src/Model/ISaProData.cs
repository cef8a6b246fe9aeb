/*
 * Exposes the current skatteyder data as a single read-only property.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISaProData
    {
        ISkatteyderData SkatteyderData { get; }
    }
}
