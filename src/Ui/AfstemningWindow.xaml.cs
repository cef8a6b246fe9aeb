/*
 * A WPF window for reconciliation that shows a schema tree and a field list, both filled from a
 * presenter that fetches SA Pro data and merges it with R75 data. The constructor copies titles,
 * geometry and button states from the presenter and registers Listen. Listen moves presenter
 * notifications onto the UI thread, where they rebind the controls or update the R75 status. A
 * certificate is looked up from the last used hash in settings, with an interactive choice as
 * fallback. After the first load on Loaded, the tree and list selection handlers are hooked;
 * OnClosing unhooks them, detaches the presenter and saves settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	/// <summary>
	/// Interaction logic for AfstemningWindow.xaml
	/// </summary>
	internal partial class AfstemningWindow : Window
	{
		private readonly ILog _log;
		/// <summary>
		/// The presenter holds the domain data, view state, certificate adapter and settings
		/// adapter; the window reads from it and passes user actions on to it.
		/// </summary>
		private readonly IDomainDataPresenter _presenter;
		private readonly ISaProApp _saProApp;
		private readonly IUi _ui;
		private readonly IWinMessages _winMessages;

		public AfstemningWindow(
			ILog log,
			IDomainDataPresenter presenter,
			ISaProApp saProApp,
			IUi ui,
			IWinMessages winMessages
		) {
			// These null checks run before InitializeComponent, so a missing dependency fails
			// before any XAML is built.
			if( log == null ) {
				throw new ArgumentNullException( "log" );
			}
			if( presenter == null ) {
				throw new ArgumentNullException( "presenter" );
			}
			if( saProApp == null ) {
				throw new ArgumentNullException( "saProApp" );
			}
			if( ui == null ) {
				throw new ArgumentNullException( "ui" );
			}
			if( winMessages == null ) {
				throw new ArgumentNullException( "winMessages" );
			}
			_log = log;
			_presenter = presenter;
			_saProApp = saProApp;
			_ui = ui;
			_winMessages = winMessages;

			InitializeComponent();

			// The view kind is set before Title and the other presenter values below are read.
			_presenter.ViewEnum = ViewEnum.Afstemning;

			Title = _presenter.Title;

			// With no other person, the button is collapsed, but its content is still set to the
			// cannot-change text.
			var enableButton = _presenter.IsOtherPersonPresent;
			ChangeActivePersonButton.Visibility = enableButton ? Visibility.Visible : Visibility.Collapsed;
			ChangeActivePersonButton.Content =
			enableButton
			? string.Format( Properties.Resources.showOtherPersonFirstNameTemplateText, _presenter.OtherPersonFirstName )
			: Properties.Resources.cannotChangeActivePersonText;

			Top = _presenter.Top;
			Left = _presenter.Left;
			Width = _presenter.Width;
			Height = _presenter.Height;

			// The debug group always starts collapsed; only the menu item that toggles it depends
			// on the debug start argument.
			DebugGroupBox.Visibility = Visibility.Collapsed;
			ShowDebugMenuMenuItem.Visibility =
			presenter.IsStartedWithDebugArgument ? Visibility.Visible : Visibility.Collapsed;

			// Listen is attached before the certificate is resolved. When data can be loaded from
			// file, no certificate is resolved here; FetchR75DataFromSkatButton_OnClick resolves
			// one when it is needed.
			_presenter.Attach( Listen );
			if( !_presenter.CanLoadR75DataFromFile ) {
				ResolveCertificateAndActivateWindow();
			}
		}

		private UIElement SelectedUiElementInFelterListView {
			get {
				// SelectedIndex is -1 when nothing is selected. ContainerFromIndex returns null
				// when the row's container has not been generated, so callers must handle null.
				if( FelterListView.SelectedIndex < 0 ) {
					return null;
				}
				return FelterListView.ItemContainerGenerator.ContainerFromIndex( FelterListView.SelectedIndex ) as UIElement;
			}
		}

		/// <summary>
		/// Only direct children of the panel are examined, and check boxes with no entry in the
		/// dictionary keep their current state.
		/// </summary>
		private static void CheckCheckBoxesIn( Panel parent, IDictionary<string, bool> checkBoxNamesWithCheckedStatus ) {
			var checkBoxesInParent = parent.Children.OfType<CheckBox>().ToList();
			foreach( var checkBox in checkBoxesInParent ) {
				bool checkStatus;
				if( checkBoxNamesWithCheckedStatus.TryGetValue( checkBox.Name, out checkStatus ) ) {
					checkBox.IsChecked = checkStatus;
				}
			}
		}

		/// <summary>
		/// FeltEnumSelections is the only control in the array; adding a control to it puts that
		/// control under the same debug switch.
		/// </summary>
		private void DisableOrEnableControls( IViewState viewState ) {
			var debugControls = new[] {
				FeltEnumSelections
				}
				.ToList();

			foreach( var control in debugControls ) {
				control.IsEnabled = viewState.ShowDebugControls;
			}

			OioTypeStackPanel.IsEnabled = viewState.ShowDebugControls;
			// Setting IsChecked from code does not raise Click, so this sync does not call back
			// into UseDebugPanelCheckBox_OnClick.
			UseDebugPanelCheckBox.IsChecked = viewState.ShowDebugControls;
		}

		/// <summary>
		/// Invoke runs the handler on the window's UI thread and blocks the calling thread until it
		/// finishes, so presenter notifications from background work can touch controls. If
		/// Dispatcher is null, the change is dropped.
		/// </summary>
		private void Listen( DomainDataPresenter.ChangeIn changeIn ) {
			Dispatcher
			?.Invoke( new Action<DomainDataPresenter.ChangeIn>( change => {
				switch( change ) {
				case DomainDataPresenter.ChangeIn.R75Status:
					ShowR75Status();
					break;
				case DomainDataPresenter.ChangeIn.ViewState:
					SetDomainViewModelBindings();
					break;
				case DomainDataPresenter.ChangeIn.IndberetStatus:
					// IndberetStatus and unknown change values throw inside the dispatched
					// delegate.
					throw new InvalidOperationException( "Cannot use IndberetStatus in afstemning." );
				default:
					throw new ArgumentOutOfRangeException( "change", change, null );
				}
			} ),
			 changeIn );
		}

		/// <summary>
		/// Compares the presenter's visible field count with the number of list rows. For example,
		/// 40 and 40 gives "Felt (count): [40], ListViewItems: [40]", while 40 and 38 gives the
		/// DIFF text.
		/// </summary>
		private static string CheckViewState( IDomainDataPresenter presenter, ListView listView ) {
			var felter = presenter.VisibleFelter.ToList();
			if( felter.Count == listView.Items.Count ) {
				return string.Format( "Felt (count): [{0}], ListViewItems: [{1}]", felter.Count, listView.Items.Count );
			}
			return string.Format( "DIFF: Count items in domain model {0}. Count items in listview {1}", felter.Count, listView.Items.Count );
		}

		private void SkemaTreeView_SelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e ) {
			var skemaVm = e.NewValue as SkemaVm;
			if( skemaVm == null ) {
				return;
			}
			// If the selected field already belongs to the chosen schema, the list is left alone,
			// so a field the user just picked in the list is kept rather than replaced by the
			// schema's first field.
			var selectedFelt = FelterListView.SelectedItem as FeltVm;
			if( selectedFelt != null
			    && selectedFelt.ParentId == skemaVm.SaProId ) {
				return;
			}
			var newSelection = _presenter.FindFirstFeltForSkemaOrNull( skemaVm );
			FelterListView.SelectedItem = newSelection;
			// A schema without fields clears the list selection; ScrollIntoView runs only for a
			// field that was found.
			if( newSelection == null ) {
				return;
			}
			FelterListView.ScrollIntoView( newSelection );
		}

		/// <summary>
		/// FriendlyName is tried first and the subject's simple name is the fallback; the result is
		/// empty only when no certificate is chosen.
		/// </summary>
		private static string CertNameOrEmpty( ICertificateAdapter certificateAdapter ) {
			var cert = certificateAdapter.ChosenCertificate;
			if( cert == null ) {
				return "";
			}
			var certName = cert.FriendlyName;
			if( string.IsNullOrEmpty( certName ) ) {
				certName = cert.GetNameInfo( System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false );
			}
			return certName;
		}

		private void DoChooseCertificate() {
			var certificateAdapter = _presenter.CertificateAdapter;
			certificateAdapter.Clear();
			certificateAdapter.ChooseCertificateOrShutDown();
			// If no certificate was chosen, nothing is logged and the window is not activated.
			if( certificateAdapter.ChosenCertificate == null ) {
				return;
			}

			// Logging and activation are queued at ApplicationIdle, so they run after the
			// dispatcher has finished higher-priority work such as input and rendering.
			Dispatcher.InvokeAsync( () => {
				var certName = CertNameOrEmpty( certificateAdapter );
				_log.Info( "Certifikat fundet: " + certName );
				Ui.WindowUtilities.ActivateWindow( this );
			},
			 System.Windows.Threading.DispatcherPriority.ApplicationIdle );
		}

		private void ResolveCertificateAndActivateWindow() {
			var certificateAdapter = _presenter.CertificateAdapter;
			var settingsAdapter = _presenter.SettingsAdapter;

			try {
				// Only one stored hash is tried. Blank values are filtered out, so with none
				// stored the loop is skipped and DoChooseCertificate asks the user.
				var lastCerts = new[] {
					settingsAdapter.LastUsedCertificate
				}
				.Where( x => !string.IsNullOrWhiteSpace( x ) );

				foreach( var certHash in lastCerts ) {
					certificateAdapter.ChooseCertificate( certHash );
					if( certificateAdapter.ChosenCertificate != null ) {
						// On a match, the same idle-priority logging and activation as in
						// DoChooseCertificate are queued, and the return skips the interactive
						// choice.
						Dispatcher.InvokeAsync( () => {
							var certName = CertNameOrEmpty( certificateAdapter );
							_log.Info( "Certifikat fundet: " + certName );
							Ui.WindowUtilities.ActivateWindow( this );
						},
						 System.Windows.Threading.DispatcherPriority.ApplicationIdle );
						return;
					}
				}
			}
			catch( Exception ex ) {
				_log.Error( ex );
			}
			DoChooseCertificate();
		}

		private void FelterListView_SelectionChanged( object sender, SelectionChangedEventArgs e ) {
			var sendingListView = sender as ListView;
			if( sendingListView == null ) {
				return;
			}
			var feltVm = sendingListView.SelectedItem as FeltVm;
			if( feltVm == null ) {
				return;
			}
			var skemaVm = _presenter.FindSkemaFor( feltVm );
			// Selecting the field's schema moves the tree to it; SkemaTreeView_SelectedItemChanged
			// then finds that the field already belongs to that schema and keeps the list
			// selection.
			skemaVm.IsSelected = true;
			_presenter.SetSelectedFelt( feltVm ); // Needed for context menu.
		}

		private async void AfstemningWindow_OnLoaded( object sender, RoutedEventArgs e ) {
			try {
				// The SE number from the read-only properties takes precedence, and the CVR/SE
				// from settings is used when it is blank. LoadFromFile follows the same flag that
				// made the constructor skip certificate resolution.
				var r75TaskArgs = new R75TaskArgs( string.IsNullOrWhiteSpace( _presenter.ReadOnlyProperties.SeNr )
					                                   ? _presenter.SettingsAdapter.CVRSE
					                                   : _presenter.ReadOnlyProperties.SeNr ) {
													   LoadFromFile = _presenter.CanLoadR75DataFromFile
				                                   };

				await DoLoadData( r75TaskArgs );
			}
			finally {
				// The handlers are hooked only after loading, so selection changes made while data
				// is bound during the load don't run them. Because this is in finally, they are
				// hooked even when loading throws.
				SkemaTreeView.SelectedItemChanged += SkemaTreeView_SelectedItemChanged;
				FelterListView.SelectionChanged += FelterListView_SelectionChanged;
			}
		}

		private async System.Threading.Tasks.Task DoLoadData( IR75TaskArgs r75TaskArgs ) {
			// The progress bar is shown without blocking and may be null. A load failure is logged
			// with its stack trace, shown to the user and not rethrown.
			var progressBar = Ui.ShowProgressBarUnblocking( Const.HenterR75DataMessage, this );
			try {
				// The task is awaited inside using, so it is disposed only after it has completed.
				using( var taskFetchAndMergeSaProData = _presenter.FetchAndMergeSaProDataWithR75DataAsTask( r75TaskArgs ) ) {
					await taskFetchAndMergeSaProData;
				}
			}
			catch( Exception ex ) {
				progressBar?.Close();
				var msg = $"EXCEPTION ({nameof(DoLoadData)}): {ex.Message} {ex.StackTrace}";
				_log.Error( msg );
				_winMessages.Show( msg );
				return;
			}
			finally {
				progressBar?.Close();
			}
		}

		private void ViewLogButton_OnClick( object sender, RoutedEventArgs e ) {
			_ui.ShowLogView();
		}

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e ) {
			FelterListView.SelectionChanged -= FelterListView_SelectionChanged;
			SkemaTreeView.SelectedItemChanged -= SkemaTreeView_SelectedItemChanged;
			// Detach reverses the Attach made in the constructor, after the selection handlers are
			// removed.
			_presenter.Detach();
			_presenter.SettingsAdapter.Save();
			base.OnClosing( e );
		}

		private async void FetchR75DataFromSkatButton_OnClick( object sender, RoutedEventArgs e ) {
			// ResolveCertificateAndActivateWindow may open an interactive choice; the load goes
			// ahead whatever the outcome. Unlike OnLoaded, this path does not set LoadFromFile.
			if( _presenter.CertificateAdapter.ChosenCertificate == null ) {
				ResolveCertificateAndActivateWindow();
			}
			var seNummer = string.IsNullOrWhiteSpace( _presenter.ReadOnlyProperties.SeNr )
				               ? _presenter.SettingsAdapter.CVRSE
				               : _presenter.ReadOnlyProperties.SeNr;
			await DoLoadData( new R75TaskArgs( seNummer ) );
		}

		private void OiotypeCheckBox_OnClick( object sender, RoutedEventArgs e ) {
			var checkBox = sender as CheckBox;
			if( checkBox == null ) {
				return;
			}
			// A null (indeterminate) IsChecked counts as unchecked and removes the type.
			if( checkBox.IsChecked.GetValueOrDefault() ) {
				_presenter.AppendOiotypeFromCheckBoxName( checkBox.Name );
			}
			else {
				_presenter.RemoveOiotypeFromCheckBoxName( checkBox.Name );
			}
		}

		private void UseDebugPanelCheckBox_OnClick( object sender, RoutedEventArgs e ) {
			var checkBox = sender as CheckBox;
			if( checkBox == null ) {
				return;
			}
			var show = checkBox.IsChecked.GetValueOrDefault();
			_presenter.SetShowDebugControls( show );
		}

		/// <summary>
		/// A null toggle, which happens when the sender is not a RadioButton, does nothing, and so
		/// does an unchecked or indeterminate state.
		/// </summary>
		private static void ActIfChecked( System.Windows.Controls.Primitives.ToggleButton toggleButton, Action action ) {
			if( toggleButton == null ) {
				return;
			}
			if( toggleButton.IsChecked == true ) {
				action();
			}
		}

		private void VistFelterMedVaerdiRadioButton_OnClick( object sender, RoutedEventArgs e ) {
			ActIfChecked( sender as RadioButton, _presenter.ViewFeltWithValue );
		}

		private void VistFelterMedForskelRadioButton_OnClick( object sender, RoutedEventArgs e ) {
			ActIfChecked( sender as RadioButton, _presenter.ViewFeltWithDifference );
		}

		private void ChangeActivePersonButton_OnClick( object sender, RoutedEventArgs e ) {
			// After the restart request, closing runs OnClosing, which detaches the presenter and
			// saves settings.
			_ui.RestartWithOtherPerson();
			Close();
		}

		private void ChooseCertificate_OnClick( object sender, RoutedEventArgs e ) {
			DoChooseCertificate();
		}

		private void ClearAllButton_OnClick( object sender, RoutedEventArgs e ) {
			_presenter.ClearDebugControls();
		}

		private void ShowDebugMenu_OnClick( object sender, RoutedEventArgs e ) {
			// The group's visibility holds the toggle state, and the presenter's debug flag is
			// kept in step with it.
			if( DebugGroupBox.Visibility == Visibility.Collapsed ) {
				DebugGroupBox.Visibility = Visibility.Visible;
				_presenter.SetShowDebugControls( true );
			}
			else {
				DebugGroupBox.Visibility = Visibility.Collapsed;
				_presenter.SetShowDebugControls( false );
			}
		}

		private void FeltEnumSelections_OnFeltEnumSelectionsChanged( object sender, System.Collections.Generic.List<FeltEnumSelection> e ) {
			_presenter.SetFeltEnumSelections( e );
		}

		private void ViewAsXmlButtonClicked( object sender, RoutedEventArgs e ) {
			_ui.ShowXmlView();
		}

		private void SearchTextBox_OnTextChanged( object sender, TextChangedEventArgs e ) {
			var textBox = sender as TextBox;
			if( textBox == null ) {
				return;
			}
			// A text change event with no change entries does not start a search.
			if( !e.Changes.Any() ) {
				return;
			}
			_presenter.Search( textBox.Text );
		}

		private void Executed_Print( object sender, ExecutedRoutedEventArgs e ) {
			_presenter.PrintListViewContent();
			// Marking the event handled stops the Print command from routing any further.
			e.Handled = true;
		}

		private Point RelativePositionInCurrentWindow( Visual visual ) {
			// Returns the element's top-left corner in window coordinates; TransformToAncestor
			// throws if the element is not a descendant of this window.
			return visual.TransformToAncestor( this ).Transform( new Point( 0, 0 ) );
		}

		private void ShowEditCommentDialog() {
			var selectedUiElement = SelectedUiElementInFelterListView;
			// The dialog is placed relative to the selected row's container, so with no selection
			// or no generated container nothing opens.
			if( selectedUiElement == null ) {
				return;
			}
			var point = RelativePositionInCurrentWindow( selectedUiElement );
			var dialog = _saProApp.GetInstance<EditCommentDialog>();
			dialog.SetOwnerDataAndLocation( this, _presenter, point );
			dialog.ShowDialog();
		}

		private void Executed_Open( object sender, ExecutedRoutedEventArgs e ) {
			ShowEditCommentDialog();
		}

		private void HandleDoubleClick( object sender, MouseButtonEventArgs e ) {
			ShowEditCommentDialog();
		}

		private void JumpToNovaMenuItemClick( object sender, RoutedEventArgs e ) {
			_presenter.JumpToFeltInNova();
		}

		private void EditCommentMenuItemClick( object sender, RoutedEventArgs e ) {
			ShowEditCommentDialog();
		}

		/// <summary>
		/// Walks from the clicked button to its parent StackPanel, then up the visual tree to the
		/// ContentPresenter whose Content is the row's field. Any other layout yields null.
		/// </summary>
		private static FeltVm FromLinkButtonClickOrNull( object sender, RoutedEventArgs e ) {
			var buttonUi = sender as Button;
			var stackPanelUi = buttonUi?.Parent as StackPanel;
			var contentPresenterUi = stackPanelUi == null ? null : VisualTreeHelper.GetParent( stackPanelUi ) as ContentPresenter;
			return contentPresenterUi?.Content as FeltVm;
		}

		private void JumpToNovaFromHyperLink( object sender, RoutedEventArgs e ) {
			var feltVm = FromLinkButtonClickOrNull( sender, e );
			if( feltVm == null ) {
				return;
			}
			// Selecting the row first lets FelterListView_SelectionChanged, once it is hooked,
			// call SetSelectedFelt before JumpToFeltInNova runs.
			FelterListView.SelectedItem = feltVm;
			_presenter.JumpToFeltInNova();
		}

		private void SetDomainViewModelBindings() {
			var viewState = _presenter.ViewState;
			DisableOrEnableControls( viewState );
			// Each key with Const.CheckBox appended must match a check box Name in
			// OioTypeStackPanel; keys with no matching box are ignored.
			CheckCheckBoxesIn( OioTypeStackPanel,
			                   viewState.OioTypeEnums.ToDictionary( x => x.Key + Const.CheckBox, x => x.Value ) );
			FeltEnumSelections.SetFeltEnumSelectionsFrom( viewState.FeltEnumSelections );
			var treeRoot = _presenter.TreeRootWithAllFelter;
			SkemaTreeView.DataContext = treeRoot;
			var visibleFelter = _presenter.VisibleFelter.ToList();
			// The list is bound to a snapshot list, so it changes only when this method runs
			// again.
			FelterListView.DataContext = visibleFelter;
			NumberOfFelterLabel.Content = CheckViewState( _presenter, FelterListView );
			VistFelterMedVaerdiRadioButton.IsChecked = viewState.ViewModeEnum == DomainDataPresenter.ViewModeEnum.FelterWithValue;
			// Selecting the first schema raises SkemaTreeView_SelectedItemChanged once that
			// handler is hooked, which then selects the schema's first field.
			if( treeRoot.Children.Any() ) {
				treeRoot.Children[0].IsSelected = true;
			}
		}

		private void ShowR75Status() {
			var r75ResponseData = _presenter.R75ResponseData;
			// On error only the message is shown; the title and status label keep their previous
			// values.
			if( r75ResponseData.IsError ) {
				_winMessages.ShowR75Error( r75ResponseData.ResultMessage );
				return;
			}
			Title = _presenter.Title;
			R75StatusLabel.Content = "R75: " + _presenter.R75Status;
		}
	}
}
