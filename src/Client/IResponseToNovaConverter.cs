/*
 * Converts IResponseData into an XElement and exposes a ResponseFilePath alongside the conversion.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IResponseToNovaConverter
    {
        string ResponseFilePath { get; }

        XElement Convert(IResponseData responseData);
    }
}
