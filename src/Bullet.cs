/*
 * A projectile that flies along its right vector and can also drift downward. It removes itself
 * when it hits a live target of another team, when it leaves the view (unless it is a bomb) or
 * when its lifetime timer fires. The timer is cancelled on level pause and restarted on resume
 * with the elapsed time subtracted, so pausing does not lengthen or shorten a bullet's flight.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public enum Sizes
    {
        Normal = 1,
        Big = 2,
        Biggest = 3,
    }

    public GameObject ExplosionPrefab;
    public double PowerMultiplier = 1;
    public int Power = 50;
    public float Speed = 0.25f;
    public HittableObject.Teams Team;
    public Sizes Size = Sizes.Normal;
    public float ExtraCooldown;
    public float ExtraKillTime;
    public bool Gravity;
    public HittableObject Owner;
    private float AliveTime;
    public bool IsBomb;

    void Start()
    {
        // The multiplier is cast to int before multiplying, so 1.5 multiplies by 1; DefinePower
        // rounds the full product instead.
        Power *= (int) PowerMultiplier;

        // Lifetime in seconds: with Speed 0.25 and no ExtraKillTime this is 0.5 + 0.4917, about
        // 0.99.
        Invoke("Die", ExtraKillTime + 0.5f + (0.5f - Speed * 0.0166f * 2) );
        // Without a level there are no pause events to follow, so the timer simply runs.
        if (Scene.level == null)
        {
            return;
        }
        Scene.level.Pause += new Level.OnPauseEventHandler(OnPause);
        Scene.level.Resume += new Level.OnResumeEventHandler(OnResume);
    }
    
    void Update()
    {
        if (Scene.IsPaused())
        {
            return;
        }

        AliveTime += Time.deltaTime;
        transform.position += transform.right * Speed * Time.deltaTime;

        if (Gravity)
        {
            transform.position += transform.up * -2.5f * Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Planes carry their collider on a child, so their hittable component is read from the
        // parent; balloons and cannons carry it directly.
        if (collision.CompareTag("Plane") || collision.CompareTag("Balloon") || collision.CompareTag("Cannon"))
        {
            Transform target;
            if (collision.gameObject.tag == "Plane")
            {
                target = collision.transform.parent;
            } else
            {
                target = collision.transform;
            }

            HittableObject Hittable = (HittableObject)target.GetComponent(typeof(HittableObject));
            // Same-team and already-dead targets are ignored, so the bullet passes through them.
            if(Team != Hittable.Team && !Hittable.IsDeath()) 
            {
                float damage = Hittable.Hit(this);
                if (Owner != null)
                {
                    Owner.OnShotOpponent(this, target, Hittable, damage);
                }

                Quaternion Rotation = Quaternion.Euler(0f, 0f, Random.value * 360);
                GameObject NewExplosion = Instantiate(ExplosionPrefab, new Vector3(collision.transform.position.x, collision.transform.position.y, -1), Rotation);
                // Parented to the hit object so the blast moves with it for its third of a second.
                NewExplosion.transform.parent = collision.transform;
                Destroy(NewExplosion, 0.333f);
                
                Destroy(gameObject);
            }
        }
    }

    public void DefinePower(double PlanePower)
    {
        // Example: a multiplier of 1.5 and a plane power of 30 give 45.
        Power = (int) Mathf.Round((float) PowerMultiplier * (float) PlanePower);
    }

    void OnBecameInvisible()
    {
        if (!IsBomb)
        {
            Destroy(gameObject);
        }
    }

    void Die()
    {
        Destroy(gameObject);
    }
    private void OnPause(bool ByPlayer, string key)
    {
        Debug.Log("Bullet.OnPause " + key);
        CancelInvoke("Die");
       
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.speed = 0;
        }
    }
    private void OnResume(bool ByPlayer)
    {
        // Schedules only the remaining lifetime, the full value minus AliveTime, which grows only
        // while unpaused.
        Invoke("Die", ExtraKillTime + 0.5f + (0.5f - Speed * 0.0166f * 2) - AliveTime);
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.speed = 1;
        }
    }
    private void OnDestroy()
    {
        if (Scene.level == null)
        {
            return;
        }
        Scene.level.Pause -= new Level.OnPauseEventHandler(OnPause);
        Scene.level.Resume -= new Level.OnResumeEventHandler(OnResume);       
    }
}
