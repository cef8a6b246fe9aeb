/*
 * Decides which fields and forms show in the reconciliation view, using the view mode read from
 * the view state. A field with AfstemningAlways set always shows. Any other field must be an
 * amount field, must not be hidden by the shared reconciliation rule, must carry one of three
 * state flags, and must pass the view-mode check. A form shows when at least one of its visible
 * fields is an amount field.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System.Linq;
   using static DomainDataPresenter;
   using Model.Felter;
   using Model.Skemaer;

   internal class AfstemningFeltVisibility : ISkemaFeltVisibility
   {
      private readonly OioTypeEnum _oioType;
      private readonly FeltEnum _orFeltEnum;
      private readonly ViewModeEnum _viewMode;

      public AfstemningFeltVisibility(IViewState viewState)
      {
         _oioType = OioTypeEnum.Belob;
         _viewMode = viewState.ViewModeEnum;
         _orFeltEnum = FeltEnum.HasDataFromR75 | FeltEnum.HasNovaValue | FeltEnum.AfstemningAlways;
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         // A form whose only visible fields are AfstemningAlways fields of a non-amount type stays
         // hidden.
         return skema.Felter.Where(IsFeltVisible).Any(x => x.OioType == OioTypeEnum.Belob);
      }

      public bool IsFeltVisible(IFelt felt)
      {
         if (felt.State.HasFlag(FeltEnum.AfstemningAlways)) return true;

         if (felt.OioType != _oioType) return false;

         return !SkemaFeltVisibility.IsHiddenInAfstemningView(felt) && IsOrVisible(felt, _orFeltEnum) &&
                IsVisibleInViewMode(felt, _viewMode);
      }

     internal static bool IsVisibleInViewMode(IFelt currentFelt, ViewModeEnum viewMode)
      {
         // In FelterWithValue mode every field passes. In other modes a field passes only when
         // Difference is not the empty string, and a null Difference also passes.
         return viewMode == ViewModeEnum.FelterWithValue || currentFelt.Difference != "";
      }

      internal static bool IsOrVisible(IFelt felt, FeltEnum orFeltEnum)
      {
         // True when the field shares any flag with the mask; for example, a field with only
         // HasNovaValue set passes the three-flag mask.
         return (felt.State & orFeltEnum) > 0;
      }
   }
}
