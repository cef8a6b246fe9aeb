/*
 * Declares one parameterless ApplyIndberet operation, which IFeltIndberetService inherits.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface IIndberetResolver
    {
        void ApplyIndberet();
    }
}
