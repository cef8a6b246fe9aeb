/*
 * Carries one PersonSelvangivelseOpret request together with its CPR, year and two SE identifiers,
 * each as a string.
 */
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IRequestData
    {
        string Cpr { get; }
        string Aar { get; }
        string UdviklerSeNummerIdentifikator { get; }
        string VirksomhedSeNummerIdentifikator { get; }
        PersonSelvangivelseOpret_IType Request { get; }
    }
}
