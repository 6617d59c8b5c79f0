/*
 * Shows the end-of-level overlay for a win or a loss, according to Type. Start rebuilds the button
 * list, sets up the share cloud and avatar, and in single player records the highscore and queues
 * the score as a money prize. It also stores the plane's health and adds every queued prize to the
 * user's money at once. Update then animates the queued prizes one at a time: a PlusMoney text
 * fades in, and after its Done it counts down into the displayed total before the next prize
 * starts. ResumeAndDoButton leaves the scene, acting on the first accepted click only.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;

public class WinLoseOverlay : Overlay
{
	public Animator Character;
	public GameObject FacebookTextCloud;
	public TMPro.TextMeshPro Money;

	/// <summary>
	/// The text of the prize now counting, or null between prizes.
	/// </summary>
	private TextMesh ActivePlusMoney;
	/// <summary>
	/// The total shown on screen, which rises step by step toward the saved money.
	/// </summary>
	private int MoneyBeforePrizes;
	private List<int> MoneyPrizes = new List<int> ();
	private bool pressedOnce;
	/// <summary>
	/// What remains of the front prize.
	/// </summary>
	private int MoneyPrizeToGo;
	private bool IsPlusMoneyInPlace;

	public GameObject buttonHolder;
	public GameObject loadingHolder;

    protected override void Start ()
	{
		Scene.ButtonController.Clear();

		if (FacebookTextCloud != null) {
			if (Type == Types.Lose) {
				FacebookTextCloud.SetActive(false);
			} else {
				Helper.FindInChild (FacebookTextCloud.transform, "video-thumbnail").gameObject.SetActive (false);
				Helper.FindInChild (FacebookTextCloud.transform, "ButtonShare").Find ("Text").GetComponent<TMPro.TextMeshPro> ().text = Scene.i18n.t ("Share");
				Helper.FindInChild (FacebookTextCloud.transform, "FacebookText").GetComponent<TMPro.TextMeshPro> ().text = Scene.i18n.t ("WinShareText1") + " " + Scene.level.LevelNumber + " " + Scene.i18n.t ("WinShareText2");
				Helper.FindInChild (FacebookTextCloud.transform, "ButtonShare").GetComponent<MyButton> ().Click += OnShare;
			}
		}

		if (Character != null) {
			Character.runtimeAnimatorController = Resources.Load<Animator> (Type + "/" + UserManager.Instance.User.Avatar).runtimeAnimatorController;
			Character.speed = 0;
			Invoke ("PlayAnimation", 0.5f);
		}

		Money.text = UserManager.Instance.User.Money.ToString ();

		if (!UserManager.Instance.PlayingMultiplayer) {
			// Highscores is indexed from zero while levels are numbered from one.
			int ExistingHighscore = UserManager.Instance.User.Highscores [Scene.level.LevelNumber - 1];
			if (Scene.level.Score > 0) {
				MoneyPrizes.Add (Scene.level.Score);
				if (ExistingHighscore < Scene.level.Score) {
					UserManager.Instance.User.Highscores [Scene.level.LevelNumber - 1] = Scene.level.Score;
				}
			}
		}
		Transform Avatar = Helper.FindInChild (this.transform, "Avatar");
		if (Avatar != null) {
			Avatar.GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite> ("WinLoseOverlay-" + Type + "-" + UserManager.Instance.User.Avatar);
		}

		UserManager.Instance.User.hangar.SetHealthOfPlane (UserManager.Instance.User.PlaneType, Scene.level._player.GetHealthPercentage ());

		// Captured before the prizes are added, so the display counts up from the old total to the
		// new one. Only prizes queued by this point are credited here.
		MoneyBeforePrizes = UserManager.Instance.User.Money;
		foreach (int value in MoneyPrizes) {
			UserManager.Instance.User.Money += value;
		}
		if (MoneyPrizes.Count > 0) {
			UserManager.Instance.User.HideUpgradesNotification = false;
			UserManager.Instance.SaveUser ();
		}

		Transform ButtonRetry = Helper.FindInChild (this.transform, "Retry");
		if (ButtonRetry != null) {
			Scene.ButtonController.Add (ButtonRetry.GetComponent<MyButton> ());
		}
		Transform ButtonHangar = Helper.FindInChild (this.transform, "ButtonHangar");
		if (ButtonHangar != null) {
			Scene.ButtonController.Add (ButtonHangar.GetComponent<MyButton> ());
			ButtonHangar.GetComponent<MyButton> ().Click += ResumeAndDoButton;
		}
		Transform ButtonLevelSelection = Helper.FindInChild (this.transform, "ButtonLevelSelection");
		if (ButtonLevelSelection != null) {
			// Level selection is hidden when the plane is too damaged to fly or in multiplayer.
			if (UserManager.Instance.User.hangar.IsTooDamagedToFly (UserManager.Instance.User.PlaneType) || UserManager.Instance.PlayingMultiplayer) {
				ButtonLevelSelection.gameObject.SetActive (false);
			} else {
				Scene.ButtonController.Add (ButtonLevelSelection.GetComponent<MyButton> ());
				ButtonLevelSelection.GetComponent<MyButton> ().Click += ResumeAndDoButton;
			}
		}
		// Selects the first added button after one second.
		Scene.ButtonController.Select (0, 1f);

        UserManager.Instance.User.Status = User.Statuses.Idle;

        base.Start ();
	}

    private void PlayAnimation ()
	{
		Character.speed = 1;
	}

	private void ResumeAndDoButton (GameObject Button)
	{
        // Clicks are ignored while a child FadeIn is still running, and pressedOnce lets only one
        // through.
        if (GetComponentInChildren<FadeIn>(false) != null && !GetComponentInChildren<FadeIn>(false).IsDone)
            return;

		if (pressedOnce) {
			return;
		}
		pressedOnce = true;

        //tutorial; handles whether the user is proceeding to the part of the tutorial that lets them share
        Debug.Log("CurrentStage: " + TutorialManager.Instance.CurrentStage + " level: " + Scene.level.LevelNumber);

        Scene.level.OnResume (true);
		UserManager.Instance.User.Status = User.Statuses.Idle;
        
        if (!UserManager.Instance.PlayingMultiplayer)
        {
            // Finishing the FirstGame tutorial stage on a level above 1 marks the tutorial
            // completed and loads MultiplayerLoader instead of the button's scene.
            if (TutorialManager.Instance.CurrentStage == User.ProgressStates.FirstGame && Scene.level.LevelNumber > 1)
            {
                TutorialManager.Instance.CurrentStage = User.ProgressStates.Completed;
                UserManager.Instance.SaveUser();
                SceneManager.LoadScene("MultiplayerLoader");
            } else {
                SceneManager.LoadScene(Button.GetComponent<MyButton>().SceneName);
            }
        } else {
            // In multiplayer the user is saved, NextLevel is cleared and the room is left before
            // loading Hangar.
            UserManager.Instance.SaveUser ();
            Level.NextLevel = null;
            NetworkManager.Instance.LeaveRoom ();
            SceneManager.LoadScene ("Hangar");
        }
	}

	private void Update ()
	{


		if (ActivePlusMoney != null) {
			// Counts the front prize down one step per frame. Above 100 the step is a hundredth of
			// the prize, using integer division before Ceil, so 250 steps by 2, and the last step
			// takes only what is left; at 100 or less it steps by 1.
			if (IsPlusMoneyInPlace) {	
				if (MoneyPrizes [0] > 100) {
					int Step = Mathf.Min ((int)Mathf.Ceil (MoneyPrizes [0] / 100), MoneyPrizeToGo);
					MoneyPrizeToGo -= Step;
					MoneyBeforePrizes += Step;
				} else {
					MoneyPrizeToGo -= 1;
					MoneyBeforePrizes += 1;
				}
				ActivePlusMoney.text = "+" + Mathf.Round (MoneyPrizeToGo);
				Money.text = MoneyBeforePrizes.ToString ();

				// Before the last prize is removed, a Motion is added to the money text.
				// Destroying the text makes ActivePlusMoney compare equal to null once Unity
				// destroys it, so the else branch then starts the next prize.
				if (MoneyPrizeToGo <= 0) {
					if (MoneyPrizes.Count == 1) {
						Money.gameObject.AddComponent<Motion> ();
					}
					MoneyPrizes.Remove (MoneyPrizes [0]);
					Destroy (ActivePlusMoney.gameObject);
				}
			}
		} else {
			if (MoneyPrizes.Count > 0) {			
				// While this text fades in, ActivePlusMoney is already set, so no second one is
				// spawned. Counting waits for IsPlusMoneyInPlace.
				GameObject PlusMoney = (GameObject)Instantiate (Resources.Load ("PlusMoney"));
				PlusMoney.transform.parent = this.transform;
				PlusMoney.transform.localPosition = new Vector3 (2.452749f, 0.03858989f, 0);
				MoneyPrizeToGo = MoneyPrizes [0];
				TextMesh TextMesh = PlusMoney.GetComponent<TextMesh> ();
				TextMesh.text = "+" + MoneyPrizeToGo.ToString ();
				ActivePlusMoney = TextMesh;

				FadeIn fade = PlusMoney.GetComponent<FadeIn> ();
				// Fades from x about 5.86 to the local position set above, starting after a
				// one-second delay.
				fade.StartPosition = new Vector3 (5.863991f, 0.03858989f, 0);
				fade.Done += OnPlusMoneyInPlace;
				fade.Delay = 1;
				fade.Speed = 5;
				IsPlusMoneyInPlace = false;

			}
		}
	}

	private void OnPlusMoneyInPlace (bool reverse)
	{
		// Plays the sound and lets Update begin counting the prize.
		GetComponent<AudioSource> ().Play ();
		IsPlusMoneyInPlace = true;
	}

	public void AddPrize (int value)
	{ 
		// Only queues the value for the animation; the money is credited in Start.
		MoneyPrizes.Add (value);
	}

	private void OnShare (GameObject Button)
	{
		FacebookTextCloud.SetActive (false);
		Analytics.SendEvent ("share:everyplay");
	}
}
