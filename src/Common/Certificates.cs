/*
 * Turns the certificate text from the settings into an X509 certificate by decoding it from
 * Base64; text that is not valid Base64 throws.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Dk.Zentevia.Tax.Common
{
    public static class Certificates
    {
        public static X509Certificate2 BuildServiceCertificate(ITaxSettings settings)
        {
            return new X509Certificate2(Convert.FromBase64String(settings.CertificateAsBase64EncodedString));
        }
    }
}
