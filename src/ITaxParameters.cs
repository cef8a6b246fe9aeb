/*
 * Exposes a date format string and a response file path as read-only values.
 */
namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ITaxParameters
    {
        string DateFormat { get; }
        string ResponseFilePath { get; }
    }
}
