/*
 * Tests commands and adapters whose effects outlast one container: the chosen certificate and its
 * registry setting, the rewrite for the other person, the command line the XML window is started
 * with, the removal of "(null)" files from the program folder, and the fields in each section of
 * the overview PDF. Each test composes fresh main-window containers from its own TestRun's
 * arguments, so a second build shows only what the first wrote to disk or the registry. The
 * last-used certificate is read when the class is constructed and is put back, or its key deleted,
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;
using Dk.Zentevia.Tax.SAPro.Presentation.Pdf;
using SimpleInjector;
using Xunit;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>Tests that change the user's registry, certificate store or the program folder run alone.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MachineStateCollection
    {
        /// <summary>
        /// This one name ties the CollectionDefinition to each Collection attribute; xUnit runs a
        /// collection with DisableParallelization apart from the other collections.
        /// </summary>
        public const string Name = "MachineState";
    }

    /// <summary>
    /// The certificate, the overview PDF's sections, the other person, Vis XML and the null files: what the
    /// windows start, beneath the windows.
    /// </summary>
    [Collection(MachineStateCollection.Name)]
    public sealed class CommandTests : IDisposable
    {
        /// <summary>
        /// The HKCU subkey that Dispose deletes whole when no certificate was stored before the
        /// test, so a value the test wrote does not linger.
        /// </summary>
        private const string RegistryKey = @"Software\Zentevia\SAPro";
        private readonly TestRun _run = new TestRun();
        /// <summary>
        /// xUnit makes a new instance for each test, so this holds the value from just before that
        /// test; null means nothing was stored.
        /// </summary>
        private readonly string _lastUsedCertificate = new Common.Registry.Registry().LastUsedCertificate;

        public void Dispose()
        {
            _run.Dispose();
            if (_lastUsedCertificate == null) Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(RegistryKey, false);
            else new Common.Registry.Registry().LastUsedCertificate = _lastUsedCertificate;
        }

        private Container Compose() => TestContainer.MainWindow(new TestSaProApp(), _run.Args());

        /// <summary>
        /// Builds only the base container, as a new start would, and reads the setting from it, so
        /// a value found here was persisted and not just held by the test's container.
        /// </summary>
        private string LastUsedCertificateAtNextStart() =>
            new BaseContainerBuilder(new TestSaProApp(), _run.Args()).Build().GetInstance<ISettingsAdapter>().LastUsedCertificate;

        [Fact]
        public void CertificateChosenByThumbprintIsKeptAndComesBackFromTheRegistryAtTheNextStart()
        {
            var file = Path.Combine(_run.Folder, "j5.crt");
            // openssl must be on the PATH. It makes a self-signed RSA certificate valid for one
            // day, with its unencrypted key (-nodes) in the .key file beside it.
            using (var openssl = Process.Start(new ProcessStartInfo("openssl",
                       $"req -x509 -newkey rsa:2048 -nodes -keyout \"{file}.key\" -out \"{file}\" -subj /CN=SAPro-test -days 1") { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is redirected, so it is read to the end before WaitForExit.
                // Otherwise a full pipe could block openssl and the wait would never end.
                openssl.StandardError.ReadToEnd();
                openssl.WaitForExit();
            }
            var certificate = new X509Certificate2(file);
            // The store CertificateAdapter opens (X509Store(StoreLocation.CurrentUser), "MY").
            using (var store = new X509Store(StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                try
                {
                    var adapter = Compose().GetInstance<ICertificateAdapter>();
                    adapter.ChooseCertificate(certificate.Thumbprint);

                    Assert.Equal(certificate.Thumbprint, adapter.ChosenCertificate?.Thumbprint);
                    Assert.Equal(certificate.Thumbprint, LastUsedCertificateAtNextStart());
                }
                finally
                {
                    store.Remove(certificate);
                }
            }
        }

        [Fact]
        public void ThumbprintNotInTheStoreIsClearedBeforeTheUserIsAskedToChoose()
        {
            var container = Compose();
            // A value in thumbprint form that matches no certificate in the store, saved as if it
            // had been chosen at an earlier start.
            container.GetInstance<ISettingsAdapter>().LastUsedCertificate = "00112233445566778899AABBCCDDEEFF00112233";
            var adapter = container.GetInstance<ICertificateAdapter>();

            // The choice then falls to X509Certificate2UI's dialog, which only Windows has.
            Assert.Throws<NotImplementedException>(() => adapter.ChooseCertificate("00112233445566778899AABBCCDDEEFF00112233"));
            Assert.Null(adapter.ChosenCertificate);
            // After the throw the setting reads "", not null: the unknown thumbprint was cleared
            // before the dialog was reached.
            Assert.Equal("", LastUsedCertificateAtNextStart());
        }

        [Fact]
        public void RewriteForTheOtherPersonMakesTheSameCommandLineOpenTheOtherPerson()
        {
            // What CommandFactory.CreateRewriteResultatXmlForOtherPersonCommand hands out.
            Compose().GetInstance<IRewriteResultatXmlForOtherPersonCommand>().Execute();

            var container = Compose();
            var args = container.GetInstance<ICommandlineArgs>();
            // The second container sees the rewritten command line: person 2 with CPR 0202721234,
            // and 0101701234, the data's CPR in the R75 tests, as other_cpr.
            Assert.Equal(("2", "0202721234", "0101701234"), (args["person"], args["cpr"], args["other_cpr"]));
            // Felt204_2 of the data.
            Assert.Equal("280.000", container.GetInstance<ISaProData>().SkatteyderData.AllSkemaer
                .SelectMany(x => x.Felter).Single(x => x.FeltNummer == "204").Rettet);
        }

        [Fact]
        public void VisXmlStartsTheXmlWindowOnTheCommandLineItBuilds()
        {
            // What CommandFactory.CreateXmlViewCommand makes (CommandFactory itself takes WPF's IWinMessages), split as the
            // started SAPro.exe gets it.
            var main = Compose();
            var commandLine = new XmlViewCommand(main.GetInstance<ICommandlineArgs>(), main.GetInstance<IFileSystem>()).BuildCommandLineArgs();
            var args = SplitAsWindowsDoes(commandLine);

            // As Program.BuildContainerOrNull judges it: the base container, the chain's errors ignored for testrequest.
            using (var container = new BaseContainerBuilder(new TestSaProApp(), args).Build())
            {
                // Verify makes SimpleInjector build every registration, so arguments that leave a
                // dependency unresolvable fail here.
                container.Verify();
                var commandlineArgs = container.GetInstance<ICommandlineArgs>();
                Assert.Equal(Const.TrueLowered, commandlineArgs["testrequest"]);
                container.GetInstance<ICommandlineValidator>().Validate(commandlineArgs);
            }
            var presenter = TestContainer.XmlWindow(new TestSaProApp(), args);

            Assert.False(presenter.IsClosed, presenter.Status);
            Assert.Equal("", presenter.Status);

            // A log folder that is not there closes it; a parameter it does not use is only named.
            var wrong = TestContainer.XmlWindow(new TestSaProApp(), new[]
                { "-production", "false", "-logpath", Path.Combine(_run.Folder, "none"), "-testrequest", "true", "-aar", "2023" });
            Assert.True(wrong.IsClosed);
            Assert.Contains("Folder not found", wrong.Status);
            Assert.Contains("Unused parameters in commandline: aar", wrong.Status);
        }

        /// <summary>The Windows rules for a command line: white space parts, quotes group, 2n backslashes and a quote are n and a group mark.</summary>
        private static string[] SplitAsWindowsDoes(string commandLine)
        {
            // Walks the string once; each step takes a run of backslashes and then one character.
            // Example: a\\"b c" gives the single argument a\b c. The two backslashes before the
            // quote become one, the even count lets the quote open a group, the space inside the
            // group is kept, and the last quote closes it.
            var args = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, started = false;
            for (var i = 0; i < commandLine.Length; i++)
            {
                var backslashes = 0;
                while (i < commandLine.Length && commandLine[i] == '\\') { backslashes++; i++; }
                var ch = i < commandLine.Length ? commandLine[i] : ' ';
                // Before a quote, 2n or 2n+1 backslashes give n; before any other character all
                // are kept, so \\a stays \\a.
                current.Append('\\', ch == '"' ? backslashes / 2 : backslashes);
                // An odd count means the last backslash escapes the quote. The quote is then kept
                // as text and does not toggle the group.
                if (ch == '"' && backslashes % 2 == 1) current.Append('"');
                else if (ch == '"') quoted = !quoted;
                else if (char.IsWhiteSpace(ch) && !quoted)
                {
                    // started is false right after a separator, so a lone run of backslashes still
                    // makes an argument. An empty pair of quotes sets started and so gives an
                    // empty argument, while repeated spaces give none.
                    if (started || backslashes > 0) args.Add(current.ToString());
                    current.Clear();
                    started = false;
                    continue;
                }
                else current.Append(ch);
                started = true;
            }
            if (started) args.Add(current.ToString());
            return args.ToArray();
        }

        [Fact]
        public void CleanupRemovesTheStrayNullFilesFromTheProgramFolderAndLeavesOthers()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // Files named exactly (null), or (null) with an extension, must go; log(null).txt only
            // contains the text inside a longer name and must stay.
            var stray = new[] { "(null)", "(null).1" }.Select(x => Path.Combine(folder, x)).ToArray();
            var other = Path.Combine(folder, "log(null).txt");
            foreach (var file in stray.Append(other)) File.WriteAllText(file, "");
            try
            {
                Compose().GetInstance<ICleanupPeskyNullFilesCommand>().Execute();

                Assert.All(stray, x => Assert.False(File.Exists(x), x));
                Assert.True(File.Exists(other));
            }
            finally
            {
                File.Delete(other);
            }
        }

        [Fact]
        public void OverviewPdfSectionsHoldTheChosenNotChosenFeltlaastAndNotReportableFields()
        {
            // 436 is feltlåst (resource strFeltlaastefelter); a section shows it only with a value.
            File.WriteAllText(_run.DataFile, File.ReadAllText(_run.DataFile)
                .Replace("<FIELD name=\"1:Felt204_2\"", "<FIELD name=\"1:Felt436_1\" value=\"5000\"/><FIELD name=\"1:Felt204_2\""));
            var container = Compose();
            var data = container.GetInstance<ISaProData>().SkatteyderData;
            var resolver = container.GetInstance<ISkemaFeltFilterResolver>();

            // As Pdf.PrintRapportType walks them.
            string[] Section(RapportType rapportType)
            {
                // The order matters to the assertions: groups, then their visible skemaer, then
                // their visible fields, each in the order the data yields them.
                var filter = resolver.FilterFor(rapportType);
                return data.SkemaGrupperWithSkemaer().SelectMany(x => x.Value).Where(filter.IsSkemaVisible)
                    .SelectMany(x => x.Felter).Where(filter.IsFeltVisible).Select(x => x.FeltNummer).ToArray();
            }

            Assert.Equal(new[]
            {
                "204", "210", "211", "219", "415", "420", "421", "E1", "EjendomUidNova", "711", "ULHandling", "ULUUIDNova",
                "ULUUIDSkat", "ULLoenType", "UL401", "UL403K", "UL403L", "ULLoen", "ULDage"
            }, Section(RapportType.KanIndberettesTilvalgt));
            // Løntype A: the airline code is not chosen.
            Assert.Equal(new[] { "UL404E" }, Section(RapportType.KanIndberettesFravalgt));
            Assert.Equal(new[] { "436" }, Section(RapportType.FeltLaast));
            // NoSAProReporting 1.
            Assert.Equal(new[] { "422" }, Section(RapportType.KanIkkeIndberettes));
        }
    }
}
