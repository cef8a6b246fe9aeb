/*
 * Integration tests that submit through IIndberetTask to a local test tax server, which all tests
 * share through the TaxServerCollection fixture. Each test then reads what the program left
 * behind: the request it logged, the PDF, the result file for the calling program, and the updated
 * model. xUnit creates a fresh class instance per test, so every test gets its own TestRun folder,
 * deleted in Dispose. Main-window tests build their container with TestContainer.MainWindow and
 * choose the fixture's client certificate by thumbprint before submitting. XML-window tests pass
 * the thumbprint on the command line instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;
using SimpleInjector;
using Xunit;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>
    /// The domain model submitted through IIndberetTask (as DomainDataPresenter.IndberetAsTask does) to the stand-in
    /// tax server; a hand-made request through MainXmlPresenter as ContainerBuilder composes the XML window.
    /// </summary>
    [Collection(TaxServerCollection.Name)]
    public sealed class SubmitTests : IDisposable
    {
        /// <summary>
        /// Request elements are matched as Ws plus a local name. Elements in other namespaces are
        /// found by LocalName instead.
        /// </summary>
        private static readonly XNamespace Ws = "urn:oio:skat:selvangivelse:ws:1.0.0";
        private readonly TaxServerFixture _server;
        private readonly TestRun _run = new TestRun();

        public SubmitTests(TaxServerFixture server) => _server = server;

        public void Dispose() => _run.Dispose();

        /// <summary>The main-window container with the stand-in's client certificate chosen by thumbprint.</summary>
        private Container MainWindow()
        {
            var container = TestContainer.MainWindow(new TestSaProApp(), _run.Args());
            // The certificate must be chosen before any submission. ChooseCertificate also stores
            // the thumbprint, which the fixture restores on dispose.
            container.GetInstance<ICertificateAdapter>().ChooseCertificate(_server.ClientCertificate.Thumbprint);
            return container;
        }

        /// <summary>
        /// Wait blocks until the submission ends, and a failing task surfaces as an
        /// AggregateException. ResponseData is read only after that point.
        /// </summary>
        private static IResponseData Indberet(Container container, string cvrSe)
        {
            var task = container.GetInstance<IIndberetTask>();
            task.IndberetAsTask(cvrSe).Wait();
            return task.ResponseData;
        }

        /// <summary>
        /// Searches every subfolder of LogPath, because the program writes logged files below it
        /// rather than directly in it.
        /// </summary>
        private string[] LogFiles(string pattern) => Directory.GetFiles(_run.LogPath, pattern, SearchOption.AllDirectories);

        [Fact]
        public void SubmitsTheChosenFeltsAndForeignIncomeAndWritesThePdfAndTheNewIdsForTheCallingProgram()
        {
            // A new foreign salary (C, no SKAT id yet; a developer id of its own, since the stand-in keeps what it got),
            // reported by the authorised SE number the data file's Meta gives.
            var novaId = "nova-loen-" + Guid.NewGuid().ToString("N");
            // The data file is edited before MainWindow builds the container, so the model is read
            // from the edited file. Replacing with "" leaves the entry with no SKAT id.
            File.WriteAllText(_run.DataFile, File.ReadAllText(_run.DataFile).Replace("se_nummer=\"12345678\"", "se_nummer=\"19552101\"")
                .Replace("value=\"U\"", "value=\"C\"").Replace("skat-loen-1", "").Replace("nova-loen-1", novaId));
            var container = MainWindow();
            var felter = container.GetInstance<ISaProData>().SkatteyderData.Selvangivelse.Skemas.SelectMany(x => x.Felter).ToList();
            // Deselects field 211. The expected field list below therefore has no 211 entry.
            felter.Single(x => x.FeltNummer == "211").Indberet = false;

            // SeNr is read back from the program's properties, so it is the 19552101 written into
            // the data file above.
            var response = Indberet(container, container.GetInstance<IReadOnlyProperties>().SeNr);

            Assert.False(response.IsError, response.ResultMessage);
            Assert.True(File.Exists(response.PdfFilePath));
            // The PDF must lie under the run's log folder. Comparing full paths removes
            // differences of relative path or separator.
            Assert.StartsWith(Path.GetFullPath(_run.LogPath), Path.GetFullPath(response.PdfFilePath));
            // 211 left out; values in XML form, amounts in whole kroner as Nova shows them (1234,50 is 1.235).
            var request = XDocument.Load(Assert.Single(LogFiles("*" + IndberetterPersisterDecorator.RequestFileName)));
            // Assert.Equal compares the sequences element by element, so the order of fields in
            // the request must match as well.
            Assert.Equal(new[] { "204=350000", "210=12", "219=2023-03-15", "415=1235", "420=2", "421=true" },
                request.Descendants(Ws + "SelvangivelseFelt").Select(x => x.Element(Ws + "SelvangivelseFeltNummerIdentifikator").Value + "=" +
                                                                          x.Element(Ws + "SelvangivelseFeltVaerdi").Value));
            // This element lies outside the Ws namespace, so it is matched by LocalName.
            Assert.Equal("19552101", request.Descendants().Single(x => x.Name.LocalName == "VirksomhedSENummerIdentifikator").Value);
            var loen = request.Descendants(Ws + "UdenlandskLoenOpretRet").Single();
            // The null-conditional reads turn a missing element into null. A missing element then
            // shows up as a tuple mismatch rather than a NullReferenceException.
            Assert.Equal(("C", novaId, "SE", "250000"), (loen.Element(Ws + "SagHandlingTypeTekst")?.Value,
                loen.Element(Ws + "UdviklerUnikIdentifikationskodeIdentifikator")?.Value, loen.Element(Ws + "LandKode")?.Value, loen.Element(Ws + "LoenBeloeb")?.Value));

            // The calling program gets the SKAT id the stand-in gave the new entry, in the form it came from.
            var form = XElement.Load(_run.ResultFile).Elements("FORM").Single();
            Assert.Equal("INPUTUDLINDK:1", (string)form.Attribute("name"));
            Assert.Equal(novaId, (string)form.Elements("FIELD").Single(x => (string)x.Attribute("name") == "1:LoenUUIDNova").Attribute("value"));
            var skatId = (string)form.Elements("FIELD").Single(x => (string)x.Attribute("name") == "1:LoenUUIDSkat").Attribute("value");
            // The server's id is 20 lowercase hex characters, and the same value is also written
            // back into the model's foreign-salary entry.
            Assert.Matches("^[0-9a-f]{20}$", skatId);
            Assert.Equal(skatId, container.GetInstance<ISaProData>().SkatteyderData.UdenlandskLoen.Single().SkatId);
        }

        [Fact]
        public void AnErrorAnswerEndsAsTheDanishErrorTextAndNoPdf()
        {
            // The server answers SE number 13386293 with error 1007. The result carries both the
            // no-return text and the server's error, and no PDF is written anywhere.
            var response = Indberet(MainWindow(), "13386293");

            Assert.True(response.IsError);
            Assert.Contains(Indberetter.NoAnnualTaxReturn, response.ResultMessage);
            Assert.Contains("Fejl: 1007 - Autorisationen for SE-nummer 13386293 udløb 2020-06-30", response.ResultMessage);
            Assert.Empty(LogFiles("*.pdf"));
        }

        [Fact]
        public void APdfThatCannotBeSavedIsNotReportedAsSavedAndTheAnswerStaysASuccess()
        {
            var container = TestContainer.MainWindow(new TestSaProApp(), _run.Args());
            // Overriding must be allowed to replace IFileSystem. It must also happen before the
            // first GetInstance, since SimpleInjector locks a container after its first
            // resolution.
            container.Options.AllowOverridingRegistrations = true;
            container.RegisterSingleton<IFileSystem, DiskFullForPdfs>();
            container.GetInstance<ICertificateAdapter>().ChooseCertificate(_server.ClientCertificate.Thumbprint);

            var response = Indberet(container, "19552101");

            Assert.False(response.IsError, response.ResultMessage);
            // When the PDF cannot be written, the path is the empty string and the message says
            // so. The submission itself still counts as a success.
            Assert.Equal("", response.PdfFilePath);
            Assert.Contains("Pdf med årsopgørelsen kunne ikke gemmes", response.ResultMessage);
            Assert.DoesNotContain("er nu dannet", response.ResultMessage);
        }

        /// <summary>A full disk for the PDF, the only file the program writes as bytes.</summary>
        private sealed class DiskFullForPdfs : FileSystem, IFileSystem
        {
            /// <summary>
            /// `new` hides FileSystem.WriteAllBytes. Calls made through IFileSystem reach this
            /// method only because the class lists IFileSystem again and so re-implements the
            /// interface.
            /// </summary>
            public new void WriteAllBytes(string path, byte[] bytes) => throw new IOException("Disken er fuld");
        }

        [Fact]
        public void AnEmptyCvrSeIsRefusedBeforeAnyCall()
        {
            // A whitespace CVR/SE number gives an error response. No request file is logged, which
            // shows that nothing was sent.
            var response = Indberet(MainWindow(), " ");

            Assert.True(response.IsError);
            Assert.Empty(LogFiles("*" + IndberetterPersisterDecorator.RequestFileName));
        }

        /// <summary>
        /// The XML window gets no data or layout file. It is run in test mode, with the certificate
        /// given by thumbprint on the command line.
        /// </summary>
        private IMainXmlPresenter XmlWindow() => TestContainer.XmlWindow(new TestSaProApp(), new[]
            { "-production", "false", "-logpath", _run.LogPath, "-testrequest", "true", "-certificate", _server.ClientCertificate.Thumbprint });

        /// <summary>A request in the form the persister writes (PersonSelvangivelseOpret_requesttoload.xml) for the XML window to load.</summary>
        private static string HandMadeRequest(string feltNummerElement) => string.Join(Environment.NewLine,
            "<PersonSelvangivelseOpret_IType xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">",
            "<HovedOplysninger xmlns=\"urn:oio:skat:selvangivelse:ws:1.0.0\"><TransaktionIdentifikator>" + Guid.NewGuid() + "</TransaktionIdentifikator><TransaktionTid>2024-03-01T10:00:00Z</TransaktionTid></HovedOplysninger>",
            "<Angiver xmlns=\"urn:oio:skat:selvangivelse:ws:1.0.0\"><PersonCivilRegistrationIdentifier xmlns=\"http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/\">1512802345</PersonCivilRegistrationIdentifier></Angiver>",
            "<AarIdentifikator xmlns=\"http://rep.oio.dk/oib/dato.tid.maal/xml.schema/\">2023</AarIdentifikator>",
            "<Indberetter xmlns=\"urn:oio:skat:selvangivelse:ws:1.0.0\"><VirksomhedSENummerIdentifikator xmlns=\"http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/\">19552101</VirksomhedSENummerIdentifikator>",
            "<UdviklerSENummerIdentifikator xmlns=\"urn:oio:skat:selvangivelse:1.0.0\">19552101</UdviklerSENummerIdentifikator></Indberetter>",
            "<SelvangivelseFeltListe xmlns=\"urn:oio:skat:selvangivelse:ws:1.0.0\"><SelvangivelseFelt>" + feltNummerElement + "<SelvangivelseFeltVaerdi>410000</SelvangivelseFeltVaerdi></SelvangivelseFelt></SelvangivelseFeltListe>",
            "</PersonSelvangivelseOpret_IType>");

        [Fact]
        public void AHandMadeRequestIsSubmittedFromTheXmlWindow()
        {
            var presenter = XmlWindow();
            var xml = HandMadeRequest("<SelvangivelseFeltNummerIdentifikator>204</SelvangivelseFeltNummerIdentifikator>");

            // The hand-made XML must first pass the window's own validation; Indberet is then
            // given the same text.
            Assert.Empty(presenter.ValidateXml(xml).Errors);
            presenter.Indberet(xml);

            // If there is no response, the assert message shows Status, which holds the reason.
            Assert.True(presenter.Response != null, presenter.Status);
            Assert.False(presenter.Response.IsError, presenter.Response.ResultMessage);
            Assert.True(File.Exists(presenter.Response.PdfFilePath));
            // The logged request carries the CPR number from the hand-made XML, so the text
            // itself, not a model, was sent.
            Assert.Equal("1512802345", XDocument.Load(Assert.Single(LogFiles("*" + IndberetterPersisterDecorator.RequestFileName)))
                .Descendants().Single(x => x.Name.LocalName == "PersonCivilRegistrationIdentifier").Value);
        }

        [Fact]
        public void AHandMadeRequestTheModelCannotCarryIsRefusedBeforeAnyCall()
        {
            var presenter = XmlWindow();

            // SelvangivelseFeltNummer is not the element name the model expects, so converting the
            // text fails. Response stays null, the failure is reported only through Status, and no
            // request file is logged.
            presenter.Indberet(HandMadeRequest("<SelvangivelseFeltNummer>204</SelvangivelseFeltNummer>"));

            Assert.Null(presenter.Response);
            Assert.Contains("Serialize/Deserialize to xml did not work", presenter.Status);
            Assert.Empty(LogFiles("*" + IndberetterPersisterDecorator.RequestFileName));
        }
    }
}
