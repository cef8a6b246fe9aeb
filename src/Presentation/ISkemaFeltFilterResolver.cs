/*
 * Declares choosing an ISkemaFeltVisibility for a given Pdf RapportType.
 */
using Dk.Zentevia.Tax.SAPro.Presentation.Pdf;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal interface ISkemaFeltFilterResolver
    {
        ISkemaFeltVisibility FilterFor(RapportType rapportType);
    }
}
