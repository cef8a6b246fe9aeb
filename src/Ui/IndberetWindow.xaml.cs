/*
 * Code-behind for a WPF window that shows a presenter's schemas as a tree and its fields as a
 * list, loads R75 data and submits the data through the presenter. The constructor checks its
 * dependencies, copies window geometry from the presenter and attaches Listen. Listen moves each
 * presenter change notification onto the UI thread and passes it to one of the DoShow methods. The
 * Loaded handler may load data from file before it hooks up the two selection handlers that keep
 * the tree and the list in step. Closing unhooks them, detaches the presenter and saves settings,
 * and OnClosed ends the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using Dk.Zentevia.Tax.SAPro;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;
using Dk.Zentevia.Tax.SAPro.Properties;
using Dk.Zentevia.Tax.SAPro.Ui;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    /// <summary>
    /// Interaction logic for IndberetWindow.xaml
    /// </summary>
    internal partial class IndberetWindow
    {
        private readonly ILog _log;
        private readonly IDomainDataPresenter _presenter;
        private readonly IUi _ui;
        private readonly IWinMessages _winMessages;
        /// <summary>
        /// Set by CvrSeTextBoxKeyDown and read by CvrSeTextBoxKeyUp, so it carries whether the last
        /// key press was accepted from key-down to key-up.
        /// </summary>
        private bool _nonNumberEntered;

        /// <summary>
        /// Each dependency is null-checked before InitializeComponent, so a missing one throws
        /// ArgumentNullException before any control is built.
        /// </summary>
        public IndberetWindow(IDomainDataPresenter presenter, IUi ui, IWinMessages winMessages, ILog log)
        {
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _ui = ui ?? throw new ArgumentNullException(nameof(ui));
            _winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
            _log = log ?? throw new ArgumentNullException(nameof(log));

            InitializeComponent();
            // Passing null arguments applies the initial check states of the two column checkboxes
            // to the column widths; this must come after InitializeComponent because it reads
            // named controls.
            InvokeShowHideColumnsClick(null, null);
            ChangeActivePersonButton.Visibility = _presenter.IsOtherPersonPresent ? Visibility.Visible : Visibility.Collapsed;

            Top = _presenter.Top;
            Left = _presenter.Left;
            Width = _presenter.Width;
            Height = _presenter.Height;
            
            DebugGroupBox.Visibility = Visibility.Collapsed;
            // The debug group box always starts collapsed, and the menu item that can reveal it is
            // visible only when the presenter reports the debug start argument.
            ShowDebugMenuMenuItem.Visibility = presenter.IsStartedWithDebugArgument ? Visibility.Visible : Visibility.Collapsed;

            // Listen is attached before the view and the can-indberette mode are set, so the
            // window is already subscribed when those presenter calls run.
            _presenter.Attach(Listen);
            _presenter.ViewEnum = ViewEnum.Indberet;
            Title = _presenter.Title;
            _presenter.IndberetShowCanIndberette();
            // The SE number put here is what IndberetWindow_OnLoaded reads to decide whether to
            // load from file.
            CvrSeTextBox.Text = _presenter.ReadOnlyProperties.SeNr;
        }

        /// <summary>
        /// Only CheckBox controls that are direct children of the panel are touched, and names
        /// missing from the dictionary keep their current state; for example {"XCheckBox": true}
        /// checks only the box named XCheckBox.
        /// </summary>
        private static void CheckCheckBoxesIn(Panel parent, IDictionary<string, bool> checkBoxNamesWithCheckedStatus)
        {
            foreach (var cb in parent.Children.OfType<CheckBox>().ToList())
            {
                if (checkBoxNamesWithCheckedStatus.TryGetValue(cb.Name, out var isChecked))
                {
                    cb.IsChecked = isChecked;
                }
            }
        }

        #region listening to "domain model"

        /// <summary>
        /// Dispatcher.Invoke runs the switch synchronously on the UI thread, so notifications
        /// raised from background tasks can update controls; when Dispatcher is null nothing runs,
        /// and an unknown ChangeIn value throws on the UI thread.
        /// </summary>
        private void Listen(Presentation.DomainDataPresenter.ChangeIn changeIn) 
            => Dispatcher?.Invoke(new Action<Presentation.DomainDataPresenter.ChangeIn>(change =>
            {
                switch (change)
                {
                    case Presentation.DomainDataPresenter.ChangeIn.R75Status:
                        DoShowR75ResponseData();
                        return;
                    case Presentation.DomainDataPresenter.ChangeIn.ViewState:
                        DoShowViewState();
                        return;
                    case Presentation.DomainDataPresenter.ChangeIn.IndberetStatus:
                        DoShowIndberetResponseData();
                        return;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(change), change, null);
                }
            }), changeIn);
        #endregion

        /// <summary>
        /// Compares the presenter's visible field count with the list view's item count for the
        /// status label; 12 and 12 gives "Felt (count): [12], ListViewItems: [12]", while 12 and 10
        /// gives the DIFF text.
        /// </summary>
        private static string CheckViewState(IDomainDataPresenter presenter, ListView listView)
        {
            var itemSourceOfListView = presenter.VisibleFelter.ToList();
            if (itemSourceOfListView.Count == listView.Items.Count)
            {
                return $"Felt (count): [{itemSourceOfListView.Count}], ListViewItems: [{listView.Items.Count}]";
            }
            return $"DIFF: Count items in domain model {itemSourceOfListView.Count}. Count items in listview {listView.Items.Count}";
        }

        private void SkemaTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is SkemaVm vm)
            {
                // If the selected field already belongs to the newly selected schema, the list
                // selection is kept; this also ends the round trip started by
                // FelterListView_SelectionChanged, which selects the field's schema in the tree.
                if (FelterListView.SelectedItem is FeltVm source && source.ParentId == vm.SaProId)
                {
                    return;
                }
                var target = _presenter.FindFirstFeltForSkemaOrNull(vm);
                // A null target clears the list selection, and scrolling is then skipped.
                FelterListView.SelectedItem = target;
                if (target == null)
                {
                    return;
                }
                FelterListView.ScrollIntoView(target);
            }
        }

        /// <summary>
        /// Clears any previous choice and asks for a certificate; if none is chosen afterwards the
        /// method returns without reactivating the window.
        /// </summary>
        private void DoChooseCertificate()
        {
            var adapter = _presenter.CertificateAdapter;
            adapter.Clear();
            adapter.ChooseCertificateOrShutDown();
            if (adapter.ChosenCertificate == null)
            {
                return;
            }
            // Activation is queued at ApplicationIdle priority, so it runs only after the
            // dispatcher has finished its higher-priority work.
            Dispatcher.InvokeAsync(() => Ui.WindowUtilities.ActivateWindow(this), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        private void ResolveCertificateAndActivateWindow()
        {
            var certificateAdapter = _presenter.CertificateAdapter;
            var settings = _presenter.SettingsAdapter;
            try
            {
                // The array holds only the last used certificate, so the loop runs at most once
                // and is skipped when that value is null or whitespace.
                foreach (var x in new[] { settings.LastUsedCertificate}.Where(x => string.IsNullOrWhiteSpace(x) == false))
                {
                    certificateAdapter.ChooseCertificate(x);
                    // Success reactivates the window and returns; a failed match or a logged
                    // exception falls through to the interactive choice below.
                    if (certificateAdapter.ChosenCertificate != null)
                    {
                        Dispatcher.InvokeAsync(() => Ui.WindowUtilities.ActivateWindow(this), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
            DoChooseCertificate();
        }

        private void FelterListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListView listView)
            {
                if (listView.SelectedItem is FeltVm feltToSelect)
                {
                    // Marking the schema as selected raises SkemaTreeView_SelectedItemChanged,
                    // whose ParentId check stops it from moving the list selection again.
                    _presenter.FindSkemaFor(feltToSelect).IsSelected = true;
                }
            }
        }

        private async void IndberetWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var maybeSeNr = CvrSeTextBox.Text;
            // The null-conditional Length check is false for both null and empty text, so the
            // automatic load from file needs a non-empty SE number.
            if(_presenter.CanLoadR75DataFromFile && maybeSeNr?.Length > 0) 
            {
                var r75TaskArgs = new R75TaskArgs(maybeSeNr)
                {
                    LoadFromFile = true
                };
                await DoLoadData(r75TaskArgs);
            }

            // The selection handlers are attached only after the first load, so tree selections
            // made while that load updates the view do not trigger the tree-list syncing.
            SkemaTreeView.SelectedItemChanged += SkemaTreeView_SelectedItemChanged;
            FelterListView.SelectionChanged += FelterListView_SelectionChanged;
        }

        private async Task DoLoadData(IR75TaskArgs r75TaskArgs)
        {
            // The progress window is non-blocking, so the UI keeps processing while the
            // fetch-and-merge task is awaited and then disposed by the using block.
            var progressBarWindow = Ui.ShowProgressBarUnblocking(Const.HenterR75DataMessage, this);
            try
            {
                using (var task = _presenter.FetchAndMergeSaProDataWithR75DataAsTask(r75TaskArgs))
                {
                    await task;
                }
            }
            catch (Exception exception)
            {
                // The progress window is closed here before the error dialog, and the finally
                // block closes it again on every path.
                progressBarWindow?.Close();
                var msg = $"EXCEPTION:{Environment.NewLine}{exception.Message}{Environment.NewLine}{exception.StackTrace}";
                _log.Error(msg);
                _winMessages.Show(msg);
            }
            finally
            {
                progressBarWindow?.Close();
            }
        }

        private void ViewLogButton_OnClick(object sender, RoutedEventArgs e)
        {
            _ui.ShowLogView();
        }

        private void IndberetWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // The handlers attached in IndberetWindow_OnLoaded are removed before the presenter is
            // detached and its settings are saved.
            FelterListView.SelectionChanged -= FelterListView_SelectionChanged;
            SkemaTreeView.SelectedItemChanged -= SkemaTreeView_SelectedItemChanged;

            _presenter.Detach();
            _presenter.SettingsAdapter.Save();
        }

        private void OiotypeCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox checkBox))
            {
                return;
            }
            // A checked box adds its oiotype to the presenter, keyed by the checkbox name; an
            // unchecked or indeterminate box removes it.
            if (checkBox.IsChecked == true)
            {
                _presenter.AppendOiotypeFromCheckBoxName(checkBox.Name);
                return;
            }
            _presenter.RemoveOiotypeFromCheckBoxName(checkBox.Name);
        }

        private void UseDebugPanelCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if(!(sender is CheckBox checkBox)) return;
            bool showDebugControls = checkBox.IsChecked == true;
            _presenter.SetShowDebugControls(showDebugControls);
        }

        private void ChangeActivePersonButton_OnClick(object sender, RoutedEventArgs e)
        {
            _ui.RestartWithOtherPerson();
        }

        private void ChooseCertificate_OnClick(object sender, RoutedEventArgs e)
        {
            DoChooseCertificate();
        }

        private void ClearAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            _presenter.ClearDebugControls();
        }

        private void CvrSeTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // The flag is reset on every key-down, so each key is judged by itself.
            _nonNumberEntered = false;

            // Top-row digits, keypad digits and Backspace are accepted and every other key is
            // marked as non-numeric; for example "A" is marked and "5" is not.
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key != Key.Back)
                    {
                        _nonNumberEntered = true;
                    }
                }
            }           
            
            // Tab is let through even though it is not a digit, so focus can still leave the text
            // box.
            if(_nonNumberEntered && e.Key == Key.Tab){
                _nonNumberEntered = false;                
            } 

            if (_nonNumberEntered)
            {
                // Marking the event handled stops a rejected key from reaching the text box.
                e.Handled = true;
            }
        }

        private void CvrSeTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // DisableButtons is called only when the last key-down was accepted.
            if (!_nonNumberEntered)
            {
                DisableButtons();
            }
        }

        private void DisableButtons()
        {
        }

        private void InvokeShowHideColumnsClick(object sender, RoutedEventArgs e)
        {
            // First throws InvalidOperationException when no column header matches the resource
            // text, so headers and resources must agree.
            GridViewColumn GetColumnByHeader(string header) => ((GridView)FelterListView.View).Columns.First(column => column.Header.ToString() == header);
            
            void SetColumnWidthByCheckBoxStatus(string columnHeader, CheckBox checkBox, int defaultColumnWidth)
            {
                var column = GetColumnByHeader(columnHeader);
                // A checked box uses the width parsed from resources, and any other state sets the
                // width to 0, which hides the column.
                column.Width = checkBox.IsChecked == true ? defaultColumnWidth : 0;
            }

            SetColumnWidthByCheckBoxStatus(Properties.Resources.columnFortryktBeloebHeader, FortryktBeloebCheckBox, Convert.ToInt32(Properties.Resources.columnFortryktBeloebWidth));
            SetColumnWidthByCheckBoxStatus(Properties.Resources.columnOplystBeloebHeader, OplystBeloebCheckBox, Convert.ToInt32(Properties.Resources.columnOplystBeloebWidth));
        }

        private void SelectDefaultClick(object sender, RoutedEventArgs e)
        {
            if (SkemaTreeView.SelectedItem is SkemaVm vm)
            {
                // From a context MenuItem the default selection applies to the selected schema
                // only; from any other sender it applies to that schema's root.
                _presenter.SelectIndberetDefault(sender is MenuItem ? vm : vm.Root);
            }
        }

        private void DeselectAllClick(object sender, RoutedEventArgs e)
        {
            if (SkemaTreeView.SelectedItem is SkemaVm vm)
            {
                // Same scope rule as SelectDefaultClick: a MenuItem limits the change to the
                // selected schema, otherwise the whole root is deselected.
                _presenter.SelectIndberetNot(sender is MenuItem ? vm : vm.Root);
            }
        }

        private void CanIndberetteClick(object sender, RoutedEventArgs e)
        {
            _presenter.IndberetShowCanIndberette();
        }

        private void ShowAllRadioButton_Click(object sender, RoutedEventArgs e)
        {
            _presenter.IndberetShowAll();
        }

        private void CreatePdfButton_Click(object sender, RoutedEventArgs e)
        {
            _presenter.CreatePdf().CreatePdf();
        }

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private async void HentR75ButtonClicked(object sender, RoutedEventArgs e)
        {
            if (_presenter.CertificateAdapter.ChosenCertificate == null)
            {
                // The load below runs whether or not resolution ends with a chosen certificate.
                ResolveCertificateAndActivateWindow();
            }
            await DoLoadData(new R75TaskArgs(CvrSeTextBox.Text));
        }

        private async void IndberetButtonClicked(object sender, RoutedEventArgs e)
        {
            // An empty string means the taxpayer data is valid; any other text is logged and
            // shown, and nothing is submitted.
            var skatteyderdataFejl = _presenter.ValidateSkatteyderData();
            if (skatteyderdataFejl != string.Empty)
            {
                _log.Error(skatteyderdataFejl);
                _winMessages.ShowError(skatteyderdataFejl, "Ingen indberetning grundet datafejl");
                return;
            }
            var skatteyderdataWarning = _presenter.WarningSkatteyderData();
            // A warning is shown as a yes/no question, and any answer other than Yes stops the
            // submission.
            if (skatteyderdataWarning != string.Empty && _winMessages.ShowYesNoDialog(skatteyderdataWarning, "Obs.") != MessageBoxResult.Yes) return;
            if (_presenter.CertificateAdapter.ChosenCertificate == null)
            {
                ResolveCertificateAndActivateWindow();
            }
            // Progress handling matches DoLoadData: the window is closed in both the catch and the
            // finally block, and the error text includes the stack trace.
            var progressBarWindow = Ui.ShowProgressBarUnblocking(Const.IndberetterMessage, this);
            try
            {
                using (var task = _presenter.IndberetAsTask(CvrSeTextBox.Text))
                {
                    await task;
                }
            }
            catch (Exception exception)
            {
                progressBarWindow?.Close();
                var msg = $@"EXCEPTION ({nameof(IndberetButtonClicked)}): {exception.Message} {exception.StackTrace}";
                _log.Error(msg);
                _winMessages.Show(msg);
            }
            finally
            {
                progressBarWindow?.Close();
            }
        }

        private void ViewAsXmlButtonClicked(object sender, RoutedEventArgs e)
        {
            _ui.ShowXmlView();
        }

        /// <summary>
        /// Showing the debug group also turns on debug controls in the presenter, while hiding it
        /// only collapses the group and leaves that setting as it is.
        /// </summary>
        private void ShowDebugMenuMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (DebugGroupBox.Visibility == Visibility.Collapsed)
            {
                DebugGroupBox.Visibility = Visibility.Visible;
                _presenter.SetShowDebugControls(true);
            }
            else
            {
                DebugGroupBox.Visibility = Visibility.Collapsed;
            }
        }

        private void FeltEnumSelections_OnFeltEnumSelectionsChanged(object sender, List<FeltEnumSelection> e)
        {
            _presenter.SetFeltEnumSelections(e);
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox textBox)) return;
            // A text-changed event with no recorded changes does not trigger a search.
            if (!e.Changes.Any()) return;

            _presenter.Search(textBox.Text);
        }

        /// <summary>
        /// Space toggles the indberet state of every selected item; all of them must be FeltVm or
        /// Cast throws, and marking the event handled keeps the ListView from acting on Space
        /// itself.
        /// </summary>
        private void FelterListView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Space) return;
            if (!(sender is ListView listView)) return;
            if (listView.SelectedItems.Count <= 0) return;
            _presenter.SwapIndberet(listView.SelectedItems.Cast<FeltVm>());
            e.Handled = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Closing this window ends the whole application.
            Application.Current.Shutdown();
        }

        private void PrintListViewContentMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            _presenter.PrintListViewContent();
        }


        #region ShowView

        /// <summary>
        /// Rebuilds controls from the presenter's view state: the debug flag enables the field-enum
        /// selection and oiotype panel, checkbox names are the enum key plus Const.CheckBox, and
        /// both data contexts are replaced.
        /// </summary>
        private void DoShowViewState()
        {
            var viewState = _presenter.ViewState;
            FeltEnumSelections.IsEnabled = viewState.ShowDebugControls;
            OioTypeStackPanel.IsEnabled = viewState.ShowDebugControls;
            UseDebugPanelCheckBox.IsChecked = viewState.ShowDebugControls;
            CheckCheckBoxesIn(OioTypeStackPanel, viewState.OioTypeEnums.ToDictionary(x => x.Key + Const.CheckBox, x => x.Value));
            FeltEnumSelections.SetFeltEnumSelectionsFrom(viewState.FeltEnumSelections);
            SearchTextBox.Text = viewState.SearchText;
            var root = _presenter.TreeRootWithAllFelter;
            SkemaTreeView.DataContext = root;
            var feltVms = _presenter.VisibleFelter.ToList();
            FelterListView.DataContext = feltVms;

            NumberOfFelterLabel.Content = CheckViewState(_presenter, FelterListView);

            // The radio button is checked only in IndberetAll mode.
            ShowAllRadioButton.IsChecked = viewState.ViewModeEnum == DomainDataPresenter.ViewModeEnum.IndberetAll;
			// Selecting the first schema, when one exists, gives the tree a current item after
			// each rebuild.
			if (root.Children.Any())
            {
                root.Children[0].IsSelected = true;
            }
        }

        private void DoShowR75ResponseData()
        {
            var responseData = _presenter.R75ResponseData;
            // On error only the message is shown, and the title and R75 status label keep their
            // previous values.
            if (responseData.IsError)
            {
                _winMessages.ShowR75Error(responseData.ResultMessage);
                return;
            }
            Title = _presenter.Title;

            R75StatusLabel.Content = $"R75: {_presenter.R75Status}";
        }

        private void DoShowIndberetResponseData()
        {
            var responseData = _presenter.IndberetResponse;
            if (responseData.IsError)
            {
                // The error text joins the response message, a resource message and, after two
                // line breaks, the log folder path.
                string logsPath = Environment.NewLine + Environment.NewLine + "Sti til logfiler: " + _presenter.LogFolderPath;                
                string txt = responseData.ResultMessage + Properties.Resources.strErrorProvIgenKontaktMI + logsPath;
                _winMessages.ShowIndberetError(txt);
                return;
            }
            // When no PDF file exists at the reported path, only the result message is shown.
            if (_presenter.FileExists(responseData.PdfFilePath) == false)
            {
                _winMessages.ShowInfo(responseData.ResultMessage, "Svar fra indberetningen");
                return;
            }

            var message = string.Join(Environment.NewLine + Environment.NewLine, WinMessages.BuildMessage(responseData));
            // The message parts are separated by blank lines, and answering Yes opens the PDF
            // through Process.Start with its path.
            if (_winMessages.ShowYesNoDialog(message, "Resultat fra Skat efter indberetning") == MessageBoxResult.Yes) Process.Start(responseData.PdfFilePath);
        }

        #endregion
    }
}
