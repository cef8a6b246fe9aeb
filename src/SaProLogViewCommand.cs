/*
 * Opens the log file in an external viewer. It tries the configured viewer path first, then
 * LogFileViewer.exe in the current directory, and starts the first one that exists with the log
 * file's full path as its argument. If neither file exists, it shows a warning that lists both
 * paths.
 */
using System;
using System.Diagnostics;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class SaProLogViewCommand : ISaProLogViewCommand
    {
        private readonly IFileSystem _fileSystem;
        private readonly ICommandlineArgs _args;
        private readonly IWinMessages _winMessages;
        private readonly ISettingsAdapter _settingsAdapter;

        public SaProLogViewCommand(
            ISettingsAdapter settingsAdapter,
            ICommandlineArgs args,
            IWinMessages winMessages,
            IFileSystem fileSystem
        )
        {
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }
        public void Execute()
        {
            // The order sets priority: the configured viewer wins, and the relative fallback is
            // resolved against the current directory.
            var paths = new[] { _settingsAdapter.LogFileViewerPath, @".\LogFileViewer.exe" };

            foreach (var path in paths)
            {
                var exists = _fileSystem.FileExists(path);

                if (!exists)
                {
                    continue;
                }

                // Disposing the Process object only releases its handle; the viewer keeps running.
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = path;
                    // The log file as Log4NetCommandlineValidatorDecorator names it, quoted as one argument.
                    proc.StartInfo.Arguments = $"\"{_args[Const.ParamLogpath]}\\{Const.LogFileName}\"";
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    proc.Start();
                }

                // Returns after the first start, so at most one viewer opens.
                return;
            }

            // Reached only when no candidate exists; the paths are joined with ';' in the order
            // they were tried.
            _winMessages.ShowWarning($"Not found {string.Join(";", paths)}", "Sti til logfile viewer");
        }
    }
}
