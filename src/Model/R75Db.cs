/*
 * Looks up single values in an XML report by query: the query's id holds one or more paths, each
 * naming an index and an optional qualifier, and the first path that leads to a non-empty value
 * wins. A lookup narrows report structures by index, matches them by rubric number and then by
 * field number, picks one by qualifier value, and reads the value according to the query's type.
 * Instances are derived rather than changed: WithData and FilteredByEntityId each return a new
 * instance over other data, leaving the current one as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using log4net;
using Dk.Zentevia.Tax.SAPro.Model;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model {
    internal interface IR75DbFactory {
        IR75Db Create();
    }

    /// <summary>
    /// Holds one XML tree and answers queries against it; the static helpers take the tree or a
    /// single structure as a parameter and keep no state of their own.
    /// </summary>
    internal class R75Db : IR75Db {
        private static readonly ILog Log = LogManager.GetLogger("R75Db");
        /// <summary>
        /// Marked as flags, but the code here only produces single values: NotFound or FoundByPath
        /// from ValueOrEmpty, and RaisedException from R75DbErrorDecorator.
        /// </summary>
        [Flags]
        internal enum SearchResultEnum
        {
            NotFound = 0,
            FoundByPath = 1,
            RaisedException = 2
        }
        /// <summary>
        /// Separates the index from the qualifier within one path, as in "A:X"; PathsSeparator
        /// divides alternative paths, as in "A:X;B".
        /// </summary>
        internal const Char PathSeparator = ':';
        internal const Char PathsSeparator = ';';

        /// <summary>
        /// Starts as an empty root, so a fresh instance lists no structures and every lookup
        /// returns NotFound until WithData supplies a tree.
        /// </summary>
        private XElement _data = XElement.Parse("<Root />");
        /// <summary>
        /// Descendants is deferred, so the whole tree is searched again, at every depth, each time
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<XElement> RapportOplysninger { get { return RapportOplysningerIn(_data); } }

        /// <summary>
        /// Tries each path in order and, inside a path, the rubric matcher before the field
        /// matcher, returning at the first non-empty value. An empty result from ResolveValue does
        /// not end the search, so a later matcher or path can still supply the value. For "A:X;B",
        /// structures indexed A are tried with qualifier X, then structures indexed B with
        /// qualifier "".
        /// </summary>
        public Tuple<SearchResultEnum, string> ValueOrEmpty(IR75Query query) {
            foreach (var path in query.R75Id.Split(PathsSeparator)) {
                var indeks = IndeksFromPath(path);
                // ToList keeps the index filter from scanning the tree again for each matcher.
                var strukturer = RapportOplysningStrukturerByIndeks(_data, indeks).ToList();
                if (strukturer.Any()) {
                    var matchers = new Func<XElement, IR75Query, bool>[] { IsRubrikNummerMatch, IsFeltNummerMatch };
                    foreach (var isMatch in matchers) {
                        var byTypeKvalifikator =
                            strukturer.Where(struktur => isMatch(struktur, query)).ToList();
                        var kvalifikatorValue = KvalifikatorFromPath(path);
                        // Only the first structure holding a qualifier element equal to the path's
                        // qualifier is read; if it resolves empty, the other structures for this
                        // matcher are not tried.
                        var first = byTypeKvalifikator.FirstOrDefault(x => IsValueKvalifikatorMatch(x, kvalifikatorValue));    
                        if (first != null) {
                            var valueOrEmpty = ResolveValue(first, query, kvalifikatorValue);
                            if (!string.IsNullOrEmpty(valueOrEmpty)) {
                                var debugLine = string.Format("Success, {0} resolved: {1} resolved from {2}: {3}, {4}: {5}, {6}: {7}. {8}: {9} ", "value", valueOrEmpty, "path", path, "indeks", indeks, "kvalifikatorValue", kvalifikatorValue, "query", query);
                                Log.Debug(debugLine);
                                return new Tuple<SearchResultEnum, String>(SearchResultEnum.FoundByPath, valueOrEmpty);
                            }
                        }
                    }
                }
            }
            // Pairs NotFound with an empty string, so the value is never null here.
            return new Tuple<SearchResultEnum, String>(SearchResultEnum.NotFound, "");
        }
        

        /// <summary>
        /// Returns a new instance that refers to the given element itself, so later edits to that
        /// element show through the new instance.
        /// </summary>
        public IR75Db WithData(XElement data) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }
            return new R75Db {
                _data = data
            };
        }

        /// <summary>
        /// FilterByEntityId works on a copy, so neither this instance nor its tree is changed.
        /// </summary>
        public IR75Db FilteredByEntityId(string uid) {
            var result = FilterByEntityId(_data, uid);
            return new R75Db {
                _data = result
            };
        }

        /// <summary>
        /// Reduces a yes/no question text to its answer: text ending "? Ja" gives "Ja"; text with
        /// neither ending comes back unchanged.
        /// </summary>
        internal static String FilterIndikator(string text) {
            if (text.EndsWith("? Nej")) {
                return "Nej";
            }
            if (text.EndsWith("? Ja")) {
                return "Ja";
            }
            return text;
        }

        /// <summary>
        /// Maps the listed housing labels to code strings, for example "Sommerhus" to "3"; any
        /// other text, including an empty one, is returned as it is.
        /// </summary>
        internal static String FilterKodeText(string text) {
            switch (text) {

                case "Sommerhus":
                    return "3";
                case "Helårsbolig":
                    return "1";
                case "Tofamilieshus":
                    return "4";
                case "Ejerlejlighed helårsbeboelse":
                    return "7";
                case "Ejerlejlighed fritidsbeboelse":
                    return "8";
                default:
                    return text;
            }

        }

        /// <summary>
        /// Removes, from a deep copy of data, every structure list in which no reference text
        /// equals entityId; a list without reference texts is removed as well.
        /// </summary>
        internal static XElement FilterByEntityId(XElement data, string entityId) {
            var set = new XElement(data);
            var strukturLister = set.Descendants(Ns.PersonSkatNsWs + "RapportOplysningStrukturListe").ToList();
            var toKeep = strukturLister.Where(x => {
                return x.Descendants(Ns.PersonSkatNs + "RapportOplysningReferenceTekst").Any(elementWithUuid => {
                    return elementWithUuid.Value == entityId;
                });
            });
            var toRemove = strukturLister.Except(toKeep);
            toRemove.Remove();
            return set;
        }

        internal static IEnumerable<XElement> ValueKvalifikatorElementsFrom(XElement rapportOplysningStruktur) {
            // For each name in Ns.KvalifikatorKodeNamesWithValues in turn, collects the
            // descendants of that name, so results follow the order of the name list.
            return Ns.KvalifikatorKodeNamesWithValues.SelectMany(kvalifikatorName => rapportOplysningStruktur.Descendants(Ns.PersonSkatNs + kvalifikatorName));
        }

        internal static XElement FindByKvalifikatorValueOrNull(XElement rapportOplysningStruktur, string kvalifikatorValue) {
            return ValueKvalifikatorElementsFrom(rapportOplysningStruktur).FirstOrDefault(x => x.Value == kvalifikatorValue);
        }

        /// <summary>
        /// True when any of those qualifier elements has exactly the given value; an empty
        /// qualifier needs an element whose value is empty.
        /// </summary>
        internal static bool IsValueKvalifikatorMatch(XElement rapportOplysningStruktur, string kvalifikatorValue) {
            return ValueKvalifikatorElementsFrom(rapportOplysningStruktur).FirstOrDefault(x => x.Value == kvalifikatorValue) != null;
        }

        /// <summary>
        /// Considers only reference groups whose qualifier code is "SFE" and compares their
        /// reference texts with the query's field number; a text anywhere under the group's parent
        /// counts.
        /// </summary>
        internal static bool IsFeltNummerMatch(XElement rapportOplysningStruktur, IR75Query query) {
            var xElements =
                rapportOplysningStruktur
                .Descendants(Ns.PersonSkatNs + "RapportOplysningReferenceKvalifikatorKode")
                .Where(x => x.Value == "SFE")
                .Select(x => x.Parent)
                .Where(x => x != null)
                .Descendants(Ns.PersonSkatNs + "RapportOplysningReferenceTekst");
            return xElements.FirstOrDefault(x => x.Value == query.FeltNummer) != null;
        }

        internal static bool IsRubrikNummerMatch(XElement rapportOplysningStruktur, IR75Query query) {
            // An empty rubric number never matches, which leaves such queries to the field-number
            // matcher.
            if (String.IsNullOrEmpty(query.RubrikNummer)) return false;
            var xElements =
                rapportOplysningStruktur
                .Descendants(Ns.PersonSkatNs + "RapportOplysningMarkeringKvalifikatorKode")
                .Where(x => x.Value == "HFS")
                .Select(x => x.Parent)
                .Where(x => x != null)
                .Descendants(Ns.PersonSkatNs + "RapportOplysningMarkeringKode");
            return xElements.FirstOrDefault(x => x.Value == query.RubrikNummer) != null;
        }

        internal static bool HasRapportOplysningBeloebKvalifikatorKode(XElement element, string value)
        {
            return element.Descendants(Ns.PersonSkatNs + "RapportOplysningBeloebKvalifikatorKode").Any(x => x.Value == value);
        }

        internal static bool HasRapportOplysningIdentifikationKvalifikatorKode(XElement element, string value)
        {
            return element.Descendants(Ns.PersonSkatNs + "RapportOplysningIdentifikationKvalifikatorKode").Any(x => x.Value == value);
        }

        /// <summary>
        /// Reads the amount from the first amount list whose qualifier code matches: null when that
        /// list has no amount element, "" when no list matches, and SingleOrDefault throws if the
        /// list holds more than one amount.
        /// </summary>
        internal static String FromBeloeb(XElement rapportOplysningStruktur, string kvalifikator)
        {
            foreach (var beloebListe in rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "BeloebListe"))
            {
                if (HasRapportOplysningBeloebKvalifikatorKode(beloebListe, kvalifikator))
                {
                    var beloebElementOrDefault = beloebListe.Descendants(Ns.PersonSkatNs + "RapportOplysningBeloeb").SingleOrDefault();
                    return beloebElementOrDefault == null ? null : beloebElementOrDefault.Value;
                }
            }
            return "";
        }

        internal static String FromIdentifikator(XElement rapportOplysningStruktur, string kvalifikator)
        {
            // A "UID" match resolves to empty, which ValueOrEmpty treats as not found before
            // moving on.
            foreach (var identifikationListe in rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "IdentifikationListe"))
            {
                if (HasRapportOplysningIdentifikationKvalifikatorKode(identifikationListe, kvalifikator))
                {
                    if (kvalifikator == "UID")
                        return ""; //Return an empty UID because we don't know it yet.
                    
                    throw new NotImplementedException("FromIdentifikator");
                }
            }
            return "";
        }

        /// <summary>
        /// Dispatches on the query's type to the matching reader, with amounts and percentages
        /// passed through Numbers. Unknown gives "", so ValueOrEmpty keeps searching; an enum value
        /// not listed throws.
        /// </summary>
        private static String ResolveValue(XElement rapportOplysningStruktur, IR75Query query, string kvalifikator) {
            switch (query.OioType) {
                case OioTypeEnum.Belob:
                    return Numbers.ConvertUsToDkWithZeroDecimalsOrValue(
                        FromBeloeb(rapportOplysningStruktur, kvalifikator));
                case OioTypeEnum.Dato:
                    return FromDato(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Identifikator:
                    return FromIdentifikator(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Indikator:
                    return FromIndikator(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Kode:
                    return FromKode(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Kvantitet:
                    return FromKvantitet(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Landekode:
                    return FromLandekode(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Procent:
                    return Numbers.ConvertUsToDkWithTwoDecimalsOrValue(FromProcent(rapportOplysningStruktur, kvalifikator));
                case OioTypeEnum.Tal:
                    return FromTal(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Tekst:
                    return FromTekst(rapportOplysningStruktur, kvalifikator);
                case OioTypeEnum.Unknown:
                    return "";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds a Periode from every period structure in the date lists and keeps the one whose
        /// qualifier matches; none gives "", while two matches make SingleOrDefault throw, and that
        /// exception leaves ValueOrEmpty.
        /// </summary>
        internal static String FromDato(XElement rapportOplysningStruktur, string kvalifikator) {
            return rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "DatoListe")
                 .SelectMany(datoListe => datoListe.Descendants(Ns.PersonSkatNsWs + "RapportOplysningPeriodeStruktur"))
                 .Select(periodeStruktur => new Periode(periodeStruktur))
                 .SingleOrDefault(periode => periode.RapportOplysningPeriodeKvalifikatorKode == kvalifikator)
                ?.ValueOrEmpty ?? "";
        }

        /// <summary>
        /// Same pattern as FromDato, applied to percentage structures.
        /// </summary>
        internal static String FromProcent(XElement rapportOplysningStruktur, string kvalifikator) {
            var procent = rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "ProcentListe")
                .SelectMany(procentListe => procentListe.Descendants(Ns.PersonSkatNsWs + "RapportOplysningProcentStruktur"))
                .Select(procentStruktur => new Procent(procentStruktur))
                .SingleOrDefault(procent1 => procent1.RapportOplysningProcentKvalifikatorKode == kvalifikator);
            return procent?.ValueOrEmpty ?? "";
        }

        /// <summary>
        /// Same pattern for marking structures, returning the marking text; FromKode and
        /// FromIndikator post-process this result.
        /// </summary>
        internal static String FromMarkering(XElement rapportOplysningStruktur, string kvalifikator) {
            var markering = rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "MarkeringListe")
                .SelectMany(markeringListe => markeringListe.Descendants(Ns.PersonSkatNsWs + "RapportOplysningMarkeringStruktur"))
                .Select(markeringStruktur => new Markering(markeringStruktur))
                .SingleOrDefault(markering1 => markering1.RapportOplysningMarkeringKvalifikatorKode == kvalifikator);
            return markering?.RapportOplysningMarkeringTekst ?? "";
        }

        internal static String FromTekst(XElement rapportOplysningStruktur, string kvalifikator) {
            throw new NotImplementedException("FromTekst");
        }
        internal static String FromTal(XElement rapportOplysningStruktur, string kvalifikator) {
            throw new NotImplementedException("FromTal");
        }
        internal static String FromLandekode(XElement rapportOplysningStruktur, string kvalifikator) {
            throw new NotImplementedException("FromLandekode");
        }
        /// <summary>
        /// Same pattern for quantity structures.
        /// </summary>
        internal static String FromKvantitet(XElement rapportOplysningStruktur, string kvalifikator) {
            var kvantum = rapportOplysningStruktur.Descendants(Ns.PersonSkatNsWs + "KvantumListe")
                .SelectMany(kvantumListe => kvantumListe.Descendants(Ns.PersonSkatNsWs + "RapportOplysningKvantumStruktur"))
                .Select(kvantumStruktur => new Kvantum(kvantumStruktur))
                .SingleOrDefault(kvantum1 => kvantum1.RapportOplysningKvantumKvalifikatorKode == kvalifikator);
            return kvantum?.ValueOrEmpty ?? "";
        }
        internal static String FromKode(XElement rapportOplysningStruktur, string kvalifikator) {
           return FilterKodeText(FromMarkering(rapportOplysningStruktur, kvalifikator));
        }
        internal static String FromIndikator(XElement rapportOplysningStruktur, string kvalifikator) {
            return FilterIndikator(FromMarkering(rapportOplysningStruktur, kvalifikator));
        }

        internal static IEnumerable<XElement> RapportOplysningerGrupperStrukturerIn(XContainer data) {
            return data.Descendants(Ns.PersonSkatNsWs + "RapportOplysningGruppeStruktur");
        }
        internal static IEnumerable<XElement> RapportOplysningerIn(XContainer data) {
            return data.Descendants(Ns.PersonSkatNsWs + "RapportOplysningStruktur");
        }

        /// <summary>
        /// Keeps structures containing, at any depth, a number identifier equal to indeks; if
        /// structures nest, an ancestor matches along with the nested one.
        /// </summary>
        internal static IEnumerable<XElement> RapportOplysningStrukturerByIndeks(XContainer data, string indeks) {
            return RapportOplysningerIn(data)
                .Where(x => x.Descendants(Ns.PersonSkatNs + "RapportOplysningNummerIdentifikator").Any(nummerIdentifikatorElement => nummerIdentifikatorElement.Value == indeks));
        }

        /// <summary>
        /// Text before the first ':'; a path without one is its own index.
        /// </summary>
        private static string IndeksFromPath(string path) {
            return path.Split(PathSeparator)[0];
        }

        /// <summary>
        /// Second segment or "": "A:X:Y" gives "X" and anything after it is ignored.
        /// </summary>
        private static string KvalifikatorFromPath(string path) {
            var result = path.Split(PathSeparator);
            return result.Length >= 2 ? result[1] : "";
        }

    }
}
