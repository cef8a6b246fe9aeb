/*
 * Checks the command line arguments through the common validator contract.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ICommandlineValidator : Common.IValidator<ICommandlineArgs>
    {
    }
}
