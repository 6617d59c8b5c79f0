/*
 * Takes a destroyed plane out of play and can bring it back. Start silences the motor, zeroes
 * health and speed, and hides the plane and disables its collider. Stop undoes the speed, collider
 * and rendering changes.
 */
using UnityEngine;



public class Death : BasicAI
{
    public Death(PlaneController _plane) : base(_plane)
    {

    }


    public void Start()
    {
        _PlaneController.plane.GetComponent<AudioSource>().clip = _PlaneController.CrashSound;
        _PlaneController.plane.GetComponent<AudioSource>().Play();

        _PlaneController.TurnOfMotor();

        _PlaneController.CurrentHealth = 0;
        _PlaneController.Speed = 0;
        _PlaneController.plane.GetComponent<Collider2D>().enabled = false;
        _PlaneController.plane.GetComponent<Renderer>().enabled = false;
        // Iterating a Transform visits only direct children, and each one must carry a Renderer
        // because the result is used without a null check.
        foreach(Transform childTransform in _PlaneController.plane)
        {
            childTransform.GetComponent<Renderer>().enabled = false;
        }
    }

    public void Stop()
    {
        // Health stays at 0; only speed, collision and visibility are restored.
        _PlaneController.Speed = _PlaneController.Props.GetSpeed();
        _PlaneController.plane.GetComponent<Collider2D>().enabled = true;
        _PlaneController.plane.GetComponent<Renderer>().enabled = true;
        foreach (Transform childTransform in _PlaneController.plane)
        {
            childTransform.GetComponent<Renderer>().enabled = true;
        }
    }
}
