/*
 * Xunit tests for the pause-menu list, the volume slider, level selection, config files and the
 * player status log. Each test drives scenes through Host and Play with simulated input, then
 * checks UI transforms, recorded events and JSON written to disk. Any config value a test changes
 * is read first and written back in a finally block, because writes reach the saved files and
 * would leak into later runs. Selection builds a level-selection screen by hand inside the
 * LevelSelection scene, and the level-selection test uses it twice.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using OrthoIso;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class UiAndDataTests
{
    // In the pause menu, up/down move the selector with wrapping, left/right turn the volume slider, confirm resumes with the press SE; buttons that can't be pressed are skipped.
    [Fact]
    public void J31_UIListMovesSelectorWithWrapTurnsSliderAndConfirmsButton()
    {
        // Turning the slider writes MasterVolume, so the original value is restored at the end.
        float master = ConfigManager.AudioConfig.Read<float>("MasterVolume");
        try
        {
            Play.Flat();
            var list = UIManager.Instance.transform.Find("PauseMenu/List");
            var sel = list.Find("Selector");
            var slider = list.Find("Volume").GetComponent<Slider>();
            var se = Play.Record(Events.SEOnceEvent);
            // Each key gets 0.1 s so the UI has time to react before the next assertion.
            void Key(KeyCode k) { Host.Tap(k); Host.Advance(0.1f); }
            // Escape opens the pause menu with the selector on the first item, at y 100.
            Key(KeyCode.Escape);
            Assert.Equal(100, sel.localPosition.y);
            Key(KeyCode.S);
            Assert.Equal(0, sel.localPosition.y);
            // Moving down from the last item (y 0) wraps around to the first.
            Key(KeyCode.S);
            Assert.Equal(100, sel.localPosition.y);
            // Moving up from the first item wraps around to the last.
            Key(KeyCode.W);
            Assert.Equal(0, sel.localPosition.y);
            Key(KeyCode.D);
            Assert.Equal(1, slider.value);
            Key(KeyCode.A);
            Assert.Equal(0, slider.value);
            // UpArrow brings the selector back to the resume item so that Return resumes the game.
            Key(KeyCode.UpArrow);
            Key(KeyCode.Return);
            Assert.Contains(SoundType.UIButtonPress, se);
            Assert.False(list.gameObject.activeInHierarchy);
            Assert.False(InputManager.moveLocked);

            // a list of buttons that can't be pressed keeps its selection
            var menu = Layout.Child(null, "Menu", typeof(RectTransform));
            var selector = Layout.Child(menu.transform, "Selector", typeof(RectTransform)).transform;
            // Both buttons are non-interactable, so moving down has nothing to land on and the
            // selector stays at 100.
            foreach (var y in new[] { 100, 0 })
            {
                var b = Layout.Child(menu.transform, "B" + y, typeof(RectTransform), typeof(UIButton));
                b.transform.localPosition = new Vector3(0, y, 0);
                b.GetComponent<UIButton>().interactable = false;
            }
            menu.AddComponent<UIList>();
            Events.UIMoveInputEvent.Invoke(Vector2.down);
            Host.Frame();
            Assert.Equal(100, selector.localPosition.y);
        }
        finally { ConfigManager.AudioConfig.Write("MasterVolume", master); }
    }

    // The slider starts at the saved volume / 10, turns within its range, and each change raises VolumeChangeEvent and saves value x 10.
    [Fact]
    public void J32_UISliderReadsSavesAndClampsVolume()
    {
        float saved = ConfigManager.AudioConfig.Read<float>("SEVolume");
        try
        {
            // A saved volume of 15 should show as 15 / 10 = 1.5 on the slider.
            ConfigManager.AudioConfig.Write("SEVolume", 15f);
            UISlider ui = null;
            Play.Flat(2, () =>
            {
                var go = Layout.Child(GameObject.Find("HUD").transform, "SE", typeof(RectTransform), typeof(Slider));
                go.GetComponent<Slider>().maxValue = 2;
                ui = go.AddComponent<UISlider>();
                ui.myType = VolumeType.SE;
            });
            var changes = Play.Record(Events.VolumeChangeEvent);
            Assert.Equal(1.5f, ui.slider.value);
            ui.TurnDown();
            ui.TurnDown();
            // Two steps down go 1.5 → 0.5 → 0, clamped at the minimum.
            Assert.Equal(0, ui.slider.value);
            ui.TurnUp();
            ui.TurnUp();
            ui.TurnUp();
            // Three steps up go 0 → 1 → 2 → 2; the last one is clamped at maxValue 2.
            Assert.Equal(2, ui.slider.value);
            // Five turns raise only four events, so a turn that leaves the value unchanged raises
            // none.
            Assert.Equal(new[] { VolumeType.SE, VolumeType.SE, VolumeType.SE, VolumeType.SE }, changes);
            // A new ConfigData loaded from the file sees 2 × 10 = 20, which shows the value
            // reached disk.
            var file = new ConfigData("AudioConfig");
            file.LoadConfig();
            Assert.Equal(20f, file.Read<float>("SEVolume"));
        }
        finally { ConfigManager.AudioConfig.Write("SEVolume", saved); }
    }

    /// <summary>
    /// An array index matches a button's sceneIdx: index 0 is the selection scene, 3 is "1-3 C",
    /// and 13 is Title.
    /// </summary>
    static readonly string[] Scenes = { "LevelSelection", "1-1 A", "1-2 B", "1-3 C", "1-4 D", "1-5 E", "1-6 F", "1-7 G", "1-8 H", "1-9 I", "1-10 J", "2-1 K", "2-2 L", "Title" };

    static LevelSelectionManager Selection()
    {
        LevelSelectionManager m = null;
        Host.Start(Scenes.Select(n => "Assets/Scenes/" + n + ".unity").ToArray(), scene =>
        {
            // Every loaded scene gets an InputManager; only LevelSelection also gets the menu.
            new GameObject("InputManager", typeof(InputManager));
            if (scene.name != "LevelSelection") return;
            var root = new GameObject("Selection", typeof(RectTransform)).transform;
            var menu = Layout.Child(root, "Menu", typeof(RectTransform)).transform;
            for (int c = 1; c <= 4; c++) Layout.Child(menu, "Ch" + c, typeof(RectTransform));
            // Buttons are created out of order so the test can check that buttonList comes out
            // sorted.
            foreach (var i in new[] { 12, 7, 2, 11, 10, 1, 3, 9, 4, 6, 5, 8 })
            {
                // Levels 1–10 go in chapter 1 and 11–12 in chapter 2.
                var b = Layout.Child(menu.Find(i > 10 ? "Ch2" : "Ch1"), "L" + i, typeof(RectTransform), typeof(Image), typeof(UIButton));
                ((RectTransform)b.transform).anchoredPosition = new Vector2((i - 1) % 5 * 100, (i - 1) % 10 < 5 ? 100 : 0);
                b.AddComponent<SelectLevelButton>().sceneIdx = i;
            }
            foreach (var n in new[] { "Prev", "Next", "Return" }) Layout.Child(root, n, typeof(RectTransform), typeof(UIButton));
            // The Return button's Highlight child is shown only while the return row has focus.
            Layout.Child(root.Find("Return"), "Highlight");
            m = root.gameObject.AddComponent<LevelSelectionManager>();
        });
        Host.Advance(0.3f);
        return m;
    }

    // Buttons sorted by rows; keys move focus by rows, return row and chapters; hover focuses; confirm loads the level or the title.
    [Fact]
    public void J33_LevelSelectionMovesFocusByRowsAndChaptersAndLoadsTheFocusedLevel()
    {
        int saved = ConfigManager.LevelConfig.Read<int>("CurrLevel");
        try
        {
            // Saving CurrLevel as 11 makes focus start on level 11 in chapter 2, with the menu
            // slid to x = -5000.
            ConfigManager.LevelConfig.Write("CurrLevel", 11);
            var m = Selection();
            var ret = m.returnButton.transform.Find("Highlight").gameObject;
            // Waits 0.6 s for the menu slide, then checks focus, chapter and offset; the prev
            // arrow shows only after chapter 1 and the next arrow only before chapter 2; the
            // return highlight shows only for a negative focus; and only the focused button is
            // scaled to 1.3.
            void Expect(KeyCode k, int focus, int chp, float x)
            {
                Host.Tap(k);
                Host.Advance(0.6f);
                Assert.Equal((focus, chp, x, chp > 1, chp < 2), (m.focusIdx, m.chpIdx, m.menu.anchoredPosition.x, m.prevArrow.gameObject.activeSelf, m.nextArrow.gameObject.activeSelf));
                Assert.Equal(focus < 0, ret.activeSelf);
                Assert.All(m.buttonList, b => Assert.Equal(b.sceneIdx == focus ? 1.3f : 1f, b.transform.localScale.x, 3));
            }
            Assert.Equal(Enumerable.Range(1, 12), m.buttonList.Select(b => b.sceneIdx));
            Assert.Equal((11, 2, -5000f), (m.focusIdx, m.chpIdx, m.menu.anchoredPosition.x));
            // A from level 11, first in chapter 2, moves back across to level 10 in chapter 1.
            Expect(KeyCode.A, 10, 1, 0);
            // W moves from the bottom row (level 10) to the level above it in the same column
            // (level 5).
            Expect(KeyCode.W, 5, 1, 0);
            Expect(KeyCode.S, 10, 1, 0);
            // S from the bottom row moves focus to the return row, shown as -1.
            Expect(KeyCode.S, -1, 1, 0);
            Expect(KeyCode.W, 10, 1, 0);
            Expect(KeyCode.E, 11, 2, -5000);
            Expect(KeyCode.Q, 10, 1, 0);
            // Hovering over the third button (sceneIdx 3) focuses it without any key press.
            m.buttonList[2].button.OnPointerEnter(null);
            Assert.Equal(3, m.focusIdx);
            Host.Tap(KeyCode.Return);
            Host.Advance(0.1f);
            Assert.Equal("1-3 C", SceneManager.GetActiveScene().name);

            Selection();
            // Starting again on level 11, S reaches the return row, so Return loads Title.
            Host.Tap(KeyCode.S);
            Host.Advance(0.1f);
            Host.Tap(KeyCode.Return);
            Host.Advance(0.1f);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
        }
        finally { ConfigManager.LevelConfig.Write("CurrLevel", saved); }
    }

    // With no saved file the bundle is loaded and saved; typed values, Remove and TrySaveConfig persist, and the saved file wins; a config in neither fails to load.
    [Fact]
    public void J37_ConfigFallsBackToShippedBundleKeepsTypedValuesAndSavedFileWins()
    {
        Play.Start(() => { });
        var d = new ConfigData("Dialogue");
        // Deleting the saved file makes LoadConfig fall back to the shipped data.
        File.Delete(d.PersistPath);
        try
        {
            Assert.True(d.LoadConfig());
            Assert.StartsWith("Turn the view", d.Read<string>("Journal_1"));
            // Loading from the shipped data also writes the saved file.
            Assert.True(File.Exists(d.PersistPath));
            d.Write("S", "text");
            d.Write("I", 7);
            d.Write("F", 0.25f);
            d.Write("V", new Vector3(1.5f, -2, 3.25f));
            d.Remove("Journal_1");
            d.TrySaveConfig();
            // A new instance reads from the saved file, so it sees the typed values and not the
            // shipped ones.
            var e = new ConfigData("Dialogue");
            Assert.True(e.LoadConfig());
            Assert.Equal(("text", 7, 0.25f, new Vector3(1.5f, -2, 3.25f)), (e.Read<string>("S"), e.Read<int>("I"), e.Read<float>("F"), e.Read<Vector3>("V")));
            Assert.Null(e.Read<string>("Journal_1"));
            // A config found neither as a saved file nor in the shipped data fails to load.
            Assert.False(new ConfigData("NoSuchConfig").LoadConfig());
        }
        finally { File.Delete(d.PersistPath); }
    }

    // Finishing a level appends its time, view changes, block moves and name to PlayerStatus.json.
    [Fact]
    public void J38_PlayerStatusAppendsLevelTimeViewChangesAndBlockMovesOnFinish()
    {
        InputManager.leftViewLocked = InputManager.isoViewLocked = false;
        var path = PlayerStatusManager.StatusPath;
        // The log is a JSON array, so the test counts its entries and expects exactly one more
        // afterwards.
        int before = JArray.Parse(File.ReadAllText(path)).Count;
        Play.Start(() =>
        {
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(3, 1, 0));
            Layout.Path(Vector3Int.zero, new Vector3Int(3, 0, 0));
            new GameObject("Status", typeof(PlayerStatusManager));
        });
        var finished = Play.Count(Events.LevelFinishEvent);
        // Waits out the MosaicTimeIn transition plus a margin before any input.
        Host.Advance(Var.MosaicTimeIn + 0.6f);
        Host.Tap(KeyCode.E);
        Host.Advance(1);
        // E and then Q make two view changes, which is the viewChangeCnt of 2 checked below.
        Host.Tap(KeyCode.Q);
        Host.Advance(1);
        Events.BlockMoveEvent.Invoke();
        Host.Press(KeyCode.D);
        while (finished() == 0) Host.Frame();
        float t = Time.time;
        Host.Release(KeyCode.D);
        var all = JArray.Parse(File.ReadAllText(path));
        Assert.Equal(before + 1, all.Count);
        var last = all.Last;
        Assert.Equal((2, 1, "1-1 First Steps"), ((int)last["viewChangeCnt"], (int)last["blockMoveCnt"], (string)last["levelName"]));
        // The time is compared to one decimal place.
        Assert.Equal(t, (float)last["time"], 1);
    }
}
