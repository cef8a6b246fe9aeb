using System;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// The result of a submission.
    /// </summary>
    interface IResponseData
    {
        /// <summary>
        /// If empty: call IndberetAsTask() first, then set here..
        /// </summary>
        string PdfFilePath { get; set; }
        /// <summary>
        /// If empty call IndberetAsTask() first, then set here..
        /// </summary>
        DateTime? IndberetterautorisationUdloebDato { get; set; }
        /// <summary>
        /// Errors and success messages are appended to the result, so more than one can build up.
        /// </summary>
        bool IsError { get; }
        string ResultMessage { get; }
        string AsXml();
        void SetResponse(PersonSelvangivelseOpret_OType response);
        void AppendErrorMessage(string message);
        void AppendSuccessMessage(string message);
    }
}
