/*
 * Static visibility helpers: a list of skema display names, a type rule that hides certain skema
 * kinds, and checks of a felt's ignore flags.
 */
using Dk.Zentevia.Tax.SAPro.Model.Felter;
using Dk.Zentevia.Tax.SAPro.Model.Skemaer;
using static Dk.Zentevia.Tax.SAPro.Model.Felter.FeltEnum;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class SkemaFeltVisibility
    {
        internal static readonly string [] SkemaNames={ 
            "Personlig indkomst",
            "Efterbeskatning af fleksydelses- og efterlønsbidrag",
            "Etableringskonto",
            "Fradrag i personlig indkomst",
            "Kapitalindkomst",
            "Fradrag i kapitalindkomst",
            "Ligningsmæssige fradrag",
            "Aktier og investeringsbeviser",
            "Udligningsordning for kunstnere",
            "Virksomhedsindkomst",
            "Forskerindkomst",
            "Sømandsindkomst",
            "Underskud",
            "Begrænset skattepligt"
        };

        internal static bool IsSkemaVisibleByType(ISkema skema)
        {
            // Only these four skema types can be hidden, and only when their IndberetAction equals
            // Const.NoIndberetAction. Every other skema is visible.
            if ((
                skema is AktieOgInvesteringsbevis
                || skema is EjendomBeliggendeIUdlandet
                || skema is RenterOgFormue
                || skema is UdenlandskLoen
                ) && skema.IndberetAction == Const.NoIndberetAction) return false;

            return true;
        }
        /// <summary>
        /// Vis felt i afstemning, hvis AfstemningIgnore ikke er sat
        /// </summary>
        internal static bool IsHiddenInAfstemningView(IFelt felt)
        {
            // True means hidden. HasFlag also matches when other flags are set, so a felt with
            // both ignore flags is hidden in both views.
            return felt.State.HasFlag(AfstemningIgnore);
        }
        /// <summary>
        /// Vis felt i indberetning, hvis IndberetIgnore ikke er sat
        /// </summary>
        internal static bool IsHiddenInIndberetningView(IFelt felt)
        {
            // True means hidden from the indberetning view, independent of the afstemning flag.
            return felt.State.HasFlag(IndberetIgnore);
        }
    }
}
