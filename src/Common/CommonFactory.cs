using System.ServiceModel.Channels;
using System.Text;

namespace Dk.Zentevia.Tax.Common
{
    public static class CommonFactory
    {
        /// <summary>
        /// SOAP 1.1 text over HTTPS with a client certificate (transport security only); the size caps
        /// the received message, the buffer and the reader quotas.
        /// </summary>
        public static CustomBinding CreateCustomBinding(int maxMessageSize)
        {
            var encoding = new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8);
            encoding.ReaderQuotas.MaxStringContentLength = maxMessageSize;
            encoding.ReaderQuotas.MaxArrayLength = maxMessageSize;
            var transport = new HttpsTransportBindingElement
            {
                RequireClientCertificate = true,
                MaxReceivedMessageSize = maxMessageSize,
                MaxBufferSize = maxMessageSize
            };
            return new CustomBinding(encoding, transport);
        }
    }
}
