using System;
using System.Collections.Generic;

namespace Pridabex.Windows.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first item of each key, in the original order.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            foreach (TSource item in source)
            {
                if (seen.Add(keySelector(item)))
                    yield return item;
            }
        }
    }
}
