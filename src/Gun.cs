/*
 * Turns a gun toward its parent Cannon's target and fires bullets from every child named
 * ShootPoint on a cooldown. Start gathers the parent Cannon, an optional animator, the shoot
 * points, an audio source and the bullet prefab, and mirrors the angle limits if the cannon faces
 * left. On each unpaused frame where the cannon has no goal position or is idle, FollowTarget
 * eases the rotation toward the clamped target angle. Once the timer has run down, Shoot then
 * fires, using the AngleToTarget that FollowTarget stored in the same frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
	public float Cooldown = 3;
	public float MinAngle;
	public float MaxAngle = 70;
	public float Power;
	public AudioClip FireSound;
	public GameObject Bullet;
	float AngleToTarget;
	float CooldownTimer;
	List<GameObject> ShootPoints = new List<GameObject>();
	Cannon Cannon;

	Animator anim;

	void Start()
	{
		Cannon = transform.parent.GetComponent<Cannon>();

		if (Helper.FindInChild(transform, "GunSprite") != null)
		{
			anim = Helper.FindInChild(transform, "GunSprite").GetComponent<Animator>();
		}


		foreach (Transform child in transform)
		{
			if (child.name == "ShootPoint")
				ShootPoints.Add(child.gameObject);
		}

		CooldownTimer = Cooldown;
		if (Cannon != null && Cannon.transform.right.x < 0)
			FlipAngles();

		if (GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
			GetComponent<AudioSource>().playOnAwake = false;
			
		}
		FireSound = Resources.Load<AudioClip>("Sounds/Cannon/Fire");
		if(Bullet == null)
		{
			Bullet = (GameObject)Resources.Load("Bullet-Cannon");
		}
	}

	public void FlipAngles()
	{
		float temp = MinAngle;
		// Mirrors the allowed arc about 90 degrees so a left-facing cannon covers the same arc.
		// For example, Min 0 and Max 70 become Min 110 and Max 180, and a second call restores 0
		// and 70.
		MinAngle = 90 + (90 - MaxAngle);
		MaxAngle = 90 + (90 - temp);
	}

	void Update()
	{
		if (Scene.level != null && Scene.IsPaused())
			return;
		if (Cannon != null)
		{
			if (Cannon.GoalPosition == Vector3.zero || Cannon.State == Cannon.States.Idle)
			{
				FollowTarget();

				if (CooldownTimer <= 0)
				{
					Shoot();
				}
				else
				{
					CooldownTimer -= Time.deltaTime;
				}
			}
		}
	}


	void FollowTarget()
	{
		if (Cannon == null)
			return;
		Transform target = Cannon.Target;
		
		if (target == null)
			return;

		AngleToTarget = BasicAI.Angle(target.position, transform.position);

		float angle;
		if (AngleToTarget > MaxAngle)
		{
			angle = MaxAngle;
		}
		else if (AngleToTarget < MinAngle)
		{
			angle = MinAngle;
		}
		else
		{
			angle = AngleToTarget;
		}

		if (Cannon.transform.right.x < 0)
			angle = 90 + (90 - angle);

		// Moves only 2% of the way per frame, so the barrel eases toward the target; the y
		// rotation of 180 mirrors the gun for a left-facing cannon.
		float z = Mathf.LerpAngle(transform.rotation.eulerAngles.z, angle, 0.02f);
		transform.rotation = Quaternion.Euler(new Vector3(0, Cannon.transform.right.x > 0 ? 0 : 180, z));
	}

	void Shoot()
	{
		if (Cannon.State == Cannon.States.Death)
			return;
		// An out-of-range angle blocks firing unless MinAngle equals MaxAngle, so a gun fixed at a
		// single angle fires wherever the target is.
		if (AngleToTarget > MaxAngle || AngleToTarget < MinAngle)
		{
			if (MaxAngle != MinAngle)
				return;
			
		}

		Transform target = Cannon.Target;
		if (target == null)
			return;

		// Targets farther from the cannon than Scene.CameraWidth are ignored. CooldownTimer stays
		// at or below zero, so the shot is retried every frame until one gets through.
		if (Vector3.Distance(target.position, Cannon.transform.position) > Scene.CameraWidth)
			return;
		if(anim)
		{
			anim.SetTrigger("Shoot");
		}


		foreach (GameObject ShootPoint in ShootPoints)
		{
			Bullet b = SpawnBullet(ShootPoint.transform.position,
				new Vector3(0, 0, Cannon.transform.right.x > 0 ? ShootPoint.transform.rotation.eulerAngles.z 
						: 180 - ShootPoint.transform.rotation.eulerAngles.z));
			b.Team = Cannon.Team;
			b.DefinePower(Power);
			b.Owner = Cannon;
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
		return UnityEngine.Object.Instantiate(Bullet,
			pos, Quaternion.Euler(rot)).GetComponent<Bullet>();
	}

}
