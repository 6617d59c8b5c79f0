using UnityEngine;

/// <summary>
/// Carries a dropped pickup down from above the map. The pickup stops it when caught; a drop that
/// nobody catches is removed once it is as far below the map as it started above it.
/// </summary>
public class Parachute : MonoBehaviour {

	// World units per second.
	public float FallSpeed = 1f;

	private bool Falling = true;

	public void StopFalling() {
		Falling = false;
	}

	void Update() {
		if (!Falling || Scene.IsPaused()) {
			return;
		}
		transform.position += Vector3.up * -FallSpeed * Time.deltaTime;
		if (transform.position.y < -(MapManager.Instance.MapHeight / 2f + 2f)) {
			Destroy(gameObject);
		}
	}
}
