/*
 * Declares building a SkemaVm, taking an ISkemaFeltVisibility as its query.
 */
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IVmBuilder
    {
        SkemaVm BuildViewModel(ISkemaFeltVisibility query);
    }
}
