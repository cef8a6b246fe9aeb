/*
 * Endpoint behaviour that adds one named client message inspector to a WCF client runtime; the
 * dispatch, binding and validation hooks do nothing.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    internal class MyEndpointBehavior : INamedEndpointBehavior, IEndpointBehavior
    {
        readonly INamedClientMessageInspector _clientMessageInspector;

        /// <summary>
        /// Defaults to empty. Set it before the client channel is built, because it is copied into
        /// the inspector only when ApplyClientBehavior runs.
        /// </summary>
        public string LogName { get; set; } = "";

        public MyEndpointBehavior(INamedClientMessageInspector clientMessageInspector)
        {
            _clientMessageInspector = clientMessageInspector;
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Copied before the inspector is added, so the inspector's log name matches this
            // behaviour's.
            _clientMessageInspector.LogName = LogName;
            clientRuntime.MessageInspectors.Add(_clientMessageInspector);
        }
    }
}
