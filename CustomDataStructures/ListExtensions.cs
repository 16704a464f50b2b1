using System.Collections.Generic;

namespace CustomDataStructures
{
    public static class ListExtensions
    {
        /// <summary>
        /// AddRange that takes null as nothing to add.
        /// </summary>
        public static void SaveAddRange<T>(this List<T> list, IEnumerable<T> items)
        {
            if (items != null)
                list.AddRange(items);
        }
    }
}
