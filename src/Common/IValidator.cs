/*
 * A validator contract for T that reports its findings as workflow ValidationResults.
 */
using System.Activities.Validation;

namespace Dk.Zentevia.Tax.Common
{
    public interface IValidator<T>
    {
        ValidationResults Validate(T instance);
    }
}
