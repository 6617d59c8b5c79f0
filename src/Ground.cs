/*
 * Ground trigger plus shared explosion helpers. Bullets touching the ground are destroyed with a
 * small explosion; planes touching it are killed with a big one. Both explosion prefabs are loaded
 * from Resources into static fields, and the static spawners load them themselves if Awake has not
 * yet run.
 */
using System;
using UnityEngine;
public class Ground : MonoBehaviour
{
	private static GameObject privExplosion;

	private static GameObject privBigExplosion;

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.CompareTag("Bullet"))
		{
			UnityEngine.Object.Destroy(collision.gameObject);
			Ground.SpawnExplode(collision.transform.position);
		}
		else if (collision.CompareTag("Plane"))
		{
			// A plane's collider sits on a child, so the PlaneController is taken from its parent.
			PlaneController planeController = (PlaneController)collision.transform.parent.GetComponent(typeof(PlaneController));
			planeController.OnDie();
			Ground.SpawnBigExplode(planeController.plane.position + base.transform.up * 1f);
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
	}

	public void Awake()
	{
		if (Ground.privExplosion == null)
		{
			Ground.privExplosion = Resources.Load<GameObject>("Explosion");
		}
		if (Ground.privBigExplosion == null)
		{
			Ground.privBigExplosion = Resources.Load<GameObject>("Explosion-Big-Crash");
		}
	}

	public static void SpawnExplode(Vector3 pos)
	{
		Ground.SpawnExplode(pos, new Quaternion(0f, 0f, 0f, 0f));
	}

	public static void SpawnExplode(Vector3 pos, Quaternion rot)
	{
		if (Ground.privExplosion == null)
		{
			Ground.privExplosion = Resources.Load<GameObject>("Explosion");
		}
		GameObject explosion = UnityEngine.Object.Instantiate(Ground.privExplosion, pos, rot);
		// About half the small explosions are mirrored at random; each is removed after one
		// second, and big ones after 0.733 seconds.
		if (UnityEngine.Random.value > 0.5)
		{
			Ground.Flip(explosion);
		}
		UnityEngine.Object.Destroy(explosion, 1f);
	}

	public static void SpawnBigExplode(Vector3 pos)
	{
		if (Ground.privBigExplosion == null)
		{
			Ground.privBigExplosion = Resources.Load<GameObject>("Explosion-Big-Crash");
		}
		UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(Ground.privBigExplosion, pos, new Quaternion(0f, 0f, 0f, 0f)), 0.733f);
	}

	public static void Flip(GameObject obj)
	{
		// Turns the object 180 degrees about y, mirroring a flat sprite horizontally.
		obj.transform.Rotate(0f, 180f, 0f);
	}
}
