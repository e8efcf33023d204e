/*
 * Counts app sessions and opens external pages. A session is counted in Start, and again when the
 * app resumes after at least 60 seconds away. The count is stored in PlayerPrefs and announced
 * through OnSessionCountChanged. The page openers try an app URI first and use the pause callback
 * to detect that another app took focus. If nothing took focus within one second, they open a web
 * URL instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Utils : MonoBehaviour
{

    public delegate void SessionEvent();
    public static event SessionEvent OnSessionCountChanged;

    public static Utils instance;

    public static string StorePageURL { get { return storePageURL; } }
    static string storePageURL;

    public static string StorePageURLRate { get { return storePageURLRate; } }
    static string storePageURLRate;

    private bool started = false;

    DateTime pauseTime;
    bool leftApp;
    bool leftApp2;// twitter-page

    /// <summary>
    /// These flags stop a second coroutine for the same page from starting while one is still
    /// waiting.
    /// </summary>
    private bool facebookPageOppening;
    private bool twitterOppening;
    private bool youtubePageOpening;


    IEnumerator OpenFacebookPageRoutine()
    {
        facebookPageOppening = true;
        leftApp = false;

        // If an app handles the URI, the game pauses during the wait and OnApplicationPause sets
        // leftApp, so the web fallback is skipped; otherwise leftApp stays false and the web page
        // opens.
        Application.OpenURL("fb://page/100000000000000"); 
        // A realtime wait lets the one-second window still elapse when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(1f);
        if (leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/100000000000000/");
        }
        facebookPageOppening = false;
        yield return null;
    }

    IEnumerator OpenTwitterPageRoutine()
    {
        twitterOppening = true;
        leftApp2 = false;

        Application.OpenURL("twitter://user?screen_name=examplestudio");

        yield return new WaitForSecondsRealtime(1f);
        if (leftApp2)
        {
            leftApp2 = false;
        }
        else
        {
            Application.OpenURL("https://www.twitter.com/examplestudio/");
        }
        twitterOppening = false;
        yield return null;
    }

    IEnumerator OpenYoutubePageRoutine()
    {
        youtubePageOpening = true;

        Application.OpenURL("http://www.youtube.com/examplestudio");
        // This wait uses scaled time, unlike the other two routines; the flag clears only after it
        // elapses.
        yield return new WaitForSeconds(1f);
        yield return null;

        youtubePageOpening = false;
    }

    public void OpenFacebookPage()
    {

        if (!facebookPageOppening)
        {
            StartCoroutine(OpenFacebookPageRoutine());
        }
    }

    public void OpenTwitterPage()
    {

        if (!twitterOppening)
        {
            StartCoroutine(OpenTwitterPageRoutine());
        }
    }

    public void OpenYoutubePage()
    {
        if (!youtubePageOpening)
        {
            StartCoroutine(OpenYoutubePageRoutine());
        }
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);//one instance stuff
        }
        else
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        storePageURL = "http://play.google.com/store/apps/details?id=" + Application.identifier;
        storePageURLRate = "market://details?id=" + Application.identifier;
            
        started = true;
        // The launch itself counts as one session.
        SessionCount += 1;
    }

    public int SessionCount
    {
        get { return PlayerPrefs.GetInt("AppSessionCount", 0); }

        // The setter is private so only this class moves the count; each assignment fires
        // OnSessionCountChanged.
        private set
        {
            PlayerPrefs.SetInt("AppSessionCount", value);

            if (OnSessionCountChanged != null)
            {
                OnSessionCountChanged();
            }
        }
    }


    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            pauseTime = DateTime.Now;
            leftApp = true;
            leftApp2 = true;
        }
        else
        {
            // The started check keeps a resume that comes before Start has run from being counted.
            // For example, a 65-second pause adds a session and a 59-second pause does not.
            if (started)
            {
                if ((DateTime.Now - pauseTime).TotalSeconds >= 60)
                {
                    SessionCount += 1;
                }
            }
        }
    }

}
