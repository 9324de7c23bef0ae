using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // A signed-in user with a mailbox of its own: an EmailList row naming a fresh inbox table (made like
    // EmailHtml's Inbox), which is its sent table too, and the mailbox's login on the IMAP server.
    public class Mailbox
    {
        /// <summary>
        /// User is the login for the token and the EmailList userid; Table names both the inbox
        /// table and its _files companion.
        /// </summary>
        public string User, Token, Table;

        /// <summary>
        /// With userid given, the staff row is inserted directly as an ADMINISTRATOR with the fixed
        /// password; otherwise Db.NewStaff makes one. Either way the token is fetched with
        /// Pw-mail-1, so both paths must keep that password. The table name is "inbox_" plus 10 hex
        /// characters of a new GUID, so each call gets a table of its own.
        /// </summary>
        public static async Task<Mailbox> New(bool markReadOnOpen = true, string mailType = "0", string userid = null)
        {
            string user = userid ?? Db.NewStaff("Pw-mail-1");
            if (userid != null)
                Db.Scalar("INSURANCE", "INSERT INTO staff (userid, password, usertype) VALUES (@u, 'Pw-mail-1', 'ADMINISTRATOR')", ("@u", userid));
            var box = new Mailbox { User = user, Token = await Site.Token(user, "Pw-mail-1"), Table = "inbox_" + Guid.NewGuid().ToString("N").Substring(0, 10) };
            AddMailbox(user, box.Table, mailType);
            // A permission row holding the user turns on marking mails read when GetMessageDetails
            // opens them; without it they stay unread.
            if (markReadOnOpen) Db.Scalar("INSURANCE", "INSERT INTO permission (MailReadonOpen) VALUES (@u)", ("@u", user));
            return box;
        }

        /// <summary>
        /// Registers emailId as a mailbox whose inbox and sent table are both the given table. The
        /// table and its _files table are copied from Inbox and Inbox_files only when they are
        /// missing, so a second mailbox can share an existing table. The login is appended to the
        /// mail server's users file, lowercased, with the fixed mail password.
        /// </summary>
        public static void AddMailbox(string emailId, string table, string mailType)
        {
            Db.Scalar("INSURANCE", "INSERT INTO EmailList (userid, EmailPass, InboxTable, SentTable, MailType) VALUES (@u, 'Mail-pw-1', @t, @t, @m)",
                ("@u", emailId), ("@t", table), ("@m", mailType));
            Db.Scalar("EmailHtml", $"CREATE TABLE IF NOT EXISTS {table} LIKE Inbox");
            Db.Scalar("EmailHtml", $"CREATE TABLE IF NOT EXISTS {table}_files LIKE Inbox_files");
            File.AppendAllText(Path.Combine(Site.Root, ".run", "mail", "users"), emailId.ToLowerInvariant() + ":{PLAIN}Mail-pw-1\n");
        }

        // A mail as the mail sync stores it, its HTML body through the stand-in's COMPRESS.
        public void Mail(int msgnum, string folder, string subject, string text, string date = "2026-03-01 10:00", string from = "Ann <ann@vendor.example>",
            bool starred = false, string group = "", string tag = null, string html = null)
        {
            // Stores the HTML body as UTF-16LE bytes compressed by gzip_compress, so readers must
            // decompress and decode it. With no html given, the body is the text wrapped in
            // <p>…</p>, which is what the detail tests expect back. TOMAIL is always the box's
            // user.
            Db.Scalar("EmailHtml", $"INSERT INTO {Table} (MSGNUM, FolderPath, SUBJECT, FROMMAIL, TOMAIL, MAILDATE, TEXTBODY, IsStarred, Groupnum, VendorTag, HTMLBODY_BIN) " +
                "VALUES (@n, @f, @s, @from, @to, @d, @t, @star, @g, @tag, sqlserver.gzip_compress(CAST(CONVERT(@html USING utf16le) AS BINARY)))",
                ("@n", msgnum), ("@f", folder), ("@s", subject), ("@from", from), ("@to", User), ("@d", date), ("@t", text), ("@star", starred),
                ("@g", group), ("@tag", tag), ("@html", html ?? "<p>" + text + "</p>"));
        }

        /// <summary>
        /// Returns the first row's value when the same MSGNUM exists in more than one folder, for
        /// example an Inbox mail and a Drafts mail both numbered 1.
        /// </summary>
        public object Column(string column, int msgnum) => Db.Scalar("EmailHtml", $"SELECT {column} FROM {Table} WHERE MSGNUM = @n", ("@n", msgnum));

        /// <summary>
        /// Posts to api/Login/&lt;route&gt; with the box's token and returns only the parsed body,
        /// so a route that answers with a bare string yields a string token.
        /// </summary>
        public async Task<JToken> Post(string route, object body) => (await Site.PostJson("api/Login/" + route, body, Token)).Body;

        /// <summary>
        /// Builds the request body used by the FilterEmails family, DeleteBulkMail and
        /// UpdateMailTagBulkCondition. The From, To/CC and Subject searches are always left empty.
        /// </summary>
        public object Filter(string folder, string words = "", string start = "", string end = "", bool starred = false) => new
        {
            Userid = User, MailFolderName = folder, SearchWords = words, StartDate = start, EndDate = end, IsStarredMail = starred,
            SearchByFrom = "", SearchByTo_CC = "", SearchSubject = ""
        };
    }

    public class MailboxTests
    {
        [Fact]
        public async Task ReadAndSearchTheMailbox()
        {
            var box = await Mailbox.New();
            // Mails 1 and 2 share group g1 and a subject thread; mail 3 sits in its own Airline
            // folder with the Airline vendor tag.
            box.Mail(1, "Inbox", "Fares for March", "quarterly invoice attached", group: "g1");
            box.Mail(2, "Inbox", "Re: Fares for March", "thanks", "2026-03-02 10:00", group: "g1");
            box.Mail(3, "Airline", "Ticket issued", "pnr ready", "2026-03-03 10:00", tag: "Airline");
            Db.Scalar("EmailHtml", $"INSERT INTO {box.Table}_files (MSGNUM, FolderPath, filename, FILEPATH, FileSize) VALUES (1, 'Inbox', 'fares.pdf', 'att/fares.pdf', '12')");
            // Maps the Airline tag to this user, which the tabbed filters below are expected to
            // show as a second tab.
            Db.Scalar("EmailHtml", "INSERT INTO EmailViewTagsMapping (Userid, TagName) VALUES (@u, 'Airline')", ("@u", box.User));

            JToken list = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Inbox", PageNumber = 0 });
            // Only the two Inbox mails count; they are listed newest first by date, so 2 comes
            // before 1.
            Assert.Equal(2, (int)list["MailCount"]);
            Assert.Equal(new[] { "2", "1" }, list["emailLists"].Select(m => (string)m["MSGNUM"]));
            Assert.Equal("ann@vendor.example,", (string)list["emailLists"][1]["FROMMAIL"]);
            JToken conversation = await box.Post("GetEmailConversationView", new { Userid = box.User, MailboxType = "Inbox", PageNumber = 0 });
            Assert.Equal("g1", (string)conversation["emailLists"][0]["GroupNum"]);

            JToken opened = await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "Inbox", Msgnum = "1" });
            Assert.Equal("<p>quarterly invoice attached</p>", (string)opened["HtmlBodyPath"]);
            Assert.Equal("http://127.0.0.1:18090/files/att/fares.pdf", (string)opened["Attachments"][0]["DownloadURL"]);
            // Opening the mail marked it read because Mailbox.New inserted the permission row by
            // default.
            Assert.Equal(true, box.Column("mailread", 1));
            JToken thread = await box.Post("GetMessageDetailsConversation", new { Userid = box.User, FolderName = "Inbox", Msgnum = "2", Subject = "Re: Fares for March", GroupNum = "g1" });
            Assert.Equal(new[] { "2", "1" }, thread["MessageResponses"].Select(m => (string)m["Msgnum"]));

            JToken found = await box.Post("FilterEmails", box.Filter("Inbox", "invoice"));
            Assert.Equal("1", (string)found["emailLists"].Single()["MSGNUM"]);
            // The ENC routes answer with a string, which Envelope.Open turns back into JSON text
            // before parsing.
            JToken sealedFound = JToken.Parse(Envelope.Open((string)(await box.Post("FilterEmailsENC", box.Filter("Inbox", "thanks")))));
            Assert.Equal("2", (string)sealedFound["emailLists"].Single()["MSGNUM"]);
            JToken tabs = JToken.Parse(Envelope.Open((string)(await box.Post("FilterEmailsENCv2_Working", box.Filter("Inbox")))));
            // The _Working variant labels the first tab Primary; its count of 2 is the two Inbox
            // mails.
            Assert.Equal(new[] { "Primary", "Airline" }, tabs["emaildata"].Select(t => (string)t["TabName"]));
            Assert.Equal(2, (int)tabs["emaildata"][0]["displayEmails"]["MailCount"]);
            JToken tabs2 = JToken.Parse(Envelope.Open((string)(await box.Post("FilterEmailsENCv2", box.Filter("Inbox")))));
            // The other variant names the first tab Inbox and returns each tagged mail's HTML body
            // as Bodyhtml.
            Assert.Equal(new[] { "Inbox", "Airline" }, tabs2["emaildata"].Select(t => (string)t["TabName"]));
            Assert.Equal("<p>pnr ready</p>", (string)tabs2["emaildata"][1]["displayEmails"]["emailLists"].Single()["Bodyhtml"]);

            JToken folders = null;
            // The folder list may not yet hold both folders, so this polls up to 20 times; after
            // the last try it asserts whatever came back.
            for (int i = 0; i < 20 && (folders == null || folders["mailfoldername"].Count() < 2); i++)
                folders = await box.Post("GetMailFolderList", new { Userid = box.User });
            Assert.Equal(new[] { "Inbox", "Airline" }, folders["mailfoldername"].Select(f => (string)f["FolderName"]));
            Assert.NotNull(await Services.LogLine("mailsync: " + box.User));

            // The table name keeps the stored file path unique to this test.
            string stored = "MAILHTMLBODY/" + box.Table + ".html";
            await new System.Net.Http.HttpClient().PutAsync("http://127.0.0.1:18090/files/" + stored, new System.Net.Http.StringContent("<h1>Stored</h1>"));
            JToken body = await box.Post("ViewhtmlBody", new { Userid = box.User, Filepath = stored });
            Assert.Equal("<h1>Stored</h1>", (string)body["HtmlString"]);
            box.Mail(4, "Inbox", "Long mail", "long", html: stored);
            // Two identical requests are expected to answer differently: the first gives the
            // file's URL, the second its content. These two lines must stay in this order.
            Assert.Equal("http://127.0.0.1:18090/files/" + stored, (string)(await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "Inbox", Msgnum = "4" }))["HtmlBodyPath"]);
            Assert.Equal("<h1>Stored</h1>", (string)(await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "Inbox", Msgnum = "4" }))["HtmlBodyPath"]);
        }

        [Fact]
        public async Task OrganiseMailsAndFolders()
        {
            var box = await Mailbox.New();
            box.Mail(1, "Inbox", "Old offer", "offer");
            box.Mail(2, "Inbox", "Project plan", "plan");
            box.Mail(3, "Inbox", "Minutes", "minutes");
            // Joins the user's folder paths in Recnumber order for one IsActive value ("1" or
            // "0"), for example "Archive".
            string folders(string active) => string.Join(",", Db.Scalar("EmailHtml",
                "SELECT GROUP_CONCAT(FolderPath ORDER BY Recnumber) FROM MailFolderPath WHERE Userid = @u AND IsActive = @a", ("@u", box.User), ("@a", active)));

            Assert.Equal("Success", (string)await box.Post("DeleteEmail", new { userid = box.User, delEmailLists = new[] { new { Msgnum = "1", MailFolderName = "Inbox" } } }));
            // Deleting a mail moves it to Deleted Items rather than removing its row.
            Assert.Equal("Deleted Items", box.Column("FolderPath", 1));
            Assert.Equal("Created", (string)(await box.Post("CreateMailFolder", new { userid = box.User, Folderpath = "Projects" }))["Message"]);
            Assert.Equal("Success", (string)await box.Post("ShiftEmail", new { userid = box.User, shiftmaillist = new[] { new { Msgnum = "2", OldMailFolderName = "Inbox", NewMailFolderName = "Projects" } } }));
            Assert.Equal("Projects", box.Column("FolderPath", 2));
            await box.Post("MoveMailFolder", new { userid = box.User, Oldfolderpath = "Projects", Newfolderpath = "Archive" });
            Assert.Equal("Archive", box.Column("FolderPath", 2));
            // The move renamed the folder row as well as the mails in it, so only Archive is
            // active.
            Assert.Equal("Archive", folders("1"));
            Assert.Equal("Deleted..", (string)(await box.Post("DeleteMailFolder", new { userid = box.User, Folderpath = "Archive" }))["Message"]);
            // Deleting the folder sends its mails to Deleted Items and keeps the folder row, now
            // inactive; mail 3 in Inbox is untouched.
            Assert.Equal("Deleted Items", box.Column("FolderPath", 2));
            Assert.Equal("Archive", folders("0"));
            Assert.Equal("Inbox", box.Column("FolderPath", 3));
        }

        [Fact]
        public async Task AGmailMailboxDeletesToItsOwnTrash()
        {
            var box = await Mailbox.New();
            string gmail = "drararels" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@gmail.example";
            // Registers a second, MailType "1" mailbox under a random address that shares the
            // box's table. Passing its address as EmailID switches deletes to that mailbox's
            // folder names.
            Mailbox.AddMailbox(gmail, box.Table, "1");
            box.Mail(1, "Inbox", "Hello", "hi");
            await box.Post("DeleteEmail", new { userid = box.User, EmailID = gmail, delEmailLists = new[] { new { Msgnum = "1", MailFolderName = "Inbox" } } });
            // The shift below names Deleted Items as the old folder while the mail sits in
            // [Gmail]/Trash, and it is still expected to move.
            Assert.Equal("[Gmail]/Trash", box.Column("FolderPath", 1));
            await box.Post("ShiftEmail", new { userid = box.User, EmailID = gmail, shiftmaillist = new[] { new { Msgnum = "1", OldMailFolderName = "Deleted Items", NewMailFolderName = "Receipts" } } });
            Assert.Equal("Receipts", box.Column("FolderPath", 1));
            await box.Post("DeleteMailFolder", new { userid = box.User, EmailID = gmail, Folderpath = "Receipts" });
            // Deleting the folder for this mailbox is expected to move its mails to Trash, without
            // the [Gmail]/ prefix.
            Assert.Equal("Trash", box.Column("FolderPath", 1));
            box.Mail(2, "Inbox", "Hello again", "hi");
            // Without EmailID, the same user's delete is expected to fall back to Deleted Items.
            await box.Post("DeleteEmail", new { userid = box.User, delEmailLists = new[] { new { Msgnum = "2", MailFolderName = "Inbox" } } });
            Assert.Equal("Deleted Items", box.Column("FolderPath", 2));
        }

        [Fact]
        public async Task TagDraftStarAndReadLog()
        {
            // A fixed userid takes the branch in Mailbox.New that inserts the staff row directly.
            var box = await Mailbox.New(userid: "admin.one@company-a.example");
            box.Mail(1, "Inbox", "Fares for March", "fares", "2026-03-01 10:00");
            box.Mail(2, "Inbox", "RE: Fares for March", "more fares", "2026-03-02 10:00");
            box.Mail(3, "Inbox", "Hotel voucher", "voucher", "2026-03-03 10:00", "Hal <desk@hotel.example>", starred: true);

            var tag = await box.Post("UpdateMailTag", new { Userid = box.User, Msgnum = "1", FolderName = "Inbox", VendorName = "IndiGo", VendorTag = "Airline", MappingType = "Ticket", RecordID = "77" });
            Assert.Equal("Success", (string)tag["Resp"]);
            // Tagging mail 1 is expected to tag mail 2 as well, whose subject is the same thread
            // with an RE: prefix. The count of 2 mapped rows below confirms both.
            Assert.Equal("Airline", box.Column("VendorTag", 1));
            Assert.Equal("Airline", box.Column("VendorTag", 2));
            Assert.Equal(2L, Db.Scalar("EmailHtml", "SELECT COUNT(*) FROM MappedEmails WHERE UserID = @u AND VendorName = 'IndiGo'", ("@u", box.User)));
            await box.Post("UpdateMailTagBulk", new { Userid = box.User, vendorreq = new[] { new { Msgnum = "3", FolderName = "Inbox", VendorName = "Taj", VendorTag = "Hotel", MappingType = "Stay" } } });
            Assert.Equal("Taj", box.Column("VendorName", 3));
            Assert.Equal("Success", (string)(await box.Post("UpdateMailTagBulkCondition", box.Filter("Inbox")))["Resp"]);

            Assert.Equal("Success", (string)await box.Post("UpdateStaredMail", new { UserID = box.User, Msgnum = "1", Foldername = "Inbox", IsStarred = true }));
            Assert.Equal(true, box.Column("IsStarred", 1));
            Assert.Equal("Saved", (string)(await box.Post("SaveDraftMail", new { Userid = box.User, Tomail = "a@b.example", CCMail = "", BCCMail = "", Subject = "Draft one", BodyString = "first" }))["Resp"]);
            // A second save that passes Msgnum 1 is expected to overwrite that draft's body rather
            // than add a new draft.
            await box.Post("SaveDraftMail", new { Userid = box.User, Msgnum = "1", Tomail = "a@b.example", CCMail = "", BCCMail = "", Subject = "Draft one", BodyString = "second" });
            Assert.Equal("second", Db.Scalar("EmailHtml", $"SELECT TEXTBODY FROM {box.Table} WHERE FolderPath = 'Drafts' AND MSGNUM = 1"));

            Assert.Equal("Success", (string)(await box.Post("DeleteBulkMail", box.Filter("Inbox", starred: true)))["Resp"]);
            // The starred filter is expected to deactivate mails 1 (starred above) and 3 (starred
            // when seeded). Mail 2 stays active, giving false, true, false.
            Assert.Equal(new object[] { false, true, false }, new[] { 1, 2, 3 }.Select(n => box.Column("IsActive", n)));

            await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "Inbox", Msgnum = "2" });
            JToken log = null;
            // The read log is written after the open returns. This polls every 100 ms, at most 20
            // times, about 2 seconds in all.
            for (int i = 0; i < 20 && (log == null || !log["MailLogs"].Any()); i++)
            {
                await Task.Delay(100);
                log = await box.Post("GetMailReadLog", new { UserID = box.User, Foldername = "Inbox", Msgnum = "2" });
            }
            Assert.Equal("Mail Open", (string)log["MailLogs"].Single()["Remarks"]);
            var other = await Mailbox.New();
            // A different user asking for the same folder and number gets an empty log, so logs
            // are kept per user.
            Assert.Empty((await other.Post("GetMailReadLog", new { UserID = other.User, Foldername = "Inbox", Msgnum = "2" }))["MailLogs"]);
        }

        [Fact]
        public async Task ListsPagePastTheFirstPageAndFilterByDateWordAndStar()
        {
            var box = await Mailbox.New();
            // Mail n is dated 2026-02-n. Every third mail (3, 6, …, 27, nine mails) says "invoice
            // due", and every ninth (9, 18, 27) is starred.
            for (int n = 1; n <= 27; n++)
                box.Mail(n, "Inbox", "Mail " + n, n % 3 == 0 ? "invoice due" : "hello", $"2026-02-{n:00} 09:00", starred: n % 9 == 0);
            JToken first = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Inbox", PageNumber = 0 });
            Assert.Equal(25, first["emailLists"].Count());
            // 27 mails at 25 a page give two pages; the second holds the two oldest, 2 and 1.
            Assert.Equal(2, (int)first["TotalPages"]);
            JToken second = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Inbox", PageNumber = 1 });
            Assert.Equal(new[] { "2", "1" }, second["emailLists"].Select(m => (string)m["MSGNUM"]));

            JToken dated = await box.Post("FilterEmails", box.Filter("Inbox", start: "2026-02-10", end: "2026-02-13"));
            // Mail 13, sent at 09:00 on the end date, is expected to be left out, so the range
            // ends before that time.
            Assert.Equal(new[] { "12", "11", "10" }, dated["emailLists"].Select(m => (string)m["MSGNUM"]));
            JToken words = await box.Post("FilterEmails", box.Filter("Inbox", "invoice due", "2026-02-01", "2026-02-28"));
            Assert.Equal(9, (int)words["MailCount"]);
            JToken stars = await box.Post("FilterEmails", box.Filter("Inbox", starred: true));
            Assert.Equal(new[] { "27", "18", "9" }, stars["emailLists"].Select(m => (string)m["MSGNUM"]));
        }

        [Fact]
        public async Task AMailOpenedByAUserWithoutThePermissionStaysUnread()
        {
            var box = await Mailbox.New(markReadOnOpen: false);
            box.Mail(1, "Inbox", "Private", "secret");
            JToken opened = await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "Inbox", Msgnum = "1" });
            Assert.Equal("Private", (string)opened["Subject"]);
            // Without the permission row the mail is still returned, but mailread stays false.
            Assert.Equal(false, box.Column("mailread", 1));
            JToken other = await box.Post("GetMessageDetails", new { Userid = "someone@else.example", FolderName = "Inbox", Msgnum = "1" });
            // A Userid that doesn't match the token's user is expected to get this error message.
            Assert.Equal("Invalid Userid Please Check the Userid", (string)other["ErrorMessage"]);
        }

        [Fact]
        public async Task AMailSentToItselfIsSyncedIntoInboxAndSentAndItsAttachmentFetchedFromTheMailServer()
        {
            var box = await Mailbox.New();
            // The mail server keeps sent mail as files in the user's Sent Items "cur" directory,
            // so a file appearing there shows the send went through.
            string file = box.Table + ".txt", sent = Path.Combine(Site.Root, ".run", "mail", box.User, ".Sent Items", "cur");
            await box.Post("SendEmail", new { Userid = box.User, To = box.User, CC = "", BCC = "", Subject = "Statement", BodyText = "<p>see attached</p>",
                Attachments = new[] { new { Filename = file, base64string = "data:text/plain;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("balance 42")) } } });
            // Waits up to 100 × 100 ms for the sent file, then polls the inbox up to 100 times for
            // the synced copy.
            for (int i = 0; i < 100 && !(Directory.Exists(sent) && Directory.GetFiles(sent).Any()); i++)
                await Task.Delay(100);
            JToken list = null;
            for (int i = 0; i < 100 && (list == null || !list["emailLists"].Any()); i++)
                list = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Inbox", PageNumber = 0 });
            JToken mail = list["emailLists"].Single();
            Assert.Equal(box.User + ",", (string)mail["FROMMAIL"]);
            JToken opened = await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = (string)mail["FolderName"], Msgnum = (string)mail["MSGNUM"] });
            Assert.Equal("<p>see attached</p>", ((string)opened["HtmlBodyPath"]).TrimEnd());
            // The attachment is fetched back from its download URL and must carry the original
            // decoded text.
            Assert.Equal("balance 42", await new System.Net.Http.HttpClient().GetStringAsync((string)opened["Attachments"].Single()["DownloadURL"]));
            JToken sentList = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Sent Items", PageNumber = 0 });
            Assert.Equal("Statement", (string)sentList["emailLists"].Single()["SUBJECT"]);

            JToken thread = await box.Post("GetMessageDetailsConversation", new { Userid = box.User, FolderName = (string)mail["FolderName"], Msgnum = (string)mail["MSGNUM"], Subject = "Statement" });
            JToken attachment = thread["MessageResponses"].Single()["Attachments"].Single();
            // The conversation view is expected to copy the attachment into the hosting FILES
            // directory and link it under the public FILES path.
            Assert.Equal("https://logpanel.example/FILES/" + file, (string)attachment["DownloadLink2"]);
            Assert.Equal("balance 42", File.ReadAllText(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES", file)));
        }

        [Fact]
        public async Task TransferredMailsAreListedAndOpenedFromTransferEmails()
        {
            var box = await Mailbox.New();
            // The two statements return the new row's id, which serves as the task id for the file
            // row and as Msgnum below.
            object task = Db.Scalar("EmailHtml", "INSERT INTO TransferEmails (SenderID, RecEmail, Priority, SUBJECT, TEXTBODY, HTMLBODY, MAILDATE, TransferTime, EndTime) " +
                "VALUES ('lead@firm.example', @u, 'High', 'Check fares', 'please check', '<p>please check</p>', '2026-03-01', '2026-03-02 09:00', '2026-03-05 18:00'); SELECT LAST_INSERT_ID()", ("@u", box.User));
            Db.Scalar("EmailHtml", "INSERT INTO TransferEmail_Files (TaskID, SenderID, RecEmail, filename, FILEPATH) VALUES (@t, 'lead@firm.example', @u, 'brief.pdf', 'tasks/brief.pdf')", ("@t", task), ("@u", box.User));
            JToken list = await box.Post("GetMailList", new { Userid = box.User, MailboxType = "Inbox", IsTransfer = true, Priority = "High" });
            Assert.Equal("2026-03-05 18:00:00", (string)list["emailLists"].Single()["Endtime"]);
            // For transfers the priority, here High, takes the place of the folder name.
            JToken opened = await box.Post("GetMessageDetails", new { Userid = box.User, FolderName = "High", Msgnum = task.ToString(), IsTransfer = true });
            Assert.Equal("<p>please check</p>", (string)opened["HtmlBodyPath"]);
            Assert.Equal("brief.pdf", (string)opened["Attachments"].Single()["Filename"]);
        }
    }
}
