/*
 * Spawns an overlay prefab in front of the main camera, scaled to its view, with a
 * "ButtonTryAgain" that loads the "MultiplayerLoader" scene. IsOverlayActive is set when it is
 * shown and cleared on every level load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConnectionChecker : MonoBehaviour
{
    private static ConnectionChecker _Instance;

    public static ConnectionChecker Instance
    {
        get
        {
            // Found once and cached; it stays null while the scene has no ConnectionChecker.
            if (_Instance == null)
            {
                _Instance = GameObject.FindObjectOfType<ConnectionChecker>();
            }
            return _Instance;
        }
    }

    public GameObject OverlayPrefab;
    public bool IsOverlayActive;

    private void OnLevelWasLoaded(int level)
    {
        IsOverlayActive = false;
    }

    public void ShowOverlay()
    {
        IsOverlayActive = true;

        GameObject instance = Instantiate(OverlayPrefab);
        i18n.i.TranslateGameObject(instance);

        // One unit in front of the camera along z.
        instance.transform.position = Camera.main.transform.position + new Vector3(0f, 0f, 1f);
        Vector3 scale = instance.transform.localScale;
        // Scales with the camera view: a size of 3.822 keeps the prefab scale, and 7.644 doubles
        // it.
        scale *= Camera.main.orthographicSize / 3.822f;
        instance.transform.localScale = scale;

        Helper.FindInChild(instance.transform, "ButtonTryAgain").GetComponent<MyButton>().Click += (GameObject button) =>
        {
            SceneManager.LoadScene("MultiplayerLoader");
        };
    }
}
