// Stands in for the game's HTTP servers (the API under MultiplayerSettings.Domain, and the achievements and
// Facebook-registration tools, whose hosts the engine stand-in's host map sends here), on 127.0.0.1 only,
// with its state in memory. Each API route answers the JSON that the game's FromJson readers parse; each
// tool reads a form and answers plain text.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        // The path of MultiplayerSettings.Domain, "https://tools.server.example/api".
        const string Api = "/api";

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<ApiCall, JObject>> routes = new Dictionary<string, Func<ApiCall, JObject>>();
        readonly Dictionary<string, Func<NameValueCollection, string>> tools = new Dictionary<string, Func<NameValueCollection, string>>();
        readonly UserApi users = new UserApi(Path.Combine(AppContext.BaseDirectory, "airplaneprices.json"));
        readonly MailApi mails;
        readonly AttackApi attacks;

        public int Port { get; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        // Where each request is logged (the console program sets it; tests leave it null).
        public TextWriter Log { get; set; }

        GameServer(int port)
        {
            Port = port;
            string info = Path.Combine(AppContext.BaseDirectory, "info.json");
            routes[Api + "/info"] = new InfoApi(info).Handle;
            routes[Api + "/user"] = users.Handle;
            routes[Api + "/camp"] = new CampApi(users, ParseJson(File.ReadAllText(info))).Handle;
            routes[Api + "/mail"] = (mails = new MailApi(users)).Handle;
            routes[Api + "/attack"] = (attacks = new AttackApi(users, mails)).Handle;
            // Achievements.achievementsUrl and FacebookRegistration.registerUrl.
            tools["/games/management/minidogfight/achievements.php"] = new AchievementsTool(users.players, Path.Combine(AppContext.BaseDirectory, "achievements.json")).Handle;
            tools["/service/management/minidogfight/registerfacebook.php"] = new FacebookTool().Handle;

            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Serves on 127.0.0.1:port, or on a free loopback port when port is 0.</summary>
        public static GameServer Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new GameServer(port);
        }

        /// <summary>Stores the players, attacks and mails of a seed (UserApi.Seed, AttackApi.Seed, MailApi.Seed), given as
        /// JSON text; call it before the game asks.</summary>
        public void Seed(string json)
        {
            JObject seed = ParseJson(json);
            users.Seed(seed);
            attacks.Seed(seed);
            mails.Seed(seed);
        }

        public void Dispose()
        {
            listener.Close();
        }

        // The one date format of the server's JSON, as ServerCaller.ParseDate reads it.
        internal static string Date(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Reads JSON keeping dates as the strings they were sent as.
        internal static JObject ParseJson(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        // One request at a time, so the handlers' state needs no locks.
        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The caller went away before its answer was written.
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Func<NameValueCollection, string> tool;
            if (tools.TryGetValue(request.Url.AbsolutePath, out tool))
            {
                AnswerTool(context, tool);
                return;
            }
            int status = 200;
            JObject reply;
            try
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                ApiCall call = new ApiCall
                {
                    Method = request.HttpMethod,
                    Query = request.QueryString,
                    Body = body.Trim().Length > 0 ? ParseJson(body) : null
                };
                Func<ApiCall, JObject> handler;
                if (routes.TryGetValue(request.Url.AbsolutePath, out handler))
                {
                    try
                    {
                        reply = handler(call);
                    }
                    catch (ApiError e)
                    {
                        reply = new JObject { ["error"] = true, ["message"] = e.Message };
                    }
                }
                else
                {
                    status = 404;
                    reply = new JObject { ["error"] = true, ["message"] = "No such path: " + request.Url.AbsolutePath };
                }
            }
            catch (Exception e)
            {
                // The failure reply of the game's server, which ServerCall recognises.
                status = 500;
                reply = new JObject { ["Message"] = "An error has occurred.", ["ExceptionMessage"] = e.Message };
            }

            string text = reply.ToString(Formatting.None);
            Log?.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status + " " + (text.Length > 200 ? text.Substring(0, 200) + "…" : text));
            Write(context, status, "application/json", text);
        }

        void AnswerTool(HttpListenerContext context, Func<NameValueCollection, string> tool)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            int status = 200;
            string text;
            try
            {
                text = tool(HttpUtility.ParseQueryString(body));
            }
            catch (Exception e)
            {
                status = e is ApiError ? 400 : 500;
                text = e.Message;
            }
            Log?.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + body + " -> " + status + " " + text);
            Write(context, status, "text/plain", text);
        }

        static void Write(HttpListenerContext context, int status, string type, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = type + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
