using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ElvaRa.Helpers
{
    public static class ShuffleExtension
    {
        static readonly Random random = new Random();

        /// <summary>
        /// Returns the items in a new random order; a null collection gives null.
        /// </summary>
        public static ObservableCollection<T> Shuffle<T>(this ObservableCollection<T> items)
        {
            return items == null ? null : new ObservableCollection<T>(items.OrderBy(i => random.Next()));
        }
    }
}
