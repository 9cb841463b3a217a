/*
 * Destroys the bullet on its first collision with anything other than Gocha.
 */
using UnityEngine;

public class BulletBehaivor : MonoBehaviour
{

    void OnCollisionEnter2D (Collision2D col)
    {
        if (col.collider.name != "Gocha")
        {
            Destroy(this.gameObject);
        }
    }
}
