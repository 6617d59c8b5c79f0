using UnityEngine;

/// <summary>
/// The camp camera, beside a CameraLock that keeps it inside the camp. Dragging on the camp pans
/// it; the tutorial zooms it in on a point and back. Interface is the object that moves and scales
/// with it (a child), holding what stays on screen.
/// </summary>
public class MultiplayerCamera : MonoBehaviour
{
    private static MultiplayerCamera _Instance;
    public static MultiplayerCamera Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = FindObjectOfType<MultiplayerCamera>();
            return _Instance;
        }
    }

    public GameObject Interface;
    public float ZoomedInSize = 2f;

    /// <summary>
    /// Keeps ZoomToDefault from moving the camera back to Multiplayer.CameraPosition.
    /// </summary>
    public bool PreventGoingToDefaultPosition;

    // A press must move this many pixels before it counts as a drag rather than a tap.
    private const float DragThreshold = 10f;

    private float DefaultSize;
    private bool DragEnabled = true;
    private bool Pressed;
    private bool Dragged;
    private Vector3 PressScreenPosition;
    private Vector3 PressWorldPosition;

    void Awake()
    {
        DefaultSize = GetComponent<Camera>().orthographicSize;
    }

    void Update()
    {
        // A building being dragged moves instead of the camera.
        if (!DragEnabled || !Input.GetMouseButton(0) || (Mover.Instance != null && Mover.Instance.Moving))
        {
            Pressed = false;
            return;
        }

        Vector3 world = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        if (!Pressed)
        {
            Pressed = true;
            Dragged = false;
            PressScreenPosition = Input.mousePosition;
            PressWorldPosition = world;
            return;
        }

        if (!Dragged && Vector3.Distance(Input.mousePosition, PressScreenPosition) < DragThreshold)
            return;

        // The camp point pressed stays under the finger.
        Dragged = true;
        Vector3 position = PressWorldPosition - (world - transform.position);
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    /// <summary>
    /// True from a drag until the next press, so a release that ends a drag is not a tap.
    /// </summary>
    public bool DidJustDrag()
    {
        return Dragged;
    }

    public void DisableDrag()
    {
        DragEnabled = false;
    }

    public void EnableDrag()
    {
        DragEnabled = true;
    }

    /// <summary>
    /// Zooms in at once, centred on position; the CameraLock keeps the view inside the camp.
    /// </summary>
    public void ZoomInOn(Vector3 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        SetSize(ZoomedInSize);
    }

    public void ZoomToDefault()
    {
        if (!PreventGoingToDefaultPosition)
        {
            Vector3 position = Multiplayer.Instance.CameraPosition;
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }
        SetSize(DefaultSize);
    }

    private void SetSize(float size)
    {
        GetComponent<Camera>().orthographicSize = size;
        // The lock's bounds depend on the size.
        GetComponent<CameraLock>().OnZoom();
        // The interface keeps its size on screen.
        Interface.transform.localScale = Vector3.one * (size / DefaultSize);
    }
}
