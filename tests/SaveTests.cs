/*
 * Checks that the best score, the equipped skin and a skin's lock state written through
 * SaveManager are read back by a new SaveManager on the same data folder, and that the skin name
 * never appears in the PlayerPrefs "save" string.
 */
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    static SaveManager Launch(string dataPath)
    {
        // Setting the folder and resetting the Engine before adding the component lets each launch
        // start from disk alone.
        Engine.DataPath = dataPath;
        Engine.Reset();
        return new GameObject("SaveManager").AddComponent<SaveManager>();
    }

    [Fact]
    public void SavedStateIsLoadedByTheNextLaunch()
    {
        string dir = Path.Combine(Path.GetTempPath(), "save-" + Path.GetRandomFileName());
        var save = Launch(dir);
        save.SetBestScore(1234);
        save.SetEquippedSkinName("hanzo");
        save.AddSkinStatus("bud");
        save.SetSkinStatus("bud", false);

        var loaded = Launch(dir).state;

        Assert.Equal(1234, loaded.bestScore);
        Assert.Equal("hanzo", loaded.equippedSkinName);
        Assert.False(loaded.skinsStatus.Find(s => s.name == "bud").isLocked);
        Assert.DoesNotContain("hanzo", PlayerPrefs.GetString("save"));
    }
}
