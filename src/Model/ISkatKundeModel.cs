/*
 * Gives R75Client the CPR and year, both as strings, and also exposes the skatteyder data.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    /// <summary>InCheck verificeret</summary>
    internal interface ISkatKundeModel
    {
        string Cpr { get; }
        string Aar { get; }
        ISkatteyderData Skatteyder { get; }
        
    }
}
