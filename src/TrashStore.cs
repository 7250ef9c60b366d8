/*
 * Holds every switched-on trash slot, keyed by planet, station and item, with a running count of
 * what each has destroyed. All map access goes through one lock. Each change calls Rebuild, which
 * publishes a fresh per-planet sorted array snapshot, bumps the version and raises Changed. The
 * transport pass reads the snapshot without the lock, while Export and Import write and read a
 * versioned binary list of planet, station, slot and item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace StationSlotDustbin
{
    /// <summary>
    /// A trash slot and its running destroyed count.
    /// </summary>
    public sealed class TrashEntry
    {
        public readonly int PlanetId;
        public readonly int StationId;
        public readonly int ItemId;
        /// <summary>
        /// Added to with Interlocked from the transport pass. It is not saved, so each entry
        /// created by Set or Import starts at 0.
        /// </summary>
        public long Destroyed;

        public TrashEntry(int planetId, int stationId, int itemId)
        {
            PlanetId = planetId;
            StationId = stationId;
            ItemId = itemId;
        }

        public void AddDestroyed(int n) => Interlocked.Add(ref Destroyed, n);
    }

    /// <summary>
    /// What is on in which station for which item, keyed by planet, station and item.
    /// Writes take the lock and publish a per-planet snapshot for the transport pass.
    /// </summary>
    public sealed class TrashStore
    {
        public const ushort SaveVersion = 1;

        private readonly struct Key : IEquatable<Key>
        {
            public readonly int Planet, Station, Item;
            public Key(int planet, int station, int item) { Planet = planet; Station = station; Item = item; }
            public bool Equals(Key o) => Planet == o.Planet && Station == o.Station && Item == o.Item;
            public override bool Equals(object obj) => obj is Key k && Equals(k);
            public override int GetHashCode() => (Planet * 397 ^ Station) * 397 ^ Item;
        }

        private readonly object gate = new object();
        private readonly Dictionary<Key, TrashEntry> map = new Dictionary<Key, TrashEntry>();
        /// <summary>
        /// Replaced wholesale on each Rebuild and not changed afterwards, so a reader holding an
        /// old dictionary sees a consistent list.
        /// </summary>
        private volatile Dictionary<int, TrashEntry[]> snapshot = new Dictionary<int, TrashEntry[]>();
        private int version;

        public event Action Changed;

        public int Version => version;
        public int Count { get { lock (gate) { return map.Count; } } }

        public bool IsOn(int planetId, int stationId, int itemId)
        {
            if (itemId <= 0)
            {
                return false;
            }
            lock (gate)
            {
                return map.ContainsKey(new Key(planetId, stationId, itemId));
            }
        }

        public TrashEntry Find(int planetId, int stationId, int itemId)
        {
            lock (gate)
            {
                return map.TryGetValue(new Key(planetId, stationId, itemId), out TrashEntry e) ? e : null;
            }
        }

        public bool Set(int planetId, int stationId, int itemId, bool on)
        {
            if (itemId <= 0 || stationId <= 0)
            {
                return false;
            }
            lock (gate)
            {
                var k = new Key(planetId, stationId, itemId);
                // Asking for the state already in place returns false without rebuilding, so
                // callers can use the result to tell whether anything changed.
                if (map.ContainsKey(k) == on)
                {
                    return false;
                }
                if (on)
                {
                    map[k] = new TrashEntry(planetId, stationId, itemId);
                }
                else
                {
                    map.Remove(k);
                }
                Rebuild();
                return true;
            }
        }

        public bool Toggle(int planetId, int stationId, int itemId)
        {
            lock (gate)
            {
                // The lock is re-entrant, so IsOn and Set take it again on the same thread; the
                // returned value is the state after the toggle.
                bool next = !IsOn(planetId, stationId, itemId);
                Set(planetId, stationId, itemId, next);
                return IsOn(planetId, stationId, itemId);
            }
        }

        public bool SlotItemChanged(int planetId, int stationId, int oldItem, int newItem)
        {
            // Clearing a slot or replacing its item only turns off the old item; the new item is
            // not switched on.
            if (oldItem <= 0 || oldItem == newItem)
            {
                return false;
            }
            return Set(planetId, stationId, oldItem, false);
        }

        public int StationRemoved(int planetId, int stationId)
        {
            lock (gate)
            {
                // Keys are collected first because the dictionary cannot be changed while it is
                // being enumerated.
                var drop = new List<Key>();
                foreach (Key k in map.Keys)
                {
                    if (k.Planet == planetId && k.Station == stationId)
                    {
                        drop.Add(k);
                    }
                }
                foreach (Key k in drop)
                {
                    map.Remove(k);
                }
                // Rebuilds only when at least one entry was dropped.
                if (drop.Count > 0)
                {
                    Rebuild();
                }
                return drop.Count;
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                map.Clear();
                Rebuild();
            }
        }

        /// <summary>
        /// The planet's entries from the last rebuild, sorted by station and item; null if the planet has
        /// nothing on.
        /// </summary>
        public TrashEntry[] ForPlanet(int planetId)
        {
            // Returns the array held in the snapshot itself, which is shared by every reader.
            return snapshot.TryGetValue(planetId, out TrashEntry[] a) ? a : null;
        }

        public List<TrashEntry> All()
        {
            lock (gate)
            {
                // Returns a copy, so callers can iterate outside the lock.
                return new List<TrashEntry>(map.Values);
            }
        }

        private void Rebuild()
        {
            var tmp = new Dictionary<int, List<TrashEntry>>();
            foreach (TrashEntry e in map.Values)
            {
                if (!tmp.TryGetValue(e.PlanetId, out List<TrashEntry> l))
                {
                    tmp[e.PlanetId] = l = new List<TrashEntry>();
                }
                l.Add(e);
            }
            var built = new Dictionary<int, TrashEntry[]>(tmp.Count);
            foreach (KeyValuePair<int, List<TrashEntry>> kv in tmp)
            {
                // Within a planet, entries are ordered by station id, then by item id.
                kv.Value.Sort((a, b) => a.StationId != b.StationId ? a.StationId.CompareTo(b.StationId)
                    : a.ItemId.CompareTo(b.ItemId));
                built[kv.Key] = kv.Value.ToArray();
            }
            snapshot = built;
            Interlocked.Increment(ref version);
            // Changed fires while the lock is still held, so handlers run under it;
            // NeedsIndex.Rebuild calls All, which re-enters the same lock.
            Changed?.Invoke();
        }

        /// <summary>Sorted by planet, station, slot, so the same settings always serialize to the same
        /// bytes.</summary>
        public int Export(BinaryWriter w, Func<int, int, int, int> slotOf)
        {
            var rows = new List<int[]>();
            lock (gate)
            {
                foreach (TrashEntry e in map.Values)
                {
                    // With no slotOf, every entry is saved with slot 0; a slot of -1 leaves the
                    // entry out.
                    int slot = slotOf != null ? slotOf(e.PlanetId, e.StationId, e.ItemId) : 0;
                    if (slot >= 0)
                    {
                        rows.Add(new[] { e.PlanetId, e.StationId, slot, e.ItemId });
                    }
                }
            }
            // Example: rows with planet, station and slot (2,5,1), (1,9,0) and (2,5,0) are written
            // as (1,9,0), (2,5,0), (2,5,1).
            rows.Sort((a, b) => a[0] != b[0] ? a[0].CompareTo(b[0])
                : a[1] != b[1] ? a[1].CompareTo(b[1]) : a[2].CompareTo(b[2]));
            // The layout is a ushort version and an int count, then four ints per row: planet,
            // station, slot and item.
            w.Write(SaveVersion);
            w.Write(rows.Count);
            foreach (int[] r in rows)
            {
                w.Write(r[0]);
                w.Write(r[1]);
                w.Write(r[2]);
                w.Write(r[3]);
            }
            return rows.Count;
        }

        /// <param name="valid">planet, station, slot, saved item: true only if the slot still holds that
        /// item; anything else is skipped. Returns kept and dropped entry counts.</param>
        public (int kept, int dropped) Import(BinaryReader r, Func<int, int, int, int, bool> valid)
        {
            lock (gate)
            {
                // The existing map is emptied first, so a load replaces all settings rather than
                // merging.
                map.Clear();
                int kept = 0, dropped = 0;
                ushort ver = r.ReadUInt16();
                // An unknown version reads nothing further and leaves the store empty, but still
                // rebuilds, so the snapshot and needs index are cleared too.
                if (ver >= 1 && ver <= SaveVersion)
                {
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++)
                    {
                        int p = r.ReadInt32(), s = r.ReadInt32(), slot = r.ReadInt32(), item = r.ReadInt32();
                        var k = new Key(p, s, item);
                        // Rows with a non-positive item or station, a negative slot, a repeated
                        // key, or a slot that valid rejects count as dropped. All four ints are
                        // read first either way, keeping the stream in step.
                        if (item > 0 && s > 0 && slot >= 0 && !map.ContainsKey(k)
                            && (valid == null || valid(p, s, slot, item)))
                        {
                            map[k] = new TrashEntry(p, s, item);
                            kept++;
                        }
                        else
                        {
                            dropped++;
                        }
                    }
                }
                Rebuild();
                return (kept, dropped);
            }
        }
    }
}
