/*
 * Wanders the map by steering toward a random point and picking another whenever the plane comes
 * within 2 units of it. While wandering it never steers toward the target. It shoots only when the
 * target happens to be in range and within the shooting angle of the nose. RandomPoint holds the
 * current waypoint, and when it equals Vector3.zero it marks that no point has been chosen yet.
 */
using UnityEngine;



public class Idle : BasicAI
{
    public Vector3 RandomPoint;

    public Idle(PlaneController _plane) : base(_plane)
    {

    }

    public override void Do(PlaneController target = null)
    {
        if (Scene.IsPaused())
            return;

        if (RandomPoint == Vector3.zero)
            NewRandomWorldPoint();

        if (IsRandomWorldPointCloseEnough())
            NewRandomWorldPoint();

        float goalRotation = Angle(RandomPoint, _PlaneController.plane.position);
        Vector3 currentRotation = _PlaneController.plane.rotation.eulerAngles;

        // Aim (if target is in world points)
        if (target != null)
        {
            PlaneController lookoutTarget = target;
            if (lookoutTarget != null)
            { 
                float lookoutGoalRotation = Angle(lookoutTarget.plane.position, _PlaneController.plane.position);
                // The range limit is the camera width plus one unit, the same as in Attack.
                if (Vector3.Distance(lookoutTarget.plane.position, _PlaneController.plane.position) < Scene.CameraWidth + 1)
                {
                    if ((Mathf.Abs(currentRotation.z - lookoutGoalRotation) % 360f < _PlaneController.Props.ShootAngle) || (360 - (Mathf.Abs(currentRotation.z - lookoutGoalRotation) % 360) < _PlaneController.Props.ShootAngle))
                    {

                        // Targets in the death state are not fired upon.
                        if (lookoutTarget.ai_state != PlaneController.AI_STATE.DEATH && !_PlaneController.HoldFire)
                        {
                            _PlaneController.Shoot();
                        }
                    }
                }
            }
        }

        float newRotation = Mathf.LerpAngle(currentRotation.z, goalRotation, _PlaneController.Props.GetAgility() * 60f * Time.deltaTime);
        _PlaneController.plane.rotation = Quaternion.Euler(currentRotation.x, currentRotation.y, newRotation);
    }

    private void NewRandomWorldPoint()
    {
        // X falls between MapMinX and MapMinX + MapWidth - 2, and Y between MapMinY and MapMinY +
        // MapHeight - 4. The z value copies the plane's own, so the distance check compares only X
        // and Y.
        RandomPoint = new Vector3(MapManager.Instance.MapMinX + (Random.value * (MapManager.Instance.MapWidth - 2)), MapManager.Instance.MapMinY + (Random.value * (MapManager.Instance.MapHeight - 4)), _PlaneController.plane.position.z);
        // The method redraws by calling itself until the point is at least 2 units away and
        // outside every obstacle.
        if (IsRandomWorldPointCloseEnough() || IsRandomWorldPointInObstacle())
            NewRandomWorldPoint();
    }

    private bool IsRandomWorldPointCloseEnough()
    {
        return (Mathf.Abs(Vector3.Distance(RandomPoint, _PlaneController.plane.position)) < 2);
    }

    private bool IsRandomWorldPointInObstacle()
    {
        return MapManager.Instance.IsPointInObstacle(RandomPoint);
    }
}
