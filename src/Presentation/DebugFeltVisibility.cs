/*
 * Debug field filter built from a snapshot of the view state. ShowAll shows everything, an empty
 * FeltEnum mask hides everything, and selected OIO types narrow the fields. The AndOrNot choice
 * then decides how the mask is compared with each field's state.
 */
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using static Dk.Zentevia.Tax.SAPro.Presentation.AfstemningWindowPresenter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class DebugFeltVisibility : IFeltVisibility
    {
        private readonly AndOrNotEnum _andOrNotEnum;

        private readonly FeltEnum _feltEnum;
        private readonly bool _oioTypesAny;
        private readonly bool _showAll;
        private readonly System.Collections.Generic.List<OioTypeEnum> _oioTypes;

        public DebugFeltVisibility(IViewState viewState)
        {
            _showAll = viewState.ShowAll;
            _feltEnum = viewState.FeltEnum;
            _andOrNotEnum = viewState.AndOrNotSelection;

            // Only types whose dictionary value is true count as selected.
            _oioTypes = viewState.OioTypes
                .Where(x => x.Value)
                .Select(x => x.Key)
                .ToList();
            // With no type selected, the type filter is off rather than blocking every field.
            _oioTypesAny = _oioTypes.Any();
        }

        public bool IsFeltVisible(IFelt felt)
        {
            if (_showAll) return true;
            if (_feltEnum == FeltEnum.None) return false;

            if (!FeltIsOfAnySelectedOioType(felt)) return false;

            switch (_andOrNotEnum)
            {
                case AndOrNotEnum.Or:
                    return CustomerFeltVisibility.IsOrVisible(felt, _feltEnum);
                case AndOrNotEnum.And:
                    return IsAndVisible(felt);
                case AndOrNotEnum.Not:
                    return IsNotVisible(felt);
            }

            // Reached only for an AndOrNotEnum value that none of the cases handle.
            return false;
        }

        private bool FeltIsOfAnySelectedOioType(IFelt felt)
        {
            return !_oioTypesAny || _oioTypes.Contains(felt.OioType);
        }


        /// <summary>
        /// Every flag in the mask must be set in the field's state. For example, the mask
        /// HasNovaValue|HasDataFromR75 hides a field that has only HasNovaValue.
        /// </summary>
        private bool IsAndVisible(IFelt felt)
        {
            return felt.State > 0 && felt.State.HasFlag(_feltEnum);
        }

        /// <summary>
        /// Visible when the field shares no flag with the mask.
        /// </summary>
        private bool IsNotVisible(IFelt felt)
        {
            return (felt.State & _feltEnum) == 0;
        }
    }
}
