/*
 * Starts the desktop application, builds its dependency container and opens the window the command
 * line asks for. Main calls Run and then Shutdown. Run gets its container from
 * BuildContainerOrNull, which first checks the arguments with a short-lived base container, then
 * builds the final container with either the main window or the XML test window. That container
 * sits in a field read by GetInstance, saving, cleanup and RestartWithOtherPerson. Shutdown saves
 * comments, runs cleanup, closes the WPF app and disposes the container, and it does this only
 * once.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Registry;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Properties;
using Dk.Zentevia.Tax.SAPro.Ui;
using log4net;
using log4net.Util;
using SimpleInjector;

namespace Dk.Zentevia.Tax.SAPro
{
    class Program : ISaProApp
    {
        static readonly ILog Log = LogManager.GetLogger("Program");
        readonly DateTime _appStarted = DateTime.Now;
        App _app;
        Container _container;
        /// <summary>
        /// Set by the first Shutdown call, so later calls return at once, including calls made from
        /// error paths while a shutdown is under way.
        /// </summary>
        bool _shutdownInitialized;

        public DateTime AppStartedAt => _appStarted;

        public void Shutdown()
        {
            if (_shutdownInitialized) return;
            _shutdownInitialized = true;
            try
            {
                // Saving and cleanup need the container, so they run before it is disposed in the
                // finally block; the comments are saved first, so a failed cleanup cannot lose
                // them, and any failure is logged so disposal still happens.
                SaveCurrentComments();
                RemovePeskyNullFilesIfFound();
                _app?.MainWindow?.Close();
                _app?.Shutdown();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
            }
            finally
            {
                // Once the field is nulled, GetInstance throws for the rest of the run.
                _container?.Dispose();
                _container = null;
            }
        }

        void SaveCurrentComments()
        {
            // Only the main-window container registers the persister; GetService gives null otherwise.
            ((_container as IServiceProvider)?.GetService(typeof(IDomainModelPersister)) as IDomainModelPersister)?.Save();
        }

        /// <summary>
        /// Resolves from the current final container. When none is set, the null-coalescing throw
        /// raises NullReferenceException rather than returning null.
        /// </summary>
        public TService GetInstance<TService>()
            where TService : class
        {
            return _container?.GetInstance<TService>() ??
                throw new NullReferenceException("container is not registered in Program");
        }

        /// <summary>
        /// Rewrites the result XML for another person through a command from the current container.
        /// It then runs the startup path again with the same arguments.
        /// </summary>
        public void RestartWithOtherPerson()
        {
            var commandFactory = GetInstance<ICommandFactory>();
            var rewriteResultXmlCommand = commandFactory.CreateRewriteResultatXmlForOtherPersonCommand();
            rewriteResultXmlCommand.Execute();

            // Skip(1) drops the executable path, which GetCommandLineArgs puts first.
            var commandlineArgs = Environment.GetCommandLineArgs().Skip(1).ToArray();
            Run(commandlineArgs);
        }

        [STAThread]
        public static void Main()
        {
            // Turns any log4net internal message whose prefix contains ERROR, such as one about a
            // bad logging configuration, into a ConfigurationErrorsException thrown from the
            // handler.
            LogLog.LogReceived += (s, logReceivedEventArgs) =>
            {
                if (logReceivedEventArgs.LogLog.Prefix.Contains("ERROR"))
                {
                    throw new System.Configuration.ConfigurationErrorsException(
                        logReceivedEventArgs.LogLog.Message, logReceivedEventArgs.LogLog.Exception);
                }
            };
            var program = new Program();

            // Run blocks inside App.Run until the last window closes, because ShutdownMode is
            // OnLastWindowClose. Only then does Shutdown run.
            program.Run(Environment.GetCommandLineArgs().Skip(1).ToArray());
            program.Shutdown();
        }

        void Run(string[] commandLineArgs)
        {
            // Maps the view argument to a window. Any view that is not one of the two constants
            // gets the reporting window.
            Window ResolveWindow(string selectedView)
            {
                switch (selectedView)
                {
                    case Const.IndberetningView:
                        return GetInstance<IndberetWindow>();
                    case Const.AfstemningView:
                        return GetInstance<AfstemningWindow>();
                    default:
                        return GetInstance<IndberetWindow>();
                }
            }
            
            // On a restart the previous container still exists, so its cleanup command runs and
            // the container is disposed before a new one replaces it.
            if (_container != null)
            {
                RemovePeskyNullFilesIfFound();
                _container?.Dispose();
            }

            _container = BuildContainerOrNull(commandLineArgs);
            // Null means startup already failed, showed its error and called Shutdown.
            if (_container == null) return;

            var args = _container.GetInstance<ICommandlineArgs>();

            // Test mode is on only when the value equals Const.TrueLowered; any other value opens
            // a normal view.
            var testRequest = args[Const.ParamTestRequest] == Const.TrueLowered;
            try
            {
                // Verify builds every registration. A failure raises InvalidOperationException,
                // which the catch below logs as fatal, shows to the user, and follows with
                // Shutdown.
                _container.Verify();
                if (testRequest)
                {
                    _app = new App{ShutdownMode = ShutdownMode.OnLastWindowClose};
                    var saProTestWindow = GetInstance<SaProTestWindow>();
                    _app.Run(saProTestWindow);
                }
                else
                {
                    var view = args[Const.ParamView];

                    var window = ResolveWindow(view);


                    // The first Run starts the WPF message loop with this window. A later Run from
                    // RestartWithOtherPerson reuses the running app and only shows the new window
                    // as its main window.
                    if (_app == null)
                    {
                        _app = new App{ShutdownMode = ShutdownMode.OnLastWindowClose};
                        _app.Run(window);
                    }
                    else
                    {
                        _app.MainWindow = window;
                        window.Show();
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Log.Fatal(ex);
                ShowUnRecoverableError(ex);
                Shutdown();
            }
        }
        /// <summary>
        /// The dialog text is the message, then the contact resource text, then a hint that CTRL C
        /// copies the text, each on its own line.
        /// </summary>
        static void ShowUnRecoverableError(string customMessage)
        {
            var winMessages = new WinMessages();
            winMessages.ShowError(
                customMessage + Environment.NewLine +
                Properties.Resources.strKontaktMI + Environment.NewLine +
                "(Teksten kan kopieres ved at trykke CTRL C nu)",
                "Fejl ved opstart af E-indberetning til SKAT");
        }
        /// <summary>
        /// Puts the inner exception's message on the second line. When there is no inner exception,
        /// that line is empty.
        /// </summary>
        static void ShowUnRecoverableError(Exception exception)
        {
            ShowUnRecoverableError(
                exception.Message + Environment.NewLine +
                exception.InnerException?.Message);
        }

        /// <summary>
        /// Returns the final container. It returns null, after showing an error and calling
        /// Shutdown, in three cases: there are no arguments, the base container fails Verify, or
        /// validation finds errors outside test mode. The base container lives only inside the
        /// using block; only the settings read from it reach the final container.
        /// </summary>
        Container BuildContainerOrNull(string[] args)
        {
            ISettingsAdapter settings;
            bool testRequest;
            if (args.Length == 0)
            {
                ShowUnRecoverableError("Sapro er startet uden parametre. Sapro startes fra Skat Nova og kan ikke afvikles uden input derfra.");
                Shutdown();
                return null;
            }
            using (var container = new BaseContainerBuilder(this, args).Build())
            {
                try
                {
                    container.Verify();
                }
                catch (InvalidOperationException ex)
                {
                    Log.Error(ex);
                    ShowUnRecoverableError(ex);
                    Shutdown();
                    return null;
                }

                var commandlineArgs = container.GetInstance<ICommandlineArgs>();
                testRequest = commandlineArgs[Const.ParamTestRequest] == Const.TrueLowered;

                // The chain also sets up the log. The test window's short command line ("Vis XML")
                // is judged by TestCommandlineValidator in MainXmlPresenter instead.
                var results = container.GetInstance<ICommandlineValidator>().Validate(commandlineArgs);
                if (!testRequest && results.Errors.Any())
                {
                    foreach (var error in results.Errors)
                    {
                        Log.Error(error.Message);
                    }
                    // All errors go into one dialog, one message per line.
                    var errorMessages = string.Join(Environment.NewLine, results.Errors.Select(x => x.Message));
                    ShowUnRecoverableError(
                        "SAPro kan ikke starte:" + Environment.NewLine +
                        errorMessages);
                    Shutdown();
                    return null;
                }

                if (results.Warnings.Any())
                {
                    foreach (var error in results.Warnings)
                    {
                        Log.Warn(error.Message);
                    }
                }

                settings = container.GetInstance<ISettingsAdapter>();
            }

            // A fresh base builder is needed because the first base container was disposed with
            // the using block. The test flag picks between the main UI window and the XML window.
            var containerBuilder = new ContainerBuilder(new CommonContainerBuilder(new BaseContainerBuilder(this, args), this), settings);
            if (!testRequest)
            {
                return containerBuilder.WithMainUiWindow().Build();
            }
            return containerBuilder.WithXmlWindow().Build();
        }
        /// <summary>
        /// Goes through GetInstance, so it throws when no container is set.
        /// </summary>
        void RemovePeskyNullFilesIfFound()
        {
            GetInstance<ICleanupPeskyNullFilesCommand>()?.Execute();
        }
    }
}
