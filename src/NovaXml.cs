/*
 * Reads a tax data XML document of FORM elements, each holding FIELD children with name and value
 * attributes, and gives filtered views of it for the person (1 or 2) chosen on the command line.
 * Initialize or SetDataDocument must run first, because every view reads _xdocDatafile. Most views
 * are lazy iterators, so filtering happens on each enumeration. Virksomhed, Ejendom and
 * EjendomIUdlandet add a CvrNummer or EjendomsNr attribute to the loaded document's own elements.
 * The views that add virtual fields from ATTRIBUTE children work on copies instead. Static helpers
 * take the document and their lookups as parameters.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Common;
    using Common.Io;
    using log4net;
    using Model;

    internal class NovaXml : INovaXml
    {
        /// <summary>
        /// Public and static so the static DoGetFormWithTwoFieldsOrNull can log through it too.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger("NovaXml");
        /// <summary>
        /// Used only by DoGetFeltByNameCommaSeparated, which searches only FORM elements under Data
        /// elements.
        /// </summary>
        private const string DataXName = "Data";
        internal const string CvrNummer = "CvrNummer";
        public const string EjendomsNr = "EjendomsNr";
        public const string Index = "Index";

        /// <summary>
        /// These form prefixes are matched with StartsWith against a FORM's name attribute, so one
        /// prefix can select several numbered forms.
        /// </summary>
        private const string Virkregnopl = "VIRKREGNOPL";
        internal const string Ejendommeinput = "EJENDOMMEINPUT";
        private const string Inputudlindk = "INPUTUDLINDK";
        /// <summary>
        /// FIELD name whose value NovaTrue marks a property as Danish; the two property checks
        /// below treat a missing field differently.
        /// </summary>
        internal const string Dansk1 = "1:Dansk";
        internal const string NovaTrue = "True";
        /// <summary>
        /// Separator for the three-part spec field keys that SpecIndicesWithValue splits.
        /// </summary>
        private const char Colon = ':';


        private readonly ICommandlineArgs _args;
        private readonly INovaAttributeParser _attributeParser;
        private readonly IFileSystem _fileSystem;
        private readonly IFormFieldResolver _formFieldResolver;
        /// <summary>
        /// Null until Initialize or SetDataDocument succeeds; a failed Initialize leaves it
        /// unchanged.
        /// </summary>
        private XDocument _xdocDatafile;

        public NovaXml(ICommandlineArgs args, IFileSystem fileSystem, IFormFieldResolver formFieldResolver,
                       INovaAttributeParser attributeParser)
        {
            _args = args ?? throw new ArgumentNullException("args");
            _fileSystem = fileSystem ?? throw new ArgumentNullException("fileSystem");
            _formFieldResolver = formFieldResolver ?? throw new ArgumentNullException("formFieldResolver");
            _attributeParser = attributeParser ?? throw new ArgumentNullException("attributeParser");
        }

        /// <summary>
        /// Parsed from the arguments again on every access. Later code treats 1 as person 1 and, in
        /// most places, any other value as person 2.
        /// </summary>
        private int Person => SaproUtil.PersonFromParameter(_args);

        /// <summary>
        /// Yields business forms whose Person1 or Person2 field reads "True" for the chosen person.
        /// Each yielded element gets a CvrNummer attribute in the loaded document. The value is ""
        /// when the form has no 1:CvrNummer field. Because the element is changed in place, the
        /// attribute stays for later enumerations, and AppendAttributeIfNotFound keeps it from
        /// being added twice.
        /// </summary>
        public IEnumerable<XElement> Virksomhed
        {
            get
            {
                IEnumerable<XElement> virksomheder = GetVirksomhed(Person);

                foreach (XElement xmlVirksomhed in virksomheder)
                {
                    if (GetVirksomhedAndel(xmlVirksomhed, Person) > 0)
                    {
                        string strVirksomhedNr = GetVirksomhedNr(xmlVirksomhed);
                        Log.Debug("Parse virksomhed senr./cpr:  " + strVirksomhedNr);
                        AppendAttributeIfNotFound(xmlVirksomhed, CvrNummer, strVirksomhedNr);
                        yield return xmlVirksomhed;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only forms whose 1:PersonNummer value equals the person exactly. Forms without
        /// that field are dropped, unlike the other INPUTUDLINDK views, which keep them.
        /// </summary>
        public IEnumerable<XElement> UdenlandskIndkomstOgFradrag => GetUdenlandskIndkomstFradragVirk()
                                                                    .Where(x => IsUdenlandskAndelMarkedWithPersonNummer(x, Person));

        /// <summary>
        /// Copies each INPUTUDLINDK form not tagged for the other person and adds its virtual
        /// fields, so the loaded document is left as it was. RenterOgFormue below builds the same
        /// sequence.
        /// </summary>
        public IEnumerable<XElement> AktierOgInvesteringsbeviser => FilterAktierOgInvesteringsbeviserAndRenterOgFormue(
            FormsByName(_xdocDatafile, Inputudlindk),
            FormFieldResolver.FormContainsFieldWithValue, Person);

        public IEnumerable<XElement> RenterOgFormue => FilterAktierOgInvesteringsbeviserAndRenterOgFormue(
            FormsByName(_xdocDatafile, Inputudlindk), FormFieldResolver.FormContainsFieldWithValue, Person);

        /// <summary>
        /// The same sequence as UdenlandskIndkomstOgFradrag.
        /// </summary>
        public IEnumerable<XElement> UdenlandskVirksomhed => UdenlandskIndkomstOgFradrag;

        /// <summary>
        /// Drops forms tagged for the other person or marked DataTilSaPro "False". Each remaining
        /// form is then copied and extended with fields converted from its ATTRIBUTE children.
        /// </summary>
        public IEnumerable<XElement> UdenlandskeLoenindkomster
        {
            get
            {
                IEnumerable<XElement> udenlandskeLoenindkomster =
                    FilterUdenlandskeLoenindkomster(FormsByName(_xdocDatafile, Inputudlindk) ,FormFieldResolver.FormContainsFieldWithValue, Person);

                foreach (XElement udenlandskeLoenindkomst in udenlandskeLoenindkomster)
                {
                    // The copy keeps the converted fields out of the document, so enumerating
                    // again does not pile up duplicate virtual fields.
                    var xelement = new XElement(udenlandskeLoenindkomst);

                    List<XElement> attributes = xelement.Elements("ATTRIBUTE").ToList();

                    if (attributes.Any())
                    {

                        foreach (XElement element in attributes.SelectMany(_attributeParser.Convert))
                        {
                            xelement.Add(element);
                        }
                    }

                    yield return xelement;
                }
            }
        }

        /// <summary>
        /// No person filter and no copying: every INPUTUDLINDK form as it stands in the document.
        /// </summary>
        public IEnumerable<XElement> UdenlandskIndkomstOgFradragNy => _xdocDatafile.Descendants("FORM").Where(x => AttributeValueStartsWith(x, Inputudlindk) );

        /// <summary>
        /// A property is kept when the person owns a share or the two-family code is 2, and it
        /// counts as Danish. For example, EjerAndel_1 "0" with ToFamiliehusBenyttelseskode "2" is
        /// still yielded for person 1. An EjendomsNr attribute is then added to the document's
        /// element.
        /// </summary>
        public IEnumerable<XElement> Ejendom
        {
            get
            {
                Log.Info("Resolve ejendomme from tax");

                foreach (XElement ejendom in GetEjendomme())
                {
                    double ejendomAndel = GetEjendomAndel(ejendom, Person);

                    bool toFamiliehus =
                        GetEjendomToFamiliehusBenyttelseskode2(ejendom, Person);

                    // Both operands are already computed locals, so the non-short-circuit | gives
                    // the same result as ||.
                    if (ejendomAndel > 0 | toFamiliehus)
                    {
                        string ejendomsnr = GetEjendomNr(ejendom);

                        if (GetEjendomDanish(ejendom))
                        {
                            Log.Info("Ejendomsandel eksisterer");

                            AppendAttributeIfNotFound(ejendom, EjendomsNr, ejendomsnr);

                            yield return ejendom;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Foreign means a 1:Dansk field is present with a value other than "True". Here only a
        /// positive ownership share qualifies; the two-family code is not consulted.
        /// </summary>
        public IEnumerable<XElement> EjendomIUdlandet
        {
            get
            {
                // Person is read once here instead of once per property.
                int person = Person;

                IEnumerable<XElement> ejendomme = GetEjendomme();

                foreach (XElement ejendom in ejendomme)
                {
                    bool ejendomIUdlandet = !GetEjendomDanish(ejendom);

                    if (ejendomIUdlandet)
                    {
                        if (GetEjendomAndel(ejendom, person) > 0)
                        {
                            string strEjendomNr = GetEjendomNr(ejendom);
                            AppendAttributeIfNotFound(ejendom, EjendomsNr, strEjendomNr);

                            yield return ejendom;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For person 2, FindSpecForm... splits this key at '.' and then ',' into form
        /// "INPUTDKINDKSLUT:1" and field "1:Felt460Brutto_2".
        /// </summary>
        public IEnumerable<XElement> Servicefradrag => BuildServicefradragRenteudgiftOrUnderholdsbidragElementWithForms("Servicefradrag", "INPUTDKINDKSLUT:1,1:Felt460Brutto_#.1:#:BoligType");

        public IEnumerable<XElement> RenteudgifterAfAndenGaeld => BuildServicefradragRenteudgiftOrUnderholdsbidragElementWithForms("RenteudgifterAfAndenGaeld", "INPUTDKINDKSLUT:1,1:Felt485_#.1:#:RenteudgiftType");

        public IEnumerable<XElement> Underholdsbidrag => BuildServicefradragRenteudgiftOrUnderholdsbidragElementWithForms("Underholdsbidrag", "INPUTDKINDKSLUT:1,1:Felt411_#.1:#:BidragType");

        public XElement FormFeltByName(XElement element, string keyMagnus, int person) => _formFieldResolver.FieldByKeyOrNull(element, keyMagnus, person);

        public XElement FormFeltByNameCommaSeparated(string keyMagnus, string valgtPerson) => DoGetFeltByNameCommaSeparated(_xdocDatafile, keyMagnus, valgtPerson);

        /// <summary>
        /// Always resolves the field for person 1, whatever the command line selects.
        /// </summary>
        public virtual XElement GetVirksomhedsFelt(XElement xmlVirksomhed, string keyMagnus) => _formFieldResolver.FieldByKeyOrNull(xmlVirksomhed, keyMagnus, 1);

        /// <summary>
        /// Looks only in the first element and throws when the sequence is empty. SingleOrDefault
        /// checks every FIELD, so a nameless FIELD throws, and so do two fields matching keyMagnus.
        /// </summary>
        public XElement GetFelt(IEnumerable<XElement> elements, string keyMagnus) => elements.ElementAt(0).Descendants("FIELD").SingleOrDefault(e =>
        {
            string nameAttribute = e.Attribute("name")?.Value;
            if (nameAttribute == null) throw new InvalidOperationException("element without name");
            return nameAttribute == keyMagnus;
        });

        public XElement GetFormWithTwoFieldsOrNull(string uniqueNovaValue, string skatNovaId) => DoGetFormWithTwoFieldsOrNull(_xdocDatafile, _formFieldResolver, Person, uniqueNovaValue, skatNovaId);

        /// <summary>
        /// Maps a spec form's name prefix to the field that holds its amount. "" means the form
        /// kind is unknown, and DoGetSpecIndices then yields no indices.
        /// </summary>
        internal static string ResolveMandatoryFieldFromFormAttributeValueOrEmptyString(XElement xml)
        {
            string ResolveMandatoryFormField(string formName)
            {
                if (formName.StartsWith("UNDERSPECGAELD")) return "BetaltBeloeb";
                if (formName.StartsWith("UNDERSPECSERVICE")) return "BeloebExMoms";
                if (formName.StartsWith("UNDERSPECUNDERHOLD")) return "SamletBelob";
                return "";
            }

            string nameAttribute = xml.Attribute("name")?.Value;
            if (nameAttribute == null) return "";
            return ResolveMandatoryFormField(nameAttribute);
        }

        /// <summary>
        /// Returns "" both when c is missing and when it is the first character. For example,
        /// ("a.b", '.') gives "a" and (".b", '.') gives "".
        /// </summary>
        internal static string StringBefore(string s, char c)
        {
            int indexOf = s.IndexOf(c);
            if (indexOf > 0) return s.Substring(0, indexOf);
            else return "";
        }

        /// <summary>
        /// Follows the same rule as StringBefore: ("a,b", ',') gives "b", while a leading or
        /// missing separator gives "".
        /// </summary>
        internal static string StringAfter(string s, char c)
        {
            int indexOf = s.IndexOf(c);
            if (indexOf > 0) return s.Substring(indexOf + 1);
            else return "";
        }

        /**
 * Fields from nova attributes is inserted into form in order to extend with a virtual field
 * likewise hard coded mappings.
 */
        private XElement AppendVirtualFields(XElement formElement)
        {
            // Changes formElement in place, so callers pass a copy when the document must stay
            // unchanged.
            List<XElement> attributes = formElement.Elements("ATTRIBUTE").ToList();

            if (attributes.Any())
            {

                foreach (XElement element in attributes.SelectMany(_attributeParser.Convert))
                {
                    formElement.Add(element);
                }
            }
            return formElement;
        }

        internal IEnumerable<XElement> FilterAktierOgInvesteringsbeviserAndRenterOgFormue(IEnumerable<XElement> forms, Func<XElement, string, string, bool> formContainsFieldWithValue, int person)
        {
            // Person 1 gives "2"; any other value gives "1".
            string otherPerson = (person == 1 ? 2 : 1).ToString();

            foreach (XElement form in forms)
            {
                // Only an explicit tag for the other person excludes a form; forms without
                // 1:PersonNummer pass.
                bool isNotFormForOtherPerson = !formContainsFieldWithValue(form, "1:PersonNummer", otherPerson);
                if (isNotFormForOtherPerson)
                {
                    XElement xElement = AppendVirtualFields(new XElement(form));
                    yield return xElement;
                }
            }
        }

        /// <summary>
        /// Static and lazy; it yields the original elements without copying them.
        /// </summary>
        internal static IEnumerable<XElement> FilterUdenlandskeLoenindkomster(
            IEnumerable<XElement> udenlandskeLoenindkomster, Func<XElement, string, string, bool> formContainsFieldWithValue, int person)
        {
            string otherPerson = (person == 1 ? 2 : 1).ToString();

            foreach (XElement udenlandskeLoenindkomst in udenlandskeLoenindkomster)
            {
                bool isNotFormForOtherPerson = !formContainsFieldWithValue(udenlandskeLoenindkomst, "1:PersonNummer", otherPerson);

                // Only the exact value "False" excludes a form; a missing field keeps it.
                bool isNotFormExcludedFromSaPro = !formContainsFieldWithValue(udenlandskeLoenindkomst, "1:DataTilSaPro", "False");
                if (isNotFormForOtherPerson && isNotFormExcludedFromSaPro)
                {
                    yield return udenlandskeLoenindkomst;
                }
            }
        }

        /// <summary>
        /// Scans forms in document order and stops at the first form that has a FIELD whose value
        /// equals uniqueNovaValue. SingleOrDefault throws when one form has two such fields. If the
        /// second field cannot be resolved, it returns null without trying later forms.
        /// </summary>
        internal static XElement DoGetFormWithTwoFieldsOrNull(XDocument document,
                                                              IFormFieldResolver fieldResolver,
                                                              int person,
                                                              string uniqueNovaValue,
                                                              string skatNovaId)
        {
            foreach (XElement element in document.Descendants("FORM"))
            {
                XElement eFelt = element.Descendants("FIELD").SingleOrDefault(x =>
                    x.Attribute("value")?.Value == uniqueNovaValue);

                if (eFelt != null)
                {
                    XElement desiredElementOrNull = fieldResolver.FieldByKeyOrNull(element, skatNovaId, person);
                    if (desiredElementOrNull == null)
                    {
                        Log.Error("Could not resolve matching Skat field for unique novaid " + uniqueNovaValue +
                            ". Search for match by novaid " + skatNovaId);
                        return null;
                    }

                    var xelement = new XElement(element);
                    // Removes child elements but keeps the form's own attributes, such as its
                    // name, on the copy.
                    xelement.Elements().Remove();
                    // eFelt still belongs to the original form, so LINQ to XML adds a clone and
                    // the document stays intact.
                    xelement.Add(eFelt);
                    xelement.Add(desiredElementOrNull);
                    return xelement;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the file named by the "data" argument. Any failure is only logged, so callers get
        /// no exception and later views meet a null document.
        /// </summary>
        public void Initialize()
        {
            try
            {
                string strDatafile = _args["data"];
                SetDataDocument(_fileSystem.LoadXDocFromFile(strDatafile));
            }
            catch (Exception e)
            {
                Log.Error("could not initialize xml data");
                Log.Error(e);
            }
        }

        /// <summary>
        /// Compares only the serialized documents, ignoring arguments and collaborators. Two
        /// instances with no document are equal.
        /// </summary>
        public bool AreEqual(NovaXml other)
        {
            if (other == null) return false;
            var otherXmlDataIsNull = other._xdocDatafile == null;
            if (_xdocDatafile == null) return otherXmlDataIsNull;
            if (otherXmlDataIsNull) return false;
            return _xdocDatafile.ToString() == other._xdocDatafile.ToString();
        }

        /// <summary>
        /// IsDanishEjendom requires an explicit 1:Dansk "True", so a property without that field is
        /// left out here but counts as Danish in Ejendom.
        /// </summary>
        public IEnumerable<XElement> GetDanskeEjendomme()
        {
            return GetEjendomme().Where(IsDanishEjendom);
        }

        public void SetDataDocument(XDocument data)
        {
            _xdocDatafile = data ?? throw new ArgumentNullException("data");
        }

        /// <summary>
        /// An existing attribute is never overwritten, even when its value differs.
        /// </summary>
        internal static void AppendAttributeIfNotFound(XElement element, string name, string value)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
            {
                element.Add(new XAttribute(name, value));
            }
        }

        private IEnumerable<XElement> BuildServicefradragRenteudgiftOrUnderholdsbidragElementWithForms(string name, string novaXmlId)
        {
            return BuildFormsWithIndexesForServicefradragRenteudgiftOrUnderholdsbidrag(name, novaXmlId, Person, 
                    FindSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull);
        }

        /// <summary>
        /// Yields one element named bidragTypeName per spec index, each carrying an Index attribute
        /// and the spec form. For example, numeric fields "1:0:BetaltBeloeb" and "1:3:BetaltBeloeb"
        /// give two elements, with Index 0 and Index 3. An empty sequence comes back when no spec
        /// form is found.
        /// </summary>
        internal static IEnumerable<XElement> BuildFormsWithIndexesForServicefradragRenteudgiftOrUnderholdsbidrag(string bidragTypeName, 
                                                                                       string novaXmlId, 
                                                                                       int person,
                                                                                       Func<string, int, XElement> findSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull )
        {
            XElement xSpecForm = findSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(novaXmlId, person);
            if (xSpecForm == null) return Enumerable.Empty<XElement>();
            else
            {
             return BuildIndexedForms(xSpecForm);
            }

            IEnumerable<XElement> BuildIndexedForms(XElement specForm)
            {
                List<int> specIndices = GetSpecIndices(specForm);
                foreach (int i in specIndices)
                {
                    var eServicefradrag = new XElement(bidragTypeName);
                    eServicefradrag.Add(new XAttribute(Index, i));
                    // specForm belongs to the document, so each Add attaches a separate clone.
                    eServicefradrag.Add(specForm);
                    yield return eServicefradrag;
                }
            }
        }

        /// <summary>
        /// Attributes("name").SingleOrDefault works only as a null check, because XML allows one
        /// attribute of a given name per element.
        /// </summary>
        private IEnumerable<XElement> GetVirksomhed(int person) =>
            _xdocDatafile.Descendants("FORM")
                .Where(e =>
                           e.HasAttributes &&
                           e.Attributes("name").SingleOrDefault() != null &&
                           e.Attribute("name").Value.StartsWith(Virkregnopl));

        internal static IEnumerable<XElement> FormsByName(XContainer xContainer, string name) => xContainer.Descendants("FORM").Where(x => AttributeValueStartsWith(x, name));

        /// <summary>
        /// A form without a name is compared as "", so it matches only an empty prefix.
        /// </summary>
        internal static bool AttributeValueStartsWith(XElement e, string startsWith) => (e.Attribute("name")?.Value ?? "").StartsWith(startsWith);

        internal IEnumerable<XElement> GetEjendomme() => _xdocDatafile.Descendants("FORM").Where(e => AttributeValueStartsWith(e, Ejendommeinput));

        private IEnumerable<XElement> GetUdenlandskIndkomstFradragVirk() => _xdocDatafile.Descendants("FORM").Where(x => AttributeValueStartsWith(x, Inputudlindk));

        private static bool IsUdenlandskAndelMarkedWithPersonNummer(XElement xmlUdenlandsk, int person)
        {
            // SingleOrDefault throws when a form has two 1:PersonNummer fields. A person other
            // than 1 or 2 never matches.
            XElement xElement = xmlUdenlandsk.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name")?.Value == "1:PersonNummer");

            if (xElement == null) return false;

            string personString = xElement.Attribute("value")?.Value;

            if (person == 1 && personString == "1") return true;
            if (person == 2 && personString == "2") return true;

            return false;
        }

        internal double GetEjendomAndel(XElement xmlEjendom, int person)
        {
            double ejendomsAndel = 0;
            string name = "1:EjerAndel_" + Convert.ToString(person);
            XElement xElement = xmlEjendom.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name").Value == name);

            if (xElement != null)
            {
                ejendomsAndel = Convert.ToDouble(xElement.Attribute("value").Value);
            }

            return ejendomsAndel;
        }

        /// <summary>
        /// Only the value 2 counts. Text that is not an integer is swallowed and read as 0, and so
        /// is a missing value, because Convert.ToInt32 turns a null string into 0.
        /// </summary>
        internal bool GetEjendomToFamiliehusBenyttelseskode2(XElement xmlEjendom, int person)
        {
            bool familihus2 = false;
            string name = "1:ToFamiliehusBenyttelseskode";
            XElement xElement = xmlEjendom.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name").Value == name);

            if (xElement != null)
            {
                int value = 0;
                try
                {
                    value = Convert.ToInt32(xElement.Attribute("value")?.Value);
                }
                catch (Exception)
                {
                }

                familihus2 = value == 2;
            }

            return familihus2;
        }

        /// <summary>
        /// Returns 100 when the person's flag is exactly "True" and 0 otherwise. Callers only test
        /// the result against zero.
        /// </summary>
        private double GetVirksomhedAndel(XElement xmlVirksomhed, int person)
        {
            string name;
            double virksomhedsAndel = 0;

            if (person == 1)
            {
                name = "1:Person1";
            }
            else
            {
                name = "1:Person2";
            }

            XElement xElement = xmlVirksomhed.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name").Value == name);

            if (xElement != null)
            {
                if (xElement.Attribute("value").Value == NovaTrue)
                {
                    virksomhedsAndel = 100;
                }
                else
                {
                    virksomhedsAndel = 0;
                }
            }

            return virksomhedsAndel;
        }


        /// <summary>
        /// Returns "" when there is no 1:EjendomsNr field; Single throws when there are two.
        /// </summary>
        private string GetEjendomNr(XElement ejendom)
        {
            Func<XElement, bool> whereClause = e => e.Attribute("name").Value == "1:EjendomsNr";

            if (ejendom.Descendants("FIELD").Any(whereClause))
            {
                return ejendom.Descendants("FIELD").Where(whereClause).Single().Attribute("value").Value;
            }

            return "";
        }

        /// <summary>
        /// Requires a 1:Dansk field whose value is exactly "True".
        /// </summary>
        internal static bool IsDanishEjendom(XContainer ejendom) => ejendom.Descendants("FIELD")
                                                       .Any(x =>
                                                                Dansk1.Equals(x.Attribute("name")?.Value) &&
                                                                NovaTrue.Equals(
                                                                    x.Attribute("value")?.Value));

        /// <summary>
        /// A property with no 1:Dansk field counts as Danish; otherwise the single such field must
        /// read "True".
        /// </summary>
        private bool GetEjendomDanish(XElement ejendom)
        {
            Func<XElement, bool> whereClause = e => e.Attribute("name").Value == Dansk1;

            return !ejendom.Descendants("FIELD").Any(whereClause) ||
                   ejendom.Descendants("FIELD").Where(whereClause).Single().Attribute("value").Value == NovaTrue;
        }

        /// <summary>
        /// Returns "" when there is no 1:CvrNummer field; Single throws when there are two.
        /// </summary>
        private string GetVirksomhedNr(XElement virksomhed)
        {
            Func<XElement, bool> whereClause = e => e.Attribute("name").Value == "1:CvrNummer";

            if (virksomhed.Descendants("FIELD").Any(whereClause))
            {
                return virksomhed.Descendants("FIELD").Where(whereClause).Single().Attribute("value").Value;
            }

            return "";
        }

        /// <summary>
        /// Returns an empty list for a null form or a form kind with no known amount field;
        /// otherwise the indices are collected eagerly into a list.
        /// </summary>
        internal static List<int> DoGetSpecIndices(XElement formFromSpecDefinition, Func<XElement, string> resolveMandatoryFieldFromFormAttributeValueOrEmptyString)
        {
            if (formFromSpecDefinition == null) return Enumerable.Empty<int>().ToList();

            string mandatoryFieldName = resolveMandatoryFieldFromFormAttributeValueOrEmptyString(formFromSpecDefinition);
            if (mandatoryFieldName == "") return Enumerable.Empty<int>().ToList();

            return SpecIndicesWithValue(formFromSpecDefinition, mandatoryFieldName).ToList();
        }

        internal static List<int> GetSpecIndices(XElement formFromSpecDefinition) => DoGetSpecIndices(formFromSpecDefinition, ResolveMandatoryFieldFromFormAttributeValueOrEmptyString);

        /// <summary>
        /// Reads direct FIELD children only. A name such as "1:2:BetaltBeloeb" with value "150"
        /// yields 2. "1:2:XBetaltBeloeb" passes EndsWith but fails the exact check on the third
        /// part. A matching field without a value attribute throws, and a value that is not numeric
        /// is skipped.
        /// </summary>
        internal static IEnumerable<int> SpecIndicesWithValue(XContainer specForm, string searchFieldName)
        {
            foreach (XElement xFld in specForm.Elements("FIELD").Where(x => (x.Attribute("name")?.Value ?? "").EndsWith(searchFieldName)))
            {
                string[] keyParts = xFld.Attribute("name")?.Value.Split(Colon);
                if (keyParts == null) continue;
                if (keyParts.Length != 3) continue; // expected to have 3 elements like 1:2:FELT_485#.BeloebRenter
                if (keyParts[2] != searchFieldName) continue;
                int? indexOrNull = Numbers.ConvertToInt(keyParts[1]);
                if (indexOrNull == null) continue;

                string strValue = xFld.Attribute("value")?.Value;
                if (strValue == null) throw new InvalidOperationException($"Field without value found {xFld}");

                if (Numbers.TryParseDouble(strValue, out double _))
                {
                    yield return indexOrNull.Value;
                }
            }
        }

        private XElement FindSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(string novaXmlId, int person)
        {
            // Only the part before '.' is used, so
            // "INPUTDKINDKSLUT:1,1:Felt485_#.1:#:RenteudgiftType" becomes
            // "INPUTDKINDKSLUT:1,1:Felt485_#".
            string novaIdForFormWithSpec = StringBefore(novaXmlId, '.');

            string formName = StringBefore(novaIdForFormWithSpec, ',');
            // The '#' becomes the person number, for example "1:Felt485_1" for person 1.
            string fieldNameWithPerson = StringAfter(novaIdForFormWithSpec, ',').Replace("#", Convert.ToString(person));

            return ResolveSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(formName, fieldNameWithPerson);
        }

        private XElement ResolveSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(string formName, string fieldNameWithPerson)
        => ResolveSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(_xdocDatafile, formName, fieldNameWithPerson);

        /// <summary>
        /// Two lookups: the input form by exact name, then its field, whose spec attribute names
        /// the spec form. A missing form, field or spec attribute returns null, and duplicate names
        /// throw in SingleOrDefault.
        /// </summary>
        internal static XElement ResolveSpecFormForServicefradragRenteudgiftUnderholdsbidragOrNull(
            XDocument xDocument, string formInputdkindkslutName, string fieldNameWithPerson)
        {
            XElement xFormInputdkindkslut =
                xDocument.Descendants("FORM").SingleOrDefault(e => e.Attribute("name")?.Value == formInputdkindkslutName);

            if (xFormInputdkindkslut == null) return null;

            XElement eInput =
                xFormInputdkindkslut.Descendants("FIELD")
                                    .SingleOrDefault(e => e.Attribute("name")?.Value == fieldNameWithPerson);

            if (eInput == null) return null;

            string specAttributeValue = eInput.Attribute("spec")?.Value ?? "";

            if (specAttributeValue == "") return null;

            return xDocument.Descendants("FORM").SingleOrDefault(e => e.Attribute("name")?.Value == specAttributeValue);
        }

        /// <summary>
        /// keyMagnus is "FORM.FIELD" or "FORM,FIELD", and a '.' after the first character wins over
        /// any comma. For example, "INPUTDKINDKSLUT:1,1:Felt485_#" with "2" gives form
        /// "INPUTDKINDKSLUT:1" and field "1:Felt485_2". A key with neither separator throws.
        /// </summary>
        internal static XElement DoGetFeltByNameCommaSeparated(XDocument novaXDocument, string keyMagnus, string valgtPerson)
        {
            string GetForm(int indexOf, string key)
            {
                if (indexOf > 0) return key.Substring(0, indexOf);
                else return "";
            }

            string GetField(int indexOf, string key, string person)
            {
                // The form prefix is stripped only when the separator sits past index 1; otherwise
                // the whole key is used as the field name.
                if (indexOf > 1) key = key.Substring(indexOf + 1);

                indexOf = key.IndexOf("#", StringComparison.Ordinal);
                // '#' is replaced only when it appears after the first character, and then every
                // occurrence is replaced.
                if (indexOf > 0) key = key.Replace("#", person);
                return key;
            }

            int indexOfDotOrComma(string key)
            {
                int indexOf = key.IndexOf('.');
                if (indexOf > 0) return indexOf;
                indexOf = key.IndexOf(',');
                if (indexOf < 0) throw new InvalidOperationException("unable to resolve felt from: " + keyMagnus + ".");
                return indexOf;
            }

            int separatorIndex = indexOfDotOrComma(keyMagnus);

            // Only FORM elements under Data elements are searched, unlike the other lookups, which
            // search the whole document.
            var dataElements = novaXDocument.Descendants(DataXName).ToList();

            string form = GetForm(separatorIndex, keyMagnus);

            XElement xForm =
                dataElements.Descendants("FORM")
                        .Where(e => e.Attribute("name")?.Value == form)
                        .SingleOrDefault();

            if (xForm == null) return null;

            string field = GetField(separatorIndex, keyMagnus, valgtPerson);

            XElement xFelt = xForm.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name")?.Value == field);
            return xFelt;
        }

        /// <summary>
        /// The new instance shares the collaborators but has no document until Initialize or
        /// SetDataDocument is called on it.
        /// </summary>
        public static NovaXml From(NovaXml other)
        {
            return new NovaXml(other._args, other._fileSystem, other._formFieldResolver, other._attributeParser);
        }
    }
}
