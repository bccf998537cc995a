// The host's part of the example: starts the game as Unity's player does, presses the keys named on the
// command line (each held for half a second of game time) and prints what a player would see after each.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start(Layout.Scenes, Layout.Build);
        Host.Advance(1.5f);
        Print("start");
        foreach (var name in args)
        {
            var key = Enum.Parse<KeyCode>(name, true);
            Host.Press(key);
            Host.Advance(0.5f);
            Host.Release(key);
            Print(name);
        }
    }

    static void Print(string key)
    {
        var player = PlayerController.Instance;
        var view = GameObject.Find("UIRoot/HUD/ViewText").GetComponent<Text>().text;
        var block = player.currBlock != null ? player.currBlock.name : "-";
        Console.WriteLine($"{key,-6} | {view,-16} | player {player.transform.position} on {block,-16} | scene {LevelLoader.GetCurrSceneName()}");
    }
}
