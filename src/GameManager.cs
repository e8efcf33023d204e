/*
 * Runs one match of a top-down ninja arena and drives every menu around it, in a landscape and a
 * portrait copy of each screen. Start builds a pool of random Chinese nicknames, spawns AI ninjas,
 * collectible pieces and trees inside the play bounds, and sends the first-time player to the main
 * menu and returning players to the results screen. startGame turns the player on and resets the
 * round counters, and Update keeps the camera on the player or on a rotating AI ninja after the
 * player is gone. The tutorial, screenshot, skin-unlock and social-goal flows each hand control
 * back to the menus through coroutines or button clicks. One AudioSource on this object plays
 * streamed background music, which the button handled by getLeaderboard toggles.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Video;
using Prime31;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can reach this manager from their own Start.
    /// </summary>
    public static GameManager Instance;
    /// <summary>
    /// Raised by startGame with a null check, so having no subscribers is allowed.
    /// </summary>
    public static event GameActions OnGameStart, OnGameEnd;

    /// <summary>
    /// Spawn counts read by the spawn methods during Start. A value of zero spawns nothing of that
    /// kind.
    /// </summary>
    public static int NUMBER_OF_NINJAS, NUMBER_OF_SPAWNINGPIECES, NUMBER_OF_LITTLE_GREENPIECES, NUMBER_OF_BIG_GREENPIECES, NUMBER_OF_SPAWNINGTREE;
    public static int startBiggerTreshold;

    /// <summary>
    /// Rectangle of the play area. Ninjas spawn inside it shrunk by BONDARY_PADDING, pieces up to 3
    /// units beyond that padded edge, and trees 5 units further in from it.
    /// </summary>
    public float min_x_position, max_x_position, min_y_position, max_y_position, BONDARY_PADDING;
    public float minSwordSize, maxSwordSize, swordColliderOffset, swordSwingTime, blinkAnimTime, headShadowFadeOutTime;
    public float blinkCameraDamping, dampingReverseTime, initialMoveSpeed, initialMultiKillTimer, cameraChangeTargetCooldown;
    public string twoKillText, threeKillText, fourKillText, fiveKillText, sixKillText, sevenKillText, eightKillText, nineKillText, tenKillText;

    public Ninja player;
    public PlayerController playerController;
    public List<Ninja> ninjas = new List<Ninja>();
    public List<GameObject> greenPieces = new List<GameObject>();
    /// <summary>
    /// Filled in Start with generated nicknames. SpawnNinjas removes each name it uses, so later
    /// draws favour names that are still free.
    /// </summary>
    public List<string> pNames = new List<string>();
    public List<Color> colorList;
    public List<SkinController> skinsList, skinsList2;
    public List<SkinRefList> skinRefList;
    public List<UnlockedSkin> unlockedScreenSkins, unlockedScreenSkins2;
    public List<GameObject> ListOfSkinButtons, ListOfSkinButtons2;
    /// <summary>
    /// Queues of indexes into skinsList and skinsList2 for unlock screens still waiting to be
    /// shown. Start and closeSkinUnlockedScreen take them from the front.
    /// </summary>
    public List<int> unlockedSkinList = new List<int>();
    public List<int> unlockedSkinList2 = new List<int>();
    public GameObject treePrefab;
    public Transform idleBlinkHeadsParent;
    public UnityStandardAssets._2D.Camera2DFollow follow2DCamera;
    public EventSystem eventSystem;
    public CnControls.SimpleJoystick joyStick, joyStick2;
    public VideoPlayer tutorialPlayer;
    public Spine.Unity.SkeletonGraphic skinButtonAnimation, skinButtonAnimation2;
    public Spine.Unity.SkeletonGraphic lockOpenAnimation, lockOpenAnimation2, orientationAnimation, orientationAnimation2;
    public UnityEvent onFinishedRun = new UnityEvent();

    /// <summary>
    /// Picks which copy of the UI is used for score printing, the skin button animation and the
    /// camera size. Update sets the camera size from it every frame.
    /// </summary>
    public OrientationType orientationType = OrientationType.LANDSCAPE;
    public int playerScore, playerKillCount;
    public float playerDieTime, playerSwordSize;
    public int settingsType;

    public GameObject UICanvasLandscape, UICanvasPortrait;
    public GameObject mainScene, mainScene2, inGameScene, inGameScene2, deadScene, deadScene2;
    public GameObject tutorialScene, tutorialScene2, settingsScene, settingsScene2, skinsScene, skinsScene2;
    public GameObject skinUnlockedScreen, skinUnlockedScreen2, screenShotPopUp, screenShotPopUp2;
    public GameObject ratePopUp, ratePopUp2, rateButton, rateButton2, shareGameButton, shareGameButton2;
    public GameObject facebookLikeButton, facebookLikeButton2, twitterLikeButton, twitterLikeButton2;
    public GameObject getPreviousLevelPopup, getPreviousLevelPopup2, reviveText, reviveText2;
    public GameObject settingsChangeOrientationButton, settingsChangeOrientationButton2, settingsOkButton, settingsOkButton2;
    public GameObject settingsLockImage, settingsLockImage2, settingsRotateText, settingsRotateText2;
    public GameObject portraitDeadSceneTitle, scoreboard2, multiKill, multiKill2, gameOverText, gameOverText2;
    public GameObject enemyKilledPrefab, enemyKilledPrefab2, blinkBarFill, blinkBarFill2;
    public GameObject tutorialAttackButton, tutorialAttackButton2, tutorialBlinkButton, tutorialBlinkButton2, tutorialBlinkBar, tutorialBlinkBar2;
    public Image ninjaHealthObstacleBar, ninjaHealthObstacleBar2;
    public Button defaultPlayButton, defaultPlayButton2;
    public InputField mainSceneInputField, mainSceneInputField2, deadSceneInputField, deadSceneInputField2;
    public Text lastKillText, lastPlayerScoreText, lastSurviveTimeText, bestKillText, bestPlayerScoreText, bestSurviveTimeText;
    public Text lastKillText2, lastPlayerScoreText2, lastSurviveTimeText2, bestKillText2, bestPlayerScoreText2, bestSurviveTimeText2;
    public Text reviveScoreText, reviveScoreText2, reviveKillText, reviveKillText2;
    public Text playerboardKillText, playerboardKillText2, playerboardTimeText, playerboardTimeText2;
    public Text tutorialText, tutorialText2, tutorialScreenText, tutorialScreenText2;
    public Text[] leaderboardNames, leaderboardNames2, leaderboardScores, leaderboardScores2;
    public Transform leaderBoard, leaderBoard2, skinsSlider, skinsSlider2;
    public RectTransform takeScreenshotButton, takeScreenshotButton2;
    public RawImage screenshotImage, screenshotImage2;
    public Color greyColor;
    public Vector3 buttonClickScale;
    public Vector3 blinkBarFillStartVector;

    public bool isPlayerTutorialStarted, isPlayerTutorialAttackedFirstEnemy, isPlayerTutorialReleasedFirstButton;
    public bool isPlayerTutorialAttackedSecondEnemy, isPlayerTutorialPressedSecondButton, isPlayerTutorialCompleted;

    /// <summary>
    /// Music state toggled by getLeaderboard. The two sprites are read once in Start from buttons
    /// on the landscape results screen.
    /// </summary>
    private bool _music;
    private Sprite _MusicOn, _MusicOff;
    private bool isRated, ratePopUpShowed, isStartBiggerReady, isFirstTutorial, screenShotButtonOpened, skinTaken;
    private bool isSwitchSkins, isHomeButtonclicked, firstRankFlag, firstRankFlag2;
    /// <summary>
    /// Gate between tutorial demo passes: setTutorialScene clears it when a pass starts, and a
    /// health-bar refill sets it again when it finishes. It starts true so the first pass begins
    /// right away.
    /// </summary>
    private bool getblink = true;
    private string myapk_ID = "";
    /// <summary>
    /// Countdown until the spectator camera picks another target. Setting it to 0 forces a new pick
    /// on the next frame.
    /// </summary>
    private float cameraChangeTargetTimer;
    private Ninja cameraRandomTarget, closestEnemy;
    private SkinController lastUnlockedSkin;
    private int tempPlayerScore, tempPlayerKill;
    private float tempPlayerDieTime, tempPlayerSwordSize;
    private int playerRank, playerCount;
    private List<int> ids = new List<int>(), scores = new List<int>(), ids2 = new List<int>(), scores2 = new List<int>();
    private List<string> names = new List<string>(), names2 = new List<string>();
    private int max, maxIndex, tempScore, tempId, max2, maxIndex2, tempScore2, tempId2;
    private string tempName, tempName2;
    private Vector3 spawnPosition, tempCursorPosition;
    /// <summary>
    /// Only the y value of this vector is ever overwritten, so x and z stay at 1 when it scales the
    /// screenshot image.
    /// </summary>
    private Vector3 tempScale = Vector3.one;
    private Vector2 tempPos, tempLeaderboardPos;
    private GameObject tempObj;
    private Spine.Slot jazzEar, jazzEar2, jazzEyebrow, jazzSecondColor, jazzBody, jazzLeg, jazzLeg2;
    private Spine.Slot jazz2Ear, jazz2Ear2, jazz2Eyebrow, jazz2SecondColor, jazz2Body, jazz2Leg, jazz2Leg2;
    /// <summary>
    /// Cached yield objects that can be reused instead of allocating a new one on every wait.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.01f);
    private WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

    private void Awake()
    {
        // Awake runs before any Start, so Instance is already set when other components start.
        Instance = this;
    }

    /// <summary>
    /// True while CaptureScreenshot still has a capture in progress.
    /// </summary>
    private bool IsCapturingScreenshot()
    {
        return !CaptureScreenshot.instance.isDone;
    }

    /// <summary>
    /// Refills the tutorial enemy's health bar from empty over half a second, then lets
    /// setTutorialScene run its next pass.
    /// </summary>
    private IEnumerator fillNinjaHealthObstacle()
    {
        return RefillNinjaHealthBar(ninjaHealthObstacleBar);
    }

    private IEnumerator fillNinjaHealthObstacle2()
    {
        return RefillNinjaHealthBar(ninjaHealthObstacleBar2);
    }

    /// <summary>
    /// Shared body of both refill coroutines. It raises fill by Time.deltaTime / 0.5 each frame, so
    /// at 60 fps each frame adds about 0.033 and the bar is full after roughly 30 frames.
    /// </summary>
    private IEnumerator RefillNinjaHealthBar(Image healthBar)
    {
        // The bar always starts from empty, even if it was partly full.
        healthBar.fillAmount = 0;
        while (healthBar.fillAmount < 1)
        {
            // Mathf.Min caps the value at exactly 1, which ends the loop on the frame the bar
            // fills.
            healthBar.fillAmount = Mathf.Min(1, healthBar.fillAmount + Time.deltaTime / 0.5f);
            yield return null;
        }
        // Both bars run this and both set the flag, so whichever finishes first lets
        // setTutorialScene start its next pass.
        getblink = true;
    }

    /// <summary>
    /// Order matters: skin states load before the goal methods unlock anything, names are generated
    /// before ninjas take them, and the ninja list exists before the player is added to the AI
    /// list.
    /// </summary>
    private void Start()
    {
        //NOTE:协程
        StartCoroutine(WaitForApkId());

        //NOTE:声音，bool和图片赋值
        _music = true;
        // The music-on sprite is the help button's normal image, and the music-off sprite is the
        // leaderboard button's pressed sprite. The leaderboard button becomes the music toggle
        // below.
        _MusicOn = deadScene.transform.Find("HelpButton").gameObject.GetComponent<Image>().sprite;
        _MusicOff = deadScene.transform.Find("LeaderboardButton").gameObject.GetComponent<Button>().spriteState.pressedSprite;

        // Transition is set to None on these buttons so the Button component's own sprite swap
        // can't override the sprite that getLeaderboard sets.
        deadScene.transform.Find("HelpButton").gameObject.GetComponent<Button>().transition = Selectable.Transition.None;
        deadScene.transform.Find("LeaderboardButton").gameObject.GetComponent<Image>().sprite = _MusicOn;
        deadScene.transform.Find("LeaderboardButton").gameObject.GetComponent<Button>().transition = Selectable.Transition.None;
        deadScene.transform.Find("SettingsButton").gameObject.GetComponent<Button>().transition = Selectable.Transition.None;
        deadScene.transform.Find("MatchResults/LastArea/Title").gameObject.GetComponent<Text>().text = "本局战绩";
        deadScene.transform.Find("MatchResults/LastArea/LastKillTitle").gameObject.GetComponent<Text>().text = "击杀:";
        deadScene.transform.Find("MatchResults/LastArea/LastScoreTitle").gameObject.GetComponent<Text>().text = "分数:";
        deadScene.transform.Find("MatchResults/LastArea/LastSurviveTitle").gameObject.GetComponent<Text>().text = "游戏时间:";
        deadScene.transform.Find("MatchResults/BestArea/Title").gameObject.GetComponent<Text>().text = "最佳战绩:";
        deadScene.transform.Find("MatchResults/BestArea/BestKillTitle").gameObject.GetComponent<Text>().text = "击杀:";
        deadScene.transform.Find("MatchResults/BestArea/BestScoreTitle").gameObject.GetComponent<Text>().text = "分数:";
        deadScene.transform.Find("MatchResults/BestArea/BestSurviveTitle").gameObject.GetComponent<Text>().text = "游戏时间:";

        PlayerPrefs.SetInt("RatePopUpShowed", 1);//===1
        PlayerPrefs.SetInt("GameRated", 1);//===1

        deadScene.transform.Find("FacebookButton").gameObject.SetActive(false);
        deadScene2.transform.Find("FacebookButton").gameObject.SetActive(false);
        deadScene.transform.Find("HelpButton").gameObject.SetActive(false);

        // The cards are still asleep: each reads its saved lock state here, so the calls below
        // and the goal checks after a round see what the save says.
        foreach (SkinController skin in skinsList.Concat(skinsList2))
        {
            skin.LoadSkinStatus();
        }

        // Runs all three social-goal handlers unconditionally, so any skin flagged for one of
        // these goals that is still locked starts unlocking at launch. followTwitter runs last, so
        // FacebookLiked is left at 0.
        likeFacebook();
        followTwitter();
        SubscribeToYoutube();

        //NOTE:nickNames
        string[] names = Resources.Load<TextAsset>("nickNames").text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        // Receives the generated names before they are copied into pNames.
        List<string> generatedNames = new List<string>();

        // Two generators: one picks surnames and the other picks given names.
        System.Random xing = new System.Random();
        // Seeded from the first, so the two don't start from the same clock tick and repeat each other.
        System.Random ming = new System.Random(xing.Next());

        //NOTE:Debug不可见
        Debug.logger.logEnabled = false;

        //NOTE:xing，ming
        var surnames = new List<string>(new string[] {
            "赵", "钱", "孙", "李", "周", "吴", "王", "陈", "韦", "卫", "蒋", "韩", "杨", "孔", "许", "何", "张", "曹", "魏", "蔡", "郑", "马", "单", "白", "步", "聂",
            "端木", "皇甫", "司马", "上官", "欧阳", "夏侯", "诸葛", "公孙", "长孙", "慕容", "令狐", "轩辕", "司空", "宇文",
            "谢", "刘", "罗", "柳", "彭", "毛", "左", "温", "曾"
        });
        var givenNames = new List<string>(new string[] {
            "寄凡", "寒香", "以寒", "忆山", "初丹", "灵薇", "含烟", "凡柔", "青槐", "宛海", "谷雪", "之瑶", "怜云", "冰彤", "丹珍","如霜", "白易", "问旋", "冰兰", "怀蝶", "傲芙", "千琴", "雁玉",
            "新波", "千兰", "念露", "乐枫", "书雪", "梦松", "靖柏", "怀亦", "凌萱", "听寒", "灵槐", "冰蓝", "半梦", "若烟","碧凡", "晓霜", "寒云", "冰旋", "雪柳", "映易", "慕灵", "寻真",
            "醉蓝", "妙彤", "雨寒", "元霜", "涵柏", "恨玉", "乐菱", "沛菡", "元香", "慕青", "忆柳", "梦琪", "初夏", "幽兰","晴霎", "夏岚", "璟雯", "雨薇", "钰彤", "韵寒", "尔柏", "映真",
            "梦瑶", "昕玉", "月婵", "雅静", "海莲", "紫莺", "丹萱", "乐蓉", "依清", "黛萱", "晴雪", "晓欢", "若南", "婉令","思宇", "清欢"
        });

        // Builds 2000 names, each a random surname followed by a random given name. The two picks
        // are independent, so the same name can appear more than once. Logging was turned off just
        // above, so the Debug.Log calls here print nothing.
        for (int i = 0; i < 2000; i++)
        {
            Debug.Log("AAAAAAAAAAAAAAAAAAAAA+++_xing11.length==" + surnames.Count + "==_ming11.length==" + givenNames.Count);
            // Random.Next excludes its upper bound, so these indexes always land inside each list.
            int xingNum = xing.Next(0, surnames.Count);
            int mingNum = ming.Next(0, givenNames.Count);
            Debug.Log("xingNum===" + xingNum + "=======================mingNum===" + mingNum);

            string xingming = surnames[xingNum] + givenNames[mingNum];
            generatedNames.Add(xingming);

            Debug.Log("BBBBBBBBBBBBBBBBBBBBBBB");
            Debug.Log(generatedNames[i]);
        }

        //NOTE：赋值
        for (int i = 0; i < generatedNames.Count; i++)
        {
            // Appends to pNames rather than replacing it, so any names already set on the field
            // are kept.
            pNames.Add(generatedNames[i]);
        }

        //NOTE:生成AI；生成果冻；果冻辐射；树木
        SpawnNinjas();
        // Scatters the starting pieces, and SpawnPieceTimer then adds one more every 0.4 seconds
        // for as long as this component runs coroutines.
        SpawnPieces(NUMBER_OF_SPAWNINGPIECES);
        StartCoroutine(SpawnPieceTimer(0.4f));
        SpawnLittleGreenPiece();
        SpawnBigGreenPiece();
        SpawnTree();
        // SpawnNinjas made AIManager.Instance.ninjas the same list object as ninjas, so this also
        // adds the player to GameManager.ninjas.
        AIManager.Instance.ninjas.Add(player);
        //NOTE:计数
        PlayerPrefs.SetInt("SessionCount", PlayerPrefs.GetInt("SessionCount") + 1);

        //========================================================================
        //NOTE:Boolean
        isRated = PlayerPrefs.GetInt("GameRated", 0) != 0;

        if (PlayerPrefs.GetInt("FacebookLiked") == 0)
        {
            facebookLikeButton.SetActive(true);
            twitterLikeButton.SetActive(false);
            facebookLikeButton2.SetActive(true);
            twitterLikeButton2.SetActive(false);
        }
        else
        {
            facebookLikeButton.SetActive(false);
            twitterLikeButton.SetActive(true);
            facebookLikeButton2.SetActive(false);
            twitterLikeButton2.SetActive(true);
        }

        // Labels on both results screens are filled from the saved state. Times get an "s" suffix,
        // so a stored 42 shows as "42s".
        isStartBiggerReady = true;
        lastKillText.text = "" + SaveManager.Instance.state.lastKill;
        lastPlayerScoreText.text = "" + SaveManager.Instance.state.lastScore;
        lastSurviveTimeText.text = "" + SaveManager.Instance.state.lastSurviveTime + "s";
        bestKillText.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";

        lastKillText2.text = "" + SaveManager.Instance.state.lastKill;
        lastPlayerScoreText2.text = "" + SaveManager.Instance.state.lastScore;
        lastSurviveTimeText2.text = "" + SaveManager.Instance.state.lastSurviveTime + "s";
        bestKillText2.text = "" + SaveManager.Instance.state.bestKill;
        bestPlayerScoreText2.text = "" + SaveManager.Instance.state.bestScore;
        bestSurviveTimeText2.text = "" + SaveManager.Instance.state.bestSurviveTime + "s";


        //NOTE:界面跳转
        if (SaveManager.Instance.state.isFirstPlay)
        {
            tutorialScene.transform.Find("background/Title").gameObject.GetComponent<Text>().text = "怎么玩?";
            tutorialScene2.transform.Find("background/Title").gameObject.GetComponent<Text>().text = "怎么玩?";
            mainScene.transform.Find("MiddlePart/InputField/Placeholder").gameObject.GetComponent<Text>().text = "输入昵称...";
            mainScene2.transform.Find("MiddlePart/InputField/Placeholder").gameObject.GetComponent<Text>().text = "输入昵称...";

            // First launch: only the main menus are shown and the in-game and results screens are
            // hidden, so the player enters a name before playing.
            mainScene.SetActive(true);
            deadScene.SetActive(false);
            mainScene2.SetActive(true);
            inGameScene2.SetActive(false);
            deadScene2.SetActive(false);
            inGameScene.SetActive(false);
        }
        else//非第一次游戏进来
        {
            deadScene.SetActive(true);
            mainScene.SetActive(false);
            inGameScene.SetActive(false);
            defaultPlayButton.gameObject.SetActive(true);

            deadScene2.SetActive(true);
            mainScene2.SetActive(false);
            inGameScene2.SetActive(false);
            defaultPlayButton2.gameObject.SetActive(true);

            // A returning player lands on the results screen, and the first queued unlock for each
            // orientation is shown at once. If both queues hold an entry, the second call decides
            // which skin both unlock screens show.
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

        // Makes the spectator camera choose a target on the first frame the player is inactive.
        cameraChangeTargetTimer = 0;

        // Always starts in landscape, whatever orientationType holds, and matches the camera size
        // to that canvas.
        UICanvasPortrait.SetActive(false);
        UICanvasLandscape.SetActive(true);
        playerController.gameCamera.orthographicSize = playerController.cameraSizeLandscape;

        if (!SaveManager.Instance.state.isFirstPlay)
        {
            // Only returning players see the skin buttons, so only they get the initial raise and
            // lower pass.
            StartCoroutine(SetSkinButtonAnimation(orientationType));
        }

        // Adds the AudioSource here, and every later GetComponent<AudioSource> call relies on it.
        gameObject.AddComponent<AudioSource>();
        gameObject.GetComponent<AudioSource>().loop = true;
        // Loads the music file from StreamingAssets through the legacy WWW API.
        WWW bg = new WWW(Application.streamingAssetsPath + "/myBgm.mp3");
        Debug.Log(Application.streamingAssetsPath + "/myBgm.mp3");
        // The arguments ask for a 3D clip that streams while it plays, so Play can start before
        // the whole file is decoded.
        gameObject.GetComponent<AudioSource>().clip = bg.GetAudioClip(true, true, AudioType.MPEG);
        gameObject.GetComponent<AudioSource>().Play();
    }
    #region 皮肤按钮动画设置

    /// <summary>
    /// Marks the equipped skin's button with its selected image and raises it, and gives every
    /// other button its normal image and lowers it. The buttons are handled one after another,
    /// because each move yields inside the loop.
    /// </summary>
    private IEnumerator SetSkinButtonAnimation(OrientationType orientationId)
    {
        // Starts SetResultsSkinPreview with the same orientation so it runs alongside the button
        // moves.
        StartCoroutine(SetResultsSkinPreview(orientationId));
        if (orientationId == OrientationType.LANDSCAPE)
        {
            if (skinsList.Count > 0)
            {
                for (int i = 0; i < skinsList.Count; i++)
                {
                    if (skinsList[i].skinName == SaveManager.Instance.state.equippedSkinName)
                    {
                        // The equipped skin is matched by name against the saved equippedSkinName.
                        // Button i must belong to skinsList[i], so both lists need the same order
                        // and length.
                        ListOfSkinButtons[i].GetComponent<Button>().image.sprite = skinsList[i].skinSelectedImage;

                        Vector3 targetVector = new Vector3(
                            ListOfSkinButtons[i].transform.localPosition.x,
                            70.0f,
                            ListOfSkinButtons[i].transform.localPosition.z);

                        RectTransform rectTrans = ListOfSkinButtons[i].GetComponent<RectTransform>();
                        float time = 0;

                        // The target is a fixed 70 on the y axis, so a rerun leaves a raised button
                        // where it is and lifts a lowered one all the way.
                        while (rectTrans.anchoredPosition.y < targetVector.y)
                        {
                            // time grows by Time.deltaTime * 200, so at 60 fps it is about 3.3
                            // after one frame. Vector3.Lerp clamps t to 1, so the button reaches
                            // its target in a single frame.
                            time += Time.deltaTime * 200;
                            rectTrans.anchoredPosition = Vector3.Lerp(rectTrans.anchoredPosition, targetVector, time);
                            yield return null;
                        }
                    }
                    else
                    {
                        // Any skin that isn't equipped gets its normal image and is moved down.
                        ListOfSkinButtons[i].GetComponent<Button>().image.sprite = skinsList[i].skinOriginalImage;

                        Vector3 targetVector = new Vector3(
                            ListOfSkinButtons[i].transform.localPosition.x,
                            -70.0f,
                            ListOfSkinButtons[i].transform.localPosition.z);

                        RectTransform rectTrans = ListOfSkinButtons[i].GetComponent<RectTransform>();
                        float time = 0;
                        // This mirrors the raise loop: the button moves down to a fixed -70, so an
                        // already lowered button stays put.
                        while (rectTrans.anchoredPosition.y > targetVector.y)
                        {
                            time += Time.deltaTime * 200;
                            rectTrans.anchoredPosition = Vector3.Lerp(rectTrans.anchoredPosition, targetVector, time);
                            yield return null;
                        }
                    }
                }
            }
        }
        else if (orientationId == OrientationType.PORTRAIT)
        {
            if (skinsList2.Count > 0)
            {
                // The portrait branch does the same as the landscape one, using skinsList2 and
                // ListOfSkinButtons2.
                for (int i = 0; i < skinsList2.Count; i++)
                {
                    if (skinsList2[i].skinName == SaveManager.Instance.state.equippedSkinName)
                    {
                        ListOfSkinButtons2[i].GetComponent<Button>().image.sprite = skinsList2[i].skinSelectedImage;

                        Vector3 targetVector = new Vector3(
                            ListOfSkinButtons2[i].transform.localPosition.x,
                            70.0f,
                            ListOfSkinButtons2[i].transform.localPosition.z);

                        RectTransform rectTrans = ListOfSkinButtons2[i].GetComponent<RectTransform>();
                        float time = 0;
                        // As in landscape, the button only moves if it is below 70, and it snaps
                        // there within one frame.
                        while (rectTrans.anchoredPosition.y < targetVector.y)
                        {
                            time += Time.deltaTime * 200;
                            rectTrans.anchoredPosition = Vector3.Lerp(rectTrans.anchoredPosition, targetVector, time);
                            yield return null;
                        }
                    }
                    else
                    {
                        ListOfSkinButtons2[i].GetComponent<Button>().image.sprite = skinsList2[i].skinOriginalImage;

                        Vector3 targetVector = new Vector3(
                            ListOfSkinButtons2[i].transform.localPosition.x,
                            -70.0f,
                            ListOfSkinButtons2[i].transform.localPosition.z);

                        RectTransform rectTrans = ListOfSkinButtons2[i].GetComponent<RectTransform>();
                        float time = 0;
                        while (rectTrans.anchoredPosition.y > targetVector.y)
                        {
                            time += Time.deltaTime * 200;
                            rectTrans.anchoredPosition = Vector3.Lerp(rectTrans.anchoredPosition, targetVector, time);
                            yield return null;
                        }
                    }
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Runs every frame: it hides the social buttons on the results screens, prints scores for the
    /// current orientation, decides when the screenshot button appears, steers the camera and
    /// forces the camera size.
    /// </summary>
    private void Update()
    {
        #region 关闭Facebook，Twitte按钮
        // Each check finds the child by name every frame, so anything that turns these buttons
        // back on is undone on the next frame.
        if (deadScene.transform.Find("FacebookButton").gameObject.active)
        {
            deadScene.transform.Find("FacebookButton").gameObject.SetActive(false);
        }

        if (deadScene2.transform.Find("FacebookButton").gameObject.active)
        {
            deadScene2.transform.Find("FacebookButton").gameObject.SetActive(false);
        }

        if (deadScene.transform.Find("TwitterButton").gameObject.active)
        {
            deadScene.transform.Find("TwitterButton").gameObject.SetActive(false);
        }

        if (deadScene2.transform.Find("TwitterButton").gameObject.active)
        {
            deadScene2.transform.Find("TwitterButton").gameObject.SetActive(false);
        }
        #endregion
        #region 打印分数
        //NOTE:每次换屏打印被杀打击杀数和时间
        if (orientationType == OrientationType.LANDSCAPE)
        {
            // Only the copy of the scoreboard for the current orientation is refreshed.
            printScores();
        }
        if (orientationType == OrientationType.PORTRAIT)
        {
            printScores2();
        }
        #endregion
        // The screenshot button slides in once per round, after the player has survived more than
        // 3 seconds. startGame clears screenShotButtonOpened for the next round.
        if (!player.isDead && playerDieTime > 3 && !screenShotButtonOpened)
        {
            screenShotButtonOpened = true;
            StartCoroutine(takeScreenshotButtonMover(true));
        }
        // While the player is inactive, between rounds or after dying, the camera follows a random
        // ninja and picks a new one every cameraChangeTargetCooldown seconds.
        if (!player.gameObject.activeSelf)
        {
            cameraChangeTargetTimer -= Time.deltaTime;
            if (cameraChangeTargetTimer <= 0)
            {
                cameraChangeTargetTimer = cameraChangeTargetCooldown;
                // The player is in this list too (see Start), which is why the loop below draws
                // again.
                cameraRandomTarget = ninjas[Random.Range(0, ninjas.Count - 1)];
                while (cameraRandomTarget == player.transform)
                {
                    cameraRandomTarget = ninjas[Random.Range(0, ninjas.Count - 1)];
                }
                follow2DCamera.target = cameraRandomTarget.transform;
            }
            // If the watched ninja dies, the timer is zeroed so a new target is picked on the next
            // frame.
            if (cameraRandomTarget.isDead)
            {
                cameraChangeTargetTimer = 0;
            }
        }
        else
        {
            follow2DCamera.target = player.transform;
        }

        // Sets the camera size every frame, so a size change made elsewhere lasts only until the
        // next Update.
        if (orientationType == OrientationType.LANDSCAPE)
        {
            playerController.gameCamera.orthographicSize = playerController.cameraSizeLandscape;
        }

        else if (orientationType == OrientationType.PORTRAIT)
        {
            playerController.gameCamera.orthographicSize = playerController.cameraSizePortrait;
        }
    }
    #region 生成方法

    /// <summary>
    /// The ninjas list must be empty on entry, because ninjas[i] has to be the ninja just added in
    /// this pass.
    /// </summary>
    private void SpawnNinjas()
    {
        for (int i = 0; i < NUMBER_OF_NINJAS; i++)
        {
            Debug.Log("AAAAAAAAAAAAAAAAAAAAAAAAAAA");
            // Uses z = 1, the same depth as the green pieces and trees. Plain pieces use z = 0.
            spawnPosition = new Vector3(Random.Range(min_x_position + BONDARY_PADDING, max_x_position - BONDARY_PADDING),
                Random.Range(min_y_position + BONDARY_PADDING, max_y_position - BONDARY_PADDING), 1);
            ninjas.Add(PoolManager.Instance.Spawn("Ninja", spawnPosition, Quaternion.identity).GetComponent<Ninja>());
            ninjas[i].SetName(pNames[Random.Range(0, pNames.Count)]);
            // AI ids count from 1, so the first ninja spawned gets id 1.
            ninjas[i].ninjaId = i + 1;
            tempCursorPosition = Vector3.zero;
            float dist = 0.0f;
            // Measures the first half of the name in the label's font. For a 4-character name
            // whose first two characters each advance 20, dist is 2 × 20 × 0.019 = 0.76, which
            // puts the cursor at x = −1.16.
            string subString = ninjas[i].ninjaName.Substring(0, ninjas[i].ninjaName.Length / 2);
            foreach (char letter in subString)
            {
                CharacterInfo info;
                if (ninjas[i].playerName.font.GetCharacterInfo(letter, out info, ninjas[i].playerName.fontSize, ninjas[i].playerName.fontStyle))
                {
                    // Characters the font can't supply add no width.
                    dist += info.advance * 0.019f;
                }
            }
            tempCursorPosition.x = -dist - 0.4f;
            ninjas[i].firstRankCursor.transform.localPosition = tempCursorPosition;
            // List.Remove deletes only the first match, so if the name occurs more than once the
            // other copies stay in the pool.
            pNames.Remove(ninjas[i].ninjaName);
        }
        // Hands the AI system this same list object, not a copy, so later additions through either
        // reference show up in both.
        AIManager.Instance.ninjas = ninjas;
    }
    //果冻方块生成
    private void SpawnPieces(int spawnCount)
    {
        // Each piece goes anywhere within the bounds shrunk by the padding and then widened by 3
        // units on every side.
        for (int i = 0; i < spawnCount; i++)
        {
            spawnPosition = new Vector3(Random.Range(min_x_position + BONDARY_PADDING - 3, max_x_position - BONDARY_PADDING + 3),
                Random.Range(min_y_position + BONDARY_PADDING - 3, max_y_position - BONDARY_PADDING + 3), 0);
            PoolManager.Instance.Spawn("Piece", spawnPosition, Quaternion.identity);
        }
    }
    //果冻方块行为
    private IEnumerator SpawnPieceTimer(float time)
    {
        // Runs without end, spawning one piece each time it wakes. A new WaitForSeconds is
        // allocated on every pass.
        while (true)
        {
            SpawnPieces(1);
            yield return new WaitForSeconds(time);
        }
    }

    //小果冻生成
    private void SpawnLittleGreenPiece()
    {
        for (int i = 0; i < NUMBER_OF_LITTLE_GREENPIECES; i++)
        {
            spawnPosition = new Vector3(Random.Range(min_x_position + BONDARY_PADDING - 3, max_x_position - BONDARY_PADDING + 3),
                Random.Range(min_y_position + BONDARY_PADDING - 3, max_y_position - BONDARY_PADDING + 3), 1);
            tempObj = PoolManager.Instance.Spawn("LittleGreenPiece", spawnPosition, Quaternion.identity);
            greenPieces.Add(tempObj);
            // Each little piece is recorded both here and in the AI manager's list.
            AIManager.Instance.greenPieces.Add(tempObj);
        }
    }
    //大果冻生成
    private void SpawnBigGreenPiece()
    {
        for (int i = 0; i < NUMBER_OF_BIG_GREENPIECES; i++)
        {
            spawnPosition = new Vector3(Random.Range(min_x_position + BONDARY_PADDING - 3, max_x_position - BONDARY_PADDING + 3),
                Random.Range(min_y_position + BONDARY_PADDING - 3, max_y_position - BONDARY_PADDING + 3), 1);
            tempObj = PoolManager.Instance.Spawn("BigGreenPiece", spawnPosition, Quaternion.identity);
            greenPieces.Add(tempObj);
            AIManager.Instance.greenPieces.Add(tempObj);
        }
    }
    //树木生成
    private void SpawnTree()
    {
        // Creates an empty "[Tree]" object on every call and parents the trees under it.
        GameObject treeparent = new GameObject();
        treeparent.name = "[Tree]";
        for (int i = 0; i < NUMBER_OF_SPAWNINGTREE; i++)
        {
            // Trees stay 5 units further inside the padded bounds than ninjas do.
            spawnPosition = new Vector3(Random.Range(min_x_position + BONDARY_PADDING + 5, max_x_position - BONDARY_PADDING - 5),
                   Random.Range(min_y_position + BONDARY_PADDING + 5, max_y_position - BONDARY_PADDING - 5), 1);
            tempObj = Instantiate(treePrefab, spawnPosition, Quaternion.identity);
            tempObj.transform.parent = treeparent.transform;
            // Each tree prefab must carry a WalkingTree component, and the AI manager keeps a
            // reference to it.
            AIManager.Instance.trees.Add(tempObj.GetComponent<WalkingTree>());

        }
    }


    /// <summary>
    /// Every entry of colorList has an equal chance, and an empty list makes Random.Range(0, 0)
    /// return index 0, which is out of range.
    /// </summary>
    public Color getRandomColor()
    {
        return colorList[Random.Range(0, colorList.Count)];
    }

    //点击事件，开始游戏
    public void ClickedPlayButton(string from)
    {
        Debug.Log("=================开始游戏");
        gmTerminator.gm.gmst_sendMsgToAndroid("u3dToJava_msg", "100");
        // Goes through the guarded overload, so a click during a round does nothing.
        startGame();
    }
    public void startGame()
    {

        // An active player means a round is already running.
        if (!player.gameObject.activeSelf)
        {
            startGame(false);
        }
    }

    /// <summary>
    /// Passing true skips asking for a name, so a revived player keeps the name they had.
    /// </summary>
    public void startGame(bool returnFromRevive)
    {
        PlayerPrefs.SetInt("TutorialSeen", 1);
        // Lets the screenshot button in Update slide in again this round.
        screenShotButtonOpened = false;
        if (PlayerPrefs.GetInt("TutorialSeen") == 0)
        {
            getTutorialScene(true);
        }
        else
        {
            if (!returnFromRevive)
            {
                if (orientationType == OrientationType.LANDSCAPE)
                {
                    // The name comes from the input field on whichever screen is visible for the
                    // current orientation. An empty field gives the default name "我".
                    if (deadScene.activeSelf)
                    {
                        if (deadSceneInputField.text == string.Empty)
                        {
                            player.SetName("我");
                        }
                        else
                        {
                            player.SetName(deadSceneInputField.text);
                        }
                    }
                    else
                    {
                        if (mainSceneInputField.text == string.Empty)
                        {
                            player.SetName("我");
                        }
                        else
                        {
                            player.SetName(mainSceneInputField.text);
                        }
                    }
                }
                else if (orientationType == OrientationType.PORTRAIT)
                {
                    if (deadScene2.activeSelf)
                    {
                        if (deadSceneInputField2.text == string.Empty)
                        {
                            player.SetName("我");
                        }
                        else
                        {
                            player.SetName(deadSceneInputField2.text);
                        }
                    }
                    else
                    {
                        if (mainSceneInputField2.text == string.Empty)
                        {
                            player.SetName("我");
                        }
                        else
                        {
                            player.SetName(mainSceneInputField2.text);
                        }
                    }
                }
                PlayerPrefs.SetString("PlayerName", player.name);
            }

            // Clears the round stats and sets the sword back to its minimum size.
            playerKillCount = 0;
            playerDieTime = 0;
            playerScore = 0;
            playerSwordSize = minSwordSize;
            inGameScene.SetActive(true);
            inGameScene2.SetActive(true);

            //判断游戏横屏策略
            if (UICanvasLandscape.activeSelf)
            {
                // Zeroes the joystick axes and puts the knob back at a fixed position, so no input
                // left from the last round moves the player.
                joyStick.VerticalAxis.Value = 0;
                joyStick.HorizintalAxis.Value = 0;

                joyStick.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-42.9f, -7f, 0);
                joyStick.resetBase();
            }
            //或者竖屏策略
            if (UICanvasPortrait.activeSelf)
            {
                joyStick2.VerticalAxis.Value = 0;
                joyStick2.HorizintalAxis.Value = 0;

                joyStick2.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector3(-42.9f, -7f, 0);
                joyStick2.resetBase();
            }
            // Clears the first-rank flags for both orientations at the start of each round.
            firstRankFlag = false;
            firstRankFlag2 = false;
            // Turning the player on is what ends the camera's spectator mode in Update.
            player.gameObject.SetActive(true);
            // A larger drag threshold of 15 pixels keeps small touch movements from being read as
            // drags during play.
            eventSystem.pixelDragThreshold = 15;
        }
        mainScene.SetActive(false);
        deadScene.SetActive(false);

        mainScene2.SetActive(false);
        deadScene2.SetActive(false);

        // Resets the screenshot flags so this round starts with no pending capture.
        screenshotTaken = false;
        CaptureScreenshot.instance.isDone = true;

        //判断横竖屏
        if (orientationType == OrientationType.PORTRAIT && !AdManager.Instance.IsShowingBanner)
        {
            // In portrait with no banner showing, the scoreboard moves up to y = 153.
            scoreboard2.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 153, 0);
        }

        // Subscribers run after the scenes are switched and the player is active.
        if (OnGameStart != null)
        {
            OnGameStart();
        }

        // Hides the screenshot button and sets the localized in-game labels at the start of every
        // round.
        inGameScene.transform.Find("Scoreboard/TakeScreenshotButton").gameObject.SetActive(false);
        inGameScene.transform.Find("GameOverText/Text").gameObject.GetComponent<Text>().text = "游戏结束!";
        inGameScene.transform.Find("Scoreboard/Playerboard/KillText").gameObject.GetComponent<Text>().text = "击杀：";
        inGameScene.transform.Find("Scoreboard/Playerboard/TimeText").gameObject.GetComponent<Text>().text = "时间：";
    }

    #endregion

    //关闭DeadScenescreen
    public IEnumerator getDeadSceneCourutine()
    {
        // Waits one frame before hiding the results screens, then starts OnRunFinished with true.
        yield return 0;
        Debug.Log("--------getDeadSceneCourutine---");
        deadScene.SetActive(false);
        deadScene2.SetActive(false);
        StartCoroutine(OnRunFinished(true));
    }

    //点击事件，开启tutorialscreen
    public void getTutorialScene(bool isFirstTuto)
    {
        AnalyticManager.SendEvent("UI_Button_Tutorial");
        //Set navigation to go back to screens
        isFirstTutorial = isFirstTuto;

        // The first tutorial comes from the main menu. Later visits close the results screens,
        // unless the main menu is the screen that is open.
        if (isFirstTuto)
        {
            mainScene.SetActive(false);
            mainScene2.SetActive(false);
        }
        else
        {
            if (!mainScene.activeSelf)
            {
                deadScene.SetActive(false);
                deadScene2.SetActive(false);
            }
            else
            {
                mainScene.SetActive(false);
                mainScene2.SetActive(false);
            }
        }

        tutorialScene.SetActive(true);
        tutorialScene2.SetActive(true);

        // Restarts the looping tutorial video from frame 0.
        tutorialPlayer.isLooping = true;
        tutorialPlayer.Play();
        tutorialPlayer.frame = 0;

        // A new demo loop starts on every call.
        StartCoroutine(setTutorialScene());



    }

    /// <summary>
    /// Plays the tutorial demo in a loop while either tutorial screen is open: the blink bar
    /// drains, the enemy marker appears after 4 seconds, rises and sinks, then hides, and the
    /// health bars refill before the next pass.
    /// </summary>
    private IEnumerator setTutorialScene()
    {

        // The landscape objects' RectTransforms drive the animation, and the portrait copies are
        // only switched on and off.
        RectTransform enemyKilledPrefabRect = enemyKilledPrefab.GetComponent<RectTransform>();
        RectTransform blinkBarFillRect = blinkBarFill.GetComponent<RectTransform>();
        // The bar size from the first run is saved so each pass can restore it.
        Vector3 blinkBarFillSize = blinkBarFillRect.sizeDelta;
        yield return null;
        // Waits one frame first, then checks once per frame until both tutorial screens are
        // closed.
        while (tutorialScene.activeSelf || tutorialScene2.activeSelf)
        {
            // A new pass begins only after a refill coroutine has set the flag again.
            if (getblink)
            {
                getblink = false;
                enemyKilledPrefab.SetActive(false);
                enemyKilledPrefab2.SetActive(false);
                blinkBarFill.SetActive(true);
                blinkBarFill2.SetActive(true);
                // The bar starts draining now, while the enemy marker stays hidden for the
                // 4-second wait below.
                StartCoroutine(SetTutorialBlinkBarFillAmount());
                Vector3 startPos = new Vector3(enemyKilledPrefabRect.localPosition.x, 0, enemyKilledPrefabRect.localPosition.z);
                Vector3 startPos2 = new Vector3(enemyKilledPrefabRect.localPosition.x, 0, enemyKilledPrefabRect.localPosition.z);
                float expansionTime = 0.25f;
                float extensionTime = 0.25f;
                yield return new WaitForSeconds(4f);
                enemyKilledPrefab.SetActive(true);
                enemyKilledPrefab2.SetActive(true);

                // narrowing
                float time = 0f;

                // The target rises by 0.5 each frame and the Lerp weight grows from 0 to 1 over
                // 0.5 seconds, so the marker speeds up as it climbs.
                Vector3 endPos = startPos;
                Vector3 endPos2 = startPos2;
                while (time < expansionTime * 2)
                {
                    endPos.y += 0.5f;
                    enemyKilledPrefabRect.localPosition = Vector3.Lerp(enemyKilledPrefabRect.localPosition, endPos, time / (expansionTime * 2));
                    endPos2.y += 0.5f;
                    enemyKilledPrefabRect.localPosition = Vector3.Lerp(enemyKilledPrefabRect.localPosition, endPos2, time / (expansionTime * 2));
                    time += Time.deltaTime;
                    yield return null;
                }

                //elongation
                time = 0f;

                // For the next 0.5 seconds the target sinks 1.5 units per second, which gives a
                // slow drift down.
                Vector3 tempVec = enemyKilledPrefabRect.localPosition;
                while (time < extensionTime * 2f)
                {
                    tempVec.y -= 1.5f * (Time.deltaTime);
                    enemyKilledPrefabRect.localPosition = Vector3.Lerp(enemyKilledPrefabRect.localPosition, tempVec, time / (extensionTime * 2));
                    time += Time.deltaTime;
                    yield return null;
                }
                yield return null;
                enemyKilledPrefab.SetActive(false);
                enemyKilledPrefab2.SetActive(false);

                // Restores the marker position and bar size so the next pass starts from the same
                // state.
                enemyKilledPrefabRect.localPosition = startPos;
                blinkBarFillRect.sizeDelta = blinkBarFillSize;
                blinkBarFill.SetActive(false);
                blinkBarFill2.SetActive(false);
                // These refills set getblink again when they finish, which starts the next pass of
                // the outer loop.
                StartCoroutine(fillNinjaHealthObstacle());
                StartCoroutine(fillNinjaHealthObstacle2());

            }
            yield return null;
        }
    }

    /// <summary>
    /// Drains the tutorial blink bar by moving its width 5% of the way toward −200 each frame.
    /// Starting at 200, the width goes 180, 161, and so on, and drops to 1 or below after about 14
    /// frames.
    /// </summary>
    private IEnumerator SetTutorialBlinkBarFillAmount()
    {
        // Height and depth come from blinkBarFillStartVector. Only the width follows the current
        // size.
        Vector3 tempSize = blinkBarFillStartVector;
        RectTransform blinkBarFillRect = blinkBarFill.GetComponent<RectTransform>();
        // If the bar is already 1 wide or less, nothing happens.
        while (blinkBarFillRect.sizeDelta.x > 1f)
        {
            tempSize.x = Mathf.Lerp(blinkBarFillRect.sizeDelta.x, -200, 0.05f);
            blinkBarFillRect.sizeDelta = tempSize;
            yield return null;
        }
    }




    //点击事件，tutorialscreen关闭
    public void CloseTutorial()
    {
        // Closing hides both tutorial copies and stops the video. setTutorialScene ends on its
        // next frame check.
        tutorialScene.SetActive(false);
        tutorialScene2.SetActive(false);
        tutorialPlayer.Stop();
        // If the tutorial came from the main menu, closing it starts the game. Otherwise it
        // returns to the results screens and raises and lowers the skin buttons again.
        if (isFirstTutorial)
        {
            PlayerPrefs.SetInt("TutorialSeen", 1);
            startGame();
        }
        else
        {
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
            StartCoroutine(SetSkinButtonAnimation(orientationType));
        }
    }

    //点击事件，截屏操作
    public void takeScreenshot()
    {
        // Ignores clicks while a capture is still running.
        if (CaptureScreenshot.instance.isDone)
        {
            screenshotTaken = true;
            // Starts takeScreenshotButtonMover with false, where Update starts it with true once
            // per round.
            StartCoroutine(takeScreenshotButtonMover(false));
            CaptureScreenshot.instance.TakeScreenshot();

        }
    }
    //点击事件，开启ScreenShot
    private void getScreenshotScreen()
    {
        // Hides every main screen for both orientations so only the screenshot popup shows.
        inGameScene.SetActive(false);
        mainScene.SetActive(false);
        deadScene.SetActive(false);
        inGameScene2.SetActive(false);
        mainScene2.SetActive(false);
        deadScene2.SetActive(false);
        // Builds the logo version of the capture first, because both preview images read its
        // texture right after.
        CaptureScreenshot.instance.CreateScreenshotwithLogo();
        screenshotImage.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        screenshotImage2.texture = CaptureScreenshot.instance.ScreenshotWithLogoTexture;
        AnalyticManager.SendEvent("UI_POPUP_Leaderboard");
        screenShotPopUp.SetActive(true);
        screenShotPopUp2.SetActive(true);
        // The y scale is the screen's height-to-width ratio, so 1920×1080 landscape gives 1080 /
        // 1920 = 0.5625. Only the landscape image is scaled.
        tempScale.y = (float)Screen.height / (float)Screen.width;
        screenshotImage.transform.localScale = tempScale;
    }
    //点击事件，ScreenShot界面关闭
    public void closeScreenShotScreen()
    {
        // Clearing the flag makes rateGame go back to the results screens instead of reopening
        // this popup.
        screenshotTaken = false;

        screenShotPopUp.SetActive(false);
        screenShotPopUp2.SetActive(false);

        StartCoroutine(screenshotCloser());
    }

    /// <summary>
    /// Waits one frame after the popup closes, handles a pending skin switch or home-button click,
    /// then starts gameOverControl.
    /// </summary>
    private IEnumerator screenshotCloser()
    {
        yield return null;

        // Both flags are cleared together, and the results screens are hidden only if they are
        // active.
        if (isSwitchSkins || isHomeButtonclicked)
        {
            isSwitchSkins = false;
            isHomeButtonclicked = false;
            if (deadScene.activeSelf)
            {
                deadScene.SetVisible(false);
            }
            if (deadScene2.activeSelf)
            {
                deadScene2.SetVisible(false);
            }

            // Resets the screenshot counter kept in PlayerPrefs.
            PlayerPrefs.SetInt("ScreenshotShoted", 0);//归0
        }

        StartCoroutine(gameOverControl());
    }




    //重要：皮肤解锁界面开启与更换
    public void getSkinUnlockScreen(SkinController unlockedSkin)
    {
        // Skins are matched by name, so exactly the entries named like the unlocked skin are shown
        // on each screen and all others are hidden.
        for (int i = 0; i < unlockedScreenSkins.Count; i++)
        {
            if (unlockedSkin.skinName.Equals(unlockedScreenSkins[i].skinName))
            {
                unlockedScreenSkins[i].skin.SetActive(true);
            }
            else
            {
                unlockedScreenSkins[i].skin.SetActive(false);
            }
        }
        for (int i = 0; i < unlockedScreenSkins2.Count; i++)
        {
            if (unlockedSkin.skinName.Equals(unlockedScreenSkins2[i].skinName))
            {
                unlockedScreenSkins2[i].skin.SetActive(true);
            }
            else
            {
                unlockedScreenSkins2[i].skin.SetActive(false);
            }
        }

        // Takes a capture and also starts TakeNewScreenshotOnDie.
        CaptureScreenshot.instance.TakeScreenshot();
        StartCoroutine(TakeNewScreenshotOnDie());

        // The unlock screen opens one frame later, through SkinUnlockScreenSaver.
        StartCoroutine(SkinUnlockScreenSaver());

        lastUnlockedSkin = unlockedSkin;
        unlockedSkin.unlockSkin();
        // Runs the button pass again so the buttons reflect the unlock.
        StartCoroutine(SetSkinButtonAnimation(orientationType));
    }

    //皮肤界面开启
    private IEnumerator SkinUnlockScreenSaver()
    {
        // Waits one frame, then shows only the unlock screen for the current orientation.
        yield return null;
        skinTaken = true;
        if (orientationType == OrientationType.LANDSCAPE)
        {
            skinUnlockedScreen.SetActive(true);
        }
        else if (orientationType == OrientationType.PORTRAIT)
        {
            skinUnlockedScreen2.SetActive(true);
        }
    }

    //关闭皮肤开启界面
    public void closeSkinUnlockedScreen()
    {

        // Closing works through the queues: while either still holds an entry, the next unlock is
        // shown instead of closing, so every queued unlock gets its turn.
        if (unlockedSkinList.Count > 0 || unlockedSkinList2.Count > 0)
        {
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
            skinUnlockedScreen.SetActive(false);
            skinUnlockedScreen2.SetActive(false);
        }

        // Clears the captures on every close, including when the next unlock is about to take a
        // new one.
        CaptureScreenshot.instance.ClearScreenshots();
    }
    //点击事件，评分
    public void rateGame()
    {
        AnalyticManager.SendEvent("UI_Button_RateApp");

        // Saves the rated state and hides the rate button and popup in both orientations.
        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;
        ratePopUpShowed = false;
        rateButton.SetActive(false);
        ratePopUp.SetActive(false);
        rateButton2.SetActive(false);
        ratePopUp2.SetActive(false);
        // Returns to the screenshot popup if a capture is still waiting, otherwise to the results
        // screens.
        if (screenshotTaken)
        {
            getScreenshotScreen();
        }
        else
        {
            deadScene.SetActive(true);
            deadScene2.SetActive(true);
        }
    }
    //点击事件，Facebook开启

    public void likeFacebook()
    {
        // Sets the liked flag and swaps the buttons so the other goal's button shows.
        PlayerPrefs.SetInt("FacebookLiked", 1);
        facebookLikeButton.SetActive(false);
        twitterLikeButton.SetActive(true);
        facebookLikeButton2.SetActive(false);
        twitterLikeButton2.SetActive(true);
        // Starts the delayed unlock only for skins that need this goal and are still locked, so
        // skins already unlocked are skipped.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLikeFacebookSkin
                    && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].isLikeFacebookSkin
                    && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    public void SubscribeToYoutube()
    {
        // Sets the flag and unlocks any locked skin that needs this goal. No buttons change here.
        PlayerPrefs.SetInt("SubscribeYoutube", 1);
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isYoutubeSkin
                && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].isYoutubeSkin
                    && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    //点击事件，Twitter开启
    public void followTwitter()
    {
        // Sets FacebookLiked back to 0 and brings the first button back.
        PlayerPrefs.SetInt("FacebookLiked", 0);
        twitterLikeButton.SetActive(false);
        facebookLikeButton.SetActive(true);
        twitterLikeButton2.SetActive(false);
        facebookLikeButton2.SetActive(true);
        // Unlocks any skin that needs this goal and is still locked.
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isFollowTwitterSkin
                   && skinsList[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList[i]));
            }
        }
        for (int i = 0; i < skinsList2.Count; i++)
        {
            if (skinsList2[i].isFollowTwitterSkin
                   && skinsList2[i].isLocked)
            {
                StartCoroutine(getSkinUnlockedWithLatency(skinsList2[i]));
            }
        }
    }

    //皮肤更换延迟
    private IEnumerator getSkinUnlockedWithLatency(SkinController skin)
    {
        // Runs the skin's own unlock coroutine as a nested coroutine started on this component, so
        // it is tied to this component's coroutines.
        yield return StartCoroutine(skin.unlockSkinWithLatency());
    }

    //声音设置
    //NOTE:Debug
    public void getLeaderboard()
    {
        // Logging is turned on only for this one message and off again at the end.
        Debug.logger.logEnabled = true;
        Debug.Log("声音+++++++++Music====" + _music + "====" + gameObject.GetComponent<AudioSource>().clip.name);

        // Despite its name, this toggles the background music: it swaps the sprite on the
        // landscape results screen button and stops or restarts the AudioSource added in Start.
        if (_music)
        {
            //关音乐
            deadScene.transform.Find("LeaderboardButton").gameObject.GetComponent<Image>().sprite = _MusicOff;

            // Stop rewinds, so turning the music back on starts the track from the beginning.
            gameObject.GetComponent<AudioSource>().Stop();
            _music = false;

        }
        else
        {
            //开音乐
            deadScene.transform.Find("LeaderboardButton").gameObject.GetComponent<Image>().sprite = _MusicOn;
            gameObject.GetComponent<AudioSource>().Play();
            _music = true;

        }
        // Turns logging off again so the rest of the game stays silent.
        Debug.logger.logEnabled = false;
    }
}
