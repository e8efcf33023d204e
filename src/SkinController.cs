/*
 * One selectable character card on a skin-choice screen, showing it as locked, equipped or
 * available and moving between those states. On wake it fills in the card's header text for a few
 * known object names, then reads its lock flag from the save. Each time it is enabled it lays out
 * the card for its current state and, for the "jazz" card, tints the character with the saved
 * default colour. Equipping records the choice in the save and tells every other card in
 * GameManager's two skin lists to show itself unequipped. Unlocking clears the saved lock and then
 * equips the card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    /// <summary>
    /// For a default card, LoadSkinStatus and initializeSkin force isLocked to false whatever the
    /// inspector holds.
    /// </summary>
    public bool isDefaultSkin = false;
    public bool isLocked = false;

    public bool isLikeFacebookSkin = false;
    public bool isFollowTwitterSkin = false;
    public bool isYoutubeSkin = false;

    public bool isTwoKillSkin;
    public bool isThreeKillSkin;
    public bool isFourKillSkin;
    public bool isFiveKillSkin;
    public bool isSixKillSkin;
    public bool isSevenKillSkin;
    public bool isEightKillSkin;
    public bool isNineKillSkin;
    public bool isTenKillSkin;

    public string skinName;

    public GameObject lockedPanel;
    public GameObject lockedPanelWeb;
    public GameObject equipButton;
    public GameObject equippedArea;
    public GameObject equippedTextImage;
    public GameObject doActionButton;
    public GameObject progressPanel;
    public GameObject progressBackground;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject bodyImage;
    public GameObject chooseColorPanel;

    public Image jazzHand;
    public Image jazzSwordTilt;
    public Sprite swordSprite;
    public Sprite swordGlowSprite;
    public Sprite skinSelectedImage;
    public Sprite skinOriginalImage;

    public Text progressText;
    public Text headerText;

    public SkeletonGraphic bodyAnimation;

    /// <summary>
    /// Target kill count shown in the locked card's progress text; zero hides the progress
    /// background and text.
    /// </summary>
    public int killProgressCount;
    public int scoreCount;
    public int oneGameKillCount;
    public int surviveTime;

    public Color skinColor;

    private Slot jazzEar;
    private Slot jazzEar2;
    private Slot jazzEyebrow;
    private Slot jazzSecondColor;
    private Slot jazzBody;
    private Slot jazzLeg2;
    private Slot jazzLeg;

    /// <summary>
    /// Save entry matching skinName; it stays null for a default card or when no entry was found at
    /// load.
    /// </summary>
    private SaveState.SkinStatus skinStatus;
    
    /// <summary>
    /// Scale applied to the equipped card so it stands out; the other states reset it to
    /// Vector3.one.
    /// </summary>
    private Vector3 selectedScale = new Vector3(1.1f, 1.1f, 1.0f);

    private GameObject _currentLockedPanel;
    /// <summary>
    /// Lazily falls back to lockedPanel; nothing in this class assigns _currentLockedPanel, so it
    /// resolves to lockedPanel.
    /// </summary>
    private GameObject CurrentLockedPanel
    {
        get
        {
            if (_currentLockedPanel == null)
            {
                _currentLockedPanel = lockedPanel;
            }
            return _currentLockedPanel;
        }
    }

    /// <summary>
    /// Each transform.Find path must exist under the card, or the GetComponent call throws and
    /// LoadSkinStatus is never reached for that card.
    /// </summary>
    private void Awake()
    {
        if (gameObject.name == "JazzSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "爵士";
        }

        if (gameObject.name == "CurlSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "卷毛";
        }
        if (gameObject.name == "SpikeSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "史派克";
        }
        if (gameObject.name == "AmonSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "阿蒙";
        }
        if (gameObject.name == "ZombSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "小精灵";
            transform.Find("LockedArea/ProgressPanel/Text").gameObject.GetComponent<Text>().text = "总共击杀1000后\n解锁此人物";
        }
        if (gameObject.name == "BudSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "小芽苞";
            transform.Find("LockedArea/ProgressPanel/Text").gameObject.GetComponent<Text>().text = "造成一次5连杀\n后解锁此人物";
        }
        if (gameObject.name == "CalifSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "加里夫";
            transform.Find("LockedArea/ProgressPanel/Text").gameObject.GetComponent<Text>().text = "在一局游戏中击杀100个人\n后解锁此人物";
        }
         if (gameObject.name == "HanzoSkin")
        {
            transform.Find("Header").gameObject.GetComponent<Text>().text = "半藏";
            transform.Find("LockedArea/ProgressPanel/Text").gameObject.GetComponent<Text>().text = "造成一次10连杀\n后解锁此人物";
        }

        // Runs after the header text is set and before OnEnable, so initializeSkin sees the saved
        // lock state.
        LoadSkinStatus();
    }

    /// <summary>
    /// Reads the card's lock state from the save. GameManager.Start calls it for every card at
    /// launch, before any card has woken.
    /// </summary>
    public void LoadSkinStatus()
    {
        if (isDefaultSkin)
        {
            isLocked = false;
            return;
        }

        // Matches the first save entry with the same name, so duplicate entries beyond the first
        // are ignored.
        skinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinName);
        if (skinStatus == null)
        {
            // A missing entry is created, but isLocked keeps its inspector value for this load.
            SaveManager.Instance.AddSkinStatus(skinName);
        }
        else
        {
            isLocked = skinStatus.isLocked;
        }
    }

    private void OnEnable()
    {
        // StartCoroutine runs initializeSkin at once up to its first yield, so the panels are set
        // before the colours below are applied.
        StartCoroutine(initializeSkin());
        if (skinName == "jazz")
        {
            // FindSlot gives null for a slot name missing from the skeleton, and the SetColor
            // calls below would then throw.
            jazzEar = bodyAnimation.Skeleton.FindSlot("ear");
            jazzEar2 = bodyAnimation.Skeleton.FindSlot("ear2");
            jazzEyebrow = bodyAnimation.Skeleton.FindSlot("eyebrow_single");
            jazzSecondColor = bodyAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazzBody = bodyAnimation.Skeleton.FindSlot("body");
            jazzLeg = bodyAnimation.Skeleton.FindSlot("leg");
            jazzLeg2 = bodyAnimation.Skeleton.FindSlot("leg2");

            // All seven slots and both hand and sword images get the same entry of colorList,
            // chosen by the saved defaultSkinColorId; an id outside the list throws.
            jazzEar.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzEar2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzEyebrow.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzSecondColor.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzBody.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzLeg.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzLeg2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzHand.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
            jazzSwordTilt.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        }
    }

    /// <summary>
    /// Picks one of three layouts: locked, equipped (its name matches the saved equipped name) or
    /// available. Only the last two yield, and only while the skeleton's AnimationState is not yet
    /// created.
    /// </summary>
    public IEnumerator initializeSkin()
    {
        if (isDefaultSkin)
        {
            isLocked = false;
        }
        if (isLocked)
        {
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            bodyImage.SetActive(false);
            equipButton.SetActive(false);
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);

            // Social cards show the action button instead of the progress panel; the inner check
            // picks which platform button to show, and for the third flag neither button is
            // changed here.
            if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin)
            {
                doActionButton.SetActive(true);
                progressPanel.SetActive(false);

            if (isLikeFacebookSkin)
            {
                twitterButton.SetActive(false);
                facebookButton.SetActive(true);
            }
            else if(isFollowTwitterSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(true);
            }
            }
            else
            {
                doActionButton.SetActive(false);
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                progressPanel.SetActive(true);
            }

            if (killProgressCount != 0)
            {
                // The text pairs the saved total kill count with this card's target, e.g. 250
                // kills and a target of 1000 give "250 / 1000".
                progressText.text = SaveManager.Instance.state.totalKillCount + " / " + killProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }
            else
            {
                progressBackground.SetActive(false);
                progressText.gameObject.SetActive(false);
            }

            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else if (skinName == SaveManager.Instance.state.equippedSkinName)
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(false);
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(true);
            }
            equippedArea.SetActive(true);
            equippedTextImage.SetActive(true);
            bodyImage.SetActive(true);
            // Waits frame by frame until the SkeletonGraphic has built its animation state;
            // SetAnimation on a null state would throw.
            yield return new WaitWhile(() => bodyAnimation.AnimationState == null);
            // Track 0 loops "walk" for the equipped card and "idle" for an available one.
            bodyAnimation.AnimationState.SetAnimation(0, "walk", true);

            gameObject.GetComponent<RectTransform>().localScale = selectedScale;
        }
        else
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(true);
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            bodyImage.SetActive(true);
            yield return new WaitWhile(() => bodyAnimation.AnimationState == null);
            bodyAnimation.AnimationState.SetAnimation(0, "idle", true);

            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Bound to a native function linked into the player itself, Unity's "__Internal" convention
    /// for WebGL and iOS plugins.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "openWindow")]
    public static extern void openWindow(string url);
    /// <summary>
    /// Shows this card as equipped, saves it as the equipped skin, then resets every other card in
    /// both GameManager lists.
    /// </summary>
    public void equipSkin()
    {
    // The log and the gmTerminator message run only while GameManager's skinsScene object is
    // active; the rest of the method runs either way.
    if(GameManager.Instance.skinsScene.active)
        {
             Debug.Log("=========装备=====================");
            gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "101");
        }

        
        CurrentLockedPanel.SetActive(false);
        equipButton.SetActive(false);
        doActionButton.SetActive(false);
        if (isDefaultSkin)
        {
            chooseColorPanel.SetActive(true);
        }
        equippedArea.SetActive(true);
        equippedTextImage.SetActive(true);
        bodyImage.SetActive(true);
        // Unlike initializeSkin this does not wait; if the animation state is not built yet, the
        // walk animation is simply not started.
        if (bodyAnimation.AnimationState != null)
        {
            bodyAnimation.AnimationState.SetAnimation(0, "walk", true);
        }

        gameObject.GetComponent<RectTransform>().localScale = selectedScale;

        // The loops below compare against the equipped name read back from the save state after
        // this call, not against skinName.
        SaveManager.Instance.SetEquippedSkinName(skinName);
        
        for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
        {
            // Any card whose name equals the equipped name, this one included, is skipped; every
            // other card goes through unEquipSkin, which chooses its own layout by its lock flag.
            if(GameManager.Instance.skinsList[i].skinName != SaveManager.Instance.state.equippedSkinName)
            {
                GameManager.Instance.skinsList[i].unEquipSkin();
            }
        }

        for (int i = 0; i < GameManager.Instance.skinsList2.Count; i++)
        {
            if (GameManager.Instance.skinsList2[i].skinName != SaveManager.Instance.state.equippedSkinName)
            {
                GameManager.Instance.skinsList2[i].unEquipSkin();
            }
        }
    }

    /// <summary>
    /// Unlocked cards return to the available layout with the idle animation; locked cards rebuild
    /// the same locked layout initializeSkin draws.
    /// </summary>
    public void unEquipSkin()
    {
        if (!isLocked)
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(true);
            bodyImage.SetActive(true);
            if (bodyAnimation.AnimationState != null)
            {
                bodyAnimation.AnimationState.SetAnimation(0, "idle", true);
            }
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);

            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;

            // Only social cards hide the action button here; the platform buttons keep whatever
            // state they had.
            if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin)
            {
                doActionButton.SetActive(false);
            }
        }
        else
        {
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            equipButton.SetActive(false);
            bodyImage.SetActive(false);
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);

            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;

            if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin)
            {
                doActionButton.SetActive(true);
                progressPanel.SetActive(false);
            

            if (isLikeFacebookSkin)
            {
                twitterButton.SetActive(false);
                facebookButton.SetActive(true);
            }
            else if(isFollowTwitterSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(true);
            }
            }
            else
            {
                doActionButton.SetActive(false);
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                progressPanel.SetActive(true);
            }

            if (killProgressCount != 0)
            {
                progressBackground.SetActive(true);
                progressText.text = SaveManager.Instance.state.totalKillCount + " / " + killProgressCount;
                progressText.gameObject.SetActive(true);
            }
            else
            {
                progressBackground.SetActive(false);
                progressText.gameObject.SetActive(false);
            }
            
        }
    }

    /// <summary>
    /// Save first, then the field, so equipSkin draws this card unlocked and the choice survives a
    /// restart.
    /// </summary>
    public void unlockSkin()
    {
        SaveManager.Instance.SetSkinStatus(skinName, false);
        isLocked = false;
        equipSkin();
    }

    /// <summary>
    /// Unlocks after a short delay, so the player is back from the social page before the card
    /// changes.
    /// </summary>
    public IEnumerator unlockSkinWithLatency()
    {
        // Measured in scaled time, so a Time.timeScale of zero holds the unlock back.
        yield return new WaitForSeconds(1f);
        unlockSkin();
    }

    /// <summary>
    /// Dispatches on the first set flag in the order shown, so a card with several flags only
    /// triggers the first.
    /// </summary>
    public void doSkinAction()
    {   
        if(isLikeFacebookSkin)
        {
           GameManager.Instance.likeFacebook();
        }
        else if(isFollowTwitterSkin)
        {
           GameManager.Instance.followTwitter();
        }
        
        else if (isYoutubeSkin)
        {
            GameManager.Instance.SubscribeToYoutube();
        }

    }
    
    /// <summary>
    /// Only the subscription flag does anything here; the other two flags are ignored.
    /// </summary>
    public void doSkinActionWeb()
    {
        if (isYoutubeSkin)
        {
            GameManager.Instance.SubscribeToYoutube();
        }
    }
}
