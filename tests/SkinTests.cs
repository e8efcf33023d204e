/*
 * Checks the skin cards, equipping, colour choice and unlocks through GameManager, SkinController
 * and the saved SaveState. The launch's seconds value decides what has happened before a test
 * acts: at 0.5 the social skins are still locked, and by 2 they have been unlocked, which happens
 * one second after launch. Save always reads the current SaveManager's state, so it follows
 * relaunches. Card and Locked look skins up by name in the card list and in the saved status list.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SkinTests
{
    static SaveState Save => SaveManager.Instance.state;

    static SkinController Card(GameManager gm, string name) => gm.skinsList.Find(c => c.skinName == name);

    static bool Locked(string name) => Save.skinsStatus.Find(s => s.name == name).isLocked;

    /// <summary>
    /// Collects the first argument of each u3dToJava_msg call made to the Android side.
    /// </summary>
    static string[] AndroidMessages() => Android.Calls.Where(c => c.Method == "u3dToJava_msg").Select(c => (string)c.Args[0]).ToArray();

    [Fact]
    public void LockedCardsShowTheirGoalOrSocialButton()
    {
        var gm = Launch.Game(seconds: 0.5f);
        // 250 kills toward zomb's 1000-kill goal show as progress text on its locked card.
        SaveManager.Instance.AddTotalKillCount(250);

        gm.getSkinsScene();
        Engine.Step();

        var zomb = Card(gm, "zomb");
        Assert.True(zomb.lockedPanel.activeSelf && zomb.progressPanel.activeSelf);
        Assert.False(zomb.bodyImage.activeSelf || zomb.equipButton.activeSelf || zomb.doActionButton.activeSelf);
        Assert.Equal("250 / 1000", zomb.progressText.text);
        var bud = Card(gm, "bud");
        Assert.False(bud.progressText.gameObject.activeSelf);
        var curl = Card(gm, "curl");
        // curl's action is a Facebook button and spike's is a Twitter button, while the goal card
        // bud shows no count.
        Assert.True(curl.doActionButton.activeSelf && curl.facebookButton.activeSelf);
        Assert.False(curl.twitterButton.activeSelf || curl.progressPanel.activeSelf);
        var spike = Card(gm, "spike");
        Assert.True(spike.twitterButton.activeSelf);
        Assert.False(spike.facebookButton.activeSelf);
        // Seven skins are locked at this point, and the default skin jazz has no saved status
        // entry.
        Assert.Equal(7, Save.skinsStatus.Count(s => s.isLocked));
        Assert.DoesNotContain(Save.skinsStatus, s => s.name == "jazz");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EquippedAndUnlockedCardsShowTheirViews()
    {
        var gm = Launch.Game(seconds: 2);
        Card(gm, "jazz").equipSkin();

        gm.getSkinsScene();
        Engine.Step();

        var jazz = Card(gm, "jazz");
        // The equipped card plays walk at scale 1.1 and shows the colour panel; an unlocked card
        // idles at scale 1 with its equip button.
        Assert.True(jazz.equippedArea.activeSelf && jazz.chooseColorPanel.activeSelf && jazz.bodyImage.activeSelf);
        Assert.False(jazz.equipButton.activeSelf || jazz.lockedPanel.activeSelf);
        Assert.Equal("walk", jazz.bodyAnimation.AnimationState.GetCurrent(0).AnimationName);
        Assert.Equal(1.1f, jazz.transform.localScale.x, 3);
        var amon = Card(gm, "amon");
        Assert.True(amon.equipButton.activeSelf && amon.bodyImage.activeSelf);
        Assert.False(amon.equippedArea.activeSelf || amon.lockedPanel.activeSelf);
        Assert.Equal("idle", amon.bodyAnimation.AnimationState.GetCurrent(0).AnimationName);
        Assert.Equal(1f, amon.transform.localScale.x);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EquipSavesTheSkinAndThePlayerWearsItNextRound()
    {
        var gm = Launch.Game(seconds: 2);
        gm.getSkinsScene();
        Engine.Step();
        Android.Calls.Clear();

        var spike = Card(gm, "spike");
        // Equipping on the skins screen saves the name, sends one Android message and moves the
        // equipped area to this card in both card lists.
        spike.equipSkin();

        Assert.Equal("spike", Save.equippedSkinName);
        Assert.Equal(new[] { "101" }, AndroidMessages());
        Assert.True(spike.equippedArea.activeSelf);
        Assert.All(gm.skinsList.Concat(gm.skinsList2).Where(c => c.skinName != "spike"), c => Assert.False(c.equippedArea.activeSelf));
        Assert.True(Card(gm, "amon").equipButton.activeSelf && gm.skinsList2[3].equipButton.activeSelf);

        gm.closeSkinsScene();
        gm.ClickedPlayButton("");
        Engine.Step();
        Assert.Equal("spike", Save.equippedSkinName);
        // The next round dresses the player from the card: its sword and colour, with no separate
        // hand.
        Assert.Same(spike.swordSprite, gm.player.swordSprite.sprite);
        Assert.Equal(spike.skinColor, gm.player.ninjaColor);
        Assert.False(gm.player.handSprite.gameObject.activeSelf);

        // A blink shows a head shadow whose sprite is named after the skin.
        gm.player.blink();
        Engine.Run(0.1f);
        var shadow = gm.player.headShadowList.First(h => h.gameObject.activeSelf);
        Assert.Equal("spike", shadow.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EquipOutsideTheSkinsScreenSendsNoMessage()
    {
        var gm = Launch.Game(seconds: 2);
        Android.Calls.Clear();

        // curl is unlocked by now, so equipping works, but off the skins screen no message goes
        // out.
        Card(gm, "curl").equipSkin();

        Assert.Equal("curl", Save.equippedSkinName);
        Assert.Empty(AndroidMessages());
    }

    [Fact]
    public void DefaultSkinIsTintedBySavedColour()
    {
        var gm = Launch.Game(seconds: 2);
        Card(gm, "jazz").equipSkin();
        // Only the default skin takes the saved colour index and shows the hand sprite.
        SaveManager.Instance.SetDefaultSkinColor(2);

        gm.ClickedPlayButton("");
        Engine.Step();

        Assert.Equal("jazz", Save.equippedSkinName);
        Assert.Equal(gm.colorList[2], gm.player.ninjaColor);
        Assert.True(gm.player.handSprite.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GoalsReachedInARoundAreShownOneByOneOnTheUnlockScreen()
    {
        var gm = Launch.Game(seconds: 2);
        // 1000 kills and the five-kill flag meet two goals, and the end of the round queues both
        // unlocks.
        SaveManager.Instance.AddTotalKillCount(1000);
        SaveManager.Instance.SetFiveKill(true);
        gm.ClickedPlayButton("");
        Engine.Run(1);

        gm.player.die(gm.player.transform.position + new Vector3(1, 0, 0));
        Engine.Run(5);

        // Each unlock screen marks its skin unlocked and equips it, with zomb shown first.
        Assert.True(gm.skinUnlockedScreen.activeSelf);
        Assert.Equal(new[] { "zomb" }, gm.unlockedScreenSkins.Where(s => s.skin.activeSelf).Select(s => s.skinName));
        Assert.Equal("zomb", Save.equippedSkinName);
        Assert.False(Locked("zomb"));
        Assert.True(Locked("bud"));

        // Closing shows the next queued unlock on the second set of screen skins, and closing the
        // last one hides both screens.
        gm.closeSkinUnlockedScreen();
        Engine.Step();
        Assert.True(gm.skinUnlockedScreen.activeSelf);
        Assert.Equal(new[] { "bud" }, gm.unlockedScreenSkins2.Where(s => s.skin.activeSelf).Select(s => s.skinName));
        Assert.Equal("bud", Save.equippedSkinName);
        Assert.False(Locked("bud"));

        gm.closeSkinUnlockedScreen();
        Assert.False(gm.skinUnlockedScreen.activeSelf || gm.skinUnlockedScreen2.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LaunchUnlocksTheSocialSkinsAfterASecond()
    {
        var gm = Launch.Game(seconds: 0.5f);
        // At half a second the social skins are still locked; one more second unlocks every one,
        // equips amon and shows only the Facebook like button.
        Assert.True(Card(gm, "curl").isLocked && Card(gm, "amon").isLocked);

        Engine.Run(1);

        Assert.All(gm.skinsList.Concat(gm.skinsList2).Where(c => c.isLikeFacebookSkin || c.isFollowTwitterSkin || c.isYoutubeSkin), c => Assert.False(c.isLocked));
        Assert.Equal("amon", Save.equippedSkinName);
        Assert.True(gm.facebookLikeButton.activeSelf);
        Assert.False(gm.twitterLikeButton.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ChoicesAndGoalUnlocksOutliveARelaunch()
    {
        // Relaunching on the same folder keeps the goal unlock and the later equip. A second
        // qualifying round then shows no unlock screen, because zomb is already unlocked.
        string folder = Launch.NewSaveFolder();
        var gm = Launch.Game(folder, seconds: 2);
        SaveManager.Instance.AddTotalKillCount(1000);
        gm.ClickedPlayButton("");
        Engine.Run(1);
        gm.player.die(gm.player.transform.position + new Vector3(1, 0, 0));
        Engine.Run(5);
        Assert.True(gm.skinUnlockedScreen.activeSelf);
        gm.closeSkinUnlockedScreen();
        Card(gm, "spike").equipSkin();

        gm = Launch.Game(folder, seconds: 2);
        Assert.Equal("spike", Save.equippedSkinName);
        Assert.False(Card(gm, "zomb").isLocked || Card(gm, "amon").isLocked);
        gm.ClickedPlayButton("");
        Engine.Run(1);
        gm.player.die(gm.player.transform.position + new Vector3(1, 0, 0));
        Engine.Run(5);

        Assert.False(gm.skinUnlockedScreen.activeSelf || gm.skinUnlockedScreen2.activeSelf);
        Assert.Equal("spike", Save.equippedSkinName);
        Assert.False(Locked("zomb"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SocialActionOnACardUnlocksItsSkin()
    {
        var gm = Launch.Game(seconds: 0.5f);
        gm.getSkinsScene();
        Engine.Step();

        // The action swaps the like button for the follow button; 1.5 seconds later curl is
        // unlocked and equipped, and its action button is gone.
        Card(gm, "curl").doSkinAction();
        Assert.False(gm.facebookLikeButton.activeSelf);
        Assert.True(gm.twitterLikeButton.activeSelf);
        Engine.Run(1.5f);

        Assert.False(Locked("curl"));
        Assert.Equal("curl", Save.equippedSkinName);
        Assert.True(Card(gm, "curl").equippedArea.activeSelf);
        Assert.False(Card(gm, "curl").doActionButton.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("spike", "doSkinAction", "spike")]
    [InlineData("curl", "doSkinActionWeb", "amon")]
    public void EachActionUnlocksOnlyItsKind(string card, string action, string equipped)
    {
        var gm = Launch.Game(seconds: 0.5f);
        // The action is invoked by name: doSkinAction on spike ends with spike equipped, while
        // doSkinActionWeb on curl ends with amon equipped.
        typeof(SkinController).GetMethod(action).Invoke(Card(gm, card), null);

        Engine.Run(1.5f);

        Assert.Equal(equipped, Save.equippedSkinName);
    }

    [Fact]
    public void ActionOnAnUnlockedSkinUnlocksNothing()
    {
        var gm = Launch.Game(seconds: 2);
        Card(gm, "jazz").equipSkin();

        // The social skins are already unlocked by two seconds, so following unlocks nothing new
        // and jazz stays equipped.
        gm.followTwitter();
        Engine.Run(1.5f);

        Assert.Equal("jazz", Save.equippedSkinName);
    }

    [Theory]
    [InlineData(0, false, 4)]
    [InlineData(4, true, 0)]
    [InlineData(2, true, 3)]
    public void ColourPickerStepsWithWrapAroundAndSaves(int start, bool next, int expected)
    {
        var gm = Launch.Game(seconds: 2);
        SaveManager.Instance.SetDefaultSkinColor(start);
        Card(gm, "jazz").equipSkin();
        gm.getSkinsScene();
        Engine.Step();
        var picker = Card(gm, "jazz").chooseColorPanel.GetComponent<ColorSelector>();

        // Indices wrap between 0 and 4: back from 0 gives 4, forward from 4 gives 0 and forward
        // from 2 gives 3. The choice is saved and tints the hand.
        if (next) picker.getNextColor(); else picker.getPrevColor();

        Assert.Equal(expected, Save.defaultSkinColorId);
        Assert.Equal(gm.colorList[expected], picker.handColor.color);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SkinsScreenOpensAtItsStartAndClosingRaisesTheEquippedButton()
    {
        var gm = Launch.Game(seconds: 2);
        // The slider is moved away first so that opening can be seen to reset it to zero.
        gm.skinsSlider.localPosition = new Vector3(-600, 0, 0);

        gm.getSkinsScene();

        Assert.True(gm.skinsScene.activeSelf);
        Assert.False(gm.deadScene.activeSelf);
        Assert.Equal(Vector3.zero, gm.skinsSlider.localPosition);
        // The drag threshold is 50 while the skins screen is open and goes back to 15 after it
        // closes.
        Assert.Equal(50, gm.eventSystem.pixelDragThreshold);

        // hanzo is unlocked by hand here so it can be equipped.
        Card(gm, "hanzo").isLocked = false;
        Card(gm, "hanzo").equipSkin();
        gm.closeSkinsScene();
        Engine.Run(0.5f);

        Assert.False(gm.skinsScene.activeSelf);
        Assert.True(gm.deadScene.activeSelf);
        Assert.Equal(15, gm.eventSystem.pixelDragThreshold);
        // Each skin button sits at y -70 except the equipped skin's, which is raised to 70;
        // hanzo's button is entry 7 and shows its selected image.
        var buttons = gm.ListOfSkinButtons.Select(b => b.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
        Assert.Equal(new[] { -70f, -70, -70, -70, -70, -70, -70, 70 }, buttons);
        Assert.Same(Card(gm, "hanzo").skinSelectedImage, gm.ListOfSkinButtons[7].GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Equal("hanzo", Save.equippedSkinName);
        Assert.Empty(Engine.Errors);

        gm.getSkinsScene();
        Card(gm, "jazz").equipSkin();
        gm.closeSkinsScene();
        Engine.Run(0.5f);
        buttons = gm.ListOfSkinButtons.Select(b => b.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
        // Equipping jazz raises entry 0 and returns hanzo's button to its original image.
        Assert.Equal(new[] { 70f, -70, -70, -70, -70, -70, -70, -70 }, buttons);
        Assert.Same(Card(gm, "hanzo").skinOriginalImage, gm.ListOfSkinButtons[7].GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.Same(Card(gm, "jazz").skinSelectedImage, gm.ListOfSkinButtons[0].GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void PortraitSkinsScreenUsesThePortraitCanvas()
    {
        var gm = Launch.Game(seconds: 2);
        // In portrait the skins screen opens on the portrait canvas and leaves the portrait
        // results screen hidden.
        gm.orientationType = GameManager.OrientationType.PORTRAIT;

        gm.getSkinsScene();

        Assert.True(gm.skinsScene2.activeSelf);
        Assert.False(gm.skinsScene.activeSelf);
        Assert.False(gm.deadScene2.activeSelf);
    }
}
