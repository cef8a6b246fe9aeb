/*
 * Pairs the Felt objects of a skema with the Felt elements of a layout XML whose Id text names the
 * same FeltNummer. MatchingElementsByFeltNummer checks its arguments, hands the skema's Felter and
 * the XML's Felt children to DoResolveMatchingElements, and wraps each pair with the instance's
 * date format. Matching sorts the Felter once by ordinal FeltNummer and binary-searches that list
 * for each element. Output therefore follows the XML element order, and elements without a match
 * are dropped. The work is lazy and runs only when the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class FeltMatcher : IFeltMatcher
    {
        private readonly IDateFormat _dateFormat;

        public FeltMatcher(IDateFormat dateFormat)
        {
            _dateFormat = dateFormat ?? throw new ArgumentNullException(nameof(dateFormat));
        }

        private static readonly FeltComparer Comparer = new FeltComparer();

        internal static IEnumerable<KeyValuePair<Felt, XElement>> DoResolveMatchingElements(IEnumerable<Felt> felter, IEnumerable<XElement> skemaFelts)
        {
            // Sorted with FeltComparer itself, because BinarySearch below only gives correct
            // results on a list ordered by its own comparer.
            var lookup = felter.OrderBy(x => x, Comparer).ToList();
            foreach (var skemaFelt in skemaFelts)
            {
                // A missing Id element throws. An Id of only whitespace trims to empty and is
                // skipped below.
                var id = skemaFelt.Element("Id")?.Value.Trim();
                if (id == null)
                {
                    throw new InvalidOperationException($"skemafelt without id found {skemaFelt}");
                }

                var feltNummer = id;
                // Ids holding a comma are reduced to a single felt number before the lookup.
                if (id.Contains(','))
                {
                    // eliminate "underfelt" which is denoted by doing a skrå-listing on the felt
                    feltNummer = ModelFunc.ResolveFeltNummerFromCommaSeparated(id);
                }

                if (string.IsNullOrWhiteSpace(feltNummer))
                {
                    continue;
                }

                // The probe Felt carries only FeltNummer, because the comparer looks at nothing
                // else.
                var idx = lookup.BinarySearch(new Felt { FeltNummer = feltNummer }, Comparer);
                if (idx >= 0)
                {
                    var felt = lookup[idx];
                    yield return new KeyValuePair<Felt, XElement>(felt, skemaFelt);
                }
            }
        }

        public IEnumerable<FeltWithXElement> MatchingElementsByFeltNummer(Skema skema, XElement xSkema)
        {
            if (skema == null)
            {
                throw new ArgumentNullException(nameof(skema));
            }

            if (xSkema == null)
            {
                throw new ArgumentNullException(nameof(xSkema));
            }

            return DoResolveMatchingElements(skema.Felter, xSkema.Elements("Felt")).Select(x => new FeltWithXElement(x.Key, x.Value, _dateFormat));
        }

        private class FeltComparer : IComparer<Felt>
        {
            public int Compare(Felt x, Felt y)
            {
                // A null Felt or FeltNummer sorts as the empty string. Ordinal comparison orders
                // by character code, so "10" comes before "9".
                return string.CompareOrdinal(x?.FeltNummer ?? "", y?.FeltNummer ?? "");
            }
        }
    }
}
