/*
 * A pickup that falls by parachute until a plane touches it. The plane then receives a new item
 * instance, the sprite is removed, and the parachute stops falling. After that, Update pulses the
 * scale up and down until the item shrinks away and destroys its parent object.
 */
using UnityEngine;

public class PickupItem : MonoBehaviour {
	
	public delegate void OnPickupEventHandler ();
	public event OnPickupEventHandler Pickup;
	
	public enum States {
		Falling,
		PickedUp
	}
	
	public Item.Types ItemType;
	public PickupItem.States state;
	
	/// <summary>
	/// A value of -1 makes the per-frame factor 1.1, so the scale grows; after the flip the factor
	/// is 0.9 and it shrinks.
	/// </summary>
	protected int ScaleDirection = -1;
	
	public int Amount = 1;
	public int Level = 1;
	
	private SpriteRenderer sprite;
	
	public bool CopyLevelOfFireFormation;
	
	void Start () {
		sprite = GetComponent<SpriteRenderer> ();
	}
	
	void Update () {
		if (state == States.PickedUp) {
			
			Vector3 scale = transform.localScale;

			// Starting from scale 1, it grows 1.1, 1.21 and so on up to about 1.77. That passes
			// 1.7 and flips the direction, after which the scale shrinks by 0.9 each frame until
			// it drops under 0.4.
			scale.x *= (1-(ScaleDirection * 0.1f));
			scale.y *= (1-(ScaleDirection * 0.1f));
			scale.z *= (1-(ScaleDirection * 0.1f));
			
			if (scale.x >= 1.7f) {
				ScaleDirection *= -1;
			}
			
			if (scale.x < 0.4f) {
				Destroy(transform.parent.gameObject);
			}
			
			transform.localScale = scale;
		}
	}
	
	public void SetLevel (int Level) {
		sprite = GetComponent<SpriteRenderer> ();
		this.Level = Level;
		// For example, a Speed item at level 2 loads the sprite "Item-Speed-2".
		sprite.sprite = Resources.Load<Sprite> ("Item-" + ItemType.ToString () + "-" + Level);
	}
	
	void OnTriggerEnter2D (Collider2D collision) {
		if (collision.gameObject.tag == "Plane") {
			// The collider sits on a child object, so the controller is read from its parent.
			PlaneController plane = collision.gameObject.transform.parent.GetComponent<PlaneController> ();
			OnPickup(plane);
		}
	}
	
	protected virtual void OnPickup (PlaneController plane) {
		// Crashing or dead planes leave the item in place and still collectable.
		if (plane.ai_state == PlaneController.AI_STATE.CRASH || plane.ai_state == PlaneController.AI_STATE.DEATH) {
			return;
		}	
		plane.OnItemPickup (this, Item.Instantiate (ItemType, this.Level, plane.Items, plane));
		
		GetComponent<Collider2D> ().enabled = false;
		// Only the parent's "Sprite" child is destroyed, so this object survives to play the pulse
		// in Update.
		Destroy (transform.parent.Find ("Sprite").gameObject);
		
		transform.parent.position = transform.position;
		transform.localPosition = Vector3.zero;
		
		transform.parent.GetComponent<Parachute> ().StopFalling ();
		
		state = States.PickedUp;
		
		if (Pickup != null) {
			Pickup ();
		}
	}
}
