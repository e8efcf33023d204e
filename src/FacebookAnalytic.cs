/*
 * Starts the Facebook SDK when the component wakes and whenever the app resumes, then activates
 * the app and requests app-link and deferred deep-link data. Either request that returns a URL
 * reports a GameAnalytics design event. Awake and resume share the initCalled flag, which stays
 * set until the Init callback clears it, so a resume during a pending Init does not start a second
 * one.
 */
using GameAnalyticsSDK;
using System.Collections.Generic;
using UnityEngine;

public class FacebookAnalytic : MonoBehaviour
{
    private bool initCalled = false;
    void Awake()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            initCalled = true;
            Facebook.Unity.FB.Init(delegate
            {
                ActivateFacebook();
                initCalled = false;
            });
        }
        else
        {
            ActivateFacebook();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is returning to the foreground.
        if (!pauseStatus)
        {
            if (!Facebook.Unity.FB.IsInitialized)
            {
                // A pending Init will activate the app from its own callback, so nothing more is
                // needed here.
                if (!initCalled)
                {
                    initCalled = true;
                    Facebook.Unity.FB.Init(delegate
                    {
                        ActivateFacebook();
                        initCalled = false;
                    });
                }
            }
            else
            {
                ActivateFacebook();
            }
        }
    }
    private void ActivateFacebook()
    {
        Facebook.Unity.FB.ActivateApp();
        Facebook.Unity.FB.GetAppLink(GetAppLinkCallback);
        Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
    }

    /// <summary>
    /// Null value and parameters go straight to the SDK, so a bare event name can be logged.
    /// </summary>
    public void LogEvent(string eventName, float? valToSum = null, Dictionary<string, object> parameters = null)
    {
        Facebook.Unity.FB.LogAppEvent(eventName, valToSum, parameters);
    }

    void DeepLinkCallback(Facebook.Unity.IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Url))
        {
            GameAnalytics.NewDesignEvent("FromDeepLink");
        }
    }

    void GetAppLinkCallback(Facebook.Unity.IAppLinkResult result)
    {
        if (!string.IsNullOrEmpty(result.Url))
        {
            GameAnalytics.NewDesignEvent("GetLinkCallback");
        }
    }
}
