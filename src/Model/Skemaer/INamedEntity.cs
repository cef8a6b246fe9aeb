/*
 * Declares an entity whose id, name and parent name are set through methods; only the parent name
 * can be read back.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal interface INamedEntity
    {
        string ParentName { get; }
        void SetId(Guid guid);
        void SetName(string name);
        void SetParentName(string parentName);
    }
}
