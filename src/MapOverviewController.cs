using UnityEngine;
using UnityEngine.SceneManagement;

public class MapOverviewController : MonoBehaviour {

	private GameObject Popup;
	private Animator SergantShark;
	/// <summary>
	/// Once set this never resets, so back is handled only once per scene load.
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
			BackButtonDown = true;
		} 
		
	}

	private void OnBackButton(){
		SergantShark.SetTrigger("Play");
		// Back closes an open popup first and only leaves for the hangar when none is open.
		if (Popup != null) {
			Destroy(Popup);
		} else{ 
			SceneManager.LoadScene("Hangar");
		}
	}
	
	public GameObject CreatePopUp(){
		SergantShark.SetTrigger("Play");
		if (Popup != null) {
			Destroy(Popup);
		}	
		// Only one popup exists at a time; it sits one unit toward the camera so it draws in
		// front.
		Popup = (GameObject) GameObject.Instantiate(Resources.Load("PopupBackground"), Vector3.zero+Vector3.back*1f, new Quaternion(0,0,0,0));
		
		return Popup;
	}
}
