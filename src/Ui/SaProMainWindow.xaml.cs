/*
 * Hosts the main window of the reporting client. The constructor checks the program parameters,
 * resolves a certificate, has the presenter build the schema tree and binds that tree as the
 * DataContext. Selecting a schema in the tree resolves its fields into the list view and stores
 * the schema in _selectedSkemaViewModel, which the R75 handler and the select/deselect buttons
 * reuse. Submission and the R75 fetch run as presenter tasks behind a wait cursor and a
 * non-blocking progress window, and their results are read back from the presenter's Response and
 * R75ResponseData properties after the await. The CVR/SE text and the chosen certificate decide
 * whether the fetch and submit buttons are enabled, and the text is saved to settings when the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;
using Dk.Zentevia.Tax.SAPro.Properties;
using log4net;
using IFileSystem = Dk.Zentevia.Tax.Common.Io.IFileSystem;


namespace Dk.Zentevia.Tax.SAPro.Ui
{
    public partial class SaProMainWindow : Window
    {
        private static readonly ILog Log = LogManager.GetLogger("SaProMainWindow");
        private readonly ICertificateAdapter _certificateAdapter;

        private readonly IFileSystem _fileSystem;

        private readonly IProgramParams                      _info;
        private readonly IMainWindowPresenter                _presenter;
        private readonly ISettingsAdapter                    _settingsAdapter;
        /// <summary>
        /// Set by CvrSeTextBoxKeyDown and read by CvrSeTextBoxKeyUp, so a rejected key press also
        /// skips re-evaluating the buttons when the key is released.
        /// </summary>
        private          bool                                _nonNumberEntered;
        /// <summary>
        /// A new one is created for each submit or R75 fetch. It is kept in a field so the finally
        /// blocks can close it on the exception path too.
        /// </summary>
        private          ProgressBarWindow                   _progressBar;
        /// <summary>
        /// Taken from the presenter's SaProData during construction. It is validated before
        /// submission and passed to the presenter when fields are resolved or defaults are applied.
        /// </summary>
        private          ISkatteyderData                     _skatteyderData;
        /// <summary>
        /// The schema last chosen in the tree, or its first child. It is null until the first
        /// selection, and while it is null the select-default and deselect buttons do nothing.
        /// </summary>
        private          SkemaVm                             _selectedSkemaViewModel;
        private readonly IUi                                 _ui;
        private readonly IWinMessages                       _winMessages;

        internal SaProMainWindow(IMainWindowPresenter presenter, IUi ui, IWinMessages winMessages)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _ui = ui ?? throw new ArgumentNullException(nameof(ui));
            // The settings, certificate and file-system adapters are read once from the presenter
            // and kept for the window's lifetime.
            _settingsAdapter = _presenter.SettingsAdapter;
            _certificateAdapter = _presenter.CertificateAdapter;
            _fileSystem = _presenter.FileSystem;
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));

            // Required to initialize variables
            InitializeComponent();


            // Controls for test runs only; below they are collapsed in production mode and shown
            // otherwise.
            var controlsOnlyVisibleInTest = new List<Control>
                                            {
                                                ViewLogFileContentButton,
                                                ViewAsXmlButton
                                            };

            // On invalid parameters the constructor shows the error, closes the window, shuts down
            // the application and returns before _info and the remaining fields are assigned.
            if (!_presenter.CommandLineParametersAreValid)
            {
                var message = "Programmet kan ikke starte pga. parameterfejl.";
                Log.Error(message);
                MyMessageBox.Show(message + Environment.NewLine + Properties.Resources.strKontaktMI,
                                  "E-indberetning til SKAT",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Hand
                                 );
                Close();
                Application.Current.Shutdown();
                return;
            }

            _info = _presenter.ProgramParams;

            Log.Info(@"---------------------------------------------");
            Log.Info(AppDomain.CurrentDomain.BaseDirectory + @"SAPro.exe MainWindow STARTED");
            Log.Info("Version: " + Assembly.GetExecutingAssembly().GetName().Version);

            // Applies the column layout with both flags true, so before any schema is selected
            // only the user's amount-column settings decide which amount columns show.
            ShowHideColumns(_settingsAdapter,true,true);

            if (_presenter.SaProData.SkatteyderData != null)
            {
                Log.Info(@"xml layout for current tax payer created");
            } 
            try
            {
                // An empty SeNr from the program parameters falls back to the CVR/SE number that
                // Window_Closed saved in an earlier session.
                CvrSeTextBox.Text = _info.SeNr == string.Empty ? _settingsAdapter.CVRSE : _info.SeNr;
                Log.Info("Try FindCertificate, prod: " + _info.Prod);
                // Must run before DisableButtons below, because the enabled state of the buttons
                // depends on whether a certificate was chosen.
                ResolveCertificateAndActivateWindow();

                controlsOnlyVisibleInTest.ForEach(x =>
                                       {
                                           x.Visibility = _presenter.ProgramParams.Prod
                                                              ? Visibility.Collapsed
                                                              : Visibility.Visible;
                                       });

                // Sets the enabled state of the fetch and submit buttons from the CVR/SE text and
                // the certificate just resolved.
                DisableButtons();

                CprValueLabel.Content = _info.Cpr;
                SkatteyderGroupBox.Header = SkatteyderGroupBox.Header + " (Person " + _info.Person + ")";

                // Must be assigned before BuildSkemaViewModel, which passes it to the presenter.
                _skatteyderData = _presenter.SaProData.SkatteyderData;
                
                // Building the ViewModel from _skatteyderData
                if (BuildSkemaViewModel())
                {
                    Log.Info(@"ParseData: OK");
                    // Indexing Children[0] needs the built tree to have at least one top-level
                    // node. If it has none, the exception is caught below and the application
                    // shuts down.
                    var root = _presenter.Root;
                    root.Children[0].IsSelected = true;
                    DataContext = root;
                }
                else
                {
                    Log.Error(@"ParseData: NOT OK");
                    var message = "Programmet afsluttes pga. manglende programfil.";
                    Log.Error(message);
                    _winMessages.ShowError(message + Environment.NewLine + Properties.Resources.strKontaktMI,
                                           "E-indberetning til SKAT");
                    Close();
                }
            }
            catch (Exception exception)
            {
                // Any exception during startup is logged with its full text, and the application
                // ends after a message to contact support.
                Log.Error(@"SAPRO ERROR (from MainWindow())");
                Log.Error($"EXCEPTION: {exception.Message}{Environment.NewLine}{exception}");
                _winMessages.Show(
                                  "Der er sket en fejl ved start af SaPro, kontakt Example Software supporten på tlf. 12 34 56 78.");
                Application.Current.Shutdown();
            }
        }

        private void OnR75DataResponseChanged()
        {
            // Reads the result the presenter stored while the R75 fetch task ran. On success the
            // current schema's fields are resolved again, so the list view shows the updated data.
            var responseData = _presenter.R75ResponseData;

            if (responseData.IsError)
            {
                Log.Error(responseData.ResultMessage);
                _winMessages.ShowError(responseData.ResultMessage);
            }
            else
            {
                ResolveFelterForListView(_selectedSkemaViewModel);
                Log.Info(responseData.ResultMessage);
            }
        }

        private void OnIndberetterResponseChanged()
        {
            // Reads the result the presenter stored while the submission task ran.
            var responseData = _presenter.Response;

            if (responseData.IsError)
            {
                // webservice responded with an error.
                // Show the message, and the path to the log files.
                _winMessages.ShowError(responseData.ResultMessage);
                // A second, more detailed dialog follows the plain error message; it adds the
                // retry text and the log-file path.
                OnIndberetterErrorStateChanged();
            }
            else
            {
                // If there is no PDF at the returned path, the result message is shown as plain
                // information and there is nothing to offer to open.
                if (!_fileSystem.FileExists(responseData.PdfFilePath))
                {
                    _winMessages.ShowInfo(responseData.ResultMessage, "Svar fra indberetningen");
                    return;
                }

                // Joins the two or three parts from BuildMessage, with a blank line between each
                // part.
                var message = string.Join(Environment.NewLine + Environment.NewLine, BuildMessage(responseData));

                var result = _winMessages.ShowYesNoDialog(message, "Resultat fra Skat efter indberetning");
                if (result == MessageBoxResult.Yes)
                {
                    // Opens the PDF with the shell's default handler for the file type.
                    Process.Start(responseData.PdfFilePath);
                }
            }
        }

        private void OnIndberetterErrorStateChanged()
        {
            var responseData = _presenter.Response;
            // The message is built as the result text, then the resource text, then two line
            // breaks, the log-path label and the presenter's log directory.
            var webServiceLogDir = Environment.NewLine + Environment.NewLine + @"Sti til logfiler: " +
                                    _presenter.LogFilePath;
            var message = responseData.ResultMessage + Properties.Resources.strErrorProvIgenKontaktMI + webServiceLogDir;

            _winMessages.ShowIndberetError(message);
        }

        private void ResolveCertificateAndActivateWindow()
        {
            // Queued at ApplicationIdle priority, so the label update and the window activation
            // run after the constructor has returned and pending dispatcher work is done.
            void UpdateUi()
            {
                CertificateNameLabel.Content = CertNameOrEmpty();
                Log.Info("Certifikat fundet: " + CertificateNameLabel.Content);
                Ui.WindowUtilities.ActivateWindow(this);
            }

            try
            {
                // The candidate list holds only the last used certificate name, and blank names
                // are dropped, so the loop runs at most once. A name that yields a certificate
                // ends the method.
                var certificateNames = new[]
                             {
                                 _settingsAdapter.LastUsedCertificate
                             }.Where(x => !string.IsNullOrWhiteSpace(x));

                foreach (var certificateName in certificateNames)
                {
                    _certificateAdapter.ChooseCertificate(certificateName);
                    if (_certificateAdapter.ChosenCertificate != null)
                    {
                        Dispatcher.InvokeAsync(UpdateUi, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure while choosing the saved certificate is only logged, and control falls
                // through to the interactive choice below.
                Log.Error(exception);
            }

            // Reached when no saved name produced a certificate. If no certificate is chosen here
            // either, the label stays unset and no UI update is queued.
            _certificateAdapter.ChooseCertificateOrShutDown();
            if (_certificateAdapter.ChosenCertificate == null)
            {
                return;
            }
            Dispatcher.InvokeAsync(UpdateUi, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns false without touching the presenter when the general layout file or the result
        /// XML file is missing. Otherwise it saves the tax-payer XML, appends the assembly version
        /// to the title and builds the tree view model.
        /// </summary>
        private bool BuildSkemaViewModel()
        {
            Log.Debug(@"ParseData (MainWindow)");

            if (!SaProFunc.CheckFileExists(_info.GeneralLayoutFilePath) ||
                !SaProFunc.CheckFileExists(_info.ResultatXmlFilePath))
            {
                Log.Error("ParseData, files NOT OK");
                return false;
            }

            _presenter.SaveTaxPayerXml();

            var version = $"version: {Assembly.GetExecutingAssembly().GetName().Version}";
            // Appended, so the window keeps its original title text followed by the version in
            // parentheses.
            Title += $" ({version})";

            _presenter.BuildViewModel(_skatteyderData);

            return true;
        }

        private void ChooseCertificateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing first forces a fresh choice instead of keeping the current certificate.
                _certificateAdapter.Clear();
                _certificateAdapter.ChooseCertificateOrShutDown();
            }
            catch (ConfigurationErrorsException configurationErrorsException)
            {
                // Only configuration errors are caught here. After such an error the label and
                // buttons are still refreshed from whatever certificate the adapter holds.
                Log.Error("EXCEPTION error (ChooseCertificateButton_Click): " + configurationErrorsException?.ToString());
            }

            CertificateNameLabel.Content = CertNameOrEmpty();
            DisableButtons();
        }

        private void DisableButtons()
        {
            var certificate = _certificateAdapter.ChosenCertificate;

            // The PDF button is enabled regardless of the input.
            CreatePdfButton.IsEnabled = true;
            // The trimmed text is written back to the text box, so surrounding spaces do not count
            // toward the length check.
            CvrSeTextBox.Text = CvrSeTextBox.Text.Trim();
            // Fewer than 7 characters, or no certificate, disables fetch and submit. For example,
            // "123456" keeps both disabled, while "1234567" with a chosen certificate enables
            // them.
            if (CvrSeTextBox.Text.Length < 7 || certificate == null)
            {
                HentR75Button.IsEnabled = false;
                IndberetButton.IsEnabled = false;

                ProductionModeLabel.Visibility = Visibility.Visible;
                ProductionModeLabel.Content = Properties.Resources.strAngivCVRSeCertifikat;
            }
            else
            {
                HentR75Button.IsEnabled = true;
                IndberetButton.IsEnabled = true;

                // Once the input is complete, production mode hides the mode label; test mode
                // shows the test caption in place of the input prompt.
                if (_info.Prod)
                {
                    ProductionModeLabel.Visibility = Visibility.Hidden;
                }
                else
                {
                    ProductionModeLabel.Visibility = Visibility.Visible;
                    ProductionModeLabel.Content = Properties.Resources.messTestCaption;
                }
            }
        }

        /// <summary>
        /// Prefers the certificate's friendly name and falls back to the subject's simple name when
        /// the friendly name is null or empty. Returns an empty string when no certificate is
        /// chosen.
        /// </summary>
        private string CertNameOrEmpty()
        {
            var cert = _certificateAdapter.ChosenCertificate;

            if (cert == null)
            {
                return "";
            }
            var s = cert.FriendlyName;
            if (string.IsNullOrEmpty(s))
            {
                s = cert.GetNameInfo(X509NameType.SimpleName, false);
            }

            return s;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Persists the CVR/SE text, so the next start can prefill it when the program
            // parameters carry no SE number.
            _settingsAdapter.CVRSE = CvrSeTextBox.Text;
            _settingsAdapter.Save();
        }

        private void ShowProgressBarUnblocking(string caption)
        {
            _progressBar = Ui.ShowProgressBarUnblocking(caption, this);
        }

        /// <summary>
        /// A lazy sequence: the PDF path line, then an expiry line only when the authorisation
        /// expiry date is set (formatted day/month/year), then the question whether to open the
        /// PDF.
        /// </summary>
        private static IEnumerable<string> BuildMessage(IResponseData responseData)
        {
            yield return "PDF-fil med årsopgørelsen er nu dannet (" + responseData.PdfFilePath + ")";
            if (responseData.IndberetterautorisationUdloebDato != null)
            {
                yield return $@"( autorisation til indberetning udløber: {
                        responseData.IndberetterautorisationUdloebDato:dd/MM/yyyy} )";
            }
            yield return "Vis PDF-filen fra Skat?";
        }

        private async void IndberetButtonClicked(object sender, RoutedEventArgs e)
        {
            // Validation errors block submission entirely; an empty string means the data is
            // valid.
            var errorMessage = _skatteyderData.Valider();

            if (errorMessage != string.Empty)
            {
                Log.Error(errorMessage);
                _winMessages.ShowError(errorMessage, "Ingen indberetning grundet datafejl");
                return;
            }

            // Warnings block submission only when the user does not answer Yes.
            var warningMessage = _skatteyderData.Warning();
            if (warningMessage != string.Empty)
            {
                var res = _winMessages.ShowYesNoDialog(warningMessage, "Obs.");
                if (res != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // The cursor is saved so the finally block restores it whether the task succeeds or
            // throws.
            var tempCursor = Cursor;
            Cursor = Cursors.Wait;
            ShowProgressBarUnblocking(caption: Const.IndberetterMessage);
            try
            {
                // The CVR/SE text is read at the moment of the click, and the task is disposed
                // only after it has completed.
                using (var task = _presenter.IndberetAsTask(cvrSe: CvrSeTextBox.Text))
                {
                    await task;
                }
                // Closing the progress window before handling the response keeps it from sitting
                // over the result dialogs. The finally block closes it on the exception path.
                _progressBar?.Close();
                OnIndberetterResponseChanged();
            }
            catch (Exception exception)
            {
                // Both the exception message and the stack trace are logged and shown to the user.
                var errorStr = $"EXCEPTION ({nameof(IndberetButtonClicked)}): {exception.Message} {exception.StackTrace}";
                Log.Error(errorStr);
                _winMessages.Show(errorStr);
            }
            finally
            {
                Cursor = tempCursor;
                _progressBar?.Close();
            }
        }

        private async void HentR75ButtonClicked(object sender,
                                                RoutedEventArgs e)
        {
            // Only an empty text box is rejected here, whereas DisableButtons requires at least 7
            // characters before it enables this button.
            if (CvrSeTextBox.Text == "" || _certificateAdapter.ChosenCertificate == null)
            {
                _winMessages.Show(Properties.Resources.strAngivCVRSeCertifikat);
            }
            else
            {
                var tempCursor = Cursor;
                Cursor = Cursors.Wait;
                ShowProgressBarUnblocking(caption: Const.HenterR75DataMessage);
                try
                {
                    using (var task = _presenter.FetchAndMergeSaProDataWithR75DataAsTask(new R75TaskArgs(CvrSeTextBox.Text)))
                    {
                        await task;
                    }
                    _progressBar?.Close();
                    OnR75DataResponseChanged();
                }
                catch (Exception exception)
                {
                    var errorStr = $"EXCEPTION ({nameof(HentR75ButtonClicked)}): {exception.Message} {exception.StackTrace}";
                    Log.Error(errorStr);
                    _winMessages.Show(errorStr);
                }
                finally
                {
                    Cursor = tempCursor;
                    _progressBar?.Close();
                }
            }
        }

        private void ResolveFelterForListView(SkemaVm skemaViewModel)
        {
            // From the selected schema, the presenter decides whether the submission panel
            // applies, whether the field/rubric columns show and which fields to list.
            var taxPayerData = _presenter.TaxPayerData;

            var (showIndberetPanel, viewFeltRubrik, felter
                ) = _presenter.ResolveFelterForListView(skatteyderData: _skatteyderData, 
                                                                                 taxPayerData: taxPayerData,
                                                                                 skemaViewModel: skemaViewModel);

            // check boxes are enabled if true else they are disabled
            ShowHideColumns(settingsAdapter: _settingsAdapter,
                           viewFeltRubrik: viewFeltRubrik,
                           viewFortryktBeloeb: showIndberetPanel);
            // The amount check boxes follow the same flag that allows the amount columns.
            FortryktBeloebCheckBox.IsEnabled = showIndberetPanel;
            OplystBeloebCheckBox.IsEnabled   = showIndberetPanel;

            // button for selecting default or deselect all is enabled when showIndberetPanel = false
            if (showIndberetPanel)
            {
                // The select-default and deselect buttons are enabled exactly when the submission
                // panel is not shown, the opposite of the amount check boxes.
                SelectDefaultButton.IsEnabled = false;
                DeselectAllButton.IsEnabled = false;
            }
            else
            {
                SelectDefaultButton.IsEnabled = true;
                DeselectAllButton.IsEnabled = true;
            }

            // Resetting to null first makes the list view rebind even when the presenter returns
            // the same collection instance.
            FelterListView.ItemsSource = null;
            FelterListView.ItemsSource = felter;
        }

        /// <summary>
        /// Columns are hidden by width: a hidden column gets an empty header and width 0, and a
        /// shown column gets its header and width from resources. An amount column shows only when
        /// viewFortryktBeloeb and its own user setting are both true. For example,
        /// viewFortryktBeloeb true with ShowOplystBeloeb false hides the Oplyst column.
        /// </summary>
        private void ShowHideColumns(ISettingsAdapter settingsAdapter,
                                    bool             viewFeltRubrik,
                                    bool             viewFortryktBeloeb)
        {
            // Column indexes and widths are parsed from resource strings; a non-numeric resource
            // value makes Convert.ToInt32 throw FormatException.
            int GetColumnKonteretWidth() => Convert.ToInt32(Properties.Resources.columnFortryktBeloebWidth);
            int GetColumnKonteretIndex() => Convert.ToInt32(Properties.Resources.columnFortryktBeloebIndex);
            int GetColumnTidligereSelvangivetIndex() => Convert.ToInt32(Properties.Resources.columnOplystBeloebIndex);
            int GetColumnTidligereSelvangivetWidth() => Convert.ToInt32(Properties.Resources.columnOplystBeloebWidth);

           bool fortryktVisible = viewFortryktBeloeb && settingsAdapter.ShowFortryktBeloeb;
           bool oplystVisible = viewFortryktBeloeb && settingsAdapter.ShowOplystBeloeb;

            //4 is PrintValueIndex column
            ListViewGridView.Columns[4].Header = "";
            // Column 4 is hidden on every call, whatever the flags are.
            ListViewGridView.Columns[4].Width = 0;

            var columnKonteretIndex = GetColumnKonteretIndex();

            if (fortryktVisible)
            {
                ListViewGridView.Columns[columnKonteretIndex].Header = Properties.Resources.columnFortryktBeloebHeader;
                ListViewGridView.Columns[columnKonteretIndex].Width =  GetColumnKonteretWidth();
            }
            else
            {                
                ListViewGridView.Columns[columnKonteretIndex].Header = "";
                ListViewGridView.Columns[columnKonteretIndex].Width = 0;
            }

            // The same local is reused to hold the second amount column's index.
            columnKonteretIndex = GetColumnTidligereSelvangivetIndex();

            if (oplystVisible)
            {
                ListViewGridView.Columns[columnKonteretIndex].Header = Properties.Resources.columnOplystBeloebHeader; 
                ListViewGridView.Columns[columnKonteretIndex].Width = GetColumnTidligereSelvangivetWidth(); 

            }
            else
            {
                ListViewGridView.Columns[columnKonteretIndex].Header = "";
                ListViewGridView.Columns[columnKonteretIndex].Width = 0;
            }
           
            var felt = Convert.ToInt32(Properties.Resources.columnFeltIndex);
            var rubrik = Convert.ToInt32(Properties.Resources.columnRubrikIndex);

            if (viewFeltRubrik)
            {
                ListViewGridView.Columns[felt].Header = Properties.Resources.columnFeltHeader;
                ListViewGridView.Columns[felt].Width = Convert.ToInt32(Properties.Resources.columnFeltWidth);
                ListViewGridView.Columns[rubrik].Header = Properties.Resources.columnRubrikHeader;
                ListViewGridView.Columns[rubrik].Width = Convert.ToInt32(Properties.Resources.columnRubrikWidth);
            }
            else
            {
                ListViewGridView.Columns[felt].Header = "";
                ListViewGridView.Columns[felt].Width = 0;
                ListViewGridView.Columns[rubrik].Header = "";
                ListViewGridView.Columns[rubrik].Width = 0;
            }
        }

        /*
         Invokes the settings
         */
        private void InvokeShowHideColumnsClick(object sender, RoutedEventArgs e)
        {
            // Re-applies the layout with both flags forced true, so after a settings change the
            // column visibility follows the user settings alone, not the presenter's flags for the
            // current schema.
            ShowHideColumns(_settingsAdapter,true,true);
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Tree items that are not schemas are ignored and leave the previous selection in
            // place.
            if (!(e.NewValue is SkemaVm selectedSkemaViewModel))
            {
                return;
            }

            // When the selected schema has a child, its first child is shown instead of the schema
            // itself.
            var firstChild =
                selectedSkemaViewModel.Children.FirstOrDefault();
            _selectedSkemaViewModel = firstChild ?? selectedSkemaViewModel;

            ResolveFelterForListView(_selectedSkemaViewModel);
        }

        private void SelectDefaultButtonClick(object sender,
                                              RoutedEventArgs e)
        {
            void SelectDefaultInListView(ISkatteyderData skatteyderData,
                                       SkemaVm selectedSkemaViewModel)
            {
                // Single throws when no schema, or more than one schema, has the selected SaProId.
                var skema = skatteyderData.AllSkemaer.Single(x => x.SaProId == selectedSkemaViewModel.SaProId);
                // For a schema that belongs to the Selvangivelse, defaults are applied to the
                // whole Selvangivelse rather than to that schema alone.
                if (skatteyderData.Selvangivelse.Skemas.Contains(skema))
                {
                    skatteyderData.Selvangivelse.ApplyIndberet();
                }
                else
                {
                    skema.ApplyIndberet();
                }
            }

            if (_selectedSkemaViewModel == null)
            {
                return;
            }
            SelectDefaultInListView(_skatteyderData, _selectedSkemaViewModel);
        }

        private void DeselectAllButtonClick(object sender,
                                            RoutedEventArgs e)
        {
            void DeselectInListView(ISkatteyderData skatteyderData,
                                    SkemaVm selectedSkemaViewModel)
            {
                var skema = skatteyderData.AllSkemaer.Single(x => x.SaProId == selectedSkemaViewModel.SaProId);
                if (skatteyderData.Selvangivelse.Skemas.Contains(skema))
                {
                    // Clears Indberet on every field of every schema in the Selvangivelse.
                    skatteyderData.Selvangivelse.Skemas.SelectMany(x => x.Felter).ToList().ForEach(x => x.Indberet = false);
                }
                else
                {
                    skema?.Felter.ToList().ForEach(x => x.Indberet = false);
                }
            }

            if (_selectedSkemaViewModel == null)
            {
                return;
            }
            DeselectInListView(_skatteyderData, _selectedSkemaViewModel);
        }

        private void HelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                Log.Info(@"Forsøger at åbne internet forbindetse til hjælpen: http://software.vendor.example/nova/dokumentation/SAProNoter.pdf");

                // Opening a read stream first checks that the online help can be reached. Any
                // failure, including a network error, falls through to the local PDF below.
                using (var client = new WebClient())
                {
                    using (client.OpenRead("http://software.vendor.example/nova/dokumentation/SAProNoter.pdf"))
                    {
                        Process.Start("http://software.vendor.example/nova/dokumentation/SAProNoter.pdf");
                        return;
                    }
                }
            }
            catch
            {
                Log.Info(@"Forsøger at åbne internet forbindetse til PDF hjælpen");

                // The local copy is looked up under Doc next to the executable; if the file is
                // absent, nothing is opened.
                var docFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Doc\SaPro.pdf");
                Log.Info(@"Forsøger at åbne hjælpe pdf: " + docFile);
                if (File.Exists(docFile))
                {
                    Process.Start(docFile);
                }
            }
        }

        private void CvrSeTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Flags every key except top-row digits, keypad digits and Backspace, so keys such as
            // Delete and the arrows are blocked as well. Tab is then allowed through so focus can
            // still move. A flagged key is marked handled so it never reaches the text box; for
            // example, "A" is blocked, while "7" and NumPad7 pass.
            _nonNumberEntered = false;
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9) && e.Key != Key.Back)
                    _nonNumberEntered = true;
            }

            if (_nonNumberEntered && e.Key == Key.Tab)
                _nonNumberEntered = false;


            if (_nonNumberEntered)
                e.Handled = true;
        }

        private void CvrSeTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Re-evaluates the buttons only after an accepted key, so the length check sees the
            // text after the edit has been applied.
            if (!_nonNumberEntered)
                DisableButtons();
        }

        private void CreatePdfButton_Click(object sender,
                                 RoutedEventArgs e)
        {
            // The presenter's CreatePdf returns an object whose own CreatePdf does the work.
            _presenter.CreatePdf().CreatePdf();
        }

        private void CanIndberetteClick(object sender,
                                        RoutedEventArgs e)
        {
            // After the presenter changes its visibility filter, Refresh makes the tree re-read
            // its items so the filter takes effect.
            _presenter.SetVisibility(ShowVisibility.OnlySaProData);
            SkemaTreeView.Items.Refresh();
        }

        private void All_Click(object sender,
                                      RoutedEventArgs e)
        {
            _presenter.SetVisibility(ShowVisibility.All);
            SkemaTreeView.Items.Refresh();
        }

        private void ViewLogFileContentClicked(object sender,
                                               RoutedEventArgs e)
        {
            _ui.ShowLogView();
        }

        private void ViewAsXmlButtonClicked(object sender,
                                            RoutedEventArgs e) =>
            _ui.ShowXmlView();
    }
}
