/*
 * Drives the record screen routes (AutoCall, AutoCallv3, GetSideDrawerData) and the lead search
 * routes of api/Login as a freshly made agent. Leads are real rows of OUTBOUNDCALLS.call_data made
 * by NewLead, and record screens are built by NewScreen from tab, nested-tab and field rows keyed
 * by a random module id. The dialler tests also link the agent to rows in the asterisk tables
 * through the staff viciuser column. Tag and Mobile give every test its own values, so rows left
 * by earlier runs do not match. Tab and Value then pull single fields out of the screen JSON, and
 * each route is also called for another user to check its refusal.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // The record screen and lead search as an agent meets them: a module's record (a lead of OUTBOUNDCALLS.call_data)
    // opened with its tabs, fields, history and files, a new record and the next one, the dialler's module with the
    // agent's last calls, leads, mails, SMS and reminders, the side drawer; leads found by each key the searches
    // offer, a module's search over its own table with its cards, the dialler's transferred call opening its lead,
    // the FAQ and client mapping.
    public class RecordScreenLeadSearchTests
    {
        /// <summary>
        /// Each call makes a new staff member and signs in, so every test acts as an agent of its
        /// own.
        /// </summary>
        private static async Task<(string Userid, string Token)> Agent()
        {
            string userid = Db.NewStaff("Pw-lead-1");
            return (userid, await Site.Token(userid, "Pw-lead-1"));
        }

        /// <summary>
        /// Keeps only the answer body; the status is not checked through this helper.
        /// </summary>
        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        /// <summary>
        /// Eight hex characters taken from a new GUID, used as a suffix to keep names, mails and
        /// vehicle numbers unique.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A lead of its own; its record id.
        private static int NewLead(string tag, string mobile)
        {
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1, caller_name, status, lead_type, Vehicleno, Email) " +
                "VALUES (@n, @p, 'Asha', 'NEW', 'HOT', @v, @e)", ("@n", "Ravi " + tag), ("@p", mobile), ("@v", "KA01" + tag + "Z"), ("@e", tag + "@mail.example"));
            // The record id is found again by mobile number, which Mobile makes unique enough for
            // one lead.
            return Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "SELECT record_id FROM call_data WHERE phone1 = @p", ("@p", mobile)));
        }

        /// <summary>
        /// A leading 9 plus nine random digits gives a ten-digit number, 9100000000 to 9999999998.
        /// </summary>
        private static string Mobile() => "9" + new Random().Next(100000000, 999999999);

        /// <summary>
        /// Single throws on a missing or repeated tab, so a screen with duplicate tab names fails
        /// the test.
        /// </summary>
        private static JToken Tab(JToken screen, string outer, string nested) =>
            screen["Data"].Single(t => (string)t["Tabname"] == outer)["Fields"].Single(f => (string)f["Nestedtab"] == nested);

        private static string Value(JToken nestedTab, string field) => (string)nestedTab["Values"].Single(v => (string)v["FieldName"] == field)["FieldValue"];

        // A record screen over call_data: the lead's id (its main column), name and mobile on Customer/Details, and
        // the record's history under History/Logs.
        private static int NewScreen(string linkTo = "")
        {
            // A random module id in 200000..899999 keeps this screen's rows apart from others; its
            // IDPrefix LD is what new record ids start with.
            int module = new Random().Next(200000, 900000);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO Modules (ModuleID, ModuleName, IDPrefix) VALUES (@m, @n, 'LD')", ("@m", module), ("@n", "Leads " + module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordTabGroups (ModuleID, Groupname, Groupseq) VALUES (@m, 'Customer', 1), (@m, 'History', 2)", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordNestedTabs (ModuleID, Groupname, NestedTab, IsTableDisplay) VALUES (@m, 'Customer', 'Details', 0), (@m, 'History', 'Logs', 1)", ("@m", module));
            // Field 3 links to the module given in linkTo; the empty default leaves it unlinked.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, Rownum, Colnum, Groupname, NestedTab, IsMaincol, Linkmoduleid) VALUES " +
                "(1, @m, 'OUTBOUNDCALLS', 'call_data', 'record_id', 'Lead ID', 'TEXT', '1', '1', 'Customer', 'Details', 1, ''), " +
                "(2, @m, 'OUTBOUNDCALLS', 'call_data', 'cust_name', 'Customer', 'TEXT', '1', '2', 'Customer', 'Details', 0, ''), " +
                "(3, @m, 'OUTBOUNDCALLS', 'call_data', 'phone1', 'Mobile', 'TEXT', '2', '1', 'Customer', 'Details', 0, @l)", ("@m", module), ("@l", linkTo));
            return module;
        }

        [Fact]
        public async Task AutoCallOpensTheRecordWithItsTabsFieldsHistoryAndFilesANewRecordAndTheNextOne()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile), module = NewScreen();
            // History, a file, a file type, popup settings and a bar button are all keyed by this
            // module and record so the one AutoCall answer can show each of them.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordHistory (ModuleID, RecordID, Updatedon, Updatedby, Remarks) VALUES (@m, @r, NOW(), @u, @t)", ("@m", module), ("@r", id.ToString()), ("@u", userid), ("@t", "Called " + tag));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordFiles (ModuleID, RecordID, Type, Filename, FileLink, creationdate, Status) VALUES (@m, @r, 'PAN', 'pan.pdf', '/files/pan.pdf', NOW(), 'OK')", ("@m", module), ("@r", id.ToString()));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordFileTypes (ModuleID, filetype) VALUES (@m, 'PAN')", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordScreenSettings (ModuleID, IsPopup, popupheight) VALUES (@m, 1, '400')", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordBarButtons (ButtonID, ModuleID, buttontext, Valuetype) VALUES (@b, @m, 'Call', 'CHECK')", ("@b", module), ("@m", module));

            var screen = await Post("AutoCall", token, new { Userid = userid, ModuleID = module, RecordID = id.ToString() });
            Assert.Equal("record_id", (string)screen["MainCol"]);
            var details = Tab(screen, "Customer", "Details");
            Assert.Equal(id.ToString(), Value(details, "Lead ID"));
            Assert.Equal("Ravi " + tag, Value(details, "Customer"));
            Assert.Equal(mobile, Value(details, "Mobile"));
            // The Logs tab is marked for table display, so it comes back under the nested name
            // "Table" with its rows in TableData.
            Assert.Equal("Called " + tag, (string)Tab(screen, "History", "Table")["TableData"].Single()["Remarks"]);
            Assert.Equal("pan.pdf", (string)screen["UserUploadedFiles"][0]["Filename"]);
            Assert.Equal("PAN", (string)screen["UserUploadedFiles"].Last()["fileTypes"].Single()["FileTypeName"]);
            Assert.True((bool)screen["popupdrawersettings"]["IsPopup"]);
            Assert.Equal("Call", (string)screen["barbuttons"].Single()["BarButtonName"]);

            // An empty RecordID opens a new record: the main column gets a new LD id and the other
            // fields are empty.
            var fresh = Tab(await Post("AutoCall", token, new { Userid = userid, ModuleID = module, RecordID = "" }), "Customer", "Details");
            string first = Value(fresh, "Lead ID");
            Assert.StartsWith("LD", first);
            Assert.Equal("", Value(fresh, "Customer"));
            // A second new record gets the next number, for example LD41 then LD42.
            Assert.Equal("LD" + (int.Parse(first.Substring(2)) + 1), Value(Tab(await Post("AutoCall", token, new { Userid = userid, ModuleID = module, RecordID = "" }), "Customer", "Details"), "Lead ID"));

            NewLead(Tag(), Mobile());
            // Other tests add leads too, so the expected next id is the smallest record_id above
            // this one as read from the table.
            object next = Db.Scalar("OUTBOUNDCALLS", "SELECT MIN(record_id) FROM call_data WHERE record_id > @r", ("@r", id));
            var after = Tab(await Post("AutoCall", token, new { Userid = userid, ModuleID = module, RecordID = id.ToString(), ValueType = "NEXT" }), "Customer", "Details");
            Assert.Equal(next.ToString(), Value(after, "Lead ID"));
            Assert.Equal("Invalid Userid Please Check the Userid", (string)(await Post("AutoCall", token, new { Userid = "someone@else.example", ModuleID = module, RecordID = "1" }))["ErrorMsg"]);
        }

        [Fact]
        public async Task AutoCallv3NestsATabFieldsStructureAndTheSideDrawerShowsTheLinkedScreen()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            // The linked screen is made first so the main screen's Mobile field can point at its
            // module id.
            int id = NewLead(tag, mobile), linked = NewScreen(), module = NewScreen(linked.ToString());
            Db.Scalar("CommonDB_For_UI", "UPDATE TabViewFields SET IsSideDrawer = 1 WHERE ModuleID = @m AND FieldID = 3", ("@m", module));
            // The two JSON tags make the field carry a small JSON object of the user id and field
            // id, both as strings.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicJsonFields (ModuleID, FieldID, JsonTag) VALUES (@m, 3, 'Userid'), (@m, 3, 'FieldID')", ("@m", module));
            // A TAB field whose StructureModuleID is module + 1 pulls in the fields defined for
            // that id in the next statement.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, FieldName, FieldType, Rownum, Colnum, Groupname, NestedTab, StructureModuleID) VALUES (4, @m, 'Policy', 'TAB', '3', '1', 'Customer', 'Details', @s)", ("@m", module), ("@s", (module + 1).ToString()));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Colname, FieldName, FieldType, Rownum, Colnum, NestedTab) VALUES (1, @s, 'PolicyNo', 'Policy no', 'TEXT', '1', '1', 'Motor'), (2, @s, 'IDV', 'IDV', 'TEXT', '1', '2', 'Motor')", ("@s", module + 1));

            var details = Tab(await Post("AutoCallv3", token, new { Userid = userid, ModuleID = module, RecordID = id.ToString() }), "Customer", "Details");
            Assert.Equal(mobile, Value(details, "Mobile"));
            var drawerField = details["Values"].Single(v => (string)v["FieldName"] == "Mobile");
            Assert.True((bool)drawerField["IsSideDrawer"]);
            Assert.Equal("{\"Userid\":\"" + userid + "\",\"FieldID\":\"3\"}", (string)drawerField["NewJson"]);
            var structure = details["Values"].Single(v => (string)v["FieldName"] == "Policy")["NestedStructure"].Single();
            Assert.Equal("Motor", (string)structure["Nestedtab"]);
            Assert.Equal(new[] { "Policy no", "IDV" }, structure["Values"].Select(v => (string)v["FieldName"]));

            // The drawer shows the screen that field 3 links to: its two tab groups and the three
            // fields of its Details tab.
            var drawer = await Post("GetSideDrawerData", token, new { Userid = userid, ModuleID = module, FieldID = 3 });
            Assert.Equal(3, (int)drawer["NoofCols"]);
            Assert.Equal(new[] { "Customer", "History" }, drawer["Data"].Select(t => (string)t["Tabname"]));
            Assert.Equal(new[] { "Lead ID", "Customer", "Mobile" }, drawer["Data"][0]["Fields"].Single()["Values"].Select(v => (string)v["FieldName"]));
            // This route refuses another user with the bare string "Invalid User" rather than a
            // JSON object.
            Assert.Equal("Invalid User", (string)await Post("GetSideDrawerData", token, new { Userid = "someone@else.example", ModuleID = module, FieldID = 3 }));
        }

        // The dialler's module (67) on a lead of the agent: the agent's calls from the dialler's tables with the
        // lead they reached, the caller's pending leads, assigned leads, mails, SMS and today's reminders by hour;
        // an agent with no calls sees none.
        [Fact]
        public async Task AutoCallOnTheDiallerModuleShowsTheAgentsLastCallsLeadsMailsSmsAndRemindersOrNoCalls()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile(), vici = "v" + new Random().Next(10000000, 99999999);
            int id = NewLead(tag, mobile);
            // Setting viciuser ties the agent to dialler rows whose user is the same value.
            Db.Scalar("INSURANCE", "UPDATE staff SET viciuser = @v WHERE userid = @u", ("@v", vici), ("@u", userid));
            Db.Scalar("OUTBOUNDCALLS", "UPDATE call_data SET caller_id = @u, status = 'CALLBACK', REMIND_DATE = CURDATE(), remind_time = '11:30', assignlead = 'YES', AssignDate = NOW() WHERE record_id = @r", ("@u", userid), ("@r", id));
            Db.Scalar("asterisk", "INSERT INTO vicidial_list (user, vendor_lead_code, source_id) VALUES (@v, 'x', 'CRM')", ("@v", vici));
            // The auto call takes the largest lead_id of this dialler user, so it points at the
            // list row just inserted.
            Db.Scalar("asterisk", "INSERT INTO vicidial_auto_calls (lead_id, status, phone_number) SELECT MAX(l.lead_id), 'INCALL', @p FROM vicidial_list l WHERE l.user = @v", ("@p", mobile), ("@v", vici));
            Db.Scalar("EmailHtml", "INSERT INTO MailLogs (RecordID, Sentto, Subject, Sentdate) VALUES (@r, 'ravi@mail.example', @s, NOW())", ("@r", id.ToString()), ("@s", "Quote " + tag));
            Db.Scalar("INSURANCE", "INSERT INTO SMSLogs (RecordID, Mobile, Message, Sentdate) VALUES (@r, @p, @m, NOW())", ("@r", id.ToString()), ("@p", mobile), ("@m", "Renewal " + tag));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordTabGroups (ModuleID, Groupname, Groupseq) VALUES (67, 'Customer', 2), (67, 'Calls', 3), (67, 'REMINDERS', 4)");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO RecordNestedTabs (ModuleID, Groupname, NestedTab) VALUES (67, 'Customer', 'Details'), (67, 'Calls', 'Last 10 Calls'), " +
                "(67, 'Calls', 'Pending Leads'), (67, 'Calls', 'Own Leads'), (67, 'Calls', 'EMAIL'), (67, 'Calls', 'SMS'), (67, 'REMINDERS', '11')");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, Rownum, Colnum, Groupname, NestedTab, IsMaincol) VALUES " +
                "(1, 67, 'OUTBOUNDCALLS', 'call_data', 'record_id', 'Lead ID', 'TEXT', '1', '1', 'Customer', 'Details', 1), (2, 67, 'OUTBOUNDCALLS', 'call_data', 'cust_name', 'Customer', 'TEXT', '1', '2', 'Customer', 'Details', 0)");

            var screen = await Post("AutoCall", token, new { Userid = userid, ModuleID = 67, RecordID = id.ToString() });
            // The dialler frame address carries the agent's viciuser as its login.
            Assert.Contains("VD_login=" + vici + "&", (string)screen["IframeURL"]);
            var call = Tab(screen, "Calls", "Last 10 Calls")["ds"].Single();
            Assert.Equal(mobile, (string)call["phone_number"]);
            Assert.Equal("Ravi " + tag, (string)call["CustName"]);
            Assert.Equal(id.ToString(), (string)call["Record_ID"]);
            Assert.Equal(id, (int)Tab(screen, "Calls", "Pending Leads")["ds"].Single()["RecordID"]);
            Assert.Equal(id, (int)Tab(screen, "Calls", "Own Leads")["ds"].Single()["Lead ID"]);
            Assert.Equal("Quote " + tag, (string)Tab(screen, "Calls", "EMAIL")["ds"].Single()["Subject"]);
            Assert.Equal("Renewal " + tag, (string)Tab(screen, "Calls", "SMS")["ds"].Single()["Message"]);
            Assert.Equal("11:30", (string)Tab(screen, "REMINDERS", "11")["ds"].Single()["remind_time"]);
            // With the list row moved off the agent's dialler user, AutoCallv3 still lists the
            // record among the last calls.
            Db.Scalar("asterisk", "UPDATE vicidial_list SET user = '2001' WHERE user = @v", ("@v", vici));
            var v3 = await Post("AutoCallv3", token, new { Userid = userid, ModuleID = 67, RecordID = id.ToString() });
            Assert.Contains(id.ToString(), Tab(v3, "Calls", "Last 10 Calls")["ds"].Select(c => (string)c["Record_ID"]));

            // A second agent with a different viciuser has no dialler rows, so its call and lead
            // tables are empty while the customer details still load.
            var (other, otherToken) = await Agent();
            Db.Scalar("INSURANCE", "UPDATE staff SET viciuser = @v WHERE userid = @u", ("@v", "n" + vici), ("@u", other));
            var quiet = await Post("AutoCall", otherToken, new { Userid = other, ModuleID = 67, RecordID = id.ToString() });
            Assert.Empty(Tab(quiet, "Calls", "Last 10 Calls")["ds"]);
            Assert.Empty(Tab(quiet, "Calls", "Own Leads")["ds"]);
            Assert.Equal("Ravi " + tag, Value(Tab(quiet, "Customer", "Details"), "Customer"));
        }

        [Fact]
        public async Task SearchLeadFindsALeadByItsIdMobileOrVehicleNumberAndNothingForAnUnknownKey()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile);

            foreach (string key in new[] { id.ToString(), mobile, tag + "Z" })
            {
                // The id also matches other leads whose vehicle number ends in its digits (Vehicleno like '%'+key).
                var found = (await Post("SearchLead", token, new { Userid = userid, RecordID = key, ModuleID = 67 })).Single(r => (int)r["Record_ID"] == id);
                Assert.Equal("Ravi " + tag, (string)found["cust_name"]);
            }
            Assert.Empty(await Post("SearchLead", token, new { Userid = userid, RecordID = "none-" + tag, ModuleID = 67 }));
            // Another user's search answers an empty list, not an error.
            Assert.Empty(await Post("SearchLead", token, new { Userid = "someone@else.example", RecordID = mobile, ModuleID = 67 }));

            var withCards = await Post("SearchLead2", token, new { Userid = userid, RecordID = mobile, ModuleID = 67 });
            // SearchLead2 answers named tables, with the found lead in Table1.
            Assert.Equal(id, (int)withCards["Table1"].Single()["Record_ID"]);
        }

        [Fact]
        public async Task SearchLeadV2AndV3SearchTheModulesTableByItsFieldsAndShowItsCards()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            // A random module id in 100000..int.MaxValue - 1; its search fields map Lead, Mobile,
            // Name and Email to call_data columns.
            int id = NewLead(tag, mobile), module = new Random().Next(100000, int.MaxValue);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ModuleFieldID_New (ModuleID, FieldName, Dbname, TabName, Colname, Createdon, IsMainCol, Seqno) VALUES " +
                "(@m, 'Lead', 'OUTBOUNDCALLS', 'call_data', 'record_id', NOW(), 1, 1), (@m, 'Mobile', 'OUTBOUNDCALLS', 'call_data', 'phone1', NOW(), 0, 2), " +
                "(@m, 'Name', 'OUTBOUNDCALLS', 'call_data', 'cust_name', NOW(), 0, 3), (@m, 'Email', 'OUTBOUNDCALLS', 'call_data', 'Email', NOW(), 0, 4)", ("@m", module));
            // A TableWidths row with IsDisplay 0 hides the Email column for this user in the
            // results.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TableWidths (ModuleID, ButtonID, Colname, Userid, IsDisplay, UpdateDate) VALUES (@m, 0, 'Email', @u, 0, NOW())", ("@m", module), ("@u", userid));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, FieldName, FieldType, Rownum, Colnum, Height, Width, IsTab) VALUES (1, @m, 'Lead card', 'CARD', '1', '1', '120', '300', 1)", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Colname, FieldName, CardRownum, CardColnum, IsCardApply, IsMaincol, LinkURL) VALUES " +
                "(2, @m, 'record_id', 'Lead', '1', '1', 1, 1, '/lead'), (3, @m, 'cust_name', 'Name', '1', '2', 1, 0, '')", ("@m", module));

            // A PeriodFrm of "Invalid date" still lets the search run on the record id.
            var v2 = await Post("SearchLeadV2", token, new { Userid = userid, RecordID = id.ToString(), ModuleID = module, PeriodFrm = "Invalid date" });
            var row = v2["Tables"]["Table"].Single();
            Assert.Equal("record_id", (string)row["MainCol"]);
            Assert.Equal(mobile, (string)row["phone1"]);
            var card = v2["cardData"].Single();
            Assert.Equal("Lead card", (string)card["FieldName"]);
            Assert.True((bool)card["IsTab"]);
            Assert.Equal(new[] { "record_id", "cust_name" }, card["cardFields"].Select(c => (string)c["Colname"]));
            // The record_id card field is the main one, so it is flagged IsMain.
            Assert.True((bool)card["cardFields"][0]["IsMain"]);

            // The module's own table is searched, also where the search data names none.
            foreach (var (column, value, table) in new[] { ("phone1", mobile, "call_data"), ("Email", tag + "@mail.example", "") })
            {
                var v3 = await Post("SearchLeadV3", token, new { Userid = userid, ModuleID = module, SearchData = new[] {
                    new { Servername = "", Dbname = "OUTBOUNDCALLS", Tabname = table, Colname = column, FieldType = "TEXT", FieldID = "1", Values = new[] { new { Value = value } } } } });
                var found = v3["Tables"]["Table1"].Single();
                Assert.Equal(id, (int)found["record_id"]);
                Assert.Equal("Ravi " + tag, (string)found["cust_name"]);
                // Email is left out of the rows because the user hid it, and its width entry shows
                // a count of 0.
                Assert.Null(found["Email"]);
                Assert.Equal(0, (int)v3["TableWidth"].Single(c => (string)c["Colname"] == "Email")["CNT"]);
            }
            var none = await Post("SearchLeadV3", token, new { Userid = userid, ModuleID = module, SearchData = new[] {
                new { Servername = "", Dbname = "OUTBOUNDCALLS", Tabname = "call_data", Colname = "phone1", FieldType = "TEXT", FieldID = "1", Values = new[] { new { Value = "0" + tag } } } } });
            // A value no lead has gives an empty Table1, and an id of 0 gives an empty Table.
            Assert.Empty(none["Tables"]["Table1"]);
            Assert.Empty((await Post("SearchLeadV2", token, new { Userid = userid, RecordID = "0", ModuleID = module }))["Tables"]["Table"]);
        }

        [Fact]
        public async Task GetNumberOpensTheLeadOfTheCallTransferredToTheAgent()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile);
            Db.Scalar("INSURANCE", "UPDATE staff SET viciuser = @t WHERE userid = @u", ("@t", tag), ("@u", userid));
            // The list row's vendor code is the record id with three leading zeros, and its user
            // is the agent's viciuser.
            Db.Scalar("asterisk", "INSERT INTO vicidial_list (user, vendor_lead_code, source_id) VALUES (@t, @code, '')", ("@t", tag), ("@code", "000" + id));
            Db.Scalar("asterisk", "INSERT INTO vicidial_auto_calls (lead_id, status, phone_number) SELECT MAX(l.lead_id), 'INCALL', @p FROM vicidial_list l WHERE l.vendor_lead_code = @code",
                ("@p", mobile), ("@code", "000" + id));
            // While the call is only INCALL, getNumber gives an empty RecordNo.
            Assert.Empty((string)(await Post("getNumber", token, new { Userid = userid }))["RecordNo"]);

            Db.Scalar("asterisk", "UPDATE vicidial_auto_calls SET status = 'XFER' WHERE phone_number = @p", ("@p", mobile));
            // Once the call is XFER, getNumber gives the record id without the leading zeros.
            Assert.Equal(id.ToString(), (string)(await Post("getNumber", token, new { Userid = userid }))["RecordNo"]);
            // Removes the call so later tests on this mobile number do not see it.
            Db.Scalar("asterisk", "DELETE FROM vicidial_auto_calls WHERE phone_number = @p", ("@p", mobile));
        }

        [Fact]
        public async Task DisplayFaqListsTheTypesAndAnswersAndMapclientMapsTheClient()
        {
            var (userid, token) = await Agent();
            string tag = Tag();
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO Faq (FaqType, Question, Answer) VALUES (@t, 'How do I renew?', @a)", ("@t", "Renewals " + tag), ("@a", "From the portal " + tag));
            var faq = await Post("DisplayFAQ", token, new { Userid = userid });
            Assert.Contains("Renewals " + tag, faq["FaqTypes"].Select(t => (string)t["FaqType"]));
            Assert.Equal("From the portal " + tag, (string)faq["FaqData"].Single(q => (string)q["FaqType"] == "Renewals " + tag)["Answer"]);
            // DisplayFAQ refuses another user with the bare string "Invalid User".
            Assert.Equal("Invalid User", (string)await Post("DisplayFAQ", token, new { Userid = "someone@else.example" }));

            Assert.Equal("Done", (string)await Post("Mapclient", token, new { Userid = userid, EmulateID = "client-" + tag, InputType = "AGENT" }));
            // Mapping the same client again replaces its type with BROKER, and each mapping adds a
            // history row, giving 2.
            await Post("Mapclient", token, new { Userid = userid, EmulateID = "client-" + tag, InputType = "BROKER" });
            Assert.Equal("BROKER", Db.Scalar("INSURANCE", "SELECT Type FROM ClientMappings WHERE Userid = @u", ("@u", "client-" + tag)));
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM ClientMappingHistory WHERE Userid = @u", ("@u", "client-" + tag))));
        }
    }
}
