/*
 * A speed pickup that, when started, sets the plane's boost to Fast at level 2 or Faster at level
 * 3, then recomputes the plane's speed. Other levels leave the boost as it was but still recompute
 * speed. Do and Stop do nothing.
 */
using UnityEngine;

public class SpeedItem: Item {
	public SpeedItem (int Level, ItemController _controller, PlaneController _plane): base (Level, _controller, _plane) {
		Type = Types.Speed;
	}
	
	public override void Start (PlaneController _plane) {
		if (this.Level == 2) {
			_plane.Props.BoostLevel = PlaneProperties.BoostLevels.Fast;
		} else if (this.Level == 3) {
			_plane.Props.BoostLevel = PlaneProperties.BoostLevels.Faster;
		}
		_plane.Speed = _plane.Props.GetSpeed ();
	}
	
	public override void Do () {
	}
	
	public override void Stop () {
	}
}
