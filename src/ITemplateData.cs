/*
 * Exposes a template XDocument alongside the SkemaGruppe objects that go with it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ITemplateData
    {
        XDocument Template { get; }
        IEnumerable<SkemaGruppe> SkemaGruppes { get; }
    }
}
