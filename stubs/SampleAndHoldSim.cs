// Stand-in for the PlanetFreeze fork (SampleAndHoldSim): its per-factory manager and mode, which the
// plug-in reads by name. The host marks a factory frozen through Managers.
using System.Collections.Generic;

namespace SampleAndHoldSim
{
    public enum FactoryMode
    {
        Active,
        Frozen
    }

    public class FactoryManager
    {
        public FactoryMode Mode;
    }

    public static class MainManager
    {
        // Keyed by the factory's index.
        public static readonly Dictionary<int, FactoryManager> Managers = new Dictionary<int, FactoryManager>();

        public static bool TryGet(int index, out FactoryManager manager) => Managers.TryGetValue(index, out manager);
    }
}
