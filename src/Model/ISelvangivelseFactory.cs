/*
 * Builds a PersonSelvangivelseOpret request for a given cvrse value.
 */
using Dk.Zentevia.Tax.Webservice.PersonSelvangivelseOpret;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ISelvangivelseFactory
    {
        PersonSelvangivelseOpret_IType CreatePersonSelvangivelseOpretIType(string cvrse);
    }
}
