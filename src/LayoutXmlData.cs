/*
 * Finds a Skema element anywhere in the layout document by its SaProId attribute.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class LayoutXmlData : ILayoutXmlData
    {
        private readonly XDocument _layoutDocument;

        public LayoutXmlData(XDocument layoutDocument)
        {
            _layoutDocument = layoutDocument ?? throw new ArgumentNullException(nameof(layoutDocument));
        }

        /// <summary>
        /// Returns null when nothing matches and throws when several Skema elements share the id.
        /// </summary>
        public XElement SkemaByIdOrNull(string saProId) => _layoutDocument.Descendants("Skema").SingleOrDefault(e => e.Attribute("SaProId")?.Value == saProId);
    }
}
