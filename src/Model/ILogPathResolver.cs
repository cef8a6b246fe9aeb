/*
 * Contract turning ICommandlineArgs into a LogPathResolveResult through a single ResolveLogPath
 * call.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
	internal interface ILogPathResolver
	{
		LogPathResolveResult ResolveLogPath(ICommandlineArgs args);
	}
}
