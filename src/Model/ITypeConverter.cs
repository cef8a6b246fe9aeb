/*
 * Declares converting a Skema into T. T must be a class with a parameterless constructor.
 */
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ITypeConverter<out T> where T : class, new()
    {
        T Convert(Skema skema);
    }
}
