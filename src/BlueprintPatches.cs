/*
 * Carries a station's trash settings through blueprints and settings copy-paste by hooking three
 * BuildingParameters methods. When a station is copied, AfterCopy collects the items of slots that
 * are switched on in Plugin.Store and writes them into the parameters' tail with BlueprintMark.
 * When a blueprint builds a station, AfterApply switches trash on for marked slots whose item
 * still matches. When settings are pasted, AfterPaste sets each matching slot on or off from the
 * mark. Each hook returns early unless the target is a station that Game.Allowed accepts.
 */
using HarmonyLib;

namespace StationSlotDustbin
{
    // A station's trash settings travel with a blueprint in the tail of its parameters (see BlueprintMark).
    [HarmonyPatch]
    internal static class BlueprintPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(BuildingParameters), nameof(BuildingParameters.CopyFromFactoryObject))]
        private static void AfterCopy(ref BuildingParameters __instance, int objectId, PlanetFactory factory,
            bool __result)
        {
            // Only a successful copy of a real station object gets a mark; other building types
            // keep their parameters untouched.
            if (!__result || objectId <= 0 || factory?.transport == null
                || __instance.type != BuildingType.Station)
            {
                return;
            }
            int[] p = __instance.parameters;
            if (p == null || p.Length < BlueprintMark.ParamsLength)
            {
                return;
            }
            StationComponent st = Game.StationIn(factory.transport, factory.entityPool[objectId].stationId);
            if (!Game.Allowed(st))
            {
                return;
            }
            // Write clears the mark span first and writes nothing when no slot is on, so copying a
            // station with no trash slots leaves no stale mark in reused parameters.
            BlueprintMark.Write(p, TrashItems(factory.planetId, st));
        }

        /// <summary>
        /// Slot i of the result holds the slot's item only if that item is switched on for this
        /// station, otherwise 0, and only the first five slots are read. Example: slots holding
        /// 1101, 0, 1102 with only 1102 on give [0,0,1102,0,0].
        /// </summary>
        internal static int[] TrashItems(int planetId, StationComponent st)
        {
            var items = new int[BlueprintMark.MaxSlots];
            for (int i = 0; i < items.Length && i < st.storage.Length; i++)
            {
                int item = st.storage[i].itemId;
                if (item > 0 && Plugin.Store.IsOn(planetId, st.id, item))
                {
                    items[i] = item;
                }
            }
            return items;
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(BuildingParameters), nameof(BuildingParameters.ApplyPrebuildParametersToEntity))]
        private static void AfterApply(int entityId, int[] parameters, PlanetFactory factory)
        {
            // Has also checks the format version, so parameters without a mark, or with another
            // version, do nothing here.
            if (factory?.transport == null || entityId <= 0 || !BlueprintMark.Has(parameters))
            {
                return;
            }
            StationComponent st = Game.StationIn(factory.transport, factory.entityPool[entityId].stationId);
            if (!Game.Allowed(st))
            {
                return;
            }
            // This path only turns slots on: a slot whose current item differs from the marked one
            // is skipped, and nothing already on is turned off.
            foreach ((int slot, int item) in BlueprintMark.ToSwitchOn(parameters, st.storage.Length,
                k => st.storage[k].itemId))
            {
                Plugin.Store.Set(factory.planetId, st.id, item, true);
            }
        }

        // Pasting settings onto a station re-writes the trash state of every slot whose item matches the
        // copied one; no mark turns those slots off.
        [HarmonyPostfix]
        [HarmonyPatch(typeof(BuildingParameters), nameof(BuildingParameters.PasteToFactoryObject))]
        private static void AfterPaste(ref BuildingParameters __instance, int objectId, PlanetFactory factory,
            bool __result)
        {
            if (!__result || objectId <= 0 || factory?.transport == null
                || __instance.type != BuildingType.Station)
            {
                return;
            }
            int[] p = __instance.parameters;
            if (p == null || p.Length < BlueprintMark.ParamsLength)
            {
                return;
            }
            StationComponent st = Game.StationIn(factory.transport, factory.entityPool[objectId].stationId);
            if (!Game.Allowed(st))
            {
                return;
            }
            // Without a mark every entry is 0, so each matching slot below is switched off.
            int[] marked = BlueprintMark.Read(p) ?? new int[BlueprintMark.MaxSlots];
            bool turned = false;
            for (int k = 0; k < st.storage.Length && k < BlueprintMark.MaxSlots; k++)
            {
                int item = st.storage[k].itemId;
                // The parameter at k*6 is compared with the slot's current item; only slots where
                // they agree are written, on when the mark names that same item.
                if (item > 0 && p[k * 6] == item)
                {
                    turned |= Plugin.Store.Set(factory.planetId, st.id, item, marked[k] == item);
                }
            }
            // The station's slots are re-sent to the game only when at least one trash setting
            // actually changed.
            if (turned)
            {
                for (int k = 0; k < st.storage.Length; k++)
                {
                    Game.NotifySlotSetting(factory, st, k);
                }
            }
        }
    }
}
