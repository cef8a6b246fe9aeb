/*
 * Declares view settings in which every Set, Append and Remove method returns an IViewState, so
 * calls chain, for example state.SetSearchText(text).SetShowDebugControls(true). Whether the
 * result is a new instance or the same one depends on the implementation, so callers should keep
 * the returned value. CreateEmptyViewState gives a starting state.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface IViewState
    {
        Boolean ShowDebugControls { get; }
        Boolean ShowDebugMenu { get; }
        String SearchText { get; }
        DomainDataPresenter.ViewModeEnum ViewModeEnum { get;  }
        IEnumerable<FeltEnumSelection> FeltEnumSelections { get; }
        IDictionary<Guid, Boolean> IndberetSelections { get; }
        IViewState SetOioTypeEnums(IDictionary<OioTypeEnum, bool> value);
        IViewState SetShowDebugControls(Boolean value);
        IViewState SetShowDebugMenu(Boolean value);
        IViewState SetSearchText(String value);
        /// <summary>
        /// Holds one Boolean per OioTypeEnum and is read-only. Change it through SetOioTypeEnums,
        /// SetOioType, AppendOioTypeEnum or RemoveOioTypeEnum.
        /// </summary>
        IReadOnlyDictionary<OioTypeEnum, Boolean> OioTypeEnums { get; }

        IViewState SetOioType(OioTypeEnum oioTypeEnum);
        IViewState SetViewModeEnum(DomainDataPresenter.ViewModeEnum value);
        IViewState SetFeltEnumSelections(IEnumerable<FeltEnumSelection> value);
        IViewState SetIndberetSelections(IDictionary<Guid, Boolean> value);
        IViewState AppendOioTypeEnum(OioTypeEnum oioType);
        IViewState RemoveOioTypeEnum(OioTypeEnum oioType);

        IViewState CreateEmptyViewState();
    }
}
