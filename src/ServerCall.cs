/*
 * Sends one HTTP request to the multiplayer server and reports its outcome through the Done event.
 * Get and Post put the server URL in front of the path and start the Call coroutine. Call sorts
 * the reply into a result or an error and hands it to OnDone, which raises Done and then destroys
 * the object, so each instance serves a single request.
 */
using SimpleJSONOld;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class ServerCall : MonoBehaviour {
    public virtual void OnDone(JSONNode Json, string error = null) {
        // The flag stops a second call from raising Done again or destroying the object twice.
        if (IsDone) return;
        IsDone = true;

        if (Done != null)
            Done(Json, error);

        Destroy(gameObject);
    }

    private bool IsDone;

    public delegate void OnDoneEventHandler(JSONNode Json, string error = null);
    public event OnDoneEventHandler Done;

    public void Get(string url) {
        StartCoroutine(Call(MultiplayerSettings.GetServerUrl() + url));
    }

    public void Post(string url, JSONNode json) {
        StartCoroutine(Call(MultiplayerSettings.GetServerUrl() + url, json));
    }

    /// <summary>
    /// A non-null json makes a POST with a UTF-8 JSON body, and a null json makes a GET.
    /// </summary>
    public IEnumerator Call(string url, JSONNode json = null) {
        Multiplayer.CallCount++;

        WWW www;

        if (json != null) {
            string jsonstring = json.ToString();

            UTF8Encoding encoding = new UTF8Encoding();
            Dictionary<string, string> postHeader = new Dictionary<string, string>();
            postHeader.Add("Content-Type", "application/json");

            www = new WWW(url, encoding.GetBytes(jsonstring), postHeader);
        } else {
            www = new WWW(url);
        }

        yield return www;

        if (string.IsNullOrEmpty(www.error)) {

            // A reply without a transport error can still carry this generic server error body,
            // which is reported as an error instead of being parsed.
            if (www.text.StartsWith("{\"Message\":\"An error has occurred.\"")) {
                OnDone(null, "Error calling: " + www.url + ", " + www.text);
            } else {
                JSONNode reply = JSONNode.Parse(www.text);

                // A parsed reply whose "error" flag is true becomes an error carrying its
                // "message" text.
                if (reply != null && reply["error"] != null && reply["error"].AsBool)
                    OnDone(null, reply["message"].Value);
                else
                    OnDone(reply);
            }

        } else {
            // Only transport failures raise the connection overlay, not errors the server reports.
            ConnectionChecker.Instance.ShowOverlay();

            OnDone(null, "Error calling: " + www.url + ", " + www.error);
        }
    }
}
