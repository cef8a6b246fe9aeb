using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// One specification line of the service deduction; it has no SKAT id field.
    /// </summary>
    internal class Servicefradrag : Skema
    {
        public string ServicefradragNummer { get; set; }

        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }
    }
}
