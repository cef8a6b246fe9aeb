/*
 * Declares indberet operations on Felt values: a lookup by id that may return null, methods that
 * set edit and visibility states for a main felt and its dependent felt ids, and counting.
 * WorkingWith takes a string-keyed dictionary of Felt. ApplyIndberet is inherited from
 * IIndberetResolver.
 */
using System;
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface IFeltIndberetService : IIndberetResolver
    {
        Felt FindFeltByIdOrNull(String id);
        void SetHardcodeIndberettet(String feltNummer);
        void SetEditInDataXmlAndHideMainFelt(string mainFelt, String laasCheck, String[] dependentFeltIds);
        void SetEditInDataXmlAndShowMainFelt(string mainFelt, String laasCheck, String[] dependentFeltIds);
        void SetIkkeRelevant();
        Int32 CountFelterToIndberet();
        Boolean NogetAtIndberette();
        void WorkingWith(IDictionary<String, Felt> felter);
    }
}
