/*
 * Ends a run and moves the player to the next screen. OnRunFinished saves the run's stats and any
 * new records. It also queues skins whose unlock rules the run met, then chooses a rate popup, a
 * screenshot screen, a revive offer, or the results scene (with an optional interstitial ad
 * first). unlockedSkinList and unlockedSkinList2 are filled by OnRunFinished; each later pass
 * through OnRunFinished or getPreviousLevel shows and removes at most the head of each list. The
 * temp* stats are saved before a revive offer or screenshot screen and zeroed again by
 * getPreviousLevel. Warning CS0414 (private field assigned but never read) is turned off for this
 * file.
 */
#pragma warning disable 0414
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Firebase;
using PathologicalGames;
using Spine;
using Spine.Unity;
using Facebook.Unity;
using FyberPlugin;

public partial class GameManager : MonoBehaviour
{
    #region Public Functions

    /// <summary>
    /// Hides both UI canvases and waits two wfeof yields before turning back on only the canvas
    /// that matches the current orientation. Both results scenes are then turned on, whatever the
    /// orientation.
    /// </summary>
    public IEnumerator restartGame()
    {
        UICanvasPortrait.SetActive(false);
        UICanvasLandscape.SetActive(false);

        yield return wfeof;
                
        yield return wfeof;

        if (orientationType == OrientationType.PORTRAIT)
        {
            UICanvasPortrait.SetActive(true);
        }
        else
        {
            UICanvasLandscape.SetActive(true);
        }

        deadScene.SetActive(true);
        deadScene2.SetActive(true);
    }

    /// <summary>
    /// Leaves a revive or screenshot screen and goes back to the results. When isSuccess is true
    /// and the run lasted long enough for AdManager to allow an interstitial, the ad is shown
    /// first, followed by a one-second wait. After that the popups are closed, the stats kept in
    /// the temp fields are cleared, and the first queued skin unlock from each list is shown.
    /// </summary>
    public IEnumerator getPreviousLevel(bool isSuccess)
    {
        if (isSuccess)
        {
            if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
            {
                AdManager.Instance.ShowInterstitialAd();

                yield return new WaitForSeconds(1f);
            }
        }

        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);

        // These temp fields were filled by OnRunFinished before it offered a revive or showed the
        // screenshot screen. Resetting them means the next run starts from zero kills and score,
        // with the minimum sword size.
        tempPlayerDieTime = 0;
        tempPlayerScore = 0;
        tempPlayerKill = 0;
        tempPlayerSwordSize = minSwordSize;

        isStartBiggerReady = false;

        // The flag is cleared both in memory and in PlayerPrefs, so it also stays off after an app
        // restart.
        PlayerPrefs.SetInt("StartBiggerReady", 0);

        // resetCanvases runs as a separate coroutine, so it goes on in parallel with the unlock
        // screens opened below.
        StartCoroutine(resetCanvases());

        // At most one unlock per list is shown each time; the rest stay queued for later calls.
        // Remove(list[0]) removes the first matching value, which is index 0 itself, so this acts
        // like RemoveAt(0).
        if (unlockedSkinList.Count > 0)
        {
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }

        if (unlockedSkinList2.Count > 0)
        {
            getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
            unlockedSkinList2.Remove(unlockedSkinList2[0]);
        }
    }

    /// <summary>
    /// Scrolls the second scoreboard down 15 units per step until its anchored y is no longer above
    /// zero. The final y can land up to 15 below zero: starting at 40 it goes 25, 10, -5 and then
    /// stops.
    /// </summary>
    IEnumerator resetLeaderboardScroll()
    {
        tempLeaderboardPos = scoreboard2.GetComponent<RectTransform>().anchoredPosition;

        // The loop checks the live y each pass but writes from tempLeaderboardPos. The x value
        // written back is always the one read at the start.
        while (scoreboard2.GetComponent<RectTransform>().anchoredPosition.y > 0f)
        {
            tempLeaderboardPos.y -= 15f;

            scoreboard2.GetComponent<RectTransform>().anchoredPosition = tempLeaderboardPos;

            // The wait is a fifth of the last frame's duration, so the scroll advances about one
            // step per frame no matter how long frames take.
            yield return new WaitForSeconds(Time.deltaTime * .2f);
        }
    }

    /// <summary>
    /// Loads the equipped skin into the preview skeleton for the given orientation. Landscape uses
    /// skinButtonAnimation and portrait uses skinButtonAnimation2. Each branch first waits for
    /// portraitDeadSceneTitle to reach a given state: landscape waits until it is active, portrait
    /// until it is inactive.
    /// </summary>
    IEnumerator SetResultsSkinPreview(OrientationType orientationId)
    {
        if (orientationId == OrientationType.LANDSCAPE)
        {
            yield return new WaitWhile(() => portraitDeadSceneTitle.activeSelf == false);

            // Slot lookups are by name. Spine's FindSlot returns null when the current skeleton
            // data has no slot with that name.
            jazzEar = skinButtonAnimation.Skeleton.FindSlot("ear");
            jazzEar2 = skinButtonAnimation.Skeleton.FindSlot("ear2");
            jazzEyebrow = skinButtonAnimation.Skeleton.FindSlot("eyebrow_single");
            jazzSecondColor = skinButtonAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazzBody = skinButtonAnimation.Skeleton.FindSlot("body");
            jazzLeg = skinButtonAnimation.Skeleton.FindSlot("leg");
            jazzLeg2 = skinButtonAnimation.Skeleton.FindSlot("leg2");

            // SetToSetupPose comes after SetSkin so that attachments and slot colors go back to
            // their setup values. The tint below must come afterwards, or the setup pose would
            // overwrite it.
            skinButtonAnimation.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
            skinButtonAnimation.Skeleton.SetToSetupPose();

            // Only the "jazz" skin gets the tint. Seven named slots all take the same color from
            // colorList, indexed by the saved defaultSkinColorId, which must be a valid index into
            // colorList.
            if (SaveManager.Instance.state.equippedSkinName == "jazz")
            {
                jazzEar.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzEar2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzEyebrow.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzSecondColor.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzBody.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzLeg.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazzLeg2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            }
        }
        else if (orientationId == OrientationType.PORTRAIT)
        {
            yield return new WaitWhile(() => portraitDeadSceneTitle.activeSelf == true);

            jazz2Ear = skinButtonAnimation2.Skeleton.FindSlot("ear");
            jazz2Ear2 = skinButtonAnimation2.Skeleton.FindSlot("ear2");
            jazz2Eyebrow = skinButtonAnimation2.Skeleton.FindSlot("eyebrow_single");
            jazz2SecondColor = skinButtonAnimation2.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazz2Body = skinButtonAnimation2.Skeleton.FindSlot("body");
            jazz2Leg = skinButtonAnimation2.Skeleton.FindSlot("leg");
            jazz2Leg2 = skinButtonAnimation2.Skeleton.FindSlot("leg2");

            skinButtonAnimation2.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
            skinButtonAnimation2.Skeleton.SetToSetupPose();

            if (SaveManager.Instance.state.equippedSkinName == "jazz")
            {
                jazz2Ear.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Ear2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Eyebrow.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2SecondColor.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Body.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Leg.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
                jazz2Leg2.SetColor(colorList[SaveManager.Instance.state.defaultSkinColorId]);
            }
        }
    }

    #endregion

	/// <summary>
	/// Runs at the end of each run. isDeath decides whether the finished-run event fires and
	/// whether AdManager counts a game; everything after that runs in both cases. It does this work
	/// in order: the rate prompt, stat texts and records, and queueing skin unlocks. Then it picks
	/// exactly one follow-up screen and finally hides the player and raises OnGameEnd.
	/// </summary>
	public IEnumerator OnRunFinished(bool isDeath)
	{
		if (isDeath) {
			onFinishedRun.Invoke ();
            AdManager.Instance.AddGameCount();
        }
		

        // Marks the run as good enough for the start-bigger option when the score reaches the
        // threshold. The end of this method sets the same flag to true in every case.
        if (playerScore >= startBiggerTreshold)
            isStartBiggerReady = true;

        yield return wfeof;

        // Runs after one wfeof yield; false is passed to the screenshot button mover.
        StartCoroutine(takeScreenshotButtonMover(false));

        #region Rate Manager

        // The rate and share controls are only touched from the third session onward. Before that
        // they keep whatever state they already had.
        if (Utils.instance.SessionCount >= 3)
        {
            if (!isRated)
            {
                // The popup appears at most once per install: it needs more than 20 seconds
                // survived and a score above 300 in this run, and the "RatePopUpShowed" pref set
                // to 1 here blocks it from then on. Showing it hides the in-game and results
                // scenes in both orientations, and ratePopUpShowed then sends the end of this
                // method down its own branch.
                if (playerDieTime > 20f && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    ratePopUpShowed = true;

                    ratePopUp.SetActive(true);
                    inGameScene.SetActive(false);
                    deadScene.SetActive(false);
                    rateButton.SetActive(false);
                    shareGameButton.SetActive(false);

                    ratePopUp2.SetActive(true);
                    inGameScene2.SetActive(false);
                    deadScene2.SetActive(false);
                    rateButton2.SetActive(false);
                    shareGameButton2.SetActive(false);

                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }
                else
                {
                    ratePopUp.SetActive(false);
                    ratePopUp2.SetActive(false);

                    // Once the popup has been shown before, a plain rate button takes its place.
                    // Until then neither the popup nor the button is visible.
                    if (PlayerPrefs.GetInt("RatePopUpShowed") == 1)
                    {
                       rateButton.SetActive(true);
                       rateButton2.SetActive(true);
                    }
                    else
                    {
                        rateButton.SetActive(false);
                        rateButton2.SetActive(false);
                    }
                                      
                    shareGameButton.SetActive(false);
                    shareGameButton2.SetActive(false);
                }
            }
            else
            {
                // After the player has rated, the rate prompts go away for good and the share
                // button shows instead.
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(true);

                ratePopUp2.SetActive(false);
                rateButton2.SetActive(false);
                shareGameButton2.SetActive(true);
            }
        }

        #endregion

        // PlayerPrefs.GetString returns an empty string when no name has been saved, so both
        // fields start empty in that case.
        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
        deadSceneInputField2.text = PlayerPrefs.GetString("PlayerName");

        AnalyticManager.SendEvent("GD_playSessionTime", playerDieTime);

        lastKillText.text = "" + playerKillCount;
        lastPlayerScoreText.text = "" + playerScore;
        // The cast to int truncates, so 23.9 seconds shows as "23s". The same truncated value is
        // saved and compared below.
        lastSurviveTimeText.text = "" + (int)playerDieTime + "s";

        lastKillText2.text = "" + playerKillCount;
        lastPlayerScoreText2.text = "" + playerScore;
        lastSurviveTimeText2.text = "" + (int)playerDieTime + "s";

        // The last-run values are saved whether or not they beat any record.
        SaveManager.Instance.SetLastKill(playerKillCount);
        SaveManager.Instance.SetLastScore(playerScore);
        SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);

        // Each record uses a strict greater-than check, so tying a record saves nothing and sends
        // nothing. A new record is saved, logged to analytics, and posted to the social platform
        // with a null callback.
        if (playerKillCount > SaveManager.Instance.state.bestKill)
        {
            SaveManager.Instance.SetBestKill(playerKillCount);

            AnalyticManager.SendEvent("GD_BestKill", playerKillCount);

            SocialPlatformsManager.instance.SendKillCount(playerKillCount, null);
        }

        if (playerScore > SaveManager.Instance.state.bestScore)
        {
            SaveManager.Instance.SetBestScore(playerScore);

            AnalyticManager.SendEvent("GD_BestScore", playerScore);

            SocialPlatformsManager.instance.SendHighscore(playerScore, null);
        }

        if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
        {
            SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);

            AnalyticManager.SendEvent("GD_BestSurviveTime", (int)playerDieTime);

            SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime, null);
        }

        // The best texts are read back after the record checks, so a record set in this run is
        // shown right away.
        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        bestKillText2.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText2.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText2.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        AnalyticManager.SendEvent("GD_Kills", playerKillCount);
        AnalyticManager.SendEvent("GD_Score", playerScore);
        AnalyticManager.SendEvent("GD_Survivetime", (int)playerDieTime);

        // Queues every locked skin, not already queued, whose unlock rule this run meets. Only the
        // first rule with a nonzero or true value is checked, in this order: total kills, kills in
        // one game, score, survive time, then the two-to-ten multi-kill flags. For example, a skin
        // with killProgressCount 50 and scoreCount 1000 is judged only on total kills.
        for (int i = 0; i < skinsList.Count; i++)
        {
            // The Contains check keeps a skin from being queued twice while earlier unlocks are
            // still waiting to be shown.
            if (skinsList[i].isLocked == true && !unlockedSkinList.Contains(i))
            {
                // Kill counts use greater-or-equal: a skin needing 50 total kills unlocks when the
                // saved total is exactly 50.
                if (skinsList[i].killProgressCount > 0)
                {
                    if (SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].oneGameKillCount > 0)
                {
                    if (playerKillCount >= skinsList[i].oneGameKillCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].scoreCount > 0)
                {
                    // Score and survive time use strict greater-than. A scoreCount of 500 needs at
                    // least 501 points, and a surviveTime of 60 needs a truncated time of 61, so
                    // 60.9 seconds is not enough.
                    if (playerScore > skinsList[i].scoreCount)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].surviveTime > 0)
                {
                    if ((int)playerDieTime > skinsList[i].surviveTime)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isTwoKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasTwoKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isThreeKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasThreeKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFourKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasFourKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFiveKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasFiveKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isSixKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasSixKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isSevenKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasSevenKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isEightKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasEightKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isNineKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasNineKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isTenKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasTenKill == true)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
            }
        }

        // The second skin list uses the same rules, in the same order, and fills its own queue.
        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].isLocked == true && !unlockedSkinList2.Contains(i))
            {
                if (skinsList2[i].killProgressCount > 0)
                {
                    if (SaveManager.Instance.state.totalKillCount >= skinsList2[i].killProgressCount)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].oneGameKillCount > 0)
                {
                    if (playerKillCount >= skinsList2[i].oneGameKillCount)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].scoreCount > 0)
                {
                    if (playerScore > skinsList2[i].scoreCount)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].surviveTime > 0)
                {
                    if ((int)playerDieTime > skinsList2[i].surviveTime)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isTwoKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasTwoKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isThreeKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasThreeKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isFourKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasFourKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isFiveKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasFiveKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isSixKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasSixKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isSevenKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasSevenKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isEightKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasEightKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isNineKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasNineKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isTenKillSkin == true)
                {
                    if (SaveManager.Instance.state.hasTenKill == true)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
            }
        }

        // While the rate popup is open, no revive offer, screenshot screen, interstitial or
        // results scene is shown from here. Only the first queued unlocks appear, and the revive
        // marker is cleared.
        if (ratePopUpShowed)
        {
            playerController.isStartingFromRevive = false;

            if (unlockedSkinList.Count > 0)
            {
                getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
                unlockedSkinList.Remove(unlockedSkinList[0]);
            }

            if (unlockedSkinList2.Count > 0)
            {
                getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
                unlockedSkinList2.Remove(unlockedSkinList2[0]);
            }
        }
        else
        {
            // The screenshot screen takes priority over the revive offer. The run's stats are
            // stashed in the temp fields; getPreviousLevel clears them when that screen is left.
            if (screenshotTaken)
            {
                getScreenshotScreen();

                tempPlayerDieTime = (int)playerDieTime;
                tempPlayerScore = playerScore;
                tempPlayerKill = playerKillCount;
                tempPlayerSwordSize = playerSwordSize;
            }
            else
            {
                inGameScene.SetActive(false);
                inGameScene2.SetActive(false);

                // A revive is offered only when the score reached the threshold, this run did not
                // itself start from a revive, and AdManager says a rewarded ad is ready. Because
                // of the middle condition, two revives in a row are never offered. The stats are
                // stashed first so the revived run can pick them up.
                if (playerScore >= startBiggerTreshold && playerController.isStartingFromRevive == false && AdManager.Instance.CanShowRewardedAd())
                {
                    tempPlayerDieTime = (int)playerDieTime;
                    tempPlayerScore = playerScore;
                    tempPlayerKill = playerKillCount;
                    tempPlayerSwordSize = playerSwordSize;

                    getRevivePopup();
                }
                else
                {
                    // The plain results path shows an interstitial when play time and AdManager
                    // allow it, waits a second, and then shows queued unlocks.
                    if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                    {
                        AdManager.Instance.ShowInterstitialAd();

                        yield return new WaitForSeconds(1f);
                    }

                    if (unlockedSkinList.Count > 0)
                    {
                        getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
                        unlockedSkinList.Remove(unlockedSkinList[0]);
                    }

                    if (unlockedSkinList2.Count > 0)
                    {
                        getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
                        unlockedSkinList2.Remove(unlockedSkinList2[0]);
                    }

                    // The revive marker is cleared here so the next run may be offered a revive
                    // again.
                    playerController.isStartingFromRevive = false;

                    // In this code, portrait pairs with deadScene2 and landscape with deadScene.
                    // Only the canvas and scene for the current orientation are turned on.
                    if(orientationType == OrientationType.PORTRAIT)
                    {
                        UICanvasPortrait.SetActive(true);
                        deadScene2.SetActive(true);
                    }
                    else
                    {
                        UICanvasLandscape.SetActive(true);
                        deadScene.SetActive(true);
                    }
                }
            }
        }

        // Starts on every branch, including the rate popup, screenshot and revive paths.
        StartCoroutine(SetSkinButtonAnimation(orientationType));

        SaveManager.Instance.SetFirstPlay(false);

        // The player object is turned off after all stats have been read from this run.
        player.gameObject.SetActive(false);

        isStartBiggerReady = true;

        // OnGameEnd is checked for null so that a run can end with no subscribers attached.
        if (OnGameEnd != null)
            OnGameEnd();
    }

    /// <summary>
    /// Spawns a pooled "Piece" at a random spot every `time` seconds. Its x and y are each drawn
    /// from the map bounds pulled in 7 units from both edges, and z is always 0. The loop never
    /// ends by itself; it stops only when the coroutine is stopped or its owner is disabled or
    /// destroyed.
    /// </summary>
    IEnumerator LocalSpawnPowerUp(float time)
    {
        while (true)
        {
            spawnPosition = new Vector3(Random.Range(min_x_position + 7, max_x_position - 7), Random.Range(min_y_position + 7, max_y_position - 7), 0);

            PoolManager.Instance.Spawn("Piece", spawnPosition, Quaternion.identity);

            yield return new WaitForSeconds(time);
        }
    }
}
