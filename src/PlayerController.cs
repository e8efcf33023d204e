/*
 * Moves the local player's ninja each frame while it is alive. It reads joystick axes through
 * CnInputManager, sets them as velocity on this object's Rigidbody2D, turns the ninja body toward
 * the last non-zero direction and mirrors the blink cooldown in two fill images. OnEnable resets
 * movement, facing, the blink images and the camera sizes. Awake registers the first instance as
 * Instance and writes fixed texts into the landscape canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance;
    public Camera gameCamera;

    public Ninja playerNinja;

    [SerializeField]
    public float minZoomValueLandscape;
    [SerializeField]
    public float initialZoomFactorLandscape;
    [SerializeField]
    public float minZoomValuePortrait;
    [SerializeField]
    public float initialZoomFactorPortrait;
    public float cameraSizeLandscape;
    public float cameraSizePortrait;

    public float maxDirectionMagnitude;
    public float directionMagnitude;
    public float currentSpeed;

    private float angle;
    private float horizontalMovement;
    private float verticalMovement;

    public bool isStartingFromRevive;

    public Vector3 mouseToWorldPosition;

    public Vector2 velocity;
    public Vector2 direction;
    public Vector2 lastDirection;

    private Vector3 cross;
    //blink
    public Image blinkCooldownImage;
    public Image blinkCooldownImage2;
    public Image blinkIcon;
    public Image blinkIcon2;
    public Image joystickIndicatorPortrait;
    public Image joystickIndicatorLandscape;

    public Button shootButton;
    public Color lowAlphaWhite;

    private Rigidbody2D rb2D;
    
    public bool Music = true;
    

    private void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
        
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Only this component is removed from a duplicate, not its GameObject, and the text
            // setup below still runs for it.
            Destroy(this);
        }

        // GameObject.Find returns null when no active object has this name, so the lookups below
        // then throw.
        GameObject uiCanvasLandscape = GameObject.Find("UICanvasLandscape");
        uiCanvasLandscape.transform.Find("FirstMenu/MiddlePart/InputField/Placeholder")
            .gameObject.GetComponent<Text>().text = "输入一个昵称...";
        uiCanvasLandscape.transform.Find("TutorialScreen/background/Title")
            .gameObject.GetComponent<Text>().text = "怎么玩?";
        uiCanvasLandscape.transform.Find("TutorialScreen/background/description")
            .gameObject.GetComponent<Text>().text = "挥动你的剑击杀别人！";
    }

    private void OnEnable()
    {
        //reset everything back to 0 when open the game
        horizontalMovement = 0;
        verticalMovement = 0;
        // Down is the facing used until the first stick input arrives.
        lastDirection = Vector2.down;
        
        cross = new Vector3();
       
        velocity = new Vector2();
        
        angle = 0;//reset back to 0

        //reset blink UIs back to initial value when open the game
        blinkCooldownImage.fillAmount = 1.0f;
        blinkCooldownImage2.fillAmount = 1.0f;
        
        //enable shoot button
        shootButton.enabled = true;

        //reset camera size
        cameraSizeLandscape = initialZoomFactorLandscape;
        cameraSizePortrait = initialZoomFactorPortrait;
    }

    void Update()
    {
        //allow movement when ninja is not dead
        if(!playerNinja.isDead)
        {
            // This grows only on frames when the player's ninja is not dead.
            GameManager.Instance.playerDieTime += Time.deltaTime;

            //movements
            MovementInput();

            // The sign of the cross product's z tells whether lastDirection lies clockwise of the
            // right vector, which turns Angle's 0 to 180 result into 0 to 360 before 90 is added.
            // For down (0,-1), Angle is 90 and z is -1, giving 270 and then 360; for right, it
            // gives 0 and then 90.
            cross = Vector3.Cross(new Vector2(1, 0), lastDirection);
            angle = Vector2.Angle(new Vector2(1, 0), lastDirection);
            if (cross.z < 0)
            {
                angle = 360 - angle;
            }
            angle += 90;

            if (playerNinja.body.rotation.z != angle)
            {
                playerNinja.body.rotation = Quaternion.Euler(0, 0, angle);
            }

            rb2D.velocity = velocity;

            // The fill is cooldown over the full timer, so a fresh cooldown shows a full image and
            // a cooldown of 0 shows an empty one.
            blinkCooldownImage.fillAmount = playerNinja.blinkCooldown / playerNinja.initialBlinkTimer;
            blinkCooldownImage2.fillAmount = playerNinja.blinkCooldown / playerNinja.initialBlinkTimer;
        }
    }

    private void MovementInput()
    {
        if (!playerNinja.isSwingingSword && !playerNinja.isBlinking)
        {
            horizontalMovement = CnControls.CnInputManager.GetAxisRaw("Horizontal");
            verticalMovement = CnControls.CnInputManager.GetAxisRaw("Vertical");
            direction = new Vector2(horizontalMovement, verticalMovement);
            // Normalizing keeps diagonal input at unit length, so (1,1) becomes about (0.71,0.71)
            // and matches the speed of straight moves.
            direction.Normalize();
            
            //keep lastDirection for shooting animation when player is not moving
            if(direction!=Vector2.zero)
            {
                lastDirection = direction;
            }
        }
        else
        {
            // Swinging or blinking sets the velocity to zero, while lastDirection still keeps the
            // facing.
            direction = Vector2.zero;
        }
        velocity = direction*playerNinja.movementSpeed;
    }

    public void getPreviousLevel(int score)
    {
        // Sets the ninja's score directly and has the ninja rebuild its sword from it.
        playerNinja.score = score;
        playerNinja.updateSword();
    }

}
