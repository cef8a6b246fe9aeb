/*
 * Checks an XML layout template and, if any element carries a FeltNr, gives the field creator a
 * map from each Felt's Id to its FeltNr. The public method takes the template from the injected
 * template data and passes it, with the settings, to a static routine. That routine runs the
 * sanity checks first and builds the map only after they pass. The checks throw
 * InvalidOperationException on repeated Ids, a missing OIOType or Rubrik child, or a NovaId value
 * shared by several Felt elements that is not listed as an allowed duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class DictionaryBuilder : IDictionaryBuilder
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ITemplateData _templateData;
        private readonly ISettingsAdapter _settingsAdapter;

        public DictionaryBuilder(ITemplateData templateData, ISettingsAdapter settingsAdapter)
        {
            _templateData = templateData ?? throw new ArgumentNullException(nameof(templateData));
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
        }

        public void FillStructuresInFeltCreater(IFeltCreater feltCreater)
        {
            DoFillStructuresInFeltCreater(_templateData.Template, feltCreater, _settingsAdapter);
        }

        internal static void DoFillStructuresInFeltCreater(XDocument templateLayout, IFeltCreater feltCreater, ISettingsAdapter settingsAdapter)
        {
            // Its returned list is discarded, so the call only validates, and any check failure
            // aborts before IdFelt is assigned.
            FillIdRubrikAllAndSanityCheckData(templateLayout, settingsAdapter, "NovaId");
            Log.Debug("Loadlayout: Vis/angiv andet feltnr.");
            if (templateLayout.Descendants("FeltNr").Any())
            {
                IEnumerable<XElement> felterWithFeltNr = templateLayout.Descendants("Felt").Where(c => c.Descendants("FeltNr").Any());
                // Ids are already proven unique by the check above, so this ToDictionary cannot
                // fail on a duplicate key.
                feltCreater.IdFelt = felterWithFeltNr.ToDictionary(m => m.Element("Id").Value, m => m.Element("FeltNr").Value);
            }
        }

        internal static IEnumerable<XElement> RemoveFelterWithNovaIdWithEmptyValues(IEnumerable<XElement> elements, string key)
        {
            // A Felt with no key child, or with an empty one such as <NovaId/>, is dropped.
            return elements.Where(xElement => !string.IsNullOrEmpty(xElement.Element(key)?.Value));
        }

        private static IEnumerable<XElement> FillIdRubrikAllAndSanityCheckData(XDocument templateLayout, ISettingsAdapter settingsAdapter, string novaId)
        {
            var felter = templateLayout.Descendants("Felt").ToList();
            // For example, two Felt elements with Id "A" make the message end with "A".
            var dupliKeys = felter.GroupBy(m => m.Element("Id").Value).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            if (dupliKeys.Any())
            {
                string dupliKeysStr = string.Join(";", dupliKeys);
                throw new InvalidOperationException("Duplicate key error in layoutfile: " + dupliKeysStr);
            }
            try
            {
                // The dictionary is thrown away; building it dereferences each OIOType child, so a
                // missing one raises an exception that becomes the clearer message below.
                felter.ToDictionary(m => m.Element("Id").Value, m => m.Element("OIOType").Value);
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Wrong/missing OIOType tag in layoutfile");
            }
            try
            {
                felter.ToDictionary(m => m.Element("Id").Value, m => m.Element("Rubrik").Value);
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Wrong/missing Rubrik tag in layoutfile");
            }
            try
            {
                Log.Debug("Loadlayout: mappingXmlField: " + novaId);
                var felterWithNovaId = RemoveFelterWithNovaIdWithEmptyValues(felter, novaId).ToList();

                var allowedDuplicates = settingsAdapter.AllowedDuplicateEntries.ToArray();
                // For example, two Felt elements with NovaId "X" throw unless "X" is among the
                // allowed duplicate entries.
                var keys = felterWithNovaId.Where(x=> !allowedDuplicates.Contains(x.Element(novaId)?.Value))
                    .GroupBy(m => m.Element(novaId)?.Value).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                if (keys.Any())
                {
                    string keysStr = "Keys: " + string.Join(";", keys);
                    // This exception is not a NullReferenceException, so it passes through the
                    // catch below to the caller.
                    throw new InvalidOperationException("Duplicate keys in  found in xml " + keysStr);
                }
                felterWithNovaId.ToDictionary(m => m.Element("Id").Value, m => m.Element(novaId).Value);
            }
            catch (NullReferenceException)
            {
                // Only debug output happens here, and the method still returns the full list.
                Log.Debug("En klovn har fucket up mappingfilen (Id, ClassicId, NovaId) ");
                Mess.DebugShow("En klovn har fucket up mappingfilen (Id, ClassicId, NovaId) ");
            }

            return felter;
        }
    }
}
