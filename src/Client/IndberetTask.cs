/*
 * Sends one submission for a cvrSe value as a task and keeps the outcome. The factory builds the
 * request, the indberetter sends it inside the task, and the task stores either the returned
 * response or the exception wrapped as response data. ResponseData exposes whatever the task
 * stored.
 */
using System;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class IndberetTask : IIndberetTask
    {
        private readonly IIndberetFactory _factory;
        private readonly IIndberetter _indberetter;
        private IResponseData _responseData;

        public IndberetTask(IIndberetter indberetter, IIndberetFactory factory)
        {
            _indberetter = indberetter ?? throw new ArgumentNullException(nameof(indberetter));
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public Task IndberetAsTask(string cvrSe)
        {
            // Cleared first so a result from an earlier call is not left behind for ResponseData.
            _responseData = null;

            // A null, empty or whitespace cvrSe sends no request; the task instead yields response
            // data built from an exception that is never thrown.
            if (string.IsNullOrWhiteSpace(cvrSe))
            {
                return Tasks.CreateAsyncTask<IResponseData>(
                    () => Dk.Zentevia.Tax.SAPro.Client.ResponseData.FromException(Exceptions.AsExceptionNotThrown("Missing cvrSe data..")),
                    responseData => { _responseData = responseData; },
                    exception => { _responseData = Dk.Zentevia.Tax.SAPro.Client.ResponseData.FromException(exception); }
                );
            }

            // Built outside the task, so a factory failure throws straight to the caller here
            // instead of being stored in ResponseData.
            var requestData = _factory.CreateRequestData(cvrSe);

            return Tasks.CreateAsyncTask<IResponseData>(
                () => { return _indberetter.Indberet(requestData); },
                responseData => { _responseData = responseData; },
                exception => { _responseData = Dk.Zentevia.Tax.SAPro.Client.ResponseData.FromException(exception); }
            );
        }

        public IResponseData ResponseData => _responseData;
    }
}
