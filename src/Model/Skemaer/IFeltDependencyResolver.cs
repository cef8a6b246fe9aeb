/*
 * Declares resolution of dependent properties across Felt objects held in a dictionary keyed by
 * string.
 */
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface IFeltDependencyResolver
    {
        void ResolveDependentFeltProperties(IDictionary<string, Felt> felts);
    }
}
