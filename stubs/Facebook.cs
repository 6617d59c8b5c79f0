// Stands in for the Facebook SDK for Unity: Facebook.Unity (FB, HttpMethod, the result types) and
// Facebook.MiniJSON.Json (handed on to Newtonsoft.Json), with Facebook.Unity.Canvas and the stand-alone
// MiniJSON, which the game only imports. FB.Init initialises at once; nobody is logged in, and a login answers
// cancelled unless a test or the host has set an account with FB.SetAccount. FB.API("me") then answers that
// account's requested fields (id, first_name, last_name, name, email: those it has). AppRequest records the
// invite's message in FB.Invites (listed in the screen dump); no friend is ever picked, so it answers cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    public static class FB
    {
        sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
        {
            public string Error { get; set; }
            public string RawResult { get; set; }
        }

        const string Cancelled = "{\"cancelled\":true}";
        // The account set for the next login, and the one logged in.
        static Dictionary<string, string> account, user;
        static readonly List<string> invites = new List<string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return user != null; } }

        // The messages of the invites sent with AppRequest, oldest first.
        public static IReadOnlyList<string> Invites { get { return invites; } }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.OnReset += Reset;
            Host.ScreenExtras.Add(() => invites.Select(m => "facebook invite: " + m).ToList());
        }

        static void Reset()
        {
            account = user = null;
            invites.Clear();
            IsInitialized = false;
        }

        // The account that the next login signs in with (id and names; email may be null); null: none.
        public static void SetAccount(string id, string firstName, string lastName, string email = null)
        {
            if (id == null)
            {
                account = null;
                return;
            }
            account = new Dictionary<string, string> { ["id"] = id, ["first_name"] = firstName, ["last_name"] = lastName, ["name"] = firstName + " " + lastName };
            if (email != null) account["email"] = email;
        }

        static void Check()
        {
            if (!IsInitialized) throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { Check(); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Check();
            user = account;
            var raw = IsLoggedIn ? new JObject { ["user_id"] = user["id"] }.ToString(Formatting.None) : Cancelled;
            if (callback != null) callback(new Result { RawResult = raw });
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Check();
            string error = null, fields;
            if (!IsLoggedIn) error = "An active access token must be used to query information about the current user.";
            else if (query.Trim('/') != "me") error = "Unsupported get request.";
            var reply = new JObject();
            if (error != null) reply["error"] = new JObject { ["message"] = error };
            else
            {
                if (formData == null || !formData.TryGetValue("fields", out fields)) fields = "id,name";
                foreach (var f in fields.Split(',').Select(f => f.Trim()).Where(user.ContainsKey)) reply[f] = user[f];
            }
            if (callback != null) callback(new Result { Error = error, RawResult = reply.ToString(Formatting.None) });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            Check();
            invites.Add(message);
            if (callback != null) callback(new Result { RawResult = Cancelled });
        }
    }
}

namespace Facebook.Unity.Canvas
{
    // Only imported by the game.
    public static class CanvasFacebook
    {
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // JSON text as Dictionary<string, object>, List<object>, string, long, double, bool or null; null for
        // text that is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return From(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object From(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => From(p.Value));
                case JTokenType.Array: return t.Select(From).ToList();
                case JTokenType.Integer: return (long)t;
                case JTokenType.Float: return (double)t;
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null: return null;
                default: return (string)t;
            }
        }
    }
}

namespace MiniJSON
{
    // Only imported by the game (the stand-alone copy of MiniJSON).
    public static class Json
    {
    }
}
