using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Lead search and CRM as an agent meets them: leads (OUTBOUNDCALLS.call_data) found by each key the
    // searches offer, a module's search over its own table with its cards, the dialler's transferred call
    // opening its lead, the FAQ and client mapping.
    public class RecordScreenLeadSearchTests
    {
        private static async Task<(string Userid, string Token)> Agent()
        {
            string userid = Db.NewStaff("Pw-lead-1");
            return (userid, await Site.Token(userid, "Pw-lead-1"));
        }

        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        // A lead of its own; its record id.
        private static int NewLead(string tag, string mobile)
        {
            Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1, caller_name, status, lead_type, Vehicleno, Email) " +
                "VALUES (@n, @p, 'Asha', 'NEW', 'HOT', @v, @e)", ("@n", "Ravi " + tag), ("@p", mobile), ("@v", "KA01" + tag + "Z"), ("@e", tag + "@mail.example"));
            return Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "SELECT record_id FROM call_data WHERE phone1 = @p", ("@p", mobile)));
        }

        private static string Mobile() => "9" + new Random().Next(100000000, 999999999);

        [Fact]
        public async Task SearchLeadFindsALeadByItsIdMobileOrVehicleNumberAndNothingForAnUnknownKey()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile);

            foreach (string key in new[] { id.ToString(), mobile, tag + "Z" })
            {
                var found = (await Post("SearchLead", token, new { Userid = userid, RecordID = key, ModuleID = 67 })).Single();
                Assert.Equal(id, (int)found["Record_ID"]);
                Assert.Equal("Ravi " + tag, (string)found["cust_name"]);
            }
            Assert.Empty(await Post("SearchLead", token, new { Userid = userid, RecordID = "none-" + tag, ModuleID = 67 }));
            Assert.Empty(await Post("SearchLead", token, new { Userid = "someone@else.example", RecordID = mobile, ModuleID = 67 }));

            var withCards = await Post("SearchLead2", token, new { Userid = userid, RecordID = mobile, ModuleID = 67 });
            Assert.Equal(id, (int)withCards["Table1"].Single()["Record_ID"]);
        }

        [Fact]
        public async Task SearchLeadV2AndV3SearchTheModulesTableByItsFieldsAndShowItsCards()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile), module = new Random().Next(100000, int.MaxValue);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ModuleFieldID_New (ModuleID, FieldName, Dbname, TabName, Colname, Createdon, IsMainCol, Seqno) VALUES " +
                "(@m, 'Lead', 'OUTBOUNDCALLS', 'call_data', 'record_id', NOW(), 1, 1), (@m, 'Mobile', 'OUTBOUNDCALLS', 'call_data', 'phone1', NOW(), 0, 2), " +
                "(@m, 'Name', 'OUTBOUNDCALLS', 'call_data', 'cust_name', NOW(), 0, 3), (@m, 'Email', 'OUTBOUNDCALLS', 'call_data', 'Email', NOW(), 0, 4)", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TableWidths (ModuleID, ButtonID, Colname, Userid, IsDisplay, UpdateDate) VALUES (@m, 0, 'Email', @u, 0, NOW())", ("@m", module), ("@u", userid));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, FieldName, FieldType, Rownum, Colnum, Height, Width, IsTab) VALUES (1, @m, 'Lead card', 'CARD', '1', '1', '120', '300', 1)", ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Colname, FieldName, CardRownum, CardColnum, IsCardApply, IsMaincol, LinkURL) VALUES " +
                "(2, @m, 'record_id', 'Lead', '1', '1', 1, 1, '/lead'), (3, @m, 'cust_name', 'Name', '1', '2', 1, 0, '')", ("@m", module));

            var v2 = await Post("SearchLeadV2", token, new { Userid = userid, RecordID = id.ToString(), ModuleID = module, PeriodFrm = "Invalid date" });
            var row = v2["Tables"]["Table"].Single();
            Assert.Equal("record_id", (string)row["MainCol"]);
            Assert.Equal(mobile, (string)row["phone1"]);
            var card = v2["cardData"].Single();
            Assert.Equal("Lead card", (string)card["FieldName"]);
            Assert.True((bool)card["IsTab"]);
            Assert.Equal(new[] { "record_id", "cust_name" }, card["cardFields"].Select(c => (string)c["Colname"]));
            Assert.True((bool)card["cardFields"][0]["IsMain"]);

            foreach (var (column, value) in new[] { ("phone1", mobile), ("Email", tag + "@mail.example") })
            {
                var v3 = await Post("SearchLeadV3", token, new { Userid = userid, ModuleID = module, SearchData = new[] {
                    new { Servername = "", Dbname = "OUTBOUNDCALLS", Tabname = "call_data", Colname = column, FieldType = "TEXT", FieldID = "1", Values = new[] { new { Value = value } } } } });
                var found = v3["Tables"]["Table1"].Single();
                Assert.Equal(id, (int)found["record_id"]);
                Assert.Equal("Ravi " + tag, (string)found["cust_name"]);
                Assert.Null(found["Email"]);
                Assert.Equal(0, (int)v3["TableWidth"].Single(c => (string)c["Colname"] == "Email")["CNT"]);
            }
            var none = await Post("SearchLeadV3", token, new { Userid = userid, ModuleID = module, SearchData = new[] {
                new { Servername = "", Dbname = "OUTBOUNDCALLS", Tabname = "call_data", Colname = "phone1", FieldType = "TEXT", FieldID = "1", Values = new[] { new { Value = "0" + tag } } } } });
            Assert.Empty(none["Tables"]["Table1"]);
            Assert.Empty((await Post("SearchLeadV2", token, new { Userid = userid, RecordID = "0", ModuleID = module }))["Tables"]["Table"]);
        }

        [Fact]
        public async Task GetNumberOpensTheLeadOfTheCallTransferredToAgent2001()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), mobile = Mobile();
            int id = NewLead(tag, mobile);
            Db.Scalar("asterisk", "INSERT INTO vicidial_list (user, vendor_lead_code, source_id) VALUES ('2001', @code, '')", ("@code", "000" + id));
            Db.Scalar("asterisk", "INSERT INTO vicidial_auto_calls (lead_id, status, phone_number) SELECT MAX(l.lead_id), 'INCALL', @p FROM vicidial_list l WHERE l.vendor_lead_code = @code",
                ("@p", mobile), ("@code", "000" + id));
            Assert.Empty((string)(await Post("getNumber", token, new { Userid = userid }))["RecordNo"]);

            Db.Scalar("asterisk", "UPDATE vicidial_auto_calls SET status = 'XFER' WHERE phone_number = @p", ("@p", mobile));
            Assert.Equal(id.ToString(), (string)(await Post("getNumber", token, new { Userid = userid }))["RecordNo"]);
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
            Assert.Equal("Invalid User", (string)await Post("DisplayFAQ", token, new { Userid = "someone@else.example" }));

            Assert.Equal("Done", (string)await Post("Mapclient", token, new { Userid = userid, EmulateID = "client-" + tag, InputType = "AGENT" }));
            await Post("Mapclient", token, new { Userid = userid, EmulateID = "client-" + tag, InputType = "BROKER" });
            Assert.Equal("BROKER", Db.Scalar("INSURANCE", "SELECT Type FROM ClientMappings WHERE Userid = @u", ("@u", "client-" + tag)));
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM ClientMappingHistory WHERE Userid = @u", ("@u", "client-" + tag))));
        }
    }
}
