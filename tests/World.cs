using System;
using BepInEx;
using HarmonyLib;
using SampleAndHoldSim;
using StationSlotDustbin;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the host's part for the tests: BepInEx loads Plugin once for the run, and each World is a
// fresh planet with one station (iron demand, copper supply, one empty slot) and an empty store.
internal sealed class World
{
    public const int PlanetId = 103, Iron = 1101, Copper = 1104;
    public static readonly Plugin Loaded;
    // Calls of SetStationStorage, which is how the game is told of a slot's setting.
    public static int Sets;

    public readonly PlanetFactory Factory;
    public readonly StationComponent Station;

    public PlanetTransport Transport => Factory.transport;

    public World()
    {
        Station = new StationComponent { id = 1, entityId = 1, storage = new StationStore[3], needs = new int[6] };
        Factory = new PlanetFactory { planetId = PlanetId, entityPool = new EntityData[3] };
        Factory.transport = new PlanetTransport { factory = Factory, stationPool = new[] { null, Station }, stationCursor = 2 };
        Factory.entityPool[1] = new EntityData { stationId = 1, modelIndex = 50 };
        GameMain.galaxy = new GalaxyData { planets = new[] { new PlanetData { id = PlanetId, factory = Factory } } };
        GameMain.history = new GameHistoryData { localStationExtraStorage = 1000 };
        Transport.SetStationStorage(1, 0, Iron, 5000, ELogisticStorage.Demand, ELogisticStorage.None, null);
        Transport.SetStationStorage(1, 1, Copper, 2000, ELogisticStorage.Supply, ELogisticStorage.None, null);
        MainManager.Managers.Clear();
        Plugin.ButtonOffsetX.Value = 0f;
        Plugin.Store.Clear();
        Sets = 0;
    }

    static World()
    {
        Paths.ConfigPath = AppContext.BaseDirectory;
        LDB.items.dataArray = new[] { new ItemProto { ID = Iron, name = "Iron ingot" }, new ItemProto { ID = Copper, name = "Copper ingot" } };
        LDB.models.dataArray = new[] { new ModelProto { ID = 50, prefabDesc = new PrefabDesc { stationMaxItemCount = 5000 } } };
        new Harmony("tests").Patch(AccessTools.Method(typeof(PlanetTransport), nameof(PlanetTransport.SetStationStorage)),
            new HarmonyMethod(typeof(World), nameof(CountSet)));
        Loaded = new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    private static void CountSet() => Sets++;

    public bool IsTrash(int item) => TrashSlots.IsTrash(PlanetId, 1, item);
}
