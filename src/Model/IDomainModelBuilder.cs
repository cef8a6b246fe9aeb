/*
 * Builds skatteyder data from a template layout and NOVA XML together.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IDomainModelBuilder
    {
        ISkatteyderData BuildDomainModel(XDocument templateLayout, INovaXml novaXml);
    }
}
