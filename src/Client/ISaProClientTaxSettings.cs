using Dk.Zentevia.Tax.Common;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    /// <summary>
    /// The settings of the submission service (PersonSelvangivelseOpret); a marker so the container
    /// can tell them from the R75 settings.
    /// </summary>
    internal interface ISaProClientTaxSettings : ITaxSettings
    {
    }
}
