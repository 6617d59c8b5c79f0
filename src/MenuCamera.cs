/*
 * Ties the menu buttons to scene changes that happen behind a closing-door animation. Each button
 * handler unsubscribes itself so that repeated clicks cannot stack up. It then reverses both doors
 * and waits for the left door's Done event, and each Done handler also unsubscribes before loading
 * its scene. Shop and Credits record the current scene in Menu.BackScene, which the back action
 * prefers over the button's own scene and clears after use.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuCamera : MonoBehaviour {
	
	public FadeIn DoorLeft;
	public FadeIn DoorRight;
	public MyButton ButtonBack;
	public MyButton ButtonShop;
	public MyButton ButtonCredits;
	
	private string NextScene;
	void Start () {
		if (ButtonBack != null) {
			ButtonBack.Click += OnBack;
		}
		if (ButtonShop != null) {
			ButtonShop.Click += OnShop;
		}
		if (ButtonCredits != null) {
			ButtonCredits.Click += OnCredits;
		}
	}
	
	void OnBack (GameObject Button)
	{
		ButtonBack.Click -= OnBack;
		Debug.Log ("OnBack");
		
		// If there are no doors, the back action runs at once. OnShop and OnCredits have no such
		// check.
		if (DoorLeft != null) {
			DoorLeft.Reverse (false);
			DoorRight.Reverse (false);
			DoorLeft.Done += DoBackButtonAction;
		} else {
			DoBackButtonAction (false);
		}
	}
	
	void OnShop (GameObject Button)
	{
		ButtonShop.Click -= OnShop;
		DoorLeft.Reverse (false);
		DoorRight.Reverse (false);
		DoorLeft.Done += GoToShop;
	}
	
	void OnCredits (GameObject Button)
	{
		
		ButtonCredits.Click -= OnCredits;
		DoorLeft.Reverse (false);
		DoorRight.Reverse (false);
		DoorLeft.Done += GoToCredits;
	}
	
	void DoBackButtonAction (bool reverse)
	{
		if (DoorLeft != null) {
			DoorLeft.Done -= DoBackButtonAction;
		}
		Debug.Log ("DoBackButtonAction: " + Menu.BackScene);
		
		if (!string.IsNullOrEmpty (Menu.BackScene)) {
			SceneManager.LoadScene (Menu.BackScene);
			// Clearing BackScene makes later back presses fall back to the button's own scene.
			Menu.BackScene = "";
		} else if (!string.IsNullOrEmpty (ButtonBack.SceneName)) {
			SceneManager.LoadScene (ButtonBack.SceneName);
		} else {
			Debug.LogError ("menucamera no backbutton scene");
		}
	}

	void GoToShop (bool reverse)
	{
		DoorLeft.Done -= GoToShop;
		// This records the scene being left, so the Shop scene's back button can return to it.
		Menu.BackScene = Application.loadedLevelName;
		Debug.Log ("GoToShop: " + Menu.BackScene);
		
		SceneManager.LoadScene ("Shop");
	}

	void GoToCredits (bool reverse)
	{
		DoorLeft.Done -= GoToCredits;
		Menu.BackScene = Application.loadedLevelName;
		Debug.Log ("Credits: " + Menu.BackScene);
		
		SceneManager.LoadScene ("Credits");
	}
	
	/// <summary>
	/// This is called from elsewhere with a target scene, which is stored for GoToNextScene once
	/// the doors close.
	/// </summary>
	public void CloseDoors (string NextScene)
	{
		this.NextScene = NextScene;
		DoorLeft.Reverse (false);
		DoorRight.Reverse (false);
		DoorLeft.Done += GoToNextScene;
	}
	
	private void GoToNextScene(bool reverse)
	{
		DoorLeft.Done -= GoToNextScene;
		SceneManager.LoadScene (NextScene);
	}
}
