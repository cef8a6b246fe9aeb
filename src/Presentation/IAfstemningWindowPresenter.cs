/*
 * Declares the presenter behind the Afstemning window. It exposes window position and size,
 * settings, certificate and program parameters, a skema and felt view-model tree, and R75 response
 * data that is fetched and merged as a task. Filters are built by adding or removing felt enums
 * and OIO types by check box name and combining them with Or, And and Not. The felter with a value
 * or with a difference can then be viewed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IAfstemningWindowPresenter
    {
        string Title { get; }
        ISettingsAdapter SettingsAdapter { get; }
        IProgramParams ProgramParams { get; }
        ICertificateAdapter CertificateAdapter { get; }
        SkemaVm TreeRootWithAllFelter { get; }
        bool ShowAll { get; set; }
        IEnumerable<FeltVm> VisibleFelter { get; }
        IR75ResponseData R75ResponseData { get; }
        int Top { get; }
        int Left { get; }
        int Width { get; }
        int Height { get; }
        bool CanLoadR75DataFromFile { get; }
        Tuple<bool, string> FirstName { get; }
        string R75Status { get; }
        bool IsOtherPersonPresent { get; }
        bool IsStartedWithDebugArgument { get; }
        string OtherPersonFirstName { get; }
        IViewState ViewState { get; }
        SkemaVm FindSkemaFor(FeltVm felt);
        Task FetchAndMergeSaProDataWithR75DataAsTask(IR75TaskArgs args);
        FeltVm FindFirstFeltForSkemaOrNull(SkemaVm vm);
        void Detach();
        /// <summary>
        /// Listeners register one callback that receives an AfstemningWindowPresenter.ChangeIn
        /// value; Detach takes no argument.
        /// </summary>
        void Attach(Action<AfstemningWindowPresenter.ChangeIn> listen);
        void AppendFeltEnumFromCheckBoxName(string checkBoxName);
        void Or();
        void And();
        void RemoveFeltEnumFromCheckBoxName(string checkBoxName);
        void Not();
        void AppendOiotypeFromCheckBoxName(string checkBoxName);
        void RemoveOiotypeFromCheckBoxName(string checkBoxName);
        void ViewFeltWithValue();
        void ViewFeltWithDifference();
        void SetShowDebugControls(bool checkBoxIsChecked);
        void ClearDebugControls();
    }
}
