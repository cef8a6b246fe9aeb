/*
 * Read-only settings that steer the R75 and Indberet paths, namely a file to load R75 data from
 * and flags to skip Indberet or the R75 backend, plus a log viewer path and a certificate issuer
 * filter.
 */
using Dk.Zentevia.Tax.Common.Registry;
using Dk.Zentevia.Tax.SAPro.Client;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IZenteviaSettings
    {
        string LoadR75FromFilePath { get; }
        bool DoNotIndberet { get; }
        bool DoNotInvokeR75Backend { get; }
        string LogFileViewerPath { get; }
        string FilterCertificatesByNotContainingInIssuer { get; }
    }
}
