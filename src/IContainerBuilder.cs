/*
 * Produces the configured SimpleInjector Container from a single Build call.
 */
using SimpleInjector;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IContainerBuilder
    {
        Container Build();
    }
}
