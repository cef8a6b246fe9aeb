// Stand-in for the tax authority's services (tests only): the data file it reads and the submissions it keeps.
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TaxServer;

/// <summary>The rows of the data file (see its comments), read once at start.</summary>
public class Data
{
    public Dictionary<string, string> Personer = new();                          // cpr -> navn
    public Dictionary<(string Se, string Cpr), DateTime> Autorisationer = new();
    public Dictionary<string, (string Rubrik, string Tekst, string Type)> Felter = new();
    public List<(string Cpr, string Aar, string Felt, decimal Beloeb)> Kontrol = new();
    public Dictionary<string, (string Indeks, string Kvalifikator, string Felt)> Numre = new();  // element name -> R75 number, layout field
    public List<(string Cpr, string Aar, Post Post)> Poster = new();             // entries known before any submission

    public static Data Load(string path)
    {
        var data = new Data();
        foreach (var line in File.ReadLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith('#')))
        {
            var c = line.Split(';').Select(x => x.Trim()).ToArray();
            switch (c[0])
            {
                case "Person": data.Personer[c[1]] = c[2]; break;
                case "Autorisation": data.Autorisationer[(c[1], c[2])] = DateTime.Parse(c[3]); break;
                case "Felt": data.Felter[c[1]] = (c[2], c[3], c[4]); break;
                case "Kontrol": data.Kontrol.Add((c[1], c[2], c[3], Check.Decimal(c[4]).Value)); break;
                case "Nummer": data.Numre[c[1]] = (c[2], c[3], c.ElementAtOrDefault(4)); break;
                case "Post": data.Poster.Add((c[1], c[2], new Post(c[3], c[4], c[5], c.Skip(6).Select(v => v.Split('=')).Select(v => new XElement(v[0], v[1])).ToArray()))); break;
                default: throw new InvalidDataException("Unknown row: " + line);
            }
        }
        return data;
    }
}

/// <summary>A foreign entry the stand-in has given an id (SkatId), with the value elements last sent for it.</summary>
public record Post(string Art, string SkatId, string UdviklerId, XElement[] Vaerdier);

/// <summary>What is kept for one CPR and income year: the Danish fields and the foreign entries.</summary>
public record Aarsdata(Dictionary<string, string> Felter, List<Post> Poster, DateTime Tid);

public class Store
{
    private readonly Dictionary<string, Aarsdata> _data = new();
    public readonly object Lock = new();

    public Aarsdata Get(string cpr, string aar) => _data.GetValueOrDefault(cpr + "/" + aar);
    public void Set(string cpr, string aar, Aarsdata value) => _data[cpr + "/" + aar] = value;
}

/// <summary>Value checks of the stand-in: CPR, SE numbers (modulus 11) and typed values.</summary>
public static class Check
{
    public static bool Cpr(string cpr) => cpr != null && Regex.IsMatch(cpr, @"^\d{10}$")
        && DateTime.TryParseExact(cpr[..6], "ddMMyy", null, System.Globalization.DateTimeStyles.None, out _);

    public static bool Se(string se) => se != null && Regex.IsMatch(se, @"^[1-9]\d{7}$")
        && se.Select((c, i) => (c - '0') * new[] { 2, 7, 6, 5, 4, 3, 2, 1 }[i]).Sum() % 11 == 0;

    public static decimal? Decimal(string s) =>
        s != null && Regex.IsMatch(s, @"^-?\d+([.,]\d+)?$") ? decimal.Parse(s.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture) : null;

    /// <summary>The type of a value by its OIO name's ending (or a Felt row's type); null when the value fits it.</summary>
    public static string Fejl(string type, string value) => type switch
    {
        _ when type.EndsWith("Beloeb") => Decimal(value) == null ? "er ikke et beløb" : null,
        _ when type.EndsWith("Procent") => Decimal(value) is >= 0 and <= 100 ? null : "er ikke en procent (0-100)",
        _ when type.EndsWith("Dato") => DateTime.TryParseExact(value, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out _) ? null : "er ikke en dato",
        _ when type.EndsWith("Indikator") => Regex.IsMatch(value, "^(true|false|1|0|ja|nej)$", RegexOptions.IgnoreCase) ? null : "er ikke en indikator",
        _ when type.EndsWith("Antal") => Regex.IsMatch(value, @"^\d+$") ? null : "er ikke et antal",
        _ when type.EndsWith("LandKode") => Regex.IsMatch(value, "^[A-Z]{2}$") && value != "DK" ? null : "er ikke en udenlandsk landekode",
        _ when type.EndsWith("Kode") => value.Trim().Length > 0 ? null : "er tom",
        _ => null
    };
}
