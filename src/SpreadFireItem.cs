/*
 * A pickup that, when started, switches on spread fire in the plane's properties; Do and Stop do
 * nothing.
 */
using UnityEngine;

public class SpreadFireItem: Item {
	public SpreadFireItem (int Level, ItemController _controller, PlaneController _plane): base (Level, _controller, _plane) {
		Type = Types.SpreadFire;
		
		Level = (int)_plane.Props.ShootFormation;
	}
	
	public override void Start (PlaneController _plane) {
		_plane.Props.SpreadFire = true;
	}
	
	public override void Do () {
	}
	
	public override void Stop () {
	}
}
