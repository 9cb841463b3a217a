/*
 * Stays still until Gocha enters its trigger, then loses its edge collider and turns dynamic so
 * physics moves it, and destroys itself ten seconds later.
 */
using UnityEngine;

public class RollingEnemy : MonoBehaviour
{
    private Rigidbody2D rb2d;

    private float timeForLife;
    private const float LIFE_PERIOD = 10f;

    private void Awake()
    {
        rb2d = this.gameObject.GetComponent<Rigidbody2D>();
    }

	private void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.name == "Gocha")
		{
            Destroy(gameObject.GetComponent<EdgeCollider2D>());

            rb2d.bodyType = RigidbodyType2D.Dynamic;
            timeForLife = Time.time + LIFE_PERIOD;
		}
	}

	private void FixedUpdate()
	{
        // The dynamic body type marks that the trigger has fired, so timeForLife is only read
        // after it has been set.
        if(rb2d.bodyType == RigidbodyType2D.Dynamic)
		{
            if(Time.time > timeForLife)
			{
                Destroy(this.gameObject);
			}
		}
	}
}
