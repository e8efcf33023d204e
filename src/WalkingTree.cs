/*
 * Moves a wandering creature in 2D. Each frame it faces its heading, applies velocity to its
 * Rigidbody2D and eases the heading toward a target direction. A new target is chosen every 2 to 4
 * seconds, or at once within 3 units of the GameManager bounds, by aiming at a random point 7
 * units inside those bounds. TakeDamage scatters pooled pieces in a fan and makes the creature run
 * along the hit direction for speedChangeCooldown seconds. It also tints the head red for
 * damageColorCooldown seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class WalkingTree : MonoBehaviour {

    public SkeletonAnimation headAnimation;

    public float idleMovementSpeed;
    public float runMovementSpeed;

    public float speedChangeCooldown;
    public float damageColorCooldown;

    Rigidbody2D rgbd;

    Vector2 direction;
    Vector2 newDirection;
    Vector2 velocity;

    float movementSpeed;
    float movementDecisionTimer;
    float movementSpeedTimer;


    float angle;
    Vector3 cross;

    Vector2 tempDirection;

    int numberOfPieces;
    GameObject[] pieceList;
    float baseDegree;
    float degree;

    Vector3 dragPositionVector;
    Coroutine damageColorRoutine;

    private void Awake()
    {
        rgbd = GetComponent<Rigidbody2D>();
        direction = Vector2.zero;
    }

    private void OnEnable()
    {
        // Speed and tint are reset on every enable, so a run or red flash cut short by a disable
        // does not carry over.
        movementSpeed = idleMovementSpeed;

        headAnimation.Skeleton.SetColor(Color.white);
    }

    // Update is called once per frame
    void Update () {

        // Angle alone gives only 0 to 180, so the sign of the cross product's z moves clockwise
        // headings into 180 to 360. Adding 90 then turns the sprite to face the heading: (0,1)
        // gives 90 and then 180, while (0,-1) gives 270 and then 360.
        cross = Vector3.Cross(new Vector2(1, 0), direction);
        angle = Vector2.Angle(new Vector2(1, 0), direction);

        if (cross.z < 0)
        {
            angle = 360 - angle;
        }

        angle = angle + 90;

        if (angle > 360)
        {
            angle = angle - 360;
        }

        if (transform.rotation.z != angle)
        {
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }

        // The velocity applied here was computed at the end of the previous frame.
        rgbd.velocity = velocity;

        movementDecisionTimer -= Time.deltaTime;

        if (movementDecisionTimer <= 0)
        {
            movementDecisionTimer = Random.Range(2f, 4f);

            getRandomDirection();

        }

        movementSpeedTimer -= Time.deltaTime;

        if (movementSpeedTimer <= 0)
        {
            movementSpeed = idleMovementSpeed;
        }

        checkBoundries();

        // At 60 fps, deltaTime*5 is about 0.083, so the heading moves about 8% of the way per
        // frame. Normalizing afterwards keeps the speed exact.
        direction = Vector2.Lerp(direction, newDirection, Time.deltaTime * 5.0f);

        direction.Normalize();

        velocity = direction * movementSpeed;

    }

    void getRandomDirection()
    {
        // Aiming 7 units inside the bounds keeps the new heading pointed away from the 3-unit edge
        // zone that checkBoundries watches.
        tempDirection = new Vector2(Random.Range(GameManager.Instance.min_x_position+ 7, GameManager.Instance.max_x_position - 7), Random.Range(GameManager.Instance.min_y_position + 7, GameManager.Instance.max_y_position - 7));

        tempDirection.x -= transform.position.x;
        tempDirection.y -= transform.position.y;

        tempDirection.Normalize();

        newDirection = tempDirection;
    }

    void checkBoundries()
    {
        if(transform.position.x > GameManager.Instance.max_x_position - 3 || transform.position.x < GameManager.Instance.min_x_position + 3 || transform.position.y > GameManager.Instance.max_y_position - 3 || transform.position.y < GameManager.Instance.min_y_position + 3)
        {
            movementDecisionTimer = Random.Range(2f, 4f);

            getRandomDirection();
        }
    }

    public void TakeDamage(Vector3 divideDirection)
    {
        // Stopping the previous tint routine keeps its white reset from cutting the new red flash
        // short.
        if (damageColorRoutine != null)
            StopCoroutine(damageColorRoutine);

        // The int overload gives 4 to 10 pieces. baseDegree uses integer division, so 4 pieces
        // give 80/5 = 16 and 10 pieces give 80/11 = 7.
        numberOfPieces = Random.Range(4, 11);

        pieceList = null;
        pieceList = new GameObject[numberOfPieces];

        baseDegree = 80 / (numberOfPieces + 1);

        for (int i = 0; i < numberOfPieces; i++)
        {
            pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);

            degree = baseDegree * i;

            pieceList[i].transform.GetComponent<SpriteRenderer>().color = GameManager.Instance.getRandomColor();

            dragPositionVector = divideDirection;

            // The alternating sign fans the pieces to both sides: with a base of 16, the offsets
            // run 0, -16, +32, -48.
            dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1, i)) * dragPositionVector;

            // The force is 720 to 900 times the length of divideDirection.
            pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 600 * Random.Range(1.2f,1.5f));
        }

        newDirection = divideDirection;
        movementSpeed = runMovementSpeed;
        movementSpeedTimer = speedChangeCooldown;
        // Setting the decision timer too holds the flee heading until the run ends, unless a
        // boundary check turns it first.
        movementDecisionTimer = speedChangeCooldown;

        damageColorRoutine = StartCoroutine(setDamageColor());

    }

    IEnumerator setDamageColor()
    {
        headAnimation.Skeleton.SetColor(Color.red);

        yield return new WaitForSeconds(damageColorCooldown);

        headAnimation.Skeleton.SetColor(Color.white);
    }

}
