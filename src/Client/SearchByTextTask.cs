/*
 * Gathers the felter of every skema in the loaded skatteyder data on an asynchronous task, then
 * replaces the held field list with that result when the task succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class SearchByTextTask : ISearchByTextTask
    {
        private readonly ISaProData _saProData;
        private List<IFelt> _felts;

        public SearchByTextTask(ISaProData saProData)
        {
            _felts = new List<IFelt>();
            _saProData = saProData;
        }

        public IEnumerable<IFelt> Felts => _felts;

        public Task Search(string text)
        {
            // Three delegates are passed here: the producer flattens each skema's Felter into one
            // sequence, the second receives that sequence, and ErrorAction handles a failure.
            return Tasks.CreateAsyncTask<IEnumerable<IFelt>>(() =>
                {
                    return _saProData.SkatteyderData.AllSkemaer.SelectMany(x => x.Felter);
                },
                felts =>
                {
                    // Clearing before adding makes Felts show only the latest result instead of
                    // accumulating across searches.
                    _felts.Clear();
                    _felts.AddRange(felts);
                },
                ErrorAction
            );

            // The body is empty, so a failure leaves Felts as it was before the search.
            void ErrorAction(Exception exception)
            {
            }
        }
    }
}
