namespace StationSlotDustbin
{
    // The outside interface, for another mod that wants to read or set a station's trash slots.
    public static class TrashSlots
    {
        /// <summary>
        /// Read only. An itemId of 0 or less is always false.
        /// </summary>
        public static bool IsTrash(int planetId, int stationId, int itemId)
        {
            return Plugin.Store.IsOn(planetId, stationId, itemId);
        }

        // Turn a slot on or off. The item has to be in one of the station's slots, otherwise nothing is
        // written. The game is told about it.
        public static bool Set(PlanetFactory factory, StationComponent station, int itemId, bool on)
        {
            if (factory == null || !Game.Allowed(station) || Game.SlotOfItem(station, itemId) < 0)
            {
                return false;
            }
            if (!Plugin.Store.Set(factory.planetId, station.id, itemId, on))
            {
                return false;
            }
            // Notifies the first slot holding the item, the same slot Cut trims.
            Game.NotifySlotSetting(factory, station, Game.SlotOfItem(station, itemId));
            return true;
        }

        /// <summary>
        /// Goes up on every change of the store. A caller can compare it to know when to read
        /// again.
        /// </summary>
        public static int Version => Plugin.Store.Version;
    }
}
