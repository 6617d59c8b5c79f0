/*
 * Splash screen that keeps its GUITexture stretched over the screen and waits for the downloader
 * to report readiness. Two seconds later it loads the intro video scene on a first run, or the
 * next scene otherwise, and then hides itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EntryLogo : MonoBehaviour {
	
	
	public GoogleDownloader androidDownload;
	public string nextSceneToLoad="MultiplayerLoader";


	
	public void Awake()
	{
		Debug.Log("initializing input manager with sensitivity:"+MyInputManager.Instance.getSensitivity());
	}
	
	bool videoDisabled;
	void transposeTransform(GUITexture change)
	{
		if(change==null){
			return;
		}
		
		w = Screen.width;
		h = Screen.height;
		change.pixelInset=new Rect(0,0,Screen.width+1,Screen.height+1);
	}
	
	
	float w=0;
	float h=0;
	
	bool started = false;
	void Update(){
		// w and h start at 0, so the first frame always resizes; later frames resize only when the
		// screen size changes.
		if(w!=Screen.width||h!=Screen.height)
		{
			transposeTransform(GetComponent<GUITexture>());
		}
		// started keeps turnOff from being scheduled again on later frames.
		if (!started && androidDownload.sceneReady) {
			started = true;
			Invoke("turnOff", 2.0f);
		}

	}


	public void turnOff(){
		
		// The introVideoPlayed key marks the first run as done, so the video scene is shown only
		// once.
		if(videoDisabled || (PlayerPreferences.HasKey("introVideoPlayed"))){
			Debug.Log("loading scene:"+nextSceneToLoad);
            SceneManager.LoadScene(nextSceneToLoad);
		}
		else{
			// The video scene reads these saved keys to know what to play and which scene follows.
			PlayerPreferences.SetInt("introVideoPlayed",1);


				PlayerPreferences.SetString("subtitletoplay","intro_final");
				PlayerPreferences.SetString("sceneaftervideo",nextSceneToLoad);
				PlayerPreferences.SetString("videotoplay","https://www.youtube.com/watch?v=VaedJ2nJhKU");

			PlayerPreferences.Save();
			Debug.Log("loading scene IntroVideo");
            SceneManager.LoadScene("IntroVideo");
		}
		Debug.Log("done loading scenes");
		Invoke ("hideMe",0.5f);
	}

	public void hideMe(){
		Debug.Log("hideme");
		if(GetComponent<GUITexture>().texture!=null){
			GetComponent<GUITexture>().texture=new Texture2D(1,1);
		}
		GetComponent<GUITexture>().color=Color.black;

		gameObject.SetActive(false);
	}

}
