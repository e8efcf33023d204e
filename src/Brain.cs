/*
 * Drives a computer-controlled ninja. Each frame Update turns the body to match the current
 * heading, applies velocity and keeps the ninja inside the arena bounds. Every 0.2 seconds it also
 * runs one decision routine, picked by state. The routines (MovementAI, TargetAI, DefendAI,
 * HitTree) only set newDirection and may start a coroutine. Update then eases direction toward
 * newDirection and derives the next velocity from it. The turner coroutines raise isRotating for a
 * random aim time, which freezes decisions so the heading settles, then swing only if the target
 * is still close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class Brain : MonoBehaviour
{

    public enum AIDifficulty { Dumb, Easy, Normal, Hard, Hunter };
    public enum AIState { Idle, Farming, Targetting, Defending };

    /// <summary>
    /// Body rotation in degrees, derived from direction in Update and kept in (0, 360]: facing
    /// right gives 90, facing up gives 180.
    /// </summary>
    public float angle;

    private Vector2 right, left, up, down;

    /// <summary>
    /// Seconds between random heading changes. MovementAI adds 0.2 to movementDecisionTimer per
    /// call, which matches the 0.2-second decision tick.
    /// </summary>
    public float movementDecisionRate;
    private float movementDecisionTimer;
    /// <summary>
    /// Holds the last roll of Random.Range(0, 10), an integer from 0 to 9. So "&lt;= 2" is a 30%
    /// chance and "&lt;= 4" is a 50% chance.
    /// </summary>
    private float randomRun;
    /// <summary>
    /// Adds up frame time toward the next 0.2-second decision. checkBoundries sets it to 1 so a
    /// decision fires on the first frame back inside.
    /// </summary>
    private float stateTimer;

    private float horizontalMovement;
    private float verticalMovement;

    public bool turningBack;
    public bool isOnEdge;
    /// <summary>
    /// Raised by the turner coroutines for their aim time. While it is true, Update makes no
    /// decisions.
    /// </summary>
    public bool isRotating;

    /// <summary>
    /// Current heading. Each frame it is eased toward newDirection, which the AI routines set, and
    /// lastDirection keeps its last nonzero value.
    /// </summary>
    public Vector2 direction;
    public Vector2 newDirection;
    public Vector2 lastDirection;
    private Vector2 lineDirection;
    public Vector2 velocity;

    private Rigidbody2D rb2D;

    private Vector3 cross;

    private Ninja ownerNinja;

    public AIDifficulty difficulty;
    public AIState state;
    // Use this for initialization
    private void Awake()
    {
        right = new Vector2(1, 0); left = new Vector2(-1, 0); up = new Vector2(0, 1); down = new Vector2(0, -1);
        ownerNinja = GetComponent<Ninja>();
        rb2D = GetComponent<Rigidbody2D>();
        velocity = Vector2.zero;
        direction = Vector2.zero;
        lastDirection = Vector2.up;
    }
    void Start()
    {
        MovementAI();
    }
    /// <summary>
    /// Awake has already run, so ownerNinja is set. Setting movementDecisionTimer to the rate makes
    /// MovementAI's +0.2 exceed it, so a fresh random heading is picked at once.
    /// </summary>
    void OnEnable()
    {
        isOnEdge = false;
        turningBack = false;
        isRotating = false;
        state = AIState.Idle;
        turningBack = false;
        lastDirection = Vector2.up;
        cross = Vector3.zero;
        velocity = Vector2.zero;
        angle = 0;
        movementDecisionTimer = movementDecisionRate;
        MovementAI();
    }
    // Update is called once per frame
    void Update()
    {
        if (!ownerNinja.isDead)
        {
            // Vector2.Angle only returns 0 to 180, so the sign of the cross product's z shows
            // whether direction points below the x axis, and the angle is mirrored in that case
            // before the +90 shift. Example: up (0,1) gives 90 with z = 1, so 180; down gives 90
            // with z = -1, so 270, then 360.
            cross = Vector3.Cross(right, direction);

            angle = Vector2.Angle(right, direction);
            if (cross.z < 0)
            {
                angle = 360 - angle;
            }
            angle += 90;
            if (angle > 360)
            {
                angle -= 360;
            }
            if (ownerNinja.body.rotation.z != angle && !ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
                ownerNinja.body.rotation = Quaternion.Euler(0, 0, angle);
            }
            if (!ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
                // Applies the velocity computed at the end of the previous frame, so movement
                // trails direction by one frame.
                rb2D.velocity = velocity;
            }
            // Runs before the decision step, so a ninja outside the bounds has isOnEdge set and
            // skips decisions this frame.
            checkBoundries();
            if (!isOnEdge && !turningBack && !isRotating)
            {
                stateTimer += Time.deltaTime;
                if (stateTimer > 0.2f)
                {
                    stateTimer = 0;
                    switch (state)
                    {
                        case AIState.Idle:
                            MovementAI();
                            break;
                        case AIState.Farming:
                            HitTree(ownerNinja.nearestTree.position - transform.position);
                            break;
                        case AIState.Targetting:
                            TargetAI(ownerNinja.nearestNinja.transform.position - transform.position);
                            break;
                        case AIState.Defending:
                            DefendAI(ownerNinja.nearestGreenPiece.position - transform.position);
                            break;

                        default:
                            break;
                    }
                    // An idle ninja with no heading gets its timer set to the rate. The extra
                    // MovementAI call then adds 0.2, passes the rate and picks a random heading
                    // instead of standing still.
                    if (state == AIState.Idle && direction == Vector2.zero)
                    {
                        movementDecisionTimer = movementDecisionRate;
                        MovementAI();
                    }
                }
            }
            // A lerp factor of deltaTime*5 (about 0.083 at 60 frames per second) turns the heading
            // gradually. lastDirection takes the value before normalizing, and normalizing keeps
            // the speed constant while the angle changes.
            direction = Vector2.Lerp(direction, newDirection, Time.deltaTime * 5);
            if (direction != Vector2.zero)
                lastDirection = direction;
            direction.Normalize();

            // The ninja stands still while swinging or blinking.
            if (!ownerNinja.isSwingingSword && !ownerNinja.isBlinking)
            {
                velocity = direction * ownerNinja.movementSpeed;
            }
            else
            {
                velocity = Vector2.zero;
            }
        }
    }
    /// <summary>
    /// Acts only when the nearest ninja is within 12 units and this ninja can swing. With a sword
    /// no bigger than the target's, it charges on a 50% roll if the target isn't swinging;
    /// otherwise it flees and blinks. With a bigger sword it always charges a live target. A dead
    /// target makes either branch flee on a 30% roll. Charges pass isAttacking true to
    /// attackTurner; flights pass false and only pause decisions.
    /// </summary>
    public void TargetAI(Vector2 targetdirection)
    {
        if (ownerNinja.nearestNinja != null && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 12 && ownerNinja.canSwingSword)
        {
            if (ownerNinja.swordSize <= ownerNinja.nearestNinja.swordSize)
            {
                randomRun = UnityEngine.Random.Range(0, 10);
                if (randomRun <= 4 && !ownerNinja.nearestNinja.isSwingingSword)
                {
                    if (!ownerNinja.nearestNinja.isDead)
                    {
                        newDirection = targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(UnityEngine.Random.Range(0.3f, 0.8f), true));
                    }
                    else
                    {
                        randomRun = UnityEngine.Random.Range(0, 10);
                        if (randomRun <= 2)
                        {
                            newDirection = -targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(UnityEngine.Random.Range(0.3f, 1.0f), false));
                            if (ownerNinja.canBlink)
                            {
                                ownerNinja.blink();
                            }
                        }
                        else
                        {
                            newDirection = targetdirection;
                            newDirection.Normalize();
                            StartCoroutine(attackTurner(UnityEngine.Random.Range(0.3f, 0.8f), true));
                        }
                    }
                }
                else
                {
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(attackTurner(UnityEngine.Random.Range(0.3f, 0.9f), false));
                    if (ownerNinja.canBlink)
                    {
                        ownerNinja.blink();
                    }
                }
            }
            else if (ownerNinja.swordSize > ownerNinja.nearestNinja.swordSize)
            {
                if (!ownerNinja.nearestNinja.isDead)
                {
                    newDirection = targetdirection;
                    newDirection.Normalize();
                    // A bigger sword aims longer, 0.6 to 1.2 seconds, before the swing check.
                    StartCoroutine(attackTurner(UnityEngine.Random.Range(0.6f, 1.2f), true));
                }
                else
                {
                    randomRun = UnityEngine.Random.Range(0, 10);
                    if (randomRun <= 2)
                    {
                        newDirection = -targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(UnityEngine.Random.Range(0.3f, 0.9f), false));
                        if (ownerNinja.canBlink)
                        {
                            ownerNinja.blink();
                        }
                    }
                    else
                    {
                        newDirection = targetdirection;
                        newDirection.Normalize();
                        StartCoroutine(attackTurner(UnityEngine.Random.Range(0.6f, 1.2f), true));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Guards the nearest green piece within 10 units. Inside 3 units it always faces the piece and
    /// attacks. Farther out it attacks on an 80% roll (0 to 7 of 0 to 9) and turns away and blinks
    /// on the rest.
    /// </summary>
    public void DefendAI(Vector2 targetdirection)
    {
        if (ownerNinja.nearestGreenPiece != null && Vector2.Distance(ownerNinja.nearestGreenPiece.position, transform.position) < 10 && ownerNinja.canSwingSword)
        {
            if (Vector2.Distance(ownerNinja.nearestGreenPiece.position, transform.position) < 3)
            {
                newDirection = targetdirection;
                newDirection.Normalize();
                StartCoroutine(defendTurner(UnityEngine.Random.Range(0.1f, 0.15f), true));
            }
            else
            {
                randomRun = UnityEngine.Random.Range(0, 10);
                if (randomRun <= 7)
                {
                    newDirection = targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(defendTurner(UnityEngine.Random.Range(0.1f, 0.15f), true));
                }
                else
                {
                    newDirection = -targetdirection;
                    newDirection.Normalize();
                    StartCoroutine(defendTurner(UnityEngine.Random.Range(0.1f, 0.2f), false));
                    if (ownerNinja.canBlink)
                    {
                        ownerNinja.blink();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Blocks decisions for aimTime, then swings only if the piece is within 5.5 units. A piece 3
    /// to 10 units away at the start may still be out of reach then, giving no swing.
    /// </summary>
    IEnumerator defendTurner(float aimTime, bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (isAttacking && !ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestGreenPiece.position, transform.position) < 5.5f && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }
    }
    /// <summary>
    /// Acts only inside 4 units of the tree. Between 4 and 10 units it leaves the heading
    /// unchanged.
    /// </summary>
    public void HitTree(Vector2 targetdirection)
    {
        if (ownerNinja.nearestTree != null && Vector2.Distance(ownerNinja.nearestTree.position, transform.position) < 10 && ownerNinja.canSwingSword)
        {
            if (Vector2.Distance(ownerNinja.nearestTree.position, transform.position) < 4)
            {
                newDirection = targetdirection;
                newDirection.Normalize();
                StartCoroutine(hitTreeTurner(UnityEngine.Random.Range(0.1f, 0.15f)));
            }
        }
    }
    IEnumerator hitTreeTurner(float aimTime)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        // Rechecks the distance after the delay, since the ninja keeps moving along its heading in
        // the meantime.
        if (!ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestTree.position, transform.position) < 4 && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }

    }
    /// <summary>
    /// Called on each Idle tick, so the 0.2 increment roughly counts seconds. A ninja within 10
    /// units overrides the random heading with one pointing straight away from it. On a 30% roll it
    /// also starts a non-attacking turner for 1 to 1.5 seconds that holds that heading.
    /// </summary>
    public void MovementAI()
    {
        movementDecisionTimer += 0.2f;
        if (movementDecisionTimer > movementDecisionRate)
        {
            getNewPosition(false);
        }
        if (ownerNinja.nearestNinja != null)
        {
            if (Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 10)
            {
                newDirection = -(ownerNinja.nearestNinja.transform.position - ownerNinja.transform.position);
                newDirection.Normalize();
                randomRun = UnityEngine.Random.Range(0, 10);
                if (randomRun <= 2)
                {
                    StartCoroutine(attackTurner(UnityEngine.Random.Range(1.0f, 1.5f), false));
                }
            }
        }
    }
    /// <summary>
    /// Is the Random Direction Decided
    /// </summary>
    /// <param name="turnBack">Is This Random Direction is A Decision to Turn Back ( Collision With Other Objects)</param>
    public void getNewPosition(bool turnBack)
    {
        // Each component is uniform in -1 to 1 before normalizing, so diagonal headings come up
        // more often than axis-aligned ones. With turnBack set, the current heading is reversed
        // instead.
        if (!turnBack)
        {
            horizontalMovement = UnityEngine.Random.Range(-1.0f, 1.0f);
            verticalMovement = UnityEngine.Random.Range(-1.0f, 1.0f);
            newDirection = new Vector2(horizontalMovement, verticalMovement);
        }
        else
        {
            newDirection = -direction;
        }
        newDirection.Normalize();
        // Resetting the timer starts a full movementDecisionRate interval before the next random
        // pick.
        movementDecisionTimer = 0;

    }
    /// <summary>
    /// Run to Green Pieces
    /// </summary>
    public void RunToPieces(Vector2 pieceDirection)
    {
        // Sets direction rather than newDirection, so the heading changes at once. Update then
        // eases it back toward newDirection in later frames unless newDirection changes too.
        movementDecisionTimer = 0;
        direction = pieceDirection;
        direction.Normalize();
    }
    /// <summary>
    /// direction is assigned directly, not eased, so the turn inward is instant. Setting stateTimer
    /// to 1 makes a decision due on the first frame back inside.
    /// </summary>
    void checkBoundries()
    {
        // X is checked before Y, so at a corner only the x axis is corrected this frame. direction
        // and the target heading are overwritten every frame the ninja is outside, so it keeps
        // heading inward once back inside.
        if (transform.position.x > GameManager.Instance.max_x_position)
        {
            direction = newDirection = left;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.x < GameManager.Instance.min_x_position)
        {
            direction = newDirection = right;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.y > GameManager.Instance.max_y_position)
        {
            direction = newDirection = down;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else if (transform.position.y < GameManager.Instance.min_y_position)
        {
            direction = newDirection = up;
            stateTimer = 1f;
            isOnEdge = true;
        }
        else
        {
            isOnEdge = false;
        }
    }
    /// <summary>
    /// Serves both charges and retreats. With isAttacking false it only holds isRotating for
    /// aimTime. A swing needs the nearest ninja within 5.5 units after the delay.
    /// </summary>
    IEnumerator attackTurner(float aimTime, bool isAttacking)
    {
        isRotating = true;
        yield return new WaitForSeconds(aimTime);
        isRotating = false;
        if (isAttacking && !ownerNinja.isDead && Vector2.Distance(ownerNinja.nearestNinja.transform.position, transform.position) < 5.5f && ownerNinja.canSwingSword)
        {
            ownerNinja.swingSword();
        }
    }
    /// <summary>
    /// Bumping into another ninja triggers a swing after 0.15 to 0.3 seconds when the sword is
    /// ready. Otherwise the ninja backs away from the nearest ninja and pauses decisions for the
    /// same range.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ninja"))
        {
            if (ownerNinja.canSwingSword)
            {
                StartCoroutine(swingSword(UnityEngine.Random.Range(0.15f, 0.3f)));
            }
            else if (ownerNinja.nearestNinja != null)
            {
                newDirection = -(ownerNinja.nearestNinja.transform.position - ownerNinja.transform.position);
                newDirection.Normalize();
                StartCoroutine(attackTurner(UnityEngine.Random.Range(0.15f, 0.3f), false));
            }
        }
    }
    /// <summary>
    /// Unlike the turners, this swings after the delay without checking isDead or canSwingSword
    /// again.
    /// </summary>
    IEnumerator swingSword(float time)
    {
        yield return new WaitForSeconds(time);
        ownerNinja.swingSword();
    }
}
