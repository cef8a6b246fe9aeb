/*
 * A form with no Skat id field, whose ApplyIndberet runs an empty pre-step and then the base
 * reporting logic unchanged.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    class UdenlandskIndkomstFradrag : Skema
    {
        public string UdenlandskIndkomstFradragNummer { get; set; }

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
