/*
 * A client message inspector that also carries a settable LogName.
 */
using System.ServiceModel.Dispatcher;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface INamedClientMessageInspector : IClientMessageInspector
    {
        string LogName { get; set; }
    }
}
