using System;
using System.Security.Cryptography.X509Certificates;
using Dk.Zentevia.Tax.SAPro.Model;

namespace Dk.Zentevia.Tax.SAPro
{
    /// <summary>
    /// Marshalling class with data intended for communicating from the "outside world".
    /// </summary>
    internal class SaProParamObject : ISaProParamObject
    {
        /// <summary>Used in the common layout code layer. Otherwise it is not used in the saPro layer.</summary>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Whether to use prod server or not. Defaults is currently false.
        /// </summary>
        public bool Prod { get; set; }

        /// <summary>
        /// Used to determine whether a .prod.cert is used or a .test.cert. Default is currently false
        /// </summary>
        public bool Test { get; set; }
        /// <summary>
        /// Indberetningsår.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Cpr nummer hentet i harmonika - bruges til at kalde sapro.
        /// </summary>
        public string Cpr { get; set; }

        /// <summary>
        /// Senr nummer hentet i harmonika - bruges til at kalde sapro
        /// </summary>
        public string Senr { get; set; }

        /// <summary>
        /// Felter hentet i sapro - alle felter behøves ikke at være present
        /// </summary>
        public SkatteyderData SkatteyderData { get; set; }

        /// <summary>
        /// Used in the common layout code layer. Otherwise it is not used in the saPro layer.
        /// </summary>
        public string PdfPath { get; set; }

        /// <summary>
        /// If PdfPath is not entered - the pdf data should instead reside here.
        /// Otherwise it is not used.
        /// </summary>
        public string Pdf { get; set; }

        /// <summary>
        /// Used in the common layout code layer. Otherwise it is not used in the saPro layer.
        /// </summary>
        public bool Error { get; set; }

        /// <summary>
        /// Used in the common layout code layer. Otherwise it is not used in the saPro layer
        ///
        /// Error message for debugging purposes
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// External taxpayer-harmonika.xml to be included for use in the layouts. Should (at the time of this comment)
        /// reside in the configured temporary file folder. 
        /// </summary>
        public string XmlTestFile { get; set; }

        /// <summary>
        /// The file path relative to executable path for the layoutXml
        ///
        /// Not used in the SA-Pro templates
        /// </summary>
        public string TestFilePath { get; set; } = "";

        /// <summary>
        /// Null means no expiry date was supplied.
        /// </summary>
        public DateTime? IndberetterautorisationUdloebDato { get; set; }
    }
}
