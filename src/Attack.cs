/*
 * Chases and shoots one target plane each frame while a caller keeps invoking Do between Start and
 * Stop. Do steers the controlled plane's nose toward the target and fires when the target is close
 * and lined up. It ends the attack itself once the target reaches the death state, and IsFinished
 * lets the caller see that.
 */
using UnityEngine;



public class Attack : BasicAI
{
    bool IsAttacking;

    public Attack(PlaneController _plane) : base(_plane)
    {

    }

    public void Start()
    {
        IsAttacking = true;
    }

    public override void Do(PlaneController target = null)
    {
        if (Scene.IsPaused())
            return;

        if (target == null)
        {
            // if player is dead or post game, just fly around there are no targets
            _PlaneController.Idle();
            return;
        }


        PlaneController plane = target;
        if (plane.ai_state == PlaneController.AI_STATE.DEATH)
        {
            Stop();
            return;
        }

        // This is the heading from this plane toward the target, in degrees counterclockwise from
        // +X.
        float goalRotation = Angle(plane.plane.position, _PlaneController.plane.position);
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        if (Vector3.Distance(plane.plane.position, _PlaneController.plane.position) < Scene.CameraWidth + 1)
        {
            // This alignment test works across the 0/360 wrap: a nose at 355 and a goal at -3
            // differ by 358, and 360 - 358 = 2 passes a ShootAngle of 5.
            if ((Mathf.Abs(currentRotation.z - goalRotation) % 360f < _PlaneController.Props.ShootAngle) || (360 - (Mathf.Abs(currentRotation.z - goalRotation) % 360) < _PlaneController.Props.ShootAngle))
            {

                if (!_PlaneController.HoldFire)
                {
                    _PlaneController.Shoot();
                }
            }
        }

        // The blend factor scales with frame time, so turning speed does not depend on frame rate;
        // at 60 fps it is roughly the agility value per frame.
        float newRotation = Mathf.LerpAngle(currentRotation.z, goalRotation, _PlaneController.Props.GetAgility() * 60f * Time.deltaTime);
        _PlaneController.plane.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, newRotation);
    }

    public bool IsFinished()
    {
        return (!IsAttacking);
    }

    public void Stop()
    {
        IsAttacking = false;
    }
}
