/*
 * Shows in-game tutorial hints: a speaker figure fades in, then a text cloud, then a typed,
 * translated message, optionally with a shade and an arrow at a point. Entries come from the
 * level's JSON data and fire in three ways: "time" entries are polled every CheckTimeInterval
 * seconds, "wave" entries fire when a wave starts, and "followup" entries are chained when the
 * player presses OK, matched by index against TutorialCount. Data entries are removed from the
 * shared Tutorials array as they start, so each fires once. The level is paused while a message
 * shows and resumed on OK, and TutorialStreakDone is raised when no followup takes over. Static
 * ManualTutorial helpers find or create the controller and show a message that is not taken from
 * level data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSONOld;
using TMPro;
using Rewired;
using System.Linq.Expressions;

/// <summary>
/// Display settings for one message. Position is in the controller's local space, and zero means no
/// highlight. Node is the JSON entry the message came from; it is null for manual tutorials and is
/// used to remove the entry from the list.
/// </summary>
public class Tutorial {
	public Vector2 position;
	public String message;
	public bool ShowButton;
	public JSONNode Node;
	public bool Shade;
	public bool Reversed;
	public bool Arrow;
	public string ShadePrefab;
	
	
	/// <summary>
	/// Used for manual tutorials, which have no Node; the OK button is shown by default.
	/// </summary>
	public Tutorial(float x, float y, String message, bool ShowButton=true, bool Shade=true, bool Reversed=false, bool Arrow=true, string ShadePrefab="") {
		position = new Vector2(x, y);
		this.message = message;
		this.ShowButton = ShowButton;
		this.Shade=Shade;
		this.Reversed=Reversed;
		this.Arrow=Arrow;
		this.ShadePrefab=ShadePrefab;
	}
	
	/// <summary>
	/// Used for data-driven entries; ShowButton defaults to false, but every caller in this class
	/// passes true.
	/// </summary>
	public Tutorial(float x, float y, String message, JSONNode Node, bool ShowButton=false, bool Shade=true, bool Reversed=false, bool Arrow=true, string ShadePrefab="") {
		this.position = new Vector2(x, y);
		this.message = message;
		this.ShowButton = ShowButton;
		this.Node = Node;
		this.Shade=Shade;
		this.Reversed=Reversed;
		this.Arrow=Arrow;
		this.ShadePrefab=ShadePrefab;
	}
	
}

public class TutorialController : MonoBehaviour {
	public GameObject Speaker;
	public GameObject TextCloud;
	public TextMeshPro Message;
	public MyButton ButtonOk;
	public GameObject ShadePrefab;
	public bool HideSpeakerOnStartup = true;
	/// <summary>
	/// Seconds between CheckTutorials polls, which start once level data is loaded.
	/// </summary>
	public float CheckTimeInterval = 1f;
		
	public delegate void OnTutorialStreakDoneEventHandler (TutorialController Controller);
	public event OnTutorialStreakDoneEventHandler TutorialStreakDone;
	
	/// <summary>
	/// Entries not yet shown; stays null until SetData receives loaded data.
	/// </summary>
	private JSONArray Tutorials;
	public Tutorial ActiveTutorial;
	/// <summary>
	/// Slot 0 holds the shade and slot 1 the arrow; either may stay null when switched off.
	/// </summary>
	private GameObject[] Highlights;
	/// <summary>
	/// Number of tutorials started so far. After the first one starts it is 1, so pressing OK looks
	/// for a followup with index 1.
	/// </summary>
	private int TutorialCount;
	

	public virtual void OnTutorialStreakDone(){
		if (TutorialStreakDone != null) {
			TutorialStreakDone(this);
		}
	}
	
	/// <summary>
	/// HideTutorial(false) hides everything without looking for followups, so nothing is chained at
	/// startup.
	/// </summary>
	void Start () {
		ButtonOk.Click += OnOk;
	
		HideTutorial (false);
		
		if (!HideSpeakerOnStartup)
			Speaker.GetComponent<Renderer> ().enabled = true;
		
		if (Scene.level!=null)
			Scene.level.WaveStarted += OnWaveStarted;
		
		if (Scene.level!=null) {
			if (Scene.level.data.IsLoaded)
				SetData (Scene.level.data);
			else
				Scene.level.data.LevelDataLoaded += OnLevelDataLoaded;
		}

	}
	
	/// <summary>
	/// Polling starts immediately (zero delay) once data is loaded; otherwise this waits for
	/// LevelDataLoaded and runs again.
	/// </summary>
	public void SetData(LevelData Data) {
		if (Data.IsLoaded) {
			Tutorials = Data.GetTutorials ();
			InvokeRepeating("CheckTutorials", 0, CheckTimeInterval);
		} else
			Data.LevelDataLoaded += OnLevelDataLoaded;
	}
	
	void OnLevelDataLoaded(LevelData Data) {
		SetData (Data);
	}
	
	
	/// <summary>
	/// An entry with no "device" field matches any control scheme; otherwise its value must equal
	/// the name of Scene.Control.
	/// </summary>
	private Boolean IsRightDevice(JSONObject TutorialNode) {
		return TutorialNode ["device"] == null || (TutorialNode ["device"] != null && TutorialNode ["device"].Value == Scene.Control.ToString ());
	}
	
	
	/// <summary>
	/// &amp;&amp; binds tighter than ||, so in a menu scene every entry passes; in a level the
	/// entry's "wave" must equal the current wave.
	/// </summary>
	private Boolean IsRightWave(JSONObject TutorialNode) {
		return Scene.menu != null || Scene.level!=null && TutorialNode ["wave"].AsInt == Scene.level.GetCurrentWave ();
	}
	
	private void OnWaveStarted(int CurrentWave, int TotalWaves, int EnemyCount) {
		Debug.Log ("TutorialController OnWaveStarted");
		// At most one wave entry is shown per wave start, and only one whose index equals the wave
		// number and whose device matches.
		for(int i=0;i<Tutorials.Count;i++) {
			JSONObject TutorialNode=Tutorials[i].AsObject;
			if (TutorialNode["type"].Value == "wave" && 
					TutorialNode ["index"].AsInt == CurrentWave &&
					IsRightDevice(TutorialNode)) {
				
					// A zero result means "no position" and stays zero so DisplayMessage draws no
					// highlight; any other point is converted from world space to this
					// controller's local space.
					Vector3 Pos = GetTutorialPosition((JSONNode)TutorialNode);
					if (Pos != Vector3.zero)
						Pos = this.transform.InverseTransformPoint(Pos);
					
					Vector2 Position=new Vector2(Pos.x, Pos.y);
					
					// Missing or empty "shade", "reversed" and "arrow" fields fall back to true,
					// false and true.
					StartTutorial(new Tutorial(Position.x, Position.y, TutorialNode["message"].Value, TutorialNode, true, TutorialNode["shade"].Value!=""?TutorialNode["shade"].AsBool:true, TutorialNode["reversed"].Value!=""?TutorialNode["reversed"].AsBool:false, TutorialNode["arrow"].Value!=""?TutorialNode["arrow"].AsBool:true, TutorialNode["shade-prefab"]));
					// One tutorial a wave start; StartTutorial has taken its entry out of the list.
					break;
			}
		}
	}
		
	/// <summary>
	/// Runs repeatedly by InvokeRepeating. A "time" entry fires once the elapsed level time reaches
	/// its "time" value; the 0.001 tolerance lets an entry match at exactly that time.
	/// </summary>
	void CheckTutorials() {
		for(int i=0;i<Tutorials.Count;i++) {
			JSONObject TutorialNode=Tutorials[i].AsObject;
			
			if (TutorialNode["type"].Value == "time") {
				if (TutorialNode["time"].AsFloat < Scene.TimeSinceLevelStart+0.001 && 
						IsRightWave(TutorialNode) &&
						IsRightDevice(TutorialNode)) {
					
					Vector3 Pos = GetTutorialPosition((JSONNode)TutorialNode);
					if (Pos != Vector3.zero)
						Pos = this.transform.InverseTransformPoint(Pos);
					
					Vector2 Position=new Vector2(Pos.x, Pos.y);
					StartTutorial(new Tutorial(Position.x, Position.y, TutorialNode["message"].Value, TutorialNode, true, TutorialNode["shade"].Value!=""?TutorialNode["shade"].AsBool:true, TutorialNode["reversed"].Value!=""?TutorialNode["reversed"].AsBool:false, TutorialNode["arrow"].Value!=""?TutorialNode["arrow"].AsBool:true, TutorialNode["shade-prefab"]));
				}
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Maps named anchors to world positions. "camera-center" and "plane" are shifted down by 1.6
	/// and 3.5 units. Any other name, null included, gives Vector3.zero, which callers treat as no
	/// highlight.
	/// </summary>
	public static Vector3 GetTutorialPosition(String position) {
		if (position == "joystick") {
			return Camera.main.GetComponent<CameraUI> ().GetJoystickPosition ();
		}
		else if (position == "firebutton") {
			return Camera.main.GetComponent<CameraUI> ().GetShootButtonPosition ();
		}
		else if (position == "specialbutton") {
			return Camera.main.GetComponent<CameraUI> ().GetSpecailButtonPosition ();
		}
		else if (position == "camera-center") {
			return Camera.main.transform.position-new Vector3(0f, 1.6f, 0f);
		}
		else if (position == "plane") {
			return Scene.level._player.plane.transform.position-new Vector3(0f, 3.5f, 0f);
		}
		
		return Vector3.zero;
	}
	
	
	
	/// <summary>
	/// "position" can be an object with x and y, used as world coordinates with z 0, or a string
	/// anchor name passed to the static overload. An empty value gives zero.
	/// </summary>
	Vector3 GetTutorialPosition(JSONNode TutorialNode) {
		Debug.Log ("Pos: "+(string)TutorialNode ["position"]);
		
		if (TutorialNode ["position"]=="") 
			return Vector3.zero;
		
		if (TutorialNode ["position"] ["x"] != null && TutorialNode ["position"] ["x"] != "") {
			return new Vector3(TutorialNode ["position"] ["x"].AsFloat, TutorialNode ["position"] ["y"].AsFloat, 0f);
		} 
		else {
			return GetTutorialPosition(TutorialNode ["position"].Value);
		}
	}
	

	
	/// <summary>
	/// Returns true when a followup started, which tells HideTutorial to keep the speaker and cloud
	/// visible.
	/// </summary>
	Boolean CheckFollowupTutorial() {
		if (Tutorials == null)
			return false;
		for(int i=0;i<Tutorials.Count;i++) {
			JSONObject TutorialNode=Tutorials[i].AsObject;
			if (TutorialNode["type"].Value == "followup" && 
					TutorialNode ["index"].AsInt == TutorialCount &&
					IsRightDevice(TutorialNode)) {
				
				Vector3 Pos = GetTutorialPosition((JSONNode)TutorialNode);
				if (Pos != Vector3.zero)
					Pos = this.transform.InverseTransformPoint(Pos);
				
				Vector2 Position=new Vector2(Pos.x, Pos.y);
				
				StartFollowupTutorial(new Tutorial(Position.x, Position.y, TutorialNode["message"].Value, TutorialNode, true, TutorialNode["shade"].Value!=""?TutorialNode["shade"].AsBool:true, TutorialNode["reversed"].Value!=""?TutorialNode["reversed"].AsBool:false, TutorialNode["arrow"].Value!=""?TutorialNode["arrow"].AsBool:true, TutorialNode["shade-prefab"].Value));
				
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A full start: it removes the data entry, then runs the speaker, cloud and message fade
	/// chain.
	/// </summary>
	void StartTutorial(Tutorial tutorial) {
		Debug.Log("StartTutorial");
    
		ActiveTutorial = tutorial;
		if (tutorial.Node != null)
			Tutorials.Remove (tutorial.Node);

		FadeInSpeaker();
		
		TutorialCount++;
	}
	
	/// <summary>
	/// A followup skips both fades and shows its text at once, because the speaker and cloud are
	/// still visible from the previous message.
	/// </summary>
	void StartFollowupTutorial(Tutorial tutorial) {
		ActiveTutorial = tutorial;
		DisplayMessage (false);
		if (tutorial.Node != null)
			Tutorials.Remove (tutorial.Node);
		
		TutorialCount++;
	}
	
	/// <summary>
	/// The level is resumed first. If a followup starts, DisplayMessage pauses it again, and the
	/// streak event is raised only when no followup took over.
	/// </summary>
	public void OnOk(GameObject Button=null) {
		if (Scene.level!=null)
			Scene.level.OnResume(false);
			
		if (HideTutorial ()) {
			OnTutorialStreakDone();
		}
	}
	
	/// <summary>
	/// Starts the chain FadeInSpeaker, then FadeInTextCloud, then DisplayMessage, linked by
	/// FadeIn.Done events. Without a FadeIn on the speaker, the chain goes straight to the cloud.
	/// </summary>
	void FadeInSpeaker() {
		Debug.Log("FadeInSpeaker");
		Speaker.GetComponent<Renderer>().enabled=true;
		FadeIn FadeIn=Speaker.GetComponent<FadeIn>();
		if (FadeIn) {
			FadeIn.ManualStart(0f, false, 4f);
			FadeIn.Done+=new FadeIn.OnDoneEventHandler(FadeInTextCloud);
		} else FadeInTextCloud(false);
	}
	
	/// <summary>
	/// Unsubscribes itself so a later speaker fade does not trigger it twice. The AudioSource is
	/// added on first use and loads its clip from Resources. Unlike the speaker, the text cloud is
	/// expected to carry a FadeIn.
	/// </summary>
	void FadeInTextCloud (Boolean reverse) {
		if (Speaker.GetComponent<FadeIn>() != null )
			Speaker.GetComponent<FadeIn>().Done -= FadeInTextCloud;
		if (GetComponent<AudioSource>() == null)
		{
			gameObject.AddComponent<AudioSource>();
			GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/TextCloud");
		}
		GetComponent<AudioSource>().Play();
		
		TextCloud.GetComponent<Renderer>().enabled=true;
		FadeIn FadeIn=TextCloud.GetComponent<FadeIn>();
		FadeIn.ManualStart(0f, false, 4f);
		FadeIn.Done+=new FadeIn.OnDoneEventHandler(DisplayMessage);
	}
	
	/// <summary>
	/// End of the fade chain. It registers the OK button with the button controller, pauses the
	/// level, shows the message, starts the talking animation, places the highlight when the
	/// position is not zero, and types the translated text.
	/// </summary>
	void DisplayMessage (Boolean reverse) {
		Debug.Log("DisplayMessage");
		if (TextCloud.GetComponent<FadeIn>() != null)
			TextCloud.GetComponent<FadeIn>().Done -= DisplayMessage;
			
		if (ActiveTutorial.ShowButton && Scene.ButtonController != null)
			Scene.ButtonController.Add(ButtonOk);
		
		if (Scene.level!=null)
			Scene.level.OnPause(false, "TutorialController");
			
		if (ActiveTutorial.ShowButton)
			ButtonOk.gameObject.SetActive(true);
			
		Message.GetComponent<Renderer>().enabled=true;
		
		Animator anim=Speaker.GetComponent<Animator>();
		if (anim!=null)
			anim.SetTrigger("Active");
		
		SharkTalk talk=Speaker.GetComponent<SharkTalk>();
		if (talk!=null)
			talk.StartTalking();
		
		// The tutorial's Shade and Arrow flags are inverted to become the NoShade and NoArrow
		// parameters.
		if (ActiveTutorial.position!=Vector2.zero)
			HighlightPoint(ActiveTutorial.position, 1f, !ActiveTutorial.Shade, !ActiveTutorial.Arrow, ActiveTutorial.Reversed, ActiveTutorial.ShadePrefab);
		
		TypingText Text=Message.GetComponent<TypingText>();
		Text.SetText(Scene.i18n.t(ActiveTutorial.message));
		// One subscription, however many messages are shown.
		Text.Done-=new TypingText.OnDoneEventHandler(OnDoneTyping);
		Text.Done+=new TypingText.OnDoneEventHandler(OnDoneTyping);
	
	}
	
	/// <summary>
	/// Runs when typing finishes and returns the speaker to its idle animation.
	/// </summary>
	void OnDoneTyping() {
		Animator anim=Speaker.GetComponent<Animator>();
		if (anim!=null)
			anim.SetTrigger("Idle");
		
		SharkTalk talk=Speaker.GetComponent<SharkTalk>();
		if (talk!=null)
			talk.StopTalking();
	}
	
	
	/// <summary>
	/// Replaces any earlier highlights. The shade comes from the ShadePrefab field if set,
	/// otherwise from the named resource, otherwise from "Tutorial-Shade". The shade is placed 2.5
	/// units above the point, and the arrow 1.5 above and 0.3 nearer in z.
	/// </summary>
	void HighlightPoint(Vector2 pos, float scale=1f, bool NoShade=false, bool NoArrow=false, bool reverseArrow=false, string ShadePrefabName="")
	{
		DestroyHighlights ();
		
		Highlights = new GameObject[2];
		
		
		Vector3 localPos=new Vector3(pos.x, pos.y, -0.3f);
		
		Debug.LogError("noarror:"+NoArrow+" noshade:"+NoShade);
		if (!NoShade) {
			GameObject shadeGo;
			if (ShadePrefab != null)
				shadeGo= Instantiate(ShadePrefab);
			else if (ShadePrefabName!="")
				shadeGo= (GameObject) Instantiate(Resources.Load(ShadePrefabName));
			else
				shadeGo= (GameObject) Instantiate(Resources.Load("Tutorial-Shade"));
				
			shadeGo.transform.parent = transform;
			shadeGo.transform.localScale=new Vector3(scale, scale, 1f);
			shadeGo.transform.localPosition=localPos+new Vector3(0f, 2.5f, 0f);
	
			Highlights[0]=shadeGo;
			
			Debug.LogError("shade name:"+shadeGo.name+" scale:"+shadeGo.transform.localScale+" pos:"+shadeGo.transform.localPosition);
		}
		if (!NoArrow) {
			Debug.LogError("instantiating arrow");
			GameObject ArrowGroup= (GameObject) Instantiate(Resources.Load("Tutorial-Arrow"));
			ArrowGroup.transform.parent = transform;
			ArrowGroup.transform.localPosition=localPos+new Vector3(0f, 1.5f, -0.3f);
			
			// Negating the y scale flips the arrow vertically.
			if (reverseArrow)
				ArrowGroup.transform.localScale=new Vector3(ArrowGroup.transform.localScale.x, ArrowGroup.transform.localScale.y*-1f, ArrowGroup.transform.localScale.z);
			
			Highlights[1]=ArrowGroup;
		}
		
	}
	
	/// <summary>
	/// Returns false when a followup took over; in that case the speaker, cloud, message and button
	/// stay visible.
	/// </summary>
	Boolean HideTutorial(Boolean CheckFollowUp=true) {
		DestroyHighlights ();
		
		if (CheckFollowUp && CheckFollowupTutorial()) {
			return false;
		}

		Speaker.GetComponent<Renderer>().enabled=false;
		TextCloud.GetComponent<Renderer>().enabled=false;
		Message.GetComponent<Renderer>().enabled=false;
		ButtonOk.gameObject.SetActive(false);
		
		return true;
	}
	
	private void DestroyHighlights() {
		if (Highlights != null)
			foreach(GameObject g in Highlights)
				Destroy(g);
			
		Highlights=null;
	}
	
	/// <summary>
	/// Reuses the scene object named "TutorialController", or loads the prefab and parents it to
	/// the main camera at a fixed local offset.
	/// </summary>
	public static TutorialController ManualTutorial(Vector2 Position, String Message, bool ShowButton=true, bool Shade=true, bool Reversed=false, bool Arrow=true, string Prefab="") {
		GameObject TutorialGo=GameObject.Find("TutorialController");
        
		if (TutorialGo == null) {
			TutorialGo= (GameObject) Instantiate(Resources.Load("TutorialController"));
			TutorialGo.name = "TutorialController";
			TutorialGo.transform.parent=Camera.main.transform;
			TutorialGo.transform.localPosition=new Vector3(3.969891f, 1.923258f, 10f);
			TutorialGo.transform.localScale=Vector3.one;
		}
		
		TutorialController controller=TutorialGo.GetComponent<TutorialController>();
		controller.StartManualTutorial(Position, Message, ShowButton, Shade, Reversed, Arrow, Prefab);

		return controller;
	}
	
	/// <summary>
	/// The anchor name is resolved to a world point first; the conversion to Vector2 drops z.
	/// Unknown or null names give zero and no highlight.
	/// </summary>
	public static TutorialController ManualTutorial(String Position, String Message, bool ShowButton=true, bool Shade=true, bool Reversed=false, bool Arrow=true, string Prefab="") {
		return ManualTutorial(GetTutorialPosition(Position), Message, ShowButton, Shade, Reversed, Arrow, Prefab);
	}
	
	/// <summary>
	/// Position is in world space and is converted to local space unless it is zero. The tutorial
	/// starts after 0.1 s using ActiveTutorial, so a second call within that time replaces the
	/// pending message.
	/// </summary>
	public void StartManualTutorial(Vector2 Position, String Message, bool ShowButton=true, bool Shade=true, bool Reversed=false, bool Arrow=true, string Prefab="") {

		Vector2 Pos=Position;
		if (Pos != Vector2.zero) {
			Vector3 LocalPos = transform.InverseTransformPoint(new Vector3(Pos.x, Pos.y));
			Pos=new Vector2(LocalPos.x, LocalPos.y);
		}
		
		
		ActiveTutorial = new Tutorial (Pos.x, Pos.y, Message, ShowButton, Shade, Reversed, Arrow, Prefab);
		
		Invoke ("StartManualTutorialDelayed", 0.1f);
	}
	
	private void StartManualTutorialDelayed() {
		StartTutorial (ActiveTutorial);
	}
	
	
	/// <summary>
	/// With the Controllers scheme, it shows a centred message with the "KeyboardTutorial-Bomb"
	/// shade, a reversed flag and no arrow. Otherwise it points an arrow at the special button,
	/// without a shade.
	/// </summary>
	public static TutorialController ShowBombTutorial() {
		if (Scene.Control == Scene.Controls.Controllers)
		{
			return TutorialController.ManualTutorial("camera-center", "TutorialBombKeyboard", true, true, true, false, "KeyboardTutorial-Bomb");
		}
		return TutorialController.ManualTutorial("specialbutton", "TutorialBombTouch", true, false, false, true);
	}
	
	/// <summary>
	/// Points an arrow at a spot below the player's plane, with the arrow reversed and no shade.
	/// </summary>
	public static TutorialController ShowFallTutorial(){
		return TutorialController.ManualTutorial("plane", "TutorialFall", true, false, true, true);
	}
	
	/// <summary>
	/// A null anchor gives a zero position, so the message shows without shade or arrow.
	/// </summary>
	public static TutorialController ShowCrashTutorial(){
		return TutorialController.ManualTutorial((string)null, "TutorialCrash", true, true, false, true);
	}
	
	
}
