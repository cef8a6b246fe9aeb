/*
 * Produces IR75ResponseData through a parameterless Read, so no request is passed in.
 */
namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75XmlFromFile
    {
        IR75ResponseData Read();
    }
}
