/*
 * Saves outgoing request and incoming reply messages under a settable LogName.
 */
using System.ServiceModel.Channels;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IMessagePersister
    {
        string LogName { get; set; }
        void SaveRequest(Message request);

        void SaveReply(Message reply);
    }
}
