
/*
 * Read-only customer context: person number, CPR, year, prod flag and SE number, plus the layout
 * path inherited from IFilePaths.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IReadOnlyProperties :IFilePaths
    {
        int Person { get; }
        string Cpr { get; }
        /// <summary>
        /// The year is an int here but a string in ISkatKundeModel.
        /// </summary>
        int Aar { get; }
        bool Prod { get; }
        string SeNr { get; }
    }
}
