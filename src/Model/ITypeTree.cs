/*
 * Declares a tree that fills an object from an IFeltObjectStructure, lists its IObjectInfo entries
 * and can be pruned.
 */
using System;
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface ITypeTree
    {
        void FillObjectStructure(Object obj, IFeltObjectStructure feltObjectStructure);
        IEnumerable<IObjectInfo> ObjectInfos();
        void Prune();
    }
}
