/*
 * Adjusts which fields of this form are reported and which are locked, and reads its transaction
 * action and Nova id from its own fields. ApplyIndberet first marks ULand-style info and hardcoded
 * fields, then ties dependent fields to the values of controlling fields, and then applies
 * SetIkkeRelevant. Finally it decides from UEEjReg, UE735 and 027b whether the whole form is
 * excluded. If it is, every other field is locked as not reported and base.ApplyIndberet is
 * skipped. Otherwise the base logic runs last.
 */
using System.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class EjendomBeliggendeIUdlandet : Skema
    {
        /// <summary>
        /// Each value is passed together with UE705 and FeltUe705DependentFelter to
        /// SetEditInDataXmlAndShowMainFelt in ApplyIndberet.
        /// </summary>
        private static readonly string[] Ue705CheckValues = new[] { "1", "3", "7", "8", "9" };
        private static readonly string[] FeltUe705DependentFelter = new[] { "UE621", "UE622", "UE626" };
        internal const string UEUUIDSkat = "UEUUIDSkat";
        internal const string UEUUIDNova = "UEUUIDNova";
        internal const string UEHandling = "UEHandling";

        public override bool ViewOplystBeloeb
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Status for den aktuelle transaktion
        /// </summary>
        public override string IndberetAction
        {
            // Returns an empty string when the UEHandling field is missing or its Rettet is null.
            get { return FindFeltByIdOrNull(UEHandling)?.Rettet ?? ""; }
        }

        public override string NovaId
        {
            get { return FindFeltByIdOrNull(UEUUIDNova)?.Rettet ?? ""; }
        }

        public override Felt GetSkatIdFeltOrNull()
        {
            return FindFeltByIdOrNull(UEUUIDSkat);
        }

        internal int Id { get; set; }

        public override void ApplyIndberet()
        {
            var landFelt = FindFeltByIdOrNull("UELand");
            Felts.MarkAsInfoFelt(landFelt);

            
            SetHardcodeIndberettet("UE712");

            SetEditInDataXmlAndHideMainFelt("UEtempEjovertaget", "False", new[] { "UE732", "UE766", "UE772" });

            // UE772 is hardcoded as reported only when it is not already locked.
            if (!FindFeltByIdOrNull("UE772").IndberetLocked)
                SetHardcodeIndberettet("UE772");

            SetEditInDataXmlAndHideMainFelt("UEtempAfstaaet", "False", new[] { "UE733", "UE767" });

            foreach (var ue705CheckValue in Ue705CheckValues)
            {
                SetEditInDataXmlAndShowMainFelt("UE705", ue705CheckValue, FeltUe705DependentFelter);
            }
            // Values 3 and 8 of UE705 also bring in UE766 and UE772, on top of the fields tied to
            // them in the loop above.
            SetEditInDataXmlAndShowMainFelt("UE705", "3", new[] { "UE766", "UE772" });
            SetEditInDataXmlAndShowMainFelt("UE705", "8", new[] { "UE766", "UE772" });
            SetEditInDataXmlAndHideMainFelt("UEtempUdlejet", "False", new[] { "UE737", "UE736", "UE739", "UE747" });
            SetEditInDataXmlAndHideMainFelt("UEtempErhvervsMs", "False", new[] { "UE744", "UE746" });
            SetEditInDataXmlAndHideMainFelt("UEtempUbeboelig", "False", new[] { "UE768" });
            SetEditInDataXmlAndHideMainFelt("UEtempDansk", "True", new[] { "UE105", "UE910", "UE298", "UE588", "UE672", "UE673", "UE674" });
            SetEditInDataXmlAndShowMainFelt("UE703", "", new[] { "UE703" });

            SetIkkeRelevant();

            var ejReg = FindFeltByIdOrNull("UEEjReg");
            var ue735 = FindFeltByIdOrNull("UE735");
            var felt027b = FindFeltByIdOrNull("027b");
            // The form is excluded when UEEjReg is "Ja", or when UE735 is "0" and 027b is anything
            // but "2". A missing 027b also counts, since null differs from "2". For example,
            // UEEjReg "Nej", UE735 "0" and no 027b give true.
            var ejRegJa = ejReg?.Rettet == "Ja";
            if (!ejRegJa)
            {
                if (ue735?.Rettet == "0")
                {
                    if (felt027b?.Rettet != "2")
                    {
                        ejRegJa = true;
                    }
                }
            }
            // UEEjReg is shown as locked info whatever the outcome.
            if (ejReg != null)
            {
                ejReg.Note = "Info";
                ejReg.IndberetLocked = true;
            }

            if (ejRegJa)
            {
                // This overrides every earlier step for all fields except UEEjReg.
                foreach (var felt in Felter.Where(x => x.FeltNummer != "UEEjReg"))
                {
                    felt.Indberet = false;
                    felt.Note = "Ikke relevant";
                    felt.IndberetLocked = true;
                }
            }

            if (!ejRegJa)
            {
                base.ApplyIndberet();
            }
        }
    }
}
