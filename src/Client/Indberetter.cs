/*
 * Sends a personal tax return request to SKAT and turns the answer into an IResponseData of
 * success or error messages. Indberet checks the CPR number, gets a new client adapter, calls the
 * service and closes the client. When the first annual statement carries PDF bytes, WritePdf saves
 * them under the taxpayer folder and a success message is added. Otherwise
 * BuildNoTaxReturnResponseData collects SKAT's errors and warnings. FaultException and
 * MessageSecurityException are logged and turned into error messages, while any other exception
 * propagates to the caller.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Security;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class Indberetter : IIndberetter
    {
        private readonly IFileSystem _fileSystem;
        private readonly IIndberetFactory _indberetFactory;
        private readonly IPathBuilder _pathBuilder;
        /// <summary>
        /// This text is the first error message on every path where no annual statement PDF comes
        /// back.
        /// </summary>
        internal const string NoAnnualTaxReturn = "Der er ikke dannet en årsopgørelse";

        public Indberetter(IIndberetFactory indberetFactory, IFileSystem fileSystem, IPathBuilder pathBuilder)
        {
            _indberetFactory = indberetFactory ?? throw new ArgumentNullException(nameof(indberetFactory));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
        }

        /// <summary>
        /// Problems reported by SKAT come back as messages on the returned object rather than as
        /// exceptions. This covers a missing CPR, an empty response, a missing PDF and the two
        /// caught exception types.
        /// </summary>
        public IResponseData Indberet(IRequestData requestData)
        {
            IPersonSelvangivelseOpretServicePortTypeClientAdapter opretService =
                _indberetFactory.CreateClientAdapter();
            IResponseData responseData = _indberetFactory.CreateResponseData();
            PersonSelvangivelseOpret_IType request = requestData.Request;
            // The null-conditional chain sends a missing request or Angiver to the missing-CPR
            // error instead of a NullReferenceException.
            string cpr = request?.Angiver?.PersonCivilRegistrationIdentifier;

            if (string.IsNullOrWhiteSpace(cpr))
            {
                responseData.AppendErrorMessage("Requestdata mangler: angiverPersonCivilRegistrationIdentifier (Cpr-nummer)");
                return responseData;
            }

            // Declared outside the try so the fault handler can report whatever response was
            // received before the failure.
            PersonSelvangivelseOpret_OType response = null;

            try
            {
                // The inner try/finally closes the client even when the call throws, and the
                // exception still reaches the outer catch blocks.
                try
                {
                    response = opretService.GetPersonSelvangivelseOpret(request);
                }
                finally
                {
                    opretService.Close();
                }

                // The response is stored before the null check, so even a null answer is recorded
                // on the result.
                responseData.SetResponse(response);

                if (response == null)
                {
                    Log.Error("Empty response from Skat");
                    responseData.AppendErrorMessage("Empty response from Skat");
                    return responseData;
                }

                // With a null list, ?.Length yields null and the comparison is false, so this case
                // goes to the no-return path.
                if (response.AarsopgoerelseListe?.Length > 0)
                {
                    // Only the first annual statement is used. If its PDF bytes are missing,
                    // control also falls through to the no-return path.
                    byte[] aarsopgoerelseFilIndholdData = response.AarsopgoerelseListe?[0]?.OpgoerelseFilIndholdData;
                    if (aarsopgoerelseFilIndholdData != null)
                    {
                        responseData.IndberetterautorisationUdloebDato = response.AarsopgoerelseListe[0]
                            .IndberetterautorisationUdloebDato;
                        // TransaktionTid is only logged by WritePdf, and the file name uses the
                        // current local time instead.
                        string pdfFilename = WritePdf(cpr, request.HovedOplysninger?.TransaktionTid,
                            aarsopgoerelseFilIndholdData);
                        responseData.PdfFilePath = pdfFilename;
                        // A PDF that could not be saved leaves the answer a success: SKAT has the
                        // return, and the calling program still gets the new ids.
                        string message =
                            (pdfFilename == "" ? "Pdf med årsopgørelsen kunne ikke gemmes (se logfilen)." : $"Pdf med årsopgørelsen er nu dannet ({pdfFilename}).") + Environment.NewLine +
                            $"Autorisation til indberetning udløber (år-måned-dato) : {responseData.IndberetterautorisationUdloebDato:yyyy-MM-dd}";
                        responseData.AppendSuccessMessage(message);
                        return responseData;
                    }
                }

                // Reached when the statement list is empty or its first entry has no PDF data.
                return BuildNoTaxReturnResponseData(responseData, response);
            }
            catch (FaultException faultException)
            {
                Log.Error("Indberet, FaultException: " + faultException);
                responseData.AppendErrorMessage("Der opstod en fejl i indberetningen.");
                responseData.AppendErrorMessage(MessageFromSkatPrefix ?? "");
                responseData.AppendErrorMessage($"Fejl: {faultException.Message}{Environment.NewLine}");
                Log.Error($"Der er problemer med at PersonSelvangivelseOpret_OType.Indberet (FaultException).  Error: {faultException.Message}");
                LogFaultException(faultException);

                // Non-null only if the fault arose after the service call returned. The response's
                // text is then added to the messages.
                if (response != null)
                {
                    Log.Error("response != null");
                    responseData.AppendErrorMessage($"Response: {response}");
                }
            }
            catch (MessageSecurityException messageSecurityException)
            {
                Log.Error($"Indberet, MessageSecurityException: {messageSecurityException}");
                responseData.AppendErrorMessage("Sapro MessageSecurityException");
                // A security failure can wrap a SOAP fault. Its code, message and reason are
                // logged but not added to the response messages.
                var fe = messageSecurityException.InnerException as FaultException;
                if (fe != null)
                {
                    LogFaultException(fe);
                }
            }

            return responseData;
        }

        /// <summary>
        /// The two trailing newlines leave a blank line between this heading and SKAT's own texts.
        /// </summary>
        internal static readonly string MessageFromSkatPrefix = "Nedenstående besked er sendt fra SKAT." +
                                                                Environment.NewLine +
                                                                Environment.NewLine;

        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Needs a non-null response, because HovedOplysningerSvar is read without a null check.
        /// Every item, warnings included, is appended as an error message. The "from SKAT" heading
        /// is added only when SvarStruktur has at least one item.
        /// </summary>
        internal static IResponseData BuildNoTaxReturnResponseData(IResponseData responseData, PersonSelvangivelseOpret_OType response)
        {
            responseData.AppendErrorMessage(NoAnnualTaxReturn);
            object[] svarStruktur = response.HovedOplysningerSvar?.SvarStruktur;
            if (svarStruktur != null)
            {
                if (svarStruktur.Any())
                {
                    responseData.AppendErrorMessage(MessageFromSkatPrefix);
                }

                foreach (object svar in svarStruktur)
                {
                    // An item that is neither a FejlStrukturType nor an AdvisStrukturType is
                    // skipped silently.
                    var fejl = svar as FejlStrukturType;
                    if (fejl != null)
                    {
                        string fejlMessage =
                            "Fejl: " + fejl.FejlIdentifikator + " - " +
                            WebUtility.HtmlDecode(fejl.FejlTekst);
                        Log.Error(fejlMessage);
                        responseData.AppendErrorMessage(fejlMessage);
                    }

                    var advarsel = svar as AdvisStrukturType;
                    if (advarsel != null)
                    {
                        string advarselMessage =
                            "Advarsel: " + advarsel.AdvisIdentifikator + " - " +
                            advarsel.AdvisTekst;
                        Log.Warn(advarselMessage);
                        responseData.AppendErrorMessage(advarselMessage);
                    }
                }
            }

            // The identification object is rendered through its ToString.
            if (response.FejlIdentifikation != null)
            {
                string message =
                    $"SAProClient.Indberet, FejlIdentifikation: {response.FejlIdentifikation}";
                Log.Error(message);
                responseData.AppendErrorMessage(message);
            }

            // The CPR inside the identification is appended as a separate message.
            if (response.FejlIdentifikation?.PersonCivilRegistrationIdentifier != null)
            {
                string message =
                    "SAProClient.Indberet, PersonCivilRegistrationIdentifier: " +
                    response.FejlIdentifikation
                        .PersonCivilRegistrationIdentifier;
                Log.Error(message);
                responseData.AppendErrorMessage(message);
            }

            return responseData;
        }

        /// <summary>
        /// Writes to the log only and adds nothing to the response.
        /// </summary>
        private static void LogFaultException(FaultException e)
        {
            Log.Error("Indberet, printFaultException SOAPFault->");
            Log.Error($"Indberet, printFaultException Code: {e.Code}");
            Log.Error($"Indberet, printFaultException Message: {e.Message}");
            Log.Error($"Indberet, printFaultException Reason: {e.Reason}");
        }

        /// <summary>
        /// Returns the full PDF path, or "" when saving fails, and Indberet checks for "" to choose
        /// its message. For a folder C:\tax and CPR X, the name is C:\tax\Aarsopgoerelse_X_
        /// followed by a 14-digit yyyyMMddHHmmss timestamp and .pdf.
        /// </summary>
        private string WritePdf(string cpr, DateTime? time, byte[] data)
        {
            string path = _pathBuilder.TaxPayerFolderPath;
            Log.Info($"Indberetter.WritePdf (cpr: {cpr}, path: {path})");
            Log.Info($"request.HovedOplysninger.TransaktionTid: {time}");
            // Local time at one-second resolution, so two saves for the same CPR within one second
            // produce the same file name.
            string now = DateTime.Now.ToString("yyyyMMddHHmmss");
            string targetFile = path + @"\Aarsopgoerelse_" + cpr + "_" + now + ".pdf";
            try
            {
                // The folder is created before writing. An exception from either step is caught
                // below.
                _fileSystem.CreateDirectory(path);
                _fileSystem.WriteAllBytes(targetFile, data);
            }
            catch (Exception ex)
            {
                string message =
                    $"Unable to save pdf file: {targetFile}" +
                    $"\nException: {ex}";
                // Cleared so the caller reports the failure instead of a path that was never
                // written.
                targetFile = "";
                Log.Error($"Indberetter.WritePdf, Exception: {message}");
            }

            return targetFile;
        }
    }
}
