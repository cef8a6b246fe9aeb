namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    internal static class Felts
    {
        /// <summary>
        /// An info field is shown but its report choice is locked; a missing field is skipped.
        /// </summary>
        internal static void MarkAsInfoFelt(Felt felt)
        {
            if (felt == null) return;
            felt.Note = Const.StrInfo;
            felt.IndberetLocked = true;
        }
    }
}
