/*
 * Holds the result of an R75 call: the deserialized response object and a log of messages, one per
 * line. AppendErrorMessage sets IsError, and nothing in the class clears it again. AsXml
 * serializes the response when one was set and otherwise returns an error element that carries the
 * messages. FromException builds an error result from an exception, with no response set.
 */
using System;
using System.Text;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75ResponseData : IR75ResponseData
    {
        private readonly ISimpleXmlSerializer _xmlSerializer;
        private bool _isError;

        private readonly StringBuilder _resultMessages;

        private PersonKontrolOplysningHent_OType _response;

        public R75ResponseData(ISimpleXmlSerializer xmlSerializer)
        {
            _xmlSerializer = xmlSerializer ?? throw new ArgumentNullException(nameof(xmlSerializer));
            this._resultMessages = new StringBuilder();
        }

        public bool IsError => this._isError;

        public string ResultMessage => this._resultMessages.ToString();

        public string AsXml()
        {
            // When request fails, we cannot serialize response. Presenting error part instead.
            if (_response is null)
            {
                // The result is an element named NoResponseFromBackendAtSkat whose Errors child
                // holds all collected message lines as its text.
                return new XElement("NoResponseFromBackendAtSkat", new XElement("Errors", this.ResultMessage)).ToString();
            }

            return _xmlSerializer.SerializeAsXml(_response);
        }

        /// <summary>
        /// Error and ordinary messages share one builder, one line each and in call order, so
        /// ResultMessage gives the full sequence.
        /// </summary>
        public void AppendErrorMessage(string message)
        {
            this._isError = true;
            this.AppendSuccessMessage(message);
        }

        private void AppendSuccessMessage(string message)
        {
            this._resultMessages.AppendLine(message);
        }

        public PersonKontrolOplysningHent_OType Response => this._response;

        public void SetResponse(PersonKontrolOplysningHent_OType response)
        {
            this._response = response;
        }

        /// <summary>
        /// The message is the exception message plus, on a second line, the inner exception's
        /// message, which is empty when there is no inner exception. A new SimpleXmlSerializer is
        /// created because no serializer is injected here.
        /// </summary>
        internal static R75ResponseData FromException(Exception exception)
        {
            var message = exception.Message + Environment.NewLine + exception.InnerException?.Message;

            var result = new R75ResponseData(new SimpleXmlSerializer()) { _response = null };
            result.AppendErrorMessage(message);
            return result;
        }
    }
}
