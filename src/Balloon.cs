/*
 * An enemy balloon that rises at Speed until it passes GoalPosition.y. It takes damage from
 * player-team bullets and dies when its health reaches zero or when it touches the player's plane.
 * OnDie is guarded so only the first call spawns the explosion, destroys the object and reports
 * the kill. The remaining overrides give the shared hittable interface constant answers.
 */
using UnityEngine;

public class Balloon : HittableObject
{
    public enum States
    {
        Spawning,
        Idle,
    }

    public enum Types
    {
        Zeppelin,
        Small,
    }
    public States State = States.Spawning;
    public Types Type = Types.Zeppelin;
    public Vector3 GoalPosition;
    public double Defense = 0.2;
    public float Speed = 0.25f;
    public int PointsForKill = 50;
    private bool IsKilled;

    void Start()
    {
        CurrentHealth = Health;
    }

    void Update()
    {
        if (Scene.IsPaused())
        {
            return;
        }

        if (State == States.Spawning)
        {
            // Frame-rate independent: at Speed 0.25 the balloon climbs a quarter unit per second.
            transform.position += Vector3.up * Speed * Time.deltaTime;
        }
        
        // Checked after the move, so a balloon placed above its goal turns Idle after one frame of
        // movement.
        if (transform.position.y > GoalPosition.y)
        {
            State = States.Idle;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Bullet")
        {
            Bullet bullet = collision.gameObject.GetComponent<Bullet>();
            if (bullet.Team == Teams.Player)
            {
                // Destroy is deferred to the end of the frame, so the bullet's transform is still
                // readable on the following lines.
                Destroy(collision.gameObject);

                Ground.SpawnExplode(collision.gameObject.transform.position, collision.gameObject.transform.rotation);
                Hit(bullet);
            }
        } else if (collision.gameObject.tag == "Plane" && collision.gameObject.transform.parent.tag == "Player")
        {
            // Ramming kills both sides; the plane collider is a child tagged Plane whose parent
            // carries the Player tag and the PlaneController.
            collision.gameObject.transform.parent.GetComponent<PlaneController>().OnDie();
            Ground.SpawnBigExplode(collision.transform.position + Vector3.up * 1f);
            OnDie();
        }
    }
    
    void OnCollisionEnter2D(Collision2D collision)
    {
    }
    public override float Hit(Bullet bullet)
    {
        float damage = Level.GetDamage(bullet.Power, Defense);

        CurrentHealth = CurrentHealth - damage;
        if (CurrentHealth <= 0)
        {
            OnDie();
        }

        return damage;
    }
    public override bool OnDie()
    {
        // Stops a second death in the same frame, such as a lethal bullet and a plane contact
        // together, from exploding or scoring twice.
        if (IsKilled)
        {
            return true;
        }

        IsKilled = true;
        base.OnDie();

        GameObject explosion = (GameObject)Instantiate(Resources.Load("ExplosionBalloon"), transform.position, new Quaternion(0, 0, 0, 0));
        if (Type == Types.Small)
        {
            explosion.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        Destroy(explosion, 1f);
        Destroy(gameObject);
        // Only tagged balloons count toward the level's kill tally; untagged ones die without
        // reporting.
        if (tag != "Untagged") {
            Scene.level.OnEnemyKilled(Level.EnemyTypes.Balloon);
        }

        return true;
    }
    public override float GetShootCooldown()
    {
        return 0;
    }
    public override int GetPointsForKill ()
    {
        return PointsForKill;
    }
    public override bool GetIsPlayer()
    {
        return false;
    }
    public override Vector3 GetPosition()
    {
        return transform.position;
    }
    public override bool IsDeath() {
        return IsKilled;
    }
    public override float GetPointsTextOffset() {
        return 9.4f;
    }
}
