/*
 * Declares the factory that creates named endpoint behaviors and named client message inspectors.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IEndPointFactory
    {
        INamedEndpointBehavior CreateEndpointBehavior();
        INamedClientMessageInspector CreateClientMessageInspector();
    }
}
