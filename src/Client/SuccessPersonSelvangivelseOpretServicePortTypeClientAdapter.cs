/*
 * Answers every submission request with a new, empty response object and contacts no service;
 * Close has nothing to release.
 */
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SuccessPersonSelvangivelseOpretServicePortTypeClientAdapter : IPersonSelvangivelseOpretServicePortTypeClientAdapter
    {
        public PersonSelvangivelseOpret_OType GetPersonSelvangivelseOpret(PersonSelvangivelseOpret_IType request)
        {
            return new PersonSelvangivelseOpret_OType();
        }

        public void Close()
        {
        }
    }
}
