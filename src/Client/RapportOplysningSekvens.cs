/*
 * Wraps one report-information sequence from the PersonKontrolOplysningHent web service and
 * exposes its name, number identifier and the structures it contains. The structures are wrapped
 * in RapportOplysningStruktur objects, and an absent list becomes an empty sequence so callers can
 * always enumerate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class RapportOplysningSekvens
    {
        private readonly Guid _id;
        private readonly RapportOplysningSekvensStrukturType _sekvensStruktur;

        public RapportOplysningSekvens(RapportOplysningSekvensStrukturType sekvensStruktur)
        {
            _sekvensStruktur = sekvensStruktur ?? throw new ArgumentNullException(nameof(sekvensStruktur));
            // Every instance keeps default(Guid), so Id does not tell two sequences apart.
            _id = default(Guid);

            // rapportoplysning/standardrapportoplysning (i.e. Data.standardrapportoplysning.rapportoplysning)
            // rapportoplysning/oplysningsrapport(i.e. Data.oplsyningsrapport)
        }

        public Guid Id => _id;
        /// <summary>
        /// Resolved again on every read; Select is deferred, so each enumeration creates new
        /// wrapper objects.
        /// </summary>
        public IEnumerable<RapportOplysningStruktur> RapportOplysningStrukturer => ResolveRapportStruktur(_sekvensStruktur);
        public string SekvensNavn => _sekvensStruktur.RapportOplysningSekvensNavn;
        public string SekvensNummerIdentifikator => _sekvensStruktur.RapportOplysningSekvensNummerIdentifikator;


        private static IEnumerable<RapportOplysningStruktur> ResolveRapportStruktur(RapportOplysningSekvensStrukturType sekvensStruktur)
        {
            var strukturer = sekvensStruktur.RapportOplysningStrukturListe?.Select(x => new RapportOplysningStruktur(x));

            // The null-conditional gives null when the service sent no structure list.
            if (strukturer == null)
            {
                // ellers undtagelse i hentPersonOplysning, hvis int. fejl. pt. kun med SENR (ikke med CPR)
                strukturer = Enumerable.Empty<RapportOplysningStruktur>();
            }

            return strukturer;
        }
    }
}
