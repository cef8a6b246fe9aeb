/*
 * Lists fields that could be reported but are deselected, by wrapping the base PDF filter. A field
 * must pass the base rule, be open for editing, not be marked for reporting, and have a non-blank
 * Rettet value. Forms follow the base rule unchanged.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using Model;
   using Model.Felter;
   using Model.Skemaer;

   internal class KanIndberettesFravalgtSkemaFeltVisibility : IKanIndberettesFravalgtSkemaFeltVisibility
   {
      private readonly IBasePdfSkemaFeltVisibility _baseSkemaFeltVisibility;

      public KanIndberettesFravalgtSkemaFeltVisibility(IBasePdfSkemaFeltVisibility baseSkemaFeltVisibility)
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
         // For example, an open field with Indberet false and Rettet "x" shows, while the same
         // field with Rettet " " does not.
         return felt.IsOpenForEditing && (!felt.Indberet && !String.IsNullOrWhiteSpace(felt.Rettet));
      }
   }
}
