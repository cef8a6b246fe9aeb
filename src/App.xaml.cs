/*
 * Installs a last-chance handler for exceptions that escape the WPF dispatcher. Such an exception
 * is logged as fatal, shown to the user together with the contact text, and the application is
 * then shut down. Startup also makes the UI language follow the current culture.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using log4net;
    using log4net.Core;
    using Model;
    using Properties;

    public partial class App
    {
        static readonly ILog Log = LogManager.GetLogger("App");

        public App()
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            void ShowUnRecoverableError(Exception exception)
            {
                // With no inner exception the null-conditional gives null, which concatenates as
                // an empty string, so only the outer message and a line break remain.
                var message = exception.Message + Environment.NewLine + exception.InnerException?.Message;
                var winMessages = new WinMessages();
                winMessages.ShowError(message + Environment.NewLine +
                                      SAPro.Properties.Resources.strKontaktMI + Environment.NewLine +
                                      "(Teksten kan kopieres ved at trykke CTRL C nu)",
                    "Fejl ved opstart af E-indberetning til SKAT");

            }
            Log.Fatal(e.Exception);

            // Marked handled so WPF does not end the process on its own; the explicit Shutdown
            // call below closes the application instead.
            e.Handled = true;
            ShowUnRecoverableError(e.Exception);

            Shutdown();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Overriding the default for every FrameworkElement makes bindings and formatting use
            // the current culture rather than WPF's built-in en-US default. It has to run before
            // any element reads the property.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
            base.OnStartup(e);
        }
    }
}
