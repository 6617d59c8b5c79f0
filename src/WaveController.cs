/*
 * Drives a level's enemy waves from the level's JSON wave list. Start schedules the first wave,
 * Update counts TimeToNextWave down, and SpawnWave then builds that wave's planes, balloons and
 * cannons and queues its pickups. A pending pickup spawns once WaveTimePassed exceeds its "time",
 * which CheckSpawnPickup checks every two seconds; interval pickups are rescheduled after each
 * spawn until RemovePickupItem drops them. When Photon is connected, planes, cannons and the
 * wave-started notice go through the master client; otherwise objects are instantiated locally
 * from assets loaded through getCache. NextWave and RestartWave re-enter the same scheduling path,
 * and CurrentWave is advanced only when a delay is scheduled.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SimpleJSONOld;

using UnityEngine;
using UnityEngine.UI;

public class WaveController : MonoBehaviour
{
	/// <summary>
	/// Delay in seconds before the first wave, and also before every wave started through NextWave
	/// or RestartWave.
	/// </summary>
	public float TimeForFirstWave = 3.0f;
	private JSONArray Waves;
	private int AmountOfWaves;
	/// <summary>
	/// currentWave shows the current wave, starts at 1.
	/// </summary>
	public int CurrentWave;
	/// <summary>
	/// Seconds since the current wave actually spawned; pickup "time" values are measured against
	/// it.
	/// </summary>
	private float WaveTimePassed;
	/// <summary>
	/// Pickup definitions still waiting to spawn, held as the JSON objects themselves so their
	/// "time" value can be rewritten in place.
	/// </summary>
	private List<JSONObject> PickupsToSpawn = new List<JSONObject>();
	/// <summary>
	/// Next wave should be generated in x seconds. -1 means ignore, 0 means now.
	/// </summary>
	private float TimeToNextWave = -1;
	/// <summary>
	/// Sometimes you only want to jump to a specific wave, set this once and use it in start
	/// </summary>
	public static int JumpToWave = 0;

	/// <summary>
	/// Cache for loaded assets. Only non-null results are stored.
	/// </summary>
	Dictionary<string, UnityEngine.Object> cache = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// Loads a Resources asset by path once and reuses it; a failed load returns null and is
	/// retried on the next call, so a missing "Planes/X" path reaches Resources.Load every time.
	/// </summary>
	UnityEngine.Object getCache(string name)
	{
		UnityEngine.Object ret = null;

		if (cache.TryGetValue(name, out ret) == true)
		{
			return ret;
		}

		ret = Resources.Load(name);

		if (ret != null)
		{
			cache[name] = ret;
		}

		return ret;
	}

	// Use this for initialization
	void Start ()
	{
		// Respawn restarts the wave only outside multiplayer.
		if (!UserManager.Instance.PlayingMultiplayer)
			Scene.level.Respawn += RestartWave;

		Waves = Scene.level.data.GetWaves();
		AmountOfWaves = Waves.Count;


		// DEBUG Override
		if (JumpToWave != 0)
		{
			// One less than the target because SpawnWave increments CurrentWave when it schedules,
			// e.g. JumpToWave 4 leaves 3 here, becomes 4, and spawns Waves[3], the fourth entry.
			CurrentWave = JumpToWave - 1;
		}
		// Cleared so the override applies only to this Start.
		JumpToWave = 0;

		Debug.Log("Start WaveController: " + CurrentWave);


		// With a dead player nothing is scheduled and Started stays false, which changes how
		// RestartWave counts.
		if (!Scene.level.IsPlayerAlive())
		{
			return;
		}


		// Only schedules: TimeToNextWave becomes TimeForFirstWave and the actual spawn happens
		// later in Update.
		SpawnWave(TimeForFirstWave);

		// Pickups are timed on the master only when connected in multiplayer; in every other case,
		// including connected single player, they are timed locally.
		if (PhotonNetwork.connected == true && UserManager.Instance.PlayingMultiplayer == true)
		{
			if (PhotonNetwork.isMasterClient == true)
			{
				InvokeRepeating("CheckSpawnPickup", 0f, 2f);
			}
		}
		else
		{
			InvokeRepeating("CheckSpawnPickup", 0f, 2f);
		}

		Started = true;

		if (UserManager.Instance.PlayingMultiplayer)
		{
			Scene.Pause(false);
		}
	}


	bool Started = false;

	void Update ()
	{
		if (Scene.IsPaused())
			return;
		
			// A non-negative value counts down; once it drops below zero SpawnWave runs, and -1
			// means no wave is pending. With 3 s and 0.02 s frames it crosses zero after about 150
			// frames and spawns on the next.
			if (TimeToNextWave >= 0)
			{
				TimeToNextWave -= Time.deltaTime;
			}
			else
			{
				if (TimeToNextWave != -1)
				{
					SpawnWave();
				}
			}

			WaveTimePassed += Time.deltaTime;
	}

	private void SpawnWave(float time = -1.0f)
	{
		Debug.Log("SpawnWave in " + time + " seconds");
		// Scheduling only happens when nothing is pending and a delay is given; the parameterless
		// call from Update skips this and falls through to the spawn.
		if (TimeToNextWave == -1 && time >= 0)
		{
			CurrentWave++;
			Debug.Log("CurrentWave++ (" + CurrentWave + ")");
			TimeToNextWave = time;
		}

		// A positive delay returns here; a delay of 0 spawns right away in the same call.
		if (TimeToNextWave > 0)
		{
			return;
		}

		Debug.Log("SpawnWave for real, wave " + CurrentWave);

		// Back to -1 so Update stops calling and the next SpawnWave(time) may schedule again.
		TimeToNextWave = -1;
		WaveTimePassed = 0;
		EnemyCount = 0;

		// CurrentWave is 1-based, hence the -1 index.
		var aircrafts = Waves[CurrentWave-1]["planes"].AsArray;
		for (int x = 0 ; x < aircrafts.Count ; ++x)
		{
			SpawnPlane(aircrafts[x].AsObject);
			EnemyCount++;
		}

		var balloons = Waves[CurrentWave-1]["balloons"].AsArray;
		for (int x = 0 ; x < balloons.Count ; ++x)
		{
			SpawnBalloon(balloons[x].AsObject);
			EnemyCount++;
		}

		var cannons = Waves[CurrentWave-1]["cannons"].AsArray;
		for (int i = 0; i < cannons.Count; ++i)
		{
			SpawnCannon(cannons[i].AsObject);
			EnemyCount++;
		}

		// First remove all pickups that are not interval pickups, reset the interval ones
		for (var i = 0 ; i < PickupsToSpawn.Count ; ++i)
		{
			if (PickupsToSpawn[i]["spawnType"].Value != "IntervalUntilPickup")
			{
				PickupsToSpawn.Remove(PickupsToSpawn[i]);
				--i;
			}
			else
			{
				// Interval pickups restart from their interval in the new wave, e.g. interval 10
				// becomes time 10, ten seconds after this spawn.
				PickupsToSpawn[i]["time"].Value = PickupsToSpawn[i]["interval"].Value;
			}
		}

		var pickups = Waves[CurrentWave-1]["pickups"].AsArray;
		foreach (JSONObject pickup in pickups)
		{
			PickupsToSpawn.Add(pickup);
		}

		// Here connection alone decides: the master sends the notice over the network, non-master
		// clients do nothing, and offline the level is told directly.
		if (PhotonNetwork.connected == true)
		{
			if (PhotonNetwork.isMasterClient == true)
			{
				//notify ich bin fertig
				NetworkManager.Instance.SendWaveStarted();
			}
		}
		else
		{
			NotifyWaveStarted();
		}
	}

	/// <summary>
	/// Reports the current wave number and the total wave count to the level.
	/// </summary>
	public void NotifyWaveStarted()
	{
			Scene.level.OnWaveStarted(CurrentWave, AmountOfWaves);
	}

	private void CheckSpawnPickup()
	{
		if (PickupsToSpawn == null || PickupsToSpawn.Count == 0)
		{
			return;
		}

		for (int x = 0; x < PickupsToSpawn.Count; ++x)
		{
			// A pickup is due once wave time strictly exceeds its "time"; since checks run every
			// two seconds it may appear up to two seconds late.
			if (WaveTimePassed > PickupsToSpawn[x].AsObject["time"].AsFloat)
			{
				SpawnPickup(PickupsToSpawn[x].AsObject);
				// An interval pickup re-appended by SpawnPickup is the same object, so removing
				// the first match drops the entry at x and keeps the rescheduled one at the end.
				PickupsToSpawn.Remove(PickupsToSpawn[x]);
				// The index steps back so the shifted element is still checked.
				--x;
			}
		}
	}

	public void SpawnPickup(JSONObject JsonPickup)
	{
		try
		{
			// A missing or zero "level" spawns at level 1; an unknown "type" name makes Enum.Parse
			// throw and is only logged.
			Scene.level.SpawnPickup((Item.Types)System.Enum.Parse(typeof(Item.Types), (string)JsonPickup["type"]), JsonPickup["level"].AsInt==0 ? 1 : JsonPickup["level"].AsInt);
		}
		catch(System.ArgumentException)
		{
			Debug.LogError("Error in spawning pickup item");
		}

		// Interval pickups come back: with interval 10 and WaveTimePassed 12.3 the new time is
		// 22.3, stored as a string.
		if (JsonPickup["spawnType"].Value == "IntervalUntilPickup" || JsonPickup["interval"] != null)
		{
			JsonPickup["time"].Value = (WaveTimePassed + JsonPickup["interval"].AsFloat).ToString();
			PickupsToSpawn.Add(JsonPickup);
		}
	}

	public void SpawnPlane(JSONObject JsonPlane)
	{
		Debug.Log ("Spawn new plane of type " + JsonPlane ["type"]);

		// Connected: only the master creates the networked Enemy and passes plane path, position
		// and the optional shoot settings as instantiation data; other clients create nothing
		// here.
		if (PhotonNetwork.connected == true)
		{
			if (PhotonNetwork.isMasterClient == true)
			{
				object[] parameters = new object[4] {
					"Planes/" + JsonPlane ["type"], //Pfad
					new Vector3 (JsonPlane ["position"] ["x"].AsFloat, JsonPlane ["position"] ["y"].AsFloat, 0), //Position
					JsonPlane["shoot"] == null ? null : (bool?)JsonPlane["shoot"].AsBool, //soll man schießen können
					JsonPlane["attackChange"] == null ? null : (int?)JsonPlane["attackChange"].AsInt //% Chance zu schießen
				};
				PhotonNetwork.Instantiate ("Enemy", new Vector3 (JsonPlane ["position"] ["x"].AsFloat, JsonPlane ["position"] ["y"].AsFloat, 0), new Quaternion (0, 0, 0, 0), 0, parameters);
			}
		}
		else
		{
			// Offline the cached Enemy prefab is instantiated and then configured with the loaded
			// plane asset.
			Enemy enemy = ((GameObject)Instantiate (getCache("Enemy"), new Vector3 (JsonPlane ["position"] ["x"].AsFloat, JsonPlane ["position"] ["y"].AsFloat, 0), new Quaternion (0, 0, 0, 0))).GetComponent<Enemy>();
			enemy.InstantiateEnemy (
				getCache ("Planes/" + JsonPlane ["type"]), //Pfad
				new Vector3 (JsonPlane ["position"] ["x"].AsFloat, JsonPlane ["position"] ["y"].AsFloat, 0), //Position
				JsonPlane ["shoot"] == null ? null : (bool?)JsonPlane ["shoot"].AsBool, //soll man schießen können
				JsonPlane ["attackChange"] == null ? null : (int?)JsonPlane ["attackChange"].AsInt //% Chance zu schießen
			);
		}
	}

	public void SpawnBalloon(JSONObject JsonBalloon)
	{
		Debug.Log ("Spawn new balloon");
		// Balloons start at y -14 unless "startY" is given, and rise toward the JSON position set
		// as their goal, at z 1.
		float startY = -14f;
		if (JsonBalloon["startY"] != null)
		{
			startY = JsonBalloon["startY"].AsFloat;
		}

		// Balloons are instantiated locally whether or not Photon is connected.
		GameObject instantiatedBalloon = ((GameObject)Instantiate (getCache("Balloons/Balloon"), new Vector3 (JsonBalloon["position"]["x"].AsFloat, startY, 1), new Quaternion (0, 0, 0, 0)));
		Balloon balloon = instantiatedBalloon.GetComponent<Balloon>();
		balloon.GoalPosition = new Vector3 (JsonBalloon["position"]["x"].AsFloat, JsonBalloon["position"]["y"].AsFloat, 1);
		if (JsonBalloon["reflect"].AsBool)
		{
			Ground.Flip (instantiatedBalloon);
		}
	}

	public void SpawnCannon(JSONObject Json)
	{
		if (PhotonNetwork.connected == true)
		{
			if (PhotonNetwork.isMasterClient == true)
			{
				// Without a "goal" the networked cannon receives Vector3.zero, whereas offline the
				// cannon keeps its own GoalPosition.
				Vector3 goal = Vector3.zero;
				if (Json["position"]["goal"] != null)
				{
					goal = new Vector3(
						Json["position"]["goal"]["x"].AsFloat,
						Json["position"]["goal"]["y"].AsFloat,
						Json["position"]["goal"]["z"] == null ? 0.5f : Json["position"]["goal"]["z"].AsFloat
					);
				}
				object[] parameters = new object[2] {
					goal, //GoalPosition
					Json ["reflected"].AsBool //reflected
				};

				PhotonNetwork.Instantiate (
					"Cannons/Cannon-" + Json ["type"], // Path
					new Vector3 (
						Json ["position"] ["start"] ["x"].AsFloat,
						Json ["position"] ["start"] ["y"].AsFloat,
						Json ["position"] ["start"] ["z"] == null ? 0.5f : Json ["position"] ["start"] ["z"].AsFloat
					), // Position
					new Quaternion (0, 0, 0, 0),
					0, // group
					parameters // additional data
				);
			}
		}
		else
		{
			// A missing start or goal z defaults to 0.5.
			GameObject instantiatedCannon = ((GameObject)Instantiate (getCache("Cannons/Cannon-" + Json ["type"]),
				new Vector3 (
					Json ["position"] ["start"] ["x"].AsFloat,
					Json ["position"] ["start"] ["y"].AsFloat,
					Json ["position"] ["start"] ["z"] == null ? 0.5f : Json ["position"] ["start"] ["z"].AsFloat
				),
				new Quaternion (0, 0, 0, 0)

			));
			Cannon cannon = instantiatedCannon.GetComponent<Cannon> ();
			if (Json ["position"] ["goal"] != null)
			{
				cannon.GoalPosition = new Vector3(
					Json ["position"] ["goal"] ["x"].AsFloat,
					Json ["position"] ["goal"] ["y"].AsFloat,
					Json ["position"] ["goal"] ["z"] == null ? 0.5f : Json ["position"] ["goal"] ["z"].AsFloat
				);
			}
			if (Json ["reflected"].AsBool)
			{
				Ground.Flip (instantiatedCannon);
				// After Ground.Flip the x is set back to the JSON start x, keeping the y and z the
				// flip left.
				instantiatedCannon.transform.position = new Vector3 (
					Json ["position"] ["start"] ["x"].AsFloat,
					instantiatedCannon.transform.position.y,
					instantiatedCannon.transform.position.z
				);
			}
		}
	}

	/// <summary>
	/// Stops a type's interval pickups from respawning; one-off pickups of that type stay queued.
	/// </summary>
	public void RemovePickupItem(Item.Types Type)
	{
		for (int x = 0; x < PickupsToSpawn.Count; ++x)
		{
			Debug.Log ("Remove pickup item: " + PickupsToSpawn[x]["type"].Value + " " + Type.ToString());

			if (PickupsToSpawn[x]["type"].Value == Type.ToString() &&
				PickupsToSpawn[x]["spawnType"].Value == "IntervalUntilPickup")
			{
				PickupsToSpawn.Remove(PickupsToSpawn[x]);
				--x;
			}
		}
	}

	public bool Done()
	{
		// CurrentWave rises when a wave is scheduled, so this is already true during the countdown
		// to the last wave.
		return CurrentWave == AmountOfWaves;
	}

	public void NextWave()
	{
		SpawnWave(TimeForFirstWave);
	}

	public int GetAmountOfWaves()
	{
		return AmountOfWaves;
	}

	/// <summary>
	/// Re-runs the current wave after its delay. If Start ran fully, CurrentWave is lowered so
	/// NextWave's increment lands on the same wave; if Start stopped for a dead player, CurrentWave
	/// 0 rises to 1 and the first wave is scheduled.
	/// </summary>
	public void RestartWave()
	{
		if (Started)
			CurrentWave--;

		// Clearing any pending countdown lets SpawnWave accept the new delay.
		TimeToNextWave = -1f;
		Debug.Log("Restart wave, execute NextWave with CurrentWave=" + CurrentWave);
		NextWave();
	}

	/// <summary>
	/// Number of enemies spawned in the latest wave, set during SpawnWave.
	/// </summary>
	int EnemyCount;
	public int GetWaveEnemyCount()
	{
		return EnemyCount;
	}
}
