/*
 * Sends a personal tax return request to the SKAT PersonSelvangivelseOpret web service over WCF
 * and saves the returned annual statement as a PDF. The constructor builds the client with a
 * client certificate and a named endpoint behaviour. CreateSelvangivelse then builds the request
 * and sets the per-run log folder. Indberet writes that request to disk, sends it, closes the
 * client and reads the response. Service errors and warnings are collected into ResultMsg and set
 * the public Error flag, and the PDF path ends up in Pdf. CreateSelvangivelse has to run before
 * Indberet, because Indberet uses the request and log folder it sets.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Linq;
using log4net;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Xml;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SaProClient
    {
        /// <summary>
        /// Heading added once in front of the service's messages in ResultMsg, before the first
        /// error or warning line.
        /// </summary>
        private const string StrErrorFraSkat = "Nedenstående besked er sendt fra SKAT.\n\n";
        private readonly PersonSelvangivelseOpretServicePortTypeClient _client;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly ICertificateAdapter _certificateAdapter;
        private readonly ISelvangivelseFactory _selvangivelseFactory;
        private readonly IFileSystem _fileSystem;
        private readonly ISimpleXmlDeserializer _deserializer;
        private readonly ISimpleXmlSerializer _serializer;
        private readonly ITaxSettings _settings;

        /// <summary>
        /// Built by CreateSelvangivelse and sent by Indberet; it stays null until
        /// CreateSelvangivelse has run.
        /// </summary>
        private PersonSelvangivelseOpret_IType _request;
        /// <summary>
        /// Set true on any service error, service warning or caught fault; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool Error;
        /// <summary>
        /// Full path of the saved PDF, or empty when no PDF was written or saving it failed.
        /// </summary>
        public string Pdf = "";
        /// <summary>
        /// User-facing text built by Indberet, which clears it at the start.
        /// </summary>
        public string ResultMsg = "";

        public SaProClient(ISaProClientTaxSettings taxSettings, ISettingsAdapter settingsAdapter, ICertificateAdapter certificateAdapter, ISelvangivelseFactory selvangivelseFactory, IFileSystem fileSystem, ISimpleXmlDeserializer deserializer, ISimpleXmlSerializer serializer)
        {
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _certificateAdapter = certificateAdapter ?? throw new ArgumentNullException(nameof(certificateAdapter));
            _selvangivelseFactory = selvangivelseFactory ?? throw new ArgumentNullException(nameof(selvangivelseFactory));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _deserializer = deserializer ?? throw new ArgumentNullException(nameof(deserializer));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _settings = taxSettings ?? throw new ArgumentNullException(nameof(taxSettings));

            Log.Info($"SAProClient.SAProClient (gateway: {taxSettings.SkatteministerietOioGateway})");
            
            // ReSharper disable once UseObjectOrCollectionInitializer
            _client = new PersonSelvangivelseOpretServicePortTypeClient(SkatClient.CreateCustomBinding(), _settings.EndpointAddress);

            // The credentials object must exist before the certificate can be attached, so a null
            // stops construction here instead of failing later.
            if (_client.ClientCredentials == null)
            {
                throw new InvalidOperationException("_client.ClientCredentials == null");
            }
            // The certificate chosen through the certificate adapter is used as the client
            // certificate for every call on this client.
            _client.ClientCredentials.ClientCertificate.Certificate = certificateAdapter.ChosenCertificate;
            _client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;

            INamedEndpointBehavior endpointBehavior = new MyEndpointBehavior();
            endpointBehavior.LogName = "PersonSelvangivelseOpret";
            _client.Endpoint.Behaviors.Add(endpointBehavior);
        }

        /// <summary>
        /// Indberet calls this right before sending, so the service certificate built from the
        /// settings is in place for the request.
        /// </summary>
        public void SetServiceCertificate()
        {
            _client.ClientCredentials.ServiceCertificate.DefaultCertificate = Certificates.BuildServiceCertificate(_settings);
        }

        /// <summary>
        /// Only the CPR is read from the model; the request itself comes from the factory using
        /// cvrse. The log folder has the shape logPath\&lt;cpr&gt;\&lt;FromApp&gt;\&lt;appStarted
        /// as yyyyMMdd-HHmmss&gt;, which gives each app run its own folder per person.
        /// </summary>
        public void CreateSelvangivelse(ISkatKundeModel model, string cvrse, DateTime appStarted, string logPath)
        {
            var cpr = model.Cpr;

            Log.Info($"CreateSelvangivelse (SAProClient.cs)");
            var saproLogPath = logPath + @"\" + cpr + @"\" + _settingsAdapter.FromApp + @"\" + appStarted.ToString("yyyyMMdd-HHmmss");
            // Stored on the settings adapter so that SerializeRequestToDisk and the empty-path
            // fallback in Indberet both read the same folder.
            _settingsAdapter.WebServiceLogDir = saproLogPath;          
            Log.Info($"WebServiceLogDir: {saproLogPath}");

            _request = _selvangivelseFactory.CreatePersonSelvangivelseOpretIType(cvrse);
        }

        /// <summary>
        /// Writes the current request as XML to
        /// &lt;WebServiceLogDir&gt;\PersonSelvangivelseOpret_requesttoload.xml, creating the folder
        /// first. It relies on CreateSelvangivelse having set both the folder and the request.
        /// </summary>
        internal void SerializeRequestToDisk()
        {
            const string webservice = "PersonSelvangivelseOpret";
            var webServiceLogDir = _settingsAdapter.WebServiceLogDir;
            _fileSystem.CreateDirectory(webServiceLogDir);
            var loadPath = webServiceLogDir + @"\" + webservice + "_requesttoload.xml";
            var output = _serializer.SerializeAsXmlAssumingBom(_request);
            _fileSystem.WriteAllText(loadPath, output);
        }

        public void Indberet(ISaProParamObject saProParamObject)
        {
            var path = saProParamObject.PdfPath;
            PersonSelvangivelseOpret_OType response = null;
            Log.Info($"SAProClient.Indberet(path: {path})");
            // Only an exact empty string falls back to the log folder; a null PdfPath is kept as
            // it is and passed on to WritePdf.
            if (path == "")
            {
                path = _settingsAdapter.WebServiceLogDir;
                Log.Info($"Path sat til: {path})");
            }

            ResultMsg = "";
            try
            {
                // The request is saved before sending, so a copy exists on disk even when the call
                // fails.
                SerializeRequestToDisk();

                SetServiceCertificate();
                response = _client.getPersonSelvangivelseOpret(_request);
                // A closed WCF client cannot send again, so one instance serves a single
                // submission.
                _client.Close();

                // A null response ends the method with ResultMsg still empty and Error unchanged.
                if (response == null)
                {
                    Log.Error("no response on request to Skat");
                    return;
                }

                // error         
                if (response.HovedOplysningerSvar != null)
                {
                    // error
                    var svarstrukturList = response.HovedOplysningerSvar.SvarStruktur;
                    if (svarstrukturList != null)
                    {
                        // The heading is added only when the list has entries, and only once.
                        if (svarstrukturList.Count() > 0)
                        {
                            ResultMsg = ResultMsg + StrErrorFraSkat;
                        }
                        foreach (var o in svarstrukturList)
                        {

                            // Each entry is checked on its own for the error type and the warning
                            // type, and both set Error. Errors go to the error log with
                            // HTML-decoded text; warnings go to the warning log with their text as
                            // received.
                            if (o is FejlStrukturType)
                            {
                                Error = true;
                                var e = (FejlStrukturType)o;
                                var msgTmp = string.Format("Fejl: {0} - {1}\n", e.FejlIdentifikator, WebUtility.HtmlDecode(e.FejlTekst));
                               
                                Mess.DebugShow(msgTmp);
                                Log.Error(msgTmp);
                                ResultMsg = ResultMsg + msgTmp + Environment.NewLine;
                            }
                            var a = o as AdvisStrukturType;
                            if (a != null)
                            {
                                Error = true;
                                var msgTmp = "Advarsel: " + a.AdvisIdentifikator + " - " + a.AdvisTekst + "\n";

                                Mess.DebugShow(msgTmp);
                                Log.Warn(msgTmp);
                                ResultMsg = ResultMsg + msgTmp + Environment.NewLine;
                            }
                        }
                    }
                }

                // These identification details are only logged; they change neither Error nor
                // ResultMsg.
                if (response.FejlIdentifikation != null)
                {
                    Log.Error($"SAProClient.Indberet, FejlIdentifikation: " + response.FejlIdentifikation);
                }

                if (response.FejlIdentifikation?.PersonCivilRegistrationIdentifier != null)
                {
                    Log.Error($"SAProClient.Indberet, PersonCivilRegistrationIdentifier: " + response.FejlIdentifikation.PersonCivilRegistrationIdentifier);
                }

                // From here on, a missing statement list, statement or file content ends the
                // method quietly. No PDF is written, and any service messages already in ResultMsg
                // are kept.
                if (response.AarsopgoerelseListe == null)
                {
                    Log.Warn("sapro.Client.response.AarsopgoerelseListe = null");
                    return;
                }

                // Only the first statement in the list is used.
                var aarsopgoerelse = response.AarsopgoerelseListe.FirstOrDefault();
                if (aarsopgoerelse == null)
                {
                    return;
                }
                var d = aarsopgoerelse.OpgoerelseFilIndholdData;
                if (d == null)    
                {
                    return;
                }

                // The authorisation expiry from the statement is handed back to the caller through
                // the parameter object.
                saProParamObject.IndberetterautorisationUdloebDato = aarsopgoerelse.IndberetterautorisationUdloebDato;
                // The file name uses the CPR from the request; TransaktionTid is passed only so
                // WritePdf can log it.
                Pdf = WritePdf(_request.Angiver.PersonCivilRegistrationIdentifier, _request.HovedOplysninger.TransaktionTid, d, path);
                // With no service messages and a saved file, ResultMsg becomes the sentence naming
                // the created PDF path, then a newline, then the expiry date formatted yyyy-MM-dd.
                // If saving failed, WritePdf returned an empty string and the first sentence says
                // instead that the PDF could not be saved.
                ResultMsg = string.Format("{0}{1}{2}Autorisation til indberetning udløber (år-måned-dato) : {3:yyyy-MM-dd}", ResultMsg, Pdf == "" ? "Pdf med årsopgørelsen kunne ikke gemmes (se logfilen)." : $"Pdf med årsopgørelsen er nu dannet ({Pdf}).", Environment.NewLine, saProParamObject.IndberetterautorisationUdloebDato);
            }
            catch (FaultException e)
            {
                // A SOAP fault is added to ResultMsg under the SKAT heading and is logged field by
                // field through PrintFaultException.
                Log.Error($"Indberet, FaultException: {e}");
                Error = true;
                ResultMsg = ResultMsg + "Der opstod en fejl i indberetningen. Nedenstående besked er sendt fra SKAT.\n\nFejl: " + e.Message + Environment.NewLine + Environment.NewLine;
                Log.Error("Der er problemer med at PersonSelvangivelseOpret_OType.Indberet (FaultException).  Error: " + e.Message);
                PrintFaultException(e);
                if (response != null)
                {
                    ResultMsg = ResultMsg + "Response: " + response.HovedOplysningerSvar.SvarStruktur?.ToString();
                    Mess.DebugShow(response.HovedOplysningerSvar.SvarStruktur.ToString());
                    Log.Error("response != null");
                    Log.Error(response.HovedOplysningerSvar.SvarStruktur.ToString());
                }
            }
            catch (MessageSecurityException e)
            {
                // A security failure sets Error and logs any inner fault, but adds no text to
                // ResultMsg.
                Log.Error($"Indberet, MessageSecurityException: {e}");
                Error = true;
                var faultException = e.InnerException as FaultException;
                if (faultException != null)
                {
                    PrintFaultException(faultException);
                }
            }
        }

        /// <summary>
        /// Logs the fault's code, message and reason as separate error lines.
        /// </summary>
        private static void PrintFaultException(FaultException e)
        {
            Log.Error("Indberet, printFaultException SOAPFault->");
            Log.Error($"Indberet, printFaultException Code: {e.Code}");
            Log.Error("Indberet, printFaultException Message: " + e.Message);
            Log.Error($"Indberet, printFaultException Reason: {e.Reason}");
        }

        /// <summary>
        /// Saves data as &lt;path&gt;\Aarsopgoerelse_&lt;cpr&gt;_&lt;yyyyMMddHHmmss&gt;.pdf stamped
        /// with the current local time, creating the folder first. Any exception while saving is
        /// logged and makes the return value an empty string, which Indberet reads as failure.
        /// </summary>
        private string WritePdf(string cpr, DateTime time, byte[] data, string path)
        {
            Log.Info("SAProClient.WritePdf (cpr: " + cpr + ", path: " + path + ")");
            Log.Info($"request.HovedOplysninger.TransaktionTid: {time}");

            // The stamp has one-second resolution, so two saves for the same CPR within the same
            // second get the same file name.
            var now = DateTime.Now.ToString("yyyyMMddHHmmss");
            var filepath = path + @"\Aarsopgoerelse_" + cpr + "_" + now + ".pdf";
            try
            {
                var directoryName = Path.GetDirectoryName(filepath);
                _fileSystem.CreateDirectory(directoryName);
                _fileSystem.WriteAllBytes(filepath, data);
            }
            catch (Exception e)
            {
                var msg = $"Unable to save pdf file: {filepath}\nException: {e}";
                filepath = "";
                Log.Error("SAProClient.WritePdf, Exception: " + msg);
            }
            return filepath;
        }

        /// <summary>
        /// Logger named after this class, shared by every instance and by the static
        /// PrintFaultException.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
