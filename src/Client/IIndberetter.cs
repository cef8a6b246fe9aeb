/*
 * Turns one IRequestData into an IResponseData in a single synchronous call.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IIndberetter
    {
        IResponseData Indberet(IRequestData requestData);
    }
}
