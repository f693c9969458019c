using System.Collections.Generic;
using UnityEngine;

namespace LorbeNix
{
    /// <summary>
    /// Random picks from lists.
    /// </summary>
    public static class DRandom
    {
        /// <summary>
        /// Fills subList with count different entries of the list in random order; with fewer
        /// entries than count, every entry once. subList is created when null, else emptied first.
        /// </summary>
        public static void RandomSubList<T>(List<T> list, int count, ref List<T> subList)
        {
            if (subList == null)
            {
                subList = new List<T>(count);
            }
            subList.Clear();

            List<T> pool = new List<T>(list);
            while (subList.Count < count && pool.Count > 0)
            {
                int ix = Random.Range(0, pool.Count);
                subList.Add(pool[ix]);
                pool.RemoveAt(ix);
            }
        }
    }
}
