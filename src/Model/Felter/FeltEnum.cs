/*
 * Declares bit flags for Felt state. Apart from Unknown and NoFilter, both 0, each member holds
 * its own single bit, so values combine: InSaProLayout | Indberet gives 0x01 | 0x20 = 0x21, and
 * that value carries both.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    [Flags]
    internal enum FeltEnum
    {
        /// <summary>
        /// Zero is the value when no bit is set, so a cleared combination reads as Unknown.
        /// </summary>
        Unknown = 0x00,
        /// <summary>No filter chosen: the value of a new FeltEnumSelection.</summary>
        NoFilter = Unknown,
        InSaProLayout = 0x01,
        InSkatNovaXml = 0x02,
        InSaProWebservice = 0x04,
        InR75Xml = 0x08,
        InvalidatedByFeltRelation = 0x10,
        Indberet = 0x20,
        HasDataFromR75 = 0x40,
        HasNovaValue = 0x80,
        AfstemningAlways = 0x100,
        ForcedIndberet = 0x200,
        LockedForIndberetChange = 0x400,
        IndberetIgnore = 0x800,
        AfstemningIgnore = 0x1000,
        Never = 0x2000
    }
}
