/*
 * Runs the end-of-round flow when the player dies, and drives the in-game tutorial and the
 * screenshot-button slide. GameOver updates the on-screen stats, saved records, analytics,
 * leaderboards and skin unlocks. It then routes to a screenshot screen, a revive popup, or an
 * interstitial ad followed by the dead scene. GameOver stores the round's stats in the tempPlayer
 * fields and sets isStartBiggerReady, and gameOverControl later reads both to make the same
 * revive-or-ad decision. Each UI element has a landscape copy and a portrait copy suffixed 2, and
 * both are updated together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Funly.SkyStudio;
using TMPro;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour 
{
	/// <summary>
	/// Coroutine run at death; the order matters: stats are saved before the best values are
	/// compared, and skin unlocks are queued before the routing at the end pops them.
	/// </summary>
	IEnumerator GameOver()
	{
		yield return new WaitForSeconds(0.5f);

        // Passing false slides the screenshot button out toward x = 220 while the results are
        // prepared.
        StartCoroutine(takeScreenshotButtonMover(false));

        // Under three sessions none of the rate or share widgets are touched here, so they keep
        // whatever state they already had.
        if(Utils.instance.SessionCount >= 3)
        {
            if(!isRated)
            {
                // Example: 25 seconds survived, score 350 and the "RatePopUpShowed" flag at 0 show
                // the popup; writing 1 to that flag afterwards means it is shown at most once.
                if(playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    // Read further down so that, while the popup is up, the screenshot, revive and
                    // ad steps are skipped.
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

                    // Once the popup has been seen, a plain rate button is offered on later deaths
                    // instead.
                    if(PlayerPrefs.GetInt("RatePopUpShowed") == 1)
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
                // A player who has already rated gets the share button and no rate prompts.
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(true);

                ratePopUp2.SetActive(false);
                rateButton2.SetActive(false);
                shareGameButton2.SetActive(true);
            }
        }

        deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");

        deadSceneInputField2.text = PlayerPrefs.GetString("PlayerName");

        AnalyticManager.SendEvent("GD_playSessionTime", playerDieTime);

		lastKillText.text = string.Empty + playerKillCount;
		lastPlayerScoreText.text = string.Empty + playerScore;
		// The cast truncates, so 47.9 seconds shows as "47s".
		lastSurviveTimeText.text = string.Empty + (int)playerDieTime + "s";

		lastKillText2.text = string.Empty + playerKillCount;
		lastPlayerScoreText2.text = string.Empty + playerScore;
		lastSurviveTimeText2.text = string.Empty + (int)playerDieTime + "s";

		// The last-round values are saved unconditionally, before the best-value comparisons
		// below.
		SaveManager.Instance.SetLastKill(playerKillCount);
		SaveManager.Instance.SetLastScore(playerScore);
		SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);

		// The comparison is strict, so tying a record neither rewrites it nor resubmits it to the
		// leaderboard.
		if(playerKillCount > SaveManager.Instance.state.bestKill)
		{
			SaveManager.Instance.SetBestKill(playerKillCount);
			AnalyticManager.SendEvent("GD_BestKill", playerKillCount);

            SocialPlatformsManager.instance.SendKillCount(playerKillCount, null);
        }			

		if(playerScore > SaveManager.Instance.state.bestScore)
		{
			SaveManager.Instance.SetBestScore(playerScore);
			AnalyticManager.SendEvent("GD_BestScore", playerScore);

            SocialPlatformsManager.instance.SendHighscore(playerScore, null);
        }			

		// The comparison uses truncated seconds: 47.9 against a stored best of 47 is not a new
		// record.
		if((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
		{
			SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);
			AnalyticManager.SendEvent("GD_BestSurviveTime", (int)playerDieTime);

            SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime, null);
        }
			
		// The best values are read back from save state after the updates above, so a record set
		// this round is shown.
		bestKillText.text = string.Empty + SaveManager.Instance.state.bestKill;
		bestPlayerScoreText.text = string.Empty + SaveManager.Instance.state.bestScore;
		bestSurviveTimeText.text = string.Empty + SaveManager.Instance.state.bestSurviveTime + "s";

		bestKillText2.text = string.Empty + SaveManager.Instance.state.bestKill;
		bestPlayerScoreText2.text = string.Empty + SaveManager.Instance.state.bestScore;
		bestSurviveTimeText2.text = string.Empty + SaveManager.Instance.state.bestSurviveTime + "s";

		AnalyticManager.SendEvent("GD_Kills", playerKillCount);
		AnalyticManager.SendEvent("GD_Score", playerScore);
		AnalyticManager.SendEvent("GD_Survivetime", (int)playerDieTime);

		// For each locked skin not already queued, only the first criterion in the chain that is
		// set decides the unlock. For example, a skin with killProgressCount 0 and
		// oneGameKillCount 5 is judged only on kills this round, even if its scoreCount is set.
		// Unlocked indices are queued in unlockedSkinList, and the Contains check keeps an index
		// from being queued twice.
		for(int i = 0; i < skinsList.Count; i++)
		{
			if(skinsList[i].isLocked && !unlockedSkinList.Contains(i))
			{
				if(skinsList[i].killProgressCount > 0)
				{
					// Cumulative kills use >=, so 100 total kills meets a target of 100.
					if(SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount)
					{
						unlockedSkinList.Add(i);
					}
				}
				else if(skinsList[i].oneGameKillCount > 0)
				{
					if(playerKillCount >= skinsList[i].oneGameKillCount)
					{
						unlockedSkinList.Add(i);
					}
				}
				else if(skinsList[i].scoreCount > 0)
				{
					// Score uses a strict >, so a score of exactly 1000 does not meet a scoreCount
					// of 1000.
					if(playerScore > skinsList[i].scoreCount)
					{
						unlockedSkinList.Add(i);
					}
				}
				else if(skinsList[i].surviveTime > 0)
				{
					// Compared on whole seconds: 30.9 seconds truncates to 30 and does not beat a
					// surviveTime of 30.
					if((int)playerDieTime > skinsList[i].surviveTime)
					{
						unlockedSkinList.Add(i);
					}
				}
                else if(skinsList[i].isTwoKillSkin)
                {
                    // The multi-kill skins depend on flags already in save state, not on this
                    // round's numbers.
                    if(SaveManager.Instance.state.hasTwoKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isThreeKillSkin)
                {
                    if(SaveManager.Instance.state.hasThreeKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isFourKillSkin)
                {
                    if(SaveManager.Instance.state.hasFourKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isFiveKillSkin)
                {
                    if(SaveManager.Instance.state.hasFiveKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isSixKillSkin)
                {
                    if(SaveManager.Instance.state.hasSixKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isSevenKillSkin)
                {
                    if(SaveManager.Instance.state.hasSevenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isEightKillSkin)
                {
                    if(SaveManager.Instance.state.hasEightKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isNineKillSkin)
                {
                    if(SaveManager.Instance.state.hasNineKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if(skinsList[i].isTenKillSkin)
                {
                    if(SaveManager.Instance.state.hasTenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
			}
		}

		// Repeats the same unlock rules for the second skin list into its own queue.
		for(int i = 0; i < skinsList2.Count; i++)
		{
			if(skinsList2[i].isLocked && !unlockedSkinList2.Contains(i))
			{
				if(skinsList2[i].killProgressCount > 0)
				{
					if(SaveManager.Instance.state.totalKillCount >= skinsList2[i].killProgressCount)
					{
						unlockedSkinList2.Add(i);
					}
				}
				else if(skinsList2[i].oneGameKillCount > 0)
				{
					if(playerKillCount >= skinsList2[i].oneGameKillCount)
					{
						unlockedSkinList2.Add(i);
					}
				}
				else if(skinsList2[i].scoreCount > 0)
				{
					if(playerScore > skinsList2[i].scoreCount)
					{
						unlockedSkinList2.Add(i);
					}
				}
				else if(skinsList2[i].surviveTime > 0)
				{
					if((int)playerDieTime > skinsList2[i].surviveTime)
					{
						unlockedSkinList2.Add(i);
					}
				}
                else if(skinsList2[i].isTwoKillSkin)
                {
                    if(SaveManager.Instance.state.hasTwoKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isThreeKillSkin)
                {
                    if(SaveManager.Instance.state.hasThreeKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isFourKillSkin)
                {
                    if(SaveManager.Instance.state.hasFourKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isFiveKillSkin)
                {
                    if(SaveManager.Instance.state.hasFiveKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isSixKillSkin)
                {
                    if(SaveManager.Instance.state.hasSixKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isSevenKillSkin)
                {
                    if(SaveManager.Instance.state.hasSevenKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isEightKillSkin)
                {
                    if(SaveManager.Instance.state.hasEightKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isNineKillSkin)
                {
                    if(SaveManager.Instance.state.hasNineKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if(skinsList2[i].isTenKillSkin)
                {
                    if(SaveManager.Instance.state.hasTenKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
			}
		}

        // Routing: a pending screenshot comes first, then a possible revive offer, then the ad and
        // dead scene.
        if(ratePopUpShowed == false)
        {
            // The stats are copied to the temp fields so that gameOverControl can make the
            // revive-or-ad decision after the screenshot screen closes.
            if(screenshotTaken)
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

                // A revive is offered only when the score reaches startBiggerTreshold, the life
                // just lost did not start from a revive, and a rewarded ad is available.
                if(playerScore >= startBiggerTreshold && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd())
                {
                    tempPlayerDieTime = (int)playerDieTime;

                    tempPlayerScore = playerScore;

                    tempPlayerKill = playerKillCount;

                    tempPlayerSwordSize = playerSwordSize;

                    getRevivePopup();
                }
                else
                {
                    // The interstitial needs both the minimum play time and the ad manager's own
                    // check; the one-second wait gives the ad time before the skin screens and
                    // dead scene appear.
                    if(playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                    {
                        AdManager.Instance.ShowInterstitialAd();
                        
                        yield return new WaitForSeconds(1f);
                    }

                    // Only the first queued skin from each list is shown per game over; the rest
                    // stay queued for later calls.
                    if(unlockedSkinList.Count > 0)
                    {
                        getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);

                        unlockedSkinList.Remove(unlockedSkinList[0]);
                    }

                    if(unlockedSkinList2.Count > 0)
                    {
                        getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);

                        unlockedSkinList2.Remove(unlockedSkinList2[0]);
                    }

                    // Cleared so that the next death can offer a revive again.
                    playerController.isStartingFromRevive = false;

                    // Only the canvas and dead scene for the current orientation are activated.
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
        else
        {
            // With the rate popup up, the dead scene is not activated here and no ad is shown;
            // only the queued skin screens are popped.
            playerController.isStartingFromRevive = false;

            if(unlockedSkinList.Count > 0)
            {
                getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);

                unlockedSkinList.Remove(unlockedSkinList[0]);
            }

            if(unlockedSkinList2.Count > 0)
            {
                getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);

                unlockedSkinList2.Remove(unlockedSkinList2[0]);
            }
        }

        StartCoroutine(SetSkinButtonAnimation(orientationType));

		// Marks the first play as done after every game over, whatever branch was taken.
		SaveManager.Instance.SetFirstPlay(false);

		player.gameObject.SetActive(false);

        // gameOverControl checks this flag before offering a revive from the temp stats.
        isStartBiggerReady = true;

        // Listeners are notified last, once all UI and save changes above are done.
        if(OnGameEnd != null)

            OnGameEnd();
	}

    /// <summary>
    /// Follow-up decision made from the temp stats captured in GameOver rather than the live player
    /// values. Unlike the ad branch in GameOver, it also resets the canvases and clears any
    /// captured screenshots before popping the skin queues.
    /// </summary>
    IEnumerator gameOverControl()
    {
        yield return new WaitForSeconds(0.25f);

        // Same revive conditions as in GameOver, plus isStartBiggerReady, which GameOver sets at
        // its end.
        if(tempPlayerScore >= startBiggerTreshold && isStartBiggerReady && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd())
        {
            getRevivePopup();
        }
        else
        {
            if(tempPlayerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(tempPlayerDieTime))
            {
                AdManager.Instance.ShowInterstitialAd();
                
                yield return new WaitForSeconds(1f);
            }

            playerController.isStartingFromRevive = false;

            StartCoroutine(resetCanvases());

            CaptureScreenshot.instance.ClearScreenshots();

            if(unlockedSkinList.Count > 0)
            {
                getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);

                unlockedSkinList.Remove(unlockedSkinList[0]);
            }

            if(unlockedSkinList2.Count > 0)
            {
                getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);

                unlockedSkinList2.Remove(unlockedSkinList2[0]);
            } 

            // The final wait does not gate any work, since nothing follows it in the coroutine.
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Shows the given skin's unlock screen after a 1.2-second delay.
    /// </summary>
    IEnumerator getSkinUnlockScreenCoroutine(SkinController skin)
    {
        yield return new WaitForSeconds(1.2f);
        
        getSkinUnlockScreen(skin);
    }

    /// <summary>
    /// Endless tutorial cycle; each step waits on a predicate, and after the blink is released the
    /// loop restarts and waits for TutorialCanStart again. Both orientation copies are updated at
    /// every step.
    /// </summary>
    IEnumerator TutorialRoutine()
    {
        while(true)
        {
            yield return new WaitUntil(TutorialCanStart);

            // The attack prompt is set on both text copies.
            tutorialText.text = "挥动你的剑击杀别人!";
            tutorialText2.text = "挥动你的剑击杀别人!";

            // Scales, visibility and the bar are reset at the top of each cycle because the
            // previous cycle leaves them in a pressed or drained state.
            tutorialBlinkButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialBlinkButton.SetActive(false);
            tutorialBlinkBar.GetComponent<Image>().fillAmount = 1f;
            tutorialAttackButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton.SetActive(true);

            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialBlinkButton2.SetActive(false);
            tutorialBlinkBar2.GetComponent<Image>().fillAmount = 1f;
            tutorialAttackButton2.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton2.SetActive(true);

            yield return new WaitUntil(TutorialAttackPressed);

            // Shrinks the button to buttonClickScale as press feedback until the release.
            tutorialAttackButton.GetComponent<RectTransform>().localScale = buttonClickScale;
            tutorialAttackButton2.GetComponent<RectTransform>().localScale = buttonClickScale;

            yield return new WaitUntil(TutorialAttackReleased);

            tutorialAttackButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton2.GetComponent<RectTransform>().localScale = Vector3.one;

            // The prompt does not switch to the blink step until the attack itself is done.
            yield return new WaitUntil(TutorialAttackDone);

            // The blink prompt is set, the attack button is hidden and the blink button is shown.
            tutorialText.text = "用你的瞬移逃跑!";
            tutorialAttackButton.SetActive(false);
            tutorialBlinkButton.SetActive(true);
            tutorialAttackButton2.SetActive(false);
            tutorialBlinkButton2.SetActive(true);
            tutorialText2.text = "用你的瞬移逃跑!";

            yield return new WaitUntil(TutorialBlinkPressed);

            tutorialBlinkButton.GetComponent<RectTransform>().localScale = buttonClickScale;
            // The bar drains on press and is refilled by RefillTutorialBlinkBar, which runs
            // alongside this loop.
            tutorialBlinkBar.GetComponent<Image>().fillAmount = 0f;
            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = buttonClickScale;
            tutorialBlinkBar2.GetComponent<Image>().fillAmount = 0f;

            StartCoroutine(RefillTutorialBlinkBar());

            yield return new WaitUntil(TutorialBlinkReleased);

            tutorialBlinkButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Refills only the bar for the current orientation by deltaTime/3 each frame, so going from 0
    /// to 1 takes about three seconds. The last step can carry the fill slightly past 1 before the
    /// loop ends, and any other orientation value refills nothing.
    /// </summary>
    IEnumerator RefillTutorialBlinkBar()
    {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            while(tutorialBlinkBar.GetComponent<Image>().fillAmount < 1)
            {
                tutorialBlinkBar.GetComponent<Image>().fillAmount += Time.deltaTime/3f;

                yield return null;
            }
        }
        else if(orientationType == OrientationType.PORTRAIT)
        {
            while(tutorialBlinkBar2.GetComponent<Image>().fillAmount < 1)
            {
                tutorialBlinkBar2.GetComponent<Image>().fillAmount += Time.deltaTime/3f;

                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Slides the screenshot button for the current orientation by 7.5 units on each wfs yield:
    /// toward x = 25 when opening and x = 220 when closing. From 220, opening takes 26 steps to
    /// land exactly on 25.
    /// </summary>
    IEnumerator takeScreenshotButtonMover(bool isOpening)
    {
        if(orientationType == OrientationType.LANDSCAPE)
        {
            // Starts from the current position so that y and any partial x are kept.
            tempPos = takeScreenshotButton.anchoredPosition;

            if(isOpening)
            {
                while(takeScreenshotButton.anchoredPosition.x > 25)
                {
                    tempPos.x -= 7.5f;

                    takeScreenshotButton.anchoredPosition = tempPos;

                    yield return wfs;
                }

                // Snaps to the exact end point; starting from 200, the steps overshoot to 20 and
                // are set back to 25.
                tempPos.x = 25f;

                takeScreenshotButton.anchoredPosition = tempPos;
            }
            else
            {
                while(takeScreenshotButton.anchoredPosition.x < 220)
                {
                    tempPos.x += 7.5f;

                    takeScreenshotButton.anchoredPosition = tempPos;

                    yield return wfs;
                }

                // Same snap for closing, so the button rests at exactly 220.
                tempPos.x = 220f;

                takeScreenshotButton.anchoredPosition = tempPos;
            }
        }
        else if(orientationType == OrientationType.PORTRAIT)
        {
            // The portrait branch mirrors the landscape one on the second button.
            tempPos = takeScreenshotButton2.anchoredPosition;

            if(isOpening)
            {
                while(takeScreenshotButton2.anchoredPosition.x > 25)
                {
                    tempPos.x -= 7.5f;

                    takeScreenshotButton2.anchoredPosition = tempPos;

                    yield return wfs;
                }

                tempPos.x = 25f;

                takeScreenshotButton2.anchoredPosition = tempPos;
            }
            else
            {
                while(takeScreenshotButton2.anchoredPosition.x < 220)
                {
                    tempPos.x += 7.5f;

                    takeScreenshotButton2.anchoredPosition = tempPos;

                    yield return wfs;
                }

                tempPos.x = 220f;

                takeScreenshotButton2.anchoredPosition = tempPos;
            }
        }
    }
}
