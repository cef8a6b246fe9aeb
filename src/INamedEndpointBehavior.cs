/*
 * An endpoint behavior that carries a settable LogName, and unlike its sibling interfaces it is
 * public.
 */
using System.ServiceModel.Description;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>Named shall be set..</summary>
    public interface INamedEndpointBehavior : IEndpointBehavior
    {
        string LogName { get; set; }
    }
}
