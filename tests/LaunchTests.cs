/*
 * Checks the two ways a launch can open: a fresh save shows the main menu over a fully stocked
 * arena, and a save whose first-play flag is cleared opens on the results with the saved figures.
 */
using System.Linq;
using StandIn;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void FirstLaunchShowsTheMainMenuWithTwentySevenBots()
    {
        // A single frame is enough for the whole arena to be spawned.
        var gm = Launch.Game(seconds: 1 / 60f);

        Assert.True(gm.mainScene.activeSelf);
        Assert.False(gm.deadScene.activeSelf);
        var bots = gm.ninjas.Where(n => n != gm.player).ToList();
        Assert.Equal(27, bots.Count);
        // Bot ids run from 1 to 27 with no gaps and no repeats.
        Assert.Equal(Enumerable.Range(1, 27), bots.Select(n => n.ninjaId).OrderBy(i => i));
        Assert.All(bots, b => Assert.False(string.IsNullOrEmpty(b.ninjaName)));
        // 100 at start and the first of the timer's pieces.
        Assert.Equal(101, UnityEngine.Object.FindObjectsOfType<Piece>().Length);
        Assert.Equal(15, UnityEngine.Object.FindObjectsOfType<LittleGreenPiece>().Length);
        Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<BigGreenPiece>().Length);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<WalkingTree>().Length);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("AppSessionCount"));
        var music = gm.GetComponent<UnityEngine.AudioSource>();
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal("myBgm", music.clip.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LaterLaunchShowsTheSavedResults()
    {
        string folder = Launch.NewSaveFolder();
        Launch.Game(folder);
        SaveManager.Instance.SetBestScore(777);
        SaveManager.Instance.SetLastKill(4);
        // Clearing the first-play flag is what makes the next launch open on the results.
        SaveManager.Instance.SetFirstPlay(false);

        var gm = Launch.Game(folder);

        Assert.True(gm.deadScene.activeSelf);
        Assert.False(gm.mainScene.activeSelf);
        Assert.Equal("777", gm.bestPlayerScoreText.text);
        Assert.Equal("4", gm.lastKillText2.text);
        // The second launch on this folder counts as the second session.
        Assert.Equal(2, UnityEngine.PlayerPrefs.GetInt("AppSessionCount"));
    }
}
