/*
 * Looks up another plugin's factory manager by reflection to tell whether a planet's factory is
 * frozen. Resolve runs once at startup and caches the TryGet method, the Mode field and the frozen
 * enum value; IsFrozen then calls TryGet with the factory index and compares the returned
 * manager's Mode with that value. Any lookup or call failure leaves the probe reporting not
 * frozen.
 */
using System;
using System.Reflection;
using HarmonyLib;

namespace StationSlotDustbin
{
    // The PlanetFreeze fork's frozen flag, read by name: MainManager.TryGet(int, out FactoryManager)
    // with Mode == Frozen. If the names are not found, the probe is off.
    internal static class FreezeProbe
    {
        private static MethodInfo tryGet;
        private static FieldInfo modeField;
        private static object frozenValue;

        public static bool Available => tryGet != null;

        public static void Resolve()
        {
            try
            {
                Type mainType = AccessTools.TypeByName("SampleAndHoldSim.MainManager");
                Type factoryType = AccessTools.TypeByName("SampleAndHoldSim.FactoryManager");
                Type modeType = AccessTools.TypeByName("SampleAndHoldSim.FactoryMode");
                if (mainType == null || factoryType == null || modeType == null)
                {
                    return;
                }
                tryGet = AccessTools.Method(mainType, "TryGet");
                modeField = AccessTools.Field(factoryType, "Mode");
                frozenValue = Enum.Parse(modeType, "Frozen");
                // Enum.Parse throws when the value is missing, which the catch handles; a missing
                // method or field clears tryGet so Available stays false.
                if (tryGet == null || modeField == null)
                {
                    tryGet = null;
                    return;
                }
                Plugin.Log?.LogInfo($"PlanetFreeze fork found: trash slots on frozen planets are kept up to {TrashMath.FrozenRoom} below max");
            }
            catch (Exception e)
            {
                tryGet = null;
                Plugin.Log?.LogWarning($"PlanetFreeze probe off: {e.Message}");
            }
        }

        public static bool IsFrozen(PlanetFactory f)
        {
            if (tryGet == null || f == null)
            {
                return false;
            }
            try
            {
                // Invoke writes the out parameter back into args[1], so the same array is read
                // afterwards.
                object[] args = { f.index, null };
                if (!(bool)tryGet.Invoke(null, args) || args[1] == null)
                {
                    return false;
                }
                return Equals(modeField.GetValue(args[1]), frozenValue);
            }
            catch
            {
                // An exception from the reflected call counts as not frozen, so the transport pass
                // keeps the normal level.
                return false;
            }
        }
    }
}
