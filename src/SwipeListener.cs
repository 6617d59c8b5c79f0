/*
 * Turns the first touch into swipe events. On Began it records the position and time; on Ended it
 * raises Swipe for each direction whose tests pass: fast enough, long enough and with little drift
 * across the swipe's axis. Subclasses may override OnSwipe.
 */
using UnityEngine;

public class SwipeListener : MonoBehaviour
{
    public float minSwipeDistance = 14.0f; // in pixels
    public float maxSwipeTime = 0.5f; // in seconds
    public float startTime;
    public Vector2 startPos;
    /// <summary>
    /// The largest horizontal drift, in pixels, that still counts as Up or Down. The next field
    /// does the same for vertical drift on Left or Right.
    /// </summary>
    public float comfortZoneVerticalSwipe = 50.0f;
    public float comfortZoneHorizontalSwipe = 50.0f;

    public enum Directions { Up, Down, Left, Right };

    public delegate void OnSwipeEventHandler(Directions Direction);

    public event OnSwipeEventHandler Swipe;

    public virtual void OnSwipe(Directions Direction)
    {

        if (Swipe != null)
        {
            Swipe(Direction);
        }
    }

    void Update()
    {
        if (InputMine.touchCount > 0)
        {
            Touch touch = InputMine.touches[0];
            // Only Began and Ended are handled; a Canceled touch never reaches the checks.
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    startPos = touch.position;
                    startTime = Time.time;
                    break;

                case TouchPhase.Ended:
                    // Example with the defaults: start at (100,100) at t=1.0 and end at (110,180)
                    // at t=1.3. The time is 0.3 < 0.5, the distance is about 80.6 > 14, the x
                    // drift is 10 < 50 and y rose, so Up fires. The y drift of 80 is not under 50,
                    // so neither Left nor Right fires.
                    float swipeTime = Time.time - startTime;
                    float swipeDist = (touch.position - startPos).magnitude;

                    // Up and Down need horizontal drift under comfortZoneVerticalSwipe. Mathf.Sign
                    // returns 1 for zero, so Up and Right test the change itself.
                    if ((Mathf.Abs(touch.position.x - startPos.x) < comfortZoneVerticalSwipe) && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDistance) && (touch.position.y - startPos.y > 0))
                    {
                        OnSwipe(Directions.Up);
                    }
                    if ((Mathf.Abs(touch.position.x - startPos.x) < comfortZoneVerticalSwipe) && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDistance) && (Mathf.Sign(touch.position.y - startPos.y) < 0))
                    {
                        OnSwipe(Directions.Down);
                    }
                    // The four tests are independent. A diagonal of (30,30) passes both Up and
                    // Right and raises two events.
                    if ((Mathf.Abs(touch.position.y - startPos.y) < comfortZoneHorizontalSwipe) && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDistance) && (Mathf.Sign(touch.position.x - startPos.x) < 0))
                    {
                        OnSwipe(Directions.Left);
                    }
                    if ((Mathf.Abs(touch.position.y - startPos.y) < comfortZoneHorizontalSwipe) && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDistance) && (touch.position.x - startPos.x > 0))
                    {
                        OnSwipe(Directions.Right);
                    }

                    break;
            }
        }
    }

}
