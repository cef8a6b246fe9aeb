/*
 * Builds IRequestData from one string, which by its parameter name is either XML or a CVR/SE
 * value.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IRequestDataFactory
    {
        IRequestData CreateRequestData(string xmlOrCvrSe);
    }
}
