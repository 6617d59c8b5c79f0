/*
 * Forwards mouse down and up on this object to handlers on its parent.
 */
using UnityEngine;

public class ClickParent : MonoBehaviour
{
    void OnMouseDown()
    {
        transform.parent.SendMessage("OnMouseDown");
    }

    void OnMouseUp()
    {
        transform.parent.SendMessage("OnMouseUp");
    }
}
