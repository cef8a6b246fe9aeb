/*
 * Swaps an XML document's root element between two spellings: PersonSelvangivelseOpret_I and the
 * same name with a Type suffix. The document is handled as an array of lines. IsSerializeableType
 * reports which spelling the closing tag on the last line uses, and SwitchXmlType rewrites the
 * opening and closing root lines to the other spelling with its namespace declarations. Both
 * methods expect the trimmed last line to close one of these two roots and throw
 * InvalidOperationException otherwise.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class PersonXmlConverter : IPersonXmlConverter
    {
        public const string FullPersonTypeName = "PersonSelvangivelseOpret_IType";
        /// <summary>
        /// Everything before the first "Type", which is the root name without its suffix.
        /// </summary>
        private static readonly string PersonTypeNamePrefix = FullPersonTypeName.Substring(0, FullPersonTypeName.IndexOf("Type", StringComparison.Ordinal));
        private const string TypeSuffix = "Type";

        public bool IsSerializeableType(string[] lines)
        {
            var theLast = lines[lines.Length-1].Trim(); // My File end with space chars but their harness yields without last space char so I only examine ConvertedXml.Split.Last()
            if(!theLast.StartsWith("</"+PersonTypeNamePrefix)) throw new InvalidOperationException("this hack is very specific targeting xml content starting with [" + PersonTypeNamePrefix + "]");

            // The prefix check above also accepts the suffixed tag, so this second check is what
            // tells the two apart.
            return theLast.StartsWith("</"+PersonTypeNamePrefix+TypeSuffix);
        }

        public string[] SwitchXmlType(string[] lines)
        {
            var theLast = lines[lines.Length-1].Trim();
            if(!theLast.StartsWith("</"+PersonTypeNamePrefix)) throw new InvalidOperationException("this hack is very specific targeting xml content starting with [" + PersonTypeNamePrefix + "]");
            
            bool matchingType = theLast.StartsWith("</" + PersonTypeNamePrefix + TypeSuffix);
            // Without the suffix, the search string is also a prefix of the suffixed tag, so the
            // first line that opens either spelling is taken.
            var startsWith = matchingType ? "<" + PersonTypeNamePrefix + TypeSuffix : "<" + PersonTypeNamePrefix;

            int idx = 0;
            bool foundFirstLine = false;
            foreach (var line in lines)
            {
                if (line.Trim().StartsWith(startsWith))
                {
                    foundFirstLine = true;
                    break;
                }
                idx++;
            }

            if(!foundFirstLine) throw new InvalidOperationException("Did not find matching start tag in xml [" + startsWith + "]");

            var newFirstLine = matchingType ? "<" + PersonTypeNamePrefix + " xmlns=\"urn:oio:skat:selvangivelse:ws:1.0.0\">" : "<" + PersonTypeNamePrefix + "Type xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
            var newLastLine = matchingType ?  "</" + PersonTypeNamePrefix +">" : "</" + PersonTypeNamePrefix + "Type>";

            // The array passed in is changed in place and the same array is returned; lines
            // between the two root tags are left untouched.
            lines[idx] = newFirstLine;    
            lines[lines.Length-1] = newLastLine;

            return lines;
        }
    }
}
