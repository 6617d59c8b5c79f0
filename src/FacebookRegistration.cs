/*
 * Signs the player into Facebook, stores their Facebook id and a short display name in
 * PlayerPreferences, and sends friend invites. RegisterFacebook logs the player in when needed,
 * then asks the Graph API for their profile. myInfoHandler saves the results, raises the static
 * login events and posts the id to the registration URL. InviteFriends either sends the request at
 * once, or stores the title and hooks one-shot handlers onto those same events, so the invite goes
 * out after the login it started.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using Facebook.Unity.Canvas;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class FacebookRegistration : MonoBehaviour
{
    private string appId = "YOUR_FACEBOOK_APP_ID";
    private string fbSecret = "YOUR_FACEBOOK_APP_SECRET";
    private string urlFacebook = "http://game.example/";

    private static string gameName = "minidogfight";


    /// <summary>
    /// The trailing question mark leaves an empty query, and all data goes in the form body built
    /// by registerFbInServer.
    /// </summary>
    private static string registerUrl = "https://tools.example/service/management/" + gameName + "/registerfacebook.php?";

    private static FacebookRegistration privInstance = null;
    private bool initing = false;
    private string inviteTitle;

    public static FacebookRegistration Instance
    {
        get
        {
            // Finds the first FacebookRegistration in the loaded scene and caches it; if none
            // exists it returns null and searches again on the next access.
            if (privInstance == null)
            {
                privInstance = GameObject.FindObjectOfType<FacebookRegistration>();
            }
            return privInstance;
        }
    }

    /// <summary>
    /// These are static, so handlers outlive any instance and subscribers must remove themselves,
    /// as the invite handlers below do. The success event passes the Facebook id, the display name
    /// and the email.
    /// </summary>
    public static event Action<string, string, string> loginSucceededEvent;
    public static event Action<string> loginFailedEvent;
    public static event Action<string> dialogCompletedEvent;
    public static event Action<string> dialogFailedEvent;

    // Awake function from Unity's MonoBehaviour
    public void Awake()
    {
        InitFB();
    }

    private void InitFB()
    {
        // This guard lets Awake, resume and session checks all call here repeatedly without
        // starting the SDK again.
        if (!FB.IsInitialized)
        {
            Debug.Log("calling InitFB");
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, null);
        }
    }

    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        FB.ActivateApp();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // A pauseStatus of false means the app is resuming, so activation is reported again, or
        // the SDK is started if it is still not initialised.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                InitFB();
            }
        }
    }

    public bool isFbValid()
    {
        // This needs both a live SDK login and a stored id; "0" is what fbId returns when nothing
        // has been saved.
        return isSessionValid() && fbId != "0";
    }

    private bool isSessionValid()
    {
        InitFB();
        return FB.IsLoggedIn;
    }


    /// <summary>
    /// The value is kept in PlayerPreferences so it survives restarts, and each set saves at once.
    /// </summary>
    public string fbId
    {
        get
        {
            return PlayerPreferences.GetString("fbId", "0");
        }
        set
        {
            PlayerPreferences.SetString("fbId", value);
            PlayerPreferences.Save();
        }
    }
    public string fullName
    {
        get
        {
            return PlayerPreferences.GetString("fullName", null);
        }
        set
        {
            PlayerPreferences.SetString("fullName", value);
            PlayerPreferences.Save();
        }
    }

    public void RegisterFacebook()
    {
        Debug.Log("fb init");
        bool sessionValid = isSessionValid();
        Debug.Log("fbsession valid:" + sessionValid);
        // Players who are already logged in skip the dialog and go straight to fetching their
        // profile.
        if (!sessionValid)
        {
            // If not logged in
            FB.LogInWithReadPermissions(new List<string>() { "public_profile,email,user_friends" }, LoginCallback);
            Debug.Log("fb login");
        }
        else
        {
            getMyInfo();
        }
    }

    void LoginCallback(ILoginResult result)
    {
        Debug.Log("logincallback");
        // There are three outcomes: an SDK error, a dialog closed without logging in, or success;
        // the first two both raise loginFailedEvent.
        if (!string.IsNullOrEmpty(result.Error))
        {
            // There was an error
            facebookLoginFailed(result.Error);

        }
        else if (!FB.IsLoggedIn)
        {
            facebookLoginFailed("Login cancelled by Player");
        }
        else
        {
            facebookLogin();
        }
    }
    private void facebookLogin()
    {
        Debug.Log("Successfully logged in to Facebook");
        getMyInfo();
    }

    private void facebookLoginFailed(string error)
    {
        Debug.LogError("Facebook login failed: " + error);
        if (loginFailedEvent != null)
        {
            loginFailedEvent(error);
        }
    }
    void getMyInfo()
    {
        Debug.LogError("getmyinfo");
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Only these fields are requested, and myInfoHandler requires id, first_name and email in
        // the reply.
        parameters["fields"] = "id,first_name,last_name,email";
        FB.API("me", HttpMethod.GET, myInfoHandler, parameters);
    }

    void myInfoHandler(IGraphResult reply)
    {
        if (reply != null && string.IsNullOrEmpty(reply.Error))
        {
            Dictionary<string, object> infoDict = Json.Deserialize(reply.RawResult) as Dictionary<string, object>;

            // If any of these three keys is missing, the reply counts as a failure and nothing is
            // saved.
            if (infoDict.ContainsKey("id") && infoDict.ContainsKey("first_name") && infoDict.ContainsKey("email"))
            {
                Debug.LogError("id:" + infoDict["id"]);
                string facebookId = infoDict["id"].ToString();

                Debug.LogError("fn:" + infoDict["first_name"]);
                string name = infoDict["first_name"] + "";

                Debug.LogError("ln:" + infoDict["last_name"]);
                string lastname = infoDict["last_name"] + "";
                // The surname is cut to an initial: first_name "Ann" with last_name "Smith" gives
                // "Ann S.", while a one-letter surname such as "B" is kept whole, giving "Ann B".
                if (lastname.Length > 1)
                {
                    lastname = lastname[0] + ".";
                }
                name += " " + lastname;

                string email = infoDict["email"] + "";


                Debug.LogError("facebookid:" + facebookId + " name:" + name + " email:" + email);
                // Both values are saved before the event fires, so listeners that read fbId or
                // fullName see the new values.
                fullName = name;
                fbId = facebookId;
                if (loginSucceededEvent != null)
                {
                    loginSucceededEvent(facebookId, name, email);
                }
                // Server registration starts only after listeners have been notified, and it has
                // no effect on which event fired.
                StartCoroutine(registerFbInServer());
            }
            else
            {
                if (loginFailedEvent != null)
                {
                    loginFailedEvent("missing email or name");
                }
            }
        }
        else
        {
            if (reply != null)
            {
                Debug.LogError("my infohandler error was:" + reply.Error);
            }
            else
            {
                Debug.LogError("reply was null");
            }
            if (loginFailedEvent != null)
            {
                loginFailedEvent("error");
            }
        }
    }
    private IEnumerator registerFbInServer()
    {
        // Without a stored id there is nothing to register, so the post is skipped.
        if (fbId == "0")
        {
            Debug.LogError("error, no fbid");
            yield break;
        }
        WWWForm form = new WWWForm();

        form.AddField("userid", UserManager.Instance.User.Id);
        form.AddField("fbid", fbId);
        form.AddField("operation", "register");

        // The hash field carries the game name, the same value used in the URL path.
        form.AddField("hash", gameName);

        WWW w = new WWW(registerUrl, form);
        // This waits for the request to finish; the response is not read.
        yield return w;
    }


    public void InviteFriends(string title)
    {
        if (isFbValid())
        {
            privInviteFriends(title);
        }
        else
        {
            Debug.LogError("invitefriends fb session was not valid");
            // The title is kept for fbInviteLogin, which sends it once RegisterFacebook reports
            // success.
            inviteTitle = title;
            loginSucceededEvent += fbInviteLogin;
            loginFailedEvent += fbInviteFailed;
            RegisterFacebook();
        }

    }
    private void privInviteFriends(string title)
    {
        // The title is sent as the request message, with every optional argument left null or
        // empty.
        FB.AppRequest(title, null, null, null, (int?)null, "", "", null);
        inviteTitle = null;
    }

    private void fbInviteFailed(string error)
    {
        // Both handlers are removed on either outcome, so a later, unrelated login does not send a
        // stale invite.
        loginSucceededEvent -= fbInviteLogin;
        loginFailedEvent -= fbInviteFailed;
        inviteTitle = null;
    }

    private void fbInviteLogin(string fbid, string name, string email)
    {

        loginSucceededEvent -= fbInviteLogin;
        loginFailedEvent -= fbInviteFailed;
        privInviteFriends(inviteTitle);
    }

}
