/*
 * Base filter for PDF output, judged against the taxpayer data held in the given ISaProData. A
 * form shows when its name is not excluded for lack of taxpayer data and its type passes the
 * shared type check. A field shows when its number is neither of two excluded numbers, no field
 * relation has invalidated it, and the shared indberetning rule does not hide it. Other filters
 * wrap this one and add their own field conditions.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using System.Linq;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class BasePdfSkemaFeltVisibility : IBasePdfSkemaFeltVisibility
   {
      private readonly ISaProData _saProData;

      public BasePdfSkemaFeltVisibility(ISaProData saProData)
      {
         if (saProData == null)
         {
            throw new ArgumentNullException("saProData");
         }
         _saProData = saProData;
      }

      private ISkatteyderData SkatteyderData
      {
         // Read through on each access, so each check sees the taxpayer data that ISaProData holds
         // at that moment.
         get { return _saProData.SkatteyderData; }
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         // The name check runs first, so the type check runs only for forms that are not excluded
         // by name.
         return !IsExcludedByName(skema, SkatteyderData) && SkemaFeltVisibility.IsSkemaVisibleByType(skema);
      }

      public bool IsFeltVisible(IFelt felt)
      {
         return IsFeltNummerOk(felt) && !IsFeltInvalidated(felt) && !SkemaFeltVisibility.IsHiddenInIndberetningView(felt);
      }

      private static bool IsFeltNummerOk(IFelt felt)
      {
         return felt.FeltNummer != No.F711knr && felt.FeltNummer != No.F711ejd;
      }

      private static bool IsFeltInvalidated(IFelt felt)
      {
         return felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation);
      }

      /// <summary>
      /// Virksomhedsindkomst is excluded when Virksomheder is empty, OplysningerOmEjerboliger when
      /// Ejendomme is empty, and BegraensetSkattepligt when the Selvangivelse check returns false.
      /// Any other name is never excluded here.
      /// </summary>
      internal static bool IsExcludedByName(ISkema skema, ISkatData skatteyderData)
      {
         switch (skema.Name)
         {
            case Const.Virksomhedsindkomst:
               if (!skatteyderData.Virksomheder.Any()) return true;
               break;
            case Const.OplysningerOmEjerboliger:
               if (!skatteyderData.Ejendomme.Any()) return true;
               break;
            case Const.BegraensetSkattepligt:
               if (!skatteyderData.Selvangivelse.BegraensetSkattepligtig()) return true;
               break;
         }
         return false;
      }
   }
}
