using System;
using System.Diagnostics;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Starts the log file viewer on the current log file, taking the first candidate path that
    /// exists.
    /// </summary>
    internal class SaProLogViewCommand : ISaProCommand
    {
        private readonly IFileSystem _fileSystem;
        private readonly IMainWindowPresenter _mainWindowPresenter;
        private readonly IWinMessages _winMessages;
        private readonly ISettingsAdapter _settingsAdapter;

        public SaProLogViewCommand(
            ISettingsAdapter settingsAdapter,
            IMainWindowPresenter mainWindowPresenter,
            IWinMessages winMessages,
            IFileSystem fileSystem
        )
        {
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _mainWindowPresenter = mainWindowPresenter ?? throw new ArgumentNullException(nameof(mainWindowPresenter));
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }
        public void Execute()
        {
            // The configured path is tried before the relative one, which resolves against the
            // current working directory.
            var paths = new[] { _settingsAdapter.LogFileViewerPath, @".\LogFileViewer.exe" };

            foreach (var path in paths)
            {
                var exists = _fileSystem.FileExists(path);

                if (!exists)
                {
                    continue;
                }

                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = path;
                    // The log path is passed unquoted, so a path with spaces reaches the viewer as
                    // several arguments.
                    proc.StartInfo.Arguments = _mainWindowPresenter.LogFilePath ?? "";
                    proc.StartInfo.UseShellExecute = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    proc.Start();
                }

                // Stops after the first viewer that starts, so the warning appears only when no
                // candidate exists.
                return;
            }

            _winMessages.ShowWarning($"Not found {string.Join(";", paths)}", "Sti til logfile viewer");
        }
    }
}
