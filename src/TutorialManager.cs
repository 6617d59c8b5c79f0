using UnityEngine;
using SimpleJSONOld;

public class TutorialManager {

	// a singleton get instance
	private static TutorialManager _Instance;
	public static TutorialManager Instance {
		get {
			if (_Instance == null) {
				_Instance = new TutorialManager();
			}
			return _Instance;
		}
	}

	// proxy to get the current state
	public User.ProgressStates CurrentStage {
		// Reads and writes the current user's ProgressState directly; nothing is cached here.
		get {
			return UserManager.Instance.User.ProgressState;
		}
		set{
			UserManager.Instance.User.ProgressState = value;
		}
	}

	private TutorialManager() {
	}

	// check this to see if we need to show the tutorial
	public bool NextOnTutorial() {

		UnityEngine.Debug.Log ("NextOnTutorial: " + CurrentStage);
		// Stages are compared by enum value, so every stage declared at or after FirstGame
		// counts as done. Setup and menu scenes also return false, which stops this from reloading
		// a scene the player is already in.
		if (((int)Instance.CurrentStage >= (int)User.ProgressStates.FirstGame && Scene.IsCompleteUser()) || SceneWithoutCompleteUser() ) {
			return false;
		}


		// last tutorial done, move to next scene
		switch (CurrentStage)
		{
            case User.ProgressStates.NameSelection:
                UnityEngine.SceneManagement.SceneManager.LoadScene("NewUser");
                break;
            case User.ProgressStates.PilotSelection:
                UnityEngine.SceneManagement.SceneManager.LoadScene("SelectPilot");
                break;
            // IntroHangar and FirstGame both load the Hangar scene.
            case User.ProgressStates.IntroHangar:
                UnityEngine.SceneManagement.SceneManager.LoadScene("Hangar");
                break;
            case User.ProgressStates.FirstGame:
                UnityEngine.SceneManagement.SceneManager.LoadScene("Hangar");
                break;

			// Any other stage starts no scene load and returns false; only the cases above return
			// true.
			default:
				return false;
		}
		return true;
	}

	private static bool SceneWithoutCompleteUser() {

		// Names must match the scene names exactly; a renamed scene has to be changed here too.
		return Application.loadedLevelName == 	"ChooseControls"
											|| Application.loadedLevelName == "NewUser"
											|| Application.loadedLevelName == "SelectPilot" 
											|| Application.loadedLevelName == "Options" 
											|| Application.loadedLevelName == "Achievements" 
											|| Application.loadedLevelName == "IntroVideo" 
											|| Application.loadedLevelName == "EntryScene" 
											|| Application.loadedLevelName == "Shop" 
											|| Application.loadedLevelName == "Hangar" 
											|| Application.loadedLevelName == "Credits";
	}
	






	/// <summary>
	/// True when either HasBuildings or WillHaveBuildings holds a nonzero entry at the building's
	/// enum index. An array too short for that index counts as not having it, and a missing
	/// Multiplayer instance gives false.
	/// </summary>
	private bool buildingOnCamp(BuildingItem.types building){
		if (Multiplayer.Instance == null) {
			Debug.LogError("Multiplayer.Instance is null");
			return false;
		}
		if (Multiplayer.Instance.HasBuildings.Length > (int)building) {
			if(Multiplayer.Instance.HasBuildings [(int)building]!=0){
				Debug.LogError("has " + building);
				return true;
			} else {
				Debug.LogError("does not have " + building);
			}
		} else {
			Debug.LogError("Multiplayer.Instance.HasBuildings.Length is not big enought:" + Multiplayer.Instance.HasBuildings.Length);
		}
		if (Multiplayer.Instance.WillHaveBuildings.Length > (int)building) {
			if(Multiplayer.Instance.WillHaveBuildings [(int)building]!=0){
				Debug.LogError("will have hangar");
				return true;
			} else {
				Debug.LogError("won't have have hangar");
			}
		} else {
			Debug.LogError("Multiplayer.Instance.WillHaveBuildings.Length is not big enought:" + Multiplayer.Instance.WillHaveBuildings.Length);
		}
		return false;
	}
}
