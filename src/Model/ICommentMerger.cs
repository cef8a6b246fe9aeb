/*
 * Merges comments into the given skatteyder data; nothing is returned.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    interface ICommentMerger
    {
        void Merge(ISkatteyderData skatteyderData);
    }
}
