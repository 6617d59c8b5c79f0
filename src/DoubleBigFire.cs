/*
 * After the shared pickup steps, sets a player plane to double formation firing big bullets.
 */
using UnityEngine;

public class DoubleBigFire : PickupItemx {
	
	protected override void OnPickup(PlaneController plane){
		base.OnPickup (plane);
		
		if(plane.IsPlayer == false)
			return;
		
		plane.Props.ShootFormation = PlaneProperties.ShootFormations.Double;
		plane.Props.BulletSize = Bullet.Sizes.Big;
	}
}
