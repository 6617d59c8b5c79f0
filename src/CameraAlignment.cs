/*
 * Pushes the object to the left or right edge of the main orthographic camera's view at Start,
 * while Top and Bottom leave it in place. Example: size 5, aspect 1.6 and ancestor scale 2 give a
 * width of 8, so Right sets x to 4.
 */
using UnityEngine;


public class CameraAlignment : MonoBehaviour
{
	public enum Types {
		Top,
		Right,
		Bottom,
		Left
	}

	public Types Type;

    float Width;
	float Height;

	void Start()
	{
		Transform current = transform;
		float scale = 1;
		while (current.parent != null && current.parent != Camera.main.transform)
		{
			current = current.parent;
			scale *= current.localScale.y;
		}
		scale *= Camera.main.transform.localScale.y;

		Height = 2f * Camera.main.orthographicSize;
		Width = Height * Camera.main.aspect;

		Height = Height / scale;
		Width = Width / scale;

		if (Type == Types.Right)
		{
			transform.localPosition = new Vector3(Width/2, transform.localPosition.y, transform.localPosition.z);
		}

		if (Type == Types.Left)
		{
			transform.localPosition = new Vector3(-Width / 2, transform.localPosition.y, transform.localPosition.z);
		}
	}
}
