using System;
using AudioToolKit;
using PixelCrushers.DialogueSystem;
using UnityEngine;

/// <summary>Runs the street scene, presses the age switch twice and prints what each press did.</summary>
public static class Program
{
    public static void Main()
    {
        EngineHost.EchoErrors = true;
        DemoScene.Start();
        var ageSwitch = UnityEngine.Object.FindObjectOfType<AgeSwitchMethodContainer>();
        Report("start");
        for (int press = 1; press <= 2; press++)
        {
            ageSwitch.AgeSwitch();
            DemoScene.Step(5);
            Report("switch " + press);
        }
    }

    static void Report(string when)
    {
        var ages = AgeManager.Instance;
        Console.WriteLine("{0}: age {1}, active root {2}, Lua CurrentAge \"{3}\", MusicPresent volume {4}, MusicAlternate volume {5}",
            when, ages.CurrentAge, ages.presentRoot.activeSelf ? ages.presentRoot.name : ages.alternateRoot.name,
            DialogueLua.GetVariable("CurrentAge").AsString,
            AudioController.GetCategory("MusicPresent").Volume, AudioController.GetCategory("MusicAlternate").Volume);
    }
}
