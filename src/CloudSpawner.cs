/*
 * Scatters Amount randomly placed and sized cloud copies over a rectangle extending right and up
 * from the spawner, parents them to it, and drifts them left each frame. Once a cloud's right edge
 * passes the spawner's x, Loop moves it back to the far right; without Loop the spawner's own
 * object is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class CloudSpawner : MonoBehaviour
{
	public GameObject Cloud;

	public int Amount;

	public float SpawnAreaWidth;

	public float SpawnAreaHeight;

	public float SizeVariation;

	public bool Loop = true;

	public float Speed = 0.25f;

	private List<GameObject> Clouds = new List<GameObject>();

	private void Start()
	{
		Vector2 origin = base.transform.position;
		for (int i = 0; i < this.Amount; i++)
		{
			GameObject cloud = UnityEngine.Object.Instantiate(this.Cloud, new Vector3(origin.x + UnityEngine.Random.value * this.SpawnAreaWidth, origin.y + UnityEngine.Random.value * this.SpawnAreaHeight, base.transform.position.z), new Quaternion(0f, 0f, 0f, 0f));
			// Scale is the prefab's x scale plus or minus SizeVariation, uniformly; a prefab scale
			// of 1 with variation 0.3 gives 0.7 to 1.3.
			float scale = cloud.transform.localScale.x - this.SizeVariation + UnityEngine.Random.value * (this.SizeVariation * 2f);
			cloud.transform.localScale = new Vector3(scale, scale, 1f);
			cloud.transform.parent = base.transform;
			this.Clouds.Add(cloud);
		}
	}

	private void Update()
	{
		foreach (GameObject current in this.Clouds)
		{
			if (current.transform.position.x + current.GetComponent<Renderer>().bounds.size.x / 2f < base.transform.position.x)
			{
				if (this.Loop)
				{
					current.transform.position = new Vector3(base.transform.position.x + current.GetComponent<Renderer>().bounds.size.x / 2f + this.SpawnAreaWidth, current.transform.position.y, current.transform.position.z);
				}
				else
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			else
			{
				// Clouds smaller than the prefab get a positive sizeDifference and drift slower.
				// SizeVariation of zero divides by zero here.
				float sizeDifference = this.Cloud.transform.localScale.x - current.transform.localScale.x;
				// With Speed 0.25 and SizeVariation 0.5, the smallest cloud (difference 0.5) moves
				// at -0.05 per second and the largest (difference -0.5) at -0.45.
				current.transform.Translate(new Vector3(-this.Speed + sizeDifference * 4f / this.SizeVariation * (this.Speed / 5f), 0f, 0f) * Time.deltaTime);
			}
		}
	}
}
