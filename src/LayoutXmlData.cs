using System;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class LayoutXmlData : ILayoutXmlData
    {
        private readonly XDocument _taxpayerDocument;

        public LayoutXmlData(XDocument taxpayerDocument)
        {
            _taxpayerDocument = taxpayerDocument ?? throw new ArgumentNullException(nameof(taxpayerDocument));
        }

        /// <summary>
        /// SingleOrDefault throws when more than one Skema carries the same SaProId, and returns
        /// null when none matches.
        /// </summary>
        public XElement SkemaByIdOrNull(string saProId) => _taxpayerDocument.Descendants("Skema").SingleOrDefault(e => e.Attribute("SaProId")?.Value == saProId);
    }
}
