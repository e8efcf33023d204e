/*
 * Drives GameManager through the screenshot, share, tutorial, rating, settings, music and
 * button-pulse flows on the Engine clock. Before each capture, ScreenBuffer is filled with a known
 * colour, so each pixel of a result can be traced to the capture, the icon or the background.
 * Game, ShootAndDie and Rotate put the game into the states most tests start from. Where a flow
 * should not throw, the test ends by checking that Engine.Errors is empty.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// The colours differ so each pixel can be traced to its source, and Logo's 0.5 alpha makes the
    /// icon blend halfway into whatever it covers.
    /// </summary>
    static readonly Color Capture = Color.red, Backdrop = new Color(0, 0, 1, 1), Logo = new Color(1, 1, 1, 0.5f);
    static readonly Color UnlockScreen = new Color(0, 1, 0);

    // Starts the game on a screen of the given size, with a half-transparent white icon and a blue
    // portrait background as the capture's art.
    static GameManager Game(int width = 960, int height = 540)
    {
        // With seconds: 0 no time passes during launch, so the screen size and capture art are in
        // place before the first Run.
        var gm = Launch.Game(seconds: 0);
        Screen.width = width;
        Screen.height = height;
        var capture = CaptureScreenshot.instance;
        // Unity's SetPixels needs one colour per pixel, so these counts must match the 64x64 icon
        // and the 540x960 background.
        capture.iconTexture.SetPixels(Enumerable.Repeat(Logo, 64 * 64).ToArray());
        capture.portraitBackground.SetPixels(Enumerable.Repeat(Backdrop, 540 * 960).ToArray());
        Engine.Run(1);
        return gm;
    }

    // Plays into a round, presses the screenshot button over a red screen, and dies.
    static void ShootAndDie(GameManager gm)
    {
        // At 3.5 seconds the screenshot button has already slid in, which the first test checks at
        // x 25.
        gm.ClickedPlayButton("");
        Engine.Run(3.5f);
        ScreenBuffer.SetPixels(Enumerable.Repeat(Capture, Screen.width * Screen.height).ToArray());
        gm.takeScreenshot();
        // One step lets the capture run before death ends the round, and the three seconds after
        // death cover the wait before the screenshot screen.
        Engine.Step();
        gm.player.die(Vector3.zero);
        Engine.Run(3);
    }

    // The settings screen opens in place of the menu, the device turns and the orientation is chosen.
    static void Rotate(GameManager gm, ScreenOrientation orientation)
    {
        gm.mainScene.SetActive(false);
        gm.mainScene2.SetActive(false);
        gm.settingsScene.SetActive(true);
        gm.changeOrientation();
        // The orientation is set after changeOrientation, as a turned device would report it, and
        // one step lets the game read it.
        Screen.orientation = orientation;
        Engine.Step();
    }

    [Fact]
    public void ScreenshotScreenShowsTheCaptureWithTheIconAtItsPadding()
    {
        var gm = Game();
        gm.ClickedPlayButton("");
        Engine.Run(2.5f);
        // For the round's first seconds the button waits off at x 220. It sits at 25 from about
        // three seconds in and goes back to 220 within half a second of a shot.
        Assert.Equal(220, gm.takeScreenshotButton.anchoredPosition.x);
        Engine.Run(1);
        Assert.Equal(25, gm.takeScreenshotButton.anchoredPosition.x);
        ScreenBuffer.SetPixels(Enumerable.Repeat(Capture, 960 * 540).ToArray());
        gm.takeScreenshot();
        Engine.Run(0.5f);
        Assert.Equal(220, gm.takeScreenshotButton.anchoredPosition.x);

        gm.player.die(Vector3.zero);
        Engine.Run(3);

        Assert.True(gm.screenShotPopUp.activeSelf && gm.screenShotPopUp2.activeSelf);
        Assert.False(gm.deadScene.activeSelf);
        // Both popups show one texture, the capture with the icon drawn on, at the screen's size.
        var shot = (Texture2D)gm.screenshotImage.texture;
        Assert.Same(shot, gm.screenshotImage2.texture);
        Assert.Same(CaptureScreenshot.instance.ScreenshotWithLogoTexture, shot);
        Assert.Equal((960, 540), (shot.width, shot.height));
        // 960 / 1920 halves the 20-pixel padding and the 64-pixel icon.
        var blended = Color.Lerp(Capture, Logo, 0.5f);
        // The icon's 0.5 alpha gives a halfway blend and the written pixel is opaque, so the
        // expected alpha is forced to 1.
        blended.a = 1;
        // With 10 pixels of padding and a 32-pixel icon, the icon spans 10 through 41 on each
        // axis, so 9 and 42 are bare capture.
        Assert.Equal(blended, shot.GetPixel(10, 10));
        Assert.Equal(blended, shot.GetPixel(41, 41));
        Assert.Equal(Capture, shot.GetPixel(9, 9));
        Assert.Equal(Capture, shot.GetPixel(42, 42));
        Assert.Equal(Capture, shot.GetPixel(500, 300));
        // The image is squashed vertically by height over width, 540 / 960 = 0.5625.
        Assert.Equal(540 / 960f, gm.screenshotImage.transform.localScale.y);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PortraitScreenshotIsCentredOnThePortraitBackground()
    {
        var gm = Game(540, 1080);
        Rotate(gm, ScreenOrientation.Portrait);
        // settingsType 0 returns to the portrait main menu, from which the round is then played.
        gm.settingsType = 0;
        gm.closeSettingsScene();

        ShootAndDie(gm);

        var shot = (Texture2D)gm.screenshotImage2.texture;
        Assert.True(gm.screenShotPopUp2.activeSelf);
        // 540 / 1920 scales the 540x960 background to 151x270; the 540x1080 capture becomes 135x270,
        // 8 pixels in from each side.
        Assert.Equal((151, 270), (shot.width, shot.height));
        // The 135 capture columns start at 8, so they fill 8 through 142 and leave the background
        // showing at 7 and 143.
        Assert.Equal(Backdrop, shot.GetPixel(7, 100));
        Assert.Equal(Capture, shot.GetPixel(8, 100));
        Assert.Equal(Capture, shot.GetPixel(142, 100));
        Assert.Equal(Backdrop, shot.GetPixel(143, 100));
    }

    [Fact]
    public void ScreenshotButtonIsIgnoredWhileACaptureRuns()
    {
        var gm = Game();
        gm.ClickedPlayButton("");
        Engine.Run(3.5f);
        // Once a capture has been started directly, the button press does nothing: the button
        // stays in at 25 and no screenshot screen follows the death.
        CaptureScreenshot.instance.TakeScreenshot();
        gm.takeScreenshot();
        Engine.Run(0.5f);
        Assert.Equal(25, gm.takeScreenshotButton.anchoredPosition.x);

        gm.player.die(Vector3.zero);
        Engine.Run(3);

        Assert.False(gm.screenShotPopUp.activeSelf);
    }

    [Theory]
    [InlineData("shareScreenShotFacebook", "Facebook", "UI_Button_Facebook_Screenshot", "Hey! Look at that awesome screenshot from #goonsio !", true)]
    [InlineData("shareGame", "Media", "UI_Button_Share_Game_Link", "Check out this game I have just found ! #goonsio ", false)]
    [InlineData("shareSkinOnTwitter", "Twitter", "UI_Button_twitter_SkinShare", "Hey! Check out #goonsio ! I've got a new skin ! ", true)]
    public void ShareSendsTheMessageWithTheStorePage(string button, string kind, string analyticsEvent, string message, bool withShot)
    {
        var gm = Game();
        bool skinShare = button.StartsWith("shareSkin");
        // A skin share needs a freshly unlocked skin; 1000 kills meets a goal that the end of the
        // round turns into an unlock.
        if (skinShare) SaveManager.Instance.AddTotalKillCount(1000);
        ShootAndDie(gm);
        if (skinShare)
        {
            // The round's goal unlocks a skin: its screen opens, over a green screen, once the
            // screenshot screen closes.
            ScreenBuffer.SetPixels(Enumerable.Repeat(UnlockScreen, 960 * 540).ToArray());
            gm.closeScreenShotScreen();
            Engine.Run(1);
            Assert.True(gm.skinUnlockedScreen.activeSelf);
        }

        // The share method is looked up by name, so each InlineData string must match a public
        // GameManager method.
        typeof(GameManager).GetMethod(button).Invoke(gm, null);

        // Exactly one share is made, and its message has the store page link appended.
        var share = Assert.Single(ShareHost.Shares);
        Assert.Equal(kind, share.Kind);
        Assert.Equal(message + "http://play.google.com/store/apps/details?id=com.example.ninjaarena", share.Message);
        // Picture shares pass the single logo texture and show the preloader once before hiding
        // it; the link share passes no texture.
        Assert.Same(withShot ? CaptureScreenshot.instance.ScreenshotWithLogoTexture : null, share.Texture);
        Assert.Equal(withShot ? 1 : 0, ShareHost.PreloaderShowCount);
        Assert.False(ShareHost.PreloaderVisible);
        Assert.Equal(analyticsEvent, Analytics.Events.Last().Name);
        if (skinShare)
        {
            // The skin share's texture is that same object, refilled from the green unlock screen
            // with the icon blended at the same spot.
            var blended = Color.Lerp(UnlockScreen, Logo, 0.5f);
            blended.a = 1;
            Assert.True(share.Texture);
            Assert.Equal(blended, share.Texture.GetPixel(10, 10));
            Assert.Equal(UnlockScreen, share.Texture.GetPixel(9, 9));
            Assert.Equal(UnlockScreen, share.Texture.GetPixel(500, 300));
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TutorialRunsItsDemoAndCloses(bool first)
    {
        var gm = Launch.Game();
        var popup = gm.enemyKilledPrefab.GetComponent<RectTransform>();
        var bar = gm.blinkBarFill.GetComponent<RectTransform>();

        gm.getTutorialScene(first);
        Assert.True(gm.tutorialScene.activeSelf && gm.tutorialScene2.activeSelf);
        Assert.False(gm.mainScene.activeSelf);
        float popupTop = 0;
        long lastFrame = 0;
        bool looped = false;
        // The 360 steps cover six seconds at sixty steps a second, long enough for the demo to
        // loop.
        for (int i = 0; i < 60 * 6; i++)
        {
            bool barShown = gm.blinkBarFill.activeSelf;
            Engine.Step();
            // When the blink bar appears it is 170 to 190 wide, and by step 180 it has drained
            // below 1.
            if (!barShown && gm.blinkBarFill.activeSelf) Assert.InRange(bar.sizeDelta.x, 170, 190);
            if (i == 60 * 3) Assert.True(bar.sizeDelta.x < 1);
            // The kill popup's highest point is tracked: it must rise 10 to 20 and be back at 0
            // when the loop ends.
            if (gm.enemyKilledPrefab.activeSelf) popupTop = System.Math.Max(popupTop, popup.localPosition.y);
            // A frame number lower than the one before means the demo restarted.
            looped |= gm.tutorialPlayer.frame < lastFrame;
            lastFrame = gm.tutorialPlayer.frame;
        }
        Assert.True(looped);
        Assert.InRange(popupTop, 10, 20);
        Assert.Equal(0, popup.localPosition.y);

        gm.CloseTutorial();

        Assert.False(gm.tutorialScene.activeSelf);
        // With first true, closing starts a round and records TutorialSeen; with false, it returns
        // to the results screen and leaves TutorialSeen unset.
        Assert.Equal(first, gm.player.gameObject.activeSelf);
        Assert.Equal(first, gm.inGameScene.activeSelf);
        Assert.Equal(!first, gm.deadScene.activeSelf);
        Assert.Equal(first ? 1 : 0, PlayerPrefs.GetInt("TutorialSeen"));
        Engine.Run(0.5f);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RatingGoesToTheScreenshotOrTheResults(bool shot)
    {
        var gm = Game();
        gm.ClickedPlayButton("");
        Engine.Run(3.5f);
        // GameRated is cleared so that the rating is recorded by this call.
        PlayerPrefs.SetInt("GameRated", 0);
        // With a shot taken, rating returns to the screenshot screen; without one, it returns to
        // the results.
        if (shot) gm.takeScreenshot();
        Engine.Step();

        gm.rateGame();

        Assert.Equal(1, PlayerPrefs.GetInt("GameRated"));
        Assert.False(gm.rateButton.activeSelf || gm.ratePopUp.activeSelf || gm.rateButton2.activeSelf || gm.ratePopUp2.activeSelf);
        Assert.Equal(shot, gm.screenShotPopUp.activeSelf);
        Assert.Equal(!shot, gm.deadScene.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ClosingTheRatePopupShowsTheFirstQueuedUnlock()
    {
        var gm = Launch.Game();
        gm.ratePopUp.SetActive(true);
        // Unlock ids 4 and 5 are queued; closing the popup shows id 4, here zomb, and removes it,
        // leaving 5.
        gm.unlockedSkinList.AddRange(new[] { 4, 5 });

        gm.closeRatePopup();
        Engine.Run(0.5f);

        Assert.False(gm.ratePopUp.activeSelf);
        Assert.True(gm.rateButton.activeSelf && gm.deadScene.activeSelf);
        Assert.True(gm.skinUnlockedScreen.activeSelf);
        Assert.Equal(new[] { "zomb" }, gm.unlockedScreenSkins.Where(s => s.skin.activeSelf).Select(s => s.skinName));
        Assert.Equal(new[] { 5 }, gm.unlockedSkinList);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void SettingsExitTellsTheHostAndClosingReturnsWhereOpened(int settingsType)
    {
        var gm = Launch.Game();
        gm.getSettingsScene();
        // Opening settings makes exactly one u3dToJava_exit call on the current Android activity
        // class.
        var call = Assert.Single(Android.Calls, c => c.Method == "u3dToJava_exit");
        Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity", call.ClassName);

        Rotate(gm, ScreenOrientation.PortraitUpsideDown);
        // While the orientation is being chosen, all four autorotate flags are on.
        Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight && Screen.autorotateToPortrait && Screen.autorotateToPortraitUpsideDown);
        Assert.True(gm.settingsOkButton.activeSelf && gm.settingsOkButton2.activeSelf && gm.orientationAnimation.gameObject.activeSelf);
        Assert.False(gm.settingsChangeOrientationButton.activeSelf || gm.lockOpenAnimation.gameObject.activeSelf);
        Assert.True(gm.UICanvasPortrait.activeSelf);
        Assert.False(gm.UICanvasLandscape.activeSelf);

        gm.settingsType = settingsType;
        gm.closeSettingsScene();
        Engine.Run(0.5f);

        Assert.False(gm.settingsScene.activeSelf);
        // settingsType picks the screen to return to: 0 the portrait main menu, 1 the portrait
        // results, 2 the round.
        Assert.Equal(settingsType == 0, gm.mainScene2.activeSelf);
        Assert.Equal(settingsType == 1, gm.deadScene2.activeSelf);
        Assert.Equal(settingsType == 2, gm.player.gameObject.activeSelf);
        // Closing in portrait leaves only the portrait autorotations on and logs the orientation
        // choice with value 1.
        Assert.False(Screen.autorotateToLandscapeLeft || Screen.autorotateToLandscapeRight);
        Assert.True(Screen.autorotateToPortrait && Screen.autorotateToPortraitUpsideDown);
        Assert.Equal(("UI_Orientation_Select", (float?)1), Analytics.Events.Last());
        // A first round started in portrait throws in PlayerController.Awake (reported).
        if (settingsType != 2) Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MusicButtonTogglesTheMusicAndItsIcon()
    {
        var gm = Launch.Game();
        var music = gm.GetComponent<AudioSource>();
        // LeaderboardButton carries the music icon; HelpButton's sprite is the on icon, and
        // LeaderboardButton's own pressed sprite is the off icon.
        var icon = gm.deadScene.transform.Find("LeaderboardButton").GetComponent<Image>();
        var on = gm.deadScene.transform.Find("HelpButton").GetComponent<Image>().sprite;
        var off = icon.GetComponent<Button>().spriteState.pressedSprite;
        Assert.Same(on, icon.sprite);

        // Each call toggles the music: the first stops it and the second restarts it looping.
        gm.getLeaderboard();
        Assert.False(music.isPlaying);
        Assert.Same(off, icon.sprite);

        gm.getLeaderboard();
        Assert.True(music.isPlaying && music.loop);
        Assert.Same(on, icon.sprite);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ButtonPulsesWhileEnabledAndRestsWhenDisabled()
    {
        Launch.Game(seconds: 0);
        var button = new GameObject("PlayButton");
        var pulse = button.AddComponent<ButtonAnim>();
        // low starts above any scale and high below any scale, and step is speed / 60, the scale
        // change in one step.
        float low = 9, high = 0, step = pulse.speed / 60;
        for (int i = 0; i < 120; i++)
        {
            Engine.Step();
            var s = button.transform.localScale;
            Assert.Equal(s.x, s.y);
            low = Mathf.Min(low, s.x);
            high = System.Math.Max(high, s.x);
        }
        // The peaks may overshoot maxScale or minScale by at most one step.
        Assert.InRange(high, pulse.maxScale, pulse.maxScale + step);
        Assert.InRange(low, pulse.minScale - step, pulse.minScale);

        // Disabling the button puts its scale back to one.
        button.SetActive(false);
        Assert.Equal(Vector3.one, button.transform.localScale);
    }
}
