/*
 * Rotates a turret toward its target inside an angle window and fires a bullet from each child
 * named "ShootPoint" whenever its cooldown runs out. Start must run before the gun can fire: it
 * fills ShootPoints, resets the timer, adds an AudioSource if none exists and loads the fire sound
 * and a default bullet prefab. Each frame, Update counts the timer down by the frame time, aims
 * through FollowTarget when a target is set, and calls Shoot once the timer reaches zero.
 * FlipAngles mirrors the window around 90 degrees for guns that face the other way.
 */
using System.Collections.Generic;
using UnityEngine;

public class MGun : MonoBehaviour
{
    public float Cooldown = 3;
    public float MinAngle;
    public float MaxAngle = 70;
    public float Power;
    public HittableObject.Teams Team = HittableObject.Teams.Enemy;
    public AudioClip FireSound;
    public GameObject Bullet;
    private List<GameObject> ShootPoints = new List<GameObject>();
    public bool NeedsTargetToShoot;

    private float AngleToTarget;
    private float CooldownTimer;
    private Transform Target;

    private bool IsFlipped;

    public void Start()
    {
        ShootPoints.Clear();
        foreach (Transform child in transform)
        {
            if (child.name == "ShootPoint")
            {
                ShootPoints.Add(child.gameObject);
            }
        }

        CooldownTimer = Cooldown;

        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
            GetComponent<AudioSource>().playOnAwake = false;
        }

        FireSound = Resources.Load<AudioClip>("Sounds/Cannon/Fire");

        if (Bullet == null) Bullet = (GameObject)Resources.Load("Bullet-Cannon");
    }

    public void FlipAngles()
    {
        float tMaxAngle = MaxAngle;
        float tMinAngle = MinAngle;

        // Mirrors the window about 90 degrees and swaps the ends so min stays below max; for
        // example, 0..70 becomes 110..180.
        this.MinAngle = 90 + (90 - tMaxAngle);
        this.MaxAngle = 90 + (90 - tMinAngle);

        IsFlipped = true;
    }

    private void Update()
    {
        if (Scene.level != null && Scene.IsPaused()) return;     //We are scrolling through the map; No need to check for things 

        if(NeedsTargetToShoot && Target == null) return;

        if (Target != null) FollowTarget();

        if (CooldownTimer <= 0) Shoot();
        else CooldownTimer -= Time.deltaTime;
    }

    private void FollowTarget()
    {
        AngleToTarget = BasicAI.Angle(Target.position, transform.position);

        float Angle = (AngleToTarget > MaxAngle) ? MaxAngle : AngleToTarget;
        Angle = (Angle < MinAngle) ? MinAngle : Angle;

        // The angle is clamped to the already mirrored window and then mirrored once more; with a
        // window of 110..180, a target at 150 gives a goal of 30.
        if(IsFlipped) Angle = 90 + (90 - Angle);

        // Moves only 2% of the remaining way toward the goal each frame, so the turn speed depends
        // on the frame rate.
        float NewZ = Mathf.LerpAngle(transform.rotation.eulerAngles.z, Angle, 0.02f);
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, NewZ));
    }

    private void Shoot()
    {
        // Every early return below leaves the timer at or below zero, so Update tries Shoot again
        // on the next frame.
        if (NeedsTargetToShoot)
        {
            if (AngleToTarget > MaxAngle || AngleToTarget < MinAngle)
            {
                // A gun whose min equals its max has a fixed direction and fires whatever the
                // target angle is.
                if (MaxAngle != MinAngle)
                    return; 
            }
        }

        if (Target != null && Vector3.Distance(Target.position, transform.position) > Scene.CameraWidth)
        {
            return; //Don't shoot when the camera is not showing us
        }
        
        foreach(GameObject t in ShootPoints)
        {
            // Flipped guns fire at 180 minus the shoot point's z angle, so a point at 30 degrees
            // fires at 150.
            Bullet bullet = SpawnBullet(t.transform.position, new Vector3(0, 0, IsFlipped ? 180 - t.transform.rotation.eulerAngles.z : t.transform.rotation.eulerAngles.z));
            bullet.Team = Team;
            bullet.DefinePower(Power);
        }

        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().clip = FireSound;
            GetComponent<AudioSource>().Play();
        }

        CooldownTimer = Cooldown;
    }

    public Bullet SpawnBullet(Vector3 pos, Vector3 rot)
    {
        GameObject BulletGO = Instantiate(Bullet, pos, Quaternion.Euler(rot));
        return BulletGO.GetComponent<Bullet>();
    }
}
