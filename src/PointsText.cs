/*
 * A floating score label: setting points writes a signed number and restarts the fade, and each
 * frame the label rises, loses alpha at AlphaReduceRate per second and destroys its GameObject
 * once alpha reaches zero. Colour goes to the TextMesh if present, otherwise to the TextMeshPro.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PointsText : MonoBehaviour {
	public Color PositiveColor = new Color(0.18f, 0.619f, 0.18f);
	public Color NegativeColor = new Color(0.713f, 0.156f, 0.156f);
	public float AlphaReduceRate = 1;
	public float SpawnTime;

	private bool _positive = true;
	/// <summary>
	/// -1 means no alpha has been read yet, so the first Update starts the fade from the text's
	/// current alpha.
	/// </summary>
	private float originalAlpha = -1;

	public bool positive {
		get { return _positive; }
		set {
			_positive = value;
			SetColor(_positive ? PositiveColor : NegativeColor);
		}
	}

	public TextMesh textMesh;
	public TextMeshPro textMesh2;

	/// <summary>
	/// Optional field. Sprite to colour along with the text
	/// </summary>
	public SpriteRenderer sprite;

	private int _points = 0;
	public int points {
		get { return _points; }
		set {
			// Only a replacement of a nonzero value grows the label, by 0.001 per axis each time.
			if (_points != 0) {
				Grow();
			}

			_points = value;
			// The sign comes from positive at this moment, so positive must be set before points;
			// false and 5 give "-5".
			SetText((_positive ? "+" : "-") + _points);
			ResetAlpha();
		}
	}

	void Awake() {
		if (textMesh == null) {
			textMesh = GetComponent<TextMesh>();
		}
		if (textMesh2 == null) {
			textMesh2 = GetComponent<TextMeshPro>();
		}
		if (textMesh == null && textMesh2 == null) {
			return;
		}
		SetColor(_positive ? PositiveColor : NegativeColor);
	}

	void Update() {
		if (textMesh == null && textMesh2 == null) {
			return;
		}

		// Rises 0.81 units per second.
		transform.Translate(new Vector3(0, 1 * 0.81f * Time.deltaTime, 0));

		Color color;
		if (textMesh != null) {
			color = textMesh.color;
		} else {
			color = textMesh2.color;
		}

		if (originalAlpha == -1) {
			originalAlpha = color.a;
		}

		// With a rate of 1 and a starting alpha of 1, the label disappears after about one second.
		originalAlpha -= AlphaReduceRate * Time.deltaTime;

		color.a = Mathf.Max(0, originalAlpha);
		SetColor(color);

		if (originalAlpha <= 0) {
			Destroy(gameObject);
		}
	}

	void ResetAlpha() {
		// A Renderer must exist on this object, or this line throws.
		Color color = GetComponent<Renderer>().material.color;
		color.a = 1;
		GetComponent<Renderer>().material.color = color;
		// The fade starts over from full alpha.
		originalAlpha = 1;
	}

	public void SetText(string text) {
		if (textMesh == null && textMesh2 == null) {
			return;
		}

		if (textMesh != null) {
			textMesh.text = text;
		} else {
			textMesh2.text = text;
		}
	}

	void Grow() {
		transform.localScale += Vector3.one * 0.001f;
	}

	public void SetColor(Color color) {
		if (textMesh == null && textMesh2 == null) {
			return;
		}

		if (textMesh != null) {
			textMesh.color = color;
		} else {
			textMesh2.color = color;
		}

		// The sprite keeps its own RGB and takes only the text's alpha.
		if (sprite != null) {
			Color newColor = sprite.color;
			newColor.a = color.a;
			sprite.color = newColor;
		}
	}

}
