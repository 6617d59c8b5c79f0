using UnityEngine;

/// <summary>
/// Lets a camp building be selected with a tap and draws the cells it occupies while it is
/// selected or in the way of a dragged building.
/// </summary>
public class SelectableBuilding : MonoBehaviour
{
    private static Color DefaultColor = new Color(0f, 1f, 0f, 0.5f);

    public MultiplayerBuilding Building { get { return GetComponent<MultiplayerBuilding>(); } }

    private GameObject OccupiedSpace;

    /// <summary>
    /// A tap that ends a camera drag selects nothing. Tapping the selected building again keeps it
    /// selected, as reselecting a ghost would cancel it.
    /// </summary>
    void OnMouseUpAsButton()
    {
        if (MultiplayerCamera.Instance.DidJustDrag() || Selecter.Instance.Active == this)
            return;

        Selecter.Instance.Select(this);
    }

    /// <summary>
    /// Deselecting a ghost cancels its placement.
    /// </summary>
    public void OnDeselect()
    {
        GhostMover ghost = GetComponent<GhostMover>();
        if (ghost != null)
            ghost.Cancel();
    }

    public void ShowOccupiedSpace()
    {
        GetOccupiedSpace().SetActive(true);
    }

    public void HideOccupiedSpace()
    {
        if (OccupiedSpace != null)
            OccupiedSpace.SetActive(false);
    }

    public void SetOccupiedSpaceColor(Color color)
    {
        GetOccupiedSpace().GetComponent<Renderer>().material.color = color;
    }

    public void SetOccupiedSpaceDefaultColor()
    {
        SetOccupiedSpaceColor(DefaultColor);
    }

    /// <summary>
    /// The marker is a translucent quad over the footprint, made hidden on first use.
    /// </summary>
    private GameObject GetOccupiedSpace()
    {
        if (OccupiedSpace != null)
            return OccupiedSpace;

        float w = MultiplayerSettings.RasterToUnit(Building.Width);
        float h = MultiplayerSettings.RasterToUnit(Building.Height);
        Mesh mesh = new Mesh();
        mesh.name = "OccupiedSpace";
        // Clockwise as seen from the camera, so the quad faces it.
        mesh.vertices = new Vector3[] { new Vector3(0, 0), new Vector3(0, h), new Vector3(w, h), new Vector3(w, 0) };
        mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();

        OccupiedSpace = new GameObject("OccupiedSpace", typeof(MeshRenderer), typeof(MeshFilter));
        OccupiedSpace.GetComponent<MeshFilter>().mesh = mesh;
        OccupiedSpace.GetComponent<Renderer>().material = Mover.Instance.RectangleMaterial;
        OccupiedSpace.GetComponent<Renderer>().material.color = DefaultColor;
        OccupiedSpace.transform.parent = transform;
        // Just in front of the building.
        OccupiedSpace.transform.localPosition = new Vector3(0f, 0f, -0.01f);
        OccupiedSpace.SetActive(false);
        return OccupiedSpace;
    }
}
