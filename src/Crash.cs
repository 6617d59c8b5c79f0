/*
 * Plays out a plane's fall. Start runs once to switch to the fall sound, set the motor on fire,
 * pause motor audio and, for a non-player plane holding an item, spawn that item 2 units above it.
 * Do is then called each frame to tip the nose down.
 */
using UnityEngine;



public class Crash : BasicAI
{
    public Crash(PlaneController _PlaneController) : base(_PlaneController)
    {

    }

    public void Start()
    {
        _PlaneController.plane.GetComponent<AudioSource>().clip = _PlaneController.FallSound;
        _PlaneController.plane.GetComponent<AudioSource>().Play();
        _PlaneController.MotorOnFire();
        _PlaneController.MotorAudioSource.Pause();
        // Player planes never drop their last item.
        if (!_PlaneController.IsPlayer && _PlaneController.LastPickedupItem != null)
        {
            Debug.Log("Drop last picked up item at: " + _PlaneController.transform.position.x + ", " + (_PlaneController.transform.position.y + 2));
            Scene.level._Scene.SpawnPickup(_PlaneController.LastPickedupItem.Type, _PlaneController.LastPickedupItem.Level, _PlaneController.plane.transform.position.x, _PlaneController.plane.transform.position.y + 2);
        }
    }

    public override void Do(PlaneController target = null)
    {
        if (Scene.IsPaused())
            return;

        // A rotation of 270 degrees points the nose straight down.
        float goalRotation = 270f;
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;


        // A factor of 0.6 * deltaTime, about 0.01 per frame at 60 fps, makes the dive steepen
        // slowly.
        float newRotation = Mathf.LerpAngle(currentRotation.z, goalRotation, 0.6f * Time.deltaTime);
        _PlaneController.plane.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, newRotation);
    }
}
