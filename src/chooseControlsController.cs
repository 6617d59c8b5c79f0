/*
 * Runs the first-run setup: a language choice, then a control scheme, then a controller info
 * screen if needed, then MultiplayerLoader. Each step slides its holder up by 7 with a Motion and
 * carries on in that motion's Done handler. On devices without a touch screen, or on TV, the
 * controls step is skipped and Controllers is chosen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ChooseControlsController : MonoBehaviour
{
	public Motion ControllersHolder;
	public MyButton Controllers;
	public MyButton Touch;

	public Motion LanguageHolder;
	public MyButton Dutch;
	public MyButton English;
	public MyButton Spanish;

	public Motion ControllersInfo;
	public MyButton ButtonInfoContinue;

	void Start ()
	{
		Scene.i18n.TranslateGameObject (LanguageHolder.gameObject);
		Controllers.Click += OnControllers;
		Touch.Click += OnTouch;
		Dutch.Click += OnDutch;
		English.Click += OnEnglish;
        Spanish.Click += OnSpanish;
    }

	private void OnDutch (GameObject Button)
	{
		SwitchLangague ("Dutch");
	}

	private void OnEnglish (GameObject Button)
	{
		SwitchLangague ("English");
	}

    private void OnSpanish(GameObject Button)
    {
        SwitchLangague("Spanish");
    }

    private void SwitchLangague (string l)
	{
		Scene.i18n.SwitchTo (l);
		LanguageHolder.Move (new Vector3 (0, 7, 0), 4);
		// The next step runs when the slide-out motion completes.
		LanguageHolder.Done += ChooseControls;
	}

	private void ChooseControls ()
	{
		// With no touch choice to make, Controllers is set and the menu loads straight away.
		if (!MyInputManager.Instance.supportsTouchScreen () || MyInputManager.isTV) {
			SwitchControls (Scene.Controls.Controllers);
			GoToMenu ();
		} else {
			Scene.i18n.TranslateGameObject (ControllersHolder.gameObject);
			Scene.i18n.TranslateGameObject (ControllersInfo.gameObject);
			ControllersHolder.GetComponent<FadeIn> ().ManualStart ();
			Scene.ButtonController.Select (0, 1f);
		}
	}

	private void OnControllers (GameObject Button)
	{
		SwitchControls (Scene.Controls.Controllers);
	}

	private void OnTouch (GameObject Button)
	{
		SwitchControls (Scene.Controls.Touch);
	}

	private void SwitchControls (Scene.Controls c)
	{
		Scene.SwitchControls (c);
		ControllersHolder.Move (new Vector3 (0, 7, 0), 4);
		// Touch and TV go straight to the menu. Otherwise the controller info screen is shown
		// first.
		if (c == Scene.Controls.Touch) {
			ControllersHolder.Done += GoToMenu;
		} else if (MyInputManager.isTV) {
			ControllersHolder.Done += GoToMenu;
		} else {
			ControllersHolder.Done += ShowControllersInfo;
		}
	}

	private void GoToMenu ()
	{
		SceneManager.LoadScene ("MultiplayerLoader");
	}

	private void ShowControllersInfo ()
	{
		ControllersInfo.GetComponent<FadeIn> ().ManualStart ();
		// The continue button is appended and selected after 0.5 seconds.
		Scene.ButtonController.Add (ButtonInfoContinue, -1, true, 0.5f);
		ButtonInfoContinue.Click += FadeOutControllersInfo;
	}

	private void FadeOutControllersInfo (GameObject Button)
	{
		ControllersInfo.Move (new Vector3 (0, 7, 0), 4);
		ControllersInfo.Done += GoToMenu;
	}
}
