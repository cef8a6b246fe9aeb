/*
 * Configures a process through setters for path, arguments and window style, then launches it with
 * StartExecutable or Start(argument), and each reports success as a bool.
 */
using System.Diagnostics;

namespace Dk.Zentevia.Tax.SAPro.Io
{
    internal interface IExecuteProcess
    {
        bool Start(string argument);
        bool StartExecutable();
        void SetExeFilePath(string exeFilePath);
        void SetArguments(string arguments);
        void SetWindowStyle(ProcessWindowStyle style);
    }
}
