using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets Mover drag a camp building over the raster; the new place is sent to the server once the
/// drag ends on an allowed cell.
/// </summary>
public class MoveableBuilding : MonoBehaviour
{
    public MultiplayerBuilding Building { get { return GetComponent<MultiplayerBuilding>(); } }

    private SelectableBuilding _Selectable;
    public SelectableBuilding Selectable
    {
        get
        {
            if (_Selectable == null)
                _Selectable = GetComponent<SelectableBuilding>();
            return _Selectable;
        }
    }

    /// <summary>
    /// Once the finger is lifted (Mover.StopMoving), Mover snaps this building to its last allowed
    /// cell.
    /// </summary>
    void Update()
    {
        if (Mover.Instance != null && !Mover.Instance.Moving && Mover.Instance.HasMoved(this))
            Mover.Instance.CheckMovement();
    }

    /// <summary>
    /// Puts the building on the raster cell units. Post tells that the cell is allowed; it is
    /// sent only when the drag has ended, and never for a ghost, which has no id yet.
    /// </summary>
    public void MoveTo(int[] units, bool post)
    {
        Building.Data.Units = units;

        if (post && !Mover.Instance.Moving && Building.Data.State != BuildingItem.status.Ghost)
        {
            NetworkAdapter.Instance.PositionBuilding(UserManager.Instance.User.Id, Building.Data, null, delegate (string Error)
            {
                Debug.LogError("Error positioning building:" + Error);
            });
        }
    }

    /// <summary>
    /// Every other building that the footprint x, y, width, height overlaps, or null when none
    /// does.
    /// </summary>
    public static List<MultiplayerBuilding> HasCollision(MultiplayerBuilding building, int x, int y, int width, int height)
    {
        List<MultiplayerBuilding> collisions = null;
        foreach (MultiplayerBuilding other in FindObjectsOfType<MultiplayerBuilding>())
        {
            if (other == building)
                continue;

            if (MultiplayerSettings.RasterCollide(new int[] { x, y, width, height }, new int[] { other.Data.Units[0], other.Data.Units[1], other.Width, other.Height }))
            {
                if (collisions == null)
                    collisions = new List<MultiplayerBuilding>();
                collisions.Add(other);
            }
        }
        return collisions;
    }
}
