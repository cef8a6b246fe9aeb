/*
 * Shows one filter selection as a row: a check box labelled with its FeltEnum and three radio
 * buttons for And, Or and Not. A model object is handed in through CurrentFeltEnumSelection, whose
 * setter pushes its values into the controls via UpdateView. Clicks then write back into that same
 * object, so this row and any other holder of the reference share one instance. The radio buttons
 * are enabled only while the check box is checked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class FeltEnumSelectionUserControl : UserControl
    {
        #region Instance Fields

        /// <summary>
        /// Starts as a fresh default so the click handlers have an object to write to before a
        /// selection is assigned.
        /// </summary>
        private FeltEnumSelection _currentFeltEnumSelection;

        #endregion

        #region Constructors

        public FeltEnumSelectionUserControl()
        {
            InitializeComponent();
            _currentFeltEnumSelection = new FeltEnumSelection();
        }

        #endregion

        #region Instance Properties

        internal FeltEnumSelection CurrentFeltEnumSelection
        {
            get { return _currentFeltEnumSelection; }
            set
            {
                _currentFeltEnumSelection = value;
                UpdateView(_currentFeltEnumSelection);
            }
        }

        #endregion

        #region Methods

        internal void UpdateView(FeltEnumSelection feltEnumSelection)
        {
            // A NoFilter selection leaves the row's controls as they were, whether set in XAML or
            // by an earlier call.
            if (feltEnumSelection.FeltEnum == FeltEnum.NoFilter) return;
            FeltEnumCheckBox.Content = feltEnumSelection.FeltEnum;
            FeltEnumCheckBox.IsChecked = feltEnumSelection.IsSelected;
            // The radio buttons follow the checked state; for example, IsSelected false disables
            // And, Or and Not.
            SetEnableRadioButtons(SelectionStackPanel, feltEnumSelection.IsSelected);
            switch (feltEnumSelection.AndOrNotEnum)
            {
                case AndOrNotEnum.And:
                    AndRadioButton.IsChecked = true;
                    break;
                case AndOrNotEnum.Or:
                    OrRadioButton.IsChecked = true;
                    break;
                case AndOrNotEnum.Not:
                    NotRadioButton.IsChecked = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only direct RadioButton children of the panel are switched; other child types and
        /// buttons nested deeper are left alone.
        /// </summary>
        private static void SetEnableRadioButtons(Panel parent, bool enabled)
        {
            var radioButtons = parent.Children.OfType<RadioButton>().ToList();
            foreach (var radioButton in radioButtons)
            {
                radioButton.IsEnabled = enabled;
            }
        }

        #endregion

        #region Event Handlers

        private void FeltEnumCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            // ReSharper disable once HeuristicUnreachableCode
            if (checkbox == null) return;
            // A null IsChecked, the indeterminate state, counts as unchecked here and below.
            CurrentFeltEnumSelection.IsSelected = checkbox.IsChecked == true;
            SetEnableRadioButtons(SelectionStackPanel, checkbox.IsChecked == true);
        }

        /// <summary>
        /// The radio handlers write to the field and skip UpdateView, because the clicked button
        /// already shows the new state.
        /// </summary>
        private void OrRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            _currentFeltEnumSelection.AndOrNotEnum = AndOrNotEnum.Or;
        }

        private void AndRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            _currentFeltEnumSelection.AndOrNotEnum = AndOrNotEnum.And;
        }

        private void NotRadioButton_OnClick(object sender, RoutedEventArgs e)
        {
            _currentFeltEnumSelection.AndOrNotEnum = AndOrNotEnum.Not;
        }

        #endregion
    }
}
