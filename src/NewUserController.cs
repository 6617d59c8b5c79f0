/*
 * Runs the new-player screen. A tutorial plays first, then a text field drawn in OnGUI over a
 * background sprite collects a name, and Next saves it before loading the pilot selection scene.
 * OnTutorialStreakDone opens the name step by setting SelectNameTextField, which OnGUI reads for
 * focus and Return handling. With TV input, Awake skips the form and submits a random name at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewUserController : MonoBehaviour
{
	
	public Transform TextFieldBackground;
	Texture2D InputBackground;
	public MyButton ButtonBack;
	public MyButton ButtonNext;
	public MyButton RandomName;
	public GUIStyle CustomGuiStyle;
	public TutorialController Tutorial;
	public GameObject Speaker;
	public FadeIn EnterNameFade;
	/// <summary>
	/// Stays false until the intro tutorial ends, so OnGUI neither focuses the field nor reacts to
	/// Return before then.
	/// </summary>
	private bool SelectNameTextField;
	

	void Awake()
	{
		if(MyInputManager.isTV)
		{
			Name = GetRandomName();
			OnNext();		
		}
	}

	void Start()
	{		
		InputBackground = (Texture2D)Resources.Load("InputBackground");


		ButtonNext.Click += OnNext;
		RandomName.Click += OnRandomName;

		var data = new LevelData("newuser");

		Tutorial.SetData(data);
		Tutorial.TutorialStreakDone += OnTutorialStreakDone;

		// Sizes scale with screen height: at 1080 pixels the font size is 65 and the padding is
		// 16.
		CustomGuiStyle.fontSize = Mathf.RoundToInt(Screen.height * .06f);
		var pad = Mathf.RoundToInt(Screen.height * .015f);
		CustomGuiStyle.contentOffset = new Vector3(pad, pad);

		Invoke("ShowUIButtons",1.3f);
	}

	void ShowUIButtons()
	{
	}

	private void OnTutorialStreakDone(TutorialController Controller)
	{

		Debug.Log("OnTutorialStreakDone");
		// Unsubscribing here runs this only once, so later tutorial streaks, such as the
		// empty-name prompt, do not run it again.
		Tutorial.TutorialStreakDone -= OnTutorialStreakDone;
		Speaker.GetComponent<Renderer>().enabled = true;
		EnterNameFade.ManualStart(0f, false, 1f);
		SelectNameTextField = true;		
		ButtonNext.gameObject.SetActive(true);
		var fadeIn = ButtonNext.GetComponent<FadeIn>();
		if (fadeIn != null)
		{
			fadeIn.ManualStart(0f, false, 1f);
		}
		Scene.ButtonController.Select(0, 1f);
	}



	string Name = "";

	void OnGUI()
	{
		var bounds = TextFieldBackground.GetComponent<Renderer>().bounds;
		var size = bounds.size;
		// This is the sprite's top-left corner in world space; pos2 is offset by the full size, so
		// after projection the differences give the sprite's width and height on screen.
		var left = TextFieldBackground.position.x - size.x / 2;
		var top = TextFieldBackground.position.y + size.y / 2;
		var width = size.x;
		var height = size.y;

		var pos1 = new Vector3(left, top, 10);
		var pos2 = new Vector3(left + width, top + height, 10);

		pos1 = Camera.main.WorldToScreenPoint(pos1);
		pos2 = Camera.main.WorldToScreenPoint(pos2);





		GUI.SetNextControlName("NameTextField");
		// GUI y runs top-down while screen y runs bottom-up, hence Screen.height - pos1.y; the
		// rect is 10 pixels smaller than the sprite in each dimension.
		Name = GUI.TextField(new Rect(pos1.x, Screen.height - pos1.y, pos2.x - pos1.x - 10, pos2.y - pos1.y - 10),
													Name, CustomGuiStyle);
		if (SelectNameTextField && GUI.GetNameOfFocusedControl() == string.Empty)
		{
			GUI.FocusControl("NameTextField");
		}

		if (SelectNameTextField && Event.current.type == EventType.KeyDown &&
			Event.current.keyCode == KeyCode.Return)
		{
			// Return triggers the button controller's selected button rather than calling OnNext
			// directly.
			Scene.ButtonController.PressButton();
		}
	}

	void OnNext(GameObject button = null)
	{
		Debug.Log("on next");

		// Retries once the user has loaded, once however often Next was pressed meanwhile.
		if (UserManager.Instance.IsLoadingUser)
		{
			UserManager.Instance.OnUserLoaded -= OnUserLoaded;
			UserManager.Instance.OnUserLoaded += OnUserLoaded;
			return;
		}

		// An empty name replays a tutorial prompt and shows the speaker again when it ends,
		// leaving the form open.
		if (Name == "")
		{
			Debug.Log("empty");
			Tutorial.StartManualTutorial(Vector2.zero, "", true, true, false, true, "");
			Tutorial.TutorialStreakDone += ResetSergeant;
			return;
		}

		UserManager.Instance.SetUserName(Name, () =>
			{				
				Debug.Log("delegate");
				TutorialManager.Instance.CurrentStage = User.ProgressStates.PilotSelection;
				UserManager.Instance.SaveUser(true);
				Analytics.SendEvent("tutorial:step:1");
				SceneManager.LoadScene("SelectPilot");
			});
	}

	private void OnUserLoaded()
	{
		UserManager.Instance.OnUserLoaded -= OnUserLoaded;
		OnNext();
	}

	private void ResetSergeant(TutorialController Controller)
	{		
		Tutorial.TutorialStreakDone -= ResetSergeant;
		Speaker.GetComponent<Renderer>().enabled = true;
	}

	void OnRandomName(GameObject Button)
	{
		var name = "";
		name = GetRandomName();

		// Picks again until the result differs from the current name; Range(0, 3) yields the keys
		// Name0 to Name2.
		if (name == Name)
		{
			OnRandomName(Button);
			return;
		}

		Name = name;
	}

	string GetRandomName()
	{
		return Scene.i18n.t("Name" + UnityEngine.Random.Range(0, 3).ToString());
	}

	

}
