using System;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Reads a marking record: its qualifier code and its text as they appear in the XML.
    /// </summary>
    internal class Markering
    {
        private readonly XElement _markeringStruktur;

        public Markering(XElement rapportOplysningMarkeringStrukturType)
        {
            _markeringStruktur = rapportOplysningMarkeringStrukturType ?? throw new ArgumentNullException(nameof(rapportOplysningMarkeringStrukturType));
        }

        public string RapportOplysningMarkeringKvalifikatorKode => _markeringStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningMarkeringKvalifikatorKode).SingleOrDefault()?.Value ?? "";

        public string RapportOplysningMarkeringTekst => _markeringStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningMarkeringTekst).SingleOrDefault()?.Value ?? "";
    }
}
