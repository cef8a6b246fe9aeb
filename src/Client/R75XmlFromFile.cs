/*
 * Loads an R75 response from the file named by the "r75file" command-line argument. Read passes
 * the same text both to the deserializer and to an R75ResponseDataFromFile, so AsXml on the result
 * returns the file's contents verbatim while Response holds the parsed object.
 */
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;
using System;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class R75XmlFromFile : IR75XmlFromFile
    {
        private readonly ICommandlineArgs _args;
        private readonly IFileSystem _fileSystem;
        private readonly ISimpleXmlDeserializer _simpleXmlDeserializer;

        public R75XmlFromFile(ICommandlineArgs args, IFileSystem fileSystem, ISimpleXmlDeserializer simpleXmlDeserializer)
        {
            this._args = args ?? throw new ArgumentNullException(nameof(args));
            this._fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _simpleXmlDeserializer = simpleXmlDeserializer ?? throw new ArgumentNullException(nameof(simpleXmlDeserializer));
        }

        /// <summary>
        /// Each call reads the file again. A read or deserialization failure propagates to the
        /// caller, and nothing is returned.
        /// </summary>
        public IR75ResponseData Read()
        {
            var text = this._fileSystem.ReadAllText(this._args["r75file"]);
            var deserialized = this._simpleXmlDeserializer.DeserializeFromXml<PersonKontrolOplysningHent_OType>(text);
            var responseData = new R75ResponseDataFromFile(text);
            responseData.SetResponse(deserialized);
            return responseData;
        }
    }
}
