/*
 * Fills an ISkatteyderData one skema kind at a time, which callers then read through
 * SkatteyderData. Most Add methods take a skema element from the layout together with a matching
 * tax element, and AfterAdd follows the Add calls as the final step.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IDomainModelService
    {
        ISkatteyderData SkatteyderData { get; }

        void AddVirksomhedernesRegnskabsoplysninger(XElement skema, XElement taxElement);

        void AddEjendom(XElement skema, XElement taxElement);

        void AddServicefradrag(XElement skema, XElement taxElement);

        void AddRenteudgifterAfAndenGaeld(XElement skema, XElement taxElement);
        void AddUnderholdsbidrag(XElement skema, XElement taxElement);
        void AddUdenlandskIndkomstFradrag(XElement skema, XElement taxElement);
        void AddUdenlandskIndkomstFradragNy(XElement skema, XElement taxElement);
        void AddUdenlandskVirksomhed(XElement skema, XElement taxElement);
        void AddUdenlandskLoenindkomst(XElement skema, XElement taxElement);
        void AddEjendomBeliggendeIUdlandet(XElement skema, XElement taxElement);
        /// <summary>
        /// The only Add method that takes a whole skemaGruppe and no tax element.
        /// </summary>
        void AddDanskeIndkomsterOgFradrag(XElement skemaGruppe);
        void AddAktieOgInvesteringsbevis(XElement skema, XElement taxElement);
        void AddRenterOgFormue(XElement skema, XElement taxElement);

        /// <summary>Ryd op i skatteyderdata. for at få den klar til at blive outputtet til både NETST og NOVA.</summary>
        void AfterAdd();
    }
}
