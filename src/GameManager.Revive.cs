using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    #region show get revive (show revive and the swordblinkbars)
    /// <summary>
    /// Runs after the player dies and picks what to show next. If the revive offer applies (score
    /// at or above startBiggerTreshold, the start-bigger reward ready, this run not begun from a
    /// revive, and a rewarded ad available), it opens the revive popup and exits at once. That
    /// early exit skips the screenshot clearing, skin unlocks and canvas reset below.
    /// </summary>
    public IEnumerator showGetRevivePopup()
    {
        // A short delay before any popup or ad appears.
        yield return new WaitForSeconds(0.25f);

        if (tempPlayerScore >= startBiggerTreshold &&
            isStartBiggerReady == true && 
            playerController.isStartingFromRevive == false &&
            AdManager.Instance.CanShowRewardedAd()
            )   
        {
            getRevivePopup();
            yield break;
        }
        else if (tempPlayerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(tempPlayerDieTime))     
        {
            // show interstitial ad
            AdManager.Instance.ShowInterstitialAd();
            yield return new WaitForSeconds(1f);
        }

        CaptureScreenshot.instance.ClearScreenshots();

        // At most one queued skin from each list is shown per call, so any further queued skins
        // wait for later calls. When both lists have entries, the two unlock screens are requested
        // one after the other.
        if (unlockedSkinList.Count > 0)
        {
            getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
            // The goal checks queue a skin once, so Remove takes it off the queue for good.
            unlockedSkinList.Remove(unlockedSkinList[0]);
        }
        if (unlockedSkinList2.Count > 0)
        {
            getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
            unlockedSkinList2.Remove(unlockedSkinList2[0]);
        }

        // Clearing the revive flag only after this pause means the next revive offer is judged on
        // a fresh run.
        yield return new WaitForSeconds(0.5f);

        playerController.isStartingFromRevive = false;

        // The outer coroutine does not finish until the canvases are rebuilt and the dead scenes
        // are active.
        yield return StartCoroutine(resetCanvases());
    }
    #endregion

    #region take new screenshot on death
    /// <summary>
    /// Waits until any capture in progress ends, so the logo screenshot is built from a finished
    /// capture. Both preview images then share the same texture object.
    /// </summary>
    private IEnumerator TakeNewScreenshotOnDie()
    {
        yield return new WaitWhile(() => IsCapturingScreenshot());

        CaptureScreenshot.instance.CreateScreenshotwithLogo();
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        screenshotImage2.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
    }
    #endregion

    #region skin unlock screen (from adskinChoose only!)
    /// <summary>
    /// Delays the unlock screen by 1.2 seconds, then shows it for the given skin without touching
    /// the unlock queues.
    /// </summary>
    public IEnumerator showSkinUnlockScreen(SkinController skin)
    {
        yield return new WaitForSeconds(1.2f);
        getSkinUnlockScreen(skin);
    }
    #endregion

    #region move the take screenshot button
    /// <summary>
    /// Slides the screenshot button horizontally between x = 25 (open) and x = 220 (closed) in
    /// steps of 7.5, one step per wfs yield, then snaps to the exact end value. From 220, opening
    /// takes (220 − 25) / 7.5 = 26 steps. A button that already starts past the target skips the
    /// loop and is only snapped. The loop tests the button's live position but steps tempPos, which
    /// is copied once at the start.
    /// </summary>
    private IEnumerator moveTakeScreenshotButton(bool isOpening)
    {
        if (orientationType == OrientationType.LANDSCAPE)
        {
            tempPos = takeScreenshotButton.anchoredPosition;

            if (isOpening)
            {
                while (takeScreenshotButton.anchoredPosition.x > 25f)
                {
                    tempPos.x -= 7.5f;
                    takeScreenshotButton.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 25f;
                takeScreenshotButton.anchoredPosition = tempPos;
            }
            else
            {
                while (takeScreenshotButton.anchoredPosition.x < 220f)
                {
                    tempPos.x += 7.5f;
                    takeScreenshotButton.anchoredPosition = tempPos;
                    yield return wfs;
                }
                tempPos.x = 220f;
                takeScreenshotButton.anchoredPosition = tempPos;
            }
        }
        else if (orientationType == OrientationType.PORTRAIT)
        {
            tempPos = takeScreenshotButton2.anchoredPosition;

            if (isOpening)
            {
                while (takeScreenshotButton2.anchoredPosition.x > 25f)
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
                while (takeScreenshotButton2.anchoredPosition.x < 220f)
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
    #endregion

    #region orientation checker while the settings are open
    private IEnumerator orientationChecker()
    {
        // Polls once per frame and stops as soon as both settings scenes are inactive.
        while (settingsScene.activeSelf || settingsScene2.activeSelf)
        {
            // Switching to landscape hides a visible banner and turns on portraitDeadSceneTitle.
            // Orientations that are neither landscape nor portrait (face up, face down, unknown)
            // leave the current canvas and orientationType unchanged.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                if (AdManager.Instance.IsShowingBanner)
                {
                    AdManager.Instance.HideBannerAd();
                    portraitDeadSceneTitle.SetActive(true);
                }

                orientationType = OrientationType.LANDSCAPE;

                UICanvasPortrait.SetActive(false);
                UICanvasLandscape.SetActive(true);
            }
            else if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                orientationType = OrientationType.PORTRAIT;

                UICanvasLandscape.SetActive(false);
                UICanvasPortrait.SetActive(true);
            }

            yield return null;
        }
    }
    #endregion

    #region reset canvases
    /// <summary>
    /// Turning both canvases off and on again after two wfeof yields makes Unity run their disable
    /// and enable steps again. Only the canvas that matches orientationType comes back. Both dead
    /// scenes are turned on regardless of orientation.
    /// </summary>
    public IEnumerator resetCanvases()
    {
        UICanvasPortrait.SetActive(false);
        UICanvasLandscape.SetActive(false);

        yield return wfeof;
        yield return wfeof;

        if (orientationType == OrientationType.PORTRAIT)
            UICanvasPortrait.SetActive(true);
        else
            UICanvasLandscape.SetActive(true);

        deadScene.SetActive(true);
        deadScene2.SetActive(true);
    }
    #endregion

    #region close the previous level popup
    /// <summary>
    /// Shows an interstitial only on success, and it measures play time with playerDieTime rather
    /// than tempPlayerDieTime. Afterwards it zeroes the temporary run stats and resets the sword
    /// size to minSwordSize. It also clears the start-bigger reward both in memory and in
    /// PlayerPrefs, so the revive offer stays unavailable after a restart.
    /// </summary>
    public IEnumerator closeGetPreviousLevelPopup(bool isSuccess)
    {
        if (isSuccess && playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
        {
            AdManager.Instance.ShowInterstitialAd();
            yield return new WaitForSeconds(1f);
        }

        getPreviousLevelPopup.SetActive(false);
        getPreviousLevelPopup2.SetActive(false);

        tempPlayerDieTime = 0;
        tempPlayerScore = 0;
        tempPlayerKill = 0;
        tempPlayerSwordSize = minSwordSize;

        isStartBiggerReady = false;
        PlayerPrefs.SetInt("StartBiggerReady", 0);

        // Not awaited, so the skin unlock screens below are requested while both canvases are
        // still switched off.
        StartCoroutine(resetCanvases());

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
    #endregion

    /// <summary>
    /// Finishes on its first step without yielding a value.
    /// </summary>
    private IEnumerator EmptyCoroutine()
    {
        yield break;
    }

    #region tutorial setup
    /// <summary>
    /// Loops forever, and each stage waits on one tutorial flag. If those flags are still true when
    /// a new pass begins, every WaitUntil passes on its first check and the pass runs straight
    /// through. Every change is applied to both copies of each text, button and bar.
    /// </summary>
    private IEnumerator TutorialCoroutine()
    {
        while (true)
        {
            tutorialScreenText.text = "怎么玩?";
            tutorialScreenText2.text = "怎么玩?";

            yield return new WaitUntil(() => isPlayerTutorialStarted);

            // change texts and panels
            tutorialText.text = "挥动你的剑击杀别人!";
            tutorialText2.text = "挥动你的剑击杀别人!";

            // Sets up the attack stage: both button scales return to normal, the blink buttons are
            // hidden and their bars are shown full.
            tutorialBlinkButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialBlinkButton.SetActive(false);
            tutorialBlinkBar.GetComponent<Image>().fillAmount = 1;

            tutorialAttackButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton.SetActive(true);

            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialBlinkButton2.SetActive(false);
            tutorialBlinkBar2.GetComponent<Image>().fillAmount = 1;

            tutorialAttackButton2.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton2.SetActive(true);

            yield return new WaitUntil(() => isPlayerTutorialAttackedFirstEnemy);
            // reset buttons
            tutorialAttackButton.GetComponent<RectTransform>().localScale = buttonClickScale;
            tutorialAttackButton2.GetComponent<RectTransform>().localScale = buttonClickScale;

            yield return new WaitUntil(() => isPlayerTutorialReleasedFirstButton);
            // reset buttons
            tutorialAttackButton.GetComponent<RectTransform>().localScale = Vector3.one;
            tutorialAttackButton2.GetComponent<RectTransform>().localScale = Vector3.one;

            yield return new WaitUntil(() => isPlayerTutorialAttackedSecondEnemy);
            tutorialText.text = "用你的瞬移逃跑!";
            tutorialAttackButton.SetActive(false);
            tutorialBlinkButton.SetActive(true);

            tutorialAttackButton2.SetActive(false);
            tutorialBlinkButton2.SetActive(true);

            tutorialText2.text = "用你的瞬移逃跑!";

            yield return new WaitUntil(() => isPlayerTutorialPressedSecondButton);
            tutorialBlinkButton.GetComponent<RectTransform>().localScale = buttonClickScale;
            tutorialBlinkBar.GetComponent<Image>().fillAmount = 0;

            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = buttonClickScale;
            tutorialBlinkBar2.GetComponent<Image>().fillAmount = 0;

            // Not awaited, so the bars refill while this coroutine goes on to wait for
            // isPlayerTutorialCompleted.
            StartCoroutine(RefillTutorialBlinkBar());

            yield return new WaitUntil(() => isPlayerTutorialCompleted);
            // Only the blink button scales are restored here. The tutorial texts are reset at the
            // top of the next pass.
            tutorialBlinkButton.GetComponent<RectTransform>().localScale = Vector3.one;

            tutorialBlinkButton2.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
    #endregion
}
