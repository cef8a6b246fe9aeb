/*
 * Contract for a search that runs asynchronously and then exposes the fields it found through
 * Felts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface ISearchByTextTask
    {
        IEnumerable<IFelt> Felts { get; }

        Task Search(string text);
    }
}
