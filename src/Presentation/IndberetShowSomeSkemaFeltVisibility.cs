/*
 * Narrower indberetning filter built from the taxpayer data. A field shows only when it is not
 * invalidated, holds a Nova or R75 value, is flagged as in the web service, and is not hidden by
 * the shared rule. A form needs the type check and one visible field, and must pass two data-based
 * exclusions. It then shows if any field is to be reported, its name is in SkemaNames, or any
 * field is open for editing.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using System.Linq;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class IndberetShowSomeSkemaFeltVisibility : ISkemaFeltVisibility
   {
      private readonly bool _isBegraensetSkattepligtig;
      private readonly ISkatteyderData _skatteyderData;

      public IndberetShowSomeSkemaFeltVisibility(ISkatteyderData skatteyderData)
      {
         if (skatteyderData == null)
         {
            throw new ArgumentNullException("skatteyderData");
         }
         _skatteyderData = skatteyderData;
         // Computed once here, so a later change to Selvangivelse is not reflected in
         // IsSkemaVisible.
         _isBegraensetSkattepligtig = _skatteyderData.Selvangivelse.BegraensetSkattepligtig();
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         if (!SkemaFeltVisibility.IsSkemaVisibleByType(skema)) return false;

         // A form with no visible field is hidden even when its name is in SkemaNames.
         if (!skema.Felter.Any(IsFeltVisible)) return false;

         if (skema.Name == Const.BegraensetSkattepligt && !_isBegraensetSkattepligtig) return false;

         if (skema.Name == Const.OplysningerOmEjerboliger && !_skatteyderData.Ejendomme.Any()) return false;

         // Skemaer med felter der skal indberettes er altid synlige.
         if (skema.Felter.Any(x => x.Indberet)) return true;

         // Skematyperne i SkemaNames listen er altid synlige.
         if (SkemaFeltVisibility.SkemaNames.Contains(skema.Name)) return true;

         if (skema.Felter.Any(x => x.IsOpenForEditing)) return true;

         return false;
      }

      public bool IsFeltVisible(IFelt felt)
      {
         if (felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation)) return false;

         // One of the two data flags is enough to pass this step.
         if (!felt.State.HasFlag(FeltEnum.HasNovaValue) && !felt.State.HasFlag(FeltEnum.HasDataFromR75))
         {
            return false;
         }

         if (!felt.State.HasFlag(FeltEnum.InSaProWebservice)) return false;

         if (SkemaFeltVisibility.IsHiddenInIndberetningView(felt))
         {
            return false;
         }
         return true;
      }
   }
}
