/*
 * Declares lookup of a layout XML element from a SAPro id string.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ILayoutXmlData
    {
        XElement SkemaByIdOrNull(string saProId);
    }
}
