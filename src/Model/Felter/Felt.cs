/*
 * Holds one field of a skema: the layout values copied once by CreateAndInitializeFeltFromXFelt,
 * the editable values, and a State flag set. State only grows. AppendState ORs a flag in, and the
 * setters of AktuelVaerdiHosSkat, Indberet and IndberetLocked add their flags as a side effect.
 * State therefore records that a value was ever set, not what the value is now. InDataXml,
 * InSaProWebservice and IsOpenForEditing read these flags.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    /// <summary>
    /// A field of a skema: its layout definition, its value from Nova (Rettet), the values from
    /// SKAT (R75) and the report choice. State collects the FeltEnum flags.
    /// </summary>
    internal class Felt : IFelt, IFeltWithXElement
    {
        private bool _indberet;
        private bool _indberetLocked;
        private string _aktuelVaerdiHosSkat = "";

        /// <summary>
        /// New for every instance, so two Felts made from the same layout element still differ.
        /// </summary>
        public Guid Uid { get; } = Guid.NewGuid();
        public string ParentId { get; internal set; }
        public string FeltNummer { get; private set; }
        public string VisibleFeltNummer { get; private set; }
        public string RubrikNummer { get; private set; }
        public string Tekst { get; private set; }
        public string OioNavn { get; private set; }
        public string NovaId { get; private set; }
        public string R75Id { get; private set; }
        public OioTypeEnum OioType { get; private set; }
        /// <summary>The layout Felt element the field was made from.</summary>
        public string Xml { get; private set; }
        public FeltEnum State { get; private set; }
        public string Rettet { get; set; }
        public string SidsteAar { get; set; }
        public string FortryktBeloeb { get; set; }
        public string OplystBeloeb { get; set; }
        public string Note { get; set; }
        public string Comment { get; set; }
        /// <summary>Feltlåst: SKAT does not take the field electronically.</summary>
        public bool Laast { get; set; }
        Felt IFeltWithXElement.Felt => this;

        public string AktuelVaerdiHosSkat
        {
            get { return _aktuelVaerdiHosSkat; }
            set
            {
                // Null is stored as "". Even a null assignment marks the field as having R75 data,
                // which turns Difference on.
                _aktuelVaerdiHosSkat = value ?? "";
                AppendState(FeltEnum.HasDataFromR75);
            }
        }

        public bool Indberet
        {
            get { return _indberet; }
            set
            {
                _indberet = value;
                // Added whether the value is true or false, since the flag says only that a report
                // choice was made.
                AppendState(FeltEnum.Indberet);
            }
        }

        public bool IndberetLocked
        {
            get { return _indberetLocked; }
            set
            {
                _indberetLocked = value;
                // Only a true value adds the flag; setting false later leaves
                // LockedForIndberetChange in State.
                if (value) AppendState(FeltEnum.LockedForIndberetChange);
            }
        }

        public bool InDataXml => State.HasFlag(FeltEnum.HasNovaValue);
        public bool InSaProWebservice => State.HasFlag(FeltEnum.InSaProWebservice);
        public bool IsOpenForEditing => InSaProWebservice && !IndberetLocked && !Laast;

        /// <summary>
        /// Nova's value minus SKAT's, Danish formatted; "" without R75 data or when they agree.
        /// </summary>
        public string Difference
        {
            get
            {
                if (!State.HasFlag(FeltEnum.HasDataFromR75)) return "";
                // A text that does not parse counts as 0, so Rettet "abc" against SKAT "100" gives
                // -100 rather than "".
                decimal ValueOrZero(string text) => Numbers.TryParseDecimal(text, out var value) ? value : 0m;
                var difference = ValueOrZero(Rettet) - ValueOrZero(AktuelVaerdiHosSkat);
                // Example: Rettet 1500 and SKAT 1000 give 500, written by FormatDecimalDk with no
                // decimals; equal amounts give "".
                return difference == 0m ? "" : Numbers.FormatDecimalDk(difference, 0);
            }
        }

        public void AppendState(FeltEnum state) => State |= state;
        public void SetRettet(string rettet) => Rettet = rettet;
        public void SetRubrikNummer(string rubrikNummer) => RubrikNummer = rubrikNummer;
        public void SetTekst(string tekst) => Tekst = tekst;

        /// <summary>
        /// validForApp false gives the field of a layout Felt that the Nova data does not have.
        /// </summary>
        internal static Felt CreateAndInitializeFeltFromXFelt(IXFelt xFelt, bool validForApp = true)
        {
            if (xFelt == null) throw new ArgumentNullException(nameof(xFelt));
            var felt = new Felt
            {
                FeltNummer = xFelt.Id,
                VisibleFeltNummer = xFelt.FeltNr,
                RubrikNummer = xFelt.Rubrik,
                Tekst = xFelt.Tekst,
                OioType = xFelt.AsOioTypeEnum(),
                OioNavn = xFelt.OIONavn,
                NovaId = xFelt.NovaId,
                R75Id = xFelt.R75Id,
                Xml = xFelt.ToString(),
                State = FeltEnum.InSaProLayout | xFelt.AsVisibilityEnum()
            };
            // InSaProWebservice comes only from the layout's SAProReporting, and it is the flag
            // that InSaProWebservice and IsOpenForEditing test.
            if (xFelt.SAProReporting) felt.AppendState(FeltEnum.InSaProWebservice);
            if (!string.IsNullOrEmpty(xFelt.R75Id)) felt.AppendState(FeltEnum.InR75Xml);
            // validForApp defaults to true, so callers that pass nothing get InSkatNovaXml.
            if (validForApp) felt.AppendState(FeltEnum.InSkatNovaXml);
            return felt;
        }
    }
}
