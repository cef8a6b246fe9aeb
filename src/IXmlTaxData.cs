/*
 * Declares ten read-only sequences of XML elements, one per tax data section, alongside the date
 * format inherited from IDateFormat. Callers can read each section, but the interface offers no
 * setter for any of them.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IXmlTaxData : IDateFormat
    {
        IEnumerable<XElement> Virksomhed { get; }
        IEnumerable<XElement> UdenlandskIndkomstOgFradrag { get; }
        IEnumerable<XElement> UdenlandskeLoenindkomster { get; }
        IEnumerable<XElement> UdenlandskIndkomstOgFradragNy { get; }
        IEnumerable<XElement> UdenlandskVirksomhed { get; }
        IEnumerable<XElement> Ejendom { get; }
        IEnumerable<XElement> EjendomIUdlandet { get; }
        IEnumerable<XElement> Servicefradrag { get; }
        IEnumerable<XElement> RenteudgifterAfAndenGaeld { get; }
        IEnumerable<XElement> Underholdsbidrag { get; }
    }
}
