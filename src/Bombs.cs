/*
 * Bomb pickup that runs only the shared base pickup steps.
 */
using UnityEngine;

public class Bombs : PickupItemx
{
	
	protected override void OnPickup(PlaneController plane)
	{
		base.OnPickup (plane);
		if(plane.IsPlayer == false)
			return;
	}
}
