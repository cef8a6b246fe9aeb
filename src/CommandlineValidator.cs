/*
 * Checks the parsed arguments against the mandatory parameter names, ignoring case. A mandatory
 * parameter given with a blank value is an error, any other blank value is a warning, and each
 * mandatory name that never appears is reported as missing.
 */
using System;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class CommandlineValidator : ICommandlineValidator
    {
        public ValidationResults Validate(ICommandlineArgs args)
        {
            var errors = new List<ValidationError>();
            var mandatory = Const.MandatoryParameters.ToDictionary(x => x.ToLower(), x => x);

            foreach (var arg in args.ToDictionary())
            {
                var parameter = arg.Key.ToLower();
                var valueIsFilled = !string.IsNullOrWhiteSpace(arg.Value);
                // isMissing is true when the parameter is mandatory. Removing it marks it as seen,
                // so the loop below reports only names that never appeared.
                var isMissing = mandatory.ContainsKey(parameter);
                if (isMissing)
                {
                    mandatory.Remove(parameter);
                }

                if (!valueIsFilled)
                {
                    if (isMissing)
                    {
                        var message = $"Fejl: Parameteren '{parameter}' er angivet med en tom værdi";
                        errors.Add(new ValidationError(message));
                    }
                    else
                    {
                        var message = $"Parameter '{parameter}' was resolved with an empty value";
                        errors.Add(new ValidationError(message, isWarning: true));
                    }
                }
            }

            // Keys were lowercased, so a mandatory "Cpr" is reported as "cpr".
            foreach (var mandat in mandatory.Keys)
            {
                var message = $"Fejl: Parameteren '{mandat}' mangler, og skal angives/medsendes.";
                errors.Add(new ValidationError(message));
            }

            return new ValidationResults(errors);
        }
    }
}
