namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Starts this program again with the raw-XML test window.
    /// </summary>
    internal interface IXmlViewCommand : ISaProCommand
    {
    }
}
