/*
 * Read-only views over an XML document built from SkemaGruppe, Skema and Felt elements.
 * XDataFactory parses the text once. Each collection property builds fresh wrappers lazily on
 * every enumeration, using Descendants so that matches at any depth are found. Field values come
 * back as element text: an empty string for a missing optional element, and an
 * InvalidOperationException for a missing Id, NovaId or Skema name attribute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class XDataFactory : IXDataFactory
    {
        public IXData CreateXData(string xml)
        {
            // XDocument.Parse throws XmlException on malformed text, so invalid XML never produces
            // an XData.
            return new XData(XDocument.Parse(xml));
        }
    }
    internal class XData : IXData
    {
        private readonly XDocument _doc;

        public XData(XDocument doc)
        {
            _doc = doc ?? throw new System.ArgumentNullException("doc");
        }

        /// <summary>
        /// An XDocument passed in without a root fails only here, when a property is first read.
        /// </summary>
        private XElement XElement => _doc.Root ?? throw new System.InvalidOperationException("no root  element? Root");

        /// <summary>
        /// Nothing is cached; each enumeration queries the document again and creates new wrappers.
        /// </summary>
        public IEnumerable<IXSkemaGruppe> SkemaGrupper => XElement.Descendants("SkemaGruppe").Select(x => new XSkemaGruppe(x));
    }

    internal class XSkemaGruppe : IXSkemaGruppe
    {
        private readonly XElement _xElement;

        public XSkemaGruppe(XElement xElement)
        {
            _xElement = xElement ?? throw new System.ArgumentNullException("xElement");
        }

        /// <summary>
        /// Descendants also looks inside nested groups, so a Skema in a nested group is yielded by
        /// every enclosing group.
        /// </summary>
        public IEnumerable<IXSkema> Skemaer => _xElement.Descendants("Skema").Select(x => new XSkema(x));
    }

    internal class XFelt : IXFelt
    {
        private readonly XElement _xFelt;

        public XFelt(XElement xFelt)
        {
            _xFelt = xFelt ?? throw new System.ArgumentNullException("xFelt");
        }

        internal string NoSAProReporting
        {
            get { return _xFelt.Element("NoSAProReporting")?.Value ?? ""; }
        }

        /// <summary>
        /// An Id may be a comma-separated list, and then only the part after the last comma is
        /// returned, so "10,20,30" gives "30".
        /// </summary>
        public string Id
        {
            get
            {
                var raw = GetIdRawString();
                if (raw.IndexOf(',') == -1) return raw; // yes this can happen... just a check for a specific case because I ran into an exception
                return ResolveLastIdFromId(raw);
            }
        }
        private string GetIdRawString()
        {
            var rawIdValue = _xFelt.Element("Id")?.Value;
            if (rawIdValue == null)
                throw new System.InvalidOperationException("Felt without Id found " + _xFelt.ToString(SaveOptions.DisableFormatting));
            return rawIdValue;
        }


        private static string ResolveLastIdFromId(string id)
        {
            var lastIndexOf = id.LastIndexOf(",", System.StringComparison.Ordinal);
            if (lastIndexOf == -1) // Should never happen
                return "";
            return id.Substring(lastIndexOf+1);
        }

        public string FeltNr
        {
            get { return _xFelt.Element("FeltNr")?.Value ?? ""; }
        }

        public string Rubrik
        {
            get { return _xFelt.Element("Rubrik")?.Value ?? ""; }
        }

        public string OIOType
        {
            get { return _xFelt.Element("OIOType")?.Value ?? ""; }
        }

        public string OIONavn
        {
            get { return _xFelt.Element("OIONavn")?.Value ?? ""; }
        }

        public string NovaId
        {
            get
            {
                var novaId = _xFelt.Element("NovaId")?.Value;
                if (novaId == null)
                    throw new System.InvalidOperationException("Felt without NovaId found " + _xFelt.ToString(SaveOptions.DisableFormatting));
                return novaId;
            }
        }

        public string R75Id
        {
            get { return _xFelt.Element("R75Id")?.Value ?? ""; }
        }

        public string Show
        {
            get { return _xFelt.Element("Show")?.Value ?? ""; }
        }

        public string Tekst
        {
            get { return _xFelt.Element("Tekst")?.Value ?? ""; }
        }

        public bool SAProReporting
        {
            // Reporting is on unless NoSAProReporting is exactly "1"; a missing element reads as
            // "" and so counts as reporting.
            get { return NoSAProReporting != "1"; }
        }

        public Felter.OioTypeEnum AsOioTypeEnum()
        {
            Felter.OioTypeEnum enumRes;
            // Enum.TryParse is case-sensitive here and also accepts numeric text; an empty or
            // unrecognised OIOType gives Unknown.
            return !System.Enum.TryParse(OIOType, out enumRes) ? Felter.OioTypeEnum.Unknown : enumRes;
        }

        public Felter.FeltEnum AsVisibilityEnum()
        {
            // Each ;-separated token of Show is trimmed, parsed and OR-ed into one flag value, so
            // "X; Y" gives X|Y and any unknown token adds Unknown. An empty Show splits into one
            // empty token, so Aggregate always has input and yields Unknown.
            return Show.Split(';')
                .Select(x =>
                {
                    Felter.FeltEnum res;
                    return System.Enum.TryParse(x.Trim(), out res) ? res : Felter.FeltEnum.Unknown;
                })
                .ToArray()
                .Aggregate((x, y) => x | y);
        }

        public override string ToString()
        {
            return _xFelt?.ToString() ?? "";
        }
    }

    internal class XSkema : IXSkema
    {
        private readonly XElement _skema;
        public XSkema(XElement skemaOrSkemaGruppe)
        {
            _skema = skemaOrSkemaGruppe ?? throw new System.ArgumentNullException("skemaOrSkemaGruppe");
        }
        public string Name
        {
            get
            {
                var name = _skema.Attribute("name")?.Value;
                if (name == null)
                    throw new System.InvalidOperationException("Skema without name attribute found " + _skema.ToString(SaveOptions.DisableFormatting));
                return name;
            }
        }

        public IEnumerable<IXFelt> Felter => _skema
            .Descendants("Felt")
            .Select(xElement => new XFelt(new XElement(xElement)));
        
    }
}
