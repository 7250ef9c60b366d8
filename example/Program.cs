// The start: plays the host's part through the stand-ins in stubs/ (BepInEx loads the plug-in, the
// game runs one planet with one station, DSPModSave saves and loads) and prints what the plug-in does.
using System;
using System.IO;
using BepInEx;
using StationSlotDustbin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

const int PlanetId = 103, Iron = 1101, Copper = 1104;
Paths.ConfigPath = Path.Combine(AppContext.BaseDirectory, "config");
// The config path is set first because AddComponent runs the plug-in's Awake at once.
Plugin plugin = new GameObject("BepInEx_Manager").AddComponent<Plugin>();

LDB.items.dataArray = new[] { new ItemProto { ID = Iron, name = "Iron ingot" }, new ItemProto { ID = Copper, name = "Copper ingot" } };
LDB.models.dataArray = new[] { new ModelProto { ID = 50, prefabDesc = new PrefabDesc { stationMaxItemCount = 5000 } } };
GameMain.history = new GameHistoryData();
// Three storage slots give the panel the rows Row0 to Row2, so Row1 below is the copper slot.
var station = new StationComponent { id = 1, entityId = 1, storage = new StationStore[3], needs = new int[6] };
// Pool index 0 stays null so that the station's id 1 is also its index, and the cursor sits one
// past it.
var transport = new PlanetTransport { stationPool = new[] { null, station }, stationCursor = 2 };
var factory = new PlanetFactory { planetId = PlanetId, transport = transport, entityPool = new EntityData[2] };
factory.entityPool[1] = new EntityData { stationId = 1, modelIndex = 50 };
transport.factory = factory;
GameMain.galaxy = new GalaxyData { planets = new[] { new PlanetData { id = PlanetId, factory = factory } } };
transport.SetStationStorage(1, 0, Iron, 5000, ELogisticStorage.Demand, ELogisticStorage.None, null);
transport.SetStationStorage(1, 1, Copper, 2000, ELogisticStorage.Supply, ELogisticStorage.None, null);

// This prints True because iron is in slot 0, and Set only writes an item that a slot holds.
Console.WriteLine($"TrashSlots.Set(iron, on): {TrashSlots.Set(factory, station, Iron, true)}");
// Drones have delivered 600 past the max.
station.storage[0].count = 5600;
// The tick cuts iron back to 5000 and counts the 600 it removes as destroyed.
transport.GameTick();
Console.WriteLine($"after the transport tick: iron {station.storage[0].count} / {station.storage[0].max}, "
    + $"destroyed {Plugin.Store.Find(PlanetId, 1, Iron).Destroyed}, need open for iron: {station.needs[0] == Iron}");

var window = new GameObject("UIStationWindow", typeof(RectTransform)).AddComponent<UIStationWindow>();
window.factory = factory;
window.stationId = 1;
window._Open();
Transform button = window.transform.Find("StationSlotDustbin.Button");
UIButton.TipSettings tips = button.GetComponent<UIButton>().tips;
Console.WriteLine($"button tip: {tips.tipTitle}: {tips.tipText}");
var left = new PointerEventData { button = PointerEventData.InputButton.Left };
// A click is the host calling OnPointerClick, and on the button it shows the panel.
button.GetComponent<ClickRelay>().OnPointerClick(left);
Transform panel = window.transform.Find("StationSlotDustbin.Panel");
// This marks copper as trash, so the button's tip now counts two marked slots.
panel.Find("Row1").GetComponent<ClickRelay>().OnPointerClick(left);
Console.WriteLine($"after a click on the copper row: copper is trash: {TrashSlots.IsTrash(PlanetId, 1, Copper)}; "
    + $"button tip: {tips.tipText}");
Console.WriteLine("panel:");
for (int i = 0; i < panel.childCount; i++)
{
    string line = Texts(panel.GetChild(i));
    if (line != "")
    {
        Console.WriteLine("  " + line);
    }
}

string save = Path.Combine(Path.GetTempPath(), "station-slot-dustbin-example.save");
using (var w = new BinaryWriter(File.Create(save)))
{
    plugin.Export(w);
}
// Empties the store as loading another save does, so the count printed next is 0.
plugin.IntoOtherSave();
Console.WriteLine($"another save loaded: {Plugin.Store.Count} trash slot(s)");
using (var r = new BinaryReader(File.OpenRead(save)))
{
    // Both marks come back, since both slots still hold the items they were saved with.
    plugin.Import(r);
}
Console.WriteLine($"this save loaded again: iron is trash: {TrashSlots.IsTrash(PlanetId, 1, Iron)}, "
    + $"copper is trash: {TrashSlots.IsTrash(PlanetId, 1, Copper)}");

// What a part of the panel shows: its text, then its children's, such as a row's check mark and label.
static string Texts(Transform t)
{
    // Hidden parts, such as the check mark of an unmarked row, add nothing to the line.
    if (!t.gameObject.activeSelf)
    {
        return "";
    }
    string s = t.GetComponent<Text>()?.text ?? "";
    for (int i = 0; i < t.childCount; i++)
    {
        s += " " + Texts(t.GetChild(i));
    }
    // Trim drops the separator spaces that empty or hidden children leave behind.
    return s.Trim();
}
