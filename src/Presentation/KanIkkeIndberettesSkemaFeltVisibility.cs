/*
 * Lists fields that cannot be reported by wrapping the base PDF filter. A field must pass the base
 * rule, must not be in the SAPro web service, and must have a non-blank Rettet value. Forms follow
 * the base rule unchanged.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class KanIkkeIndberettesSkemaFeltVisibility : IKanIkkeIndberettesSkemaFeltVisibility
   {
      /// <summary>
      /// Typed as ISkemaFeltVisibility, so only the two visibility methods are reached through it.
      /// </summary>
      private readonly ISkemaFeltVisibility _baseSkemaFeltVisibility;

      public KanIkkeIndberettesSkemaFeltVisibility(IBasePdfSkemaFeltVisibility baseSkemaFeltVisibility)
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
         if (felt.InSaProWebservice)
         {
            return false;
         }
         // Rettet must be non-blank, so a field outside the web service with no Rettet value is
         // not listed.
         return !String.IsNullOrWhiteSpace(felt.Rettet);
      }
   }
}
