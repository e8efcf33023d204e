/*
 * Signs the player in to Play Games through Unity's Social API, pushes three best values to
 * leaderboards and reports achievement progress. Whether the player was signed in is kept in
 * PlayerPrefs across launches: OnApplicationPause writes it and Start reads it to decide on a
 * silent sign-in. Every send or show call checks the live authentication state first. The show
 * calls sign in on demand, and the leaderboard path pushes the bests saved in SaveManager before
 * opening the UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Events;

public class SocialPlatformsManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to wake; later copies destroy their own GameObject, so this keeps
    /// pointing at the first one.
    /// </summary>
    public static SocialPlatformsManager instance;

   
    [HideInInspector] private string scoreLeaderboardID;
    private string surviveTimeLeaderboardID;
    private string killCountboardID;

    bool IsAuthenticated
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    /// <summary>
    /// Stored as 1 or 0 under the "Logedin" key, so unlike IsAuthenticated it survives a restart.
    /// </summary>
    public bool isLogedin
    {
        get
        {
            return (PlayerPrefs.GetInt("Logedin", 0) == 1);
        }
        set
        {
            PlayerPrefs.SetInt("Logedin", value ? 1 : 0);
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

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Copying the live state on pause stores a sign-out made during the session before the
            // app leaves the foreground.
            isLogedin = IsAuthenticated;
        }
    }

    // Use this for initialization
    void Start()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate must run before any Social call so those calls go to Play Games.
        PlayGamesPlatform.Activate();

        scoreLeaderboardID = "YOUR_SCORE_LEADERBOARD_ID";
        surviveTimeLeaderboardID = "YOUR_SURVIVE_TIME_LEADERBOARD_ID";
        killCountboardID = "YOUR_KILL_COUNT_LEADERBOARD_ID";

        
        // Only players who were signed in last time are signed in automatically.
        if (isLogedin)
        {
            Authenticate();
        }
    }

    /// <summary>
    /// The callback runs only when a sign-in attempt is made; if the user is already authenticated,
    /// nothing is called. A failed attempt leaves isLogedin unchanged.
    /// </summary>
    public void Authenticate(System.Action<bool> callback = null)
    {

        if (!IsAuthenticated)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    isLogedin = true;
                }

                if (callback != null)
                {
                    callback(success);
                }

            }); ;
        }
    }

    public void SendHighscore(int score, System.Action<bool> callback = null)
    {
        // While signed out, the value is dropped with no retry.
        if (IsAuthenticated)
        {
            Social.ReportScore(score, scoreLeaderboardID, (bool sended) =>
            {
            });
        }
    }

    public void SendBestSurviveTime(int surviveTime, System.Action<bool> callback = null)
    {
        if (IsAuthenticated)
        {
            Social.ReportScore(surviveTime,surviveTimeLeaderboardID, (bool sended) => 
            {
            });
        }
    }

    public void SendKillCount(int killCount, System.Action<bool> callback = null)
    {

        if (IsAuthenticated)
        {
            Social.ReportScore(killCount, killCountboardID, (bool sended) =>
            {
            });
        }
    }

    public void ShowLeaderboard()
    {
        if (IsAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            // After a fresh sign-in, the saved bests are pushed first so the board includes them.
            Authenticate((bool authResult) =>
            {
                if (authResult)
                {
                    SendDatasToStore();
                    Social.ShowLeaderboardUI();
                }
            });
        }

    }

    public void ShowAchievements()
    {
        if (IsAuthenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            Authenticate((bool auth) =>
            {
                if (auth)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }
    }

    public void ReportProgress(string achievemetId, float progress)
    {
        if (IsAuthenticated)
        {
            // Progress is a percentage, so 100 marks the achievement complete; the result is only
            // logged.
            Social.ReportProgress(achievemetId, progress, (bool sended) =>
            {

                if (sended) {
                    Debug.Log("achivement progress : SUCCESS");
                }
                else
                {
                    Debug.Log("achivement progress : FAIL");
                }

            });
        }
    }

    public void SendDatasToStore()
    {
        SendHighscore(SaveManager.Instance.state.bestScore);
        SendBestSurviveTime(SaveManager.Instance.state.bestSurviveTime);
        SendKillCount(SaveManager.Instance.state.bestKill);
    }

    /// <summary>
    /// Each value is an achievement's threshold: with {a:10, b:50} and count 30, only a is reported
    /// complete.
    /// </summary>
    void ReportListedAchievements(Dictionary<string,int> dict,int count)
    {
        foreach (KeyValuePair<string,int> pair in dict)
        {
            if (pair.Value <= count)
            {
                ReportProgress(pair.Key, 100.00f);
            }
        }
    }
}
