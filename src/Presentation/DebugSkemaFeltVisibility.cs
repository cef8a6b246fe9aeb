/*
 * Filters fields for a debug view using selections taken once from the view state: the chosen OIO
 * types, flag selections grouped into or, and, and not masks, and a free search text. Because
 * these are copied at construction, a changed view state needs a new instance. Every form is
 * shown, and only fields are filtered.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
   using System;
   using System.Linq;
   using Model.Felter;
   using Model.Skemaer;

   internal class DebugSkemaFeltVisibility : ISkemaFeltVisibility
   {
      private readonly FeltEnum _andsEnum;
      private readonly FeltEnum _notsEnum;
      private readonly OioTypeEnum[] _oioTypes;
      private readonly FeltEnum _orsEnum;
      private readonly string _searchText;

      public DebugSkemaFeltVisibility(IViewState viewState)
      {
         // Keeps only the types whose value is true. An empty result means no type filter is
         // applied.
         _oioTypes = viewState.OioTypeEnums.Where(x => x.Value).Select(x => x.Key).ToArray();

         var selections = viewState.FeltEnumSelections.Where(x => x.IsSelected).ToList();

         var ors = selections.Where(x => x.AndOrNotEnum == AndOrNotEnum.Or).Select(x => x.FeltEnum).ToArray();
         var ands = selections.Where(x => x.AndOrNotEnum == AndOrNotEnum.And).Select(x => x.FeltEnum).ToArray();
         var nots = selections.Where(x => x.AndOrNotEnum == AndOrNotEnum.Not).Select(x => x.FeltEnum).ToArray();

         // Each group's flags are ORed into one mask, and an empty group gives 0, which means no
         // condition. For example, And selections A and B give A|B, so a field must carry both.
         _orsEnum = ors.Any() ? ors.Aggregate((x, y) => x | y) : 0;
         _andsEnum = ands.Any() ? ands.Aggregate((x, y) => x | y) : 0;
         _notsEnum = nots.Any() ? nots.Aggregate((x, y) => x | y) : 0;

         // A null search text becomes empty, which lets every field pass the text step.
         _searchText = viewState.SearchText ?? "";
      }

      public bool IsSkemaVisible(ISkema skema)
      {
         return true;
      }

      public bool IsFeltVisible(IFelt felt)
      {
         if (_oioTypes.Any() && !_oioTypes.Contains(felt.OioType)) return false;

         var state = felt.State;

         // An or mask needs at least one of its flags on the field, an and mask needs all of them,
         // and a not mask needs none.
         if (_orsEnum != 0)
            if ((state & _orsEnum) == 0) return false;

         if (_andsEnum != 0)
            if ((state & _andsEnum) != _andsEnum) return false;

         if (_notsEnum != 0)
            if ((state & _notsEnum) != 0) return false;

         if (String.IsNullOrWhiteSpace(_searchText)) return true;

         return ContainsText(felt, _searchText.Trim());
      }

      internal static bool ContainsText(IFelt felt, string searchText)
      {
         // Text that starts with a quote is one phrase, with quotes trimmed from both ends.
         // Otherwise the text is split on whitespace and every word must occur in one of the
         // field's texts. For example, `a b` matches a field with "a" in Tekst and "b" in Note.
         if (searchText.StartsWith("\""))
         {
            return CheckContainsSingleSearchText(felt, searchText.Trim('"'));
         }
         return searchText.Split().All(x => CheckContainsSingleSearchText(felt, x));
      }

      internal static bool DoesContainText(string feltText, string text)
      {
         // The comparison is case-sensitive, and a null field text is treated as empty.
         return (feltText ?? "").Contains(text);
      }

      internal static bool CheckContainsSingleSearchText(IFelt felt, string text)
      {
         // Checks five texts in turn and returns on the first hit.
         if (DoesContainText(felt.VisibleFeltNummer, text)) return true;

         if (DoesContainText(felt.RubrikNummer, text)) return true;

         if (DoesContainText(felt.Rettet, text)) return true;

         if (DoesContainText(felt.Tekst, text)) return true;

         if (DoesContainText(felt.Note, text)) return true;

         return false;
      }
   }
}
