/*
 * Drives one aircraft: its health, steering, shooting, sprite-based turning, motor effects and its
 * switches between idle, attack, crash, death and falling. Start finds the child that holds
 * PlaneProperties and reads the stats from it. It also loads sounds, builds the state helpers and
 * subscribes to the level's pause, resume and respawn events, which OnDestroy removes again. Each
 * frame, Update turns the plane back at the map edges, counts down the shot timer, updates items
 * and picks the sprite frame. Damage goes Hit -> CurrentHealth setter, which tints the sprite,
 * raises HealthChange, sends health over Photon for the local player and calls Crash or OnDie at
 * zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public class PlaneController : HittableObject {

	public enum AI_STATE {
		ATTACK,
		LOOPING,
		IDLE,
		CRASH,
		DEATH,
		FALLING,
        LEFTRIGHT,
        ATTACKBUILDING
	}

	/// <summary>
	/// Backing field for ai_state. The property is virtual, so setting the property rather than
	/// this field keeps any subclass override in the loop.
	/// </summary>
	protected AI_STATE pai_state = AI_STATE.IDLE;

	public virtual AI_STATE ai_state {
		get {
			return pai_state;
		}
		set {
			pai_state = value;
		}
	}
    /// <summary>
    /// State helpers built in Start with this plane as their owner; they stay null until Start has
    /// run.
    /// </summary>
    public Attack attack;
    public Looping looping;
    public Idle idle;
    public Crash crash;
    public Death death;
    public LeftRight leftright;
    
    /// <summary>
    /// OnDie returns true only when this is exactly 0.
    /// </summary>
    public int Lifes;

	public float HoldSwitchTime = 2f;

    /// <summary>
    /// Seconds left before the next shot; Shoot fires only at zero or below, and Update counts it
    /// down except while the scene is paused.
    /// </summary>
    protected float ShootTimer;
	protected Animator anim;
    
    private Transform ShootFire;
    private Transform Steam;

    /// <summary>
    /// Start overwrites this with the PlaneProperties found on the plane child, and nearly every
    /// member reads it.
    /// </summary>
    public PlaneProperties Props;
    protected GameObject PlaneArrow;

    public bool IsPlayer;
	public bool log;

    private Transform pPlane;
    private SpriteRenderer planeSpriteRenderer;

	public float Speed;
    public Vector3 SpawnPosition;

    public ItemController Items;

	public bool HoldFire = false;

    private ParticleSystem Fire;
    
    public AudioClip FireSound;
    public AudioClip FallSound;
    public AudioClip CrashSound;
    public AudioClip MotorSound;

    public AudioSource MotorAudioSource;

    private string loadedLevel;

    public float FallingSpeed = 0f;

    public event OnHealthChangeEventHandler HealthChange;

    /// <summary>
    /// Handlers get the new health, Props.Health as the total, and whether the change was a
    /// decrease.
    /// </summary>
    public delegate void OnHealthChangeEventHandler(double CurrentHealth, double TotalHealth, bool hit);

	public virtual void OnHealthChange(double CurrentHealth, bool hit) {
		if (HealthChange != null)
			HealthChange (CurrentHealth, Props.Health, hit);
	}

	/// <summary>
	/// Keyed by Resources path; only loads that return non-null are stored, so a missing asset is
	/// looked up again on every call.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>();

    private Sprite[] privRotations;
    /// <summary>
    /// Ten frames loaded lazily on first use from "&lt;type&gt;/&lt;type&gt;1" to
    /// "&lt;type&gt;/&lt;type&gt;10"; OnRotate indexes them with frame - 1, so a missing frame
    /// shows up as a null sprite.
    /// </summary>
    private Sprite[] rotations {
        get {
            if (privRotations == null) {
                privRotations = new Sprite[] {
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 1),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 2),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 3),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 4),
    				getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 5),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 6),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 7),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 8),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 9),
                    getCache<Sprite>(Props.type.ToString() + "/" + Props.type.ToString() + 10)
                };
            }
            return privRotations;
        }
    }

    /// <summary>
    /// Static, so all planes share one loaded set; SpawnBullet indexes it with (int)BulletSize - 1.
    /// </summary>
    private static GameObject[] privBullets;
    private static GameObject[] bullets {
        get {
            if (privBullets == null) {
                privBullets = new GameObject[] {
                    Resources.Load<GameObject>("Bullet-" + Bullet.Sizes.Normal),
                    Resources.Load<GameObject>("Bullet-" + Bullet.Sizes.Big),
                    Resources.Load<GameObject>("Bullet-" + Bullet.Sizes.Biggest)
                };
            }
            return privBullets;
        }
    }

    /// Getters ///
    public override double CurrentHealth {
        get {
			return _CurrentHealth;
        }
        // Every health change runs through here: Hit, AddHealth, OnRespawn and OnDie.
        set {
			bool hit = false;
            // Negative values are clamped to 0, so overkill damage still lands exactly on zero.
            if (value < 0) value = 0;
            // An unchanged value returns early, with no event, no network send and no second crash
            // check.
            if (value == _CurrentHealth) return;
            // Only a decrease counts as a hit; it tints the sprite red and Recolor restores white
            // 0.5 s later.
            if (value < _CurrentHealth) {
                plane.GetComponent<Renderer>().material.color = new Color(1f,0.5f,0.5f);
                Invoke("Recolor", 0.5f);
				hit = true;
            }
            _CurrentHealth = value;
            OnHealthChange(_CurrentHealth, hit);
            // Only the owning client of a player plane sends its health, so remote copies don't
            // echo it back.
            if (photonView != null && photonView.isMine && PhotonNetwork.connected && IsPlayer) NetworkManager.Instance.SendHealth(_CurrentHealth);

            if (Steam != null) {
                ParticleSystem ps = Steam.GetComponent<ParticleSystem>();
                if (ps != null) {
                    // Steam darkens and fades with damage: 30 of 100 health gives grey 0.3 and
                    // alpha 0.6 + 0.3 * 0.4 = 0.72.
                    float c = (float) (CurrentHealth / Props.Health);
                    float alpha = 0.6f + (float) (CurrentHealth / Props.Health) * 0.4f;
                    ps.startColor = new Color(c, c, c, alpha);
                }
            }

            // In multiplayer, an AI plane dies only on the client that owns its view, so the death
            // runs once. The state checks keep a plane that is already crashing or dead from dying
            // again.
            if (!IsPlayer && UserManager.Instance.PlayingMultiplayer) {
                if (photonView != null && photonView.isMine && _CurrentHealth <= 0 && ai_state != AI_STATE.CRASH && ai_state != AI_STATE.DEATH) {
                    // Bombers skip the crash phase and die at once.
                    if (Props.Bomber) OnDie();
                    else Crash();
                }
            } else {
                if (_CurrentHealth <= 0 && ai_state != AI_STATE.CRASH && ai_state != AI_STATE.DEATH) {
                    if (Props.Bomber) OnDie();
                    else Crash();
                }
            }
        }
    }

    public Transform plane {
        get {
            // Looks up the first child with PlaneProperties, inactive ones included, and keeps it
            // for later calls.
            if (pPlane == null) {
                pPlane = transform.GetComponentInChildren<PlaneProperties>(true).transform;
            }
            return pPlane;
        }
    }
    /// Getters ///

    protected virtual void Start() {
        Steam = plane.Find("Steam");
        Props = plane.GetComponent<PlaneProperties>();
        Health = Props.Health;
        CurrentHealth = Health;
        Speed = Props.GetSpeed();
		anim = plane.GetComponent<Animator>();
		SpawnPosition = transform.position;
		planeSpriteRenderer = plane.GetComponent<SpriteRenderer>();
        ShootFire = plane.Find("Explosion-Fire");
        if (ShootFire != null) ShootFire.gameObject.SetActive(false);

        FireSound = getCache<AudioClip>("Sounds/Plane/Fire1");
        FallSound = getCache<AudioClip>("Sounds/Plane/Falling");
        CrashSound = getCache<AudioClip>("Sounds/Plane/Crash");
        MotorSound = getCache<AudioClip>("Sounds/Plane/Motor");

        // Preloads into the cache the assets that Death and MotorOnFire instantiate later.
        getCache("ExplosionBalloon");
        getCache("Fire");
        Items = new ItemController(this);
        attack = new Attack(this);
		looping = new Looping(this);
		idle = new Idle(this);
		crash = new Crash(this);
		death = new Death(this);
        leftright = new LeftRight(this);

        // These subscriptions are removed in OnDestroy.
        if (Scene.level != null) {
            Scene.level.Pause += OnPause;
            Scene.level.Resume += OnResume;
            Scene.level.Respawn += OnRespawn;
        }

        // Only when the plane has no AudioSource yet: two sources are added. The first is the one
        // Shoot later finds and uses for fire sounds; the second loops the motor. Otherwise
        // MotorAudioSource keeps whatever was assigned before.
        if (plane.GetComponent<AudioSource>() == null) {
            AudioSource _as = plane.gameObject.AddComponent<AudioSource>();
            _as.playOnAwake = true;
            _as.volume = 0.6f;
            MotorAudioSource = plane.gameObject.AddComponent<AudioSource>();
            MotorAudioSource.loop = true;
            MotorAudioSource.clip = MotorSound;
            MotorAudioSource.Play();
        }

        // Bombers start in the side-to-side state instead of idle.
        if (Props.Bomber) ai_state = AI_STATE.LEFTRIGHT;
    }

    protected virtual void FixedUpdate() {

    }

    protected virtual void Update() {
        // The level name is read once and then reused.
        if (loadedLevel == null) loadedLevel = Application.loadedLevelName;
        // A bomber that passes half the map width while still heading outward turns 180 degrees on
        // Y and flies back.
        if (Props.Bomber) {
            if (plane.position.x > MapManager.Instance.MapWidth / 2 
                && plane.right.x > 0) {
                    plane.Rotate(0,180f,0);
            } else if (plane.position.x < -MapManager.Instance.MapWidth / 2
                    && plane.right.x < 0) {
                    plane.Rotate(0,180f,0);
            }
        } else {
            // Outside MultiplayerMain, other planes that cross MapMinX or MapMaxX while heading
            // outward are mirrored. Both branches turn the Z angle z into 180 - z, so 150 degrees
            // becomes 30. The arrow's angle a becomes -a.
            if (loadedLevel != "MultiplayerMain") {
                if (plane.position.x < MapManager.Instance.MapMinX
                    && plane.right.x < 0) {
                    if (180 - transform.rotation.eulerAngles.z < 0) {
                        plane.Rotate(0,0,(270 - plane.rotation.eulerAngles.z) * 2);
                        if (PlaneArrow != null) PlaneArrow.transform.Rotate(0,0,(180 - PlaneArrow.transform.rotation.eulerAngles.z) * 2);
                    } else {
                        plane.Rotate(0,0,(90 - plane.rotation.eulerAngles.z) * 2);
                        if (PlaneArrow != null) PlaneArrow.transform.Rotate(0,0,(0 - PlaneArrow.transform.rotation.eulerAngles.z) * 2);
                    }
                } else if (plane.position.x > MapManager.Instance.MapMaxX
                        && plane.right.x > 0) {
                    if (0 - plane.rotation.eulerAngles.z < 0) {
                        plane.Rotate(0,0,(90 - plane.rotation.eulerAngles.z) * 2);
                        if (PlaneArrow != null) PlaneArrow.transform.Rotate(0,0,(0 - PlaneArrow.transform.rotation.eulerAngles.z) * 2);
                    } else {
                        plane.Rotate(0,0,(270 - plane.rotation.eulerAngles.z) * 2);
                        if (PlaneArrow != null) PlaneArrow.transform.Rotate(0,0,(180 - PlaneArrow.transform.rotation.eulerAngles.z) * 2);
                    }
                }
            }
        }
        // The timer stops while paused, so a pause does not shorten the cooldown.
        if (!Scene.IsPaused() && ShootTimer > 0) ShootTimer -= Time.deltaTime;
        if (Fire != null)
            Fire.startRotation = plane.rotation.z - 180;
        
        Items.Update();
        // The sprite is chosen from the new angle every frame.
        OnRotate();
    }

    // rotate the aircraft by changing its sprite
    public void OnRotate() {
        // Turns the Z angle into 30 degree steps: 0 degrees gives step 1, 330 gives step 12, and 345 or
        // more rounds to step 13. Steps 11 to 13 reuse frames 9, 8 and 1, with 11 and 12 flipped on
        // Y.
        int step = (int) Mathf.Round((plane.rotation.eulerAngles.z + 30) / 30);
        int frame = step;
        if (step == 13) frame = 1;
        if (step == 12) frame = 8;
        if (step == 11) frame = 9;

        if (step == 13) {
            frame = 1;
        }

        if (step == 12) {
            frame = 8;
        }

        if (step == 11) {
            frame = 9;
        }

        // rotations holds 10 frames, so frame must stay in 1 to 10; steps 11 to 13 are folded into
        // that range above.
        planeSpriteRenderer.sprite = rotations[frame - 1];

        // Angles near 300 to 330 degrees reuse the frames for the upper side shown upside down.
        // Every other step clears the flip, so it never sticks.
        if (step == 11 || step == 12) {
            if (!planeSpriteRenderer.flipY) {
                planeSpriteRenderer.flipY = true;
            }
        } else {
            if (planeSpriteRenderer.flipY) {
                planeSpriteRenderer.flipY = false;
            }
        }

    }

    /// <summary>
    /// Turns at 5400 * agility degrees per second. For example, agility 0.05 gives 270 degrees per
    /// second, or 4.5 degrees per frame at 60 fps. Nothing turns while the scene is paused.
    /// </summary>
    public virtual void SteerDown() {
        if (!Scene.IsPaused())
            plane.Rotate(0, 0, - 90 * Props.GetAgility() * 60 * Time.deltaTime);
    }

    public virtual void SteerUp() {
        if (!Scene.IsPaused())
            plane.Rotate(0, 0, 90 * Props.GetAgility() * 60 *Time.deltaTime);
    }

    public virtual void Shoot() {
        // Fires only with a muzzle-flash child, an elapsed cooldown, shooting enabled in Props,
        // and a plane that is neither crashing nor dead.
        if (ShootFire != null && ShootTimer <= 0 && Props.Shoot && ai_state != AI_STATE.CRASH && ai_state != AI_STATE.DEATH) {
            // Only the local player's own view tells the network about the shot.
            if (photonView != null && photonView.isMine && PhotonNetwork.connected && IsPlayer) NetworkManager.Instance.SendShoot();
            int numBullets = Props.GetBullets();

			float extraCooldown = 0;
            for (int i = 0; i < numBullets; i++) {
                // Centres the volley using integer division. With ShootFormation 3 and 3 bullets,
                // (3 - 1) / 2 = 1, so the offsets are -1, 0 and 1. That spaces the bullets 0.1
                // along plane.up and, with SpreadFire, tilts them -8, 0 and 8 degrees.
                float offset = i - ((int) Props.ShootFormation - 1) / 2;
				extraCooldown = SpawnBullet(ShootFire.position + offset * 0.1f * plane.up + plane.right * 0.1f, Props.SpreadFire ? new Vector3(0, 0, offset * 8f) : new Vector3(0, 0, 0));
            }
			// The loop overwrites extraCooldown each time, so only the last bullet's extra
			// cooldown is added to the base.
			ShootTimer = Props.GetShootCooldown() + extraCooldown;
            ShootFire.gameObject.SetActive(true);
            plane.GetComponent<AudioSource>().clip = FireSound;
            plane.GetComponent<AudioSource>().Play();
            // The muzzle flash stays visible for 0.2 s.
            StartCoroutine(Disperse());
        }
    }

	/**
	 * spawns bullet and returns its cooldown
	 * */
	protected float SpawnBullet(Vector3 pos, Vector3 rot) {
		// Z is forced to 1 for every bullet, whatever pos held.
		pos.z = 1;
		Vector3 target = Vector3.zero;
		// Takes the plane's rotation plus the spread angle passed in rot.
		GameObject g = Instantiate(bullets[(int) Props.BulletSize - 1], pos, Quaternion.Euler(plane.rotation.eulerAngles + rot + target));
		Bullet b = g.GetComponent<Bullet>();
		// Team and Owner go to the bullet, which can use them for friendly-fire checks and kill
		// credit.
		b.Team = Team;
		b.DefinePower(Props.GetAttack());
        b.Owner = this;
		return b.ExtraCooldown;
	}

	protected IEnumerator Disperse() {
		yield return new WaitForSeconds(0.2f);
		if (ShootFire != null)
        	ShootFire.gameObject.SetActive(false);
    }

    public override float Hit(Bullet bullet) {
        // Level.GetDamage turns the bullet's power and this plane's defense into damage. Assigning
        // CurrentHealth then runs the full setter: tint, event, sync and death check.
        float damage = Level.GetDamage(bullet.Power, Props.GetDefense());
        CurrentHealth = CurrentHealth - damage;
        return damage;
    }

	public override float GetShootCooldown() {
		return Props.GetShootCooldown();
	}

    public override int GetPointsForKill() {
        return Props.PointsForKill;
    }

    public override bool GetIsPlayer() {
        return IsPlayer;
    }

    public override Vector3 GetPosition() {
        return plane.position;
    }

    /// <summary>
    /// A crashing plane already counts as dead.
    /// </summary>
    public override bool IsDeath() {
        return ai_state == AI_STATE.CRASH || ai_state == AI_STATE.DEATH;
    }

    public void AddHealth(double health) {
        // Caps healing at the maximum: 80 of 100 plus 50 adds only 20. A negative amount passes
        // through and lowers health.
        if (health > Props.Health - CurrentHealth) health = Props.Health - CurrentHealth;
        CurrentHealth = CurrentHealth + health;

    }

    public void AddHealth(float percentage) {
        // The percentage is a fraction, e.g. 0.25 of 100 health heals Round(25) = 25.
        AddHealth((double) Mathf.Round(Props.Health * percentage));
    }

    // hit animation
    private void Recolor() {
        plane.GetComponent<Renderer>().material.color = new Color(1f,1f,1f);
    }

	protected bool IsOnWorld() {
		// True only strictly inside a map centred on the origin; the edges themselves count as
		// outside.
		if (plane.position.x > -MapManager.Instance.MapWidth / 2 
			&& plane.position.x <  MapManager.Instance.MapWidth / 2 
			&& plane.position.y > -MapManager.Instance.MapHeight / 2
			&& plane.position.y < MapManager.Instance.MapHeight / 2) {
			return true;
		}
		return false;
	}

    protected void SwitchHoldFire() {
        HoldFire = !HoldFire;
    }


    public virtual void Idle() {
		ai_state = AI_STATE.IDLE;
		TurnOnMotor();
    }

    public virtual void Looping() {
		ai_state = AI_STATE.LOOPING;
    }

    public virtual void Attack() {
		ai_state = AI_STATE.ATTACK;
    }

    public virtual void Crash() {
		// The guard makes crash.Start run once per crash, even though the health setter and others
		// can call this again.
		if (ai_state == AI_STATE.CRASH)
			return;
		ai_state = AI_STATE.CRASH;
		crash.Start();
    }

    private T getCache<T>(string name) where T: UnityEngine.Object {
        UnityEngine.Object value = null;
        // A cached entry is cast to T without checking, so one name must always be asked for with
        // the same type.
        if (cache.TryGetValue(name, out value)) return (T) value;
        else {
            value = Resources.Load<T> (name);
            if (value != null) cache[name] = value;
            return (T) value;
        }
    }

    private UnityEngine.Object getCache(string name) {
        UnityEngine.Object value = null;
        if (cache.TryGetValue(name, out value)) return value;
        else {
            value = Resources.Load (name);
            if (value != null) cache[name] = value;
            return value;
        }
    }

	public virtual void Death() {
		if (ai_state == AI_STATE.DEATH)
			return;
		ai_state = AI_STATE.DEATH;
		// Replaces the helper made in Start, so every death starts from a fresh Death instance.
		death = new Death(this);
		death.Start();
        // Uses the explosion preloaded in Start, scales it to 0.7 and destroys it after 1 s.
        GameObject ExplosionBalloon = (GameObject) Instantiate(getCache("ExplosionBalloon"), plane.position, new Quaternion(0, 0, 0, 0));
        ExplosionBalloon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        Destroy(ExplosionBalloon, 1f);
	}

    public virtual void Fall() {
		ai_state = AI_STATE.FALLING;
        TurnOfMotor();

        // On the first fall without a network connection, the fall tutorial is shown once and the
        // flag is saved with the user.
        if (photonView != null && !PhotonNetwork.connected && !UserManager.Instance.User.DidFallTutorial) {
            TutorialController.ShowFallTutorial();
            UserManager.Instance.User.DidFallTutorial = true;
            UserManager.Instance.SaveUser();
        }
    }

    public void TurnOfMotor() {
        // Does nothing when the plane has no Steam child. TurnOnMotor below follows the same rule.
        if (Steam == null) return;
        Steam.GetComponent<ParticleSystem>().enableEmission = false;
        MotorAudioSource.Pause();
    }

    public void TurnOnMotor() {
        if (Steam == null) return;
        Steam.GetComponent<ParticleSystem>().enableEmission = true;
        MotorAudioSource.Play();
    }

    public bool MotorIsOff() {
        return true;
    }

    public void MotorOnFire() {
        // Attaches the fire particles to the plane and keeps them in Fire, so Update rotates them
        // and OnRespawn destroys them.
        GameObject Fire = (GameObject) Instantiate(getCache("Fire"));
        Fire.transform.parent = plane;
        Fire.transform.localPosition = new Vector3(-0.303f, 0, -0.1f);
        Fire.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 90));
        this.Fire = Fire.GetComponent<ParticleSystem>();
    }

    public GameObject Drop(UnityEngine.Object res, Vector3 pos, Quaternion rot) {
		return (GameObject) Instantiate(res, pos, rot);
	}

	public virtual void OnItemPickup(PickupItem pickupItem, Item item) {
        // A local player in a connected multiplayer game adds nothing here, and LastPickedupItem
        // is not updated.
        if (IsPlayer && Team == HittableObject.Teams.MultiPlayer && UserManager.Instance.PlayingMultiplayer && PhotonNetwork.connected) {
            return;
        }

		// With Amount above 1, that many new items of the same type and level go into the
		// inventory instead of the given item.
		if (pickupItem.Amount > 1) {
			Item[] items = new Item[pickupItem.Amount];
			for (int i = 0; i < pickupItem.Amount; i++) 
				items[i] = Item.Instantiate(item.Type, item.Level, Items, this);
			Items.Add(items);
		} else {
            // A single item starts at once only for players and only if it is not manual; in
            // connected multiplayer the pickup is also sent.
            if (IsPlayer && !item.ActivateManual) {
                item.Start(this);
                if (UserManager.Instance.PlayingMultiplayer && PhotonNetwork.connected)
                    NetworkManager.Instance.SendItemPickedup(photonView.viewID, item);
            }
		}
        LastPickedupItem = item;
	}

    public Item LastPickedupItem;

    public void ThrowBomb() {
        // Drops one bomb from each child named BombSupport, facing the plane's Y rotation only.
        foreach (Transform t in plane.transform) {
            if (t.name == "BombSupport") {
                GameObject bomb = Instantiate(Props.BombPrefab);
                bomb.transform.position = t.position;
                bomb.transform.rotation = Quaternion.Euler(0, plane.rotation.eulerAngles.y, 0);
                Bullet bombscript = bomb.GetComponent<Bullet>();
                bombscript.Owner = this;
                bombscript.Team = this.Team;
            }
        }
    }

    public virtual void OnRespawn() {
        Debug.Log("Player Respawn + " + ai_state);
        // Only a crashed or dead plane respawns; in multiplayer, only a Player subclass does.
        if (ai_state != AI_STATE.DEATH && ai_state != AI_STATE.CRASH) {
            return;
        }
        if (UserManager.Instance.PlayingMultiplayer && !(this is Player)) {
            Debug.LogError("onrespawn was not a player");
            return;
        }
        Debug.Log("Player DEATH");

        // Restores full health through the setter, stops the death helper, goes idle (which
        // restarts the motor), then returns to the spawn point unrotated and without fire.
        CurrentHealth = Props.Health;
        death.Stop();
        Idle();
        plane.position = SpawnPosition;
        plane.rotation = Quaternion.identity;
        if (Fire != null) Destroy(Fire.gameObject);
        OnRotate();
    }

    public override bool OnDie() {
        // A plane that is already dead reports true without running the death again.
        if (ai_state == AI_STATE.DEATH) return true;
        Debug.LogError("planecontroller ondie");
        base.OnDie();
        Death();
        // Setting health after Death() keeps the setter from calling Crash, because the state is
        // already DEATH.
        CurrentHealth = 0;
        return Lifes == 0;
    }

    public override float GetPointsTextOffset() {
        return 0.5f;
    }

    public void OnPause(bool ByPlayer, string key) {
        TurnOfMotor();
    }

    public void OnResume(bool ByPlayer) {
        // The motor stays off for dead or falling planes.
        if (ai_state != AI_STATE.DEATH && ai_state != AI_STATE.FALLING) TurnOnMotor();
    }

    public int GetHealthPercentage() {
        // Truncates: 45 of 60 health gives 75, and 59.9 percent gives 59.
        return (int) ((float) CurrentHealth / Props.Health * 100d);
    }

    public override void OnDestroy() {
        if (Scene.level != null) {
            // Unsubscribing keeps the level from calling handlers on a destroyed plane.
            Scene.level.Pause -= OnPause;
            Scene.level.Resume -= OnResume;
            Scene.level.Respawn -= OnRespawn;
        }
    }
}
