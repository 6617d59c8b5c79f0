/*
 * Flies without steering: it only fires when a target lines up and, for bombers, drops a bomb
 * every three to four seconds.
 */
using UnityEngine;



public class LeftRight : BasicAI
{
    public float BombTimer;


    public LeftRight(PlaneController _plane) : base(_plane)
    {

    }

    public override void Do(PlaneController target = null)
    {

        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        if (target != null)
        {
            PlaneController enemyTarget = target;
            if (enemyTarget != null)
            { 
                // Adds 180 degrees to the nose heading unless the plane is a bomber whose right
                // vector points toward +X, so in every other case the alignment test uses the
                // opposite heading.
                int rotation = (_PlaneController.Props.Bomber && _PlaneController.plane.right.x > 0) ? 0 : 180;
                float lookoutGoalRotation = Angle(enemyTarget.plane.position, _PlaneController.plane.position);
                if ((Mathf.Abs(currentRotation.z + rotation - lookoutGoalRotation) % 360f < _PlaneController.Props.ShootAngle) || (360 - (Mathf.Abs(currentRotation.z + rotation - lookoutGoalRotation) % 360) < _PlaneController.Props.ShootAngle))
                {

                    if (enemyTarget.ai_state != PlaneController.AI_STATE.DEATH && !_PlaneController.HoldFire)
                    {
                        _PlaneController.Shoot();
                    }
                }
            }
        }

        if (Scene.IsPaused())
            return;



        // Non-bombers stop here and never drop bombs.
        if (!_PlaneController.Props.Bomber)
            return;

        // BombTimer starts at 0, so a bomber's first call drops a bomb at once; each drop rearms
        // the timer to 3 plus a random 0 to 1 seconds.
        if (BombTimer <= 0)
        {
            BombTimer = 3f + UnityEngine.Random.value;
            _PlaneController.ThrowBomb();
        }
        else
            BombTimer -= Time.deltaTime;

    }

    public void ThrowBomb()
    {
        
    }
}
