/*
 * Only reports readiness: sceneReady starts true and is set true again on each enable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoogleDownloader : MonoBehaviour {

	public Texture2D background;
	public ProgressBar progressBar;
	int assetVersion=1;

	public bool sceneReady=true;

	public void OnEnable(){
		sceneReady=true;
	}

}
