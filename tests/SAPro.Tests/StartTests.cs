/*
 * Each test builds the start-up container from BaseContainerBuilder with a TestRun command line
 * and then checks what start-up produced: the validator's messages, the parameters it read, the
 * log file, or an exception. Tests change the default command line through TestRun.Args pairs. A
 * pair with a new name is appended, a pair with a known name replaces that value, and a null value
 * drops the pair.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Dk.Zentevia.Tax.SAPro.Tests
{
    /// <summary>The start-up path of Program.BuildContainerOrNull, through BaseContainerBuilder.</summary>
    public class StartTests
    {
        /// <summary>
        /// Builds the container and checks it before resolving anything. It returns only the
        /// message texts, so the tests compare plain strings. The container is disposed once the
        /// results have been read.
        /// </summary>
        private static (string[] Errors, string[] Warnings) Validate(string[] args)
        {
            using (var container = new BaseContainerBuilder(new TestSaProApp(), args).Build())
            {
                // SimpleInjector's Verify resolves every registration. A broken registration
                // therefore fails here and not in the middle of a test.
                container.Verify();
                var results = container.GetInstance<ICommandlineValidator>().Validate(container.GetInstance<ICommandlineArgs>());
                return (results.Errors.Select(x => x.Message).ToArray(), results.Warnings.Select(x => x.Message).ToArray());
            }
        }

        [Fact]
        public void CommandLineFromTheCallingProgramStartsAndLogsUnderTheCprFolder()
        {
            using (var run = new TestRun())
            {
                var (errors, warnings) = Validate(run.Args());

                Assert.Empty(errors);
                Assert.Empty(warnings);
                // "0101701234" is the -cpr value in TestRun.Args, so the log file lands in a
                // folder named by it under LogPath.
                Assert.True(File.Exists(Path.Combine(run.LogPath, "0101701234", Const.LogFileName)));
            }
        }

        [Fact]
        public void MetaElementOfTheDataFileSuppliesParametersTheCommandLineLacks()
        {
            using (var run = new TestRun())
            {
                // Drops -aar and -person entirely. Both asserted values must then come from the
                // data file rather than the command line.
                var args = run.Args("-aar", null, "-person", null);
                using (var container = new BaseContainerBuilder(new TestSaProApp(), args).Build())
                {
                    var commandlineArgs = container.GetInstance<ICommandlineArgs>();
                    Assert.Equal("2023", commandlineArgs["aar"]);
                    Assert.Equal("0202721234", commandlineArgs["other_cpr"]);
                }
            }
        }

        [Fact]
        public void MissingMandatoryParameterIsADanishErrorNamingIt()
        {
            using (var run = new TestRun())
            {
                // Removes the -filepath pair, so the mandatory parameter is absent, not empty.
                var (errors, _) = Validate(run.Args("-filepath", null));

                Assert.Contains("Fejl: Parameteren 'filepath' mangler, og skal angives/medsendes.", errors);
            }
        }

        [Fact]
        public void EmptyOptionalParameterIsOnlyAWarning()
        {
            using (var run = new TestRun())
            {
                // -debug is not in the default command line, so Args appends it. A whitespace
                // value for an optional parameter gives exactly one warning and no error.
                var (errors, warnings) = Validate(run.Args("-debug", " "));

                Assert.Empty(errors);
                Assert.Single(warnings);
            }
        }

        [Fact]
        public void MissingLayoutFileIsAnError()
        {
            using (var run = new TestRun())
            {
                // With no layout file, validation reports exactly one error, and that error names
                // the layout file's full path.
                File.Delete(run.LayoutFile);

                var (errors, _) = Validate(run.Args());

                Assert.Single(errors);
                Assert.Contains(run.LayoutFile, errors[0]);
            }
        }

        [Fact]
        public void MissingDataFileStopsTheStart()
        {
            using (var run = new TestRun())
            {
                File.Delete(run.DataFile);

                using (var container = new BaseContainerBuilder(new TestSaProApp(), run.Args()).Build())
                {
                    // The missing data file surfaces when ICommandlineArgs is resolved, not at
                    // Build. ThrowsAny accepts any exception type.
                    Assert.ThrowsAny<System.Exception>(() => container.GetInstance<ICommandlineArgs>());
                }
            }
        }
    }
}
