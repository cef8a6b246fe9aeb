namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Starts the log file viewer on the current log file.
    /// </summary>
    internal interface ISaProLogViewCommand : ISaProCommand
    {
    }
}
