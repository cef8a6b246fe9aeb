/*
 * Chooses the SAPro tax settings once at construction, production or not, and forwards each
 * property to that TaxSettings instance.
 */
using System.ServiceModel;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SaProClientTaxSettings : ISaProClientTaxSettings, ITaxSettings
    {
        private readonly ITaxSettings _taxSettingsImplementation;

        public SaProClientTaxSettings(ICommandlineArgs args)
        {
            // Only the exact lowercase text "true" selects production; any other value, such as
            // "True", gives the non-production settings.
            var isProduction = args["production"] == "true";
            _taxSettingsImplementation = TaxSettings.ForSaPro(isProduction);
        }

        public string SkatteministerietOioGateway => _taxSettingsImplementation.SkatteministerietOioGateway;
        public string CertificateAsBase64EncodedString => _taxSettingsImplementation.CertificateAsBase64EncodedString;
        public EndpointAddress EndpointAddress => _taxSettingsImplementation.EndpointAddress;
        public string ServiceSerial => _taxSettingsImplementation.ServiceSerial;
    }
}
