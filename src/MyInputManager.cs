/*
 * Static hub that joins Rewired input for a single player with a set of platform events: each
 * raiser method invokes its matching event only when it has subscribers, so native or UI code can
 * call in and other scripts react. The lazily built singleton from Instance fetches the Rewired
 * player in its constructor, and the static button and axis queries dereference that player, so
 * Instance must be read before them. The menu, navigation and select queries share one cooldown
 * deadline, nextFire, so a press accepted by any of them blocks all of them until the delay
 * passes. Android TV detection is cached after its first query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyInputManager
{
	private static int playerId = 0; // The Rewired Player
	/// <summary>
	/// Assigned only in the constructor, so it stays null until Instance has been read, and any
	/// static query before that throws a NullReferenceException.
	/// </summary>
	private static Rewired.Player player;
	
	public static bool videoTouched=false;

	public static event Action OnVideoWatched;

	public static void videoWatched()
	{
		// Invoking an event with no subscribers would throw, so most raisers below use this same
		// null check.
		if (OnVideoWatched!=null)
		{
			OnVideoWatched();
		}
	}
	
	public static bool isVideoAdAvailable=false;
	/// <summary>
	/// Per-instance flag that defaults to false; the constructor never sets it true, so only
	/// setAccelorometer can enable it.
	/// </summary>
	private bool supportAcc;

	public static event Action<string> OnSubtitle;

	public static event Action<string> OnPlayVideo;

	public static event Action OnStopVideo;

	public static event Action OnVideoEnded;

	public static void Subtitle(string subtitle)
	{
		if (OnSubtitle != null)
		{
			OnSubtitle(subtitle);
		}
	}

	public static void PlayVideo(string path)
	{
		if (OnPlayVideo != null)
		{
			OnPlayVideo(path);
		}
	}

	public static void StopVideo()
	{
		if (OnStopVideo != null)
		{
			OnStopVideo();
		}
	}

	public static void VideoEnded()
	{
		if (OnVideoEnded != null)
		{
			OnVideoEnded();
		}
	}
		
	public static event Action OnCheckVideoAvailable;

	public static void CheckVideoAvailable()
	{
		if (OnCheckVideoAvailable != null)
		{
			OnCheckVideoAvailable();
		}
	}


	public static event Action OnDisplayVideoAd;
	
	public static void displayVideoAd()
	{
		if (OnDisplayVideoAd != null) {
			Debug.LogError("2displaying video ad");
			OnDisplayVideoAd ();
		}
	}	
	public static bool amazon = false;
	public static bool isSamsungApp = false;
	public static bool isOuya = false;
	public static bool isOculus=false;


	/// <summary>
	/// True for any device model containing the substring AFT; the match is case-sensitive.
	/// </summary>
	public static bool isAmazonAFTB {
		get {
			
			if (UnityEngine.SystemInfo.deviceModel.Contains ("AFT") == true)
				return true;
			
			return false;
		}
	}

	static bool tvdetected = false;
	static bool tvresult = false;

	public static bool isAndroidTV {
		get {
			return detectTv ();
		}
	}

	/// <summary>
	/// The first call asks Android's UI mode service for the current mode type and compares it with
	/// Configuration.UI_MODE_TYPE_TELEVISION. Later calls return the cached result. tvdetected is
	/// set before the Java calls, so if they throw, later calls return false without retrying.
	/// </summary>
	static bool detectTv()
	{
		if (tvdetected)
		{
			return tvresult;
		}
		tvdetected = true;

		using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var UI_MODE_SERVICE = new AndroidJavaClass("android.content.Context").GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");
			int uiType = activity.Call<AndroidJavaObject>("getSystemService", UI_MODE_SERVICE).Call<int>("getCurrentModeType");
			if(new AndroidJavaClass("android.content.res.Configuration").GetStatic<int>("UI_MODE_TYPE_TELEVISION") == uiType)
			{
				Debug.LogError ("############ This is an AndroidTV device");
				tvresult=true;
			}
			else
			{
				Debug.LogError ("@@@@@@@@@@@@ This is NOT an AndroidTV device");
				tvresult=false;
			}
			return tvresult;
		}
	}
		

	public static bool isForumAllowed {
		get {
			return !isTV;
		}
	}

	public static bool isTV {
		get {
			// Short-circuit evaluation means the Android query in detectTv only runs when isOuya
			// and isAmazonAFTB are both false.
			return isOuya || isAmazonAFTB || isAndroidTV || isAppleTV;
		}
	}
	
	public static bool isAppleTV {
		get {
			return false;
		}
	}
	
	public static event Action<string> OnPing;

	public static void Ping(string ip)
	{
		if (OnPing != null)
		{
			OnPing (ip);
		}
	}
	

	public static event Action<string> alertButtonClickedEvent;

	public static void alertButtonClicked(string buttonYes)
	{
		if (alertButtonClickedEvent!= null) {
			alertButtonClickedEvent (buttonYes);
		}
	}

	public static Dictionary<string ,int> pingInfo=new Dictionary<string, int>();

	public static event Action alertCancelledEvent;
	
	public static void alertCancelledClicked()
	{
		if (alertCancelledEvent != null) {
			alertCancelledEvent ();
		}
	}

	public static event Action<string,string,string,string> OnDisplayPrompt;

	/// <summary>
	/// Shows a Prime31 Android alert directly instead of raising OnDisplayPrompt, and shows nothing
	/// on Oculus. A null or empty buttonNo gives a single-button alert. Answers come back through
	/// alertButtonClicked and alertCancelledClicked, which the constructor hooks to the Prime31
	/// manager events.
	/// </summary>
	public static void DisplayPrompt(string title,string message,string buttonYes,string buttonNo)
	{
		if (!isOculus) {
			if (string.IsNullOrEmpty (buttonNo)) {
				Prime31.EtceteraAndroid.showAlert (title, message, buttonYes);
			} else {
				Prime31.EtceteraAndroid.showAlert (title, message, buttonYes, buttonNo);
			}
		}
	}
	
	public static event Action OnDisplayReview;
	
	public static void DisplayReview()
	{
		if (OnDisplayReview != null) {
			OnDisplayReview ();
		}
	}
	

	public static event Action OnDisplayKeyboard;
	
	public static void DisplayKeyboard()
	{
		if (OnDisplayKeyboard != null) {
			OnDisplayKeyboard ();
		}
	}

	public static event Action OnBackButtonPressed;
	
	/// <summary>
	/// Raises OnBackButtonPressed, which the constructor wires to ListenBackButton so that
	/// backPressed becomes true.
	/// </summary>
	public static void NativePress()
	{
		if (OnBackButtonPressed != null) {
			OnBackButtonPressed ();
		}
	}

	public static event Action OnQuitPressed;
	
	public static void QuitPressed()
	{
		if (OnQuitPressed != null) {
			OnQuitPressed ();
		}
	}

	bool supportsTouch = true;
	/// <summary>
	/// Private, so it runs only through Instance. It binds Rewired player playerId, logs every
	/// connected controller and subscribes the back, quit and alert handlers.
	/// </summary>
	private MyInputManager ()
	{
		Debug.Log ("creating InputManager, should be called from a Start, Awake or Update the first time so that we can read the playerprefs");
		player = Rewired.ReInput.players.GetPlayer(playerId);
		foreach(Rewired.Controller controller in player.controllers.Controllers)
		{
			Debug.LogError ("controller:" + controller.hardwareName + " id:" + controller.hardwareIdentifier);
			
		}
		// Makes Unity report accelerometer and gyro readings relative to the current screen
		// orientation.
		Input.compensateSensors=true;


		OnBackButtonPressed += ListenBackButton;
		OnQuitPressed+=Quit;

		Debug.Log ("checking if isTV:"+isTV);


		OnBackButtonPressed += ListenBackButton;
		OnQuitPressed+=Quit;
		
		// listen for events on the manager object
		Prime31.EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;
		Prime31.EtceteraAndroidManager.alertCancelledEvent += alertCancelledClicked;

	
		Debug.Log ("checking for device sensors");
		//capability check
		try {	
			// Outside the editor supportAcc also keeps its default false, so this branch changes
			// nothing there.
			if (Application.isEditor) {
				supportAcc = false;		
			}	
			Debug.Log ("supportsAccelerometer:" + supportAcc);
			// Any exception is swallowed, and supportsTouch then keeps its default of true.
			supportsTouch = Input.touchSupported;
			Debug.Log ("multitouch:" + supportsTouch);
		} catch (Exception) {
		}
	}

	public bool supportsAccelerometer ()
	{
		return supportAcc;
	}

	public void setAccelorometer (bool enabled)
	{
		supportAcc = enabled;
	}
		
	public bool supportsTouchScreen ()
	{
		return supportsTouch;
	}

	static void ListenBackButton()
	{
		backPressed = true;
	}

	static void Quit()
	{
		Application.Quit ();
	}

	static string backButton="Back";
	
	static string menuButton = "Menu";
	
	static string bombButton = "Bomb";
	
	public static bool canHaveHardwareJoystick=true;
	
	static bool backPressed = false;
	
	static float fireRate = 0.4f;
		
	
	/// <summary>
	/// Shared deadline in unscaled real time, so pausing via Time.timeScale does not freeze it. A
	/// press accepted by any menu, navigation or select query blocks all of them until it passes.
	/// </summary>
	static float nextFire=0f;
	
	static float nextBack=0f;

	public static bool isNotChatting = true;

	public static float menuRate=0.4f;

	/// <summary>
	/// These two have no cooldown and do not touch nextFire.
	/// </summary>
	public static bool IsBombPressed()
	{
		return player.GetButtonDown(bombButton);
	}

	public static bool IsBackPressed ()
	{
		return player.GetButtonUp(backButton);
	}

	public static bool isMenuPressed ()
	{
		// Example: a menu release at realtime 10.0 sets nextFire to 10.4 (fireRate 0.4), so every
		// cooldown query returns false until realtime passes 10.4.
		if (Time.realtimeSinceStartup > nextFire) {
			bool ret = player.GetButtonUp (menuButton);
				
			if (ret) {
				nextFire = Time.realtimeSinceStartup + fireRate;
			}
			return ret;
		}
		return false;
	}

	public static bool isChatDisplayPressed()
	{
		return false;
		}

	public static bool nextPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
			if (Time.realtimeSinceStartup > nextFire) {
				// Right or down past the 0.2 dead zone counts as next. A stick held there returns
				// true again each time a poll comes after the menuRate delay, about every 0.4 s by
				// default.
				if (player.GetAxis ("Nav Horizontal") > 0.2f || player.GetAxis ("Nav Vertical") < -0.2f) {
						nextFire = Time.realtimeSinceStartup + menuRate;
					return true;
					}
			}
			return false;
		}
		return false;
	}



	public static bool prevPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
			if (Time.realtimeSinceStartup > nextFire) {
				// The mirror of nextPressed: left or up past 0.2 counts as previous.
				if (player.GetAxis("Nav Horizontal") < -0.2f || player.GetAxis ("Nav Vertical") > 0.2f) {
					nextFire = Time.realtimeSinceStartup + menuRate;
					return true;
				}
			}
			return false;
		}
		return false;
	}
	
	
	public static bool rightPressed ()
	{
		// Each directional query uses the 0.2 threshold and restarts the shared cooldown with
		// menuRate.
		if (Time.realtimeSinceStartup > nextFire)
		if (player.GetAxis("Nav Horizontal") > 0.2f) {
				nextFire = Time.realtimeSinceStartup + menuRate;
				return true;
			}
		return false;
	}
	
	public static bool leftPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
				
			if (player.GetAxis ("Nav Horizontal") < -0.2f) {
				nextFire = Time.realtimeSinceStartup + menuRate;
				return true;
			}
		}
		return false;
	}
	
	public static bool upPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
				
			if (player.GetAxis ("Nav Vertical") > 0.2f) {
				nextFire = Time.realtimeSinceStartup + menuRate;
				return true;
			}
		}
		return false;
	}
	
	
	public static bool downPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
				
			if (player.GetAxis ("Nav Vertical") < -0.2f) {
				nextFire = Time.realtimeSinceStartup + menuRate;
				return true;
			}
		}
		return false;
	}

	public static bool selectPressed ()
	{
		if (Time.realtimeSinceStartup > nextFire) {
			// GetButton reports the held state rather than a press edge, so holding Select or Fire
			// yields true again every fireRate seconds.
			bool ret = player.GetButton("Select Menu") || isFirePressed();
			if (ret) {
				nextFire = Time.realtimeSinceStartup + fireRate;
			}
			return ret;
		}
		return false;
	}
	
	
	public static bool isFirePressed ()
	{
		return player.GetButton ("Fire");
	}


	private static MyInputManager instance = null;

	/// <summary>
	/// The first read builds the manager, which binds the Rewired player that all static input
	/// queries rely on.
	/// </summary>
	public static MyInputManager Instance {
		get {
			if (instance == null) 
				instance = new MyInputManager ();
			return instance;
		}
	}



	public float getSensitivity ()
	{
		// Scales with frame time, e.g. 60 fps (deltaTime ≈ 0.0167) gives about 0.25.
		return 15f * Time.deltaTime;
	}

	/// <summary>
	/// Its parameters are not read; it returns the Kb Horizontal axis as is.
	/// </summary>
	public static float GetKbHorizontal(bool ignoreMouse=true,bool ignoreDpad=false,bool reverseKeys=false)
	{
		return player.GetAxis ("Kb Horizontal");
	}

	public static float GetHorizontal (bool ignoreMouse=true,bool ignoreDpad=false,bool reverseKeys=false)
	{
		// Rewired's axis wins whenever it is nonzero. Otherwise, with the default ignoreMouse =
		// true, the result is 0. Only with ignoreMouse = false does it fall back to Unity's legacy
		// Mouse X. The other two flags do not affect the result.
		float x = player.GetAxis ("Move Horizontal");
		if (x != 0)
			return x;
		
		
		if (ignoreMouse) {
			return x;
		}
		
		if (x != 0) {
			return x;
		}		
		
		return Input.GetAxis ("Mouse X");
	}

	public static float GetVertical (bool ignoreMouse=true,bool ignoreDpad=false)
	{
		// Same fallback order as GetHorizontal, using Move Vertical and Mouse Y.
		float y = player.GetAxis ("Move Vertical");
		if (y != 0)
			return y;
		
		if (ignoreMouse) 
				return y;
		
		if (y != 0) {
			return y;
		}	
		return Input.GetAxis ("Mouse Y");
		
	}



	

	public static bool usingHardwareJoystick ()
	{
		
		// False either when hardware joysticks are switched off by the flag or when Rewired
		// reports no joysticks.
		if (!canHaveHardwareJoystick)
			return false;
		
		if (Rewired.ReInput.controllers.joystickCount == 0)
			return false;

		return true;
		
	}

	public static bool supportsVibration ()
	{
		return SystemInfo.supportsVibration;
	}

	public void Vibrate ()
	{
		if (supportsVibration ()) {
			Handheld.Vibrate ();
		}
	}

	public static void OpenURL (string url)
	{
		// Opens the page in the Prime31 Android web view rather than through Application.OpenURL.
		Prime31.EtceteraAndroid.showWebView(url);

	}
}
