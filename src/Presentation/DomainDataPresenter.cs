/*
 * Sits between the view and the tax domain. Each UI action asks the current view state for an
 * updated one. Only a state that differs is stored, and storing it drops the cached skema
 * view-model tree and notifies attached listeners. The tree is built lazily on the first read of
 * TreeRootWithAllFelter, using a visibility filter chosen from the view state and the view, and is
 * reused until the next state change. Before a submit or an R75 fetch, each felt's Indberet choice
 * is saved by Uid and pushed into the model. After the task, the defaults are reset, the tree is
 * dropped, and the saved choices are reapplied on the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.Common.Io;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Command;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.SAPro.Properties;
using SkemaVm = Dk.Zentevia.Tax.SAPro.Model.SkemaVm;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class DomainDataPresenter : IDomainDataPresenter
    {
        /// <summary>
        /// Field selectors passed to ResolveValue to read a person's first name and last name from
        /// the Nova XML.
        /// </summary>
        internal const string StamdataFornavn = "STAMDATA:1,1:ForNavn_#";
        internal const string StamdataEfternavn = "STAMDATA:1,1:EfterNavn_#";
        private readonly ICommandlineArgs _args;
        private readonly ICertificateAdapter _certificateAdapter;
        private readonly IFeltPrinter _feltPrinter;
        private readonly IFetchAndMergeR75DataTask _fetchAndMergeR75DataTask;
        private readonly IFileSystem _fileSystem;
        private readonly IIndberetTask _indberetTask;
        private readonly INotifier<ChangeIn> _notifier;
        private readonly INovaXml _novaXml;
        private readonly IPathBuilder _pathBuilder;
        private readonly IReadOnlyProperties _readOnlyProperties;
        private readonly ISaProApp _saProApp;
        private readonly ISaProData _saProData;
        private readonly SelectedItem<FeltVm> _selectedFeltVm;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly SingleObject<SkemaVm> _singleRoot;
        private readonly IVmBuilder _vmBuilder;
        /// <summary>
        /// Replaced on every tree rebuild. FindFirstFeltForSkemaOrNull and VisibleFelter read
        /// TreeRootWithAllFelter before they use this field, so the filter matches the current
        /// state.
        /// </summary>
        private ISkemaFeltVisibility _skemaFeltVisibility;
        /// <summary>
        /// Starts as Unknown and can be assigned through the ViewEnum property only while it is
        /// still Unknown.
        /// </summary>
        private ViewEnum _viewEnum;
        /// <summary>
        /// Indberet flags keyed by felt Uid. They are filled just before a submit or fetch, then
        /// applied and cleared by the next tree rebuild.
        /// </summary>
        private readonly IDictionary<Guid, bool> _feltChoices = new Dictionary<Guid, bool>();

        private IViewState _viewState;

        public DomainDataPresenter(INotifier<ChangeIn> notifier, IVmBuilder vmBuilder, ICommandlineArgs args,
            INovaXml novaXml, IViewState viewState, ISaProApp saProApp, ISaProData saProData,
            IIndberetTask indberetTask, IFetchAndMergeR75DataTask fetchAndMergeR75DataTask, IPathBuilder pathBuilder,
            ICertificateAdapter certificateAdapter,
            IFileSystem fileSystem,
            ISettingsAdapter settingsAdapter,
            IReadOnlyProperties readOnlyProperties,
            IFeltPrinter feltPrinter)
        {
            _notifier = notifier ?? throw new ArgumentNullException(nameof(notifier));
            _vmBuilder = vmBuilder ?? throw new ArgumentNullException(nameof(vmBuilder));
            _args = args ?? throw new ArgumentNullException(nameof(args));
            _novaXml = novaXml ?? throw new ArgumentNullException(nameof(novaXml));
            _viewState = viewState ?? throw new ArgumentNullException(nameof(viewState));
            _saProApp = saProApp ?? throw new ArgumentNullException(nameof(saProApp));
            _saProData = saProData ?? throw new ArgumentNullException(nameof(saProData));
            _indberetTask = indberetTask ?? throw new ArgumentNullException(nameof(indberetTask));
            _fetchAndMergeR75DataTask = fetchAndMergeR75DataTask ??
                                        throw new ArgumentNullException(nameof(fetchAndMergeR75DataTask));
            _pathBuilder = pathBuilder ?? throw new ArgumentNullException(nameof(pathBuilder));
            _certificateAdapter = certificateAdapter ?? throw new ArgumentNullException(nameof(certificateAdapter));
            _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            _settingsAdapter = settingsAdapter ?? throw new ArgumentNullException(nameof(settingsAdapter));
            _readOnlyProperties = readOnlyProperties ?? throw new ArgumentNullException(nameof(readOnlyProperties));
            _feltPrinter = feltPrinter ?? throw new ArgumentNullException(nameof(feltPrinter));

            // Holds only until the first build of TreeRootWithAllFelter replaces it with the
            // filter chosen for the state.
            _skemaFeltVisibility = new DebugSkemaFeltVisibility(_viewState);
            _singleRoot = new SingleObject<SkemaVm>();
            _viewEnum = ViewEnum.Unknown;
            // The after-change hook ends comment editing on the felt that was just deselected.
            _selectedFeltVm = new SelectedItem<FeltVm>(BeforeFeltVmChange, AfterFeltVmChange);
        }

        private string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Parses the R75 response XML and takes the single descendant whose local name is
        /// Const.TransaktionTid. It converts that value to local time and formats it in Danish
        /// style. If the element is absent, the fixed fallback text is converted instead. A null
        /// result from the formatting becomes "". SingleOrDefault throws if the XML holds more than
        /// one such element.
        /// </summary>
        internal string R75LastReadAt =>
            Dates.FormatDkDateTimeOrEmpty(Dates.ToLocalDateTimeOrNull(
                XElement.Parse(_fetchAndMergeR75DataTask.R75ResponseData.AsXml()).Descendants()
                    .SingleOrDefault(x => x.Name.LocalName == Const.TransaktionTid)?.Value ?? "Quadratisch Praktisch Gut")) ?? "";

        /// <summary>
        /// Item1 is false and Item2 is "" when the value is missing or only whitespace.
        /// </summary>
        internal Tuple<bool, string> FirstName => ResolveValue(_novaXml, _args[Const.ParamPerson], StamdataFornavn);
        /// <summary>
        /// Succeeds only when both parts resolve: first name X and last name Y give (true, "X Y").
        /// If either part is missing, the result is (false, "").
        /// </summary>
        internal Tuple<bool, string> FullName
        {
            get
            {
                var firstName = FirstName;
                var lastName = ResolveValue(_novaXml, _args[Const.ParamPerson], StamdataEfternavn);
                if (lastName.Item1 && firstName.Item1)
                    return new Tuple<bool, string>(true, firstName.Item2 + " " + lastName.Item2);
                return new Tuple<bool, string>(false, "");
            }
        }
        public SelectedItem<FeltVm> SelectedFeltVm => _selectedFeltVm;

        /// <summary>
        /// Any value other than the empty string counts as another person being present.
        /// </summary>
        public bool IsOtherPersonPresent => _args[Const.ParamOtherPersonCpr] != "";

        public void Detach()
        {
            _notifier.Detach();
        }
        public void Attach(Action<ChangeIn> listen)
        {
            _notifier.Attach(listen);
        }

        public void AppendOiotypeFromCheckBoxName(string checkBoxName)
        {
            // A name that does not parse becomes the enum's default value through
            // GetValueOrDefault, and that value is still appended.
            var oioType = ResolveFeltEnumFromCheckboxNameOrNull<Model.Felter.OioTypeEnum>(checkBoxName)
                .GetValueOrDefault();
            UpdateViewStateIfChanged(_viewState.AppendOioTypeEnum(oioType));
        }

        public void RemoveOiotypeFromCheckBoxName(string checkBoxName)
        {
            var oioType = ResolveFeltEnumFromCheckboxNameOrNull<Model.Felter.OioTypeEnum>(checkBoxName)
                .GetValueOrDefault();
            UpdateViewStateIfChanged(_viewState.RemoveOioTypeEnum(oioType));
        }

        public void SetShowDebugControls(bool checkBoxIsChecked)
        {
            UpdateViewStateIfChanged(_viewState.SetShowDebugControls(checkBoxIsChecked));
        }

        public void ClearDebugControls()
        {
            // Resets to an empty view state but carries the current debug-controls flag over.
            UpdateViewStateIfChanged(_viewState.CreateEmptyViewState().SetShowDebugControls(_viewState.ShowDebugControls));
        }

        public IPdf CreatePdf()
        {
            return _saProApp.GetInstance<IPdf>();
        }

        public string ValidateSkatteyderData()
        {
            return _saProData.SkatteyderData.Valider();
        }

        public string WarningSkatteyderData()
        {
            return _saProData.SkatteyderData.Warning();
        }

        public Task IndberetAsTask(string cvrSe)
        {
            // Must run before the submit starts. It records every felt's Indberet flag by Uid,
            // then calls SetIndberetAccordingToUserSelection on each felt.
            UpdateDomainModelAndRememberUserIndberetChoices(_singleRoot, _feltChoices);
            // ExecuteSynchronously runs the follow-up on the thread that completes the task, so
            // listeners may be notified off the UI thread. A failed submit is passed on to the
            // caller and skips the follow-up.
            return _indberetTask.IndberetAsTask(cvrSe).ContinueWith(t => { t.GetAwaiter().GetResult(); AfterIndberetning(); },
                TaskContinuationOptions.ExecuteSynchronously);
        }

        public string LogFolderPath => _pathBuilder.TaxPayerFolderPath;
        /// <summary>
        /// A missing or non-numeric argument gives 0.
        /// </summary>
        public int Monitor => int.TryParse(_args[Const.Monitor], out var res) ? res : 0;

        public bool FileExists(string filePath)
        {
            return _fileSystem.FileExists(filePath);
        }

        public void SetFeltEnumSelections(IEnumerable<FeltEnumSelection> feltEnumSelections)
        {
            UpdateViewStateIfChanged(_viewState.SetFeltEnumSelections(feltEnumSelections));
        }

        public void Search(string text)
        {
            UpdateViewStateIfChanged(_viewState.SetSearchText(text));
        }

        /// <summary>
        /// Only flips each flag. Nothing is notified and the view state is unchanged, so the cached
        /// tree stays.
        /// </summary>
        public void SwapIndberet(IEnumerable<FeltVm> feltVms)
        {
            foreach (var feltVm in feltVms)
            {
                feltVm.Indberet = !feltVm.Indberet;
            }
        }

        public void PrintListViewContent()
        {
            // The view mode picks the header. Both Indberet modes share one header, and Unknown
            // gives "".
            string ResolveViewHeader(IViewState viewState)
            {
                switch (viewState.ViewModeEnum)
                {
                    case ViewModeEnum.FelterWithValue:
                        return "Afstemning, felter med værdi";
                    case ViewModeEnum.FelterWithDifference:
                        return "Afstemning, felter med forskel";
                    case ViewModeEnum.IndberetAll:
                    case ViewModeEnum.IndberetSome:
                        return "Indberetning";
                }

                return "";
            }

            var header = ResolveViewHeader(_viewState);
            // Three heading lines: title with header and full name, print time with CPR, and the
            // last R75 read time. Const.SemiColon separates the parts within a line.
            var lines = new List<string>
            {
                $"{Resources.r75Text}, {header}{Const.SemiColon}{FullName.Item2}",
                $"{Resources.datePrintText}: {Dates.FormatDkDateTimeOrEmpty(DateTime.Now)}{Const.SemiColon}{Const.ParamCpr.ToUpper()}: {_args[Const.ParamCpr]}",
                Resources.r75LastFetchedPrefix + ": " + R75Status
            };


            // Reading VisibleFelter may build the tree first.
            _feltPrinter.Print(lines, _saProData.SkatteyderData.AllSkemaer, VisibleFelter);
        }
        
        public void SetSelectedFelt(FeltVm feltVm)
        {
            SelectedFeltVm.SetCurrent(feltVm);
        }

        public void EditSelectedComment()
        {
            SetEditComment(true);
        }

        public void EndEditComment()
        {
            SetEditComment(false);
        }

        public void JumpToFeltInNova()
        {
            // Passes the current selection, which is null until a felt has been selected.
            _saProApp.GetInstance<IJumpToFeltInNovaCommand>().Execute(_selectedFeltVm.CurrentItem);
        }

        public IResponseData IndberetResponse => _indberetTask.ResponseData;
        public string OtherPersonFirstName
        {
            get
            {
                // Person 1 maps to 2, and any other value maps to 1.
                var otherPerson = (SaproUtil.PersonFromParameter(_args) == 1 ? 2 : 1).ToString();
                var firstName = ResolveValue(_novaXml, otherPerson, StamdataFornavn);
                return firstName.Item1 ? firstName.Item2 : "";
            }
        }
        public IViewState ViewState => _viewState;
        public bool IsStartedWithDebugArgument => _args[Const.ParamDebug] == Const.DebugTrue;
        /// <summary>
        /// Re-parses the R75 response XML on every read.
        /// </summary>
        public string R75Status => R75LastReadAt;
        public ViewEnum ViewEnum
        {
            get => _viewEnum;
            set
            {
                // A one-time switch: the first assignment sets the view, and any later one throws.
                // Assigning Unknown leaves it open for another assignment.
                if (_viewEnum != ViewEnum.Unknown)
                    throw new InvalidOperationException(
                        "ViewEnum the view is set in a fixed state on startup and cannot change " + _viewEnum);
                _viewEnum = value;
            }
        }
        public void SelectIndberetDefault(SkemaVm skemaVm)
        {
            // Applies to every felt in the skemas that SkemaVmsRecursiveAndSelfWithoutRoot yields
            // for the given skema. The cached tree is not dropped.
            skemaVm.SkemaVmsRecursiveAndSelfWithoutRoot.SelectMany(x => x.FelterVms).ToList()
                .ForEach(x => { x.SetIndberetDefault(); });
        }

        public void SelectIndberetNot(SkemaVm skemaVm)
        {
            skemaVm.SkemaVmsRecursiveAndSelfWithoutRoot.SelectMany(x => x.FelterVms).ToList()
                .ForEach(x => { x.Indberet = false; });
        }

        /// <summary>
        /// The name part is empty when no first name resolves.
        /// </summary>
        public string Title => $"{ViewEnum}, version: {Version}, {FirstName.Item2}";

        public ISettingsAdapter SettingsAdapter => _settingsAdapter;
        public IReadOnlyProperties ReadOnlyProperties => _readOnlyProperties;
        public ICertificateAdapter CertificateAdapter => _certificateAdapter;

        public SkemaVm TreeRootWithAllFelter
        {
            get
            {
                // The debug flag overrides everything. The Indberet view with IndberetAll filters
                // by view state, and any other mode in that view filters by the skatteyder data.
                // Every other view, including Unknown, gets the afstemning filter.
                ISkemaFeltVisibility ResolveFeltVisibilityFromState(IViewState viewState, ViewEnum view)
                {
                    if (viewState.ShowDebugControls) return new DebugSkemaFeltVisibility(viewState);

                    if (view == ViewEnum.Indberet)
                    {
                        if (viewState.ViewModeEnum == ViewModeEnum.IndberetAll)
                            return new IndberetViewAllSkemaFeltVisibility(viewState);
                        else
                            return new IndberetShowSomeSkemaFeltVisibility(_saProData.SkatteyderData);
                    }
                    else
                    {
                        return new AfstemningFeltVisibility(viewState);
                    }
                }

                void RestoreChoices(IDictionary<Guid, bool> feltChoices, SkemaVm rootSkema)
                {
                    // Nothing was saved, so the builder's own flags stay.
                    if (feltChoices.Any() == false) return;

                    var feltVmList =
                        rootSkema.SkemaVmsRecursiveAndSelfWithoutRoot.SelectMany(x => x.FelterVms).ToList();
                    foreach (var feltVm in feltVmList)
                    {
                        // Felter whose Uid was not saved keep the value the builder gave them.
                        if (feltChoices.TryGetValue(feltVm.Uid, out bool indberet))
                        {
                            feltVm.Indberet = indberet;
                        }
                    }

                    // Clearing makes the saved choices apply to one rebuild only.
                    feltChoices.Clear();
                }

                // Returns the cache until DoSetViewState clears it.
                if (_singleRoot.IsSet) return _singleRoot.Instance;
                // Set before building, because the builder receives this filter and the other
                // members filter with the same field.
                _skemaFeltVisibility = ResolveFeltVisibilityFromState(_viewState, ViewEnum);
                var root = _vmBuilder.BuildViewModel(_skemaFeltVisibility);
                // Restored before caching, so the first reader already sees the user's choices.
                RestoreChoices(_feltChoices, root);
                _singleRoot.SetInstance(root);
                return _singleRoot.Instance;
            }
        }

        public SkemaVm FindSkemaFor(FeltVm felt)
        {
            // First throws when no skema has the felt's ParentId.
            return TreeRootWithAllFelter.SkemaVmsRecursiveAndSelfWithoutRoot.First(x => x.SaProId == felt.ParentId);
        }

        public Task FetchAndMergeSaProDataWithR75DataAsTask(IR75TaskArgs args)
        {
            UpdateDomainModelAndRememberUserIndberetChoices(_singleRoot, _feltChoices);
            // Same order as for a submit: capture the choices first, then fetch, then rebuild; a
            // failed fetch is passed on to the caller instead.
            return _fetchAndMergeR75DataTask.FetchAndMergeR75Data(args).ContinueWith(t => { t.GetAwaiter().GetResult(); AfterR75DataAreMerged(); },
                TaskContinuationOptions.ExecuteSynchronously);
        }

        public IFeltVm FindFirstFeltForSkemaOrNull(SkemaVm vm)
        {
            // Null when no visible felt belongs to that skema.
            return TreeRootWithAllFelter.SkemaVmsRecursiveAndSelfWithoutRoot.SelectMany(x => x.FelterVms)
                .Where(_skemaFeltVisibility.IsFeltVisible).FirstOrDefault(x => x.ParentId == vm.SaProId);
        }

        /// <summary>
        /// ToList materialises the filtered list, so later view-model changes don't re-run the
        /// filter on it.
        /// </summary>
        public IEnumerable<IFeltVm> VisibleFelter => TreeRootWithAllFelter.SkemaVmsRecursiveAndSelfWithoutRoot
            .SelectMany(x => x.FelterVms).Where(_skemaFeltVisibility.IsFeltVisible).ToList();

        public IR75ResponseData R75ResponseData => _fetchAndMergeR75DataTask.R75ResponseData;

        /// <summary>
        /// Top and Left fall back to Const.WindowUnit, and Width and Height fall back to 1280 and
        /// 720, when the argument does not convert to an int.
        /// </summary>
        public int Top => Numbers.ConvertToInt(_args[Const.ParamWindowTop]) ?? Const.WindowUnit;
        public int Left => Numbers.ConvertToInt(_args[Const.ParamWindowLeft]) ?? Const.WindowUnit;
        public int Width => Numbers.ConvertToInt(_args[Const.ParamWindowWidth]) ?? 1280;
        public int Height => Numbers.ConvertToInt(_args[Const.ParamWindowHeight]) ?? 720;

        public bool CanLoadR75DataFromFile
        {
            get
            {
                var filePath = _args[Const.ParamR75FilePath];
                // A blank path skips the file-system check.
                return string.IsNullOrWhiteSpace(filePath) == false && _fileSystem.FileWithContentExists(filePath);
            }
        }

        /// <summary>
        /// A no-op, present because SelectedItem rejects a null hook.
        /// </summary>
        private static void BeforeFeltVmChange(SelectedItem<FeltVm> selectedItem) { }

        private static void AfterFeltVmChange(SelectedItem<FeltVm> selectedItem)
        {
            // The first selection has no previous felt.
            if (selectedItem.PreviousItem == null) return;
            selectedItem.PreviousItem.IsEditing = false;
        }

        private void SetEditComment(bool value)
        {
            // Does nothing when no felt is selected.
            if (SelectedFeltVm.CurrentItem != null)
                SelectedFeltVm.CurrentItem.IsEditing = value;
        }

        private void UpdateDomainModelAndRememberUserIndberetChoices(SingleObject<SkemaVm> singleRoot,
            IDictionary<Guid, bool> feltChoices)
        {
            // Without a built tree there is nothing to capture, and any earlier choices are left
            // in place.
            if (singleRoot.IsSet == false) return;

            var allFelt = singleRoot.Instance.SkemaVmsRecursiveAndSelfWithoutRoot.SelectMany(x => x.FelterVms).ToList();
            // Clearing first keeps only the current felter. Add throws if two felter share a Uid.
            feltChoices.Clear();
            allFelt.ForEach(feltVm => { feltChoices.Add(feltVm.Uid, feltVm.Indberet); });
            // Runs after the capture, so the saved flags are the user's own values, taken before
            // this call.
            allFelt.ForEach(feltVm => { feltVm.SetIndberetAccordingToUserSelection(); });
        }

        private void AfterIndberetning()
        {
            // Resets the domain defaults, then re-sets the same state. DoSetViewState skips the
            // equality check, so the tree is rebuilt and the saved choices are reapplied.
            _saProData.SkatteyderData.SetDefaultIndberet();
            DoSetViewState(_viewState);
            Notify(ChangeIn.IndberetStatus);
        }

        private void DoSetViewState(IViewState newState)
        {
            // Clearing the cache makes the next read of TreeRootWithAllFelter rebuild with the new
            // state and a new filter.
            _viewState = newState;
            _singleRoot.Clear();
            Notify(ChangeIn.ViewState);
        }

        private void UpdateViewStateIfChanged(IViewState newState)
        {
            // An equal state changes nothing: the tree stays cached and no listener is notified.
            if (_viewState.Equals(newState))
            {
                return;
            }

            DoSetViewState(newState);
        }

        private void AfterR75DataAreMerged()
        {
            // Same sequence as after a submit, except listeners get R75Status after ViewState.
            _saProData.SkatteyderData.SetDefaultIndberet();
            DoSetViewState(_viewState);
            Notify(ChangeIn.R75Status);
        }

        internal static Tuple<bool, string> ResolveValue(INovaXml novaXml, string person, string fieldSelector)
        {
            // A missing element, a missing value attribute, or a blank value all give (false, "").
            var value = novaXml.FormFeltByNameCommaSeparated(fieldSelector, person)
                ?.Attribute(Const.XmlAttributValue)?.Value;
            return string.IsNullOrWhiteSpace(value) ? new Tuple<bool, string>(false, "") : new Tuple<bool, string>(true, value);
        }


        internal T? ResolveFeltEnumFromCheckboxNameOrNull<T>(string checkBoxName) where T : struct, Enum
        {
            // Cuts the name at the last occurrence of Const.CheckBox, compared ignoring case, and
            // parses the part before it, also ignoring case. If the parse fails, the result is
            // null.
            var i = checkBoxName.LastIndexOf(Const.CheckBox, StringComparison.OrdinalIgnoreCase);
            return Enum.TryParse(checkBoxName.Substring(0, i), true, out T res) ? res : (T?) null;
        }

        private void Notify(ChangeIn change)
        {
            _notifier.Notify(change);
        }

        /// <summary>
        /// Kinds of change sent to attached listeners. A state change is always sent as ViewState,
        /// before any status kind.
        /// </summary>
        internal enum ChangeIn
        {
            R75Status,
            IndberetStatus,
            ViewState
        }
        public void ViewFeltWithValue()
        {
            // Each view-mode switch goes through the equality check, so choosing the current mode
            // again does nothing.
            UpdateViewStateIfChanged(_viewState.SetViewModeEnum(ViewModeEnum.FelterWithValue));
        }
        public void ViewFeltWithDifference()
        {
            UpdateViewStateIfChanged(_viewState.SetViewModeEnum(ViewModeEnum.FelterWithDifference));
        }
        public void IndberetShowAll()
        {
            UpdateViewStateIfChanged(_viewState.SetViewModeEnum(ViewModeEnum.IndberetAll));
        }
        public void IndberetShowCanIndberette()
        {
            UpdateViewStateIfChanged(_viewState.SetViewModeEnum(ViewModeEnum.IndberetSome));
        }

        public enum ViewModeEnum
        {
            Unknown,
            FelterWithValue,
            FelterWithDifference,
            IndberetAll,
            IndberetSome
        }
    }
}
