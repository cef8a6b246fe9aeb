/*
 * Creates the parameterless commands for the log view, XML view,
 * rewrite-result-XML-for-other-person and help actions.
 */
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Command
{
    internal interface ICommandFactory
    {
        ISaProCommand CreateLogViewCommand();
        ISaProCommand CreateXmlViewCommand();
        ISaProCommand CreateRewriteResultatXmlForOtherPersonCommand();
        ISaProCommand CreateHelpCommand();
    }
}
