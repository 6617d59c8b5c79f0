/*
 * Holds the map's world-space extents, computed in Start from the Background renderer's bounds,
 * and tests points against obstacle rectangles. Instance finds and caches the scene's MapManager
 * on first access.
 */
using UnityEngine;

public class MapManager : MonoBehaviour
{
    private static MapManager _Instance;
    public static MapManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MapManager>();
            }
            return _Instance;
        }
    }
    public GameObject[] Obstacles;
    public GameObject Background;
    public float MapWidth;
    public float MapHeight;
    public float MapMinX;
    public float MapMinY;
    public float MapMaxX;
    public float MapMaxY;

    void Start()
    {
        MapWidth = Background.GetComponent<Renderer>().bounds.size.x;
        MapHeight = Background.GetComponent<Renderer>().bounds.size.y;
        // Extents are centred on the background's position: a background 20 wide at x 5 spans x -5
        // to 15.
        MapMinX = Background.transform.position.x - MapWidth / 2;
        MapMinY = Background.transform.position.y - MapHeight / 2;
        MapMaxX = Background.transform.position.x + MapWidth / 2;
        MapMaxY = Background.transform.position.y + MapHeight / 2;
    }

    public bool IsPointInObstacle(Vector3 Point)
    {
        if (Obstacles == null) return false;
        Vector2[] limits;
        foreach (var item in Obstacles)
        {
            limits = GetLimitsOfGameObject(item);
            // limits[0] is the top-left and limits[1] the bottom-right corner; the y test trims
            // 0.3 from top and bottom, so an obstacle spanning y 0 to 2 matches only for y
            // strictly between 0.3 and 1.7.
            if (Point.x > limits[0].x && Point.x < limits[1].x && Point.y < limits[0].y - 0.3f && Point.y > limits[1].y + 0.3f)
            {
                return true;
            }
        }
        return false;
    }

    public Vector2[] GetLimitsOfGameObject(GameObject obj)
    {
        Bounds bound;
        // Only the bounds' size is used; the rectangle is centred on the transform position, not
        // on the bounds' centre.
        if (obj.GetComponent<Renderer>() != null)
        {
            bound = obj.GetComponent<Renderer>().bounds;
        }
        else
        {
            bound = obj.GetComponent<Collider2D>().bounds;
        }

        var width = bound.size.x / 2.0f;
        var height = bound.size.y / 2.0f;
        return new Vector2[] {
            new Vector2(obj.transform.position.x - width, obj.transform.position.y + height),
            new Vector2(obj.transform.position.x + width, obj.transform.position.y - height)
        };

    }
}
