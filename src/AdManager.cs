/*
 * Keeps one persistent ad controller that runs Fyber interstitial, rewarded video and banner ads
 * around the game's rounds. Interstitial and rewarded ads are fetched by coroutine loops. Each
 * loop waits for connectivity, pauses for a growing interval from a serialized array, sends a
 * request, and retries until an ad is filled. A filled ad then gets a real-time expiry coroutine
 * that either requests a new ad or drops the old one. Nested callback objects hold the loaded ads
 * and report request and playback outcomes back to the manager, which logs an analytics event and
 * passes them on through static events. Game start and end events drive the rewarded-ad countdown
 * and the banner timer, and a session count change resets all of this state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using FyberPlugin;

/// <summary>
/// Singleton component. Other code reaches it through Instance and listens to its static events,
/// while the callback classes at the bottom hold the ad objects the SDK returns.
/// </summary>
public class AdManager : MonoBehaviour
{
    #region members

    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its GameObject in Awake.
    /// </summary>
    private static AdManager instance;

    /// <summary>
    /// Seconds, measured in unscaled time from interstitialCountDownStart, that must pass before
    /// CanShowInterstitialAd allows an interstitial.
    /// </summary>
    [SerializeField]
    private float interstitialWaitTime;
    [SerializeField]
    private float interstitialMinPlayTime;
    /// <summary>
    /// Delays in seconds before each successive interstitial request attempt. The index advances
    /// once per attempt and then sticks at the last entry. With {5, 10, 30}, attempts come after 5,
    /// 10, 30, 30, ... seconds.
    /// </summary>
    [SerializeField]
    private float[] interstitialAdWaitIntervals;
    /// <summary>
    /// Same escalating delay table as the interstitial one, used by the rewarded request loop.
    /// </summary>
    [SerializeField]
    private float[] rewardedAdWaitIntervals;
    /// <summary>
    /// Number of game starts to count down before a rewarded ad is requested again. The entry is
    /// picked by how many times the countdown has been set, and the last entry repeats past the
    /// end. With {2, 3, 5} the countdown is 2 at launch, 3 after the first shown ad, and 5 for
    /// every later one.
    /// </summary>
    [SerializeField]
    private int[] rewardedAdShowGaps;
    /// <summary>
    /// Unscaled time when the interstitial wait began; reset at launch, on restart, and when the
    /// request loop restarts after a shown ad.
    /// </summary>
    private float interstitialCountDownStart;


    /// <summary>
    /// Scaled seconds after a portrait game starts before the banner is shown.
    /// </summary>
    [SerializeField]
    private float showBannerWaitTime;
    private bool isShowingBanner = false;

    /// <summary>
    /// Real-time lifetimes of a filled ad that stays unshown: 240 s for interstitials and 255 s for
    /// rewarded videos.
    /// </summary>
    private const float INT_AD_TIMEOUT_SEC = 4f * 60f;
    private const float REW_AD_TIMEOUT_SEC = 4.25f * 60f;
    private WaitForSeconds WAIT_AD_TIME_OUT = new WaitForSeconds(300);
    private WaitForSeconds wfs1sec = new WaitForSeconds(1);

    private const string SECURITY_TOKEN = "YOUR_SECURITY_TOKEN";
    private const string APP_ID = "YOUR_APP_ID";


    /// <summary>
    /// NONE while a request is pending; the request loop polls this until a handler sets the
    /// outcome.
    /// </summary>
    private AdRequestResult interstitialAdRequestResult;
    private InterstitialAdRequestCallback interstitialAdRequestCallback;
    private InterstitialAdCallback interstitialAdCallback;
    /// <summary>
    /// Handle to the expiry coroutine, kept so that showing the ad can cancel it.
    /// </summary>
    private Coroutine waitUntilInterstitialAdTimeOut;
    private Coroutine requestInterstitialAdRoutine;
    /// <summary>
    /// Guards against two interstitial request loops running at once; a second start only logs and
    /// ends.
    /// </summary>
    private bool interstitialRequesting = false;


    private AdRequestResult rewardedAdRequestResult;
    private RewardedVideoAdRequestCallback rewardedAdRequestCallback;
    private RewardedVideoAdCallback rewardedAdCallback;
    private Coroutine waitUntilRewardedAdTimeOut;
    private Coroutine requestRewardedAdRoutine;
    private bool rewardedAdRequesting = false;


    private BannerAdRequestCallback bannerAdRequestCallback;
    private Coroutine waitForBannerRoutine;

    /// <summary>
    /// True between game start and game end; decides whether an expired rewarded ad is requested
    /// again or just removed.
    /// </summary>
    private bool gamePlaying = false;
    /// <summary>
    /// Game starts left before a rewarded ad may be requested; 0 means one may be requested and
    /// offered.
    /// </summary>
    private int countDownForIncentivizedAd = 0;
    /// <summary>
    /// Counts how many times the countdown has been set, and serves as the index into
    /// rewardedAdShowGaps.
    /// </summary>
    private int watchAdClickCount = 0;
    private int gameCount = 0;


    /// <summary>
    /// Prefixes for analytics event names, joined with a request result or status as PREFIX_RESULT.
    /// </summary>
    private enum AdAnalyticEvents
    {
        AD_INT_REQ,
        AD_INT_SHOW,
        AD_INT_TIMEOUT,
        AD_REW_REQ,
        AD_REW_SHOW,
        AD_REW_TIMEOUT,
        AD_BANNER_REQ,
        AD_BANNER_SHOW,
    }

    /// <summary>
    /// Outcome of the latest request as reported by a callback object; NONE means still waiting.
    /// </summary>
    private enum AdRequestResult
    {
        NONE,
        NO_FILL,
        FILLED,
        ERROR,
    }

    #endregion

    #region interface

    public static AdManager Instance { get => instance; }

    public delegate void InterstitialAdResultAction(string placementId, AdStatus status);
    public static event InterstitialAdResultAction OnInterstitialAdResult;

    /// <summary>
    /// Raised when a rewarded video finishes, with the outcome parsed from the SDK's result
    /// message.
    /// </summary>
    public delegate void RewardedAdResultAction(string placementId, AdStatus status, RewardedVideoResult result);
    public static event RewardedAdResultAction OnRewardedAdResult;

    public delegate void RewardedAdRemoveAction();
    /// <summary>
    /// Raised whenever the loaded rewarded ad is cleared, so listeners can hide any offer for it.
    /// </summary>
    public static event RewardedAdRemoveAction OnRewardedAdRemoved;

    public delegate void BannerAction();
    /// <summary>
    /// Raised when a loaded banner is made visible.
    /// </summary>
    public static event BannerAction OnBannerShow;

    public enum IncentivizedAdType { None, BiggerBase, DoubleCoin, FreeCoins }

    public enum RewardedVideoResult { NONE, CLOSE_FINISHED, CLOSE_ABORTED, ERROR }

    public float InterstitialWaitTime { get => interstitialWaitTime; }
    public float InterstitialMinPlayTime { get => interstitialMinPlayTime; }
    public bool IsShowingBanner { get => isShowingBanner; }

    #endregion

    #region monobehaviour

    /// <summary>
    /// The callback objects are built here so they exist before Start's request loop and the game
    /// events use them. Each callback routes SDK results back to one handler on this instance.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second manager removes itself, so the first instance stays the one reachable
            // through Instance.
            Destroy(gameObject);
        }

        //requested and loaded
        interstitialRequesting = false;
        interstitialAdRequestCallback = new InterstitialAdRequestCallback(HandleInterstitialRequestResult);
        interstitialAdCallback = new InterstitialAdCallback(HandleInterstitialAdResultCallback);

        //requested and loaded
        rewardedAdRequesting = false;
        rewardedAdRequestCallback = new RewardedVideoAdRequestCallback(HandleRewardedRequestResult);
        rewardedAdCallback = new RewardedVideoAdCallback(HandleRewardedAdResultCallback);

        
        bannerAdRequestCallback = new BannerAdRequestCallback(HandleBannerRequestResult);
    }


    void Start()
    {
        // Starts the SDK with user notification of reward and completion turned off, so playback
        // outcomes are handled by the callbacks here.
        Fyber.With(APP_ID).WithSecurityToken(SECURITY_TOKEN).Start().NotifyUserOnReward(false).NotifyUserOnCompletion(false);
        FyberPlugin.FyberLogger.EnableLogging(false);

        // Starts the interstitial wait clock and request loop at launch. It then sets the first
        // rewarded countdown from rewardedAdShowGaps[0], since watchAdClickCount is still 0.
        interstitialCountDownStart = Time.unscaledTime;
        //request interstitial ad
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());

        //check incentivized ad

        countDownForIncentivizedAd = watchAdClickCount >= rewardedAdShowGaps.Length ? rewardedAdShowGaps[rewardedAdShowGaps.Length - 1] : rewardedAdShowGaps[watchAdClickCount];
        watchAdClickCount++;
    }

    /// <summary>
    /// Each subscription here is paired with a removal in OnDisable, so a disabled manager gets no
    /// game or session events.
    /// </summary>
    void OnEnable()
    {
        FyberCallback.NativeError += HandleNativeExceptionReceivedFromSDK;

        GameManager.OnGameStart += GameManager_OnGameStart;
        GameManager.OnGameEnd += GameManager_OnGameEnd;

        Utils.OnSessionCountChanged += Utils_OnSessionCountChanged;
    }


    void OnDisable()
    {
        FyberCallback.NativeError -= HandleNativeExceptionReceivedFromSDK;

        GameManager.OnGameStart -= GameManager_OnGameStart;
        GameManager.OnGameEnd -= GameManager_OnGameEnd;

        Utils.OnSessionCountChanged -= Utils_OnSessionCountChanged;
    }

    /// <summary>
    /// A session count change resets every ad flow through Restart.
    /// </summary>
    private void Utils_OnSessionCountChanged()
    {
        Restart();
    }

    /// <summary>
    /// Cancels every coroutine started by this component, including request loops, expiry timers
    /// and the banner wait. It then clears the ad state and starts over as at launch.
    /// </summary>
    private void Restart()
    {
        //reset variables again
        StopAllCoroutines();

        //incentivized ad
        countDownForIncentivizedAd = 0;
        // Setting watchAdClickCount back to 0 makes the gap sequence start again from its first
        // entry.
        watchAdClickCount = 0;
        waitUntilRewardedAdTimeOut = null;
        requestRewardedAdRoutine = null;
        rewardedAdRequesting = false;
        rewardedAdRequestResult = AdRequestResult.NONE;
        // Clearing the loaded rewarded ad also raises OnRewardedAdRemoved for listeners.
        RemoveRewardedAd();

        //interstitial ad
        waitUntilInterstitialAdTimeOut = null;
        requestInterstitialAdRoutine = null;
        interstitialRequesting = false;
        interstitialAdRequestResult = AdRequestResult.NONE;
        // Drops any loaded interstitial, so CanShowInterstitialAd stays false until a new fill.
        interstitialAdRequestCallback.interstitialAd = null;
        interstitialCountDownStart = Time.unscaledTime;
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());

        //check incentivized ad
        countDownForIncentivizedAd = watchAdClickCount >= rewardedAdShowGaps.Length ? rewardedAdShowGaps[rewardedAdShowGaps.Length - 1] : rewardedAdShowGaps[watchAdClickCount];
        watchAdClickCount++;

        //request interstitial ad
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());
        interstitialCountDownStart = Time.unscaledTime;
    }

    /// <summary>
    /// Only logs SDK native errors; no ad state changes.
    /// </summary>
    private void HandleNativeExceptionReceivedFromSDK(string message)
    {
        Debug.Log("native exception : " + message);
    }


    #endregion

    #region gamemanager

    /// <summary>
    /// Each game start moves the rewarded countdown one step toward 0. With a countdown of 2, the
    /// second start reaches 0 and begins a request, if no loop is running and no ad is loaded.
    /// </summary>
    private void GameManager_OnGameStart()
    {
        if (countDownForIncentivizedAd > 0)
        {
            countDownForIncentivizedAd--;
        }

        if (countDownForIncentivizedAd == 0 && !rewardedAdRequesting && rewardedAdRequestCallback.rewardedVideoAd == null)
        {
            requestRewardedAdRoutine = StartCoroutine(RequestRewardedAdRoutine());
        }

        // The banner timer runs only in portrait orientation; landscape clears the handle so game
        // end has nothing to stop.
        if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
        {
            waitForBannerRoutine = StartCoroutine(WaitForShowingBanner());
        }
        else
        {
            waitForBannerRoutine = null;
        }

        gamePlaying = true;
    }


    /// <summary>
    /// Stops a running rewarded request loop at round end. The flag is cleared here as well,
    /// because the stopped coroutine never reaches its own reset. The banner timer is stopped, but
    /// a banner already shown stays visible.
    /// </summary>
    private void GameManager_OnGameEnd()
    {

        if (requestRewardedAdRoutine != null)
        {
            StopCoroutine(requestRewardedAdRoutine);
            requestRewardedAdRoutine = null;
        }
        rewardedAdRequesting = false;

        if (waitForBannerRoutine != null)
        {
            StopCoroutine(waitForBannerRoutine);
        }

        gamePlaying = false;
    }

    /// <summary>
    /// Counts the finished runs (deaths) since launch.
    /// </summary>
    public void AddGameCount()
    {
        gameCount++;
    }


    #endregion

    #region interstitial

    /// <summary>
    /// Stores the outcome that the waiting request loop polls for, after logging it as AD_INT_REQ_
    /// followed by the result.
    /// </summary>
    void HandleInterstitialRequestResult(AdRequestResult result)
    {

        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_REQ.ToString(), result));
        interstitialAdRequestResult = result;
    }

    /// <summary>
    /// Logs an interstitial playback result and passes it on to listeners.
    /// </summary>
    void HandleInterstitialAdResultCallback(string placementId, AdStatus status)
    {
        //fire event to gamemanager to call PauseGame();


        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_INT_SHOW.ToString(), status));

        if (OnInterstitialAdResult != null)
        {
            OnInterstitialAdResult.Invoke(placementId, status);
        }
    }

    /// <summary>
    /// On a fill, places the new banner at the top, then shows or hides it according to canShow.
    /// HideBannerAd sets canShow false if the banner was hidden while the request was pending.
    /// Other outcomes are only logged.
    /// </summary>
    void HandleBannerRequestResult(AdRequestResult result)
    {

        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_REQ.ToString(), result));

        if (result == AdRequestResult.FILLED)
        {
            //banner ad loaded
            bannerAdRequestCallback.bannerAd.DisplayAtTop().Start();

            if (bannerAdRequestCallback.canShow)
            {
                // ShowBannerAd raises OnBannerShow.
                ShowBannerAd();
            }
            else
            {
                HideBannerAd();
            }

            //since we can't pause game, no need to get callback from sdk
        }
    }

    /// <summary>
    /// Stores the rewarded outcome for the request loop. Any result other than FILLED clears the
    /// loaded ad and notifies listeners.
    /// </summary>
    void HandleRewardedRequestResult(AdRequestResult result)
    {

        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_REQ.ToString(), result));

        rewardedAdRequestResult = result;

        if (result != AdRequestResult.FILLED)
        {
            RemoveRewardedAd();
        }
        else if (requestRewardedAdRoutine == null)
        {
            // The round's end stopped the request loop before this fill came, so the loop won't
            // start the ad's timeout.
            waitUntilRewardedAdTimeOut = StartCoroutine(WaitUntilRewardedAdTimeOut());
        }
    }

    /// <summary>
    /// Logs AD_REW_SHOW with the parsed result and passes it on to listeners.
    /// </summary>
    void HandleRewardedAdResultCallback(string placementId, AdStatus status, RewardedVideoResult result)
    {

        SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_REW_SHOW.ToString(), result));

        if (OnRewardedAdResult != null)
        {
            OnRewardedAdResult.Invoke(placementId, status, result);
        }
    }



    /// <summary>
    /// A rewarded ad can be offered only when the countdown has reached 0 and an ad is loaded.
    /// </summary>
    public bool CanShowRewardedAd()
    {
        if (countDownForIncentivizedAd == 0 && IsRewardedAdLoaded())
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    #endregion

    #region request ad



    //rewarded
    #region rewarded

    public bool IsRewardedAdLoaded()
    {
        // The callback object holds the ad; null means none has loaded yet or ShowRewardedAd has
        // already used it.
        return rewardedAdRequestCallback.rewardedVideoAd != null;
    }

    /// <summary>
    /// Sends one rewarded request, whose result arrives later through rewardedAdRequestCallback.
    /// Resetting the result to NONE first makes a waiting loop wait for this request's answer.
    /// </summary>
    public void RequestRewardedAd(string placementId = null)
    {
        rewardedAdRequestResult = AdRequestResult.NONE;

        if (string.IsNullOrEmpty(placementId))
        {
            RewardedVideoRequester.Create()
                .WithCallback(rewardedAdRequestCallback)
                .Request();
        }
        else
        {
            RewardedVideoRequester.Create()
                .WithCallback(rewardedAdRequestCallback)
                .WithPlacementId(placementId)
                .Request();
        }

    }

    /// <summary>
    /// Plays the loaded ad and drops the reference at once so it cannot be shown twice. It then
    /// sets the next countdown from the gap table and cancels the expiry timer. No new request
    /// starts here; the next one comes when game starts bring the countdown back to 0.
    /// </summary>
    public void ShowRewardedAd()
    {

        if (IsRewardedAdLoaded())
        {
            rewardedAdRequestCallback.rewardedVideoAd.WithCallback(rewardedAdCallback)
                .Start();
            rewardedAdRequestCallback.rewardedVideoAd = null;

            countDownForIncentivizedAd = watchAdClickCount >= rewardedAdShowGaps.Length ? rewardedAdShowGaps[rewardedAdShowGaps.Length - 1] : rewardedAdShowGaps[watchAdClickCount];
            watchAdClickCount++;

            if(waitUntilRewardedAdTimeOut != null)
            {
                StopCoroutine(waitUntilRewardedAdTimeOut);
                waitUntilRewardedAdTimeOut = null;
            }
        }
        else
        {
            Debug.Log("rewarded ad null");
        }
    }

    /// <summary>
    /// Clears the loaded rewarded ad and tells listeners. Called on failed requests, on expiry
    /// outside play, at loop start and on restart.
    /// </summary>
    private void RemoveRewardedAd()
    {
        rewardedAdRequestCallback.rewardedVideoAd = null;

        if(OnRewardedAdRemoved != null)
        {
            OnRewardedAdRemoved.Invoke();
        }
    }

    #endregion


    //interstitial
    #region interstitial

    public bool CanShowInterstitialAd(float playLength)
    {
        // Example: with interstitialWaitTime 60 and interstitialMinPlayTime 20, and an
        // interstitial loaded, a 25 s round is allowed one 70 s after the clock started, but a 15
        // s round is not.
        return (Time.unscaledTime - interstitialCountDownStart >= interstitialWaitTime && playLength >= interstitialMinPlayTime && IsInterstitialAdLoaded());
    }

    public bool IsInterstitialAdLoaded()
    {
        return interstitialAdRequestCallback.interstitialAd != null;
    }

    /// <summary>
    /// Sends one interstitial request, whose result reaches HandleInterstitialRequestResult through
    /// the callback object. The result is reset to NONE first so a polling loop waits for this
    /// answer.
    /// </summary>
    public void RequestInterstitialAd(string placementId = null)
    {
        interstitialAdRequestResult = AdRequestResult.NONE;

        if (string.IsNullOrEmpty(placementId))
        {
            InterstitialRequester.Create()
                .WithCallback(interstitialAdRequestCallback)
                .Request();
        }
        else
        {
            InterstitialRequester.Create()
                .WithCallback(interstitialAdRequestCallback)
                .WithPlacementId(placementId)
                .Request();
        }
    }

    /// <summary>
    /// Plays the loaded interstitial and drops the reference so it plays once. It then cancels the
    /// expiry timer and schedules the next request cycle.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (interstitialAdRequestCallback.interstitialAd != null)
        {
            
            interstitialAdRequestCallback.interstitialAd.WithCallback(interstitialAdCallback).Start();
            interstitialAdRequestCallback.interstitialAd = null;

            if (waitUntilInterstitialAdTimeOut != null)
            {
                StopCoroutine(waitUntilInterstitialAdTimeOut);
                waitUntilInterstitialAdTimeOut = null;
            }

            StartCoroutine(WaitForInterstitialRequest());
        }
        else
        {
            Debug.Log("interstitialAd null");
        }
    }

    /// <summary>
    /// Stops any running request loop and clears its flag, since a stopped coroutine cannot reset
    /// it. After 30 s it restarts the clock and the loop. WaitForSeconds uses scaled time, so a
    /// lowered Time.timeScale stretches this pause.
    /// </summary>
    IEnumerator WaitForInterstitialRequest()
    {
        interstitialRequesting = false;

        if (requestInterstitialAdRoutine != null)
        {
            StopCoroutine(requestInterstitialAdRoutine);
            requestInterstitialAdRoutine = null;
        }

        yield return new WaitForSeconds(30);
        
        interstitialCountDownStart = Time.unscaledTime;
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine());
    }

    #endregion


    //banner
    #region banner


    public void RequestBannerAd()
    {
        // Requests one banner in the listed network sizes; the result goes to
        // HandleBannerRequestResult through the callback.
        BannerRequester.Create()
            .WithNetworkSize(AdMobNetworkBannerSizes.BANNER)
            .WithNetworkSize(FacebookNetworkBannerSizes.BANNER_50)
            .WithCallback(bannerAdRequestCallback)
            .Request();
    }

    /// <summary>
    /// Marks the banner as wanted. If none is loaded yet it requests one, and the fill handler then
    /// shows it because canShow is now true.
    /// </summary>
    public void ShowBannerAd()
    {
        bannerAdRequestCallback.canShow = true;
        if (bannerAdRequestCallback.bannerAd != null)
        {
            bannerAdRequestCallback.bannerAd.Show();
            isShowingBanner = true;

            if (OnBannerShow != null)
            {
                OnBannerShow.Invoke();
            }

            SendAnalyticEvent(string.Format("{0}_{1}", AdAnalyticEvents.AD_BANNER_SHOW.ToString(), AdStatus.OK));
        }
        else
        {
            RequestBannerAd();
        }
    }

    /// <summary>
    /// Also clears canShow, so a banner arriving later from a pending request is hidden instead of
    /// shown.
    /// </summary>
    public void HideBannerAd()
    {
        isShowingBanner = false;
        bannerAdRequestCallback.canShow = false;
        if (bannerAdRequestCallback.bannerAd != null)
        {
            bannerAdRequestCallback.bannerAd.Hide();
        }
    }

    #endregion


    #endregion

    #region ad coroutines

    /// <summary>
    /// Repeats wait, request and poll until an ad fills. It waits while the device is offline,
    /// waits the current interval, sends a request, then suspends until the handler sets a result
    /// other than NONE. NO_FILL or ERROR loops again with the next interval; FILLED starts the
    /// expiry timer and ends the loop.
    /// </summary>
    IEnumerator RequestInterstitialAdRoutine(int intervalIndex = 0)
    {
        if ((interstitialRequesting))
        {
            Debug.Log("Interstitial already requesting");
        }
        else
        {
            interstitialRequesting = true;

            // Clamps a start index beyond the table; for example, index 2 with a two-entry table
            // becomes 1.
            if(intervalIndex >= interstitialAdWaitIntervals.Length)
            {
                intervalIndex = interstitialAdWaitIntervals.Length - 1;
            }

            interstitialAdRequestResult = AdRequestResult.NONE;

            while (true)
            {
                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return wfs1sec;
                }

                yield return new WaitForSeconds(interstitialAdWaitIntervals[intervalIndex]);
                // Discards any previous interstitial so a stale ad cannot be shown while the new
                // request is out.
                interstitialAdRequestCallback.interstitialAd = null;
                RequestInterstitialAd();
                intervalIndex++;

                if (intervalIndex >= interstitialAdWaitIntervals.Length)
                {
                    intervalIndex = interstitialAdWaitIntervals.Length - 1;
                }

                yield return new WaitUntil(() => interstitialAdRequestResult != AdRequestResult.NONE);

                if (interstitialAdRequestResult == AdRequestResult.FILLED)
                {
                    waitUntilInterstitialAdTimeOut = StartCoroutine(WaitUntilInterstitialAdTimeOut());
                    break;
                }
            }

            interstitialRequesting = false;
        }
    }


    /// <summary>
    /// After 240 real seconds unshown, logs the timeout and restarts requests from the third
    /// interval entry rather than the first.
    /// </summary>
    IEnumerator WaitUntilInterstitialAdTimeOut()
    {
        yield return new WaitForSecondsRealtime(INT_AD_TIMEOUT_SEC);
        //we should request ads again
        SendAnalyticEvent(AdAnalyticEvents.AD_INT_TIMEOUT.ToString());
        requestInterstitialAdRoutine = StartCoroutine(RequestInterstitialAdRoutine(2));
    }

    /// <summary>
    /// Sets canShow and shows the banner once the delay passes, requesting one if none is loaded.
    /// </summary>
    IEnumerator WaitForShowingBanner()
    {
        yield return new WaitForSeconds(showBannerWaitTime);

        bannerAdRequestCallback.canShow = true;
        ShowBannerAd();
    }

    /// <summary>
    /// Same cycle as the interstitial loop, but it first removes any loaded rewarded ad so
    /// listeners hide the offer while a new one is fetched.
    /// </summary>
    IEnumerator RequestRewardedAdRoutine(int intervalIndex = 0)
    {
        if ((rewardedAdRequesting))
        {
            Debug.Log("Rewarded already requesting");
        }
        else
        {
            rewardedAdRequesting = true;

            if (intervalIndex >= rewardedAdWaitIntervals.Length)
            {
                intervalIndex = rewardedAdWaitIntervals.Length - 1;
            }

            RemoveRewardedAd();
            rewardedAdRequestResult = AdRequestResult.NONE;

            while (true)
            {
                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return wfs1sec;
                }

                yield return new WaitForSeconds(rewardedAdWaitIntervals[intervalIndex]);
                RequestRewardedAd();
                intervalIndex++;

                if (intervalIndex >= rewardedAdWaitIntervals.Length)
                {
                    intervalIndex = rewardedAdWaitIntervals.Length - 1;
                }

                yield return new WaitUntil(() => rewardedAdRequestResult != AdRequestResult.NONE);

                if (rewardedAdRequestResult == AdRequestResult.FILLED)
                {
                    waitUntilRewardedAdTimeOut = StartCoroutine(WaitUntilRewardedAdTimeOut());
                    break;
                }
            }

            rewardedAdRequesting = false;
        }
    }


    /// <summary>
    /// After 255 real seconds unshown, fetches a fresh ad if a round is in progress. Otherwise it
    /// only removes the ad, and the next game start with a countdown of 0 requests again.
    /// </summary>
    IEnumerator WaitUntilRewardedAdTimeOut()
    {
        yield return new WaitForSecondsRealtime(REW_AD_TIMEOUT_SEC);

        if(gamePlaying)
        {
            requestRewardedAdRoutine = StartCoroutine(RequestRewardedAdRoutine());
        }
        else
        {
            RemoveRewardedAd();
        }

        SendAnalyticEvent(AdAnalyticEvents.AD_REW_TIMEOUT.ToString());
    }

    /// <summary>
    /// All ad analytics go through this single call to AnalyticManager.
    /// </summary>
    private void SendAnalyticEvent(string eventId)
    {
        AnalyticManager.SendEvent(eventId);
    }

    #endregion

    #region callbacks

    /// <summary>
    /// Receives interstitial request results from the SDK. It keeps the filled ad in a public field
    /// that the manager reads and clears, and reports the outcome to the manager's handler.
    /// </summary>
    private class InterstitialAdRequestCallback : RequestCallback
    {
        public Ad interstitialAd;
        private Action<AdManager.AdRequestResult> callback;

        public InterstitialAdRequestCallback(Action<AdManager.AdRequestResult> callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// A fill of another format is ignored, so the result stays NONE and the manager keeps
        /// waiting.
        /// </summary>
        public void OnAdAvailable(Ad ad)
        {
            if (ad.AdFormat == AdFormat.INTERSTITIAL)
            {
                interstitialAd = ad;
                SendCallback(AdManager.AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.INTERSTITIAL)
            {
                interstitialAd = null;
                SendCallback(AdManager.AdRequestResult.NO_FILL);
            }
        }

        /// <summary>
        /// Errors are reported whatever the format.
        /// </summary>
        public void OnRequestError(RequestError error)
        {
            interstitialAd = null;
            SendCallback(AdManager.AdRequestResult.ERROR);
        }

        private void SendCallback(AdManager.AdRequestResult result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }


    /// <summary>
    /// Keeps the ad passed in at start so its placement id is available when the finish result
    /// arrives.
    /// </summary>
    private class InterstitialAdCallback : AdCallback
    {
        private Ad interstitialAd;
        private Action<string, AdStatus> callback;

        public InterstitialAdCallback(Action<string, AdStatus> callback)
        {
            this.callback = callback;
        }

        public void OnAdStarted(Ad ad)
        {
            interstitialAd = ad;

            if (ad.AdFormat == AdFormat.INTERSTITIAL)
            {
                //should trigger pause game

            }
        }

        public void OnAdFinished(AdResult result)
        {
            if (result.AdFormat == AdFormat.INTERSTITIAL)
            {
                SendCallback(interstitialAd.PlacementId, result.Status);
            }
        }

        private void SendCallback(string placementId, AdStatus status)
        {
            if (callback != null)
            {
                callback(placementId, status);
            }
        }
    }

    /// <summary>
    /// Unlike the interstitial callback, this one leaves rewardedVideoAd untouched on no fill or
    /// error; HandleRewardedRequestResult clears it through RemoveRewardedAd instead.
    /// </summary>
    private class RewardedVideoAdRequestCallback : RequestCallback
    {
        public Ad rewardedVideoAd;
        private Action<AdManager.AdRequestResult> callback;

        public RewardedVideoAdRequestCallback(Action<AdManager.AdRequestResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdAvailable(Ad ad)
        {
            if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                rewardedVideoAd = ad;
                SendCallback(AdManager.AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.REWARDED_VIDEO)
            {
                SendCallback(AdManager.AdRequestResult.NO_FILL);
            }
        }

        public void OnRequestError(RequestError error)
        {
            SendCallback(AdManager.AdRequestResult.ERROR);
        }

        private void SendCallback(AdManager.AdRequestResult result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }



    /// <summary>
    /// Like the interstitial playback callback, it stores the started ad for its placement id at
    /// finish.
    /// </summary>
    private class RewardedVideoAdCallback : AdCallback
    {
        private Ad rewardedAd;
        private Action<string, AdStatus, AdManager.RewardedVideoResult> callback;

        public RewardedVideoAdCallback(Action<string, AdStatus, AdManager.RewardedVideoResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdStarted(Ad ad)
        {
            rewardedAd = ad;

            if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                //should trigger pause game
            }
        }

        /// <summary>
        /// Maps the finish result. With status OK, the message is compared with the
        /// RewardedVideoResult names, and unmatched text gives NONE; any other status becomes
        /// ERROR.
        /// </summary>
        public void OnAdFinished(AdResult result)
        {
            if (result.AdFormat == AdFormat.REWARDED_VIDEO)
            {
                if (result.Status == AdStatus.OK)
                {
                    if (result.Message.Equals(AdManager.RewardedVideoResult.CLOSE_FINISHED.ToString()))
                    {
                        SendCallback(rewardedAd.PlacementId, result.Status, AdManager.RewardedVideoResult.CLOSE_FINISHED);
                    }
                    else if (result.Message.Equals(AdManager.RewardedVideoResult.CLOSE_ABORTED.ToString()))
                    {
                        SendCallback(rewardedAd.PlacementId, result.Status, AdManager.RewardedVideoResult.CLOSE_ABORTED);
                    }
                    else if (result.Message.Equals(AdManager.RewardedVideoResult.ERROR.ToString()))
                    {
                        SendCallback(rewardedAd.PlacementId, result.Status, AdManager.RewardedVideoResult.ERROR);
                    }
                    else
                    {
                        SendCallback(rewardedAd.PlacementId, result.Status, AdManager.RewardedVideoResult.NONE);
                    }
                }
                else
                {
                    SendCallback(rewardedAd.PlacementId, result.Status, AdManager.RewardedVideoResult.ERROR);
                }
            }
        }

        private void SendCallback(string placementId, AdStatus status, AdManager.RewardedVideoResult result)
        {
            if (callback != null)
            {
                callback(placementId, status, result);
            }
        }
    }

    /// <summary>
    /// Holds the current banner. Each fill or no-fill destroys the previous banner before
    /// reporting, so at most one banner object is kept.
    /// </summary>
    private class BannerAdRequestCallback : RequestCallback
    {
        public BannerAd bannerAd;
        private Action<AdManager.AdRequestResult> callback;

        public bool canShow = true; //always show banner ad at start, if ad requested during game, we have to hide it

        public BannerAdRequestCallback(Action<AdManager.AdRequestResult> callback)
        {
            this.callback = callback;
        }

        public void OnAdAvailable(Ad ad)
        {
            Destroy();

            if (ad.AdFormat == AdFormat.BANNER)
            {
                bannerAd = ad as BannerAd;
                callback(AdManager.AdRequestResult.FILLED);
            }
        }

        public void OnAdNotAvailable(AdFormat adFormat)
        {
            if (adFormat == AdFormat.BANNER)
            {
                Destroy();
                callback(AdManager.AdRequestResult.NO_FILL);
            }
        }

        public void OnRequestError(RequestError error)
        {
            callback(AdManager.AdRequestResult.ERROR);
        }

        /// <summary>
        /// Releases the SDK banner and clears the field, so ShowBannerAd will request a new one.
        /// </summary>
        private void Destroy()
        {
            if (bannerAd != null)
            {
                bannerAd.Destroy();
                bannerAd = null;
            }
        }
    }

    #endregion
}
