using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Data for the responded taxpayer
    /// </summary>
    internal class TaxPayerData : ITaxPayerData
    {
        private readonly XDocument _taxPayerXDocument;

        public TaxPayerData(XDocument taxpayerDocument)
        {
            _taxPayerXDocument = taxpayerDocument ?? throw new ArgumentNullException(nameof(taxpayerDocument));
        }

        /// <summary>
        /// The same document instance given to the constructor, so edits through it show up in
        /// Skemaer.
        /// </summary>
        public XDocument TaxPayerXDocument => _taxPayerXDocument;

        /// <summary>
        /// Hent en bestemt skema fra modellen. Null hvis den ikke eksisterer eller data er ugyldigt.
        /// </summary>
        /// <param name="saProId"></param>
        /// <returns></returns>
        public XElement SkemaByIdOrNull(string saProId)
        {
            // SingleOrDefault throws when two schemas share a SaProId; no match or an element
            // lacking the attribute gives null only when no other element matches.
            return Skemaer.SingleOrDefault(e => e.Attribute("SaProId")?.Value == saProId);
        }

        /// <summary>
        /// Alle skemaer fra indlæst skatteydermodel
        /// </summary>
        public IEnumerable<XElement> Skemaer => _taxPayerXDocument.Descendants("Skema");
    }
}
