/*
 * Lists fields that can be reported and are selected, by wrapping the base PDF filter. A field
 * must pass the base rule, be open for editing, be marked for reporting, and have a non-blank
 * Rettet value. Forms follow the base rule unchanged.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class KanIndberettesTilvalgtSkemaFeltVisibility : IKanIndberettesTilvalgtSkemaFeltVisibility
   {
      private readonly IBasePdfSkemaFeltVisibility _baseSkemaFeltVisibility;

      public KanIndberettesTilvalgtSkemaFeltVisibility(IBasePdfSkemaFeltVisibility baseSkemaFeltVisibility)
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
         // Differs from the deselected filter only in requiring Indberet to be true. An open field
         // with a Rettet value that passes the base rule therefore appears in exactly one of the
         // two lists.
         return felt.IsOpenForEditing && felt.Indberet && !String.IsNullOrWhiteSpace(felt.Rettet);
      }
   }
}
