/*
 * Holds the main view's filter and display settings as a value. Each setter clones the state with
 * MemberwiseClone, changes the clone and returns it, leaving the original as it was. The
 * collections are stored as read-only copies, so the clone and the original can share them without
 * one changing the other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using ViewModeEnum = Dk.Zentevia.Tax.SAPro.Presentation.DomainDataPresenter.ViewModeEnum;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    /// <summary>
    /// Immutable: every Set/Append/Remove returns a changed copy. Two states with the same values
    /// are equal, which lets the presenter skip rebuilding the tree.
    /// </summary>
    internal class ViewState : IViewState
    {
        public ViewState()
        {
            // Defaults: empty search text, the default flag criteria, no indberet selections, and
            // every OioTypeEnum value present and set to false.
            SearchText = "";
            FeltEnumSelections = Copy(FeltEnumSelection.DefaultFeltEnumSelections);
            IndberetSelections = new ReadOnlyDictionary<Guid, bool>(new Dictionary<Guid, bool>());
            OioTypeEnums = new ReadOnlyDictionary<OioTypeEnum, bool>(
                Enum.GetValues(typeof(OioTypeEnum)).Cast<OioTypeEnum>().ToDictionary(x => x, x => false));
        }

        public bool ShowDebugControls { get; private set; }
        public bool ShowDebugMenu { get; private set; }
        public string SearchText { get; private set; }
        public ViewModeEnum ViewModeEnum { get; private set; }
        public IEnumerable<FeltEnumSelection> FeltEnumSelections { get; private set; }
        public IDictionary<Guid, bool> IndberetSelections { get; private set; }
        public IReadOnlyDictionary<OioTypeEnum, bool> OioTypeEnums { get; private set; }

        public IViewState SetOioTypeEnums(IDictionary<OioTypeEnum, bool> value) =>
            With(x => x.OioTypeEnums = new ReadOnlyDictionary<OioTypeEnum, bool>(new Dictionary<OioTypeEnum, bool>(value)));
        public IViewState SetShowDebugControls(bool value) => With(x => x.ShowDebugControls = value);
        public IViewState SetShowDebugMenu(bool value) => With(x => x.ShowDebugMenu = value);
        /// <summary>
        /// A null search text is stored as empty, which keeps GetHashCode from failing on
        /// SearchText.
        /// </summary>
        public IViewState SetSearchText(string value) => With(x => x.SearchText = value ?? "");
        public IViewState SetOioType(OioTypeEnum oioTypeEnum) => AppendOioTypeEnum(oioTypeEnum);
        public IViewState SetViewModeEnum(ViewModeEnum value) => With(x => x.ViewModeEnum = value);
        public IViewState SetFeltEnumSelections(IEnumerable<FeltEnumSelection> value) => With(x => x.FeltEnumSelections = Copy(value));
        public IViewState SetIndberetSelections(IDictionary<Guid, bool> value) =>
            With(x => x.IndberetSelections = new ReadOnlyDictionary<Guid, bool>(new Dictionary<Guid, bool>(value)));
        public IViewState AppendOioTypeEnum(OioTypeEnum oioType) => SetOioTypeEnum(oioType, true);
        public IViewState RemoveOioTypeEnum(OioTypeEnum oioType) => SetOioTypeEnum(oioType, false);

        /// <summary>
        /// Clears the filters and selections; the view mode and the debug menu stay as they are.
        /// </summary>
        public IViewState CreateEmptyViewState() => new ViewState { ViewModeEnum = ViewModeEnum, ShowDebugMenu = ShowDebugMenu };

        /// <summary>
        /// FeltEnumSelections are compared in order, by flag, selection and combine mode. The two
        /// dictionaries are sorted by key first, so insertion order does not matter, but a key
        /// missing on one side makes the states differ.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is ViewState other && ShowDebugControls == other.ShowDebugControls && ShowDebugMenu == other.ShowDebugMenu &&
            SearchText == other.SearchText && ViewModeEnum == other.ViewModeEnum &&
            FeltEnumSelections.Select(Key).SequenceEqual(other.FeltEnumSelections.Select(Key)) &&
            IndberetSelections.OrderBy(x => x.Key).SequenceEqual(other.IndberetSelections.OrderBy(x => x.Key)) &&
            OioTypeEnums.OrderBy(x => x.Key).SequenceEqual(other.OioTypeEnums.OrderBy(x => x.Key));

        /// <summary>
        /// Uses only SearchText and ViewModeEnum, which Equals also compares, so equal states
        /// always hash alike.
        /// </summary>
        public override int GetHashCode() => (SearchText.GetHashCode() * 397) ^ (int) ViewModeEnum;

        private IViewState SetOioTypeEnum(OioTypeEnum oioType, bool value)
        {
            // A mutable copy is changed here and then copied again by SetOioTypeEnums; e.g.
            // appending one type sets its entry to true and leaves every other entry as it was,
            // adding the key if it was absent.
            var oioTypeEnums = OioTypeEnums.ToDictionary(x => x.Key, x => x.Value);
            oioTypeEnums[oioType] = value;
            return SetOioTypeEnums(oioTypeEnums);
        }

        private ViewState With(Action<ViewState> change)
        {
            // MemberwiseClone copies field values, so the clone shares the collection references
            // until change replaces one.
            var copy = (ViewState) MemberwiseClone();
            change(copy);
            return copy;
        }

        /// <summary>
        /// A tuple gives value equality over the three settings, so selections from different
        /// instances compare equal when their settings match.
        /// </summary>
        private static Tuple<FeltEnum, bool, AndOrNotEnum> Key(FeltEnumSelection x) => Tuple.Create(x.FeltEnum, x.IsSelected, x.AndOrNotEnum);

        // Copies, so later changes to the caller's selections (the debug panel's) do not reach this state.
        private static IEnumerable<FeltEnumSelection> Copy(IEnumerable<FeltEnumSelection> value) =>
            value.Select(x => new FeltEnumSelection(x.FeltEnum) { IsSelected = x.IsSelected, AndOrNotEnum = x.AndOrNotEnum }).ToList().AsReadOnly();
    }
}
