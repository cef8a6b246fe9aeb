using System;
using System.Collections.Generic;
using System.Linq;
using Dk.Zentevia.Tax.Common.Enumerable;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    using System.Collections;

    /// <summary>
    /// Holds the Selvangivelse and the attached skemaer of one return, each kind in its own list.
    /// </summary>
    internal class R75Data : ISkatData
    {
        private readonly List<Virksomhed> _virksomheder;
        private readonly List<Ejendom> _ejendomme;
        private readonly List<Servicefradrag> _servicefradrag;
        private readonly List<Renteudgift> _renteudgifter;
        private readonly List<Underholdsbidrag> _underholdsbidrag;
        private readonly List<UdenlandskIndkomstFradrag> _udenlandskIndkFra;
        private readonly List<UdenlandskVirksomhed> _udenlandskVirksomhed;
        private readonly List<EjendomBeliggendeIUdlandet> _ejendommeBeliggendeIUdlandet;
        private readonly List<UdenlandskLoen> _udenlandskLoen;
        public IEnumerable<Virksomhed> Virksomheder => _virksomheder;
        public IEnumerable<Ejendom> Ejendomme => _ejendomme;
        public IEnumerable<Servicefradrag> Servicefradrag => _servicefradrag;
        public IEnumerable<Renteudgift> Renteudgifter => _renteudgifter;
        public IEnumerable<Underholdsbidrag> Underholdsbidrag => _underholdsbidrag;
        public IEnumerable<EjendomBeliggendeIUdlandet> EjendommeBeliggendeIUdlandet => _ejendommeBeliggendeIUdlandet;
        public IEnumerable<UdenlandskIndkomstFradrag> UdenlandskIndkomst => _udenlandskIndkFra;
        public IEnumerable<UdenlandskLoen> UdenlandskLoen => _udenlandskLoen;
        /// <summary>
        /// Selvangivelse always comes first and the lists follow in a fixed order; each lists keep
        /// their add order. Duplicates are not removed.
        /// </summary>
        public IEnumerable<Skema> AllSkemaer => Selvangivelse.AsEnumerable().Cast<Skema>().Concat(
            _virksomheder).Concat(
            _ejendomme).Concat(
            _servicefradrag).Concat(
            _renteudgifter).Concat(
            _underholdsbidrag).Concat(
            _udenlandskIndkFra).Concat(
            _udenlandskVirksomhed).Concat(
            _ejendommeBeliggendeIUdlandet).Concat(
            _udenlandskLoen);

        public Selvangivelse Selvangivelse { get; }

        /// <summary>
        /// Only this constructor sets the lists; the protected one leaves them null, so Add methods
        /// and AllSkemaer throw on an instance built with it.
        /// </summary>
        public R75Data(Selvangivelse selvangivelse) : this()
        {
            Selvangivelse = selvangivelse ?? throw new ArgumentNullException(nameof(selvangivelse));

            _virksomheder = new List<Virksomhed>();
            _ejendomme = new List<Ejendom>();
            _servicefradrag = new List<Servicefradrag>();
            _renteudgifter = new List<Renteudgift>();
            _underholdsbidrag = new List<Underholdsbidrag>();
            _udenlandskIndkFra = new List<UdenlandskIndkomstFradrag>();
            _udenlandskVirksomhed = new List<UdenlandskVirksomhed>();
            _ejendommeBeliggendeIUdlandet = new List<EjendomBeliggendeIUdlandet>();
            _udenlandskLoen = new List<UdenlandskLoen>();
        }

        /// <summary>
        /// For derived types only; whoever uses it must set up the state, since no list exists
        /// after it.
        /// </summary>
        protected R75Data()
        {

        }

        public void AddVirksomhed(Virksomhed virksomhed)
        {
            CheckSkemaBeforeAdd(virksomhed);
            _virksomheder.Add(virksomhed);
        }

        public void AddEjendom(Ejendom ejendom)
        {
            CheckSkemaBeforeAdd(ejendom);
            _ejendomme.Add(ejendom);
        }

        public void AddServicefradrag(Servicefradrag servicefradrag)
        {
            CheckSkemaBeforeAdd(servicefradrag);
            _servicefradrag.Add(servicefradrag);
        }

        public void AddRenteudgift(Renteudgift renteudgift)
        {
            CheckSkemaBeforeAdd(renteudgift);
            _renteudgifter.Add(renteudgift);
        }

        public void AddUnderholdsbidrag(Underholdsbidrag underholdsbidrag)
        {
            CheckSkemaBeforeAdd(underholdsbidrag);
            _underholdsbidrag.Add(underholdsbidrag);
        }

        public void AddUdenlandskIndkomstFradrag(UdenlandskIndkomstFradrag udenlandskIndkomstFradrag)
        {
            CheckSkemaBeforeAdd(udenlandskIndkomstFradrag);
            _udenlandskIndkFra.Add(udenlandskIndkomstFradrag);
        }

        public void AddUdenlandskVirksomhed(UdenlandskVirksomhed udenlandskVirksomhed)
        {
            CheckSkemaBeforeAdd(udenlandskVirksomhed);
            _udenlandskVirksomhed.Add(udenlandskVirksomhed);
        }

        public void AddEjendomBeliggendeIUdlandet(EjendomBeliggendeIUdlandet ejendomBeliggendeIUdlandet)
        {
            CheckSkemaBeforeAdd(ejendomBeliggendeIUdlandet);
            _ejendommeBeliggendeIUdlandet.Add(ejendomBeliggendeIUdlandet);
        }

        public void AddUdenlandskLoen(UdenlandskLoen loen)
        {
            CheckSkemaBeforeAdd(loen);
            _udenlandskLoen.Add(loen);
        }

        /// <summary>
        /// Every added skema must carry a SaProId, as skemaer are told apart by it; null throws
        /// ArgumentNullException, an empty id InvalidOperationException.
        /// </summary>
        private static void CheckSkemaBeforeAdd(Skema skema)
        {
            if (skema == null)
            {
                throw new ArgumentNullException(nameof(skema));
            }

            if (string.IsNullOrEmpty(skema.SaProId))
            {
                throw new InvalidOperationException($"trying to add skema without unique id to collection {nameof(skema)}");
            }
        }
    }
}
