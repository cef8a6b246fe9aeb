/*
 * Builds the settings of the two tax services from the appSettings of this assembly's config file,
 * with the bool choosing the Production or Test keys. Each call opens the configuration again, so
 * edits to the file are seen at the next call. The returned object is a read-only snapshot.
 */
using System.Configuration;
using System.ServiceModel;

namespace Dk.Zentevia.Tax.Common
{
    public interface ITaxSettings
    {
        string SkatteministerietOioGateway { get; }
        string CertificateAsBase64EncodedString { get; }
        EndpointAddress EndpointAddress { get; }
        string ServiceSerial { get; }
    }

    /// <summary>
    /// Reads the appSettings "&lt;service&gt;.&lt;Production|Test&gt;.&lt;name&gt;" of the program's own config file on each call.
    /// </summary>
    public static class TaxSettings
    {
        public static ITaxSettings ForSaPro(bool production) => For("PersonSelvangivelseOpret", production);

        public static ITaxSettings ForR75(bool production) => For("PersonKontrolOplysningHent", production);

        private static ITaxSettings For(string service, bool production)
        {
            var settings = ConfigurationManager.OpenExeConfiguration(typeof(TaxSettings).Assembly.Location).AppSettings.Settings;
            // Example: ForR75(false) reads "PersonKontrolOplysningHent.Test.Gateway"; a missing
            // key gives null, not an exception.
            string Get(string name) => settings[service + (production ? ".Production." : ".Test.") + name]?.Value;
            // EndpointAddress is built at once, so a missing or malformed EndpointAddress value
            // throws here, while the other missing values simply stay null.
            return new Settings(Get("Gateway"), Get("Certificate"), new EndpointAddress(Get("EndpointAddress")), Get("ServiceSerial"));
        }

        private class Settings : ITaxSettings
        {
            public Settings(string gateway, string certificate, EndpointAddress endpointAddress, string serviceSerial)
            {
                SkatteministerietOioGateway = gateway;
                CertificateAsBase64EncodedString = certificate;
                EndpointAddress = endpointAddress;
                ServiceSerial = serviceSerial;
            }

            public string SkatteministerietOioGateway { get; }
            public string CertificateAsBase64EncodedString { get; }
            public EndpointAddress EndpointAddress { get; }
            public string ServiceSerial { get; }
        }
    }
}
