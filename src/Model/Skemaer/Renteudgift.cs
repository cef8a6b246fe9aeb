/*
 * Handles an interest-expense form with no tax-ID field. Four counters each read field 485type and
 * return 1 when it matches their code ("1" to "4") and NogetAtIndberette() holds, or 0 otherwise,
 * so callers can add them up across forms. ApplyIndberet first applies SetIkkeRelevant, then marks
 * 485type as locked info and checks every other unlocked field, before handing over to the base
 * step.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    class Renteudgift : Skema
    {
        #region Properties
        public string RenteudgiftNummer { get; set; }
        public override string NovaId => FindFeltByIdOrNull("RenteudgiftUidNova")?.Rettet ?? "";
        /// <summary>
        /// Returns 0 when 485type is missing, holds another code, or NogetAtIndberette() is false.
        /// The other three counters follow the same pattern for codes "2", "3" and "4".
        /// </summary>
        public int CountStudielaan()
        {
            var total = 0;
            var type = FindFeltByIdOrNull("485type");
            if (type != null
                && type.Rettet == "1"
                && NogetAtIndberette())
            {
                total++;
            }
            return total;
        }
        public int CountStiftelseProvision()
        {
            var total = 0;
            var type = FindFeltByIdOrNull("485type");
            if (type != null 
                && type.Rettet == "2"
                && NogetAtIndberette())
            {
                total++;
            }
            return total;
        }
        public int CountLaanMedToEjere()
        {
            var total = 0;
            var type = FindFeltByIdOrNull("485type");
            if (type != null
                && type.Rettet == "3"
                && NogetAtIndberette())
            {
                total++;
            }
            return total;
        }
        public int CountGaeldTilPrivate()
        {
            var total = 0;
            var type = FindFeltByIdOrNull("485type");
            if (type != null
                && type.Rettet == "4"
                && NogetAtIndberette())
            {
                total++;
            }
            return total;
        }
        #endregion Properties
        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }
        public override void ApplyIndberet()
        {
            SetIkkeRelevant();
            foreach (var felt in Felter)
            {
                // 485type is noted as info and locked, so it is never switched on here.
                if (new[] { "485type" }.Contains(felt.FeltNummer))
                {
                    felt.Note = "Info";
                    felt.IndberetLocked = true;
                }
                else if (!felt.IndberetLocked)
                {
                    // Locked fields keep whatever Indberet value they already had.
                    felt.Indberet = true;
                }
            }
            base.ApplyIndberet();
        }
    }
}
