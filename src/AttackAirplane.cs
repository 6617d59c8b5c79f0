using UnityEngine;

/// <summary>
/// A plane of the attacker's squadron over the defender's camp: it dives at the nearest building that can
/// be damaged (AttackBuilding), firing at it, and climbs away to dive again. Made by AttackManager, which
/// gives it its body ("Planes/&lt;PlaneType&gt;", as Enemy.InstantiateEnemy does) and its id.
/// </summary>
public class AttackAirplane : PlaneController
{
    /// <summary>
    /// Its index among the attack's airplanes, as the AirplaneSpawned and AirplaneDestroyed events name it.
    /// </summary>
    public int Id;

    public AttackBuilding attackbuilding;

    private Rigidbody2D myRigidbody;

    private DamageableBuilding Target;

    protected override void Start()
    {
        base.Start();
        myRigidbody = plane.GetComponent<Rigidbody2D>();
        // The id also spreads where the planes climb to between their dives.
        attackbuilding = new AttackBuilding(this, Id);
        ai_state = AI_STATE.ATTACKBUILDING;
    }

    protected override void Update()
    {
        if (ai_state == AI_STATE.CRASH)
        {
            crash.Do();
        }
        else if (ai_state == AI_STATE.ATTACKBUILDING)
        {
            if (Target == null || Target.IsDeath())
            {
                Target = AttackManager.Instance.GetNearestBuilding(plane.position);
            }
            attackbuilding.Do(Target != null ? Target.GetPosition() : plane.position, Target != null ? Target.transform : null);
        }
        myRigidbody.velocity = new Vector2(plane.right.x, plane.right.y) * Speed;
        base.Update();
    }

    /// <summary>
    /// Shot down: it is lost to the attack, falls and goes.
    /// </summary>
    public override void Crash()
    {
        if (ai_state == AI_STATE.CRASH)
            return;
        base.Crash();
        AttackManager.Instance.AirplaneDestroyed(Id);
        Destroy(gameObject, 2f);
    }

    /// <summary>
    /// An attack scores no points: what it wins is counted by AttackManager.
    /// </summary>
    public override void OnShotOpponent(Bullet bullet, Transform OpponentObj, HittableObject Opponent, float damage)
    {
    }
}
