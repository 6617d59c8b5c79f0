/*
 * Sets up each scene as it loads. On Awake it sizes the camera area and sets up translation, and
 * sends the user to control selection if no control type is saved. It then builds either a Level,
 * with a lazily spawned player and the pending Level.NextLevel, or a Menu, and swaps in the
 * matching background music. Start runs the level and hooks achievement events, which OnDestroy
 * unhooks. Static fields carry state across scenes: the one-time Awaken and Started flags, screen
 * dimensions, the control type, and TimeScale, which Pause, Resume and IsPaused use as the game's
 * own pause flag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Newtonsoft.Json;
using SimpleJSONOld;
using TMPro;
using UnityEngine.Events;
using UnityEngine.PlayerLoop;

public class Scene : MonoBehaviour {
	public static bool DEBUG = true;
	
	public SnapView snapView;
	private float realWidth = Screen.width;
	private float w = Screen.width;
	private GameObject pPlayer;
	/// <summary>
	/// Static, so the current Level and Menu are reachable as Scene.level and Scene.menu from
	/// anywhere; Awake sets one and clears the other according to sceneType.
	/// </summary>
	static private Level  _level;
	static private Menu   _menu;
	static public float  Height;
	static public float Width;
	static public float CameraHeight;
	static public float CameraWidth;
	/// <summary>
	/// These flags make FirstAwake and FirstStart run once per app run. ResetGame clears Started
	/// only, so FirstStart runs again after a reset but FirstAwake does not.
	/// </summary>
	public static bool Started = false;
	public static bool Awaken = false;
	/// <summary>
	/// Seconds of unpaused play since the last Awake that got past the UserManager check; Update
	/// adds Time.deltaTime only while IsPaused is false.
	/// </summary>
	public static float TimeSinceLevelStart = 0f;
	
	public enum SceneType {
		LEVEL = 0,
		MENU = 1
	};
	public SceneType sceneType = SceneType.MENU;
	private GameObject GameMessage;
	/// <summary>
	/// Carries Repair's argument across the 0.6 s delay to OnPause, because Invoke cannot pass
	/// arguments.
	/// </summary>
	private bool RepairOverlayAnimation = true;
	/// <summary>
	/// Creates the player on first read. Online it is spawned over Photon with a positional data
	/// array: plane type name, health, then the item levels for FireFormation, Defense, Speed and
	/// Agility. The order of these entries is part of what is sent. Offline the Player prefab is
	/// loaded from Resources. Either way the player is parented to this scene object.
	/// </summary>
	private GameObject player {
		get {
			if(pPlayer == null) {
				if(PhotonNetwork.connected) {
					object[] data = new object[] { 
						UserManager.Instance.User.PlaneType.ToString(), 
						UserManager.Instance.User.hangar.GetHealth(UserManager.Instance.User.PlaneType),
						UserManager.Instance.User.hangar.GetItemLevelOfPlane(UserManager.Instance.User.PlaneType, Item.Types.FireFormation),
						UserManager.Instance.User.hangar.GetItemLevelOfPlane(UserManager.Instance.User.PlaneType, Item.Types.Defense),
						UserManager.Instance.User.hangar.GetItemLevelOfPlane(UserManager.Instance.User.PlaneType, Item.Types.Speed),
						UserManager.Instance.User.hangar.GetItemLevelOfPlane(UserManager.Instance.User.PlaneType, Item.Types.Agility)
					};
					pPlayer = PhotonNetwork.Instantiate("Player", new Vector3(-16.96984F,-1.067491F,0), Quaternion.identity, 0, data);
					pPlayer.transform.parent = transform;
				} else {
					pPlayer = (GameObject)Instantiate(Resources.Load("Player"), transform);
				}
			}
			
			return pPlayer;
		}
	}
	
	/// <summary>
	/// Scene loaded when the back input fires; an empty value turns the back input off in Update.
	/// </summary>
	public string BackButtonScene = "";
	static public Level level {
		get {
			return _level;
		}
		set {
			_level = value;
		}
	}
	static public Menu menu {
		get {
			return _menu;
		}
		set {
			_menu = value;
		}
	}
	public StoryController Story;

	static public ButtonController ButtonController;
	static public i18n i18n;

	
	//ControlTypes
	static public Controls Control;
	public enum Controls {
		Controllers = 0,
		Touch = 1
	}
	
	
	//Functions
	private void FirstAwake() {
		Debug.Log("FirstAwake");
		Awaken = true;
		
		// This return only leaves FirstAwake; Awake makes the same check and returns too.
		if( UserManager.Instance == null ) {
			SceneManager.LoadScene("MultiplayerLoader");
			return;
		}
	}
	/// <summary>
	/// Runs once, from the first Start. It loads the control type and the saved volume, and writes
	/// a default volume of 1 when none is saved so later runs find the key.
	/// </summary>
	private void FirstStart() {
		Debug.Log("FirstStart");
		Started = true;
		DefineControls();
		SetupControls();
		if(PlayerPreferences.HasKey("OverallVolume")) {
			AudioListener.volume = PlayerPreferences.GetFloat("OverallVolume");
		} else {
			SetOverallVolume(1F);
		}
	}
	/// <summary>
	/// Destroys the translator and both background music objects at once, then saves the subtitle,
	/// video and follow-up scene keys in preferences before loading IntroVideo.
	/// </summary>
	public void LoadIntroVideo() {
		Debug.LogError("loading introvideo from scene");
		DestroyImmediate(i18n.gameObject);
		DestroyImmediate(Level.BackgroundMusic);
		DestroyImmediate(Menu.BackgroundMusic);
		PlayerPreferences.SetString("subtitletoplay","intro_final");
		PlayerPreferences.SetString("videotoplay","https://www.youtube.com/watch?v=VaedJ2nJhKU");
		PlayerPreferences.SetString("sceneaftervideo","MultiplayerLoader");
		PlayerPreferences.Save();
		SceneManager.LoadScene("IntroVideo");
	}
	private void Awake() {
		if(!Awaken) FirstAwake();
		// The level of the scene before is let go; only a level scene that builds its own sets it.
		level = null;
		if(UserManager.Instance == null) return;
		TimeSinceLevelStart = 0f;

		//Dimensions of the screen area in world dimensions
		Height = 2f * Camera.main.orthographicSize;
		Width = Height * Camera.main.aspect;

		SpawnTranslator();

		// Every scene except ChooseControls, IntroVideo and EntryScene needs a saved control type.
		// Without one the user goes to ChooseControls and the rest of setup is skipped.
		if (!DefinedControls() && !SceneWithoutControls())
		{
			SceneManager.LoadScene("ChooseControls");
			return; 
		}

		// While NextOnTutorial returns true, no level or menu is built here.
		if (TutorialManager.Instance.NextOnTutorial())
			Debug.Log("Loading tutorial");
		else
		{
			Debug.Log("Tutorial was completed, sceneType:" + sceneType);
			if (GameObject.Find("StoryController"))
			{
				Story = GameObject.Find("StoryController").GetComponent<StoryController>();
			}
			
			CameraHeight = 2F * Camera.main.orthographicSize;
			CameraWidth = CameraHeight * Camera.main.aspect;

			if (sceneType == SceneType.LEVEL) {
				if(UserManager.Instance.User == null) return;
				UserManager.Instance.User.Status = User.Statuses.InGame;
				// Reading player spawns it now, before NextLevel is checked, so a player exists
				// even when no level follows.
				Transform playerTransform = player.transform;				
				if(Level.NextLevel == null) {
					Debug.Log("Error: No Next Map");
					return;
				} else {
					
					Debug.Log("Next Map: " + Level.NextLevel.Map);
					Debug.Log("Next level: " + Level.NextLevel.LevelNumber);
					
					if(MapManager.Instance.Obstacles == null || MapManager.Instance.Obstacles.Length == 0) {
						Debug.LogError("No obstacles defined, fix before playing");
					}
					// The pending NextLevel request supplies the level number, map, wave and
					// score. It is cleared afterwards so that only one level uses the request.
					level = new Level(
						this,
						Level.NextLevel.LevelNumber,
						Level.NextLevel.Map,
						Level.NextLevel.WaveNumber,
						Level.NextLevel.Score,
						playerTransform.GetComponent<Player>(),
						MapManager.Instance.Obstacles
					);
					// Level pause events come back through OnPause, which acts on the
					// RepairOverlay and TextOverlay keys.
					level.Pause += OnPause;
					SpawnCursorHider();
					Level.NextLevel = null;
				}
				// Each scene type destroys the other type's music and creates its own only if it
				// is missing. DontDestroyOnLoad keeps that music playing without a restart across
				// consecutive scenes of the same type.
				if(Menu.BackgroundMusic != null) {
					Destroy(Menu.BackgroundMusic);
				}
				if(Level.BackgroundMusic == null) {
					Level.BackgroundMusic = Instantiate((Resources.Load("LevelBackgroundMusic"))) as GameObject;
					Level.BackgroundMusic.GetComponent<AudioSource>().volume = 0.4f;
					DontDestroyOnLoad(Level.BackgroundMusic);
				}
				menu = null;
			}
			else if (sceneType == SceneType.MENU) {
				menu = new Menu(this);
				level = null;
				if(Level.BackgroundMusic != null) {
					Destroy(Level.BackgroundMusic);
				}
				if(Menu.BackgroundMusic == null) {
					Menu.BackgroundMusic = Instantiate((Resources.Load("MenuBackgroundMusic"))) as GameObject;
					Menu.BackgroundMusic.GetComponent<AudioSource>().volume = 0.4f;
					DontDestroyOnLoad(Menu.BackgroundMusic);
				}
				// Menus show the cursor; in levels a CursorHider is spawned instead, but only
				// under Controllers control.
				Cursor.visible = true;
			}

			// ButtonController is static and only replaced when the scene has one, so otherwise it
			// keeps the earlier scene's reference.
			if (GameObject.Find("ButtonController") != null)
			{
				ButtonController = GameObject.Find("ButtonController").GetComponent<ButtonController>();
			}
		}
	}
	private void Start() {
		w = Screen.width;
		realWidth = w;
		if(!Started) FirstStart();
		// These subscriptions pair with the removals in OnDestroy; without that pairing the static
		// events would keep calling destroyed scenes.
		Achievements.achievementUnlocked += ShowAchievement;
		Achievements.achievementClaimed += AchievementClaimed;
		// A level scene whose Awake stopped early has no level to start.
		if(sceneType == SceneType.LEVEL && level != null) {
			level.Start();
			// AfterStart is invoked by name 0.1 s later, so renaming that method stops the call
			// without a compile error.
			Invoke("AfterStart", 0.1F);
		}
	}
	private void AfterStart() {
		if(sceneType == SceneType.LEVEL) {
			level.AfterStart();
		}
	}
	private void Update () {
		// The back input only counts when BackButtonScene is set. The pause key only pauses a
		// running level that is not already paused.
		if(!string.IsNullOrEmpty(BackButtonScene)) {
			if(InputMine.IsBackPressed()) {
				OnBackButton();
			}
		}
		
		if (level != null && !IsPaused() && InputMine.IsPausePressed())
		{
			level.OnPause(true, "ManualPauseKey");
		}
		if(!IsPaused()) TimeSinceLevelStart += Time.deltaTime;
	}

	
	static public void DefineControls() {
		// Compares against the enum names that SwitchControls writes, so the two stay in step.
		if(PlayerPreferences.GetString("Controls") == "Controllers") {
			Control = Controls.Controllers;
		} else if(PlayerPreferences.GetString("Controls") == "Touch") {
			Control = Controls.Touch;
		}
	}
	static public void SetupControls() {
	}
	private void SpawnCursorHider() {
		if(Control != Controls.Controllers) return;
		new GameObject("CursorHider", typeof(CursorHider));
	}
	/// <summary>
	/// The first call only stores the i18n.i instance. Later calls translate the scene, except in
	/// ChooseControls, which IsSceneWithManualTranslation excludes.
	/// </summary>
	private void SpawnTranslator() {
		if (i18n == null) {
			i18n = i18n.i;
		} else {
			if (!IsSceneWithManualTranslation())
				i18n.TranslateScene();
		}
	}

	/// <summary>
	/// Local spawn for a request from the network. It applies the same level rules as SpawnPickup
	/// but returns nothing. The level is set on the loaded prefab's component before the instance
	/// is made.
	/// </summary>
	public void SpawnPickupFromNetwork(Item.Types Type, int Level, float x, float y) {
		GameObject ItemObj = Resources.Load<GameObject>("Item-"+Type.ToString());
		PickupItem ItemComponent = ItemObj.GetComponent<PickupItem>();
		// SpreadFire ignores the requested level and takes the player's FireFormation level. Other
		// items are dropped when the player already has that level or higher. Example: a player at
		// Speed 2 gets nothing for a Speed 2 request, and a level 3 pickup for a Speed 3 request.
		int CurrentLevel = level._player.GetLevelOfPickupItem(Type);
		if(Type == Item.Types.SpreadFire) {
			CurrentLevel = level._player.GetLevelOfPickupItem(Item.Types.FireFormation);
			Level = CurrentLevel;
		} else if(Level <= CurrentLevel) {
			Debug.Log("Don't spawn item, player already has level " + CurrentLevel + " of this item");
			return;
		}
		ItemComponent.SetLevel(Level);
		// The pickup hangs from a parachute rotated 90 degrees about z, placed 2 units back along
		// the parachute's local x.
		GameObject Parachute = (GameObject) Instantiate(Resources.Load("Parachute"),new Vector3(x, y, 0),Quaternion.Euler(new Vector3(0,0,90)));
		GameObject ItemInstance = Instantiate(ItemObj, Vector3.zero, new Quaternion(0,0,0,0));
	    ItemComponent = ItemInstance.GetComponent<PickupItem>();
		ItemInstance.transform.parent = Parachute.transform;
		ItemInstance.transform.localPosition = new Vector3(-2, 0, -0.1F);
		Debug.Log("Spawn pickup item at x:" + x);
	}
	
	public PickupItem SpawnPickup(Item.Types Type, int Level, float x, float y) {
		// In online multiplayer this only sends the request and returns null; callers get a
		// component only from an offline spawn.
		if(PhotonNetwork.connected && UserManager.Instance.PlayingMultiplayer) {
			NetworkManager.Instance.SendSpawnPickup(Type, Level, x, y);
			return null;
		} else {
			GameObject ItemObj = Resources.Load<GameObject>("Item-"+Type.ToString());
			PickupItem ItemComponent = ItemObj.GetComponent<PickupItem>();
			
			int CurrentLevel = level._player.GetLevelOfPickupItem(Type);
			if(Type == Item.Types.SpreadFire) {
				CurrentLevel = level._player.GetLevelOfPickupItem(Item.Types.FireFormation);
				Level = CurrentLevel;
			} else if(Level <= CurrentLevel) {
				Debug.Log("Don't spawn item, player already has level " + CurrentLevel + " of this item");
				return null;
			}
			
			ItemComponent.SetLevel(Level);
			GameObject Parachute = (GameObject) Instantiate(Resources.Load("Parachute"),new Vector3(x, y, 0),Quaternion.Euler(new Vector3(0,0,90)));
			GameObject ItemInstance = Instantiate(ItemObj, Vector3.zero, new Quaternion(0,0,0,0));
			ItemComponent = ItemInstance.GetComponent<PickupItem>();
			
			ItemInstance.transform.parent = Parachute.transform;
			ItemInstance.transform.localPosition = new Vector3(-2, 0, -0.1F);
			Debug.Log("Spawn pickup item at x:" + x);
			
			return ItemComponent;
		}
	}
	
	public PickupItem SpawnPickup(Item.Types Type, int Level) {
		// X is uniform in [-(W-1)/2, -(W-1)/2 + W-2) and y is 2 units above the map's top edge.
		// Example: width 20 gives x in [-9.5, 8.5), and height 10 gives y = 7.
		float randomX = -(MapManager.Instance.MapWidth - 1f) / 2f + UnityEngine.Random.value * (MapManager.Instance.MapWidth - 2f);
		float y = MapManager.Instance.MapHeight / 2f + 2F;
		return SpawnPickup(
			Type, 
			Level, 
			randomX,
			y
		);
	}
	
	private void OnBackButton() {
		if(BackButtonScene != null && BackButtonScene != "") {
			SceneManager.LoadScene(BackButtonScene);
		}
	}
	
	public void Win(bool FirstTimeToFinishThisLevel) {
		// A first completion with at least one prize shows the prize overlay and adds any prize
		// planes to the hangar. Any other win shows the plain win overlay.
		JSONArray Prizes = level.data.GetPrizes();
		if(FirstTimeToFinishThisLevel && Prizes.Count > 0) {
			OverlayController OC = Instantiate(new GameObject("PrizesOverlayController",typeof(OverlayController))).GetComponent<OverlayController>();
			OC.SetType(OverlayController.Types.Prize);
			OC.SetPrizes(Prizes);
			SaveAirplaneInHanger(Prizes);
		} else {
			OverlayController OC = Instantiate(new GameObject("WinOverlayController",typeof(OverlayController))).GetComponent<OverlayController>();
			OC.SetType(OverlayController.Types.Win);
		}
	}
	
	public void Lose() {
		OverlayController OC = Instantiate(new GameObject("LoseOverlayController",typeof(OverlayController))).GetComponent<OverlayController>();
		OC.SetType(OverlayController.Types.Lose);
	}
	
	/// <summary>
	/// The parameter shadows the field, hence this. The overlay itself appears 0.6 s later, through
	/// level.OnPause and then OnPause.
	/// </summary>
	public void Repair(bool RepairOverlayAnimation = true) {
		Debug.Log("Repair:"+RepairOverlayAnimation);
		this.RepairOverlayAnimation = RepairOverlayAnimation;
		Invoke("ShowRepairOverlay", 0.6f);
	}

	private void ShowRepairOverlay() {
		level.OnPause(false, "RepairOverlay");
	}

	/// <summary>
	/// Handler for level.Pause; the key names the overlay that caused the pause.
	/// </summary>
	private void OnPause(bool ByPlayer, string key) {
		Debug.Log("Scene.OnPause "+ key);
		if(key == "RepairOverlay") {
			OverlayController OC = Instantiate(new GameObject("RepairOverlayController", typeof(OverlayController))).GetComponent<OverlayController> ();
			if(RepairOverlayAnimation == false) {
				OC.ForceNoFade();
			}
			OC.SetType(OverlayController.Types.Repair);
		} else if(key == "TextOverlay") {
			ActiveTextOverlay.Resume();
		}
	}

	private OverlayController ActiveTextOverlay;
	/// <summary>
	/// If the game is already paused, the new overlay starts paused too. level.OnPause then gets
	/// the TextOverlay key, which OnPause answers by resuming this overlay.
	/// </summary>
	public OverlayController ShowTextOverlay(string title, string text) {
		ActiveTextOverlay = Instantiate(new GameObject("TextOverlayController", typeof(OverlayController))).GetComponent<OverlayController> ();
		ActiveTextOverlay.SetType(OverlayController.Types.Text);
		i18n.TranslateGameObject (ActiveTextOverlay.Overlay.gameObject);

		((TextOverlay)ActiveTextOverlay.Overlay).SetTitle(i18n.t(title));
		((TextOverlay)ActiveTextOverlay.Overlay).SetText(i18n.t(text));

		if (IsPaused ()) {
			ActiveTextOverlay.Pause ();
		}

		level.OnPause(false, "TextOverlay");
		return ActiveTextOverlay;
	}

	public OverlayController ShowConfirmOverlay(string title, string text) {
		OverlayController OC = Instantiate(new GameObject("ConfirmOverlayController", typeof(OverlayController))).GetComponent<OverlayController> ();
		OC.SetType(OverlayController.Types.Confirm);
		((ConfirmOverlay)OC.Overlay).SetTitle(i18n.t(title));
		((ConfirmOverlay)OC.Overlay).SetText(i18n.t(text));
		return OC;
	}
	
	
	/// <summary>
	/// Only prizes with type "plane" are stored. Their value must be a PlaneType name, since
	/// Enum.Parse throws otherwise.
	/// </summary>
	private void SaveAirplaneInHanger(JSONArray Prizes) {
		foreach(JSONNode Prize in Prizes) {
			if(Prize["type"].Value == "plane") {
				UserManager.Instance.User.hangar.AddPlane((PlaneType)Enum.Parse(typeof(PlaneType), Prize["value"].Value));
			}
		}
	}
	
	private void ShowMapOverview() {
		SceneManager.LoadScene("LevelSelection");
	}

	/// <summary>
	/// When a MessageController exists, the text goes to it and time and delay are ignored.
	/// Otherwise the previous GameMessage is replaced, hidden for delay seconds and destroyed after
	/// time seconds, both counted from now; 0 means no delay or no expiry. Example: delay 1 and
	/// time 3 show the text from 1 s to 3 s.
	/// </summary>
	public void ShowMessage(string text, float time = 0F, float delay = 0F) {
		GameObject messageController = GameObject.Find("MessageController");
		if (messageController != null) {
			DisplayMessage(text);
		}
		else {
			if(GameMessage) {
				Destroy(GameMessage);
			}
			GameMessage = (GameObject) Instantiate(Resources.Load("GameMessage"));
			GameMessage.transform.parent = Camera.main.transform;
			GameMessage.transform.localPosition = new Vector3(0, 0, 9);
			if(delay != 0F) {
				GameMessage.GetComponent<Renderer>().enabled = false;
				Invoke("ShowDelayedGameMessage", delay);
			}
			
			GameMessage.GetComponent<TextMeshPro>().text = text;
			if(time != 0F) Destroy(GameMessage, time);
		}
	}
	/// <summary>
	/// Acts on whichever message is current when the delay ends.
	/// </summary>
	private void ShowDelayedGameMessage() {
		GameMessage.GetComponent<Renderer>().enabled = true;
	}
	
	public GameObject SpawnPlaneSprite(PlaneType type)
	{
		return (GameObject) Instantiate(Resources.Load("Hangar-"+type), Vector3.zero, new Quaternion(0,0,0,0));
	}

	public WaveController SpawnWaveController() {
		GameObject WaveController = (GameObject) Instantiate(Resources.Load("WaveController"));
		WaveController.transform.parent = transform;
		return WaveController.GetComponent<WaveController>();
	}
	
	public static void DisplayMessage(string text) {
		GameObject MessageController = GameObject.Find ("MessageController");
		MessageController.GetComponent<MessageController> ().Spawn (text);
	}
	public void DeleteAllEnemies() {
		DestroyObjects(GameObject.FindGameObjectsWithTag("Enemy"));
		DestroyObjects(GameObject.FindGameObjectsWithTag("Cannon"));
		DestroyObjects(GameObject.FindGameObjectsWithTag("Balloon"));
	}
	private void DestroyObjects(GameObject[] objects) {
		for(var i = 0 ; i < objects.Length ; i++) {
			Destroy(objects[i]);
		}
	}
	
	/// <summary>
	/// Clears saved data and the user, then clears Started so controls and volume are loaded again
	/// on the next Start; Awaken stays set.
	/// </summary>
	public static void ResetGame() {	
		PlayerPreferences.DeleteSaveDevice();
		PlayerPreferences.Save();
		UserManager.Instance.ResetUser();
		
		Started = false;

		SceneManager.LoadScene("MultiplayerLoader");
	}
	

	//Helper Functions
	public void SpawnCross(Vector3 point) {
	}

    public static bool IsSceneWithManualTranslation() {
	    return Application.loadedLevelName == "ChooseControls";
    }

	private static bool DefinedControls() {
		return !string.IsNullOrEmpty(PlayerPreferences.GetString("Controls"));
	}

	private static bool SceneWithoutControls() {
		return Application.loadedLevelName == "ChooseControls" || Application.loadedLevelName == "IntroVideo" || Application.loadedLevelName == "EntryScene";
	}
	
	/// <summary>
	/// True only for a user with a non-empty name and an avatar other than None.
	/// </summary>
	public static bool IsCompleteUser() {
		if(UserManager.Instance == null) {
			return false;
		}
		if(UserManager.Instance.User == null) {
			return false;
		}
		return UserManager.Instance.User != null 
			&& !string.IsNullOrEmpty(UserManager.Instance.User.Name) 
			&& UserManager.Instance.User.Avatar != User.Avatars.None;
	}
	
	/// <summary>
	/// Saves the enum name, which DefineControls matches, then applies it at once.
	/// </summary>
	static public void SwitchControls(Controls Control) {
		PlayerPreferences.SetString("Controls", Control.ToString());
		PlayerPreferences.Save();
		
		DefineControls();
		SetupControls();
	}

	/// <summary>
	/// The game's own pause flag, not Unity's Time.timeScale; IsPaused is true only when it is
	/// exactly 0.
	/// </summary>
	public static float TimeScale = 1f;
	/// <summary>
	/// A pause not made by the player always stops time. A player's pause stops time only in single
	/// player, so multiplayer keeps running behind the pause overlay. Only player pauses show an
	/// overlay.
	/// </summary>
	public static void Pause(bool ByPlayer) {
		if(!UserManager.Instance.PlayingMultiplayer || !ByPlayer) {
			TimeScale = 0f;
		}
		if(ByPlayer) {
			OverlayController OC = Instantiate(new GameObject("PauseOverlayController", typeof(OverlayController))).GetComponent<OverlayController> ();
			OC.SetType(UserManager.Instance.PlayingMultiplayer ? OverlayController.Types.MultiplayerPause : OverlayController.Types.Pause);
			i18n.TranslateGameObject (OC.OverlayObj);
		}
	}
	
	public static void Resume() {
		TimeScale = 1f;
	}
	
	public static bool IsPaused() {
		return TimeScale == 0f;
	}
	
	public static void LogInScreen(string message) {
		GameObject DebugMessageObj = GameObject.Find("DebugMessage");
		if(DebugMessageObj == null) {
			// The new object is renamed because Instantiate adds "(Clone)" to the name, and later
			// calls find it by the name DebugMessage.
			DebugMessageObj = (GameObject) Instantiate(Resources.Load("DebugMessage"));
			DebugMessageObj.name = "DebugMessage";
			DebugMessageObj.GetComponent<TextMeshPro>().text = message;
			DebugMessageObj.transform.parent = Camera.main.transform;
			DebugMessageObj.transform.localPosition = new Vector3(DebugMessageObj.transform.position.x, DebugMessageObj.transform.position.y, 1);
		} else {
			GameObject.Find("DebugMessage").GetComponent<TextMeshPro>().text = message;
		}
	}
	
	public static void SetOverallVolume(float volume)
	{
		PlayerPreferences.SetFloat("OverallVolume", volume);
		PlayerPreferences.Save();
		AudioListener.volume = volume;
	}
	
	public void ShowAchievement(Achievement achievement) {
		GameObject AchievementPopupObj = (GameObject) Instantiate(Resources.Load("Achievement"));
		AchievementPopupObj.transform.parent = Camera.main.transform;
		AchievementPopupObj.GetComponent<AchievementPopup>().SetAchievement(achievement);
	}

	private void AchievementClaimed(Achievement achievement) {
		Debug.Log("Scene.AchievementClaimed");
		UserManager.Instance.User.Diamonds += achievement.Diamonds;
		UserManager.Instance.SaveUser(true);
	}

	private void OnDestroy() {
		Achievements.achievementUnlocked -= ShowAchievement;
		Achievements.achievementClaimed -= AchievementClaimed;
	}
	
	public static void ShakeCamera(float time = 0.2F, float factor = 1F) {
		if(Camera.main.GetComponent<CameraLock>() != null) {
			Camera.main.GetComponent<CameraLock>().Shake(time, factor);
		}
	}
	
	private void OnApplicationPause(bool pauseStatus) {
		Debug.LogError("OnAplicationPause:"+pauseStatus);
		// Runs for either pauseStatus value and pauses a running level unless the game is already
		// paused.
		if(level != null && !IsPaused()) {
			level.OnPause(true, "OnApplicationPause");
		}
	}
	private void OnApplicationFocus(bool focusStatus) {
		Debug.LogError("on application focus:"+focusStatus);
	}
	
	private void OnApplicationQuit() {
		UserManager.Instance.SaveUser(false);
	}
}
