/*
 * Draws a repair progress bar whose text shows either a percentage or a minutes:seconds time, plus
 * a diamond count, in a red or green scheme. Awake records the bar's full scale and the right
 * cap's travel, which SetPercentage uses to scale the middle piece and slide the right cap.
 */
using UnityEngine;

public class RepairHolder : MonoBehaviour {

	public Options Option;
	public Colors Color;

	public TextMesh Time;
	public TextMesh DiamontsText;
	public MyButton ButtonRepairNow;

	public GameObject BarMiddle;
	public GameObject BarRight;
	public GameObject BarLeft;

	private Vector3 BarMiddleTotalScale;
	private Vector3 BarRightStartPosition;
	private float BarRightMovement;

	public Sprite[] GreenSprites;
	public Sprite[] RedSprites;

	public enum Colors{
		Green,
		Red
	}
	public enum Options{
		Time,
		Percentage
	}
	private int Diamonds;

	private void Awake(){
		BarMiddleTotalScale = BarMiddle.transform.localScale;
		BarRightStartPosition = BarRight.transform.localPosition;
		// The travel is the cap distance less 0.07, so at 0 the right cap sits 0.07 from the left
		// cap.
		BarRightMovement = Mathf.Abs(BarLeft.transform.localPosition.x - BarRight.transform.localPosition.x) - 0.07f;
	}

	public void SetPercentage(float percentage){
		// Negative values clamp to 0; values above 1 are not clamped. At 0.5 the middle has half
		// its full x scale, and the right cap sits half its travel left of its start.
		if(percentage < 0){
			Debug.LogError("percentage was less than 0, error");
			percentage = 0;
		}
		BarMiddle.transform.localScale = new Vector3(BarMiddleTotalScale.x * percentage, BarMiddleTotalScale.y, BarMiddleTotalScale.z);
		BarRight.transform.localPosition = new Vector3(BarRightStartPosition.x - BarRightMovement + (BarRightMovement * percentage), BarRightStartPosition.y, BarRightStartPosition.z);

		if(Option == Options.Percentage){
			// Written only in Percentage mode; 0.456 shows 46%.
			Time.text = Mathf.Round(percentage * 100) + "%";
		} 
	}

	public void SetTimeInSeconds(int time){

		if(Option == Options.Time){
			// Example: 125 seconds gives 02:05. Each part is zero-padded to two digits.
			string Minutes = Mathf.Floor(time / 60).ToString();
			Minutes = Minutes.Length == 1 ? "0" + Minutes : Minutes;

			string Seconds = (time % 60).ToString();
			Seconds = Seconds.Length == 1 ? "0" + Seconds : Seconds;

			Time.text = Minutes + ":" + Seconds;
		}
	}

	public void SetDiamonds(int Diamonds){
		DiamontsText.text = "x" + Diamonds; 
	}

	public bool IsGreen(){
		return Color == Colors.Green;
	}
	public bool IsRed(){
		return Color == Colors.Red;
	}
	private void GoColor(Colors color){
		// Each array needs at least four sprites: 0 for the bar middle, 1 for both bar caps, 2 for
		// the background middle, 3 for both background caps.
		Sprite[] sprites = color == Colors.Red ? RedSprites : GreenSprites;

		BarMiddle.GetComponent<SpriteRenderer>().sprite = sprites[0];
		BarLeft.GetComponent<SpriteRenderer>().sprite = sprites[1];
		BarRight.GetComponent<SpriteRenderer>().sprite = sprites[1];
		Helper.FindInChild(transform, "BackgroundMiddle").GetComponent<SpriteRenderer>().sprite = sprites[2];
		Helper.FindInChild(transform, "BackgroundLeft").GetComponent<SpriteRenderer>().sprite = sprites[3];
		Helper.FindInChild(transform, "BackgroundRight").GetComponent<SpriteRenderer>().sprite = sprites[3];
	}
	/// <summary>
	/// GoGreen and GoRed swap the sprites and record the color that IsGreen and IsRed read.
	/// </summary>
	public void GoGreen(){
		GoColor(Colors.Green);
		Color = Colors.Green;
	}
	public void GoRed(){
		GoColor(Colors.Red);
		Color = Colors.Red;
	}
	public void ShowPercentage(){
		Option = Options.Percentage;
		// Hides the RepairingLabel child; the text changes on the next SetPercentage.
		Helper.FindInChild (transform, "RepairingLabel").GetComponent<Renderer>().enabled = false;
	}

}
