/*
 * Picks an X509 certificate, either interactively or by thumbprint, exposes it as
 * ChosenCertificate and can clear the choice.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ICertificateAdapter
    {
        X509Certificate2 ChosenCertificate { get; }

        void ChooseCertificateOrShutDown();

        void ChooseCertificate(string thumbPrint);
        void Clear();
    }
}
