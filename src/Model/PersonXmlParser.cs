/*
 * Checks person tax-return XML by first normalising its root element and then round-tripping it
 * through deserialization and serialization. EvaluateInputXml must run first. It stores the
 * original and converted text, whether the root was switched, and an error message, which the
 * read-only properties expose afterwards. Success is just the absence of an error message, so
 * every failure path works by setting that message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class PersonXmlParser : IPersonXmlParser
    {
        private readonly IPersonXmlConverter _personXmlConverter;
        private readonly ISimpleXmlDeserializer _simpleXmlDeserializer;
        private readonly ISimpleXmlSerializer _simpleXmlSerializer;

        private string _convertedXml;

        private string _errorMessage;

        private bool _isConverted;

        private string _originalXml;

        public PersonXmlParser(IPersonXmlConverter personXmlConverter, ISimpleXmlDeserializer simpleXmlDeserializer, ISimpleXmlSerializer simpleXmlSerializer)
        {
            _personXmlConverter = personXmlConverter ?? throw new ArgumentNullException("personXmlConverter");
            _simpleXmlDeserializer = simpleXmlDeserializer ?? throw new ArgumentNullException("simpleXmlDeserializer");
            _simpleXmlSerializer = simpleXmlSerializer ?? throw new ArgumentNullException("simpleXmlSerializer");
        }

        /// <summary>
        /// Splits both texts on newlines and spaces and returns the tokens of the longer text that
        /// are absent from the shorter one, with length counted in characters and the right text
        /// taken on a tie. Except also drops duplicates. For example, left "a b c" and right "a b"
        /// give ["c"].
        /// </summary>
        public static IEnumerable<string> Difference(string left, string right)
        {
            var separators = new[] {Environment.NewLine, " "};
            List<string> leftStrings = left.Split(separators, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> rightStrings = right.Split(separators, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (left.Length <= right.Length)
            {
                return rightStrings.Except(leftStrings);
            }

            return leftStrings.Except(rightStrings);
        }

        public void EvaluateInputXml(string xml)
        {
            _errorMessage = "";
            _originalXml = xml;
            _isConverted = false;
            // Blank lines are removed first, so fewer than three non-empty lines is reported as
            // empty.
            var lines = xml.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length < 3)
            {
                _errorMessage = "Empty xml";
                return;
            }

            try
            {
                // Only a root without the Type suffix is rewritten, so the deserializer receives
                // the suffixed form either way.
                if (!_personXmlConverter.IsSerializeableType(lines))
                {
                    lines = _personXmlConverter.SwitchXmlType(lines);
                    _isConverted = true;
                }
            }
            catch (Exception ex)
            {
                // Converter failures, including its wrong-root check, end the evaluation with the
                // message and stack trace as the error.
                _errorMessage = ex.Message + Environment.NewLine + ex.StackTrace;
                return;
            }
            _convertedXml = string.Join(Environment.NewLine, lines);
            try
            {
                var data = _simpleXmlDeserializer.DeserializeFromXml<PersonSelvangivelseOpret_IType>(_convertedXml);
                // Both sides are re-parsed and printed by XElement, so differences in layout and
                // indentation do not count.
                var dataFormatted = XElement.Parse(_simpleXmlSerializer.SerializeAsXml(data)).ToString();
                var inputXmlFormatted = XElement.Parse(_convertedXml).ToString();
                if (CompareXElements.DeepEquals(inputXmlFormatted, dataFormatted)) return;
                var differences = Difference(inputXmlFormatted, dataFormatted).ToList();
                // A mismatch that produces no differing tokens is still accepted as success.
                if (!differences.Any()) return;
                _errorMessage = "Serialize/Deserialize to xml did not work. This indicates faulty input. Difference: " + Environment.NewLine +
                                string.Join(Environment.NewLine, differences);
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException reaches this handler, with its inner message
                // appended. Other types, such as XmlException from XElement.Parse, pass to the
                // caller.
                string additionalInfo = ex.Message +
                                        Environment.NewLine +
                                        ex.InnerException?.Message +
                                        Environment.NewLine;
                _errorMessage += additionalInfo;
            }
        }

        public bool Success
        {
            get { return string.IsNullOrEmpty(_errorMessage); }
        }

        public bool IsConverted
        {
            get { return _isConverted; }
        }

        public string ConvertedXml
        {
            get { return _convertedXml; }
        }

        public string OriginalXml
        {
            get { return _originalXml; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
    }
}
