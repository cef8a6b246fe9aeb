/*
 * Declares a single visibility test for one felt.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IFeltVisibility
    {
        bool IsFeltVisible(IFelt felt);
    }
}
