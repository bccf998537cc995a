/*
 * Static scene-flow helper that hooks scene loading at startup, tracks whether the current scene
 * is a playable level, and loads previous, next, current or named menu scenes. Advancing plays a
 * mosaic exit transition with input frozen, then picks the next scene. The last main level goes to
 * credits and any later level goes to level selection. The highest level reached is kept in the
 * level config. Every scene load clears the pause flag and sets the time scale back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

using DG.Tweening;
using OrthoIso;

public static class LevelLoader
{
    /// <summary>
    /// One cached wait matches the mosaic tween's length, so loading begins once the transition
    /// finishes.
    /// </summary>
    public static WaitForSeconds WaitTime = new WaitForSeconds(Var.MosaicTimeOut);
    private static bool isGamePaused = false;


    [RuntimeInitializeOnLoadMethod]
    static void OnInitLoad()
    {
        // record current level for the level button and the next level logics
        Var.prevLevelIdx = 0; //start on 1

        // The callback handles later loads, and the direct call classifies the scene that is
        // already active.
        SceneManager.sceneLoaded += OnSceneLoaded;
        UpdatePlayMode(SceneManager.GetActiveScene());
    }

    /// <summary>
    /// Methods that need to be executed everytime we load a new level
    /// </summary>
    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Events.LevelStartEvent.Invoke();

        isGamePaused = false;
        Time.timeScale = 1.0f;

        UpdatePlayMode(scene);
    }

    static void UpdatePlayMode(Scene scene)
    {
        // Any scene that isn't the title, settings, credits or level selection scene counts as a
        // playable level.
        Var.IsPlayMode = scene.name != Var.TitleSceneName
                    && scene.name != Var.SettingSceneName
                    && scene.name != Var.CreditsSceneName
                    && scene.name != Var.LevelSelectionSceneName;
    }

    public static string GetCurrSceneName() { return SceneManager.GetActiveScene().name; }
    public static int GetCurrSceneIndex() { return SceneManager.GetActiveScene().buildIndex; }

    public static void LoadPrevScene()
    {
        var prevSceneIndex = SceneManager.GetActiveScene().buildIndex - 1;
        // The index is clamped at 0, so going back from the first scene reloads it.
        if (prevSceneIndex < 0)
        {
            prevSceneIndex = 0;
            Debug.Log("No more Levels! Start over from first level");
        }

        SceneManager.LoadScene(prevSceneIndex);
    }

    public static IEnumerator LoadNextSceneAsync()
    {
        FreezeInput(true);
        Events.LevelFinishEvent.Invoke();

        // Exit scene transition
        float step = Var.MosaicStepMax;
        // This tweens the mosaic step from its maximum down to its minimum over MosaicTimeOut, and
        // the captured local holds the current value for the getter.
        DOTween.To(() =>
        {
            return step;
        }, x =>
        {
            step = x;
            CameraController.Instance.mosaic.SetStep(x);
        }, Var.MosaicStepMin, Var.MosaicTimeOut)
                .SetEase(Ease.Linear);

        yield return WaitTime;

        // we would want to see credits after last level instead of chapter select
        int currLevelStored = ConfigManager.LevelConfig.Read<int>("CurrLevel");
        string sceneToLoadName = string.Empty;
        int newSceneIdx = GetCurrSceneIndex();
        Var.prevLevelIdx = newSceneIdx; // record current level for the level button and the next level logics
        // For example, with lastMainLevelIdx 10: index 7 loads 8. Index 10 loads credits and
        // records lastExtraLevelIdx as progress. Index 11 loads level selection and keeps 11 for
        // the progress check.
        if (newSceneIdx < Var.lastMainLevelIdx)
        {
            newSceneIdx++;
        }
        else if (newSceneIdx == Var.lastMainLevelIdx)
        {
            sceneToLoadName = Var.CreditsSceneName;
            newSceneIdx = Var.lastExtraLevelIdx;
        }
        else
        {
            sceneToLoadName = Var.LevelSelectionSceneName;
        }

        // Progress only goes up, so replaying an earlier level never lowers the stored value.
        if (currLevelStored < newSceneIdx)
        {
            ConfigManager.LevelConfig.Write<int>("CurrLevel", newSceneIdx);
        }

        // A chosen scene name takes priority over the index.
        if (!string.IsNullOrEmpty(sceneToLoadName))
        {
            SceneManager.LoadSceneAsync(sceneToLoadName);
        }
        else
        {
            SceneManager.LoadSceneAsync(newSceneIdx);
        }
    }

    public static void LoadScene(int index)
    {
        // Negative indices clamp to 0, and indices past the end of the build list aren't checked
        // here.
        if (index < 0)
        {
            index = 0;
        }
        Var.prevLevelIdx = index; // record current level for the level button and the next level logics
        SceneManager.LoadScene(index);
    }

    public static void LoadCurrScene()
    {
        Events.PauseUIEvent.Invoke(false);

        // The pause UI is hidden first, and the pause flag is then cleared by OnSceneLoaded when
        // the active scene reloads by index.
        int idx = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(idx);
    }

    /// <param name="isFreeze">true to disable all input</param>
    public static void FreezeInput(bool isFreeze)
    {
        Events.FreezeEvent.Invoke(isFreeze);
        // The looping frog-move sound is stopped on both freeze and unfreeze.
        Events.SELoopEvent.Invoke(SoundType.FrogMove, false);
        InputManager.moveLocked = isFreeze;
        InputManager.viewChangeLocked = isFreeze;
        InputManager.jumpLocked = isFreeze;
    }

    public static void ToggleGamePause()
    {
        // Outside play mode, pause requests are ignored.
        if (!Var.IsPlayMode)
        {
            return;
        }

        isGamePaused = !isGamePaused;
        if (CameraController.Instance != null)
        {
            CameraController.Instance.screenBlur.SetBlur(isGamePaused);
        }
        FreezeInput(isGamePaused);
        Events.PauseUIEvent.Invoke(isGamePaused);
    }

    public static void LoadTitleScene()
    {
        // The load is skipped when the scene is already loaded, so calling this from inside that
        // scene doesn't reload it.
        if (!SceneManager.GetSceneByName(Var.TitleSceneName).isLoaded)
        {
            SceneManager.LoadScene(Var.TitleSceneName);
        }
    }

    public static void LoadLevelSelectionScene()
    {
        if (!SceneManager.GetSceneByName(Var.LevelSelectionSceneName).isLoaded)
        {
            SceneManager.LoadScene(Var.LevelSelectionSceneName);
        }
    }

    public static void LoadSettingScene()
    {
        if (!SceneManager.GetSceneByName(Var.SettingSceneName).isLoaded)
        {
            SceneManager.LoadScene(Var.SettingSceneName);
        }
    }

    public static void LoadCreditsScene()
    {
        if (!SceneManager.GetSceneByName(Var.CreditsSceneName).isLoaded)
        {
            SceneManager.LoadScene(Var.CreditsSceneName);
        }
    }

    public static int GetCurrLevelIdx()
    {
        int currLevelStored = ConfigManager.LevelConfig.Read<int>("CurrLevel");
        // Any stored value below 1 gives level 1.
        return Mathf.Max(1, currLevelStored);
    }

    /// <param name="idx">level/build idx, NOT chapter idx</param>
    public static int GetChpOfLvl(int idx)
    {
        // Any index past the last main level is chapter 4. Otherwise the chapter is the first
        // digit of the scene's file name, so "3_Bridge" gives 3, and 1 is returned when there is
        // no path or no leading digit.
        if (idx > Var.lastMainLevelIdx)
        {
            return 4;
        }

        var path = SceneUtility.GetScenePathByBuildIndex(idx);
        if (string.IsNullOrWhiteSpace(path))
        {
            return 1;
        }

        var filename = System.IO.Path.GetFileNameWithoutExtension(path);
        if (!char.IsDigit(filename[0]))
        {
            return 1;
        }

        return filename[0] - '0';
    }
}
