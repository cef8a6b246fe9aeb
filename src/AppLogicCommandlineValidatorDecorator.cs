/*
 * Adds application rules to command line validation. It runs the wrapped validator first and
 * copies that validator's errors and warnings into one list. It then appends an error for each of
 * the production, cpr, person and aar values that breaks its rule, and returns everything as a new
 * result.
 */
using System;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;

namespace Dk.Zentevia.Tax.SAPro
{
    internal class AppLogicCommandlineValidatorDecorator : ICommandlineValidator
    {
        /// <summary>
        /// Matches one or more digits and nothing else, so an empty string or values like "-5" or
        /// "12.0" fail.
        /// </summary>
        private static readonly Regex IsNumberRegex = new Regex(@"^\d+$");
        private readonly ICommandlineValidator _decoratee;

        public AppLogicCommandlineValidatorDecorator(ICommandlineValidator decoratee)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
        }

        public ValidationResults Validate(ICommandlineArgs args)
        {
            bool IsInteger(string value)
            {
                return IsNumberRegex.Match(value).Success;
            }

            var validationResults = _decoratee.Validate(args);
            // Errors and warnings share one list; each entry keeps its own warning flag.
            var results = new List<ValidationError>(validationResults.Errors.Concat(validationResults.Warnings));

            var production = args["production"];
            if (production != "true" && production != "false")
            {
                var message = $"Parameter production with value {production} should be either \"true\" or \"false\"";
                results.Add(new ValidationError(message));
            }

            var cpr = args["cpr"];
            // The two cpr checks are independent: "12345" gets only the length error, "12345abcde"
            // only the number error, and "12ab" gets both.
            var cprLength = 10;
            if (cpr.Length != cprLength)
            {
                var message = $"Parameter cpr with value {cpr} should be of length {cprLength}";
                results.Add(new ValidationError(message));
            }
            if (!IsInteger(cpr))
            {
                var message = $"Parameter cpr with value {cpr} should be a number";
                results.Add(new ValidationError(message));
            }

            // Only the exact strings "1" and "2" pass; "01" or " 1" fail.
            var person = args["person"];
            if (person != "1" && person != "2")
            {
                var message = $"Parameter person with value {person} should be either 1 or 2";
                results.Add(new ValidationError(message));
            }

            var aar = args["aar"];
            if (!IsInteger(aar))
            {
                var message = $"Parameter aar with value {aar} should be a number";
                results.Add(new ValidationError(message));
            }

            return new ValidationResults(results);
        }
    }
}
