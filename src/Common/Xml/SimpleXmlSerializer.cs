using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Dk.Zentevia.Tax.Common.Xml
{
    public interface ISimpleXmlSerializer
    {
        string SerializeAsXml(object xmlSerializable);
    }

    public class SimpleXmlSerializer : ISimpleXmlSerializer
    {
        public string SerializeAsXml(object xmlSerializable)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(xmlSerializable.GetType()).Serialize(writer, xmlSerializable);
                return writer.ToString();
            }
        }
    }

    public static class SimpleXmlSerializerExtensions
    {
        /// <summary>
        /// The XML with a utf-8 declaration in place of the utf-16 one a string writer gives, so the
        /// text is right once written to a UTF-8 file and loaded again from it.
        /// </summary>
        public static string SerializeAsXmlAssumingBom(this ISimpleXmlSerializer serializer, object xmlSerializable)
        {
            var document = XDocument.Parse(serializer.SerializeAsXml(xmlSerializable));
            return new XDeclaration("1.0", "utf-8", null) + Environment.NewLine + document;
        }
    }
}
