/*
 * Collects the XML vocabulary that the model classes read: string constants whose values equal
 * their own names and serve as element local names, the XNamespace values those names are joined
 * with, and name groups built from the constants. A name matches an element only when it is joined
 * with the namespace the input uses for it. StartDate, EndDate and DateInterval, for example, each
 * pair with a different namespace below. The helper at the end does the single-match descendant
 * lookup under PersonSkatNs that Periode and Procent also write inline.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Holds only constants and static members, so it acts as a lookup table rather than an object
    /// with state.
    /// </summary>
    internal class Ns
    {
        /// <summary>
        /// The constants below are bare local names with no namespace. Callers add one with the +
        /// operator, as in PersonSkatNs + RapportOplysningProcent, to build an XName.
        /// </summary>
        internal const string KvalifikatorKode = "KvalifikatorKode";
        internal const string HFS = "HFS";
        internal const string SFE = "SFE";
        internal const string UID = "UID";

        internal const string IdentifikationListe = "IdentifikationListe";
        internal const string ReferenceListe = "ReferenceListe";
        internal const string DatoListe = "DatoListe";
        internal const string MarkeringListe = "MarkeringListe";
        internal const string KvantumListe = "KvantumListe";
        internal const string ProcentListe = "ProcentListe";
        internal const string BeloebListe = "BeloebListe";

        internal const string RapportOplysningPeriodeKvalifikatorKode = "RapportOplysningPeriodeKvalifikatorKode";
        internal const string RapportOplysningPeriodeKvalifikatorTekst = "RapportOplysningPeriodeKvalifikatorTekst";
        internal const string RapportOplysningPeriodeDato = "RapportOplysningPeriodeDato";
        internal const string RapportOplysningPeriodeStartAarIdentifikator = "RapportOplysningPeriodeStartAarIdentifikator";
        internal const string RapportOplysningPeriodeSlutAarIdentifikator = "RapportOplysningPeriodeSlutAarIdentifikator";
        internal const string RapportOplysningPeriodeStruktur = "RapportOplysningPeriodeStruktur";
        internal const string DateInterval = "DateInterval";
        internal const string AarIdentifikator = "AarIdentifikator";
        internal const string KvartalKode = "KvartalKode";
        internal const string MaanedKode = "MaanedKode";
        internal const string Periode = "Periode";
        internal const string AarKvartal = "AarKvartal";
        internal const string AarMaaned = "AarMaaned";
        internal const string DatoPeriode = "DatoPeriode";
        internal const string Aarraekke = "Aarraekke";
        internal const string StartDate = "StartDate";
        internal const string EndDate = "EndDate";
        internal const string DurationMeasure = "DurationMeasure";

        internal const string Identifikator = "Identifikator";
        internal const string RapportOplysningIdentifikationKvalifikatorKode = "RapportOplysningIdentifikationKvalifikatorKode";
        internal const string RapportOplysningIdentifikationKvalifikatorTekst = "RapportOplysningIdentifikationKvalifikatorTekst";
        internal const string VirksomhedSENummerIdentifikator = "VirksomhedSENummerIdentifikator";
        internal const string CVRnumberIdentifier = "CVRnumberIdentifier";
        internal const string AuthorityCode = "AuthorityCode";
        internal const string PersonCivilRegistrationIdentifier = "PersonCivilRegistrationIdentifier";
        internal const string SkattecenterKodeIdentifikator = "SkattecenterKodeIdentifikator";

        internal const string RapportOplysningBeloebStruktur = "RapportOplysningBeloebStruktur";
        internal const string RapportOplysningBeloebKvalifikatorKode = "RapportOplysningBeloebKvalifikatorKode";
        internal const string RapportOplysningBeloebKvalifikatorTekst = "RapportOplysningBeloebKvalifikatorTekst";
        internal const string RapportOplysningBeloeb = "RapportOplysningBeloeb";

        internal const string RapportOplysningKvantumKvalifikatorKode = "RapportOplysningKvantumKvalifikatorKode";
        internal const string RapportOplysningKvantumKvalifikatorTekst = "RapportOplysningKvantumKvalifikatorTekst";
        internal const string RapportOplysningKvantumMaal = "RapportOplysningKvantumMaal";
        internal const string RapportOplysningKvantumEnhedKode = "RapportOplysningKvantumEnhedKode";
        internal const string RapportOplysningKvantumStruktur = "RapportOplysningKvantumStruktur";

        internal const string RapportOplysningMarkeringKvalifikatorKode = "RapportOplysningMarkeringKvalifikatorKode";
        internal const string RapportOplysningMarkeringKvalifikatorTekst = "RapportOplysningMarkeringKvalifikatorTekst";
        internal const string RapportOplysningMarkeringKode = "RapportOplysningMarkeringKode";
        internal const string RapportOplysningMarkeringTekst = "RapportOplysningMarkeringTekst";
        
        internal const string RapportOplysningProcentKvalifikatorKode = "RapportOplysningProcentKvalifikatorKode";
        internal const string RapportOplysningProcentKvalifikatorTekst = "RapportOplysningProcentKvalifikatorTekst";
        internal const string RapportOplysningProcent = "RapportOplysningProcent";

        internal const string RapportOplysningStruktur = "RapportOplysningStruktur";
        internal const string RapportOplysningNavn = "RapportOplysningNavn";
        internal const string RapportOplysningNummerIdentifikator = "RapportOplysningNummerIdentifikator";
        internal const string RapportOplysningReferenceKvalifikatorKode = "RapportOplysningReferenceKvalifikatorKode";
        internal const string RapportOplysningGruppeStruktur = "RapportOplysningGruppeStruktur";
        internal const string RapportOplysningReferenceTekst = "RapportOplysningReferenceTekst";
        internal const string RapportOplysningStrukturListe = "RapportOplysningStrukturListe";
        internal const string RapportOplysningProcentStruktur = "RapportOplysningProcentStruktur";
        internal const string RapportOplysningMarkeringStruktur = "RapportOplysningMarkeringStruktur";

        /// <summary>
        /// XName equality compares the namespace string exactly, so these URIs must match the input
        /// character for character. Any difference makes every lookup that uses the namespace
        /// return null.
        /// </summary>
        internal static readonly XNamespace PersonSkatNs = "urn:oio:skat:personskat:1.0.0";
        internal static readonly XNamespace PersonSkatNsWs = "urn:oio:skat:personskat:ws:1.0.0";
        /// <summary>
        /// StartDate, EndDate and DateInterval live in three separate namespaces, so each name must
        /// be paired with its own namespace here, as DatoPeriode does in Periode.cs.
        /// </summary>
        internal static readonly XNamespace StartDateNs = "http://rep.oio.dk/xkom.dk/xml/schemas/2006/09/01/";
        internal static readonly XNamespace EndDateNs = "http://rep.oio.dk/xkom.dk/xml/schemas/2007/04/15/";
        internal static readonly XNamespace DateIntervalNs = "http://rep.oio.dk/xkom.dk/xml/schemas/2007/09/01/";
        internal static readonly XNamespace DatoTidMaalNs = "http://rep.oio.dk/oib/dato.tid.maal/xml.schema/";
        internal static readonly XNamespace KvartalKodeNs = "urn:oio:oib:oekonomiskat:1.1.0";

        /// <summary>
        /// Seven list element names, one per kind of report value. They are held in an array, so
        /// enumeration follows the order shown.
        /// </summary>
        internal static IReadOnlyCollection<string> ListNames = new[] {
                    IdentifikationListe, ReferenceListe, MarkeringListe, BeloebListe, KvantumListe, ProcentListe, DatoListe
                };

        /// <summary>
        /// Seven qualifier code element names, one per value kind. KvalifikatorKodeNamesWithValues
        /// below is derived from this field, so this field must stay declared above it.
        /// </summary>
        internal static IReadOnlyCollection<string> KvalifikatorKodeNames = new[] {
                    RapportOplysningMarkeringKvalifikatorKode, RapportOplysningIdentifikationKvalifikatorKode,
                    RapportOplysningReferenceKvalifikatorKode, RapportOplysningBeloebKvalifikatorKode,
                    RapportOplysningProcentKvalifikatorKode, RapportOplysningPeriodeKvalifikatorKode,
                    RapportOplysningKvantumKvalifikatorKode
                };

        /// <summary>
        /// Static initializers run in declaration order, so KvalifikatorKodeNames is already set
        /// here. Moving this field above it would pass null to Except and fail type initialization.
        /// Except keeps the first sequence's order and leaves five names: the Markering, Beloeb,
        /// Procent, Periode and Kvantum qualifier codes. ToArray runs the query once, so later
        /// reads reuse the result.
        /// </summary>
        internal static IReadOnlyCollection<string> KvalifikatorKodeNamesWithValues = KvalifikatorKodeNames.Except(new[] {
                        RapportOplysningIdentifikationKvalifikatorKode, RapportOplysningReferenceKvalifikatorKode
                    }).ToArray();

        /// <summary>
        /// Searches all descendants, not only direct children, for an element with this name in
        /// PersonSkatNs. It returns null when there is none. SingleOrDefault throws
        /// InvalidOperationException when two or more match, so the name must be unique within the
        /// subtree.
        /// </summary>
        internal static XElement ListStrukturElementOrNull(XElement listSubstruktur, string kvalifikatorKode)
        {
            return listSubstruktur.Descendants(PersonSkatNs + kvalifikatorKode).SingleOrDefault();
        }
    }
}
