/*
 * Read access to NOVA XML: one XElement sequence per kind of data, from Virksomhed and Ejendom to
 * AktierOgInvesteringsbeviser and RenterOgFormue, plus lookups that narrow a sequence or a form
 * down to a single field element by key, person or value.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface INovaXml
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
        IEnumerable<XElement> AktierOgInvesteringsbeviser { get; }
        IEnumerable<XElement> RenterOgFormue { get; }

        /// <summary>
        /// Takes the person as an int, whereas FormFeltByNameCommaSeparated takes the person as the
        /// string valgtPerson and has no element argument.
        /// </summary>
        XElement FormFeltByName(XElement element, string keyMagnus, int person);
        XElement FormFeltByNameCommaSeparated(string keyMagnus, string valgtPerson);
        /// <summary>
        /// Looks up a field by key within one Virksomhed element, while GetFelt looks one up across
        /// any sequence of elements.
        /// </summary>
        XElement GetVirksomhedsFelt(XElement xmlVirksomhed, string keyMagnus);
        XElement GetFelt(IEnumerable<XElement> elements, string keyMagnus);
        
        /// <summary>
        /// Matches a form by a unique NOVA value and a SKAT NOVA id; by its name, callers must
        /// handle a null result.
        /// </summary>
        XElement GetFormWithTwoFieldsOrNull(string uniqueNovaValue, string skatNovaId);
    }
}
