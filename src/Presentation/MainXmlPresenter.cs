/*
 * Drives the XML test window: it reads a request file, checks the text with either the parser or
 * the plain XML validator, picks a certificate and submits the request, keeping the status text,
 * enabled flag and last response in fields. Every change is announced through the notifier with a
 * ChangeIn value, and listeners read the new values back through the properties. The command line
 * is validated once in the constructor, which fixes IsClosed. A submission disables the window
 * until the continuation of the indberet task re-enables it.
 */
using System;
using System.Activities.Validation;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    /// <summary>
    /// Presenter of the XML test window: loads and checks a hand-made request and submits it
    /// through the same chain as the main window.
    /// </summary>
    internal class MainXmlPresenter : IMainXmlPresenter
    {
        private readonly INotifier<ChangeIn> _notifier;
        private readonly IIndberetTask _indberetTask;
        private readonly IPersonXmlParser _personXmlParser;
        private readonly ISimpleXmlValidator _simpleXmlValidator;
        private readonly ICertificateAdapter _certificateAdapter;
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Set only in the constructor: true when the command line validation found any error.
        /// </summary>
        private readonly bool _isClosed;
        private string _status;
        private bool _isEnabled = true;
        private string _selectedFilePath = "";
        private string _xmlRequestDataFromFile = "";
        private IResponseData _response;

        public MainXmlPresenter(INotifier<ChangeIn> notifier, IIndberetTask indberetTask,
            IPersonXmlParser personXmlParser, ISimpleXmlValidator simpleXmlValidator,
            IValidator<ICommandlineArgs> commandlineValidator, ICertificateAdapter certificateAdapter,
            ICommandlineArgs args, IFileSystem fileSystem)
        {
            _notifier = notifier ?? throw new ArgumentNullException(nameof(notifier));
            _indberetTask = indberetTask ?? throw new ArgumentNullException(nameof(indberetTask));
            _personXmlParser = personXmlParser ?? throw new ArgumentNullException(nameof(personXmlParser));
            _simpleXmlValidator = simpleXmlValidator ?? throw new ArgumentNullException(nameof(simpleXmlValidator));
            _certificateAdapter = certificateAdapter ?? throw new ArgumentNullException(nameof(certificateAdapter));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));

            // The test window's command line is checked here; errors close the presenter and, like
            // the warnings, are reported through Status.
            var results = (commandlineValidator ?? throw new ArgumentNullException(nameof(commandlineValidator))).Validate(_args);
            _isClosed = results.Errors.Any();
            _status = Messages(results);
        }

        private static string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public void AttachListener(Action<ChangeIn> listener)
        {
            _notifier.Attach(listener);
        }

        /// <summary>
        /// E.g. after choosing C:\in\req.xml the folder is C:\in; before any file is chosen it is
        /// the log path argument.
        /// </summary>
        public string DefaultXmlFolderPath => _selectedFilePath.Length > 0 ? Path.GetDirectoryName(_selectedFilePath) : _args[Const.ParamLogpath];
        public string Status => _status;
        public bool IsEnabled => _isEnabled;
        public string XmlRequestDataFromFile => _xmlRequestDataFromFile;

        /// <summary>
        /// The subject part is empty when no certificate has been chosen yet, because of the
        /// null-conditional access.
        /// </summary>
        public string ApplicationTitle =>
            $"SAPro test, version: {Version}, production: {_args[Const.ParamProduction]}, certifikat: {_certificateAdapter.ChosenCertificate?.Subject}";

        public bool IsClosed => _isClosed;
        public IResponseData Response => _response;

        public void SetSelectedFilePath(string filePath)
        {
            _selectedFilePath = filePath;
            // The whole file is held as text, and the status shows its path.
            _xmlRequestDataFromFile = _fileSystem.ReadAllText(filePath);
            _status = filePath;
            Notify(ChangeIn.XmlDataFromFile);
        }

        public void ChooseCertificate()
        {
            // The adapter is cleared before the choice is made, so the choice starts afresh even
            // when a certificate was already chosen.
            _certificateAdapter.Clear();
            _certificateAdapter.ChooseCertificateOrShutDown();
            Notify(ChangeIn.Certificate);
        }

        /// <summary>
        /// The request must pass PersonXmlParser's check first; it is sent in the serializable form
        /// the parser gives. Without a chosen certificate the one named by -certificate is taken
        /// (the picker opens when there is none). A refused or unreadable request ends as an Error,
        /// not a Response.
        /// </summary>
        public Task IndberetAsTask(string text)
        {
            _personXmlParser.EvaluateInputXml(text);
            // On failure an already completed task is returned, so nothing is sent and the window
            // stays enabled with the parser's message as status.
            if (!_personXmlParser.Success) return Fail(_personXmlParser.ErrorMessage);

            if (_certificateAdapter.ChosenCertificate == null)
            {
                if (string.IsNullOrWhiteSpace(_args[Const.ParamCertificate])) _certificateAdapter.ChooseCertificateOrShutDown();
                else _certificateAdapter.ChooseCertificate(_args[Const.ParamCertificate]);
                Notify(ChangeIn.Certificate);
            }

            // Disables the window before the call; it is re-enabled by AfterIndberet when the task
            // completes, or by Fail when the call throws at once.
            SetEnabled(false, Const.IndberetterMessage);
            try
            {
                // The returned task is the continuation, so waiting on it also waits for
                // AfterIndberet; ContinueWith without a filter runs it whether the indberet task
                // succeeded or faulted.
                return _indberetTask.IndberetAsTask(_personXmlParser.ConvertedXml).ContinueWith(t => AfterIndberet(),
                    TaskContinuationOptions.ExecuteSynchronously);
            }
            catch (Exception e)
            {
                // Catches only exceptions thrown while starting the task; a fault inside the
                // running task goes to the continuation instead.
                return Fail(e.Message);
            }
        }

        private Task Fail(string message)
        {
            _isEnabled = true;
            _status = message;
            Notify(ChangeIn.Error);
            return Task.FromResult(false);
        }

        public void Indberet(string text)
        {
            // Blocks the calling thread until both the request and AfterIndberet have finished.
            IndberetAsTask(text).Wait();
        }

        private void AfterIndberet()
        {
            // The response is stored before the notification, so listeners reading Response get
            // the new one.
            _response = _indberetTask.ResponseData;
            SetEnabled(true, _response.ResultMessage);
            Notify(ChangeIn.Response);
        }

        public void ValidateOioInputXml(string text)
        {
            _personXmlParser.EvaluateInputXml(text);
            // E.g. valid input that the parser had to convert gives the status with the converted
            // note, while invalid input shows the parser's error.
            _status = _personXmlParser.Success
                ? (_personXmlParser.IsConverted ? "OIO XML OK (converted to the serializable form)" : "OIO XML OK")
                : _personXmlParser.ErrorMessage;
            Notify(ChangeIn.ParsedXml);
        }

        public ValidationResults ValidateXml(string text)
        {
            var results = _simpleXmlValidator.Validate(text);
            // The results are returned as well as summarised, so the caller can use the individual
            // messages.
            _status = results.Errors.Any() ? Messages(results) : "XML OK";
            Notify(ChangeIn.ParsedRawXml);
            return results;
        }

        /// <summary>
        /// Opens the log folder, which holds the log file and each run's request, reply and PDF.
        /// </summary>
        public void ViewLogs()
        {
            // The path is handed to the shell, which opens the folder in the file browser.
            Process.Start(_args[Const.ParamLogpath]);
        }

        private static string Messages(ValidationResults results)
        {
            // Errors come before warnings, one message per line; when there are neither, the
            // status becomes an empty string.
            return string.Join(Environment.NewLine, results.Errors.Concat(results.Warnings).Select(x => x.Message));
        }

        private void SetEnabled(bool isEnabled, string status)
        {
            _isEnabled = isEnabled;
            _status = status;
            Notify(ChangeIn.EnabledState);
        }

        private void Notify(ChangeIn change)
        {
            _notifier.Notify(change);
        }

        internal enum ChangeIn
        {
            EnabledState,
            Error,
            XmlDataFromFile,
            Certificate,
            ParsedXml,
            ParsedRawXml,
            Response,
            NotImplemented,
            ValidationErrors
        }
    }
}
