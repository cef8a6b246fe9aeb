/*
 * Declares the presenter behind the main data view. It exposes adapters, window placement, view
 * state and a SkemaVm tree, and it accepts user actions: filtering, search, indberet selection,
 * comment editing, PDF creation and validation. Attach takes a listener Action that receives
 * DomainDataPresenter.ChangeIn values, and Detach takes no argument. The R75 fetch-and-merge and
 * the indberet both return a Task, so callers must await it to see completion or faults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IDomainDataPresenter
    {
        /// <summary>
        /// This is the only settable property. Its values are Unknown, Afstemning and Indberet.
        /// </summary>
        ViewEnum ViewEnum { get; set; }
        String Title { get; }
        ISettingsAdapter SettingsAdapter { get; }
        IReadOnlyProperties ReadOnlyProperties { get; }
        ICertificateAdapter CertificateAdapter { get; }
        SkemaVm TreeRootWithAllFelter { get; }
        IEnumerable<IFeltVm> VisibleFelter { get; }
        IR75ResponseData R75ResponseData { get; }
        /// <summary>
        /// Top, Left, Width and Height are integers, read together with Monitor.
        /// </summary>
        Int32 Top { get; }
        Int32 Left { get; }
        Int32 Width { get; }
        Int32 Height { get; }
        Boolean CanLoadR75DataFromFile { get; }
        String R75Status { get; }
        Boolean IsOtherPersonPresent { get; }
        Boolean IsStartedWithDebugArgument { get;  }
        String OtherPersonFirstName { get; }
        IViewState ViewState { get; }
        IResponseData IndberetResponse { get; }
        String LogFolderPath { get; }
        Int32 Monitor { get;}

        void SelectIndberetDefault(SkemaVm skemaVm);
        void SelectIndberetNot(SkemaVm skemaVm);

        SkemaVm FindSkemaFor(FeltVm felt);
        Task FetchAndMergeSaProDataWithR75DataAsTask(IR75TaskArgs args);
        IFeltVm FindFirstFeltForSkemaOrNull(SkemaVm vm);
        void Detach();
        void Attach(Action<DomainDataPresenter.ChangeIn> listen);

        void AppendOiotypeFromCheckBoxName(String checkBoxName);
        void RemoveOiotypeFromCheckBoxName(String checkBoxName);
        void ViewFeltWithValue();
        void ViewFeltWithDifference();
        void IndberetShowAll();
        void IndberetShowCanIndberette();
        void SetShowDebugControls(Boolean checkBoxIsChecked);
        void ClearDebugControls();

        IPdf CreatePdf();
        /// <summary>
        /// Both validation methods return a string rather than throwing, so callers inspect the
        /// text.
        /// </summary>
        String ValidateSkatteyderData();
        String WarningSkatteyderData();

        Task IndberetAsTask(String cvrSe);
        Boolean FileExists(String filePath);
        /// <summary>
        /// Takes the same FeltEnumSelection type that IViewState.SetFeltEnumSelections accepts.
        /// </summary>
        void SetFeltEnumSelections(IEnumerable<FeltEnumSelection> feltEnumSelections);
        void Search(String text);
        void SwapIndberet(IEnumerable<FeltVm> feltVms);
        void PrintListViewContent();

        void SetSelectedFelt(FeltVm feltVm);
        /// <summary>
        /// Model.FeltVm is namespace-qualified, unlike the FeltVm parameters elsewhere in this
        /// interface.
        /// </summary>
        SelectedItem<Model.FeltVm> SelectedFeltVm { get; }
        void EditSelectedComment();
        void EndEditComment();
        void JumpToFeltInNova();
    }
}
