// Stand-in for the tax authority's PersonSelvangivelseOpret (tests only): checks a submitted return, keeps it per
// CPR and year, and answers errors, or an årsopgørelse PDF listing what is kept, with ids for new foreign entries.
using System.Xml.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TaxServer;

public static class Selvangivelse
{
    static readonly XNamespace Ws = "urn:oio:skat:selvangivelse:ws:1.0.0", Sv = "urn:oio:skat:selvangivelse:1.0.0",
        CprNs = "http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/", Dtm = "http://rep.oio.dk/oib/dato.tid.maal/xml.schema/",
        Virk = "http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/";
    static readonly string[] Handling = { "SagHandlingTypeTekst", "UnikIdentifikationskodeIdentifikator", "UdviklerUnikIdentifikationskodeIdentifikator" };

    static XElement X(string name, params object[] content) => new(Ws + name, content);

    public static XElement Opret(XElement request, Data data, Store store)
    {
        var cpr = request.Element(Ws + "Angiver")?.Element(CprNs + "PersonCivilRegistrationIdentifier")?.Value.Trim();
        var aar = request.Element(Dtm + "AarIdentifikator")?.Value.Trim();
        var se = request.Element(Ws + "Indberetter")?.Element(Virk + "VirksomhedSENummerIdentifikator")?.Value.Trim();
        var udviklerSe = request.Element(Ws + "Indberetter")?.Element(Sv + "UdviklerSENummerIdentifikator")?.Value.Trim();
        var fejl = new List<(int, string)>();
        var advis = new List<(int, string)>();

        if (!Check.Cpr(cpr)) fejl.Add((1001, $"CPR-nummer '{cpr}' er ugyldigt"));
        else if (!data.Personer.ContainsKey(cpr)) fejl.Add((1002, $"CPR-nummer {cpr} er ukendt"));
        if (!int.TryParse(aar, out var year) || aar.Length != 4 || year < 2000 || year > DateTime.Today.Year)
            fejl.Add((1003, $"Indkomstår '{aar}' er ugyldigt"));
        if (!Check.Se(se)) fejl.Add((1004, $"Indberetters SE-nummer '{se}' er ugyldigt"));
        if (!Check.Se(udviklerSe)) fejl.Add((1005, $"Udviklers SE-nummer '{udviklerSe}' er ugyldigt"));
        var udloeb = data.Autorisationer.GetValueOrDefault((se ?? "", cpr ?? ""));
        if (fejl.Count == 0 && udloeb == default) fejl.Add((1006, $"SE-nummer {se} har ingen autorisation til at indberette for {cpr}"));
        else if (fejl.Count == 0 && udloeb < DateTime.Today) fejl.Add((1007, $"Autorisationen for SE-nummer {se} udløb {udloeb:yyyy-MM-dd}"));

        lock (store.Lock)
        {
            var old = store.Get(cpr ?? "", aar ?? "");
            var felter = new Dictionary<string, string>(old?.Felter ?? new());
            var poster = new List<Post>(old?.Poster ?? new());
            var oprettet = new List<Post>();

            foreach (var felt in request.Element(Ws + "SelvangivelseFeltListe")?.Elements() ?? Enumerable.Empty<XElement>())
            {
                var nr = felt.Element(Ws + "SelvangivelseFeltNummerIdentifikator")?.Value.Trim() ?? "";
                var vaerdi = felt.Element(Ws + "SelvangivelseFeltVaerdi")?.Value.Trim() ?? "";
                var type = data.Felter.TryGetValue(nr, out var f) ? f.Type : "Beloeb";
                if (!System.Text.RegularExpressions.Regex.IsMatch(nr, @"^\d+$")) fejl.Add((1010, $"Feltnummer '{nr}' er ugyldigt"));
                else if (Check.Fejl(type, vaerdi) is { } tekst) fejl.Add((1011, $"Felt {nr}: '{vaerdi}' {tekst}"));
                else
                {
                    felter[nr] = vaerdi;
                    var kontrol = data.Kontrol.Where(k => k.Cpr == cpr && k.Aar == aar && k.Felt == nr).Select(k => (decimal?)k.Beloeb).FirstOrDefault();
                    if (kontrol != null && Check.Decimal(vaerdi) is { } beloeb && beloeb != kontrol)
                        advis.Add((2001, $"Felt {nr}: selvangivet {beloeb} afviger fra oplyst {kontrol}"));
                }
            }

            foreach (var e in request.Descendants().Where(e => e.Name.LocalName.EndsWith("OpretRet") || e.Name.LocalName.EndsWith("SletUaendret")))
            {
                var art = e.AncestorsAndSelf().First(a => a.Parent == request).Name.LocalName.Replace("Liste", "");
                string Id(int i) => e.Element(Ws + Handling[i])?.Value.Trim() ?? "";
                var vaerdier = e.Elements().Where(v => !Handling.Contains(v.Name.LocalName)).ToArray();
                var kendt = poster.FirstOrDefault(p => p.SkatId == Id(1) && p.Art == art);
                fejl.AddRange(vaerdier.Where(v => Check.Fejl(v.Name.LocalName, v.Value) != null)
                    .Select(v => (1020, $"{art} {v.Name.LocalName}: '{v.Value}' {Check.Fejl(v.Name.LocalName, v.Value)}")));
                if (Id(0) != "" && !new[] { "C", "U", "S", "D" }.Contains(Id(0)))
                    fejl.Add((1021, $"{art}: ukendt SagHandlingTypeTekst '{Id(0)}'"));
                else if (e.Name.LocalName.EndsWith("OpretRet") && Id(1) == "")
                {
                    var findes = poster.FirstOrDefault(p => p.UdviklerId == Id(2) && p.Art == art);
                    if (Id(2) == "") fejl.Add((1023, $"{art}: UdviklerUnikIdentifikationskodeIdentifikator mangler"));
                    else if (findes != null) fejl.Add((8001, $"{art} er allerede oprettet. UUID = {Id(2)}, {findes.SkatId}"));
                    else
                    {
                        var ny = new Post(art, Guid.NewGuid().ToString("N")[..20], Id(2), vaerdier);
                        poster.Add(ny);
                        oprettet.Add(ny);
                    }
                }
                else if (kendt == null) fejl.Add((1022, $"{art}: UnikIdentifikationskodeIdentifikator '{Id(1)}' er ukendt"));
                else if (e.Name.LocalName.EndsWith("OpretRet")) poster[poster.IndexOf(kendt)] = kendt with { UdviklerId = Id(2), Vaerdier = vaerdier };
                else if (Id(0) == "D") poster.Remove(kendt);
            }

            var svar = X("HovedOplysningerSvar",
                X("TransaktionIdentifikator", request.Element(Ws + "HovedOplysninger")?.Element(Ws + "TransaktionIdentifikator")?.Value),
                X("TransaktionTid", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")),
                X("ServiceIdentifikator", "PersonSelvangivelseOpret"),
                X("SvarStruktur",
                    fejl.Select(x => X("FejlStruktur", X("FejlIdentifikator", x.Item1), X("FejlTekst", x.Item2))),
                    advis.Select(x => X("AdvisStruktur", X("AdvisIdentifikator", x.Item1), X("AdvisTekst", x.Item2)))));
            if (fejl.Count > 0)
                return X("PersonSelvangivelseOpret_O", svar, X("FejlIdentifikation", new XElement(CprNs + "PersonCivilRegistrationIdentifier", cpr)));

            var kept = new Aarsdata(felter, poster, DateTime.Now);
            store.Set(cpr, aar, kept);
            return X("PersonSelvangivelseOpret_O", svar,
                X("AarsopgoerelseListe", X("Aarsopgoerelse",
                    X("OpgoerelseFilIndholdData", Convert.ToBase64String(Pdf(data, cpr, aar, se, kept))),
                    X("IndberetterautorisationUdloebDato", udloeb.ToString("yyyy-MM-dd")))),
                X("UnikIdentifikationskodeListe", oprettet.Select(p => X("UnikIdentifikationskodeStruktur",
                    X("UnikIdentifikationskodeIdentifikator", p.SkatId), X("UdviklerUnikIdentifikationskodeIdentifikator", p.UdviklerId)))));
        }
    }

    /// <summary>The årsopgørelse: what is kept for the person and year after this submission.</summary>
    static byte[] Pdf(Data data, string cpr, string aar, string se, Aarsdata kept)
    {
        using var stream = new MemoryStream();
        var document = new Document(PageSize.A4);
        PdfWriter.GetInstance(document, stream);
        document.Open();
        document.Add(new Paragraph($"Årsopgørelse {aar}", FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 16)));
        // No tax is calculated here: the PDF only lists the kept fields and entries, unlike the
        // tax authority's own årsopgørelse, which sets out the year's tax.
        document.Add(new Paragraph("Test-stand-in for skattemyndighedens service; ingen skatteberegning."));
        document.Add(new Paragraph($"CPR-nummer: {cpr}   Navn: {data.Personer[cpr]}\nIndberettet af SE-nummer {se} {kept.Tid:yyyy-MM-dd HH:mm:ss}\n\n"));
        var table = new PdfPTable(4) { WidthPercentage = 100 };
        foreach (var cell in new[] { "Felt", "Rubrik", "Tekst", "Værdi" }) table.AddCell(cell);
        foreach (var (nr, vaerdi) in kept.Felter.OrderBy(x => int.Parse(x.Key)))
        {
            var felt = data.Felter.GetValueOrDefault(nr);
            foreach (var cell in new[] { nr, felt.Rubrik, felt.Tekst, vaerdi }) table.AddCell(cell ?? "");
        }
        document.Add(table);
        foreach (var post in kept.Poster)
            document.Add(new Paragraph($"{post.Art} {post.SkatId} (udvikler-id {post.UdviklerId}): " +
                                       string.Join(", ", post.Vaerdier.Select(v => $"{v.Name.LocalName} {v.Value}"))));
        document.Close();
        return stream.ToArray();
    }
}
