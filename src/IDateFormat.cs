/*
 * Declares a read-only date format string for implementers to expose.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IDateFormat
    {
        string DateFormat { get; }
    }
}
