/*
 * At each wave start, finds planes, cannons and balloons that are not parented to a Player-tagged
 * object, and creates one arrow under the main camera for each. The Objects and Arrows lists stay
 * index-aligned, with item i of each paired. Every frame each arrow is turned from the camera
 * toward its target and placed toward the screen edge. It is hidden when the target is gone, its
 * renderer is off, or the target is close enough to the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowsController : MonoBehaviour
{
	List<GameObject> Objects;
	List<GameObject> Arrows;
	public GameObject ArrowPrefab;

	void Start ()
	{
		Scene.level.WaveStarted += OnWaveStarted;
	}

	private void OnWaveStarted (int CurrentWave, int TotalWaves, int EnemyCount)
	{
		// Arrows from the previous wave are destroyed and both lists are replaced, so the indexes
		// line up again.
		DestroyAllArrows ();
		Arrows = new List<GameObject> ();

		Objects = new List<GameObject> ();
		GameObject[] NewObjects;

		NewObjects = GameObject.FindGameObjectsWithTag ("Plane");
		AddObjects (NewObjects);

		NewObjects = GameObject.FindGameObjectsWithTag ("Cannon");
		AddObjects (NewObjects);

		NewObjects = GameObject.FindGameObjectsWithTag ("Balloon");
		AddObjects (NewObjects);
	}

	private void AddObjects (GameObject[] NewObjects)
	{
		for (int i = 0; i < NewObjects.Length; i++) {
			if (NewObjects [i].transform.parent != null && NewObjects [i].transform.parent.tag == "Player") {
				continue;
			}

			if (NewObjects [i].tag == "Balloon") {
				// For balloons the child named "Balloon" is tracked, so its position and renderer
				// are used.
				Objects.Add (NewObjects [i].transform.Find ("Balloon").gameObject);
			} else {
				Objects.Add (NewObjects [i]);
			}
			GameObject Arrow = Instantiate (ArrowPrefab);
			Arrow.transform.parent = Camera.main.transform;
			Arrows.Add (Arrow);
		}
	}

	void Update ()
	{
		if (Objects == null)
			return;
		Vector2 CameraPosition = new Vector2 (Camera.main.transform.position.x, Camera.main.transform.position.y);
		float height = Scene.CameraHeight - 1.5f;
		float width = Scene.CameraWidth - 0.5f;

		for (int i = 0; i < Objects.Count; i++) {
			GameObject Object = Objects [i];
			GameObject Arrow = Arrows [i];
			if (Object == null || Object.GetComponent<Renderer> () && !Object.GetComponent<Renderer> ().enabled) {
				Arrow.GetComponent<Renderer> ().enabled = false;
				continue;
			}
			Vector2 TargetPosition = new Vector2 (Object.transform.position.x, Object.transform.position.y);

			Vector2 DirectionToTarget = CameraPosition - TargetPosition;
			float distance = Vector2.Distance (CameraPosition, TargetPosition);

			// Atan2 takes x before y, so it measures from the +y axis. The 180 minus turns the
			// arrow so its up vector points from the camera toward the target.
			float AngleRad = Mathf.Atan2 (DirectionToTarget.x, DirectionToTarget.y);
			float rotatedegree = 180 - AngleRad * Mathf.Rad2Deg;

			Vector3 fromOriginToObject = CameraPosition - TargetPosition;
			float factor;
			// Works out which edge of the reduced screen rectangle the camera-to-target ray
			// reaches first, comparing |x|/width with |y|/height without dividing. factor is that
			// half-extent divided by the offset on the same axis. Example: width 10 and an x
			// offset of 20 give a factor of 0.25.
			if (Mathf.Abs (fromOriginToObject.x) * height > Mathf.Abs (fromOriginToObject.y) * width) {
				factor = Mathf.Abs (width / 2 / fromOriginToObject.x);
			} else {
				factor = Mathf.Abs (height / 2 / fromOriginToObject.y);
			}

			// A factor of 0.8 or more means the offset is at most 1.25 half-extents, so the target
			// is near enough that no arrow is shown.
			if (factor >= 0.8f) {
				Arrow.GetComponent<Renderer> ().enabled = false;
				continue;
			}
			Arrow.GetComponent<Renderer> ().enabled = true;
			Arrow.transform.rotation = Quaternion.Euler (0, 0, rotatedegree); //Quaternion from Euler
			Vector2 tempDirection = new Vector2 (Arrow.transform.up.x, Arrow.transform.up.y);
			// distance * factor is the distance from the camera to the edge along the ray. It is
			// scaled by 1.25 and the arrow is placed at local z 10 in front of the camera.
			Vector2 tempDirection2 = distance * tempDirection * factor;
			//From within orthographic cube 
			Arrow.transform.localPosition = new Vector3 (tempDirection2.x * 1.25f, tempDirection2.y * 1.25f, 10);
		}
	}

	private void DestroyAllArrows ()
	{
		// Null before the first wave, so there is nothing to destroy yet.
		if (Arrows == null) {
			return;
		}
		foreach (GameObject Arrow in Arrows) {
			Destroy (Arrow.gameObject);
		}
	}
}
