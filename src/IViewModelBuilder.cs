/*
 * Declares one operation that builds onto a given root SkemaViewModel, returning nothing.
 */
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IViewModelBuilder
    {
        void BuildSkemaViewModel(SkemaViewModel rootSkemaViewModel);
    }
}
