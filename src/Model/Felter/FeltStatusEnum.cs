/*
 * Declares three status values. Unkown is first, so it is the default.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal enum FeltStatusEnum
    {
        Unkown, ValueSet, ValueNotSpecified
    }
}
