/*
 * EvaluateInputXml takes raw XML, and the read-only properties then report success, the error
 * message, whether conversion happened, and the original and converted text.
 */
namespace Dk.Zentevia.Tax.SAPro.Model
{
    interface IPersonXmlParser
    {
        bool Success { get; }
        bool IsConverted { get; }
        string ConvertedXml { get; }
        string OriginalXml { get; }
        string ErrorMessage { get; }
        void EvaluateInputXml(string xml);
    }
}
