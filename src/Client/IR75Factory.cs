/*
 * R75Client asks it for a client adapter and a response object on each HentR75 call.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75Factory
    {
        IR75ClientAdapter CreateClientAdapter();
        IR75ResponseData CreateResponseData();
    }
}
