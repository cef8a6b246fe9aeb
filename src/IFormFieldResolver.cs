/*
 * Finds a field element inside a form element by key and person number, or returns null.
 */
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
    internal interface IFormFieldResolver
    {
        XElement FieldByKeyOrNull(XElement formElement, string keyMagnus, int person);
    }
}
