/*
 * Pairs a builder that fills an IFeltCreater with that creator's IdFelt string dictionary and
 * emptiness flag.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IDictionaryBuilder
    {
        void FillStructuresInFeltCreater(IFeltCreater feltCreater);
    }

    internal interface IFeltCreater
    {
        IDictionary<string, string> IdFelt { get; set; }
        bool IsEmpty { get; }
    }

}
