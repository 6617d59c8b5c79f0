// Stands in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient, sent by Host.HostMap to the
// game-server stand-in on 127.0.0.1 (https becomes http); any host not in the map is refused. A request
// completes when first waited on, and requests go out one after another in the order they were made, so
// that runs repeat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<KeyValuePair<string, string>> reply;
        static Task<KeyValuePair<string, string>> last = Task.FromResult(new KeyValuePair<string, string>());

        public string url { get; private set; }
        public string text { get { return reply.Result.Key; } }
        public string error { get { return reply.Result.Value; } }
        public override bool keepWaiting { get { reply.Wait(); return false; } }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            reply = last = last.ContinueWith(_ => Send(url, form == null ? null : new FormUrlEncodedContent(form.fields))).Unwrap();
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var content = new ByteArrayContent(postData);
            foreach (var header in headers) content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            reply = last = last.ContinueWith(_ => Send(url, content)).Unwrap();
        }

        static async Task<KeyValuePair<string, string>> Send(string url, HttpContent content)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) return Fail("URL is malformed: " + url);
            // A file URL names an absolute path after its slashes, as Unity reads "file:///" + "/home/…".
            var local = "/" + url.Substring(url.IndexOf(':') + 1).TrimStart('/');
            if (uri.IsFile) return File.Exists(local) ? new KeyValuePair<string, string>(File.ReadAllText(local), null) : Fail("Couldn't open file " + local);
            string server;
            if (!Host.HostMap.TryGetValue(uri.Host, out server)) return Fail("Cannot resolve destination host");
            try
            {
                var target = server.TrimEnd('/') + uri.PathAndQuery;
                var response = content == null ? await client.GetAsync(target) : await client.PostAsync(target, content);
                var body = await response.Content.ReadAsStringAsync();
                return new KeyValuePair<string, string>(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return Fail(e.Message);
            }
        }

        static KeyValuePair<string, string> Fail(string error) { return new KeyValuePair<string, string>("", error); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}
