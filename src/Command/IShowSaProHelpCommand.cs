namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Opens the help document.
    /// </summary>
    internal interface IShowSaProHelpCommand : ISaProCommand
    {
    }
}
