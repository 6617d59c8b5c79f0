/*
 * Runs the options screen, where players pick a control scheme and a language and set the sound
 * and music volumes. Start wires each button and slider to its handler and marks the current
 * choices. A language change and the Back button both start the Holder transition and hook its
 * Done event, so the scene load happens only once that event fires. Music volume is kept at or
 * below the overall listener volume in both slider handlers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OptionsController : MonoBehaviour {

	public MyButton ButtonBack;
	public MyButton Touch;
	public MyButton Controllers;

	public MyButton ButtonEnglish;
	public MyButton ButtonEspagnol;
	public MyButton ButtonDutch;

	public FadeIn Holder;

	public Slider SoundSlider;
	public Slider MusicSlider;

	// Use this for initialization
	void Start () {
		Touch.Click += OnSwitchToTouch;
		Controllers.Click += OnSwitchToControllers;

		ButtonEnglish.Click += OnEnglish;
		ButtonEspagnol.Click += OnEspagnol;
		ButtonDutch.Click += OnDutch;

		// The button for the scheme already in use is disabled and the other is deselected, so
		// only the inactive scheme can be chosen.
		ActiveControl(Scene.Control);
		ButtonBack.Click += OnBack;

		SoundSlider.SetValue(AudioListener.volume);
		SoundSlider.DragPoint.Change += OnSoundChange;

		// Shows the lower of the two volumes, e.g. music 0.8 with listener 0.5 shows 0.5.
		MusicSlider.SetValue(Settings.MusicVolume > AudioListener.volume ? AudioListener.volume : Settings.MusicVolume);
		MusicSlider.DragPoint.Change += OnMusicChange;

		ShowLanguageButtons();
	}

	void OnDutch(GameObject Button){
		SwitchLangague("Dutch");
	}

	void OnEnglish(GameObject Button){
		SwitchLangague("English");
	}
	void OnEspagnol(GameObject Button){
		SwitchLangague("Spanish");
	}

	/// <summary>
	/// Reloading the Options scene after the transition redraws the screen in the new language.
	/// </summary>
	void SwitchLangague(string l){
		Scene.i18n.SwitchTo(l);
		ShowLanguageButtons();
		Holder.Reverse(false);
		Holder.Done += Reload;
	}

	void ShowLanguageButtons(){
		// Unknown is grouped with English, so English stays marked when no known language is set.
		if(i18n.Language == i18n.SupportedLanguages.English || i18n.Language == i18n.SupportedLanguages.Unknown)
			ButtonEnglish.Select();
		else
			ButtonEnglish.Deselect();

		if(i18n.Language == i18n.SupportedLanguages.Spanish)
			ButtonEspagnol.Select();
		else
			ButtonEspagnol.Deselect();

		if(i18n.Language == i18n.SupportedLanguages.Dutch)
			ButtonDutch.Select();
		else
			ButtonDutch.Deselect();
	}

	void OnBack(GameObject Button){
		// Stores the listener volume the sound slider set before the scene leaves.
		Scene.SetOverallVolume(AudioListener.volume);
		Holder.Reverse(false);
		Holder.Done += GoBack;
	}

	void GoBack(bool reverse){
		// BackScene is cleared after the load call, so later visits fall back to MultiplayerLoader
		// unless another scene sets it again.
		if(Menu.BackScene != ""){
			SceneManager.LoadScene(Menu.BackScene);
			Menu.BackScene = "";
			return;
		}
		SceneManager.LoadScene("MultiplayerLoader");
	}

	void Reload(bool reverse){
		SceneManager.LoadScene("Options");
	}

	void ActiveControl(Scene.Controls Control){
		if(Control == Scene.Controls.Touch)
			Touch.Disable();
		else
			Touch.Deselect();

		if(Control == Scene.Controls.Controllers)
			Controllers.Disable();
		else
			Controllers.Deselect();
	}

	void OnSwitchToTouch(GameObject Button){
		Scene.SwitchControls(Scene.Controls.Touch);
		ActiveControl(Scene.Controls.Touch);
	}
	void OnSwitchToControllers(GameObject Button){
		Scene.SwitchControls(Scene.Controls.Controllers);
		ActiveControl(Scene.Controls.Controllers);
	}

	void OnSoundChange(float percentage, float position){
		AudioListener.volume = percentage;
		// Lowering the overall volume below the music volume pulls the music slider down with it.
		MusicSlider.SetValue(Settings.MusicVolume > AudioListener.volume ? AudioListener.volume : Settings.MusicVolume);
	}

	void OnMusicChange(float percentage, float position){
		Debug.Log("OnMusicChange: "+percentage);
		Settings.MusicVolume = percentage;
		// Raising music above the overall volume moves the sound slider up to the music value.
		if(Settings.MusicVolume > AudioListener.volume)
			SoundSlider.SetValue(Settings.MusicVolume);
	}
}
