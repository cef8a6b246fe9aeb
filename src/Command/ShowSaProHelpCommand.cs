/*
 * Opens the help document by first testing whether the online copy can be read: it opens a read
 * stream to the web address and passes that address to the process starter only if the stream
 * opens. Any failure in that test or in the start is logged, and the bundled PDF is tried instead.
 * That file is opened only if it exists, so when neither source is available nothing happens.
 */
using System;
using System.IO;
using System.Net;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Io;
using log4net;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Opens the help document on the web when it can be read there, otherwise Doc\SaPro.pdf next
    /// to the program.
    /// </summary>
    internal class ShowSaProHelpCommand : IShowSaProHelpCommand
    {
        private const string HelpUrl = "http://software.vendor.example/nova/dokumentation/SAProNoter.pdf";
        private static readonly ILog Log = LogManager.GetLogger(nameof(ShowSaProHelpCommand));
        private readonly IExecuteProcess _executeProcess;
        private readonly IFileSystem _fileSystem;

        public ShowSaProHelpCommand(IExecuteProcess executeProcess, IFileSystem fileSystem)
        {
            _executeProcess = executeProcess ?? throw new ArgumentNullException(nameof(executeProcess));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public void Execute()
        {
            try
            {
                Log.Info(@"Forsøger at åbne internet forbindelse til hjælpen: " + HelpUrl);
                // The stream is opened only to prove the document is reachable, and its contents
                // are never read. The return still disposes both the stream and the client.
                using (var client = new WebClient())
                using (client.OpenRead(HelpUrl))
                {
                    _executeProcess.Start(HelpUrl);
                    return;
                }
            }
            catch (Exception e)
            {
                // Catching every exception also covers a failing Start, which then falls through
                // to the local file.
                Log.Info(e.Message);
            }

            var docFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Doc\SaPro.pdf");
            Log.Info(@"Forsøger at åbne hjælpe pdf: " + docFile);
            if (_fileSystem.FileExists(docFile))
            {
                _executeProcess.Start(docFile);
            }
        }
    }
}
