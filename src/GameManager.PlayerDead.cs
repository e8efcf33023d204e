/*
 * Runs the end-of-round sequence after the player dies, and loads looping background music from
 * streaming assets. The playerDead coroutine hides the skin shop buttons and plays a new-best
 * sound. After a short wait it settles the rate prompt, writes last and best stats to both the
 * landscape and portrait UI sets and saves them, and queues skins whose unlock rules are now met.
 * It then opens the rate, screenshot, revive or dead screen, and finally raises OnGameEnd. Each
 * music coroutine adds an AudioSource, waits for a WWW download, then plays the clip on loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public partial class GameManager : MonoBehaviour {
	/// <summary>
	/// Callback type that takes no arguments and returns nothing.
	/// </summary>
	public delegate void GameActions();

	/// <summary>
	/// Selects which UI set playerDead drives: LANDSCAPE uses the unsuffixed fields (skinsList,
	/// deadScene, UICanvasLandscape), PORTRAIT uses the "2" fields and UICanvasPortrait.
	/// </summary>
	public enum OrientationType
	{
		LANDSCAPE,
		PORTRAIT
	}

	IEnumerator playerDead(){
		// Only the skin list of the current orientation has its action and equip buttons hidden;
		// the other list keeps its button state.
		if (orientationType == OrientationType.PORTRAIT)
		{
			foreach (SkinController skin in skinsList2)
			{
				skin.doActionButton.gameObject.SetActive(false);
				skin.equipButton.gameObject.SetActive(false);
			}
		}
		else 
		{
			foreach (SkinController skin in skinsList)
			{
				skin.doActionButton.gameObject.SetActive(false);
				skin.equipButton.gameObject.SetActive(false);
			}
		}

		// The best score is read from PlayerPrefs here, before SaveManager's best is updated
		// below. A missing key reads as 0, so any positive score counts. Tiers: 300 plays
		// SFX_OTHERSTATE, 301 plays SFX_RISENORMAL, 1501 plays SFX_RISEBEST.
		if (playerScore > PlayerPrefs.GetInt("BestScore")){
			if (playerScore <= 300){
				SoundManager.Instance.PlaySound(SoundManager.SoundEnum.SFX_OTHERSTATE);
			} else if (playerScore > 300 && playerScore <= 1500){
				SoundManager.Instance.PlaySound(SoundManager.SoundEnum.SFX_RISENORMAL);
			} else if (playerScore > 1500){
				SoundManager.Instance.PlaySound(SoundManager.SoundEnum.SFX_RISEBEST);
			}
		}

		// Everything after this runs half a second after the death, including the screenshot
		// button move.
		yield return new WaitForSeconds(0.5f);		
		StartCoroutine(takeScreenshotButtonMover(false));
		// Below three sessions the rate popup, rate button and share button are left in whatever
		// state they already had.
		if (Utils.instance.SessionCount >= 3)
		{
			if (!isRated)
			{
				// The popup appears at most once: it needs more than 20 seconds survived, a score
				// above 300 and the flag still at 0. Setting the flag to 1 sends later deaths to
				// the else branch, which shows the rate button instead.
				if (playerDieTime > 20 && playerScore > 300 && PlayerPrefs.GetInt("RatePopUpShowed") == 0)
				{
					// This flag later selects the first branch after the unlock checks, so the
					// revive, screenshot and dead screens are skipped on this death.
					ratePopUpShowed = true;
					ratePopUp.SetActive(true);
					this.inGameScene.SetActive(false);
					this.deadScene.SetActive(false);
					rateButton.SetActive(false);
					shareGameButton.SetActive(false);

					ratePopUp2.SetActive(true);
					this.inGameScene2.SetActive(false);
					this.deadScene2.SetActive(false);
					rateButton2.SetActive(false);
					shareGameButton2.SetActive(false);

					PlayerPrefs.SetInt("RatePopUpShowed", 1);
				}
				else
				{
					ratePopUp.SetActive(false);
					ratePopUp2.SetActive(false);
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
				ratePopUp.SetActive(false);
				rateButton.SetActive(false);
				shareGameButton.SetActive(false);

				ratePopUp2.SetActive(false);
				rateButton2.SetActive(false);
				shareGameButton2.SetActive(false);
			}
		}

		deadSceneInputField.text = PlayerPrefs.GetString("PlayerName");
		deadSceneInputField2.text = PlayerPrefs.GetString("PlayerName");

		// Concatenating with string.Empty turns the numbers into text. Survive time is truncated,
		// not rounded: 23.9 seconds shows as "23s".
		lastKillText.text = string.Empty + playerKillCount;
		lastPlayerScoreText.text = string.Empty + playerScore;
		lastSurviveTimeText.text = string.Empty + (int)playerDieTime + "s";

		lastKillText2.text = string.Empty + playerKillCount;
		lastPlayerScoreText2.text = string.Empty + playerScore;
		lastSurviveTimeText2.text = string.Empty + (int)playerDieTime + "s";

		// The last-run stats are saved on every death, whatever their values.
		SaveManager.Instance.SetLastKill(playerKillCount);
		SaveManager.Instance.SetLastScore(playerScore);
		SaveManager.Instance.SetLastSurviveTime((int)playerDieTime);

		// Each best is replaced only when strictly greater, so a tie neither saves nor resends.
		// Only kills and survive time are sent to SocialPlatformsManager; score is just saved.
		if (playerKillCount > SaveManager.Instance.state.bestKill)
		{
			SaveManager.Instance.SetBestKill(playerKillCount);
			SocialPlatformsManager.instance.SendKillCount(playerKillCount);
		}
		if (playerScore > SaveManager.Instance.state.bestScore)
		{
			SaveManager.Instance.SetBestScore(playerScore);
		}
		if ((int)playerDieTime > SaveManager.Instance.state.bestSurviveTime)
		{
			SaveManager.Instance.SetBestSurviveTime((int)playerDieTime);
			SocialPlatformsManager.instance.SendBestSurviveTime((int)playerDieTime);
		}

		// The best labels read SaveManager state after the Set calls above, in both UI sets.
		bestKillText.text = string.Empty + SaveManager.Instance.state.bestKill;
		bestPlayerScoreText.text = string.Empty + SaveManager.Instance.state.bestScore;
		bestSurviveTimeText.text = string.Empty + SaveManager.Instance.state.bestSurviveTime + "s";

		bestKillText2.text = string.Empty + SaveManager.Instance.state.bestKill;
		bestPlayerScoreText2.text = string.Empty + SaveManager.Instance.state.bestScore;
		bestSurviveTimeText2.text = string.Empty + SaveManager.Instance.state.bestSurviveTime + "s";
		
		// For each locked skin not already queued, only the first nonzero or true rule is checked.
		// The order is: total kills, kills in one game, score, survive time, then the two-to-ten
		// multi-kill flags. Kill rules use >=, while score and time use >: with scoreCount 500, a
		// score of 500 does not unlock but 501 does.
		for (int i = 0; i < skinsList.Count; i++){
			// The Contains check keeps an index from being queued twice across deaths. isLocked is
			// not changed here, so an index stays eligible until it is queued.
			if (skinsList[i].isLocked && !unlockedSkinList.Contains(i)){
				if (skinsList[i].killProgressCount > 0){
					if (SaveManager.Instance.state.totalKillCount >= skinsList[i].killProgressCount){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].oneGameKillCount > 0){
					if (playerKillCount >= skinsList[i].oneGameKillCount){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].scoreCount > 0){
					if (playerScore > skinsList[i].scoreCount){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].surviveTime > 0){
					if ((int)playerDieTime > skinsList[i].surviveTime){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isTwoKillSkin){
					if (SaveManager.Instance.state.hasTwoKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isThreeKillSkin){
					if (SaveManager.Instance.state.hasThreeKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isFourKillSkin){
					if (SaveManager.Instance.state.hasFourKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isFiveKillSkin){
					if (SaveManager.Instance.state.hasFiveKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isSixKillSkin){
					if (SaveManager.Instance.state.hasSixKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isSevenKillSkin){
					if (SaveManager.Instance.state.hasSevenKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isEightKillSkin){
					if (SaveManager.Instance.state.hasEightKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isNineKillSkin){
					if (SaveManager.Instance.state.hasNineKill){
						unlockedSkinList.Add(i);
					}
				} else if (skinsList[i].isTenKillSkin){
					if (SaveManager.Instance.state.hasTenKill){
						unlockedSkinList.Add(i);
					}
				}
			}
		}

		// Same rules for the portrait list, with a separate queue of indices into skinsList2.
		for (int i = 0; i < skinsList2.Count; i++){
			if (skinsList2[i].isLocked && !unlockedSkinList2.Contains(i)){
				if (skinsList2[i].killProgressCount > 0){
					if (SaveManager.Instance.state.totalKillCount >= skinsList2[i].killProgressCount){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].oneGameKillCount > 0){
					if (playerKillCount >= skinsList2[i].oneGameKillCount){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].scoreCount > 0){
					if (playerScore > skinsList2[i].scoreCount){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].surviveTime > 0){
					if ((int)playerDieTime > skinsList2[i].surviveTime){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isTwoKillSkin){
					if (SaveManager.Instance.state.hasTwoKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isThreeKillSkin){
					if (SaveManager.Instance.state.hasThreeKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isFourKillSkin){
					if (SaveManager.Instance.state.hasFourKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isFiveKillSkin){
					if (SaveManager.Instance.state.hasFiveKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isSixKillSkin){
					if (SaveManager.Instance.state.hasSixKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isSevenKillSkin){
					if (SaveManager.Instance.state.hasSevenKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isEightKillSkin){
					if (SaveManager.Instance.state.hasEightKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isNineKillSkin){
					if (SaveManager.Instance.state.hasNineKill){
						unlockedSkinList2.Add(i);
					}
				} else if (skinsList2[i].isTenKillSkin){
					if (SaveManager.Instance.state.hasTenKill){
						unlockedSkinList2.Add(i);
					}
				}
			}
		}

		// With the rate popup up, the first queued skin of each list is shown and dequeued; any
		// others stay queued for a later death.
		if (ratePopUpShowed){
			playerController.isStartingFromRevive = false;

			if (unlockedSkinList.Count > 0){
				getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
				// Remove deletes the first matching value, which is the entry at index 0 because
				// the queue holds no duplicates.
				unlockedSkinList.Remove(unlockedSkinList[0]);
			}
			if (unlockedSkinList2.Count > 0){
				getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
				unlockedSkinList2.Remove(unlockedSkinList2[0]);
			}
		} else {
			// The run's stats are copied to the temp fields so the screenshot screen can use them
			// after these values change.
			if (screenshotTaken){
				getScreenshotScreen();
				tempPlayerDieTime = (int)playerDieTime;
				tempPlayerScore = playerScore;
				tempPlayerKill = playerKillCount;
				tempPlayerSwordSize = playerSwordSize;
			} else {
				inGameScene.SetActive(false);
				inGameScene2.SetActive(false);

				// Revive is offered only when the score reaches startBiggerTreshold, this run did
				// not itself start from a revive, and a rewarded ad is available. The temp fields
				// keep the stats for the revived run.
				if (playerScore >= startBiggerTreshold
				    && !playerController.isStartingFromRevive
				    && AdManager.Instance.CanShowRewardedAd())
				{
					tempPlayerDieTime = (int)playerDieTime;
					tempPlayerScore = playerScore;
					tempPlayerKill = playerKillCount;
					tempPlayerSwordSize = playerSwordSize;

					getRevivePopup();
				}
				else
				{
					// No ad is shown here; this only adds one more second of delay when the
					// interstitial conditions hold.
					if (playerDieTime > AdManager.Instance.InterstitialMinPlayTime && AdManager.Instance.CanShowInterstitialAd(playerDieTime))
					{
						yield return new WaitForSeconds(1.0f);
					}

					if (unlockedSkinList.Count > 0){
						getSkinUnlockScreen(skinsList[unlockedSkinList[0]]);
						unlockedSkinList.Remove(unlockedSkinList[0]);
					}
					if (unlockedSkinList2.Count > 0){
						getSkinUnlockScreen(skinsList2[unlockedSkinList2[0]]);
						unlockedSkinList2.Remove(unlockedSkinList2[0]);
					}

					// Clearing this lets the next death offer a revive again.
					playerController.isStartingFromRevive = false;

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
		
		// These steps run on every path above, including the rate and revive branches.
		StartCoroutine(SetSkinButtonAnimation(orientationType));
		SaveManager.Instance.SetFirstPlay(false);
		player.gameObject.SetActive(false);

		isStartBiggerReady = true;

		// The null check skips the call when nothing has subscribed.
		if (OnGameEnd != null)
		{
			OnGameEnd();
		}
	}

	/// <summary>
	/// Each call adds another AudioSource. Every later access goes through GetComponent, which
	/// returns the first AudioSource attached to this GameObject.
	/// </summary>
	IEnumerator loadMusic(){
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;

		WWW request = new WWW(Application.streamingAssetsPath + "/myBgm.mp3");
		// Yielding the WWW suspends the coroutine until the download finishes.
		yield return request;
		Debug.Log(Application.streamingAssetsPath + "/myBgm.mp3");

		// The arguments request a 3D clip that streams while playing, decoded as MPEG.
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.MPEG);
		gameObject.GetComponent<AudioSource>().Play();
	}
	
	/// <summary>
	/// Same steps as loadMusic, but loads myBgm.wav and decodes it as WAV.
	/// </summary>
	IEnumerator loadMusic2 ()
	{
		Debug.Log("====Enter BG=================");
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;

		WWW request = new WWW(Application.streamingAssetsPath + "/myBgm.wav");
		yield return request;
		Debug.Log(Application.streamingAssetsPath + "/myBgm.wav");
			
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.WAV);
		gameObject.GetComponent<AudioSource>().Play();
		Debug.Log("====End BG======================");
	}

	/// <summary>
	/// Loads MyBgm.mp3. Its case differs from loadMusic's myBgm.mp3, which matters on
	/// case-sensitive file systems.
	/// </summary>
	IEnumerator LoadMusic3 ()
	{
		Debug.Log("====Enter BG=================");
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm.mp3");
		WWW request = new WWW(Application.streamingAssetsPath + "/MyBgm.mp3");
		yield return request;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm.mp3");	
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.MPEG);
		gameObject.GetComponent<AudioSource>().Play();
		Debug.Log("====End BG======================");
	}

	/// <summary>
	/// Same steps and file as LoadMusic3.
	/// </summary>
	IEnumerator LoadMusic4 ()
	{
		Debug.Log("====Enter BG=================");
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm.mp3");
		WWW request = new WWW(Application.streamingAssetsPath + "/MyBgm.mp3");
		yield return request;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm.mp3");	
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.MPEG);
		gameObject.GetComponent<AudioSource>().Play();
		Debug.Log("====End BG======================");
	}

	/// <summary>
	/// Same file as LoadMusic3; the end message is logged before the clip is assigned and played.
	/// </summary>
	IEnumerator LoadMusic5 ()
	{
		Debug.Log("====Enter BG=================");
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm.mp3");
		WWW request = new WWW(Application.streamingAssetsPath + "/MyBgm.mp3");
		yield return request;
		Debug.Log("====End BG======================");
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.MPEG);
		gameObject.GetComponent<AudioSource>().Play();;
	}

	/// <summary>
	/// Same steps as LoadMusic5, but loads MyBgm1.mp3.
	/// </summary>
	IEnumerator LoadMusic6 ()
	{
		Debug.Log("====Enter BG=================");
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = true;
		Debug.Log(Application.streamingAssetsPath + "/MyBgm1.mp3");
		WWW request = new WWW(Application.streamingAssetsPath + "/MyBgm1.mp3");
		yield return request;
		Debug.Log("====End BG======================");
		gameObject.GetComponent<AudioSource>().clip = request.GetAudioClip(true, true, AudioType.MPEG);
		gameObject.GetComponent<AudioSource>().Play();;
	}
}
