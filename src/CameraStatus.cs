/*
 * Records a camera object's active state and its AudioListener's enabled flag at construction, so
 * both can be read later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraStatus
{
    public GameObject go;
    public bool active;
    public bool audioActive;

    public CameraStatus(GameObject camera)
    {
        go = camera;
        active = camera.activeSelf;
        AudioListener soundListener = go.GetComponent<AudioListener>();
        // Without an AudioListener, audioActive stays false.
        if (soundListener != null)
        {
            audioActive = soundListener.enabled;
        }
    }
}
