/*
 * Runs IndberetAsTask asynchronously for a cvrSe value and then exposes its ResponseData.
 */
using System.Threading.Tasks;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IIndberetTask
    {
        IResponseData ResponseData { get; }
        Task IndberetAsTask(string cvrSe);
    }
}
