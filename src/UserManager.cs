/*
 * Owns the single User record. It loads the record from player preferences on first access and
 * migrates the older User key (base64 JSON, or base64 XML as a fallback) into NewFormatUser. It
 * asks the server for an id when the record has none, and saves locally and optionally to the
 * server. IsLoadingUser and IsSavingUser flag work in progress. ToJson builds the stored form and
 * ToServerJson the upload form, while name and avatar changes go through NetworkAdapter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using SimpleJSONOld;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;


///Used to manage seperate user data for users like Multiplayer users, which should not be able to play without all of the saved user data.
/// 
public class UserManager : MonoBehaviour {
    private static UserManager _Instance;
    private User _User;
	public bool PlayingMultiplayer = false;
    /// <summary>
    /// True from the start of LoadUser until the id request answers or fails; while it is set,
    /// LoadUser returns at once. On the UPDATE error it stays true.
    /// </summary>
    public bool IsLoadingUser = false;
    /// <summary>
    /// True during SaveUser and, when uploading, until the server answers or fails.
    /// </summary>
    public bool IsSavingUser = false;

    /// <summary>
    /// Both events start with empty handlers, so they can be invoked with no null check.
    /// </summary>
    public event Action OnUserLoaded = () => { };
    public event Action OnUserSaved = () => { };
    

    ///Instance of the UserManager
    public static UserManager Instance
    {
        get
        {
            // Found by scene search on first use. If none exists, it loads the MultiplayerLoader
            // scene but still returns null to this caller, because LoadScene takes effect later.
            if (_Instance == null)
            {
                _Instance = FindObjectOfType(typeof(UserManager)) as UserManager;
            }
            if (_Instance == null)
            {
                SceneManager.LoadScene("MultiplayerLoader");
            }

            return _Instance;
        }
    }

    ///Reference to the User of this role
    public User User
    {
        get
        {
            // The first read of User runs LoadUser to fill _User.
            if (_User == null)
            {
                LoadUser();
            }
            return _User;
        }
        set
        {
            _User = value;
        }
    }

    private User createEmptyUser(){
        return new User();
    }
    
    ///Load the users data, if there is no data, start a fresh user
    public void LoadUser()
    {
        if (_User != null) return;
        if (IsLoadingUser) return;
        IsLoadingUser = true;
        
        Debug.Log("Load User");

        SimpleJSONOld.JSONNode Json = null;
        // GetString gives null for a missing key. User holds the older format and NewFormatUser
        // the current one.
        string data = PlayerPreferences.GetString("User");
        string dataNew = PlayerPreferences.GetString("NewFormatUser");
        // Three cases. With neither key, a new empty user is saved as NewFormatUser. With the old
        // key, it is migrated into NewFormatUser and then deleted. With only the new key, nothing
        // happens here. In every case, the NewFormatUser string is then parsed below.
        if (string.IsNullOrEmpty(data) && string.IsNullOrEmpty(dataNew))
        {
            Debug.Log("There is no saved data yet, creating a new user");
            User = createEmptyUser();
            User.CheckData();
            // SaveUser(false) writes only the local key. Rereading it lets the shared parse below
            // run on what was just saved.
            SaveUser(false);
            dataNew = PlayerPreferences.GetString("NewFormatUser");
        } else if (!string.IsNullOrEmpty(data)){
            Debug.Log("only the new data is null, which means we are using the old format");
            try
            {
                Json = JSONNode.LoadFromBase64(data);
                if (Json != null)
                {
                    Debug.LogError("Loaded Json for old User:");
                    Debug.Log(Json.ToString());
                    User = createEmptyUser();
                    FromOldJson(Json);
                }
                
            }
            catch (Exception ex)
            {
                Debug.LogError("Couldn't load old user data:");
                Debug.LogError(ex + " " + ex.StackTrace);
                Debug.LogError("Try old method");

                // If the old string is not base64 JSON, it is tried as base64 XML of User. If that
                // also fails, the user starts empty.
                if (!DeserializeUser(data)){
                    User = createEmptyUser();
                }
            }
            User.CheckData ();
            SaveUser (false);
            dataNew = PlayerPreferences.GetString("NewFormatUser");
            // The old key is removed only after the migrated data is written under NewFormatUser,
            // so an interruption before this point leaves the old data to be migrated again.
            PlayerPreferences.DeleteKey("User");
            PlayerPreferences.Save();
        }

        Json = null;
        try {
            // Even just after creating or migrating, the user is rebuilt from the stored string,
            // replacing User with a fresh object filled from the JSON.
            Json = JSONNode.LoadFromBase64(dataNew);
            if (Json != null)
            {
                Debug.Log("Loaded Json:");
                Debug.Log(Json.ToString());
                User = createEmptyUser();
                FromNewJson(Json);
            }
            else
            {
                Debug.LogError("Couldn't load new user data, json was null");
                User = createEmptyUser();
            }
            User.CheckData();
            SaveUser(false);
            
        }catch(Exception ex){
            // Unreadable NewFormatUser data is discarded: an empty user is checked and saved over
            // it.
            Debug.LogError("Couldn't load new user data, json is messed up:");
            Debug.LogError(ex + " " + ex.StackTrace);
            User = createEmptyUser();
            User.CheckData();
            SaveUser(false);
        }

        //Doesn't have an id yet, get one without logging in
        if (User.Id == -1 || User.Id == 0)
        {
            // An id of -1 or 0 means there is no server account yet. The user is created or
            // fetched without login, and OnGetUser finishes the load.
            NetworkAdapter.Instance.SendGetOrCreateUser(User, OnGetUser, (string Error) => {
                // UPDATE shows the version overlay and returns with IsLoadingUser still true.
                // Other errors clear the flag, but OnUserLoaded is not raised.
                if (Error == "UPDATE")
                {
                    VersionChecker.Instance.ShowOverlay();
                    return;
                }
                IsLoadingUser = false;
                Debug.LogError("error creating or getting user, we should stop the game until we are able to get this working:" + Error);
            });
        }
        else
        {
            // With a known id, loading finishes at once.
            IsLoadingUser = false;
            OnUserLoaded();
        }
        

    }
    ///This function is used when getting a user without logging in. The server will return a User Item.
    public void OnGetUser(UserRequest userRequest)
    {
        Debug.Log("OnGetUser: Set new user data from request");
        // The server reply is merged into the existing User and stored locally before listeners
        // hear OnUserLoaded.
        User.FromUserItem(userRequest);
        SaveUser(false);
        IsLoadingUser = false;
        OnUserLoaded();
    }

    private bool DeserializeUser(string data)
    {
        // Reads the oldest format, base64 XML of User. User is assigned only when both decoding
        // and deserializing succeed.
        XmlSerializer ser = new XmlSerializer(typeof(User));
        try
        {
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(data)))
                User = (User)ser.Deserialize(memoryStream);
            Debug.Log("Succesfuly deserialized user");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error while deserializing user (old method):");
            Debug.LogError(e.Message);
            return false;
        }
    }
    ///Save the user and (maybe) upload the data to the server
	public void SaveUser(bool saveOnServer = true, Action<UserRequest> doneCreate = null, Action<string> error = null ){
        Debug.Log("Save User, also on server:" + saveOnServer);
        IsSavingUser = true;
        // Always writes NewFormatUser locally first. Uploading happens only when saveOnServer is
        // set and the user has an id.
        JSONNode Json = ToJson();
        PlayerPreferences.SetString("NewFormatUser", Json.SaveToBase64());
        PlayerPreferences.Save();

        // With no id, nothing is uploaded and doneCreate is not called.
        if (saveOnServer && User.HasAnId()){
            NetworkAdapter.Instance.SendUpdateUser(User, delegate (UserRequest userRequest)
            {
                Debug.Log("Set new user data");
                User.FromUserItem(userRequest);
                // Passing false stores the merged reply without uploading it again, so the
                // callback does not trigger another upload.
                SaveUser(false);
                IsSavingUser = false;
                if (doneCreate != null){
                    doneCreate(userRequest);
                }
            }, delegate (string Error)
            {
                IsSavingUser = false;
                Debug.LogError("error updating or getting user, we should not allow the game to continue until we are able to save or retrieve from the server" + Error);
                if (error != null){
                    error(Error);
                }
            });
        } else {
            IsSavingUser = false;
        }
    }

	public void ResetUser(){
		// The next read of User runs LoadUser and rebuilds the user from preferences.
		User = null;
	}

    ///Use json object from old file format and use that data for the user
    public void FromOldJson(JSONNode Json)
    {
        Debug.Log("Load user from old data format");
        User.FromOldJson(Json);
    }
    ///Using the new json format to set user data
    public void FromNewJson(JSONNode Json)
    {
        Debug.Log("Load user from new data format");
        User.FromNewJson(Json);
    }
    ///Use the data the server gave us
    public void FromUserItem(UserRequest userItem)
    {
        Debug.Log("set new user data from useritem");

        User.FromUserItem(userItem);
    }
    ///Generate json with the data the server needs
    public JSONNode ToServerJson()
    {
        // The upload form writes numbers with invariant culture so they do not depend on the
        // device locale. Dates go through ServerCaller.DateToString, and bools become True or
        // False.
        JSONNode Json = new JSONObject();
        Json["id"] = User.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        Json["deviceid"] = SystemInfo.deviceUniqueIdentifier;
        Json["fbid"] = User.fbid;
        Json["appleid"] = User.appleid;
        Json["googleid"] = User.googleid;
        Json["amazonid"] = User.amazonid;
        Json["language"] = i18n.GetLanguageCode();

        Json["version"] = ServerCaller.DateToString(User.version);
        Json["money"] = User.Money.ToString(CultureInfo.InvariantCulture);
        Json["progress_state"] = ((int)User.ProgressState).ToString(CultureInfo.InvariantCulture);
        
        Json["avatar"] = ((int)User.Avatar).ToString(CultureInfo.InvariantCulture);
        Json["plane_type"] = ((int)User.PlaneType).ToString(CultureInfo.InvariantCulture);
        
        User.hangar.ToPurchasedPlanesJson(Json);

        // Scores of 0 or less are skipped, but the index still advances, so each item keeps its
        // slot. For example, scores [0, 50, 20] produce items for indices 1 and 2.
        JSONArray Highscores = new JSONArray();
        int i = 0;
        foreach (int Score in User.Highscores)
        {
            if (Score > 0)
                Highscores.Add(new HighScoreItem(i, Score).ToJson());

            i++;
        }
        Json["highScores"] = Highscores;
        Json["did_crash_tutorial"] = User.DidCrashTutorial.ToString();
        Json["did_fall_tutorial"] = User.DidFallTutorial.ToString();
        Json["did_bomb_tutorial"] = User.DidBombTutorial.ToString();
        Json["has_rated_game"] = User.HasRatedGame.ToString();
        Json["last_time_asked_rating"] = ServerCaller.DateToString(User.LastTimeAskedRating);
        Json["hide_upgrade_notification"] = User.HideUpgradesNotification.ToString();
        Json["is_boss"] = User.IsBoss.ToString();
        Json["max_level"] = User.MaxLevel.ToString(CultureInfo.InvariantCulture);
        Json["status"] = ((int)User.Status).ToString(CultureInfo.InvariantCulture);

        Json["KilledAirplanes"] = User.KilledAirplanes.ToString(CultureInfo.InvariantCulture);
        Json["KilledCannons"] = User.KilledCannons.ToString(CultureInfo.InvariantCulture);
        Json["KilledBalloons"] = User.KilledBalloons.ToString(CultureInfo.InvariantCulture);

        Json["multiplayer_progress_state"] = ((int)User.MultiplayerProgressState).ToString(CultureInfo.InvariantCulture);

        return Json;
    }
    ///Generate json with the data the game needs (this json is saved in device data)
    public JSONNode ToJson()
    {
        // This is the local form that LoadUser reads back through FromNewJson. It carries more
        // fields than the upload form and names the kill counters differently (killed_airplanes
        // versus KilledAirplanes).
        JSONNode Json = new JSONObject();
        Json["id"] = User.Id.ToString(CultureInfo.InvariantCulture);
        Json["username"] = User.Name;
        // The stored password field is always the constant xxx.
        Json["password"] = "xxx";
        Json["version"] = ServerCaller.DateToString(User.version);
        Json["max_gold"] = User.MaxGold.ToString(CultureInfo.InvariantCulture);
        Json["gold"] = User.Gold.ToString(CultureInfo.InvariantCulture);
        Json["max_oil"] = User.MaxOil.ToString(CultureInfo.InvariantCulture);
        Json["oil"] = User.Oil.ToString(CultureInfo.InvariantCulture);
        Json["xp"] = User.Xp.ToString(CultureInfo.InvariantCulture);
        Json["battlepoints"] = User.BattlePoints.ToString(CultureInfo.InvariantCulture);
        Json["shield"] = ServerCaller.DateToString(User.Shield);
        Json["diamonds"] = User.Diamonds.ToString(CultureInfo.InvariantCulture);
        Json["maxPlanes"] = User.MaxPlanesCapacity.ToString(CultureInfo.InvariantCulture);
        Json["amountOfPlanes"] = User.AmountOfPlanes.ToString(CultureInfo.InvariantCulture);
        Json["amountOfWorkers"] = User.AmountOfWorkers.ToString(CultureInfo.InvariantCulture);
        Json["unreadMessages"] = User.UnreadMessages.ToString(CultureInfo.InvariantCulture);
        Json["planerank"] = User.planerank.ToString(CultureInfo.InvariantCulture);
        Json["seaplanerank"] = User.seaplanerank.ToString(CultureInfo.InvariantCulture);
        Json["planebegin"] = ServerCaller.DateToString(User.planebegin);
        Json["seaplanebegin"] = ServerCaller.DateToString(User.seaplanebegin);
        Json["money"] = User.Money.ToString(CultureInfo.InvariantCulture);
        Json["progress_state"] = ((int)User.ProgressState).ToString(CultureInfo.InvariantCulture);

        Json["avatar"] = ((int)User.Avatar).ToString(CultureInfo.InvariantCulture);
        Json["plane_type"] = ((int)User.PlaneType).ToString(CultureInfo.InvariantCulture);

        //Hangar Json
        Json["hangar"] = User.hangar.ToJson();

        //Highscore Json
        JSONArray Highscores = new JSONArray();
        // Unlike the upload form, every score is kept in order, including zeros, and without
        // indices.
        foreach (int Score in User.Highscores)
        {
            Highscores.Add(Score.ToString());
        }
        Json["highscores"] = Highscores;

        Json["did_crash_tutorial"] = User.DidCrashTutorial.ToString();
        Json["did_fall_tutorial"] = User.DidFallTutorial.ToString();
        Json["did_bomb_tutorial"] = User.DidBombTutorial.ToString();
        Json["has_rated_game"] = User.HasRatedGame.ToString();
        // An unset date is stored as an empty string. Otherwise it is written with
        // DateTime.ToString in the current culture, not with DateToString.
        Json["last_time_asked_rating"] = User.LastTimeAskedRating == default(DateTime) ? "" : User.LastTimeAskedRating.ToString();
        Json["hide_upgrade_notification"] = User.HideUpgradesNotification.ToString();
        Json["is_boss"] = User.IsBoss.ToString();
        Json["max_level"] = User.MaxLevel.ToString(CultureInfo.InvariantCulture);
        Json["status"] = ((int)User.Status).ToString(CultureInfo.InvariantCulture);

        Json["killed_airplanes"] = User.KilledAirplanes.ToString(CultureInfo.InvariantCulture);
        Json["killed_cannons"] = User.KilledCannons.ToString(CultureInfo.InvariantCulture);
        Json["killed_balloons"] = User.KilledBalloons.ToString(CultureInfo.InvariantCulture);

        Json["multiplayer_progress_state"] = ((int)User.MultiplayerProgressState).ToString(CultureInfo.InvariantCulture);

        return Json;
    }

    


    public void SetUserName(string Name, Action callback = null)
    {
        Debug.Log("Trying Name change to: " + Name);
        // The local name changes only after the server confirms, using the name it returns. On
        // error the name stays and callback is not called.
        NetworkAdapter.Instance.SendNameChange(User.Id, Name, delegate (ChangeNameRequest request)
        {
            Debug.Log("Name change to: " + request.newName);
            UserManager.Instance.User.Name = request.newName;
            if (callback != null)
            {
                callback();
            }
        }, delegate (string Error)
        {
            Debug.LogError("Error while updating username:" + Error);
        });
    }

    public void SetAvatar(User.Avatars Avatar, Action callback = null)
    {
        // Unlike the name change, the avatar is set locally and callback runs whether the server
        // call succeeds or fails.
        NetworkAdapter.Instance.SendAvatarChange(User.Id, (int)Avatar, delegate (OkRequest request)
        {
            Debug.Log("Avatar changed");
            User.Avatar = Avatar;
            if (callback != null)
            {
                callback();
            }
        }, delegate (string Error)
        {
            User.Avatar = Avatar;
            if (callback != null)
            {
                callback();
            }
            Debug.LogError("Error while updating avatar:" + Error);
        });
    }
}
