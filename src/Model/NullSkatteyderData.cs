using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class NullSkatteyderData : ISkatteyderData
    {
        /// <summary>
        /// This has no setter and no initializer, so it is always false.
        /// </summary>
        public bool HasSkemaerWithId { get; }
        public Selvangivelse Selvangivelse { get; }
        /// <summary>
        /// CPR and Navn are the only settable members and hold whatever callers assign.
        /// </summary>
        public string CPR { get; set; }
        public string Navn { get; set; }
        /// <summary>
        /// This and every other sequence property below are never assigned, so callers get null.
        /// Iterating any of them directly throws NullReferenceException.
        /// </summary>
        public IEnumerable<Virksomhed> Virksomheder { get; }
        public IEnumerable<Ejendom> Ejendomme { get; }
        public IEnumerable<Servicefradrag> Servicefradrag { get; }
        public IEnumerable<Renteudgift> Renteudgifter { get; }
        public IEnumerable<Underholdsbidrag> Underholdsbidrag { get; }
        public IEnumerable<EjendomBeliggendeIUdlandet> EjendommeBeliggendeIUdlandet { get; }
        public IEnumerable<UdenlandskIndkomstFradrag> UdenlandskIndkomst { get; }
        public IEnumerable<AktieOgInvesteringsbevis> AktieOgInvesteringsbeviser { get; }
        public IEnumerable<RenterOgFormue> RenterOgFormues { get; }
        public IEnumerable<UdenlandskLoen> UdenlandskLoen { get; }


        #region Implementation of ISkatData

        /// <summary>
        /// AllSkemaer is null like the other sequences, so skema-wide loops over this object cannot
        /// run.
        /// </summary>
        public IEnumerable<ISkema> AllSkemaer { get; }
        /// <summary>
        /// This and every method below throw, including Valider, Warning and AsXml. Code handed
        /// this object must not call them.
        /// </summary>
        public void SetDefaultIndberet()
        {
            throw new NotImplementedException();
        }

        public void AddVirksomhed(Virksomhed virksomhed)
        {
            throw new NotImplementedException();
        }

        public void AddEjendom(Ejendom ejendom)
        {
            throw new NotImplementedException();
        }

        public void AddServicefradrag(Servicefradrag servicefradrag)
        {
            throw new NotImplementedException();
        }

        public void AddRenteudgift(Renteudgift renteudgift)
        {
            throw new NotImplementedException();
        }

        public void AddUnderholdsbidrag(Underholdsbidrag underholdsbidrag)
        {
            throw new NotImplementedException();
        }

        public void AddUdenlandskIndkomstFradrag(UdenlandskIndkomstFradrag udenlandskIndkomstFradrag)
        {
            throw new NotImplementedException();
        }

        public void AddUdenlandskVirksomhed(UdenlandskVirksomhed udenlandskVirksomhed)
        {
            throw new NotImplementedException();
        }

        public void AddEjendomBeliggendeIUdlandet(EjendomBeliggendeIUdlandet ejendomBeliggendeIUdlandet)
        {
            throw new NotImplementedException();
        }

        public void AddUdenlandskLoen(UdenlandskLoen loen)
        {
            throw new NotImplementedException();
        }

        public void AddAktieOgInvesteringsbevis(AktieOgInvesteringsbevis aktieOgInvesteringsbevis)
        {
            throw new NotImplementedException();
        }

        public void AddRenterOgFormue(RenterOgFormue renterOgFormue)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<KeyValuePair<string, IEnumerable<ISkema>>> SkemaGrupperWithSkemaer()
        {
            throw new NotImplementedException();
        }

        public string Valider()
        {
            throw new NotImplementedException();
        }

        public string Warning()
        {
            throw new NotImplementedException();
        }

        public void SetDoNotIndberet()
        {
            throw new NotImplementedException();
        }

        public XElement AsXml()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
