/*
 * Declares a skema with names, ids, an indberet action and a Felt collection. State changes go
 * through Set methods and AddFelt instead of property setters. AsXml renders the skema as an
 * XElement. GetSkatIdFeltOrNull may return null, so callers must check its result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface IBaseSkema
    {
        String ParentName { get; }
        void SetParentName(String parentName);
        string Name { get; }
        void SetName(String name);
        String NovaId { get; }
        String SaProId { get; }
        void SetId(Guid guid);
        String IndberetAction { get; }

        XElement AsXml();

        void SetSkatId(String value);
        IEnumerable<Felt> Felter { get; }
        void AddFelt(Felt felt);
        Boolean ViewFortryktBeloeb { get; }
        Boolean ViewOplystBeloeb { get; }
        Felt GetSkatIdFeltOrNull();
    }
}
