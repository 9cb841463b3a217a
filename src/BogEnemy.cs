/*
 * Changes the walk limit and jump force of the object named Gocha while it is inside this trigger,
 * then restores the values read from it in Awake.
 */
using UnityEngine;

public class BogEnemy : MonoBehaviour
{
    GochaController gochaContr;
    float initialMaxSpeed;
    float initialJumpForce;
    public float maxSpeed;
    public float jumpForce;

    private void Awake()
    {
        gochaContr = GameObject.Find("Gocha").GetComponent<GochaController>();
        // These are read only once, so leaving the trigger restores these values even if something
        // else changed Gocha's values in the meantime.
        initialMaxSpeed = gochaContr.maxWalkVelocity;
        initialJumpForce = gochaContr.jumpForce;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.name == "Gocha")
        {
            gochaContr.maxWalkVelocity = maxSpeed;
            gochaContr.jumpForce = jumpForce;
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.name == "Gocha")
        {
            gochaContr.maxWalkVelocity = initialMaxSpeed;
            gochaContr.jumpForce = initialJumpForce;
        }
    }
}
