/*
 * Declares two predicates, one for ISkema and one for IFelt, each answering whether the item is
 * visible.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface ISkemaFeltVisibility
    {
        bool IsSkemaVisible(ISkema skema);
        bool IsFeltVisible(IFelt felt);
    }
}
