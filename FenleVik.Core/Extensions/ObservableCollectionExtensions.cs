/*
 * Adds a sequence to an ObservableCollection one item at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace FenleVik.Core.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            if (items == null) return;

            foreach (var item in items)
            {
                // Each Add raises its own CollectionChanged event, so n items give n events; a
                // null sequence adds nothing.
                collection.Add(item);
            }
        }
    }
}
