/*
 * Checks scene loading and level flow: LevelLoader navigation, finishing a level and saving
 * progress, pausing, the HUD and the credits. Host.Start takes scene paths in build order, so a
 * scene's index is its place in the array given to S. Host.Start runs the setup callback on each
 * load, and Build gives a level only to scenes whose names start with a digit.
 */
using System;
using System.Linq;
using OrthoIso;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelFlowTests
{
    static string[] S(params string[] names) => Array.ConvertAll(names, n => $"Assets/Scenes/{n}.unity");

    /// <summary>
    /// The player starts at (0, 1, 0), and the last character of the name picks the finish column.
    /// 'F' puts the finish on the player's cell and 'W' one cell right; anything else puts it at x
    /// 6, beyond the path from x −2 to 2.
    /// </summary>
    static void Build(Scene s)
    {
        if (!char.IsDigit(s.name[0])) return;
        Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(s.name[^1] == 'F' ? 0 : s.name[^1] == 'W' ? 1 : 6, 1, 0));
        Layout.Path(new Vector3Int(-2, 0, 0), new Vector3Int(2, 0, 0));
    }

    static int CurrLevel => ConfigManager.LevelConfig.Read<int>("CurrLevel");
    static GameObject Menu => UIManager.Instance.transform.Find("PauseMenu").gameObject;

    [Fact]
    public void J1_StartLoadsSceneZeroAndSceneLoadsStartLevels()
    {
        // Stale values are set first, so the asserts show that the title scene resets prevLevelIdx
        // to 0 and turns play mode off.
        Var.prevLevelIdx = 9;
        Var.IsPlayMode = true;
        var starts = Play.Count(Events.LevelStartEvent);
        Host.Start(S("Title", "1-1 A"), Build);
        Assert.Equal(("Title", 0, false, 1), (LevelLoader.GetCurrSceneName(), Var.prevLevelIdx, Var.IsPlayMode, starts()));
        // Loading a level from timeScale 0 must set it back to 1, turn play mode on and raise a
        // second level start.
        Time.timeScale = 0;
        SceneManager.LoadScene(1);
        Host.Frame();
        Assert.Equal((2, true, 1f), (starts(), Var.IsPlayMode, Time.timeScale));
    }

    [Fact]
    public void J2_MapInitiatorPlacesPlayerFinishViewAndRemovesDebugObjects()
    {
        // Unity's ContactPoint also carries the two colliders and their separation; this stub
        // keeps only the point and the normal.
        void Debugs() { new GameObject("DebugUI"); new GameObject("Log", typeof(Reporter)); new GameObject("Map View Camera"); }
        Host.Start(S("1-1 A"), _ => { Debugs(); Layout.Level(new Vector3Int(2, 1, 1), new Vector3Int(4, 1, 0), View.LEFT); });
        // The player stands 0.5 above its given cell and the finish sits on its cell. Without a
        // debug build the three debug objects are removed, while InitMap with debugBuild set keeps
        // new ones.
        Assert.Equal(new Vector3(2, 1.5f, 1), PlayerController.Instance.transform.position);
        Assert.Equal(new Vector3(4, 1, 0), Finish.Instance.transform.position);
        Assert.Equal(View.LEFT, CameraController.Instance.initView);
        bool Any() => GameObject.Find("DebugUI") || UnityEngine.Object.FindObjectOfType<Reporter>() || GameObject.Find("Map View Camera");
        Assert.False(Any());
        var map = UnityEngine.Object.FindObjectOfType<MapInitiator>();
        map.debugBuild = true;
        Debugs();
        map.InitMap();
        Assert.NotNull(GameObject.Find("DebugUI"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Reporter>());
        Assert.NotNull(GameObject.Find("Map View Camera"));
    }

    [Fact]
    public void J3_LevelLoaderLoadsByIndexAndNameAndMapsLevelsToChapters()
    {
        Host.Start(S("Title", "1-1 A", "2-1 B", "LevelSelection", "Setting", "Credits"), Build);
        var starts = Play.Count(Events.LevelStartEvent);
        // Runs one frame, then checks the scene name and the number of level starts raised so far.
        void Is(string name, int loads) { Host.Frame(); Assert.Equal((name, loads), (LevelLoader.GetCurrSceneName(), starts())); }
        LevelLoader.LoadScene(2);
        Is("2-1 B", 1);
        Assert.Equal(2, Var.prevLevelIdx);
        LevelLoader.LoadPrevScene();
        Is("1-1 A", 2);
        LevelLoader.ToggleGamePause();
        Assert.True(Menu.activeSelf);
        LevelLoader.LoadCurrScene();
        Assert.False(Menu.activeSelf);
        Is("1-1 A", 3);
        // A negative index gives the title at index 0. LoadPrevScene from there stays on the title
        // but still reloads it.
        LevelLoader.LoadScene(-3);
        Is("Title", 4);
        Assert.Equal(0, Var.prevLevelIdx);
        LevelLoader.LoadPrevScene();
        Is("Title", 5);
        var n = 5;
        // Each loader loads its scene once, and calling it again while that scene is current
        // raises no new start.
        foreach (var (load, name) in new (Action, string)[] { (LevelLoader.LoadLevelSelectionScene, "LevelSelection"),
            (LevelLoader.LoadSettingScene, "Setting"), (LevelLoader.LoadCreditsScene, "Credits"), (LevelLoader.LoadTitleScene, "Title") })
        {
            load();
            Is(name, ++n);
            load();
            Is(name, n);
        }
        Assert.Equal(new[] { 4, 2, 1, 1 }, new[] { 31, 2, 0, 20 }.Select(LevelLoader.GetChpOfLvl));
        // A saved CurrLevel of 0 reads back as level 1, and 7 reads back unchanged.
        ConfigManager.LevelConfig.Write("CurrLevel", 0);
        Assert.Equal(1, LevelLoader.GetCurrLevelIdx());
        ConfigManager.LevelConfig.Write("CurrLevel", 7);
        Assert.Equal(7, LevelLoader.GetCurrLevelIdx());
    }

    [Fact]
    public void J4_FinishLoadsNextLevelCreditsOrSelectionAndSavesProgress()
    {
        // Index 0 is "1-1 W", with the finish one cell right; 30 and 31 end in F, so they finish
        // on the spot.
        var names = Enumerable.Range(0, 34).Select(i => i switch
        {
            0 => "1-1 W", 30 => "3-10 F", 31 => "4-1 F", 32 => "LevelSelection", 33 => "Credits", _ => "1-" + (i + 1)
        });
        ConfigManager.LevelConfig.Write("CurrLevel", 0);
        Host.Start(S(names.ToArray()), Build);
        Play.Settle();
        var se = Play.Record(Events.SEOnceEvent);
        var finished = Play.Count(Events.LevelFinishEvent);
        // While the finish is locked by an appear effect, walking onto it must not finish the
        // level.
        Finish.Instance.myProj.isLockedByAppear = true;
        Play.Hold(KeyCode.D, 0.5f);
        Assert.Equal(0, finished());
        Finish.Instance.myProj.isLockedByAppear = false;
        Play.Hold(KeyCode.A, 0.5f);
        Host.Press(KeyCode.D);
        for (int i = 0; i < 60 && finished() == 0; i++) Host.Frame();
        Assert.Equal(1, finished());
        Assert.Contains(SoundType.Finish, se);
        Assert.True(InputManager.moveLocked && InputManager.jumpLocked && InputManager.viewChangeLocked);
        // 0.2 s before the fade-out ends the scene is still 0 and the step is under a quarter of
        // MosaicStepMax. 0.1 s after the end, scene 1 is loaded and CurrLevel is saved as 1.
        Host.Advance(Var.MosaicTimeOut - 0.2f);
        Assert.Equal(0, LevelLoader.GetCurrSceneIndex());
        Assert.True(CameraController.Instance.mosaic.step < Var.MosaicStepMax / 4);
        Host.Advance(0.3f);
        Assert.Equal((1, 1), (LevelLoader.GetCurrSceneIndex(), CurrLevel));
        // Finishing scene 30 leads to Credits and finishing 31 leads to LevelSelection, and both
        // save lastExtraLevelIdx.
        LevelLoader.LoadScene(30);
        Host.Advance(Var.MosaicTimeOut + 0.2f);
        Assert.Equal(("Credits", Var.lastExtraLevelIdx), (LevelLoader.GetCurrSceneName(), CurrLevel));
        LevelLoader.LoadScene(31);
        Host.Advance(Var.MosaicTimeOut + 0.2f);
        Assert.Equal(("LevelSelection", Var.lastExtraLevelIdx), (LevelLoader.GetCurrSceneName(), CurrLevel));
    }

    [Fact]
    public void J5_PauseKeyAndHudButtonTogglePause()
    {
        Host.Start(S("1-1 A"), Build);
        Play.Settle();
        var blur = CameraController.Instance.screenBlur;
        (bool, bool, bool) State() => (blur.needBlur, InputManager.moveLocked, Menu.activeSelf);
        Host.Tap(KeyCode.Escape);
        Host.Frame();
        Assert.Equal((true, true, true), State());
        UIManager.Instance.transform.Find("HUD/PauseButton").GetComponent<UIButton>().OnPointerClick(new PointerEventData(null));
        Assert.Equal((false, false, false), State());
        try
        {
            // Outside play mode Escape must not pause, and finally restores play mode for other
            // tests.
            Var.IsPlayMode = false;
            Host.Tap(KeyCode.Escape);
            Host.Frame();
            Assert.Equal((false, false, false), State());
        }
        finally { Var.IsPlayMode = true; }
    }

    [Fact]
    public void J30_HudShowsViewAndPauseMenuOnlyInPlayScenesAndIsKept()
    {
        InputManager.leftViewLocked = false;
        Host.Start(S("1-1 A", "Title"), Build);
        Play.Settle();
        Host.Advance(0.2f);
        var ui = UIManager.Instance;
        var hud = ui.transform.Find("HUD").gameObject;
        var text = hud.transform.Find("ViewText").GetComponent<Text>();
        Assert.Equal("FRONT View", text.text);
        Host.Tap(KeyCode.E);
        Host.Frame();
        // The changing text shows on the frame after E, and the new view shows after 1 s.
        Assert.Equal("Changing View...", text.text);
        Host.Advance(1);
        Assert.Equal("LEFT View", text.text);
        Events.PauseUIEvent.Invoke(true);
        Assert.True(Menu.activeSelf);
        Events.PauseUIEvent.Invoke(false);
        Assert.False(Menu.activeSelf);
        // Scene 1 is the title, where the HUD is hidden; going back to the level shows it and
        // resets the text. A single UIManager survives the loads.
        LevelLoader.LoadScene(1);
        Host.Frame();
        Assert.False(hud.activeSelf);
        LevelLoader.LoadScene(0);
        Host.Frame();
        Assert.True(hud.activeSelf);
        Assert.Equal("FRONT View", text.text);
        Assert.Same(ui, Assert.Single(UnityEngine.Object.FindObjectsOfType<UIManager>()));
    }

    [Fact]
    public void J35_CreditsHideThanksUntilLastMainLevelPassedAndAnyKeyGoesToTitle()
    {
        GameObject name = null;
        Text anykey = null;
        void Credits(Scene s)
        {
            if (s.name != "Credits") return;
            var c = new GameObject("Credits").AddComponent<CreditController>();
            c.credits = c.transform;
            name = Layout.Child(Layout.Child(c.transform, "Thanks").transform, "Name");
            anykey = c.anykey = Layout.Child(c.transform, "AnyKey", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        }
        // The thanks name shows only once progress reaches lastExtraLevelIdx, and any key returns
        // to the title within two frames.
        ConfigManager.LevelConfig.Write("CurrLevel", Var.lastMainLevelIdx);
        Host.Start(S("Credits", "Title"), Credits);
        Host.Frame();
        Assert.False(name.activeSelf);
        Assert.Equal("Press any key to continue", anykey.text);
        Host.Tap(KeyCode.X);
        Host.Frame();
        Host.Frame();
        Assert.Equal("Title", LevelLoader.GetCurrSceneName());
        ConfigManager.LevelConfig.Write("CurrLevel", Var.lastExtraLevelIdx);
        LevelLoader.LoadCreditsScene();
        Host.Frame();
        Host.Frame();
        Assert.True(name.activeSelf);
    }
}
