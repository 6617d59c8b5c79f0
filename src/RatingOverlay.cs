/*
 * Asks the player to rate the game and keeps its state in player preferences. Check shows the
 * overlay and wires the buttons only when ShouldRate agrees. Any star or the rate button opens the
 * store page and marks the game rated; ask-later stores the current time. Both raise Dismiss.
 */
using System;
using UnityEngine;

public class RatingOverlay : MonoBehaviour {

	public GameObject Overlay;
	public MyButton[] Stars;
	public MyButton ButtonAskLater;
	public MyButton ButtonRateIt;

	public delegate void OnDismissEventHandler();
	public event OnDismissEventHandler Dismiss;
	// virtual function to raise the event
	public virtual void OnDismiss()
	{
		if (Dismiss != null)
			Dismiss ();
	}

	public static DateTime LastTimeAsked
	{
		get
		{
			// A missing key gives MinValue. An unparsable string also yields MinValue, because
			// TryParseExact sets its out value to default.
			string timeString = PlayerPreferences.GetString("ratedLastTime");
			if (timeString == null)
				return DateTime.MinValue;
			DateTime result;
			DateTime.TryParseExact(timeString, "MM-dd-yyyy H:mm:ss", null, System.Globalization.DateTimeStyles.None, out result);

			return result;
		}
		set
		{
			PlayerPreferences.SetString("ratedLastTime", value.ToString("MM-dd-yyyy H:mm:ss"));
			PlayerPreferences.Save();
		}
	}

	private void Awake () {
		Overlay.SetActive (false);
	}
	public bool Check(){
		if (ShouldRate ()) {
			Show ();

			foreach (MyButton button in Stars)
				button.Click += OnRate;
			ButtonAskLater.Click += OnClickRateLater;
			ButtonRateIt.Click += OnRate;
			return true;
		}
		return false;
	}

	static int version = 1;
	public static bool HasRatedGame{
		get{
			int rated = PlayerPreferences.GetInt ("ratedVersion");
			// A rating stored for another version clears the flag and sets the last-asked time two
			// days back, so under the three-day rule the prompt can return about a day later.
			if (rated != 0 && rated != version) {
				HasRatedGame = false;
				LastTimeAsked = DateTime.UtcNow.AddDays (-2);
				return false;
			}

			return rated == version;
		}
		set{
			if(value)
				PlayerPreferences.SetInt ("ratedVersion", version);
			else
				PlayerPreferences.DeleteKey ("ratedVersion");

			PlayerPreferences.Save ();
		}
	}
	private bool ShouldRate(){
		// Never on TV. It requires MaxLevel above 3, no rating for this version, and either no
		// stored ask time or more than three days since it.
		return !MyInputManager.isTV && UserManager.Instance.User.MaxLevel > 3 && !HasRatedGame 
			&& (LastTimeAsked == DateTime.MinValue || DateTime.UtcNow.Subtract (LastTimeAsked).TotalDays > 3);
	}

	private void Show(){		
		Scene.i18n.TranslateGameObject (gameObject);
		Overlay.SetActive (true);
	}
	private void OnRate (GameObject Button){
		Application.OpenURL ("market://details?id=com.solmevik.minidogfight");
		HasRatedGame = true;
		OnDismiss ();
	}
	private void OnClickRateLater(GameObject Button){
		LastTimeAsked = DateTime.UtcNow;
		OnDismiss ();
	}
}
