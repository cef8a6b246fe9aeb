using System.Windows;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
	/// <summary>
	/// Interaction logic for ProgressBarWindow.xaml
	/// </summary>
	public partial class ProgressBarWindow : Window
	{
		/// <summary>
		/// The message becomes the label caption shown above the indeterminate bar.
		/// </summary>
		public ProgressBarWindow(string message)
		{
			InitializeComponent();
			OverskriftLabel.Content = message;
		}
	}
}
