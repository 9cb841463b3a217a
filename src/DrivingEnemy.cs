/*
 * A vehicle hazard that waits until Gocha enters its trigger, then drives sideways at a fixed
 * speed and explodes after liveTime seconds. If it has a sound, it plays that sound and pauses the
 * background music, which the explosion resumes.
 */
using UnityEngine;


public class DrivingEnemy : MonoBehaviour
{
    Rigidbody2D rb2d;
    EdgeCollider2D edgeCol;
    public float liveTime;
    public float driveSpeed;
    public float direction;
    bool gochaCheck = false;
    public bool HasSound;
    public AudioSource SoundSource;
    



    //инициализация
    void Awake()
    {
        rb2d = gameObject.GetComponent<Rigidbody2D>();
        edgeCol = gameObject.GetComponent<EdgeCollider2D>();
        if (HasSound == true)
        {
            // Dividing the global audioVolume by 100 maps it to the AudioSource range, so a
            // setting of 50 gives 0.5.
            SoundSource.volume = GameGlobal.instance.audioVolume / 100.0f;
        }
    }

    //передвижение
    void FixedUpdate()
    {
        if (gochaCheck == true)
        {
            // The sign of direction picks left or right, and driveSpeed sets how fast.
            rb2d.velocity = Vector2.right * driveSpeed * direction;
        }
    }

    //активация эффекта взрыва
    void Explosion()
    {
        GameObject explosion = Instantiate(Resources.Load("prefabs/PrioraExplode")) as GameObject;
        explosion.transform.position = this.transform.position;
        SoundManager.instance.musicSource.UnPause();

        Destroy(this.gameObject);
    }

    //onTrigger запуска эффектов
    void OnTriggerEnter2D(Collider2D collider)
    {
        if  (collider.name == "Gocha")
        {
            
            Destroy(edgeCol);

            gochaCheck = true;

            // Explosion is also what resumes the music, so the pause below is undone only when
            // that delayed call runs.
            Invoke("Explosion", liveTime);

            if (HasSound == true)
            {
                SoundSource.Play();
                SoundManager.instance.musicSource.Pause();
            }

            
        }
    }
}
