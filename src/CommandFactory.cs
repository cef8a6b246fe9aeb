/*
 * Hands out ISaProCommand objects. The log-view and XML-view commands are built here from the
 * injected dependencies, while the rewrite and help commands are resolved through
 * ISaProApp.GetInstance. XmlViewCommand starts the entry assembly again, passing on the logpath
 * and certificate values from the current command line. Each value is quoted so that the standard
 * Windows argument parsing gives back the original string.
 */
using System;
using System.Reflection;
using System.Text;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Builds the commands that start a second process: the log viewer, or this executable again in
    /// test mode. The rewrite and help commands come from the container.
    /// </summary>
    internal class CommandFactory : ICommandFactory
    {
        private readonly ICommandlineArgs _args;

        private readonly IFileSystem _fileSystem;
        private readonly ISaProApp _saProApp;
        private readonly IWinMessages _winMessages;
        private readonly ISettingsAdapter _settingsAdapter;

        public CommandFactory(
            ICommandlineArgs args,
            ISettingsAdapter settingsAdapter,
            ISaProApp saProApp,
            IWinMessages winMessages,
            IFileSystem fileSystem
        )
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public ISaProCommand CreateLogViewCommand() => new SaProLogViewCommand(_settingsAdapter, _args, _winMessages, _fileSystem);

        public ISaProCommand CreateXmlViewCommand() => new XmlViewCommand(_args, _fileSystem);

        /// <summary>
        /// Resolved by ISaProApp on every call, so whether the result is a new or a shared instance
        /// depends on how the container registers it.
        /// </summary>
        public ISaProCommand CreateRewriteResultatXmlForOtherPersonCommand() => _saProApp.GetInstance<IRewriteResultatXmlForOtherPersonCommand>();

        public ISaProCommand CreateHelpCommand() => _saProApp.GetInstance<IShowSaProHelpCommand>();
    }

    internal class XmlViewCommand : IXmlViewCommand
    {
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;

        public XmlViewCommand(ICommandlineArgs args, IFileSystem fileSystem)
        {
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Execute()
        {
            // Empty when there is no managed entry assembly; FileExists then decides whether
            // anything starts.
            var entryAssemblyPath = Assembly.GetEntryAssembly()?.Location ?? "";
            var paths = new[] { entryAssemblyPath };

            foreach (var path in paths)
            {
                var exists = _fileSystem.FileExists(path);

                // When the file is missing, nothing starts and, unlike the log viewer command, no
                // warning is shown.
                if (!exists)
                {
                    continue;
                }

                // Disposing the Process object only releases its handle; the started process keeps
                // running.
                using (var proc = new System.Diagnostics.Process())
                {
                    proc.StartInfo.FileName = path;
                    proc.StartInfo.Arguments = BuildCommandLineArgs();
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    proc.Start();
                }
            }
        }

        /// <summary>
        /// With logpath C:\Logs and certificate abc this gives -production false -logpath "C:\Logs"
        /// -testrequest true -certificate "abc"; a null value becomes "".
        /// </summary>
        internal string BuildCommandLineArgs() => $"-production false -logpath {QuoteArgument(_args["logpath"])} -testrequest true -certificate {QuoteArgument(_args["certificate"])}";

        /// <summary>
        /// Backslashes are counted instead of copied right away, because how many to write depends
        /// on the character that follows them.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var text = value ?? "";
            var builder = new StringBuilder("\"");
            var backslashes = 0;

            foreach (var ch in text)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Before a quote the run is doubled and one more backslash escapes the quote, so
                // a\"b becomes a\\\"b; before any other character the run is copied unchanged.
                builder.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(ch);
                backslashes = 0;
            }

            // A trailing run is doubled so it does not escape the closing quote: C:\Logs\ becomes
            // "C:\Logs\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
