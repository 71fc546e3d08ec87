using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh, as a new process would, and drives it with the example's
/// commands. A test fails on any exception the game logged.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        SFWorld.CurrentWorld = 0;
        SFWorld.CurrentLevel = 0;
        SFStartScreen.GoToShop = false;
        Host.LogSink = null;
        Commands.Start();
    }

    public void Dispose()
    {
        Assert.Empty(Host.Exceptions);
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error: Coroutine") || l.Contains("has no receiver"));
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Assert.Equal("", Commands.Run(line));
    }

    protected static string Show() => Commands.Run("show");
    protected static GameObject Find(string name) => Commands.Find(name);
    protected static T Find<T>(string name) => Find(name).GetComponent<T>();
    protected static int Pref(string key) => PlayerPrefs.GetInt(key);
    protected static bool Logged(string text) => Host.Log.Any(l => l.Contains(text));
    protected static SFShopManager Shop => SFShopManager.GetInstance();
}
