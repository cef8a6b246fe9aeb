using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    /// <summary>
    /// One foreign interest and wealth entry; like the other foreign entities it carries its action and its
    /// Nova and SKAT ids in the fields ending in Handling, UUIDNova and UUIDSkat.
    /// </summary>
    internal class RenterOgFormue : Skema
    {
        internal const string Handling = "Handling";

        internal int Id { get; set; }

        public override string IndberetAction => FindFeltEndingWithOrNull(Handling)?.Rettet ?? "";

        public override string NovaId => FindFeltEndingWithOrNull(Const.UUIDNova)?.Rettet ?? "";

        public override Felt GetSkatIdFeltOrNull()
        {
            return FindFeltEndingWithOrNull(Const.UUIDSkat);
        }
    }
}
