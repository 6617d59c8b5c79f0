/*
 * Runs the level's scripted opening in stages: collect health pickups, shoot balloons, then hand
 * over to the level's regular waves. The stage is held in State, which can start ahead when
 * WaveController.JumpToWave is 2, 3 or 4. Each stage shows a text overlay, and that overlay's Done
 * callback starts a repeating spawner. Kill or pickup callbacks count progress into the shared HUD
 * label; reaching the target cancels the spawner and starts the next stage. Pause, resume and
 * respawn stop or restart the current stage's spawner.
 */
using UnityEngine;
using TMPro;

public class Level1Controller : MonoBehaviour {

	/// <summary>
	/// The order of these values matters: Update compares with less-than, which only None passes.
	/// </summary>
	public enum States {None = 1, HealthPickups = 2, ShootBalloons = 3, Wave3 = 4, Further = 5};

	public States State = States.None;

	public FadeIn PickedupHealthHolder;

	public TextMeshPro HealthLabel;
	public TextMeshPro HolderTitle;
	public SpriteRenderer HealthSprite;
	public SpriteRenderer BalloonSprite;

	int PickedUpHealth;
	int TotalHealthToPickup = 5;

	int ShotBalloons;
	int TotalBalloonToShoot = 3;

	/// <summary>
	/// When true, the wave-three overlay skips NextWave.
	/// </summary>
	bool JumpedToWave = false;

	void Start () {
		Scene.level.Pause += new Level.OnPauseEventHandler(OnPause);
		Scene.level.Resume += new Level.OnResumeEventHandler(OnResume);
		Scene.level.Respawn += new Level.OnRespawnEventHandler(OnRespawn);

		if (WaveController.JumpToWave == 2) {
			State = States.ShootBalloons;
		} else if (WaveController.JumpToWave == 3) {
			State = States.Wave3;
		} else if (WaveController.JumpToWave == 4) {
			State = States.Further;
		}

		// With no live player, no stage starts here; OnRespawn later restarts the stage through
		// StartWave(true).
		if (!Scene.level.IsPlayerAlive()) {
			return;
		}
		
		StartWave();

	}

	void StartWave(bool respawn = false) {
		
		Debug.Log("StartWave: " + respawn + " | " + State);

		// Only a respawn restarts the health stage here, because on a fresh start Update begins
		// it.
		if (respawn && State == States.HealthPickups) {
			HealthPickupStart();
		} else if (State == States.ShootBalloons) {
			BalloonsStart();
		} else if (State == States.Wave3) {
			WaveThreeStart(true);
		} else if (State == States.Further) {
			// A jump straight to Further shows no overlay and only listens for wave starts.
			Scene.level.WaveStarted+=OnWaveStarted;
		}
	}


	void Update () {
		// This runs once, two seconds in, since HealthPickupStart moves State past None.
		if (State < States.HealthPickups && Scene.TimeSinceLevelStart > 2) {
			HealthPickupStart();
		}
	}

	/// <summary>
	/// S1 Picking up health crates
	/// </summary>
	void HealthPickupStart() {
		State = States.HealthPickups;
		Scene.level._Scene.ShowTextOverlay("Level1Wave1Title", "Level1Wave1Text").Overlay.Done+=OnHealthPickupOverlayClose;
	}

	void OnHealthPickupOverlayClose() {
		HealthLabel.text = PickedUpHealth+ "/" +TotalHealthToPickup;
		PickedupHealthHolder.ManualStart(0, false, 1);
		// The first crate spawns at once, then one every 5 seconds.
		InvokeRepeating("SpawnHealth", 0, 5);
	}

	void SpawnHealth() {
		Scene.level.SpawnPickup(Item.Types.Health).Pickup += new PickupItem.OnPickupEventHandler(OnHealthPickup);
	}

	void OnHealthPickup() {
		// Crates spawned earlier can still be picked up after the stage ends; those pickups are
		// ignored.
		if (State != States.HealthPickups) {
			return;
		}
		PickedUpHealth ++;
		HealthLabel.text = PickedUpHealth+ "/" +TotalHealthToPickup;
		// With a target of 5, the fifth pickup shows 5/5 and moves on to balloons.
		if (PickedUpHealth >= TotalHealthToPickup) {
			CancelInvoke("SpawnHealth");
			PickedupHealthHolder.Reverse();
			Scene.level.NextWave();

			BalloonsStart();

			foreach (Parachute p in GameObject.FindObjectsOfType(typeof(Parachute))){
				GameObject.Destroy(p.gameObject);
			}
		}
	}

	/// <summary>
	/// S2 Killing balloons
	/// </summary>
	void BalloonsStart() {
		foreach (Balloon b in GameObject.FindObjectsOfType(typeof(Balloon))){
			GameObject.Destroy(b.gameObject);
		}
		State = States.ShootBalloons;
		Scene.level._Scene.ShowTextOverlay("Level1Wave2Title", "Level1Wave2Text").Overlay.Done+=OnBalloonOverlayClose;
	}

	void OnBalloonOverlayClose() {
		InvokeRepeating("SpawnBalloon", 0, 10);
		PickedupHealthHolder.ManualStart(0, false, 1);
		HealthSprite.GetComponent<Renderer>().enabled = false;
		BalloonSprite.GetComponent<Renderer>().enabled = true;
		HolderTitle.text = Scene.i18n.t("Shoot:");
		HealthLabel.text = ShotBalloons+ "/" +TotalBalloonToShoot;
	}

	void SpawnBalloon() {
		// This picks x evenly across the map width, so a width of 20 and a value of 0.25 give -10
		// + 5 = -5.
		float x = (-MapManager.Instance.MapWidth/2) + MapManager.Instance.MapWidth * Random.value ;
		// The balloon spawns below the view and rises straight up to y 8 at the same x.
		GameObject balloonObject = (GameObject) GameObject.Instantiate(Resources.Load("Balloons/Balloon-Small"), new Vector3(x, -7f, 1), Quaternion.identity);
		Balloon balloon = balloonObject.GetComponent<Balloon>();
		balloon.GoalPosition = new Vector3(x, 8, 1);
		balloon.Die+=OnShotBalloon;
		if (Random.value > .5) {
			Ground.Flip(balloonObject);
		}
	}

	void OnShotBalloon(GameObject obj) {
		if (State != States.ShootBalloons) {
			return;
		}
		ShotBalloons ++;
		HealthLabel.text = ShotBalloons+ "/" +TotalBalloonToShoot;
		if (ShotBalloons >= TotalBalloonToShoot) {
			CancelInvoke("SpawnBalloon");
			// State is already Further when the leftover balloons are destroyed below, so any Die
			// event they raise fails the guard.
			WaveThreeStart(false);

			foreach (Balloon b in GameObject.FindObjectsOfType(typeof(Balloon))){
				GameObject.Destroy(b.gameObject);
			}
		}
	}

	/// <summary>
	/// S3 First Wave
	/// </summary>
	void WaveThreeStart(bool JumpedToWave) {
		// This skips Wave3, which is only reached through JumpToWave.
		State = States.Further;
		this.JumpedToWave = JumpedToWave;
		Scene.level._Scene.ShowTextOverlay("Level1Wave3Title", "Level1Wave3Text").Overlay.Done+=OnWaveThreeOverlayDone;
	}

	void OnWaveThreeOverlayDone() {
		Debug.Log("OnWaveThreeOverlayDone");
		PickedupHealthHolder.Reverse();
		if (!JumpedToWave) {
			Scene.level.NextWave();
		}
		Scene.level.WaveStarted+=OnWaveStarted;
	}

	void OnWaveStarted(int CurrentWave, int TotalWaves, int EnemyCount) {
		if (CurrentWave == 4) {
			// This overlay has no Done handler, so it starts nothing.
			Scene.level._Scene.ShowTextOverlay("Level1Wave4Title", "Level1Wave4Text");
		}
	}

	void OnPause(bool ByUser, string key) {
		if (State == States.HealthPickups) {
			CancelInvoke("SpawnHealth");
		} else if (State == States.ShootBalloons) {
			CancelInvoke("SpawnBalloon");
		}
	}

	/// <summary>
	/// A restarted spawner fires at once, so resuming spawns an item right away.
	/// </summary>
	void OnResume(bool ByUser) {
		if (State == States.HealthPickups) {
			InvokeRepeating("SpawnHealth", 0, 5);
		} else if (State == States.ShootBalloons) {
			InvokeRepeating("SpawnBalloon", 0, 10);
		}
	}

	void OnRespawn() {
		// The WaveStarted handler is removed first, because StartWave can subscribe it again, and
		// a second subscription would show the wave-4 overlay twice.
		CancelInvoke();
		Scene.level.WaveStarted-=OnWaveStarted;
		StartWave(true);
	}
}
