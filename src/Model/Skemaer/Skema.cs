/*
 * Base of every skema. It owns the list of Felts and one FeltIndberetService, which the protected
 * helpers and the default ApplyIndberet reach through Service. On every access, Service re-points
 * that shared service at a dictionary rebuilt from the list by FeltNummer. Fields added later are
 * therefore seen, and a duplicate or null FeltNummer makes ToDictionary throw. SetId should come
 * before AddFelt, which stamps the current SaProId into each Felt's ParentId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// Base of the skemaer: name, ids and fields; subclasses add their report rules in
    /// ApplyIndberet through the helpers of IFeltIndberetService.
    /// </summary>
    internal abstract class Skema : ISkema
    {
        private readonly List<Felt> _felter = new List<Felt>();
        private readonly IFeltIndberetService _feltIndberetService = new FeltIndberetService();
        private string _skatId;

        public string ParentName { get; private set; }
        public string Name { get; private set; }
        public string SaProId { get; private set; }
        public virtual string NovaId => "";
        public virtual string IndberetAction => Const.NoIndberetAction;
        public virtual bool ViewFortryktBeloeb => false;
        public virtual bool ViewOplystBeloeb => false;
        public IEnumerable<Felt> Felter => _felter;

        /// <summary>
        /// SKAT's id of the entity: the value of the SkatId field, else the one SetSkatId gave.
        /// </summary>
        public string SkatId => GetSkatIdFeltOrNull()?.Rettet ?? _skatId ?? "";

        public void SetParentName(string parentName) => ParentName = parentName;
        public void SetName(string name) => Name = name;
        public void SetId(Guid guid) => SaProId = guid.ToString();

        public void SetSkatId(string value)
        {
            // Writing both keeps SkatId consistent whether or not the subclass has an id field.
            // The field's Rettet still wins when it is not null.
            _skatId = value;
            GetSkatIdFeltOrNull()?.SetRettet(value);
        }

        public void AddFelt(Felt felt)
        {
            if (felt == null) throw new ArgumentNullException(nameof(felt));
            // Copied at add time, so a later SetId does not update Felts already added.
            felt.ParentId = SaProId;
            _felter.Add(felt);
        }

        public abstract Felt GetSkatIdFeltOrNull();

        /// <summary>
        /// Subclasses override this to add their own rules; Selvangivelse replaces it by calling
        /// ApplyIndberet on each child skema.
        /// </summary>
        public virtual void ApplyIndberet() => Service.ApplyIndberet();

        public XElement AsXml()
        {
            // A null Name or SaProId becomes an empty attribute. Each Felt's Indberet is written
            // as "true" or "false" and its Rettet as element text.
            return new XElement(Const.Skema, new XAttribute(Const.XmlAttributName, Name ?? ""), new XAttribute(Const.SaProId, SaProId ?? ""),
                Felter.Select(x => new XElement(Const.Felt, new XAttribute(Const.Id, x.FeltNummer), new XAttribute(nameof(Felt.Indberet), x.Indberet), x.Rettet)));
        }

        private IFeltIndberetService Service
        {
            get
            {
                _feltIndberetService.WorkingWith(_felter.ToDictionary(x => x.FeltNummer));
                return _feltIndberetService;
            }
        }

        protected Felt FindFeltByIdOrNull(string feltNummer) => Service.FindFeltByIdOrNull(feltNummer);
        /// <summary>
        /// The first match in adding order wins when several FeltNummer values share the suffix.
        /// </summary>
        protected Felt FindFeltEndingWithOrNull(string suffix) => _felter.FirstOrDefault(x => x.FeltNummer.EndsWith(suffix));
        protected void SetHardcodeIndberettet(string feltNummer) => Service.SetHardcodeIndberettet(feltNummer);
        protected void SetEditInDataXmlAndHideMainFelt(string mainFelt, string laasCheck, params string[] dependentFeltIds) => Service.SetEditInDataXmlAndHideMainFelt(mainFelt, laasCheck, dependentFeltIds);
        protected void SetEditInDataXmlAndShowMainFelt(string mainFelt, string laasCheck, params string[] dependentFeltIds) => Service.SetEditInDataXmlAndShowMainFelt(mainFelt, laasCheck, dependentFeltIds);
        protected void SetIkkeRelevant() => Service.SetIkkeRelevant();
        protected bool NogetAtIndberette() => Service.NogetAtIndberette();
    }
}
