/*
 * Lists locked fields by wrapping the base PDF filter. Forms follow the base rule unchanged. A
 * field must pass the base rule, its Note must equal the locked-note constant, and its Rettet
 * value must not be blank.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class FeltLaastSkemaFeltVisibility : IFeltLaastSkemaFeltVisibility
   {
      private readonly IBasePdfSkemaFeltVisibility _baseSkemaFeltVisibility;

      public FeltLaastSkemaFeltVisibility(IBasePdfSkemaFeltVisibility baseSkemaFeltVisibility)
      {
         if (baseSkemaFeltVisibility == null)
         {
            throw new ArgumentNullException("baseSkemaFeltVisibility");
         }
         _baseSkemaFeltVisibility = baseSkemaFeltVisibility;
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         return _baseSkemaFeltVisibility.IsSkemaVisible(skema);
      }

      public bool IsFeltVisible(IFelt felt)
      {
         if (!_baseSkemaFeltVisibility.IsFeltVisible(felt))
         {
            return false;
         }
         // A field whose Rettet is null or blank is excluded even when its note marks it as
         // locked.
         return felt.Note == Const.FeltLockedNoteText && !String.IsNullOrWhiteSpace(felt.Rettet);
      }
   }
}
