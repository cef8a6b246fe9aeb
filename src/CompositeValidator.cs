using System.Collections.Generic;
using System.Linq;
using System.Activities.Validation;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// CompositeValidator class, composed of lots of different validators.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class CompositeValidator<T> : IValidator<T>
    {
        /// <summary>
        /// Validators run in enumeration order, so the order of this sequence sets the order of the
        /// combined results.
        /// </summary>
        private readonly IEnumerable<IValidator<T>> _validators;

        public CompositeValidator(IEnumerable<IValidator<T>> validators)
        {
            _validators = validators;
        }

        /// <summary>
        /// Hent alle errors og warnings
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        private IEnumerable<ValidationError> AllValidationErrors(T instance)
        {
            // Lazy; nothing is validated until the caller enumerates.
            foreach (var validator in _validators)
            {
                var errors = validator.Validate(instance);

                // Errors and warnings are merged into one flat list, errors of each validator
                // first, then its warnings.
                foreach (var error in errors.Errors)
                    yield return error;

                foreach (var error in errors.Warnings)
                    yield return error;
            }
        }

        /// <summary>
        /// Verify all data and return all errors
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public ValidationResults Validate(T args)
        {
            // ToList forces every validator to run exactly once here, rather than again on each
            // enumeration of the result.
            var errs = AllValidationErrors(args).ToList();
            return new ValidationResults(errs);
        }
    }
}
