/*
 * One startup check of the installed .NET version.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IStartup
    {
        void CheckDotNetVersion();
    }
}
