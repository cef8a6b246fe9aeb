/*
 * Lists three values. Unknown is first and so the default.
 */
namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal enum ViewEnum
    {
        Unknown,
        Afstemning,
        Indberet
    }
}
