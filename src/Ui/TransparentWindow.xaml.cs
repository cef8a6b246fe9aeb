/*
 * A window that, when activated, passes itself to IUi's ShowAfstemningWindowAsDialog and closes
 * itself as soon as that call returns.
 */
using System;
using System.Windows;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    /// <summary>
    /// Interaction logic for TransparentWindow.xaml
    /// </summary>
    public partial class TransparentWindow : Window
    {
        readonly IUi _ui;

        internal TransparentWindow(IUi ui)
        {
            _ui = ui;
            InitializeComponent();
        }

        protected override void OnActivated(EventArgs e)
        {
            _ui.ShowAfstemningWindowAsDialog(this);
            Close();
        }
    }
}
