/*
 * Builds the objects an R75 call needs. CreateClientAdapter returns an adapter built from the
 * chosen certificate, the tax settings and the app. CreateResponseData returns an empty response
 * object that serializes with the injected serializer. CreateAsyncTask hands a produce step, a
 * follow-up and an error handler to Tasks.CreateAsyncTask unchanged. Each Create call returns a
 * new instance, and all four constructor dependencies are required.
 */
using System;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// Creates objects for the R75 web service
    /// </summary>
    internal class R75Factory : IR75Factory
    {
        private readonly ICertificateAdapter _certificateAdapter;
        private readonly ISaProApp _saProApp;

        private readonly ISimpleXmlSerializer _simpleXmlSerializer;
        private readonly IR75ClientTaxSettings _taxSettings;

        public R75Factory(
            ICertificateAdapter certificateAdapter,
            IR75ClientTaxSettings taxSettings,
            ISimpleXmlSerializer simpleXmlSerializer,
            ISaProApp saProApp)
        {
            _certificateAdapter = certificateAdapter ?? throw new ArgumentNullException(nameof(certificateAdapter));
            _taxSettings = taxSettings ?? throw new ArgumentNullException(nameof(taxSettings));
            _simpleXmlSerializer = simpleXmlSerializer ?? throw new ArgumentNullException(nameof(simpleXmlSerializer));
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
        }

        internal Task CreateAsyncTask(
            Func<IR75ResponseData> produce,
            Action<IR75ResponseData> then,
            Action<Exception> errorAction)
        {
            // This only forwards to Tasks.CreateAsyncTask, so how the three delegates run and are
            // ordered is decided there.
            return Tasks.CreateAsyncTask(produce, then, errorAction);
        }

        public IR75ClientAdapter CreateClientAdapter()
        {
            // ChosenCertificate is read at each call, so an adapter created after the user picks
            // another certificate uses the new one.
            return new R75ClientAdapter(this._certificateAdapter.ChosenCertificate, this._taxSettings, this._saProApp);
        }

        public IR75ResponseData CreateResponseData()
        {
            return new R75ResponseData(this._simpleXmlSerializer);
        }
    }
}
