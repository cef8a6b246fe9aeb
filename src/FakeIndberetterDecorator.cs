/*
 * The With methods return the same instance, so they can be chained in any order before Indberet
 * is called. Each call overwrites the earlier value, and nothing resets them. Indberet applies
 * them in a fixed order: a set exception wins over everything, then the source of the reply is
 * chosen, then the PDF path is put in and the error appended.
 */
using System;
using Dk.Zentevia.Tax.SAPro.Client;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Stands in for the submission when Zentevia.config sets DoNotIndberet: a configured
    /// exception is thrown, otherwise the reply is the factory's empty one (or the decoratee's)
    /// with the configured PDF path and error.
    /// </summary>
    internal class FakeIndberetterDecorator : IIndberetter
    {
        private readonly IIndberetter _decoratee;
        private readonly IIndberetFactory _indberetFactory;
        private Exception _exception;
        private string _pdfFilePath;
        private string _error;
        private bool _responseFromFactory;

        public FakeIndberetterDecorator(IIndberetter decoratee, IIndberetFactory indberetFactory)
        {
            _decoratee = decoratee ?? throw new ArgumentNullException(nameof(decoratee));
            _indberetFactory = indberetFactory ?? throw new ArgumentNullException(nameof(indberetFactory));
        }

        public IResponseData Indberet(IRequestData requestData)
        {
            if (_exception != null)
            {
                throw _exception;
            }

            // With a factory reply the decoratee is not called at all, so nothing reaches the real
            // submission.
            var responseData = _responseFromFactory ? _indberetFactory.CreateResponseData() : _decoratee.Indberet(requestData);
            // Null fields leave the reply as it is, so only configured values change it.
            if (_pdfFilePath != null)
            {
                responseData.PdfFilePath = _pdfFilePath;
            }

            if (_error != null)
            {
                responseData.AppendErrorMessage(_error);
            }

            return responseData;
        }

        public FakeIndberetterDecorator WithPdfFilePath(string pdfFilePath)
        {
            _pdfFilePath = pdfFilePath;
            return this;
        }

        public FakeIndberetterDecorator WithError(string error)
        {
            _error = error;
            return this;
        }

        public FakeIndberetterDecorator WithResponseFromFactory()
        {
            _responseFromFactory = true;
            return this;
        }

        public FakeIndberetterDecorator WithException(Exception exception)
        {
            _exception = exception;
            return this;
        }
    }
}
