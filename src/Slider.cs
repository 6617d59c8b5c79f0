/*
 * Scales ScalableMask horizontally to follow a dragged handle, using the mask-to-handle distance
 * and the mask scale captured in Awake.
 */
using UnityEngine;

public class Slider : MonoBehaviour {

	public Dragable DragPoint;
	public Transform ScalableMask;

	private float StartDistance = 0;
	private float StartScale;

	void Awake ()
	{
		StartDistance = Mathf.Abs(ScalableMask.position.x - DragPoint.transform.position.x);
		StartScale = ScalableMask.localScale.x;
		DragPoint.Change += OnDrag;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDrag (float percentage, float position)
	{
		Debug.Log("OnDrag: " + percentage + " " + position);
		float currentDistance = Mathf.Abs(ScalableMask.position.x - position);
		// The scale is proportional to the current distance; for example, with start scale 1 and
		// start distance 2, a handle 1 unit away gives scale 0.5.
		ScalableMask.localScale = new Vector3(StartScale * currentDistance / StartDistance, 1, 1);
	}

	public void SetValue(float percentage)
	{
		DragPoint.SetValue(percentage);
	}
}
