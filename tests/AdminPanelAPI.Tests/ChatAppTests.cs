/*
 * Runs the chat app's routes over HTTP, with every request sealed into an EncryptedData field and
 * every answer's EncryptedData opened back into JSON by the Chat helper. Users come from
 * Db.NewStaff, get a first name through SignedIn and a bearer token from Site.Token. Signup makes
 * its user through the route itself, using an OTP read from the database. Each test uses fresh
 * users, GUID-based names or random numbers so that its rows stay apart from those of other tests
 * and runs. Results are checked in the answers, in later history or profile calls, and in rows
 * read straight from INSURANCE.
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
    // The chat app's routes (ChatAppController): sealed requests, sealed answers, rows in INSURANCE and CommonDB_For_UI.
    public class ChatAppTests
    {
        /// <summary>
        /// A few bytes as Base64, used as the content of each IMAGE upload.
        /// </summary>
        private static readonly string Png = Convert.ToBase64String(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 });

        /// <summary>
        /// The request object is serialized to JSON and sealed into EncryptedData, and the answer's
        /// EncryptedData is opened and parsed. The token is optional because signup and page
        /// content are called without one.
        /// </summary>
        private static async Task<(HttpStatusCode Status, JObject Answer)> Chat(string path, object request, string token = null)
        {
            var (status, body) = await Site.PostJson(path, new { EncryptedData = Envelope.Seal(JsonConvert.SerializeObject(request)) }, token);
            return (status, JObject.Parse(Envelope.Open((string)body["EncryptedData"])));
        }

        private static async Task<(string Userid, string Token)> SignedIn(string name)
        {
            // Every user made here shares one password, which the token request below reuses.
            string userid = Db.NewStaff("Pw-chat-1");
            // Firstname becomes the given name with LastName empty, so routes that show a person's
            // name give exactly that name.
            Db.Scalar("INSURANCE", "UPDATE staff SET Firstname = @n, LastName = '' WHERE userid = @u", ("@n", name), ("@u", userid));
            return (userid, await Site.Token(userid, "Pw-chat-1"));
        }

        /// <summary>
        /// An empty otp asks for a code. Repeating the request with the code stored in ChatSignups
        /// completes the signup.
        /// </summary>
        private static object SignUpRequest(string email, string otp) =>
            new { Fullname = "Neha Verma Shah", EmailID = email, PhoneNumber = "9012345678", Pass = "Pw-signup-1", Confirmpass = "Pw-signup-1", OTP = otp, DeviceToken = "phone-1" };

        [Fact]
        public async Task SignupSendsAnOtpThenMakesAUserWhoCanSignIn()
        {
            // A fresh email for each run, since a second signup with the same email is refused as
            // an existing user.
            string email = "s" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
            var (status, first) = await Chat("api/Signup", SignUpRequest(email, ""));
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("An Authentication Code has been Sent on 9012345678", (string)first["Response"]);
            // The code is read from ChatSignups, where the route stored it after answering that it
            // was sent to the phone number.
            string otp = (string)Db.Scalar("INSURANCE", "SELECT OTP FROM ChatSignups WHERE EmailID = @e", ("@e", email));

            var (_, verified) = await Chat("api/Signup", SignUpRequest(email, otp));
            Assert.Equal("OTP Verified", (string)verified["Response"]);
            // The new staff row uses the email as its userid. A three-word full name leaves its
            // last two words as LastName, and the device token is kept as given.
            Assert.Equal("Verma Shah", Db.Scalar("INSURANCE", "SELECT LastName FROM staff WHERE userid = @e", ("@e", email)));
            Assert.Equal("phone-1", Db.Scalar("INSURANCE", "SELECT DeviceToken FROM staff WHERE userid = @e", ("@e", email)));
            // The user made by signup can sign in with the signup password.
            Assert.NotNull(await Site.Token(email, "Pw-signup-1"));

            // A third request with the same email is refused whatever the OTP field holds.
            Assert.Equal("User Already Exist", (string)(await Chat("api/Signup", SignUpRequest(email, ""))).Answer["Response"]);
        }

        [Fact]
        public async Task SignupWithAWrongOtpMakesNoUserAndMismatchedPasswordsAreRefused()
        {
            string email = "s" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.com";
            await Chat("api/Signup", SignUpRequest(email, ""));
            string otp = (string)Db.Scalar("INSURANCE", "SELECT OTP FROM ChatSignups WHERE EmailID = @e", ("@e", email));
            // Picks whichever of two fixed codes differs from the stored one, so the code sent is
            // wrong whatever the server generated.
            await Chat("api/Signup", SignUpRequest(email, otp == "123456" ? "654321" : "123456"));
            // COUNT(*) comes back as a long, hence 0L; no staff row may exist after a wrong code.
            Assert.Equal(0L, Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM staff WHERE userid = @e", ("@e", email)));
            Assert.Null(await Site.Token(email, "Pw-signup-1"));

            // Pass and Confirmpass differ, and the answer says so.
            var (_, answer) = await Chat("api/Signup", new { Fullname = "Neha", EmailID = email, PhoneNumber = "1", Pass = "a", Confirmpass = "b" });
            Assert.Equal("Password Do Not Match", (string)answer["Response"]);
        }

        [Fact]
        public async Task ProfileShowsTheFieldsAndUpdateprofileChangesThem()
        {
            var (userid, token) = await SignedIn("Kiran");
            string section = "Sec-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Three fields under a section name unique to this run: two in a Basic tab and one in
            // a Status tab, each naming the staff column it shows.
            Db.Scalar("INSURANCE", "INSERT INTO MobileProfileFields (GroupName, Nestedtab, colname, Fieldname, FieldType) VALUES " +
                "(@s, 'Basic', 'Firstname', 'First name', 'TEXT'), (@s, 'Basic', 'ProfileImgURL', 'Photo', 'IMAGE'), (@s, 'Status', 'ProfileStatus', 'Status', 'TEXT')", ("@s", section));
            // Fieldid is generated by the table, and Updateprofile addresses a field by it.
            long statusField = Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT Fieldid FROM MobileProfileFields WHERE GroupName = @s AND colname = 'ProfileStatus'", ("@s", section)));

            // The value carries a comma and an apostrophe and must come back unchanged.
            var (status, updated) = await Chat("api/Chat/Updateprofile", new { Userid = userid, Fieldsdata = new[] { new { FieldID = statusField, FieldValue = "On leave, it's Friday" } } }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Success", (string)updated["Response"]);

            var (_, profile) = await Chat("api/Chat/GetUserProfile", new { Userid = userid }, token);
            var mine = profile["ProfileSections"].Single(s => (string)s["SectionName"] == section);
            // Nested sections come in the order Basic then Status. Basic's first item shows the
            // staff Firstname, and Status shows the value just stored.
            Assert.Equal(new[] { "Basic", "Status" }, mine["nestedsections"].Select(n => (string)n["Nestedsectionname"]));
            Assert.Equal("Kiran", (string)mine["nestedsections"][0]["items"][0]["ItemValue"]);
            Assert.Equal("On leave, it's Friday", (string)mine["nestedsections"][1]["items"][0]["ItemValue"]);

            // Asking for the profile of a Userid other than the token's own is refused with an
            // ErrorMsg.
            Assert.Equal("Invalid Userid Please Check the Userid", (string)(await Chat("api/Chat/GetUserProfile", new { Userid = "someone@else" }, token)).Answer["ErrorMsg"]);
        }

        [Fact]
        public async Task GetPageContentListsThePagesComponentsWithTheirImages()
        {
            string page = "Page-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Only the CHAT rows of the page are listed, ordered by SortOrder, so Intro (1) comes
            // before Banner (2) and the OTHER row is left out. Banner's ItemID is the page name,
            // which ties it to both images; Intro's empty ItemID gets none.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ChatPageItems (Product, PageName, ItemType, SortOrder, SubHeading, BodyContent, ItemID) VALUES " +
                "('CHAT', @p, 'Banner', 2, 'Welcome', 'Talk to your team', @p), ('CHAT', @p, 'Intro', 1, '', 'Start here', ''), ('OTHER', @p, 'Hidden', 3, '', '', '')", ("@p", page));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ChatPageImages (LinkID, itemImgURL) VALUES (@p, 'https://img.example/1.png'), (@p, 'https://img.example/2.png')", ("@p", page));

            var (status, answer) = await Chat("api/Chat/GetPageContent", new { PageName = page });
            // Needs no token and answers 200 OK, where the signed-in chat routes answer 201
            // Created.
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(new[] { "Intro", "Banner" }, answer["components"].Select(c => (string)c["ComponentName"]));
            Assert.Empty(answer["components"][0]["Items"]);
            Assert.Equal("Talk to your team", (string)answer["components"][1]["Text"]);
            Assert.Equal(new[] { "https://img.example/1.png", "https://img.example/2.png" }, answer["components"][1]["Items"].Select(i => (string)i["ImageURL"]));
        }

        [Fact]
        public async Task UploadFilesSendsAnImageThatChatHistoryShowsTheReceiver()
        {
            var (sender, senderToken) = await SignedIn("Asha");
            var (receiver, receiverToken) = await SignedIn("Vikram");
            string file = "up-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".png";

            var (status, sent) = await Chat("api/Chat/UploadFiles", new { Senderid = sender, Recid = receiver, MessageType = "IMAGE", Filename = file, Caption = "the plan", Base64string = Png }, senderToken);
            Assert.Equal(HttpStatusCode.Created, status);
            // The file is stored under a name of its own, so a file of the same name sent by another user is kept.
            string stored = ((string)sent["Message"]).Substring("https://chatfiles.example/ChatData/".Length);
            // The stored name ends with an underscore followed by the name the sender gave.
            Assert.EndsWith("_" + file, stored);
            Assert.Equal("Vikram", (string)sent["Receivername"]);
            // The file is written under .run/Hosting/AdminPanelAPI/ChatData below the site root.
            Assert.True(File.Exists(Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "ChatData", stored)));

            // An empty RecID lists every chat of the receiver, and the sender's is the only one.
            var (_, history) = await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = "" }, receiverToken);
            var chat = history["chats"].Single();
            Assert.Equal(sender, (string)chat["ProfID"]);
            Assert.Equal("Asha", (string)chat["Name"]);
            // One unread message, with the caption as the chat's last message.
            Assert.Equal(1, (int)chat["Unreadcnt"]);
            Assert.Equal("the plan", (string)chat["LastMessage"]);
            var message = chat["chatdata"].Single();
            // History gives the message a link built from its ChatID plus .jpg, not the stored
            // name the upload answered with.
            Assert.Equal("https://chatfiles.example/ChatData/" + (string)message["ChatID"] + ".jpg", (string)message["ChatMessage"]);
            Assert.Equal(sender, (string)message["SenderID"]);

            // A FILE message of a .txt is refused with Invalid File Format.
            Assert.Equal("Invalid File Format", (string)(await Chat("api/Chat/UploadFiles", new { Senderid = sender, Recid = receiver, MessageType = "FILE", Filename = "x.txt", Base64string = Convert.ToBase64String(new byte[] { 1, 2, 3 }) }, senderToken)).Answer["ErrorMsg"]);
        }

        /// <summary>
        /// The newest GroupID made by that creator. Each test's creator is a fresh user, so this is
        /// the group the test just made.
        /// </summary>
        private static long GroupOf(string creator) =>
            Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT MAX(GroupID) FROM ChatGroups WHERE CreatedBy = @u", ("@u", creator)));

        [Fact]
        public async Task ManageGroupCreatesAndRenamesAGroupWhoseMembersGetItsMessages()
        {
            var (admin, adminToken) = await SignedIn("Leela");
            var (member, memberToken) = await SignedIn("Omar");
            // Creating lists the members to add. The history below shows the creator as a member
            // too, listed first.
            var (_, created) = await Chat("api/Chat/ManageGroup", new { Userid = admin, PerformOn = "GROUP", ReqType = "CREATE", GroupName = "Launch", GroupDescription = "v2", Groupimage = "g.png", MembersList = new[] { new { MemberID = member, IsAdd = true } } }, adminToken);
            Assert.Equal("Group Created", (string)created["Response"]);
            string group = GroupOf(admin).ToString();
            // UPDATE with the GroupID and an empty member list only renames the group; ErrorCode 0
            // marks success.
            var (_, renamed) = await Chat("api/Chat/ManageGroup", new { Userid = admin, PerformOn = "GROUP", ReqType = "UPDATE", GroupID = group, GroupName = "Launch day", MembersList = new object[0] }, adminToken);
            Assert.Equal(0, (int)renamed["ErrorCode"]);

            // Recid takes the group id, so the upload goes to the group rather than to one user.
            await Chat("api/Chat/UploadFiles", new { Senderid = admin, Recid = group, MessageType = "IMAGE", Filename = "g-" + group + ".png", Caption = "poster", Base64string = Png }, adminToken);
            var (_, history) = await Chat("api/Chat/ChatHistory", new { Userid = member, RecID = group }, memberToken);
            var chat = history["chats"].Single();
            Assert.True((bool)chat["IsGroup"]);
            Assert.Equal("Launch day", (string)chat["Name"]);
            // The new name is shown, and the members are the creator and the added member, in that
            // order.
            Assert.Equal(new[] { admin, member }, chat["GrpDetails"]["GrpMembers"].Select(m => (string)m["MemberID"]));
            Assert.Equal("poster", (string)chat["chatdata"].Single()["Caption"]);
        }

        [Fact]
        public async Task AMemberRemovedFromAGroupLeavesItsListAndOnlyAdminsChangeIt()
        {
            var (admin, adminToken) = await SignedIn("Farah");
            var (member, memberToken) = await SignedIn("Joel");
            var (other, _) = await SignedIn("Uma");
            // A group with two members besides the admin who made it.
            await Chat("api/Chat/ManageGroup", new { Userid = admin, PerformOn = "GROUP", ReqType = "CREATE", GroupName = "Ops", MembersList = new[] { new { MemberID = member, IsAdd = true }, new { MemberID = other, IsAdd = true } } }, adminToken);
            string group = GroupOf(admin).ToString();

            // A plain member trying to remove someone is refused with an ErrorMessage.
            var (_, refused) = await Chat("api/Chat/ManageGroup", new { Userid = member, PerformOn = "MEMBER", GroupID = group, MembersList = new[] { new { MemberID = other, IsRemove = true } } }, memberToken);
            Assert.Equal("Only a group admin can change its members", (string)refused["ErrorMessage"]);
            var (_, removed) = await Chat("api/Chat/ManageGroup", new { Userid = admin, PerformOn = "MEMBER", GroupID = group, MembersList = new[] { new { MemberID = other, IsRemove = true } } }, adminToken);
            Assert.Equal("Member Removed", (string)removed["Response"]);

            var (_, history) = await Chat("api/Chat/ChatHistory", new { Userid = admin, RecID = group }, adminToken);
            // After the removal the admin and the remaining member are listed, in that order.
            Assert.Equal(new[] { admin, member }, history["chats"].Single()["GrpDetails"]["GrpMembers"].Select(m => (string)m["MemberID"]));
            // PerformOn CHAT is refused as an invalid operation.
            Assert.Equal("Invalid Perform Operation", (string)(await Chat("api/Chat/ManageGroup", new { Userid = admin, PerformOn = "CHAT", MembersList = new object[0] }, adminToken)).Answer["ErrorMessage"]);
        }

        [Fact]
        public async Task ManageChatsStarsAndDeletesMessagesAndWholeChats()
        {
            var (sender, senderToken) = await SignedIn("Ila");
            var (receiver, receiverToken) = await SignedIn("Raj");
            // Two messages from sender to receiver, so that one can be starred and the other
            // deleted.
            for (int i = 0; i < 2; i++)
                await Chat("api/Chat/UploadFiles", new { Senderid = sender, Recid = receiver, MessageType = "IMAGE", Filename = "m-" + Guid.NewGuid().ToString("N") + ".png", Caption = "n" + i, Base64string = Png }, senderToken);
            var chat = (await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = sender }, receiverToken)).Answer["chats"].Single();
            string listID = (string)chat["ChatListID"], first = (string)chat["chatdata"][0]["ChatID"], second = (string)chat["chatdata"][1]["ChatID"];

            // Messages are addressed through the chat list they belong to, here the receiver's
            // list from ChatHistory.
            await Chat("api/Chat/ManageChats", new { Userid = receiver, chatlist = new[] { new { ChatListID = listID, chatMessages = new[] { new { ChatID = second, IsStarred = true } } } } }, receiverToken);
            // IsStarred reads back from the row as a boolean true.
            Assert.Equal(true, Db.Scalar("INSURANCE", "SELECT IsStarred FROM ChatMessages WHERE ChatID = @c", ("@c", second)));
            var (_, deleted) = await Chat("api/Chat/ManageChats", new { Userid = receiver, chatlist = new[] { new { ChatListID = listID, chatMessages = new[] { new { ChatID = first, IsRemove = true } } } } }, receiverToken);
            Assert.Equal("Message Deleted", (string)deleted["Response"]);
            // Only the starred message is left in the receiver's history.
            Assert.Equal(new[] { second }, (await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = sender }, receiverToken)).Answer["chats"].Single()["chatdata"].Select(c => (string)c["ChatID"]));

            // The list is the receiver's, so the sender's request to remove all of it is answered
            // Chat Not Found.
            var (_, notMine) = await Chat("api/Chat/ManageChats", new { Userid = sender, chatlist = new[] { new { ChatListID = listID, IsRemoveAll = true } } }, senderToken);
            Assert.Equal("Chat Not Found", (string)notMine["ErrorMessage"]);
            await Chat("api/Chat/ManageChats", new { Userid = receiver, chatlist = new[] { new { ChatListID = listID, IsRemoveAll = true } } }, receiverToken);
            // Removing the whole list empties only the receiver's history, and the sender still
            // has the chat.
            Assert.Empty((await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = "" }, receiverToken)).Answer["chats"]);
            Assert.Single((await Chat("api/Chat/ChatHistory", new { Userid = sender, RecID = "" }, senderToken)).Answer["chats"]);
        }

        [Fact]
        public async Task BlockUnblockRecordsTheBlock()
        {
            var (userid, token) = await SignedIn("Tara");
            // The blocked member is not a user of the app; the block is recorded all the same.
            var (_, blocked) = await Chat("api/Chat/Block_Unblock", new { Userid = userid, MemberID = "pest@example.com", IsBlock = true }, token);
            Assert.Equal("Blocked", (string)blocked["Response"]);
            // One ChatBlocks row after blocking and none after unblocking; COUNT(*) comes back as
            // a long.
            Assert.Equal(1L, Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM ChatBlocks WHERE Userid = @u", ("@u", userid)));
            var (_, unblocked) = await Chat("api/Chat/Block_Unblock", new { Userid = userid, MemberID = "pest@example.com", IsBlock = false }, token);
            Assert.Equal("Unblocked", (string)unblocked["Response"]);
            Assert.Equal(0L, Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM ChatBlocks WHERE Userid = @u", ("@u", userid)));
        }

        [Fact]
        public async Task AMessageFromABlockedContactIsNotDelivered()
        {
            var (sender, senderToken) = await SignedIn("Bela");
            var (receiver, receiverToken) = await SignedIn("Chetan");
            // The receiver blocks the sender before anything is sent.
            await Chat("api/Chat/Block_Unblock", new { Userid = receiver, MemberID = sender, IsBlock = true }, receiverToken);
            var (_, sent) = await Chat("api/Chat/UploadFiles", new { Senderid = sender, Recid = receiver, MessageType = "IMAGE", Filename = "b-" + Guid.NewGuid().ToString("N") + ".png", Base64string = Png }, senderToken);
            // A blocked upload answers without a SenderID, and the receiver's history stays empty.
            Assert.Null((string)sent["SenderID"]);
            Assert.Empty((await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = "" }, receiverToken)).Answer["chats"]);

            await Chat("api/Chat/Block_Unblock", new { Userid = receiver, MemberID = sender, IsBlock = false }, receiverToken);
            // After unblocking, the next upload reaches the receiver.
            await Chat("api/Chat/UploadFiles", new { Senderid = sender, Recid = receiver, MessageType = "IMAGE", Filename = "b-" + Guid.NewGuid().ToString("N") + ".png", Base64string = Png }, senderToken);
            Assert.Single((await Chat("api/Chat/ChatHistory", new { Userid = receiver, RecID = "" }, receiverToken)).Answer["chats"]);
        }

        [Fact]
        public async Task UpdateContactsSyncsThePhoneBookThatGetUserlistMatchesToAppUsers()
        {
            var (userid, token) = await SignedIn("Dev");
            var (friend, _) = await SignedIn("Esha");
            // Random.Next gives nine digits here, so with the leading 7 the number has ten and is
            // unlikely to match any other staff row.
            string mobile = "7" + new Random().Next(100000000, 999999999);
            Db.Scalar("INSURANCE", "UPDATE staff SET Mobile = @m WHERE userid = @u", ("@m", mobile), ("@u", friend));

            // One number belongs to the friend and one to nobody. Only the friend comes back as an
            // app user, under the name given in the phone book rather than the staff name.
            var (_, synced) = await Chat("api/Chat/UpdateContacts", new { Userid = userid, mobilenolist = new[] { new { Mobile = mobile, Name = "Esha work" }, new { Mobile = "70000", Name = "Not on the app" } } }, token);
            Assert.Equal("Synced", (string)synced["Response"]);
            var (_, list) = await Chat("api/Chat/GetUserlist", new { Userid = userid }, token);
            var user = list["AppUsers"].Single();
            Assert.Equal(friend, (string)user["Userid"]);
            Assert.Equal("Esha work", (string)user["Name"]);
        }

        [Fact]
        public async Task ReportBugKeepsTheReport()
        {
            var (userid, token) = await SignedIn("Gita");
            var (_, answer) = await Chat("api/Chat/ReportBug", new { Userid = userid, Name = "Gita", EmailID = "gita@example.com", Remarks = "Send button does nothing" }, token);
            Assert.Equal(0, (int)answer["ErrorCode"]);
            // The report number in the answer is the ReportID stored for this user.
            long id = Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT ReportID FROM ChatBugReports WHERE Userid = @u", ("@u", userid)));
            Assert.Equal("Bug Reported: " + id, (string)answer["Response"]);

            // A Userid other than the signed-in user's is refused with Invalid UserID.
            Assert.Equal("Invalid UserID", (string)(await Chat("api/Chat/ReportBug", new { Userid = "x@example.com", Remarks = "?" }, token)).Answer["ErrorMessage"]);
        }
    }
}
