/*
 * Builds a sprite progress bar from a fill middle and two end caps over a matching background.
 * SetWidth stretches the middle pieces and repositions the caps for a new total width, then
 * recaches the full scale and cap travel that SetPercentage uses to scale the fill and slide the
 * right cap. Sprite sets swap through GoGreen and GoRed, and the label stays hidden until text is
 * set.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public Colors Color;
	
	public GameObject BgBarMiddle, BgBarRight, BgBarLeft;
	public GameObject BarMiddle, BarRight, BarLeft;
	
	/// <summary>
	/// Full-fill values cached by Awake and SetWidth; SetPercentage scales from these, so they must
	/// be refreshed after any resize.
	/// </summary>
	Vector3 BarMiddleTotalScale;
	Vector3 BarRightStartPosition;
	/// <summary>
	/// Travel of the right cap between empty and full: the gap between the caps minus a small
	/// margin.
	/// </summary>
	float BarRightMovement;
	
	public TextMesh Text;
	
	public Sprite[] GreenSprites;
	public Sprite[] RedSprites;
	
	public bool ShowPercentage;

	void Awake(){
		if(Text != null) Text.gameObject.SetActive(false);
		
		BarMiddleTotalScale = BarMiddle.transform.localScale;
		BarRightStartPosition = BarRight.transform.localPosition;
		BarRightMovement = Mathf.Abs(BarLeft.transform.localPosition.x - BarRight.transform.localPosition.x) - 0.07f;
	}

	public void SetWidth(float width) {
		// Subtracts two cap widths, measured from the left background cap, so width covers the
		// whole bar: width 10 with 0.5-wide caps leaves 9 for the middle.
		width -= BgBarLeft.GetComponent<Renderer>().bounds.size.x * 2;
		
		// Multiplies the current x scale by target width over rendered width, so the middle
		// renders width wide; a zero-width renderer falls back to a factor of 0.01.
		BarMiddle.transform.localScale = new Vector3((BarMiddle.GetComponent<Renderer>().bounds.size.x != 0 ? width / BarMiddle.GetComponent<Renderer>().bounds.size.x : 0.01f) * BarMiddle.transform.localScale.x, BarMiddle.transform.localScale.y, BarMiddle.transform.localScale.z);
		BgBarMiddle.transform.localScale = new Vector3((BgBarMiddle.GetComponent<Renderer>().bounds.size.x != 0 ? width / BgBarMiddle.GetComponent<Renderer>().bounds.size.x : 0.01f) * BgBarMiddle.transform.localScale.x, BgBarMiddle.transform.localScale.y, BgBarMiddle.transform.localScale.z);

		BarMiddle.transform.localPosition = new Vector3(-(width / 2), BarMiddle.transform.localPosition.y, BarMiddle.transform.localPosition.z);
		
		BarLeft.transform.localPosition = BarMiddle.transform.localPosition - new Vector3(BarLeft.GetComponent<Renderer>().bounds.size.x / 2, 0, 0);
		BgBarLeft.transform.localPosition = BgBarMiddle.transform.localPosition - new Vector3(width / 2 + BgBarLeft.GetComponent<Renderer>().bounds.size.x / 2, 0, 0);
		BarRight.transform.localPosition = BarMiddle.transform.localPosition + new Vector3(BarMiddle.GetComponent<Renderer>().bounds.size.x + BarRight.GetComponent<Renderer>().bounds.size.x / 2, 0, 0);
		BgBarRight.transform.localPosition = BgBarMiddle.transform.localPosition + new Vector3(width / 2 + BgBarRight.GetComponent<Renderer>().bounds.size.x / 2, 0, 0);
		
		if(Text != null)
			Text.transform.localPosition = new Vector3(width / 2, Text.transform.localPosition.y, Text.transform.localPosition.z);

		BarMiddleTotalScale = BarMiddle.transform.localScale;
		BarRightStartPosition = BarRight.transform.localPosition;
		BarRightMovement = Mathf.Abs(BarLeft.transform.localPosition.x - BarRight.transform.localPosition.x) - 0.07f;
	}

	// percentage: 0 to 1
	public void SetPercentage(float percentage) {
		if(BarMiddle == null || BarRight == null) 
			return;
		
		// NaN and negatives become 0, values above 1 become 1.
		if(float.IsNaN(percentage) || percentage <= 0)
			percentage = 0;
		else if(percentage > 1)
			percentage = 1;

		BarMiddle.transform.localScale = new Vector3(BarMiddleTotalScale.x * percentage, BarMiddleTotalScale.y, BarMiddleTotalScale.z);
		// The right cap sits travel times (1 - p) plus 0.01 left of its start: with travel 4 and p
		// 0.25 it is 3.01 left.
		BarRight.transform.localPosition = new Vector3(BarRightStartPosition.x - BarRightMovement + BarRightMovement	* percentage - 0.01f, BarRightStartPosition.y, BarRightStartPosition.z);
		
		// A percentage of 0.25 shows as 25%.
		if(ShowPercentage) SetText(percentage * 100 + "%");
	}
	
	public void SetText(string text) {
		if(Text == null) return;
		// The label is hidden in Awake and appears on the first call here.
		if(!Text.gameObject.activeSelf) Text.gameObject.SetActive(true);
		Text.text = text;
	}
	
	public bool IsGreen() {
		return Color == Colors.Green;
	}

	public bool IsRed() {
		return Color == Colors.Red;
	}

	public bool IsOrangeBlue() {
		return Color == Colors.OrangeBlue;
	}

	void GoColor(Colors color) {
		// Any color other than Red takes the green set; indexes are 0 fill, 1 fill caps, 2
		// background middle, 3 background caps.
		Sprite[] sprites = (color == Colors.Red ? RedSprites : GreenSprites);
		
		BarMiddle.GetComponent<SpriteRenderer>().sprite = sprites[0];
		
		BarLeft.GetComponent<SpriteRenderer>().sprite = sprites[1];
		BarRight.GetComponent<SpriteRenderer>().sprite = sprites[1];
		
		Helper.FindInChild(transform, "BackgroundMiddle").GetComponent<SpriteRenderer>().sprite = sprites[2];
		Helper.FindInChild(transform, "BackgroundLeft").GetComponent<SpriteRenderer>().sprite = sprites[3];
		Helper.FindInChild(transform, "BackgroundRight").GetComponent<SpriteRenderer>().sprite = sprites[3];
	}

	public void GoGreen() {
		GoColor(Colors.Green);
		Color = Colors.Green;
	}

	public void GoRed() {
		GoColor(Colors.Red);
		Color = Colors.Red;
	}

	public void GoOrangeBlue() {
		// Changes only the recorded color; no sprites are swapped.
		Color = Colors.OrangeBlue;
	}

	public enum Colors {
		Green, Red, OrangeBlue
	}
}
