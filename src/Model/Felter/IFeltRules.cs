/*
 * Declares a single operation that applies rules across a sequence of Felt objects.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface IFeltRules
    {
        void ApplyRules(IEnumerable<Felt> felter);
    }
}
