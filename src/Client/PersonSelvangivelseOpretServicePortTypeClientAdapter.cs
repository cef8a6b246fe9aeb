/*
 * Holds one WCF client per adapter, created in the constructor from the factory.
 * GetPersonSelvangivelseOpret forwards to a static helper that logs any exception with its inner
 * exception and stack trace, then rethrows it. Close closes the held client, and Indberetter calls
 * the request once and then Close.
 */
using System;
using System.Reflection;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class PersonSelvangivelseOpretServicePortTypeClientAdapter :
        IPersonSelvangivelseOpretServicePortTypeClientAdapter
    {
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly PersonSelvangivelseOpretServicePortTypeClient _client;

        public PersonSelvangivelseOpretServicePortTypeClientAdapter(IOpretServicePortTypeClientFactory opretServicePortTypeClientFactory)
        {
            if (opretServicePortTypeClientFactory == null)
            {
                throw new ArgumentNullException(nameof(opretServicePortTypeClientFactory));
            }
            // The client is created eagerly, so building an adapter already builds the binding and
            // credentials.
            _client = opretServicePortTypeClientFactory.CreateClient();
        }

        /// <summary>
        /// Internal static so the call and its logging can be used with any client instance.
        /// </summary>
        internal static PersonSelvangivelseOpret_OType DoGetPersonSelvangivelseOpret(
            PersonSelvangivelseOpretServicePortTypeClient client,
            PersonSelvangivelseOpret_IType request)
        {
            try
            {
                return client.getPersonSelvangivelseOpret(request);
            }
            catch (Exception e)
            {
                Log.Error(e);
                Log.Error(e?.InnerException);
                Log.Error(e.StackTrace);
                // A bare throw rethrows the original exception with its stack trace intact, so the
                // caller's FaultException handling still applies.
                throw;
            }
        }

        public PersonSelvangivelseOpret_OType GetPersonSelvangivelseOpret(PersonSelvangivelseOpret_IType request)
        {
            return DoGetPersonSelvangivelseOpret(_client, request);
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
