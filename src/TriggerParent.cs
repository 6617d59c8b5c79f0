/*
 * Passes 2D trigger entries on to the parent object.
 */
using UnityEngine;

public class TriggerParent : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D collision) {
        transform.parent.SendMessage("OnTriggerEnter2D", collision);
    }
}
