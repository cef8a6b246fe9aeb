/*
 * One Save call with no arguments, so what gets saved comes from the implementation's own state.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IDomainModelPersister
    {
        void Save();
    }
}
