using System;
using System.Windows;
using System.Windows.Media;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	/// <summary>
	/// Edits the comment of the presenter's selected felt. OK writes the text back; the edit
	/// state is ended however the dialog closes.
	/// </summary>
	internal partial class EditCommentDialog
	{
		private IDomainDataPresenter _presenter;

		public EditCommentDialog()
		{
			InitializeComponent();
		}

		internal void SetOwnerDataAndLocation(Window owner, IDomainDataPresenter presenter, Point point)
		{
			_presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
			Owner = owner ?? throw new ArgumentNullException(nameof(owner));
			// The point is relative to the owner's content; screen pixels are turned back into
			// device-independent units for Left/Top.
			var fromDevice = PresentationSource.FromVisual(owner)?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
			var location = fromDevice.Transform(owner.PointToScreen(point));
			Left = location.X;
			Top = location.Y;
			CommentTextBox.Text = _presenter.SelectedFeltVm.CurrentItem?.Comment ?? "";
			_presenter.EditSelectedComment();
		}

		private void OkButton_OnClick(object sender, RoutedEventArgs e)
		{
			var feltVm = _presenter.SelectedFeltVm.CurrentItem;
			if (feltVm != null)
			{
				feltVm.Comment = CommentTextBox.Text;
			}
			DialogResult = true;
		}

		private void EditCommentDialog_OnClosed(object sender, EventArgs e)
		{
			_presenter?.EndEditComment();
		}
	}
}
