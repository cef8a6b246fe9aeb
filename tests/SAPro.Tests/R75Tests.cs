/*
 * Tests R75 data fetched from the shared tax server fixture or read from a file, merged into the
 * fields, and its errors reported; it also tests reading a period and the request's round trip.
 * Fetch composes a main-window container from the TestRun's arguments plus any extra ones and
 * chooses the fixture's client certificate. It then runs the fetch-and-merge task to completion
 * and returns the container with the task's response, so a test can inspect both the merged fields
 * and the message. The submission test sends a return to the same server first, and a later fetch
 * must reflect it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;
using SimpleInjector;
using Xunit;
using static Dk.Zentevia.Tax.SAPro.Presentation.DomainDataPresenter;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>
    /// R75 for the data's CPR and year, from the stand-in tax server or the -r75file, through IFetchAndMergeR75DataTask
    /// into the domain model of Data/; AfstemningFeltVisibility over the merged fields; the two messages' round trips.
    /// </summary>
    [Collection(TaxServerCollection.Name)]
    public sealed class R75Tests : IDisposable
    {
        /// <summary>
        /// xUnit injects this and shares it across the collection, so a return one test submits
        /// stays on the server for tests that run later.
        /// </summary>
        private readonly TaxServerFixture _server;
        private readonly TestRun _run = new TestRun();

        public R75Tests(TaxServerFixture server) => _server = server;

        public void Dispose() => _run.Dispose();

        /// <summary>The main-window container, the certificate chosen by thumbprint as the windows do, after one fetch.</summary>
        private (Container Container, IR75ResponseData Response) Fetch(R75TaskArgs taskArgs, params string[] args)
        {
            var container = TestContainer.MainWindow(new TestSaProApp(), _run.Args(args));
            container.GetInstance<ICertificateAdapter>().ChooseCertificate(_server.ClientCertificate.Thumbprint);
            var task = container.GetInstance<IFetchAndMergeR75DataTask>();
            // Wait blocks until fetch and merge finish. Errors are expected in R75ResponseData; an
            // exception escaping the task would surface here wrapped in an AggregateException and
            // fail the test.
            task.FetchAndMergeR75Data(taskArgs).Wait();
            return (container, task.R75ResponseData);
        }

        private static Felt Felt(Container container, string feltNummer) =>
            container.GetInstance<ISaProData>().SkatteyderData.AllSkemaer.SelectMany(x => x.Felter).Single(x => x.FeltNummer == feltNummer);

        /// <summary>
        /// A Danish field, an ejendom field and a foreign salary, each matched in a different way,
        /// joined into strings so that two containers compare in one assertion.
        /// </summary>
        private static string[] Merged(Container container) => new[] { "204", "712", "ULLoen" }.Select(x => Felt(container, x))
            .Select(x => $"{x.FeltNummer} {x.RubrikNummer} {x.FortryktBeloeb} {x.AktuelVaerdiHosSkat} {x.Difference}").ToArray();

        [Fact]
        public void FetchedAmountsLandInTheMatchingFieldsAndTheWrittenFileGivesTheSameMerge()
        {
            // 19552101 is the SE number with an authorisation; the theory below shows that
            // 13386293 gets error 1006.
            var (fetched, response) = Fetch(new R75TaskArgs("19552101"));

            Assert.False(response.IsError, response.ResultMessage);
            // Danish field by its SFE felt number: the third-party amount (KTB) and the rubric of its HFS marking.
            var felt204 = Felt(fetched, "204");
            Assert.Equal(("12", "350.000", "350.000"), (felt204.RubrikNummer, felt204.FortryktBeloeb, felt204.AktuelVaerdiHosSkat));
            // Ejendom and foreign salary by their SkatId (skat-ejd-1, skat-loen-1) and the fields' R75Id.
            Assert.Equal("1.800.000", Felt(fetched, "712").AktuelVaerdiHosSkat);
            Assert.Equal("250.000", Felt(fetched, "ULLoen").AktuelVaerdiHosSkat);

            // The fetch wrote the response as <cpr>_R75.xml somewhere under the log path; Single
            // requires exactly one such file.
            var r75File = Assert.Single(Directory.GetFiles(_run.LogPath, "0101701234_R75.xml", SearchOption.AllDirectories));
            // LoadFromFile together with -r75file makes the task read that file instead of calling
            // the server.
            var (read, fromFile) = Fetch(new R75TaskArgs("19552101") { LoadFromFile = true }, "-r75file", r75File);

            Assert.False(fromFile.IsError, fromFile.ResultMessage);
            // The response read back serialises to exactly the file's text, so reading loses
            // nothing that the serializer writes.
            Assert.Equal(File.ReadAllText(r75File), read.GetInstance<ISimpleXmlSerializer>().SerializeAsXml(fromFile.Response));
            Assert.Equal(Merged(fetched), Merged(read));
        }

        [Theory]
        [InlineData("13386293", null, "1006 SE-nummer 13386293 har ingen gyldig autorisation for 0101701234")]
        [InlineData("19552101", "missing_R75.xml", "missing_R75.xml")] // the task's error path: the read throws
        public void AnErrorReachesTheCallerAsTheResponsesErrorAndLeavesTheFields(string cvrSe, string r75File, string message)
        {
            // Without a file, the server refuses the unauthorised SE number; with one, the path
            // names a file that is never written, so the read throws.
            var (container, response) = r75File == null
                ? Fetch(new R75TaskArgs(cvrSe))
                : Fetch(new R75TaskArgs(cvrSe) { LoadFromFile = true }, "-r75file", Path.Combine(_run.Folder, r75File));

            Assert.True(response.IsError);
            Assert.Contains(message, response.ResultMessage);
            // No field is marked HasDataFromR75, so a failed fetch merges nothing.
            Assert.DoesNotContain(container.GetInstance<ISaProData>().SkatteyderData.AllSkemaer.SelectMany(x => x.Felter),
                x => x.State.HasFlag(FeltEnum.HasDataFromR75));
        }

        [Fact]
        public void AfterASubmissionSkatsValueIsTheSubmittedAmountAndNotTheThirdPartys()
        {
            // Bent Jensen: 350.000 submitted for 204 (SAB, reported before the KTB amount), 410.000 from a third party; his
            // foreign salary is new.
            File.WriteAllText(_run.DataFile, File.ReadAllText(_run.DataFile).Replace("0101701234", "1512802345")
                .Replace("value=\"U\"", "value=\"C\"").Replace("skat-loen-1", ""));
            var submit = TestContainer.MainWindow(new TestSaProApp(), _run.Args());
            submit.GetInstance<ICertificateAdapter>().ChooseCertificate(_server.ClientCertificate.Thumbprint);
            var indberet = submit.GetInstance<IIndberetTask>();
            indberet.IndberetAsTask("19552101").Wait();
            Assert.False(indberet.ResponseData.IsError, indberet.ResponseData.ResultMessage);

            var felt204 = Felt(Fetch(new R75TaskArgs("19552101")).Container, "204");

            // The authority's value is the submitted 350.000, while the preprinted amount stays
            // the third party's 410.000.
            Assert.Equal(("350.000", "410.000"), (felt204.AktuelVaerdiHosSkat, felt204.FortryktBeloeb));
        }

        [Fact]
        public void AMonthPeriodWithoutItsMonthCodeStillReads()
        {
            var struktur = new XElement(Ns.PersonSkatNsWs + "RapportOplysningStruktur", new XElement(Ns.PersonSkatNsWs + "DatoListe",
                new XElement(Ns.PersonSkatNsWs + "RapportOplysningPeriodeStruktur", new XElement(Ns.PersonSkatNs + Ns.RapportOplysningPeriodeKvalifikatorKode, "PER"),
                    new XElement(Ns.PersonSkatNsWs + "Periode", new XElement(Ns.PersonSkatNsWs + Ns.AarMaaned, new XElement(Ns.DatoTidMaalNs + Ns.AarIdentifikator, "2023"))))));

            // The missing month reads as 0, which gives "0 2023".
            Assert.Equal("0 2023", R75Db.FromDato(struktur, "PER"));
        }

        [Fact]
        public void AfstemningShowsAFieldWithADifferenceAndHidesOneWithout()
        {
            var (container, _) = Fetch(new R75TaskArgs("19552101"));
            var viewState = container.GetInstance<IViewState>();
            var medForskel = new AfstemningFeltVisibility(viewState.SetViewModeEnum(ViewModeEnum.FelterWithDifference));
            var medVaerdi = new AfstemningFeltVisibility(viewState.SetViewModeEnum(ViewModeEnum.FelterWithValue));

            // 712: 2.000.000 from Nova, 1.800.000 at SKAT; ULLoen: 250.000 at both.
            Assert.Equal("200.000", Felt(container, "712").Difference);
            Assert.True(medForskel.IsFeltVisible(Felt(container, "712")));
            // ULLoen has no difference, so the difference mode hides it, while the value mode
            // shows it for its 250.000.
            Assert.False(medForskel.IsFeltVisible(Felt(container, "ULLoen")));
            Assert.True(medVaerdi.IsFeltVisible(Felt(container, "ULLoen")));
        }

        [Fact]
        public void TheRequestOfTheDomainModelSurvivesThePersistedFormAndTheProgramsReaders()
        {
            var container = TestContainer.MainWindow(new TestSaProApp(), _run.Args());
            var serializer = container.GetInstance<ISimpleXmlSerializer>();
            var deserializer = container.GetInstance<ISimpleXmlDeserializer>();
            // As IndberetterPersisterDecorator writes the request file.
            var xml = serializer.SerializeAsXml(container.GetInstance<IRequestDataFactory>().CreateRequestData("19552101").Request);

            var parser = new PersonXmlParser(new PersonXmlConverter(), deserializer, serializer);
            // PersonXmlParser checks the text as the program's input reader does; Success must be
            // true.
            parser.EvaluateInputXml(xml);
            var read = RequestData.FromXml(xml, deserializer);

            Assert.True(parser.Success, parser.ErrorMessage);
            Assert.Equal(("0101701234", "2023", "19552101"), (read.Cpr, read.Aar, read.VirksomhedSeNummerIdentifikator));
            Assert.Contains("UdenlandskLoenOpretRet", xml);
            // Serialising the read request gives the same text again, so the round trip loses or
            // reorders nothing.
            Assert.Equal(xml, serializer.SerializeAsXml(read.Request));
        }
    }
}
