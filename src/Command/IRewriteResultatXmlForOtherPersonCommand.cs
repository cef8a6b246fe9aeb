namespace Dk.Zentevia.Tax.SAPro.Command
{
    /// <summary>
    /// Rewrites the data file so that the next start with the same command line opens the other person.
    /// </summary>
    internal interface IRewriteResultatXmlForOtherPersonCommand : ISaProCommand
    {
    }
}
