// Stand-in for the tax authority's PersonKontrolOplysningHent (R75, tests only): answers the control data for a CPR
// and year from the data file's third-party amounts and the submissions kept by the stand-in.
using System.Globalization;
using System.Xml.Linq;

namespace TaxServer;

public static class KontrolOplysning
{
    static readonly XNamespace Ws = "urn:oio:skat:personskat:ws:1.0.0", Ps = "urn:oio:skat:personskat:1.0.0",
        CprNs = "http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/", Dtm = "http://rep.oio.dk/oib/dato.tid.maal/xml.schema/",
        Virk = "http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/";

    static XElement X(string name, params object[] content) => new(Ws + name, content);
    static XElement P(string name, object value) => new(Ps + name, value);
    static string Tal(decimal d) => d.ToString(CultureInfo.InvariantCulture);

    public static XElement Hent(XElement request, Data data, Store store)
    {
        var cpr = request.Element(Ws + "PersonAar")?.Element(CprNs + "PersonCivilRegistrationIdentifier")?.Value.Trim();
        var aar = request.Element(Ws + "PersonAar")?.Element(Dtm + "AarIdentifikator")?.Value.Trim();
        var se = request.Element(Virk + "VirksomhedSENummerIdentifikator")?.Value.Trim();
        var fejl = new List<(int, string)>();
        if (!Check.Cpr(cpr)) fejl.Add((1001, $"CPR-nummer '{cpr}' er ugyldigt"));
        else if (!data.Personer.ContainsKey(cpr)) fejl.Add((1002, $"CPR-nummer {cpr} er ukendt"));
        if (!int.TryParse(aar, out var year) || aar.Length != 4) fejl.Add((1003, $"Indkomstår '{aar}' er ugyldigt"));
        if (se != null && !Check.Se(se)) fejl.Add((1004, $"SE-nummer '{se}' er ugyldigt"));
        else if (se != null && fejl.Count == 0 && data.Autorisationer.GetValueOrDefault((se, cpr)) < DateTime.Today)
            fejl.Add((1006, $"SE-nummer {se} har ingen gyldig autorisation for {cpr}"));

        var svar = X("HovedOplysningerSvar",
            X("TransaktionIdentifikator", request.Element(Ws + "HovedOplysninger")?.Element(Ws + "TransaktionIdentifikator")?.Value),
            X("TransaktionTid", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")),
            X("SvarStruktur", fejl.Select(x => X("FejlStruktur", X("FejlIdentifikator", x.Item1), X("FejlTekst", x.Item2)))));
        if (fejl.Count > 0) return X("PersonKontrolOplysningHent_O", svar);

        Aarsdata iAar, sidsteAar;
        lock (store.Lock) (iAar, sidsteAar) = (store.Get(cpr, aar), store.Get(cpr, (year - 1).ToString()));
        decimal? Selvangivet(Aarsdata kept, string nr) => Check.Decimal(kept?.Felter.GetValueOrDefault(nr));
        var kontrol = data.Kontrol.Where(k => k.Cpr == cpr && k.Aar == aar).ToList();

        // Group 20: one item per Danish field with an amount: last year's (SIB), this year's submitted (SAB), third-party (KTB).
        var felter = kontrol.Select(k => k.Felt).Concat(iAar?.Felter.Keys.AsEnumerable() ?? []).Concat(sidsteAar?.Felter.Keys.AsEnumerable() ?? [])
            .Distinct().OrderBy(int.Parse).Select(nr =>
            {
                var beloeb = new[] { ("SIB", Selvangivet(sidsteAar, nr)), ("SAB", Selvangivet(iAar, nr)),
                    ("KTB", kontrol.Where(k => k.Felt == nr).Select(k => (decimal?)k.Beloeb).FirstOrDefault()) }.Where(b => b.Item2 != null).ToList();
                if (beloeb.Count == 0) return null;
                var felt = data.Felter.GetValueOrDefault(nr);
                return X("RapportOplysningStruktur", P("RapportOplysningNummerIdentifikator", nr), P("RapportOplysningNavn", felt.Tekst ?? "Felt " + nr),
                    X("ReferenceListe", P("RapportOplysningReferenceKvalifikatorKode", "SFE"), P("RapportOplysningReferenceTekst", nr)),
                    X("MarkeringListe", felt.Rubrik == null ? null : X("RapportOplysningMarkeringStruktur",
                        P("RapportOplysningMarkeringKvalifikatorKode", "HFS"), P("RapportOplysningMarkeringKode", felt.Rubrik), P("RapportOplysningMarkeringTekst", felt.Tekst))),
                    beloeb.Select(b => X("BeloebListe", P("RapportOplysningBeloebKvalifikatorKode", b.Item1), P("RapportOplysningBeloeb", Tal(b.Item2.Value)), P("ValutaKode", "DKK"))));
            }).Where(x => x != null).ToList();

        // Group 21: one sequence per kept foreign entry, referenced by its SkatId, with the values the data file numbers.
        var poster = (iAar?.Poster ?? []).Select((post, i) => X("RapportOplysningSekvensStruktur",
            P("RapportOplysningSekvensNummerIdentifikator", i + 1), P("RapportOplysningSekvensNavn", post.Art),
            X("RapportOplysningStrukturListe", post.Vaerdier.Where(v => data.Numre.ContainsKey(v.Name.LocalName)).Select(v =>
            {
                var (indeks, kvalifikator, felt) = data.Numre[v.Name.LocalName];
                var name = v.Name.LocalName;
                var value = name.EndsWith("Beloeb") ? X("BeloebListe", P("RapportOplysningBeloebKvalifikatorKode", kvalifikator), P("RapportOplysningBeloeb", v.Value), P("ValutaKode", "DKK"))
                    : name.EndsWith("Antal") ? X("KvantumListe", X("RapportOplysningKvantumStruktur", P("RapportOplysningKvantumKvalifikatorKode", kvalifikator), P("RapportOplysningKvantumMaal", v.Value), P("RapportOplysningKvantumEnhedKode", "DAG")))
                    : name.EndsWith("Procent") ? X("ProcentListe", X("RapportOplysningProcentStruktur", P("RapportOplysningProcentKvalifikatorKode", kvalifikator), P("RapportOplysningProcent", v.Value)))
                    : name.EndsWith("Dato") ? X("DatoListe", X("RapportOplysningPeriodeStruktur", P("RapportOplysningPeriodeKvalifikatorKode", kvalifikator), X("Periode", P("RapportOplysningPeriodeDato", v.Value))))
                    : X("MarkeringListe", X("RapportOplysningMarkeringStruktur", P("RapportOplysningMarkeringKvalifikatorKode", kvalifikator), P("RapportOplysningMarkeringKode", v.Value),
                        P("RapportOplysningMarkeringTekst", name.EndsWith("Indikator") ? $"{name}? {(v.Value is "true" or "1" ? "Ja" : "Nej")}" : v.Value)));
                return X("RapportOplysningStruktur", P("RapportOplysningNummerIdentifikator", indeks), P("RapportOplysningNavn", name),
                    X("ReferenceListe", P("RapportOplysningReferenceKvalifikatorKode", "UID"), P("RapportOplysningReferenceTekst", post.SkatId)),
                    felt == null ? null : X("ReferenceListe", P("RapportOplysningReferenceKvalifikatorKode", "SFE"), P("RapportOplysningReferenceTekst", felt)), value);
            }))));

        return X("PersonKontrolOplysningHent_O", new XAttribute(XNamespace.Xmlns + "ps", Ps), svar, X("KontrolOplysningPersonRapport",
            new XElement(CprNs + "PersonCivilRegistrationIdentifier", cpr), X("PersonName", data.Personer[cpr]),
            X("RapportOplysningGruppeStrukturListe",
                X("RapportOplysningGruppeStruktur", P("RapportOplysningGruppeIdentifikator", "20"), P("RapportOplysningGruppeNavn", "Selvangivelse"),
                    X("RapportOplysningSekvensListe", X("RapportOplysningSekvensStruktur", P("RapportOplysningSekvensNummerIdentifikator", 1),
                        P("RapportOplysningSekvensNavn", "Selvangivelse " + aar), X("RapportOplysningStrukturListe", felter)))),
                X("RapportOplysningGruppeStruktur", P("RapportOplysningGruppeIdentifikator", "21"), P("RapportOplysningGruppeNavn", "Udenlandske forhold"),
                    X("RapportOplysningSekvensListe", poster)))));
    }
}
