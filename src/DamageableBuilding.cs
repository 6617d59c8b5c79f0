using UnityEngine;

/// <summary>
/// Marks what an attack can damage in a camp under attack: a building, or a unit standing in for
/// one (a tank), with the building it belongs to.
/// </summary>
public class DamageableBuilding : MonoBehaviour
{
    public MultiplayerBuilding Building;

    /// <summary>
    /// A unit that stands in for a building gets it assigned instead (Tank.SpawnTank).
    /// </summary>
    protected virtual void Awake()
    {
        if (Building == null)
            Building = GetComponent<MultiplayerBuilding>();
    }

    /// <summary>
    /// Called when the unit carrying it turns round (MoveOnPlatform); nothing of this component
    /// depends on the facing.
    /// </summary>
    public void Flip()
    {
    }
}
