/*
 * Two IRequestDataFactory implementations read the same string argument differently.
 * RequestDataFactory treats it as a CVR/SE number and builds the request from UI data through the
 * selvangivelse factory. RequestDataFromXmlFactory treats it as request XML and parses it, so
 * malformed or incomplete XML raises the exceptions from RequestData.FromXml.
 */
using System;
using Dk.Zentevia.Tax.Common.Xml;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal class RequestDataFactory : IRequestDataFactory
    {
        private readonly ISelvangivelseFactory _selvangivelseFactory;

        public RequestDataFactory(ISelvangivelseFactory selvangivelseFactory)
        {
            _selvangivelseFactory = selvangivelseFactory ?? throw new ArgumentNullException(nameof(selvangivelseFactory));
        }

        public IRequestData CreateRequestData(string xmlOrCvrSe)
        {
            // The argument is passed on as the CVR/SE number.
            return RequestData.FromTaxPayerUiData(this._selvangivelseFactory, xmlOrCvrSe);
        }
    }

    internal class RequestDataFromXmlFactory : IRequestDataFactory
    {
        private readonly ISimpleXmlDeserializer _xmlDeserializer;

        public RequestDataFromXmlFactory(ISimpleXmlDeserializer xmlDeserializer)
        {
            _xmlDeserializer = xmlDeserializer ?? throw new ArgumentNullException(nameof(xmlDeserializer));
        }

        public IRequestData CreateRequestData(string xmlOrCvrSe)
        {
            // The argument must be a complete request XML document here.
            return RequestData.FromXml(xmlOrCvrSe, this._xmlDeserializer);
        }
    }
}
