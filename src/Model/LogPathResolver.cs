/*
 * Reads the "logpath" command-line argument, falling back to the system temp folder when it is
 * empty, and moves the first log4net appender's file into that folder while keeping the appender's
 * file name. ResolveLogPath returns the chosen folder, a status message and the errors collected
 * while reopening the log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class LogPathResolver : ILogPathResolver
    {
        /// <summary>
        /// Lives for the whole instance and is never cleared, so a second ResolveLogPath call on
        /// the same instance also returns the earlier errors.
        /// </summary>
        private readonly List<string> _errorMessages;

        public LogPathResolver()
        {
            _errorMessages = new List<string>();
        }

        public LogPathResolveResult ResolveLogPath(ICommandlineArgs args)
        {
            // TrimCrLf turns a null value into "", so a null and an empty argument both take the
            // temp-folder branch.
            var logPathResult = TrimCrLf(args["logpath"]);
            var message = "Logpath forsøges sat ud fra parameter logpath";
            if (logPathResult == "")
            {
                logPathResult = Path.GetTempPath();
                message = "Logpath forgæves forsøgt sat ud fra parameter logpath, nu sættes den til: " + logPathResult;
            }
            if (logPathResult != "")
            {
                var appenders = LogManager.GetRepository().GetAppenders();
                if (appenders.Length > 0)
                {
                    // Den første appender er DailyRollingFileAppender
                    var dailyRollingFileAppender = (RollingFileAppender)appenders[0];
                    // Only the file name is kept and its directory is replaced, e.g. appender file
                    // "C:\logs\app.log" with logpath "D:\out" becomes "D:\out\app.log".
                    var logPath = System.IO.Path.GetFileName(dailyRollingFileAppender.File);
                    try
                    {
                        logPath = System.IO.Path.Combine(logPathResult, TrimCrLf(logPath));
                        dailyRollingFileAppender.File = logPath;
                        // In log4net a new File value takes effect only after ActivateOptions,
                        // which reopens the appender at the new location.
                        dailyRollingFileAppender.ActivateOptions();
                        Log.Info("*******************************************************************************");
                        Log.Info("Logpath sat til: " + dailyRollingFileAppender.File);
                    }
                    catch (System.Exception)
                    {
                        var error = "Der er problemer med at tilgå/oprette logfilen " + logPathResult + logPath;
                        Log.Info("*******************************************************************************");	
                        Log.Error(error);
                        // The failure is recorded instead of rethrown, so the method still returns
                        // the folder and the caller reads the problem from the result.
                        _errorMessages.Add(error);
                    }
                }
            }
            else
            {
                // Parameter ikke angivet, appender har defineret en fil
                var appenders = LogManager.GetRepository().GetAppenders();
                if (appenders.Length > 0)
                {
                    // Den første appender er DailyRollingFileAppender
                    var dailyRollingFileAppender = (RollingFileAppender)appenders[0];
                    // GetPathRoot keeps only the root, e.g. "C:\logs\app.log" gives "C:\".
                    logPathResult = System.IO.Path.GetPathRoot(dailyRollingFileAppender.File);
                    Log.Info("*******************************************************************************");	
                    message = "Logpath sat ud fra appender til: " + logPathResult;
                    Log.Info(message);
                }
            }
            if (logPathResult == "")
            {
                // Builds a fixed two-level subfolder path under the user's local application data
                // folder.
                logPathResult = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                logPathResult = Path.Combine(logPathResult, "Nordlys Software");
                logPathResult = Path.Combine(logPathResult, "SAPro");
                message = "Logpath tom, burde ikke opstå! Nu sat til: " + logPathResult;
                Log.Info(message);
            }
            return new LogPathResolveResult(logPathResult, message, _errorMessages.ToArray());
        }
        
        /// <summary>
        /// Strips carriage returns and line feeds from both ends only; spaces and tabs stay.
        /// </summary>
        internal static string TrimCrLf(string value)
        {
            return value == null ? "" : value.Trim(new[] { '\r', '\n' });
        }

        /// <summary>
        /// One logger per class, named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
