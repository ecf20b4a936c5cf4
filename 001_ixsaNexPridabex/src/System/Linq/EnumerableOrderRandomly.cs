/*
 * Yields the source's elements in random order, each one once. It copies them to a list, then
 * repeatedly picks a random index, yields that element and removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq
{
    public static class EnumerableOrderRandomly
    {
        public static IEnumerable<TSource> OrderRandomly<TSource>(this IEnumerable<TSource> source)
        {
            Random rnd = new Random((int)DateTime.Now.Ticks);

            List<TSource> copy = source.ToList();
            while (copy.Count > 0)
            {
                int index = rnd.Next(copy.Count);
                yield return copy[index];
                copy.RemoveAt(index);
            }
        }
    }
}
