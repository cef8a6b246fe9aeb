/*
 * Creates a PersonSelvangivelseOpretServicePortTypeClient for code that needs a direct service
 * client.
 */
using Dk.Zentevia.Tax.SAPro.Model;
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IOpretServicePortTypeClientFactory
    {
        PersonSelvangivelseOpretServicePortTypeClient CreateClient();
    }
}
