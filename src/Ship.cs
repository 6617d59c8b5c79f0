using UnityEngine;

/// <summary>
/// Moves right by a fixed step each frame until it reaches GoalX; the speed depends on frame rate.
/// </summary>
public class Ship : MonoBehaviour {
	
	public float GoalX;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.position.x < GoalX) {
			transform.Translate(0.01f, 0, 0);
		}
	}
}
