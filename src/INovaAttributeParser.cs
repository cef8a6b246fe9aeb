/*
 * Turns one attribute element into a sequence of XElements.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface INovaAttributeParser
    {
        IEnumerable<XElement> Convert(XElement attributeElement);
    }
}
