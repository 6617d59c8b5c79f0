/*
 * Runs one level: it counts enemies and waves, passes gameplay events to subscribers, and moves
 * the game into the won or lost state. The constructor builds LevelData, and that load calls back
 * into OnLevelReady, which spawns the wave controller that the kill, wave and pickup methods
 * depend on. Each kill lowers CurrentEnemyCount, and once a wave is empty the level either starts
 * the next wave or wins. Pause requests are queued by key in PauseKeys, so each resume can replay
 * the next queued pause before the scene actually resumes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Level {
	public Scene _Scene;
		
	public static int TOTAL_AMOUNT_OF_LEVELS = 11;
	
	public static LevelState NextLevel;
	public static GameObject BackgroundMusic;

	public static bool LoadPvP = false;
	
	public enum GameState { INTRO, BUSY, WON, LOST };
	/// <summary>
	/// Starts as BUSY. Win and MultiplayerWin set WON, Lose and MultiplayerLose set LOST, and
	/// OnEnemyKilled reads LOST to stop any further progress.
	/// </summary>
	public GameState State = GameState.BUSY;
	
	private WaveController _WaveController;
	
	/// <summary>
	/// The values are numbered explicitly, and ParseMapType maps names onto them.
	/// </summary>
	public enum MapTypes
	{
		Forest=0,   
		Coast=1,   
		Rome=2,   
		Paris=3,   
		SeaShip=4, 
		Caporetto=5,
		London=6, 
		NightCity=7, 
		Snow=8, 
		BishopForest=9,
		GrassField = 10,
		BlackJungle = 11
	};
	public Level.MapTypes MapType;
	
	/// <summary>
	/// CurrentEnemyCount is recounted from tagged scene objects and lowered by one on each kill.
	/// EnemyCount is a snapshot taken at wave start. WaveCount holds the number of waves left.
	/// </summary>
	public int CurrentEnemyCount;
	public int EnemyCount;
	public int WaveCount;
	
	public int LevelNumber;
	/// <summary>
	/// These are the players that enemies can aim at; AddTarget keeps the list free of duplicates.
	/// </summary>
	private List<Player> targets = new List<Player>();
	public CameraUI ui;
	public int Score;
	
	public Player _player;
	public LevelData data;
	public GameObject[] Obstacles;
	/// <summary>
	/// This is a first-in-first-out queue of pause keys that are still waiting to be shown.
	/// </summary>
	private List<string> PauseKeys = new List<string>();

	/// <summary>
	/// With exactly one target, that target is returned even if it is dead or crashing. With more
	/// than one, null, dead and crashing players are skipped, and the nearest is picked by squared
	/// distance. For example, from (0,0), targets at (3,4) and (1,1) give 25 and 2, so the second
	/// one wins. If no target qualifies, null is returned.
	/// </summary>
	public Player GetNearTarget(Vector2 myposition){
		if (targets == null || targets.Count == 0) return null;
		if (targets.Count == 1) return targets[0];
		Player nearest = null;
		float distance = Single.MaxValue;
		float distanceTemp = 0;
		for (int i = 0; i < targets.Count; i++){
			if (targets[i]!=null && targets[i].ai_state != PlaneController.AI_STATE.DEATH && targets[i].ai_state != PlaneController.AI_STATE.CRASH){
				if (nearest == null){
					nearest = targets[i];
					distance = sqrDis(myposition,targets[i].plane.position);
				} else {
					distanceTemp = sqrDis(myposition,targets[i].plane.position);
					if (distanceTemp < distance){
						nearest = targets[i];
						distance = distanceTemp;
					}
				}
			}
		}
		return nearest;
	}
	public void AddTarget(Player t){
		if (!targets.Contains(t)) targets.Add(t);
	}
	/// <summary>
	/// Squared distance keeps the same ordering as true distance without a square root; for
	/// example, (0,0) to (3,4) gives 25.
	/// </summary>
	static float sqrDis(Vector2 a,Vector2 b ){
		float xdis = a.x-b.x;
		float ydis = a.y-b.y;
		return xdis*xdis+ydis*ydis;
	}
	public delegate void OnPlayerHealthChangeEventHandler (double CurrentHealth, double TotalHealth, bool hit);
	public event OnPlayerHealthChangeEventHandler PlayerHealthChange;
	public virtual void OnPlayerHealthChange (double CurrentHealth, double TotalHealth, bool hit)
	{
		Debug.LogError ("Level onplayerhealthchange");
		if (PlayerHealthChange != null) {
			PlayerHealthChange (CurrentHealth, TotalHealth, hit);
		}
	}
	
	public enum EnemyTypes { Plane, Cannon, Balloon };
	public delegate void OnEnemyKilledEventHandler (int EnemyCount);
	public event OnEnemyKilledEventHandler EnemyKilled;
	public virtual void OnEnemyKilled (EnemyTypes type)
	{
		// The count comes from scene tags at wave start, so the wave ends when it reaches zero.
		CurrentEnemyCount--;

		if (type == EnemyTypes.Plane) {
			UserManager.Instance.User.KilledAirplanes ++;
		} else if (type == EnemyTypes.Cannon) {
			UserManager.Instance.User.KilledCannons ++;
		} else if (type == EnemyTypes.Balloon) {
			UserManager.Instance.User.KilledBalloons ++;
		}

		// Progress is made only when the count reaches zero and the wave controller reports a
		// positive enemy count for the wave. A finished last wave wins the level; otherwise the
		// next wave starts.
		if (CurrentEnemyCount == 0 && _WaveController.GetWaveEnemyCount() > 0) {
			if (_WaveController.Done()) {
				// After a loss, the last kill does not win the level.
				if (State != GameState.LOST) {
					Win ();
				}
			} else {
				if (State != GameState.LOST) {
					_WaveController.NextWave ();
				}
			}
		}
		// Subscribers hear about every kill, including the one that wins the level or triggers the
		// next wave.
		if (EnemyKilled != null) {
			EnemyKilled (CurrentEnemyCount);
		}
	}
	
	public delegate void OnWaveStartedEventHandler (int CurrentWave, int TotalWaves, int EnemyCount);


	public void NotifyWaveStarted () {
		_WaveController.NotifyWaveStarted ();
	}

	
	public event OnWaveStartedEventHandler WaveStarted;
	public virtual void OnWaveStarted (int CurrentWave, int TotalWaves)
	{
		// This counts the waves left after the current one; for example, wave 2 of 5 leaves 3.
		WaveCount = TotalWaves - CurrentWave;
		EnemyCount = CountEnemies ();
		CurrentEnemyCount = CountEnemies ();
		
		// The wave banner is skipped after a loss and when the wave has no enemies on screen.
		if (State != GameState.LOST && CurrentEnemyCount != 0) {
			_Scene.ShowMessage (Scene.i18n.t ("Wave", true) + " " + CurrentWave + " " +
			Scene.i18n.t ("of", true) + " " + TotalWaves + "!", 1.5f, 0);
		}
		
		if (WaveStarted != null) {
			WaveStarted (CurrentWave, TotalWaves, CurrentEnemyCount);
		}
	}
	
	public delegate void OnLevelReadyEventHandler (int EnemyCount, int WaveCount);
	public event OnLevelReadyEventHandler LevelReady;
	/// <summary>
	/// During construction, this runs inside the Level constructor through the LevelData callback,
	/// before the data field is assigned. That is why it uses its parameter and not the field.
	/// </summary>
	public virtual void OnLevelReady (LevelData data)
	{
		_WaveController = _Scene.SpawnWaveController ();
				
		WaveCount = data.GetWaves ().Count;
		CurrentEnemyCount = CountEnemies ();
		
		// GetCurrentWave reads the controller just spawned above. The level banner appears only in
		// an early wave and when no start wave was requested.
		if (GetCurrentWave () < 2 && WaveController.JumpToWave == 0) {
			_Scene.ShowMessage (Scene.i18n.t ("Level", true) + " " + LevelNumber, 2f, 0.1f);
		}
		
		if (LevelReady != null) {
			LevelReady (CurrentEnemyCount, WaveCount);
		}
	}
	
	public delegate void OnItemChangedEventHandler (Item.Types Type, int count);
	public event OnItemChangedEventHandler ItemChanged;
	public virtual void OnItemChanged (Item.Types Type, int count)
	{
		if (ItemChanged != null) {
			ItemChanged (Type, count);
		}
	}
	
	public delegate void OnPauseEventHandler (bool ByPlayer = true, string key = "");
	public event OnPauseEventHandler Pause;
	/// <summary>
	/// The key is always queued. If the scene is already paused, the key stays queued until
	/// OnResume replays it. Otherwise the scene pauses and the oldest key is sent and dequeued.
	/// Example: pausing "A" while running sends A and leaves the queue empty. Then pausing "B"
	/// while paused only queues B. The next OnResume replays B with ByPlayer false, and the one
	/// after that resumes the scene.
	/// </summary>
	public virtual void OnPause (bool ByPlayer = true, string key = "")
	{
		Debug.Log ("Pause by player:" + ByPlayer);

		PauseKeys.Add (key);

		if (Scene.IsPaused()) {
			Debug.Log ("Game already paused while trying to pause for key [" + key + "]");
			return;
		}

		Scene.Pause (ByPlayer);
		if (Pause != null) {
			// Subscribers get the oldest key, which then leaves the queue, heard or not.
			Pause (ByPlayer, PauseKeys[0]);
		}
		PauseKeys.Remove (PauseKeys[0]);
	}
	public bool IsPaused (){
		// The key of the pause being shown has left the queue, so the scene's flag tells.
		return Scene.IsPaused ();
	}
	public delegate void OnResumeEventHandler (bool ByPlayer = true);
	public event OnResumeEventHandler Resume;
	public virtual void OnResume (bool ByPlayer = true)
	{
		Debug.Log ("Resume byplayer:" + ByPlayer);
		// A resume only pops the next queued pause. The scene resumes once the queue is empty.
		if (PauseKeys.Count > 0) {
			Debug.Log ("Other pause to go, pause with key [" + PauseKeys[0] + "]");
			if (Pause != null) {
				Pause (false, PauseKeys[0]);
			}
			PauseKeys.Remove (PauseKeys[0]);
		} else {
			Scene.Resume ();
			if (Resume != null) {
				Resume (ByPlayer);
			}
		}
	}
	
	public delegate void OnRespawnEventHandler ();
	public event OnRespawnEventHandler Respawn;
	public void OnRespawn ()
	{
		Debug.Log ("Respawn");

		// Enemies are cleared only outside multiplayer, before subscribers hear of the respawn.
		if (!UserManager.Instance.PlayingMultiplayer) {
			_Scene.DeleteAllEnemies ();
		}

		if (Respawn != null) {
			Respawn ();
		}
	}
	
	public Level (
		Scene _Scene,
		int LevelNumber, 
		Level.MapTypes MapType,
		int WaveNumber, 
		int Score, 
		Player _player, GameObject[] Obstacles)
	{
		Debug.Log ("level public method");
		this._Scene = _Scene;
		this.LevelNumber = LevelNumber;
		this.MapType = MapType;
		this.Score = Score;
		// This must be set before LevelData is built, because OnLevelReady runs inside that
		// constructor and checks JumpToWave.
		WaveController.JumpToWave = WaveNumber;
		this._player = _player;
		AddTarget (_player);
		this.Obstacles = Obstacles;
		CurrentEnemyCount = CountEnemies ();
		ui = Camera.main.transform.GetComponent<CameraUI> ();
		data = new LevelData (LevelNumber, OnLevelDataLoaded);
		// The pause queue is still empty here, so this takes the branch that resumes the scene and
		// raises Resume.
		OnResume (false);
		Analytics.SendEvent ("level:start:" + LevelNumber);
	}

	public void Start () {

	}

	public void AfterStart () {
		// A player that starts without health is repaired at once.
		if (_player.CurrentHealth <= 0) {
			_Scene.Repair (false);
		}
	}
	
	private void OnLevelDataLoaded (LevelData data)
	{
		OnLevelReady (data);
	}
	
	private int CountEnemies ()
	{
		// Each call scans the whole scene for the three tags and adds up the matches.
		return  (GameObject.FindGameObjectsWithTag ("Enemy").Length +
			GameObject.FindGameObjectsWithTag ("Balloon").Length + 
				GameObject.FindGameObjectsWithTag ("Cannon").Length);
	}

	public void MultiplayerWin(){
		Debug.LogError("multiplayerwin");
		State = GameState.WON;
		UserManager.Instance.User.Status = User.Statuses.Idle;
		UserManager.Instance.SaveUser (true);
		OnPause (false, "WinOverlay");
		_Scene.Win (false);
	}

	public void MultiplayerLose(){
		Debug.LogError("multiplayerlose");

		UserManager.Instance.User.Status = User.Statuses.Idle;
		UserManager.Instance.SaveUser (true);
		// Unlike Win, the state here is set to LOST only after the lose overlay pause has been
		// requested.
		OnPause (false, "LoseOverlay");
		State = GameState.LOST;

		_Scene.Lose ();
	}
	
	public void Win ()
	{
		State = GameState.WON;

		bool CheckedStories = false;
		// If CheckStories returns true, the win screen waits for StoryClosed; otherwise it is
		// shown at once. Either way, the analytics event is sent immediately.
		if (_Scene.Story) {
			CheckedStories = _Scene.Story.CheckStories ();
		}

		if (CheckedStories) {
			_Scene.Story.StoryClosed += WinScreen;
		} else {
			WinScreen();
		}

		Analytics.SendEvent ("level:won:" + LevelNumber);
	}

	private void WinScreen(){
		OnPause (false, "WinOverlay");
		
		bool NewLevelUnlocked = false;

		// A level is unlocked only when beating the highest one reached. For example, winning
		// level 4 with MaxLevel 4 raises MaxLevel to 5 and saves, while replaying level 3 changes
		// nothing.
		if (LevelNumber == UserManager.Instance.User.MaxLevel) {			
			NewLevelUnlocked = true;
			UserManager.Instance.User.MaxLevel ++;
			UserManager.Instance.SaveUser (true);
		}
		
		_Scene.Win (NewLevelUnlocked);
	}

	public void Lose ()
	{
		OnPause (false, "LoseOverlay");
		State = GameState.LOST;
		
		_Scene.Lose ();

		Analytics.SendEvent ("level:lost:" + LevelNumber);
	}
	public void OnPlayerKilled (Player player, bool died)
	{
		
		// The player is repaired only while enemies are alive or waves remain.
		if (CurrentEnemyCount != 0 || WaveCount != 0) {
			_Scene.Repair (true);
		}
	}
	
	public void AddScore (int n)
	{
		Score += n;
		// The score is clamped at zero; for example, 10 plus -25 gives 0.
		Score = Score < 0 ? 0 : Score;
		
		ui.SetScoreText (Score);
	}
	
	public GameObject SpawnPlaneSprite (PlaneType type)
	{
		return _Scene.SpawnPlaneSprite (type);
	}
	
	public PickupItem SpawnPickup (Item.Types Type, int Level = 1)
	{
		return _Scene.SpawnPickup (Type, Level);
	}
	
	public void OnItemPickupByPlayer (Item.Types Type)
	{
		_WaveController.RemovePickupItem (Type);
	}

	public bool IsPointInObstacle (Vector3 Point)
	{
		if (Obstacles == null) {
			return false;
		}
		_Scene.SpawnCross (Point);
		Vector2[] Limits;
		foreach (GameObject obstacle in Obstacles) {
			Limits = GetLimitsOfGameObject (obstacle);
			// The point must lie strictly inside the box: right of the left edge, left of the
			// right edge, below the top and above the bottom. Limits[0] is the top-left corner and
			// Limits[1] is the bottom-right corner.
			if ((Point.x > Limits [0].x && Point.x < Limits [1].x) && (Point.y < Limits [0].y && Point.y > Limits [1].y)) {
				_Scene.SpawnCross (Point);
				return true;
			}
		}

		return false;
	}

	//get limits of game object to know if aircraft is running in in to ones
	//coordinates of upper and lower limit
	public Vector2[] GetLimitsOfGameObject(GameObject obj)
	{
		// The box takes its size from the renderer bounds but is centred on the transform
		// position. For example, position (2,1) with size (4,2) gives (0,2) and (4,0).
		Bounds Ext=obj.GetComponent<Renderer>().bounds;
		float xExt = (Ext.size.x)/2;
		float yExt = (Ext.size.y)/2;
		float x1,y1,x2,y2;
		x1=obj.transform.position.x-xExt;
		y1=obj.transform.position.y+yExt;
		x2=obj.transform.position.x+xExt;
		y2=obj.transform.position.y-yExt;

		Vector2[] limits=new Vector2[2];
		limits[0] = new Vector2(x1,y1);
		limits[1] = new Vector2(x2,y2);
		return limits;
	}

	public static float GetDamage (double Attack, double Defense)
	{
		// For example, Attack 50 with Defense 20 gives 50 × 0.8 / 10 = 4. A Defense of 100 or more
		// would go to zero or below, so the result is clamped to 0.
		float Damage = (float)((Attack * ((100 - Defense)/100))/10);
		Damage = Damage > 0 ? Damage : 0;
		
		return Damage;
	}
	
	public void NextWave ()
	{
		_WaveController.NextWave ();
	}
	
	public int GetCurrentWave ()
	{
		if (_WaveController != null) {
			return _WaveController.CurrentWave;
		}
		// Before OnLevelReady spawns the controller, the requested start wave stands in as the
		// current wave.
		return WaveController.JumpToWave;
	}
	
	public static Level.MapTypes ParseMapType (string s)
	{
		// The name must match a member exactly; any other string makes Enum.Parse throw.
		return (Level.MapTypes)Enum.Parse (typeof(Level.MapTypes), s);
	}

	public bool IsPlayerAlive(){
		// The player counts as alive unless the plane is dead and the hangar health for the user's
		// plane type is zero.
		return (_player.ai_state != PlaneController.AI_STATE.DEATH || UserManager.Instance.User.hangar.GetHealth(UserManager.Instance.User.PlaneType)>0);
	}
}
