/*
 * Tracks the game's achievements as a persistent singleton. Each achievement's state (0 locked, 1
 * unlocked, 2 claimed) is kept in PlayerPreferences under "ACH" plus its id, synced with a web
 * service, and reported to the Unity Social platform backed by Google Play Games. On enable, the
 * single instance asks once for permission to use Google Play, reloads the queue of failed server
 * requests, starts retrying it and checks the listed achievements against the server. Unlocking
 * saves locally, fires achievementUnlocked, posts to the server and, when signed in, reports full
 * progress; claiming is settled only by the server's reply. Failed posts are queued, saved as
 * Base64 XML and resent one at a time.
 */
using Prime31;
using static i18n;
using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class Achievements : MonoBehaviour
{
	private static string gameName = "minidogfight";
	/// <summary>
	/// Every register and check request posts its form to this address, and gameName is part of it,
	/// so both are fixed when the type is initialized.
	/// </summary>
	private static string achievementsUrl = "http://tools.game-services.example/games/management/" + gameName + "/achievements.php?";

    /// <summary>
    /// Raised by unlockAchievement after the new status is stored, and by
    /// registerAchievementInServer when a server reply turns an achievement to Claimed; both are
    /// plain delegate fields rather than events.
    /// </summary>
    public static Action<Achievement> achievementUnlocked;
    public static Action<Achievement> achievementClaimed;
    /// <summary>
    /// Receives the Social user id and user name after a successful sign-in, while loginFailedEvent
    /// only gets a fixed message.
    /// </summary>
    public static event Action<string,string> loginSucceededEvent;
    public static event Action<string> loginFailedEvent;

    /// <summary>
    /// Holds the Social user id from the last successful sign-in and reads as "0" when none has
    /// been saved; every set is written to storage at once.
    /// </summary>
    public static string GameCenterPlayerId
    {
        get { return PlayerPreferences.GetString("GameCenterPlayerId", "0"); }
        set { PlayerPreferences.SetString("GameCenterPlayerId", value); PlayerPreferences.Save(); }
    }
    // achievements IDs must be Google Play achievement IDs
    public static Achievement CONNECTFACEBOOK = new Achievement("CONNECTFACEBOOK", "YOUR_ACHIEVEMENT_ID_CONNECTFACEBOOK", 10, AchievementStatus.Locked);
    public static Achievement DIAMONDSPERFRIEND = new Achievement("DIAMONDSPERFRIEND", "fbInvite", 5, AchievementStatus.Locked);
    public static Achievement KILLWITHOUTSHOOTING = new Achievement("KILLWITHOUTSHOOTING", "YOUR_ACHIEVEMENT_ID_KILLWITHOUTSHOOTING", 10, AchievementStatus.Locked);
    public static Achievement KILLALLWITHOUTSHOOTING = new Achievement("KILLALLWITHOUTSHOOTING", "YOUR_ACHIEVEMENT_ID_KILLALLWITHOUTSHOOTING", 50, AchievementStatus.Locked);
    public static Achievement FINISH4WITHDH2 = new Achievement("FINISH4WITHDH2", "YOUR_ACHIEVEMENT_ID_FINISH4WITHDH2", 20, AchievementStatus.Locked);
    public static Achievement PASSWITHOUTPICKINGITEMS = new Achievement("PASSWITHOUTPICKINGITEMS", "YOUR_ACHIEVEMENT_ID_PASSWITHOUTPICKINGITEMS", 10, AchievementStatus.Locked);
    public static Achievement DESTROYWITHOUTBOMBS = new Achievement("DESTROYWITHOUTBOMBS", "YOUR_ACHIEVEMENT_ID_DESTROYWITHOUTBOMBS", 10, AchievementStatus.Locked);
    public static Achievement SURVIVEINVICTUS = new Achievement("SURVIVEINVICTUS", "YOUR_ACHIEVEMENT_ID_SURVIVEINVICTUS", 50, AchievementStatus.Locked);
    public static Achievement DESTROYWITHBOMSPERFECT = new Achievement("DESTROYWITHBOMSPERFECT", "YOUR_ACHIEVEMENT_ID_DESTROYWITHBOMSPERFECT", 10, AchievementStatus.Locked);
    public static Achievement UPGRADEMAXPLANE = new Achievement("UPGRADEMAXPLANE", "YOUR_ACHIEVEMENT_ID_UPGRADEMAXPLANE", 15, AchievementStatus.Locked);
    public static Achievement SHCHETININPLANE = new Achievement("SHCHETININPLANE", "YOUR_ACHIEVEMENT_ID_SHCHETININPLANE", 10, AchievementStatus.Locked);
    public static Achievement DESTROY30BALLOONS = new Achievement("DESTROY30BALLOONS", "YOUR_ACHIEVEMENT_ID_DESTROY30BALLOONS", 20, AchievementStatus.Locked);
    public static Achievement BRINGDOWN50 = new Achievement("BRINGDOWN50", "YOUR_ACHIEVEMENT_ID_BRINGDOWN50", 20, AchievementStatus.Locked);
    public static Achievement BRINGDOWN200 = new Achievement("BRINGDOWN200", "YOUR_ACHIEVEMENT_ID_BRINGDOWN200", 30, AchievementStatus.Locked);
    public static Achievement BRINGDOWN500 = new Achievement("BRINGDOWN500", "YOUR_ACHIEVEMENT_ID_BRINGDOWN500", 60, AchievementStatus.Locked);
    public static Achievement BOMB25 = new Achievement("BOMB25", "YOUR_ACHIEVEMENT_ID_BOMB25", 20, AchievementStatus.Locked);
    public static Achievement BOMB100 = new Achievement("BOMB100", "YOUR_ACHIEVEMENT_ID_BOMB100", 30, AchievementStatus.Locked);
    public static Achievement PASS4WITHOUTSWITCHPLANE = new Achievement("PASS4WITHOUTSWITCHPLANE", "YOUR_ACHIEVEMENT_ID_PASS4WITHOUTSWITCHPLANE", 50, AchievementStatus.Locked);
    public static Achievement PASS7WITHFOKKERE3 = new Achievement("PASS7WITHFOKKERE3", "YOUR_ACHIEVEMENT_ID_PASS7WITHFOKKERE3", 50, AchievementStatus.Locked);

    /// <summary>
    /// Only these seven are checked at start-up and found by getAchievementById, so server replies
    /// and queued requests for any other id cannot update a shared achievement object.
    /// </summary>
    public static Achievement[] allAchievements = new Achievement[] {
                                                                    UPGRADEMAXPLANE,
                                                                    DESTROY30BALLOONS,
                                                                    BRINGDOWN50,
                                                                    BRINGDOWN200,
                                                                    BRINGDOWN500,
                                                                    BOMB25,
                                                                    BOMB100};

    /// <summary>
    /// Register requests that failed to reach the server, each a copy whose Status holds the status
    /// to send; LoadQueue and SaveQueue keep it in PlayerPreferences.
    /// </summary>
    private List<Achievement> queue = new List<Achievement>();
    private static Achievements privInstance = null;
    private static bool pInited = false;
	/// <summary>
	/// Set to true by unlockAchievement before the unlock event fires.
	/// </summary>
	public static bool isDisplayingAchievement = false;

	/// <summary>
	/// Lazily finds the Achievements component in the scene and caches it; it stays null until one
	/// exists, and every static method that starts a coroutine relies on it.
	/// </summary>
	public static Achievements Instance {
        get {
            if (privInstance == null) {
                privInstance = (Achievements)FindObjectOfType(typeof(Achievements));
            }
            return privInstance;
        }
    }

	public void OnEnable()
	{
		// Keeps one instance across scene loads: the first one found survives, and any other copy
		// removes only its own component at once.
		if (Instance != null)
		{
			if (Instance == this)
			{
                DontDestroyOnLoad(Instance);

				// The permission prompt shows only while the enabledGameCenter1 key has never been
				// written; either answer writes it, so the question is asked once, a second after
				// enable.
				if (!DidWeAskPermission())
				{
					Invoke("askToJoinGameCenter", 1f);
				}

                // The saved queue is loaded before the retry timer starts, so the first retry, two
                // seconds in and then every sixty, sees the persisted requests.
                LoadQueue();
                InvokeRepeating("CheckQueueStatus", 2f, 60f);

				CheckAchievements(allAchievements);

			}
			else
			{
				DestroyImmediate(this);
			}
		}
	}

	public void askToJoinGameCenter()
	{
        // These handlers are attached only for this alert and detached by whichever of the two
        // callbacks fires, so repeated prompts do not stack them.
        EtceteraAndroidManager.alertButtonClickedEvent += alertGameCenterButtonClicked;
        EtceteraAndroidManager.alertCancelledEvent += alertGameCenterCancelledEvent;
        EtceteraAndroid.showAlert("Google Play", i.t("GoogleGameServices"), i.t("Yes"), i.t("No"));
	}

	public void alertGameCenterCancelledEvent()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertGameCenterButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertGameCenterCancelledEvent;
		// Cancelling counts as a refusal and still writes the key, so the question is not asked
		// again.
		IsGameCenterSupported = false;
	}

	//Use this evennt to detect the press of the dialog buttons! Button will return the text of the button that was clicked!
	public void alertGameCenterButtonClicked(string button)
	{
		//Unregister the dispatchers...
		EtceteraAndroidManager.alertButtonClickedEvent -= alertGameCenterButtonClicked;
		EtceteraAndroidManager.alertCancelledEvent -= alertGameCenterCancelledEvent;

		//We asked to join the Game Center and the user pressed yes!
		if (button == i.t("Yes"))
		{
			// The clicked text is compared with the localized Yes string, so the match follows the
			// current language; any other button stores false.
			IsGameCenterSupported = true;
			InitGameCenter();
		}
		else
		{
			IsGameCenterSupported = false;
		}
	}

	public static bool DidWeAskPermission()
	{
		return PlayerPreferences.HasKey("enabledGameCenter1");
	}

	public static bool IsGameCenterSupported
	{
		get { return PlayerPreferences.GetInt("enabledGameCenter1", 0) != 0; }
		set { PlayerPreferences.SetInt("enabledGameCenter1", value ? 1 : 0); PlayerPreferences.Save(); }
	}

	/// <summary>
	/// True only when authentication succeeded in this session and the Social user is still
	/// authenticated, so a dropped sign-in reads as not inited even with pInited set.
	/// </summary>
	static bool inited
	{
		set { pInited = value; }
		get { return pInited && Social.localUser.authenticated; }
	}

	/// <summary>
	/// Makes Google Play Games the active Social platform and starts sign-in. The result arrives
	/// later in ProcessAuthentication, so a caller that carries on straight after this call may
	/// still be signed out.
	/// </summary>
	public static void InitGameCenter()
	{
        Debug.LogError("gamecenterbt initgamecenter");

        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(ProcessAuthentication);
	}

    private static void userSignedOutEvent()
    {
        inited = false;
    }

    /// <summary>
    /// On success it marks the session inited, stores the user id as GameCenterPlayerId and raises
    /// loginSucceededEvent; on failure it only raises loginFailedEvent.
    /// </summary>
    public static void ProcessAuthentication(bool success)
	{
		if (success)
		{
			inited = true;
			Debug.Log("Authentication successful");

			var userId = Social.localUser.id;
			var userName = Social.localUser.userName;
			Debug.LogError("Authenticated:" + userId + " username:" + userName);

			GameCenterPlayerId = userId;

			if (loginSucceededEvent != null)
			{
				loginSucceededEvent(userId, userName);
			}
		}
		else
		{
			Debug.Log("Failed to authenticate");

			if (loginFailedEvent != null)
			{
				loginFailedEvent("Failed to authenticate");
			}
		}
	}

	public static void ProcessLoadedAchievements(IAchievement[] achievements)
	{
		if (achievements.Length == 0)
		{
			Debug.Log("Error: no achievements found");
		}
		else
		{
			Debug.Log("Got " + achievements.Length + " achievements");
		}
	}

    /// <summary>
    /// Does nothing when the player refused Google Play; otherwise it starts sign-in if needed and
    /// opens the Social achievements screen straight away.
    /// </summary>
    public static void showAchievements()
    {
        if (!IsGameCenterSupported)
        {
            return;
        }

        if (!inited)
        {
            InitGameCenter();
        }

        Debug.LogError("gamecenterbt showachievements");
        Social.ShowAchievementsUI();
    }

	/// <summary>
	/// Copies the stored status of each given achievement into it, then asks the server about those
	/// not yet claimed. Stored values other than 0, 1 or 2 leave the in-memory status untouched.
	/// </summary>
	public static void CheckAchievements(Achievement[] achievementsToTest)
	{
        //using system that doesnt depend on google play
		List<Achievement> achievementsToCheck = new List<Achievement>();
		foreach (Achievement achievement in achievementsToTest)
		{
			switch (PlayerPreferences.GetInt("ACH" + achievement.Id))
			{
				case 0:
					achievement.Status = AchievementStatus.Locked;
					break;
				case 1:
					achievement.Status = AchievementStatus.Unlocked;
					break;
				case 2:
					achievement.Status = AchievementStatus.Claimed;
					break;
			}

			if (!IsClaimed(achievement))
			{
				achievementsToCheck.Add(achievement);
			}
		}

        // Runs as a coroutine on the singleton, so Instance must exist; an empty list ends the
        // request before anything is sent.
        Instance.StartCoroutine(Instance.retrieveStatusFromServer(achievementsToCheck.ToArray()));
	}

	public static bool IsUnlocked(Achievement achievement)
	{
		// Claimed counts as unlocked, since an achievement is claimed only after it has been
		// unlocked.
		if (achievement.Status == AchievementStatus.Unlocked || achievement.Status == AchievementStatus.Claimed)
		{
			Debug.Log("Already unlocked!");
			return true;
		}

		Debug.Log("Unlock!");

		return false;
	}

	public static bool IsClaimed(Achievement achievement)
	{
		if (achievement.Status == AchievementStatus.Claimed)
		{
			return true;
		}

		return false;
	}

	public static void claimAchievement(Achievement achievement)
	{
		if (IsClaimed(achievement)) { return; }
		// The claim is not stored locally here; the status becomes Claimed only when the server's
		// reply confirms it.
		Instance.StartCoroutine(Instance.registerAchievementInServer(achievement, AchievementStatus.Claimed));
	}

	public static void unlockAchievement(Achievement achievement)
	{

        if (IsUnlocked(achievement)) { return; }

        // The unlock is saved and shown before any network call, so it survives a failed request,
        // which is then queued for retry.
        isDisplayingAchievement = true;
        PlayerPreferences.SetInt("ACH" + achievement.Id, 1);
        PlayerPreferences.Save();
        achievement.Status = AchievementStatus.Unlocked;
        achievementUnlocked(achievement);
        Instance.StartCoroutine(Instance.registerAchievementInServer(achievement, AchievementStatus.Unlocked));

        // Reporting to Google Play needs the player's consent and a signed-in user. Because
        // IsUserAuthenticated already requires sign-in, InitGameCenter below runs only when the
        // user is signed in but this session never completed its own authentication.
        if (!IsGameCenterSupported || !IsUserAuthenticated())
        {
            return;
        }

        if (!inited)
        {
            InitGameCenter();
        }

        // A progress of 100 marks the achievement as fully earned on the Social platform.
        Social.ReportProgress(achievement.Id, 100.0, (result) =>
        {
            if (result)
            {
                Debug.Log("Successfully reported achievement progress");
            }
            else
            {
                Debug.Log("Failed to report achievement");
            }
        });
   }

	public static void showLeaderboards()
	{
        if (!IsGameCenterSupported)
        {
            return;
        }

        if (!inited)
        {
            InitGameCenter();
        }

        Social.ShowLeaderboardUI();
    }

	public static bool IsUserAuthenticated()
	{
		// Returns false without querying Social when the player refused Google Play.
		if (!IsGameCenterSupported)
		{
			return false;
		}
		return Social.localUser.authenticated;
	}

	/// <summary>
	/// Posts one status change and applies the "id,status" reply only while the local status has
	/// not yet reached the requested one. For example, claiming X with the reply "X,2" stores 2,
	/// sets Claimed and raises achievementClaimed. A reply for another id, a status of three or
	/// more, or one equal to the current status changes nothing.
	/// </summary>
	IEnumerator registerAchievementInServer(Achievement achievement, AchievementStatus status)
	{
		WWWForm form = new WWWForm();
		form.AddField("operation", "register");
		form.AddField("userid", UserManager.Instance.User.Id);
		form.AddField("acid", achievement.Id);
		form.AddField("status", (int)status);
        form.AddField("hwid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("fbid", FacebookRegistration.Instance.fbId);

        WWW www = new WWW(achievementsUrl, form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			if ((status == AchievementStatus.Unlocked && !IsUnlocked(achievement)) || (status == AchievementStatus.Claimed && !IsClaimed(achievement)))
			{
				Debug.Log("received:" + www.text);
				string[] result = www.text.Trim().Split(new char[]{','});
				int resultStatus = 0;
				if (result.Length > 1)
				{
					if (result[0] == achievement.Id && int.TryParse(result[1], out resultStatus))
					{
						if (resultStatus < 3 && resultStatus != (int)achievement.Status)
						{
							PlayerPreferences.SetInt("ACH" + achievement.Id, resultStatus);
                            PlayerPreferences.Save();
							switch (resultStatus)
							{
								case 0:
									achievement.Status = AchievementStatus.Locked;
									break;
								case 1:
									achievement.Status = AchievementStatus.Unlocked;
									break;
								case 2:
									achievement.Status = AchievementStatus.Claimed;
                                    achievementClaimed(achievement);
                                    break;
							}
						}
					}
				}
			}
            // Each success sends the next queued request, so a restored connection drains the
            // queue one item per reply instead of waiting for the timer.
            CheckQueueStatus();
		}
		else 
		{
			Debug.LogError("error:" + www.error);
            // The failed request is queued and saved, to be resent later by CheckQueueStatus.
            QueueRequest(achievement, status);
		}
	}

	/// <summary>
	/// Asks the server about the given ids and reads the reply as id,status pairs. For a reply
	/// "X,1,Y,2" with X and Y in allAchievements, X becomes Unlocked and Y Claimed, and both are
	/// stored. Unknown ids, unparsable or out-of-range statuses and an odd trailing id are skipped;
	/// a failed request is only logged.
	/// </summary>
	IEnumerator retrieveStatusFromServer(Achievement[] achievements)
	{
        if (achievements.Length == 0)
        {
            yield break;
        }
		string aclist = "";
        foreach (Achievement achievement in achievements)
        {
            aclist+= achievement.Id + ",";
        }
        // Drops the trailing comma, so ids A and B give "A,B"; the empty case has already
        // returned, so there is always a comma to remove.
        aclist = aclist.Substring(0, aclist.Length - 1);

		WWWForm form = new WWWForm();
		form.AddField("operation", "check");
		form.AddField("userid", UserManager.Instance.User.Id);
		form.AddField("aclist", aclist);
        form.AddField("hwid", SystemInfo.deviceUniqueIdentifier);
        form.AddField("fbid", FacebookRegistration.Instance.fbId);

        WWW www = new WWW(achievementsUrl, form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			var result = www.text.Trim().Split(new char[]{','});
			int resultStatus = 0;
			int resultIndex = 0;
			while (resultIndex < result.Length)
			{
				// The index moves past the status even when the id is unknown, so the pairs never
				// fall out of step.
				string achievementId = result[resultIndex++];
                Achievement achievement = getAchievementById(achievementId);
				if (resultIndex < result.Length)
				{
					if (int.TryParse(result[resultIndex++], out resultStatus) && achievement != null)
					{
						if (resultStatus > -1 && resultStatus < 3 && resultStatus != (int)achievement.Status)
						{
							PlayerPreferences.SetInt("ACH" + achievement.Id, resultStatus);
                            PlayerPreferences.Save();
							switch (resultStatus)
							{
								case 0:
									achievement.Status = AchievementStatus.Locked;
									break;
								case 1:
									achievement.Status = AchievementStatus.Unlocked;
									break;
								case 2:
									achievement.Status = AchievementStatus.Claimed;
									break;
							}
						}
					}
				}
			}
		}
		else 
		{
			Debug.LogWarning("Couldn't retrieve achievements from server: " + www.error);
		}
	}

    public void QueueRequest(Achievement achievement, AchievementStatus status)
    {
        // Stores a copy carrying the requested status rather than the shared object, so later
        // changes to the live achievement do not alter what is resent.
        queue.Add(new Achievement(achievement.Name, achievement.Id, achievement.Diamonds, status));
        SaveQueue();
    }

    /// <summary>
    /// A linear search of allAchievements only; any other id gives null.
    /// </summary>
    private Achievement getAchievementById(string id)
    {
        foreach (Achievement achievement in allAchievements)
        {
            if (achievement.Id == id)
            {
                return achievement;
            }
        }
        return null;
    }


    /// <summary>
    /// Resends only the first queued request per call. The removal is not saved here, so the stored
    /// queue keeps that item until the next SaveQueue.
    /// </summary>
    public void CheckQueueStatus()
    {
        if (queue != null && queue.Count > 0)
        {
            Achievement achievement = queue[0];
            queue.Remove(achievement);
            // Prefers the live achievement so that a reply updates the shared object, falling back
            // to the queued copy for ids outside allAchievements; the status sent is always the
            // queued one.
            StartCoroutine(registerAchievementInServer(getAchievementById(achievement.Id) ?? achievement, achievement.Status));
        }
    }

    /// <summary>
    /// Reads the Base64 XML written by SaveQueue. Unreadable data is discarded and its key deleted
    /// so it is not read again, and a missing key gives an empty queue.
    /// </summary>
    private void LoadQueue()
    {
        string achievementsQueue = PlayerPreferences.GetString("achievementsQueue");

        if (!string.IsNullOrEmpty(achievementsQueue))
        {
            var serializer = new XmlSerializer(typeof(List<Achievement>));

            try
            {
                MemoryStream st = new MemoryStream(Convert.FromBase64String(achievementsQueue));
                queue = (List<Achievement>)serializer.Deserialize(st);
            }
            catch
            {
                // Something wrong with the queued achievements data
                queue = new List<Achievement>();
                PlayerPreferences.DeleteKey("achievementsQueue");
                PlayerPreferences.Save();
            }
            return;
        }
        queue = new List<Achievement>();
    }

    public void SaveQueue()
    {
        MemoryStream stream = new MemoryStream();
        var serializer = new XmlSerializer(typeof(List<Achievement>));
        serializer.Serialize(stream, queue);
        // Reading to the end for the log leaves the stream at its end, so the position is reset
        // again before the bytes are copied.
        stream.Position = 0;
        Debug.Log(new StreamReader(stream).ReadToEnd());
        byte[] buffer = new byte[stream.Length];
        stream.Position = 0;
        for (int i = 0; i < buffer.Length; i++)
        {
            buffer[i] = (byte)stream.ReadByte();
        }
        PlayerPreferences.SetString("achievementsQueue", Convert.ToBase64String(buffer));
        PlayerPreferences.Save();
    }
}
