/*
 * An enemy that runs sideways at Gocha while it is found, and otherwise walks back to stayPoint.
 * Within 0.9 units of stayPoint it idles or drifts. Wall and edge turning are switched off in
 * Awake, so direction is set only by these targets.
 */
using UnityEngine;

public class EnemyStayAngry : EnemyMoving
{
    public Transform stayPoint;
    public float goSpeed;
    public float runSpeed;
    public bool dontStay;
    public float aroundStayPointSpeed;

    protected override void onAwakeCall()
    {
        changeDirOnFindWall = false;
        changeDirOnFindEdge = false;
    }

    protected override void onGochaFound()
    {
        Vector2 toGochaPosition = (gocha.transform.position - transform.position).normalized;
        toGochaPosition.y = 0;

        direction = (int)Mathf.Sign(toGochaPosition.x);

        rb2d.velocity = toGochaPosition * runSpeed * Time.fixedDeltaTime + Physics2D.gravity;
        if (goInSlopes && grounded)
        {
            rb2d.velocity += -Physics2D.gravity;
        }

        skeleton.AnimationName = "run";
    }

    protected override void onGochaUnFound()
    {
        if (Vector2.Distance(transform.position, stayPoint.position) < 0.9)
        {
            if (!dontStay)
            {
                skeleton.AnimationName = "stay";
            }

            rb2d.velocity = Vector2.zero;
            if(aroundStayPointSpeed > 0)
            {
                // The drift uses the current direction; once it carries the enemy 0.9 units away,
                // the branch below walks it back.
                rb2d.velocity = Vector2.right * direction * aroundStayPointSpeed;
            }
        }
        else
        {
            Vector2 toStayPointPosition = (transform.position - stayPoint.position).normalized;
            direction = (int)(-Mathf.Sign(toStayPointPosition.x));
            // Speed scales with the x part of the unit offset, so it slows when the offset is
            // mostly vertical; the left sign turns an offset to the right into motion to the left.
            rb2d.velocity = Vector2.left * toStayPointPosition.x * goSpeed * Time.fixedDeltaTime + Physics2D.gravity;
            if (goInSlopes && grounded)
            {
                rb2d.velocity += -Physics2D.gravity;
            }

            skeleton.AnimationName = "go";
        }

        

    }
}
