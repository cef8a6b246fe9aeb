/*
 * A command that acts on the one field view-model passed to Execute, unlike ISaProCommand.
 */
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    internal interface IJumpToFeltInNovaCommand
    {
        void Execute(IFeltVm felt);
    }
}
