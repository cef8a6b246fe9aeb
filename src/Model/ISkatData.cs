/*
 * Taxpayer data organised by skema kind: one read-only sequence per concrete skema type, a
 * combined AllSkemaer view, the Selvangivelse, and grouped output. The sequences grow only through
 * the matching Add methods, and AsXml renders the whole model as one XElement.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISkatData
    {
        /// <summary>
        /// These are IEnumerable views, so callers cannot add items through them; new skemaer go in
        /// through the Add methods below.
        /// </summary>
        IEnumerable<Virksomhed> Virksomheder { get; }
        IEnumerable<Ejendom> Ejendomme { get; }
        IEnumerable<Servicefradrag> Servicefradrag { get; }

        IEnumerable<Renteudgift> Renteudgifter { get; }

        IEnumerable<Underholdsbidrag> Underholdsbidrag { get; }
        IEnumerable<EjendomBeliggendeIUdlandet> EjendommeBeliggendeIUdlandet { get; }
        IEnumerable<UdenlandskIndkomstFradrag> UdenlandskIndkomst { get; }
        IEnumerable<AktieOgInvesteringsbevis> AktieOgInvesteringsbeviser { get; }
        IEnumerable<RenterOgFormue> RenterOgFormues { get; }
        IEnumerable<UdenlandskLoen> UdenlandskLoen { get; }

        /// <summary>
        /// Exposes skemaer through the common ISkema interface rather than per concrete type, for
        /// code that handles them uniformly.
        /// </summary>
        IEnumerable<ISkema> AllSkemaer { get; }

        Selvangivelse Selvangivelse { get; }

        /// <summary>
        /// Each Add method takes one instance of a single concrete skema type, such as the ones
        /// ISkemaFactory creates.
        /// </summary>
        void AddVirksomhed(Virksomhed virksomhed);
        void AddEjendom(Ejendom ejendom);
        void AddServicefradrag(Servicefradrag servicefradrag);

        void AddRenteudgift(Renteudgift renteudgift);

        void AddUnderholdsbidrag(Underholdsbidrag underholdsbidrag);
        void AddUdenlandskIndkomstFradrag(UdenlandskIndkomstFradrag udenlandskIndkomstFradrag);
        void AddUdenlandskVirksomhed(UdenlandskVirksomhed udenlandskVirksomhed);
        void AddEjendomBeliggendeIUdlandet(EjendomBeliggendeIUdlandet ejendomBeliggendeIUdlandet);
        void AddUdenlandskLoen(UdenlandskLoen loen);
        void AddAktieOgInvesteringsbevis(AktieOgInvesteringsbevis aktieOgInvesteringsbevis);
        void AddRenterOgFormue(RenterOgFormue renterOgFormue);

        /// <summary>
        /// Pairs each string key with the skemaer under it; as a sequence of KeyValuePair rather
        /// than a dictionary, it keeps the order the implementation yields, and its type does not
        /// rule out duplicate keys.
        /// </summary>
        IEnumerable<KeyValuePair<string, IEnumerable<ISkema>>> SkemaGrupperWithSkemaer();
     
        /// <summary>M Should only be called one every transaction scope.. (Indberetning)</summary>
        XElement AsXml();
    }
}
