using System.Diagnostics;

namespace Dk.Zentevia.Tax.SAPro.Io
{
    /// <summary>
    /// Starts a process through the Windows shell. Without an exe file path, Start opens the
    /// argument itself with the program Windows associates with it, e.g. a PDF in the PDF viewer.
    /// </summary>
    internal class ExecuteWindowsProcess : IExecuteProcess
    {
        private string _exeFilePath = "";
        private string _arguments = "";
        private ProcessWindowStyle _windowStyle = ProcessWindowStyle.Normal;

        public bool Start(string argument) =>
            string.IsNullOrWhiteSpace(_exeFilePath) ? Start(argument, "") : Start(_exeFilePath, argument);

        public bool StartExecutable() => Start(_exeFilePath, _arguments);

        public void SetExeFilePath(string exeFilePath) => _exeFilePath = exeFilePath ?? "";

        public void SetArguments(string arguments) => _arguments = arguments ?? "";

        public void SetWindowStyle(ProcessWindowStyle style) => _windowStyle = style;

        private bool Start(string fileName, string arguments)
        {
            using (var proc = new Process())
            {
                proc.StartInfo.FileName = fileName;
                proc.StartInfo.Arguments = arguments;
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.WindowStyle = _windowStyle;
                return proc.Start();
            }
        }
    }
}
