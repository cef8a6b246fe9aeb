namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Removes the stray log files named after log4net's null text.
    /// </summary>
    internal interface ICleanupPeskyNullFilesCommand : ISaProCommand
    {
    }
}
