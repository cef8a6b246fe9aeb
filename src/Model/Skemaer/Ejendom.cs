/*
 * Decides which fields of a property form are reported. ApplyIndberet runs a fixed sequence of
 * helper calls keyed by field numbers and marker values, then calls SetIkkeRelevant. It then tests
 * EjReg, 735 and 027b. If that test holds, every field except EjReg is unchecked, noted "Ikke
 * relevant", locked, and the base step is skipped. Otherwise base.ApplyIndberet runs. EjReg is
 * always noted "Info" and locked.
 */
using System.Linq;
using System.Windows.Controls;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    class Ejendom : Skema
    {
        #region Properties
        internal int Id { get; set; }
        internal string Nummer { get; set; }
        public override bool ViewOplystBeloeb { get { return true; } }
        /// <summary>
        /// Joins Id and Nummer with a comma, e.g. Id 3 and Nummer "12a" give "3,12a".
        /// </summary>
        public string EjendomsNummer { get { return string.Format("{0},{1}", Id, Nummer); } }
        public bool Dansk { get; set; }
        /// <summary>
        /// Falls back to an empty string when the field is missing or its Rettet is null.
        /// </summary>
        public override string NovaId => FindFeltByIdOrNull("EjendomUidNova")?.Rettet ?? "";
        #endregion Properties
        public override Felt GetSkatIdFeltOrNull()
        {
            return FindFeltByIdOrNull(No.F711);
        }
        public override void ApplyIndberet()
        {
            SetHardcodeIndberettet("712");
            ResolveIndberetFor699();
            ResolveIndberetFor772();
            SetEditInDataXmlAndHideMainFelt("tempAfstaaet", "False", "733", "767");
            // Runs before the two 705 calls below, which add 766 and 772 for options 3 and 8.
            ResolveFelt705Dependencies();
            SetEditInDataXmlAndShowMainFelt("705", "3", "766", "772");
            SetEditInDataXmlAndShowMainFelt("705", "8", "766", "772");
            SetEditInDataXmlAndHideMainFelt("tempUdlejet", "False", "737", "736", "739", "747");
            SetEditInDataXmlAndHideMainFelt("tempErhvervsMs", "False", "744", "746");
            SetEditInDataXmlAndHideMainFelt("tempUbeboelig", "False", "768");
            SetEditInDataXmlAndHideMainFelt("tempDansk", "True", "105", "910", "298", "588", "672", "673", "674");
            SetEditInDataXmlAndShowMainFelt("703", "", "703");

            SetIkkeRelevant();
            var ejReg = FindFeltByIdOrNull("EjReg");
            var beboelseOpg = FindFeltByIdOrNull("735");
            var udlejArt = FindFeltByIdOrNull("027b");
            // && binds tighter than ||, so this is true when EjReg is "Ja", or when 735 is "0" and
            // 027b is not "2". A missing 027b yields null, which counts as not "2".
            var harSkatteEjendom = ejReg?.Rettet == "Ja"
                || beboelseOpg?.Rettet == "0" && udlejArt?.Rettet != "2";
            foreach (var felt in Felter)
            {
                if (felt.FeltNummer == "EjReg")
                {
                    felt.Note = "Info";
                    felt.IndberetLocked = true;
                }
                else if (harSkatteEjendom)
                {
                    felt.Indberet = false;
                    felt.Note = "Ikke relevant";
                    felt.IndberetLocked = true;
                }
            }
            // Skipping the base step here keeps the locks set above as the final state.
            if (!harSkatteEjendom)
            {
                base.ApplyIndberet();
            }
        }
        private void ResolveFelt705Dependencies()
        {
            // Each option makes its own call with the same five dependants.
            var options = new[] { "1", "3", "7", "8", "9" };
            var dependants = new[] { "621", "622", "626", "027", "027b" };
            foreach (var option in options)
            {
                SetEditInDataXmlAndShowMainFelt("705", option, dependants);
            }
        }

        internal void ResolveIndberetFor699()
        {
            var felts = new[] { "739", "746", "747" };
            var selectedFelts = felts.Select(FindFeltByIdOrNull);

            // A missing field gives null, which counts as blank, so 699 is set only when at least
            // one existing field has text.
            if (selectedFelts.Any(felt => !string.IsNullOrWhiteSpace(felt?.Rettet)))
            {
                SetHardcodeIndberettet("699");
            }
        }
        internal void ResolveIndberetFor772()
        {
            SetEditInDataXmlAndHideMainFelt("tempEjovertaget", "False", "732", "766", "772");
            // Comparing with false means a missing 772 (null) does not trigger; it must exist and
            // be unlocked after the call above.
            if (FindFeltByIdOrNull("772")?.IndberetLocked == false)
            {
                SetHardcodeIndberettet("772");
            }
        }
    }
}
