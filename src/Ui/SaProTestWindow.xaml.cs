/*
 * A test window for request XML. The user loads it from a file, picks a certificate, then
 * validates or submits it through the presenter. The window registers a listener with the
 * presenter and refreshes one part of the UI for each ChangeIn notification. The request editor
 * holds the text that every validate and submit handler sends. The response editor shows results,
 * and a transparent overlay blocks input while the presenter is disabled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Search;
using MessageBox = System.Windows.MessageBox;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	internal partial class SaProTestWindow
	{
		private readonly IMainXmlPresenter _mainXmlPresenter;
		private readonly IWinMessages _winMessages;
		private readonly IFileSystem _fileSystem;

		public SaProTestWindow(IMainXmlPresenter mainXmlPresenter, IWinMessages winMessages, IFileSystem fileSystem)
		{
			_mainXmlPresenter = mainXmlPresenter ?? throw new ArgumentNullException(nameof(mainXmlPresenter));
			_winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
			_fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
			
			InitializeComponent();

			// Both editors get find support. Each needs its own panel, because a panel is
			// installed per editor.
			SearchPanel.Install(XmlRequestTextEditor);
			SearchPanel.Install(XmlResponseTextEditor);

			SetTitle();
			// The listener is attached before any UI refresh, so later changes reach the window.
			// The initial status is written into the request editor, not the status box, and a
			// blank status writes nothing.
			_mainXmlPresenter.AttachListener(Listen);
			AppendText(_mainXmlPresenter.Status);
		}

		private void Listen(MainXmlPresenter.ChangeIn changeIn)
		{
			// Invoke runs the handler synchronously on the window's UI thread, so a notification
			// raised on any thread can touch controls. The notifying thread waits until the
			// handler returns. A handler exception, such as the default case below, surfaces there
			// too.
			Dispatcher?.Invoke(new Action<MainXmlPresenter.ChangeIn>(change =>
			{
				switch (change)
				{
					case MainXmlPresenter.ChangeIn.EnabledState:
						OnEnabledStateChanged();
						break;
					case MainXmlPresenter.ChangeIn.Error:
						OnErrorStateChanged();
						break;
					case MainXmlPresenter.ChangeIn.XmlDataFromFile:
						OnXmlDataFromFileChanged();
						break;
					case MainXmlPresenter.ChangeIn.Certificate:
						OnCertificateChanged();
						break;
					case MainXmlPresenter.ChangeIn.ParsedXml:
						OnParsedXmlChanged();
						break;
					case MainXmlPresenter.ChangeIn.ParsedRawXml:
						OnParsedRawXmlChanged();
						break;
					case MainXmlPresenter.ChangeIn.Response:
						OnResponseDataChanged();
						break;
					case MainXmlPresenter.ChangeIn.NotImplemented:
						SetStatusText("Not implemented yet...");
						break;
					case MainXmlPresenter.ChangeIn.ValidationErrors:
						// Validation errors are ignored by this window.
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(change), change, null);
				}
			}), changeIn);
		}

		private void OnParsedRawXmlChanged()
		{
			SetStatusText(_mainXmlPresenter.Status);
		}

		/// <summary>
		/// Yields the separate paragraphs of the result dialog. The expiry line appears only when a
		/// date is present, so the dialog has three paragraphs with a date and two without.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<string> BuildMessage(Client.IResponseData responseData)
		{
			yield return $@"PDF-fil med årsopgørelsen er nu dannet ({responseData.PdfFilePath})";
			if (responseData.IndberetterautorisationUdloebDato.HasValue)
				yield return $@"( autorisation til indberetning udløber: {responseData.IndberetterautorisationUdloebDato:dd/MM/yyyy} )";
			yield return "Vis PDF-filen fra Skat?";
		}

		private void OnResponseDataChanged()
		{
			var response = _mainXmlPresenter.Response;
			// Errors never reach the PDF check. The message is shown in a dialog, the status box
			// reads "Error", and the message also goes into the response editor.
			if (response.IsError)
			{
				_winMessages.ShowError(response.ResultMessage);
				SetStatusText("Error");
				SetOutputText(response.ResultMessage);
				return;
			}

			// A success without an existing PDF only shows an info dialog, and both the status box
			// and the response editor stay unchanged.
			if (! _fileSystem.FileExists(response.PdfFilePath))
			{
				_winMessages.ShowInfo(response.ResultMessage, "Svar fra indberetningen");
				return;
			}
			
			SetStatusText(response.ResultMessage);
			SetOutputText(response.AsXml());

			// Paragraphs are separated by a blank line. For example, with no expiry date the
			// dialog text is the PDF line, a blank line, then the question.
			var answerMessage = String.Join(Environment.NewLine + Environment.NewLine, BuildMessage(response));
            if (_winMessages.ShowYesNoDialog(answerMessage, "Resultat fra Skat efter indberetning") == MessageBoxResult.Yes)
	            Process.Start(response.PdfFilePath);
        }

        private void OnParsedXmlChanged()
		{
			SetStatusText(_mainXmlPresenter.Status);
		}

		private void OnCertificateChanged()
		{
			SetTitle();
		}

		private void OnXmlDataFromFileChanged()
		{
			SetRequestText(_mainXmlPresenter.XmlRequestDataFromFile);
		}

		private void OnErrorStateChanged()
		{
			// The overlay is hidden so the window accepts input again after the failure.
			TransparentOverlayGrid.Visibility = Visibility.Collapsed;
			SetStatusText(_mainXmlPresenter.Status);
			MessageBox.Show("oooops");
		}

		private void SetStatusText(string status)
		{
			StatusTextBox.Text = status;
		}

		private void OnEnabledStateChanged()
		{
			// The overlay stays visible while the presenter is disabled, so clicks cannot start a
			// second action.
			TransparentOverlayGrid.Visibility = _mainXmlPresenter.IsEnabled
				? Visibility.Collapsed
				: Visibility.Visible;
			SetStatusText(_mainXmlPresenter.Status);
		}

		private void SetTitle()
		{
			Title = _mainXmlPresenter.ApplicationTitle;
		}

		private void SetOutputText(string text)
		{
			XmlResponseTextEditor.Document.Text = text;
		}

		private static void AppendText(TextEditor editor, string text)
		{
			// Null or whitespace-only text is skipped, so an editor receives only real content.
			if (string.IsNullOrWhiteSpace(text)) return;
			editor.AppendText(text);
		}

		private static void SetText(TextEditor editor, string text)
		{
			// Clearing first means blank file content leaves the editor empty instead of showing
			// the previous request.
			editor.Clear();
			AppendText(editor, text);
		}

		/// <summary>
		/// This is the current editor text, including manual edits, not the text loaded from the
		/// file.
		/// </summary>
		private string RequestText => XmlRequestTextEditor.Text;

		private void SetRequestText(string text)
		{
			SetText(XmlRequestTextEditor, text);
		}

		private void AppendText(string text)
		{
			AppendText(XmlRequestTextEditor, text);
		}

		private void LoadXml_OnClick(object sender, RoutedEventArgs e)
		{
			var dlg = new OpenFileDialog
			{
				Filter = "XML Files (*.xml)|*.xml",
				FilterIndex = 1,
				Multiselect = false,
				InitialDirectory = _mainXmlPresenter.DefaultXmlFolderPath
			};

			// A cancelled dialog leaves the presenter's selected file untouched.
			if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

			_mainXmlPresenter.SetSelectedFilePath(dlg.FileName);
		}

		private void ChooseCertificate_OnClick(object sender, RoutedEventArgs e)
		{
			_mainXmlPresenter.ChooseCertificate();
		}

        /// <summary>
        /// async void lets the click handler await the submission, and the using block disposes the
        /// task only after it has completed. Because the handler is async void, an exception from
        /// the task is rethrown on the UI context.
        /// </summary>
        private async void Indberet_OnClick(object sender, RoutedEventArgs e)
        {
	        using (var task = _mainXmlPresenter.IndberetAsTask(RequestText))
		        await task;
        }

		private void ValidateOioOpretXmlMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			_mainXmlPresenter.ValidateOioInputXml(RequestText);
		}

		private void ViewLogsMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			_mainXmlPresenter.ViewLogs();
		}

		private void ValidateXmlMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			_mainXmlPresenter.ValidateXml(RequestText);
		}
	}
}
