/*
 * Wraps another IIndberetter so that each request is first serialized to XML and written to a
 * fixed file name in the taxpayer folder. The request is then passed on unchanged, and the wrapped
 * instance's response is returned as is.
 */
using System;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Client;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Saves the request to a file - should be used for debugging purpose only
    /// </summary>
    internal class IndberetterRequestPersisterDecorator : IIndberetter
    {
        private readonly IIndberetter _decoratee;
        private readonly ISimpleXmlSerializer _simpleXmlSerializer;
        private readonly IFileSystem _fileSystem;
        private readonly IPathBuilder _pathBuilder;

        public const string RequestFileName = "PersonSelvangivelseOpret_requesttoload.xml";

        public IndberetterRequestPersisterDecorator(IIndberetter decoratee,
            ISimpleXmlSerializer simpleXmlSerializer, IFileSystem fileSystem, IPathBuilder pathBuilder)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _simpleXmlSerializer = simpleXmlSerializer ?? throw new ArgumentNullException(nameof(simpleXmlSerializer));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
        }

        private void SaveRequest(IRequestData data)
        {
            // Creates the taxpayer folder before the write, so the first request of a taxpayer
            // does not fail on a missing directory.
            _fileSystem.CreateDirectory(_pathBuilder.TaxPayerFolderPath);
            var path = _pathBuilder.ResolveFilePathFor(RequestFileName);
            var str = _simpleXmlSerializer.SerializeAsXmlAssumingBom(data.Request);
            _fileSystem.WriteAllText(path, str);
        }

        public IResponseData Indberet(IRequestData requestData)
        {
            // The save runs before forwarding. If writing the file throws, the wrapped indberetter
            // is never called.
            SaveRequest(requestData);
            return _decoratee.Indberet(requestData);
        }
    }
}
