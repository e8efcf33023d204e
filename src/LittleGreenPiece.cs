/*
 * Runs one pooled green enemy piece: it spawns away from the player, wanders, chases a nearby
 * ninja, and on death plays an effect and is replaced by a fresh piece. OnEnable picks the spawn
 * point, resets state and starts two coroutines, one that squashes the body and one that polls
 * every 0.1 s for a target and sets state. Update turns that state into a direction every 0.2 s
 * and applies velocity every frame. Touching a ninja slows that ninja and calls die, which hides
 * the piece, runs dieEffectCourutine, and then despawns it and spawns a replacement through
 * PoolManager.
 */
using System.Collections;
using UnityEngine;

public class LittleGreenPiece : MonoBehaviour {
    public enum AIState {
        Idle,
        Attacking
    }
    /// <summary>
    /// Written only by getNearestNinja; Update reads it on each 0.2 s tick, and OnCollisionEnter2D
    /// only redirects on obstacles while it is Idle.
    /// </summary>
    public AIState state;
    public float idleSpeed;
    public float attackSpeed;
    public float slowdownTime;
    public GameObject dieEffect;
    public GameObject body;
    public GameObject healthbar;
    public Color pieceColor;

    private Vector3 tempScale;
    private Vector3 cross;
    private Vector3 pieceDirection;
    private Vector2 direction;
    private Vector2 newPosition;
    private Rigidbody2D rgbd;
    private Ninja nearestNinja;
    private BoxCollider2D thisCollider;
    private float dist;
    /// <summary>
    /// Set to idleSpeed on reset and on every Idle tick, and raised to attackSpeed once a target is
    /// within 3 units; Attacking ticks never lower it again.
    /// </summary>
    private float movementSpeed;
    private float stateTimer;
    private float movementDecisionTimer;
    private float angle;
    private int tryCount;
    private bool canSpawn;
    private bool isDead;
    private bool isWaiting;
    private Ninja collidedNinja;

    private Spine.Unity.SkeletonAnimation dieEffectAnimation;
    private Renderer pieceRenderer;
    private Vector2 tempDirection;
    private int numberOfPieces;
    private GameObject[] pieceList;
    private float baseDegree;
    private float degree;
    private Vector3 dragPositionVector;

    /// <summary>
    /// pieceRenderer comes from the die effect object, not the body, so dieEffectCourutine can test
    /// whether the effect itself is on screen.
    /// </summary>
    private void Awake() {
        rgbd = GetComponent<Rigidbody2D>();
        thisCollider = GetComponent<BoxCollider2D>();

        dieEffectAnimation = dieEffect.GetComponent<Spine.Unity.SkeletonAnimation>();
        pieceRenderer = dieEffectAnimation.GetComponent<Renderer>();
    }

   
    private void OnEnable() {
        newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1f, GameManager.Instance.max_x_position - 1f);
        newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1f, GameManager.Instance.max_y_position - 1f);

        tryCount = 0;
        // dist changes only while the player exists and is active, so with no player it keeps its
        // earlier value: 0 on a first spawn, or the last distance from a previous life.
        calculateDistanceFromPlayer(newPosition);

        canSpawn = false;

        // The distance rule loosens as tries add up. For tries 1–75 a point at least 15 units from
        // the player is needed. After that, a point closer than 15 is resampled and accepted if it
        // is at least 10 away. From try 151 the point is accepted whatever its distance, so the
        // loop always ends.
        while (!canSpawn) {
            tryCount++;
            if (dist < 15f) {
                newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1f, GameManager.Instance.max_x_position - 1f);
                newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1f, GameManager.Instance.max_y_position - 1f);
                calculateDistanceFromPlayer(newPosition);
            }
            else {
                canSpawn = true;
            }

            if (tryCount > 75) {
                if (dist < 10f) {
                    newPosition.x = Random.Range(GameManager.Instance.min_x_position + 1f, GameManager.Instance.max_x_position - 1f);
                    newPosition.y = Random.Range(GameManager.Instance.min_y_position + 1f, GameManager.Instance.max_y_position - 1f);
                    calculateDistanceFromPlayer(newPosition);
                }
                else {
                    canSpawn = true;
                }
            }

            if (tryCount > 150) {
                canSpawn = true;
            }
        }

        // Assigning the Vector2 sets z to 0.
        transform.position = newPosition;

        // Runs before the coroutines start, because idleAnim's loop condition reads isDead.
        resetValues();

        StartCoroutine(idleAnim());
        StartCoroutine(getNearestNinja());
    }

    private void Update() {
        if (gameObject.activeSelf && !isWaiting) {
            checkBoundries();

            // AI decisions run on a 0.2 s accumulator, while velocity is reapplied every frame
            // from the latest direction.
            stateTimer += Time.deltaTime;
            if (stateTimer > 0.2f) {
                stateTimer = 0f;

                switch (state) {
                    case AIState.Idle:
                        MovementAI();
                        break;
                    case AIState.Attacking:
                        AttackAI();
                        break;
                }
            }

            if (!isDead) {
                rgbd.velocity = direction * movementSpeed;
            }
            else {
                rgbd.velocity = Vector2.zero;
            }
        }
    }

    private void MovementAI() {
        movementSpeed = idleSpeed;

        // The timer drops by the tick length each call, and resetValues zeroes it, so the first
        // Idle tick picks a direction at once. For example, a roll of 1.3 reaches -0.1 after 7
        // ticks, giving about 1.4 s before the next direction.
        movementDecisionTimer -= 0.2f;
        if (movementDecisionTimer <= 0f) {
            movementDecisionTimer = Random.Range(0.5f, 2.5f);
            getRandomDirection();
        }
    }

    /// <summary>
    /// Relies on getNearestNinja setting Attacking only after it has stored a non-null, active
    /// nearestNinja. A dead target leaves direction and speed as they were.
    /// </summary>
    private void AttackAI() {
        if (!nearestNinja.isDead) {
            if (Vector3.Distance(transform.position, nearestNinja.transform.position) < 3f) {
                movementSpeed = attackSpeed;
            }

            // The subtraction is a Vector3 that is narrowed to Vector2, dropping z, then
            // normalized so speed alone sets velocity.
            direction = nearestNinja.transform.position - transform.position;
            direction.Normalize();
        }
    }

    private void resetValues() {
        isDead = false;
        movementDecisionTimer = 0f;
        movementSpeed = idleSpeed;

        transform.localScale = Vector3.one;
        body.SetActive(true);
        healthbar.SetActive(true);
        thisCollider.enabled = true;
        dieEffect.SetActive(false);
        isWaiting = false;
    }

    /// <summary>
    /// Only one axis is corrected per call because of the else-if chain. The sign is forced to
    /// point back inside. For example, (0.6, 0.8) past max x becomes (-0.6, 0.8), and renormalizing
    /// keeps it unit length.
    /// </summary>
    private void checkBoundries() {
        Vector3 thisPosition = transform.position;

        if (thisPosition.x > GameManager.Instance.max_x_position) {
            tempDirection = direction;
            tempDirection.x = -Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (thisPosition.x < GameManager.Instance.min_x_position) {
            tempDirection = direction;
            tempDirection.x = Mathf.Abs(tempDirection.x);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (thisPosition.y > GameManager.Instance.max_y_position) {
            tempDirection = direction;
            tempDirection.y = -Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position) {
            tempDirection = direction;
            tempDirection.y = Mathf.Abs(tempDirection.y);
            tempDirection.Normalize();
            direction = tempDirection;
        }
    }

    private void calculateDistanceFromPlayer(Vector2 tempPosition) {
        if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf) {
            dist = Vector2.Distance(PlayerController.Instance.gameObject.transform.position, tempPosition);
        }
    }

    /// <summary>
    /// Polls until the coroutine stops, which in Unity includes deactivating the object. A live
    /// player within 8 units takes priority. Otherwise the closest ninja from AIManager must be
    /// active and under 8 units away, or the state falls back to Idle.
    /// </summary>
    private IEnumerator getNearestNinja() {
        while (true) {
            yield return new WaitForSeconds(0.1f);

            if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerNinja.isDead && Vector2.Distance(PlayerController.Instance.transform.position, transform.position) <= 8f) {
                nearestNinja = PlayerController.Instance.playerNinja;
                state = AIState.Attacking;
            }
            else {
                nearestNinja = AIManager.Instance.requestClosestNinja(transform.position, null, false);

                if (nearestNinja != null) {
                    if (nearestNinja.gameObject.activeSelf) {
                        if (Vector2.Distance(nearestNinja.transform.position, transform.position) < 8f) {
                            state = AIState.Attacking;
                        }
                        else {
                            state = AIState.Idle;
                        }
                    }
                    else {
                        state = AIState.Idle;
                    }
                }
                else {
                    state = AIState.Idle;
                }
            }
        }
    }

    private IEnumerator idleAnim() {
        // Ends when the piece dies. The inner loops also break on isDead, which can leave the body
        // mid-squash.
        while (!isDead && gameObject.activeSelf) {
            tempScale = body.transform.localScale;

            // tempScale starts from the body's scale and is written back to it. Steps of 0.04 take
            // x from 1 to about 1.2 in 5 steps while y falls to about 0.8, then back the other way
            // to x 0.8 and y 1.2, where the next cycle picks up.
            while (body.transform.localScale.x < 1.2f) {
                if (isDead)
                    break;

                tempScale.x += 0.04f;
                tempScale.y -= 0.04f;
                body.transform.localScale = tempScale;
                yield return new WaitForSeconds(0.01f);
            }
            
            yield return new WaitForSeconds(0.01f);

            while (body.transform.localScale.x > 0.8f) {
                if (isDead)
                    break;
                
                tempScale.x -= 0.04f;
                tempScale.y += 0.04f;
                body.transform.localScale = tempScale;
                yield return new WaitForSeconds(0.01f);
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// killedByNinja is true when a ninja kills the piece: only then is offensiveNinja used, to
    /// score and split the piece. The collision path passes false, so no score and no pieces.
    /// </summary>
    public void die(Ninja offensiveNinja, bool killedByNinja) {
        isDead = true;
        isWaiting = false;

        if (killedByNinja) {
            offensiveNinja.gainScore(GameManager.Instance.minSwordSize, false);
            // Points from the killer to the piece, so the fragments fly away from the attacker.
            pieceDirection = transform.position - offensiveNinja.transform.position;
            divideIntoPieces(pieceDirection.normalized);
        }

        body.SetActive(false);
        healthbar.SetActive(false);
        thisCollider.enabled = false;

        // Body, health bar and collider are already off, so the piece can't be hit again while the
        // effect plays.
        StartCoroutine(dieEffectCourutine());
    }

    private IEnumerator dieEffectCourutine() {
        dieEffect.SetActive(true);
        // Waiting a frame after activation lets the renderer's visibility reflect the shown effect
        // before it is tested, so off-screen deaths skip the animation.
        yield return new WaitForEndOfFrame();

        if (pieceRenderer.isVisible) {
            dieEffectAnimation.Skeleton.SetToSetupPose();
            dieEffectAnimation.state.SetAnimation(0, "animation", false);
        }

        yield return new WaitForSeconds(0.6f);
        dieEffect.SetActive(false);
        // Despawning and then spawning another piece keeps the number of these enemies steady
        // after each death.
        PoolManager.Instance.Despawn(gameObject);
        PoolManager.Instance.Spawn("LittleGreenPiece", transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Aims at a random point inset 7 units from every bound, measured from the current position,
    /// so wandering tends back toward the interior.
    /// </summary>
    private void getRandomDirection() {
        tempDirection = new Vector2(Random.Range(GameManager.Instance.min_x_position + 7f, GameManager.Instance.max_x_position - 7f), Random.Range(GameManager.Instance.min_y_position + 7f, GameManager.Instance.max_y_position - 7f));
        tempDirection.x -= transform.position.x;
        tempDirection.y -= transform.position.y;
        tempDirection.Normalize();

        direction = tempDirection;
    }

    /// <summary>
    /// Only a living ninja triggers a response: it is slowed, and this piece dies without giving
    /// score. Other pieces and trees just trigger a new random heading while Idle.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.CompareTag("Ninja") && collision.gameObject.GetComponent<Ninja>()) {
            collidedNinja = collision.gameObject.GetComponent<Ninja>();

            if (!collidedNinja.isDead) {
                collidedNinja.slowdown(slowdownTime);
                
                die(collidedNinja, false);
            }
        }
        else if (collision.gameObject.CompareTag("LittleGreenPiece") || collision.gameObject.CompareTag("BigGreenPiece") || collision.gameObject.CompareTag("Tree")) {
            if (collision.gameObject.activeSelf && state == AIState.Idle && !isWaiting) {
                getRandomDirection();
            }
        }
    }

    public void divideIntoPieces(Vector3 divideDirection) {
        numberOfPieces = 2;
        pieceList = null;
        pieceList = new GameObject[numberOfPieces];
        // The division is in integers before conversion: 100 / 3 gives 33, so baseDegree is 33.
        baseDegree = 100 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; i++) {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);

            degree = baseDegree * i;
            pieceList[i].transform.GetComponent<SpriteRenderer>().color = pieceColor;

            dragPositionVector = divideDirection;
            // Pow(-1, i) alternates the rotation side. With 2 pieces, piece 0 goes straight along
            // divideDirection at 0°, and piece 1 is rotated by -33°.
            dragPositionVector = Quaternion.Euler(0f, 0f, degree * Mathf.Pow(-1f, i)) * dragPositionVector;
            // The force is a unit vector times 400 times a roll of 1.5–2, so its magnitude falls
            // between 600 and 800.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400f * Random.Range(1.5f, 2f));
        }
    }
}
