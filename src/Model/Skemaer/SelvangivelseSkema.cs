using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// One skema of the group "Danske indkomster og fradrag"; it has no SKAT id field.
    /// </summary>
    internal class SelvangivelseSkema : Skema
    {
        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }
    }
}
