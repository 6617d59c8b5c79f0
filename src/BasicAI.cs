/*
 * Base for the plane behaviours: it holds the controlled plane and provides the shared heading
 * helper.
 */
using UnityEngine;



public class BasicAI 
{
    protected PlaneController _PlaneController;

    public BasicAI(PlaneController _PlaneController)
    {
        this._PlaneController = _PlaneController;
    }

    public static float Angle(Vector3 p1, Vector3 p2)
    {
        Vector3 direction = p1 - p2;
        // Returns degrees counterclockwise from +X for the direction from p2 toward p1: a point to
        // the right gives 0, above gives 90, left gives 180 and below gives -90.
        return 90f - Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;
    }

    public virtual void Do(PlaneController target = null)
    {
        if (Scene.IsPaused())
            return;
    }
}
