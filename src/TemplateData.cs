/*
 * Loads the XML layout named by the layout command-line argument and validates its Felt
 * definitions before handing it out. Template reads and checks the file again on every access. It
 * throws InvalidOperationException on missing or duplicate Ids, a missing or unknown OIOType, a
 * missing Rubrik, or repeated NovaId values not listed among the settings' allowed duplicates.
 * SkemaGruppes builds its group list from the first successful Template read and returns the same
 * cached list afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using log4net;
using OIOType = Dk.Zentevia.Tax.SAPro.Model.Felter.OioTypeEnum;

namespace Dk.Zentevia.Tax.SAPro {
    internal class TemplateData : ITemplateData {
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;
        private readonly ISettingsAdapter _settingsAdapter;
        private bool _hasLoadetSkemaGrupper;
        private readonly List<SkemaGruppe> _skemaGruppes;

        public TemplateData(ICommandlineArgs args, ISettingsAdapter settingsAdapter, IFileSystem fileSystem) {
            _args = args ?? throw new ArgumentNullException("args");
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException("settingsAdapter");
            _fileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
            _skemaGruppes = new List<SkemaGruppe>();
        }

        /// <summary>
        /// Nothing is cached here: each get reloads the file and repeats every check in
        /// CheckTemplateData.
        /// </summary>
        public XDocument Template {
            get {
                var layoutPath = _args["layout"];
                var doc = _fileSystem.LoadXDocFromFile(layoutPath);

                CheckTemplateData(doc, _settingsAdapter);

                return doc;
            }
        }

        /// <summary>
        /// Each group gets a new random Guid when first loaded. Because the list is cached,
        /// repeated reads on one instance see the same ids, while a new instance gets different
        /// ones. A missing name attribute gives a null name.
        /// </summary>
        public IEnumerable<SkemaGruppe> SkemaGruppes {
            get {
                if (_hasLoadetSkemaGrupper)
                    return _skemaGruppes;

                var gruppesX = Template.Descendants("SkemaGruppe")
                    .Select(x => new SkemaGruppe(x.Attribute("name")?.Value, Guid.NewGuid()));

                _hasLoadetSkemaGrupper = true;
                _skemaGruppes.AddRange(gruppesX);
                return _skemaGruppes;
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> FindFelterWithFeltNummer(XContainer templateOrNull) {
            return templateOrNull
                .Descendants("Felt")
                .Select(x => new KeyValuePair<string, string>(x.Element("Id")?.Value, x.Element("FeltNr")?.Value))
                .Where(kv => !string.IsNullOrWhiteSpace(kv.Value))
                .ToList();
        }

        /// <summary>
        /// The checks run in order and the first failing one throws, so later checks can rely on
        /// earlier ones; for example, by the duplicate check every Id is already known to be
        /// non-blank.
        /// </summary>
        private static IEnumerable<XElement> CheckTemplateData(XContainer templateLayout, ISettingsAdapter settingsAdapter) {
            void CheckOioNames(List<XElement> felter) {
                foreach (var felt in felter) {
                    // SingleOrDefault throws InvalidOperationException if a Felt has more than one
                    // OIONavn ending in CountryIdentificationCode. A single match is only logged,
                    // with newlines removed so the element fits on one log line.
                    var oioNavnEl = felt.Elements("OIONavn").SingleOrDefault(x => x.Value.EndsWith("CountryIdentificationCode"));
                    if (oioNavnEl != null) {
                        Log.Error($"Found Felt definition with incorrect CountryIdentificationCode: {felt.ToString().Replace(Environment.NewLine, "")}");
                    }
                }
            }

            const string novaId = "NovaId";
            var elements = templateLayout.Descendants("Felt").ToList();

            // The exception message lists the XML of each offending Felt.
            var missingId = elements.Where(x => string.IsNullOrWhiteSpace(x.Element("Id")?.Value)).ToList();
            if (missingId.Any()) {
                var aggregatedMissingId = string.Join(Environment.NewLine, missingId);
                throw new InvalidOperationException($"Felter without id found in xml: {aggregatedMissingId}");
            }

            // Ids are compared as exact strings, so "A" and "a" are different keys; two Felt
            // elements with Id A produce a message ending in A.
            var duplicateId = elements.GroupBy(x => x.Element("Id")?.Value).Where(grouping => grouping.Count() > 1).Select(g => g.Key).ToList();
            if (duplicateId.Any()) {
                var aggregated = string.Join(";", duplicateId);
                throw new InvalidOperationException($"Duplicate key error in layoutfile: {aggregated}");
            }

            if (elements.Any(x => string.IsNullOrWhiteSpace(x.Element("OIOType")?.Value))) {
                throw new InvalidOperationException("felter without OIOType found");
            }

            // Each OIOType must equal an OioTypeEnum member name exactly, including case.
            var knownOiotypes = Enum.GetNames(typeof(OIOType));
            foreach (var oiotype in elements.Select(x => x.Element("OIOType")?.Value).Distinct().ToList()) {
                if (!knownOiotypes.Contains(oiotype)) {
                    throw new InvalidOperationException("!knownOiotypes.Contains(oiotype), oiotype " + oiotype);
                }
            }

            // Only a missing Rubrik element fails; an empty Rubrik element has Value "" and
            // passes.
            bool DoesNotHaveRubrikElement(XElement x) => x.Element("Rubrik")?.Value == null;

            // Keeps the felter whose element named by key exists and has non-empty text; the rest
            // take no part in the NovaId check.
            IEnumerable<XElement> RemoveFelterWithNovaIdWithEmptyValues(IEnumerable<XElement> elements2, string key) {
                return elements2.Where(xElement => !string.IsNullOrEmpty(xElement.Element(key)?.Value));
            }

            if (elements.Any(DoesNotHaveRubrikElement)) {
                var aggregated = string.Join(Environment.NewLine, elements.Where(DoesNotHaveRubrikElement));
                throw new InvalidOperationException("felter without Rubrik found: " + aggregated);
            }

            CheckOioNames(elements);


            // A NullReferenceException inside this block is logged at debug level and validation
            // ends normally, while the InvalidOperationException for duplicate NovaIds is not
            // caught and propagates.
            try {
                var elementsWithNovaId = RemoveFelterWithNovaIdWithEmptyValues(elements, novaId).ToList();

                // NovaId values listed in AllowedDuplicateEntries are dropped before grouping, so
                // they may repeat any number of times.
                var allowedDuplicates = settingsAdapter.AllowedDuplicateEntries.ToArray();
                var duplicateNovaIds = elementsWithNovaId
                    .Where(x => !allowedDuplicates.Contains(x.Element(novaId)?.Value))
                    .GroupBy(m => m.Element(novaId)?.Value)
                    .Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                if (duplicateNovaIds.Any()) {
                    var duplicateKeys = "Keys: " + string.Join(";", duplicateNovaIds);
                    throw new InvalidOperationException($"Duplicate keys in  found in xml {duplicateKeys}");
                }

                elementsWithNovaId.ToDictionary(m => m.Element("Id")?.Value, m => m.Element(novaId).Value);
            }
            catch (NullReferenceException) {
                Log.Debug("En klovn har fucket up mappingfilen (Id, ClassicId, NovaId) ");
            }

            // Template ignores this return value.
            return elements;
        }

        /// <summary>
        /// The logger is named after the TemplateData type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
