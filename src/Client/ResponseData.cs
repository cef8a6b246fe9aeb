/*
 * Holds the result of a selvangivelse create call: the response object, a log of messages and an
 * error flag. It also carries a PDF file path and an authorisation expiry date, which the caller
 * sets. AppendErrorMessage sets IsError and writes to the same log as AppendSuccessMessage, so
 * ResultMessage keeps both kinds of message in call order. AsXml returns "<EmptyResponse />" when
 * no response was set. FromException builds such an error result from an exception.
 */
using System;
using System.Text;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using Dk.Zentevia.Tax.Common.Xml;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class ResponseData : IResponseData
    {
        private readonly ISimpleXmlSerializer _xmlSerializer;

        /// <summary>
        /// Null means no expiry date has been set.
        /// </summary>
        private DateTime? _indberetterautorisationUdloebDato;

        private bool _isError;

        private readonly StringBuilder _resultMessages;

        private PersonSelvangivelseOpret_OType _response;
        private string _pdfFilePath;

        public ResponseData(ISimpleXmlSerializer xmlSerializer)
        {
            _xmlSerializer = xmlSerializer ?? throw new ArgumentNullException(nameof(xmlSerializer));
            this._resultMessages = new StringBuilder();
        }

        public string PdfFilePath
        {
            get => _pdfFilePath;
            set => _pdfFilePath = value;
        }

        public DateTime? IndberetterautorisationUdloebDato
        {
            get => this._indberetterautorisationUdloebDato;
            set => this._indberetterautorisationUdloebDato = value;
        }

        public bool IsError => this._isError;

        public string ResultMessage => this._resultMessages.ToString();

        public string AsXml()
        {
            // When request fails, we cannot serialize response.
            if (_response is null)
            {
                return "<EmptyResponse />";
            }

            return _xmlSerializer.SerializeAsXml(_response);
        }

        public void SetResponse(PersonSelvangivelseOpret_OType response)
        {
            this._response = response;
        }

        /// <summary>
        /// The flag is set before appending, and nothing in the class clears it, so one error marks
        /// the whole result as failed.
        /// </summary>
        public void AppendErrorMessage(string message)
        {
            this._isError = true;
            this.AppendSuccessMessage(message);
        }

        public void AppendSuccessMessage(string message)
        {
            this._resultMessages.AppendLine(message);
        }

        /// <summary>
        /// The message joins the exception's message and, on the next line, its inner exception's
        /// message, which is empty when there is none. A fresh SimpleXmlSerializer is used because
        /// none is injected.
        /// </summary>
        public static IResponseData FromException(Exception exception)
        {
            var message = exception.Message + Environment.NewLine + exception.InnerException?.Message;

            var result = new ResponseData(new SimpleXmlSerializer()) { _response = null };
            result.AppendErrorMessage(message);
            return result;
        }
    }
}
