/*
 * Holds one PersonKontrolOplysningHent reply, or the error messages appended in its place, and
 * exposes it as XML, an error flag and a result message.
 */
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75ResponseData
    {
        bool IsError { get; }
        string ResultMessage { get; }
        string AsXml();
        void SetResponse(PersonKontrolOplysningHent_OType response);
        void AppendErrorMessage(string message);
        PersonKontrolOplysningHent_OType Response { get; }
    }
}
