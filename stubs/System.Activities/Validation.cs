// Stand-in for System.Activities.Validation of the .NET Framework, which Mono does not ship: only
// the members SAPro's validators use. The test run loads it in place of the framework assembly.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Activities.Validation
{
    public class ValidationError
    {
        public ValidationError(string message) : this(message, false)
        {
        }

        public ValidationError(string message, bool isWarning)
        {
            Message = message;
            IsWarning = isWarning;
        }

        public string Message { get; }
        public bool IsWarning { get; }
    }

    public class ValidationResults
    {
        public ValidationResults(IList<ValidationError> results)
        {
            Errors = results.Where(x => !x.IsWarning).ToList().AsReadOnly();
            Warnings = results.Where(x => x.IsWarning).ToList().AsReadOnly();
        }

        public ReadOnlyCollection<ValidationError> Errors { get; }
        public ReadOnlyCollection<ValidationError> Warnings { get; }
    }
}
