using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// One specification line of the maintenance payments; it has no SKAT id field.
    /// </summary>
    internal class Underholdsbidrag : Skema
    {
        public string UnderholdsbidragsNummer { get; set; }

        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }
    }
}
