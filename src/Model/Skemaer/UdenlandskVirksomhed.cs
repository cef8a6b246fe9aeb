/*
 * A form with no Skat id field, whose ApplyIndberet runs an empty pre-step and then defers to the
 * base reporting logic unchanged.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class UdenlandskVirksomhed : Skema
    {
        public string UdenlandskVirksomhedNummer { get; set; }

        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }

        public override void ApplyIndberet()
        {
            BeforeApplyIndberet();
            base.ApplyIndberet();
        }

        private void BeforeApplyIndberet()
        {
        }
    }
}
