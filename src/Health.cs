/*
 * After the shared pickup steps, passes the fraction 0.50 to AddHealth, for player planes only.
 */
using UnityEngine;

public class Health : PickupItemx
{
	// 50%
	private float HealthRestorePercentage = 0.50f;

	protected override void OnPickup(PlaneController plane)
	{
		base.OnPickup (plane);

		if (plane.IsPlayer == false) {
			return;
		}

		plane.AddHealth (HealthRestorePercentage);
	}
}
