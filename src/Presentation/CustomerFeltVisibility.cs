/*
 * Customer-facing field filter: a field is shown only when it is of type Belob and shares at least
 * one flag with the selected FeltEnum mask. In difference mode it must also have a non-empty
 * Difference.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using static Dk.Zentevia.Tax.SAPro.Model.Felter.OioTypeEnum;
using static Dk.Zentevia.Tax.SAPro.Presentation.AfstemningWindowPresenter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class CustomerFeltVisibility : IFeltVisibility
    {
        private readonly FeltEnum _feltEnum;
        private readonly OioTypeEnum _oioType;
        private readonly ViewModeEnum _viewMode;


        public CustomerFeltVisibility(IViewState viewState)
        {
            // The type is fixed here, so any OIO types selected in the view state are ignored.
            _oioType = Belob;
            _feltEnum = viewState.FeltEnum;
            _viewMode = viewState.ViewMode;
        }

        public bool IsFeltVisible(IFelt felt)
        {
            if (felt.OioType != _oioType) return false;
            return IsOrVisible(felt, _feltEnum) && IsVisibleInViewMode(felt, _viewMode);
        }

        internal static bool IsVisibleInViewMode(IFelt currentFelt, ViewModeEnum viewMode)
        {
            return viewMode == ViewModeEnum.FelterWithValue || currentFelt.Difference != "";
        }

        /// <summary>
        /// Example: a State of HasNovaValue against the mask HasDataFromR75|HasNovaValue gives a
        /// non-zero AND, so the field is visible.
        /// </summary>
        internal static bool IsOrVisible(IFelt felt, FeltEnum feltEnum)
        {
            return(felt.State & feltEnum) > 0;
        }
    }
}
