/*
 * Builds one FeltEnumSelectionUserControl row per default FeltEnum selection and reports the whole
 * set to listeners whenever any selection object raises PropertyChanged. The rows and this control
 * share the same FeltEnumSelection instances, which are kept in a dictionary keyed by FeltEnum.
 * SetFeltEnumSelectionsFrom copies values in from outside while forwarding is switched off, counts
 * the suppressed changes, refreshes every row, and then raises FeltEnumSelectionsChanged at most
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Presentation;

namespace Dk.Zentevia.Tax.SAPro.Ui
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class FeltEnumSelectionsUserControl : UserControl
    {
        #region Instance Fields

        /// <summary>
        /// The values are the very objects the rows display and edit.
        /// </summary>
        private readonly IDictionary<FeltEnum, FeltEnumSelection> _currentFeltEnums;
        /// <summary>
        /// Counts PropertyChanged notifications swallowed while _raiseEvents is false, and is reset
        /// to zero after a bulk update reports them.
        /// </summary>
        private int _childPropertyChanged;
        /// <summary>
        /// Field initializers run before the constructor body, so this table is already filled when
        /// the rows are built.
        /// </summary>
        private readonly IDictionary<FeltEnum, string> _toolTips = new Dictionary<FeltEnum, string>
        {
            {FeltEnum.InSaProLayout, "Felt is found in SaProlayout.xml"},
            {FeltEnum.InSkatNovaXml, "Felt is found in Resultat.xml from SkatNova"},
            {
                FeltEnum.InSaProWebservice,
                "True if NoSAProReporting xml tag is set with a value of '0' in SaProlayout.xml (or not set at all),  False ('1' in value in xml) indicates that Felt cannot set a value through the web service at Skat"
            },
            {FeltEnum.InR75Xml, "Felt is marked wíth tag R75Id which is a recipe for how to find data in r75"},
            {
                FeltEnum.InvalidatedByFeltRelation,
                "Felt with a specific value can sometimes exclude other Felt from participating in calculations thus making it an error to report a value to Skat"
            },
            {FeltEnum.Indberet, "Indberet, a property on Felt, has been assigned a value directly"},
            {FeltEnum.HasDataFromR75, "Felt has an updated value from r75 import"},
            {FeltEnum.HasNovaValue, "Felt has a non empty value from Nova in Rettet property"},
            {FeltEnum.AfstemningAlways, "Felt is marked wíth xml tag Show with a value of AfstemningAllways"},
            {
                FeltEnum.ForcedIndberet,
                "Felt, must be reported to the backend because of relations to other Felt, rules or specific value"
            },
            {FeltEnum.LockedForIndberetChange, "Felt is locked - Indberet cannot change value"},
            {FeltEnum.IndberetIgnore, "Felt is marked wíth xml tag Show with a value of IndberetIgnore"},
            {FeltEnum.AfstemningIgnore, "Felt is marked wíth xml tag Show with a value of AfstemningIgnore"},
            {FeltEnum.Never, "Felt is marked with xml tag Show with a value of Never"}
        };
        private bool _raiseEvents = true;

        #endregion

        #region Constructors

        public FeltEnumSelectionsUserControl()
        {
            InitializeComponent();
            // ToDictionary throws if two default selections share a FeltEnum.
            _currentFeltEnums = FeltEnumSelection.DefaultFeltEnumSelections.ToDictionary(x => x.FeltEnum, x => x);
            foreach (var pair in _currentFeltEnums)
            {
                // The tool tip lookup uses the dictionary indexer, so a default FeltEnum with no
                // entry in _toolTips throws KeyNotFoundException.
                var feltEnumSelectionUserControl = new FeltEnumSelectionUserControl
                {
                    Margin = new Thickness(2),
                    CurrentFeltEnumSelection = pair.Value,
                    FeltEnumCheckBox = {ToolTip = _toolTips[pair.Key]}
                };
                // Subscribing to each selection object means a change made in any row, or from
                // outside, reaches FeltEnumSelection_PropertyChanged.
                pair.Value.PropertyChanged += FeltEnumSelection_PropertyChanged;
                FeltEnumStackPanel.Children.Add(feltEnumSelectionUserControl);
            }
        }

        #endregion

        #region Event Handlers

        private void FeltEnumSelection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_raiseEvents)
            {
                // Listeners get a new list of all current selections, not just the one that
                // changed.
                FeltEnumSelectionsChanged?.Invoke(this, _currentFeltEnums.Values.ToList());
            }
            else
            {
                _childPropertyChanged++;
            }
        }

        #endregion

        /// <summary>
        /// Input entries whose FeltEnum has no row are skipped. For example, if copying changes
        /// three rows, three notifications are counted instead of raising three events, and one
        /// event follows at the end.
        /// </summary>
        internal void SetFeltEnumSelectionsFrom(IEnumerable<FeltEnumSelection> feltEnumSelections)
        {
            _raiseEvents = false;
            try
            {
                foreach (var feltEnumSelection in feltEnumSelections)
                {
                    FeltEnumSelection currentSelection;
                    if (_currentFeltEnums.TryGetValue(feltEnumSelection.FeltEnum, out currentSelection))
                    {
                        currentSelection.ReadValuesFireIsSelectedChangeIfChanged(feltEnumSelection);
                    }
                }
                // Rows redraw their controls from the model only in UpdateView, so the copied
                // values would not show without this pass.
                foreach (var row in FeltEnumStackPanel.Children.OfType<FeltEnumSelectionUserControl>())
                {
                    row.UpdateView(row.CurrentFeltEnumSelection);
                }
            }
            finally
            {
                // Placed in finally so that an exception during copying still turns forwarding
                // back on.
                _raiseEvents = true;
            }
            // With no suppressed change there is nothing to report, so no event is raised.
            if (_childPropertyChanged == 0) return;
            _childPropertyChanged = 0;
            FeltEnumSelectionsChanged?.Invoke(this, _currentFeltEnums.Values.ToList());
        }

        /// <summary>
        /// Both raising sites pass the full set of selections rather than a single changed one.
        /// </summary>
        internal event EventHandler<List<FeltEnumSelection>> FeltEnumSelectionsChanged;
    }
}
