/*
 * Extends the tax XML sections and date format with lookups of single field elements by keyMagnus,
 * chosen by person, position or business element, plus an Initialize step and the income section
 * list.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IXmlDataHandler : IXmlTaxData, IDateFormat
    {
        List<XElement> GetIndkomstSection();
        XElement FormFeltByName(XElement element, string keyMagnus, int person);
        XElement GetSingleOrDefault(List<XElement> xmlDatablok, string keyMagnus, string valgtPerson);
        XElement GetVirksomhedsFelt(XElement xmlVirksomhed, string keyMagnus);
        XElement GetFelt(IEnumerable<XElement> elements, int position, string keyMagnus);
        void Initialize();
    }
}
