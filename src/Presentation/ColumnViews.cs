/*
 * Holds two settable flags, ViewFeltRubrik and ViewKonteretTidSelv, for column display.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class ColumnViews
    {
        public bool ViewFeltRubrik { get; set; }
        public bool ViewKonteretTidSelv { get; set; }
    }
}
