using UnityEngine;
using UnityEngine.SceneManagement;

public class MapOverviewController : MonoBehaviour {

	private GameObject Popup;
	private Animator SergantShark;
	/// <summary>
	/// Set once back leaves for the hangar, so that scene load is asked for only once.
	/// </summary>
	private bool BackButtonDown;

	// Use this for initialization
	void Start () {
		SergantShark = GameObject.Find("SergantShark").GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update () {
		if (InputMine.IsBackPressed() && !BackButtonDown) {
			Debug.Log ("Back button up!");
			OnBackButton();
		} 
		
	}

	private void OnBackButton(){
		SergantShark.SetTrigger("Play");
		// Back closes an open popup first and only leaves for the hangar when none is open.
		if (Popup != null) {
			Destroy(Popup);
		} else{ 
			SceneManager.LoadScene("Hangar");
			BackButtonDown = true;
		}
	}
	
	public GameObject CreatePopUp(){
		SergantShark.SetTrigger("Play");
		if (Popup != null) {
			Destroy(Popup);
		}	
		// Only one popup exists at a time; it sits one unit toward the camera so it draws in
		// front.
		Popup = (GameObject) GameObject.Instantiate(Resources.Load("PopupBackground"), Vector3.zero+Vector3.back*1f, Quaternion.identity);
		
		return Popup;
	}
}
