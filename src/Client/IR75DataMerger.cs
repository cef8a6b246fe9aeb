/*
 * Applies one R75 response to the skatteyder data through UpdateSkatteyderdata.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75DataMerger
    {
        void UpdateSkatteyderdata(IR75ResponseData responseData);
    }
}
