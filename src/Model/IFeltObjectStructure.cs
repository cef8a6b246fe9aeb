/*
 * Matches felter against an ITypeTree root, and finds compound field info for a list of object
 * properties.
 */
using System.Collections.Generic;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IFeltObjectStructure
    {
        void MatchFelterWithObjectStructure(ITypeTree root);
        IEnumerable<ICompoundFeltInfo> Find(List<IObjectInfo> properties);
    }
}
