/*
 * Sets process-wide HTTPS behaviour once and builds a custom binding through the shared factory.
 */
using System.Net;
using System.Net.Security;
using System.ServiceModel.Channels;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SkatClient
    {
        /// <summary>
        /// Runs once before the first use of the class, such as a call to CreateCustomBinding.
        /// </summary>
        static SkatClient()
        {
            // Applies to every connection in the process: a server certificate is accepted only
            // with no SSL policy errors, and TLS 1.2 is the only protocol allowed.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        internal static CustomBinding CreateCustomBinding()
        {
            return CommonFactory.CreateCustomBinding(4194304);
        }
    }
}
