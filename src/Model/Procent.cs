/*
 * Reads the qualifier code and the raw percentage text from one procent structure element, giving
 * an empty string for either when it is absent.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Procent
    {
        private readonly XElement _procentStruktur;

        public Procent(XElement rapportOplysningProcentStrukturType)
        {
            _procentStruktur = rapportOplysningProcentStrukturType ?? throw new ArgumentNullException(nameof(rapportOplysningProcentStrukturType));
        }

        public string RapportOplysningProcentKvalifikatorKode => _procentStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningProcentKvalifikatorKode).SingleOrDefault()?.Value ?? "";

        public string ValueOrEmpty
        {
            // Returns the text unparsed. More than one match throws InvalidOperationException.
            get { return _procentStruktur.Descendants(Ns.PersonSkatNs + Ns.RapportOplysningProcent).SingleOrDefault()?.Value ?? ""; }
        }
    }
}
