using System.Activities.Validation;

namespace Dk.Zentevia.Tax.Common
{
    public interface IValidator<in T>
    {
        ValidationResults Validate(T instance);
    }
}
