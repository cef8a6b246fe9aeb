/*
 * Turns XML text into a T with XmlSerializer, creating a new serializer on each call; XML whose
 * root does not match T throws an InvalidOperationException.
 */
using System.IO;
using System.Xml.Serialization;

namespace Dk.Zentevia.Tax.Common.Xml
{
    public interface ISimpleXmlDeserializer
    {
        T DeserializeFromXml<T>(string xml);
    }

    public class SimpleXmlDeserializer : ISimpleXmlDeserializer
    {
        public T DeserializeFromXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T) new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
