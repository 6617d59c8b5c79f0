/*
 * Singleton found by scene search. ShowOverlay spawns the overlay prefab, translates it, places it
 * in front of the main camera and makes its ButtonDownload child open a store page.
 */
using UnityEngine;

public class VersionChecker : MonoBehaviour
{
    private static VersionChecker _Instance;
    public static VersionChecker Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(VersionChecker)) as VersionChecker;
            }
            return _Instance;
        }
    }

    public GameObject OverlayPrefab;

    public void ShowOverlay()
    {
        GameObject overlay = Instantiate(OverlayPrefab);
        i18n.i.TranslateGameObject(overlay);
        // The offset is one unit along world z, not along the camera's forward direction.
        overlay.transform.position = Camera.main.transform.position + new Vector3(0,0,1);
        Helper.FindInChild(overlay.transform, "ButtonDownload").GetComponent<MyButton>().Click += (GameObject button) =>
        {
            Application.OpenURL("market://details?id=com.solmevik.minidogfight");
        };
    }
}
