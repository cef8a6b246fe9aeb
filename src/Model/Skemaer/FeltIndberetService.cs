using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// The report rules a skema applies to its fields, keyed by FeltNummer. Missing fields are
    /// skipped.
    /// </summary>
    internal class FeltIndberetService : IFeltIndberetService
    {
        private IDictionary<string, Felt> _felter = new Dictionary<string, Felt>();

        public void WorkingWith(IDictionary<string, Felt> felter)
        {
            _felter = felter ?? throw new ArgumentNullException(nameof(felter));
        }

        public Felt FindFeltByIdOrNull(string id)
        {
            return id != null && _felter.TryGetValue(id, out var felt) ? felt : null;
        }

        public void SetHardcodeIndberettet(string feltNummer)
        {
            var felt = FindFeltByIdOrNull(feltNummer);
            if (felt == null) return;
            felt.Indberet = true;
            felt.IndberetLocked = true;
            felt.AppendState(FeltEnum.ForcedIndberet);
        }

        /// <summary>
        /// The main field is a helper of the data file: it is never reported nor shown.
        /// </summary>
        public void SetEditInDataXmlAndHideMainFelt(string mainFelt, string laasCheck, params string[] dependentFeltIds)
        {
            SetEditInDataXmlAndShowMainFelt(mainFelt, laasCheck, dependentFeltIds);
            var felt = FindFeltByIdOrNull(mainFelt);
            if (felt == null) return;
            felt.Indberet = false;
            felt.IndberetLocked = true;
            felt.AppendState(FeltEnum.IndberetIgnore);
        }

        /// <summary>
        /// When the main field holds laasCheck, the dependent fields are locked as not relevant.
        /// </summary>
        public void SetEditInDataXmlAndShowMainFelt(string mainFelt, string laasCheck, params string[] dependentFeltIds)
        {
            FeltRules.DoInvalidateDataForDependentFelter(mainFelt, laasCheck, dependentFeltIds, FindFeltByIdOrNull);
        }

        public void SetIkkeRelevant()
        {
            foreach (var felt in _felter.Values.Where(x => !x.IndberetLocked && FeltRules.IsEmpty(x)))
            {
                felt.Indberet = false;
                felt.IndberetLocked = true;
                felt.Note = Const.StrIkkeRelevant;
            }
        }

        public int CountFelterToIndberet()
        {
            return _felter.Values.Count(x => x.Indberet && !string.IsNullOrWhiteSpace(x.Rettet) && !Const.EmptyRettetXmlValues.Contains(x.Rettet));
        }

        public bool NogetAtIndberette() => CountFelterToIndberet() > 0;

        /// <summary>
        /// The default choice: an unlocked field is reported when it has a value SKAT takes
        /// electronically and no other field invalidates it.
        /// </summary>
        public void ApplyIndberet()
        {
            foreach (var felt in _felter.Values.Where(x => !x.IndberetLocked && !x.Laast))
            {
                felt.Indberet = felt.InSaProWebservice && !felt.State.HasFlag(FeltEnum.InvalidatedByFeltRelation) && !string.IsNullOrWhiteSpace(felt.Rettet);
            }
        }
    }
}
