/*
 * Ground cannon enemy. When networked, it reads a goal position and a facing from its
 * instantiation data. While Spawning it rises or slides toward that goal, then patrols left and
 * right until it dies. Player bullets reach Hit through the trigger, and health drops only on the
 * owning side. OnDie hides the cannon, plays a crash sound and schedules DestroyTank after the
 * clip's length, so Start must have run first: it adds the AudioSource and loads that clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Cannon : HittableObject
{
	public enum Types
	{
		Mortar,
		Bertha,
		Level5
	}

	public enum States
	{
		Spawning,
		Idle,
		Death
	}

	public Cannon.Types Type;

	public Cannon.States State;

	private List<Gun> Guns = new List<Gun>();

	public int Defense = 50;

	public int PointsForKill = 50;

	public float Speed = 0.5f;

	private GameObject ShootPoint;

	private Animator anim;

	public Vector3 GoalPosition;

	public AudioClip ExplosionSound;

	/// <summary>
	/// Transform of the nearest player's plane, looked up afresh on every read; null when the level
	/// reports no near target.
	/// </summary>
	public Transform Target
	{
		get
		{
			Player nearTarget = Scene.level.GetNearTarget(base.transform.position);
			if (nearTarget == null)
			{
				return null;
			}
			return nearTarget.plane;
		}
	}

	protected override void Awake()
	{
		// Instantiation data slot 0 is the goal position, where zero keeps the inspector value,
		// and slot 1 says whether to face the other way.
		if (base.photonView != null && PhotonNetwork.connected)
		{
			Vector3 goal = (Vector3)base.photonView.instantiationData [0];
			if (goal != Vector3.zero)
			{
				this.GoalPosition = goal;
			}
			if ((bool)base.photonView.instantiationData [1])
			{
				float x = base.transform.position.x;
				Ground.Flip(base.gameObject);
				// The x coordinate saved before the flip is written back afterwards.
				base.transform.position = new Vector3(x, base.transform.position.y, base.transform.position.z);
			}
			PhotonNetwork.OnEventCall += this.OnEvent;
		}
		base.Awake();
	}

	private void OnEvent(byte eventcode, object content, int senderid)
	{
	}

	protected void Start()
	{
		base.CurrentHealth = base.Health;
		this.Guns = new List<Gun>(base.transform.GetComponentsInChildren<Gun>());
		if (base.GetComponent<AudioSource>() == null)
		{
			base.gameObject.AddComponent<AudioSource>();
			base.GetComponent<AudioSource>().playOnAwake = false;
		}
		// The crash clip loaded here replaces any inspector value, and its length later sets how
		// long OnDie waits before destroying the cannon.
		this.ExplosionSound = Resources.Load<AudioClip>("Sounds/Plane/Crash");
	}

	private void Update()
	{
		// Spawning is animated only when a goal is set; with a zero goal the cannon patrols at
		// once even though State stays Spawning.
		if (this.GoalPosition != Vector3.zero && this.State == Cannon.States.Spawning)
		{
			this.Spawn();
		}
		else if (this.State != Cannon.States.Death)
		{
			this.Move();
		}
	}

	private void Spawn()
	{
		// Coordinates are compared exactly: a cannon on the goal's x column rises, one on the
		// goal's y row slides in its facing direction, and one on neither becomes Idle at once.
		if (base.transform.position.x == this.GoalPosition.x)
		{
			base.transform.position += Vector3.up * this.Speed * Time.deltaTime;
		}
		else if (base.transform.position.y == this.GoalPosition.y)
		{
			base.transform.position += Vector3.right * base.transform.right.x * this.Speed * Time.deltaTime;
		}
		else
		{
			this.State = Cannon.States.Idle;
		}
		// Passing the goal ends the approach. Example: facing right on the goal row with goal x 0
		// and start x -3, the cannon moves Speed units per second until x passes 0, then turns
		// Idle; a rising cannon stops once y passes the goal.
		if ((base.transform.right.x > 0f && base.transform.position.y == this.GoalPosition.y && base.transform.position.x > this.GoalPosition.x) || (base.transform.right.x < 0f && base.transform.position.y == this.GoalPosition.y && base.transform.position.x < this.GoalPosition.x) || (base.transform.position.x == this.GoalPosition.x && base.transform.position.y > this.GoalPosition.y))
		{
			this.State = Cannon.States.Idle;
		}
	}

	private void Move()
	{
		// Patrol stays within plus or minus half the map width; at an edge it turns round instead
		// of moving that frame. Translate moves along the cannon's own x axis, its facing.
		if (base.transform.right.x > 0f && base.transform.position.x < MapManager.Instance.MapWidth / 2f)
		{
			// Patrol speed is a fixed 0.53 units per second and ignores Speed.
			base.transform.Translate(0.53f * Time.deltaTime, 0f, 0f);
		}
		else if (base.transform.right.x < 0f && base.transform.position.x > -(MapManager.Instance.MapWidth / 2f))
		{
			base.transform.Translate(0.53f * Time.deltaTime, 0f, 0f);
		}
		else
		{
			base.transform.Rotate(0f, 180f, 0f);
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Bullet")
		{
			Bullet bullet = collision.gameObject.GetComponent<Bullet>();
			Ground.SpawnExplode(collision.gameObject.transform.position, collision.gameObject.transform.rotation);
			// Every bullet explodes and is destroyed on contact, but only the player's bullets deal
			// damage.
			if (bullet.Team == Teams.Player)
			{
				this.Hit(bullet);
			}
			UnityEngine.Object.Destroy(collision.gameObject);
		}
	}

	public override float Hit(Bullet bullet)
	{
		// Damage is computed before the ownership check, so a remote copy still returns it, while
		// health changes only on the owner or offline.
		float damage = Level.GetDamage(bullet.Power, this.Defense);
		if (base.photonView != null && !base.photonView.isMine && PhotonNetwork.connected)
		{
			return damage;
		}
		base.CurrentHealth -= damage;
		if (base.CurrentHealth <= 0.0)
		{
			this.OnDie();
		}
		return damage;
	}

	public override bool OnDie()
	{
		// A repeat death is ignored, and a remote copy never runs the death effects itself.
		if (this.State == Cannon.States.Death)
		{
			return false;
		}
		if (base.photonView != null && PhotonNetwork.connected && !base.photonView.isMine)
		{
			return false;
		}
		this.State = Cannon.States.Death;
		Ground.SpawnBigExplode(base.transform.position + Vector3.up * 1f);
		base.GetComponent<AudioSource>().clip = this.ExplosionSound;
		base.GetComponent<AudioSource>().Play();
		// Sprites are hidden and the collider disabled instead of destroying at once, so the crash
		// sound can finish before DestroyTank runs.
		SpriteRenderer[] renderers = base.gameObject.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = false;
		}
		base.GetComponent<BoxCollider2D>().enabled = false;
		base.Invoke("DestroyTank", base.GetComponent<AudioSource>().clip.length);
		Scene.level.OnEnemyKilled(Level.EnemyTypes.Cannon);
		return true;
	}

	public override void OnDestroy()
	{
		// Removes the handler added in Awake so the static event no longer references this
		// destroyed component.
		PhotonNetwork.OnEventCall -= this.OnEvent;
		base.OnDestroy();
	}

	private void DestroyTank()
	{
		// An owned networked cannon is removed across the network only by the master client; an
		// owning non-master does nothing here, and offline or unnetworked cannons are destroyed
		// locally.
		if (base.photonView != null && base.photonView.isMine && PhotonNetwork.connected)
		{
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.Destroy(base.gameObject);
			}
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Fixed answers for the hittable interface: no shoot cooldown, the kill score from
	/// PointsForKill, never a player, and a points label raised 0.5 units.
	/// </summary>
	public override float GetShootCooldown()
	{
		return 0f;
	}

	public override int GetPointsForKill()
	{
		return this.PointsForKill;
	}

	public override bool GetIsPlayer()
	{
		return false;
	}

	public override Vector3 GetPosition()
	{
		return base.transform.position;
	}

	public override bool IsDeath()
	{
		return false;
	}

	public override float GetPointsTextOffset()
	{
		return 0.5f;
	}
}
