/*
 * One lookup key for R75 data: field number, rubrik number, R75 id and OIO type, all read-only.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    interface IR75Query
    {
        string FeltNummer { get; }
        string RubrikNummer { get; }
        string R75Id { get; }
        OioTypeEnum OioType { get; }
    }
}
