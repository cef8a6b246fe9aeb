/*
 * Looks up a FIELD element in a form's XML by a key, and resolves person-specific field names. The
 * key is reduced to a field name by taking the text after its first dot, or, when ",Attr:" appears
 * after the start, the text from "Attr:" onward. Each '#' in the field name is then replaced by
 * the person digit, and the FIELD element whose name attribute matches is returned.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dk.Zentevia.Tax.SAPro
{
  internal class FormFieldResolver : IFormFieldResolver
  {
    private static readonly string AttributeWithCommaPrefix = ",Attr:";

    public XElement FieldByKeyOrNull(XElement formElement, string keyMagnus, int person)
    {
      return DoGetFormFieldByKey(formElement, keyMagnus, person);
    }

    internal static string FieldFromCompleteNovaId(string keyMagnus)
    {
      int startOfSuffix = keyMagnus.IndexOf(AttributeWithCommaPrefix, StringComparison.Ordinal);
      // The check is > 0, so ",Attr:" at the very start is ignored; for "S.F#,Attr:x" the result
      // is "Attr:x", since +1 skips the comma.
      if (startOfSuffix > 0)
      {
        return keyMagnus.Substring(startOfSuffix + 1);
      }
      // With no dot, IndexOf gives -1 and the whole key is returned; "Form.Felt#" gives "Felt#".
      int dotIndex = keyMagnus.IndexOf('.');
      return keyMagnus.Substring(dotIndex + 1, keyMagnus.Length - dotIndex - 1);
    }

    internal static bool FormContainsFieldWithValue(XContainer form, string fieldName, string value)
    {
      return FormFieldByNameValue(form, fieldName, value) != null;
    }

    internal static XElement FormFieldByName(XContainer form, string fieldName)
    {
      // SingleOrDefault returns null when no field matches and throws when more than one FIELD has
      // the name.
      return form.Descendants("FIELD").SingleOrDefault(x => x.Attribute("name")?.Value == fieldName);
    }

    internal static XElement FormFieldByNameValue(XContainer form, string fieldName, string value)
    {
      return form.Descendants("FIELD")
        .SingleOrDefault(x => x.Attribute("name")?.Value == fieldName && x.Attribute("value")?.Value == value);
    }

    internal static XElement DoGetFormFieldByKey(XContainer form, string keyMagnus, int person)
    {
      // Only person 2 maps to '2'; every other value, including 0 or 3, maps to '1', so "Felt#"
      // becomes "Felt1".
      char personChar = (person == 2) ? '2' : '1';
      string fieldName = FieldFromCompleteNovaId(keyMagnus);
      fieldName = fieldName.Replace('#', personChar);
      return FormFieldByName(form, fieldName);
    }
  }
}
