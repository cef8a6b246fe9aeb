/*
 * Checks the short command line of the test window. The logpath folder must exist, and any keys
 * outside the four known ones are reported together.
 */
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro
{
    class TestCommandlineValidator : IValidator<ICommandlineArgs>
    {
        readonly IFileSystem _fileSystem;

        public TestCommandlineValidator(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public ValidationResults Validate(ICommandlineArgs args)
        {
            var validationErrors = new List<ValidationError>();
            var testLogPath = args["logpath"];
            // Existence is checked through the injected IFileSystem.
            if (!_fileSystem.DirectoryExists(testLogPath))
            {
                validationErrors.Add(new ValidationError("Folder not found " + testLogPath));
            }
            var knownKeys = new List<string>{"logpath", "production", "testrequest", "certificate"};
            // Except uses the default string comparer, so case matters. For example, the keys
            // logpath and view produce "Unused parameters in commandline: view".
            var excessKeys = args.ToDictionary().Keys.Except(knownKeys).ToArray();
            var s = string.Join(";", excessKeys);
            if (s.Length > 0)
            {
                // The true flag makes this a warning: MainXmlPresenter shows it in its status and
                // stays open.
                validationErrors.Add(new ValidationError("Unused parameters in commandline: "+ s, true));
            }
            return new ValidationResults(validationErrors);
        }
    }
}
