/*
 * Wraps any single value, null included, in a one-element sequence that is produced lazily.
 */
using System.Collections.Generic;

namespace Dk.Zentevia.Tax.Common.Enumerable
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
