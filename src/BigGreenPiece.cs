/*
 * Drives a pooled blob enemy that wanders inside the GameManager bounds, chases a nearby ninja and
 * splits into pieces when killed. OnEnable places it away from the player and starts two
 * coroutines: one picks a target and state every 0.1 s, the other runs a squash-and-stretch loop
 * on the body. Update steers off the bounds each frame and runs the current state's logic every
 * 0.2 s. It also sets the Rigidbody2D velocity from the shared direction and movementSpeed fields.
 * A second hit or contact with a live ninja leads to die, which plays an effect, despawns the
 * object and spawns a replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BigGreenPiece : MonoBehaviour
{
    public enum AIState
    {
        Idle,
        Attacking
    }

    public AIState state;

    Vector3 tempScale;
    Vector3 cross;
    Vector3 pieceDirection;
    Vector2 direction;
    Vector2 newPosition;
    Rigidbody2D rgbd;
    Ninja nearestNinja;
    BoxCollider2D thisCollider;
    float dist;
    float movementSpeed;
    float stateTimer;
    float movementDecisionTimer;
    float angle;
    int damageCount;
    int tryCount;
    bool canSpawn;
    bool isDead;
    bool isWaiting;
    Ninja collidedNinja;
    SkeletonAnimation dieEffectAnimation;
    Renderer pieceRenderer;

    public float idleSpeed;
    public float attackSpeed;
    public float slowdownTime;
    public Transform healthSprite;
    Vector3 tempHealthScale;
    Vector3 tempPosition;
    Vector2 tempDirection;

    public GameObject dieEffect;
    public GameObject body;
    public GameObject healthbar;

    public Color pieceColor;

    int numberOfPieces;
    GameObject[] pieceList;
    float baseDegree;
    float degree;
    Vector3 dragPositionVector;

    void Awake()
    {
        rgbd = GetComponent<Rigidbody2D>();
        thisCollider = GetComponent<BoxCollider2D>();
        dieEffectAnimation = dieEffect.GetComponent<SkeletonAnimation>();
        pieceRenderer = dieEffectAnimation.GetComponent<Renderer>();
    }

    void OnEnable()
    {
        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
        tryCount = 0;
        calculateDistanceFromPlayer(newPosition);
        canSpawn = false;

        // Rejection sampling with a loosening rule. For the first 75 tries a spot must be at least
        // 15 units from the player; after that, 10 units also passes; past 150 tries the last
        // sample is taken. Example: on try 80 with dist 12, the first branch resamples, and a new
        // dist of 11 is accepted by the second check. dist only refreshes while the player exists
        // and is active.
        while (!canSpawn)
        {
            tryCount++;
            if (dist < 15)
            {
                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
                calculateDistanceFromPlayer(newPosition);
            }
            else
            {
                canSpawn = true;
            }

            if (tryCount > 75)
            {
                if (dist < 10)
                {
                    newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1, GameManager.Instance.max_x_position - 1);
                    newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1, GameManager.Instance.max_y_position - 1);
                    calculateDistanceFromPlayer(newPosition);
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

        resetValues();
        StartCoroutine(idleAnim());
        StartCoroutine(getNearestNinja());
    }

    void Update()
    {
        if ((gameObject.activeSelf) && (!isWaiting))
        {
            checkBoundries();
            // Decisions run on a 0.2 s tick while velocity is reapplied every frame; MovementAI
            // counts its timer down by the same 0.2 to match.
            stateTimer += Time.deltaTime;
            if (stateTimer > 0.2f)
            {
                stateTimer = 0;

                switch (state)
                {
                    case AIState.Idle:
                        MovementAI();
                        break;

                    case AIState.Attacking:
                        AttackAI();
                        break;
                }
            }
            // A dead piece is held still while its death effect plays.
            if (!isDead)
            {
                rgbd.velocity = direction * movementSpeed;
            }
            else
            {
                rgbd.velocity = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// Idle restores idleSpeed, undoing any attackSpeed set earlier. A new random heading is picked
    /// every 0.5 to 2.5 s; between picks, checkBoundries keeps direction matched to the actual
    /// velocity.
    /// </summary>
    void MovementAI()
    {
        movementSpeed = idleSpeed;
        movementDecisionTimer -= 0.2f;

        if (movementDecisionTimer <= 0)
        {
            movementDecisionTimer = Random.Range(0.5f, 2.5f);
            getRandomDirection();
        }
    }

    void AttackAI()
    {
        // If the target is dead, direction and speed keep their last values. Speed switches to
        // attackSpeed only within 3 units and is not lowered here, so the lunge lasts until the
        // state returns to Idle.
        if (!nearestNinja.isDead)
        {
            if (Vector3.Distance(transform.position, nearestNinja.transform.position) < 3f)
            {
                movementSpeed = attackSpeed;
            }

            direction = nearestNinja.transform.position - transform.position;
            direction.Normalize();
        }
    }

    void resetValues()
    {
        isDead = false;
        damageCount = 0;
        movementDecisionTimer = 0f;
        movementSpeed = idleSpeed;
        getRandomDirection();
        transform.localScale = Vector3.one;
        healthSprite.localScale = Vector3.one;
        body.SetActive(true);
        healthbar.SetActive(true);
        thisCollider.enabled = true;
        dieEffect.SetActive(false);
        isWaiting = false;
    }

    void checkBoundries()
    {
        // direction is rebuilt from the real velocity every frame, so collisions and push-backs
        // change the heading. Outside a bound, the matching component is forced back inward; only
        // one axis is corrected per frame, x before y.
        direction = rgbd.velocity;
        direction.Normalize();
        if (transform.position.x > GameManager.Instance.max_x_position)
        {
            tempDirection = direction;
            tempDirection.x = -Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position)
        {
            tempDirection = direction;
            tempDirection.x = Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position)
        {
            tempDirection = direction;
            tempDirection.y = -Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position)
        {
            tempDirection = direction;
            tempDirection.y = Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
    }

    void calculateDistanceFromPlayer(Vector2 tempPosition)
    {
        if ((PlayerController.Instance != null) && (PlayerController.Instance.gameObject.activeSelf))
        {
            dist = Vector2.Distance(PlayerController.Instance.gameObject.transform.position, tempPosition);
        }
    }

    IEnumerator getNearestNinja()
    {
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            // The player takes priority when alive and within 8 units. Otherwise the nearest ninja
            // from AIManager is used, with no name excluded, and is chased only when closer than
            // 8.
            if ((PlayerController.Instance != null) && (PlayerController.Instance.gameObject.activeSelf) && (!PlayerController.Instance.playerNinja.isDead) && (Vector2.Distance(PlayerController.Instance.transform.position, transform.position) <= 8f))
            {
                nearestNinja = PlayerController.Instance.playerNinja;
                state = AIState.Attacking;
            }
            else
            {
                nearestNinja = AIManager.Instance.requestClosestNinja(transform.position, null, false);
                if ((nearestNinja != null))
                {
                    if (nearestNinja.gameObject.activeSelf)
                    {
                        if (Vector2.Distance(nearestNinja.transform.position, transform.position) < 8f)
                        {
                            state = AIState.Attacking;
                        }
                        else
                        {
                            state = AIState.Idle;
                        }
                    }
                    else
                    {
                        state = AIState.Idle;
                    }
                }
                else
                {
                    state = AIState.Idle;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    IEnumerator idleAnim()
    {
        while (true)
        {
            if ((!isDead) && (gameObject.activeSelf))
            {
                // x grows by 0.02 while y shrinks by the same amount every 0.01 s until x reaches
                // 1.2, then reverses until x drops below 0.8. From scale 1 that is about 10 steps
                // out and 20 back, with x + y staying 2.
                tempScale = body.transform.localScale;
                while ((!isDead) && (tempScale.x < 1.2f))
                {
                    tempScale.x += 0.02f;
                    tempScale.y -= 0.02f;
                    body.transform.localScale = tempScale;
                    yield return new WaitForSeconds(0.01f);
                }
                while ((!isDead) && (tempScale.x > 0.8f))
                {
                    tempScale.x -= 0.02f;
                    tempScale.y += 0.02f;
                    body.transform.localScale = tempScale;

                    yield return new WaitForSeconds(0.01f);
                }
            }
            yield return new WaitForSeconds(0.01f);
        }

    }

    public void TakeDamage(Ninja offensiveNinja)
    {
        // Any hit shows the health bar at half width; the second hit kills, the first knocks the
        // piece back.
        damageCount += 1;
        tempHealthScale = Vector3.one;
        tempHealthScale.x = 0.5f;
        healthSprite.localScale = tempHealthScale;
        if (damageCount == 2)
        {
            die(offensiveNinja, true);
        }
        else
        {       
            StartCoroutine(pushBack(offensiveNinja.transform.position));
        }
    }

    IEnumerator pushBack(Vector3 ninjaPosition)
    {
        // The target is 4 units directly away from the ninja. Each frame covers a
        // Time.deltaTime*10 share of the gap (about 17% at 60 fps), and the loop stops once within
        // 1 unit of the target.
        tempPosition = transform.position - ninjaPosition;
        tempPosition.Normalize();
        tempPosition *= 4;
        tempPosition += transform.position;

        while (Vector3.Distance(transform.position, tempPosition) > 1)
        {
            transform.position = Vector3.Lerp(transform.position, tempPosition, Time.deltaTime * 10f);
            yield return null;
        }
    }

    public void die(Ninja offensiveNinja, bool killedByNinja)
    {
        isDead = true;
        isWaiting = false;
        // Only a kill by a ninja's attack awards score and scatters pieces; contact deaths from
        // OnCollisionEnter2D skip both and do not read offensiveNinja.
        if (killedByNinja)
        {
            offensiveNinja.gainScore(GameManager.Instance.minSwordSize, false);
            pieceDirection = transform.position - offensiveNinja.transform.position;
            divideIntoPieces(pieceDirection.normalized);
        }
        body.SetActive(false);
        healthbar.SetActive(false);
        thisCollider.enabled = false;
        StartCoroutine(dieEffectCourutine());
    }

    IEnumerator dieEffectCourutine()
    {
        dieEffect.SetActive(true);
        // Waiting one frame lets the renderer's visibility update after activation; the Spine
        // animation restarts from the setup pose only when on screen.
        yield return new WaitForEndOfFrame();
        if (pieceRenderer.isVisible)
        {
            dieEffectAnimation.Skeleton.SetToSetupPose();
            dieEffectAnimation.state.SetAnimation(0, "animation", false);
        }
        yield return new WaitForSeconds(0.6f);
        dieEffect.SetActive(false);
        // After 0.6 s the piece returns to the pool, and a new BigGreenPiece is requested at its
        // last position.
        PoolManager.Instance.Despawn(this.gameObject);
        PoolManager.Instance.Spawn("BigGreenPiece", transform.position, Quaternion.identity);
    }

    void getRandomDirection()
    {
        // The heading points at a random spot at least 7 units inside the bounds, which keeps
        // wandering pieces moving away from the edges.
        tempDirection = new Vector2(Random.Range(GameManager.Instance.min_x_position + 7, GameManager.Instance.max_x_position - 7), Random.Range(GameManager.Instance.min_y_position + 7, GameManager.Instance.max_y_position - 7));
        tempDirection.x -= transform.position.x;
        tempDirection.y -= transform.position.y;
        tempDirection.Normalize();
        direction = tempDirection;
    }


    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ninja"))
        {
            if (collision.gameObject.GetComponent<Ninja>())
            {
                collidedNinja = collision.gameObject.GetComponent<Ninja>();
                // A live ninja touching the piece is slowed for slowdownTime, and the piece dies
                // without scoring.
                if (!collidedNinja.isDead)
                {
                    collidedNinja.slowdown(slowdownTime);
                    die(collidedNinja, false);
                }
            }
        }
        else if ((collision.gameObject.CompareTag("LittleGreenPiece")) || (collision.gameObject.CompareTag("BigGreenPiece")) || (collision.gameObject.CompareTag("Tree")))
        {
            // Bumping into another piece or a tree makes an idle piece pick a fresh heading;
            // attacking pieces keep chasing.
            if (collision.gameObject.activeSelf && (state == AIState.Idle) && (!isWaiting))
            {
                getRandomDirection();
            }
        }
    }

    public void divideIntoPieces(Vector3 divideDirection)
    {

        numberOfPieces = 3;
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];

        // Integer division: 100 / 4 = 25, so the angles are 0, 25 and 50 degrees, and the sign
        // alternates with i, giving 0, -25 and +50 around the z axis.
        baseDegree = (100 / (numberOfPieces + 1));
        for (int i = 0; i < numberOfPieces; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
            degree = baseDegree * i;
            pieceList[i].transform.GetComponent<SpriteRenderer>().color = pieceColor;

            dragPositionVector = divideDirection;
            dragPositionVector = Quaternion.Euler(0f, 0f, degree * Mathf.Pow(-1, i)) * dragPositionVector;
            // Each tinted piece gets a single push along its rotated direction of 400 times a
            // random factor from 1.5 to 2.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400 * Random.Range(1.5f, 2f));

        }
    }
}
