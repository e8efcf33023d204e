/*
 * Drives the menu and end-of-round screens: social sharing, settings and screen orientation, the
 * skins screen, the revive flow backed by rewarded video ads, and the scoreboards. Most UI changes
 * are applied twice, once to a landscape object and once to its portrait twin whose name ends in
 * 2, and orientationType picks the twin where only one is touched. Revival starts in
 * ShowIncentivizedAd; the ad result event then either calls revive, which restarts play and
 * restores the temp stats, or CloseRevive(false), which returns to the dead scene. printScores and
 * printScores2 rebuild the two leaderboards from the ninjas list and share playerRank and
 * playerCount. The tutorial predicates gate steps on the tutorial player's current frame.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;


public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static constructor, so these counts are set before any GameManager instance exists;
    /// printScores reads NUMBER_OF_NINJAS to pick a fallback rank.
    /// </summary>
    static GameManager()
    {
        NUMBER_OF_NINJAS = 27;
        NUMBER_OF_SPAWNINGPIECES = 100;
        NUMBER_OF_LITTLE_GREENPIECES = 15;
        NUMBER_OF_BIG_GREENPIECES = 5;
        NUMBER_OF_SPAWNINGTREE = 3;
        startBiggerTreshold = 500;
    }

    // Sharing!
    public void shareScreenShotFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_Facebook_Screenshot");
        // The preloader is hidden again as soon as FacebookShare returns, so it only covers the
        // time spent inside that call.
        MNP.ShowPreloader("Please Wait", "Loading...");
        string message = "Hey! Look at that awesome screenshot from #goonsio !" + Utils.StorePageURL;

        // Both share paths post CaptureScreenshot.instance.ScreenshotWithLogoTexture, so a
        // screenshot must already exist on that instance when this is called.
        UM_ShareUtility.FacebookShare(message, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }
    public void shareScreenShotTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_Twitter_Screenshot");
        MNP.ShowPreloader("Please Wait", "Loading...");
        string message = "Hey! Look at that awesome screenshot from #goonsio ! " + Utils.StorePageURL;
        UM_ShareUtility.TwitterShare(message, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }
    /// <summary>
    /// Shares only text; unlike the screenshot shares it shows no preloader and attaches no image.
    /// </summary>
    public void shareGame()
    {
        AnalyticManager.SendEvent("UI_Button_Share_Game_Link");
        string subject = "Share...";
        string body = "Check out this game I have just found ! #goonsio " + Utils.StorePageURL;
        UM_ShareUtility.ShareMedia(subject, body);
    }
    /// <summary>
    /// Posts the same screenshot texture as shareScreenShotFacebook; only the message and the
    /// analytics event name differ.
    /// </summary>
    public void shareSkinOnFacebook()
    {
        AnalyticManager.SendEvent("UI_Button_facebook_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        string message = "Hey! Check out #goonsio ! I've got a new skin ! " + Utils.StorePageURL;

        UM_ShareUtility.FacebookShare(message, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }
    public void shareSkinOnTwitter()
    {
        AnalyticManager.SendEvent("UI_Button_twitter_SkinShare");
        MNP.ShowPreloader("Please Wait", "Loading...");
        string message = "Hey! Check out #goonsio ! I've got a new skin ! " + Utils.StorePageURL;
        UM_ShareUtility.TwitterShare(message, CaptureScreenshot.instance.ScreenshotWithLogoTexture);
        MNP.HidePreloader();
    }
    /// <summary>
    /// Pairs a skin name with its GameObject; [Serializable] lets Unity store lists of it on this
    /// component.
    /// </summary>
    [Serializable]
    public class UnlockedSkin
    {
        public string skinName;
        public GameObject skin;
    }

    /// <summary>
    /// Per-skin look data: the tint color and the sword sprites, looked up by name through GetSkin.
    /// </summary>
    [Serializable]
    public class SkinRefList
    {
        public string skinName;
        public Color skinColor;
        public Sprite swordSprite;
        public Sprite swordGlowSprite;

        public string SkinName
        {
            get
            {
                return skinName;
            }
            set
            {
                skinName = value;
            }
        }
    }

    /// <summary>
    /// Linear search of skinRefList for the first entry whose SkinName equals skinName under
    /// string.Equals, which is case-sensitive; returns null when nothing matches, so callers must
    /// check for null.
    /// </summary>
    SkinRefList GetSkin(string skinName)
    {
        for (int i = 0; i < skinRefList.Count; i++)
            if (skinRefList[i].SkinName.Equals(skinName))
                return skinRefList[i];
        return null;
    }

    //for screenshot waiter
    bool screenshotTaken = false;

    /// <summary>
    /// Resets the rate UI in both layouts, then shows at most one pending skin unlock from each
    /// queue per call.
    /// </summary>
    public void closeRatePopup()
    {
        ratePopUpShowed = false;
        ratePopUp.SetActive(false);
        rateButton.SetActive(true);
        shareGameButton.SetActive(false);
        ratePopUp2.SetActive(false);
        rateButton2.SetActive(true);
        shareGameButton2.SetActive(false);
        isRated = false;

        if (unlockedSkinList.Count > 0)
        {
            // unlockedSkinList holds indexes into skinsList; the front entry is shown first and
            // only then removed, so a queue of [4, 7] shows skin 4 now and leaves [7] for the next
            // call.
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }
        if (unlockedSkinList2.Count > 0)
        {
            getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
            unlockedSkinList2.Remove(unlockedSkinList2[0]);
        }
        // With no screenshot pending, both dead scenes are re-enabled directly.
        if (screenshotTaken)
            getScreenshotScreen();
        else
        {
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
        }
    }
    public void getSettingsScene()
    {

        Debug.Log("===============退出游戏");
        // Sends the u3dToJava_exit message with no payload to the Android side through
        // gmTerminator.gm; no settings UI is opened here.
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_exit", null);
    }

    /// <summary>
    /// Switches both settings panels from the lock view to the rotate prompt and unlocks all four
    /// autorotation directions so the device can turn freely; orientationChecker then runs as a
    /// coroutine.
    /// </summary>
    public void changeOrientation()
    {
        settingsChangeOrientationButton.SetActive(false);
        settingsOkButton.SetActive(true);
        lockOpenAnimation.gameObject.SetActive(false);
        orientationAnimation.gameObject.SetActive(true);
        settingsLockImage.SetActive(false);
        settingsRotateText.SetActive(true);

        settingsChangeOrientationButton2.SetActive(false);
        settingsOkButton2.SetActive(true);
        lockOpenAnimation2.gameObject.SetActive(false);
        orientationAnimation2.gameObject.SetActive(true);
        settingsLockImage2.SetActive(false);
        settingsRotateText2.SetActive(true);

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        StartCoroutine(orientationChecker());
    }

    /// <summary>
    /// Returns to the screen given by settingsType: 0 main, 1 dead scene, 2 starts a game; any
    /// other value reopens nothing.
    /// </summary>
    public void closeSettingsScene()
    {
        settingsScene.SetActive(false);
        settingsScene2.SetActive(false);
        if (settingsType == 0)
        {
            mainScene.SetActive(true);
            mainScene2.SetActive(true);
        }
        else if (settingsType == 1)
        {
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
        }
        else if (settingsType == 2)
        {
            startGame();
        }

        // LANDSCAPE allows only the two landscape directions and PORTRAIT only the two portrait ones.
        if (orientationType == OrientationType.LANDSCAPE)
        {
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
        }
        else if (orientationType == OrientationType.PORTRAIT)
        {
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
        }
        // The OrientationType enum is sent as its numeric value cast to float.
        AnalyticManager.SendEvent("UI_Orientation_Select", (float)orientationType);
        // Below code will refresh the skeleton
        StartCoroutine(SetSkinButtonAnimation(orientationType));
    }

    IEnumerator orientationChanger()
    {
        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// Raises the drag threshold to 50 pixels while skins are browsed; closeSkinsScene puts it back
    /// to 15. Only the layout matching orientationType is opened, and its slider is reset to the
    /// origin.
    /// </summary>
    public void getSkinsScene()
    {
        eventSystem.pixelDragThreshold = 50;
        if (orientationType == OrientationType.LANDSCAPE)
        {
            deadScene.SetActive(false);
            skinsSlider.localPosition = new Vector3(0f, 0f, 0f);
            skinsScene.SetActive(true);
        }
        else if (orientationType == OrientationType.PORTRAIT)
        {
            deadScene2.SetActive(false);
            skinsSlider2.localPosition = new Vector3(0f, 0f, 0f);
            skinsScene2.SetActive(true);
        }
    }

    /// <summary>
    /// Closes both layouts and shows both dead scenes regardless of orientation, then refreshes the
    /// skin button animation.
    /// </summary>
    public void closeSkinsScene()
    {
        eventSystem.pixelDragThreshold = 15;
        skinsScene.SetActive(false);
        deadScene.SetActive(true);
        skinsScene2.SetActive(false);
        deadScene2.SetActive(true);
        StartCoroutine(SetSkinButtonAnimation(orientationType));
    }

    /// <summary>
    /// Copies the temp score and kill count, which revive later restores, into both revive popups
    /// before showing them.
    /// </summary>
    private void getRevivePopup()
    {
        reviveScoreText.text = tempPlayerScore.ToString();
        reviveKillText.text = tempPlayerKill.ToString();
        getPreviousLevelPopup.SetActive(true);

        reviveScoreText2.text = tempPlayerScore.ToString();
        reviveKillText2.text = tempPlayerKill.ToString();
        getPreviousLevelPopup2.SetActive(true);
    }

    /// <summary>
    /// The success path of CloseRevive leaves the revive title as it is.
    /// </summary>
    public void CloseGetPreviousLevelPopup()
    {
        StartCoroutine(CloseRevive(true));
    }

    /// <summary>
    /// Waits one frame before swapping popups. On failure the revive title is also reset; both
    /// paths end on the results.
    /// </summary>
    IEnumerator CloseRevive(bool isSuccess = true)
    {
        // Waiting for end of frame delays the popup swap until the current frame has rendered.
        yield return new WaitForEndOfFrame();
        if (isSuccess)
        {
            getPreviousLevelPopup.SetActive(false);
            getPreviousLevelPopup2.SetActive(false);
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
            StartCoroutine(closeGetPreviousLevelPopup(isSuccess));
        }
        else
        {
            getPreviousLevelPopup.SetActive(false);
            getPreviousLevelPopup2.SetActive(false);
            reviveText.GetComponent<Text>().text = Strings.reviveTitle;
            reviveText2.GetComponent<Text>().text = Strings.reviveTitle;
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
            StartCoroutine(closeGetPreviousLevelPopup(isSuccess));
        }
    }

    /// <summary>
    /// Subscriptions are removed in OnDisable, so each enable adds exactly one handler per event
    /// and a disabled manager gets no ad callbacks.
    /// </summary>
    public void OnEnable()
    {
        AdManager.OnRewardedAdResult += AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved += AdManager_OnRewardedAdRemoved;
        AdManager.OnBannerShow += AdManager_OnBannerShow;
    }

    public void OnDisable()
    {
        AdManager.OnRewardedAdResult -= AdManager_OnRewardedAdResult;
        AdManager.OnRewardedAdRemoved -= AdManager_OnRewardedAdRemoved;
        AdManager.OnBannerShow -= AdManager_OnBannerShow;
    }

    // Incentivized functions
    public void ShowIncentivizedAd()
    {
        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);
        AdManager.Instance.ShowRewardedAd();
    }

    public void revive()
    {
        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);
        // Clears the start-bigger flag both in memory and in PlayerPrefs.
        isStartBiggerReady = false;
        PlayerPrefs.SetInt("StartBiggerReady", 0);
        playerController.isStartingFromRevive = true;
        // startGame(true) runs before the stats are copied back, so the saved temp values are what
        // remain even if startGame assigns these fields.
        startGame(true);
        playerSwordSize = tempPlayerSwordSize;
        playerKillCount = tempPlayerKill;
        playerDieTime = tempPlayerDieTime;
        playerScore = tempPlayerScore;
        // Afterwards the temp stats are cleared and the sword size drops to minSwordSize, so a
        // second revive cannot restore the same run.
        playerController.getPreviousLevel(tempPlayerScore);
        tempPlayerScore = 0;
        tempPlayerKill = 0;
        tempPlayerDieTime = 0;
        tempPlayerSwordSize = minSwordSize;
    }

    // Incentivized Video AD Rewarded Events
    private void AdManager_OnRewardedAdResult(string placementId, FyberPlugin.AdStatus status, AdManager.RewardedVideoResult result)
    {
        // Only CLOSE_FINISHED revives; any other result, such as a skipped or failed ad, goes back
        // to the dead scene through CloseRevive(false), which also resets the revive title.
        if (result == AdManager.RewardedVideoResult.CLOSE_FINISHED)
        {
            revive();
            AnalyticManager.SendEvent("AD_Revive_Showed");
        }
        else
        {
            StartCoroutine(CloseRevive(false));
            AnalyticManager.SendEvent("AD_Revive_Not_Showed");
        }
    }

    // Incentivized Video AD Removed Event ( when you close the add , after completion )
    private void AdManager_OnRewardedAdRemoved()
    {
        // Acts only if a revive popup is still open, and closes it through the success path of
        // CloseRevive.
        if (getPreviousLevelPopup.activeSelf || getPreviousLevelPopup2.activeSelf)
            CloseGetPreviousLevelPopup();
    }

    private void AdManager_OnBannerShow()
    {
        // The portrait dead-scene title is hidden on every banner show, even when the dead scene
        // is not open.
        portraitDeadSceneTitle.SetActive(false);
        if (scoreboard2.activeSelf)//portrait and dead
        {
            StartCoroutine(bannerShowed());
        }
    }

    IEnumerator bannerShowed()
    {
        yield return new WaitForEndOfFrame();
    }

    public void SendAnalyticEvent(string eventName)
    {
    }

    /// <summary>
    /// Builds parallel id, score and name lists from ninjas, sorts them by score and fills the
    /// landscape leaderboard. It reads ids[0] through ids[2], and ids[3] when playerCount becomes
    /// 4, so ninjas must hold at least four entries.
    /// </summary>
    public void printScores()
    {
        ids.Clear();
        scores.Clear();
        names.Clear();
        for (int i = 0; i < ninjas.Count; i++)
        {
            scores.Add(ninjas[i].score);
            ids.Add(ninjas[i].ninjaId);
            names.Add(ninjas[i].ninjaName);
        }
        // Turning logEnabled off mutes Unity's default logger, so the Debug.Log calls below and
        // any later ones stay silent until it is turned back on.
        Debug.logger.logEnabled = false;
        Debug.Log("InAndroid========1========" + "ids[0]==" + ids[0] + "=====ids.count=="+ids.Count + "=====ninjas.count==" +ninjas.Count);

        // Selection sort, highest score first: each pass finds the largest score from i onward and
        // swaps it into place, moving ids and names with it. Because the test is a strict >, ties
        // keep their order; for scores [5, 9, 9], pass 0 picks index 1 to give [9, 5, 9], and pass
        // 1 picks index 2 to give [9, 9, 5].
        for (int i = 0; i < scores.Count; i++)
        {
            max = scores[i];
            maxIndex = i;
            for (int j = i; j < scores.Count; j++)
            {
                if (scores[j] > max)
                {
                    max = scores[j];
                    maxIndex = j;
                }
            }
            tempScore = scores[i];
            scores[i] = scores[maxIndex];
            scores[maxIndex] = tempScore;
            tempId = ids[i];
            ids[i] = ids[maxIndex];
            ids[maxIndex] = tempId;
            tempName = names[i];
            names[i] = names[maxIndex];
            names[maxIndex] = tempName;

            // The player's rank is taken from the sorted position only once the score is nonzero,
            // and the player's first-rank cursor follows that rank.
            if (ids[i] == player.ninjaId)
            {
                if (playerScore != 0)
                {
                    playerRank = i + 1;
                }
                if (playerRank != 1)
                {
                    player.firstRankCursor.SetActive(false);
                }
                else
                {
                    player.firstRankCursor.SetActive(true);
                }
            }
        }

        // A zero-score player gets a random rank once per flag: Range with int bounds excludes the
        // upper one, so with 27 ninjas the rank falls between 22 and 27.
        if (playerScore == 0 && !firstRankFlag)
        {
            firstRankFlag = true;
            playerRank = UnityEngine.Random.Range(NUMBER_OF_NINJAS - 5, NUMBER_OF_NINJAS + 1);
        }

        playerCount = 3; // scoreboardda kac nolu siralamaya kadar gosterilecegi ayarlaniyor.

        // playerCount becomes 4 when the player is in the top three and stays 3 otherwise.
        for (int i = 0; i < 3; i++)
        {
            Debug.Log("InAndriod=========2=======" +     "ids[0]==" + ids[0] + "=====ids.count==" + ids.Count);
            if (ids[i] == player.ninjaId)
            {
                playerCount = 4;
            }
        }

        for (int i = 0; i < playerCount; i++)
        {
            if (i == 0)
            {
                // Only the ninja whose id sorted first keeps its first-rank cursor visible.
                for (int j = 0; j < ninjas.Count; j++)
                {
                    if (ids[0] == ninjas[j].ninjaId)
                        ninjas[j].firstRankCursor.SetActive(true);
                    else
                        ninjas[j].firstRankCursor.SetActive(false);
                }
            }

            // In this branch rows 0 to 3 show sorted entries and the player's row is highlighted
            // white; in the other branch rows 0 to 2 are grey and row 3 is rewritten each pass
            // with the player's own rank, name and score.
            if (playerCount == 4)
            {
                if (ids[i] == player.ninjaId)
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    leaderboardNames[i].color = Color.white;
                    leaderboardScores[i].color = Color.white;
                }
                else
                {
                    leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    leaderboardNames[i].color = greyColor;
                    leaderboardScores[i].color = greyColor;
                }
                // Names of 13 or more characters are cut to their first 12 plus a dot, so a
                // 15-character name shows as 12 characters and ".".
                if (names[i].Length < 13)
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                else
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                leaderboardScores[i].text = string.Empty + scores[i];
            }
            else
            {
                leaderBoard.GetChild(i).GetChild(0).gameObject.SetActive(false);
                leaderboardNames[i].color = greyColor;
                leaderboardScores[i].color = greyColor;
                if (names[i].Length < 13)
                    leaderboardNames[i].text = (i + 1) + ". " + names[i];
                else
                    leaderboardNames[i].text = (i + 1) + ". " + names[i].Substring(0, 12) + ".";
                leaderboardScores[i].text = string.Empty + scores[i];

                leaderBoard.GetChild(3).GetChild(0).gameObject.SetActive(true);
                leaderboardNames[3].color = Color.white;
                leaderboardScores[3].color = Color.white;
                if (player.ninjaName.Length < 13)
                    leaderboardNames[3].text = playerRank + ". " + player.ninjaName;
                else
                    leaderboardNames[3].text = playerRank + ". " + player.ninjaName.Substring(0, 12) + ".";
                leaderboardScores[3].text = string.Empty + playerScore;

            }
        }

        // The die time is cast to int, so 42.9 seconds shows as 42.
        playerboardKillText.text = playerKillCount.ToString();
        playerboardTimeText.text = ((int)playerDieTime).ToString();
    }

    /// <summary>
    /// Same ranking and layout as printScores, applied to the portrait leaderboard with its own
    /// lists and firstRankFlag2, but sharing playerRank and playerCount. Unlike printScores, it
    /// does not set the player's first-rank cursor inside the sort loop.
    /// </summary>
    public void printScores2()
    {
        ids2.Clear();
        names2.Clear();
        scores2.Clear();
        for (int i = 0; i < ninjas.Count; i++)
        {
            scores2.Add(ninjas[i].score);
            names2.Add(ninjas[i].ninjaName);
            ids2.Add(ninjas[i].ninjaId);
        }
        for (int i = 0; i < scores2.Count; i++)
        {
            max2 = scores2[i];
            maxIndex2 = i;
            for (int j = i; j < scores2.Count; j++)
            {
                if (scores2[j] > max2)
                {
                    max2 = scores2[j];
                    maxIndex2 = j;
                }
            }
            tempScore2 = scores2[i];
            scores2[i] = scores2[maxIndex2];
            scores2[maxIndex2] = tempScore2;
            tempId2 = ids2[i];
            ids2[i] = ids2[maxIndex2];
            ids2[maxIndex2] = tempId2;
            tempName2 = names2[i];
            names2[i] = names2[maxIndex2];
            names2[maxIndex2] = tempName2;

            if (ids2[i] == player.ninjaId)
            {
                if (playerScore != 0)
                {
                    playerRank = i + 1;
                }
            }
        }

        if (playerScore == 0 && !firstRankFlag2)
        {
            firstRankFlag2 = true;
            playerRank = UnityEngine.Random.Range(NUMBER_OF_NINJAS - 5, NUMBER_OF_NINJAS + 1);
        }

        playerCount = 3; // scoreboardda kac nolu siralamaya kadar gosterilecegi ayarlaniyor.

        for (int i = 0; i < 3; i++)
        {
            if (ids2[i] == player.ninjaId)
            {
                playerCount = 4;
            }
        }
        for (int i = 0; i < playerCount; i++)
        {
            if (i == 0)
            {
                for (int j = 0; j < ninjas.Count; j++)
                {
                    if (ids2[0] == ninjas[j].ninjaId)
                        ninjas[j].firstRankCursor.SetActive(true);
                    else
                        ninjas[j].firstRankCursor.SetActive(false);
                }
            }
            if (playerCount == 4)
            {
                if (ids2[i] == player.ninjaId)
                {
                    leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    leaderboardNames2[i].color = Color.white;
                    leaderboardScores2[i].color = Color.white;
                }
                else
                {
                    leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    leaderboardNames2[i].color = greyColor;
                    leaderboardScores2[i].color = greyColor;
                }
                if (names2[i].Length < 13)
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i];
                else
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i].Substring(0, 12) + ".";
                leaderboardScores2[i].text = string.Empty + scores2[i];
            }
            else
            {
                leaderBoard2.GetChild(i).GetChild(0).gameObject.SetActive(false);
                leaderboardNames2[i].color = greyColor;
                leaderboardScores2[i].color = greyColor;
                if (names2[i].Length < 13)
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i];
                else
                    leaderboardNames2[i].text = (i + 1) + ". " + names2[i].Substring(0, 12) + ".";
                leaderboardScores2[i].text = string.Empty + scores2[i];

                leaderBoard2.GetChild(3).GetChild(0).gameObject.SetActive(true);
                leaderboardNames2[3].color = Color.white;
                leaderboardScores2[3].color = Color.white;
                if (player.ninjaName.Length < 13)
                    leaderboardNames2[3].text = playerRank + ". " + player.ninjaName;
                else
                    leaderboardNames2[3].text = playerRank + ". " + player.ninjaName.Substring(0, 12) + ".";
                leaderboardScores2[3].text = string.Empty + playerScore;
            }
        }

        playerboardKillText2.text = playerKillCount.ToString();
        playerboardTimeText2.text = ((int)playerDieTime).ToString();
    }

    /// <summary>
    /// Polls every 0.8 seconds for an object named WWWOBJ and copies the text of its WWW component
    /// into myapk_ID. It keeps polling while myapk_ID is empty, and it also keeps polling if the
    /// text it reads is itself empty.
    /// </summary>
    public IEnumerator WaitForApkId()
    {
        while (myapk_ID == "")
        {
            if (GameObject.Find("WWWOBJ") != null)
            {
                myapk_ID = GameObject.Find("WWWOBJ").GetComponent<WWW>().text;
            }
            yield return new WaitForSeconds(0.8f);
        }
        Debug.Log("Opening Call Back!!" + "http://promo.example/page?id=");
    }

    /// <summary>
    /// True only on exactly frame 0.
    /// </summary>
    bool TutorialCanStart()
    {
        return tutorialPlayer.frame == 0;
    }

    /// <summary>
    /// The thresholds rise from 18 to 23, 106, 147 and 152, and each check uses &gt;=, so once a
    /// later step tests true every earlier step also does while the frame keeps advancing.
    /// </summary>
    bool TutorialAttackPressed()
    {
        return tutorialPlayer.frame >= 18;
    }

    bool TutorialAttackReleased()
    {
        return tutorialPlayer.frame >= 23;
    }

    bool TutorialAttackDone()
    {
        return tutorialPlayer.frame >= 106;
    }

    bool TutorialBlinkPressed()
    {
        return tutorialPlayer.frame >= 147;
    }

    bool TutorialBlinkReleased()
    {
        return tutorialPlayer.frame >= 152;
    }
}
