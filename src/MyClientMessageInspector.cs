/*
 * Client-side WCF message inspector. It hands every outgoing request and every incoming reply to
 * an IMessagePersister and exposes the persister's LogName as its own.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    internal class MyClientMessageInspector : INamedClientMessageInspector, IClientMessageInspector
    {
        readonly IMessagePersister _messagePersister;

        public MyClientMessageInspector(IMessagePersister messagePersister)
        {
            _messagePersister = messagePersister;
        }

        public string LogName
        {
            get { return _messagePersister.LogName; }
            set { _messagePersister.LogName = value; }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            _messagePersister.SaveRequest(request);
            // No correlation state is needed, so null is returned; WCF passes it back to
            // AfterReceiveReply, which ignores it.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            _messagePersister.SaveReply(reply);
        }
    }
}
