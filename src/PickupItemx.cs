/*
 * Parachuted pickup: when its trigger meets an object tagged Plane, it passes that object's parent
 * PlaneController to the overridable OnPickup. OnPickup detaches the item and switches it to
 * PickedUp, and Update then grows and shrinks it before destroying the parent.
 */
using UnityEngine;

public class PickupItemx : MonoBehaviour
{
	public enum Types
	{
		Health, DoubleFire, TripleFire, DoubleBigFire,Bombs,SpreadFire
	}
	

	public enum States
	{
		Falling, PickedUp
	}

	public PickupItemx.Types Type;
	public PickupItemx.States state = PickupItemx.States.Falling;
	protected PlaneController _plane;
	protected int ScaleDirection = -1;

	void Update()
	{
		if (state == PickupItemx.States.PickedUp) {
			Vector3 newScale = transform.localScale;
			// ScaleDirection starts at -1, giving a factor of 1.1 per frame (1.0, 1.1, 1.21 and so
			// on). Once x reaches 1.7 it flips to +1, giving 0.9 per frame until x drops below
			// 0.4.
			newScale *= (1.0f - ScaleDirection * 0.1f);
			
			if (newScale.x >= 1.7f) {
				ScaleDirection *= -1;
			}
			
			if (newScale.x < 0.4f) {
				
				Destroy(transform.parent.gameObject);
			}
			
			transform.localScale = newScale;
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag == "Plane") {
				
			PlaneController plane = collision.gameObject.transform.parent.GetComponent<PlaneController> ();		
			
			OnPickup (plane);
		}
	}

	protected virtual void OnPickup(PlaneController plane)
	{
		_plane = plane;

		// A crashing or dead plane leaves the item falling with its collider still enabled, so
		// another plane can still collect it.
		if (_plane.ai_state == PlaneController.AI_STATE.CRASH || _plane.ai_state == PlaneController.AI_STATE.DEATH) {
			return;
		}

		GetComponent<Collider2D> ().enabled = false;
		
		Destroy (transform.parent.Find ("Sprite").gameObject);
		
		transform.parent.position = transform.position;
		transform.localPosition = Vector3.zero;
		transform.parent.GetComponent<Parachute>().StopFalling();

		state = PickupItemx.States.PickedUp;
	}

}
