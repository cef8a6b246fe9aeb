/*
 * Describes one property in an object tree by path, name and type. It reports whether the property
 * is empty or of a simple type, can set a value through SetValue or SetSimpleValue on a given
 * instance, and can delete the property.
 */
using System;
using Dk.Zentevia.Tax.SAPro.Model.Felter;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal interface IObjectInfo
    {
        string Path { get; }
        bool HasSimpleValue { get; }

        string Name { get; }
        Type PropertyType { get; }
        bool IsEmpty { get; }
        bool IsSimpleType { get; }
        string FullName { get; }
        void SetValue(object instance, object value);
        void SetSimpleValue(object instance, object value);
        void Delete();
    }
}
