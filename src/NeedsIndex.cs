/*
 * Keeps, per station object, the item ids switched on for it, so the UpdateNeeds postfix can look
 * them up without taking the store's lock. Rebuild runs on every Store.Changed, groups Store.All()
 * by resolved station, and swaps in a newly built dictionary; readers copy the reference once and
 * never see a dictionary that is still being filled.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace StationSlotDustbin
{
    // A station's trash items, for the UpdateNeeds postfix, keyed by the station object itself.
    internal static class NeedsIndex
    {
        private static readonly RefEq Cmp = new RefEq();
        /// <summary>
        /// Keys compare by reference, so lookups match the exact station object the game passes to
        /// UpdateNeeds.
        /// </summary>
        private static volatile Dictionary<StationComponent, int[]> map = new Dictionary<StationComponent, int[]>(Cmp);

        public static int Count => map.Count;

        public static int[] Get(StationComponent st)
        {
            Dictionary<StationComponent, int[]> m = map;
            // The Count check skips the lookup entirely while nothing is switched on.
            return m.Count > 0 && m.TryGetValue(st, out int[] items) ? items : null;
        }

        public static void Rebuild()
        {
            var tmp = new Dictionary<StationComponent, List<int>>(Cmp);
            foreach (TrashEntry e in Plugin.Store.All())
            {
                // Entries whose planet or station cannot be resolved, or that Game.Allowed
                // rejects, are left out of the index.
                StationComponent st = Game.Station(e.PlanetId, e.StationId);
                if (Game.Allowed(st))
                {
                    if (!tmp.TryGetValue(st, out List<int> items))
                    {
                        tmp[st] = items = new List<int>();
                    }
                    items.Add(e.ItemId);
                }
            }
            var built = new Dictionary<StationComponent, int[]>(Cmp);
            foreach (KeyValuePair<StationComponent, List<int>> kv in tmp)
            {
                built[kv.Key] = kv.Value.ToArray();
            }
            map = built;
        }

        // Tests only: put a station's trash list in place directly, then take it out.
        internal static void SetForTest(StationComponent st, int[] items)
        {
            // Copies the current map so the published dictionary is never changed in place.
            var next = new Dictionary<StationComponent, int[]>(map, Cmp);
            if (items == null)
            {
                next.Remove(st);
            }
            else
            {
                next[st] = items;
            }
            map = next;
        }

        private sealed class RefEq : IEqualityComparer<StationComponent>
        {
            public bool Equals(StationComponent a, StationComponent b) => ReferenceEquals(a, b);
            public int GetHashCode(StationComponent o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
