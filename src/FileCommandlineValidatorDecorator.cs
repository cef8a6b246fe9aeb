/*
 * Extends command line validation with file system checks. After the wrapped validator runs, it
 * requires that the files named by layout and data exist. It also requires that the response file
 * path points into an existing folder, adding an error for each failure.
 */
using System;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class FileCommandlineValidatorDecorator : ICommandlineValidator
    {
        private readonly ICommandlineArgs _args;
        private readonly ICommandlineValidator _decoratee;
        private readonly List<ValidationError> _errorsAndWarnings;
        private readonly IFileSystem _fileSystem;

        public FileCommandlineValidatorDecorator(ICommandlineValidator decoratee, ICommandlineArgs args,
            IFileSystem fileSystem)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _errorsAndWarnings = new List<ValidationError>();
        }

        public ValidationResults Validate(ICommandlineArgs args)
        {
            var results = _decoratee.Validate(args);
            // The list lives on the instance, so it is cleared first to drop entries from any
            // earlier call.
            _errorsAndWarnings.Clear();
            _errorsAndWarnings.AddRange(results.Errors.Concat(results.Warnings));

            var paramsWithFiles = new[] { "layout", "data" };
            foreach (var param in paramsWithFiles)
            {
                // These checks read the injected _args, not the args passed to Validate.
                var value = _args[param.ToLower()];
                if (!_fileSystem.FileExists(value))
                {
                    var message = $"SAPro mangler en fil angivet med parameter {param}. Filen fandtes ikke:{System.Environment.NewLine}{value}";
                    _errorsAndWarnings.Add(new ValidationError(message));
                }
            }

            var responsePath = _args[Const.ParamResponseFilePath];
            // Path.GetDirectoryName gives "" for a bare name such as "reply.xml", so that case
            // fails in the same way as a blank parameter.
            var responseDir = string.IsNullOrWhiteSpace(responsePath) ? "" : Path.GetDirectoryName(responsePath);
            if (string.IsNullOrWhiteSpace(responseDir) || !_fileSystem.DirectoryExists(responseDir))
            {
                var message = $"SAPro, parameter: {Const.ParamResponseFilePath}. Folderen: {responseDir} findes ikke";
                _errorsAndWarnings.Add(new ValidationError(message));
            }

            return new ValidationResults(_errorsAndWarnings);
        }
    }
}
