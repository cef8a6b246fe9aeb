/*
 * Declares a WCF client for one SOAP operation, together with the XmlSerializer types of its
 * request and reply. A caller fills a PersonSelvangivelseOpret_IType and passes it to the client's
 * getPersonSelvangivelseOpret. That method wraps it in an unwrapped message contract, sends it
 * over the channel and returns only the PersonSelvangivelseOpret_OType from the reply body. The
 * request holds a header, a CPR element, two SE-number elements, numbered field values and four
 * lists of foreign entries. Each foreign entry ends in a SletUaendret child and an OpretRet child,
 * and both inherit an action and two id strings from UdenlandskHandlingType. The reply holds a
 * header with a mixed list of error and notice items, byte-array results and id pairs for the
 * foreign entries.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret
{
    /// <summary>
    /// Namespace puts the operation's messages in OioXmlNs.SelvangivelseWs. ConfigurationName is
    /// the contract name that an endpoint in a configuration file would have to use.
    /// </summary>
    [ServiceContract(Namespace = OioXmlNs.SelvangivelseWs, ConfigurationName = "PersonSelvangivelseOpretServicePortType")]
    public interface PersonSelvangivelseOpretServicePortType
    {
        /// <summary>
        /// Action is sent as the SOAPAction of each request, and ReplyAction "*" accepts a reply
        /// whatever its action. XmlSerializerFormat replaces the DataContractSerializer with
        /// XmlSerializer, so the XmlElement, XmlArrayItem and *Specified members below take effect.
        /// SupportFaults lets fault details be read with XmlSerializer as well.
        /// </summary>
        [OperationContract(Action = "getPersonSelvangivelseOpret", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        getPersonSelvangivelseOpretResponse getPersonSelvangivelseOpret(getPersonSelvangivelseOpretRequest request);
    }

    /// <summary>
    /// XmlElement repeats the namespace because Mono's WCF ignores that of MessageBodyMember.
    /// The SOAP body is the bare request element PersonSelvangivelseOpret_I.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class getPersonSelvangivelseOpretRequest
    {
        /// <summary>
        /// Because the body is unwrapped, this field's name and namespace form the body element
        /// itself, so renaming the field renames the element the service receives.
        /// </summary>
        [MessageBodyMember(Namespace = OioXmlNs.SelvangivelseWs), XmlElement(Namespace = OioXmlNs.SelvangivelseWs)]
        public PersonSelvangivelseOpret_IType PersonSelvangivelseOpret_I;
    }

    /// <summary>
    /// The reply is read the same way: the single body element is matched by name and namespace to
    /// the field below.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class getPersonSelvangivelseOpretResponse
    {
        [MessageBodyMember(Namespace = OioXmlNs.SelvangivelseWs), XmlElement(Namespace = OioXmlNs.SelvangivelseWs)]
        public PersonSelvangivelseOpret_OType PersonSelvangivelseOpret_O;
    }

    /// <summary>
    /// The only constructor takes the binding and the address directly, so no endpoint is read from
    /// configuration. The caller owns the client and the channel that ClientBase opens.
    /// </summary>
    public class PersonSelvangivelseOpretServicePortTypeClient : ClientBase<PersonSelvangivelseOpretServicePortType>
    {
        public PersonSelvangivelseOpretServicePortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Hides the message contract types from callers by wrapping the payload, calling the
        /// channel and unwrapping the reply member. Communication errors and faults thrown by the
        /// channel pass straight through to the caller.
        /// </summary>
        public PersonSelvangivelseOpret_OType getPersonSelvangivelseOpret(PersonSelvangivelseOpret_IType request)
        {
            return Channel.getPersonSelvangivelseOpret(new getPersonSelvangivelseOpretRequest { PersonSelvangivelseOpret_I = request }).PersonSelvangivelseOpret_O;
        }
    }

    /// <summary>
    /// XmlSerializer writes these properties in declaration order, so reordering them changes the
    /// element order on the wire. Reference-type properties left null are omitted entirely.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class PersonSelvangivelseOpret_IType
    {
        public HovedOplysningerType HovedOplysninger { get; set; }
        public PersonSelvangivelseOpret_ITypeAngiver Angiver { get; set; }
        /// <summary>
        /// This element is in a different namespace from its parent. Because the value is a plain
        /// string, no year format is checked before sending.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.DatoTidMaal)] public string AarIdentifikator { get; set; }
        public PersonSelvangivelseOpret_ITypeIndberetter Indberetter { get; set; }
        /// <summary>
        /// Writes a SelvangivelseFeltListe wrapper with one SelvangivelseFelt element per item. A
        /// null array writes no wrapper, and an empty array writes an empty wrapper.
        /// </summary>
        [XmlArrayItem("SelvangivelseFelt")] public SelvangivelseFeltStrukturType[] SelvangivelseFeltListe { get; set; }
        [XmlArrayItem("UdenlandskEjendomStruktur")] public UdenlandskEjendomStrukturType[] UdenlandskEjendomListe { get; set; }
        [XmlArrayItem("UdenlandskLoenStruktur")] public UdenlandskLoenStrukturType[] UdenlandskLoenListe { get; set; }
        [XmlArrayItem("UdenlandskAktieindkomstStruktur")] public UdenlandskAktieindkomstStrukturType[] UdenlandskAktieindkomstListe { get; set; }
        [XmlArrayItem("UdenlandskRentefradragStruktur")] public UdenlandskRentefradragStrukturType[] UdenlandskRentefradragListe { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class HovedOplysningerType
    {
        public string TransaktionIdentifikator { get; set; }
        /// <summary>
        /// This is a non-nullable DateTime with no Specified flag, so the element is always
        /// written, even when it holds default(DateTime).
        /// </summary>
        public DateTime TransaktionTid { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class PersonSelvangivelseOpret_ITypeAngiver
    {
        /// <summary>
        /// The CPR element takes the OioXmlNs.Cpr namespace, while its parent stays in
        /// SelvangivelseWs.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.Cpr)] public string PersonCivilRegistrationIdentifier { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class PersonSelvangivelseOpret_ITypeIndberetter
    {
        /// <summary>
        /// The two SE numbers sit in different namespaces, Virksomhed and Selvangivelse. Mixing the
        /// two up changes the element the service sees.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.Virksomhed)] public string VirksomhedSENummerIdentifikator { get; set; }
        [XmlElement(Namespace = OioXmlNs.Selvangivelse)] public string UdviklerSENummerIdentifikator { get; set; }
    }

    /// <summary>
    /// One Danish field of the return: its field number (FeltNummer) and the value to report.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class SelvangivelseFeltStrukturType
    {
        /// <summary>
        /// Both the field number and the value are strings, so the caller chooses their text form,
        /// such as the decimal separator, and nothing here checks it.
        /// </summary>
        public string SelvangivelseFeltNummerIdentifikator { get; set; }
        public string SelvangivelseFeltVaerdi { get; set; }
    }

    /// <summary>
    /// The action and the two ids every foreign entry carries, SKAT's and the developer's (Nova's).
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskHandlingType
    {
        /// <summary>
        /// XmlSerializer writes these three base elements before the elements of the derived class.
        /// The SletUaendret subclasses add nothing, so they carry only these three.
        /// </summary>
        public string SagHandlingTypeTekst { get; set; }
        public string UnikIdentifikationskodeIdentifikator { get; set; }
        public string UdviklerUnikIdentifikationskodeIdentifikator { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskEjendomStrukturType
    {
        /// <summary>
        /// Foreign property nests one level deeper than foreign pay: StrukturType, then Angivelse,
        /// then the action element.
        /// </summary>
        public UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelse UdenlandskEjendomAngivelse { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelse
    {
        /// <summary>
        /// Each of the two children is written only when it is non-null. Setting both writes both,
        /// and setting neither leaves an empty Angivelse element.
        /// </summary>
        public UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseSletUaendret UdenlandskEjendomAngivelseSletUaendret { get; set; }
        public UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet UdenlandskEjendomAngivelseOpretRet { get; set; }
    }

    /// <summary>
    /// Gets its own XmlType only so that it can be a distinct type. On the wire it holds just the
    /// inherited elements.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseSletUaendret : UdenlandskHandlingType
    {
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskEjendomStrukturTypeUdenlandskEjendomAngivelseUdenlandskEjendomAngivelseOpretRet : UdenlandskHandlingType
    {
        public string LandKode { get; set; }
        public string EjendomAdresseTekst { get; set; }
        public string EjendomTypeKode { get; set; }
        /// <summary>
        /// DataType "date" writes only the date part, so a time of day on the value is dropped.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime ErhvervelseDato { get; set; }
        /// <summary>
        /// Follows the *Specified convention: XmlSerializer writes ErhvervelseDato only when this
        /// is true, and sets it to true when reading a reply that contains the element. For
        /// example, EjendomVaerdiBeloeb = 1500000m with EjendomVaerdiBeloebSpecified left false
        /// sends no value element at all. The same applies to every value below that has a flag.
        /// </summary>
        [XmlIgnore] public bool ErhvervelseDatoSpecified { get; set; }
        public decimal EjendomVaerdiBeloeb { get; set; }
        [XmlIgnore] public bool EjendomVaerdiBeloebSpecified { get; set; }
        public decimal LejeindtaegtBeloeb { get; set; }
        [XmlIgnore] public bool LejeindtaegtBeloebSpecified { get; set; }
        public bool UdlejetIndikator { get; set; }
        [XmlIgnore] public bool UdlejetIndikatorSpecified { get; set; }
        /// <summary>
        /// The percentage is a double while the amounts are decimal, so it is written through
        /// XmlConvert's double form; 50 is written as "50" and 0.5 as "0.5".
        /// </summary>
        public double EjerandelProcent { get; set; }
        [XmlIgnore] public bool EjerandelProcentSpecified { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskLoenStrukturType
    {
        /// <summary>
        /// Unlike the other three foreign lists, pay has no intermediate element: the action
        /// elements sit directly in the StrukturType.
        /// </summary>
        public UdenlandskLoenStrukturTypeUdenlandskLoenSletUaendret UdenlandskLoenSletUaendret { get; set; }
        public UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet UdenlandskLoenOpretRet { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskLoenStrukturTypeUdenlandskLoenSletUaendret : UdenlandskHandlingType
    {
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskLoenStrukturTypeUdenlandskLoenOpretRet : UdenlandskHandlingType
    {
        public string LoenTypeKode { get; set; }
        public string LandKode { get; set; }
        public string FlyselskabKode { get; set; }
        public string NordiskArbejdsLandKode { get; set; }
        public bool HjemlandValgtIndikator { get; set; }
        [XmlIgnore] public bool HjemlandValgtIndikatorSpecified { get; set; }
        public decimal LoenBeloeb { get; set; }
        [XmlIgnore] public bool LoenBeloebSpecified { get; set; }
        public decimal UdenlandskSkatBeloeb { get; set; }
        [XmlIgnore] public bool UdenlandskSkatBeloebSpecified { get; set; }
        /// <summary>
        /// An int with a Specified flag; a count of zero is sent only when the flag is true.
        /// </summary>
        public int ArbejdsdageAntal { get; set; }
        [XmlIgnore] public bool ArbejdsdageAntalSpecified { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskAktieindkomstStrukturType
    {
        public UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomst UdenlandskAktieindkomst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomst
    {
        /// <summary>
        /// Like property and interest, share income sits under an intermediate element between the
        /// StrukturType and the action element.
        /// </summary>
        public UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstSletUaendret UdenlandskAktieindkomstSletUaendret { get; set; }
        public UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet UdenlandskAktieindkomstOpretRet { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstSletUaendret : UdenlandskHandlingType
    {
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskAktieindkomstStrukturTypeUdenlandskAktieindkomstUdenlandskAktieindkomstOpretRet : UdenlandskHandlingType
    {
        public string LandKode { get; set; }
        public string SelskabNavn { get; set; }
        public decimal UdbytteBeloeb { get; set; }
        [XmlIgnore] public bool UdbytteBeloebSpecified { get; set; }
        public decimal UdenlandskSkatBeloeb { get; set; }
        [XmlIgnore] public bool UdenlandskSkatBeloebSpecified { get; set; }
        public double KildeskatProcent { get; set; }
        [XmlIgnore] public bool KildeskatProcentSpecified { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskRentefradragStrukturType
    {
        public UdenlandskRentefradragStrukturTypeUdenlandskRentefradrag UdenlandskRentefradrag { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskRentefradragStrukturTypeUdenlandskRentefradrag
    {
        public UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragSletUaendret UdenlandskRentefradragSletUaendret { get; set; }
        public UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet UdenlandskRentefradragOpretRet { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragSletUaendret : UdenlandskHandlingType
    {
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UdenlandskRentefradragStrukturTypeUdenlandskRentefradragUdenlandskRentefradragOpretRet : UdenlandskHandlingType
    {
        public string LandKode { get; set; }
        public string LaangiverNavn { get; set; }
        public decimal RenteudgiftBeloeb { get; set; }
        [XmlIgnore] public bool RenteudgiftBeloebSpecified { get; set; }
        public decimal GaeldBeloeb { get; set; }
        [XmlIgnore] public bool GaeldBeloebSpecified { get; set; }
    }

    /// <summary>
    /// When the reply lacks an element, the matching property stays null.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class PersonSelvangivelseOpret_OType
    {
        public HovedOplysningerSvarType HovedOplysningerSvar { get; set; }
        public FejlIdentifikationType FejlIdentifikation { get; set; }
        [XmlArrayItem("Aarsopgoerelse")] public AarsopgoerelseType[] AarsopgoerelseListe { get; set; }
        [XmlArrayItem("UnikIdentifikationskodeStruktur")] public UnikIdentifikationskodeStrukturType[] UnikIdentifikationskodeListe { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class HovedOplysningerSvarType
    {
        public string ServiceIdentifikator { get; set; }
        /// <summary>
        /// Each child element is read according to its name: FejlStruktur becomes a
        /// FejlStrukturType and AdvisStruktur becomes an AdvisStrukturType. The array therefore
        /// mixes both kinds in document order, so readers have to type-test each item. For example,
        /// a reply holding a FejlStruktur followed by an AdvisStruktur gives a two-item array of
        /// those two types in that order.
        /// </summary>
        [XmlArrayItem("FejlStruktur", typeof(FejlStrukturType))]
        [XmlArrayItem("AdvisStruktur", typeof(AdvisStrukturType))]
        public object[] SvarStruktur { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class FejlStrukturType
    {
        public string FejlIdentifikator { get; set; }
        public string FejlTekst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class AdvisStrukturType
    {
        public string AdvisIdentifikator { get; set; }
        public string AdvisTekst { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class FejlIdentifikationType
    {
        /// <summary>
        /// Only a CPR element is read here, in the OioXmlNs.Cpr namespace.
        /// </summary>
        [XmlElement(Namespace = OioXmlNs.Cpr)] public string PersonCivilRegistrationIdentifier { get; set; }
    }

    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class AarsopgoerelseType
    {
        /// <summary>
        /// The element's text is decoded from base64 into bytes, so the whole file content arrives
        /// inline in the reply.
        /// </summary>
        [XmlElement(DataType = "base64Binary")] public byte[] OpgoerelseFilIndholdData { get; set; }
        /// <summary>
        /// With no Specified flag, a missing element leaves default(DateTime), which cannot be told
        /// apart from a real minimum date.
        /// </summary>
        [XmlElement(DataType = "date")] public DateTime IndberetterautorisationUdloebDato { get; set; }
    }

    /// <summary>
    /// SKAT's id given to a foreign entry, paired with the developer's (Nova's) id sent for it.
    /// </summary>
    [XmlType(Namespace = OioXmlNs.SelvangivelseWs)]
    public class UnikIdentifikationskodeStrukturType
    {
        /// <summary>
        /// An id string paired with the developer's id string sent in
        /// UdviklerUnikIdentifikationskodeIdentifikator of a foreign entry's
        /// UdenlandskHandlingType, so that the two can be matched.
        /// </summary>
        public string UnikIdentifikationskodeIdentifikator { get; set; }
        public string UdviklerUnikIdentifikationskodeIdentifikator { get; set; }
    }
}
