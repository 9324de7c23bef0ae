/*
 * Integration tests that drive the running API over HTTP and check what it leaves in the database
 * and in Maildir folders under Site.Root/.run/mail. Each test creates its own staff, mailbox or
 * rows with unique names, so tests can run side by side without reading each other's data. Mail is
 * delivered asynchronously, so the tests poll folders through MaildirFiles and poll the draft
 * count until the sent draft disappears. Several tests end by checking that a request naming a
 * different user than the token's owner is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Compose and send over the mail servers, the transfer workflow, AI processing, reminders and quotes,
    // and the composition aids (signature, lead template, suppliers).
    public class MailComposeTests
    {
        /// <summary>
        /// Appends the first 10 hex digits of a GUID in "N" format (no hyphens), e.g. "r" +
        /// "3f9a0c21bd", so recipients, priorities and product types stay distinct across tests and
        /// runs.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        // The files of a Maildir folder, waited for until there are as many as expected.
        private static async Task<string[]> MaildirFiles(string folder, int expected)
        {
            // Starts empty, so a folder that never appears yields an empty result rather than an
            // exception.
            string[] files = new string[0];
            // Polls up to 100 times, 100 ms apart (about ten seconds), and stops as soon as the
            // count is reached; on timeout it returns whatever is there, and callers' Single()
            // then fails the test.
            for (int i = 0; i < 100 && files.Length < expected; i++)
            {
                // The first look happens without waiting, so mail that is already delivered costs
                // no delay.
                if (i > 0) await Task.Delay(100);
                // The Maildir folder may not exist until the first message lands in it.
                files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            }
            // Returns the file contents, not paths, so callers assert on headers and MIME parts
            // directly.
            return files.Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public async Task ComposeAndSendAMailWithAttachments()
        {
            var box = await Mailbox.New();
            // The From header carries a full display-name address, which the autofill search below
            // must return whole.
            box.Mail(1, "Inbox", "Fares", "fares", from: "Ann <ann.fares@vendor.example>");
            // Draft number 5 is the one the send below names in Draftmsgnum; the test expects its
            // row to be removed once the mail is sent.
            box.Mail(5, "Drafts", "Fares for April", "draft");
            // A search by part of the address returns the single matching entry in "Name
            // <address>" form.
            JToken fill = await box.Post("GetAutoFillTo_CC", new { Userid = box.User, SearchKeyword = "ann.fares" });
            Assert.Equal("Ann <ann.fares@vendor.example>", (string)fill["autofillItems"].Single()["Items"]);

            // The second attachment is given as a link carrying this path in its query instead of
            // inline base64, and its contents are expected in the delivered mail.
            string linked = "mailfiles/" + box.Table + "/rates.txt";
            // Uploads the linked file's contents to the file service on port 18090 before the send
            // refers to it.
            await new System.Net.Http.HttpClient().PutAsync("http://127.0.0.1:18090/files/" + linked, new System.Net.Http.StringContent("rate 7.5"));
            string to = Unique("r") + "@example.net";
            var mail = new
            {
                Userid = box.User, To = to, CC = "", BCC = "", Subject = "Fares for April", BodyText = "<p>See the fares</p>", Draftmsgnum = "5",
                Attachments = new[]
                {
                    new { Filename = "fares.txt", base64string = "data:text/plain;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("fare 120")) },
                    new { Filename = "rates.txt", base64string = "https://files.example/download?path=" + linked },
                },
            };
            Assert.Equal("Sent", (string)await box.Post("SendEmail", mail));
            // The recipient's "new" folder receives the message; both attachments must appear
            // base64-encoded in its MIME body.
            string delivered = (await MaildirFiles(Path.Combine(Site.Root, ".run", "mail", to, "new"), 1)).Single();
            Assert.Contains("Subject: Fares for April", delivered);
            Assert.Contains("filename=fares.txt", delivered);
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("fare 120")), delivered);
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("rate 7.5")), delivered);
            // For this account type a copy also lands in the sender's ".Sent Items/cur" folder.
            string sent = (await MaildirFiles(Path.Combine(Site.Root, ".run", "mail", box.User, ".Sent Items", "cur"), 1)).Single();
            Assert.Contains("To: " + to, sent);
            // Draft deletion can lag behind the "Sent" answer, so the count is polled up to 50
            // times, 100 ms apart.
            for (int i = 0; i < 50 && box.Column("COUNT(*)", 5).ToString() != "0"; i++)
                await Task.Delay(100);
            Assert.Equal(0L, box.Column("COUNT(*)", 5));

            // SendEmailv2 takes the same fields serialized to JSON and sealed with Envelope,
            // carried in EncryptedData.
            string to2 = Unique("r") + "@example.net";
            var sealedMail = new { Userid = box.User, To = to2, CC = "", BCC = "", Subject = "Sealed fares", BodyText = "<p>sealed</p>" };
            Assert.Equal("Sent", (string)await box.Post("SendEmailv2", new { EncryptedData = Envelope.Seal(JsonConvert.SerializeObject(sealedMail)) }));
            Assert.Contains("Subject: Sealed fares", (await MaildirFiles(Path.Combine(Site.Root, ".run", "mail", to2, "new"), 1)).Single());
            // A Userid other than the token's user gets the refusal text instead of "Sent".
            Assert.Equal("Invalid Userid Please Check the Userid", (string)await box.Post("SendEmail", new { Userid = "someone@else.example", To = to }));
        }

        [Fact]
        public async Task AGmailAccountSendsOverTlsWithoutASentItemsCopy()
        {
            // An account of mail type "1": delivery and draft removal behave as above, but no Sent
            // Items copy is made.
            var box = await Mailbox.New(mailType: "1");
            box.Mail(2, "Drafts", "Visa papers", "draft");
            string to = Unique("g") + "@example.net";
            Assert.Equal("Sent", (string)await box.Post("SendEmail", new { Userid = box.User, To = to, CC = "", BCC = "", Subject = "Visa papers", BodyText = "<p>attached</p>", Draftmsgnum = "2" }));
            Assert.Contains("Subject: Visa papers", (await MaildirFiles(Path.Combine(Site.Root, ".run", "mail", to, "new"), 1)).Single());
            for (int i = 0; i < 50 && box.Column("COUNT(*)", 2).ToString() != "0"; i++)
                await Task.Delay(100);
            Assert.Equal(0L, box.Column("COUNT(*)", 2));
            // The sender's Sent Items folder must not exist at all, not merely be empty.
            Assert.False(Directory.Exists(Path.Combine(Site.Root, ".run", "mail", box.User, ".Sent Items")));
        }

        [Fact]
        public async Task TransferMailsByPriorityCommentAndDelete()
        {
            // Three staff share one password; only the lead and staffA get tokens, while staffB
            // only receives a transfer.
            string lead = Db.NewStaff("Pw-tr-1"), staffA = Db.NewStaff("Pw-tr-1"), staffB = Db.NewStaff("Pw-tr-1");
            string leadToken = await Site.Token(lead, "Pw-tr-1"), tokenA = await Site.Token(staffA, "Pw-tr-1");
            string high = Unique("High"), low = Unique("Low");
            // Inserted high first, then low; the priority list below is expected in that order
            // among any other priorities.
            foreach (string name in new[] { high, low })
                Db.Scalar("CommonDB_For_UI", "INSERT INTO MailPriorities (PriorityName) VALUES (@p)", ("@p", name));
            // Inserts a transfer from the lead to the given staff member and returns
            // LAST_INSERT_ID(), which the endpoints use as Msgnum/TaskID.
            object Transfer(string to, string priority) => Db.Scalar("EmailHtml", "INSERT INTO TransferEmails (SenderID, RecEmail, Priority, SUBJECT, MAILDATE, TransferTime, EndTime) " +
                "VALUES (@s, @r, @p, 'Check fares', '2026-03-01', '2026-03-02 09:00', '2026-03-05 18:00'); SELECT LAST_INSERT_ID()", ("@s", lead), ("@r", to), ("@p", priority));
            // Both tasks start at the high priority, one for each staff member.
            string taskA = Transfer(staffA, high).ToString(), taskB = Transfer(staffB, high).ToString();

            JToken priorities = (await Site.PostJson("api/Login/PriorityList", new { Userid = lead }, leadToken)).Body;
            Assert.Equal(new[] { high, low }, priorities["Table"].Select(p => (string)p["PriorityName"]).Where(p => p == high || p == low));
            // staffA lowers the priority of its own task and adds a comment in the same call.
            var update = new { UserID = staffA, Msgnum = taskA, Status = "In progress", Priority = low, Comments = "less urgent" };
            Assert.Equal("Success", (string)(await Site.PostJson("api/Login/UpdateTransfermail", update, tokenA)).Body);
            Assert.Equal(low, Db.Scalar("EmailHtml", "SELECT Priority FROM TransferEmails WHERE TaskID = @t", ("@t", taskA)));

            // Staff are grouped by priority: after the update, high lists only staffB and low
            // lists staffA with one mail.
            JToken staff = (await Site.PostJson("api/Login/TransferMailPriorityWiseStaffList", new { Userid = lead }, leadToken)).Body;
            // Reads the captured staff variable, so reassigning staff further down makes it search
            // the newer response.
            JToken byName(string name) => staff["priorityNames"].Single(p => (string)p["Priority"] == name);
            Assert.Equal(staffB, (string)byName(high)["EmailList"].Single()["Email"]);
            Assert.Equal(staffA, (string)byName(low)["EmailList"].Single()["Email"]);
            Assert.Equal(1, (int)byName(low)["EmailList"].Single()["MailCount"]);

            // The update's comment appears as a single thread entry attributed to staffA.
            JToken thread = (await Site.PostJson("api/Login/GetCommentsThread", new { Userid = lead, Msgnum = taskA }, leadToken)).Body;
            Assert.Equal("less urgent", (string)thread["CommentsThread"].Single()["Comments"]);
            Assert.Equal(staffA, (string)thread["CommentsThread"].Single()["UserID"]);

            // staffA did not send taskB and it is not staffA's task, so the delete is refused.
            var delete = (await Site.PostJson("api/Login/DeleteTransferMail", new { UserID = staffA, TaskID = taskB }, tokenA)).Body;
            Assert.Equal("No such task of yours", (string)delete["Resp"]);
            // The lead, as sender, may delete it.
            delete = (await Site.PostJson("api/Login/DeleteTransferMail", new { UserID = lead, TaskID = taskB }, leadToken)).Body;
            Assert.Equal("Deleted", (string)delete["Resp"]);
            staff = (await Site.PostJson("api/Login/TransferMailPriorityWiseStaffList", new { Userid = lead }, leadToken)).Body;
            // The high group is still present but its list is now empty.
            Assert.Empty(byName(high)["EmailList"]);
            // The lead's token with staffA's Userid is rejected as an invalid session.
            Assert.Equal("SESSION EXPIRED OR INVALID USER", (string)(await Site.PostJson("api/Login/PriorityList", new { Userid = staffA }, leadToken)).Body);
        }

        [Fact]
        public async Task ProcessSelectedMailsWithTheAiService()
        {
            var box = await Mailbox.New();
            // Two Inbox messages are named by number; each is expected to produce its own line in
            // the services log.
            var request = new { Userid = box.User, Msgnums = new[] { new { Msgnum = "3", Foldername = "Inbox" }, new { Msgnum = "4", Foldername = "Inbox" } } };
            Assert.Equal("Success", (string)await box.Post("Processmail", request));
            Assert.NotNull(await Services.LogLine("testdata: " + box.Table + " mail 3 ai YES taken 1"));
            Assert.NotNull(await Services.LogLine("testdata: " + box.Table + " mail 4 ai YES taken 1"));
            // Another user's Userid with this box's token gets 403 and "Invalid User".
            var (status, body) = await Site.PostJson("api/Login/Processmail", new { Userid = "someone@else.example", Msgnums = request.Msgnums }, box.Token);
            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Equal("Invalid User", (string)body);
        }

        [Fact]
        public async Task RemindersAndQuotesWithTheirContactPersons()
        {
            string user = Db.NewStaff("Pw-rm-1");
            string token = await Site.Token(user, "Pw-rm-1");
            // A new quote ID is "QT", the current year, then a number without a leading zero.
            string quoteNo = (string)(await Site.PostJson("api/Login/GenerateReminderID", new { Userid = user, InputType = "QUOTE" }, token)).Body;
            Assert.Matches("^QT" + DateTime.Now.Year + "[1-9][0-9]*$", quoteNo);

            // The lead's status in call_data is what CheckQuoteID reports below as LeadStatus.
            object lead = Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, status) VALUES ('Meera', 'INTERESTED'); SELECT LAST_INSERT_ID()");
            string subject = Unique("Renewal ");
            // Two reminderfor groups with one person each; the test expects one reminder_details
            // row per group, each with its own QT id.
            var quote = new
            {
                Userid = user, InputType = "QUOTE", EntryType = "PARTY", company = "Kestrel Travels", reminder_date = "2026-12-20", Task_date = "2026-12-22",
                Details = "motor renewal", Reminder_Type = "REPEAT", Rem_Hour = "10", Rem_Min = "30", Freq = "7", Subject = subject, dailyfreq = "0",
                Comments = "", Leadid = lead.ToString(), SendFrom = user,
                reminderfor = new[]
                {
                    new { TaskFor = "Client", reminderpersons = new[] { new { PersonName = "Meera", Mobile = "9000000001", EmailID = "meera@client.example", EmailSentType = "TO" } } },
                    new { TaskFor = "Insurer", reminderpersons = new[] { new { PersonName = "Ravi", Mobile = "9000000002", EmailID = "ravi@insurer.example", EmailSentType = "CC" } } },
                },
            };
            Assert.Equal("Success", (string)(await Site.PostJson("api/Login/GenerateReminders", quote, token)).Body["Resp"]);
            // Ordered by TaskFor, "Client" sorts before "Insurer", so quotes[0] is the client's
            // row and quotes[1] the insurer's.
            string ids = (string)Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(remind_id ORDER BY TaskFor) FROM reminder_details WHERE Subject = @s", ("@s", subject));
            string[] quotes = ids.Split(',');
            Assert.Equal(2, quotes.Distinct().Count());
            Assert.All(quotes, q => Assert.StartsWith("QT" + DateTime.Now.Year, q));
            // For a REPEAT reminder the stop date is expected to be the reminder date plus Freq,
            // here 7 days.
            Assert.Equal("2026-12-27", ((DateTime)Db.Scalar("INSURANCE", "SELECT stopdate FROM reminder_details WHERE remind_id = @q", ("@q", quotes[0]))).ToString("yyyy-MM-dd"));
            // The insurer's person is stored under the insurer group's own id.
            Assert.Equal("ravi@insurer.example", Db.Scalar("INSURANCE", "SELECT email FROM reminder_person WHERE remind_id = @q", ("@q", quotes[1])));

            // Looked up as a QUOTE, the id shows the record status OPEN and the linked lead's
            // status.
            JToken found = (await Site.PostJson("api/Login/CheckQuoteID", new { Userid = user, RecordID = quotes[0], InputType = "QUOTE" }, token)).Body;
            Assert.Equal("OPEN", (string)found["LeadStatus"].Single()["status"]);
            Assert.Equal("INTERESTED", (string)found["LeadStatus"].Single()["LeadStatus"]);
            // The same id looked up as a REMINDER finds nothing.
            Assert.Empty((await Site.PostJson("api/Login/CheckQuoteID", new { Userid = user, RecordID = quotes[0], InputType = "REMINDER" }, token)).Body["LeadStatus"]);

            // A JObject copy, so changing fields leaves quote untouched.
            var other = JObject.FromObject(quote);
            // A STAFF entry type still answers "Success" but stores no rows.
            other["EntryType"] = "STAFF";
            other["Subject"] = subject + " staff";
            Assert.Equal("Success", (string)(await Site.PostJson("api/Login/GenerateReminders", other, token)).Body["Resp"]);
            Assert.Equal(0L, Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM reminder_details WHERE Subject = @s", ("@s", subject + " staff")));
            other["EntryType"] = "PARTY";
            // A TASK input type with a PARTY entry also answers "Success" and stores nothing under
            // this subject.
            other["InputType"] = "TASK";
            Assert.Equal("Success", (string)(await Site.PostJson("api/Login/GenerateReminders", other, token)).Body["Resp"]);
            Assert.Equal(0L, Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM reminder_details WHERE Subject = @s", ("@s", subject + " staff")));
        }

        [Fact]
        public async Task SignatureLeadTemplateAndSuppliersForAMail()
        {
            string user = Db.NewStaff("Pw-ca-1");
            string token = await Site.Token(user, "Pw-ca-1");
            // The signature row is written directly, and GetSignature returns it inside a
            // one-element Signature array.
            Db.Scalar("INSURANCE", "INSERT INTO EmailSignature (UserID, Signature) VALUES (@u, '<p>Asha Rao, Accounts</p>')", ("@u", user));
            JToken signature = (await Site.PostJson("api/Login/GetSignature", new { Userid = user }, token)).Body;
            Assert.Equal("<p>Asha Rao, Accounts</p>", (string)signature["Signature"].Single()["Signature"]);

            // The ampersand in the name checks that the template HTML-escapes cell values.
            object lead = Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1, lead_type, status) VALUES ('Das & Sons', '9811111111', 'MOTOR', 'NEW'); SELECT LAST_INSERT_ID()");
            JToken template = (await Site.PostJson("api/Login/GetLeadTemplateForMail", new { Userid = user, RecordID = lead.ToString() }, token)).Body;
            Assert.Equal("<table border='1'><tr><th>Lead ID</th><th>Name</th><th>Phone</th><th>Lead Type</th><th>Status</th></tr>" +
                "<tr><td>" + lead + "</td><td>Das &amp; Sons</td><td>9811111111</td><td>MOTOR</td><td>NEW</td></tr></table>", (string)template["Resp"]);

            // Unique product types and supplier ids keep the grouping below limited to this test's
            // rows.
            string motor = Unique("MOTOR"), health = Unique("HEALTH"), a = Unique("A"), b = Unique("B"), c = Unique("C");
            Db.Scalar("INSURANCE", "INSERT INTO insurance_products (producttype, productname) VALUES (@m, 'Car'), (@m, 'Bike'), (@h, 'Family floater')", ("@m", motor), ("@h", health));
            // One supplier name in two motor branches (a and b) and one health supplier (c);
            // branch b gets no persons.
            Db.Scalar("INSURANCE", "INSERT INTO insurance_suppliers (supid, supname, supbranch, productname) VALUES (@a, 'Acme General', 'Pune', @m), (@b, 'Acme General', 'Delhi', @m), (@c, 'Bright Health', 'Mumbai', @h)",
                ("@a", a), ("@b", b), ("@c", c), ("@m", motor), ("@h", health));
            // Branch a has two Claims persons and one Sales person; branch c has one Claims
            // person.
            Db.Scalar("INSURANCE", "INSERT INTO supplier_persons (supid, department, personemail, personname, EmailSentType, PersonPhone) VALUES " +
                "(@a, 'Claims', 'p1@acme.example', 'Priya', 'TO', '1'), (@a, 'Claims', 'p2@acme.example', 'Karan', 'CC', '2'), (@a, 'Sales', 'p3@acme.example', 'Lata', 'TO', '3'), (@c, 'Claims', 'h1@bright.example', 'Omar', 'TO', '4')",
                ("@a", a), ("@c", c));
            // The answer nests products, product types, product names and suppliers grouped by
            // name, branches, departments and then persons.
            JToken suppliers = (await Site.PostJson("api/Login/GetSuppliers", new { Userid = user, InputType = "insurance" }, token)).Body;
            JToken types = suppliers["products"].Single()["productTypes"];
            JToken motorType = types.Single(t => (string)t["producttype"] == motor);
            // Product names come back in insert order.
            Assert.Equal(new[] { "Car", "Bike" }, motorType["productNames"].Select(p => (string)p["ProdName"]));
            JToken acme = motorType["suppliers"].Single();
            // The two branches under the same supplier name are counted together.
            Assert.Equal(2, (int)acme["BranchCountNew"]);
            JToken pune = acme["branches"].Single(br => (string)br["SupID"] == a);
            Assert.Equal(new[] { "Claims", "Sales" }, pune["departmentTypes"].Select(d => (string)d["DepartmentName"]));
            Assert.Equal(new[] { "Priya", "Karan" }, pune["departmentTypes"][0]["suppliersperson"].Select(p => (string)p["PersonName"]));
            Assert.Equal("Omar", (string)types.Single(t => (string)t["producttype"] == health)["suppliers"].Single()["branches"].Single()["departmentTypes"].Single()["suppliersperson"].Single()["PersonName"]);
            // An input type with no matching products gives an empty products list.
            Assert.Empty((await Site.PostJson("api/Login/GetSuppliers", new { Userid = user, InputType = "TRAVEL" }, token)).Body["products"]);
        }
    }
}
