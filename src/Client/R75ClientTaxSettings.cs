/*
 * Selects the R75 tax settings from the command line. A production argument of "true" chooses
 * production settings through TaxSettings.ForR75, and any other value chooses the non-production
 * ones. Each property forwards to the chosen settings.
 */
using System.ServiceModel;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75ClientTaxSettings : IR75ClientTaxSettings, ITaxSettings
    {
        private readonly ITaxSettings _taxSettingsImplementation;

        public R75ClientTaxSettings(ICommandlineArgs args)
        {
            // The comparison is exact and case-sensitive, so "True" or a missing value selects
            // non-production.
            bool production = args["production"] == "true";
            _taxSettingsImplementation = TaxSettings.ForR75(production);
        }

        public string SkatteministerietOioGateway => _taxSettingsImplementation.SkatteministerietOioGateway;
        public string CertificateAsBase64EncodedString => _taxSettingsImplementation.CertificateAsBase64EncodedString;
        public EndpointAddress EndpointAddress => _taxSettingsImplementation.EndpointAddress;
        public string ServiceSerial => _taxSettingsImplementation.ServiceSerial;
    }
}
