/*
 * Base for objects that bullets can hit, holding a team, health and a Die event, and scoring hits
 * through floating PointsText objects. When this object's bullet damages an opponent,
 * OnShotOpponent either tops up the last points text for that same opponent, if it appeared
 * recently, or spawns a new one. It adds the points to the level score, negated when the opponent
 * is a player outside multiplayer.
 */
using UnityEngine;

public abstract class HittableObject : Photon.PunBehaviour
{
	public enum Teams
	{
		Player, Enemy, MultiPlayer
	}

	public delegate void OnDieEventHandler(GameObject obj);
	public event OnDieEventHandler Die;

	public Teams Team = Teams.Enemy;
	public double Health;
	protected double _CurrentHealth;

	protected PointsText LastPointText;
	protected int LastPointId;

	public abstract float GetShootCooldown();
	public abstract int GetPointsForKill();
	public abstract bool GetIsPlayer();
	public abstract Vector3 GetPosition();
	public abstract bool IsDeath();
	public abstract float GetPointsTextOffset();
	public abstract float Hit(Bullet bullet);	

	public virtual double CurrentHealth
	{
		get
		{
			return _CurrentHealth;
		}
		set
		{
			_CurrentHealth = value;
		}
	}

	public virtual bool OnDie()
	{
		if (Die != null)
			Die(gameObject);

		return true;
	}
	public virtual int GetDamagePoints(float damage)
	{
		// Points scale with the share of full health dealt and are rounded up: 25 damage on 100
		// health with 40 points per kill gives ceil(0.25 * 40) = 10.
		return (int)Mathf.Ceil((float)(damage / Health) * GetPointsForKill());
	}

	protected virtual void Awake() { }

	public virtual void OnDestroy()
	{

	}
	public virtual void OnShotOpponent(Bullet bullet, Transform OpponentObj, HittableObject Opponent, float damage)
	{
		if (Opponent.IsDeath())
			return;
		// Consecutive hits merge only while the text is younger than twice the shooter's cooldown
		// plus the bullet's extra cooldown, and only if the opponent instance is the same.
		if (LastPointText != null && Time.time - LastPointText.SpawnTime < ((GetShootCooldown() + bullet.ExtraCooldown) * 2f) && LastPointId == OpponentObj.GetInstanceID())
		{
			
			// Each merged hit adds at least a fifth of the running total, and the total is capped
			// at five times the kill points. For example, a total of 47 with 10 points per kill
			// gives ceil(47/5) = 10, cut to 50 - 47 = 3.
			int Points = (int)(Mathf.Ceil(LastPointText.points / 5f));
			if (Points < Opponent.GetDamagePoints(damage))
				Points = Opponent.GetDamagePoints(damage);

			if (LastPointText.points == Opponent.GetPointsForKill() * 5)
			{
				// Once the cap is reached, clearing LastPointText makes the next hit spawn a fresh
				// text.
				LastPointText = null;
				return;
			}
			else if (LastPointText.points + Points > Opponent.GetPointsForKill() * 5)
			{
				Points = (Opponent.GetPointsForKill() * 5) - (LastPointText.points);

				
			}
			LastPointText.points += Points;

			if(Opponent.GetIsPlayer() && Opponent.Team != Teams.MultiPlayer)
				Scene.level.AddScore(-Points);
			else
				Scene.level.AddScore(Points);
			LastPointText.SpawnTime = Time.time;
			LastPointText.transform.position = Opponent.GetPosition() + new Vector3(0, Opponent.GetPointsTextOffset(), 0);

			return;
		}

		PointsText pointsText = ((GameObject)Instantiate(Resources.Load("PointsText"),
					Opponent.GetPosition() + new Vector3(0, Opponent.GetPointsTextOffset(), 0), new Quaternion(0, 0, 0, 0)))
					.GetComponent<PointsText>();
		pointsText.points = Opponent.GetDamagePoints(damage);
		pointsText.SpawnTime = Time.time;

		if (Opponent.GetIsPlayer() && Opponent.Team != Teams.MultiPlayer)
		{
			pointsText.positive = false;
			Scene.level.AddScore(-pointsText.points);
		}
		else
		{
			Scene.level.AddScore(pointsText.points);
		}

		LastPointText = pointsText;
		LastPointId = OpponentObj.GetInstanceID();
		

	}
}
