/*
 * Extends IFeltWithXElement with a FeltStatusEnum status, an optional IObjectInfo and setters for
 * each. ObjectInfo is marked CanBeNull, so callers must check it before use.
 */
using System;
using JetBrains.Annotations;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface ICompoundFeltInfo : IFeltWithXElement
    {
        FeltStatusEnum FeltStatusEnum { get; }
        IObjectInfo ObjectInfo { [CanBeNull] get; }
        string DebugInfo { get; }
        void SetFeltStatus(FeltStatusEnum feltStatusEnum);
        void SetSpecified(IObjectInfo info);
        void SetInfo(IObjectInfo info);
        void UpdateSimpleValue(Object instance);
    }
}
