/*
 * When a "Plane" collider whose parent holds a Player enters this trigger, that player and this
 * object's parent controller both die.
 */
using UnityEngine;

public class Zeppelin : MonoBehaviour
{	
	PlaneController Controller;
	// Use this for initialization
	void Start () {
		// Assumes the parent has a PlaneController.
		Controller = transform.parent.GetComponent<PlaneController>();
	}
	
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("OnTriggerEnter2D: " + collision.gameObject.name);

        if (collision.gameObject.tag == "Plane")
        {
            Player player = collision.transform.parent.GetComponent<Player>();
            if (player)
            {
                player.OnDie();

                Controller.OnDie();
            }
        }
    }
}
