/*
 * Enemy plane wrapper. Awake builds the actual plane as a child from prefab data. Update runs the
 * current AI maneuver and sets the rigidbody velocity along the plane's facing, while CheckStates
 * picks a new maneuver once per second. In a networked game only the master client chooses: the
 * ai_state setter and the idle-point check broadcast its choices, and OnEvent applies them on
 * other clients, copying position and rotation. Death adds score, notifies the level and destroys
 * the object after the crash sound.
 */
using System;
using UnityEngine;
public class Enemy : PlaneController
{
	public enum PilotNames
	{
		Pablo,
		Banfield,
		Martinengo,
		Guynemer
	}

	/// <summary>
	/// Seconds during which Shoot does nothing; counted down in Update.
	/// </summary>
	public float SilenceTime = 5f;

	private Rigidbody2D myRigidbody;

	/// <summary>
	/// Last idle point sent, so a point is broadcast only when it changes.
	/// </summary>
	private Vector3 prevRandomPoint = Vector3.zero;

	private Player target
	{
		get
		{
			return Scene.level.GetNearTarget(base.transform.position);
		}
	}

	protected override void Awake()
	{
		if (base.photonView != null && PhotonNetwork.connected)
		{
			// Instantiation data holds the plane prefab's resource path, spawn position, optional
			// shoot flag and optional attack chance, in that order.
			this.InstantiateEnemy(Resources.Load(base.photonView.instantiationData [0].ToString()), (Vector3)base.photonView.instantiationData [1], (bool?)base.photonView.instantiationData [2], (int?)base.photonView.instantiationData [3]);
			PhotonNetwork.OnEventCall += this.OnEvent;
		}
		base.Awake();
	}

	public void InstantiateEnemy(UnityEngine.Object planePrefab, Vector3 position, bool? shoot, int? attack)
	{
		// The plane is a separate child object; its rigidbody is cached here for Update to drive.
		GameObject planeObject = (GameObject)UnityEngine.Object.Instantiate(planePrefab, position, Quaternion.identity);
		this.myRigidbody = planeObject.GetComponent<Rigidbody2D>();
		PlaneProperties properties = planeObject.GetComponent<PlaneProperties>();
		if (shoot.HasValue)
		{
			properties.Shoot = shoot.Value;
		}
		if (attack.HasValue)
		{
			properties.AttackChance = attack.Value;
		}
		planeObject.transform.parent = base.transform;
	}

	protected override void Start()
	{
		// CheckStates runs immediately and then every second.
		base.InvokeRepeating("CheckStates", 0f, 1f);
		base.Start();
		this.Props.AttackSpeed /= 2;
	}

	protected override void Update()
	{
		if (Scene.IsPaused())
		{
			// While paused the plane is halted, and neither the maneuver nor base.Update runs.
			this.myRigidbody.velocity = Vector2.zero;
			return;
		}
		if (this.SilenceTime > 0f)
		{
			this.SilenceTime -= Time.deltaTime;
		}
		if (this.ai_state == PlaneController.AI_STATE.CRASH)
		{
			this.crash.Do(this.target);
		}
		else if (this.ai_state == PlaneController.AI_STATE.ATTACK)
		{
			this.attack.Do(this.target);
		}
		else if (this.ai_state == PlaneController.AI_STATE.IDLE)
		{
			this.idle.Do(this.target);
			// Only the master broadcasts a new idle point, and remote copies store it in OnEvent.
			if (PhotonNetwork.connected && PhotonNetwork.isMasterClient && this.prevRandomPoint != this.idle.RandomPoint)
			{
				this.prevRandomPoint = this.idle.RandomPoint;
				NetworkManager.Instance.SendEnemyRandomPoint(base.photonView.viewID, this.prevRandomPoint);
			}
		}
		else if (this.ai_state == PlaneController.AI_STATE.LOOPING)
		{
			this.looping.Do(this.target);
		}
		else if (this.ai_state == PlaneController.AI_STATE.LEFTRIGHT)
		{
			this.leftright.Do(this.target);
		}
		// Velocity follows the plane's right axis, scaled by Speed.
		Vector2 velocity = new Vector2(this.plane.right.x, this.plane.right.y);
		velocity *= this.Speed;
		this.myRigidbody.velocity = velocity;
		base.Update();
	}

	public override void Shoot()
	{
		if (this.SilenceTime > 0f)
		{
			return;
		}
		base.Shoot();
	}

	private void CheckStates()
	{
		// Clients that are not master wait for state events instead of choosing.
		if (PhotonNetwork.connected && !PhotonNetwork.isMasterClient)
		{
			return;
		}
		// An unfinished loop or attack, and any left-right, crash or death state, is left alone.
		if ((this.ai_state == PlaneController.AI_STATE.LOOPING && !this.looping.IsFinished()) || (this.ai_state == PlaneController.AI_STATE.ATTACK && !this.attack.IsFinished()) || this.ai_state == PlaneController.AI_STATE.LEFTRIGHT || this.ai_state == PlaneController.AI_STATE.CRASH || this.ai_state == PlaneController.AI_STATE.DEATH)
		{
			return;
		}
		if (this.target == null)
		{
			this.Idle();
			return;
		}
		// Looping is tried first, then attacking, each on its own random roll and only while
		// IsOnWorld holds; if both rolls fail the plane idles.
		if (this.ai_state != PlaneController.AI_STATE.LOOPING && UnityEngine.Random.value < this.Props.GetLoopingChance() && this.IsOnWorld())
		{
			this.Looping();
			return;
		}
		if (this.ai_state != PlaneController.AI_STATE.ATTACK && UnityEngine.Random.value < this.Props.GetAttackChance() && this.IsOnWorld())
		{
			this.Attack();
			return;
		}
		this.Idle();
	}

	public override PlaneController.AI_STATE ai_state
	{
		get
		{
			return this.pai_state;
		}
		set
		{
			// Setting the same state again does nothing, so nothing is resent; a change made by
			// the owning master is broadcast with the rigidbody's position and rotation.
			if (this.pai_state != value)
			{
				this.pai_state = value;
				if (base.photonView != null && base.photonView.isMine && PhotonNetwork.connected && PhotonNetwork.isMasterClient)
				{
					NetworkManager.Instance.SendEnemyState(base.photonView.viewID, value, this.myRigidbody.position, this.myRigidbody.rotation);
				}
			}
		}
	}

	private void OnEvent(byte eventcode, object content, int senderid)
	{
		// Event 6 carries a state change and event 7 an idle point, both as object arrays whose
		// first item is the view id; each is applied only on a copy this client does not own.
		if (eventcode != 6)
		{
			if (eventcode == 7)
			{
				if (!base.photonView.isMine && PhotonNetwork.connected)
				{
					object[] data = (object[])content;
					if ((int)data [0] == base.photonView.viewID && this.idle != null)
					{
						Vector3 point = (Vector3)data [1];
						this.prevRandomPoint = point;
						this.idle.RandomPoint = point;
					}
				}
			}
		}
		else if (!base.photonView.isMine && PhotonNetwork.connected)
		{
			object[] data = (object[])content;
			if ((int)data [0] == base.photonView.viewID)
			{
				PlaneController.AI_STATE state = (PlaneController.AI_STATE)data [1];
				switch (state)
				{
				case PlaneController.AI_STATE.IDLE:
					// For idle the state is set before the pose is copied; for looping and attack
					// the pose is copied before the maneuver starts.
					this.Idle();
					this.myRigidbody.position = (Vector2)data [2];
					this.myRigidbody.rotation = (float)data [3];
					break;
				case PlaneController.AI_STATE.LOOPING:
					this.myRigidbody.position = (Vector2)data [2];
					this.myRigidbody.rotation = (float)data [3];
					this.Looping();
					break;
				case PlaneController.AI_STATE.ATTACK:
					this.myRigidbody.position = (Vector2)data [2];
					this.myRigidbody.rotation = (float)data [3];
					this.Attack();
					break;
				default:
					this.ai_state = state;
					break;
				}
			}
		}
	}

	public override void Idle()
	{
		this.ai_state = PlaneController.AI_STATE.IDLE;
	}

	public override void Looping()
	{
		this.looping.Start();
		this.ai_state = PlaneController.AI_STATE.LOOPING;
	}

	public override void Attack()
	{
		this.attack.Start();
		// StopAttack calls attack.Stop after AttackDuration seconds.
		base.Invoke("StopAttack", this.Props.AttackDuration);
		this.ai_state = PlaneController.AI_STATE.ATTACK;
	}

	private void StopAttack()
	{
		this.attack.Stop();
	}

	public override bool OnDie()
	{
		// A repeat death returns true here, and a remote copy returns false without acting.
		if (this.ai_state == PlaneController.AI_STATE.DEATH)
		{
			return true;
		}
		if (base.photonView != null && PhotonNetwork.connected && !base.photonView.isMine)
		{
			return false;
		}
		Debug.LogError("enemy ondie");
		// A points label showing PointsForKill appears half a unit up and the score is added; the
		// kill is reported and destruction scheduled only when base.OnDie returns true.
		GameObject pointsText = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PointsText"), base.transform.position + Vector3.up * 0.5f, Quaternion.identity);
		pointsText.GetComponent<PointsText>().points = this.Props.PointsForKill;
		pointsText.transform.localScale += Vector3.one * 0.05f;
		Scene.level.AddScore(this.Props.PointsForKill);
		bool killed = base.OnDie();
		if (killed)
		{
			Scene.level.OnEnemyKilled(Level.EnemyTypes.Plane);
			// The delay equals the plane's audio clip length, so its sound can finish.
			base.Invoke("DestroyPlane", this.plane.GetComponent<AudioSource>().clip.length);
		}
		return killed;
	}

	public override void OnDestroy()
	{
		PhotonNetwork.OnEventCall -= this.OnEvent;
		base.OnDestroy();
	}

	private void DestroyPlane()
	{
		// Owned networked planes are removed only by the master client; all others are destroyed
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
	/// Maps an enum name to a display name, returning an empty string for unknown names; WithEnters
	/// puts each word on its own line.
	/// </summary>
	public static string GetPilotName(string EnumName, bool WithEnters = false)
	{
		string pilotName = "";
		if (EnumName == "Pablo")
		{
			pilotName = "TrainingMission";
		}
		else if (EnumName == "Banfield")
		{
			pilotName = "Gottfried von Banfield";
		}
		else if (EnumName == "Martinengo")
		{
			pilotName = "Federico Martinengo";
		}
		else if (EnumName == "Baracca")
		{
			pilotName = "Francesco Baracca";
		}
		else if (EnumName == "JosefJacobs")
		{
			pilotName = "Josef Jacobs";
		}
		else if (EnumName == "McCudden")
		{
			pilotName = "James McCudden";
		}
		else if (EnumName == "Guynemer")
		{
			pilotName = "George Guynemer";
		}
		else if (EnumName == "Mannock")
		{
			pilotName = "Edward Mannock";
		}
		else if (EnumName == "Bishop")
		{
			pilotName = "Billy Bishop";
		}
		else if (EnumName == "MacLaren")
		{
			pilotName = "Donald MacLaren";
		}
		if (WithEnters)
		{
			return pilotName.Replace(" ", "\n");
		}
		return pilotName;
	}
}
