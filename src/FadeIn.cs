using UnityEngine;

//The values to put in the editor are:  Position: START, GOAL
public class FadeIn : MonoBehaviour
{

    /// <summary>
    /// Position slides localPosition from StartPosition to the scene position; Scale grows from
    /// zero on the axes chosen by ScaleX and ScaleY.
    /// </summary>
    public Types Type;						//Choose the type
    public Vector3 GoalPosition;			//The goal position for the gameObject to fly in
    public Vector3 StartPosition;			//The start position for the gameObject to fly in
    public Vector3 StartScale;				//The start scale for the gameObject to kind of fade in
    public Vector3 GoalScale;				//The end scale for the gameObject to kind of fade in

    public bool ScaleX = true, ScaleY = true;
    public float Speed = 1;				    //The speed to fly in/fade in	
    public float Delay;                     //The delay of the fade in
    private float OriginalDelay;
    private float SpeedMultiplier = 1;
    public bool manualStart;

    public bool IsDone, IsStarted;
    public float InitTime;

    public AudioClip Sound;
    public AudioClip SoundReverse;

    //Are we reversing this? 
    public bool reverse;

    //This is how to fade in,... 
    public enum Types
    {
        Position,
        Scale
    }

    private void Awake()
    {
        // A ManualStart before Start measures from here too.
        InitTime = Time.realtimeSinceStartup;
    }

    private void Start()
    {
        // Time is measured from this component's start, so Delay is relative to when the object
        // first ran.
        InitTime = Time.realtimeSinceStartup;

        OriginalDelay = Delay;
        // Delay becomes an absolute point on the RealTimeInLevel clock; OriginalDelay keeps the
        // inspector value for later restarts.
        Delay = OriginalDelay + RealTimeInLevel();

        if (Type == Types.Position) {
            // The position the object has in the scene becomes the goal, so the inspector goal
            // value is overwritten here.
            GoalPosition = this.transform.localPosition;
            this.transform.localPosition = StartPosition;
        } else if (Type == Types.Scale) {
            GoalScale = this.transform.localScale;
            // Only the axes flagged by ScaleX and ScaleY start at zero; z always keeps its scene
            // value.
            StartScale = new Vector3((ScaleX) ? 0f : this.transform.localScale.x, (ScaleY) ? 0f : this.transform.localScale.y, this.transform.localScale.z);
            this.transform.localScale = StartScale;
        }

        if (DoSkip) {
            if (!reverse) {
                this.transform.localPosition = GoalPosition;
            } else {
                this.transform.localPosition = StartPosition;
            }
        }

        // The AudioSource is added when either sound is set, so OnStart has a source to play on.
        if ((Sound != null || SoundReverse != null) && this.GetComponent<AudioSource>() == null) {
            this.gameObject.AddComponent<AudioSource>();
            this.GetComponent<AudioSource>().playOnAwake = false;
        }
    }

    public delegate void OnStartEventHandler(bool reverse);

    public event OnDoneEventHandler StartEvent;             //Occurs when this fade in starts

    public virtual void OnStart(bool reverse = false)
    {
        // IsStarted is set just above the check, so the check always passes.
        IsStarted = true;
        IsDone = false;

        if (IsStarted) {

            if (Sound != null || SoundReverse != null) {
                GetComponent<AudioSource>().clip = reverse ? SoundReverse : Sound;
                GetComponent<AudioSource>().Play();
            }

            if (StartEvent != null) {
                StartEvent(reverse);
            }
        }
    }

    private float RealTimeInLevel()
    {
        return Time.realtimeSinceStartup - InitTime;
    }

    //Manually trigger the fade in/out
    public void ManualStart(float ExtraDelay = 0f, bool ForceZeroDelay = false, float speedMultiplier = 1)
    {
        Speed = Speed / SpeedMultiplier * speedMultiplier;
        SpeedMultiplier = speedMultiplier;
        IsDone = false;
        manualStart = false;
        reverse = false;
        if (ForceZeroDelay) {
            Delay = RealTimeInLevel();
        } else {
            Delay = OriginalDelay + ExtraDelay + RealTimeInLevel();
        }
    }

    //Update
    private void Update()
    {
        if (!manualStart && !IsDone) {

            // Nothing moves until real time passes the absolute Delay, and OnStart runs once per
            // run because OnDone clears IsStarted.
            if (RealTimeInLevel() > Delay) {
                if (!IsStarted) {
                    OnStart(reverse);
                }

                if (Type == Types.Position)
                    Position();
                else if (Type == Types.Scale)
                    Scale();
            }
        }
    }

    //Fade in position
    private void Position()
    {
        if (!reverse) {
            //Move into position
            if (this.transform.localPosition != GoalPosition) {
                // Progress is squared elapsed time times Speed, so motion eases in; with Speed 1
                // it takes 1 s, with Speed 4 it takes 0.5 s. Lerp clamps at 1, which makes the
                // exact equality with the goal reachable.
                this.transform.localPosition = Vector3.Lerp(StartPosition, GoalPosition, ((RealTimeInLevel() - Delay) * (RealTimeInLevel() - Delay)) * Speed);
            } else if (!IsDone) {
                OnDone(false);
            }
        } else {
            //Move out of position
            if (this.transform.localPosition != StartPosition) {
                this.transform.localPosition = Vector3.Lerp(GoalPosition, StartPosition, ((RealTimeInLevel() - Delay) * (RealTimeInLevel() - Delay)) * Speed);
            } else if (!IsDone) {
                OnDone(true);
            }
        }
    }

    //Fade in scale
    private void Scale()
    {
        if (!reverse) {
            if (this.transform.localScale != GoalScale) {
                this.transform.localScale = Vector3.Lerp(StartScale, GoalScale, ((RealTimeInLevel() - Delay) * (RealTimeInLevel() - Delay)) * Speed);
            } else if (!IsDone) {
                OnDone(false);
            }
        } else {
            if (this.transform.localScale != StartScale) {
                this.transform.localScale = Vector3.Lerp(GoalScale, StartScale, ((RealTimeInLevel() - Delay) * (RealTimeInLevel() - Delay)) * Speed);
            } else if (!IsDone) {
                OnDone(true);
            }
        }
    }

    private bool DoSkip;

    public void Skip()
    {
        DoSkip = true;
    }

    //Reverse
    public void Reverse(bool ForceNow = false)
    {
        IsDone = false;
        if (ForceNow) {
            // With ForceNow the reverse begins on the next frame instead of waiting OriginalDelay
            // again.
            Delay = RealTimeInLevel();
        } else {
            Delay = OriginalDelay + RealTimeInLevel();
        }
        reverse = true;
    }

    public delegate void OnDoneEventHandler(bool reverse);
    public event OnDoneEventHandler Done;             //Occurs when this fade in has been done

    public virtual void OnDone(bool reverse = false)
    {
        IsStarted = false;

        // Done fires only on the first arrival; later frames at the goal only keep IsDone true.
        if ((!IsDone) && (Done != null)) {//Raise the event
            IsDone = true;
            Done(reverse);
        } else { //We dont want to raise the event
            IsDone = true;
        }
    }
}
