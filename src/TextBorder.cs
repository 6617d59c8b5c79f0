/*
 * Outlines a TextMeshPro text by cloning its object at the eight surrounding offsets of Thickness,
 * tinting each clone BorderColor, placing it 0.05 further on z and parenting it under the
 * original.
 */
using UnityEngine;
using TMPro;

public class TextBorder : MonoBehaviour {

	public float Thickness = 0.03f;
	public Color BorderColor;

	// Use this for initialization
	void Start () {
		Transform[] borders = new Transform[8];
		int number = 0;
		for (int y = -1; y <= 1; ++y)
		{
			for (int x = -1; x <= 1; ++x)
			{
				if (x == 0 && y == 0) continue;
				GameObject t = Instantiate(gameObject, transform.position + new Vector3(x * Thickness, y * Thickness, 0.05f), transform.rotation);
				// Disabling the clone's TextBorder stops each copy from building a border of its
				// own.
				t.GetComponent<TextBorder>().enabled = false;
				t.GetComponent<TextMeshPro>().color = BorderColor;
				borders[number] = t.transform;
				number++;
			}
		}
		foreach (Transform t in borders)
		{
            t.parent = transform;
			if (transform.localScale.x < 0)
			{
				// Under a mirrored parent, each clone's x scale is made positive.
				t.localScale = new Vector3(Mathf.Abs(t.localScale.x), t.localScale.y, t.localScale.z);
			}
		}
	}
}
