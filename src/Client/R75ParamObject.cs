/*
 * Plain settable container that carries a certificate, environment flags, year, CPR or SE number,
 * taxpayer data and an error message between calls, with no checks or logic.
 */
using System.Security.Cryptography.X509Certificates;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    using Dk.Zentevia.Tax.SAPro.Model;

    internal class R75ParamObject
    {
        public X509Certificate2 Certificate { get; set; }
        public bool Prod { get; set; }
        public bool Test { get; set; }
        public int Year { get; set; }
        public string Cpr { get; set; }
        public string Senr { get; set; }
        public bool SenrInCall { get; set; }
        public ISkatteyderData SkatteyderData { get; set; }
        public string ErrorMessage { get; set; }
    }
}
