/*
 * Sets up log4net from the logpath argument during validation. After the wrapped validator runs,
 * it stores the log file path in log4net's global context, loads the XML configuration and adds an
 * error if the log file does not exist. With an empty logpath the inner results pass through
 * untouched and logging is not configured here.
 */
using System;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using log4net;
using log4net.Config;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class Log4NetCommandlineValidatorDecorator : ICommandlineValidator
    {
        private readonly ICommandlineArgs _args;
        private readonly ICommandlineValidator _decoratee;
        private readonly IFileSystem _fileSystem;

        public Log4NetCommandlineValidatorDecorator(ICommandlineValidator decoratee, ICommandlineArgs args, IFileSystem fileSystem)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        public ValidationResults Validate(ICommandlineArgs args)
        {
            var validationResults = _decoratee.Validate(args);

            var logPath = _args[Const.ParamLogpath];
            if (logPath == "") return validationResults;

            var results = new List<ValidationError>(validationResults.Errors.Concat(validationResults.Warnings));
            // For logpath C:\Logs this gives C:\Logs\ followed by the log file name.
            var logFilePath = $"{logPath}\\{Const.LogFileName}";
            // The property is set before Configure so the configuration can pick up the path when
            // it is loaded.
            log4net.GlobalContext.Properties[Const.LogFilePath] = logFilePath;

            XmlConfigurator.Configure();
            // Checking for the file after Configure shows whether log4net managed to create it.
            if (!_fileSystem.FileExists(logFilePath))
            {
                var message = $"SAPro kunne ikke danne en logfil og kan ikke starte:{Environment.NewLine}{logFilePath}";
                results.Add(new ValidationError(message));
            }

            return new ValidationResults(results);
        }
    }
}
