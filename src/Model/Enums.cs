using System;
using System.Collections.Generic;
using System.Linq;

namespace Dk.Zentevia.Tax.SAPro.Model
{
    internal class Enums
    {
        /// <summary>
        /// Enum.GetValues wrapper that returns typed values instead of just objects
        /// </summary>
        // ReSharper disable once SuggestBaseTypeForParameter
        internal static List<T> AllEnums<T>() where T : Enum
        {
            // Gives the declared values in order; aliases that share a value appear more than
            // once.
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
