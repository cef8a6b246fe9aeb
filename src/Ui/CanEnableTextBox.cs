/*
 * Overrides IsEnabled metadata for this TextBox subclass with a default of true, an empty change
 * callback and a coercion callback that returns the requested value unchanged, so enabling works
 * as on a plain TextBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    public class CanEnableTextBox : TextBox
    {
        #region Constructors

        static CanEnableTextBox()
        {
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(CanEnableTextBox), new UIPropertyMetadata(true, IsEnabledPropertyChanged, CoerceIsEnabled));
        }

        #endregion

        #region Event Handlers

        private static void IsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
        }

        private static object CoerceIsEnabled(DependencyObject source, object value)
        {
            return value;
        }

        #endregion
    }
}
