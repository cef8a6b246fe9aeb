/*
 * Builds the configured WCF client for the personal tax return service. The builder sets the
 * custom binding from SkatClient, the endpoint from the tax settings, the client certificate from
 * the certificate adapter and a service certificate built from the settings. It then attaches a
 * named endpoint behavior resolved from the application container. CreateClient passes the stored
 * dependencies to a static builder, which can also be called directly with other dependencies.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Security;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class OpretServicePortTypeClientFactory : IOpretServicePortTypeClientFactory
    {
        private readonly ICertificateAdapter _certificateAdapter;
        private readonly ISaProClientTaxSettings _taxSettings;
        private readonly ISaProApp _saProApp;

        public OpretServicePortTypeClientFactory(ICertificateAdapter certificateAdapter, ISaProClientTaxSettings taxSettings, ISaProApp saProApp)
        {
            _certificateAdapter = certificateAdapter ?? throw new ArgumentNullException(nameof(certificateAdapter));
            _taxSettings = taxSettings ?? throw new ArgumentNullException(nameof(taxSettings));
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
        }

        public PersonSelvangivelseOpretServicePortTypeClient CreateClient()
        {
            return CreatePersonSelvangivelseOpretServicePortTypeClient(_certificateAdapter,  _saProApp, _taxSettings);
        }

        /// <summary>
        /// Taking the general ITaxSettings type lets any settings implementation supply the
        /// endpoint and service certificate.
        /// </summary>
        internal static PersonSelvangivelseOpretServicePortTypeClient CreatePersonSelvangivelseOpretServicePortTypeClient(ICertificateAdapter certificateAdapter,
            ISaProApp saProApp, ITaxSettings taxSettings)
        {
            var client = new PersonSelvangivelseOpretServicePortTypeClient(SkatClient.CreateCustomBinding(), taxSettings.EndpointAddress);

            // The credential properties below are set through ClientCredentials, so a null value
            // here stops construction with InvalidOperationException.
            if (client.ClientCredentials == null)
            {
                throw new InvalidOperationException("_client.ClientCredentials == null");
            }

            client.ClientCredentials.ClientCertificate.Certificate = certificateAdapter.ChosenCertificate;
            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode =
                X509CertificateValidationMode.None;
            // The service's certificate comes from the settings through
            // Certificates.BuildServiceCertificate rather than from the service itself.
            client.ClientCredentials.ServiceCertificate.DefaultCertificate =
                Certificates.BuildServiceCertificate(taxSettings);

            // LogName is set on the resolved behavior before it is added, so this endpoint's
            // traffic is labelled PersonSelvangivelseOpret.
            INamedEndpointBehavior endpointBehavior = saProApp.GetInstance<INamedEndpointBehavior>();
            endpointBehavior.LogName = "PersonSelvangivelseOpret";
            client.Endpoint.Behaviors.Add(endpointBehavior);
            return client;
        }
    }
}
