/*
 * Prunes and expands the SkemaGruppe and Skema elements of an XML layout template, treating a
 * SaProId attribute as the mark of an identified element. RemoveEmptySkemaGrupper first drops
 * every Skema without a SaProId and then removes each group left empty. It rejects a non-empty
 * group that lacks its own SaProId. ProcessSkema detaches a template Skema from its group and
 * gives the group a fresh GUID SaProId if it has none. It then appends one clone per tax element
 * through a factory supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class SkemaProcessor : ISkemaProcessor
    {
        private static bool DoesNotHaveUniqueId(XElement skemaOrSkemaGruppe)
        {
            var saProId = skemaOrSkemaGruppe.Attribute("SaProId")?.Value;
            return string.IsNullOrWhiteSpace(saProId);
        }

        public void RemoveEmptySkemaGrupper(XDocument templateLayout)
        {
            // ToList completes the lazy search, including its Skema removals and id checks, before
            // any group is removed.
            FindEmptySkemaGrupperRemovesEmptySkemaer(templateLayout).ToList().ForEach(x => x.Remove());
        }

        internal static IEnumerable<XElement> FindEmptySkemaGrupperRemovesEmptySkemaer(XDocument templateLayout)
        {
            var skemaGrupper = templateLayout.Descendants("SkemaGruppe").ToList();
            foreach (var skemaGruppe in skemaGrupper)
            {
                var skemaerWithoutUniqueId = skemaGruppe.Elements("Skema").Where(DoesNotHaveUniqueId);
                skemaerWithoutUniqueId.ToList().ForEach(x => x.Remove());

                // Checked after pruning, so a group whose Skemas all lacked ids counts as empty.
                // An empty group is yielded even if it has no SaProId.
                if (!skemaGruppe.HasElements)
                {
                    yield return skemaGruppe;
                }
                else if (DoesNotHaveUniqueId(skemaGruppe))
                {
                    throw new InvalidOperationException("SkemaGruppe without id found");
                }
            }
        }

        public int ProcessSkema(XElement templateSkema, IEnumerable<XElement> taxElements,
            Func<XElement, XElement, int, XElement> createSkemaFromTemplate)
        {
            var skemaGruppe = templateSkema.Parent;
            if (skemaGruppe == null || skemaGruppe.Name != "SkemaGruppe")
            {
                throw new InvalidOperationException(
                    $"The skema is not in a suitable place in Saprolayout.xml {templateSkema}");
            }

            EnsureSaProIdIsSetOnSkemaGruppe(skemaGruppe);

            var taxElementsList = taxElements.ToList();
            if (!taxElementsList.Any())
            {
                templateSkema.Remove();
                return 0;
            }

            templateSkema.Remove();
            var attribute = new XAttribute("SkemaGruppe", skemaGruppe.Attribute("name")?.Value ?? "");
            templateSkema.Add(attribute);
            var id = 1;
            // Ids start at 1 and advance only when the factory returns a clone. With three
            // elements where the second returns null, the clones get ids 1 and 2 and the method
            // returns 2.
            foreach (var taxElement in taxElementsList)
            {
                var skema = createSkemaFromTemplate(templateSkema, taxElement, id);
                if (skema == null)
                {
                    continue;
                }

                skemaGruppe.Add(skema);
                id++;
            }

            return id-1;
        }

        internal static void EnsureSaProIdIsSetOnSkemaGruppe(XElement skemaGruppe)
        {
            if (DoesNotHaveUniqueId(skemaGruppe))
            {
                SetUniqueSaProId(skemaGruppe);
            }
        }

        internal static void SetUniqueSaProId(XElement skemaOrSkemaGruppe)
        {
            var saProId = Guid.NewGuid();
            skemaOrSkemaGruppe.Add(new XAttribute("SaProId", saProId));
        }
    }
}
