/*
 * Declares the current visibility mode and the queries that decide whether a skema or a felt is
 * visible.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    public interface IVisibilityContext
    {
        ShowVisibility Visibility { get; }
    }

    internal interface IVmQuery
    {
        bool IsSkemaVisible(IBaseSkema skema);
        bool IsFeltVisible(IFelt felt);
    }
}
