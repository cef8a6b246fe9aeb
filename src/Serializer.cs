/*
 * Static pass-throughs to one shared SimpleXmlSerializer and one shared SimpleXmlDeserializer,
 * used for every XML serialization and deserialization call in this class.
 */
namespace Dk.Zentevia.Tax.SAPro {
    using Common.Xml;

  internal class Serializer
  {
    private static readonly SimpleXmlSerializer SimpleXmlSerializer = new SimpleXmlSerializer();
    private static readonly SimpleXmlDeserializer Deserializer = new SimpleXmlDeserializer();


    public static T DeserializeFromXml<T>(string text)
    {
      return Deserializer.DeserializeFromXml<T>(text);
    }

    public static string SerializeToXml(object o)
    {
      return SimpleXmlSerializer.SerializeAsXml(o);
    }
  }
}
