/*
 * Stands in for an R75 client by returning a canned response instead of calling the web service.
 * If a path was set with WithFile, HentR75 reads that file and deserializes its XML into the
 * response; otherwise it uses an empty response object. An exception set with WithException is
 * thrown only after the response has been built, so a failing file read surfaces before it. The
 * With methods change this instance and return it, so settings chain and apply to every later
 * HentR75 call.
 */
using System;
using System.ServiceModel;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class FakeR75ClientDecorator : IR75Client
    {
        private readonly IR75Client _decoratee;
        private readonly IFileSystem _fileSystem;
        private readonly ISimpleXmlSerializer _simpleXmlSerializer;
        private readonly ISimpleXmlDeserializer _simpleXmlDeserializer;

        public FakeR75ClientDecorator(IR75Client decoratee, IFileSystem fileSystem,
            ISimpleXmlSerializer simpleXmlSerializer, ISimpleXmlDeserializer simpleXmlDeserializer)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _simpleXmlSerializer = simpleXmlSerializer ?? throw new ArgumentNullException(nameof(simpleXmlSerializer));
            _simpleXmlDeserializer = simpleXmlDeserializer ??
                                     throw new ArgumentNullException(nameof(simpleXmlDeserializer));
        }

        private Exception _exception;
        private string _filePath;

        public IR75ResponseData HentR75(string cvrSe)
        {
            var responseData = new R75ResponseData(_simpleXmlSerializer);

            // The null-conditional comparison is false for both a null and an empty path, so both
            // cases fall through to the empty response.
            if (_filePath?.Length > 0)
            {
                var text = this._fileSystem.ReadAllText(this._filePath);
                var deserialized = this._simpleXmlDeserializer.DeserializeFromXml<PersonKontrolOplysningHent_OType>(text);
                responseData.SetResponse(deserialized);
            }
            else
            {
                // This has to little data for output to be fully filled out.
                responseData.SetResponse(new PersonKontrolOplysningHent_OType());
            }

            if (_exception != null)
            {
                throw _exception;
            }

            return responseData;
        }

        /// <summary>
        /// Passing null clears an exception set earlier.
        /// </summary>
        public FakeR75ClientDecorator WithException(Exception exception)
        {
            this._exception = exception;
            return this;
        }

        public FakeR75ClientDecorator WithFile(string filePath)
        {
            this._filePath = filePath;
            return this;
        }
    }
}
