namespace Dk.Zentevia.Tax.SAPro.Model.Felter
{
    #region Visibility Ignore

    /// <summary>
    /// Angiver hvornår et felt skal skjules fra eller vises i UI.
    /// </summary>
    internal enum VisibilityEnum
    {
        /// <summary>
        /// Zero means that no visibility rule has been chosen.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The values run in declaration order, so inserting a new one shifts the values after it.
        /// </summary>
        IndberetIgnore,

        AfstemningAllways,

        /// <summary>
        /// Ignorer felt under Afstemning
        /// </summary>
        AfstemningIgnore,

        /// <summary>
        /// Vi skal aldrig se dette felt i UI.
        /// </summary>
        Never,
    }

    #endregion
}
