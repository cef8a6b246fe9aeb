using System;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class FetchAndMergeR75DataTask : IFetchAndMergeR75DataTask
    {
        private readonly IR75Client _r75Client;
        private readonly IR75XmlFromFile _r75XmlFromFile;
        private readonly IR75DataMerger _r75DataMerger;
        private IR75ResponseData _r75ResponseData;

        /// <summary>
        /// Starts with an empty response, so R75ResponseData is never null, not even before the
        /// first fetch.
        /// </summary>
        public FetchAndMergeR75DataTask(IR75Client r75Client, IR75XmlFromFile r75XmlFromFile, IR75DataMerger r75DataMerger, IR75Factory factory)
        {
            _r75Client = r75Client ?? throw new ArgumentNullException(nameof(r75Client));
            _r75XmlFromFile = r75XmlFromFile ?? throw new ArgumentNullException(nameof(r75XmlFromFile));
            _r75DataMerger = r75DataMerger ?? throw new ArgumentNullException(nameof(r75DataMerger));
            _r75ResponseData = (factory ?? throw new ArgumentNullException(nameof(factory))).CreateResponseData();
        }

        /// <summary>
        /// Reads the R75 data from the r75file or from the service, and merges it into the taxpayer
        /// data unless it is an error; an exception becomes an error response.
        /// </summary>
        public Task FetchAndMergeR75Data(IR75TaskArgs args)
        {
            return Tasks.CreateAsyncTask(
                () => args.LoadFromFile ? _r75XmlFromFile.Read() : _r75Client.HentR75(args.CvrSe),
                responseData =>
                {
                    _r75ResponseData = responseData;
                    if (!responseData.IsError)
                        _r75DataMerger.UpdateSkatteyderdata(responseData);
                },
                exception => { _r75ResponseData = Dk.Zentevia.Tax.SAPro.Client.R75ResponseData.FromException(exception); }
            );
        }

        public IR75ResponseData R75ResponseData => _r75ResponseData;
    }
}
