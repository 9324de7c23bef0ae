// Stand-in for the Tweetinvi library (Twitter sign-in), which no package registry here serves.
// It holds only the members that TwitterController calls. No Twitter server is reached: the
// "authorization URL" is the callback URL itself with a fresh token and verifier, as if the user
// had approved at once, and the signed-in user is named after that token.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Tweetinvi.Models;

namespace Tweetinvi.Models
{
    public interface IAuthenticationRequest
    {
        string AuthorizationKey { get; }
        string AuthorizationURL { get; }
    }

    public interface ITwitterCredentials
    {
        string ConsumerKey { get; }
        string AccessToken { get; }
    }

    public interface IAuthenticatedUser
    {
        string ScreenName { get; }
        string Name { get; }
        string ProfileImageUrl { get; }
    }
}

namespace Tweetinvi
{
    public class TwitterClient
    {
        private static readonly ConcurrentDictionary<string, string> Verifiers = new ConcurrentDictionary<string, string>();
        private readonly string consumerKey;
        private readonly ITwitterCredentials credentials;

        /// <summary>
        /// consumerSecret is ignored and Users stays null with this constructor, unlike Tweetinvi,
        /// whose client signs requests with the secret and always has Users.
        /// </summary>
        public TwitterClient(string consumerKey, string consumerSecret)
        {
            this.consumerKey = consumerKey;
            Auth = new AuthClient(this);
        }

        public TwitterClient(ITwitterCredentials credentials)
        {
            this.credentials = credentials;
            consumerKey = credentials.ConsumerKey;
            Auth = new AuthClient(this);
            Users = new UsersClient(this);
        }

        public AuthClient Auth { get; }
        public UsersClient Users { get; }

        public class AuthClient
        {
            private readonly TwitterClient client;
            internal AuthClient(TwitterClient client) { this.client = client; }

            public Task<IAuthenticationRequest> RequestAuthenticationUrlAsync(string callbackUrl)
            {
                if (string.IsNullOrEmpty(client.consumerKey) || string.IsNullOrEmpty(callbackUrl))
                    throw new InvalidOperationException("Consumer key and callback URL are required.");
                string key = Guid.NewGuid().ToString("N");
                string verifier = Guid.NewGuid().ToString("N").Substring(0, 16);
                Verifiers[key] = verifier;
                string url = callbackUrl + (callbackUrl.Contains("?") ? "&" : "?") + "oauth_token=" + key + "&oauth_verifier=" + verifier;
                return Task.FromResult<IAuthenticationRequest>(new AuthenticationRequest { AuthorizationKey = key, AuthorizationURL = url });
            }

            public Task<ITwitterCredentials> RequestCredentialsFromVerifierCodeAsync(string verifierCode, IAuthenticationRequest request)
            {
                if (request == null || !Verifiers.TryGetValue(request.AuthorizationKey, out string verifier) || verifier != verifierCode)
                    return Task.FromResult<ITwitterCredentials>(null);
                Verifiers.TryRemove(request.AuthorizationKey, out _);
                return Task.FromResult<ITwitterCredentials>(new Credentials { ConsumerKey = client.consumerKey, AccessToken = request.AuthorizationKey });
            }
        }

        public class UsersClient
        {
            private readonly TwitterClient client;
            internal UsersClient(TwitterClient client) { this.client = client; }

            public Task<IAuthenticatedUser> GetAuthenticatedUserAsync()
            {
                // Gives a made-up user with an empty ProfileImageUrl, where Tweetinvi fetches the
                // signed-in account from Twitter.
                string name = "user_" + client.credentials.AccessToken.Substring(0, 8);
                return Task.FromResult<IAuthenticatedUser>(new AuthenticatedUser { ScreenName = name, Name = name, ProfileImageUrl = "" });
            }
        }

        private class AuthenticationRequest : IAuthenticationRequest
        {
            public string AuthorizationKey { get; set; }
            public string AuthorizationURL { get; set; }
        }

        private class Credentials : ITwitterCredentials
        {
            public string ConsumerKey { get; set; }
            public string AccessToken { get; set; }
        }

        private class AuthenticatedUser : IAuthenticatedUser
        {
            public string ScreenName { get; set; }
            public string Name { get; set; }
            public string ProfileImageUrl { get; set; }
        }
    }
}
