/*
 * Replaces every camera with a full-screen texture loaded from resourcePath. EnableSnapView
 * records each camera object's active state and AudioListener state, deactivates them and
 * activates this object, whose OnGUI draws the texture. DisableSnapView turns the recorded cameras
 * and listeners back on.
 */
using System.Collections.Generic;
using UnityEngine;
public class SnapView : MonoBehaviour {
    public string resourcePath;
    public Texture2D texture;

    private void OnDisable()
    {
        if (texture != null)
        {
            // Dropping the reference to the loaded texture before UnloadUnusedAssets lets Unity
            // free it. OnGUI loads it again on the next draw.
            texture = new Texture2D(1,1);
        }
        Resources.UnloadUnusedAssets();
        texture = null;
        DisableSnapView();
    }

    private void OnGUI () {
		if (texture == null) 
		{
			texture = (Texture2D)Resources.Load (resourcePath);
		}
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), texture);
	}

    private List<CameraStatus> camerasForSnapView = new List<CameraStatus>();

    public void EnableSnapView()
    {
        // While already showing, the cameras are inactive and must not be recorded again.
        if (gameObject.activeSelf) return;
        foreach (Camera c in FindObjectsOfType<Camera>())
        {
            AddCameraSnap(c.gameObject);
            c.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
    }

    private void AddCameraSnap(GameObject go)
    {
        // A camera object already in the list gets no second entry. Instead, the found entry's
        // flags are reassigned from the current state.
        for(int i = 0; i < camerasForSnapView.Count; i++)
        {
            if(camerasForSnapView[i].go == go)
            {
                CameraStatus cs = camerasForSnapView[i];
                cs.active = go.activeSelf;
                AudioListener audioListener = go.GetComponent<AudioListener>();
                if (audioListener != null) cs.audioActive = audioListener.enabled;
                return;
            }
        }
        camerasForSnapView.Add(new CameraStatus(go));
    }

    public void DisableSnapView()
    {
        if (!gameObject.activeSelf) return;
        gameObject.SetActive(false);
        // Walks backwards so that RemoveAt does not shift indices not yet visited. The list ends
        // empty, ready for the next EnableSnapView.
        for(int i = camerasForSnapView.Count - 1; i >= 0; i--)
        {
            CameraStatus cs = camerasForSnapView[i];
            if (cs.active) cs.go.SetActive(true);
            if (cs.audioActive)
            {
                AudioListener audioListener = cs.go.GetComponent<AudioListener>();
                if (audioListener != null) audioListener.enabled = true;
            }
            camerasForSnapView.RemoveAt(i);
        }
    }
}
