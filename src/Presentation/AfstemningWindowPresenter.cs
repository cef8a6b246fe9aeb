/*
 * Drives the reconciliation window by turning check-box and button actions into new view states
 * returned by IViewState, and rebuilds the field tree only when that state actually changes. Each
 * mutator hands its candidate state to UpdateViewStateIfChanged, which swaps it in, drops the
 * cached tree root and notifies listeners with ChangeIn.ViewState. TreeRootWithAllFelter lazily
 * picks a debug or customer visibility filter from the current state, builds the view model
 * through the builder and caches it. VisibleFelter and the find methods read through that cache.
 * Person names come from the Nova XML, and window geometry and flags come from the command-line
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Dk.Zentevia.Tax.Common;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using static Dk.Zentevia.Tax.SAPro.Model.Felter.OioTypeEnum;
using static Dk.Zentevia.Tax.SAPro.Model.VmQuery;
using static Dk.Zentevia.Tax.SAPro.Model.Felter.FeltEnum;
using static Dk.Zentevia.Tax.SAPro.Presentation.SaproUtil;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{

internal class AfstemningWindowPresenter : IAfstemningWindowPresenter
{

    /// <summary>
    /// Selects how DebugFeltVisibility combines the chosen FeltEnum flags with a field's state: any
    /// shared flag, all flags, or none of them.
    /// </summary>
    internal enum AndOrNotEnum
    {
        Or,
        And,
        Not
    }

    /// <summary>
    /// CustomerFeltVisibility shows every matching field under FelterWithValue, and only fields
    /// with a non-empty Difference under FelterWithDifference.
    /// </summary>
    public enum ViewModeEnum
    {
        Unknown,
        FelterWithValue,
        FelterWithDifference
    }

    /// <summary>
    /// Kinds of change sent to the listeners registered through Attach.
    /// </summary>
    internal enum ChangeIn
    {
        R75Status,
        ViewState
    }

    private readonly ICommandlineArgs _args;
    private readonly IMainWindowPresenter _mainWindowPresenter;
    private readonly INotifier<ChangeIn> _notifier;
    private readonly INovaXml _novaXml;
    private IViewState _viewState;
    private readonly IVmBuilder _vmBuilder;
    /// <summary>
    /// Holds the built tree root; it is cleared whenever the view state changes, so the next read
    /// of TreeRootWithAllFelter rebuilds it.
    /// </summary>
    private readonly SingleObject<SkemaVm> _singleRoot;
    /// <summary>
    /// Starts as a debug filter so it is set from construction on; TreeRootWithAllFelter replaces
    /// it on every rebuild.
    /// </summary>
    private IFeltVisibility _feltVisibility;

    /// <summary>
    /// Field selector passed to ResolveValue to read a person's first name.
    /// </summary>
    internal const string StamdataFornavn = @"STAMDATA:1,1:ForNavn_#";

    public AfstemningWindowPresenter(IMainWindowPresenter mainWindowPresenter, INotifier<ChangeIn> notifier,
        IVmBuilder vmBuilder, ICommandlineArgs args, INovaXml novaXml, IViewState viewState)
    {
        _mainWindowPresenter = mainWindowPresenter ?? throw new ArgumentNullException(nameof(mainWindowPresenter));
        _notifier = notifier ?? throw new ArgumentNullException(nameof(notifier));
        _vmBuilder = vmBuilder ?? throw new ArgumentNullException(nameof(vmBuilder));
        _args = args ?? throw new ArgumentNullException(nameof(args));
        _novaXml = novaXml ?? throw new ArgumentNullException(nameof(novaXml));
        _viewState = viewState ?? throw new ArgumentNullException(nameof(viewState));
        _feltVisibility = new DebugFeltVisibility(_viewState);
        _singleRoot = new SingleObject<SkemaVm>();
    }

    private string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();


    /// <summary>
    /// Finds the single TransaktionTid element anywhere in the R75 response and formats it as a
    /// Danish local date-time. More than one such element makes SingleOrDefault throw, and a null
    /// from formatting ends as an empty string.
    /// </summary>
    internal string R75LastReadAt =>
        Dates.FormatDkDateTimeOrEmpty(
            Dates.ToLocalDateTimeOrNull(
                XElement.Parse(_mainWindowPresenter.R75ResponseData.AsXml()).Descendants().SingleOrDefault(x =>
                        x.Name.LocalName == "TransaktionTid")?.Value ?? "Quadratisch Praktisch Gut")) ?? "";


    public bool IsOtherPersonPresent => _args["other_cpr"] != "";

    public void Detach()
    {
        _notifier.Detach();
    }

    public void Attach(Action<ChangeIn> listen)
    {
        _notifier.Attach(listen);
    }

    /// <summary>
    /// Gate for every state change: an equal state is ignored, so repeated clicks neither rebuild
    /// the tree nor notify listeners.
    /// </summary>
    private void UpdateViewStateIfChanged(IViewState newState)
    {
        if (_viewState.Equals(newState)) return;
        _viewState = newState;
        _singleRoot.Clear();
        Notify(ChangeIn.ViewState);
    }

    /// <summary>
    /// For example, "HasNovaValueCheckBox" adds HasNovaValue to the selected flags; a name that
    /// does not parse adds FeltEnum.None.
    /// </summary>
    public void AppendFeltEnumFromCheckBoxName(string checkBoxName)
    {
        var feltEnum = ResolveFeltEnumFromCheckboxNameOrNull<FeltEnum>(checkBoxName);

        UpdateViewStateIfChanged(_viewState.AppendFeltEnum(feltEnum ?? FeltEnum.None));
    }


    public void Or()
    {
        UpdateViewStateIfChanged(_viewState.SetAndOrNotEnum(AndOrNotEnum.Or));
    }

    public void And()
    {
        UpdateViewStateIfChanged(_viewState.SetAndOrNotEnum(AndOrNotEnum.And));
    }
    

    /// <summary>
    /// Mirror of AppendFeltEnumFromCheckBoxName; a name that does not parse removes FeltEnum.None.
    /// </summary>
    public void RemoveFeltEnumFromCheckBoxName(string checkBoxName)
    {
        var feltEnum = ResolveFeltEnumFromCheckboxNameOrNull<FeltEnum>(checkBoxName);
        UpdateViewStateIfChanged(_viewState.RemoveFeltEnum(feltEnum ?? FeltEnum.None));
    }

    public void Not()
    {
        UpdateViewStateIfChanged(_viewState.SetAndOrNotEnum(AndOrNotEnum.Not));
    }

    /// <summary>
    /// A name that does not parse falls back to the enum's default value rather than null.
    /// </summary>
    public void AppendOiotypeFromCheckBoxName(string checkBoxName)
    {
        var feltEnum = ResolveFeltEnumFromCheckboxNameOrNull<OioTypeEnum>(checkBoxName);
        UpdateViewStateIfChanged(_viewState.AppendOioTypeEnum(feltEnum.GetValueOrDefault()));
    }

    public void RemoveOiotypeFromCheckBoxName(string checkBoxName)
    {
        var feltEnum = ResolveFeltEnumFromCheckboxNameOrNull<OioTypeEnum>(checkBoxName);
        UpdateViewStateIfChanged(_viewState.RemoveOioTypeEnum(feltEnum.GetValueOrDefault()));
    }

    /// <summary>
    /// Customer view preset: Belob fields that have R75 data, have a Nova value or are forced into
    /// the reconciliation view, with no difference filter.
    /// </summary>
    public void ViewFeltWithValue()
    {
        UpdateViewStateIfChanged(_viewState
            .SetViewMode(ViewModeEnum.FelterWithValue)
            .SetFeltEnum(HasDataFromR75 | HasNovaValue | IsForcedInAfstemningView)
            .SetOioType(Belob));
    }

    /// <summary>
    /// Same flags and type as ViewFeltWithValue, but this mode makes CustomerFeltVisibility also
    /// require a non-empty Difference.
    /// </summary>
    public void ViewFeltWithDifference()
    {
        UpdateViewStateIfChanged(_viewState
            .SetViewMode(ViewModeEnum.FelterWithDifference)
            .SetFeltEnum(HasDataFromR75 | HasNovaValue | IsForcedInAfstemningView)
            .SetOioType(Belob));
    }

    public void SetShowDebugControls(bool checkBoxIsChecked)
    {
        UpdateViewStateIfChanged(_viewState.SetShowDebugControls(checkBoxIsChecked));
    }


    /// <summary>
    /// Resets all debug selections in one step, with a single rebuild and a single notification.
    /// </summary>
    public void ClearDebugControls()
    {
        UpdateViewStateIfChanged(_viewState.CreateEmptyViewState());
    }


    public string OtherPersonFirstName
    {
        get
        {
            // Picks the other of the two persons: 1 becomes 2, and any other value becomes 1.
            var otherPerson = PersonFromParameter(_args) == 1 ? 2 : 1;
            var (item1, item2) = ResolveValue(_novaXml, otherPerson.ToString(), StamdataFornavn);
            if (!item1) return "";
            return item2;
        }
    }

    public IViewState ViewState => _viewState;

    public bool IsStartedWithDebugArgument => _args["debug"] == "true";


    /// <summary>
    /// Item1 tells whether the person given by the "person" argument has a non-blank first name;
    /// Item2 is that name or an empty string.
    /// </summary>
    public Tuple<bool, string> FirstName => ResolveValue(_novaXml, _args["person"], StamdataFornavn);

    public string R75Status => R75LastReadAt;

    public string Title => "Afstemning, version: " + Version + ", " + FirstName.Item2;

    public ISettingsAdapter SettingsAdapter => _mainWindowPresenter.SettingsAdapter;
    public IProgramParams ProgramParams => _mainWindowPresenter.ProgramParams;

    public ICertificateAdapter CertificateAdapter => _mainWindowPresenter.CertificateAdapter;

    /// <summary>
    /// ShowDebugControls decides the filter: DebugFeltVisibility honours all selections, while
    /// CustomerFeltVisibility fixes the type to Belob. The same filter instance is then used by
    /// VisibleFelter and FindFirstFeltForSkemaOrNull until the next rebuild.
    /// </summary>
    public SkemaVm TreeRootWithAllFelter
    {
        get
        {
            if (_singleRoot.IsSet) return _singleRoot.Instance;

            _feltVisibility = _viewState.ShowDebugControls
                ? new DebugFeltVisibility(_viewState)
                : (IFeltVisibility) new CustomerFeltVisibility(_viewState);

            var query = CreateFromFeltVisibility(_feltVisibility.IsFeltVisible);

            var vm = _vmBuilder.BuildViewModel(query);
            
            _singleRoot.SetInstance(vm);
            return _singleRoot.Instance;
        }
    }

    /// <summary>
    /// Throws if no schema in the tree has the felt's ParentId as its SaProId.
    /// </summary>
    public SkemaVm FindSkemaFor(FeltVm felt)
    {
        return TreeRootWithAllFelter.SkemaVmsRecursive.First(x => x.SaProId == felt.ParentId);
    }

    /// <summary>
    /// The state is replaced directly before ViewFeltWithValue, so the customer preset is compared
    /// against an empty state and applied from scratch. R75Status listeners are notified only after
    /// the view state is settled.
    /// </summary>
    private void AfterR75DataAreMerged()
    {
        _viewState = _viewState.CreateEmptyViewState();
        ViewFeltWithValue();
        Notify(ChangeIn.R75Status);
    }


    public Task FetchAndMergeSaProDataWithR75DataAsTask(IR75TaskArgs args)
    {
        // The continuation runs on the thread that finished the fetch; a faulted or cancelled
        // fetch is passed on to the caller and skips the merge follow-up.
        return _mainWindowPresenter.FetchAndMergeSaProDataWithR75DataAsTask(args)
            .ContinueWith(t => { t.GetAwaiter().GetResult(); AfterR75DataAreMerged(); }, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>
    /// TreeRootWithAllFelter is read first because it may rebuild _feltVisibility; the Where
    /// argument is taken only after that, so the filtering matches the tree just built. Returns
    /// null when the schema has no visible field.
    /// </summary>
    public FeltVm FindFirstFeltForSkemaOrNull(SkemaVm vm)
    {
        return TreeRootWithAllFelter.SkemaVmsRecursive
            .SelectMany(x => x.FelterVms)
            .Where(_feltVisibility.IsFeltVisible)
            .FirstOrDefault(x => x.ParentId == vm.SaProId);
    }

    /// <summary>
    /// Materialised with ToList so the filter runs once per read, against the current cached tree.
    /// </summary>
    public IEnumerable<FeltVm> VisibleFelter => TreeRootWithAllFelter.SkemaVmsRecursive
        .SelectMany(x => x.FelterVms)
        .Where(_feltVisibility.IsFeltVisible)
        .ToList();


    public IR75ResponseData R75ResponseData => _mainWindowPresenter.R75ResponseData;


    /// <summary>
    /// Window geometry comes from the arguments, defaulting to 100, 100 and 1280x768 when
    /// conversion yields null.
    /// </summary>
    public int Top => Numbers.ConvertToInt(_args["top"]) ?? 100;

    public int Left => Numbers.ConvertToInt(_args["left"]) ?? 100;

    public int Width => Numbers.ConvertToInt(_args["width"]) ?? 1280;

    public int Height => Numbers.ConvertToInt(_args["height"]) ?? 768;

    public bool CanLoadR75DataFromFile => _mainWindowPresenter.CanLoadR75DataFromFile;

    public bool ShowAll
    {
        get => _viewState.ShowAll;
        set => UpdateViewStateIfChanged(_viewState.SetShowAll(value));
    }


    /// <summary>
    /// A missing or whitespace-only value attribute counts as absent and returns (false, "");
    /// otherwise the result is (true, value).
    /// </summary>
    internal static Tuple<bool, string> ResolveValue(INovaXml novaXml, string person, string fieldSelector)
    {
        var novaField = novaXml.GetSingleFieldOrNullFromXDocument(fieldSelector, person);
        var valueLinqXAttribute = novaField?.Attribute("value");
        var valueValue = valueLinqXAttribute?.Value;
        var hasValue = !string.IsNullOrWhiteSpace(valueValue);
        return hasValue ? new Tuple<bool, string>(true, valueValue) : new Tuple<bool, string>(false, "");
    }

    /// <summary>
    /// The name must contain "CheckBox", or Substring receives -1 and throws. The text before its
    /// last occurrence is parsed case-insensitively, so "belobCheckBox" gives Belob for
    /// OioTypeEnum. Returns null when that text names no member.
    /// </summary>
    internal T? ResolveFeltEnumFromCheckboxNameOrNull<T>(string checkBoxName) where T : struct, Enum
    {
        var indexOf = checkBoxName.LastIndexOf("CheckBox", StringComparison.OrdinalIgnoreCase);
        return Enum.TryParse(checkBoxName.Substring(0, indexOf), true, out T enumResult)
            ? enumResult
            : (T?) null;
    }

    private void Notify(ChangeIn change)
    {
        _notifier.Notify(change);
    }
}
}
