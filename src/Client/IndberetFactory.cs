/*
 * Builds the objects the tax-return filing flow needs behind one interface. Response holders are
 * created with the injected XML serializer, and request data is delegated to the request-data
 * factory. Each adapter request yields a new service client adapter built from the port-type
 * client factory. The two task helpers wrap a produce, then and error triple, either as a Task
 * through Tasks.CreateAsyncTask or as a SimpleTask.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Model;
using System;
using System.Threading.Tasks;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class IndberetFactory : IIndberetFactory
    {
        private readonly IOpretServicePortTypeClientFactory _opretServicePortTypeClientFactory;
        private readonly IRequestDataFactory _requestDataFactory;
        private readonly ISaProClientTaxSettings _taxSettings;
        private readonly ISimpleXmlSerializer _xmlSerializer;

        public IndberetFactory(IOpretServicePortTypeClientFactory opretServicePortTypeClientFactory,
            IRequestDataFactory requestDataFactory, ISimpleXmlSerializer xmlSerializer, ICertificateAdapter certificateAdapter,
            ISaProClientTaxSettings taxSettings)
        {
            // A null dependency throws ArgumentNullException naming that parameter, so a
            // misconfigured container fails at construction rather than on first use.
            _opretServicePortTypeClientFactory = opretServicePortTypeClientFactory ?? throw new ArgumentNullException(nameof(opretServicePortTypeClientFactory));
            _requestDataFactory = requestDataFactory ?? throw new ArgumentNullException(nameof(requestDataFactory));
            _xmlSerializer = xmlSerializer ?? throw new ArgumentNullException(nameof(xmlSerializer));
            _taxSettings = taxSettings ?? throw new ArgumentNullException(nameof(taxSettings));
        }

        public Task CreateAsAsyncTask(Func<IResponseData> produce, Action<IResponseData> then,
            Action<Exception> errorAction)
        {
            return Tasks.CreateAsyncTask(produce, then, errorAction);
        }

        public ISimpleTask<IResponseData> CreateTask(Func<IResponseData> produce, Action<IResponseData> then,
            Action<Exception> errorAction)
        {
            return new SimpleTask<IResponseData>(produce, then, errorAction);
        }

        /// <summary>
        /// Each call returns a new, empty ResponseData, and all of them share the one injected
        /// serializer.
        /// </summary>
        public IResponseData CreateResponseData()
        {
            return new ResponseData(_xmlSerializer);
        }
        
        public IRequestData CreateRequestData(string xmlOrCvrSe)
        {
            return _requestDataFactory.CreateRequestData(xmlOrCvrSe);
        }

        /// <summary>
        /// A new adapter is built on every call, and its constructor immediately asks the factory
        /// for a new WCF client. Indberetter closes that client after its single request, so
        /// adapters are not meant to be reused.
        /// </summary>
        public IPersonSelvangivelseOpretServicePortTypeClientAdapter CreateClientAdapter()
        {
            return new PersonSelvangivelseOpretServicePortTypeClientAdapter(_opretServicePortTypeClientFactory);
        }
    }
}
