using UnityEngine;



/// <summary>
/// Keeps steering one way in a random direction until the plane has turned through more than 360
/// degrees.
/// </summary>
public class Looping : BasicAI
{
    private float StartRotation;
    private bool IsDirectionUp;

    private float LastRotation;
    private float DeltaRotation;
    private float AmountOfRotation;

    public Looping(PlaneController _plane) : base(_plane)
    {

    }

    public void Start()
    {
        StartRotation = _PlaneController.plane.rotation.eulerAngles.z;
        LastRotation = StartRotation;

        AmountOfRotation = 0;
        IsDirectionUp = UnityEngine.Random.value > 0.5;
    }

    public override void Do(PlaneController target = null)
    {
        if (Scene.IsPaused())
            return;

        if (IsDirectionUp)
            _PlaneController.SteerUp();
        else
            _PlaneController.SteerDown();

        DeltaRotation = Mathf.Abs(_PlaneController.plane.rotation.eulerAngles.z - LastRotation);
        // Steps of 90 degrees or more are skipped, which also ignores the jump from 359 to 0 as
        // the Euler angle wraps round.
        if (DeltaRotation < 90) // If plane just made a 90 rotation or less, accept it as a rotation (The player might be steering around, therefore this loop could get large)
            AmountOfRotation += DeltaRotation;
        LastRotation = _PlaneController.plane.rotation.eulerAngles.z;
    }

    public bool IsFinished()
    {
        if (AmountOfRotation > 360)
            return true;

        return false;
    }

    public void Stop()
    {

    }
}
