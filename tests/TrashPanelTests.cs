/*
 * Opens a station window through _Open, which the plug-in patches to add its button and panel. It
 * then clicks through ClickRelay as the host would and reads the tips, labels and check marks that
 * result. Each test gets its own World, because xUnit makes a new instance per test.
 */
using StationSlotDustbin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The station window's button and panel, through the real patch on the window's opening.
public class TrashPanelTests
{
    private static readonly PointerEventData Left = new PointerEventData { button = PointerEventData.InputButton.Left };
    private readonly World w = new World();

    private UIStationWindow Open(UIStationWindow window = null)
    {
        // A window that is passed in is reopened rather than replaced, which lets a test check
        // that the button is reused.
        window = window ?? new GameObject("UIStationWindow", typeof(RectTransform)).AddComponent<UIStationWindow>();
        window.factory = w.Factory;
        window.stationId = 1;
        window._Open();
        return window;
    }

    private static string Text(Transform t) => t.GetComponent<Text>().text;

    [Fact]
    public void ButtonOpensThePanelAndARowClickMarksTheSlot()
    {
        UIStationWindow window = Open();
        Transform button = window.transform.Find(TrashPanel.ButtonName);
        Assert.Equal(TrashText.ButtonBody(false, 0), button.GetComponent<UIButton>().tips.tipText);

        button.GetComponent<ClickRelay>().OnPointerClick(Left);
        Transform panel = window.transform.Find(TrashPanel.PanelName);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(TrashText.PanelTitle(false), Text(panel.Find("Title")));
        // A row label is the item name, two spaces, then count / max.
        Assert.Equal("Iron ingot  0 / 5000", Text(panel.Find("Row0").Find("Label")));
        Assert.Equal(TrashText.EmptyRow(false), Text(panel.Find("Row2").Find("Label")));
        // There is one row per storage slot, and the station has three.
        Assert.Null(panel.Find("Row3"));

        panel.Find("Row0").GetComponent<ClickRelay>().OnPointerClick(Left);
        // Row2 is an empty slot, so its click marks nothing and the store keeps one mark.
        panel.Find("Row2").GetComponent<ClickRelay>().OnPointerClick(Left);
        Assert.True(w.IsTrash(World.Iron));
        Assert.Equal(1, Plugin.Store.Count);
        Assert.True(panel.Find("Row0").Find(TrashPanel.CheckName).gameObject.activeSelf);
        Assert.Equal(TrashText.ButtonBody(false, 1), button.GetComponent<UIButton>().tips.tipText);
    }

    [Fact]
    public void ReopeningReusesTheButtonAtItsConfiguredSpot()
    {
        UIStationWindow window = Open();
        float x = ((RectTransform)window.transform.Find(TrashPanel.ButtonName)).anchoredPosition.x;
        Plugin.ButtonOffsetX.Value = 40f;
        Open(window);
        // Two children, the button and the panel, show that reopening added no second set.
        Assert.Equal(2, window.transform.childCount);
        Assert.Equal(x + 40f, ((RectTransform)window.transform.Find(TrashPanel.ButtonName)).anchoredPosition.x);

        // A collector gets no button.
        w.Station.isCollector = true;
        Open(window);
        // The button is hidden, not removed.
        Assert.False(window.transform.Find(TrashPanel.ButtonName).gameObject.activeSelf);
    }
}
