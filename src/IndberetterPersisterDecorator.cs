/*
 * Decorates an IIndberetter by writing the outgoing request to disk before delegating and the
 * converted response after. The request is serialized as XML into a fixed file name in the
 * timestamped folder built by the path builder. The response is turned into an XElement by the
 * response converter and written to the converter's own ResponseFilePath.
 */
using System;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Client;

namespace Dk.Zentevia.Tax.SAPro
{
  internal class IndberetterPersisterDecorator : IIndberetter
  {
    private readonly IIndberetter _decoratee;

    private readonly ISimpleXmlSerializer _simpleXmlSerializer;

    private readonly IFileSystem _fileSystem;

    private readonly IPathBuilder _pathBuilder;
    private readonly IResponseToNovaConverter _responseToNovaConverter;

    public const string RequestFileName = "PersonSelvangivelseOpret_requesttoload.xml";

    private void SaveRequest(IRequestData requestData)
    {
      // The timestamped folder is created first so that the request file can be written into it.
      _fileSystem.CreateDirectory(_pathBuilder.TaxPayerFolderPath);
      var requestFilePath = _pathBuilder.ResolveFilePathFor(RequestFileName);
      string serializedRequest = _simpleXmlSerializer.SerializeAsXml(requestData.Request);
      _fileSystem.WriteAllText(requestFilePath, serializedRequest);
    }

    public IndberetterPersisterDecorator(IIndberetter decoratee,
      ISimpleXmlSerializer simpleXmlSerializer,
      IFileSystem fileSystem, IPathBuilder pathBuilder,
      IResponseToNovaConverter responseToNovaConverter)
    {
      _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
      _simpleXmlSerializer = simpleXmlSerializer ?? throw new ArgumentNullException(nameof(simpleXmlSerializer));
      _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
      _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
      _responseToNovaConverter = responseToNovaConverter ?? throw new ArgumentNullException(nameof(responseToNovaConverter));
    }

    public IResponseData Indberet(IRequestData requestData)
    {
      // The request is written before the inner call, so it is on disk even if the decoratee
      // throws; in that case the response is not written.
      SaveRequest(requestData);
      IResponseData responseData = _decoratee.Indberet(requestData);
      SaveResponse(responseData);
      return responseData;
    }

    private void SaveResponse(IResponseData responseData)
    {
      // The response file location comes from the converter, not from the path builder's
      // timestamped folder.
      XElement responseElement = _responseToNovaConverter.Convert(responseData);
      _fileSystem.WriteAllText(_responseToNovaConverter.ResponseFilePath, responseElement.ToString());
    }
  }
}
