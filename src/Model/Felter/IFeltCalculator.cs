/*
 * Declares one operation that turns a Felt into its difference as a string.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    interface IFeltCalculator
    {
        string FeltDifference(Felt felt);
    }
}
