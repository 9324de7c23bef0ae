// Stand-in for OWIN's OAuth authorization server and bearer authentication (Microsoft.Owin.Security.OAuth),
// which no package registry here serves. A POST with grant_type=password to the token path (the path of
// appSettings MainURL) is checked by the project's own AdminPanelAPI.Providers.AuthorizationServerProvider;
// a random bearer token is issued and kept in memory until it expires. A request that carries a live
// token gets its identity (Name = user id, Role = user type) as the current principal.
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using AdminPanelAPI.Providers;
using Newtonsoft.Json;

namespace OAuthServerStandIn
{
    public class OAuthServerModule : IHttpModule
    {
        /// <summary>
        /// The lifetime is fixed at 24 hours in this stub. OWIN's server takes it from
        /// AccessTokenExpireTimeSpan in its options, which defaults to 20 minutes.
        /// </summary>
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);
        /// <summary>
        /// Tokens live only in this process's memory, so a restart or another server rejects them.
        /// OWIN's server instead issues a protected ticket that any server sharing its
        /// data-protection keys can read back.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Ticket> Tokens = new ConcurrentDictionary<string, Ticket>();

        private class Ticket
        {
            public ClaimsIdentity Identity;
            public DateTime ExpiresUtc;
        }

        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) => IssueToken(((HttpApplication)sender).Context);
            application.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static void IssueToken(HttpContext context)
        {
            HttpRequest request = context.Request;
            string tokenPath = new Uri(ConfigurationManager.AppSettings["MainURL"]).AbsolutePath;
            if (request.HttpMethod != "POST" || !string.Equals(request.Path, tokenPath, StringComparison.OrdinalIgnoreCase))
                return;
            object answer;
            context.Response.StatusCode = 400;
            if (request.Form["grant_type"] != "password")
                answer = new { error = "unsupported_grant_type" };
            else
            {
                ClaimsIdentity identity = new AuthorizationServerProvider().GrantResourceOwnerCredentials(request.Form["username"], request.Form["password"]);
                if (identity == null)
                    answer = new { error = "invalid_grant", error_description = "The user name or password is incorrect." };
                else
                {
                    string token = NewToken();
                    Tokens[token] = new Ticket { Identity = identity, ExpiresUtc = DateTime.UtcNow.Add(TokenLifetime) };
                    answer = new { access_token = token, token_type = "bearer", expires_in = (int)TokenLifetime.TotalSeconds };
                    context.Response.StatusCode = 200;
                }
            }
            context.Response.ContentType = "application/json";
            context.Response.AddHeader("Cache-Control", "no-store");
            context.Response.Write(JsonConvert.SerializeObject(answer));
            context.ApplicationInstance.CompleteRequest();
        }

        private static void Authenticate(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return;
            string token = header.Substring(7).Trim();
            if (!Tokens.TryGetValue(token, out Ticket ticket))
                return;
            if (ticket.ExpiresUtc <= DateTime.UtcNow)
            {
                Tokens.TryRemove(token, out _);
                return;
            }
            ClaimsPrincipal principal = new ClaimsPrincipal(ticket.Identity);
            context.User = principal;
            Thread.CurrentPrincipal = principal;
        }

        private static string NewToken()
        {
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
