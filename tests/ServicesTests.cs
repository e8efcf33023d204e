/*
 * Checks session counting, social page links, leaderboards and sign-in, analytics and deep links,
 * notifications and cross-promotion, as seen by the host classes each service talks to. Serve
 * starts a PromotionServer holding one promotion with a solid 4x4 image, so one pixel read back
 * shows which image reached the game. Tests launch on a fresh save folder unless they relaunch the
 * same one to check what carries over.
 */
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    static PromotionServer Serve(Color color) => new PromotionServer(new PromotionServer.Promotion
    {
        appName = "Tower Tumble", appUrl = "market://details?id=com.example.towertumble", appBundleId = "com.example.towertumble", version = 3, image = Image(color)
    });

    static Texture2D Image(Color color)
    {
        var image = new Texture2D(4, 4);
        image.SetPixels(Enumerable.Repeat(color, 16).ToArray());
        return image;
    }

    [Fact]
    public void EachLaunchAndEachPauseOfSixtySecondsCountsASession()
    {
        string dir = Launch.NewSaveFolder();
        int raised = 0;
        Utils.SessionEvent count = () => raised++;
        Utils.OnSessionCountChanged += count;
        Launch.Game(dir, seconds: 0);
        Engine.Step();
        // One step after launch counts the first session.
        Assert.Equal(1, Utils.instance.SessionCount);

        // A pause of 59 seconds is not a new session, but a pause of 60 seconds is.
        Launch.PauseFor(59);
        Assert.Equal(1, Utils.instance.SessionCount);
        Launch.PauseFor(60);
        Assert.Equal(2, Utils.instance.SessionCount);

        // Relaunching on the same folder keeps the count, so this session is the third, and the
        // event has fired once per session.
        Launch.Game(dir, seconds: 0);
        Engine.Step();
        // OnSessionCountChanged is static, so the handler is removed to keep it out of later
        // tests.
        Utils.OnSessionCountChanged -= count;
        Assert.Equal(3, Utils.instance.SessionCount);
        Assert.Equal(3, raised);
    }

    [Fact]
    public void SocialPagesOpenTheAppLinkAndTheWebPageOnlyWhenTheAppWasNotLeft()
    {
        Launch.Game(Launch.NewSaveFolder(), seconds: 0);
        Engine.Step();
        Engine.OpenedUrls.Clear();

        // A second call right after the first opens nothing more; after about a second with the
        // app not left, the web page follows the app link.
        Utils.instance.OpenFacebookPage();
        Utils.instance.OpenFacebookPage();
        Engine.Run(0.5f);
        Assert.Equal(new[] { "fb://page/100000000000000" }, Engine.OpenedUrls);
        Engine.Run(0.6f);
        Assert.Equal("https://www.facebook.com/100000000000000/", Engine.OpenedUrls.Last());

        Engine.OpenedUrls.Clear();
        Utils.instance.OpenTwitterPage();
        Engine.Step();
        // Pausing and resuming marks the app as left, so the Twitter link gets no web fallback,
        // and the two YouTube calls open its web page only once.
        Engine.Pause(true);
        Engine.Pause(false);
        Utils.instance.OpenYoutubePage();
        Utils.instance.OpenYoutubePage();
        Engine.Run(2);
        Assert.Equal(new[] { "twitter://user?screen_name=examplestudio", "http://www.youtube.com/examplestudio" }, Engine.OpenedUrls);
    }

    [Fact]
    public void ScoresReachTheBoardsOnlyWhenSignedInAndSignInIsRemembered()
    {
        string dir = Launch.NewSaveFolder();
        Launch.Game(dir, seconds: 0);
        Engine.Step();
        var social = SocialPlatformsManager.instance;
        Assert.True(SocialHost.Activated);
        Assert.Equal(0, SocialHost.SignInAttempts);

        // The score sent before sign-in is not posted. Showing the leaderboard signs in once, and
        // the saved bests for score, survival time and kills each reach their own board.
        social.SendHighscore(500);
        SaveManager.Instance.SetBestScore(1200);
        SaveManager.Instance.SetBestSurviveTime(95);
        SaveManager.Instance.SetBestKill(7);
        social.ShowLeaderboard();
        social.ShowAchievements();
        Assert.Equal(new (long, string)[] { (1200, "YOUR_SCORE_LEADERBOARD_ID"), (95, "YOUR_SURVIVE_TIME_LEADERBOARD_ID"), (7, "YOUR_KILL_COUNT_LEADERBOARD_ID") }, SocialHost.Scores);
        Assert.Equal((1, 1, 1), (SocialHost.SignInAttempts, SocialHost.LeaderboardUIShown, SocialHost.AchievementsUIShown));

        // Sign-in is remembered, so the relaunch tries once; after that attempt fails, the next
        // launch does not try.
        Launch.Game(dir, seconds: 0);
        SocialHost.SignInSucceeds = false;
        Engine.Step();
        Assert.Equal(1, SocialHost.SignInAttempts);
        Engine.Pause(true);
        Launch.Game(dir, seconds: 0);
        Engine.Step();
        Assert.Equal(0, SocialHost.SignInAttempts);
    }

    [Fact]
    public void AnalyticsEventsAndFacebookActivationReachTheirServices()
    {
        Launch.Game(Launch.NewSaveFolder(), seconds: 0);
        FacebookHost.AppLinkUrl = "ninjaarena://skins";
        // Each resume activates the app again while init happens once; the analytics log two link
        // callbacks and then FromDeepLink for the deferred link.
        Engine.Pause(true);
        Engine.Pause(false);
        Engine.Run(0.1f);
        Assert.Equal((1, 1), (FacebookHost.InitCount, FacebookHost.ActivateAppCount));

        FacebookHost.DeferredAppLinkUrl = "ninjaarena://promo";
        Engine.Pause(true);
        Engine.Pause(false);
        Engine.Step();
        Assert.Equal((1, 2), (FacebookHost.InitCount, FacebookHost.ActivateAppCount));
        Assert.Equal(new (string, float?)[] { ("GetLinkCallback", null), ("GetLinkCallback", null), ("FromDeepLink", null) }, Analytics.Events);
    }

    [Fact]
    public void NotificationsAreHandledOnceOneSignalStarts()
    {
        Launch.Game(Launch.NewSaveFolder(), seconds: 0);
        Engine.Step();
        // Once OneSignal starts, notifications that arrive while the app is in focus are not
        // displayed.
        Assert.Equal(OneSignal.OSInFocusDisplayOption.None, OneSignalHost.InFocusDisplaying);

        OneSignalHost.Open("Your chest is ready");
        OneSignalHost.Receive("Double coins today");
        Assert.Contains(("ApplicationOpenedWithNotification", (float?)null), Analytics.Events);
        // The received text is kept in a private static field, which is read here by reflection.
        Assert.Equal("Notification received with text: Double coins today",
            typeof(NotificationHandler).GetField("extraMessage", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void ThePromotionOfEachSessionIsShownAndAClickIsPostedAndOpened()
    {
        CrossPromotionResult shown = null;
        CrossPromotionHandler.CrossPromotionEvent show = r => shown = r;
        CrossPromotionHandler.OnCrossPromotionSuccess += show;
        // The platform is switched only for the launch, yet the request still reports
        // IPhonePlayer, so the OS is read at launch.
        Engine.Platform = RuntimePlatform.IPhonePlayer;
        Launch.Game(Launch.NewSaveFolder(), seconds: 0);
        Engine.Platform = RuntimePlatform.Android;
        var server = Serve(Color.red);
        Engine.Run(0.1f);
        CrossPromotionHandler.OnCrossPromotionSuccess -= show;

        Assert.Equal(("Tower Tumble", "market://details?id=com.example.towertumble", "com.example.towertumble", Color.red),
            (shown.appName, shown.appUrl, shown.appBundleId, shown.texture.GetPixel(1, 1)));
        var request = server.Requests.Single();
        Assert.Equal(("standin-device-0001", "standin-ad-0001", "IPhonePlayer", "com.example.ninjaarena", 1),
            (request.udid, request.advertisingID, request.os, request.bundleId, request.sessionId));
        // The first session downloads the promotion image once.
        Assert.Equal(1, server.ImageDownloads);

        // The click is posted with session id 1, and the promoted app's link is opened.
        FindObject<CrossPromotionHandler>().StartCoroutine(CrossPromotionHandler.SendClickToServer(shown.appUrl, shown.appBundleId, 2));
        Engine.Run(0.1f);
        Assert.Equal(("click", "com.example.towertumble", 1), (server.Actions.Single().type, server.Actions.Single().appBundleId, server.Actions.Single().sessionId));
        Assert.Equal(shown.appUrl, Engine.OpenedUrls.Last());
    }

    [Fact]
    public void ACachedImageIsUsedWithoutADownload()
    {
        string dir = Launch.NewSaveFolder();
        Launch.Game(dir, seconds: 0);
        Serve(Color.red);
        Engine.Run(0.1f);

        Launch.Game(dir, seconds: 0);
        // The second launch is served a blue image but shows the red one saved by the first, with
        // session id 2 and no download.
        var server = Serve(new Color(0, 0, 1, 1));
        Engine.Run(0.1f);

        Assert.Equal(2, server.Requests.Single().sessionId);
        Assert.Equal(0, server.ImageDownloads);
        Assert.Equal(Color.red, CrossPromotionHandler.Result.texture.GetPixel(1, 1));
    }

    [Fact]
    public void AFailedOrEmptyAnswerIsOnlyLogged()
    {
        // GameManager switches the log off at Start and on every frame, so the services run here without it.
        Launch.Game(Launch.NewSaveFolder(), seconds: 0).enabled = false;
        var server = Serve(Color.red);
        // While the server is down the HTTP error is logged; a 60-second pause then starts a new
        // session whose empty answer logs its own line.
        server.Down = true;
        Engine.Run(0.1f);

        server.Down = false;
        server.Current = null;
        Launch.PauseFor(60);
        Engine.Run(0.1f);

        Assert.Equal(new[] { "crosspromo error : HTTP/1.1 503", "cross empty response" }, Engine.Logs.Where(l => l.StartsWith("cros")));
        Assert.Single(server.Requests);
        // Neither answer loads a promotion, and neither raises an error.
        Assert.False(CrossPromotionHandler.CrosspromoLoaded);
        Assert.Empty(Engine.Errors);
    }

    static T FindObject<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
