/*
 * Holds one taxpayer's data: CPR, name, the Selvangivelse and eleven typed lists of extra skemaer.
 * The Add methods check a skema and then append it to its list. AllSkemaer joins all skemaer into
 * one lazy sequence, which SetDefaultIndberet, SkemaGrupperWithSkemaer and AsXml all read, so
 * skemaer added later are included. Valider checks only the Servicefradrag and Underholdsbidrag
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using Dk.Zentevia.Tax.SAPro.Properties;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    using System.Collections;

    internal class SkatteyderData : ISkatteyderData
    {
        /// <summary>The id of the root of the view model tree.</summary>
        public static readonly Guid RootGuid = Guid.NewGuid();

        /// <summary>
        /// Each list is filled only through its Add method, so every entry has passed
        /// CheckSkemaBeforeAdd.
        /// </summary>
        private readonly List<Virksomhed> _virksomheder;
        private readonly List<Ejendom> _ejendomme;
        private readonly List<Servicefradrag> _servicefradrag;
        private readonly List<Renteudgift> _renteudgifter;
        private readonly List<Underholdsbidrag> _underholdsbidrag;
        private readonly List<UdenlandskIndkomstFradrag> _udenlandskIndkomstFradrag;
        private readonly List<UdenlandskVirksomhed> _udenlandskVirksomhed;
        private readonly List<EjendomBeliggendeIUdlandet> _ejendommeBeliggendeIUdlandet;
        private readonly List<UdenlandskLoen> _udenlandskLoen;
        private readonly List<AktieOgInvesteringsbevis> _aktieOgInvesteringsbeviser;
        private readonly List<RenterOgFormue> _renterOgFormues;
        /// <summary>
        /// May stay null; AsXml then writes an empty CPR attribute.
        /// </summary>
        public string CPR { get; set; }
        public string Navn { get; set; }
        /// <summary>
        /// The UdenlandskVirksomhed list has no property of its own and is reached only through
        /// AllSkemaer.
        /// </summary>
        public IEnumerable<Virksomhed> Virksomheder => _virksomheder;
        public IEnumerable<Ejendom> Ejendomme => _ejendomme;
        public IEnumerable<Servicefradrag> Servicefradrag => _servicefradrag;
        public IEnumerable<Renteudgift> Renteudgifter => _renteudgifter;
        public IEnumerable<Underholdsbidrag> Underholdsbidrag => _underholdsbidrag;
        public IEnumerable<EjendomBeliggendeIUdlandet> EjendommeBeliggendeIUdlandet => _ejendommeBeliggendeIUdlandet;
        public IEnumerable<UdenlandskIndkomstFradrag> UdenlandskIndkomst => _udenlandskIndkomstFradrag;
        public IEnumerable<UdenlandskLoen> UdenlandskLoen => _udenlandskLoen;
        public IEnumerable<AktieOgInvesteringsbevis> AktieOgInvesteringsbeviser => _aktieOgInvesteringsbeviser;
        public IEnumerable<RenterOgFormue> RenterOgFormues => _renterOgFormues;
        /// <summary>
        /// The Selvangivelse's skemaer always come first and the lists follow in a fixed order;
        /// each list keeps its add order. Duplicates are not removed.
        /// </summary>
        public IEnumerable<ISkema> AllSkemaer => Selvangivelse.Skemas.Cast<ISkema>().Concat(
            _virksomheder).Concat(
            _ejendomme).Concat(
            _servicefradrag).Concat(
            _renteudgifter).Concat(
            _underholdsbidrag).Concat(
            _udenlandskIndkomstFradrag).Concat(
            _udenlandskVirksomhed).Concat(
            _ejendommeBeliggendeIUdlandet).Concat(
            _udenlandskLoen).Concat(
            _aktieOgInvesteringsbeviser).Concat(
            _renterOgFormues);

        public Selvangivelse Selvangivelse { get; }

        public SkatteyderData(Selvangivelse selvangivelse) : this()
        {
            // Checked before any list is created, so a null argument throws before other state is
            // set.
            Selvangivelse = selvangivelse ?? throw new ArgumentNullException(nameof(selvangivelse));

            // The lists are created here and not in the chained constructor, which assigns
            // nothing.
            _virksomheder = new List<Virksomhed>();
            _ejendomme = new List<Ejendom>();
            _servicefradrag = new List<Servicefradrag>();
            _renteudgifter = new List<Renteudgift>();
            _underholdsbidrag = new List<Underholdsbidrag>();
            _udenlandskIndkomstFradrag = new List<UdenlandskIndkomstFradrag>();
            _udenlandskVirksomhed = new List<UdenlandskVirksomhed>();
            _ejendommeBeliggendeIUdlandet = new List<EjendomBeliggendeIUdlandet>();
            _udenlandskLoen = new List<UdenlandskLoen>();
            _aktieOgInvesteringsbeviser = new List<AktieOgInvesteringsbevis>();
            _renterOgFormues = new List<RenterOgFormue>();
        }

        protected SkatteyderData()
        {

        }

        public void AddVirksomhed(Virksomhed virksomhed)
        {
            // Checks before adding, so a rejected skema never enters the list; adding the same
            // skema twice is allowed.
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
            _udenlandskIndkomstFradrag.Add(udenlandskIndkomstFradrag);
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

        public void AddAktieOgInvesteringsbevis(AktieOgInvesteringsbevis aktieOgInvesteringsbevis)
        {
            CheckSkemaBeforeAdd(aktieOgInvesteringsbevis);
            _aktieOgInvesteringsbeviser.Add(aktieOgInvesteringsbevis);
        }

        public void AddRenterOgFormue(RenterOgFormue renterOgFormue)
        {
            CheckSkemaBeforeAdd(renterOgFormue);
            _renterOgFormues.Add(renterOgFormue);
        }

        /// <summary>
        /// Each skema applies its own report rules; the user's choices are set again later.
        /// </summary>
        public void SetDefaultIndberet()
        {
            // The sequence is materialised first, then each entry, duplicates included, gets
            // ApplyIndberet once.
            AllSkemaer.ToList().ForEach(x => x.ApplyIndberet());
        }

        /// <summary>
        /// Skemaer grouped by their SkemaGruppe, groups and skemaer in AllSkemaer order.
        /// </summary>
        public IEnumerable<KeyValuePair<string, IEnumerable<ISkema>>> SkemaGrupperWithSkemaer()
        {
            // A null ParentName falls into the "" group. ToList freezes each group at call time,
            // while later adds still show up in a new call.
            return AllSkemaer.GroupBy(x => x.ParentName ?? "").Select(x => new KeyValuePair<string, IEnumerable<ISkema>>(x.Key, x.ToList()));
        }

        /// <summary>
        /// Every Servicefradrag and Underholdsbidrag line must carry an amount.
        /// </summary>
        public string Valider()
        {
            // Only these two lists are checked; all other skemaer pass without a check.
            var linjer = _servicefradrag.Cast<ISkema>().Concat(_underholdsbidrag);
            // A line fails when none of its fields is a non-empty Belob. So a Servicefradrag whose
            // only Belob field is empty, or one with no Belob field at all, returns the resource
            // message; with no lines the result is "".
            return linjer.Any(x => !x.Felter.Any(f => f.OioType == OioTypeEnum.Belob && !FeltRules.IsEmpty(f)))
                ? Resources.strErrorServicefradragUnderholdsbidrag
                : "";
        }

        public string Warning()
        {
            // No warnings are produced; the result is always empty.
            return "";
        }

        public XElement AsXml()
        {
            // Gives one SkatteyderData element with a CPR attribute and one child per skema, in
            // AllSkemaer order.
            return new XElement(nameof(SkatteyderData), new XAttribute(Const.ParamCpr, CPR ?? ""), AllSkemaer.Select(x => x.AsXml()));
        }

        private static void CheckSkemaBeforeAdd(Skema skema)
        {
            if (skema == null)
            {
                throw new ArgumentNullException(nameof(skema));
            }

            // Both null and empty SaProId values are rejected.
            if (string.IsNullOrEmpty(skema.SaProId))
            {
                throw new InvalidOperationException($"trying to add skema without unique id to collection {nameof(skema)}");
            }
        }
    }
}
