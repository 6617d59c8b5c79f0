/*
 * A static input facade. Touch, mouse and key queries pass straight to Unity's Input, while back,
 * pause, bomb, menu navigation, direction, steering and fire come from MyInputManager.
 */
using UnityEngine;

public class InputMine
{
    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }

    public static bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public static int touchCount
    {
        get
        {
            return Input.touchCount;
        }
    }

    public static Touch[] touches
    {
        get
        {
            return Input.touches;
        }
    }

    public static Touch GetTouch(int index)
    {
        return Input.GetTouch(index);
    }

    public static Vector3 mousePosition
    {
        get
        {
            return Input.mousePosition;
        }
    }

    public static bool IsBackPressed()
    {
        return MyInputManager.IsBackPressed();
    }

    public static bool IsPausePressed()
    {
        // Pause is read from the menu button.
        return MyInputManager.isMenuPressed();
    }

    public static bool IsBombPressed()
    {
        return MyInputManager.IsBombPressed();
    }

    public static bool IsNavigationDown()
    {
        return MyInputManager.downPressed();
    }

    public static bool IsNavigationUp()
    {
        return MyInputManager.upPressed();
    }

    public static bool IsNavigationSelect()
    {
        return MyInputManager.selectPressed();
    }

    public static bool IsNavigationLeft()
    {
        return MyInputManager.leftPressed();
    }

    public static bool IsNavigationRight()
    {
        return MyInputManager.rightPressed();
    }

    /// <summary>
    /// Packs the horizontal axis into x and the vertical axis into y.
    /// </summary>
    public static Vector2 GetDirection()
    {
        return new Vector2(MyInputManager.GetHorizontal(), MyInputManager.GetVertical());
    }

    /// <summary>
    /// Steering reads the keyboard horizontal axis with a 0.1 dead zone: 0.3 counts as up, -0.3 as
    /// down, and anything from -0.1 to 0.1 as neither.
    /// </summary>
    public static bool IsSteerUp()
    {
        return MyInputManager.GetKbHorizontal() > .1;
    }

    public static bool IsSteerDown()
    {
        return MyInputManager.GetKbHorizontal() < -.1;
    }

    public static bool IsFirePressed()
    {
        return MyInputManager.isFirePressed();
    }
}
