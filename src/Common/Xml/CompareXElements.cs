/*
 * Parses both texts as elements and compares them node by node; text that does not parse throws.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.Common.Xml
{
    public static class CompareXElements
    {
        public static bool DeepEquals(string left, string right) => XNode.DeepEquals(XElement.Parse(left), XElement.Parse(right));
    }
}
