/*
 * Drives the running admin API over HTTP through the Site helpers, covering the token path, the
 * sealed Login path and its address lockout, session limits and disabling, and the account routes.
 * Each test works with its own userid and password and checks both the HTTP answer and, where it
 * matters, the stored rows read back with SQL. Sealed paths wrap the request and the answer in the
 * EncryptedData field, so assertions read the opened Answer rather than the raw body. The assembly
 * attribute in Site.cs runs the tests one at a time, so they never race on the shared site and
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    /// <summary>
    /// The token path takes a form-encoded password grant and answers with plain JSON: a bearer
    /// token with a positive expires_in on success, or an OAuth-style error body on failure.
    /// </summary>
    public class TokenTests
    {
        [Fact]
        public async Task TokenPathIssuesABearerTokenThatOpensAnAuthorizedRoute()
        {
            string userid = Db.NewStaff("Pw-token-1");
            var (status, body) = await Site.PostForm("token", new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userid, ["password"] = "Pw-token-1" });
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("bearer", (string)body["token_type"]);
            Assert.True((int)body["expires_in"] > 0);

            // The issued token goes in a Bearer Authorization header, and an answer of Valid shows
            // that the token the path issued also authorizes a protected route.
            var (checkStatus, check) = await Site.PostJson("api/Login/CheckStatus", new { Userid = userid }, (string)body["access_token"]);
            Assert.Equal(HttpStatusCode.OK, checkStatus);
            Assert.Equal("Valid", (string)check["Message"]);
        }

        [Fact]
        public async Task TokenPathRefusesAWrongPassword()
        {
            string userid = Db.NewStaff("Pw-token-2");
            var (status, body) = await Site.PostForm("token", new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = userid, ["password"] = "not-it" });
            // A bad password is refused with 400 and the standard invalid_grant error, plus a
            // description that must not be empty.
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("invalid_grant", (string)body["error"]);
            Assert.False(string.IsNullOrEmpty((string)body["error_description"]));
        }

        [Fact]
        public async Task AuthorizedRouteAnswers401WithoutALiveToken()
        {
            string userid = Db.NewStaff("Pw-token-3");
            // The first call sends no Authorization header and the second sends a token that was
            // never issued, and both must answer 401, so merely having a header is not enough.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Site.PostJson("api/Login/CheckStatus", new { Userid = userid })).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Site.PostJson("api/Login/CheckStatus", new { Userid = userid }, "made-up-token")).Status);
        }

        [Fact]
        public async Task AuthorizedRouteRefusesAUserTypeOutsideItsRoles()
        {
            string userid = Db.NewStaff("Pw-token-4", usertype: "AGENT");
            // An AGENT user still gets a token, as NotNull shows, so the later 401 comes from the
            // route's role check and not from sign-in.
            string token = await Site.Token(userid, "Pw-token-4");
            Assert.NotNull(token);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Site.PostJson("api/Login/CheckStatus", new { Userid = userid }, token)).Status);
        }
    }

    /// <summary>
    /// The sealed Login path answers 201 Created even when sign-in fails, and the outcome sits in
    /// ErrorCode inside the opened answer: 0 for success, 1 for a wrong password, and 2 for a full
    /// session limit, as SessionTests shows.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public async Task LoginAnswersATokenAndTheOpenSessions()
        {
            string userid = Db.NewStaff("Pw-login-1");
            var (status, message, answer) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-login-1", DeviceType = "WEB", DeviceToken = "device-7" });
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Success", message);
            Assert.Equal(0, (int)answer["ErrorCode"]);
            Assert.Equal("#f4f4f4", (string)answer["PageBackground"]);
            // This is the user's first sign-in, so the one session it opened is the only one
            // listed.
            Assert.Single(answer["loginsessiondetails"]);
            // The DeviceToken sent with the login must be written to the user's staff row.
            Assert.Equal("device-7", Db.Scalar("INSURANCE", "SELECT DeviceToken FROM staff WHERE userid = @u", ("@u", userid)));

            var (_, check) = await Site.PostJson("api/Login/CheckStatus", new { Userid = userid }, (string)answer["access_token"]);
            Assert.Equal("Valid", (string)check["Message"]);
        }

        [Fact]
        public async Task LoginAnswersErrorCode1ForAWrongPassword()
        {
            string userid = Db.NewStaff("Pw-login-2");
            var (status, _, answer) = await Site.PostSealed("Login", new { Userid = userid, password = "not-it" });
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal(1, (int)answer["ErrorCode"]);
            Assert.Equal("invalid_grant", (string)answer["error"]);
            // A failed login leaves access_token out of the answer or sets it to null, and either
            // way the cast gives null.
            Assert.Null((string)answer["access_token"]);
        }

        [Fact]
        public async Task LoginBlocksAnAddressAfterRepeatedFailures()
        {
            string userid = Db.NewStaff("Pw-login-3");
            // The address is sent as X-Forwarded-For, and its random last octet lowers the chance
            // that a rerun shares a failure count with an earlier run, though with 249 choices it
            // does not rule that out.
            string address = "203.0.113." + new Random().Next(1, 250);
            for (int i = 0; i < 5; i++)
                Assert.Equal(1, (int)(await Site.PostSealed("Login", new { Userid = userid, password = "not-it" }, address)).Answer["ErrorCode"]);

            // After five failures from one address, even the right password is refused with 500
            // and the lockout message, so the block goes by address and not by credentials.
            var (status, message, _) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-login-3" }, address);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal("Too many failed attempts. Try again later.", message);
        }

        [Fact]
        public async Task Token1SignsInWithASealedNameAndPassword()
        {
            string userid = Db.NewStaff("Pw-login-4");
            // token1 takes each credential as a sealed JSON string literal, which is why quotes
            // are added: a userid abc is sealed as "abc". Its answer is plain JSON with 201 and
            // ErrorCode, not sealed.
            var (status, body) = await Site.PostForm("token1", new Dictionary<string, string>
            {
                ["username"] = Envelope.Seal("\"" + userid + "\""),
                ["password"] = Envelope.Seal("\"Pw-login-4\""),
            });
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal(0, (int)body["ErrorCode"]);
            Assert.False(string.IsNullOrEmpty((string)body["access_token"]));
        }
    }

    public class SessionTests
    {
        [Fact]
        public async Task PastTheSessionLimitTheOpenSessionsAreListedAndDisablesessionEndsTheNamedOne()
        {
            string userid = Db.NewStaff("Pw-session-1", maxSessions: 1);
            var (_, _, first) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-session-1" });
            // The same SessionID is read as an int here and as a string in later tests, and JToken
            // casts accept either form.
            int firstSession = (int)first["loginsessiondetails"][0]["SessionID"];

            // With maxSessions 1, a second login is refused with ErrorCode 2 and lists the one
            // open session, which is the session the user may choose to end.
            var (_, _, refused) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-session-1" });
            Assert.Equal(2, (int)refused["ErrorCode"]);
            Assert.Equal(firstSession, (int)refused["loginsessiondetails"].Single()["SessionID"]);

            // disablesession checks the credentials again; its answer lists the remaining sessions
            // without the ended one, and that session's LoginTokenLogs row is set to Isactive 0.
            var (status, body) = await Site.PostForm("disablesession", new Dictionary<string, string>
            {
                ["username"] = userid, ["password"] = "Pw-session-1", ["sessionid"] = firstSession.ToString(),
            });
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal(0, (int)body["ErrorCode"]);
            Assert.DoesNotContain(body["loginsessiondetails"], s => (int)s["SessionID"] == firstSession);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT Isactive FROM LoginTokenLogs WHERE Recnumber = @r", ("@r", firstSession))));
        }

        [Fact]
        public async Task Disablesessionv2EndsTheSessionNamedInASealedRequest()
        {
            string userid = Db.NewStaff("Pw-session-2", maxSessions: 1);
            var (_, _, first) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-session-2" });
            string firstSession = (string)first["loginsessiondetails"][0]["SessionID"];

            // The sealed v2 form ends the named session and also answers with a fresh
            // access_token, so the caller is signed in within the same call.
            var (status, message, answer) = await Site.PostSealed("disablesessionv2", new { Userid = userid, password = "Pw-session-2", sessionid = firstSession });
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Success", message);
            Assert.Equal(0, (int)answer["ErrorCode"]);
            Assert.False(string.IsNullOrEmpty((string)answer["access_token"]));
        }

        [Fact]
        public async Task DisablesessionOfASessionThatIsNotTheUsersAnswersErrorCode1()
        {
            string owner = Db.NewStaff("Pw-session-3");
            var (_, _, ownerLogin) = await Site.PostSealed("Login", new { Userid = owner, password = "Pw-session-3" });
            string otherSession = (string)ownerLogin["loginsessiondetails"][0]["SessionID"];
            string userid = Db.NewStaff("Pw-session-4");

            // This user names a session owned by someone else: the answer is ErrorCode 1, and the
            // owner's row stays Isactive 1.
            var (_, body) = await Site.PostForm("disablesession", new Dictionary<string, string>
            {
                ["username"] = userid, ["password"] = "Pw-session-4", ["sessionid"] = otherSession,
            });
            Assert.Equal(1, (int)body["ErrorCode"]);
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT Isactive FROM LoginTokenLogs WHERE Recnumber = @r", ("@r", otherSession))));
        }
    }

    public class AccountTests
    {
        [Fact]
        public async Task CheckStatusIsValidOnlyForTheTokensOwnUser()
        {
            string userid = Db.NewStaff("Pw-account-1");
            string token = await Site.Token(userid, "Pw-account-1");
            // The token belongs to a different user, so asking about another userid gives Invalid
            // User instead of Valid.
            var (_, other) = await Site.PostJson("api/Login/CheckStatus", new { Userid = "someone.else@example.com" }, token);
            Assert.Equal("Invalid User", (string)other["Error"]);
            Assert.NotEqual("Valid", (string)other["Message"]);
        }

        [Fact]
        public async Task LogoutSetsTheTokensSessionInactive()
        {
            string userid = Db.NewStaff("Pw-account-2");
            var (_, _, login) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-account-2" });
            string token = (string)login["access_token"];

            var (status, body) = await Site.PostJson("api/Logout", new { Userid = userid }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Success", (string)body["Message"]);
            // Logout marks the token's session inactive, and the row is found by the token itself.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT Isactive FROM LoginTokenLogs WHERE token = @t", ("@t", token))));
        }

        [Fact]
        public async Task GetUserDetailsAnswersTheUserAndTheirFiles()
        {
            string userid = Db.NewStaff("Pw-account-3");
            Db.Scalar("INSURANCE", "INSERT INTO StaffFiles (userid, FileType, FileName, FileLink, CreationDate) VALUES (@u, 'PAN', 'pan.pdf', '/files/pan.pdf', NOW())", ("@u", userid));
            string token = await Site.Token(userid, "Pw-account-3");

            var (status, body) = await Site.PostJson("api/Login/GetUserDetails", new { Userid = userid }, token);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("Asha", (string)body["UserDetails"][0]["Firstname"]);
            Assert.Equal("pan.pdf", (string)body["UserFiles"][0]["FileName"]);
            // The JObject indexer gives null only when the key is absent (a JSON null would be a
            // JValue), so this passes only if password is left out of UserDetails.
            Assert.Null(body["UserDetails"][0]["password"]);
            // The same token used for a different userid gets an error message instead of that
            // user's details.
            var (_, other) = await Site.PostJson("api/Login/GetUserDetails", new { Userid = "someone@else.example" }, token);
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other["ErrorMsg"]);
        }
    }
}
