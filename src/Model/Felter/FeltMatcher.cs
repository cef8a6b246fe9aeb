/*
 * Pairs a Skema's Felt objects with the Felt child elements of an XML skema element, matching them
 * by the field number held in each element's Id. The public method checks its arguments and wraps
 * each match in a FeltWithXElement. FeltWithXElement reads OIONavn and NovaId from the element and
 * returns "" when a child is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal class FeltMatcher : IFeltMatcher
    {
        public IEnumerable<FeltWithXElement> MatchingElementsByFeltNummer(
            Skema skema,
            XElement xSkema
        )
        {
            if (skema == null)
            {
                throw new ArgumentNullException(nameof(skema));
            }

            if (xSkema == null)
            {
                throw new ArgumentNullException(nameof(xSkema));
            }

            // Only direct children named Felt are read. The iterator is lazy, so an element
            // without an Id throws only when the caller enumerates.
            return DoResolveMatchingElements(skema, xSkema.Elements("Felt")).Select(x => new FeltWithXElement(x.Key, x.Value));
        }

        /// <summary>
        /// matches Skema a to string of Felts found in Presentation,
        /// if not found the feltnummer will not be considered
        /// in case of a feltnr which contians commas, the substring i.e. feltnr from indexOf(',') is used i.e. part of valgfri Felt
        /// </summary>
        internal static IEnumerable<KeyValuePair<Felt, XElement>> DoResolveMatchingElements(
            Skema skema,
            IEnumerable<XElement> skemaFelts
        )
        {
            foreach (var skemaFelt in skemaFelts)
            {
                // The Id is trimmed, so " 12 " matches field 12. An element without an Id stops
                // the whole enumeration instead of being skipped.
                var compoundId = skemaFelt.Element("Id")?.Value.Trim() ?? throw new InvalidOperationException($"skemafelt without id found {skemaFelt}");

                var feltNr = compoundId.Contains(',') ? 
                    ModelFunc.ResolveFeltNummerFromCommaSeparated(compoundId) : compoundId;

                // Blank numbers are skipped, and so are numbers the skema does not know.
                if (string.IsNullOrWhiteSpace(feltNr))
                {
                    continue;
                }

                // Two elements with the same number each yield a pair holding the same Felt.
                Felt felt; if (skema.TryGetFelt(feltNr, out felt))
                {
                    yield return new KeyValuePair<Felt, XElement>(felt, skemaFelt);
                }

                felt = null;
            }
        }
    }

    internal class FeltWithXElement : IFeltWithXElement
    {
        private readonly XElement _element;
        private readonly Felt _felt;

        public FeltWithXElement(Felt felt, XElement element)
        {
            _felt = felt ?? throw new ArgumentNullException(nameof(felt));
            _element = element ?? throw new ArgumentNullException(nameof(element));
        }
        /// <summary>
        /// A missing child gives "" rather than null, and the same holds for NovaId.
        /// </summary>
        public string OioNavn => _element.Element("OIONavn")?.Value ?? "";
        public string Rettet => _felt.Rettet;
        public Felt Felt => _felt;
        public string NovaId => _element.Element("NovaId")?.Value ?? "";
    }
}
