/*
 * Runs the base reporting logic and then overrides individual fields according to other fields'
 * values. ApplyIndberet marks ULLand as info and calls base.ApplyIndberet. Afterwards,
 * ResolveDependentFelter changes reporting. Depending on ULLoenType, either UL401 or UL404E is
 * dropped from reporting. When the field named by No.SkatTilNordiskLandOverfoertTilDkUL403K is
 * "Nej", UL403L is set to "XX" and both fields are reported. Because the base logic runs first,
 * these adjustments take precedence over it.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class UdenlandskLoen : Skema
    {
        internal const string NordiskTraekArbejdsLand = "UL403L";
        internal const string CountryCodeXxAsEmptyValue = "XX";
        internal const string UdlandLoentypeFeltnummer = "ULLoenType";

        internal const string FlyselskabKodeFeltnummer = "UL404E";
        internal const string LandeKodeFeltnummer = "UL401";
        public override string IndberetAction
        {
            // Empty string when ULHandling is missing or has no Rettet.
            get { return FindFeltByIdOrNull(ULHandling)?.Rettet ?? ""; }
        }

        public override string NovaId
        {
            get
            {
                var felt = FindFeltByIdOrNull(ULUUIDNova);
                if (felt == null)
                    return "";
                return felt.Rettet ?? "";
            }
        }

        public override bool ViewOplystBeloeb
        {
            get
            {
                return true;
            }
        }
        internal const string ULUUIDSkat = "ULUUIDSkat";
        internal const string ULUUIDNova = "ULUUIDNova";
        internal const string ULHandling = "ULHandling";
        public override Felt GetSkatIdFeltOrNull()
        {
            return FindFeltByIdOrNull(ULUUIDSkat);
        }

        internal  void ResolveDependentFelter()
        {
            var loenType = FindFeltByIdOrNull(UdlandLoentypeFeltnummer);
            var flyselskabKodeFelt = FindFeltByIdOrNull(FlyselskabKodeFeltnummer);
            var landeKodeFelt = FindFeltByIdOrNull(LandeKodeFeltnummer);
            // "L" drops UL401. Any other value, including a missing ULLoenType, drops UL404E.
            if (loenType?.Rettet == "L")
            {
                SetIndberetFalse(landeKodeFelt);
            }
            else
            {
                SetIndberetFalse(flyselskabKodeFelt);
            }

            // Arbejdsmomentet er at fjerne landlamden i de de tilfælde, der er angivet at personen ikke selv har truffet beslutning om hvor man vil være arbejdsmæssigt.
            var harPersonenValgtHjemlandAsNordiskTraektArbejdsLand = FindFeltByIdOrNull(No.SkatTilNordiskLandOverfoertTilDkUL403K);
            var feltNordiskTraektArbejdsLand = FindFeltByIdOrNull(NordiskTraekArbejdsLand);
            if (harPersonenValgtHjemlandAsNordiskTraektArbejdsLand?.Rettet == "Nej")
            {
                // UL403L gets "XX", is flagged HasNovaValue and is reported. A missing UL403L is
                // skipped, but the "Nej" field is still reported.
                SetRettetAndIndberet(feltNordiskTraektArbejdsLand, CountryCodeXxAsEmptyValue);
                harPersonenValgtHjemlandAsNordiskTraektArbejdsLand.Indberet = true;
            }
        }

        private void AfterApplyIndberet()
        {

        }

        /// <summary>
        /// Missing fields are ignored, so lookups that found nothing can be passed straight in.
        /// </summary>
        private static void SetIndberetFalse(IFelt felt)
        {
            if (felt == null)
                return;
            felt.Indberet = false;
        }

        /// <summary>
        /// Sets the value, then adds the HasNovaValue state, then marks the field reported. Null is
        /// ignored.
        /// </summary>
        private static void SetRettetAndIndberet(Felt felt, string value)
        {
            if (felt == null)
                return;
            felt.SetRettet(value);
            felt.AppendState(FeltEnum.HasNovaValue);
            felt.Indberet = true;
        }

        private void BeforeApplyIndberet()
        {
            var landFelt = FindFeltByIdOrNull("ULLand");
            Felts.MarkAsInfoFelt(landFelt);
            base.ApplyIndberet();
        }

        /// <summary>
        /// BeforeApplyIndberet must come first, since it calls base.ApplyIndberet, whose results
        /// ResolveDependentFelter then overrides.
        /// </summary>
        public override void ApplyIndberet()
        {
            BeforeApplyIndberet();
            ResolveDependentFelter();
            AfterApplyIndberet();
        }

    }
}
