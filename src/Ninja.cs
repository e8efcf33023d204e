/*
 * Runs one ninja, driven by the PlayerController on the same object when there is one and by its
 * Brain otherwise. Each enable resets state, applies a skin and color, and places the ninja inside
 * the GameManager bounds. It then starts coroutines that poll the nearest ninja, green piece and
 * tree every 0.1 s to set Brain.AIState. Update copies direction and velocity from the controller
 * or brain and runs the blink, slowdown and multikill timers. Swinging, blinking, scoring and
 * dying enter through public methods and run as coroutines that share the temp fields declared
 * here.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using UnityStandardAssets._2D;
using UnityEngine.UI;
using System.Collections.Generic;

public class Ninja : MonoBehaviour
{
    public PlayerController pController;
    public Vector2 direction;
    public Vector2 velocity;
    public Vector2 throwPosition;
    public Vector3 throwRotation;
    public Ninja nearestNinja;
    public Transform body;
    public Transform nearestPiece;
    public Transform nearestGreenPiece;
    public Transform nearestTree;
    public Transform handContainer;
    /// <summary>
    /// Written by findClosestNinja during the player's spawn search.
    /// </summary>
    Transform closestNinjaToSpawn;
    public SkeletonAnimation bodyAnimation;
    public BoxCollider2D bodyCollider;
    public BoxCollider2D swordCollider;
    public TextMesh playerName;
    public TrailRenderer swordTrail;
    public int score, skinId, ninjaId;
    /// <summary>
    /// Attempt counter for the player's spawn search in OnEnable; the thresholds relax after 75 and
    /// 150 attempts.
    /// </summary>
    int tryCount;
    public float movementSpeed, blinkCooldown, swordSize, initialBlinkTimer, blinkDistance, multiKillTimer;
    /// <summary>
    /// dist holds the smallest distance found by findClosestNinja and then findClosestGreenPiece
    /// for one candidate spawn point. slowdownTimer holds the seconds of slowdown left, which
    /// Update counts down.
    /// </summary>
    float dist, slowdownTimer;
    /// <summary>
    /// isDead starts true, so Update does nothing until resetValues clears it during an enable.
    /// </summary>
    public bool playerTargetter, isDead = true, canSwingSword, isSwingingSword, canBlink, isBlinking;
    /// <summary>
    /// isFirstEnablePassed lets an AI ninja skip the setup in its very first OnEnable. A player
    /// ninja runs the setup on every enable.
    /// </summary>
    bool canSpawn, isFirstEnablePassed, isSlow;
    public Color[] ninjaColorList;
    public Color ninjaColor, nameColor;
    public SpriteRenderer swordSprite, swordGlowSprite, dieEffectSprite, handSprite, swordTiltSprite;
    public TextMesh bonusScoreText;
    public GameObject blinkHeads, firstRankCursor;
    public List<HeadShadow> headShadowList;
    public string ninjaName;
    Color tempTrailColor, tempNameColor, tempNinjaColor;
    Rigidbody2D rgbd;
    Brain brain;
    Vector2 newPosition;
    /// <summary>
    /// baseScale is captured in Awake and restored by resetValues on every enable.
    /// </summary>
    Vector3 tempScale, baseScale, tempCursorPosition;
    SkinController defaultSkin;

    /// <summary>
    /// Spine slots that are tinted with ninjaColor when skin 0 or the player's default skin is
    /// shown. They are looked up once in Awake.
    /// </summary>
    Spine.Slot jazzEar;
    Spine.Slot jazzEar2;
    Spine.Slot jazzEyebrowSingle;
    Spine.Slot jazzBody;
    Spine.Slot jazzBodySecondColor;
    Spine.Slot jazzLeg2;
    Spine.Slot jazzLeg;
    Renderer bodyAnimationRenderer;
    float angleFactor;
    Vector3 tempEulerAngles;
    Vector3 tempPos;
    RectTransform multikillRect;
    Image multiKillImage;
    Text multiKillText;
    Color tempImageColor, tempTextColor;
    float multiKillDestinationYValue;
    GameObject tempMultiKill;
    Vector3 tempBonusTextPos;
    Color tempBonusTextColor;
    float bonusTextLoopCount;
    Color tempGlowColor;
    float multiKillLoopCount;
    /// <summary>
    /// Handles kept so that a new kill or swing can stop the running instance before starting a
    /// fresh one. Without them, two copies would fight over the same UI and temp fields.
    /// </summary>
    Coroutine swingRoutine, multiKillRoutine, bonusScoreTextRoutine, glowSwordRoutine;
    float speedFactor;
    Vector3 tempPosition;
    int index;
    float indexFactor, alphaFactor;
    /// <summary>
    /// Kills in the current streak. gainScore raises it, and Update sets it back to 0 when
    /// multiKillTimer runs out.
    /// </summary>
    int tempKillCount;
    /// <summary>
    /// tempKillGainedScore sums the size-based points of every kill in one swing and is cleared in
    /// swingSword. tempGainedScore holds the points of a single non-kill gain.
    /// </summary>
    float tempKillGainedScore, tempGainedScore;
    Vector2 tempScale2;
    Vector3 tempGameOverPos;
    RectTransform gameOverRect;
    Image gameOverImage;
    Text gameOverText;
    Color tempGameOverImageColor, tempGameOverTextColor;
    float destinationYValue;
    GameObject tempGameOver;
    float dieEffectAngle;
    Vector3 tempDieEffectDirection, dieEffectCross;
    Color tempDieEffectColor;
    int numberOfPieces;
    GameObject[] pieceList;
    float baseDegree, degree;
    Vector3 dragPositionVector;
    public string[] _Ming = { "寄凡", "寒香", "以寒", "忆山", "初丹", "灵薇", "含烟", "凡柔", "青槐", "宛海", "谷雪", "之瑶", "怜云", "冰彤", "丹珍", "如霜", "白易", "问旋", "冰兰", "怀蝶", "傲芙", "千琴", "雁玉", "新波", "千兰", "念露", "乐枫", "书雪", "梦松", "靖柏", "怀亦", "凌萱", "听寒", "灵槐", "冰蓝", "半梦", "若烟", "碧凡", "晓霜", "寒云", "冰旋", "雪柳", "映易", "慕灵", "寻真", "醉蓝", "妙彤", "雨寒", "元霜", "涵柏", "恨玉", "乐菱", "沛菡", "元香", "慕青", "忆柳", "梦琪", "初夏", "幽兰", "晴霎", "夏岚", "璟雯", "雨薇", "钰彤", "韵寒", "尔柏", "映真", "梦瑶", "昕玉", "月婵", "雅静", "海莲", "紫莺", "丹萱", "乐蓉", "依清", "黛萱", "晴雪", "晓欢", "若南", "婉令" };

    /// <summary>
    /// Caches components and Spine slots, then rolls a first random skin. This runs before the
    /// first OnEnable, which depends on these caches.
    /// </summary>
    private void Awake()
    {
        score = 0;
        playerName.GetComponent<MeshRenderer>().sortingLayerName = "PlayerName";
        brain = GetComponent<Brain>();
        pController = GetComponent<PlayerController>();
        rgbd = GetComponent<Rigidbody2D>();
        baseScale = transform.localScale;
        swordCollider = swordSprite.transform.GetComponent<BoxCollider2D>();
        bodyAnimationRenderer = bodyAnimation.GetComponent<Renderer>();

        // Children are appended from last to first, so headShadowList index 0 is the last child of
        // blinkHeads. blinkAnim uses the shadows in that list order.
        for (int i = blinkHeads.transform.childCount - 1; i >= 0; i--)
        {
            headShadowList.Add(blinkHeads.transform.GetChild(i).GetComponent<HeadShadow>());
        }

        jazzEar = bodyAnimation.Skeleton.FindSlot("ear");
        jazzEar2 = bodyAnimation.Skeleton.FindSlot("ear2");
        jazzEyebrowSingle = bodyAnimation.Skeleton.FindSlot("eyebrow_single");
        jazzBody = bodyAnimation.Skeleton.FindSlot("body");
        jazzBodySecondColor = bodyAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
        jazzLeg = bodyAnimation.Skeleton.FindSlot("leg");
        jazzLeg2 = bodyAnimation.Skeleton.FindSlot("leg2");

        // For skin 0 this also draws a random ninjaColor. Other skins take their color from the
        // skin list during OnEnable.
        SetRandomSkin();
        // A player ninja always gets id 0.
        if (pController != null)
        {
            ninjaId = 0;
        }
    }
    /// <summary>
    /// Prepares the ninja for a new life. An AI ninja's first enable only sets isFirstEnablePassed,
    /// so its setup starts with the second enable. On later enables an AI ninja re-rolls its look,
    /// may start with bonus score and takes a random position away from the player. The player
    /// takes the saved skin and runs a spacing search. Both paths end by coloring the trail and
    /// death effect, starting the animation coroutines and placing the first-rank cursor.
    /// </summary>
    public void OnEnable()
    {
        if (isFirstEnablePassed || pController != null)
        {
            resetValues();
            if (pController == null)
            {
                // Random.Range(0, 100) with ints gives 0 to 99, so a reused AI ninja gets a new
                // name and skin 5% of the time. Otherwise it keeps its previous name and skin.
                if ((Random.Range(0, 100)) < 5)
                {
                    SetRandomName();
                    SetRandomSkin();
                }
                // skinId ranges from 0 to 7, so skinRefList and skinsList both need entries at
                // each of those indices.
                bodyAnimation.Skeleton.SetSkin(GameManager.Instance.skinRefList[skinId].skinName);
                bodyAnimation.Skeleton.SetSlotsToSetupPose();
                swordSprite.sprite = GameManager.Instance.skinsList[skinId].swordSprite;
                swordGlowSprite.sprite = GameManager.Instance.skinsList[skinId].swordGlowSprite;
                if (skinId == 0)//random skin jazzsa eklendiği kısım
                {
                    jazzEar.SetColor(ninjaColor);
                    jazzEar2.SetColor(ninjaColor);
                    jazzEyebrowSingle.SetColor(ninjaColor);
                    jazzBody.SetColor(ninjaColor);
                    jazzBodySecondColor.SetColor(ninjaColor);
                    jazzLeg.SetColor(ninjaColor);
                    jazzLeg2.SetColor(ninjaColor);
                    handSprite.gameObject.SetActive(true);
                    swordTiltSprite.gameObject.SetActive(true);
                    handSprite.color = ninjaColor;
                    swordTiltSprite.color = ninjaColor;
                    swordGlowSprite.color = ninjaColor;
                }
                else//başka hiç bir skin jazz değilse
                {
                    // Skins other than 0 hide the tinted hand and sword-tilt sprites and use the
                    // skin's own fixed color.
                    handSprite.gameObject.SetActive(false);
                    swordTiltSprite.gameObject.SetActive(false);
                    ninjaColor = GameManager.Instance.skinRefList[skinId].skinColor;
                }

                // The integer range 0 to 9 makes this a 40% chance. resetValues has just zeroed
                // score, so a roll of size 40 gives 20 points, a score of 1000 and a sword 1 unit
                // longer through growSword.
                if (Random.Range(0, 10) <= 3)
                {
                    gainScore(Random.Range(10, 100f), false);
                }
                // Spawn points are drawn 10 units inside each bound. While the player is active, a
                // point is redrawn as long as it lies in the 30 by 30 square centred on the
                // player. That needs both axis gaps to be under 15.
                if (GameManager.Instance.player.gameObject.activeSelf)
                {
                    newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                    newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                    while (Mathf.Abs(GameManager.Instance.player.transform.position.x - newPosition.x) < 15
                        && Mathf.Abs(GameManager.Instance.player.transform.position.y - newPosition.y) < 15)
                    {
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                    }
                }
                else
                {
                    newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                    newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);

                }
                transform.position = newPosition;
            }
            else
            {
                // Player path. The skin is the saved equipped skin, or the skin flagged
                // isDefaultSkin when nothing is saved or the default is saved. The default skin is
                // tinted with the saved color index into colorList.
                defaultSkin = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin == true);
                if (SaveManager.Instance.state.equippedSkinName == null ||
                    SaveManager.Instance.state.equippedSkinName == defaultSkin.skinName)
                {
                    defaultSkin.equipSkin();
                    bodyAnimation.Skeleton.SetSkin(defaultSkin.skinName);
                    bodyAnimation.Skeleton.SetSlotsToSetupPose();
                    swordSprite.sprite = defaultSkin.swordSprite;
                    swordGlowSprite.sprite = defaultSkin.swordGlowSprite;
                    ninjaColor = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];


                    jazzEar.SetColor(ninjaColor);
                    jazzEar2.SetColor(ninjaColor);
                    jazzEyebrowSingle.SetColor(ninjaColor);
                    jazzBody.SetColor(ninjaColor);
                    jazzBodySecondColor.SetColor(ninjaColor);
                    jazzLeg.SetColor(ninjaColor);
                    jazzLeg2.SetColor(ninjaColor);
                    handSprite.gameObject.SetActive(true);
                    swordTiltSprite.gameObject.SetActive(true);
                    handSprite.color = ninjaColor;
                    swordTiltSprite.color = ninjaColor;
                    swordGlowSprite.color = ninjaColor;
                }
                else
                {
                    bodyAnimation.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
                    bodyAnimation.Skeleton.SetSlotsToSetupPose();
                    // The equipped skin name must match an entry in skinsList. These lookups use
                    // the first skin with that name.
                    swordSprite.sprite = GameManager.Instance.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName).swordSprite;
                    swordGlowSprite.sprite = GameManager.Instance.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName).swordGlowSprite;
                    handSprite.gameObject.SetActive(false);
                    swordTiltSprite.gameObject.SetActive(false);
                    ninjaColor = GameManager.Instance.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName).skinColor;
                }

                // The player's blink cooldown UI takes the ninja's color.
                pController.blinkCooldownImage.color = ninjaColor;
                pController.blinkCooldownImage2.color = ninjaColor;
                pController.blinkIcon.color = ninjaColor;
                pController.blinkIcon2.color = ninjaColor;

                /*DİREK YENİLMEYE GÖRE DEĞİL, RANDOM SPAWN AYDINLATMASI İÇİN BORDERLAR -10 OLARAK GÜNCELLENDİ*/
                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);


                // Searches for a spawn point at least 12 units from every ninja and green piece.
                // Each loop pass resamples while dist is under 12. After 75 passes a point between
                // 7 and 12 is also accepted. After 150 passes any point is taken, which bounds the
                // loop.
                tryCount = 0;
                // findClosestNinja sets dist and findClosestGreenPiece can only lower it, so they
                // must run in this order for dist to be the minimum over both.
                findClosestNinja(newPosition);
                findClosestGreenPiece(newPosition);
                canSpawn = false;

                while (!canSpawn)
                {
                    tryCount++;

                    if (dist < 12)
                    {
                        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                        findClosestNinja(newPosition);
                        findClosestGreenPiece(newPosition);
                    }
                    else
                    {
                        canSpawn = true;
                    }

                    if (tryCount > 75)
                    {
                        // This checks the point that may have just been resampled above. A fresh
                        // sample at 9 units is therefore accepted here even though it failed the
                        // 12-unit test.
                        if (dist < 7)
                        {
                            newPosition.x = Random.Range(GameManager.Instance.min_x_position + 10f, GameManager.Instance.max_x_position - 10f);
                            newPosition.y = Random.Range(GameManager.Instance.min_y_position + 10f, GameManager.Instance.max_y_position - 10f);
                            findClosestNinja(newPosition);
                            findClosestGreenPiece(newPosition);
                        }
                        else
                        {
                            canSpawn = true;
                        }
                    }

                    if (tryCount > 150)
                    {
                        canSpawn = true;
                    }
                }

                transform.position = newPosition;

                // Every other active ninja within 15 units of the player's new position is
                // returned to the pool, and one is spawned at that spot. A spawned ninja whose
                // first enable has passed then moves itself away from the player through the AI
                // branch of OnEnable.
                for (int i = 0; i < GameManager.Instance.ninjas.Count; i++)
                {
                    if (this.pController.gameObject != GameManager.Instance.ninjas[i].gameObject 
                        && GameManager.Instance.ninjas[i].gameObject.activeSelf 
                        && Vector2.Distance(newPosition, GameManager.Instance.ninjas[i].transform.position) < 15)
                    {
                        PoolManager.Instance.Despawn(GameManager.Instance.ninjas[i].gameObject);
                        PoolManager.Instance.Spawn("Ninja", GameManager.Instance.ninjas[i].transform.position, Quaternion.identity);
                    }
                }
            }

            // Only RGB comes from ninjaColor. The start and end alpha of the trail are kept.
            tempTrailColor = ninjaColor;
            tempTrailColor.a = swordTrail.startColor.a;
            swordTrail.startColor = tempTrailColor;
            tempTrailColor.a = swordTrail.endColor.a;
            swordTrail.endColor = tempTrailColor;
            dieEffectSprite.color = ninjaColor;

            bodyAnimation.state.SetAnimation(0, "walk", true);
            // Coroutines stop when the GameObject is deactivated, so each enable starts the
            // pollers and the idle sword loop once more. The random delay of 0 to 2 s staggers the
            // polling across ninjas.
            StartCoroutine(courutineStarter(Random.Range(0f, 2f)));
            StartCoroutine(idleSwordAnim());

            // Places the first-rank cursor left of the name by the width of the name's first half.
            // Font advances are scaled by 0.019. Two glyphs with advance 50 give a length of 1.9
            // and a cursor x of -2.3. Glyphs missing from the font add nothing, and an empty name
            // leaves x at -0.4.
            tempCursorPosition = Vector3.zero;
            float length = 0;
            string partString = ninjaName.Substring(0, ninjaName.Length / 2);

            for (var i = 0; i < partString.Length; i++)
            {
                char c = partString[i];
                CharacterInfo ch;
                if (playerName.font.GetCharacterInfo(c, out ch, playerName.fontSize, playerName.fontStyle))
                {
                    length += ch.advance * 0.019f;
                }
            }

            tempCursorPosition.x = -length - 0.4f;
            firstRankCursor.transform.localPosition = tempCursorPosition;
        }
        // Set only after the setup block, so an AI ninja's first enable finds it false and skips
        // the block.
        isFirstEnablePassed = true;


    }
    /// <summary>
    /// Runs per frame while alive. It pulls direction and velocity from whichever driver the ninja
    /// has and refills the blink cooldown. It also picks the Spine animation and counts down the
    /// slowdown and multikill timers.
    /// </summary>
    void Update()
    {
        if (!isDead)
        {
            if (pController != null)
            {
                direction = pController.lastDirection;
                velocity = pController.velocity;
            }
            else
            {
                direction = brain.lastDirection;
                velocity = brain.velocity;
            }

            if (!canBlink)
            {
                // blink sets blinkCooldown to 0. It climbs back to initialBlinkTimer, where it is
                // clamped and blinking becomes possible again.
                blinkCooldown += Time.deltaTime;
                if (blinkCooldown >= initialBlinkTimer)
                {
                    blinkCooldown = initialBlinkTimer;
                    canBlink = true;
                }
            }

            // Spine tracks run only while the body renderer is visible. Clearing them off screen
            // means the next visible frame sees neither name and sets one of the two animations
            // again.
            if (bodyAnimationRenderer.isVisible)
            {
                // During a swing the rigidbody is kinematic with zero velocity, so idle is shown
                // here as well.
                if (isSwingingSword || rgbd.velocity == Vector2.zero)
                {
                    if (bodyAnimation.AnimationName != "idle")
                    {
                        bodyAnimation.state.SetAnimation(0, "idle", true);
                    }
                }
                else
                {
                    if (bodyAnimation.AnimationName != "walk")
                    {
                        bodyAnimation.state.SetAnimation(0, "walk", true);
                    }
                }
            }
            else
            {
                bodyAnimation.state.ClearTracks();
            }

            if (isSlow)
            {
                // The check runs before the subtraction, so the slowdown ends on the first frame
                // after the timer reaches zero or below.
                if (slowdownTimer <= 0)
                {
                    isSlow = false;
                    movementSpeed = GameManager.Instance.initialMoveSpeed;
                    bodyAnimation.Skeleton.SetColor(Color.white);
                }
                else
                {
                    slowdownTimer -= Time.deltaTime;
                }
            }
            

            // multiKillTimer is restarted by every kill. The banner, bonus text and sword glow all
            // fade by the ratio multiKillTimer / initialMultiKillTimer. When the timer expires the
            // streak count returns to 0.
            if (multiKillTimer > 0)
            {
                multiKillTimer -= Time.deltaTime;
                if (multiKillTimer <= 0)
                {
                    multiKillTimer = 0;
                    tempKillCount = 0;
                }
            }
        }
    }
    /// <summary>
    /// Sets dist to the smallest distance from tempPosition to any entry in GameManager.ninjas,
    /// including inactive ones and the player. Index 0 seeds the minimum. closestNinjaToSpawn
    /// changes only when a later entry is strictly closer, or when the field is still null. An
    /// empty list leaves dist untouched.
    /// </summary>
    void findClosestNinja(Vector2 tempPosition)
    {
        if (GameManager.Instance.ninjas.Count > 0)
        {
            dist = Vector2.Distance(GameManager.Instance.ninjas[0].transform.position, tempPosition);

            for (int i = 1; i < GameManager.Instance.ninjas.Count; i++)
            {
                if (Vector2.Distance(GameManager.Instance.ninjas[i].transform.position, tempPosition) < dist)
                {
                    dist = Vector2.Distance(GameManager.Instance.ninjas[i].transform.position, tempPosition);
                    closestNinjaToSpawn = GameManager.Instance.ninjas[i].transform;
                }
            }
            if (closestNinjaToSpawn == null)
            {
                closestNinjaToSpawn = GameManager.Instance.ninjas[0].transform;
            }
        }
    }
    /// <summary>
    /// Lowers dist when a green piece is closer than the ninja result. A nearest ninja at 20 and a
    /// piece at 9 give a dist of 9, which fails the 12-unit spawn test.
    /// </summary>
    void findClosestGreenPiece(Vector2 tempPosition)
    {
        if (GameManager.Instance.greenPieces.Count > 0)
        {
            for (int i = 0; i < GameManager.Instance.greenPieces.Count; i++)
            {
                if (Vector2.Distance(GameManager.Instance.greenPieces[i].transform.position, tempPosition) < dist)
                {
                    dist = Vector2.Distance(GameManager.Instance.greenPieces[i].transform.position, tempPosition);
                }
            }
        }
    }
    /// <summary>
    /// Starts the three pollers 0.1 s apart, so their state writes on the shared Brain land at
    /// offset times within each cycle.
    /// </summary>
    IEnumerator courutineStarter(float time)
    {
        yield return new WaitForSeconds(time);
        StartCoroutine(getNearestNinja());
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestGreenPiece());
        yield return new WaitForSeconds(0.1f);
        StartCoroutine(getNearestTree());
    }
    /// <summary>
    /// Every 0.1 s an AI ninja picks a target and sets the Brain state. A living, active player
    /// within 10 units always becomes the target with Targetting. Otherwise a playerTargetter ninja
    /// aims at the player and others take AIManager's answer. The state becomes Targetting within
    /// 10 units, or else Idle unless the ninja is Farming. The loop keeps running for the player
    /// but does nothing.
    /// </summary>
    IEnumerator getNearestNinja()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (pController == null)
            {
                if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf 
                    && !PlayerController.Instance.playerNinja.isDead 
                    && Vector2.Distance(PlayerController.Instance.transform.position, transform.position) <= 10)
                {
                    nearestNinja = PlayerController.Instance.playerNinja;
                    brain.state = Brain.AIState.Targetting;
                }
                else
                {
                    if (playerTargetter && PlayerController.Instance!=null &&  PlayerController.Instance.gameObject.activeSelf)
                    {
                        nearestNinja = PlayerController.Instance.playerNinja;
                    }
                    else
                    {
                        nearestNinja = AIManager.Instance.requestClosestNinja(transform.position, ninjaName, true);
                    }
                    
                    if (nearestNinja != null)
                    {
                        if (nearestNinja.gameObject.activeSelf)
                        {
                            if (Vector2.Distance(nearestNinja.transform.position, transform.position) < 10)
                            {
                                brain.state = Brain.AIState.Targetting;
                            }
                            else
                            {
                                if (brain.state != Brain.AIState.Farming)
                                {
                                    brain.state = Brain.AIState.Idle;
                                }
                            }
                        }
                        else
                        {
                            if (brain.state != Brain.AIState.Farming)
                            {
                                brain.state = Brain.AIState.Idle;
                            }
                        }
                    }
                    else
                    {
                        if (brain.state != Brain.AIState.Farming)
                        {
                            brain.state = Brain.AIState.Idle;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every 0.1 s an AI ninja checks its nearest green piece. Within 5 units it always switches to
    /// Defending. Between 5 and 8 it switches unless Targetting. Beyond that it becomes Idle unless
    /// Targetting or Farming. A missing or inactive piece leaves the state as it is.
    /// </summary>
    IEnumerator getNearestGreenPiece()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (pController == null)
            {
                nearestGreenPiece = AIManager.Instance.requestClosestGreenPiece(transform.position);
                if (nearestGreenPiece != null && nearestGreenPiece.gameObject.activeSelf)
                {
                    if (Vector2.Distance(nearestGreenPiece.position, transform.position) < 5)
                    {
                        brain.state = Brain.AIState.Defending;
                    }
                    else
                    {
                        if (Vector2.Distance(nearestGreenPiece.position, transform.position) < 8 && brain.state != Brain.AIState.Targetting)
                        {
                            brain.state = Brain.AIState.Defending;
                        }
                        else
                        {
                            if (brain.state != Brain.AIState.Targetting && brain.state != Brain.AIState.Farming)
                            {
                                brain.state = Brain.AIState.Idle;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every 0.1 s an AI ninja checks its nearest tree. Within 6 units an Idle ninja turns to
    /// Farming. A state other than Defending or Targetting that fails that test is set to Idle.
    /// </summary>
    IEnumerator getNearestTree()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (pController == null)
            {
                nearestTree = AIManager.Instance.requestClosestTree(transform.position);
                if (nearestTree != null && nearestTree.gameObject.activeSelf)
                {
                    if (Vector2.Distance(nearestTree.position, transform.position) < 6 && brain.state == Brain.AIState.Idle)
                    {
                        brain.state = Brain.AIState.Farming;
                    }
                    else if (brain.state != Brain.AIState.Defending && brain.state != Brain.AIState.Targetting)
                    {
                        brain.state = Brain.AIState.Idle;
                    }
                }
            }
        }
    }
    /// <summary>
    /// The text is shared by the GameObject name, ninjaName and the floating label. AIManager's
    /// closest-ninja request receives ninjaName.
    /// </summary>
    public void SetName(string newName)
    {
        gameObject.name = newName;
        ninjaName = newName;
        playerName.text = newName;
    }
    /// <summary>
    /// The chosen name is removed from GameManager.pNames, so later draws from that list cannot
    /// pick it again.
    /// </summary>
    void SetRandomName()
    {
        SetName(GameManager.Instance.pNames[Random.Range(0, GameManager.Instance.pNames.Count)]);
        GameManager.Instance.pNames.Remove(ninjaName);
    }
    /// <summary>
    /// Maps an int from 0 to 99 to skin ids with fixed odds. Id 0 gets 21%, ids 1 and 2 get 15%
    /// each, ids 3 and 5 get 12% each, id 4 gets 10%, id 6 gets 9% and id 7 gets 6%. For example,
    /// 60 falls in the range 51 to 62 and gives skin 3.
    /// </summary>
    void SetRandomSkin()
    {

        skinId = Random.Range(0, 100);
        if (skinId <= 20)
        {

            skinId = 0;
            ninjaColor = GameManager.Instance.getRandomColor();
        }
        else if (skinId > 20 && skinId <= 35)
        {
            skinId = 1;
        }
        else if (skinId > 35 && skinId <= 50)
        {
            skinId = 2;
        }
        else if (skinId > 50 && skinId <= 62)
        {
            skinId = 3;
        }
        else if (skinId > 62 && skinId <= 72)
        {
            skinId = 4;
        }
        else if (skinId > 72 && skinId <= 84)
        {
            skinId = 5;
        }
        else if (skinId > 84 && skinId <= 93)
        {
            skinId = 6;
        }
        else if (skinId > 93)
        {
            skinId = 7;
        }
    }
    /// <summary>
    /// Returns a ninja to a fresh living state: flags, colliders, physics, scale, speed, tint and
    /// the rest angle of 100° shared by the idle and swing code. The sword goes back to minimum
    /// size unless the player is starting from a revive. For the player it also hides the multikill
    /// banners and game-over text and zeroes camera damping.
    /// </summary>
    private void resetValues()
    {
        score = 0;
        isDead = false;
        isSwingingSword = false;
        canSwingSword = true;
        isBlinking = false;
        canBlink = true;
        swordTrail.gameObject.SetActive(false);
        swordCollider.enabled = false;
        tempEulerAngles = Vector3.zero;
        tempEulerAngles.z = 100;
        handContainer.localEulerAngles = tempEulerAngles;
        playerName.color = Color.black;
        rgbd.velocity = Vector2.zero;
        if (pController != null)
        {
            if (!pController.isStartingFromRevive)
            {
                resetSword();
            }
        }
        else
        {
            resetSword();
        }
        dieEffectSprite.gameObject.SetActive(false);
        dieEffectSprite.transform.localPosition = Vector3.zero;
        blinkHeads.SetActive(false);
        transform.localScale = baseScale;
        blinkCooldown = initialBlinkTimer;
        movementSpeed = GameManager.Instance.initialMoveSpeed;
        bodyAnimation.Skeleton.SetColor(Color.white);
        bodyCollider.gameObject.SetActive(true);
        bodyCollider.enabled = true;
        rgbd.isKinematic = false;
        tempKillCount = 0;
        swordGlowSprite.color = Color.white;
        swordGlowSprite.gameObject.SetActive(false);

        if (pController != null)
        {
            tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
            // y = 120 is the starting height that multiKillAnim slides the banners down from.
            tempPos.y = 120;
            GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
            GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;

            GameManager.Instance.gameOverText.SetActive(false);
            GameManager.Instance.gameOverText2.SetActive(false);

            bonusScoreText.gameObject.SetActive(false);
            Camera.main.GetComponent<Camera2DFollow>().damping = 0;
        }
    }
    public void swingSword()
    {
        // A swing needs the ninja to be alive, not already swinging and not dashing. The body is
        // made kinematic and stopped, so it holds still until stopSwingSword.
        if (canSwingSword && !isDead && !isBlinking)
        {
            tempKillGainedScore = 0;
            canSwingSword = false;
            isSwingingSword = true;
            rgbd.isKinematic = true;
            rgbd.velocity = Vector2.zero;
            // A swing cancelled by a dash may still be running; it must not end this one.
            if (swingRoutine != null)
                StopCoroutine(swingRoutine);
            swingRoutine = StartCoroutine(swingSwordAnim());
        }
    }
    /// <summary>
    /// Sweeps the hand from 130° past 270° in steps of 0.01 s while the sword collider is on. With
    /// swordSwingTime = 0.45 the sweep has 30 steps of about 4.67°. The collider stays on for
    /// another swordSwingTime - 0.15 s, then the trail stays for 0.15 s. swordSwingTime must be
    /// above 0.15, or the step angle is zero, negative or infinite.
    /// </summary>
    IEnumerator swingSwordAnim()
    {
        if (isSwingingSword)
        {
            swordCollider.enabled = true;
            tempEulerAngles.z = 130;
            handContainer.localEulerAngles = tempEulerAngles;
            swordTrail.gameObject.SetActive(true);
            angleFactor = 140 / ((GameManager.Instance.swordSwingTime - 0.15f) / 0.01f);
        }
        else
        {
            yield break;
        }
        // WaitForSeconds(0.01f) lasts at least one frame, so the sweep speed is bounded by the
        // frame rate. The loop also ends early when blink clears isSwingingSword.
        while (tempEulerAngles.z <= 270 && isSwingingSword)
        {
            tempEulerAngles.z += angleFactor;
            handContainer.localRotation = Quaternion.Euler(tempEulerAngles);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(GameManager.Instance.swordSwingTime - 0.15f);

        swordCollider.enabled = false;

        if (pController != null)
        {
            GameManager.Instance.playerScore = score;
        }

        yield return new WaitForSeconds(0.15f);

        swordTrail.gameObject.SetActive(false);

        // Kills during this swing grow the sword only here, by the total gathered in
        // tempKillGainedScore.
        growSword(tempKillGainedScore);

        stopSwingSword();
    }
    /// <summary>
    /// Shows the multikill banner for the current orientation. The banner is reset to y = 120 at
    /// full alpha and labelled by tempKillCount, and the matching SaveManager kill flag is set. It
    /// slides down 20 per step to -315 or -490; the landscape slide takes 22 steps. After a 1 s
    /// hold it fades with multiKillTimer and finally moves back to 120 with zero alpha.
    /// </summary>
    IEnumerator multiKillAnim()
    {
        if (GameManager.Instance.orientationType == GameManager.OrientationType.LANDSCAPE)
        {
            multiKillDestinationYValue = -315;
            tempMultiKill = GameManager.Instance.multiKill;
        }
        else if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
        {
            multiKillDestinationYValue = -490;
            tempMultiKill = GameManager.Instance.multiKill2;
        }
        multikillRect = tempMultiKill.GetComponent<RectTransform>();
        multiKillImage = tempMultiKill.transform.GetChild(0).GetComponent<Image>();
        multiKillText = tempMultiKill.transform.GetChild(1).GetComponent<Text>();

        tempPos = multikillRect.anchoredPosition;
        tempPos.y = 120;
        multikillRect.anchoredPosition = tempPos;
        tempImageColor = multiKillImage.color;
        tempImageColor.a = 1;
        multiKillImage.color = tempImageColor;
        tempTextColor = multiKillText.color;
        tempTextColor.a = 1;
        multiKillText.color = tempTextColor;

        if (tempKillCount == 2)
        {
            SaveManager.Instance.SetTwoKill(true);
            multiKillText.text = GameManager.Instance.twoKillText;
            multiKillText.text = "双杀";
        }
        else if (tempKillCount == 3)
        {
            SaveManager.Instance.SetThreeKill(true);
            multiKillText.text = GameManager.Instance.threeKillText;
            multiKillText.text = "三杀";
        }
        else if (tempKillCount == 4)
        {
            SaveManager.Instance.SetFourKill(true);
            multiKillText.text = GameManager.Instance.fourKillText;
            multiKillText.text = "四杀";
        }
        else if (tempKillCount == 5)
        {
            SaveManager.Instance.SetFiveKill(true);
            multiKillText.text = GameManager.Instance.fiveKillText;
            multiKillText.text = "五杀";
        }
        else if (tempKillCount == 6)
        {
            SaveManager.Instance.SetSixKill(true);
            multiKillText.text = GameManager.Instance.sixKillText;
            multiKillText.text = "六杀";
        }
        else if (tempKillCount == 7)
        {
            SaveManager.Instance.SetSevenKill(true);
            multiKillText.text = GameManager.Instance.sevenKillText;
            multiKillText.text = "七杀";
        }
        else if (tempKillCount == 8)
        {
            SaveManager.Instance.SetEightKill(true);
            multiKillText.text = GameManager.Instance.eightKillText;
            multiKillText.text = "八杀";
        }
        else if (tempKillCount == 9)
        {
            SaveManager.Instance.SetNineKill(true);
            multiKillText.text = GameManager.Instance.nineKillText;
            multiKillText.text = "九杀";
        }
        else if (tempKillCount >= 10)
        {
            SaveManager.Instance.SetTenKill(true);
            multiKillText.text = GameManager.Instance.tenKillText;
            multiKillText.text = "十杀";
        }
        // Appends a bonus of 20 per kill in the streak, so three kills add " +60".
        multiKillText.text += " +" + (tempKillCount * 20);

        while (multikillRect.anchoredPosition.y > multiKillDestinationYValue)
        {
            tempPos.y -= 20;
            multikillRect.anchoredPosition = tempPos;
            yield return new WaitForSeconds(0.01f);
        }

        tempPos.y = multiKillDestinationYValue;
        multikillRect.anchoredPosition = tempPos;

        yield return new WaitForSeconds(1f);

        while (multiKillTimer > 0)
        {
            tempTextColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
            tempImageColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
            multiKillText.color = tempTextColor;
            multiKillImage.color = tempImageColor;
            yield return null;
        }

        // End of the multikill
        tempPos.y = 120;
        multikillRect.anchoredPosition = tempPos;
        tempTextColor.a = 0;
        tempImageColor.a = 0;
        multiKillText.color = tempTextColor;
        multiKillImage.color = tempImageColor;
    }
    /// <summary>
    /// Floats the player's bonus text up from local y = 1 by 0.04 per frame. Its alpha follows the
    /// multikill timer ratio. At the end the text is hidden and reset to y = 0.
    /// </summary>
    IEnumerator bonusScoreTextAnim()
    {
        tempBonusTextPos = bonusScoreText.transform.localPosition;
        tempBonusTextPos.y = 1f;
        bonusScoreText.transform.localPosition = tempBonusTextPos;
        tempBonusTextColor = bonusScoreText.color;
        tempBonusTextColor.a = 1;
        bonusScoreText.color = tempBonusTextColor;
        bonusScoreText.gameObject.SetActive(true);

        while (multiKillTimer > 0)
        {
            tempBonusTextColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
            bonusScoreText.color = tempBonusTextColor;
            tempBonusTextPos.y += 0.04f;
            bonusScoreText.transform.localPosition = tempBonusTextPos;
            yield return null;
        }

        bonusScoreText.gameObject.SetActive(false);
        tempBonusTextColor.a = 0;
        bonusScoreText.color = tempBonusTextColor;
        tempBonusTextPos.y = 0;
        bonusScoreText.transform.localPosition = tempBonusTextPos;
    }
    /// <summary>
    /// Shows the sword glow after a kill, for AI ninjas and the player alike. The glow fades with
    /// the multikill timer ratio and is hidden when the timer ends.
    /// </summary>
    IEnumerator glowSwordAnim()
    {
        tempGlowColor = swordGlowSprite.color;
        swordGlowSprite.gameObject.SetActive(true);
        while (multiKillTimer > 0)
        {
            tempGlowColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
            swordGlowSprite.color = tempGlowColor;
            yield return null;
        }
        swordGlowSprite.gameObject.SetActive(false);
        tempGlowColor.a = 0;
        swordGlowSprite.color = tempGlowColor;
    }
    /// <summary>
    /// Rocks the hand between 100° and about 105° while the ninja is not swinging. It steps 1° per
    /// 0.01 s when moving and 0.3° when still, so the climb takes 6 steps moving or 17 steps still.
    /// tempEulerAngles is shared with swingSwordAnim, and both inner loops exit as soon as a swing
    /// starts.
    /// </summary>
    IEnumerator idleSwordAnim()
    {
        while (true)
        {
            if (!isSwingingSword)
            {
                tempEulerAngles = Vector3.zero;
                tempEulerAngles.z = 100;
                handContainer.localEulerAngles = tempEulerAngles;

                while (tempEulerAngles.z <= 105 && !isSwingingSword)
                {
                    if (rgbd.velocity != Vector2.zero)
                    {
                        speedFactor = 1;
                    }
                    else
                    {
                        speedFactor = 0.3f;
                    }
                    tempEulerAngles.z += 1 * speedFactor;
                    handContainer.localEulerAngles = tempEulerAngles;
                    yield return new WaitForSeconds(0.01f);
                }
                yield return new WaitForSeconds(0.01f);

                while (tempEulerAngles.z > 100 && !isSwingingSword)
                {
                    if (rgbd.velocity != Vector2.zero)
                    {
                        speedFactor = 1;
                    }
                    else
                    {
                        speedFactor = 0.3f;
                    }
                    tempEulerAngles.z -= 1 * speedFactor;
                    handContainer.localEulerAngles = tempEulerAngles;
                    yield return new WaitForSeconds(0.01f);
                }
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
    /// <summary>
    /// Puts the hand back at rest, applies the current sword size and releases the body for
    /// movement and a new swing. A dead ninja is left as it is.
    /// </summary>
    public void stopSwingSword()
    {
        if (!isDead)
        {
            tempEulerAngles = Vector3.zero;
            tempEulerAngles.z = 100;
            handContainer.localEulerAngles = tempEulerAngles;
            updateSword();
            rgbd.isKinematic = false;
            isSwingingSword = false;
            canSwingSword = true;
        }
    }
    /// <summary>
    /// Same sword geometry as updateSword, at minSwordSize and with the collider switched off. The
    /// camera zoom is left unchanged.
    /// </summary>
    private void resetSword()
    {
        swordCollider.enabled = false;
        swordSize = GameManager.Instance.minSwordSize;

        tempScale = swordSprite.size;
        tempScale.y = swordSize;
        swordSprite.size = tempScale;
        swordGlowSprite.size = tempScale;

        tempScale2 = swordCollider.offset;
        tempScale2.y = (swordSize + GameManager.Instance.swordColliderOffset) / 2;
        swordCollider.offset = tempScale2;

        tempScale2 = swordCollider.size;
        tempScale2.y = swordSize - GameManager.Instance.swordColliderOffset;
        swordCollider.size = tempScale2;

        tempScale = swordTrail.transform.localPosition;
        tempScale.y = (swordSize + GameManager.Instance.swordColliderOffset) / 2;
        swordTrail.transform.localPosition = tempScale;
        swordTrail.startWidth = swordSize - GameManager.Instance.swordColliderOffset - 0.05f;
    }
    /// <summary>
    /// Starts a dash if the cooldown is full and the ninja is alive. A running swing is ended
    /// first. For the player the camera damping is raised for the dash. The body collider is off
    /// during the dash, and the cooldown restarts from 0.
    /// </summary>
    public void blink()
    {
        if (canBlink && !isDead)
        {
            if (isSwingingSword)
            {
                swordTrail.gameObject.SetActive(false);
                stopSwingSword();
            }

            if (pController != null)
            {
                Camera.main.GetComponent<Camera2DFollow>().damping = GameManager.Instance.blinkCameraDamping;
            }
            canBlink = false;
            isBlinking = true;
            blinkCooldown = 0;
            bodyCollider.enabled = false;
            blinkHeads.SetActive(true);
            bodyAnimation.state.SetAnimation(0, "idle", true);
            StartCoroutine(blinkAnim());
        }
    }
    /// <summary>
    /// Moves the ninja by direction * blinkDistance in blinkAnimTime * 100 steps of 0.01 s, and
    /// stops early at the ±46.4 border. With blinkAnimTime = 0.2 that is 20 steps of 1/20 each.
    /// Head shadows appear at fixed fractions of the step count: shadow 0 at step 0, shadow 1 at
    /// 26% and so on. Each one is 0.03 more opaque than the last. Two more shadows appear after the
    /// dash.
    /// </summary>
    IEnumerator blinkAnim()
    {
        tempPosition = Vector3.zero;
        tempPosition.x = direction.x;
        tempPosition.y = direction.y;
        tempPosition *= blinkDistance;
        index = 0;
        indexFactor = 0;
        alphaFactor = 0.5f;

        for (int i = 0; i < GameManager.Instance.blinkAnimTime * 100; i++)
        {
            // index stops at Count - 3 during the dash, so the two shadows placed after the dash
            // use the next two indices. headShadowList must hold at least as many shadows as are
            // used.
            if (index <= headShadowList.Count - 3 && !headShadowList[index].gameObject.activeSelf && i >= GameManager.Instance.blinkAnimTime * 100 * indexFactor)
            {
                headShadowList[index].gameObject.SetActive(true);
                headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.rotation);
                index++;
                alphaFactor += 0.03f;
                if (index == 0)
                {
                    indexFactor = 0;
                }
                else if (index == 1)
                {
                    indexFactor = 0.26f;
                }
                else if (index == 2)
                {
                    indexFactor = 0.46f;
                }
                else if (index == 3)
                {
                    indexFactor = 0.6f;
                }
                else if (index == 4)
                {
                    indexFactor = 0.74f;
                }
                else if (index == 5)
                {
                    indexFactor = 0.8f;
                }
                else if (index == 6)
                {
                    indexFactor = 0.86f;
                }
                else if (index == 7)
                {
                    indexFactor = 0.93f;
                }
            }
            // Each step is checked against the border before the move. A dash toward the edge ends
            // at the last position inside it.
            if (!isHitBorder(transform.position + tempPosition / (GameManager.Instance.blinkAnimTime * 100)))
            {
                transform.position += tempPosition / (GameManager.Instance.blinkAnimTime * 100);
                yield return new WaitForSeconds(0.01f);
            }
            else
            {
                break;
            }
        }

        // Collision and the dash flag are restored before the trailing shadows, so the ninja can
        // swing or be hit again straight away.
        blinkHeads.SetActive(false);
        bodyCollider.enabled = true;
        isBlinking = false;
        yield return new WaitForSeconds(GameManager.Instance.blinkAnimTime * 0.5f - 0.05f);

        headShadowList[index].gameObject.SetActive(true);
        headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.rotation);
        index++;
        alphaFactor += 0.05f;
        yield return new WaitForSeconds(GameManager.Instance.blinkAnimTime * 0.5f);

        headShadowList[index].gameObject.SetActive(true);
        headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.rotation);

        // Brings camera damping back down linearly over dampingReverseTime * 100 steps. It is then
        // set to exactly 0 so that float drift does not leave a remainder.
        if (pController != null)
        {
            for (int i = 0; i < GameManager.Instance.dampingReverseTime * 100; i++)
            {
                Camera.main.GetComponent<Camera2DFollow>().damping -= (GameManager.Instance.blinkCameraDamping / (GameManager.Instance.dampingReverseTime * 100));
                yield return new WaitForSeconds(0.01f);
            }
            Camera.main.GetComponent<Camera2DFollow>().damping = 0;
        }
    }

    /// <summary>
    /// The arena limit for dashes is a fixed square from -46.4 to 46.4 on both axes. It does not
    /// use the GameManager spawn bounds.
    /// </summary>
    private bool isHitBorder(Vector3 position)
    {
        return position.x < -46.4f || position.x > 46.4f
            || position.y < -46.4f || position.y > 46.4f;
    }
    public void gainScore(float enemySize, bool killScore)
    {
        if (killScore)
        {
            tempKillCount++;
            multiKillTimer = GameManager.Instance.initialMultiKillTimer;
            // tempKillGainedScore is cleared only when a swing starts, so it sums every kill in
            // one swing. Two size-4 kills in a swing give 2*50 = 100 for the first. The second
            // gives 4*50 + 1*20 = 220, because the streak adds 20 per kill after the first, up to
            // 200 from the eleventh kill on, as the bonus text shows.
            tempKillGainedScore += enemySize * 0.5f;
            // The streak bonus uses Mathf.Min, so kills past the eleventh each add 200.
            score += (int)(tempKillGainedScore * 50 + Mathf.Min(tempKillCount - 1, 10) * 20);
            if (pController != null)
            {
                // The player's banner appears from the second kill in a streak and restarts from
                // the top on each further kill.
                if (tempKillCount > 1)
                {
                    if (multiKillRoutine != null)
                        StopCoroutine(multiKillRoutine);
                    multiKillRoutine = StartCoroutine(multiKillAnim());
                }
                // The displayed bonus uses the same figures as the score formula above, with the
                // cap at 200 from the eleventh kill.
                if (tempKillCount > 10)
                {
                    bonusScoreText.text = "+" + (int)(tempKillGainedScore * 50 + 200);
                }
                else
                {
                    bonusScoreText.text = "+" + (int)(tempKillGainedScore * 50 + (tempKillCount - 1) * 20);
                }

                if (bonusScoreTextRoutine != null)
                    StopCoroutine(bonusScoreTextRoutine);
                bonusScoreTextRoutine = StartCoroutine(bonusScoreTextAnim());
            }
            if (glowSwordRoutine != null)
                StopCoroutine(glowSwordRoutine);
            glowSwordRoutine = StartCoroutine(glowSwordAnim());
        }
        else
        {
            // A non-kill gain scores and grows the sword at once. A size of 10 gives 5 points,
            // which adds 250 score and 0.25 to the sword.
            tempGainedScore = enemySize * 0.5f;
            score += (int)(tempGainedScore * 50);
            growSword(tempGainedScore);
        }
        // Only the player's gains reach the GameManager totals and the saved kill count.
        if (pController != null)
        {
            if (killScore)
            {
                GameManager.Instance.playerKillCount++;
                SaveManager.Instance.AddTotalKillCount(1);
            }
            GameManager.Instance.playerScore = score;
        }
    }
    /// <summary>
    /// Adds 0.05 sword length per point, capped at maxSwordSize. Twenty points add 1 unit.
    /// </summary>
    public void growSword(float gainedScorePoint)
    {
        swordSize += gainedScorePoint * 0.05f;
        if (swordSize > GameManager.Instance.maxSwordSize)
        {
            swordSize = GameManager.Instance.maxSwordSize;
        }
        updateSword();
        if (pController != null)
        {
            GameManager.Instance.playerSwordSize = swordSize;
        }
    }
    /// <summary>
    /// Applies swordSize to the sprite, glow, collider and trail. The collider's centre is (s + o)
    /// / 2 and its height is s - o, so it spans from o to s along the blade. With s = 3 and o = 0.5
    /// it spans 0.5 to 3, and the trail width is 2.45. The player's camera size grows by one unit
    /// for each unit of sword above minSwordSize.
    /// </summary>
    public void updateSword()
    {
        tempScale = swordSprite.size;
        tempScale.y = swordSize;
        swordSprite.size = tempScale;
        swordGlowSprite.size = tempScale;

        tempScale2 = swordCollider.offset;
        tempScale2.y = (swordSize + GameManager.Instance.swordColliderOffset) / 2;
        swordCollider.offset = tempScale2;

        tempScale2 = swordCollider.size;
        tempScale2.y = swordSize - GameManager.Instance.swordColliderOffset;
        swordCollider.size = tempScale2;

        tempScale = swordTrail.transform.localPosition;
        tempScale.y = (swordSize + GameManager.Instance.swordColliderOffset) / 2;
        swordTrail.transform.localPosition = tempScale;
        swordTrail.startWidth = swordSize - GameManager.Instance.swordColliderOffset - 0.05f;

        if (pController != null)
        {
            pController.cameraSizeLandscape = pController.initialZoomFactorLandscape + (swordSize - GameManager.Instance.minSwordSize);
            pController.cameraSizePortrait = pController.initialZoomFactorPortrait + (swordSize - GameManager.Instance.minSwordSize);
        }
    }
    /// <summary>
    /// Ends the ninja at once without the death effect, piece spawning or respawn. The multikill
    /// banners are reset and the object is deactivated.
    /// </summary>
    public void ConnectionLost()
    {
        if (!isDead)
        {
            isDead = true;
            movementSpeed = 0;
            rgbd.velocity = Vector2.zero;
            bodyCollider.enabled = false;
            bodyCollider.gameObject.SetActive(false);
            if (multiKillRoutine != null)
                StopCoroutine(multiKillRoutine);

            tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
            tempPos.y = 120;
            GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
            GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the death effect and a 1 s name fade. The object stays active, so these coroutines
    /// can finish. For the player it also resets the banners and plays the game-over text.
    /// </summary>
    public void die(Vector3 killerPosition)
    {

        isDead = true;
        movementSpeed = 0;
        rgbd.velocity = Vector2.zero;
        bodyCollider.enabled = false;
        bodyCollider.gameObject.SetActive(false);
        StartCoroutine(dieEffectCourutine(killerPosition));
        fadePlayerName(true, 1);

        if (pController != null)
        {
            if (multiKillRoutine != null)
                StopCoroutine(multiKillRoutine);

            tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
            tempPos.y = 120;
            GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
            GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;
            StartCoroutine(gameOverTextAnim());
        }
    }
    /// <summary>
    /// Raises the game-over text from y = -150 by 20 per step to 660 in landscape or 1300 in
    /// portrait. The landscape rise takes 41 steps. After a 1 s hold it fades by 0.01 per step,
    /// about 100 steps, and is then hidden.
    /// </summary>
    IEnumerator gameOverTextAnim()
    {
        if (GameManager.Instance.orientationType == GameManager.OrientationType.LANDSCAPE)
        {
            tempGameOver = GameManager.Instance.gameOverText;
            destinationYValue = 660;
        }
        else if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
        {
            tempGameOver = GameManager.Instance.gameOverText2;
            destinationYValue = 1300;
        }
        gameOverRect = tempGameOver.GetComponent<RectTransform>();
        gameOverImage = tempGameOver.transform.GetChild(0).GetComponent<Image>();
        gameOverText = tempGameOver.transform.GetChild(1).GetComponent<Text>();

        tempGameOverPos = gameOverRect.anchoredPosition;
        tempGameOverPos.y = -150;
        gameOverRect.anchoredPosition = tempGameOverPos;
        tempGameOverImageColor = gameOverImage.color;
        tempGameOverImageColor.a = 1;
        gameOverImage.color = tempGameOverImageColor;
        tempGameOverTextColor = gameOverText.color;
        tempGameOverTextColor.a = 1;
        gameOverText.color = tempGameOverTextColor;
        tempGameOver.SetActive(true);

        while (gameOverRect.anchoredPosition.y < destinationYValue)
        {
            tempGameOverPos.y += 20;
            gameOverRect.anchoredPosition = tempGameOverPos;
            yield return new WaitForSeconds(0.01f);
        }

        tempGameOverPos.y = destinationYValue;
        gameOverRect.anchoredPosition = tempGameOverPos;

        yield return new WaitForSeconds(1f);

        while (tempGameOverTextColor.a > 0)
        {
            tempGameOverTextColor.a -= 0.01f;
            tempGameOverImageColor.a -= 0.01f;
            gameOverText.color = tempGameOverTextColor;
            gameOverImage.color = tempGameOverImageColor;
            yield return new WaitForSeconds(0.01f);
        }

        tempGameOver.SetActive(false);
    }

    /// <summary>
    /// Repeated slowdowns add their times together. Speed is set to half of initialMoveSpeed and
    /// the skeleton is tinted until Update ends the slowdown.
    /// </summary>
    public void slowdown(float time)
    {
        slowdownTimer += time;
        movementSpeed = GameManager.Instance.initialMoveSpeed / 2;
        isSlow = true;
        bodyAnimation.Skeleton.SetColor(slowdownColor);
    }
    Color slowdownColor = new Color(91/255f, 218/255f, 148/255f, 145/255f);
    /// <summary>
    /// Points the death sprite away from the killer and shifts it 2 units that way. The full 0° to
    /// 360° angle of (self - killer) is found from the cross-product sign and then turned by 270°.
    /// A killer directly below gives 90 + 270 = 360. The sprite fades by 0.05 every 0.03 s, about
    /// 0.6 s, after a 1 s hold for the player.
    /// </summary>
    IEnumerator dieEffectCourutine(Vector3 killerPosition)
    {
        tempDieEffectDirection = transform.position - killerPosition;
        dieEffectCross = Vector3.Cross(new Vector2(1, 0), tempDieEffectDirection);
        dieEffectAngle = Vector2.Angle(new Vector2(1, 0), tempDieEffectDirection);

        if (dieEffectCross.z < 0)
        {
            dieEffectAngle = 360 - dieEffectAngle;
        }

        dieEffectAngle += 270;
        if (dieEffectAngle > 360)
        {
            dieEffectAngle -= 360;
        }

        if (dieEffectSprite.transform.rotation.z != dieEffectAngle)
        {
            dieEffectSprite.transform.rotation = Quaternion.Euler(0, 0, dieEffectAngle);
        }
        dieEffectSprite.transform.position += tempDieEffectDirection.normalized * 2f;
        tempDieEffectColor = dieEffectSprite.color;
        tempDieEffectColor.a = 1;
        dieEffectSprite.color = tempDieEffectColor;
        dieEffectSprite.gameObject.SetActive(true);

        if (pController != null)
        {
            yield return new WaitForSeconds(1f);
        }

        while (tempDieEffectColor.a > 0)
        {
            tempDieEffectColor.a -= 0.05f;
            yield return new WaitForSeconds(0.03f);
            dieEffectSprite.color = tempDieEffectColor;
        }

        dieEffectSprite.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        // The player moves to the dead scene. An AI ninja is returned to the pool and a new one is
        // spawned in its place, which then picks its own position in OnEnable.
        if (pController != null)
        {
            StartCoroutine(GameManager.Instance.getDeadSceneCourutine());
        }
        else
        {
            PoolManager.Instance.Despawn(gameObject);
            PoolManager.Instance.Spawn("Ninja", transform.position, Quaternion.identity);
        }

    }
    void fadePlayerName(bool fadeOut, float time)
    {
        if (fadeOut)
        {
            StartCoroutine(fadeOutCourutine(time));
        }
        else
        {
            playerName.color = nameColor;
        }
    }
    /// <summary>
    /// Fades the name from opaque black by deltaTime per step, so the alpha reaches about zero
    /// after the given number of seconds.
    /// </summary>
    IEnumerator fadeOutCourutine(float time)
    {
        tempNameColor = Color.black;
        while (time > 0)
        {
            time -= Time.deltaTime;
            tempNameColor.a -= Time.deltaTime;
            playerName.color = tempNameColor;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    /// <summary>
    /// Spawns pieces tinted with ninjaColor, scaled by score: 1 + score / 200 in integer division,
    /// and 8 above 1200. A score of 450 gives 3 pieces. The spread step 100 / (n + 1) is also
    /// integer division, so 3 pieces give 25°. Pieces alternate sides at 0°, -25° and +50° and are
    /// pushed with a force of 400 times 1.5 to 2.
    /// </summary>
    public void divideIntoPieces(Vector3 divideDirection)
    {
        if (score > 200 * 6)
        {
            numberOfPieces = 8;
        }
        else
        {
            numberOfPieces = (1 + (score / 200));
        }
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];
        baseDegree = 100 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            degree = baseDegree * i;
            pieceList[i].transform.GetComponent<SpriteRenderer>().color = ninjaColor;

            dragPositionVector = divideDirection;
            dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1, i)) * dragPositionVector;

            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400 * Random.Range(1.5f, 2));
        }
    }
}
