using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// The accounts of one business (fields 602-677); it has no SKAT id field.
    /// </summary>
    internal class Virksomhed : Skema
    {
        public string SeNummer { get; set; }

        public override Felt GetSkatIdFeltOrNull()
        {
            return null;
        }

        /// <summary>
        /// The default choice first; the business rules of the resolver then have the last say.
        /// </summary>
        public override void ApplyIndberet()
        {
            base.ApplyIndberet();
            new VirksomhedFeltDependencyResolver().ResolveDependentFeltProperties(Felter.ToDictionary(x => x.FeltNummer));
        }
    }
}
