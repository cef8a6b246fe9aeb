/*
 * Broader indberetning filter. A field shows when it is in the data XML, is not invalidated by a
 * field relation, and is not hidden by the shared rule. Forms follow the same order of checks as
 * the narrower filter, without the taxpayer-data exclusions.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using System.Linq;
   using Model.Felter;
   using Model.Skemaer;

   internal class IndberetViewAllSkemaFeltVisibility : ISkemaFeltVisibility
   {
      private readonly IViewState _viewState;

      public IndberetViewAllSkemaFeltVisibility(IViewState viewState)
      {
         if (viewState == null)
         {
            throw new ArgumentNullException("viewState");
         }
         _viewState = viewState;
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         if (!SkemaFeltVisibility.IsSkemaVisibleByType(skema)) return false;

         // At least one visible field is required before the reporting, name-list and editing
         // checks can make the form visible.
         if (!skema.Felter.Any(IsFeltVisible)) return false;

         // Skemaer med felter der skal indberettes er altid synlige.
         if (skema.Felter.Any(x => x.Indberet)) return true;

         // Skematyperne i SkemaNames listen er altid synlige.
         if (SkemaFeltVisibility.SkemaNames.Contains(skema.Name)) return true;

         if (skema.Felter.Any(x => x.IsOpenForEditing)) return true;

         return false;
      }

      public bool IsFeltVisible(IFelt felt)
      {
         // Fields absent from the data XML are dropped before any flag is examined.
         if (!felt.InDataXml) return false;

         if (felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation)) return false;

         if (SkemaFeltVisibility.IsHiddenInIndberetningView(felt)) return false;

         return true;
      }
   }
}
