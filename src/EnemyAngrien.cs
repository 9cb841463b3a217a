/*
 * An EnemyMoving variant that chases Gocha sideways once found, setting run, go or shot
 * animations. Depending on its flags it can jump at walls, drop off edges and repeat an effect
 * sound. When Gocha is lost, it turns wall and edge turning back on if it had switched them off.
 */
using UnityEngine;

public class EnemyAngrien : EnemyMoving
{
    public float speedAngry = 2;
    public bool canJump;
    public float jumpForce;
    public bool ignoreChangeDirOnAngry;
    public bool hasSound;
    public string soundName;
    public bool isStupid;
    public bool canFall;
    public bool canFight;

    public float stupidPeriod;
    private float stupidTime;

    Vector2 toGochaPosition;


    protected override void onGochaFound()
    {
        // This check runs only while chasing, so an enemy that falls while wandering is not
        // removed here.
        if (transform.position.y < -5.6f) { Destroy(this.gameObject); }

        if (isStupid)
        {
            // stupidTime starts at 0, so the first call always aims; with stupidPeriod 1.5 the aim
            // then refreshes at most every 1.5 seconds and can overshoot Gocha.
            if (Time.time > stupidTime)
            {
                toGochaPosition = (gocha.transform.position - transform.position).normalized;
                stupidTime = Time.time + stupidPeriod;
            }
        }
        else
        {
            toGochaPosition = (gocha.transform.position - transform.position).normalized;
        }

        // Zeroing y keeps the chase horizontal; Mathf.Sign returns 1 for 0, so a target straight
        // above counts as to the right.
        toGochaPosition.y = 0;
        direction = (int)Mathf.Sign(toGochaPosition.x);

        

        if (!findEdge)
        {
            if (grounded)
            {
                rb2d.velocity = toGochaPosition * speedAngry * Time.fixedDeltaTime + Physics2D.gravity;
            }
            
            if(canFight)
            {
                if(Vector2.Distance(gocha.transform.position,transform.position) < 2)
                {
                    skeleton.AnimationName = "shot";
                } else
                {
                    skeleton.AnimationName = "go";
                }
            } else 
            {
                skeleton.AnimationName = "run";
            }
        }
        else
        if (grounded)
        {
            // At an edge, only enemies with canFall keep moving and drop off; the others stand
            // still.
            if (canFall)
            {
                rb2d.velocity = toGochaPosition * speedAngry * Time.fixedDeltaTime + Physics2D.gravity;
            }
            else
            {
                rb2d.velocity = Vector2.zero;
                if (!canJump)
                {
                    skeleton.AnimationName = "go";
                }
            }
        }

        if (goInSlopes && grounded)
        {
            rb2d.velocity += -Physics2D.gravity;
        }
        if (ignoreChangeDirOnAngry)
        {

            changeDirOnFindWall = false;
            changeDirOnFindEdge = false;
        }

        // The jump is set after the chase velocity, so it replaces that velocity for this step.
        if (findWall && grounded && canJump)
        {
            rb2d.velocity = Vector2.up * jumpForce;
        }
        if (hasSound && !SoundManager.instance.efxSource.isPlaying)
        {
            SoundManager.instance.playEfx(soundName);
        }
    }

    protected override void onGochaUnFound()
    {
        skeleton.AnimationName = "go";
        if (ignoreChangeDirOnAngry)
        {
            changeDirOnFindWall = true;
            changeDirOnFindEdge = true;
        }
    }
}
