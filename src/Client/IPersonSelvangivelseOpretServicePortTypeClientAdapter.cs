/*
 * Puts the PersonSelvangivelseOpret call behind an interface: one request type in, one reply type
 * out, and a Close for the underlying client.
 */
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IPersonSelvangivelseOpretServicePortTypeClientAdapter
    {
        PersonSelvangivelseOpret_OType GetPersonSelvangivelseOpret(PersonSelvangivelseOpret_IType request);
        void Close(); //to move IClientChannel refs into adapter
    }
}
