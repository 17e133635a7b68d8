using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlmostThere.Example;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test: a fresh engine and game state, a fresh data folder, the example's scenes.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Printed = new List<string>();
    /// <summary>
    /// A new folder for each test instance, so one test's saved prefs never reach another. Launch
    /// reuses the same folder to act as a restart on kept data.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "almost-there-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() { Launch(); }

    /// <summary>The program starts (again) on this test's data folder.</summary>
    protected void Launch()
    {
        Engine.Reset(DataPath);
        Engine.Echo = false;
        Engine.Printed += Printed.Add;
        Scenes.Register();
    }

    public void Dispose()
    {
        // A folder that can't be deleted is left behind, so the exception check below still runs.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
        // the engine prints what a script throws and goes on, as Unity does; no job may throw
        Assert.DoesNotContain(Printed, l => l.StartsWith("Exception"));
    }

    /// <summary>Launches the game and waits until the menu is up with its HUD and the cloud sync done.</summary>
    protected void StartToMenu()
    {
        Engine.Start();
        Engine.Run(3);
    }

    /// <summary>From the menu, plays the level at this build index (unlocking its world up to it first).</summary>
    protected void StartLevel(int world, int level)
    {
        StartToMenu();
        SceneController.SetLevelUnlockedInWorld(world, level, false, false);
        LevelController.StartingFresh();
        SceneController.LoadSceneByIndex(SceneController.GetBuildIndex(world, level));
        Engine.Run(3);
    }

    protected void Run(string command) { Commands.Run(command); }

    protected void Wait(float seconds) { Engine.Run(seconds); }

    protected bool Saw(string text) { return Printed.Any(l => l.Contains(text)); }

    protected string Show(string name = null) { return Commands.Show(name); }

    /// <summary>
    /// Throws unless exactly one such component exists, so a duplicated object fails the test.
    /// </summary>
    protected static T One<T>() where T : Component { return Engine.AllObjects<T>().Single(); }
}
