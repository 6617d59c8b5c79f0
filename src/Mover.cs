using System.Collections.Generic;
using UnityEngine;

/**
 * Class for moving buildings in the camp
 */
public class Mover : MonoBehaviour {
    /**
     * Singleton static class of the mover
     */
    private static Mover _Instance;

    /**
     * Start position of the touch
     * Used to calculate movement
     */
    private Vector3 InputStartPosition;

    /**
     * The current position of the object
     * Used to calculate movement
     */
    private Vector3 ObjectStartPosition;

    /// <summary>
    /// Buildings currently highlighted as overlapping the dragged one. Their highlight is hidden
    /// again when the overlap ends or dragging stops.
    /// </summary>
    private List<MultiplayerBuilding> CollidingWith = new List<MultiplayerBuilding>();

    /**
     * Current active movable building (not null when it's moving)
     */
    private MoveableBuilding Active;

    /**
     * Material on which the terrain is stored
     * Used to check if a building can be moved there
     */
    public Material RectangleMaterial;

    /**
     * Last position that the building was at before he collide with another building
     */
    private int[] LastAllowedPosition;

    /**
     * Is the current active movable building moving
     */
    public bool Moving;


    /**
     * Instance accessor
     */
    public static Mover Instance {
		get {
			if (_Instance == null) {
				_Instance = FindObjectOfType<Mover>();
			}
			return _Instance;
		}
	}

    /**
     * Start moving
     */
    public void StartMoving(MoveableBuilding active)
    {
        Active = active;
        // Dragging uses the offset from this touch point, added to the building's start position,
        // so the building does not jump to the finger.
        InputStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        ObjectStartPosition = Active.Building.transform.position;
        // The start cell is the fallback if no valid cell is reached during the drag.
        LastAllowedPosition = MultiplayerSettings.UnitToRaster(ObjectStartPosition);
        // Negative z draws the dragged building in front of the others.
        active.transform.position = new Vector3(active.transform.position.x, active.transform.position.y, -0.001f);



        AllowedTerrain.Instance.Show();


        Moving = true;
    }

    /**
     * Called each frame
     */
    void Update()
    {
        if (Active == null || !Moving)
        {
            return;
        }

        Vector3 distance = Camera.main.ScreenToWorldPoint(Input.mousePosition) - InputStartPosition;
        int[] Raster = MultiplayerSettings.UnitToRaster(ObjectStartPosition + distance);

        // A null result means no overlap; otherwise the list holds every building overlapped.
        List<MultiplayerBuilding> collisions = MoveableBuilding.HasCollision(Active.Building, Raster[0], Raster[1], Active.Building.Width, Active.Building.Height);
        bool HasAllowedTerrain = AllowedTerrain.Instance.IsAtAllowedTerrain(Raster[0], Raster[1], Active.Building.Width, Active.Building.Height);

        // Red tint for an overlap or forbidden terrain. LastAllowedPosition is updated only in the
        // else branch, on valid cells.
        if (collisions != null || !HasAllowedTerrain)
        {
            Active.Selectable.SetOccupiedSpaceColor(new Color(1f, 0f, 0f, 0.5f));
            // Hide highlights of buildings that no longer overlap.
            foreach (MultiplayerBuilding building in CollidingWith)
            {
                if (collisions == null || !collisions.Contains(building))
                {
                    if (building.GetComponent<SelectableBuilding>() != null)
                    {
                        building.GetComponent<SelectableBuilding>().HideOccupiedSpace();
                    }
                }
            }
            CollidingWith.RemoveAll(building => collisions == null || !collisions.Contains(building));
            if (collisions != null)
            {
                foreach (MultiplayerBuilding c in collisions)
                {
                    if (!CollidingWith.Contains(c))
                    {
                        CollidingWith.Add(c);
                        if (c.GetComponent<SelectableBuilding>() != null)
                        {
                            c.GetComponent<SelectableBuilding>().ShowOccupiedSpace();
                            c.GetComponent<SelectableBuilding>().SetOccupiedSpaceColor(new Color(1f, 0f, 0f, 0.5f));
                        }
                    }
                }
            }
        }
        else
        {
            LastAllowedPosition = Raster;
            Active.Selectable.SetOccupiedSpaceDefaultColor();
        }


        // Once nothing overlaps, even on forbidden terrain, every highlight is dropped.
        if (collisions == null && CollidingWith.Count > 0)
        {
            foreach (MultiplayerBuilding building in CollidingWith)
            {
                if (building.GetComponent<SelectableBuilding>() != null)
                {
                    building.GetComponent<SelectableBuilding>().HideOccupiedSpace();
                }
            }
            CollidingWith.Clear();
        }
        // The building follows the finger even onto invalid cells. The flag tells MoveTo whether
        // the cell is allowed.
        Active.MoveTo(Raster, collisions == null && HasAllowedTerrain);
        Selecter.Instance.UpdatePosition();
    }

    /**
     * Check if building is currently moving
     */
    public bool IsMoving(MoveableBuilding m)
    {
        return Active == m;
    }
    /**
     * Check if another building is currently moving
     */
    public bool IsMoving()
    {
        return Active != null && Moving;
    }
    /**
     * Check if the building was moved
     */
    public bool HasMoved(MoveableBuilding m)
    {
        return Active == m;
    }

    /**
     * User removed his finger from the screen
     */
    public void StopMoving()
    {
        // Active stays set here; CheckMovement must run afterwards to snap the building and clear
        // Active.
        Moving = false;
        if (CollidingWith.Count > 0)
        {
            foreach (MultiplayerBuilding building in CollidingWith)
            {
                if (building.GetComponent<SelectableBuilding>() != null)
                {
                    building.GetComponent<SelectableBuilding>().HideOccupiedSpace();
                }
            }
            CollidingWith.Clear();
        }
        AllowedTerrain.Instance.Hide();

    }

    public void CheckMovement()
    {
        // With no allowed cell, return to the start cell and keep the red tint.
        if (LastAllowedPosition == null)
        {
            Active.MoveTo(MultiplayerSettings.UnitToRaster(ObjectStartPosition), false);
            Active.Selectable.SetOccupiedSpaceColor(new Color(1f, 0f, 0f, 0.5f));
        }
        else
        {
            Active.MoveTo(LastAllowedPosition, true);
            Active.Selectable.SetOccupiedSpaceDefaultColor();
        }

        Selecter.Instance.UpdatePosition();

        // Clearing Active ends IsMoving and HasMoved for this building.
        Active = null;
    }
}
