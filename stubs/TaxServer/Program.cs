// Stand-in for the tax authority's SOAP services PersonSelvangivelseOpret and PersonKontrolOplysningHent,
// for running SAPro's own clients in tests; it is not the authority's service and makes no tax assessment.
// Usage: TaxServer <port> <server.pfx> [data file]   (HTTPS on 127.0.0.1, client certificate required)
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using TaxServer;

var port = int.Parse(args[0]);
var certificate = X509CertificateLoader.LoadPkcs12FromFile(args[1], "");
var data = Data.Load(args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "kontroloplysninger.csv"));
var store = new Store();
foreach (var known in data.Poster.GroupBy(p => (p.Cpr, p.Aar)))
    store.Set(known.Key.Cpr, known.Key.Aar, new Aarsdata(new(), known.Select(p => p.Post).ToList(), DateTime.Now));

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(new HttpsConnectionAdapterOptions
{
    ServerCertificate = certificate,
    ClientCertificateMode = ClientCertificateMode.RequireCertificate,
    CheckCertificateRevocation = false
})));
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"TaxServer listening on https://127.0.0.1:{port}"));

app.MapPost("/{**path}", async (HttpContext context) =>
{
    XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
    XElement answer;
    try
    {
        var body = (await XDocument.LoadAsync(context.Request.Body, LoadOptions.None, default)).Root?.Element(soap + "Body")?.Elements().FirstOrDefault()
                   ?? throw new ArgumentException("No SOAP body");
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {body.Name.LocalName} from {context.Connection.ClientCertificate?.Subject}");
        answer = body.Name.LocalName switch
        {
            "PersonSelvangivelseOpret_I" => Selvangivelse.Opret(body, data, store),
            "PersonKontrolOplysningHent_I" => KontrolOplysning.Hent(body, data, store),
            _ => throw new ArgumentException("Unknown operation " + body.Name)
        };
    }
    catch (Exception e)
    {
        context.Response.StatusCode = 500;
        answer = new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", e.Message));
    }
    context.Response.ContentType = "text/xml; charset=utf-8";
    var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", answer));
    await context.Response.Body.WriteAsync(Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting)));
});
app.Run();
