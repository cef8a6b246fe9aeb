/*
 * Read access to a taxpayer XML document, its skema elements, and a single skema looked up by id.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ITaxPayerData
    {
        XElement SkemaByIdOrNull(string saProId);
        XDocument TaxPayerXDocument { get; }
        IEnumerable<XElement> Skemaer { get; }
    }
}
