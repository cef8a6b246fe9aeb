/*
 * A WPF user control that edits a FeltEnum value as a set of bit flags, one checkbox per enum
 * member. The value lives in a dependency property. Each change to it re-syncs every checkbox from
 * the flags and then raises FeltEnumChanged. A checkbox click turns the checkbox name back into an
 * enum member and sets or clears that member's bits. The new value is written back to the
 * property, which runs the same sync. This depends on each checkbox being named as the member name
 * plus "CheckBox".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    /// <summary>
    /// Interaction logic for FeltStateUserControl.xaml
    /// </summary>
    public partial class FeltStateUserControl 
    {
        public static readonly DependencyProperty FeltEnumProperty = DependencyProperty.Register(
                nameof(CurrentFeltEnum),
                typeof(FeltEnum),
                typeof(FeltStateUserControl),
                new PropertyMetadata(
                        FeltEnum.Unknown,
                        OnFeltEnumChanged));

        public FeltStateUserControl()
        {
            InitializeComponent();
            CurrentFeltEnum = FeltEnum.Unknown;
        }

        internal string GroupName
        {
            get { return ControlNameGroupBox.Header.ToString(); }
            set { ControlNameGroupBox.Header = value; }
        }

        internal event EventHandler<FeltEnum> FeltEnumChanged;

        internal FeltEnum CurrentFeltEnum
        {
            get { return (FeltEnum)GetValue(FeltEnumProperty); }
            set { SetValue(FeltEnumProperty, value); }
        }

        /// <summary>
        /// Static callback required by PropertyMetadata. It forwards to the instance overload.
        /// </summary>
        private static void OnFeltEnumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FeltStateUserControl)?.OnFeltEnumChanged(e);
        }

        private void OnFeltEnumChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is FeltEnum feltEnum)
            {
                SetFeltEnumInCheckBoxes(feltEnum);
                FeltEnumChanged?.Invoke(this, feltEnum);
            }
        }

        internal static string CheckBoxNameAsFeltEnumName(string checkBoxName)
        {
            // Cuts the last eight characters without checking that they are "CheckBox". For
            // example, "AbcCheckBox" gives "Abc". A name shorter than the suffix throws.
            return checkBoxName.Substring(0, checkBoxName.Length - "CheckBox".Length);
        }

        private static void CheckCheckBoxesIn(Panel parent, IDictionary<string, bool> checkBoxNamesWithCheckedStatus)
        {
            // Only direct CheckBox children of the panel are visited. Checkboxes whose names are
            // not in the dictionary keep their current state.
            foreach (var checkBox in parent.Children.OfType<CheckBox>().ToList())
            {
                bool checkedStatus;
                if (checkBoxNamesWithCheckedStatus.TryGetValue(checkBox.Name, out checkedStatus))
                {
                    checkBox.IsChecked = checkedStatus;
                }
            }
        }

        internal void CheckCheckBoxes(IDictionary<string, bool> feltEnumWithCheckedStatus)
        {
            CheckCheckBoxesIn(CheckBoxStackPanel, feltEnumWithCheckedStatus.ToDictionary(kv => kv.Key + "CheckBox", kv => kv.Value));
        }

        private void SetFeltEnumInCheckBoxes(FeltEnum feltEnum)
        {
            // Each member maps to whether all of its bits are set in feltEnum. A member made of
            // several bits is checked only when every one of them is present.
            var feltEnumWithCheckedStatus = Enums.AllEnums<FeltEnum>().ToDictionary(
                    x => Enum.GetName(typeof(FeltEnum), x),
                    x => feltEnum.HasFlag(x));

            CheckCheckBoxes(feltEnumWithCheckedStatus);
        }

        private void EnumCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox == null)
            {
                return;
            }

            var checkedStatus = checkBox.IsChecked ?? false;

            FeltEnum otherFeltEnum;
            // Parsing is case-sensitive. A checkbox whose name matches no member is ignored.
            if (!Enum.TryParse(CheckBoxNameAsFeltEnumName(checkBox.Name), false, out otherFeltEnum))
            {
                return;
            }

            var newFeltEnum = CurrentFeltEnum;

            if (checkedStatus)
            {
                newFeltEnum |= otherFeltEnum;
            }
            else
            {
                // Clears every bit of the clicked member. This can also uncheck other members that
                // share those bits.
                newFeltEnum &= ~otherFeltEnum;
            }

            // Setting the property fires OnFeltEnumChanged, which re-syncs all checkboxes and
            // notifies listeners.
            CurrentFeltEnum = newFeltEnum;
        }
    }
}
