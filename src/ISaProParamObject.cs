/*
 * Carries one submission's inputs and outputs as settable properties: certificate, the Prod and
 * Test flags, year, Cpr, Senr, taxpayer data, PDF path and result, error state, and the
 * authorisation expiry that SaProClient.Indberet writes back.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface ISaProParamObject
    {
        X509Certificate2 Certificate { get; set; }
        bool Prod { get; set; }
        bool Test { get; set; }
        int Year { get; set; }
        string Cpr { get; set; }
        string Senr { get; set; }
        SkatteyderData SkatteyderData { get; set; }
        string PdfPath { get; set; }
        string Pdf { get; set; }
        bool Error { get; set; }
        string ErrorMessage { get; set; }
        DateTime? IndberetterautorisationUdloebDato { get;set; }
        string TestFilePath { get; set; }
    }
}
