using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Util;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// A log4net file appender configured before its LogFilePath property is set writes to a file
    /// named after log4net's null text, "(null)", resolved against the application folder. Those
    /// files (and their rolled copies) are deleted from there and from the current folder.
    /// </summary>
    internal class CleanupPeskyNullFilesCommand : ICleanupPeskyNullFilesCommand
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(CleanupPeskyNullFilesCommand));

        public void Execute()
        {
            var folders = new[] { SystemInfo.ApplicationBaseDirectory, Environment.CurrentDirectory }
                .Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase).Where(Directory.Exists);
            foreach (var file in folders.SelectMany(x => Directory.GetFiles(x, SystemInfo.NullText + "*")))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException e)
                {
                    // Still held open by an appender; it is tried again at the next cleanup.
                    Log.Warn($"Could not delete {file}: {e.Message}");
                }
            }
        }
    }
}
