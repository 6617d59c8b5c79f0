/*
 * Keeps the camera on the player's plane while clamping it inside the box spanned by the Limits
 * objects. It also shifts background layers horizontally in proportion to the camera's x. OnZoom
 * turns the limits and the current orthographic size into allowed centre ranges, so it must run
 * again whenever the camera size or aspect changes. Update applies the clamp plus the short random
 * shake started by Shake.
 */
using UnityEngine;

public class CameraLock : MonoBehaviour
{
    private Transform pTarget;
    public Transform Target {
        get {
            if (pTarget == null)
            {
                GameObject player = GameObject.FindGameObjectWithTag("Player");
                if (player != null)
                {
                    // Follows the first child of the Player-tagged object, not its root, and
                    // caches it until it is destroyed.
                    pTarget = player.transform.GetChild(0); 
                }
            }
            
            return pTarget;
        }
    }

    public Transform[] Limits;
    public Transform[] ObjectsToFollowCamera;
    public float[] FactorsToFollowCamera;
    private float xMinLimit, xMaxLimit;
    private float yMinLimit, yMaxLimit;
    private float Height;
    private float Width;
    public bool Lock = true;
    public float ExtraYLimit = 2;
    private float ShakeFactor = 1;
    void Start()
    {
        if (Target == null)
        {
            Debug.LogWarning("Camera has no Target to follow, this might cause the level to not work");
        }
        if (ObjectsToFollowCamera == null || ObjectsToFollowCamera.Length == 0)
        {
            Debug.LogError("No objects are following the camera, fix before playing");
        }
        OnZoom();
    }
    public void OnZoom()
    {
        Height = 2f * Camera.main.orthographicSize;
        Width = Height * Camera.main.aspect;

        // Both corners start at the origin, so the box always includes it even when every limit
        // lies to one side.
        Vector2 start = new Vector2(), end = new Vector2();
        foreach (Transform limit in Limits)
        {
            float width, height;
            if (limit.GetComponent<Renderer>() != null)
            {
                width = limit.GetComponent<Renderer>().bounds.size.x;
                height = limit.GetComponent<Renderer>().bounds.size.y;
            } else
            {
                width = limit.GetComponent<Collider2D>().bounds.size.x;
                height = limit.GetComponent<Collider2D>().bounds.size.y;
            }

            // Halved to get extents measured from each object's centre.
            width = width / 2;
            height = height / 2;

            // start collects the left and top edges, end the right and bottom edges.
            if (limit.position.x - width < start.x)
            {
                start.x = limit.position.x - width;
            }
            if (limit.position.y + height > start.y)
            {
                start.y = limit.position.y + height;
            }

            if (limit.position.x + width > end.x)
            {
                end.x = limit.position.x + width;
            }
            if (limit.position.y - height < end.y)
            {
                end.y = limit.position.y - height;
            }
        }

        // The centre is pulled in by half the view: size 5 at 16:9 gives a view 17.78 wide, so
        // limits from -20 to 20 allow centres from about -11.11 to 11.11.
        xMinLimit = start.x + Width / 2;
        xMaxLimit = end.x - Width / 2;
        yMinLimit = end.y + Height / 2;
        // ExtraYLimit lets the camera rise that far above the top edge.
        yMaxLimit = (start.y - Height / 2) + ExtraYLimit;
    }

    public void Update()
    {
        Vector3 position = transform.position;
        if (!Lock)
        {
            return;
        }

        if (Target)
        {
            float x = LimitValue(Target.position.x, xMinLimit, xMaxLimit);
            float y = LimitValue(Target.position.y, yMinLimit, yMaxLimit);
            
            // Skips the write when the camera already sits exactly on the clamped point.
            if (position.x != x || position.y != y)
            {
                position.x = x;
                position.y = y;
                // Each axis gets -0.03 plus up to 0.06 times the factor; factor 1 gives ±0.03, and
                // factor 2 gives -0.03 to 0.09.
                Vector3 ShakePosition = IsShaking ? new Vector3(-0.03f + 0.06f * ShakeFactor * UnityEngine.Random.value, -0.03f + 0.06f * ShakeFactor * UnityEngine.Random.value, 0) : Vector3.zero;
                transform.position = position + ShakePosition;

                UpdateObjectsToFollowCamera();
            }
        } else
        {
            // With no target, the current camera position is clamped in place and the layers still
            // follow.
            position.x = LimitValue(transform.position.x, xMinLimit, xMaxLimit);
            position.y = LimitValue(transform.position.y, yMinLimit, yMaxLimit);
            
            transform.position = position;

            UpdateObjectsToFollowCamera();
        }
    }

    private void UpdateObjectsToFollowCamera()
    {
        for (int i=0; i < ObjectsToFollowCamera.Length; i++)
        {
            Transform obj = ObjectsToFollowCamera[i];
            if (obj != null)
            {
                Vector3 position = obj.transform.position;
                // FactorsToFollowCamera is index-matched and needs at least as many entries; a
                // factor of 0.5 moves that layer half as far as the camera, along x only.
                position.x = transform.position.x * FactorsToFollowCamera[i];
                obj.transform.position = position;
            }
        }
    }

    public void Shake(float time = 0.2f, float factor = 1f) {
        ShakeFactor = factor;
        IsShaking = true;
        // Restarting the timer lets a new shake replace the remaining time of one already running.
        CancelInvoke("StopShaking");
        Invoke("StopShaking", time);
    }
   
    private bool IsShaking = false;

    private void StopShaking() {
        IsShaking = false;
    }

    private float LimitValue(float x, float min, float max)
    {
        // When the view is wider than the limits, min exceeds max; values below min get min and
        // all others get max.
        if (x < min)
        {
            return min;
        }
        if (x > max)
        {
            return max;
        }

        return x;
    }
}
