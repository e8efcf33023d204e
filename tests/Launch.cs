using System;
using System.IO;
using System.Reflection;
using StandIn;

/// <summary>
/// Starts the game the way the example does: a save folder, the scene, and a second of frames.
/// </summary>
public static class Launch
{
    public static string NewSaveFolder() => Path.Combine(Path.GetTempPath(), "ninja-test-" + Path.GetRandomFileName());

    public static GameManager Game(string saveFolder = null, int seed = 1, float seconds = 1)
    {
        Engine.DataPath = saveFolder ?? NewSaveFolder();
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        var gm = Scene.Build();
        Engine.Run(seconds);
        return gm;
    }

    // The clock cannot be waited on, so a long pause is one that began earlier.
    public static void PauseFor(double seconds)
    {
        Engine.Pause(true);
        typeof(Utils).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Utils.instance, DateTime.Now.AddSeconds(-seconds));
        Engine.Pause(false);
    }
}
