/*
 * Pooled pickup that a living ninja collects on touch, raising that ninja's score and sword. After
 * more than 10 seconds it goes back to the PoolManager once no camera shows it. While it is
 * outside the play border, its velocity is cleared every frame.
 */
using UnityEngine;

public class Piece : MonoBehaviour
{
    float timer;

    SpriteRenderer sprt;
    
    Ninja collidedNinja;

    Vector3 spawnPosition;
    Vector3 tempPosition;
    
    //store Rigidbody2D component
    Rigidbody2D rgbd;
    
    private void Awake()
    {
        sprt = GetComponent<SpriteRenderer>();
        rgbd = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // The timer keeps counting while the piece is visible, so a piece older than 10 seconds
        // despawns on the first frame it is off screen.
        timer += Time.deltaTime;
        if(timer > 10 && !sprt.isVisible)
        {
            timer = 0;
            PoolManager.Instance.Despawn(gameObject);
        }

        //check hitting border, stop moving
        if(isHitBorder())
        {
            rgbd.velocity = Vector2.zero;
        }
    }

    private bool isHitBorder()
    {
        tempPosition = this.transform.position;
        // The border is x outside -46 to 46 or y outside -46.4 to 45.9; a piece past it only stops
        // and is not pushed back.
        if(tempPosition.x < -46f)
        {
            return true;
        }
        if(tempPosition.x > 46f)
        {
            return true;
        }
        if(tempPosition.y < -46.4f)
        {
            return true;
        }
        if (tempPosition.y > 45.9f)
        {
            return true;
        }
        return false;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ninja"))
        {
            // The tagged collider sits on a child, so the Ninja component is read from its parent;
            // a dead ninja collects nothing.
            collidedNinja = other.transform.parent.GetComponent<Ninja>();
            if (!collidedNinja.isDead)
            {
                timer = 0;
                // The gain is minSwordSize divided by 40, so a minSwordSize of 80 adds 2.
                collidedNinja.gainScore(GameManager.Instance.minSwordSize/40f,false);
                collidedNinja.updateSword();
                collidedNinja = null;
                PoolManager.Instance.Despawn(this.gameObject);
            }
        }
    }
}
