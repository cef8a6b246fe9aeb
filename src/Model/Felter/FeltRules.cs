using System;
using System.Collections.Generic;
using System.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    /// <summary>
    /// Report rules shared by the skemaer; an empty value is one of Const.EmptyRettetValues.
    /// </summary>
    internal static class FeltRules
    {
        internal static bool IsEmpty(Felt felt) => Const.EmptyRettetValues.Contains(felt.Rettet ?? "");

        /// <summary>
        /// When the main field holds value, the dependent fields are invalidated: not reported,
        /// locked and marked "Ikke relevant". Missing fields are skipped.
        /// </summary>
        internal static void DoInvalidateDataForDependentFelter(string mainFeltNr, string value, string[] dependentFeltNrs, Func<string, Felt> lookup)
        {
            var mainFelt = lookup(mainFeltNr);
            if (mainFelt == null || (mainFelt.Rettet ?? "") != value) return;
            foreach (var felt in dependentFeltNrs.Select(lookup).Where(x => x != null))
            {
                felt.AppendState(FeltEnum.InvalidatedByFeltRelation);
                felt.Indberet = false;
                felt.IndberetLocked = true;
                felt.Note = Const.StrIkkeRelevant;
            }
        }

        /// <summary>
        /// Empty fields not already locked are locked as "Ikke relevant" and not reported.
        /// </summary>
        internal static void SetIkkeRelevant(ICollection<Felt> felter)
        {
            foreach (var felt in felter.Where(x => !x.Laast && IsEmpty(x)))
            {
                felt.Indberet = false;
                felt.Laast = true;
                felt.Note = Const.StrIkkeRelevant;
            }
        }

        internal static void ApplyIndberetAfterLaastResolved(ICollection<Felt> felter)
        {
            foreach (var felt in felter.Where(x => x.Laast))
            {
                felt.Indberet = false;
            }
        }
    }
}
