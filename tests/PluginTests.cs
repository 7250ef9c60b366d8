/*
 * Each test marks slots through TrashSlots on a fresh World, which xUnit builds anew for every
 * test. It then calls a game method that the plug-in hooks and checks the marks in Plugin.Store
 * and the station's storage. The methods covered are the transport tick, the station's need
 * update, slot setting, station removal, the blueprint copy, build and paste, and the save export
 * and import.
 */
using System.IO;
using SampleAndHoldSim;
using StationSlotDustbin;
using Xunit;

// One test for each thing the mod does, through Plugin as Awake joins it to the game.
public class PluginTests
{
    private readonly World w = new World();

    [Fact]
    public void TransportTickCutsTrashSlotsAndCountsWhatWasDestroyed()
    {
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        TrashSlots.Set(w.Factory, w.Station, World.Copper, true);
        w.Station.storage[0].count = 5600;
        w.Station.storage[0].inc = 11200;
        w.Station.storage[1].count = 2000;
        w.Transport.GameTick();
        // Iron's inc is scaled with its count: 11200 times 5000 / 5600 = 10000.
        Assert.Equal((5000, 10000), (w.Station.storage[0].count, w.Station.storage[0].inc));
        Assert.Equal(600, Plugin.Store.Find(World.PlanetId, 1, World.Iron).Destroyed);
        Assert.Equal(2000, w.Station.storage[1].count);

        // Frozen: the supply slot is kept FrozenRoom below max, the demand slot at max.
        MainManager.Managers[w.Factory.index] = new FactoryManager { Mode = FactoryMode.Frozen };
        w.Transport.GameTick();
        Assert.Equal(2000 - TrashMath.FrozenRoom, w.Station.storage[1].count);
        Assert.Equal(5000, w.Station.storage[0].count);
    }

    [Fact]
    public void UpdateNeedsOpensTheNeedOfAFullTrashSlot()
    {
        w.Station.storage[0].count = 5000;
        w.Station.storage[1].count = 2000;
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        // Iron is full at 5000 but marked, so UpdateNeeds still lists it, while copper, a supply
        // slot, stays out.
        w.Station.UpdateNeeds();
        Assert.Equal(new[] { World.Iron, 0, 0 }, w.Station.needs[..3]);
    }

    [Fact]
    public void SetStationStorageWithAnotherItemDropsTheMark()
    {
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        TrashSlots.Set(w.Factory, w.Station, World.Copper, true);
        // The same item with a new max and logic keeps iron's mark, but item 1105 replacing copper
        // drops copper's mark.
        w.Transport.SetStationStorage(1, 0, World.Iron, 3000, ELogisticStorage.Supply, ELogisticStorage.None, null);
        w.Transport.SetStationStorage(1, 1, 1105, 2000, ELogisticStorage.Supply, ELogisticStorage.None, null);
        Assert.True(w.IsTrash(World.Iron));
        Assert.False(w.IsTrash(World.Copper));
    }

    [Fact]
    public void RemoveStationComponentDropsTheStationsMarks()
    {
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        w.Transport.RemoveStationComponent(1);
        Assert.Equal(0, Plugin.Store.Count);
    }

    [Fact]
    public void BlueprintCarriesTheMarks()
    {
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        var bp = new BuildingParameters();
        Assert.True(bp.CopyFromFactoryObject(1, w.Factory));
        // Read gives one item per slot for five slots: iron for slot 0 and nothing for the rest.
        Assert.Equal(new[] { World.Iron, 0, 0, 0, 0 }, BlueprintMark.Read(bp.parameters));

        // Building from it switches the mark on again.
        Plugin.Store.Clear();
        // The store is cleared first, so a mark found after building can only come from
        // bp.parameters.
        BuildingParameters.ApplyPrebuildParametersToEntity(1, bp.parameters, w.Factory);
        Assert.True(w.IsTrash(World.Iron));

        // Paste rewrites the marks of the matching slots and tells the game, with or without a mark.
        TrashSlots.Set(w.Factory, w.Station, World.Copper, true);
        World.Sets = 0;
        // The blueprint holds no copper mark, so the paste turns copper off, and Sets shows the
        // game was told of more than three slot settings.
        Assert.True(bp.PasteToFactoryObject(1, w.Factory));
        Assert.False(w.IsTrash(World.Copper));
        Assert.True(World.Sets > 3);
        BlueprintMark.Clear(bp.parameters);
        bp.PasteToFactoryObject(1, w.Factory);
        Assert.False(w.IsTrash(World.Iron));
    }

    [Fact]
    public void SaveAndLoadRestoreTheMarks()
    {
        TrashSlots.Set(w.Factory, w.Station, World.Iron, true);
        TrashSlots.Set(w.Factory, w.Station, World.Copper, true);
        var save = new MemoryStream();
        World.Loaded.Export(new BinaryWriter(save));
        World.Loaded.IntoOtherSave();
        Assert.Equal(0, Plugin.Store.Count);

        // The copper slot holds another item by the time the save is loaded.
        w.Station.storage[1].itemId = 1105;
        // Rewinds the stream that Export left at its end, so Import reads from the first byte.
        save.Position = 0;
        // Copper's saved row no longer matches its slot's item and is dropped, which leaves only
        // iron.
        World.Loaded.Import(new BinaryReader(save));
        Assert.True(w.IsTrash(World.Iron));
        Assert.Equal(1, Plugin.Store.Count);
    }

    [Fact]
    public void TrashSlotsSetWritesOnlyAnItemInASlot()
    {
        int version = TrashSlots.Version;
        // Item 1105 is in no slot, so Set returns false and Version stays as it was.
        Assert.False(TrashSlots.Set(w.Factory, w.Station, 1105, true));
        Assert.Equal(version, TrashSlots.Version);
        Assert.True(TrashSlots.Set(w.Factory, w.Station, World.Iron, true));
        Assert.True(w.IsTrash(World.Iron));
        Assert.True(TrashSlots.Version > version);
        Assert.Equal(1, World.Sets);
    }
}
