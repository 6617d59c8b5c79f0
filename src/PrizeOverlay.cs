/*
 * Shows a prize overlay with the plane type's name and hangar sprite, then dissolves it three
 * seconds after Start.
 */
using UnityEngine;
using TMPro;

public class PrizeOverlay : Overlay {

	public enum PrizeTypes
	{
		plane,
		money
	}

	public PrizeTypes PrizeType;
	public PlaneType PlaneType;

	protected override void Start ()
	{
		Helper.FindInChild (transform, "Name").GetComponent<TextMeshPro> ().text = PlaneProperties.GetNameByType(PlaneType);
		Helper.FindInChild (transform, "Plane").GetComponent <SpriteRenderer>().sprite = Resources.Load<Sprite> ("Hangar-" + PlaneType + "x");
		Invoke ("Remove", 3);
		base.Start ();
	}
	private void Remove(){
		Dissolve (null);
	}
}
