/*
 * Enforces trash slots inside the game's logistics. After a station updates its needs, slots
 * holding a trash item are re-opened so deliveries keep arriving. Before and after each planet
 * transport tick, CutPlanet trims every trash slot on the planet back to its level and adds the
 * removed amount to the entry. SetStationStorage is wrapped to drop the old item's setting when a
 * slot's item changes, and removing a station drops all of its settings.
 */
using HarmonyLib;

namespace StationSlotDustbin
{
    [HarmonyPatch]
    internal static class TransportPatches
    {
        /// <summary>
        /// ThreadStatic gives each thread its own buffer, reused across calls without allocating.
        /// </summary>
        [System.ThreadStatic]
        private static int[] slotBuf;

        // Opens the needs of a station's trash slots, so the game keeps delivering into them.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(StationComponent), nameof(StationComponent.UpdateNeeds))]
        private static void AfterUpdateNeeds(StationComponent __instance)
        {
            int[] trash = NeedsIndex.Get(__instance);
            if (trash == null)
            {
                return;
            }
            StationStore[] storage = __instance.storage;
            // Positions past the station's storage are filled with 0, so OpenNeeds ignores them.
            int[] slotItems = slotBuf ?? (slotBuf = new int[TrashMath.MaxSlots]);
            for (int i = 0; i < slotItems.Length; i++)
            {
                slotItems[i] = i < storage.Length ? storage[i].itemId : 0;
            }
            TrashMath.OpenNeeds(__instance.needs, slotItems, trash);
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlanetTransport), nameof(PlanetTransport.GameTick))]
        private static void BeforeTransportTick(PlanetTransport __instance)
        {
            // The same trim also runs after the tick, so counts are at the level both entering and
            // leaving it.
            CutPlanet(__instance);
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(PlanetTransport), nameof(PlanetTransport.GameTick))]
        private static void AfterTransportTick(PlanetTransport __instance)
        {
            CutPlanet(__instance);
        }

        internal static void CutPlanet(PlanetTransport t)
        {
            PlanetFactory f = t.factory;
            if (f == null)
            {
                return;
            }
            // Reads the per-planet snapshot without taking the store's lock.
            TrashEntry[] entries = Plugin.Store.ForPlanet(f.planetId);
            if (entries == null)
            {
                return;
            }
            bool frozen = FreezeProbe.IsFrozen(f);
            StationComponent[] pool = t.stationPool;
            int cursor = t.stationCursor;
            for (int i = 0; i < entries.Length; i++)
            {
                TrashEntry e = entries[i];
                int sid = e.StationId;
                // Entries whose station id is outside the cursor or pool are skipped rather than
                // indexed.
                if (sid <= 0 || sid >= cursor || sid >= pool.Length)
                {
                    continue;
                }
                StationComponent st = pool[sid];
                if (Game.Allowed(st) && st.id == sid)
                {
                    Cut(st, e, frozen);
                }
            }
        }

        // Trims the first slot holding the entry's item down to its line and counts what was removed.
        // On a frozen planet a slot that is not a demand slot is kept one step lower.
        internal static int Cut(StationComponent st, TrashEntry entry, bool frozen)
        {
            int removed = 0;
            StationStore[] storage = st.storage;
            // The storage array is locked while count and inc are read and rewritten as a pair.
            lock (storage)
            {
                for (int i = 0; i < storage.Length; i++)
                {
                    if (storage[i].itemId != entry.ItemId)
                    {
                        continue;
                    }
                    int max = storage[i].max;
                    bool demand = storage[i].localLogic == ELogisticStorage.Demand
                        || storage[i].remoteLogic == ELogisticStorage.Demand;
                    // Example: with max 5000 on a frozen planet and no demand logic, FrozenLevel
                    // gives 5000 - min(256, 1250) = 4744. With max 400, the room is 400/4 = 100,
                    // giving a level of 300.
                    int level = frozen && !demand ? TrashMath.FrozenLevel(max) : TrashMath.Level(max);
                    // Trim scales inc with the count. Example: count 1000, inc 2000 and level 800
                    // give inc 1600, and 200 items are removed.
                    if (TrashMath.Trim(storage[i].count, storage[i].inc, level, out int newCount, out int newInc))
                    {
                        removed = storage[i].count - newCount;
                        storage[i].count = newCount;
                        storage[i].inc = newInc;
                    }
                    // Only the first slot holding the item is handled, even if a later slot holds
                    // it too.
                    break;
                }
            }
            if (removed > 0)
            {
                entry.AddDestroyed(removed);
            }
            return removed;
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlanetTransport), nameof(PlanetTransport.SetStationStorage))]
        private static void BeforeSetStorage(PlanetTransport __instance, int stationId, int storageIdx, out int __state)
        {
            // __state carries the slot's item from prefix to postfix; 0 means no item, or no
            // station or slot found.
            __state = 0;
            StationComponent st = Game.StationIn(__instance, stationId);
            if (st?.storage != null && storageIdx >= 0 && storageIdx < st.storage.Length)
            {
                __state = st.storage[storageIdx].itemId;
            }
        }

        // A slot whose item was changed loses the old item's trash setting.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(PlanetTransport), nameof(PlanetTransport.SetStationStorage))]
        private static void AfterSetStorage(PlanetTransport __instance, int stationId, int storageIdx, int __state)
        {
            if (__state <= 0 || __instance.factory == null)
            {
                return;
            }
            StationComponent st = Game.StationIn(__instance, stationId);
            int item = st?.storage != null && storageIdx >= 0 && storageIdx < st.storage.Length
                ? st.storage[storageIdx].itemId
                : 0;
            // A slot cleared to item 0 also counts as a change and drops the old item's setting.
            if (item != __state)
            {
                Plugin.Store.SlotItemChanged(__instance.factory.planetId, stationId, __state, item);
            }
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(PlanetTransport), nameof(PlanetTransport.RemoveStationComponent))]
        private static void BeforeRemoveStation(PlanetTransport __instance, int id)
        {
            if (__instance.factory != null && id > 0)
            {
                Plugin.Store.StationRemoved(__instance.factory.planetId, id);
            }
        }
    }
}
