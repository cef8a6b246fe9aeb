using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Represents a felt and the corresponding sapro attribute on the employer delivered xml.
    /// </summary>
    internal class FeltWithXElement
    {
        private readonly XElement _element;
        private readonly IDateFormat _dateFormat;
        private readonly Felt _felt;
        private PropertyInfo _specified;
        private PropertyInfo _propertyInfo;

        public FeltWithXElement(Felt felt, XElement element, IDateFormat dateFormat)
        {
            _felt = felt ?? throw new ArgumentNullException(nameof(felt));
            _element = element ?? throw new ArgumentNullException(nameof(element));
            _dateFormat = dateFormat;
        }

        /// <summary>
        /// A descriptive name
        /// If available this overrules the name resolved in the parameter model
        /// </summary>
        public string OioNavn => _element.Element("OIONavn")?.Value ?? "";

        /// <summary>
        /// Known sapro types
        /// </summary>
        private static readonly string[] KnownOioTypes =
        {
            "Belob",
            "Dato",
            "Identifikator",
            "Indikator",
            "Kode",
            "Kvantitet",
            "Landekode",
            "Procent",
            "Tal",
            "Tekst"
        };

        /// <summary>
        /// If available this overrules the type resolved in the parameter model.
        /// This means the corresponding domain type in the sapro model as we "know" the underlying common type.
        /// 
        /// If the type is not present the output is empty.
        /// </summary>
        public string OioType
        {
            get
            {
                // Returns the raw text, which is not checked against KnownOioTypes here.
                return _element.Element("OIOType")?.Value ?? "";
            }
        }

        /// <summary>
        /// The value of the felt as a string.
        /// </summary>
        public string Rettet => _felt.Rettet;

        /// <summary>
        /// The felt from the parameter model
        /// </summary>
        public Felt Felt => _felt;

        /// <summary>
        /// Returns the underlying employer supplied element.
        /// </summary>
        public XElement Element => _element;

        /// <summary>
        /// Returns the rettedFelt as a boolean
        /// </summary>
        public bool RettetAsBoolean => Felt.IsRettetYes(_felt);
        public decimal RettetAsDecimal
        {
            get
            {
                // Parses as Danish, as the values are written; text that does not parse, or null,
                // reads as 0.
                return !decimal.TryParse(_felt.Rettet, NumberStyles.Number, DanishCultureInfo, out var value) ? 0 : value;
            }
        }

        /// <summary>
        /// Text that does not match the configured format reads as DateTime.MinValue rather than
        /// throwing, so callers must check for that value.
        /// </summary>
        public DateTime RettetAsDateTime => ToDateTime(_felt.Rettet);

        /// <summary>
        /// The main property for the underlying class.
        /// </summary>
        public PropertyInfo PropertyInfo => _propertyInfo;

        /// <summary>
        /// Specifies if there is an associated Specified element on the underlying type.
        /// </summary>
        public bool IsSpecified => _specified != null;

        /// <summary>
        /// The specified property for the underlying type.
        /// </summary>
        public PropertyInfo Specified => _specified;

        /// <summary>
        /// A new single-format array is built on each call; a null date format passed to the
        /// constructor only fails here, when a date is read.
        /// </summary>
        private string[] Formats => new[] { _dateFormat.DateFormat };

        private static readonly CultureInfo DanishCultureInfo = new CultureInfo("da-DK");

        /// <summary>
        /// The value must match the configured format exactly; da-DK only governs culture-specific
        /// parts such as month names.
        /// </summary>
        private DateTime ToDateTime(string value)
        {
            return
                !DateTime.TryParseExact(value, Formats, DanishCultureInfo, DateTimeStyles.None, out var x)
                    ? DateTime.MinValue
                    : x;
        }

        /// <summary>
        /// PropertyInfo and Specified stay null until these setters are called, and IsSpecified is
        /// false until then.
        /// </summary>
        public void SetSpecified(PropertyInfo info)
        {
            _specified = info ?? throw new ArgumentNullException(nameof(info));
        }

        public void SetInfo(PropertyInfo info)
        {
            _propertyInfo = info ?? throw new ArgumentNullException(nameof(info));
        }
    }
}
