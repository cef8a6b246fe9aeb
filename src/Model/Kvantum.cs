/*
 * Wraps one quantity structure element and reads single values from its descendants in the
 * PersonSkatNs namespace. Each property searches the whole subtree on every call and gives "" when
 * the element is absent. SingleOrDefault throws InvalidOperationException when the subtree holds
 * more than one match.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Reads a quantity record and returns the measure as it appears in the XML.
    /// </summary>
    internal class Kvantum
    {
        private readonly XElement _kvantumStruktur;

        public Kvantum(XElement rapportOplysningKvantumStrukturType)
        {
            _kvantumStruktur = rapportOplysningKvantumStrukturType ?? throw new ArgumentNullException(nameof(rapportOplysningKvantumStrukturType));
        }

        public string RapportOplysningKvantumKvalifikatorKode => _kvantumStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningKvantumKvalifikatorKode).SingleOrDefault()?.Value ?? "";

        public string ValueOrEmpty
        {
            get { return _kvantumStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningKvantumMaal).SingleOrDefault()?.Value ?? ""; }
        }
    }
}
