/*
 * Turns display names such as Skema group names into identifier-style names. Danish letters are
 * transliterated, hyphens and parentheses are dropped, and the words are split on spaces,
 * lower-cased, capitalised and joined. For example, "Udenlandsk løn" becomes "Udenlandsk loen",
 * then "UdenlandskLoen", and SkemaGruppeNameToMethodName gives "BuildUdenlandskLoen".
 */
using System.Collections.Generic;
using System.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model.Skemaer
{
    internal class MethodNames
    {
        /// <summary>
        /// An empty string would throw at item[0]. The caller below only passes non-empty words,
        /// because empty entries are removed when splitting.
        /// </summary>
        internal static string UpperCaseFirstChar(string item)
        {
            if (item.Length == 1)
            {
                return item.ToUpper();
            }
            return item[0].ToString().ToUpper() + item.Substring(1);
        }

        internal static string NameWithPrefix(string prefix, string rawName)
        {
            var nameWithoutSpaces = PascalCasedNameWithoutSpaces(rawName);
            return prefix + nameWithoutSpaces;
        }

        internal static string SkemaGruppeNameToMethodName(string skemaGruppeName)
        {
           return NameWithPrefix("Build", skemaGruppeName);
        }

        /// <summary>
        /// A hyphen is removed without inserting a space, so the words on either side are joined
        /// into one. A null name throws on the first Replace.
        /// </summary>
        public static string PascalCasedNameWithoutSpaces(string name)
        {
            var replacements = new Dictionary<string, string>();
            replacements.Add("æ", "ae");
            replacements.Add("Æ", "Ae");
            replacements.Add("ø", "oe");
            replacements.Add("Ø", "Oe");
            replacements.Add("å", "aa");
            replacements.Add("Å", "Aa");
            replacements.Add("-", "");
            replacements.Add("(", "");
            replacements.Add(")", "");
            
            foreach (var replacement in replacements)
            {
                name = name.Replace(replacement.Key, replacement.Value);
            }
            var split = name.Split(new[] {' '}, System.StringSplitOptions.RemoveEmptyEntries);
            // Lower-casing comes after transliteration, so "ÆBLE" becomes "AeBLE", then "aeble",
            // then "Aeble".
            var toLower = split.Select(x => x.ToLower());
            var upperCased = toLower.Select(UpperCaseFirstChar);
            var result = string.Join("", upperCased);
            return result;
        }
    }
}
