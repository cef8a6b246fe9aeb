using System.Collections.Generic;

namespace Dk.Zentevia.Tax.Common.Enumerable
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The item as a one-element sequence.
        /// </summary>
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
