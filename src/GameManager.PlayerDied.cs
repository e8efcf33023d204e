/*
 * Ends a run after the player dies and gets the match-over screens ready. OnPlayerDied and
 * OnPlayerDiedWithoutShare wait half a second, decide on the rate prompt and the rate/share
 * buttons, and write the last and best kill, score and survive time to both orientation copies of
 * the UI and to SaveManager. They then queue newly earned skins by index and open one of three
 * things: the rate popup path, the screenshot screen, or a revive offer or dead screen. Both
 * finish by starting the skin button animation, hiding the player and raising OnGameEnd.
 * WaitForRevive moves the player onto closestEnemy after a short delay and shows the joystick
 * indicator. Shared fields such as playerDieTime, playerScore, playerKillCount, ratePopUpShowed,
 * screenshotTaken, unlockedSkinList/unlockedSkinList2 and the temp* snapshot carry state between
 * these coroutines and the rest of the class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TigerForge;
using UnityEngine.UI;
using ElephantSDK;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// The rate-prompt decision comes first because ratePopUpShowed, set there, later picks which
    /// end screen opens. The skin scan comes before that final branch so any of its paths can show
    /// an unlock. The method does not clear ratePopUpShowed.
    /// </summary>
    private IEnumerator OnPlayerDied()
    {
        // Half-second pause before any UI changes, so the death is visible before the overlays
        // appear.
        yield return new WaitForSeconds(.5f);
        // Started as its own coroutine, so it runs alongside the rest of this method and is not
        // awaited.
        StartCoroutine(takeScreenshotButtonMover(false));
        // Below three sessions this whole block is skipped, so the rate popup, rate buttons and
        // share buttons keep whatever state they already had.
        if (Utils.instance.SessionCount >= 3)
        {
            if (!isRated)
            {
                // All three must hold: more than 20 seconds survived, more than 300 score, and the
                // stored flag still 0. PlayerPrefs.GetInt returns 0 for a missing key, so a new
                // install qualifies. Example: 25 s and 301 points on a first qualifying run opens
                // the popup. Exactly 20 s or exactly 300 points does not.
                if (playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
                {
                    // Setting this sends the end of the method down the rate path, so no
                    // screenshot screen, revive offer or dead screen opens on this death.
                    ratePopUpShowed = true;
                    ratePopUp.SetActive(true);
                    inGameScene.SetActive(false);
                    deadScene.SetActive(false);
                    rateButton.SetActive(false);
                    shareGameButton.SetActive(false);

                    // The objects ending in 2 mirror the unsuffixed ones. Later code shows
                    // deadScene2 under UICanvasPortrait and deadScene under UICanvasLandscape, so
                    // every toggle is applied to both orientations.
                    ratePopUp2.SetActive(true);
                    inGameScene2.SetActive(false);
                    deadScene2.SetActive(false);
                    rateButton2.SetActive(false);
                    shareGameButton2.SetActive(false);

                    // Saving the flag keeps the popup from appearing again on later deaths or
                    // sessions, as long as the key stays in PlayerPrefs.
                    PlayerPrefs.SetInt("RatePopUpShowed", 1);
                }
                else
                {
                    ratePopUp.SetActive(false);
                    ratePopUp2.SetActive(false);

                    // The rate button is offered only after the popup has been seen once. Before
                    // that, both copies stay hidden.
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
                // Once rated, rating UI is hidden and the share buttons are shown instead. This is
                // the one branch where this method differs from OnPlayerDiedWithoutShare.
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

        lastKillText.text = "" + playerKillCount;
        lastPlayerScoreText.text = "" + playerScore;
        // The cast truncates toward zero, so a playerDieTime of 37.9 is shown as "37s". The same
        // truncated value is saved and compared below.
        lastSurviveTimeText.text = "" + (int)playerDieTime + "s";

        lastKillText2.text = "" + playerKillCount;
        lastPlayerScoreText2.text = "" + playerScore;
        lastSurviveTimeText2.text = "" + (int)playerDieTime + "s";

        // Last-run values are always written, before the best checks, whatever the run's result.
        SaveManager.Instance.SetLastKill(playerKillCount);
        SaveManager.Instance.SetLastScore(playerScore);
        SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);

        // Strict comparison: matching the stored best does not update it or send a new leaderboard
        // value.
        if (playerKillCount > SaveManager.Instance.state.bestKill)
        {
            SaveManager.Instance.SetBestKill(playerKillCount);
            SocialPlatformsManager.instance.SendKillCount(playerKillCount);
        }

        if (playerScore > SaveManager.Instance.state.bestScore)
        {
            SaveManager.Instance.SetBestScore(playerScore);
            // The analytics event is sent only when a new best score is set.
            AnalyticManager.SendEvent("GD_BestScore", playerScore);
        }

        // Comparison uses truncated seconds so the stored best survive time stays a whole number.
        // Example: 42.8 s against a best of 42 is not a new record.
        if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
        {
            SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);
            SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime);
        }

        // Best texts are read after the updates above, so a record set in this run shows at once.
        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        bestKillText2.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText2.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText2.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        // Queues indices of locked skins whose condition is now met. Only the first non-zero or
        // true criterion in the else-if chain counts. A skin with killProgressCount > 0 is judged
        // only on total kills, even if later fields are also set. Kill counts use >=, while score
        // and survive time use strict >. Example: scoreCount 500 unlocks at 501 but not at 500.
        // The Contains check keeps an index from being queued twice across deaths.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked && !unlockedSkinList.Contains(i))
            {
                if (skinsList[i].killProgressCount > 0)
                {
                    // Uses the saved lifetime total, not this run's kills, so progress carries
                    // over between runs.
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
                else if (skinsList[i].isTwoKillSkin)
                {
                    if (SaveManager.Instance.state.hasTwoKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isThreeKillSkin)
                {
                    if (SaveManager.Instance.state.hasThreeKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFourKillSkin)
                {
                    if (SaveManager.Instance.state.hasFourKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isFiveKillSkin)
                {
                    if (SaveManager.Instance.state.hasFiveKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }

                else if (skinsList[i].isSixKillSkin)
                {
                    if (SaveManager.Instance.state.hasSixKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isSevenKillSkin)
                {
                    if (SaveManager.Instance.state.hasSevenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isEightKillSkin)
                {
                    if (SaveManager.Instance.state.hasEightKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isNineKillSkin)
                {
                    if (SaveManager.Instance.state.hasNineKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
                else if (skinsList[i].isTenKillSkin)
                {
                    if (SaveManager.Instance.state.hasTenKill)
                    {
                        unlockedSkinList.Add(i);
                    }
                }
            }
        }

        // Same rules for the second skin list. Indices here point into skinsList2 and are kept in
        // unlockedSkinList2, separate from the first list.
        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].isLocked && !unlockedSkinList2.Contains(i))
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
                else if (skinsList2[i].isTwoKillSkin)
                {
                    if (SaveManager.Instance.state.hasTwoKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isThreeKillSkin)
                {
                    if (SaveManager.Instance.state.hasThreeKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isFourKillSkin)
                {
                    if (SaveManager.Instance.state.hasFourKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isFiveKillSkin)
                {
                    if (SaveManager.Instance.state.hasFiveKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }

                else if (skinsList2[i].isSixKillSkin)
                {
                    if (SaveManager.Instance.state.hasSixKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isSevenKillSkin)
                {
                    if (SaveManager.Instance.state.hasSevenKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isEightKillSkin)
                {
                    if (SaveManager.Instance.state.hasEightKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isNineKillSkin)
                {
                    if (SaveManager.Instance.state.hasNineKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
                else if (skinsList2[i].isTenKillSkin)
                {
                    if (SaveManager.Instance.state.hasTenKill)
                    {
                        unlockedSkinList2.Add(i);
                    }
                }
            }
        }

        // Reached only when the rate popup did not open on this death.
        if (!ratePopUpShowed)
        {
            // With a screenshot taken, the screenshot screen opens in place of the dead screen.
            // The stats are copied into temp fields for later use, and the dead scene is not
            // activated here.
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
                // A revive is offered only when three things hold: the score reached
                // startBiggerTreshold, this run did not already start from a revive, and a
                // rewarded ad can be shown. So each run can be revived at most once.
                if (playerScore >= startBiggerTreshold && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd())
                {
                    tempPlayerDieTime = (int)playerDieTime;
                    tempPlayerScore = playerScore;
                    tempPlayerKill = playerKillCount;
                    // The snapshot is taken before getRevivePopup so the stats of the dying run
                    // are kept if play resumes.
                    tempPlayerSwordSize = playerSwordSize;
                    getRevivePopup();
                }
                else
                {
                    // When an interstitial is eligible, the coroutine only waits one extra second
                    // before the dead screen. No ad call is made in this method.
                    if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                    {
                        yield return new WaitForSeconds(1f);
                    }

                    // Only the first queued skin of each list is shown per death. Any others stay
                    // queued for later deaths. Remove works by value, and the Contains check above
                    // keeps values unique, so this removes exactly the head. If both lists have
                    // entries, getSkinUnlockScreen is called twice in a row.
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

                    // Clearing the flag here lets the next run's death offer a revive again.
                    playerController.isStartingFromRevive = false;

                    // Only the canvas and dead scene for the current orientation are activated.
                    // The other copy keeps its state.
                    if (orientationType == OrientationType.PORTRAIT)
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
            // On the rate path the revive flag is cleared and skin unlocks still surface, but no
            // dead screen is activated here.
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

        // Reached on every path, including after the revive popup opens.
        StartCoroutine(SetSkinButtonAnimation(orientationType));

        SaveManager.Instance.SetFirstPlay(false);
        // The player object is hidden on every path. A revive has to activate it again elsewhere.
        player.gameObject.SetActive(false);

        // Set true on every path through this method.
        isStartBiggerReady = true;

        // The null check skips the call when no handler is subscribed.
        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
    }

    /// <summary>
    /// Same flow as OnPlayerDied, with two differences. When the game is already rated, the share
    /// buttons are hidden instead of shown. Truncated seconds are computed once and reused. Branch
    /// precedence at the end is the same: rate popup first, then the screenshot screen, then revive
    /// or dead screen.
    /// </summary>
    private IEnumerator OnPlayerDiedWithoutShare()
    {
        yield return new WaitForSeconds(.5f);
        StartCoroutine(takeScreenshotButtonMover(false));
        if (Utils.instance.SessionCount >= 3)
        {
            if (!isRated)
            {
                // Same thresholds as OnPlayerDied: over 20 seconds, over 300 score, flag still 0.
                if (playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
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

                    // Same rule as OnPlayerDied, written as one boolean: rate buttons visible only
                    // once the popup has been shown.
                    bool ratePopUpWasShown = PlayerPrefs.GetInt("RatePopUpShowed") == 1;
                    rateButton.SetActive(ratePopUpWasShown);
                    rateButton2.SetActive(ratePopUpWasShown);

                    shareGameButton.SetActive(false);
                    shareGameButton2.SetActive(false);
                }
            }
            else
            {
                // Unlike OnPlayerDied, a rated player gets no share button here. All rate and
                // share UI is hidden in both orientations.
                ratePopUp.SetActive(false);
                rateButton.SetActive(false);
                shareGameButton.SetActive(false);

                ratePopUp2.SetActive(false);
                rateButton2.SetActive(false);
                shareGameButton2.SetActive(false);
            }
        }

        // Read once and written to both name fields.
        string playerName = PlayerPrefs.GetString("PlayerName");
        deadSceneInputField.text = playerName;
        deadSceneInputField2.text = playerName;

        // Truncated once and reused for display, saving, best checks, skin thresholds and the temp
        // snapshot, so all of them agree. Example: 59.99 becomes 59 everywhere.
        int surviveSeconds = (int)playerDieTime;

        lastKillText.text = "" + playerKillCount;
        lastPlayerScoreText.text = "" + playerScore;
        lastSurviveTimeText.text = "" + surviveSeconds + "s";

        lastKillText2.text = "" + playerKillCount;
        lastPlayerScoreText2.text = "" + playerScore;
        lastSurviveTimeText2.text = "" + surviveSeconds + "s";

        SaveManager.Instance.SetLastKill(playerKillCount);
        SaveManager.Instance.SetLastScore(playerScore);
        SaveManager.Instance.SetLastSurviveTime(surviveSeconds);

        if (playerKillCount > SaveManager.Instance.state.bestKill)
        {
            SaveManager.Instance.SetBestKill(playerKillCount);
            SocialPlatformsManager.instance.SendKillCount(playerKillCount);
        }

        if (playerScore > SaveManager.Instance.state.bestScore)
        {
            SaveManager.Instance.SetBestScore(playerScore);
            AnalyticManager.SendEvent("GD_BestScore", playerScore);
        }

        if (surviveSeconds > SaveManager.Instance.state.bestSurviveTime)
        {
            SaveManager.Instance.SetBestSurviveTime(surviveSeconds);
            SocialPlatformsManager.instance.SendBestSurviveTime(surviveSeconds);
        }

        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        bestKillText2.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText2.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText2.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        // Same unlock rules as OnPlayerDied. The early continue skips unlocked skins and indices
        // already queued.
        for (int index = 0; index < skinsList.Count; index++)
        {
            var skin = skinsList[index];
            if (!skin.isLocked || unlockedSkinList.Contains(index))
            {
                continue;
            }

            if (skin.killProgressCount > 0)
            {
                if (SaveManager.Instance.state.totalKillCount >= skin.killProgressCount) unlockedSkinList.Add(index);
            }
            else if (skin.oneGameKillCount > 0)
            {
                if (playerKillCount >= skin.oneGameKillCount) unlockedSkinList.Add(index);
            }
            else if (skin.scoreCount > 0)
            {
                if (playerScore > skin.scoreCount) unlockedSkinList.Add(index);
            }
            else if (skin.surviveTime > 0)
            {
                if (surviveSeconds > skin.surviveTime) unlockedSkinList.Add(index);
            }
            else if (skin.isTwoKillSkin)
            {
                if (SaveManager.Instance.state.hasTwoKill) unlockedSkinList.Add(index);
            }
            else if (skin.isThreeKillSkin)
            {
                if (SaveManager.Instance.state.hasThreeKill) unlockedSkinList.Add(index);
            }
            else if (skin.isFourKillSkin)
            {
                if (SaveManager.Instance.state.hasFourKill) unlockedSkinList.Add(index);
            }
            else if (skin.isFiveKillSkin)
            {
                if (SaveManager.Instance.state.hasFiveKill) unlockedSkinList.Add(index);
            }
            else if (skin.isSixKillSkin)
            {
                if (SaveManager.Instance.state.hasSixKill) unlockedSkinList.Add(index);
            }
            else if (skin.isSevenKillSkin)
            {
                if (SaveManager.Instance.state.hasSevenKill) unlockedSkinList.Add(index);
            }
            else if (skin.isEightKillSkin)
            {
                if (SaveManager.Instance.state.hasEightKill) unlockedSkinList.Add(index);
            }
            else if (skin.isNineKillSkin)
            {
                if (SaveManager.Instance.state.hasNineKill) unlockedSkinList.Add(index);
            }
            else if (skin.isTenKillSkin && SaveManager.Instance.state.hasTenKill)
            {
                unlockedSkinList.Add(index);
            }
        }

        // Second skin list, with the same criteria and thresholds, queuing into unlockedSkinList2.
        for (int index = 0; index < skinsList2.Count; index++)
        {
            var skin = skinsList2[index];
            if (!skin.isLocked || unlockedSkinList2.Contains(index))
            {
                continue;
            }

            if (skin.killProgressCount > 0)
            {
                if (SaveManager.Instance.state.totalKillCount >= skin.killProgressCount) unlockedSkinList2.Add(index);
            }
            else if (skin.oneGameKillCount > 0)
            {
                if (playerKillCount >= skin.oneGameKillCount) unlockedSkinList2.Add(index);
            }
            else if (skin.scoreCount > 0)
            {
                if (playerScore > skin.scoreCount) unlockedSkinList2.Add(index);
            }
            else if (skin.surviveTime > 0)
            {
                if (surviveSeconds > skin.surviveTime) unlockedSkinList2.Add(index);
            }
            else if (skin.isTwoKillSkin)
            {
                if (SaveManager.Instance.state.hasTwoKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isThreeKillSkin)
            {
                if (SaveManager.Instance.state.hasThreeKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isFourKillSkin)
            {
                if (SaveManager.Instance.state.hasFourKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isFiveKillSkin)
            {
                if (SaveManager.Instance.state.hasFiveKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isSixKillSkin)
            {
                if (SaveManager.Instance.state.hasSixKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isSevenKillSkin)
            {
                if (SaveManager.Instance.state.hasSevenKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isEightKillSkin)
            {
                if (SaveManager.Instance.state.hasEightKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isNineKillSkin)
            {
                if (SaveManager.Instance.state.hasNineKill) unlockedSkinList2.Add(index);
            }
            else if (skin.isTenKillSkin && SaveManager.Instance.state.hasTenKill)
            {
                unlockedSkinList2.Add(index);
            }
        }

        // The rate path wins over a taken screenshot, just as in OnPlayerDied.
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
        else if (screenshotTaken)
        {
            // The screenshot screen opens and the run's stats are kept in the temp fields. No dead
            // scene is activated on this path.
            getScreenshotScreen();
            tempPlayerDieTime = surviveSeconds;
            tempPlayerScore = playerScore;
            tempPlayerKill = playerKillCount;
            tempPlayerSwordSize = playerSwordSize;
        }
        else
        {
            inGameScene.SetActive(false);
            inGameScene2.SetActive(false);

            // Same three revive conditions as OnPlayerDied: threshold score, no earlier revive
            // this run, and a rewarded ad available.
            bool canRevive = playerScore >= startBiggerTreshold && !playerController.isStartingFromRevive && AdManager.Instance.CanShowRewardedAd();
            if (canRevive)
            {
                tempPlayerDieTime = surviveSeconds;
                tempPlayerScore = playerScore;
                tempPlayerKill = playerKillCount;
                tempPlayerSwordSize = playerSwordSize;
                getRevivePopup();
            }
            else
            {
                // Only pauses one second when an interstitial is eligible. The dead screen still
                // opens afterwards.
                if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
                {
                    yield return new WaitForSeconds(1f);
                }

                // One queued skin per list is shown per death. The rest stay queued for later
                // deaths.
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

                playerController.isStartingFromRevive = false;

                // The orientation picks which canvas and dead scene are turned on.
                if (orientationType == OrientationType.PORTRAIT)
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

        // Reached on every path, as in OnPlayerDied.
        StartCoroutine(SetSkinButtonAnimation(orientationType));

        SaveManager.Instance.SetFirstPlay(false);
        player.gameObject.SetActive(false);

        // Set true on every path through this method.
        isStartBiggerReady = true;

        if (OnGameEnd != null)
        {
            OnGameEnd();
        }
    }

    /// <summary>
    /// After half a second, places the player at closestEnemy's position, spawns the "Smoke
    /// Particle" prefab from Resources there, and shows the joystick indicator for the current
    /// orientation. closestEnemy must be assigned before this runs.
    /// </summary>
    private IEnumerator WaitForRevive()
    {
        yield return new WaitForSeconds(.5f);

        PlayerController.Instance.gameObject.transform.position = closestEnemy.transform.position;
        // The smoke is placed at the player's new x and y with z forced to 0, whatever depth the
        // enemy had.
        Instantiate(Resources.Load("Smoke Particle") as GameObject, new Vector3(PlayerController.Instance.gameObject.transform.position.x, PlayerController.Instance.gameObject.transform.position.y, 0) , Quaternion.identity);

        // Only the indicator for the current orientation is turned on. The other one is left
        // untouched.
        if (orientationType == OrientationType.PORTRAIT)
        {
            PlayerController.Instance.joystickIndicatorPortrait.gameObject.SetActive(true);
        }
        else
        {
            PlayerController.Instance.joystickIndicatorLandscape.gameObject.SetActive(true);
        }
    }

}
