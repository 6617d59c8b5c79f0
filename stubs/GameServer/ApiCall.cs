// The game-server stand-in: one request as its handlers read it, and the error they answer with.
using System;
using System.Collections.Specialized;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    sealed class ApiCall
    {
        public string Method;
        // ServerCaller.AppendToUrl: "?user=ID", with "&method=…&param=…" for /attack.
        public NameValueCollection Query;
        // What ServerCaller.Post sends: a JSON object of strings, arrays and objects (null for a GET).
        public JObject Body;

        public string Param(string name)
        {
            JToken value = Body?[name];
            return value != null ? (string)value : Query[name];
        }

        public int User
        {
            get { return int.TryParse(Query["user"], out int id) ? id : 0; }
        }
    }

    // Answered as {"error": true, "message": …}, which ServerCall hands to the caller's error callback.
    sealed class ApiError : Exception
    {
        public ApiError(string message) : base(message)
        {
        }
    }
}
