/*
 * Effect that destroys itself DestroyAfter seconds after Start; SpawnAt places it half its sprite
 * height above the point, plus ExtraOffset.
 */
using System;
using UnityEngine;
public class Explosion : MonoBehaviour
{
	public float DestroyAfter;

	public Vector3 ExtraOffset;

	private void Start()
	{
		base.Invoke("Remove", this.DestroyAfter);
	}

	public void SpawnAt(Vector3 position)
	{
		base.transform.position = position + new Vector3(0f, base.GetComponent<SpriteRenderer>().bounds.size.y / 2f, 0f) + this.ExtraOffset;
	}

	private void Remove()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
