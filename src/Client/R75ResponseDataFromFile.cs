/*
 * Response data built around XML text already at hand. AsXml returns the text given to the
 * constructor unchanged, and nothing here ties it to the object set through SetResponse. IsError
 * turns true on the first AppendErrorMessage, whose messages collect one per line in
 * ResultMessage.
 */
using System;
using System.Text;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75ResponseDataFromFile : IR75ResponseData
    {
        private readonly string _xml;
        private readonly StringBuilder _resultMessages;
        private bool _isError;

        private PersonKontrolOplysningHent_OType _response;

        public R75ResponseDataFromFile(string xml)
        {
            this._xml = xml ?? throw new ArgumentNullException(nameof(xml));
            this._resultMessages = new StringBuilder();
        }

        public bool IsError => _isError;

        public string ResultMessage => _resultMessages.ToString();

        /// <summary>
        /// Returns the original text verbatim, even if SetResponse later sets a different object.
        /// </summary>
        public string AsXml()
        {
            return _xml;
        }

        public void SetResponse(PersonKontrolOplysningHent_OType response)
        {
            this._response = response;
        }

        public void AppendErrorMessage(string message)
        {
            this._isError = true;
            this._resultMessages.AppendLine(message);
        }

        public PersonKontrolOplysningHent_OType Response => _response;
    }
}
