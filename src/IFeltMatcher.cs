/*
 * Contract that takes a Skema with its XElement and yields FeltWithXElement pairs, matched by
 * field number per its name.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;


namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IFeltMatcher
    {
        IEnumerable<FeltWithXElement> MatchingElementsByFeltNummer(Skema skema, XElement xSkema);
    }
}
