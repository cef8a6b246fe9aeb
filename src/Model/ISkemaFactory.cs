/*
 * Creates the domain objects: GetOrCreateSkatteyderData returns the taxpayer container, and there
 * is one Create method per concrete skema type, whose results match the ISkatData Add methods one
 * to one.
 */
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISkemaFactory
    {
        /// <summary>
        /// Unlike the Create methods, by its name it may hand back an existing container rather
        /// than a new one.
        /// </summary>
        ISkatteyderData GetOrCreateSkatteyderData();

        Ejendom CreateEjendom();

        EjendomBeliggendeIUdlandet CreateEjendomBeliggendeIUdlandet();

        Virksomhed CreateVirksomhed();

        Renteudgift CreateRenteudgift();

        Servicefradrag CreateServicefradrag();

        Underholdsbidrag CreateUnderholdsbidrag();
        UdenlandskLoen CreateUdenlandskLoen();
        UdenlandskIndkomstFradrag CreateUdenlandskIndkomstFradrag();
        UdenlandskVirksomhed CreateUdenlandskVirksomhed();
        AktieOgInvesteringsbevis CreateAktieOgInvesteringsbevis();
        RenterOgFormue CreateRenterOgFormue();
    }
}
