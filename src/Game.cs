/*
 * Wraps the game's station lookups and storage-setting call behind range and identity checks.
 * StationIn and Station find a station by id, either in a given transport or by planet id through
 * the galaxy. SlotOf and SlotHolds serve the save's export and import. NotifySlotSetting
 * re-applies a slot's own settings through SetStationStorage.
 */
namespace StationSlotDustbin
{
    internal static class Game
    {
        // A station trash slots can serve: not an orbital or vein collector.
        public static bool Allowed(StationComponent st)
        {
            return st != null && st.id > 0 && !st.isCollector && !st.isVeinCollector && st.storage != null;
        }

        public static int SlotOfItem(StationComponent st, int itemId)
        {
            if (st?.storage == null || itemId <= 0)
            {
                return -1;
            }
            // Returns the first slot holding the item, so an item present in two slots resolves to
            // the lower index.
            for (int i = 0; i < st.storage.Length; i++)
            {
                if (st.storage[i].itemId == itemId)
                {
                    return i;
                }
            }
            return -1;
        }

        public static StationComponent StationIn(PlanetTransport t, int stationId)
        {
            // Ids at or past stationCursor or outside the pool count as absent, and a pool entry
            // whose own id differs from the requested one also yields null.
            if (t?.stationPool == null || stationId <= 0 || stationId >= t.stationCursor
                || stationId >= t.stationPool.Length)
            {
                return null;
            }
            StationComponent st = t.stationPool[stationId];
            return st != null && st.id == stationId ? st : null;
        }

        public static StationComponent Station(int planetId, int stationId)
        {
            PlanetTransport t = GameMain.galaxy?.PlanetById(planetId)?.factory?.transport;
            if (t?.stationPool == null || stationId <= 0 || stationId >= t.stationCursor
                || stationId >= t.stationPool.Length)
            {
                return null;
            }
            StationComponent st = t.stationPool[stationId];
            return st != null && st.id == stationId ? st : null;
        }

        public static int SlotOf(int planetId, int stationId, int itemId)
        {
            StationComponent st = Station(planetId, stationId);
            // A result of -1 makes Export leave the entry out of the save.
            return Allowed(st) ? SlotOfItem(st, itemId) : -1;
        }

        public static bool SlotHolds(int planetId, int stationId, int slot, int itemId)
        {
            StationComponent st = Station(planetId, stationId);
            // Import keeps an entry only when this holds: the station resolves, is allowed, and
            // the saved slot index still contains the same item.
            return Allowed(st) && slot >= 0 && slot < st.storage.Length && st.storage[slot].itemId == itemId;
        }

        /// <summary>
        /// Setting this to false turns every NotifySlotSetting call into a no-op.
        /// </summary>
        internal static bool NotifyEnabled = true;

        // Re-sends a slot's own setting to the game, unless its max is above what the station model allows.
        public static void NotifySlotSetting(PlanetFactory factory, StationComponent st, int slot)
        {
            if (!NotifyEnabled || factory?.transport == null || !Allowed(st) || slot < 0 || slot >= st.storage.Length)
            {
                return;
            }
            StationStore ss = st.storage[slot];
            if (ss.itemId <= 0)
            {
                return;
            }
            ModelProto mp = LDB.models.Select(factory.entityPool[st.entityId].modelIndex);
            if (mp == null)
            {
                return;
            }
            // The allowed max is the model's stationMaxItemCount plus the extra storage from
            // history, interstellar or planetary by isStellar; a slot above that sum is left alone
            // rather than passed to SetStationStorage.
            int extra = st.isStellar ? GameMain.history.remoteStationExtraStorage : GameMain.history.localStationExtraStorage;
            if (ss.max > mp.prefabDesc.stationMaxItemCount + extra)
            {
                return;
            }
            // Passes the slot's existing item, max and both logic settings back unchanged.
            factory.transport.SetStationStorage(st.id, slot, ss.itemId, ss.max, ss.localLogic, ss.remoteLogic, null);
        }
    }
}
