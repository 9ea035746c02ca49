using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh Unity stand-in (no objects, scenes or assets), a fresh prefs file and the game's
/// static caches cleared, as at a new start of the game;
/// random numbers are seeded so that a run repeats.
/// </summary>
public abstract class TestWorld : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");

    protected TestWorld()
    {
        UnityHost.Reset();
        UnityHost.SetPrefsFile(prefsFile);
        UnityHost.SetApplication("Game", "1.0");
        UnityEngine.Random.InitState(1);
        PlayerGameState.GameComplete = false;
        typeof(LocalizationManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    public void Dispose()
    {
        UnityHost.Reset();
        File.Delete(prefsFile);
    }

    /// <summary>Runs frames until the condition holds (at most the given number of seconds of game time).</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds = 20f)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
        {
            UnityHost.Frame();
        }
        return condition();
    }
}
