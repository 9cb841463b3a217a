using UnityEngine;

public class GochaController : MonoBehaviour
{
    public bool die;
    public float maxWalkVelocity = 4;
    public float jumpForce = 7;

    private Rigidbody2D rb2d;

    private void Awake()
    {
        rb2d = this.gameObject.GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        // A zero checkpoint position means no checkpoint is kept.
        if (GameGlobal.instance.LastCheckPointPosition != Vector2.zero)
        {
            transform.position = GameGlobal.instance.LastCheckPointPosition;
        }
    }

    private void FixedUpdate()
    {
        if (die)
        {
            return;
        }

        Vector2 velocity = rb2d.velocity;
        velocity.x = Input.GetAxis("Horizontal") * maxWalkVelocity;

        if (Input.GetButton("Jump") && grounded())
        {
            velocity.y = jumpForce;
            SoundManager.instance.PlayGocha("jump");
        }
        rb2d.velocity = velocity;
    }

    private bool grounded()
    {
        ContactPoint2D[] contacts = new ContactPoint2D[16];
        rb2d.GetContacts(contacts);

        foreach (ContactPoint2D contact in contacts)
        {
            if (contact.normal.y > 0.9)
            {
                return true;
            }
        }
        return false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Enemy")
        {
            die = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "CheckPoint")
        {
            GameGlobal.instance.LastCheckPointPosition = collider.transform.position;
        }
    }
}
