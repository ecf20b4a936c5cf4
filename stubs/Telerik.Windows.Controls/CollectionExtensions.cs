// Stand-in for Telerik UI for WPF: CollectionExtensions.
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds every item to the collection, in order.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
