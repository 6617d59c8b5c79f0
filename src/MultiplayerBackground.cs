/*
 * Turns clicks on this object's collider into world x and y values and raises them through its
 * press and release events. A release also clears the selection, unless the camera reports that it
 * was just dragged.
 */
using UnityEngine;

public class MultiplayerBackground : MonoBehaviour
{

    public delegate void OnClickEventHandler(float x, float y);
    public event OnClickEventHandler MouseDown;
    public event OnClickEventHandler MouseUp;

    static MultiplayerBackground _Instance;
    public static MultiplayerBackground Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MultiplayerBackground>();
            }
            return _Instance;
        }
    }

    void OnMouseDown()
    {
        if (MouseDown != null)
        {
            // The z of 5 sets the depth used by ScreenToWorldPoint, and only x and y are passed
            // on.
            Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5f));
            MouseDown(position.x, position.y);
        }
    }

    void OnMouseUp()
    {
        // A plain click deselects, while a drag to pan the camera keeps the current selection.
        if (MultiplayerCamera.Instance.DidJustDrag() == false)
        {
            Selecter.Instance.Deselect();
        }

        if (MouseUp != null)
        {
            Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5f));
            MouseUp(position.x, position.y);
        }
    }
}
