/*
 * Builds Felt objects for one skema, using a callback that returns the single tax element for a
 * key.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IFeltBuilder
    {
        IEnumerable<Felter.Felt> Build(IXSkema skema, System.Func<string, XElement> singleTaxElementByKeyFunc);
    }

}
