namespace Dk.Zentevia.Tax.SAPro.Presentation.Pdf
{
    /// <summary>
    /// The sections of the overview PDF; Other has no section.
    /// </summary>
    internal enum RapportType
    {
        KanIkkeIndberettes,
        FeltLaast,
        KanIndberettesTilvalgt,
        KanIndberettesFravalgt,
        Other
    }
}
