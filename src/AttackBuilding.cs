/*
 * Runs a strafing cycle against a fixed ground position. The plane turns toward the point and
 * fires while approaching, and once within 2 units it switches to FlyingAway. It then climbs to a
 * waypoint beside and above the point and returns to Attacking for another pass. State starts as
 * Attacking, the enum's default value, and RandomSeed only shapes the waypoint, so planes with
 * different seeds pull out to different spots.
 */
using UnityEngine;



public class AttackBuilding : BasicAI
{
    public enum States { Attacking, FlyingAway };

    public States State;
    private Vector3 GoalPosition;

    public int RandomSeed;
        
    public AttackBuilding(PlaneController _plane, int RandomSeed) : base(_plane)
    {
        this.RandomSeed = RandomSeed;
    }

    public void Start()
    {
    }

    /// <summary>
    /// The target transform is only checked for null; all aiming and distance tests use position.
    /// </summary>
    public void Do(Vector3 position, Transform target = null)
    {
        if (Scene.IsPaused())
            return;

        if (target == null)
        {
            // if player is dead or post game, just fly around there are no targets
            _PlaneController.Idle();
            return;
        }

        if (State == States.Attacking)
        {
            if (!IsAt(position))
            {
                Attack(position, target);
            } else
            {
                StartFlyAway(position);
            }
        } else
        {
            FlyAway(position, target);
        }
    }

    public void FlyTo(Vector3 position)
    {
        float goalRotation = Angle(position, _PlaneController.plane.position);
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        // This eases through a fraction of the remaining angle each frame, unlike TurnTo's fixed
        // turn rate.
        float newRotation = Mathf.LerpAngle(currentRotation.z, goalRotation, _PlaneController.Props.GetAgility() * 60f * Time.deltaTime);
        _PlaneController.plane.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, newRotation);
    }

    public void TurnTo(Vector3 position)
    {
        float goalRotation = Angle(position, _PlaneController.plane.position);
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        float newRotation = 0f;
        // The plane turns at a fixed 250 degrees per second and snaps exactly onto the goal once
        // it is within 3 degrees.
        if (Mathf.Abs(currentRotation.z - goalRotation) % 360f > 3f)
            newRotation = Mathf.MoveTowardsAngle(currentRotation.z, goalRotation, 250f * Time.deltaTime);
        else
            newRotation = goalRotation;
        _PlaneController.plane.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, newRotation);
    }

    public bool IsAt(Vector3 position)
    {
        // Only X and Y count here, so a difference in depth never prevents arrival.
        return (Vector2.Distance(new Vector2(_PlaneController.plane.transform.transform.position.x, _PlaneController.plane.transform.position.y), new Vector2(position.x, position.y)) < 2f);
    }

    public void Attack(Vector3 position, Transform target)
    {
        TurnTo(position);

        float distance = Vector3.Distance(position, _PlaneController.plane.position);
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        float goalRotation = Angle(position, _PlaneController.plane.position);


        if (distance < Scene.CameraWidth + 1)
        {
            if (((Mathf.Abs(currentRotation.z - goalRotation) % 360f) < _PlaneController.Props.ShootAngle) || (360 - (Mathf.Abs(currentRotation.z - goalRotation) % 360) < _PlaneController.Props.ShootAngle))
            {
                if (!_PlaneController.HoldFire)
                {
                    _PlaneController.Shoot();
                }
            }
        }
    }

    public void StartFlyAway(Vector3 targetPosition)
    {
        State = States.FlyingAway;

        // The plane pulls out on whichever side of the point it is already on, so it does not
        // cross back over it.
        if (_PlaneController.plane.position.x > targetPosition.x)
        {
            // With RandomSeed 9, the x offset is -2 - (6 % 4) = -4 and the y offset is 7 - (4.5 %
            // 4) = 6.5. For non-negative seeds, x lands 2 to just under 6 units out and y more
            // than 3 and up to 7 units up.
            GoalPosition = targetPosition + new Vector3(-2 - (RandomSeed / 1.5f) % 4, 7 - (RandomSeed / 2f) % 4);
        } else
        {
            GoalPosition = targetPosition + new Vector3(2 + (RandomSeed / 1.5f) % 4, 7 - (RandomSeed / 2f) % 4);
        }
    }

    public void FlyAway(Vector3 position, Transform target)
    {
        FlyTo(GoalPosition);
        if (IsAt(GoalPosition))
        {
            // Reaching the waypoint starts the next attack pass.
            State = States.Attacking;
        }
    }
}
