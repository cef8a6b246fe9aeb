using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class SkemaGrupper : ISkemaGrupper
    {
        private readonly ITemplateData _templateData;

        public SkemaGrupper(ITemplateData templateData)
        {
            _templateData = templateData ?? throw new ArgumentNullException(nameof(templateData));
        }

        /// <summary>
        /// Each call gives the group a fresh Guid, so ids never match across builds.
        /// </summary>
        private SkemaGruppe BuildSkemaGruppe(XElement xSkemaGruppe)
        {
            return new SkemaGruppe(xSkemaGruppe.Attribute("name")?.Value, Guid.NewGuid());
        }

        /// <summary>
        /// Byg skema grupperne vi har brug for til at sortere.
        /// </summary>
        /// <remarks>
        /// De kommer fra norm / konfigurationen.
        /// </remarks>
        /// <param name="templateData"></param>
        /// <returns></returns>
        private IEnumerable<SkemaGruppe> Build(ITemplateData templateData)
        {
            // alle skemagruppe(1) fra template
            return templateData.Template.Descendants("SkemaGruppe")
                .Select(x => new SkemaGruppe(x.Attribute("name")?.Value, Guid.NewGuid()));
        }

        /// <summary>
        /// Alle skema grupper som virker efter deres udmøntning i visningsmodellen.
        /// </summary>
        public IEnumerable<SkemaGruppe> Grupper => Build(_templateData);
    }
}
