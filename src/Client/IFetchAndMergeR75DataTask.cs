/*
 * Declares an async fetch-and-merge of R75 data, with its response data readable afterwards.
 */
using System.Threading.Tasks;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IFetchAndMergeR75DataTask
    {
        IR75ResponseData R75ResponseData { get; }
        Task FetchAndMergeR75Data(IR75TaskArgs args);
    }
}
