/*
 * Declares the main presenter's contract: readable state, actions for choosing a file and a
 * certificate, XML validation and submission, and a hook that registers listeners for
 * MainPresenter.ChangeIn notifications.
 */
using Dk.Zentevia.Tax.SAPro.Client;
using System;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IMainPresenter
    {
        void AttachListener(Action<MainPresenter.ChangeIn> listener);
        string DefaultXmlFolderPath { get; }
        string Status { get; }
        bool IsEnabled { get; }
        string XmlRequestData { get; }
        string ApplicationTitle { get; }

        void SetSelectedFilePath(string filePath);
        void ChooseCertificate();
        void Indberet();
        void ValidateXml(string text);
        bool IsClosed { get; }
        IResponseData Response { get; }
    }
}
