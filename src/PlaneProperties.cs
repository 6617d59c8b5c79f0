using UnityEngine;

/// <summary>
/// The figures of one plane, on the body of each "Planes/&lt;PlaneType&gt;" prefab. Speed, Agility,
/// Attack and Defense are points, as the hangar's stars show them (one half star per 15). The level
/// fields hold the items the plane carries: the hangar upgrades (SetProperties) and the pickups of
/// the level raise them, and the getters apply them, with the hangar's factors: speed times 0.8 plus
/// 0.2 per level, agility and defense times 0.5 plus 0.5 per level, so level 1 is the plain figure.
/// </summary>
public class PlaneProperties : MonoBehaviour
{
    // The values are the item levels, and the shoot formation is also the number of bullets.
    public enum ShootFormations { Single = 1, Double = 2, Triple = 3 }
    public enum DefenseLevels { Normal = 1, Better = 2, Best = 3 }
    public enum BoostLevels { Normal = 1, Fast = 2, Faster = 3 }

    public PlaneType type;
    public string Name;
    public int Price;
    public int Health;
    public int PointsForKill;

    public float Speed;
    public float Agility;
    public float Attack;
    public float Defense;

    public bool Shoot = true;
    // Degrees off the target within which the AI fires.
    public float ShootAngle;
    public float ShootCooldown;
    // Rate of fire against ShootCooldown: at 0.5 the plane fires half as often.
    public float AttackSpeed = 1;
    public ShootFormations ShootFormation = ShootFormations.Single;
    public Bullet.Sizes BulletSize = Bullet.Sizes.Normal;
    public bool SpreadFire;
    public DefenseLevels DefenseLevel = DefenseLevels.Normal;
    public BoostLevels BoostLevel = BoostLevels.Normal;
    private int AgilityLevel = 1;

    public bool Bomber;
    public GameObject BombPrefab;

    // AI: chances in percent, checked once a second, and how long an attack lasts in seconds.
    public int AttackChance;
    public int LoopingChance;
    public float AttackDuration;

    /// <summary>
    /// Hangar levels, in the order of the player's instantiation data.
    /// </summary>
    public void SetProperties(int FireFormation, int Defense, int Speed, int Agility)
    {
        ShootFormation = (ShootFormations)FireFormation;
        DefenseLevel = (DefenseLevels)Defense;
        BoostLevel = (BoostLevels)Speed;
        AgilityLevel = Agility;
    }

    /// <summary>
    /// World units per second: 10 points are 1 unit.
    /// </summary>
    public float GetSpeed()
    {
        return Speed * (0.8f + 0.2f * (int)BoostLevel) / 10f;
    }

    /// <summary>
    /// The share of the way to the wanted angle turned per frame: 30 points turn 270 degrees a
    /// second.
    /// </summary>
    public float GetAgility()
    {
        return Agility * (0.5f + 0.5f * AgilityLevel) / 600f;
    }

    /// <summary>
    /// The power of each bullet; the fire formation adds bullets instead.
    /// </summary>
    public float GetAttack()
    {
        return Attack;
    }

    /// <summary>
    /// Percent of a bullet's power that is stopped.
    /// </summary>
    public float GetDefense()
    {
        return Defense * (0.5f + 0.5f * (int)DefenseLevel);
    }

    public int GetBullets()
    {
        return (int)ShootFormation;
    }

    public float GetShootCooldown()
    {
        return ShootCooldown / AttackSpeed;
    }

    public float GetAttackChance()
    {
        return AttackChance / 100f;
    }

    public float GetLoopingChance()
    {
        return LoopingChance / 100f;
    }

    public static string GetNameByType(PlaneType type)
    {
        return Resources.Load<PlaneProperties>("Planes/" + type).Name;
    }
}
