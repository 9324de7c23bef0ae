using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdminPanelAPI.Tests
{
    // The running site, as a client calls it (run.sh starts it before the tests).
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:18080";
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        public static async Task<(HttpStatusCode Status, JToken Body)> PostJson(string path, object body, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Url + "/" + path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var response = await Client.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            return (response.StatusCode, text.Length == 0 ? null : JToken.Parse(text));
        }
    }
}
