/*
 * Declares a read view of a Felt: its identity (Uid, FeltNummer, an optional ParentId), text
 * values, flags and its FeltEnum State. The JetBrains annotations mark null rules: FeltNummer and
 * AktuelVaerdiHosSkat are NotNull, and every other string member is CanBeNull. Only Indberet and
 * Comment have setters, so all other members are read-only through this interface.
 */
using System;
using JetBrains.Annotations;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface IFelt
    {
        Guid Uid { get; }
        [CanBeNull]
        String ParentId { get; }
        [NotNull]
        String FeltNummer { get; }
        [NotNull]
        String AktuelVaerdiHosSkat { get; }
        [CanBeNull]
        String VisibleFeltNummer { get; }
        [CanBeNull]
        String RubrikNummer { get; }
        [CanBeNull]
        String Tekst { get; }
        [CanBeNull]
        String SidsteAar { get; }
        [CanBeNull]
        String FortryktBeloeb { get; }
        [CanBeNull]
        String OplystBeloeb { get; }
        [CanBeNull]
        String Rettet { get; }
        Boolean Indberet { get; set; }
        Boolean InDataXml { get; }
        Boolean InSaProWebservice { get; }
        [CanBeNull]
        String Difference { get; }
        OioTypeEnum OioType { get; }
        FeltEnum State { get; }
        [CanBeNull]
        String Note { get; }
        [CanBeNull]
        String Comment { get; set; }
        [CanBeNull]
        String Xml { get; }
        Boolean IsOpenForEditing { get; }
    }
}
