/*
 * Holds one flag of the FeltEnum debug filter together with whether it is in use and how it
 * combines with the others. It raises PropertyChanged when either setting changes, so bound
 * controls follow. DefaultFeltEnumSelections builds the starting set, and
 * ReadValuesFireIsSelectedChangeIfChanged copies another instance's settings into this one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    /// <summary>
    /// One FeltEnum criterion of the debug filter: whether it is used and how it is combined.
    /// </summary>
    internal class FeltEnumSelection : INotifyPropertyChanged
    {
        private AndOrNotEnum _andOrNotEnum;
        private bool _isSelected;

        /// <summary>
        /// Leaves FeltEnum at its default value; only the other constructor sets it, since the
        /// property has no setter.
        /// </summary>
        public FeltEnumSelection() { }

        public FeltEnumSelection(FeltEnum feltEnum)
        {
            FeltEnum = feltEnum;
        }

        /// <summary>
        /// One unselected Or criterion per flag that FeltEnumSelectionsUserControl has a tool-tip for.
        /// </summary>
        internal static IEnumerable<FeltEnumSelection> DefaultFeltEnumSelections => new[]
        {
            FeltEnum.InSaProLayout, FeltEnum.InSkatNovaXml, FeltEnum.InSaProWebservice, FeltEnum.InR75Xml,
            FeltEnum.InvalidatedByFeltRelation, FeltEnum.Indberet, FeltEnum.HasDataFromR75, FeltEnum.HasNovaValue,
            FeltEnum.AfstemningAlways, FeltEnum.ForcedIndberet, FeltEnum.LockedForIndberetChange,
            FeltEnum.IndberetIgnore, FeltEnum.AfstemningIgnore, FeltEnum.Never
        }.Select(x => new FeltEnumSelection(x)).ToList();

        public FeltEnum FeltEnum { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Equal values return early, so assigning the same value raises no event and
                // listeners do not rebuild for nothing.
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        public AndOrNotEnum AndOrNotEnum
        {
            get => _andOrNotEnum;
            set
            {
                if (_andOrNotEnum == value) return;
                _andOrNotEnum = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void ReadValuesFireIsSelectedChangeIfChanged(FeltEnumSelection other)
        {
            // AndOrNotEnum is copied before IsSelected, so a listener reacting to the IsSelected
            // change already sees the new combination; each property raises its event only when
            // its value differs.
            AndOrNotEnum = other.AndOrNotEnum;
            IsSelected = other.IsSelected;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
