/*
 * Collects the XML namespace names that the serialization attributes of the service contract and
 * message types use to place each element.
 */
namespace Dk.Zentevia.Tax.Webservice
{
    /// <summary>
    /// The XML namespaces of the two services' messages.
    /// </summary>
    internal static class OioXmlNs
    {
        /// <summary>
        /// These are const so they can be attribute arguments; each must match the namespaces of
        /// the service's schemas exactly, or elements are neither found nor written where the
        /// service expects them.
        /// </summary>
        internal const string SelvangivelseWs = "urn:oio:skat:selvangivelse:ws:1.0.0";
        internal const string Selvangivelse = "urn:oio:skat:selvangivelse:1.0.0";
        internal const string PersonSkatWs = "urn:oio:skat:personskat:ws:1.0.0";
        internal const string PersonSkat = "urn:oio:skat:personskat:1.0.0";
        internal const string Cpr = "http://rep.oio.dk/cpr.dk/xml/schemas/core/2005/03/18/";
        internal const string DatoTidMaal = "http://rep.oio.dk/oib/dato.tid.maal/xml.schema/";
        internal const string Virksomhed = "http://rep.oio.dk/skat.dk/motor/class/virksomhed/xml/schemas/20080401/";
        internal const string StartDate = "http://rep.oio.dk/xkom.dk/xml/schemas/2006/09/01/";
        internal const string EndDate = "http://rep.oio.dk/xkom.dk/xml/schemas/2007/04/15/";
        internal const string DateInterval = "http://rep.oio.dk/xkom.dk/xml/schemas/2007/09/01/";
        internal const string KvartalKode = "urn:oio:oib:oekonomiskat:1.1.0";
    }
}
