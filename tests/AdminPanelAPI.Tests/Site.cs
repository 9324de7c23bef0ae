using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// The tests share one site and one MariaDB: run one at a time, as separate clients would not race.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AdminPanelAPI.Tests
{
    // The running site, as a client calls it (run.sh starts it before the tests).
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:18080";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        public static Task<(HttpStatusCode Status, JToken Body)> PostJson(string path, object body, string token = null, string forwardedFor = null)
        {
            return Send(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), token, forwardedFor);
        }

        public static Task<(HttpStatusCode Status, JToken Body)> PostForm(string path, Dictionary<string, string> form)
        {
            return Send(path, new FormUrlEncodedContent(form), null, null);
        }

        // A bearer token from the token path (appSettings MainURL).
        public static async Task<string> Token(string userid, string password)
        {
            var (_, body) = await PostForm("token", new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userid, ["password"] = password });
            return (string)body["access_token"];
        }

        // Posts a request sealed in the API's envelope and opens the sealed answer.
        public static async Task<(HttpStatusCode Status, string Message, JObject Answer)> PostSealed(string path, object request, string forwardedFor = null)
        {
            var (status, body) = await PostJson(path, new { EncryptedData = Envelope.Seal(JsonConvert.SerializeObject(request)) }, null, forwardedFor);
            string sealedAnswer = (string)body["EncryptedData"];
            return (status, (string)body["Message"], sealedAnswer == null ? null : JObject.Parse(Envelope.Open(sealedAnswer)));
        }

        // Any method, with an optional JSON body; the answer as text.
        public static async Task<(HttpStatusCode Status, string Text)> Call(HttpMethod method, string path, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, Url + "/" + path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var response = await Client.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        // The checkout's folder (the one holding Web.config); run.sh keeps its files under .run/ there.
        public static string Root
        {
            get
            {
                var dir = new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "Web.config")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        private static async Task<(HttpStatusCode, JToken)> Send(string path, HttpContent content, string token, string forwardedFor)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "/" + path) { Content = content };
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            if (forwardedFor != null)
                request.Headers.Add("X-Forwarded-For", forwardedFor);
            var response = await Client.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            return (response.StatusCode, text.Length == 0 ? null : JToken.Parse(text));
        }
    }
}
