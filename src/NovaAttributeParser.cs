/*
 * Turns a Nova ATTRIBUTE element into one or more virtual FIELD elements named after the
 * attribute. A plain value becomes a single field. A value wrapped as [( ... ),( ... )] is split
 * into rows, and each row is parsed as quoted comma-separated text. Rows whose first cell is 404E
 * are split in two, and each cell that is not Nothing becomes its own field.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using log4net;
    using Microsoft.VisualBasic.FileIO;

    class NovaAttributeParser : INovaAttributeParser
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IEnumerable<XElement> Convert(XElement attributeElement)
        {
            return VirtualFieldsFromAttributeElement(attributeElement);
        }

        /// <summary>
        /// The writer is flushed but not disposed, since disposing it would close the MemoryStream.
        /// The position is rewound so a reader starts at the first line, and the caller owns and
        /// disposes the stream.
        /// </summary>
        internal static Stream ToStream(IEnumerable<string> data)
        {
            var ms = new MemoryStream();
            var writer = new StreamWriter(ms);
            foreach (var x in data)
            {
                writer.WriteLine(x);
            }

            writer.Flush();
            ms.Position = 0;
            return ms;
        }

        internal static XElement AsXVirtualField(string name, string value)
        {
            return new XElement(Const.NovaTagField,
                new XAttribute(Const.XmlAttributName, name),
                new XAttribute(Const.XmlAttributValue, value));
        }

        internal static IEnumerable<XElement> AsFields(string attributeName, IEnumerable<string> fields)
        {
            // Materialised once because the sequence is read twice, by Last and by the loop; an
            // empty input throws from Last.
            var f = fields as string[] ?? fields.ToArray();
            var novaFieldName = f.Last();
            var columnNumber = 0;
            foreach (var xmlFieldValue in f)
            {
                // Columns are numbered from 1, and the counter still advances for skipped Nothing
                // cells, so later columns keep their positions.
                columnNumber++;
                if (xmlFieldValue == "Nothing")
                {
                    continue;
                }

                // A cell like <<abc>> loses all surrounding angle brackets and becomes abc; any
                // other cell is only whitespace-trimmed.
                var xmlFieldValueText = (xmlFieldValue.StartsWith("<<") && xmlFieldValue.EndsWith(">>"))
                    ? xmlFieldValue.Trim('<', '>')
                    : xmlFieldValue.Trim();
                var element = AsXVirtualField(
                    $"{attributeName}.{novaFieldName}:{columnNumber}",
                    xmlFieldValueText);
                yield return element;
            }
        }

        internal static IEnumerable<XElement> VirtualFieldsFromAttributeElement(XElement attributeElement)
        {
            const string eMsg = "ATTRIBUTE without value found.";
            // Because this is an iterator, these checks throw only when the result is first
            // enumerated, not when Convert is called.
            var attributeValue = attributeElement.Attribute(Const.XmlAttributValue)?.Value ?? throw new System.InvalidOperationException(eMsg);
            var attributeName = Const.AttrFieldIdentifier + (attributeElement.Attribute(Const.XmlAttributName)?.Value ??
                                                              throw new System.InvalidOperationException($"unnamed attribute: {attributeElement}"));
            // Example: [(a, b, X),(c, d, Y)] trims to a, b, X),(c, d, Y and splits into the lines
            // a, b, X and c, d, Y, which parse into two rows. With attribute name N, the first row
            // yields Attr:N.X:1 = a, Attr:N.X:2 = b and Attr:N.X:3 = X.
            var isFormattedForExcel = attributeValue.StartsWith("[(") && attributeValue.EndsWith(")]");
            if (isFormattedForExcel)
            {
                var fs = attributeValue.TrimStart('[', '(', ' ').TrimEnd(']', ')', ' ');
                var parsedFields = new List<string[]>();
                using (var s = ToStream(
                    fs.Split(new[] { "),(" }, System.StringSplitOptions.RemoveEmptyEntries)
                       .Select(x => x.TrimStart('(').Trim())))
                    using (var parser = new TextFieldParser(s))
                    {
                        parser.Delimiters = new[] { "," };
                        parser.HasFieldsEnclosedInQuotes = true;
                        parser.TrimWhiteSpace = true;
                        while (!parser.EndOfData)
                        {
                            parsedFields.Add(parser.ReadFields());
                        }
                    }
                foreach (var separateFields in parsedFields.SelectMany(ExpandFieldsIfNeeded).ToArray())
                {
                    foreach (var element in AsFields(attributeName, separateFields).ToArray())
                    {
                        yield return element;
                    }
                }
            }

            else
            {
                var attrElement = AsXVirtualField(attributeName, attributeValue);
                yield return attrElement;
            }
        }

        internal static IEnumerable<string[]> ExpandFieldsIfNeeded(string[] fields)
        {
            // Only a row whose first cell is exactly this text is split; any other row passes
            // through unchanged.
            const string ConvertFlag = "404E";
            if (fields[0] != ConvertFlag)
            {
                // this is not a 404E field.. passing
                yield return fields;
                yield break;
            }
            var novaNameIdx = fields.Length - 1;
            var fieldNameTuple = fields.Last().Split('.');
            if (fieldNameTuple.Length != 2)
            {
                Log.Error($"FIELD had value {ConvertFlag}, but did not contain a '.' in the name. Unable to expand the field values");
                yield return fields;
                yield break;
            }

            // The value comes from the second cell. Both it and the name must contain exactly one
            // dot; otherwise the error is logged and the row is kept whole.
            var fieldValueTuple = fields[1].Split('.');
            if (fieldValueTuple.Length != 2)
            {
                Log.Error($"FIELD had value {ConvertFlag}, but did not contain a '.' in the value field. Unable to expand the field values");
                yield return fields;
                yield break;
            }

            // fixing fields now
            var idx = 0;
            // Each pass copies the row and puts one half of each dotted pair in place, so the row
            // 404E, 1.2, A.B becomes 404E, 1, A and 404E, 2, B. Separate copies keep the two
            // results from sharing one array.
            foreach (var result in new[] { fields.ToArray(), fields.ToArray() })
            {
                result[novaNameIdx] = fieldNameTuple[idx];
                result[1] = fieldValueTuple[idx];
                yield return result;
                idx++;
            }
        }
    }
}
