/*
 * Holds the shared string values used across the program: command-line parameter names, XML tag
 * and attribute names, structure keys and values, status texts, and a few small read-only lookup
 * sets. Members marked public are still reachable only inside this assembly, because the class
 * itself is internal. Most entries are compile-time constants. The few that need a runtime call,
 * such as ToLower or a resource lookup, are static readonly fields instead and are set when the
 * type is first initialised.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SAPro.Properties;

    internal static class Const
    {
        internal const string IndberetterMessage = "Indberetter....";
        internal const string HenterR75DataMessage = "Henter R75 data....";
        internal const string OplysningerOmEjerboliger = "Oplysninger om ejerboliger";
        internal const string BegraensetSkattepligt = "Begrænset skattepligt";
        internal const string Virksomhedsindkomst = "Virksomhedsindkomst";
        internal const int WindowUnit = 80;
        internal const string MissingCvrseData = "Missing cvrSe data..";
        internal const string PersonKontrolOplysningHent = "PersonKontrolOplysningHent";
        internal const string PersonSelvangivelseOpret = "PersonSelvangivelseOpret";
        internal const string ParamDebug = "debug";
        internal const string DebugTrue = "true";

        /// <summary>
        /// Starts with a backslash, so appending it by plain concatenation to a folder path with no
        /// trailing separator yields exactly one separator.
        /// </summary>
        internal const string SaproTempFolderSuffix = @"\Solritia Dalnovik\Nova\SaPro";
        internal const string AfstemningAllways = "AfstemningAllways";
        public const string R75Id = "R75Id";
        internal const string UUIDSkat = "UUIDSkat";
        internal const string UUIDNova = "UUIDNova";
        internal const string FeltLockedNoteText = "Feltlåst felt";
        internal const string LogFileViewerExe = "LogFileViewer.exe";
        internal const string SaprolayoutFileName = "Saprolayout.xml";


        //Id's
        public const string NovaId = "NovaId";

        //Struktur navne

        public const string Ejendom = "Ejendom";
        public const string Ejendomme = "Ejendomme";
        public const string VirksomhedernesRegnskabsoplysninger = "Virksomhedernes regnskabsoplysninger";
        public const string DanskeIndkomsterOgFradrag = "Danske indkomster og fradrag";
        public const string UdenlandskeVirksomheder = "Udenlandske virksomheder";
        public const string EjendommeBeliggendeIUdlandet = "Ejendomme beliggende i udlandet";
        public const string EjendomIUdlandet = "Ejendom i udlandet";

        //Struktur attributter
        public const string Id = "Id";
        public const string SkemaGruppe = "SkemaGruppe";
        public const string Felt = "Felt";
        public const string SearchField = "SearchField";
        public const string UpdateField = "UpdateField";
        public const string Skema = "Skema";


        //Struktur værdiner
        public const string StrJa = "Ja";
        public const string StrNej = "Nej";
        public const string StrIkkeOplyst = "Ikke oplyst";
        public const string StrIkkeRelevant = "Ikke relevant";
        public const string StrIkkeMulig = "Ikke mulig";
        public const string StrInfo = "Info";
        /// <summary>
        /// These match the text that bool.ToString produces, True and False.
        /// </summary>
        public const string XmlFalseValue = "False";
        public const string XmlTrueValue = "True";

        //Basal Xml tags og attributter
        public const string XmlAttributId = "id";
        public const string XmlAttributName = "name";
        public const string XmlAttributValue = "value";
        public const string XmlAttributSpec = "spec";
        public const string XmlTagSpec = "Spec";
        public const string XmlTagId = "Id";
        public const string XmlTagMeta = "Meta";
        public const string XmlTagTxt = "Tekst";
        public const string XmlTagNoReporting = "NoSAProReporting";

        //Nova Xml tags og attributter
        public const string NovaTagForm = "FORM";
        /// <summary>
        /// FIELD is also the element name NovaAttributeParser gives every virtual field it builds,
        /// with attributes named by XmlAttributName and XmlAttributValue.
        /// </summary>
        public const string NovaTagField = "FIELD";
        public const string NovaTagAttribute = "ATTRIBUTE";

        //Ekstra Nova Xml tags og attributter
        public const string NovaTagFeltNr = "FeltNr";
        //Ekstra parametre til programmet
        public const string ParamLogpath = "logpath";
        public const string LogFileName = "logfileSAProX.log";
        public const string ParamData = "data";
        public const string ParamLayout = "layout";
        public const string ParamSeNummer = "se_nummer";
        public const string ParamPdfpath = "pdfpath";
        public const string ParamCpr = "cpr";
        public const string ParamAar = "aar";
        public const string ParamPerson = "person";
        public const string ParamProduction = "production";
        public const string ParamCertificate = "certificate";

        /// <summary>
        /// ToLower is a runtime call, so these cannot be const. The resulting names are dateformat
        /// and filepath, matching the all-lowercase style of the other parameter names.
        /// </summary>
        public static readonly string ParamDateFormat = "DateFormat".ToLower();
        public static readonly string ParamResponseFilePath = "FilePath".ToLower();

        public const string ParamMappingFilePath = "mappingfilepath";
        public const string ParamTaxMappingType = "taxmappingtype";
        public const string ParamVaerdiPapirMappingType = "vpmappingtype";

        public const string ParamR75FilePath = "r75file";

        /// <summary>
        /// Lowercases to monitor, the same text as ParamStartOnScreen below.
        /// </summary>
        internal static readonly string Monitor = "Monitor".ToLower();
        public const string ParamStartOnScreen = "monitor";
        public const string ParamWindowLeft = "left";
        public const string ParamWindowTop = "top";
        public const string ParamWindowWidth = "width";
        public const string ParamWindowHeight = "height";
        public const string ParamTestRequest = "testrequest";

        //Struktur keys

        public const string Virksomhed = "Virksomhed";
        public const string Belob = "Belob";
        public const string Procent = "Procent";
        public const string Dato = "Dato";
        public const string Kvantitet = "Kvantitet";
        public const string Indikator = "Indikator";
        public const string Identifikator = "Identifikator";
        public const string Tal = "Tal";
        public const string Kode = "Kode";
        public const string Tekst = "Tekst";
        public const string Landekode = "Landekode";
        public const string Skemaer = "Skemaer";
        public const string OIOType = "OIOType";
        public const string Rubrik = "Rubrik";
        public const string SaProId = "SaProId";
        internal const string OIONavn = "OIONavn";
        public const string Angiver = "Angiver";
        public const string PersonCivilRegistrationIdentifier = "PersonCivilRegistrationIdentifier";
        public const string Indberetter = "Indberetter";
        public const string VirksomhedSENummerIdentifikator = "VirksomhedSENummerIdentifikator";
        public const string UdviklerSENummerIdentifikator = "UdviklerSENummerIdentifikator";
        public const string UdviklerSENummerProduction = "13386293";
        public const string UdviklerSENummerDevelopment = "19552101";
        public const string Specified = "Specified";
        public const string SolritiaDalnovikDk = "Solritia Dalnovik Danmark";
        public const string SAPro = "SAPro";
        /// <summary>
        /// NovaAttributeParser puts this prefix before every ATTRIBUTE name, so a virtual field
        /// ends up named like Attr:Name.Field:2.
        /// </summary>
        internal const string AttrFieldIdentifier = "Attr:";
        internal const string CountryIdentificationCode = "CountryIdentificationCode";
        internal const string Data = "Data";
        internal const string Skift = "Skift";
        internal const string SeSeparatNode = "Se separat node";

        public const string LogFilePath = "LogFilePath";
        internal const string ParamView = "View";
        internal const string DefaultView = "default";
        internal const string IndberetningView = "indberetning";
        internal const string AfstemningView = "afstemning";


        internal const string TransaktionTid = "TransaktionTid";
        internal const string CheckBox = "CheckBox";
        internal const string XmlTagPerson1 = "Person1";
        internal const string XmlTagPerson2 = "Person2";
        internal const string ParamTaxVersion = "version";
        internal const string RadioButton = "RadioButton";
        internal const string OtherPersonPrefix = "other_";
        /// <summary>
        /// Built by constant concatenation, these read other_cpr and other_r75file.
        /// </summary>
        internal const string ParamOtherPersonCpr = OtherPersonPrefix + ParamCpr;
        internal const string ParamOtherPersonR75FilePath = OtherPersonPrefix + ParamR75FilePath;

        internal const string NoIndberetAction = "";
        /// <summary>
        /// Static fields initialise in textual order. This array reads ParamResponseFilePath and
        /// ParamDateFormat, which are static readonly, and they are declared earlier, so their
        /// values are already set. Moving this line above them would put nulls into the collection.
        /// The set holds nine names.
        /// </summary>
        internal static IReadOnlyCollection<string> MandatoryParameters = new[] { ParamAar, ParamCpr, ParamData, ParamLayout, ParamLogpath, ParamPerson, ParamProduction, ParamResponseFilePath, ParamDateFormat };

        internal const string SkatUidType = "SkatUidType";
        internal const string XmlAttributeType = "type";

        /// <summary>
        /// Looked up from the resources when Const is first initialised, so its text depends on the
        /// resource culture in effect at that moment.
        /// </summary>
        public static readonly string UdenlandskIndkomstOgFradrag = Resources.strTreeViewUdenlandskeIndkomsterOgFradragNY;
        internal const string NovaUidType = "NovaUidType";
        /// <summary>
        /// nameof yields TestFilePath, stored as testfilepath.
        /// </summary>
        public static readonly string TestFilePath = nameof(TestFilePath).ToLower();

        internal const string XmlTagShow = "Show";
        /// <summary>
        /// The lowercased forms true and false let callers compare after lowering their input, so
        /// True, TRUE and true all match. ZenteviaSettings reads its flags this way.
        /// </summary>
        public static readonly string TrueLowered = XmlTrueValue.ToLower();
        public static readonly string FalseLowered = XmlFalseValue.ToLower();

        internal const string FradragIKapitalIndkomst = "Fradrag i kapitalindkomst";
        internal const char SemiColon = ';';
        internal const string XmlTagJump = "Jump";

        /// <summary>
        /// Contains on these sets uses exact string equality, not a numeric check. 0,00 matches,
        /// but 0.00 or 00 would not.
        /// </summary>
        internal static ReadOnlyCollection<string> EmptyRettetXmlValues = new ReadOnlyCollection<string>(new[]
        {
            "0",
            "0,00",
            StrNej,
        });

        /// <summary>
        /// For non-XML values, an empty string, 0 and StrNej count as empty here, but 0,00 does
        /// not. This is the one difference from the XML set above, which has 0,00 and no empty
        /// string.
        /// </summary>
        internal static ReadOnlyCollection<string> EmptyRettetValues = new ReadOnlyCollection<string>(new[]
        {
            "",
            "0",
            StrNej,
        });
    }
}
