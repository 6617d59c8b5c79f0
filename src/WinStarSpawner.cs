/*
 * After one second, spawns a WinStar every half second at a random angle and radius around this
 * object. Each frame every star spins 25 degrees per second and loses alpha at 1 per second, and
 * is destroyed once fully transparent.
 */
using UnityEngine;
using System.Collections.Generic;

public class WinStarSpawner : MonoBehaviour
{
	public float MaxDistance;
	public float MinDistance;
	public float scale = 1f;
	public float timer = 1f;
	List<GameObject> stars = new List<GameObject> ();

	void Start ()
	{
		InvokeRepeating ("Spawn", 1, 0.5f);
	}

	void Update ()
	{
		for (int i = 0; i < stars.Count; i++) {
			GameObject star = stars [i];
			star.transform.Rotate (0, 0, 25 * Time.deltaTime);
			Color color = star.GetComponent<Renderer> ().material.color;
			color.a -= 1 * Time.deltaTime;
			if (color.a <= 0) {
				stars.Remove (star);
				Destroy (star);
				continue;
			} else {
				star.GetComponent<Renderer> ().material.color = color;
			}
		}
	}

	private void Spawn ()
	{

		GameObject star = (GameObject)Instantiate (Resources.Load ("WinStar"));
		star.transform.parent = this.transform;
		star.transform.localScale = Vector3.one * scale;
		// The radius runs from MinDistance up to MinDistance + MaxDistance.
		star.transform.localPosition = Quaternion.Euler (0, 0, Random.value * 360) * new Vector3 (MinDistance + MaxDistance * Random.value, 0, 0);

		stars.Add (star);
	}
}
