/*
 * Puts the PersonKontrolOplysningHent call behind an interface; R75Client calls it once per
 * HentR75 and then calls Close in a finally block.
 */
using System.ServiceModel;
using Dk.Zentevia.Tax.Webservice.PersonKontrolOplysningHent;

namespace Dk.Zentevia.Tax.SAPro.Client
{
    internal interface IR75ClientAdapter
    {
        PersonKontrolOplysningHent_OType GetPersonKontrolOplysningHent(PersonKontrolOplysningHent_IType request);
        void Close(); //to remove IClientChannel
    }
}
