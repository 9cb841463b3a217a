/*
 * A stationary shooter. While Gocha is found it stops, re-aims at most every stupidRate seconds
 * and fires a bullet along that aim every shootRate seconds. It turns by mirroring its transform
 * scale instead of flipping the skeleton.
 */
using UnityEngine;

public class EnemyShooting : EnemyMoving
{
    public Transform bulletSpawn;
    public float bulletSpeed;
    public float shootRate = 1;
    public float stupidRate = 0.5F;

    float nextShoot;
    float nextTargeting;

    GameObject bulletPrefab;

    Vector2 toGochaPosition;
    Vector2 initScale;

    protected override void onAwakeCall()
    {
        // Cleared so that a value set in the inspector does not start it shooting at once.
        findGocha = false;
        initScale = transform.localScale;
        bulletPrefab = Resources.Load("bullet", typeof(GameObject)) as GameObject;
    }

    protected override void onGochaFound()
    {
        rb2d.velocity = Vector2.zero;

        if (Time.time > nextTargeting)
        {
            nextTargeting = Time.time + stupidRate;
            toGochaPosition = (gocha.transform.position - transform.position).normalized;
        }

        // Facing follows the stored aim, which can lag Gocha by up to stupidRate seconds.
        direction = (int)Mathf.Sign(toGochaPosition.x);


        if (Time.time > nextShoot)
        {
            nextShoot = Time.time + shootRate;
            shoot(toGochaPosition);
        }

        skeleton.AnimationState.TimeScale = 1.2f;
        skeleton.AnimationName = "fire";
    }

    protected override void onGochaUnFound()
    {
        skeleton.AnimationName = "go";
    }

    protected override void onFlip()
    {
        // The base flip may set FlipX, so it is reset every step, and the scale sign on x does the
        // turning.
        skeleton.skeleton.FlipX = false;
        transform.localScale = new Vector3((initScale.x * direction), initScale.y, 1);
    }

    private void shoot(Vector2 to)
    {
        GameObject bullet = Instantiate(bulletPrefab, bulletSpawn.position, bulletSpawn.rotation);
        bullet.GetComponent<Rigidbody2D>().velocity = to * bulletSpeed;

        SoundManager.instance.playEfx("shot");

        Destroy(bullet,2);
    }

}
