// Shared test setup: one stand-in engine per process, so the tests run one at a time; configs are saved
// under a temporary folder; levels are laid out with the example's Layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using OrthoIso;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    [ModuleInitializer]
    internal static void Init()
    {
        // A folder per process id keeps saved configs apart between runs; the module initializer
        // sets it before any test reads a config.
        var dir = Path.Combine(Path.GetTempPath(), "orthoiso-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
    }

    /// <summary>Starts the game on a build list whose scenes are all laid out by build.</summary>
    public static void Start(Action build, params string[] scenes)
    {
        // An empty scene list falls back to Layout.Scenes; every scene gets the same layout.
        Host.Start(scenes.Length > 0 ? scenes : Layout.Scenes, _ => build());
    }

    /// <summary>A play-mode level on a row of blocks from (0,0,0) to (length-1,0,0), the player on the first.</summary>
    public static void Flat(int length = 6, Action extra = null)
    {
        Start(() =>
        {
            // The finish three cells past the row's end keeps walking from finishing the level,
            // e.g. length 6 gives a path to x 5 and a finish at x 9.
            Layout.Level(new Vector3Int(0, 1, 0), new Vector3Int(length + 3, 1, 0));
            Layout.Path(Vector3Int.zero, new Vector3Int(length - 1, 0, 0));
            extra?.Invoke();
        });
        Settle();
    }

    /// <summary>Runs until the level-start mosaic is over and the player has landed.</summary>
    public static void Settle()
    {
        // 0.6 s past the mosaic gives the player time to land.
        Host.Advance(Var.MosaicTimeIn + 0.6f);
    }

    /// <summary>Holds a key for some game time.</summary>
    public static void Hold(KeyCode key, float seconds)
    {
        Host.Press(key);
        Host.Advance(seconds);
        Host.Release(key);
        // One more frame lets the release be handled before the caller asserts.
        Host.Frame();
    }

    public static List<T> Record<T>(UnityEvent<T> e)
    {
        var list = new List<T>();
        // The listener is never removed here, so the list keeps growing for as long as the event
        // lives.
        e.AddListener(list.Add);
        return list;
    }

    public static Func<int> Count(UnityEvent e)
    {
        int n = 0;
        e.AddListener(() => n++);
        return () => n;
    }
}
