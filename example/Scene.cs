using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CnControls;
using Spine.Unity;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds the game's scene as the engine would load it: the managers, the prefabs the pool spawns,
/// the player, the camera, both canvases with every screen the scripts use, and the inspector values.
/// Art is blank.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The order matters: index 0 is the default, unlocked skin, and the index sets each skin's
    /// tint. Each name must also be a public field of HeadShadow, or GetField returns null in Ninja
    /// and SetValue throws.
    /// </summary>
    public static readonly string[] SkinNames = { "jazz", "curl", "spike", "amon", "zomb", "bud", "calif", "hanzo" };

    public static GameManager Build()
    {
        Engine.BeginScene();
        var gm = New("GameManager").AddComponent<GameManager>();
        New("AIManager").AddComponent<AIManager>();
        New("SaveManager").AddComponent<SaveManager>();
        var pool = New("PoolManager").AddComponent<PoolManager>();
        // PoolManager.Spawn finds a prefab by its object name, so scripts spawn these four as
        // "Ninja", "Piece", "LittleGreenPiece" and "BigGreenPiece". The pooled ninja is built as a
        // bot, with a Brain and no PlayerController.
        pool.prefabs = new List<GameObject> { Prefab(Ninja("Ninja", false).gameObject), Prefab(Piece()), Prefab(Creature<LittleGreenPiece>("LittleGreenPiece")), Prefab(Creature<BigGreenPiece>("BigGreenPiece")) };
        gm.treePrefab = Prefab(Tree());
        var sounds = New("SoundManager");
        sounds.AddComponent<AudioSource>();
        // Exactly three clips, because PlaySound indexes clips by the SoundEnum value and the enum
        // has three members. A new enum member without a clip would index out of range.
        sounds.AddComponent<SoundManager>().clips = Enumerable.Range(0, 3).Select(i => new AudioClip { name = "sfx" + i }).ToList();

        var camera = New("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        gm.follow2DCamera = camera.AddComponent<UnityStandardAssets._2D.Camera2DFollow>();

        // The second argument is the field-name suffix: landscape fields take plain names such as
        // mainScene, portrait ones names such as mainScene2.
        var landscape = Canvas(gm, "UICanvasLandscape", "");
        var portrait = Canvas(gm, "UICanvasPortrait", "2");
        gm.UICanvasLandscape = landscape;
        gm.UICanvasPortrait = portrait;
        // These two portrait-only fields have no landscape twin, so they are bound here rather
        // than inside Canvas.
        gm.scoreboard2 = Node(portrait.transform, "InGameScene/Scoreboard");
        gm.portraitDeadSceneTitle = Node(portrait.transform, "DeadScene/Title");
        gm.idleBlinkHeadsParent = New("IdleBlinkHeads").transform;
        gm.eventSystem = New("EventSystem").AddComponent<EventSystem>();
        gm.tutorialPlayer = New("TutorialVideo").AddComponent<VideoPlayer>();
        gm.tutorialPlayer.frameCount = 160;

        // The player gets a PlayerController instead of a Brain. It starts inactive, so only the
        // menu is live before a round.
        gm.player = Ninja("Player", true);
        gm.player.gameObject.SetActive(false);
        gm.playerController = gm.player.GetComponent<PlayerController>();
        var pc = gm.playerController;
        pc.playerNinja = gm.player;
        pc.gameCamera = camera.GetComponent<Camera>();
        pc.initialZoomFactorLandscape = 10;
        pc.initialZoomFactorPortrait = 16;
        // The blink cooldown image and icon exist on both canvases. The attack button is taken
        // from the landscape canvas only.
        pc.blinkCooldownImage = Node<Image>(landscape.transform, "InGameScene/BlinkButton/Cooldown");
        pc.blinkIcon = Node<Image>(landscape.transform, "InGameScene/BlinkButton/Icon");
        pc.blinkCooldownImage2 = Node<Image>(portrait.transform, "InGameScene/BlinkButton/Cooldown");
        pc.blinkIcon2 = Node<Image>(portrait.transform, "InGameScene/BlinkButton/Icon");
        pc.shootButton = Node<Button>(landscape.transform, "InGameScene/AttackButton");
        pc.joystickIndicatorLandscape = Node<Image>(landscape.transform, "InGameScene/JoystickIndicator");
        pc.joystickIndicatorPortrait = Node<Image>(portrait.transform, "InGameScene/JoystickIndicator");

        var ads = New("AdManager").AddComponent<AdManager>();
        // These are private AdManager fields, reached through Set. A misspelt name makes GetField
        // return null, and SetValue then throws.
        Set(ads, "interstitialWaitTime", 60f);
        Set(ads, "interstitialMinPlayTime", 20f);
        Set(ads, "interstitialAdWaitIntervals", new[] { 5f, 10f, 30f });
        Set(ads, "rewardedAdWaitIntervals", new[] { 5f, 10f, 30f });
        Set(ads, "rewardedAdShowGaps", new[] { 0, 1, 2 });
        Set(ads, "showBannerWaitTime", 2f);
        New("Utils").AddComponent<Utils>();
        New("SocialPlatformsManager").AddComponent<SocialPlatformsManager>();
        var capture = New("CaptureScreenshot").AddComponent<CaptureScreenshot>();
        // The screenshot tool reads the landscape canvas scaler, whose reference resolution is
        // 1920 by 1080.
        capture.cs = landscape.GetComponent<CanvasScaler>();
        capture.iconTexture = new Texture2D(64, 64);
        capture.portraitBackground = new Texture2D(540, 960);
        capture.iconPaddingX = 20;
        capture.iconPaddingY = 20;
        New("gmTerminator").AddComponent<gmTerminator>();
        New("CrossPromotionHandler").AddComponent<CrossPromotionHandler>();
        New("FacebookAnalytic").AddComponent<FacebookAnalytic>();
        New("NotificationHandler").AddComponent<NotificationHandler>();

        // The arena spans -46 to 46 on both axes, kept 3 units in from the edge by the boundary
        // padding.
        gm.min_x_position = gm.min_y_position = -46;
        gm.max_x_position = gm.max_y_position = 46;
        gm.BONDARY_PADDING = 3;
        gm.minSwordSize = 2;
        gm.maxSwordSize = 8;
        gm.swordColliderOffset = 0.5f;
        gm.swordSwingTime = 0.5f;
        gm.blinkAnimTime = 0.2f;
        gm.headShadowFadeOutTime = 0.5f;
        gm.blinkCameraDamping = 0.3f;
        gm.dampingReverseTime = 0.5f;
        gm.initialMoveSpeed = 6;
        gm.initialMultiKillTimer = 3;
        gm.cameraChangeTargetCooldown = 5;
        gm.greyColor = new Color(0.6f, 0.6f, 0.6f);
        gm.blinkBarFillStartVector = new Vector3(200, 20, 0);
        gm.colorList = new List<Color> { new Color(0.2f, 0.6f, 1f), new Color(1f, 0.4f, 0.4f), new Color(0.4f, 0.9f, 0.4f), new Color(1f, 0.8f, 0.2f), new Color(0.7f, 0.4f, 1f) };
        // One entry per skin, in SkinNames order. The tint runs from white toward black by
        // index/10: jazz (0) stays white, and hanzo (7) is 70% of the way, about (0.3, 0.3, 0.3).
        gm.skinRefList = SkinNames.Select((n, i) => new GameManager.SkinRefList { skinName = n, skinColor = Color.Lerp(Color.white, Color.black, i / 10f), swordSprite = new Sprite(), swordGlowSprite = new Sprite() }).ToList();
        // This must run after every explicit assignment, because it fills only fields that are
        // still null.
        FillRest(gm, landscape.transform, portrait.transform);
        // blinkBarFill is one of the objects FillRest creates. It sits under the landscape canvas,
        // so Node gave it a RectTransform. Its size starts at 200 by 20.
        gm.blinkBarFill.GetComponent<RectTransform>().sizeDelta = gm.blinkBarFillStartVector;
        Engine.EndScene();
        return gm;
    }

    // The objects the scripts reach by field and not by path: one blank object each, inactive like
    // the popups and screens they are, under the canvas of their orientation.
    static void FillRest(GameManager gm, Transform landscape, Transform portrait)
    {
        // Only public instance fields are visited, so private serialized fields stay as they are.
        foreach (var f in typeof(GameManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Set fields are skipped, and so are fields that are not UnityEngine.Object types.
            // Lists, arrays, colours and numbers are left untouched.
            if (f.GetValue(gm) != null || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
            // A name ending in "2" marks a portrait field. The new object is named after the field
            // and placed directly under that canvas.
            var root = f.Name.EndsWith("2") ? portrait : landscape;
            var go = Node(root, f.Name);
            // A GameObject field gets the object itself, made inactive. Transform and
            // RectTransform fields get its transform, and any other component type is found or
            // added on it.
            if (f.FieldType == typeof(GameObject))
            {
                go.SetActive(false);
                f.SetValue(gm, go);
            }
            else f.SetValue(gm, f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) ? go.transform : Add(go, f.FieldType));
        }
    }

    /// <summary>
    /// Builds one orientation's canvas and binds its objects to GameManager. Every bound field name
    /// is the base name plus s, so a GameManager field with that exact name must exist.
    /// </summary>
    static GameObject Canvas(GameManager gm, string name, string s)
    {
        // The root is a RectTransform, so Node gives every object created under this canvas a
        // RectTransform too.
        var canvas = New(name, typeof(RectTransform));
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        var t = canvas.transform;
        bool p = s == "2";

        var main = Node(t, "FirstMenu");
        // Nodes created without keeping the result exist so that scripts looking them up by these
        // paths find them.
        Node<Text>(t, "FirstMenu/MiddlePart/InputField/Placeholder");
        var inGame = Node(t, "InGameScene");
        Node(t, "InGameScene/Scoreboard/TakeScreenshotButton");
        Node<Text>(t, "InGameScene/Scoreboard/Playerboard/KillText");
        Node<Text>(t, "InGameScene/Scoreboard/Playerboard/TimeText");
        var board = Node(t, "InGameScene/Scoreboard/Leaderboard").transform;
        // Four rows, Row0 to Row3. This matches the four names and scores bound below and the four
        // lines Program prints.
        for (int i = 0; i < 4; i++) Node(board, "Row" + i + "/Highlight");
        var dead = Node(t, "DeadScene");
        foreach (var button in new[] { "HelpButton", "LeaderboardButton", "SettingsButton", "FacebookButton", "TwitterButton" })
            Node<Button>(t, "DeadScene/" + button).gameObject.AddComponent<Image>().sprite = new Sprite();
        // Node<Button> returns the LeaderboardButton already made in the loop above, so the
        // pressed sprite is set on that same button.
        var music = Node<Button>(t, "DeadScene/LeaderboardButton");
        music.spriteState = new SpriteState { pressedSprite = new Sprite() };
        foreach (var title in new[] { "LastArea/Title", "LastArea/LastKillTitle", "LastArea/LastScoreTitle", "LastArea/LastSurviveTitle", "BestArea/Title", "BestArea/BestKillTitle", "BestArea/BestScoreTitle", "BestArea/BestSurviveTitle" })
            Node<Text>(t, "DeadScene/MatchResults/" + title);
        var tutorial = Node(t, "TutorialScreen");
        Node<Text>(t, "TutorialScreen/background/Title");
        Node<Text>(t, "TutorialScreen/background/description");

        // Bind sees only public fields. If a name plus suffix is not on GameManager, GetField
        // returns null and SetValue throws.
        Bind(gm, "mainScene" + s, main);
        Bind(gm, "inGameScene" + s, inGame);
        Bind(gm, "deadScene" + s, dead);
        Bind(gm, "tutorialScene" + s, tutorial);
        Bind(gm, "reviveText" + s, Node<Text>(t, "RevivePopup/Title").gameObject);
        Bind(gm, "mainSceneInputField" + s, Node<InputField>(t, "FirstMenu/MiddlePart/InputField"));
        Bind(gm, "deadSceneInputField" + s, Node<InputField>(t, "DeadScene/InputField"));
        Bind(gm, "defaultPlayButton" + s, Node<Button>(t, "DeadScene/PlayButton"));
        // The six Last and Best texts of the results screen, which Program prints after a round.
        foreach (var (field, path) in new[] { ("lastKillText", "LastArea/LastKill"), ("lastPlayerScoreText", "LastArea/LastScore"), ("lastSurviveTimeText", "LastArea/LastSurvive"), ("bestKillText", "BestArea/BestKill"), ("bestPlayerScoreText", "BestArea/BestScore"), ("bestSurviveTimeText", "BestArea/BestSurvive") })
            Bind(gm, field + s, Node<Text>(t, "DeadScene/MatchResults/" + path));
        foreach (var button in new[] { "rateButton", "shareGameButton", "facebookLikeButton", "twitterLikeButton" })
            Bind(gm, button + s, Node(t, "DeadScene/" + button));
        Bind(gm, "leaderBoard" + s, board);
        Bind(gm, "leaderboardNames" + s, Enumerable.Range(0, 4).Select(i => Node<Text>(board, "Row" + i + "/Name")).ToArray());
        Bind(gm, "leaderboardScores" + s, Enumerable.Range(0, 4).Select(i => Node<Text>(board, "Row" + i + "/Score")).ToArray());
        Bind(gm, "playerboardKillText" + s, Node<Text>(t, "InGameScene/Scoreboard/Playerboard/Kills"));
        Bind(gm, "playerboardTimeText" + s, Node<Text>(t, "InGameScene/Scoreboard/Playerboard/Time"));
        Bind(gm, "takeScreenshotButton" + s, Node(t, "InGameScene/Scoreboard/TakeScreenshotButton").transform);
        ((RectTransform)Node(t, "InGameScene/Scoreboard/TakeScreenshotButton").transform).anchoredPosition = new Vector2(220, 0);
        Bind(gm, "gameOverText" + s, Banner(t, "InGameScene/GameOverText"));
        Bind(gm, "multiKill" + s, Banner(t, "InGameScene/MultiKill"));
        // Of the two banners only the game-over one starts hidden. Both sit inside the in-game
        // screen, which is hidden below anyway.
        Node(t, "InGameScene/GameOverText").SetActive(false);
        // Base is created before Stick, so it becomes child 0, which the joystick's Awake takes as
        // its base.
        var stick = Node<SimpleJoystick>(t, "InGameScene/Joystick");
        Node(t, "InGameScene/Joystick/Base");
        Node(t, "InGameScene/Joystick/Stick");
        Bind(gm, "joyStick" + s, stick);

        var skinsScene = Node(t, "SkinsScene");
        var slider = Node(t, "SkinsScene/Slider").transform;
        var unlocked = Node(t, "SkinUnlockedScreen");
        Bind(gm, "skinsScene" + s, skinsScene);
        Bind(gm, "skinsSlider" + s, slider);
        Bind(gm, "skinUnlockedScreen" + s, unlocked);
        // One card per skin, in SkinNames order, each created under the slider.
        Bind(gm, "skinsList" + s, SkinNames.Select((n, i) => Card(slider, n, i)).ToList());
        Bind(gm, "ListOfSkinButtons" + s, SkinNames.Select(n => { var b = Node<Button>(t, "DeadScene/SkinButtons/" + n); b.gameObject.AddComponent<Image>(); return b.gameObject; }).ToList());
        // The unlock screen gets one child per skin, named after it.
        Bind(gm, "unlockedScreenSkins" + s, SkinNames.Select(n => new GameManager.UnlockedSkin { skinName = n, skin = Node(unlocked.transform, n) }).ToList());
        skinsScene.SetActive(false);
        unlocked.SetActive(false);
        // FirstMenu is the only screen left active, so the game opens on the main menu that
        // Program checks for.
        foreach (var screen in new[] { inGame, dead, tutorial }) screen.SetActive(false);
        return canvas;
    }

    // A skin card of the skins screen: jazz is the default, tinted skin; zomb unlocks at 1000 total
    // kills, bud at a 5-kill streak, calif at 100 kills in one game, hanzo at a 10-kill streak; curl,
    // spike and amon by the Facebook, Twitter and YouTube actions.
    static SkinController Card(Transform slider, string skin, int index)
    {
        // Turns the skin name into the card's object name, for example "jazz" into "JazzSkin".
        var title = char.ToUpper(skin[0]) + skin.Substring(1) + "Skin";
        var t = Node(slider, title).transform;
        var card = t.gameObject.AddComponent<SkinController>();
        card.skinName = skin;
        // Only the card at index 0 is the default and starts unlocked. Every other card starts
        // locked.
        card.isDefaultSkin = index == 0;
        card.isLocked = index != 0;
        card.isLikeFacebookSkin = skin == "curl";
        card.isFollowTwitterSkin = skin == "spike";
        card.isYoutubeSkin = skin == "amon";
        card.killProgressCount = skin == "zomb" ? 1000 : 0;
        card.isFiveKillSkin = skin == "bud";
        card.oneGameKillCount = skin == "calif" ? 100 : 0;
        card.isTenKillSkin = skin == "hanzo";
        // The same white-to-black tint by index/10 as the GameManager's skin list, so card and
        // ninja colours agree.
        card.skinColor = Color.Lerp(Color.white, Color.black, index / 10f);
        card.swordSprite = new Sprite();
        card.swordGlowSprite = new Sprite();
        card.skinSelectedImage = new Sprite();
        card.skinOriginalImage = new Sprite();
        card.headerText = Node<Text>(t, "Header");
        Node<Text>(t, "LockedArea/ProgressPanel/Text");
        card.lockedPanel = Node(t, "LockedArea");
        card.progressPanel = Node(t, "LockedArea/ProgressPanel");
        card.progressBackground = Node(t, "LockedArea/ProgressPanel/Background");
        card.progressText = Node<Text>(t, "LockedArea/ProgressPanel/Progress");
        card.lockedPanelWeb = Node(t, "LockedAreaWeb");
        card.doActionButton = Node(t, "ActionButton");
        card.facebookButton = Node(t, "ActionButton/Facebook");
        card.twitterButton = Node(t, "ActionButton/Twitter");
        card.equipButton = Node(t, "EquipButton");
        card.equippedArea = Node(t, "EquippedArea");
        card.equippedTextImage = Node(t, "EquippedArea/Text");
        card.bodyImage = Node(t, "Body");
        card.bodyAnimation = Node<SkeletonGraphic>(t, "Body/Animation");
        card.jazzHand = Node<Image>(t, "Body/Hand");
        card.jazzSwordTilt = Node<Image>(t, "Body/SwordTilt");
        card.chooseColorPanel = Node(t, "ColorPanel");
        // Only the first card gets a colour selector with its preview images.
        if (index == 0)
        {
            var picker = card.chooseColorPanel.AddComponent<ColorSelector>();
            picker.jazzAnimation = Node<SkeletonGraphic>(t, "ColorPanel/Preview");
            picker.bodyColor = Node<Image>(t, "ColorPanel/Preview/Body");
            picker.swordTiltColor = Node<Image>(t, "ColorPanel/Preview/SwordTilt");
            picker.handColor = Node<Image>(t, "ColorPanel/Preview/Hand");
        }
        card.chooseColorPanel.SetActive(false);
        return card;
    }

    /// <summary>
    /// Builds both the player and the pooled bot. isPlayer decides whether a PlayerController or a
    /// Brain drives it.
    /// </summary>
    static Ninja Ninja(string name, bool isPlayer)
    {
        var go = New(name);
        go.tag = "Ninja";
        go.AddComponent<Rigidbody2D>();
        var t = go.transform;
        var ninja = go.AddComponent<Ninja>();
        ninja.body = Node(t, "Body").transform;
        ninja.bodyAnimation = Node<SkeletonAnimation>(t, "Body/Animation");
        ninja.bodyAnimation.gameObject.AddComponent<MeshRenderer>();
        ninja.handContainer = Node(t, "Body/Hand").transform;
        ninja.swordSprite = Node<SpriteRenderer>(t, "Body/Hand/Sword");
        var sword = ninja.swordSprite.gameObject;
        // The sword is a 0.4 by 1.5 trigger collider carrying a Sword script, so hits are found
        // through trigger contacts.
        var swordCollider = sword.AddComponent<BoxCollider2D>();
        swordCollider.isTrigger = true;
        swordCollider.size = new Vector2(0.4f, 1.5f);
        sword.AddComponent<Sword>();
        ninja.swordGlowSprite = Node<SpriteRenderer>(t, "Body/Hand/Glow");
        ninja.swordTrail = Node<TrailRenderer>(t, "Body/Hand/Trail");
        ninja.handSprite = Node<SpriteRenderer>(t, "Body/Hand/HandSprite");
        ninja.swordTiltSprite = Node<SpriteRenderer>(t, "Body/Hand/SwordTilt");
        ninja.bodyCollider = Node<BoxCollider2D>(t, "BodyCollider");
        // The body collider carries the Ninja tag as well as the root object.
        ninja.bodyCollider.tag = "Ninja";
        ninja.playerName = Label(t, "Name");
        ninja.bonusScoreText = Label(t, "Bonus");
        ninja.dieEffectSprite = Node<SpriteRenderer>(t, "DieEffect");
        ninja.firstRankCursor = Node(t, "Crown");
        ninja.blinkHeads = Node(t, "BlinkHeads");
        // Ten head shadows, Head0 to Head9, each inactive under the inactive BlinkHeads container.
        for (int i = 0; i < 10; i++)
        {
            var head = Node<HeadShadow>(t, "BlinkHeads/Head" + i);
            head.gameObject.AddComponent<SpriteRenderer>();
            head.ownerNinja = ninja;
            head.jazzEye = Node<SpriteRenderer>(head.transform, "Eye").gameObject;
            // Each head gets one blank sprite per skin, written to the HeadShadow field of the
            // same name.
            foreach (var skin in SkinNames) typeof(HeadShadow).GetField(skin).SetValue(head, new Sprite { name = skin });
            head.gameObject.SetActive(false);
        }
        ninja.blinkHeads.SetActive(false);
        ninja.initialBlinkTimer = 3;
        ninja.blinkDistance = 10;
        ninja.nameColor = Color.black;
        if (isPlayer) go.AddComponent<PlayerController>();
        else go.AddComponent<Brain>().movementDecisionRate = 1.5f;
        return ninja;
    }

    /// <summary>
    /// A world-space text label: a TextMesh with a renderer, a blank font and font size 40.
    /// </summary>
    static TextMesh Label(Transform parent, string path)
    {
        var label = Node<TextMesh>(parent, path);
        label.gameObject.AddComponent<MeshRenderer>();
        label.font = new Font();
        label.fontSize = 40;
        return label;
    }

    /// <summary>
    /// The pooled pickup: a 0.5 by 0.5 trigger whose body has a drag of 3.
    /// </summary>
    static GameObject Piece()
    {
        var go = New("Piece");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>().drag = 3;
        var collider = go.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(0.5f, 0.5f);
        go.AddComponent<Piece>();
        return go;
    }

    /// <summary>
    /// Both green creature types share this layout and these private settings. Only the big one
    /// also gets a health fill.
    /// </summary>
    static GameObject Creature<T>(string name) where T : MonoBehaviour
    {
        var go = New(name);
        go.tag = name;
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>();
        var t = go.transform;
        Set(go.AddComponent<T>(), "idleSpeed", 1.5f);
        // This reads back the same component added on the line above, to set its remaining fields.
        var creature = go.GetComponent<T>();
        Set(creature, "attackSpeed", 4f);
        Set(creature, "slowdownTime", 2f);
        Set(creature, "pieceColor", new Color(0.3f, 0.9f, 0.3f));
        Set(creature, "body", Node<SpriteRenderer>(t, "Body").gameObject);
        Set(creature, "healthbar", Node(t, "HealthBar"));
        var effect = Node<SkeletonAnimation>(t, "DieEffect");
        effect.gameObject.AddComponent<MeshRenderer>();
        Set(creature, "dieEffect", effect.gameObject);
        // Only BigGreenPiece gets a health sprite, which points at the bar's Fill child.
        if (creature is BigGreenPiece big) big.healthSprite = Node(t, "HealthBar/Fill").transform;
        return go;
    }

    /// <summary>
    /// The tree prefab, tagged "Tree", with a 2 by 2 collider, idle speed 1 and run speed 4.
    /// </summary>
    static GameObject Tree()
    {
        var go = New("WalkingTree");
        go.tag = "Tree";
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var tree = go.AddComponent<WalkingTree>();
        tree.headAnimation = Node<SkeletonAnimation>(go.transform, "Head");
        tree.idleMovementSpeed = 1;
        tree.runMovementSpeed = 4;
        tree.speedChangeCooldown = 2;
        tree.damageColorCooldown = 0.2f;
        return go;
    }

    /// <summary>
    /// Builds a banner as an Image child and a Text child, and returns their container.
    /// </summary>
    static GameObject Banner(Transform root, string path)
    {
        Node<Image>(root, path + "/Image");
        Node<Text>(root, path + "/Text");
        return Node(root, path);
    }

    static GameObject New(string name, params Type[] types) => new GameObject(name, types);

    static GameObject Prefab(GameObject go) => Engine.Prefab(go);

    // The object at a slash path under root, made with its parents where missing.
    public static GameObject Node(Transform root, string path)
    {
        var t = root;
        foreach (var part in path.Split('/'))
        {
            // Find matches only direct children by name, so each path segment is looked up one
            // level at a time.
            var next = t.Find(part);
            if (next == null)
            {
                // Whether a new object gets a RectTransform depends on root, not the current
                // parent. Under a canvas, Node(root, "A/B") makes both A and B UI objects.
                var go = root is RectTransform ? new GameObject(part, typeof(RectTransform)) : new GameObject(part);
                // Passing false keeps the new object's local position, rotation and scale instead
                // of its world ones.
                go.transform.SetParent(t, false);
                next = go.transform;
            }
            t = next;
        }
        return t.gameObject;
    }

    public static T Node<T>(Transform root, string path) where T : Component
    {
        var go = Node(root, path);
        // An existing component is returned as is, so repeated calls on one path share a single
        // component.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// The same find-or-add as Node&lt;T&gt;, for a component type known only at run time.
    /// </summary>
    static Component Add(GameObject go, Type type) => go.GetComponent(type) ?? go.AddComponent(type);

    /// <summary>
    /// Bind writes only public fields of GameManager, by exact name.
    /// </summary>
    static void Bind(GameManager gm, string field, object value) => typeof(GameManager).GetField(field).SetValue(gm, value);

    // Inspector values the scripts keep in private serialized fields.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
