using UnityEngine;

/// <summary>
/// Marks what an attack can damage in a camp under attack: a building, or a unit standing in for
/// one (a tank), with the building it belongs to. The attackers' bullets hit it as they hit a
/// level's cannons, and take from the building's health.
/// </summary>
public class DamageableBuilding : HittableObject
{
    public MultiplayerBuilding Building;

    /// <summary>
    /// A unit that stands in for a building gets it assigned instead (Tank.SpawnTank).
    /// </summary>
    protected override void Awake()
    {
        if (Building == null)
            Building = GetComponent<MultiplayerBuilding>();
    }

    /// <summary>
    /// Not reached by a component that a tank took over in its first frame. The building starts
    /// the attack at its level's full health; a building without a collider of its own is hit
    /// over its footprint.
    /// </summary>
    void Start()
    {
        Building.Data.health = Building.Data.GetMaxHealth();
        gameObject.tag = "Cannon";
        if (GetComponent<Collider2D>() == null)
        {
            BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(MultiplayerSettings.RasterToUnit(Building.Width), MultiplayerSettings.RasterToUnit(Building.Height));
            box.offset = box.size / 2;
        }
    }

    /// <summary>
    /// Called when the unit carrying it turns round (MoveOnPlatform); nothing of this component
    /// depends on the facing.
    /// </summary>
    public void Flip()
    {
    }

    public override float Hit(Bullet bullet)
    {
        Building.Data.health -= bullet.Power;
        AttackManager.Instance.BuildingHit(Building);
        return bullet.Power;
    }

    public override bool IsDeath()
    {
        return Building == null || Building.Data.health <= 0;
    }

    public override Vector3 GetPosition()
    {
        // A tank drives about; a building stays on its footprint.
        return Building.gameObject == gameObject ? Building.GetCenter() : transform.position;
    }

    public override float GetShootCooldown()
    {
        return 0;
    }

    public override int GetPointsForKill()
    {
        return 0;
    }

    public override bool GetIsPlayer()
    {
        return false;
    }

    public override float GetPointsTextOffset()
    {
        return 0;
    }
}
