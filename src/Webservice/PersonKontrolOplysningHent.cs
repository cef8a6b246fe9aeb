/*
 * Defines the SOAP contract and XmlSerializer types for one call that sends a person, a year and,
 * when set, an SE number, and gets back that person's report of control information. The client
 * wraps the input type in the request message, calls the channel and returns only the output part
 * of the reply. The reply nests a report into groups, each group into sequences and each sequence
 * into items. Each item carries lists of identifications, references, markings, amounts,
 * quantities, percentages and periods, while HovedOplysningerSvar carries the transaction time and
 * any error structures.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent
{
    [ServiceContract(Namespace = OioXmlNs.PersonSkatWs, ConfigurationName = "PersonKontrolOplysningHentServicePortType")]
    public interface PersonKontrolOplysningHentServicePortType
    {
        /// <summary>
        /// The Action value is sent as the SOAP action of the request, and ReplyAction "*" accepts
        /// a reply with any action. XmlSerializerFormat sends the types below through
        /// XmlSerializer, so their XmlType and XmlElement attributes decide the names, and
        /// SupportFaults lets SOAP faults be read with the same serializer.
        /// </summary>
        [OperationContract(Action = "getPersonKontrolOplysningHent", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getPersonKontrolOplysningHentResponse getPersonKontrolOplysningHent(getPersonKontrolOplysningHentRequest request);
    }

    /// <summary>
    /// XmlElement repeats the namespace because Mono's WCF ignores that of MessageBodyMember.
    /// The SOAP body is the bare request element PersonKontrolOplysningHent_I.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class getPersonKontrolOplysningHentRequest
    {
        /// <summary>
        /// With IsWrapped false, this single field's element is the whole body, named after the
        /// field.
        /// </summary>
        [MessageBodyMember(Namespace = OioXmlNs.PersonSkatWs), XmlElement(Namespace = OioXmlNs.PersonSkatWs)]
        public PersonKontrolOplysningHent_IType PersonKontrolOplysningHent_I;
    }

    [MessageContract(IsWrapped = false)]
    public class getPersonKontrolOplysningHentResponse
    {
        /// <summary>
        /// The reply body is read into this field the same way, and the client returns only this
        /// field.
        /// </summary>
        [MessageBodyMember(Namespace = OioXmlNs.PersonSkatWs), XmlElement(Namespace = OioXmlNs.PersonSkatWs)]
        public PersonKontrolOplysningHent_OType PersonKontrolOplysningHent_O;
    }

    /// <summary>
    /// The binding and the address come from the caller, so no endpoint has to be configured.
    /// </summary>
    public class PersonKontrolOplysningHentServicePortTypeClient : ClientBase<PersonKontrolOplysningHentServicePortType>
    {
        public PersonKontrolOplysningHentServicePortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Faults and transport errors from the channel surface as exceptions to the caller;
        /// nothing here catches them.
        /// </summary>
        public PersonKontrolOplysningHent_OType getPersonKontrolOplysningHent(PersonKontrolOplysningHent_IType request)
        {
            return Channel.getPersonKontrolOplysningHent(new getPersonKontrolOplysningHentRequest { PersonKontrolOplysningHent_I = request }).PersonKontrolOplysningHent_O;
        }
    }

    /// <summary>
    /// Members without their own namespace are written in the namespace of this type, so only the
    /// elements that belong to other schemas name one.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class PersonKontrolOplysningHent_IType
    {
        public HovedOplysningerType HovedOplysninger { get; set; }
        public PersonKontrolOplysningHent_ITypePersonAar PersonAar { get; set; }
        /// <summary>
        /// A null SE number is left out of the request, since XmlSerializer skips null strings
        /// here.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.Virksomhed)] public string VirksomhedSENummerIdentifikator { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class HovedOplysningerType
    {
        public string TransaktionIdentifikator { get; set; }
        public DateTime TransaktionTid { get; set; }
        /// <summary>
        /// XmlSerializer writes TransaktionTid only when this is true and sets it when the element
        /// is read, so a time assigned without setting this flag is not sent.
        /// </summary>
        [XmlIgnore] public bool TransaktionTidSpecified { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class PersonKontrolOplysningHent_ITypePersonAar
    {
        /// <summary>
        /// The CPR number and the year come from other schemas, hence the explicit namespaces on
        /// these two elements.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.Cpr)] public string PersonCivilRegistrationIdentifier { get; set; }
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string AarIdentifikator { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class PersonKontrolOplysningHent_OType
    {
        public HovedOplysningerSvarType HovedOplysningerSvar { get; set; }
        public KontrolOplysningPersonRapportType KontrolOplysningPersonRapport { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class HovedOplysningerSvarType
    {
        public DateTime TransaktionTid { get; set; }
        /// <summary>
        /// The SvarStruktur element wraps the entries; only children named FejlStruktur are read,
        /// each into a FejlStrukturType, so on reading the object array holds only that type.
        /// </summary>
        [XmlArrayItem("FejlStruktur", typeof(FejlStrukturType))]
        public object[] SvarStruktur { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class FejlStrukturType
    {
        public string FejlIdentifikator { get; set; }
        public string FejlTekst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class KontrolOplysningPersonRapportType
    {
        [XmlElement(Namespace = OioXmlNs.Cpr)] public string PersonCivilRegistrationIdentifier { get; set; }
        public string PersonName { get; set; }
        /// <summary>
        /// XmlArrayItem gives one RapportOplysningGruppeStrukturListe wrapper element holding a
        /// RapportOplysningGruppeStruktur element per group.
        /// </summary>
        [XmlArrayItem("RapportOplysningGruppeStruktur")] public RapportOplysningGruppeStrukturType[] RapportOplysningGruppeStrukturListe { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class RapportOplysningGruppeStrukturType
    {
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningGruppeIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningGruppeNavn { get; set; }
        [XmlArrayItem("RapportOplysningSekvensStruktur")] public RapportOplysningSekvensStrukturType[] RapportOplysningSekvensListe { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class RapportOplysningSekvensStrukturType
    {
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningSekvensNummerIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningSekvensNavn { get; set; }
        /// <summary>
        /// The third level of the tree: each sequence lists its reported items inside one wrapper
        /// element, as the groups list their sequences.
        /// </summary>
        [XmlArrayItem("RapportOplysningStruktur")] public RapportOplysningStrukturType[] RapportOplysningStrukturListe { get; set; }
    }

    /// <summary>
    /// One reported item. Each IdentifikationListe, ReferenceListe and BeloebListe element holds one
    /// entry (R75Db reads at most one amount per BeloebListe); the other lists wrap their
    /// RapportOplysning...Struktur entries.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class RapportOplysningStrukturType
    {
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningNummerIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningNavn { get; set; }
        /// <summary>
        /// XmlElement without a wrapper makes each array entry a repeated IdentifikationListe
        /// element directly under the item; e.g. two entries are read from two sibling
        /// IdentifikationListe elements.
        /// </summary>
        [XmlElement("IdentifikationListe")] public RapportOplysningIdentifikationStrukturType[] IdentifikationListe { get; set; }
        [XmlElement("ReferenceListe")] public RapportOplysningReferenceStrukturType[] ReferenceListe { get; set; }
        /// <summary>
        /// Unlike the three XmlElement lists, this list and the other XmlArrayItem lists are one
        /// wrapper element with repeated item elements inside.
        /// </summary>
        [XmlArrayItem("RapportOplysningMarkeringStruktur")] public RapportOplysningMarkeringStrukturType[] MarkeringListe { get; set; }
        [XmlElement("BeloebListe")] public RapportOplysningBeloebStrukturType[] BeloebListe { get; set; }
        [XmlArrayItem("RapportOplysningKvantumStruktur")] public RapportOplysningKvantumStrukturType[] KvantumListe { get; set; }
        [XmlArrayItem("RapportOplysningProcentStruktur")] public RapportOplysningProcentStrukturType[] ProcentListe { get; set; }
        [XmlArrayItem("RapportOplysningPeriodeStruktur")] public RapportOplysningPeriodeStrukturType[] DatoListe { get; set; }
    }

    /// <summary>
    /// These entry types are in the PersonSkat namespace, so their child elements are too, while
    /// the list element names come from the item type in the ws namespace.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningIdentifikationStrukturType
    {
        public string RapportOplysningIdentifikationKvalifikatorKode { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningReferenceStrukturType
    {
        public string RapportOplysningReferenceKvalifikatorKode { get; set; }
        public string RapportOplysningReferenceTekst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningMarkeringStrukturType
    {
        public string RapportOplysningMarkeringKvalifikatorKode { get; set; }
        public string RapportOplysningMarkeringKode { get; set; }
        public string RapportOplysningMarkeringTekst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningBeloebStrukturType
    {
        public string RapportOplysningBeloebKvalifikatorKode { get; set; }
        /// <summary>
        /// The amount has no Specified flag; if the element is missing, it keeps the default 0.
        /// </summary>
        public decimal RapportOplysningBeloeb { get; set; }
        public ValutaKodeType ValutaKode { get; set; }
        /// <summary>
        /// A missing currency code leaves ValutaKode at its default, the first member AED, so this
        /// flag is what tells whether a code was sent.
        /// </summary>
        [XmlIgnore] public bool ValutaKodeSpecified { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningKvantumStrukturType
    {
        public string RapportOplysningKvantumKvalifikatorKode { get; set; }
        public string RapportOplysningKvantumMaal { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningProcentStrukturType
    {
        public string RapportOplysningProcentKvalifikatorKode { get; set; }
        public string RapportOplysningProcent { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkat)]
    public class RapportOplysningPeriodeStrukturType
    {
        public string RapportOplysningPeriodeKvalifikatorKode { get; set; }
        /// <summary>
        /// The Periode element is in the ws namespace, although its container is in PersonSkat.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.PersonSkatWs)] public PeriodeType Periode { get; set; }
    }

    /// <summary>
    /// Holds one of the period forms that Model.Periode reads; values are kept as the text sent.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class PeriodeType
    {
        /// <summary>
        /// Which period form was sent shows in which property is set; the properties of the forms
        /// that were absent stay null.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string AarIdentifikator { get; set; }
        public AarKvartalType AarKvartal { get; set; }
        public AarMaanedType AarMaaned { get; set; }
        public DatoPeriodeType DatoPeriode { get; set; }
        public AarraekkeType Aarraekke { get; set; }
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningPeriodeDato { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class AarKvartalType
    {
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string AarIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.KvartalKode)] public string KvartalKode { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class AarMaanedType
    {
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string AarIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string MaanedKode { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class DatoPeriodeType
    {
        /// <summary>
        /// A date interval is nested one level deeper, inside a DateInterval element in its own
        /// namespace.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.DateInterval)] public DateIntervalType DateInterval { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.DateInterval)]
    public class DateIntervalType
    {
        /// <summary>
        /// Start and end each use their own namespace, while DurationMeasure takes the type's
        /// namespace.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.StartDate)] public string StartDate { get; set; }
        [XmlElement(Namespace = OioXmlNs.EndDate)] public string EndDate { get; set; }
        public string DurationMeasure { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.PersonSkatWs)]
    public class AarraekkeType
    {
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningPeriodeStartAarIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.PersonSkat)] public string RapportOplysningPeriodeSlutAarIdentifikator { get; set; }
    }

    /// <summary>
    /// ISO 4217 currency codes; the name is shown after a foreign amount.
    /// </summary>
    public enum ValutaKodeType
    {
        /// <summary>
        /// XmlSerializer maps the element text to a member by name, so a code not listed here makes
        /// deserialization of the whole reply fail. The order fixes only the numeric values, where
        /// AED is 0.
        /// </summary>
        AED, AFN, ALL, AMD, ANG, AOA, ARS, AUD, AWG, AZN, BAM, BBD, BDT, BGN, BHD, BIF, BMD, BND, BOB, BRL,
        BSD, BTN, BWP, BYN, BYR, BZD, CAD, CDF, CHF, CLP, CNY, COP, CRC, CUC, CUP, CVE, CZK, DJF, DKK, DOP,
        DZD, EEK, EGP, ERN, ETB, EUR, FJD, FKP, GBP, GEL, GHS, GIP, GMD, GNF, GTQ, GYD, HKD, HNL, HRK, HTG,
        HUF, IDR, ILS, INR, IQD, IRR, ISK, JMD, JOD, JPY, KES, KGS, KHR, KMF, KPW, KRW, KWD, KYD, KZT, LAK,
        LBP, LKR, LRD, LSL, LTL, LVL, LYD, MAD, MDL, MGA, MKD, MMK, MNT, MOP, MRO, MRU, MUR, MVR, MWK, MXN,
        MYR, MZN, NAD, NGN, NIO, NOK, NPR, NZD, OMR, PAB, PEN, PGK, PHP, PKR, PLN, PYG, QAR, RON, RSD, RUB,
        RWF, SAR, SBD, SCR, SDG, SEK, SGD, SHP, SLE, SLL, SOS, SRD, SSP, STD, STN, SVC, SYP, SZL, THB, TJS,
        TMT, TND, TOP, TRY, TTD, TWD, TZS, UAH, UGX, USD, UYU, UZS, VEF, VES, VND, VUV, WST, XAF, XCD, XOF,
        XPF, YER, ZAR, ZMW, ZWL
    }
}
