/*
 * Extends ISkatData with a settable CPR and name, a default Indberet selection, and validation and
 * warning results returned as strings.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISkatteyderData :ISkatData
    {
        string CPR { get; set; }
        string Navn { get; set; }
        void SetDefaultIndberet();
        string Valider();
        string Warning();
    }
}
