namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ICommandFactory
    { 
        /// <summary>
        /// Each call returns a command that is run later through Execute.
        /// </summary>
        ISaProCommand CreateLogViewCommand();

        ISaProCommand CreateXmlViewCommand();
    }
}
