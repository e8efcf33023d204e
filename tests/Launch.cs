using System.IO;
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
}
