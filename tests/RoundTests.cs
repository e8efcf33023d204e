/*
 * Plays single rounds frame by frame and checks combat, steering, dashes, bots, creatures and the
 * in-round leaderboard. The helpers build controlled encounters: Victim freezes a bot beside the
 * player, FaceRightInAClearing turns the player right and moves it to the grid point farthest from
 * everything else, Creature moves an unhurt creature into place, and Ready and SwingUntil step
 * frames until a condition holds or a frame cap runs out. Unlike EndTests, the bots keep their
 * Brain here, so tests that need a quiet arena despawn or freeze the bots they don't use.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    static GameManager Round()
    {
        var gm = Launch.Game();
        gm.ClickedPlayButton("");
        // One frame after play lets the round start take effect before a test moves anything.
        Engine.Step();
        return gm;
    }

    /// <summary>
    /// Live bots only: the player, bots sent back to the pool and dead bots are left out.
    /// </summary>
    static List<Ninja> Bots(GameManager gm) =>
        gm.ninjas.Where(n => n != gm.player && n.gameObject.activeSelf && !n.isDead).ToList();

    // A bot beside the player that stands still and can neither swing nor dash.
    static Ninja Victim(GameManager gm, Vector3 offset, float swordSize = 4, int score = 0)
    {
        // Victim switches off canSwingSword, so a second call picks a different bot; bots in
        // mid-dash are skipped so the new position holds.
        var bot = Bots(gm).First(b => b.canSwingSword && !b.isBlinking);
        bot.transform.position = gm.player.transform.position + offset;
        bot.movementSpeed = 0;
        // With speed, swinging and dashing off, the bot can neither get away nor hit back.
        bot.canSwingSword = bot.canBlink = false;
        bot.blinkCooldown = 0;
        bot.swordSize = swordSize;
        bot.score = score;
        return bot;
    }

    // The player faces right at a spot with nothing else within 9 units.
    static Vector3 FaceRightInAClearing(GameManager gm)
    {
        // One frame of stick to the right turns the player; the facing stays after the release, as
        // TheStickSteersThePlayer shows.
        gm.joyStick.Drag(new Vector2(1, 0));
        Engine.Step();
        gm.joyStick.Release();
        // Every other active bot, every active creature and every tree counts as an obstacle.
        var others = gm.ninjas.Where(n => n != gm.player && n.gameObject.activeSelf).Select(n => n.transform.position)
            .Concat(gm.greenPieces.Where(g => g.activeSelf).Select(g => g.transform.position))
            .Concat(Object.FindObjectsOfType<WalkingTree>().Select(t => t.transform.position)).ToList();
        // Candidates form a 13 by 13 grid from -36 to 36 in steps of 6; the point whose nearest
        // obstacle is farthest away wins.
        var spot = (from x in Enumerable.Range(-6, 13) from y in Enumerable.Range(-6, 13) select new Vector3(x * 6, y * 6, 0))
            .OrderByDescending(p => others.Min(o => Vector2.Distance(o, p))).First();
        // The test fails here rather than fight next to something unplanned.
        Assert.True(others.Min(o => Vector2.Distance(o, spot)) > 9);
        gm.player.transform.position = spot;
        // One frame after the move before the caller places anything around the spot.
        Engine.Step();
        return spot;
    }

    /// <summary>
    /// Pieces within one unit of a point, used to count what a kill has dropped.
    /// </summary>
    static int PiecesNear(Vector3 at) => Object.FindObjectsOfType<Piece>().Count(p => Vector2.Distance(p.transform.position, at) < 1);

    static void Ready(Ninja ninja)
    {
        // Waits out the swing cooldown, for 120 frames at most.
        for (int i = 0; i < 120 && !ninja.canSwingSword; i++) Engine.Step();
    }

    static void SwingUntil(Ninja ninja, System.Func<bool> done)
    {
        ninja.swingSword();
        // Steps until the condition holds or 40 frames pass; the caller asserts on the outcome
        // afterwards.
        for (int i = 0; i < 40 && !done(); i++) Engine.Step();
    }

    // An unhurt creature of the kind, moved to a spot.
    static T Creature<T>(GameManager gm, Vector3 at) where T : Component
    {
        // A big creature whose health bar is below full scale has already been hit, so it is
        // skipped.
        var creature = gm.greenPieces.Select(g => g.GetComponent<T>())
            .First(c => c != null && c.gameObject.activeSelf && !(c is BigGreenPiece big && big.healthSprite.localScale.x < 1));
        creature.transform.position = at;
        return creature;
    }

    [Fact]
    public void PlayStartsARoundAwayFromTheBots()
    {
        var gm = Launch.Game();
        // Cleared so that only the call made by play is left.
        Android.Calls.Clear();

        gm.ClickedPlayButton("");
        Engine.Step();

        // Play makes one platform call, whose first argument is "100".
        Assert.Equal("100", Android.Calls.Single().Args[0]);
        // With no name typed, the player gets the default name.
        Assert.Equal("我", gm.player.ninjaName);
        Assert.True(gm.inGameScene.activeSelf && !gm.mainScene.activeSelf);
        Assert.Equal("游戏结束!", gm.inGameScene.transform.Find("GameOverText/Text").GetComponent<Text>().text);
        Assert.Equal("时间：", gm.inGameScene.transform.Find("Scoreboard/Playerboard/TimeText").GetComponent<Text>().text);
        Assert.Equal(0, gm.playerScore + gm.playerKillCount);
        var at = gm.player.transform.position;
        Assert.Equal(27, Bots(gm).Count);
        // Round start keeps bots at least 15 units from the player and creatures at least 12.
        Assert.All(Bots(gm), b => Assert.True(Vector2.Distance(b.transform.position, at) >= 15));
        Assert.All(gm.greenPieces, g => Assert.True(Vector2.Distance(g.transform.position, at) >= 12));

        Engine.Run(0.5f);
        at = gm.player.transform.position;
        // A second press of play during a round leaves the player where it is.
        gm.ClickedPlayButton("");
        Engine.Step();
        Assert.Equal(at, gm.player.transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false, "", "我")]
    [InlineData(false, "忍者", "忍者")]
    [InlineData(true, "", "我")]
    [InlineData(true, "影子", "影子")]
    public void ThePlayerIsNamedFromTheVisibleField(bool fromResults, string typed, string name)
    {
        var gm = Launch.Game();
        // The visible scene decides which input field is read; the hidden field holds another
        // name, which must not be used.
        gm.deadScene.SetActive(fromResults);
        gm.mainSceneInputField.text = fromResults ? "别的" : typed;
        gm.deadSceneInputField.text = fromResults ? typed : "别的";

        // An empty field falls back to the default name, which is also saved in PlayerPrefs.
        gm.startGame();

        Assert.Equal(name, gm.player.ninjaName);
        Assert.Equal(name, PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void TheStickSteersThePlayer()
    {
        var gm = Round();

        // A stick of length 1 toward (0.6, 0.8) gives a velocity 6 times that, (3.6, 4.8).
        gm.joyStick.Drag(new Vector2(0.6f, 0.8f));
        Engine.Step();

        var body = gm.player.GetComponent<Rigidbody2D>();
        // The heading atan2(0.8, 0.6) is 53.13 degrees, and the body faces 90 degrees past it,
        // 143.13.
        var facing = Quaternion.Euler(0, 0, 143.13f);
        Assert.Equal(3.6f, body.velocity.x, 4);
        Assert.Equal(4.8f, body.velocity.y, 4);
        Assert.Equal(facing.z, gm.player.body.rotation.z, 3);
        Assert.Equal(facing.w, gm.player.body.rotation.w, 3);

        // Release stops the body but keeps the facing.
        gm.joyStick.Release();
        Engine.Step();
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(facing.z, gm.player.body.rotation.z, 3);
        Assert.Equal(facing.w, gm.player.body.rotation.w, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASwingCutsTwoBotsForAStreak()
    {
        var gm = Round();
        FaceRightInAClearing(gm);
        var first = Victim(gm, new Vector3(1.2f, 0, 0), score: 450);
        // Both victims stand on the same spot in front, so one swing reaches them both.
        var second = Victim(gm, new Vector3(1.2f, 0, 0));
        int before = PiecesNear(first.transform.position);

        SwingUntil(gm.player, () => first.isDead && second.isDead);

        // 2 * 50 for the first, 4 * 50 + 20 for the second; 3 pieces for a score of 450, 1 for 0.
        Assert.Equal(320, gm.player.score);
        Assert.Equal(4, PiecesNear(first.transform.position) - before);
        Assert.Equal(2, gm.playerKillCount);
        // The second child of the multi-kill banner carries the streak text.
        Assert.Equal("双杀 +40", gm.multiKill.transform.GetChild(1).GetComponent<Text>().text);
        // The first double kill is recorded in the save.
        Assert.True(SaveManager.Instance.state.hasTwoKill);
        // The second kill restarts the bonus text's rise, so one copy lifts it 0.04 a frame.
        var bonus = gm.player.bonusScoreText.transform;
        float y = bonus.localPosition.y;
        for (int i = 0; i < 5; i++) Engine.Step();
        Assert.Equal(y + 0.2f, bonus.localPosition.y, 3);
        // After 1.5 s more the sword size reads 2.2.
        Engine.Run(1.5f);
        Assert.Equal(2.2f, gm.player.swordSize, 3);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(new float[] { 4 }, 100)]
    [InlineData(new float[] { 4, 4 }, 320)]
    public void KillsInOneSwingAddUp(float[] sizes, int score)
    {
        var gm = Round();
        // Kills credited within one swing form a streak: one size-4 kill gives 100, and a second
        // adds 220.
        gm.player.swingSword();
        foreach (var size in sizes) gm.player.gainScore(size, true);
        // The player and the game each keep a score, and both take the gain.
        Assert.Equal(score, gm.player.score);
        Assert.Equal(score, gm.playerScore);
    }

    [Theory]
    [InlineData(1, 220)]
    [InlineData(3.5f, 200)]
    public void AStreakLastsTheMultiKillTimer(float gap, int score)
    {
        var gm = Round();
        gm.player.gainScore(4, true);
        // A second kill 1 s later still adds 120, 220 in all; after 3.5 s the streak has lapsed
        // and it adds a plain 100.
        Engine.Run(gap);
        gm.player.swingSword();
        gm.player.gainScore(4, true);
        Assert.Equal(score, gm.player.score);
    }

    [Theory]
    [InlineData(1200, 7)]
    [InlineData(1201, 8)]
    public void PiecesFollowTheVictimsScore(int score, int pieces)
    {
        var gm = Launch.Game();
        var bot = Bots(gm)[0];
        // The victim's score sets how many pieces it breaks into: 1200 gives 7, and one point more
        // gives 8.
        bot.score = score;
        int before = Object.FindObjectsOfType<Piece>().Length;
        bot.divideIntoPieces(new Vector3(1, 0, 0));
        Assert.Equal(pieces, Object.FindObjectsOfType<Piece>().Length - before);
    }

    [Fact]
    public void ASwingKillsCreaturesAndHitsTrees()
    {
        var gm = Round();
        var at = FaceRightInAClearing(gm);
        var little = Creature<LittleGreenPiece>(gm, at + new Vector3(1.2f, 0, 0));
        // Zero speeds keep it in the sword's path.
        little.idleSpeed = little.attackSpeed = 0;
        SwingUntil(gm.player, () => !little.GetComponent<BoxCollider2D>().enabled);
        // A little creature is worth 50 points and drops 2 pieces.
        Assert.Equal(50, gm.player.score);
        Assert.Equal(2, PiecesNear(little.transform.position));

        Ready(gm.player);
        var big = Creature<BigGreenPiece>(gm, at + new Vector3(1.2f, 0, 0));
        big.idleSpeed = big.attackSpeed = 0;
        // The first hit on a big creature halves its health bar and leaves its collider on.
        SwingUntil(gm.player, () => big.healthSprite.localScale.x == 0.5f);
        Assert.True(big.GetComponent<BoxCollider2D>().enabled);
        Ready(gm.player);
        // Put back in front of the player before the second swing.
        big.transform.position = at + new Vector3(1.2f, 0, 0);
        SwingUntil(gm.player, () => !big.GetComponent<BoxCollider2D>().enabled);
        // The second hit kills it, for another 50 points and 3 pieces.
        Assert.Equal(100, gm.player.score);
        Assert.Equal(3, PiecesNear(big.transform.position));

        Ready(gm.player);

        var tree = Object.FindObjectsOfType<WalkingTree>()[0];
        // The tree stands a little farther out, at 1.6 units.
        tree.transform.position = at + new Vector3(1.6f, 0, 0);
        int before = Object.FindObjectsOfType<Piece>().Length;
        SwingUntil(gm.player, () => Object.FindObjectsOfType<Piece>().Length > before);
        // A hit tree drops between 4 and 10 pieces.
        Assert.InRange(Object.FindObjectsOfType<Piece>().Length - before, 4, 10);
        // A tree already walking away from the hit needs about a second to turn round.
        Engine.Run(1);
        // A second later it walks right, away from the player, at speed 4.
        Assert.True(tree.GetComponent<Rigidbody2D>().velocity.x > 3);
        Assert.Equal(4, tree.GetComponent<Rigidbody2D>().velocity.magnitude, 2);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ADashStopsShortOfTheBorderAndCoolsDown()
    {
        var gm = Round();
        // Bots are removed so nothing cuts the dash short.
        foreach (var bot in Bots(gm)) PoolManager.Instance.Despawn(bot.gameObject);
        FaceRightInAClearing(gm);
        // x 44, two units short of where the dash is asserted to stop.
        gm.player.transform.position = new Vector3(44, 0, 0);

        gm.player.blink();
        Engine.Run(0.1f);
        // While the dash runs, objects appear under idleBlinkHeadsParent.
        Assert.True(gm.idleBlinkHeadsParent.childCount > 0);
        Engine.Run(0.4f);

        // The dash ends at x 46, not at its full length.
        Assert.Equal(46f, gm.player.transform.position.x, 3);
        // A dash straight after is refused by the cooldown: no movement, and half a second later
        // the cooldown image is about a third full.
        gm.player.blink();
        Engine.Run(0.5f);
        Assert.Equal(46f, gm.player.transform.position.x, 3);
        Assert.Equal(1 / 3f, gm.playerController.blinkCooldownImage.fillAmount, 1);
        // Some 3 s after the first dash, dashing is allowed again.
        Engine.Run(2.1f);
        Assert.True(gm.player.canBlink);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASwingAfterADashRunsItsWholeCourse()
    {
        var gm = Round();
        foreach (var bot in Bots(gm)) PoolManager.Instance.Despawn(bot.gameObject);
        FaceRightInAClearing(gm);
        gm.player.swingSword();
        Engine.Run(0.1f);
        // The dash begins a tenth of a second into a swing.
        gm.player.blink();
        // Waits up to 60 frames for the dash to end.
        for (int i = 0; i < 60 && gm.player.isBlinking; i++) Engine.Step();

        gm.player.swingSword();
        // 0.4 s into the next swing it is still swinging with its collider on, so the earlier dash
        // did not cut this swing short.
        Engine.Run(0.4f);
        Assert.True(gm.player.isSwingingSword && gm.player.swordCollider.enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EatenPiecesScoreAndLostPiecesGoBack()
    {
        var gm = Round();
        var at = FaceRightInAClearing(gm);
        // A piece spawned on the player is eaten within a frame: 1 point, and the sword grows by
        // 0.00125.
        var piece = PoolManager.Instance.Spawn("Piece", at, Quaternion.identity);
        Engine.Step();
        Assert.False(piece.activeSelf);
        Assert.Equal(1, gm.playerScore);
        Assert.Equal(2.00125f, gm.player.swordSize, 5);

        // A piece far outside the arena is stopped within a frame, then removed between 9.5 and
        // 10.1 s later.
        var lost = PoolManager.Instance.Spawn("Piece", new Vector3(46.5f, 200, 0), Quaternion.identity);
        lost.GetComponent<Rigidbody2D>().velocity = new Vector2(1, 0) * 5;
        Engine.Step();
        Assert.Equal(Vector2.zero, lost.GetComponent<Rigidbody2D>().velocity);
        Engine.Run(9.5f);
        Assert.True(lost.activeSelf);
        Engine.Run(0.6f);
        Assert.False(lost.activeSelf);
    }

    [Theory]
    [InlineData("player", Brain.AIState.Targetting)]
    [InlineData("creature", Brain.AIState.Defending)]
    [InlineData("tree", Brain.AIState.Farming)]
    public void BotsChooseTheirStateByDistance(string near, Brain.AIState state)
    {
        var gm = Round();
        var at = FaceRightInAClearing(gm);
        // Victim is used only to freeze the bot, which then goes 4.5 units above the spot.
        var bot = Victim(gm, Vector3.zero);
        bot.transform.position = at + new Vector3(0, 4.5f, 0);
        // In the other rows the player moves to the mirror point, so the creature or tree on the
        // spot is what lies near the bot.
        if (near != "player") gm.player.transform.position = new Vector3(-at.x, -at.y, 0);
        if (near == "creature") Creature<LittleGreenPiece>(gm, at);
        if (near == "tree") Object.FindObjectsOfType<WalkingTree>()[0].transform.position = at;

        var seen = new HashSet<Brain.AIState>();
        // States are gathered over 20 frames, since the bot need not decide on the first one.
        for (int i = 0; i < 20; i++, Engine.Step()) seen.Add(bot.GetComponent<Brain>().state);

        Assert.Contains(state, seen);
    }

    [Fact]
    public void BotsActOnTheirOwnAndComeBackAfterDeath()
    {
        var gm = Launch.Game();
        var seen = new HashSet<string>();
        // 600 frames with no round: the bots must both dash and swing on their own.
        for (int i = 0; i < 600; i++, Engine.Step())
            foreach (var bot in Bots(gm))
            {
                if (bot.isBlinking) seen.Add("blink");
                if (bot.isSwingingSword) seen.Add("swing");
            }
        Assert.Equal(new[] { "blink", "swing" }, seen.OrderBy(s => s));
        // Trees stay within x -46 to 46.
        Assert.All(Object.FindObjectsOfType<WalkingTree>(), t => Assert.InRange(t.transform.position.x, -46, 46));

        var edge = Bots(gm)[0];
        // A bot put past the border at 47 is back inside 46 within half a second.
        edge.transform.position = new Vector3(47, 0, 0);
        Engine.Run(0.5f);
        Assert.True(edge.transform.position.x < 46);

        gm.ClickedPlayButton("");
        Engine.Step();
        var dead = Victim(gm, new Vector3(3, 0, 0), score: 900);
        // A bot worth 900 is killed in front of the player.
        dead.die(gm.player.transform.position);
        Engine.Run(1);
        Assert.True(dead.gameObject.activeSelf && !dead.isDead);
        var gap = dead.transform.position - gm.player.transform.position;
        // Within a second it is back and alive, at least 15 units from the player on one axis or
        // more.
        Assert.True(Mathf.Abs(gap.x) >= 15 || Mathf.Abs(gap.y) >= 15);
        // Bots killed by other bots meanwhile are still in play while they fade.
        Assert.Equal(27, gm.ninjas.Count(n => n != gm.player && n.gameObject.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    // A bot alone at the border, heading out when it crosses, with a fresh decision timer.
    [Fact]
    public void ABotPastTheBorderKeepsHeadingInside()
    {
        var gm = Launch.Game();
        var bot = Bots(gm).First(b => !b.isSwingingSword && !b.isBlinking);
        // Swinging and dashing are off, so only its steering moves it.
        bot.canSwingSword = bot.canBlink = false;
        // Every other bot and creature is removed and the trees are sent to the far side, leaving
        // nothing to draw the bot.
        foreach (var other in Bots(gm).Where(b => b != bot)) PoolManager.Instance.Despawn(other.gameObject);
        foreach (var creature in gm.greenPieces) PoolManager.Instance.Despawn(creature);
        foreach (var tree in Object.FindObjectsOfType<WalkingTree>()) tree.transform.position = new Vector3(-40, 0, 0);
        var brain = bot.GetComponent<Brain>();
        brain.enabled = false;
        brain.enabled = true;
        bot.transform.position = new Vector3(47, 0, 0);
        // The heading points up and right, farther out of the arena.
        brain.newDirection = new Vector2(0.6f, 0.8f);

        Engine.Run(1);

        // Within a second it is more than 4 units back inside.
        Assert.True(bot.transform.position.x < 43);
    }

    [Fact]
    public void AnIdleBlobPicksANewHeadingWithinTheDecisionTime()
    {
        var gm = Launch.Game();
        // No bots are left to disturb the creature.
        foreach (var bot in Bots(gm)) PoolManager.Instance.Despawn(bot.gameObject);
        var blob = Creature<BigGreenPiece>(gm, Vector3.zero);
        PoolManager.Instance.Despawn(blob.gameObject);
        // The creature goes back to the pool and one is spawned at the origin.
        PoolManager.Instance.Spawn("BigGreenPiece", Vector3.zero, Quaternion.identity).transform.position = Vector3.zero;
        var body = blob.GetComponent<Rigidbody2D>();
        // Half a second for it to take a first heading.
        Engine.Run(0.5f);
        var heading = body.velocity.normalized;

        // Headings last 0.5 to 2.5 s, counted in decisions 0.2 s apart.
        int frames = 0;
        // Counts frames until the heading shifts by 0.01 or more, with a cap of 190.
        while (frames < 190 && Vector2.Distance(body.velocity.normalized, heading) < 0.01f) { Engine.Step(); frames++; }
        Assert.InRange(frames, 20, 189);
    }

    [Fact]
    public void CreaturesChaseSlowAndVanish()
    {
        var gm = Round();
        var at = FaceRightInAClearing(gm);
        // Six units to the right of the player.
        var little = Creature<LittleGreenPiece>(gm, at + new Vector3(6, 0, 0));
        Engine.Run(0.5f);
        // Within half a second it attacks and moves left, toward the player.
        Assert.Equal(LittleGreenPiece.AIState.Attacking, little.state);
        Assert.True(little.GetComponent<Rigidbody2D>().velocity.x < 0);

        // Contact halves the player's speed to 3 and scores nothing.
        little.transform.position = gm.player.transform.position;
        Engine.Step();
        Assert.Equal(3, gm.player.movementSpeed);
        Assert.Equal(0, gm.player.score);
        Engine.Run(1);
        Assert.True(little.gameObject.activeSelf);
        // A second after contact the creature is still active but at least 15 units away; two
        // seconds later the speed is back to 6.
        Assert.True(Vector2.Distance(little.transform.position, gm.player.transform.position) >= 15);
        Engine.Run(2);
        Assert.Equal(6, gm.player.movementSpeed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheLeaderboardShowsTheTopThreeAndThePlayer()
    {
        var gm = Round();
        var bots = Bots(gm);
        // A 16-letter name, to check how long names are cut.
        bots[0].SetName("ABCDEFGHIJKLMNOP");
        // The top three bots are set at 90000, 80000 and 70000.
        for (int i = 0; i < 3; i++) bots[i].score = 90000 - i * 10000;
        gm.player.score = gm.playerScore = 10;
        gm.playerKillCount = 3;

        Engine.Step();

        // A name longer than 12 letters is cut to 12 with a dot after it.
        Assert.Equal("1. ABCDEFGHIJKL.", gm.leaderboardNames[0].text);
        Assert.Equal(bots[0].score.ToString(), gm.leaderboardScores[0].text);
        Assert.Equal("3. " + bots[2].ninjaName, gm.leaderboardNames[2].text);
        // The fourth row shows the player with its rank, one more than the number of ninjas
        // scoring above it.
        int rank = 1 + gm.ninjas.Count(n => n.score > 10);
        Assert.Equal(rank + ". 我", gm.leaderboardNames[3].text);
        Assert.Equal("10", gm.leaderboardScores[3].text);
        // Child 0 of the player's row is switched on to mark it.
        Assert.True(gm.leaderBoard.GetChild(3).GetChild(0).gameObject.activeSelf);
        // Only the leading bot shows the first-rank cursor.
        Assert.Equal(new[] { bots[0] }, gm.ninjas.Where(n => n.firstRankCursor.activeSelf));
        Assert.Equal("3", gm.playerboardKillText.text);

        // At 85000 the player ranks second, between 90000 and 80000; its row moves up, and the
        // fourth row passes to the bot now in fourth place.
        gm.player.score = gm.playerScore = 85000;
        Engine.Step();
        Assert.Equal("2. 我", gm.leaderboardNames[1].text);
        Assert.True(gm.leaderBoard.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.StartsWith("4. ", gm.leaderboardNames[3].text);
        Assert.Empty(Engine.Errors);
    }
}
