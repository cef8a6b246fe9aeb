/*
 * Creates the pieces of an Indberet run: request and response data, the service client adapter,
 * and tasks built from a produce function, a continuation that receives its IResponseData, and an
 * error callback.
 */
using System;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    interface IIndberetFactory
    {
        /// <summary>
        /// Takes the same produce, then and errorAction trio as CreateTask, but returns a plain
        /// Task instead of an ISimpleTask.
        /// </summary>
        Task CreateAsAsyncTask(Func<IResponseData> produce, Action<IResponseData> then,
            Action<Exception> errorAction);

        ISimpleTask<IResponseData> CreateTask(Func<IResponseData> produce, Action<IResponseData> then,
            Action<Exception> errorAction);

        IResponseData CreateResponseData();
        IRequestData CreateRequestData(string xmlOrCvrSe);
        IPersonSelvangivelseOpretServicePortTypeClientAdapter CreateClientAdapter();
    }
}
