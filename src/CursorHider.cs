/*
 * Hides the cursor once it has stayed still for three seconds, and shows it again as soon as it
 * moves.
 */
using UnityEngine;

// Used to hide the mouse and reveal it when it's used.
public class CursorHider : MonoBehaviour
{
    private bool Hidden = false;
    private Vector3 LastCursorPosition;

    void Update()
    {
        // Any movement drops a pending hide, so the three-second wait restarts from the last
        // movement.
        if (LastCursorPosition != InputMine.mousePosition)
        {
            CancelInvoke("HideCursor");
        }
        if (!Hidden && LastCursorPosition == InputMine.mousePosition)
        {
            Invoke("HideCursor", 3);
        }
        else if (Hidden && LastCursorPosition != InputMine.mousePosition)
        {
            ShowCursor();
        }
        LastCursorPosition = InputMine.mousePosition;
    }

    void HideCursor()
    {
        // When the delayed call fires, the position is checked again; if the cursor has moved,
        // every pending invoke is cancelled and the cursor stays visible.
        if (LastCursorPosition != InputMine.mousePosition)
        {
            CancelInvoke();
            return;
        }

        Hidden = true;
        Cursor.visible = false;
    }

    void ShowCursor()
    {
        Hidden = false;
        Cursor.visible = true;
    }
}
