/*
 * Declares building an array of T from an ISkatKundeModel. T is covariant.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ITypeBuilder<out T>
    {
        T[] Build(ISkatKundeModel skatKundeModel);
    }
}
