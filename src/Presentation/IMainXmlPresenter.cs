/*
 * Declares a presenter that works on raw XML text. It reports status, enablement and the response,
 * validates and indberets text, and lets the user pick a file, a certificate and the log view.
 * AttachListener takes an Action that receives MainXmlPresenter.ChangeIn values. Indberet exists
 * both as a void method and as IndberetAsTask.
 */
using System;
using Dk.Zentevia.Tax.SAPro.Client;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IMainXmlPresenter
    {
        void AttachListener(Action<MainXmlPresenter.ChangeIn> listener);
        String DefaultXmlFolderPath { get; }
        String Status { get; }
        Boolean IsEnabled { get; }
        String XmlRequestDataFromFile { get; }
        String ApplicationTitle { get; }

        void SetSelectedFilePath(String filePath);
        void ChooseCertificate();
        System.Threading.Tasks.Task IndberetAsTask(String text);
        void Indberet(String text);
        void ValidateOioInputXml(String text);
        Boolean IsClosed { get; }
        IResponseData Response { get; }
        void ViewLogs();
        /// <summary>
        /// Returns System.Activities ValidationResults, while ValidateOioInputXml returns nothing.
        /// </summary>
        System.Activities.Validation.ValidationResults ValidateXml(String text);
    }
}
