/*
 * Declares the main window's presenter, which exposes settings, the file system, the certificate,
 * program parameters, loaded data and the root skema view model. It builds the view model from
 * taxpayer data, sets the visibility mode, creates a PDF and saves taxpayer XML. IndberetAsTask
 * and the R75 fetch-and-merge run as tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IMainWindowPresenter
    {
        ISettingsAdapter SettingsAdapter { get; }
        IFileSystem FileSystem { get; }
        ISaProData SaProData { get; }
        IProgramParams ProgramParams { get; }
        ICertificateAdapter CertificateAdapter { get; }
        bool CommandLineParametersAreValid { get; }
        bool IsEnabled { get; }
        IResponseData Response { get; }
        IR75ResponseData R75ResponseData { get; }
        DateTime AppStartedAt { get; }
        string LogFilePath { get; }
        bool CanLoadR75DataFromFile { get; }
        string Status { get; }
        IPdf CreatePdf();
        void BuildViewModel(ISkatteyderData skatteyderData);
        SkemaVm Root { get; }
        ITaxPayerData TaxPayerData { get; }
        void SetVisibility(ShowVisibility showVisibility);

        /// <summary>
        /// Returns two flags and a list of Felt, resolved from the given taxpayer data and skema
        /// view model.
        /// </summary>
        Tuple<bool, bool, List<Felt>> ResolveFelterForListView(ISkatteyderData skatteyderData, ITaxPayerData taxPayerData, SkemaVm skemaViewModel);

        Task IndberetAsTask(string cvrSe);
        Task FetchAndMergeSaProDataWithR75DataAsTask(IR75TaskArgs args);
        void SaveTaxPayerXml();
    }
}
