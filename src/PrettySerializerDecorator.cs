/*
 * Reformats the XML from a wrapped serializer by parsing it into an XDocument and writing it back
 * with XDocument's default layout.
 */
using System;
using Dk.Zentevia.Tax.Common.Xml;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    class PrettySerializerDecorator : ISimpleXmlSerializer
    {
        readonly ISimpleXmlSerializer _decoratee;

        public PrettySerializerDecorator(ISimpleXmlSerializer decoratee)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
        }

        public string SerializeAsXml(object xmlSerializable)
        {
            var xml = _decoratee.SerializeAsXml(xmlSerializable);
            // Parse throws if the wrapped serializer returns text that is not well-formed XML.
            var xdoc = XDocument.Parse(xml);
            // ToString indents the elements and leaves out any XML declaration.
            return xdoc.ToString();
        }
    }
}
