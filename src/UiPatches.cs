/*
 * After the game opens a station window, attaches the trash panel to it through TrashPanel.Attach.
 */
using HarmonyLib;

namespace StationSlotDustbin
{
    [HarmonyPatch]
    internal static class UiPatches
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(UIStationWindow), "_OnOpen")]
        private static void StationWindowOpen(UIStationWindow __instance)
        {
            TrashPanel.Attach(__instance);
        }
    }
}
