/*
 * Lists the kinds used by IFelt.OioType. Unknown is first, so it is the default value.
 */
namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal enum OioTypeEnum
    {
        Unknown,
        Belob,
        Dato,
        Identifikator,
        Indikator,
        Kode,
        Kvantitet,
        Landekode,
        Procent,
        Tal,
        Tekst
    }
}
