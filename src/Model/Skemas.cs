/*
 * Helpers for copying and renaming Skema template elements and for reading a form's report action.
 */
using System;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal static class Skemas
    {
        internal static void UpdateSkemaName(XElement skema, Func<string, string> update)
        {
            var skemaName = skema.Attribute("name") ??
                            throw new InvalidOperationException(
                                "Skema without name attribute found " +
                                skema.ToString(SaveOptions.DisableFormatting));
            skemaName.SetValue(update(skemaName.Value));
        }

        internal static void UpdateId(XElement felt, int nextId, string additionalInfo = "")
        {
            var id = felt.Element("Id") ?? throw new InvalidOperationException(
                         "Felt without id element found: " + felt.ToString(SaveOptions.DisableFormatting));
            // The counter goes in front of the original id, with optional extra text between them:
            // nextId 2 and Id "17" give "2,17", or "2,A,17" with additionalInfo "A".
            string newId = string.IsNullOrWhiteSpace(additionalInfo)
                ? $"{nextId},{id.Value}"
                : $"{nextId},{additionalInfo},{id.Value}";
            id.SetValue(newId);
        }

        internal static XElement CreateSkemaFromTemplate(XElement skemaTemplate, Action<XElement> updateSkemaName,
            Action<XElement> updateFeltId)
        {
            // The copy constructor deep-copies the template, so the callbacks edit only the new
            // Skema and the template can be cloned again.
            var newSkema = new XElement(skemaTemplate);
            updateSkemaName(newSkema);
            foreach (var felt in newSkema.Descendants("Felt"))
            {
                updateFeltId(felt);
            }

            return newSkema;
        }
        
        internal static SkemaIndberetActionEnum AsSkemaAction(Skema skema)
        {
            // Any text that Enum.TryParse rejects, including null, maps to Unknown instead of
            // throwing. The name match is case-sensitive.
            return !Enum.TryParse(skema.IndberetAction, out SkemaIndberetActionEnum action) 
                ? SkemaIndberetActionEnum.Unknown 
                : action;
        }
    }
}
