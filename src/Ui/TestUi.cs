using System;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	/// <summary>
	/// Opens the test window for the presenter and closes it again at once if the presenter reports
	/// it is already closed.
	/// </summary>
	class TestUi : ITestUi
	{
		private readonly IMainXmlPresenter _mainXmlPresenter;
		private readonly IWinMessages _winMessages;
		private readonly IFileSystem _fileSystem;
		private SaProTestWindow _saProTestWindow;

		public TestUi(IMainXmlPresenter mainXmlPresenter, IWinMessages winMessages, IFileSystem fileSystem)
		{
			_mainXmlPresenter = mainXmlPresenter ?? throw new ArgumentNullException(nameof(mainXmlPresenter));
			_winMessages = winMessages ?? throw new ArgumentNullException(nameof(winMessages));
			_fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
		}

		public void ShowTestWindow()
		{
			var window = SaProTestWindow;
			// A closed window cannot be shown again, so the next call builds a new one.
			window.Closed += (sender, e) => _saProTestWindow = null;
			window.Show();
			// Show comes first so the presenter's status can be reported over a visible window
			// before it is closed.
			if (! _mainXmlPresenter.IsClosed) return;
			_winMessages.ShowError(_mainXmlPresenter.Status, "Unable to run test GUI");
			window.Close();
		}

		/// <summary>
		/// Built lazily and reused while it is open, so every call until it closes shows the same
		/// window.
		/// </summary>
		private SaProTestWindow SaProTestWindow => _saProTestWindow ?? (_saProTestWindow = 
			new SaProTestWindow(_mainXmlPresenter, _winMessages, _fileSystem));
	}
}
