/*
 * Draws a fixed set of platform strips as half-transparent green quads and answers whether
 * positions fall on one of them. Each Allowed row is read as x, y and width in raster units with a
 * height of 1. Start builds one quad per row under a single holder object and hides it. Show and
 * Hide then toggle that holder, and the two query methods test overlap against the same table.
 */
using UnityEngine;

public class AllowedTerrain : MonoBehaviour {

	private static AllowedTerrain _Instance;
	/// <summary>
	/// Found lazily with FindObjectOfType and cached; if no instance is in the scene it returns
	/// null and searches again on the next read.
	/// </summary>
	public static AllowedTerrain Instance {
		get {
			if(_Instance == null) _Instance = FindObjectOfType<AllowedTerrain>();
			return _Instance;
		}
	}
	public Material RectangleMaterial;
	private GameObject Holder;
	int[][] Allowed = new int[][] {
		new int[] { 0, 0, 96 },
		new int[] { 2, 9, 11 },
		new int[] { 2, 15, 10 },
		new int[] { 12, 18, 15 },
		new int[] { 18, 6, 12 },
		new int[] { 25, 12, 14 },
		new int[] { 45, 9, 12 },
		new int[] { 47, 18, 13 },
		new int[] { 57, 24, 19 },
		new int[] { 72, 10, 15 },
	};

	void Start () {
		// Holder exists only after Start, so Show and Hide depend on Start having run first.
		Holder = new GameObject ();
		Holder.transform.parent = transform;

		foreach(int[] platform in Allowed)
			DrawRectangle(platform[0], platform[1], platform[2], 1).transform.parent = Holder.transform;
		Hide();
	}
	GameObject DrawRectangle(int x, int y, int width, int height) {
		float xx = MultiplayerSettings.RasterToUnit(x);
		float yy = MultiplayerSettings.RasterToUnit(y);
		float ww = MultiplayerSettings.RasterToUnit(width);
		float hh = MultiplayerSettings.RasterToUnit(height);
		Mesh mesh = new Mesh ();
		mesh.name = "OccupiedSpace";
		// Raster values are turned into units first, so the quad spans (xx, yy) to (xx+ww, yy+hh);
		// the triangles 0,1,2 and 0,2,3 split it along the diagonal from vertex 0 to vertex 2.
		mesh.vertices = new Vector3[] { new Vector3(xx+ww, yy+hh), new Vector3(xx, yy+hh), new Vector3(xx, yy), new Vector3(xx+ww, yy) };
		mesh.uv = new Vector2[]{ new Vector2 (0, 0), new Vector2 (0, 1), new Vector2(1, 1), new Vector2 (1, 0) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateNormals ();
		
		//create gameobject
		GameObject go = new GameObject("AllowedTerrain", typeof(MeshRenderer), typeof(MeshFilter), typeof(MeshCollider));
		
		//assign the mesh to the gameobject
		go.GetComponent<MeshFilter> ().mesh = mesh;
		// Reading Renderer.material gives this object its own material instance, so the tint on
		// the next line affects only this quad.
		go.GetComponent<Renderer>().material = RectangleMaterial;
		go.GetComponent<Renderer>().material.color = new Color(0f,1f,0f,0.5f);
		// A 180 degree turn about Y followed by an x scale of -1 leaves x and y where they were
		// and only mirrors z, which turns the flat quad to face the other way.
		go.transform.rotation = Quaternion.Euler(0f,180,0f);
		go.transform.localScale = new Vector3(-1,1,1);
		return go;
	}

	public void Show() {
		Holder.gameObject.SetActive(true);
	}
	public void Hide() {
		Holder.gameObject.SetActive(false);
	}

	public bool IsAtAllowedTerrain (int x, int y, int width, int height)
	{
		foreach(int[] platform in Allowed)
		if(MultiplayerSettings.RasterCollide(new int[]{x, y, width, 1}, new int[]{platform[0], platform[1], platform[2], 1}))
				return true;
		return false;
	}
	/// <summary>
	/// Tests the single cell at units[0], units[1]; it returns the table's own row array, so
	/// changes by the caller alter Allowed, and it returns null when no row matches.
	/// </summary>
	public int[] GetPlatform (int[] units)
	{
		foreach(int[] platform in Allowed)
			if(MultiplayerSettings.RasterCollide(new int[]{units[0], units[1], 1, 1}, new int[]{platform[0], platform[1], platform[2], 1}, false))
				return platform;
		return null;
	}
}
