using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace StationSlotDustbin
{
    // The station window's trash button and the panel it opens. Both are made once per window object
    // and refilled on every opening, since one window shows many stations in turn.
    internal static class TrashPanel
    {
        internal const string ButtonName = "StationSlotDustbin.Button", PanelName = "StationSlotDustbin.Panel";
        internal const string CheckName = "Check";

        // The button's spot before ButtonOffsetX/ButtonOffsetY move it, from the window's top-right
        // corner, left of the close button.
        private const float ButtonX = -200f, ButtonY = -8f, Line = 22f, Pad = 8f, Width = 320f;
        // Title and a three-line rule sit above the rows.
        private const float RowsTop = Pad + 4 * Line;

        private static readonly Vector2 TopLeft = new Vector2(0f, 1f), TopRight = new Vector2(1f, 1f);

        private sealed class View
        {
            public UIStationWindow Window;
            public RectTransform Button;
            public UIButton Tip;
            public GameObject Panel;
            public Text Face, Title, Rule, Destroyed;
            public readonly List<GameObject> Rows = new List<GameObject>();
            public readonly List<Text> Labels = new List<Text>();
            public readonly List<GameObject> Checks = new List<GameObject>();
        }

        private static readonly Dictionary<UIStationWindow, View> views = new Dictionary<UIStationWindow, View>();
        private static Font font;

        public static void Attach(UIStationWindow w)
        {
            StationComponent st = StationOf(w);
            views.TryGetValue(w, out View v);
            if (!Game.Allowed(st))
            {
                // A button made for an earlier station of this window is hidden with its panel.
                if (v != null)
                {
                    v.Button.gameObject.SetActive(false);
                    v.Panel.SetActive(false);
                }
                return;
            }
            if (v == null)
            {
                views[w] = v = Make(w);
            }
            v.Button.gameObject.SetActive(true);
            // Read on every opening, so a changed setting applies the next time the window opens.
            v.Button.anchoredPosition = new Vector2(ButtonX + Plugin.ButtonOffsetX.Value, ButtonY + Plugin.ButtonOffsetY.Value);
            Refresh(v, st);
        }

        private static StationComponent StationOf(UIStationWindow w) => Game.StationIn(w.factory?.transport, w.stationId);

        private static View Make(UIStationWindow w)
        {
            var v = new View { Window = w };
            v.Button = Node(ButtonName, w.transform, TopRight, new Vector2(ButtonX, ButtonY), new Vector2(110f, Line));
            v.Button.gameObject.AddComponent<Image>().color = new Color(0.6f, 0.25f, 0.2f, 0.9f);
            v.Tip = v.Button.gameObject.AddComponent<UIButton>();
            v.Face = Label(v.Button, "Face", 0f, 0f, 110f, Line);
            v.Face.alignment = TextAnchor.MiddleCenter;
            v.Button.gameObject.AddComponent<ClickRelay>().OnClick = () =>
            {
                v.Panel.SetActive(!v.Panel.activeSelf);
                Attach(w);
            };

            // Beside the window's right edge, so it covers none of the window.
            RectTransform panel = Node(PanelName, w.transform, TopRight, new Vector2(Pad, 0f), new Vector2(Width, RowsTop));
            panel.gameObject.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.85f);
            v.Panel = panel.gameObject;
            v.Title = Label(panel, "Title", Pad, Pad, Width - 2 * Pad, Line);
            v.Rule = Label(panel, "Rule", Pad, Pad + Line, Width - 2 * Pad, 3 * Line);
            v.Destroyed = Label(panel, "Destroyed", Pad, RowsTop, Width - 2 * Pad, Line);
            v.Panel.SetActive(false);
            return v;
        }

        // Rows are added as a station with more slots than any before it is shown.
        private static void AddRow(View v, int k)
        {
            RectTransform row = Node("Row" + k, v.Panel.transform, TopLeft, new Vector2(Pad, -(RowsTop + k * Line)),
                new Vector2(Width - 2 * Pad, Line));
            // Clear, but the image is what catches the row's clicks.
            row.gameObject.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            row.gameObject.AddComponent<ClickRelay>().OnClick = () => ClickRow(v, k);
            Text check = Label(row, CheckName, 0f, 0f, Line, Line);
            check.text = "√";
            v.Rows.Add(row.gameObject);
            v.Checks.Add(check.gameObject);
            v.Labels.Add(Label(row, "Label", Line, 0f, Width - 2 * Pad - Line, Line));
        }

        private static void ClickRow(View v, int k)
        {
            StationComponent st = StationOf(v.Window);
            if (!Game.Allowed(st) || k >= st.storage.Length || st.storage[k].itemId <= 0)
            {
                return;
            }
            int item = st.storage[k].itemId;
            TrashSlots.Set(v.Window.factory, st, item, !TrashSlots.IsTrash(v.Window.factory.planetId, st.id, item));
            Attach(v.Window);
        }

        private static void Refresh(View v, StationComponent st)
        {
            bool zh = Localization.isZHCN;
            int planetId = v.Window.factory.planetId;
            int on = 0;
            for (int k = 0; k < st.storage.Length; k++)
            {
                if (k == v.Rows.Count)
                {
                    AddRow(v, k);
                }
                StationStore s = st.storage[k];
                bool trash = TrashSlots.IsTrash(planetId, st.id, s.itemId);
                on += trash ? 1 : 0;
                v.Rows[k].SetActive(true);
                v.Checks[k].SetActive(trash);
                v.Labels[k].text = s.itemId > 0 ? TrashText.Row(LDB.items.Select(s.itemId).name, s.count, s.max)
                    : TrashText.EmptyRow(zh);
            }
            for (int k = st.storage.Length; k < v.Rows.Count; k++)
            {
                v.Rows[k].SetActive(false);
            }
            long destroyed = 0;
            foreach (TrashEntry e in Plugin.Store.ForPlanet(planetId) ?? new TrashEntry[0])
            {
                destroyed += e.StationId == st.id ? e.Destroyed : 0;
            }
            v.Face.text = v.Tip.tips.tipTitle = TrashText.ButtonTitle(zh);
            v.Tip.tips.tipText = TrashText.ButtonBody(zh, on);
            v.Title.text = TrashText.PanelTitle(zh);
            v.Rule.text = TrashText.PanelRule(zh);
            v.Destroyed.text = TrashText.PanelDestroyed(zh, destroyed);
            // The total goes below the last row, and the panel ends under it.
            float y = RowsTop + st.storage.Length * Line;
            ((RectTransform)v.Destroyed.transform).anchoredPosition = new Vector2(Pad, -y);
            ((RectTransform)v.Panel.transform).sizeDelta = new Vector2(Width, y + Line + Pad);
        }

        // A UI object whose top-left corner sits at pos from the parent's anchor corner.
        private static RectTransform Node(string name, Transform parent, Vector2 anchor, Vector2 pos, Vector2 size)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            rt.SetParent(parent, false);
            rt.anchorMin = rt.anchorMax = anchor;
            rt.pivot = TopLeft;
            rt.anchoredPosition = pos;
            rt.sizeDelta = size;
            return rt;
        }

        private static Text Label(Transform parent, string name, float x, float y, float width, float height)
        {
            Text t = Node(name, parent, TopLeft, new Vector2(x, -y), new Vector2(width, height)).gameObject.AddComponent<Text>();
            t.font = font ?? (font = Resources.GetBuiltinResource<Font>("Arial.ttf"));
            t.fontSize = 14;
            t.alignment = TextAnchor.MiddleLeft;
            return t;
        }
    }
}
