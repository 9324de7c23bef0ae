/*
 * Runs a three-legged Twitter OAuth sign-in through Tweetinvi across two endpoints. RequestToken
 * gets an authorization URL from Twitter, stores the returned authentication request in a static
 * dictionary and redirects the browser to Twitter. Twitter then calls Callback with oauth_token
 * and oauth_verifier. The token finds the stored request, which is exchanged with the verifier for
 * user credentials, and these are used to return the user's screen name, name and profile image
 * URL. The dictionary is shared by all requests in the process, so Callback works only after
 * RequestToken stored a matching entry in that same process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Tweetinvi;
using Tweetinvi.Models;

namespace AdminPanelAPI.Controllers
{
    public class TwitterController : ApiController
    {
        /// <summary>
        /// These settings are read once, when the type is initialized; a missing key leaves the
        /// field null.
        /// </summary>
        private static readonly string ConsumerKey = ConfigurationManager.AppSettings["TwitterApikey"];
        private static readonly string ConsumerSecret = ConfigurationManager.AppSettings["Twittersecret"];
        private static readonly string CallbackUrl = ConfigurationManager.AppSettings["TwitterRedirectURL"];

        // Temporary storage for authentication requests
        private static readonly Dictionary<string, IAuthenticationRequest> AuthRequests = new Dictionary<string, IAuthenticationRequest>();

        // Endpoint to request Twitter authentication URL
        [HttpGet]
        [Route("api/twitterauth/requesttoken")]
        public async Task<IHttpActionResult> RequestToken()
        {
            try
            {
                // This sets a process-wide ServicePointManager value, so it also applies to every
                // later outgoing connection in the application.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var twitterClient = new TwitterClient(ConsumerKey, ConsumerSecret);

                // Request authentication URL
                var authenticationRequest = await twitterClient.Auth.RequestAuthenticationUrlAsync(CallbackUrl);

                // Without an authorization URL there is nowhere to redirect, so the caller gets a
                // 400 instead.
                if (authenticationRequest == null || string.IsNullOrEmpty(authenticationRequest.AuthorizationURL))
                {
                    return BadRequest("Failed to generate Twitter authentication URL.");
                }

                // Save the request for later use
                lock (AuthRequests)
                {
                    // The key must equal the oauth_token that Twitter sends back to Callback,
                    // since Callback looks the request up by that value; storing again under the
                    // same key overwrites the entry.
                    AuthRequests[authenticationRequest.AuthorizationKey] = authenticationRequest;
                }

                // Redirect the user to Twitter's authorization URL
                return Redirect(authenticationRequest.AuthorizationURL);
            }
            catch (Exception ex)
            {
                // Network and configuration exceptions become a 400 that carries the exception
                // message.
                return BadRequest($"Failed to request authentication URL: {ex.Message}");
            }
        }



        // Endpoint that Twitter uses to redirect after user authorization
        [HttpGet]
        [Route("api/TwitterCallback")]
        public async Task<IHttpActionResult> Callback(string oauth_token, string oauth_verifier)
        {
            // Both query values are required for the verifier exchange, so requests missing either
            // are rejected before the dictionary is touched.
            if (string.IsNullOrEmpty(oauth_token) || string.IsNullOrEmpty(oauth_verifier))
            {
                return BadRequest("Invalid or missing OAuth token or verifier.");
            }

            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // Retrieve the authentication request from memory
                IAuthenticationRequest authenticationRequest;
                bool found;
                // Dictionary is not thread-safe, and concurrent requests share this static
                // instance, so every read and write happens under the same lock.
                lock (AuthRequests)
                {
                    found = AuthRequests.TryGetValue(oauth_token, out authenticationRequest);
                }
                // A miss means the token was never stored by this process, was already used by a
                // successful callback, or was lost when the process restarted.
                if (!found)
                {
                    return BadRequest("Invalid authentication request. The request might have expired.");
                }

                // Create a TwitterClient instance with public credentials
                var twitterClient = new TwitterClient(ConsumerKey, ConsumerSecret);

                // Request user credentials using the verifier code
                var userCredentials = await twitterClient.Auth.RequestCredentialsFromVerifierCodeAsync(oauth_verifier, authenticationRequest);

                if (userCredentials == null)
                {
                    return BadRequest("Failed to retrieve user credentials. Please try again.");
                }

                // Create a TwitterClient instance using user credentials
                var userClient = new TwitterClient(userCredentials);

                // Retrieve authenticated user details
                var user = await userClient.Users.GetAuthenticatedUserAsync();
                // Serialized as a JSON object with exactly these three properties.
                var userInfo = new
                {
                    UserName = user.ScreenName,
                    Name = user.Name,
                    ProfilePicUrl = user.ProfileImageUrl
                };

                // Remove the used request from memory
                lock (AuthRequests)
                {
                    // The entry is removed only after the user lookup succeeds, so a failed
                    // attempt leaves it in place for a retry.
                    AuthRequests.Remove(oauth_token);
                }

                // Return user information as JSON
                return Ok(userInfo);
            }
            catch (Exception ex)
            {
                // Exceptions from the credential exchange or the user lookup end here as a 400.
                return BadRequest($"Authentication failed: {ex.Message}");
            }
        }
    }
}
