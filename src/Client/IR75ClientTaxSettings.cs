using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// The settings of the R75 service (PersonKontrolOplysningHent); a marker so the container can
    /// tell them from the submission settings.
    /// </summary>
    internal interface IR75ClientTaxSettings : ITaxSettings
    {
    }
}
