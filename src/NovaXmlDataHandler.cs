/*
 * Reads a tax data XML file made of FORM and FIELD elements, then picks out and marks the forms
 * for businesses, properties and foreign income that belong to the person chosen on the command
 * line. Initialize or SetDataDocument must run first, because every query reads the stored
 * document and throws a NullReferenceException while it is null. The query properties are lazy.
 * Forms are filtered and given CvrNummer or EjendomsNr attributes only while a caller enumerates,
 * and those attributes are written into the loaded document itself. Shares, person markers and the
 * Danish flag are found by exact FIELD names. Deduction lists follow a "spec" attribute to other
 * forms and count numbered fields that hold a positive Danish-format value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Io;
using log4net;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// klasse til at håndtere NOVA-Xml-datafilen (som kommer fra skat)
    /// </summary>
    internal class NovaXmlDataHandler : IXmlDataHandler, IXmlTaxData, IDateFormat
    {
        public static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used only to parse field values when counting and indexing numbered fields, so
        /// "1.500,50" reads as 1500.5. Other numeric reads use Convert with the current culture.
        /// </summary>
        private static readonly CultureInfo DanishCultureInfo = new CultureInfo("da-DK");
        private const string DataXName = "Data";
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;
        private readonly IFormFieldResolver _formFieldResolver;
        /// <summary>
        /// Stays null until Initialize or SetDataDocument runs. A copy made by From starts without
        /// a document.
        /// </summary>
        private XDocument _xdocDatafile;

        /// <summary>
        /// Evaluated again from the command-line arguments on every access, so each property
        /// enumeration uses the current person number.
        /// </summary>
        private int Person => SaproUtil.PersonFromParameter(_args);

        public NovaXmlDataHandler(ICommandlineArgs args, IFileSystem fileSystem, IFormFieldResolver formFieldResolver)
        {
            // All three dependencies are required. From passes them on to a fresh instance, so
            // none of them may be null.
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _formFieldResolver = formFieldResolver ?? throw new ArgumentNullException(nameof(formFieldResolver));
        }

        /// <summary>
        /// metode til at initialisere NovaXmlDataHandler-objektet
        /// </summary>
        public void Initialize()
        {
            //-- læs nova-xml-data-filen (som sendes fra skat)
            try
            {
                // The file path comes from the "data" command-line argument. Any failure to read
                // or parse it is logged twice, once as a message and once as the exception, and
                // then rethrown so the caller still sees it.
                var filnavn = _args["data"];
                SetDataDocument(_fileSystem.LoadXDocFromFile(filnavn));
            }
            catch (Exception ex)
            {
                Log.Error("could not initialize xml data");
                Log.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Compares only the loaded documents, through their formatted serialized text. The
        /// dependencies are not compared. Two handlers with no document count as equal, and a
        /// handler with a document never equals one without.
        /// </summary>
        public bool AreEqual(NovaXmlDataHandler other)
        {
            if (other == null)
            {
                return false;
            }

            var otherXdocDatafileIsNull = other._xdocDatafile == null;

            if (_xdocDatafile == null)
            {
                return otherXdocDatafileIsNull;
            }

            if (otherXdocDatafileIsNull)
            {
                return false;
            }

            return _xdocDatafile.ToString(SaveOptions.None) == other._xdocDatafile.ToString(SaveOptions.None);

        }

        /// <summary>
        /// metoden henter danske ejendomme i xml-datafilen
        /// </summary>
        /// <returns>en IEnumerable<XElement> der indeholder danske ejendomme i xml-datafilen</returns>
        public IEnumerable<XElement> GetDanskeEjendomme()
        {
            // Uses the strict test, IsDanishEjendom, which needs a "1:Dansk" field whose value is
            // exactly "True". A property with no such field is left out here, while the Ejendom
            // property would still treat it as Danish.
            return GetEjendomme().Where(IsDanishEjendom);
        }

        /// <summary>
        /// metode til at sætte xml-dokumentet med data
        /// </summary>
        /// <param name="data">xml-dokumentet</param>
        public void SetDataDocument(XDocument data)
        {
            // Replaces any document already loaded. Attributes added by earlier enumerations stay
            // in the old document and are not carried over.
            _xdocDatafile = data ?? throw new ArgumentNullException(nameof(data));
        }

        public string DateFormat
        {
            get
            {
                // SingleOrDefault throws if the file holds more than one Meta element. With no
                // Meta element, or no DateFormat attribute, the result is an empty string.
                var meta = _xdocDatafile.Descendants("Meta").SingleOrDefault();
                return meta?.Attribute("DateFormat")?.Value ?? "";
            }
        }

        /// <summary>
        /// Property der returnerer en virksomhed
        /// </summary>
        public IEnumerable<XElement> Virksomhed
        {
            get
            {
                // Every FORM whose name starts with "VIRKREGNOPL" is a candidate. A form is
                // yielded only when the current person's marker field holds "True", which
                // GetVirksomhedAndel turns into a share of 100.
                var xmlVirksomheder = GetVirksomhed(Person);
                foreach (var xmlVirksomhed in xmlVirksomheder)
                {
                    var virksomhedAndel = GetVirksomhedAndel(xmlVirksomhed, Person);
                    if (virksomhedAndel > 0)
                    {
                        var virksomhedCvrNr = GetVirksomhedNr(xmlVirksomhed);
                        Log.Debug("Parse virksomhed senr./cpr:  " + virksomhedCvrNr);
                        // The CVR number is copied from the "1:CvrNummer" field onto the form as
                        // an attribute, and it is an empty string when that field is missing. An
                        // attribute that already exists is kept, so enumerating a second time does
                        // not fail on a duplicate attribute.
                        AppendAttributeIfNotFound(xmlVirksomhed, "CvrNummer", virksomhedCvrNr);

                        yield return xmlVirksomhed;
                    }
                }
            }
        }

        /// <summary>
        /// Property der returnerer en udenlandsk indkomst og fradrag
        /// </summary>
        public IEnumerable<XElement> UdenlandskIndkomstOgFradrag
        {
            get
            {
                // Keeps only the foreign-income forms whose "1:PersonNummer" field equals the
                // current person number.
                return GetUdenlandskIndkomstFradragVirk().Where(x => IsUdenlandskAndelMarkedWithPersonNummer(x, Person));
            }
        }

        /// <summary>
        /// Property der returnerer en udenlandsk løn
        /// </summary>
        public IEnumerable<XElement> UdenlandskeLoenindkomster
        {
            get
            {
                return _xdocDatafile.Descendants("FORM")
                    .Where(x => AttributeValueStartsWith(x, Inputudlindk));
            }
        }

        public IEnumerable<XElement> UdenlandskIndkomstOgFradragNy
        {
            get
            {
                return _xdocDatafile.Descendants("FORM")
                    .Where(x => AttributeValueStartsWith(x, Inputudlindk));
            }
        }

        /// <summary>
        /// Adding a second attribute with the same name would throw in LINQ to XML. Checking first
        /// keeps the yielding properties safe to enumerate more than once. When the attribute
        /// exists, its value is left as it was, even if the new value differs.
        /// </summary>
        internal static void AppendAttributeIfNotFound(XElement element, string name, string value)
        {
            if (element.Attribute(name) == null)
            {
                element.Add(new XAttribute(name, value));
            }
        }

        /// <summary>
        /// Property der returnerer en ejendom
        /// </summary>
        public IEnumerable<XElement> Ejendom
        {
            get
            {
                // A property qualifies when the person's "1:EjerAndel_<person>" share is above
                // zero, or when "1:ToFamiliehusBenyttelseskode" is 2, and it also counts as
                // Danish. For example, a share of 0 with code 2 still qualifies.
                Log.Info("Resolve ejendomme from tax");
                var xmlEjendomme = GetEjendomme();
                foreach (var xmlEjendom in xmlEjendomme)
                {
                    var ejendomsandel = GetEjendomAndel(xmlEjendom, Person);
                    var familiehusBenyttelseskode2 = GetEjendomToFamiliehusBenyttelseskode2(xmlEjendom, Person);

                    if (ejendomsandel > 0 | familiehusBenyttelseskode2)
                    {
                        var ejendomsNr = GetEjendomNr(xmlEjendom);
                        // This is the loose test: a property with no "1:Dansk" field counts as
                        // Danish here, unlike in GetDanskeEjendomme.
                        var danskEjendom = GetEjendomDanish(xmlEjendom);
                        if (danskEjendom)
                        {
                            // til Ejendom
                            Log.Info("Ejendomsandel eksisterer");
                            AppendAttributeIfNotFound(xmlEjendom, "EjendomsNr", ejendomsNr);
                            yield return xmlEjendom;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property der returnererer ejendomme beliggende i udlandet
        /// </summary>
        public IEnumerable<XElement> EjendomIUdlandet
        {
            get
            {
                var xmlEjendomme = GetEjendomme();
                foreach (var xmlEjendom in xmlEjendomme)
                {
                    var danskEjendom = GetEjendomDanish(xmlEjendom);
                    // A property is foreign here only when a "1:Dansk" field exists and is not
                    // "True", and the person also owns a share above zero. The family-house code
                    // plays no part in this test.
                    if (!danskEjendom && GetEjendomAndel(xmlEjendom, Person) > 0)
                    {
                        var ejendomNr = GetEjendomNr(xmlEjendom);
                        AppendAttributeIfNotFound(xmlEjendom, "EjendomsNr", ejendomNr);
                        yield return xmlEjendom;
                    }
                }
            }
        }

        /// <summary>
        /// Property der returnererer servicefradrag
        /// </summary>
        public IEnumerable<XElement> Servicefradrag => DoGetServicefradragRenteudgiftUnderholdsbidrag("Servicefradrag","INPUTDKINDKSLUT:1,1:Felt460Brutto_#.1:#:BoligType");

#pragma warning disable CS1570 // XML comment has badly formed XML
        /// <summary>
        /// Property der returnerer renteudgifter af andelsgæld
        /// </summary>
        public IEnumerable<XElement> RenteudgifterAfAndenGaeld => DoGetServicefradragRenteudgiftUnderholdsbidrag("RenteudgifterAfAndenGaeld", "INPUTDKINDKSLUT:1,1:Felt485_#.1:#:RenteudgiftType");

#pragma warning restore CS1570 // XML comment has badly formed XML
        /// <summary>
        /// Property der returnererer underholdsbidrag
        /// </summary>
        public IEnumerable<XElement> Underholdsbidrag => DoGetServicefradragRenteudgiftUnderholdsbidrag("Underholdsbidrag", "INPUTDKINDKSLUT:1,1:Felt411_#.1:#:BidragType");

        /// <summary>
        /// Metode der laver linq xml elementer fra nova xml elementer. 
        /// </summary>
        /// <param name="name">xml elementerne får dette navn</param>
        /// <param name="novaXmlId">nova xml id </param>
        IEnumerable<XElement> DoGetServicefradragRenteudgiftUnderholdsbidrag(string name, string novaXmlId)
        {
            // The list is materialized because the count, the index lookups and every output
            // element read it again.
            var elements = GetServicefradragRenteudgiftUnderholdsbidrag("not_used_id", novaXmlId, Person).ToList();
            // For example, if the spec form has fields "1:2:BoligType"="0", "1:4:BoligType"="3"
            // and "1:7:BoligType"="1,5", then antal is 2. The loop then yields two elements, with
            // Index 4 and Index 7.
            var antal = GetNumberOfFieldsWithNumericValueAndSpecType(elements);
            for (var i = 0; i < antal; i++)
            {
                var idx = GetIndex(elements, i);
                var ret = new XElement(name);
                ret.Add(new XAttribute(Index, idx));
                // Every yielded element gets the whole set of spec forms as its content. Only the
                // Index attribute tells the yielded elements apart.
                ret.Add(elements);
                yield return ret;
            }
        }

        IEnumerable<XElement> GetVirksomhed(int person)
        {
            // The name test is a prefix match, so numbered forms like those starting with
            // "VIRKREGNOPL" all qualify. A form without a name attribute is skipped, and
            // SingleOrDefault handles the attribute lookup.
            return _xdocDatafile.Descendants("FORM").Where(e =>
              e.HasAttributes
              && e.Attributes("name").SingleOrDefault() != null
              && e.Attribute("name").Value.StartsWith(Virkregnopl)
              );
        }

        /// <summary>
        /// These are the attribute names written onto yielded forms, and callers can read them
        /// back.
        /// </summary>
        internal const string CvrNummer = "CvrNummer";
        public const string EjendomsNr = "EjendomsNr";
        public const string Index = "Index";
        /// <summary>
        /// FORM name prefixes are matched with StartsWith. "1:Dansk" and "True" are matched exactly
        /// and case-sensitively.
        /// </summary>
        const string Virkregnopl = "VIRKREGNOPL";
        internal const string Ejendommeinput = "EJENDOMMEINPUT";
        const string Inputudlindk = "INPUTUDLINDK";
        internal const string Dansk1 = "1:Dansk";
        internal const string NovaTrue = "True";

        internal static bool AttributeValueStartsWith(XElement e, string startsWith)
        {
            // A form with no name attribute is compared as an empty string. It therefore matches
            // only an empty prefix.
            return (e.Attribute("name")?.Value ?? "").StartsWith(startsWith);
        }

        public IEnumerable<XElement> GetEjendomme()
        {
            return _xdocDatafile.Descendants("FORM").Where(e => AttributeValueStartsWith(e, Ejendommeinput));
        }

        private IEnumerable<XElement> GetUdenlandskIndkomstFradragVirk()
        {
            return _xdocDatafile.Descendants("FORM").Where(x => AttributeValueStartsWith(x, Inputudlindk));
        }

        static bool IsUdenlandskAndelMarkedWithPersonNummer(XElement xmlUdenlandsk, int person)
        {
            // SingleOrDefault throws when a form holds two "1:PersonNummer" fields. Only the
            // values "1" and "2" can match, so any other person number always returns false.
            var person1Field = xmlUdenlandsk.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name")?.Value == "1:PersonNummer");
            if (person1Field == null)
            {
                return false;
            }

            var value = person1Field.Attribute("value")?.Value;
            if (person == 1 && value == "1")
            {
                return true;
            }
            if (person == 2 && value == "2")
            {
                return true;
            }

            return false;
        }


        internal virtual double GetEjendomAndel(XElement xmlEjendom, int person)
        {
            double ejendomAndel = 0;
            var fieldName = "1:EjerAndel_" + Convert.ToString(person);
            var andel = xmlEjendom.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name").Value == fieldName);
            if (andel != null)
            {
                ejendomAndel = Convert.ToDouble(andel.Attribute("value").Value);
            }

            return ejendomAndel;
        }

        internal virtual bool GetEjendomToFamiliehusBenyttelseskode2(XElement xmlEjendom, int person)
        {
            bool ret = false;
            var person1Field = 
                "1:ToFamiliehusBenyttelseskode";
            // A value that cannot be converted to an integer is treated as 0, so only a clean "2"
            // makes the result true.
            var andel = xmlEjendom.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name").Value == person1Field);
            if (andel != null)
            {
                var andelInt = 0;
                try
                {
                    andelInt = Convert.ToInt32(andel.Attribute("value").Value);
                }
                catch (Exception)
                {
                    //ignored
                }

                ret = (andelInt == 2) ? true : false;
            }

            return ret;
        }

        double GetVirksomhedAndel(XElement xmlVirksomhed, int person)
        {
            string fieldName;

            double virksomhedAndel = 0;
            // Any person number other than 1 reads the "1:Person2" field. The share is all or
            // nothing: 100 when the value is exactly "True", and 0 otherwise or when the field is
            // missing.
            if (person == 1)
            {
                fieldName = "1:Person1";
            }
            else
            {
                fieldName = "1:Person2";
            }

            var felt = xmlVirksomhed.Descendants("FIELD")
                .SingleOrDefault(e => e.Attribute("name").Value == fieldName);
            if (felt != null)
            {
                if (felt.Attribute("value").Value == NovaTrue)
                {
                    virksomhedAndel = 100;
                }
                else
                {
                    virksomhedAndel = 0;
                }
            }

            return virksomhedAndel;
        }

        string GetEjendomNr(XElement ejendom)
        {
            Func<XElement, bool> selector = e => e.Attribute("name").Value == "1:EjendomsNr";
            // The field is looked for first with Any, and Single then throws if the number field
            // appears twice. A missing field gives an empty string, which still gets written as
            // the attribute value.
            if (ejendom.Descendants("FIELD").Any(selector))
            {
                return ejendom.Descendants("FIELD").Where(selector).Single().Attribute("value").Value;
            }

            return "";
        }

        internal static bool IsDanishEjendom(XContainer ejendom)
        {
            // The name and value attributes are read with null-safe access, so FIELD elements
            // without them are simply skipped instead of throwing.
            return ejendom.Descendants("FIELD").Any(x => Dansk1.Equals(x.Attribute("name")?.Value) && NovaTrue.Equals(x.Attribute("value")?.Value));
        }

        static bool IsUdenlandskEjendom(XContainer ejendom)
        {
            return !IsDanishEjendom(ejendom);
        }

        bool GetEjendomDanish(XElement ejendom)
        {
            Func<XElement, bool> selector = e => e.Attribute("name").Value == Dansk1;
            // Returns true when no "1:Dansk" field exists, or when that field's value is "True".
            // Single throws if the field appears more than once.
            return !ejendom.Descendants("FIELD").Any(selector) || ejendom.Descendants("FIELD").Where(selector).Single().Attribute("value").Value ==
                   NovaTrue;
        }

        string GetVirksomhedNr(XElement virksomhed)
        {
            Func<XElement, bool> selector = e => e.Attribute("name").Value == "1:CvrNummer";
            if (virksomhed.Descendants("FIELD").Any(selector))
            {
                return virksomhed.Descendants("FIELD").Where(selector).Single().Attribute("value").Value;
            }

            return "";
        }

        internal static int DoGetNumberOfFieldsWithNumericValueAndSpecType(IEnumerable<XElement> xml,
            Func<XElement, string> getNovaMustField)
        {
            // The input is copied to an array because it is read twice: once for the first
            // element, which decides the type suffix, and once for the field scan.
            var xmlIndkomstTybPerson1 = xml as XElement[] ?? xml.ToArray();
            if (!xmlIndkomstTybPerson1.Any())
            {
                return 0;
            }

            var firstElement = xmlIndkomstTybPerson1.First();
            // The suffix to match comes from the first element only, through the supplied
            // function. An empty suffix means nothing can be counted.
            var novaMustField = getNovaMustField(firstElement);
            if (novaMustField == "")
            {
                return 0;
            }

            var cnt = 0;
            foreach (var e in xmlIndkomstTybPerson1.Elements("FIELD"))
            {
                var name = e.Attribute("name")?.Value;
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // Field names have the form "<x>:<line>:<type>". The first two characters are
                // dropped, so "1:4:BoligType" becomes "4:BoligType", and the text after the next
                // colon must equal the required suffix.
                name = name.Substring(2);
                var idx = name.IndexOf(":", StringComparison.Ordinal);
                if (idx == -1)
                {
                    continue;
                }

                if (name.Substring(idx + 1) != novaMustField)
                {
                    continue;
                }

                var value = e.Attribute("value")?.Value;
                if (value == null)
                {
                    // A matching field must carry a value attribute. A missing value stops the
                    // count with an exception instead of being skipped.
                    throw new InvalidOperationException($"Field without value found {e}");
                }

                name = value;

                // Only values that parse as Danish-format numbers above zero are counted. An empty
                // value, "0" or a negative value is skipped. DoGetIndex uses the same rule, so its
                // indexes stay in step with this count.
                if (double.TryParse(name, NumberStyles.Number, DanishCultureInfo, out double id) && id > 0)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        internal static int GetNumberOfFieldsWithNumericValueAndSpecType(IEnumerable<XElement> xml)
        {
            return DoGetNumberOfFieldsWithNumericValueAndSpecType(xml, ApFun.GetNovaMustField);
        }

        /// <summary>
        /// metode der henter et servicefradrag/renteudgift/underholdsbidrag
        /// </summary>
        /// <param name="id">id'et for hhv. BoligType eller RenteudgiftType</param>
        /// <param name="novaXmlId">nova-xml-id'et for hhv. BoligType eller RenteudgiftType (servicefradrag)</param>
        /// <returns>en IEnumerable with servicefradrag/renteudgift/underholdsbidrag</returns>
        IEnumerable<XElement> GetServicefradragRenteudgiftUnderholdsbidrag(string id, string novaXmlId,
            int person)
        {
            var form = ApFun.StringBefore(novaXmlId, '.');
            var formName = ApFun.StringBefore(form, ',');
            // The key is split with the ApFun helpers at '.' and at ','. Every '#' in the part
            // after the comma becomes the person number before the form and field are looked up.
            var person1FieldName = ApFun.StringAfter(form, ',').Replace("#", Convert.ToString(person));

            return ResolveServicefradragRenteudgiftUnderholdsbidrag(formName, person1FieldName);
        }

        IEnumerable<XElement> ResolveServicefradragRenteudgiftUnderholdsbidrag(string formName, string fieldNameWithPerson)
        {
            return DoResolveServicefradragRenteudgiftUnderholdsbidrag(_xdocDatafile ,formName, fieldNameWithPerson);
        }

        /// <summary>
        /// metode der henter et servicefradrag/renteudgift/underholdsbidrag til en person i nova-xml-filen
        /// </summary>
        /// <param name="formName">navnet på formen (f.eks. INPUTDKINDKSLUT:1,1)</param>
        /// <param name="fieldNameWithPerson">"feltnavn+person" (hvis der er et person-par). f.eks. Felt460Brutto_1.1</param>
        /// <returns>en IEnumerable with servicefradrag/renteudgift/underholdsbidrag til en person i nova-xml-filen</returns>
        internal static IEnumerable<XElement> DoResolveServicefradragRenteudgiftUnderholdsbidrag(XDocument xDocument, string formName, string fieldNameWithPerson)
        {
            // SingleOrDefault throws if two forms share formName. A missing form, a missing field
            // or an empty "spec" attribute each give an empty sequence rather than null.
            var form = xDocument.Descendants("FORM")
                .SingleOrDefault(e => e.Attribute("name")?.Value == formName);
            if (form == null)
            {
                return Enumerable.Empty<XElement>();
            }

            var specField = form.Descendants("FIELD") // hent feltet med formnavn og feltnavn
                .SingleOrDefault(e => e.Attribute("name")?.Value == fieldNameWithPerson);

            if (specField == null)
            {
                return Enumerable.Empty<XElement>();
            }

            var specElement = specField.Attribute("spec")?.Value ?? "";
            if (specElement == "")
            {
                return Enumerable.Empty<XElement>();
            }

            // Every form whose name equals the spec value is returned. The query is lazy and is
            // only evaluated when the caller enumerates it.
            var ret = xDocument
                .Descendants("FORM")
                .Where(e => e.Attribute("name")?.Value == specElement);
            return ret;
        }

        /// <summary>
        /// Marked virtual so a subclass can supply a different section list. The result is a new
        /// list of every "Data" element at any depth.
        /// </summary>
        public virtual List<XElement> GetIndkomstSection()
        {
            // henter input-sektionen i xml-datafilen
            return _xdocDatafile.Descendants(DataXName).ToList();
        }

        public XElement FormFeltByName(XElement element, string keyMagnus, int person)
        {
            return _formFieldResolver.FieldByKey(element, keyMagnus, person);
        }

        /// <summary>
        /// metoden henter en felt i et blok-element i XML-datafilen
        /// </summary>
        /// <param name="xmlDatablok">blok-elementet</param>
        /// <returns>feltet i blok-elementet</returns>
        public XElement GetSingleOrDefault(List<XElement> xmlDatablok, string keyMagnus, string valgtPerson)
        {
            //-- function to extract field-name
            string GetField(string key, string person)
            {
                // The form prefix is removed only when the comma is at position 2 or later. For
                // example, "FORMX,1:Felt_#" with person "2" becomes "1:Felt_2".
                var idx = key.IndexOf(",", StringComparison.Ordinal);
                if (idx > 1)
                {
                    key = key.Substring(idx + 1);
                }

                idx = key.IndexOf("#", StringComparison.Ordinal);
                if (idx > 0)
                {
                    key = key.Replace("#", person);
                }

                return key;
            }

            //-- function to extract form-name
            string GetForm(string s)
            {
                // The form name is the text before the first comma. A key with no comma, or with a
                // comma at position 0, gives an empty form name, and no form will match it.
                var idx = s.IndexOf(",", StringComparison.Ordinal);
                if (idx > 0)
                {
                    return s.Substring(0, idx);
                }

                return "";
            }

            //-- Define a form and a field to search for in xmlDatablok
            var form = GetForm(keyMagnus);
            XElement elementForm = null;
            // The search covers the FORM descendants of every block in the list. Single throws if
            // two forms have the same name, and a missing form is logged and turns into null.
            if (xmlDatablok.Descendants("FORM").Any(e => e.Attribute("name")?.Value == form))
            {
                elementForm = xmlDatablok.Descendants("FORM").Where(e => e.Attribute("name")?.Value == form).Single();
            }

            if (elementForm == null)
            {
                Log.Error("could not resolve form from " + keyMagnus);
                return null;
            }

            var feltet = GetField(keyMagnus, valgtPerson);
            // A missing field is logged with the full key and returns null, so callers must check
            // for null as well as catch duplicate-field exceptions.
            var feltElement = elementForm.Descendants("FIELD").SingleOrDefault(e => e.Attribute("name")?.Value == feltet);
            if (feltElement == null)
            {
                Log.Error("could not resolve field from " + keyMagnus);
                return null;
            }
            else
            {
                return feltElement;
            }
        }

        /// <summary>
        /// metoden returnerer et personfelt i en virksomhed i XML-datafilen
        /// </summary>
        /// <param name="xmlVirksomhed">virksomhed-elementet</param>
        /// <param name="keyMagnus">f.eks. VirksomhedCountry, VirksomhedMonth, osv.. </param>
        /// <returns>det givne felt i et virksomhed-element</returns>
        public virtual XElement GetVirksomhedsFelt(XElement xmlVirksomhed, string keyMagnus)
        {
            // The field is always resolved for person 1, whatever person was chosen on the command
            // line.
            return _formFieldResolver.FieldByKey(xmlVirksomhed, keyMagnus, 1);
        }

        public XElement GetFelt(IEnumerable<XElement> elements, int position, string keyMagnus)
        {
            // Only the first element of the sequence is searched, and ElementAt throws on an empty
            // sequence. A FIELD without a name throws, and two fields with the name keyMagnus make
            // SingleOrDefault throw.
            return elements.ElementAt(0).Descendants("FIELD").SingleOrDefault(e =>
            {
                var eName = e.Attribute("name")?.Value;
                if (eName == null)
                {
                    throw new InvalidOperationException("element without name");
                }

                return eName == keyMagnus;
            });
        }

        public IEnumerable<XElement> GetEjendommeBeliggendeIUdlandet()
        {
            var xmlEjendomme = GetEjendomme();
            // Uses the strict Danish test negated, so a property with no "1:Dansk" field counts as
            // foreign here. EjendomIUdlandet does not count it that way.
            return xmlEjendomme.Where(IsUdenlandskEjendom);
        }

        internal static int DoGetIndex(IEnumerable<XElement> xml, int idx, Func<XElement, string> getMustField)
        {
            var xmlIndkomstTybPerson1 = xml as XElement[] ?? xml.ToArray();
            if (!xmlIndkomstTybPerson1.Any())
            {
                return -1;
            }

            var firstElement = xmlIndkomstTybPerson1.First();
            var novaMustField = getMustField(firstElement);

            if (novaMustField == "")
            {
                return -1;
            }

            var index = -1;
            var cnt = 0;
            foreach (var e in xmlIndkomstTybPerson1.Elements("FIELD"))
            {
                var attributeName = e.Attributes("name").SingleOrDefault();
                if (attributeName == null)
                {
                    continue;
                }
                var n = attributeName.Value;

                // The text between the first two characters and the next colon must be a number. A
                // name like "1:4:BoligType" gives 4. The number is converted before the type
                // suffix is checked, so any field with a colon there must have a numeric line
                // part, or Convert.ToInt16 throws.
                n = n.Substring(2);
                var gemIdx = n.IndexOf(":", StringComparison.Ordinal);
                // Unlike the counting method, this also skips a colon found at the very start of
                // the remaining text, because no line number can be read from an empty prefix.
                if (gemIdx <= 0)
                {
                    continue;
                }

                var li = Convert.ToInt16(n.Substring(0, gemIdx));

                if (n.Substring(gemIdx + 1) != novaMustField)
                {
                    continue;
                }

                var attributeValue = e.Attribute("value")?.Value;
                if (attributeValue == null)
                {
                    throw new InvalidOperationException($"Field without value found {e}");
                }

                n = attributeValue;
                // Counting uses the same positive-value rule as
                // DoGetNumberOfFieldsWithNumericValueAndSpecType. The idx-th qualifying field,
                // counted from 0, gives its line number. If idx is at or beyond the count, the
                // result is -1.
                if (double.TryParse(n, NumberStyles.Number, DanishCultureInfo, out double value) && value > 0)
                {
                    if (idx == cnt)
                    {
                        index = li;
                    }

                    cnt++;
                }
            }
            return index;
        }

        internal static int GetIndex(IEnumerable<XElement> xml, int idx)
        {
            return DoGetIndex(xml, idx, ApFun.GetNovaMustField);
        }

        public static NovaXmlDataHandler From(NovaXmlDataHandler other)
        {
            // The copy shares the dependencies but has no document. Initialize or SetDataDocument
            // must run on it before any query.
            return new NovaXmlDataHandler(other._args, other._fileSystem, other._formFieldResolver);
        }
    }
}
