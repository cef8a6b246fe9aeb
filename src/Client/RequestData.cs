/*
 * Carries a person's selvangivelse create request together with four values taken from it: CPR,
 * year, and the developer and company SE numbers. FromTaxPayerUiData builds the request from UI
 * data through the selvangivelse factory and copies the values from its properties. The FromXml
 * overloads read the same values from request XML with LINQ to XML and deserialize the whole text
 * into the request object. The two overloads differ only in the deserializer: one takes an
 * injected instance, the other uses the static Serializer.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class RequestData : IRequestData
    {
        private string _cpr;
        private string _aar;
        private string _udviklerSeNummerIdentifikator;
        private string _virksomhedSeNummerIdentifikator;
        private PersonSelvangivelseOpret_IType _request;

        /// <summary>
        /// The cvrSe value goes to the factory, and the returned request is expected to have
        /// Angiver and Indberetter set, since both are read without null checks.
        /// </summary>
        internal static RequestData FromTaxPayerUiData(ISelvangivelseFactory factory, string cvrSe)
        {
            PersonSelvangivelseOpret_IType requestFromUi = factory.CreatePersonSelvangivelseOpretIType(cvrSe);

            return new RequestData()
            {
                _aar = requestFromUi.AarIdentifikator,
                _cpr = requestFromUi.Angiver.PersonCivilRegistrationIdentifier,
                _udviklerSeNummerIdentifikator = requestFromUi.Indberetter.UdviklerSENummerIdentifikator,
                _virksomhedSeNummerIdentifikator = requestFromUi.Indberetter.VirksomhedSENummerIdentifikator,
                _request = requestFromUi,
            };
        }

        internal static RequestData FromXml(string xmlData, ISimpleXmlDeserializer deserializer)
        {
            var returnValue = new RequestData();

            var document = XDocument.Parse(xmlData);
            var ns = "urn:oio:skat:selvangivelse:1.0.0";
            var wsns = "urn:oio:skat:selvangivelse:ws:1.0.0";

            // The "{namespace}local" strings are XName's expanded-name form, which converts
            // implicitly when passed to Descendants and Element.
            var tagAngiver = "{" + wsns + "}Angiver";
            var tagPersonCivilRegistrationIdentifier = "{http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/}PersonCivilRegistrationIdentifier";
            var tagAarIdentifikator = "{http://rep.oio.dk/oib/dato.tid.maal/xml.schema/}AarIdentifikator";
            var tagVirksomhedSENummerIdentifikator = "{http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/}VirksomhedSENummerIdentifikator";
            var tagUdviklerSENummerIdentifikator = "{" + ns + "}UdviklerSENummerIdentifikator";

            var indberetter = "{" + wsns + "}Indberetter";

            // Single throws InvalidOperationException unless exactly one Angiver element appears
            // anywhere in the document. The CPR child is optional and becomes null when absent.
            var angiverElement = document.Descendants(tagAngiver).Single();
            returnValue._cpr = angiverElement.Element(tagPersonCivilRegistrationIdentifier)?.Value;

            // Single again requires exactly one AarIdentifikator anywhere in the document.
            returnValue._aar = document.Descendants(tagAarIdentifikator).Single()?.Value;

            XElement indberetterElement = document.Descendants(indberetter).Single();
            // Elements looks only at direct children of Indberetter, unlike Descendants. Each SE
            // number must occur there exactly once, or Single throws.
            returnValue._virksomhedSeNummerIdentifikator = indberetterElement.Elements(tagVirksomhedSENummerIdentifikator).Single().Value;
            returnValue._udviklerSeNummerIdentifikator = indberetterElement.Elements(tagUdviklerSENummerIdentifikator).Single().Value;

            // The same text is parsed twice: once as an XDocument for the four values and once
            // into the typed request. A deserialization failure propagates even after the values
            // were read.
            returnValue._request = deserializer.DeserializeFromXml<PersonSelvangivelseOpret_IType>(xmlData);

            return returnValue;
        }

        /// <summary>
        /// Same extraction as the overload above, but the request is deserialized through the
        /// static Serializer instead of an injected one.
        /// </summary>
        internal static RequestData FromXml(string xmlData)
        {
            var returnValue = new RequestData();

            var document = XDocument.Parse(xmlData);
            var ns = "urn:oio:skat:selvangivelse:1.0.0";
            var wsns = "urn:oio:skat:selvangivelse:ws:1.0.0";

            var tagAngiver = "{" + wsns + "}Angiver";
            var tagPersonCivilRegistrationIdentifier = "{http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/}PersonCivilRegistrationIdentifier";
            var tagAarIdentifikator = "{http://rep.oio.dk/oib/dato.tid.maal/xml.schema/}AarIdentifikator";
            var tagVirksomhedSENummerIdentifikator = "{http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/}VirksomhedSENummerIdentifikator";
            var tagUdviklerSENummerIdentifikator = "{" + ns + "}UdviklerSENummerIdentifikator";

            var indberetter = "{" + wsns + "}Indberetter";

            var angiverElement = document.Descendants(tagAngiver).Single();
            returnValue._cpr = angiverElement.Element(tagPersonCivilRegistrationIdentifier)?.Value;

            returnValue._aar = document.Descendants(tagAarIdentifikator).Single()?.Value;

            XElement indberetterElement = document.Descendants(indberetter).Single();
            returnValue._virksomhedSeNummerIdentifikator = indberetterElement.Elements(tagVirksomhedSENummerIdentifikator).Single().Value;
            returnValue._udviklerSeNummerIdentifikator = indberetterElement.Elements(tagUdviklerSENummerIdentifikator).Single().Value;

            returnValue._request = Serializer.DeserializeFromXml<PersonSelvangivelseOpret_IType>(xmlData);

            return returnValue;
        }

        public string Cpr => this._cpr;

        public string Aar => this._aar;

        public string UdviklerSeNummerIdentifikator => this._udviklerSeNummerIdentifikator;
        public string VirksomhedSeNummerIdentifikator => this._virksomhedSeNummerIdentifikator;

        public PersonSelvangivelseOpret_IType Request => this._request;
    }
}
