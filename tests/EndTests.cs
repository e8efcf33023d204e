/*
 * Drives whole rounds frame by frame and checks what a death leads to: the result texts on both
 * panels, the saved lasts and bests, the leaderboard report, skin unlocks, the revive paid for by
 * a rewarded video, and the timing of interstitial, rewarded and banner ads. Each test begins with
 * Launch.Game, which picks a new save folder unless one is passed in, so saved state carries over
 * only where a test reuses a folder, as the rate test does. Round and Die are the shared steps:
 * Round freezes every bot before play, and Die repeats a sword kill and then lets four seconds of
 * frames play out. Ad traffic is read back from FyberHost's request log and its shown counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FyberPlugin;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a round: results and bests, the revive by rewarded video, the screenshot screen's
/// way to the results, the ad schedule and the save a new launch reads.
/// </summary>
public class EndTests
{
    /// <summary>
    /// Leaderboard id the game reports scores under; the asserts look for it paired with the score
    /// as a long.
    /// </summary>
    const string ScoreBoard = "YOUR_SCORE_LEADERBOARD_ID";

    // A launch, signed in to the leaderboards, and a press of the play button in an arena whose bots
    // stand still (their Brain off), so only the test ends the player's round.
    static GameManager Round(string folder = null, GameManager.OrientationType orientation = GameManager.OrientationType.LANDSCAPE)
    {
        var gm = Launch.Game(folder);
        SocialPlatformsManager.instance.Authenticate();
        // Disabling each Brain keeps the bots from moving or swinging, so the only death in these
        // tests is the one Die causes.
        foreach (var brain in UnityEngine.Object.FindObjectsOfType<Brain>()) brain.enabled = false;
        // Set before play, so the round that starts next runs under the orientation being tested,
        // which is what decides the banner.
        gm.orientationType = orientation;
        // No Engine.Step follows, so the caller's first frames are also the round's first frames.
        gm.ClickedPlayButton("");
        return gm;
    }

    // The player is cut and killed as a sword contact does (Sword.OnTriggerEnter2D); a round length,
    // where given, is the round's clock at that moment. Then the death runs its course.
    static void Die(GameManager gm, float roundSeconds = 0)
    {
        // Zero keeps the clock the round has run so far; any other value overrides it, so
        // round-length rules can be reached without waiting, e.g. 30.5 counts as 30 whole seconds.
        if (roundSeconds > 0) gm.playerDieTime = roundSeconds;
        // Pieces first and then the death, in the same order a sword contact runs them; the
        // killer's point is one unit to the player's left.
        gm.player.divideIntoPieces(new Vector3(0, 1, 0));
        gm.player.die(gm.player.transform.position + new Vector3(-1, 0, 0));
        // Four seconds let the death reach either the results or the revive popup before any
        // assert runs.
        Engine.Run(4);
    }

    /// <summary>
    /// Counts the requests FyberHost has recorded for a single ad format.
    /// </summary>
    static int Requests(AdFormat format) => FyberHost.Requests.Count(r => r.Format == format);

    [Fact]
    public void DeathShowsSavesAndReportsTheRoundsResultsThenPlayStartsANewRound()
    {
        var gm = Round();
        int ends = 0;
        GameManager.GameActions onEnd = () => ends++;
        GameManager.OnGameEnd += onEnd;
        // A kill of size 4 is worth 100 and a gain of 10 that is not a kill is worth 250, so the
        // round ends on 350 points with one kill.
        gm.player.gainScore(4, true);
        gm.player.gainScore(10, false);
        // 2.5 s of play before the death, so the survive time is shown truncated as "2s".
        Engine.Run(2.5f);
        Die(gm);
        // OnGameEnd is static, so the handler is removed before the asserts, which keeps later
        // tests from counting into this closure.
        GameManager.OnGameEnd -= onEnd;

        // The fields ending in 2 are a second copy of the result panel; on a fresh save this round
        // is also the best, so last and best read the same.
        var shown = new[] { gm.lastKillText, gm.lastPlayerScoreText, gm.lastSurviveTimeText, gm.bestKillText, gm.bestPlayerScoreText, gm.bestSurviveTimeText,
            gm.lastKillText2, gm.lastPlayerScoreText2, gm.lastSurviveTimeText2, gm.bestKillText2, gm.bestPlayerScoreText2, gm.bestSurviveTimeText2 };
        Assert.Equal(new[] { "1", "350", "2s", "1", "350", "2s", "1", "350", "2s", "1", "350", "2s" }, shown.Select(t => t.text));
        var save = SaveManager.Instance.state;
        // The save holds the same six figures as the texts: last kill, score and seconds, then the
        // best of each.
        Assert.Equal(new[] { 1, 350, 2, 1, 350, 2 }, new[] { save.lastKill, save.lastScore, save.lastSurviveTime, save.bestKill, save.bestScore, save.bestSurviveTime });
        Assert.Contains((350L, ScoreBoard), SocialHost.Scores);
        Assert.True(gm.deadScene.activeSelf);
        Assert.False(gm.player.gameObject.activeSelf);
        // The death raises the game-end event once only.
        Assert.Equal(1, ends);

        // Play on the results screen starts a new round after one frame: the player is back and
        // alive, the results are hidden and the score is 0.
        gm.ClickedPlayButton("");
        Engine.Step();
        Assert.True(gm.player.gameObject.activeSelf && !gm.player.isDead);
        Assert.False(gm.deadScene.activeSelf);
        Assert.Equal(0, gm.playerScore);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(349, true)]
    [InlineData(350, false)]
    public void BestScoreChangesAndIsReportedOnlyWhenStrictlyBeaten(int bestBefore, bool beaten)
    {
        var gm = Round();
        // The best is set before the round, which then scores 350 from a gain of 14, at 25 points
        // a unit.
        SaveManager.Instance.SetBestScore(bestBefore);
        gm.player.gainScore(14, false);
        Die(gm);

        Assert.Equal("350", gm.lastPlayerScoreText.text);
        // Equalling the best is not beating it: at 350 the old text stays and no score is
        // reported.
        Assert.Equal(beaten ? "350" : "" + bestBefore, gm.bestPlayerScoreText.text);
        Assert.Equal(beaten, SocialHost.Scores.Contains((350L, ScoreBoard)));
    }

    // The skin card "calif" gets the goals; the round makes 2 kills, 320 points and 30 seconds.
    [Theory]
    [InlineData(2, 0, 0, 0, true)]     // total kills: >=
    [InlineData(0, 2, 0, 0, true)]     // kills in one round: >=
    [InlineData(0, 0, 320, 0, false)]  // score: >
    [InlineData(0, 0, 319, 0, true)]
    [InlineData(0, 0, 0, 30, false)]   // survive time: >
    [InlineData(0, 0, 0, 29, true)]
    [InlineData(3, 0, 1, 0, false)]    // only the first nonzero goal counts
    public void ASkinUnlocksWhenItsFirstGoalIsReached(int totalKills, int roundKills, int score, int seconds, bool unlocked)
    {
        var gm = Round();
        // Goals are set on card 6 of both skin lists, and the asserts expect both copies to unlock
        // or stay locked together.
        foreach (var card in new[] { gm.skinsList[6], gm.skinsList2[6] })
        {
            card.killProgressCount = totalKills;
            card.oneGameKillCount = roundKills;
            card.scoreCount = score;
            card.surviveTime = seconds;
        }
        // Two kills of size 4 in a row give 320 points, as two kills in one swing do.
        gm.player.gainScore(4, true);
        gm.player.gainScore(4, true);
        // 30.5 s counts as 30, so a survive goal of 30 fails the strict > check and a goal of 29
        // passes.
        Die(gm, 30.5f);

        Assert.Equal("320", gm.lastPlayerScoreText.text);
        // An unlock also opens the unlocked-skin screen.
        Assert.Equal(!unlocked, gm.skinsList[6].isLocked);
        Assert.Equal(!unlocked, gm.skinsList2[6].isLocked);
        Assert.Equal(unlocked, gm.skinUnlockedScreen.activeSelf);
    }

    [Fact]
    public void RatePromptGivesWayToTheShareButtonSinceStartMarksTheGameRated()
    {
        string folder = Launch.NewSaveFolder();
        // Two earlier launches on the same folder make the round's launch the third session.
        Launch.Game(folder);
        Launch.Game(folder);
        var gm = Round(folder);
        gm.player.gainScore(14, false);
        Die(gm, 25.5f);

        Assert.Equal(3, UnityEngine.PlayerPrefs.GetInt("AppSessionCount"));
        // At three sessions the results offer the share button, with neither the rate popup nor
        // the rate button shown.
        Assert.False(gm.ratePopUp.activeSelf);
        Assert.False(gm.rateButton.activeSelf);
        Assert.True(gm.shareGameButton.activeSelf);
        Assert.True(gm.deadScene.activeSelf);
    }

    [Fact]
    public void WatchingTheRewardedVideoRevivesTheRoundOnce()
    {
        var gm = Round();
        // 40 points of pieces (1000) plus one kill (100) give the 1100 the revive popup shows.
        gm.player.gainScore(40, false);
        gm.player.gainScore(4, true);
        // Six seconds into the round a single rewarded video has been requested, and the round
        // clock stands at 6 s.
        Engine.Run(6);
        Assert.Equal(1, Requests(AdFormat.REWARDED_VIDEO));
        // A death at 500 points or more with a video ready opens the revive popup in place of the
        // results.
        Die(gm);

        Assert.True(gm.getPreviousLevelPopup.activeSelf);
        Assert.False(gm.deadScene.activeSelf);
        Assert.Equal("1100", gm.reviveScoreText.text);
        Assert.Equal("1", gm.reviveKillText.text);

        // Showing the ad uses it up at once; the reward arrives within a tenth of a second.
        gm.ShowIncentivizedAd();
        Assert.False(AdManager.Instance.CanShowRewardedAd());
        Engine.Run(0.1f);
        Assert.Equal(1, FyberHost.ShownCount(AdFormat.REWARDED_VIDEO));
        // The revive brings back the death's score, kill count and clock, with the sword at size
        // 3.
        Assert.True(gm.player.gameObject.activeSelf && !gm.player.isDead);
        Assert.Equal(1100, gm.playerScore);
        Assert.Equal(1100, gm.player.score);
        Assert.Equal(1, gm.playerKillCount);
        Assert.Equal(6, (int)gm.playerDieTime);
        Assert.Equal(3f, gm.player.swordSize, 3);

        // The shown ad's gap of one round start has passed: a new video is requested and ready,
        // but the revived round is not offered another revive.
        Engine.Run(6);
        Assert.Equal(2, Requests(AdFormat.REWARDED_VIDEO));
        Assert.True(AdManager.Instance.CanShowRewardedAd());
        // A second death in the same round gets no popup even with a video ready, and its clock
        // has run 6 + 6 = 12 s.
        Die(gm);
        Assert.False(gm.getPreviousLevelPopup.activeSelf);
        Assert.True(gm.deadScene.activeSelf);
        Assert.Equal("12s", gm.lastSurviveTimeText.text);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("decline")]
    [InlineData("CLOSE_ABORTED")]
    public void DecliningOrClosingTheVideoEarlyGoesToTheResults(string how)
    {
        var gm = Round();
        gm.player.gainScore(40, false);
        Engine.Run(6);
        Die(gm);
        Assert.True(gm.getPreviousLevelPopup.activeSelf);

        // Declining closes the popup directly; the other row shows the video and has FyberHost
        // answer with the given result message.
        if (how == "decline") gm.CloseGetPreviousLevelPopup();
        else
        {
            FyberHost.NextResultMessage = how;
            gm.ShowIncentivizedAd();
        }
        // One second for the chosen path to reach the results.
        Engine.Run(1);

        Assert.False(gm.getPreviousLevelPopup.activeSelf);
        Assert.True(gm.deadScene.activeSelf);
        Assert.False(gm.player.gameObject.activeSelf);
        // The results show the death's 1000 points, not those of a revived round.
        Assert.Equal("1000", gm.lastPlayerScoreText.text);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(19.97f, false)]
    [InlineData(20f, true)]
    public void ReviveIsOfferedFromTheThresholdScore(float pickup, bool offered)
    {
        var gm = Round();
        // At 25 points a unit, 19.97 floors to 499 and 20 gives 500; the revive is offered from
        // 500 up.
        gm.player.gainScore(pickup, false);
        Engine.Run(6);
        Die(gm);

        Assert.Equal(offered ? "500" : "499", gm.lastPlayerScoreText.text);
        Assert.Equal(offered, gm.getPreviousLevelPopup.activeSelf);
        Assert.Equal(!offered, gm.deadScene.activeSelf);
    }

    [Theory]
    [InlineData(4f, false)]
    [InlineData(40f, true)]
    public void ClosingTheScreenshotScreenAfterADeathEndsOnTheResults(float pickup, bool reviveOffered)
    {
        var gm = Round();
        gm.player.gainScore(pickup, false);
        Engine.Run(6);
        // The screenshot screen is still open when the player dies, so it stays on top and holds
        // back both the results and the revive popup.
        gm.takeScreenshot();
        Engine.Run(0.5f);
        Die(gm);
        Assert.True(gm.screenShotPopUp.activeSelf);
        Assert.False(gm.deadScene.activeSelf);

        // Closing it goes on to what the death would have shown: the revive popup at 1000 points,
        // the results at 100.
        gm.closeScreenShotScreen();
        Engine.Run(1);
        Assert.Equal(reviveOffered, gm.getPreviousLevelPopup.activeSelf);
        if (reviveOffered)
        {
            Assert.Equal("1000", gm.reviveScoreText.text);
            gm.CloseGetPreviousLevelPopup();
            Engine.Run(2);
        }

        Assert.True(gm.deadScene.activeSelf);
        Assert.False(gm.screenShotPopUp.activeSelf);
        Assert.False(gm.getPreviousLevelPopup.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InterstitialIsRequestedWithBackOffFromLaunch()
    {
        // A launch of a single frame, so the request times are measured from close to zero.
        Launch.Game(seconds: 1 / 60f);
        // With no fill, each failed request is retried after a longer wait: at 5, 15 and 45 s,
        // gaps of 10 and then 30.
        FyberHost.Fill = false;
        var at = new List<float>();
        while (Time.time < 50)
        {
            int before = Requests(AdFormat.INTERSTITIAL);
            // 0.1 s steps put each request time within a tenth of a second, which rounding then
            // takes to whole seconds.
            Engine.Step(0.1f);
            if (Requests(AdFormat.INTERSTITIAL) > before) at.Add(Time.time);
        }

        Assert.Equal(new[] { 5, 15, 45 }, at.Select(t => (int)Math.Round(t)));
    }

    [Theory]
    [InlineData(61, 25.5f, true)]
    [InlineData(61, 19.5f, false)]
    [InlineData(30, 25.5f, false)]
    public void InterstitialAfterADeathNeedsTheWaitAndTheRoundLength(float secondsBeforeRound, float roundSeconds, bool shown)
    {
        var gm = Launch.Game();
        // Time spent before play counts toward the wait: 61 s with a 25.5 s round is enough, while
        // a 19.5 s round or a 30 s wait is not.
        Engine.Run(secondsBeforeRound, 0.1f);
        gm.ClickedPlayButton("");
        Die(gm, roundSeconds);

        Assert.Equal(shown ? 1 : 0, FyberHost.ShownCount(AdFormat.INTERSTITIAL));
        // A shown interstitial is used up; one that was not shown stays loaded.
        Assert.Equal(!shown, AdManager.Instance.IsInterstitialAdLoaded());
        Assert.True(gm.deadScene.activeSelf);
    }

    [Fact]
    public void ANewSessionRestartsTheAdSchedule()
    {
        Launch.Game();
        Engine.Run(61, 0.1f);
        // 61 s after launch, a 25 s round qualifies for an interstitial.
        Assert.True(AdManager.Instance.CanShowInterstitialAd(25));
        int requests = Requests(AdFormat.INTERSTITIAL);

        // Away for a minute of the real clock: the resume counts a new session.
        Launch.PauseFor(60);

        // After the pause the same check fails and the request schedule starts over, with the
        // first request 5 s after the resume, as after a launch.
        Assert.False(AdManager.Instance.CanShowInterstitialAd(25));
        Engine.Run(5.5f, 0.1f);
        Assert.Equal(requests + 1, Requests(AdFormat.INTERSTITIAL));
    }

    // A video loads at the round's start and waits out its 255 s: during the round a new one is
    // requested and ready for the revive at a death past 500 points; after the round it is removed.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ARewardedVideoThatExpiresIsReplacedInARoundAndRemovedAfterIt(bool inRound)
    {
        var gm = Round();
        // Six seconds into the round the first video has loaded.
        Engine.Run(6);
        Assert.True(AdManager.Instance.CanShowRewardedAd());
        // In the other row the round ends before the video runs out.
        if (!inRound) Die(gm);

        // 262 s in half-second steps carries the video past its lifetime.
        Engine.Run(262, 0.5f);

        // Only a round in progress asks for a replacement; after the round the count stays at one
        // and no video can be shown.
        Assert.Equal(inRound ? 2 : 1, Requests(AdFormat.REWARDED_VIDEO));
        Assert.Equal(inRound, AdManager.Instance.CanShowRewardedAd());
        if (inRound)
        {
            gm.player.gainScore(40, false);
            Die(gm);
            Assert.True(gm.getPreviousLevelPopup.activeSelf);
        }
    }

    [Theory]
    [InlineData(GameManager.OrientationType.PORTRAIT, true)]
    [InlineData(GameManager.OrientationType.LANDSCAPE, false)]
    public void BannerShowsInPortraitAfterItsWaitTime(GameManager.OrientationType orientation, bool banner)
    {
        Round(orientation: orientation);
        // The banner is not up 1.5 s after play but is by 2.5 s, in portrait only, and is shown
        // once.
        Engine.Run(1.5f);
        Assert.False(AdManager.Instance.IsShowingBanner);
        Engine.Run(1);

        Assert.Equal(banner, AdManager.Instance.IsShowingBanner);
        Assert.Equal(banner ? 1 : 0, FyberHost.ShownCount(AdFormat.BANNER));
    }
}
