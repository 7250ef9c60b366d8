/*
 * Sets up logging and two UI offset settings, links store changes to the needs index, probes for
 * the freeze plugin, then applies the three patch classes. Save and load go through the
 * IModCanSave hooks, which hand the stream to TrashStore along with Game's slot lookups.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using crecheng.DSPModSave;
using HarmonyLib;

namespace StationSlotDustbin
{
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency("crecheng.DSPModSave", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin, IModCanSave
    {
        public const string Guid = "com.github.cybetec.stationslotdustbin";
        public const string Name = "Station Slot Dustbin";
        public const string Version = "1.1.1";

        public static readonly TrashStore Store = new TrashStore();
        internal static ManualLogSource Log;
        internal static ConfigEntry<float> ButtonOffsetX;
        internal static ConfigEntry<float> ButtonOffsetY;

        private void Awake()
        {
            Log = Logger;
            ButtonOffsetX = Config.Bind("UI", "ButtonOffsetX", 0f,
                "Move the trash button of the station window right (positive) or left, in pixels.");
            ButtonOffsetY = Config.Bind("UI", "ButtonOffsetY", 0f,
                "Move the trash button up (positive) or down, in pixels.");
            // Subscribed before any patch is applied, so every later store change rebuilds
            // NeedsIndex.
            Store.Changed += NeedsIndex.Rebuild;
            // Resolve runs before the patches, so the transport pass sees the probe's final state
            // from its first tick.
            FreezeProbe.Resolve();
            var harmony = new Harmony(Guid);
            harmony.PatchAll(typeof(TransportPatches));
            harmony.PatchAll(typeof(BlueprintPatches));
            harmony.PatchAll(typeof(UiPatches));
        }

        public void Export(BinaryWriter w)
        {
            // Entries whose station or item no longer resolves to a slot are left out; n counts
            // the rows written.
            int n = Store.Export(w, Game.SlotOf);
            Log.LogInfo($"saved {n} trash slot(s)");
        }

        // A slot whose planet, station, or saved item no longer matches is skipped; the number of dropped
        // entries is logged.
        public void Import(BinaryReader r)
        {
            (int kept, int dropped) = Store.Import(r, Game.SlotHolds);
            Log.LogInfo($"loaded {kept} trash slot(s)" + (dropped > 0 ? $", dropped {dropped} whose slot no longer holds the saved item" : ""));
        }

        public void IntoOtherSave()
        {
            // Empties the store, and through Changed the needs index as well.
            Store.Clear();
        }
    }
}
