/*
 * Moves the body straight toward the object named Gocha at a fixed speed while Gocha is inside
 * this object's trigger, and otherwise holds it in place.
 */
using UnityEngine;

public class FollowEnemy : MonoBehaviour
{
    public float FollowSpeed;

    private Rigidbody2D _rb2D;
    private bool _isGochaFound;
    private GameObject _gocha;

	private void Awake()
	{
        _rb2D = this.gameObject.GetComponent<Rigidbody2D>();
        _gocha = GameObject.Find("Gocha");
	}

	private void FixedUpdate()
	{
        if(_isGochaFound)
		{
            var gochaPosition = _gocha.transform.position;
            var currentPosition = transform.position;
            // The step covers 2.5 units per second, so a 0.02 s fixed step moves it 0.05 units; at
            // the same position the direction is zero and it stays.
            var nextPosition = (gochaPosition - currentPosition).normalized * Time.fixedDeltaTime * 2.5f;

            _rb2D.MovePosition(currentPosition + nextPosition);

            return;
        }

        var position = transform.position;
        _rb2D.MovePosition(new Vector2(position.x, position.y));
    }

	private void OnTriggerEnter2D(Collider2D other)
	{
        if(other.name == "Gocha")
		{
            _isGochaFound = true;
		}
	}

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.name == "Gocha")
        {
            _isGochaFound = false;
        }
    }
}
