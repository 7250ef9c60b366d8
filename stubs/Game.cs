// Stand-in for the game: the stations, transport, factories, blueprint parameters, proto tables and
// the station window, in their simplest working form. Drones, ships and production are not simulated;
// the host puts items into a slot itself.
using System;
using UnityEngine;

public enum ELogisticStorage
{
    None,
    Supply,
    Demand
}

public struct StationStore
{
    public int itemId, count, inc, max;
    public ELogisticStorage localLogic, remoteLogic;
}

public class StationComponent
{
    public int id, entityId;
    public bool isCollector, isVeinCollector, isStellar;
    public StationStore[] storage;
    public int[] needs;

    // A slot asks for its item while it is below its max.
    public void UpdateNeeds()
    {
        for (int i = 0; i < storage.Length && i < needs.Length; i++)
        {
            needs[i] = storage[i].count < storage[i].max ? storage[i].itemId : 0;
        }
    }
}

public class Player
{
}

public struct EntityData
{
    public int stationId, modelIndex;
}

public class PlanetTransport
{
    public PlanetFactory factory;
    public StationComponent[] stationPool;
    public int stationCursor;

    public void GameTick()
    {
        for (int i = 1; i < stationCursor; i++)
        {
            stationPool[i]?.UpdateNeeds();
        }
    }

    // A new item starts the slot empty; the same item keeps its count.
    public void SetStationStorage(int stationId, int storageIdx, int itemId, int itemCountMax,
        ELogisticStorage localLogic, ELogisticStorage remoteLogic, Player player)
    {
        StationStore[] storage = stationPool[stationId].storage;
        if (storage[storageIdx].itemId != itemId)
        {
            storage[storageIdx] = new StationStore { itemId = itemId };
        }
        storage[storageIdx].max = itemCountMax;
        storage[storageIdx].localLogic = localLogic;
        storage[storageIdx].remoteLogic = remoteLogic;
    }

    public void RemoveStationComponent(int id)
    {
        // This stub only clears the pool entry, while the game's own method also takes the station
        // down and frees its id for reuse.
        stationPool[id] = null;
    }
}

public class PlanetFactory
{
    public int planetId, index;
    public PlanetTransport transport;
    public EntityData[] entityPool;
}

public class PlanetData
{
    public int id;
    public PlanetFactory factory;
}

public class GalaxyData
{
    public PlanetData[] planets = new PlanetData[0];

    public PlanetData PlanetById(int id) => Array.Find(planets, p => p.id == id);
}

public class GameHistoryData
{
    public int localStationExtraStorage, remoteStationExtraStorage;
}

public static class GameMain
{
    public static GalaxyData galaxy;
    public static GameHistoryData history;
}

public class Proto
{
    public int ID;
    public string name;
}

public class ItemProto : Proto
{
}

public class PrefabDesc
{
    public int stationMaxItemCount;
}

public class ModelProto : Proto
{
    public PrefabDesc prefabDesc;
}

public class ProtoSet<T> where T : Proto
{
    public T[] dataArray = new T[0];

    public T Select(int id) => Array.Find(dataArray, p => p.ID == id);
}

public static class LDB
{
    public static readonly ProtoSet<ItemProto> items = new ProtoSet<ItemProto>();
    public static readonly ProtoSet<ModelProto> models = new ProtoSet<ModelProto>();
}

public enum BuildingType
{
    None,
    Station
}

// A building's settings as a blueprint or copy-paste carries them. A station's slot k sits at k * 6:
// item, local logic, remote logic, max.
public struct BuildingParameters
{
    public BuildingType type;
    public int[] parameters;

    public bool CopyFromFactoryObject(int objectId, PlanetFactory factory)
    {
        int stationId = factory.entityPool[objectId].stationId;
        type = stationId > 0 ? BuildingType.Station : BuildingType.None;
        parameters = null;
        if (stationId <= 0)
        {
            return false;
        }
        StationStore[] storage = factory.transport.stationPool[stationId].storage;
        parameters = new int[2048];
        for (int k = 0; k < storage.Length; k++)
        {
            parameters[k * 6] = storage[k].itemId;
            parameters[k * 6 + 1] = (int)storage[k].localLogic;
            parameters[k * 6 + 2] = (int)storage[k].remoteLogic;
            parameters[k * 6 + 3] = storage[k].max;
        }
        return true;
    }

    public bool PasteToFactoryObject(int objectId, PlanetFactory factory)
    {
        int stationId = factory.entityPool[objectId].stationId;
        if (type != BuildingType.Station || stationId <= 0)
        {
            return false;
        }
        WriteSlots(stationId, parameters, factory);
        return true;
    }

    public static void ApplyPrebuildParametersToEntity(int entityId, int[] parameters, PlanetFactory factory)
    {
        int stationId = factory.entityPool[entityId].stationId;
        if (stationId > 0 && parameters != null)
        {
            WriteSlots(stationId, parameters, factory);
        }
    }

    private static void WriteSlots(int stationId, int[] p, PlanetFactory factory)
    {
        for (int k = 0; k < factory.transport.stationPool[stationId].storage.Length; k++)
        {
            factory.transport.SetStationStorage(stationId, k, p[k * 6], p[k * 6 + 3],
                (ELogisticStorage)p[k * 6 + 1], (ELogisticStorage)p[k * 6 + 2], null);
        }
    }
}

public static class Localization
{
    public static bool isZHCN;
}

// The game's button component, whose tip shows while the pointer rests on it.
public class UIButton : MonoBehaviour
{
    public class TipSettings
    {
        public string tipTitle, tipText;
    }

    public TipSettings tips = new TipSettings();
}

public class UIStationWindow : MonoBehaviour
{
    public PlanetFactory factory;
    public int stationId;

    public void _Open()
    {
        gameObject.SetActive(true);
        _OnOpen();
    }

    // The game fills the window for stationId here.
    private void _OnOpen()
    {
    }
}
