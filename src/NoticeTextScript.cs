using UnityEngine;

public class NoticeTextScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes the whole notice object 4 seconds after it starts.
		Destroy (gameObject, 4f);
	}
}
