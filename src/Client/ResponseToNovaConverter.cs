/*
 * Turns a Skat response into Nova FORM elements under a Data root. For an error response, Convert
 * takes developer and Skat id pairs from the texts of errors whose FejlIdentifikator is 8000 or
 * more; otherwise ResolveResponseData extracts them. Match pairs each XData with the transient
 * field whose Rettet value equals its developer id and attaches every field sharing that field's
 * key. For each pair, the form is looked up by the Rettet value and the Skat-side Nova id. Its
 * other FIELD then receives the Skat id, and the form is added to the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using log4net;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal partial class ResponseToNovaConverter : IResponseToNovaConverter
    {
        // ReSharper disable MemberCanBePrivate.Global
        // ReSharper disable UnusedMember.Global

        private const string UnikIdentifikationskodeIdentifikator = "UnikIdentifikationskodeIdentifikator";
        internal const string UdviklerUnikIdentifikationskodeIdentifikator = "UdviklerUnikIdentifikationskodeIdentifikator";
        private const string FejlIdentifikator = "FejlIdentifikator";
        private const string FejlTekst = "FejlTekst";

        /// <summary>
        /// Logger named after this class, shared by the static helpers and by XData.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly INovaXml _novaXml;
        private readonly ICommandlineArgs _args;
        private readonly ITransientData _transientData;

        // ReSharper restore MemberCanBePrivate.Global
        // ReSharper restore UnusedMember.Global

        public ResponseToNovaConverter(ITransientData transientData, INovaXml novaXml, ICommandlineArgs args)
        {
            _transientData = transientData ?? throw new ArgumentNullException(nameof(transientData));
            _novaXml = novaXml ?? throw new ArgumentNullException(nameof(novaXml));
            _args = args ?? throw new ArgumentNullException(nameof(args));
        }

        public XElement Convert(IResponseData responseData)
        {
            // Returned as is when nothing resolves or matches, so callers get a Data element even
            // when it is empty.
            var nodes = new XElement("Data");
            var responseXElement = XElement.Parse(responseData.AsXml());
            // The ToList calls run the lazy resolvers once, so the later Any and foreach do not
            // repeat the parsing.
            var xDatas = responseData.IsError ? ResolveResponseDataFromFejlstruktur(responseXElement).ToList() : ResolveResponseData(responseXElement).ToList();
            if (!xDatas.Any()) return nodes;

            var felterWithXElementsAndParentGuid = _transientData.FelterWithXElementsAndParentGuid.ToList();
            var matchedXDatas = Match(xDatas, felterWithXElementsAndParentGuid).ToList();
            if (!matchedXDatas.Any()) return nodes;

            foreach (var xData in matchedXDatas)
            {
                // This Rettet value is the developer id, because Match selected the field by
                // equality with that id.
                var uniqueNovaIdValue = xData.FeltWithXElement.Value.Rettet;
                var skatId = xData.UnikIdentifikationskodeIdentifikatorNovaId;
                var form = _novaXml.GetFormWithTwoFieldsOrNull(uniqueNovaIdValue, skatId);
                // A missing form skips only this entry after logging; the remaining entries are
                // still converted.
                if (form == null)
                {
                    Log.Error(
                        $"Could not resolve a matching form for novaId {uniqueNovaIdValue}, skatId {skatId}");
                    continue;
                }

                var value = xData.XUnikIdentifikationskodeIdentifikator.Value;
                // Sets the one FIELD whose value differs from the developer id to the Skat id.
                // Single throws if the form has zero or several such fields, and that aborts the
                // whole conversion.
                form.Descendants("FIELD")
                    .Single(x => x.Attribute("value")?.Value != uniqueNovaIdValue)
                    .Attribute("value")?.SetValue(value);
                nodes.Add(form);
            }
            
            return nodes;
        }
        

        public string ResponseFilePath => _args[Const.ParamResponseFilePath];

        /// <summary>
        /// Carries one developer id and Skat id pair. Match later sets FeltWithXElement and adds
        /// the Nova fields that share its key, and UnikIdentifikationskodeIdentifikatorNovaId is
        /// read from those fields.
        /// </summary>
        internal class XData
        {
            private readonly List<KeyValuePair<string, IFeltWithXElement>> _skemaElements;

            private readonly XElement _xUdviklerUnikIdentifikationskodeIdentifikator;
            private readonly XElement _xUnikIdentifikationskodeIdentifikator;

            public XData(XElement unikIdentifikationskodeIdentifikator, XElement udviklerUnikIdentifikationskodeIdentifikator)
            {
                _xUnikIdentifikationskodeIdentifikator = unikIdentifikationskodeIdentifikator ?? throw new ArgumentNullException(nameof(unikIdentifikationskodeIdentifikator));
                _xUdviklerUnikIdentifikationskodeIdentifikator = udviklerUnikIdentifikationskodeIdentifikator ?? throw new ArgumentNullException(nameof(udviklerUnikIdentifikationskodeIdentifikator));
                _skemaElements = new List<KeyValuePair<string, IFeltWithXElement>>();
            }

            public XElement XUnikIdentifikationskodeIdentifikator => _xUnikIdentifikationskodeIdentifikator;

            public XElement XUdviklerUnikIdentifikationskodeIdentifikator => _xUdviklerUnikIdentifikationskodeIdentifikator;

            public KeyValuePair<string, IFeltWithXElement> FeltWithXElement { get; set; }

            public string UnikIdentifikationskodeIdentifikatorNovaId
            {
                get
                {
                    // SingleOrDefault gives null when no attached field has this OioNavn and
                    // throws when more than one does.
                    var id = _skemaElements.Where(x => x.Value.OioNavn == UnikIdentifikationskodeIdentifikator).Select(x => x.Value.NovaId).SingleOrDefault();

                    if (id == null)
                    {
                        Log.Error("Could not resolve the matching novaid for Skat. Searched for UnikIdentifikationskodeIdentifikator in Skema");
                    }

                    return id;
                }
            }

            public void AddRange(IEnumerable<KeyValuePair<string, IFeltWithXElement>> skemaElements)
            {
                _skemaElements.AddRange(skemaElements);
            }
        }

        /// <summary>
        /// Matches the word UUID, an equals sign with optional spaces and the rest of the text to
        /// its end. Because . stops at line breaks, the UUID entry must be on the last line.
        /// Example: "fejl UUID = abc, 123" captures "abc, 123".
        /// </summary>
        internal static readonly Regex UuidRegex = new Regex(@"\bUUID\s*\=\s*(.+)?$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        internal static bool MatchesUnikIdentifikationskodeIdentifikator(XElement xElement)
        {
            var localName = xElement.Name.LocalName;
            // The developer name also ends with the plain name, so it is ruled out first:
            // "UdviklerUnikIdentifikationskodeIdentifikator" gives false, while
            // "UnikIdentifikationskodeIdentifikator" alone gives true.
            var endsWithUdviklerUnikIdentifikationskodeIdentifikator = localName.EndsWith(UdviklerUnikIdentifikationskodeIdentifikator);
            return !endsWithUdviklerUnikIdentifikationskodeIdentifikator && localName.EndsWith(UnikIdentifikationskodeIdentifikator);
        }

        internal static IEnumerable<XData> ResolveResponseDataFromFejlTekst(IEnumerable<XElement> fejlIdentifikatorElements)
        {
            foreach (XElement element in fejlIdentifikatorElements)
            {
                var parent = element.Parent;
                // A missing parent gives an empty text, which never matches. A parent with no
                // FejlTekst child, or several, makes Single throw.
                var description = parent?.Elements().Single(x => x.Name.LocalName == FejlTekst).Value ?? "";
                var hasUuid = UuidRegex.IsMatch(description);

                if (!hasUuid)
                {
                    continue;
                }

                var str = UuidRegex.Match(description).Groups[1].Value;
                // Example: "abc, 123" splits into "abc" and " 123", trimmed to developer id abc
                // and Skat id 123. A capture with fewer than two parts, or an empty one, makes the
                // indexing throw.
                var parts = str.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var udviklerId = parts[0].Trim();
                var skatId = parts[1].Trim();
                var udviklerUnikIdentifikationskodeIdentifikator = new XElement(UdviklerUnikIdentifikationskodeIdentifikator, udviklerId);
                var unikIdentifikationskodeIdentifikator = new XElement(UnikIdentifikationskodeIdentifikator, skatId);
                yield return new XData(unikIdentifikationskodeIdentifikator, udviklerUnikIdentifikationskodeIdentifikator);
            }
        }

        internal static IEnumerable<XData> ResolveResponseDataFromFejlstruktur(XElement responseXElement)
        {
            // Only FejlIdentifikator elements valued 8000 or more are used; lower codes produce no
            // XData.
            var fejlIdentifikatorElements = responseXElement.Descendants().Where(MatchesFejlIdentifikatorIn8000Range).ToList();
            if (fejlIdentifikatorElements.Any())
            {
                try
                {
                    // ToList forces the lazy iterator to run inside the try. A throw for any
                    // element is then caught here and the whole result becomes empty instead of
                    // failing Convert.
                    return ResolveResponseDataFromFejlTekst(fejlIdentifikatorElements).ToList();
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }

            return Enumerable.Empty<XData>();
        }

        private static bool MatchesFejlIdentifikatorIn8000Range(XElement xElement)
        {
            if (xElement.Name.LocalName != FejlIdentifikator)
            {
                return false;
            }

            // A null conversion result makes the lifted comparison false, so such elements are
            // left out.
            int? resultValue = xElement.Value?.ConvertToInt();
            return resultValue >= 8000;
        }

        private static IEnumerable<XData> Match(IEnumerable<XData> xDatas, IReadOnlyCollection<KeyValuePair<string, IFeltWithXElement>> feltWithXElements)
        {
            foreach (var xData in xDatas)
            {
                var udviklerId = xData.XUdviklerUnikIdentifikationskodeIdentifikator?.Value;
                // Several Nova fields may share this Rettet value; only the first is used.
                var match = feltWithXElements.Where(x => x.Value.Rettet == udviklerId).ToList();

                if (!match.Any())
                {
                    Log.Error($"Search for matching element by UdviklerUnikIdentifikationskodeIdentifikator in Nova failed for [{udviklerId}] from Skat");
                    // An id with no Nova field is dropped after logging and never reaches Convert.
                    continue;
                }

                var matchElement = match.First();
                xData.FeltWithXElement = matchElement;

                // Every field with the same key as the matched one is attached, and these are the
                // only fields searched for the UnikIdentifikationskodeIdentifikator Nova id.
                var skemaElements = feltWithXElements.Where(x => x.Key == matchElement.Key);
                xData.AddRange(skemaElements);
                yield return xData;
            }
        }
    }
}
