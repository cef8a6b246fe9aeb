/*
 * Checks only that a string parses as XML, collecting each exception's texts as validation errors.
 * An empty result means the text loaded.
 */
using System;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>
    /// Validate the 'original' taxdata xml that is passed in from the tax system
    /// </summary>
    internal interface ISimpleXmlValidator : IValidator<string>
    {
    }

    internal class SimpleXmlValidator : ISimpleXmlValidator
    {
        public ValidationResults Validate(string args)
        {
            var validationErrors = new List<ValidationError>();
            try
            {
                // DTDs are parsed, but with no resolver external references are not fetched.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                using (var reader = XmlReader.Create(new StringReader(args), settings))
                {
                    // The loaded element is discarded; only whether loading throws matters.
                    XElement.Load(reader);
                }
            }
            catch (Exception e)
            {
                // One exception gives two or three errors: its message, the inner message if any,
                // and its stack trace. A null argument is caught and reported this way too.
                foreach (var s in ExceptionData(e))
                {
                    validationErrors.Add(new ValidationError(s));
                }
            }
           
            return new ValidationResults(validationErrors);
        }

        private IEnumerable<string> ExceptionData(Exception exception)
        {
            yield return exception.Message;

            if (exception.InnerException != null)
            {
                yield return exception.InnerException.Message;
            }
            yield return exception.StackTrace;
        }
    }
}
