/*
 * Base patrol behaviour for ground enemies. Each physics step it calls onGochaFound while a
 * Player-tagged object has entered its trigger; otherwise it walks at speedWalk and calls
 * onGochaUnFound. If grounded, it then probes for edges and walls that may reverse direction,
 * refreshes grounded from contacts and flips visuals. Subclasses plug in through the virtual hooks
 * and share direction, rb2d, gocha and the flags.
 */
using UnityEngine;

public class EnemyMoving : MonoBehaviour
{
    public bool findGocha;
    public bool grounded;
    public bool findWall;
    public bool findEdge;
    public bool goInSlopes;
    public bool neverForgetGocha;

    public Spine.Unity.SkeletonAnimation skeleton;
    public SpriteRenderer render;

    public float speedWalk = 20;
    public int direction = 1;
    public int zhopaFront = 1;

    public float edgeDependLength = 0.5f;
    /// <summary>
    /// Subclasses clear these to hold direction steady, while findEdge and findWall are still
    /// reported.
    /// </summary>
    protected bool changeDirOnFindWall = true;
    protected bool changeDirOnFindEdge = true;

    private float timeOfLastChangeDir;

    private float minGroundDistance = 0.2f;

    protected float width;
    protected float height;

    protected GameObject gocha;
    protected Rigidbody2D rb2d;
    protected LayerMask layerMask;
    protected Vector2 groundNormal;

    protected virtual void onGochaFound() { }
    protected virtual void onGochaUnFound() { }
    protected virtual void onFlip() { }
    protected virtual void onAwakeCall() { }


    private void Awake()
    {
        rb2d = this.gameObject.GetComponent<Rigidbody2D>();
        layerMask = Physics2D.GetLayerCollisionMask(this.gameObject.layer);
        gocha = GameObject.Find("Gocha");
        // onAwakeCall runs last, after rb2d, gocha and the collider extents have been set.
        setWidth();
        onAwakeCall();
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            findGocha = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            // With neverForgetGocha, a chase that has started continues after Gocha leaves.
            if (!neverForgetGocha)
            {
                findGocha = false;
            }
        }
    }

    private void FixedUpdate()
    {

        if (findGocha)
        {
            onGochaFound();
        }
        else
        {
            // Assigning velocity discards the fall speed, so gravity is added as a fixed downward
            // part; when grounded with goInSlopes it is taken out again.
            rb2d.velocity = Vector2.right * speedWalk * direction * Time.deltaTime + Physics2D.gravity;
            if (goInSlopes && grounded)
            {
                rb2d.velocity -= Physics2D.gravity;
            }
            onGochaUnFound();



        }


        // The probes run only on the ground, so edge and wall flags from the last grounded step
        // stay set in the air.
        if (grounded)
        {
            edgeCasts();
            wallCasts();
        }

        groundCasts();
        flip();

        }

    private void edgeCasts()
    {
        //Луч под возможным местом джампа для предотвращения падения
        Vector2 start = transform.position + transform.right * width * direction;
        // The probe starts one half-width ahead in the walk direction and ends minGroundDistance
        // plus edgeDependLength below the bottom; with half-height 0.5 that is 0.5 + 0.2 + 0.5 =
        // 1.2 units down.
        Vector2 target = start + Vector2.down * height;
        target.y -= (minGroundDistance + edgeDependLength);



        Debug.DrawLine(start,target);

        bool hasGroundBelow = Physics2D.Linecast(start,target);
        if(!hasGroundBelow)
        {
            if (changeDirOnFindEdge)
            {
                direction *= -1;
            }
            findEdge = true;
        } else
        {
            findEdge = false;
        }
    }

    private void wallCasts()
    {
        //Луч для препядствий перед стычкой
        Vector2 wallCheck = transform.position + (Vector3.right * direction);
        Debug.DrawLine(transform.position, wallCheck);

        // Луч для стычки
        RaycastHit2D wallInfo = Physics2D.Linecast(transform.position, wallCheck);
        if (wallInfo)
        {
            if (wallInfo.collider.name != "Gocha")
            {
                if (changeDirOnFindWall)
                {
                    // The 0.4 s cooldown stops the enemy turning every step while the probe still
                    // touches the same wall.
                    if (Time.time - timeOfLastChangeDir > 0.4)
                    {
                        direction *= -1;
                        timeOfLastChangeDir = Time.time;
                    }
                }
                findWall = true;
            }
        } else
        {
            findWall = false;
        }
        
    }

    private void groundCasts()
    {
        grounded = false;
        // Up to 16 contacts are read; unused slots keep a zero normal and never count. Floor means
        // a normal within about 25 degrees of straight up (y > 0.9).
        ContactPoint2D[] contacts = new ContactPoint2D[16];
        rb2d.GetContacts(contacts);

        foreach (ContactPoint2D contact in contacts)
        {
            if (contact.normal.y > 0.9)
            {
                grounded = true;
                groundNormal = contact.normal;
            }
        }
    }

    protected Vector2 getSlopeVelocity()
    {
        Vector2 slopeVelocity = Vector2.zero;

        // Returns a push into the surface the size of gravity on slopes whose normal x exceeds
        // 0.1, and zero when flat or airborne.
        if (grounded && Mathf.Abs(groundNormal.x) > 0.1)
        {
            slopeVelocity = -groundNormal * Physics2D.gravity.magnitude;
        }

        return slopeVelocity;

    }

    private void flip()
    {
        if (this.render != null)
        {
            render.flipX = direction < 0;

        }
        if(this.skeleton != null)
        {
            if(grounded)
            {
                skeleton.Skeleton.FlipX = (direction * zhopaFront < 0);
            }
        }

        onFlip();
    }

    protected void setWidth() 
    {
        Collider2D collider = this.gameObject.GetComponent<Collider2D>();

        width = collider.bounds.extents.x;
        height = collider.bounds.extents.y;
    }
}
