/*
 * The parameterless command contract returned by every ICommandFactory method.
 */
namespace Dk.Zentevia.Tax.SAPro.Command
{
    internal interface ISaProCommand
    {
        void Execute();
    }
}
