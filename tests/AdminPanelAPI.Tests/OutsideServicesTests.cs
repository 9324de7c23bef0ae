using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Jobs that call outside services, answered by stubs/Services (run.sh starts it on 127.0.0.1:18090).
    public static class Services
    {
        /// <summary>
        /// Shared by all callers and locked around each use, because Random is not thread-safe and
        /// xUnit runs test classes in parallel.
        /// </summary>
        private static readonly Random Random = new Random();

        // A PAN of the right form that no other test uses.
        public static string NewPan()
        {
            lock (Random)
            {
                // Three random capital letters, "PK", a four-digit number from 1000 to 9999 and
                // "Z", e.g. "ABC" + "PK" + 4321 + "Z" gives "ABCPK4321Z", ten characters in all.
                string letters = new string(Enumerable.Range(0, 3).Select(_ => (char)('A' + Random.Next(26))).ToArray());
                return letters + "PK" + Random.Next(1000, 10000) + "Z";
            }
        }

        // Waits for a line of the stand-in's log that contains the text.
        public static async Task<string> LogLine(string text)
        {
            string log = Path.Combine(Site.Root, ".run", "services.log");
            // Up to 50 reads, 100 ms apart, about five seconds in all.
            for (int i = 0; i < 50; i++)
            {
                // FileShare.ReadWrite lets the log be read while the service still holds it open
                // for writing.
                using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    // The last matching line wins, so the newest entry for the text is returned.
                    string line = reader.ReadToEnd().Split('\n').LastOrDefault(l => l.Contains(text));
                    if (line != null) return line;
                }
                await Task.Delay(100);
            }
            // Null after the timeout; callers assert NotNull or pass it to string methods, which
            // then fail the test.
            return null;
        }
    }

    public class PanStatusTests
    {
        [Fact]
        public async Task CheckPanOperativeStatusAnswersTheStatusAndKeepsTheExchange()
        {
            string userid = Db.NewStaff("Pw-pan-1");
            string token = await Site.Token(userid, "Pw-pan-1");
            string pan = Services.NewPan();
            // The check answers 201 Created, with the status text as the body.
            var (status, body) = await Site.PostJson("api/Login/CheckPanOperativeStatus", new { Userid = userid, Value = pan }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("OPERATIVE", (string)body);
            // The request and the response are both kept in SandBox files named after the PAN.
            string sandbox = Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "SandBox");
            Assert.Contains(pan, File.ReadAllText(Path.Combine(sandbox, "PANVERIFY_" + pan + ".txt")));
            Assert.Contains("operative", File.ReadAllText(Path.Combine(sandbox, "PANVERIFYRESP_" + pan + ".txt")));
        }

        [Fact]
        public async Task CheckPanOperativeStatusAnswersNAForAnInvalidPanAndRefusesAnotherUser()
        {
            string userid = Db.NewStaff("Pw-pan-2");
            string token = await Site.Token(userid, "Pw-pan-2");
            var (_, invalid) = await Site.PostJson("api/Login/CheckPanOperativeStatus", new { Userid = userid, Value = "NOTAPAN" }, token);
            Assert.Equal("NA", (string)invalid);
            string pan = Services.NewPan();
            // Several values joined by "_" are answered one by one as "value_STATUS|", e.g. a
            // valid PAN plus "BAD9" gives "PAN_OPERATIVE|BAD9_INVALID|", whereas a single invalid
            // value gives "NA".
            var (_, several) = await Site.PostJson("api/Login/CheckPanOperativeStatus", new { Userid = userid, Value = pan + "_BAD9" }, token);
            Assert.Equal(pan + "_OPERATIVE|BAD9_INVALID|", (string)several);
            var (_, other) = await Site.PostJson("api/Login/CheckPanOperativeStatus", new { Userid = "someone@else", Value = pan }, token);
            Assert.Equal("Invalid User/Session Expired", (string)other);
        }

        [Fact]
        public async Task UpdatepanStoresEachQueuedAgentsPanStatusAndName()
        {
            // Two agents, but only the first PAN is queued in testtable, and only queued PANs are
            // updated.
            string pan = Services.NewPan(), unqueued = Services.NewPan();
            Db.Scalar("INSURANCE", "INSERT INTO agent (fname, lname, panNo) VALUES ('Ravi', 'Kumar', @pan), ('Anil', 'Shah', @other)", ("@pan", pan), ("@other", unqueued));
            Db.Scalar("INSURANCE", "INSERT INTO testtable (col1) VALUES (@pan)", ("@pan", pan));
            var (status, text) = await Site.Call(HttpMethod.Get, "updatepan", new { });
            Assert.Equal(HttpStatusCode.Created, status);
            // The body is a JSON string, so the raw text keeps its quotes.
            Assert.Equal("\"done\"", text);
            // The queued agent gets the status, the name on the PAN and the verified flag 1, read
            // back as one joined string.
            Assert.Equal("operative|RAVI KUMAR|1", Db.Scalar("INSURANCE", "SELECT CONCAT(PanStatus, '|', nameonpan, '|', PanVerified) FROM agent WHERE panNo = @pan", ("@pan", pan)));
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("INSURANCE", "SELECT PanVerified FROM agent WHERE panNo = @pan", ("@pan", unqueued))));
        }
    }

    public class MessagingTests
    {
        [Fact]
        public async Task SendSMSSendsThroughTheGatewayOfItsType()
        {
            // A unique SMS type, so this test's settings row is the one the endpoint picks.
            string type = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Values by column position: type, gateway URL, user, password, sender header and one
            // further value.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO SMSSettings VALUES (@type, 'http://127.0.0.1:18090/sms/send', 'smsuser', 'smspass', 'QUAVAR', 'T100')", ("@type", type));
            var (status, body) = await Site.PostJson("api/Login/SendSMS", new { RecordID = "919812345678", InputType = type, Value = "Code " + type });
            Assert.Equal(HttpStatusCode.Created, status);
            // Success is "SUCCESS|", some middle part, then "|" and the number.
            Assert.StartsWith("SUCCESS|", (string)body);
            Assert.EndsWith("|919812345678", (string)body);
            Assert.Contains("from QUAVAR", await Services.LogLine("Code " + type));
        }

        [Fact]
        public async Task SendSMSAnswersEmptyWhenTheGatewayAnswersAnError()
        {
            string type = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The gateway rejects this sender header, and the endpoint then answers an empty
            // string.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO SMSSettings VALUES (@type, 'http://127.0.0.1:18090/sms/send', 'smsuser', 'smspass', 'NOT-A-HEADER', 'T100')", ("@type", type));
            var (_, body) = await Site.PostJson("api/Login/SendSMS", new { RecordID = "919812345678", InputType = type, Value = "Code " + type });
            Assert.Equal("", (string)body);
        }

        [Fact]
        public async Task WhatsappSendPostsTheMessageToTheWhatsAppApi()
        {
            // One second back allows for log timestamps that are truncated to whole seconds.
            DateTime before = DateTime.Now.AddSeconds(-1);
            var (status, _) = await Site.Call(HttpMethod.Get, "api/Whatsapp/Send");
            Assert.Equal(HttpStatusCode.OK, status);
            string line = await Services.LogLine("whatsapp: from YOUR_PHONE_NUMBER_ID to 915550100199");
            Assert.NotNull(line);
            // The first 19 characters of the line are its timestamp; the check proves the line
            // comes from this call and not an earlier run.
            Assert.True(DateTime.Parse(line.Substring(0, 19)) >= before);
        }
    }

    public class DiallerTests
    {
        /// <summary>
        /// Creates staff linked to the dialler user and a lead assigned to them; the random phone
        /// finds that lead's record_id again.
        /// </summary>
        private static async Task<(string Userid, string Token, string Lead)> Agent(string viciuser)
        {
            string userid = Db.NewStaff("Pw-dial-1");
            Db.Scalar("INSURANCE", "UPDATE staff SET viciuser = @vici WHERE userid = @userid", ("@vici", viciuser), ("@userid", userid));
            string phone = "98" + new Random().Next(10000000, 99999999);
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1, caller_id) VALUES ('Meera', @phone, @userid)", ("@phone", phone), ("@userid", userid));
            object lead = Db.Scalar("OUTBOUNDCALLS", "SELECT MAX(record_id) FROM call_data WHERE phone1 = @phone", ("@phone", phone));
            return (userid, await Site.Token(userid, "Pw-dial-1"), lead.ToString());
        }

        /// <summary>
        /// Returns the raw response text, which the tests compare with the dialler's messages.
        /// </summary>
        private static async Task<string> Post(string route, string token, object body) => (await Site.Call(HttpMethod.Post, "api/Login/" + route, body, token)).Text;

        [Fact]
        public async Task AnAgentPausesDialsALeadAndHangsUp()
        {
            string vici = "7" + new Random().Next(100000, 999999);
            var (userid, token, lead) = await Agent(vici);
            string phone = (string)Db.Scalar("OUTBOUNDCALLS", "SELECT phone1 FROM call_data WHERE record_id = @id", ("@id", lead));
            // The sequence checks state: pause, dial, a second dial refused while in a call,
            // hang-up, a second hang-up refused, then dialling works again.
            Assert.Equal("SUCCESS: external_pause function set - PAUSE|" + vici, await Post("Setstatus", token, new { Userid = userid, RecordID = lead, Value = "PAUSE" }));
            Assert.Equal("SUCCESS: external_dial function set - " + phone + "|" + vici + "|" + lead, await Post("DialLead", token, new { Userid = userid, RecordID = lead }));
            Assert.StartsWith("ERROR: agent_user is in a call", await Post("DialLead", token, new { Userid = userid, RecordID = lead }));
            Assert.Equal("SUCCESS: external_hangup function set - " + phone + "|" + vici, await Post("HangUp", token, new { Userid = userid, RecordID = lead }));
            Assert.Equal("ERROR: agent_user has no call to hang up - " + vici, await Post("HangUp", token, new { Userid = userid, RecordID = lead }));
            Assert.StartsWith("SUCCESS: external_dial", await Post("DialLead", token, new { Userid = userid, RecordID = lead }));
            // A Userid that does not match the token gets an empty answer.
            Assert.Equal("", await Post("Setstatus", token, new { Userid = "someone@else", RecordID = lead, Value = "RESUME" }));
        }

        [Fact]
        public async Task ManualDialDialsTheLeadsNumberForItsAgent()
        {
            string vici = "7" + new Random().Next(100000, 999999);
            var (userid, token, lead) = await Agent(vici);
            string phone = (string)Db.Scalar("OUTBOUNDCALLS", "SELECT phone1 FROM call_data WHERE record_id = @id", ("@id", lead));
            await Post("Setstatus", token, new { Userid = userid, RecordID = lead, Value = "PAUSE" });
            // Unlike DialLead, the answer ends with "|" and no lead id.
            Assert.Equal("SUCCESS: external_dial function set - " + phone + "|" + vici + "|", await Post("ManualDial", token, new { Userid = userid, RecordID = lead }));
        }
    }

    public class TwitterSignInTests
    {
        [Fact]
        public async Task RequestTokenRedirectsToTheCallbackWhichAnswersTheUserOnce()
        {
            // Redirects are not followed, so the 302 and its Location header can be inspected.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var redirect = await client.GetAsync(Site.Url + "/api/twitterauth/requesttoken");
                Assert.Equal(HttpStatusCode.Found, redirect.StatusCode);
                Uri callback = redirect.Headers.Location;
                Assert.StartsWith(Site.Url + "/api/TwitterCallback?oauth_token=", callback.ToString());
                var user = JObject.Parse(await client.GetStringAsync(callback));
                Assert.StartsWith("user_", (string)user["UserName"]);
                // The callback token is spent by the first use, so the second request gets 400.
                var again = await client.GetAsync(callback);
                Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
            }
        }
    }

    public class DiagnosticsTests
    {
        [Fact]
        public async Task TestEncryptsTheTestFileAndStoresItsCompressedBytes()
        {
            // The body is a JSON-encoded sealed string; opening it must reproduce test.txt
            // exactly.
            var (status, text) = await Site.Call(HttpMethod.Post, "test");
            Assert.Equal(HttpStatusCode.Created, status);
            string plain = File.ReadAllText(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES", "test.txt"));
            Assert.Equal(plain, Envelope.Open(JToken.Parse(text).ToString()));
            // The compressed bytes are stored in testtable2.col3, so at least one row must hold a
            // non-empty value.
            Assert.True(Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT MAX(LENGTH(col3)) FROM testtable2")) > 0);
        }

        [Fact]
        public async Task TestdecryptOpensTheEncryptedTestFile()
        {
            var (_, text) = await Site.Call(HttpMethod.Get, "testdecrypt");
            // The answer is the file text as a JSON string.
            Assert.Equal(File.ReadAllText(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES", "test.txt")), (string)JToken.Parse(text));
        }

        [Fact]
        public async Task TestcAnswersTheGiftCardCategory()
        {
            var (_, text) = await Site.Call(HttpMethod.Get, "api/Login/testc");
            // The answer is a JSON string that itself holds a JSON object, so it is parsed twice.
            var category = JObject.Parse((string)JToken.Parse(text));
            Assert.Equal(121, (int)category["id"]);
        }

        [Fact]
        public async Task TestsysAnswersFreeMemoryAndCpuForTheTokensOwnUser()
        {
            string userid = Db.NewStaff("Pw-sys-1");
            string token = await Site.Token(userid, "Pw-sys-1");
            var (status, text) = await Site.Call(HttpMethod.Get, "api/Login/testsys?Userid=" + Uri.EscapeDataString(userid), null, token);
            Assert.Equal(HttpStatusCode.Created, status);
            var answer = JObject.Parse(text);
            // RAMStatus is "Available RAM" followed by a number, parsed with the invariant
            // culture.
            Assert.True(double.Parse(((string)answer["RAMStatus"]).Substring("Available RAM".Length), System.Globalization.CultureInfo.InvariantCulture) > 0);
            Assert.StartsWith("CPU:", (string)answer["CPUStatus"]);
            Assert.Matches("^Free Disk: [0-9]+ GB$", (string)answer["DiskStatus"]);
            // A different Userid with this token gets 403.
            var (forbidden, _) = await Site.Call(HttpMethod.Get, "api/Login/testsys?Userid=someone@else", null, token);
            Assert.Equal(HttpStatusCode.Forbidden, forbidden);
        }

        [Fact]
        public async Task CccAddsFiveAndAHalfHoursToItsSample()
        {
            var (_, text) = await Site.Call(HttpMethod.Post, "ccc");
            // The endpoint answers a fixed sample time shifted by five and a half hours, so the
            // expected text never changes.
            Assert.Equal("2024-09-21 19:46:39", text);
        }
    }
}
