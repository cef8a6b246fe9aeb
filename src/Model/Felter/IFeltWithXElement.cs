/*
 * Declares names tying a Felt to its element. NovaId is marked CanBeNull.
 */
using JetBrains.Annotations;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal interface IFeltWithXElement
    {
        string OioNavn { get; }
        string Rettet { get; }
        Felt Felt { get; }
        [CanBeNull]
        string NovaId { get; }
    }
}
