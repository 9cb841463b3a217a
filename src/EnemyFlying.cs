/*
 * Moves a flying enemy back and forth around its spawn x. It turns when it gets more than
 * flyRadius from the start or hits anything other than Gocha, and mirrors the sprite to match its
 * direction.
 */
using UnityEngine;

public class EnemyFlying : MonoBehaviour
{
    public float flyRadius = 2;
    public float flySpeed;
    protected int direction = 1;

    protected Vector2 startPosition;
    protected Rigidbody2D rb2d;
    protected SpriteRenderer Renderer;

    private void Awake()
    {
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        Renderer = gameObject.GetComponent<SpriteRenderer>();
        startPosition = transform.position;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.name != "Gocha")
        {
            direction *= -1;
        }
    }

    private void FixedUpdate()
    {
        

        flip();

        if (direction == 1)
        {
            if (transform.position.x - startPosition.x > flyRadius)
            {
                direction = -1;
            }
        }
        else
        if (direction == -1)
        {
            if (startPosition.x - transform.position.x > flyRadius)
            {
                direction = 1;
            }
        }


        // The velocity is scaled by the physics step, so with flySpeed 100 and a 0.02 s step it
        // moves 2 units per second.
        rb2d.velocity = Vector2.right * flySpeed * direction * Time.fixedDeltaTime;
    }

    private void flip()
    {
        Renderer.flipX = direction < 0;
    }
}
