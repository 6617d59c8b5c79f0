/*
 * Animates the attached object frame by frame in one of two modes. The first is a bounce that
 * grows the scale to ScaleFactor times its start value and shrinks it back; the second is a move
 * toward a goal in local space. ScaleBounce, MoveTo and Move start an animation by clearing
 * IsDone, Update advances it, and OnDone raises Done once when it ends.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Motion : MonoBehaviour
{

    public enum Types { ScaleBounce, Move };
    public delegate void OnDoneEventHandler();

    public Types Type;
    public event OnDoneEventHandler Done;
    private Vector3 OriginalScale;
    private Vector3 StartPosition;
    public float StartTime;
    public float Speed;

    /// <summary>
    /// A value of -1 means growing, because the per-frame multiplier becomes 1 + 2·deltaTime; it
    /// flips to +1 (shrinking) at the peak.
    /// </summary>
    private int ScaleDirection = -1;
    private float ScaleFactor = 1.4f;
    private Vector3 GoalPosition = Vector3.zero;
    public bool IsDone = true;

    public virtual void OnDone()
    {
        // This guard keeps Done from firing more than once per animation.
        if (!IsDone)
        {
            IsDone = true;
            if (Done != null) Done();
        }
    }

    void Start()
    {
        OriginalScale = transform.localScale;
        if (GoalPosition == Vector3.zero) GoalPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (IsDone) return;
        if (Type == Types.ScaleBounce)
        {
            Vector3 scale = transform.localScale;
            // At 60 fps while growing, each frame multiplies the scale by about 1.033.
            scale *= 1 - 2 * ScaleDirection * Time.deltaTime;
            if (Mathf.Abs(scale.x) > Mathf.Abs(OriginalScale.x * ScaleFactor))
            {
                scale = OriginalScale * ScaleFactor;
                ScaleDirection = -ScaleDirection;
            }
            else if (Mathf.Abs(scale.x) <= Mathf.Abs(OriginalScale.x))
            {
                transform.localScale = OriginalScale;
                ScaleDirection = -1;
                OnDone();
                return;
            }
            transform.localScale = scale;
        }
        else if (Type == Types.Move)
        {
            if (transform.localPosition != GoalPosition)
            {
                // The Lerp factor grows with the square of the elapsed real time, so the move
                // speeds up as it goes. With Speed 1 it arrives after 1 s, and with Speed 4 after
                // 0.5 s. Lerp clamps the factor at 1, so the position lands exactly on the goal.
                transform.localPosition = Vector3.Lerp(StartPosition, GoalPosition, (Time.realtimeSinceStartup - StartTime) * (Time.realtimeSinceStartup - StartTime) * Speed);
            }
            else
            {
                if (!IsDone)
                {
                    OnDone();
                }
            }
        }
    }

    public void ScaleBounce(float ScaleFactor)
    {
        // A bounce that is already running is not restarted.
        if (!IsDone)
            return;
        IsDone = false;
        this.ScaleFactor = ScaleFactor;
        OriginalScale = transform.localScale;
    }

    public void MoveTo(Vector3 Goal, float Speed)
    {
        // Type is not set here, so it must already be Move for Update to move the object.
        IsDone = false;
        StartTime = Time.realtimeSinceStartup;
        StartPosition = transform.localPosition;
        GoalPosition = Goal;
        this.Speed = Speed;
    }

    public void Move(Vector3 Delta, float Speed)
    {
        IsDone = false;
        StartTime = Time.realtimeSinceStartup;
        StartPosition = transform.localPosition;
        GoalPosition = StartPosition + Delta;
        this.Speed = Speed;
    }
}
