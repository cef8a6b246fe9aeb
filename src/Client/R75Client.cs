/*
 * Fetches R75 control data for the customer's CPR number and year from the
 * PersonKontrolOplysningHent service and returns it wrapped in an IR75ResponseData. HentR75 gets a
 * client adapter and a response object from IR75Factory, builds the request with
 * CreatePersonKontrolOplysningHentRequest, logs it, calls the service and closes the adapter in a
 * finally block. Exceptions from the call are caught and become error messages on the response
 * object, and a reply that carries SvarStruktur entries is recorded as an error too, so callers
 * check the returned object rather than catch.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75Client : IR75Client
    {
        internal const string DanskeIndkomsterOgFradragIdentifikator = "20";
        internal const string EjendomvaerdiskatIdentifikator = "63";
        internal const string UdenlandskEjendomGruppeIdentifikator = "21";
        internal const string R75KvalifikatorKode = "R75";
        internal const string PeriodeloebenummerKvalifikatorKode = "PLB";
        internal const string EjendomNummerKvalifikatorKode = "ERN";
        internal const string UidKvalifikatorKode = "UID";
        internal const string RubrikNummerKvalifikatorKode = "HFS";
        internal const string SidsteAarBeloebKvalifikatorKode = "SIB";
        internal const string OplystBeloebTilSkatKvalifikatorKode = "SAB";
        internal const string KonteretBeloebKvalifikatorkode = "KTB";
        internal const string SelvAngivelseFeltNummerIdentifikator = "SFE";
        internal const string UdenlandskIndkomstKvalifikatorKode = "UDI";

        internal const string EjendomMainSekvensIndex = "2100050";
        internal const string EjendomIndex = "2100550";
        internal const string DatoVedrR75RegistreringIndex = "2101000";

        /// <summary>
        /// Asked for a fresh client adapter and response object at the start of every HentR75 call.
        /// </summary>
        private readonly IR75Factory _r75Factory;
        /// <summary>
        /// Read on every HentR75 call for the CPR and year that go into the request.
        /// </summary>
        private readonly ISkatKundeModel _skatKundeModel;
        private readonly ILog _log;

        /// <summary>
        /// Each dependency is null-checked here, so a missing one fails at construction rather than
        /// inside HentR75.
        /// </summary>
        public R75Client(
            ILog log,
            IR75Factory r75Factory,
            ISkatKundeModel skatKundeModel)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _r75Factory = r75Factory ?? throw new ArgumentNullException(nameof(r75Factory));
            _skatKundeModel = skatKundeModel ?? throw new ArgumentNullException(nameof(skatKundeModel));
        }

        /// <summary>
        /// Failures of the service call do not propagate: faults, security errors and other
        /// exceptions become error messages on the returned object, and reply errors are appended
        /// the same way.
        /// </summary>
        public IR75ResponseData HentR75(string cvrSe)
        {
            // Declared before the try so the code after it can tell whether the service answered;
            // it stays null when the call itself throws.
            PersonKontrolOplysningHent_OType response = null;
            var clientAdapter = _r75Factory.CreateClientAdapter();
            var responseData = _r75Factory.CreateResponseData();

            _log.Info("HentR75 (R75Client.cs)");

            var err = "";
            var cpr = _skatKundeModel.Cpr;
            var year = _skatKundeModel.Aar;
            var request = CreatePersonKontrolOplysningHentRequest(cpr, year);

            // A null, empty or whitespace cvrSe leaves VirksomhedSENummerIdentifikator unset, so
            // cvrSe = " " sends no SE number, while any other value is assigned as given.
            if (!string.IsNullOrWhiteSpace(cvrSe))
                request.VirksomhedSENummerIdentifikator = cvrSe;

            // LogRequestInfo catches its own exceptions, so a logging problem cannot stop the
            // service call.
            LogRequestInfo(request);

            try
            {
                response = clientAdapter.GetPersonKontrolOplysningHent(request);
                // SetResponse runs inside the try, so an exception from it is caught like a
                // service failure, but by then response is already non-null.
                responseData.SetResponse(response);
            }
            catch (FaultException e)
            {
                LogFaultException(cpr, e);
                // Non-null here only when the service returned and SetResponse then threw; in that
                // case the reply's SvarStruktur is reported instead of the fault message.
                if (response != null)
                {
                    _log.Error($"SvarStruktur: {response.HovedOplysningerSvar.SvarStruktur}");
                    err = $"FaultException: {response.HovedOplysningerSvar.SvarStruktur}";
                    responseData.AppendErrorMessage(err);
                }
                else
                {
                    _log.Error($"Hent R75 fejlede med følgende fejl: " + e.Message);
                    err = "HentR75 fejlede med følgende fejl: " + e.Message;
                    responseData.AppendErrorMessage(err);
                }
            }
            catch (System.ServiceModel.Security.MessageSecurityException ex)
            {
                // Kept apart from the general catch only to give the message its own prefix; both
                // append one error and fall through.
                _log.Error("HentR75, MessageSecurityException: " + ex.Message);
                err = "HentR75 MessageSecurityException: " + ex.Message;
                responseData.AppendErrorMessage(err);
            }
            catch (Exception ex)
            {
                _log.Error("HentR75, Exception: " + ex.Message);
                err = "HentR75 Exception: " + ex.Message;
                responseData.AppendErrorMessage(err);
            }
            finally
            {
                // Runs after success and after every caught exception, so the adapter is closed
                // once per call.
                clientAdapter.Close();
            }

            // Reached when the call threw before response was assigned; responseData then holds
            // the caught message followed by this one, e.g. "HentR75 Exception: …" and then "No
            // response from R75".
            if (response == null)
            {
                err = "No response from R75";
                responseData.AppendErrorMessage(err);
                return responseData;
            }

            // Any SvarStruktur entry counts as an error; with a count of 2, both entries are
            // logged but only the first entry's identifier and text are appended.
            var svarCount = response.HovedOplysningerSvar.SvarStruktur.Count();
            _log.Info("HentR75, respons SvarStruktur.Count: " + svarCount);
            var error = false;
            if (svarCount > 0)
            {
                error = true;
                // Cast expects every entry to be a FejlStrukturType; any other type throws
                // InvalidCastException, which propagates because this code is outside the try.
                foreach (FejlStrukturType item in response.HovedOplysningerSvar.SvarStruktur.Cast<FejlStrukturType>())
                {
                    _log.Error("HentR75, respons FejlIdentifikator: " + item.FejlIdentifikator + ": " + item.FejlTekst);
                }

                var firstFejl = (FejlStrukturType)response.HovedOplysningerSvar.SvarStruktur[0];
                err = $"{firstFejl.FejlIdentifikator} {firstFejl.FejlTekst}";
                responseData.AppendErrorMessage(err);
            }

            // Both returns hand back the same responseData; the error path only skips the closing
            // log line, so callers see the failure through the appended messages.
            if (error)
                return responseData;

            _log.Info("HentR75 (END)");
            return responseData;
        }

        /// <summary>
        /// Logs the CPR, then the fault's Code, Message and Reason, each on its own line.
        /// </summary>
        private void LogFaultException(string cpr, FaultException e)
        {
            _log.Error("HentR75 FaultException cpr: " + cpr);

            _log.Error("SOAPFault->");
            _log.Error($"Code: {e.Code}");
            _log.Error("Message: " + e.Message);
            _log.Error($"Reason: {e.Reason}");
        }

        /// <summary>
        /// Any exception while reading request fields is logged and swallowed, so the request still
        /// reaches the service call.
        /// </summary>
        private void LogRequestInfo(PersonKontrolOplysningHent_IType request)
        {
            try
            {
                _log.Info("getPersonKontrolOplysningHent(request), params:");
                _log.Info("HovedOplysninger.TransaktionIdentifikator: " +
                          request.HovedOplysninger.TransaktionIdentifikator);
                _log.Info(
                    "HovedOplysninger.TransaktionTid: " + request.HovedOplysninger.TransaktionTid);
                _log.Info("HovedOplysninger.transaktionTidFieldSpecified: " +
                          Convert.ToString(request.HovedOplysninger.TransaktionTidSpecified));
                _log.Info("PersonAar.PersonCivilRegistrationIdentifier: " +
                          request.PersonAar.PersonCivilRegistrationIdentifier);
                _log.Info("PersonAar.AarIdentifikator: " + request.PersonAar.AarIdentifikator);
                _log.Info("PersonAar.VirksomhedSENummerIdentifikator: " +
                          request.VirksomhedSENummerIdentifikator);
            }
            catch (Exception e)
            {
                _log.Error("Error in request");
                _log.Error(e);
            }
        }

        /// <summary>
        /// Depends on no instance state; each call gets a new GUID as its transaction id and the
        /// current UTC time, and the SE number is left for HentR75 to set.
        /// </summary>
        internal static PersonKontrolOplysningHent_IType CreatePersonKontrolOplysningHentRequest(string cpr,
            string aar)
        {
            // Under the XmlSerializer Specified convention, TransaktionTid is written only when
            // TransaktionTidSpecified is true.
            var hovedOplysningerType = new HovedOplysningerType
            {
                TransaktionIdentifikator = Guid.NewGuid().ToString(),
                TransaktionTid = DateTime.UtcNow,
                TransaktionTidSpecified = true
            };
            var iTypePersonAar =
                new PersonKontrolOplysningHent_ITypePersonAar
                { PersonCivilRegistrationIdentifier = cpr, AarIdentifikator = aar };
            var request = new PersonKontrolOplysningHent_IType { HovedOplysninger = hovedOplysningerType, PersonAar = iTypePersonAar };
            return request;
        }
    }


}
