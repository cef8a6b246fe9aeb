/*
 * Wraps a WCF SOAP client for the PersonKontrolOplysningHent operation behind IR75ClientAdapter.
 * Each request builds a new client through CreateClient from the certificate, settings and app
 * given to the constructor, stores it in a field, and then invokes it. Close closes whichever
 * client was stored last. CreateClient pairs a custom binding with the endpoint from settings,
 * sets process-wide TLS options, attaches the client and service certificates, logs their details,
 * and adds a named endpoint behavior resolved from the app.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75ClientAdapter : IR75ClientAdapter
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly X509Certificate2 _certificate;
        private readonly IR75ClientTaxSettings _settings;
        private readonly ISaProApp _saProApp;
        /// <summary>
        /// This is null until the first request and is replaced on every request, so it always
        /// refers to the latest client.
        /// </summary>
        private PersonKontrolOplysningHentServicePortTypeClient _client;

        public R75ClientAdapter(X509Certificate2 certificate, IR75ClientTaxSettings settings, ISaProApp saProApp)
        {
            _certificate = certificate;
            // Only settings is checked here, because CreateClient reads the endpoint address and
            // service certificate from it.
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _saProApp = saProApp;
        }

        public PersonKontrolOplysningHent_OType GetPersonKontrolOplysningHent(PersonKontrolOplysningHent_IType request)
        {
            return DoGetPersonKontrolOplysningHent(request);
        }

        public void Close()
        {
            // The null-conditional call makes Close a no-op when no request has been made yet.
            _client?.Close();
        }

        PersonKontrolOplysningHent_OType DoGetPersonKontrolOplysningHent(PersonKontrolOplysningHent_IType request)
        {
            // A fresh client is created per call and stored before the call is made, so Close can
            // still reach it if the request throws.
            _client = CreateClient(_certificate, _settings, _saProApp);
            return _client.getPersonKontrolOplysningHent(request);
        }

        internal static PersonKontrolOplysningHentServicePortTypeClient CreateClient(X509Certificate2 certificate, ITaxSettings settings, ISaProApp saProApp)
        {
            var client = new PersonKontrolOplysningHentServicePortTypeClient(SkatClient.CreateCustomBinding(), settings.EndpointAddress);
            // These ServicePointManager settings apply to the whole process and are set again
            // every time a client is created.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            client.ClientCredentials.ClientCertificate.Certificate = certificate;
            // Certificate details are logged only when a client certificate was actually supplied.
            if (client.ClientCredentials.ClientCertificate.Certificate != null)
            {
                Log.Info("R75Client X509Certificate2");
                Log.Info($"Endpoint: {client.Endpoint}");
                Log.Info($"Certifikat.FriendlyName: {client.ClientCredentials.ClientCertificate.Certificate.FriendlyName}");
                Log.Info($"Certifikat.ToString: {client.ClientCredentials.ClientCertificate.Certificate}");
                Log.Info($"Certifikat.SerialNumber: {client.ClientCredentials.ClientCertificate.Certificate.SerialNumber}");
                Log.Info($"Certifikat.PublicKey: {client.ClientCredentials.ClientCertificate.Certificate.PublicKey}");
                Log.Info($"Certifikat.GetExpirationDateString: {client.ClientCredentials.ClientCertificate.Certificate.GetExpirationDateString()}");
            }

            client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            client.ClientCredentials.ServiceCertificate.DefaultCertificate = Certificates.BuildServiceCertificate(settings);
            // Because BuildServiceCertificate's result is null-checked, a missing service
            // certificate simply skips this logging.
            if (client.ClientCredentials.ServiceCertificate.DefaultCertificate != null)
            {
                Log.Info($"DefaultCertifikat.FriendlyName: {client.ClientCredentials.ServiceCertificate.DefaultCertificate.FriendlyName}");
                Log.Info($"DefaultCertifikat.ToString: {client.ClientCredentials.ServiceCertificate.DefaultCertificate}");
                Log.Info($"DefaultCertifikat.SerialNumber: {client.ClientCredentials.ServiceCertificate.DefaultCertificate.SerialNumber}");
                Log.Info($"DefaultCertifikat.PublicKey: {client.ClientCredentials.ServiceCertificate.DefaultCertificate.PublicKey}");
                Log.Info($"DefaultCertifikat.GetExpirationDateString: {client.ClientCredentials.ServiceCertificate.DefaultCertificate.GetExpirationDateString()}");
            }

            // LogName is set before the behavior is added, so the instance attached to this
            // endpoint carries the operation's name.
            var logging = saProApp.GetInstance<INamedEndpointBehavior>();
            logging.LogName = "PersonKontrolOplysningHent";
            client.Endpoint.Behaviors.Add(logging);

            return client;
        }
    }
}
