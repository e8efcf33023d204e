/*
 * Runs one scripted round of the game headless and prints what its screens show. Main sets the
 * save folder, resets the engine, seeds Unity's random generator and builds the scene. It runs one
 * second to reach the first screen, then presses play and steers the player in quarter-second
 * ticks. When the round ends it declines any revive and prints the results and up to five distinct
 * engine errors.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene, runs frames and plays one round as a player would, printing what the
/// screens show. Arguments: the folder for the save (PlayerPrefs) and a random seed.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // With no first argument, the save goes to a "ninja-arena-save" folder under the system
        // temp path.
        Engine.DataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ninja-arena-save");
        Engine.Reset();
        // The seed defaults to 1, so a run without arguments plays the same round every time.
        UnityEngine.Random.InitState(args.Length > 1 ? int.Parse(args[1]) : 1);
        var gm = Scene.Build();
        Engine.Run(1);
        Console.WriteLine(gm.mainScene.activeSelf ? "Main menu" : "Results screen");
        if (gm.deadScene.activeSelf) PrintResults(gm);

        gm.ClickedPlayButton("");
        Console.WriteLine($"Round started as \"{gm.player.ninjaName}\" against {gm.ninjas.Count - 1} bots");
        var stick = gm.joyStick;
        // At most 720 ticks of 0.25 s, which is 180 s of game time. The loop stops early once the
        // results screen or the revive popup is showing.
        for (int tick = 1; tick <= 720 && !gm.deadScene.activeSelf && !gm.getPreviousLevelPopup.activeSelf; tick++)
        {
            // Target the nearest bot that is active and not dead, measured from the player's
            // current position.
            var target = gm.ninjas.Where(n => n != gm.player && n.gameObject.activeSelf && !n.isDead)
                .OrderBy(n => Vector3.Distance(n.transform.position, gm.player.transform.position)).First();
            // The stick clamps any offset longer than 1 to length 1, so a distant target gives
            // full tilt straight toward it.
            stick.Drag(target.transform.position - gm.player.transform.position);
            // Swing once the target is within the sword's size plus one unit.
            if (Vector3.Distance(target.transform.position, gm.player.transform.position) < gm.player.swordSize + 1) gm.player.swingSword();
            // 16 ticks of 0.25 s: a blink attempt every 4 s of game time.
            if (tick % 16 == 0) gm.player.blink();
            Engine.Run(0.25f);
            // Every 20 ticks, which is each 5 s of game time.
            if (tick % 20 == 0) PrintLeaderboard(gm);
        }
        Engine.Run(3);
        Console.WriteLine("Round over");
        if (gm.getPreviousLevelPopup.activeSelf)
        {
            Console.WriteLine($"Revive? score {gm.reviveScoreText.text}, kills {gm.reviveKillText.text}: declined");
            // Declining the revive and then running 2 s more lets the results screen fill in
            // before it is printed.
            gm.CloseGetPreviousLevelPopup();
            Engine.Run(2);
        }
        PrintResults(gm);
        foreach (var e in Engine.Errors.Distinct().Take(5)) Console.Error.WriteLine(e);
    }

    static void PrintLeaderboard(GameManager gm)
    {
        Console.WriteLine($"-- {gm.playerboardTimeText.text}s  score {gm.playerScore}  kills {gm.playerboardKillText.text}");
        for (int i = 0; i < 4; i++)
            Console.WriteLine($"   {gm.leaderboardNames[i].text,-20} {gm.leaderboardScores[i].text}");
    }

    static void PrintResults(GameManager gm)
    {
        Console.WriteLine($"Last: kills {gm.lastKillText.text}, score {gm.lastPlayerScoreText.text}, time {gm.lastSurviveTimeText.text}");
        Console.WriteLine($"Best: kills {gm.bestKillText.text}, score {gm.bestPlayerScoreText.text}, time {gm.bestSurviveTimeText.text}");
    }
}
