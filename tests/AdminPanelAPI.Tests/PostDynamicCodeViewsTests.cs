using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's data views that list the rows of the party, vendor or user whose code is the first posted value.
    public class PostDynamicCodeViewsTests
    {
        [Fact]
        public async Task EachViewListsTheRowsOfThePostedCodeOnly()
        {
            string userid = Db.NewStaff("Pw-codes-1"), token = await Site.Token(userid, "Pw-codes-1");
            string code = "C" + Guid.NewGuid().ToString("N").Substring(0, 9);
            foreach (var c in new[] { code, "other" + code })
            {
                Db.Scalar("VISA", "INSERT INTO VisaTypes (vendorcode, Country, VisaType) VALUES (@c, 'Japan', 'Tourist')", ("@c", c));
                Db.Scalar("TRAVELSAPI", "INSERT INTO FixedDepartures (VendorSource, Sector) VALUES (@c, 'DEL-DXB')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO insurance_agent_comm (party, basic, st_date) VALUES (@c, 12.5, '2025-04-01')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO phone (number, company, assignto) VALUES ('9800000001', 'Airtel', @c)", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO POS_ModulesAssigned (UserID, ModuleName, Status) VALUES (@c, 'Motor basics', 'DONE')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO ExamsSharedWithPOS (ExamRefCode, Userid, ModuleCode, ExamDate, ExamTime, EndTime, Duration, TotalQuestions) VALUES (@c, @c, 'M1', '2025-05-02', '10:00', '11:00', 60, 10)", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO ExamLists (ExamRefCode, ExamDate, ExamTime) VALUES (@c, '2025-05-02', '10:00')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO agentwisecomm (userid, company, status) VALUES (@c, 'HDFC Ergo', 'y')", ("@c", c));
                Db.Scalar("PTS_B2B", "INSERT INTO PTS_Agent_comm_per (userid, airlinecode, status) VALUES (@c, 'AI', 'y')", ("@c", c));
            }

            foreach (var (module, button, field, column, value) in new[] { ("309", "2815", 2816, "Country", "Japan"), ("309", "2803", 2804, "Sector", "DEL-DXB"),
                ("354", "2830", 2831, "party", code), ("354", "2840", 2839, "company", "Airtel"), ("354", "2842", 2841, "ModuleName", "Motor basics"),
                ("354", "2844", 2843, "ExamTime", "10:00:00") })
            {
                var (_, body) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                    PostedJson = new[] { new { FieldID = "1", FieldName = "Code", FieldValue = code } } }, token);
                Assert.Equal(field, (int)body["FieldID"]);
                Assert.Equal(value, (string)body["Table"].Single()[column]);
            }

            Db.Scalar("INSURANCE", "INSERT INTO supplierpersons (supid, PersonName) VALUES (@c, 'Meera Iyer')", ("@c", code));
            var (_, sup) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "309", ButtonID = "2761",
                PostedJson = new[] { new { FieldID = "1122", FieldName = "Supplier", FieldValue = code } } }, token);
            Assert.Equal("Meera Iyer", (string)sup["Table"].Single()["PersonName"]);

            // Aux plans of the posted company (2789) in the posted policy type (2785).
            Db.Scalar("CommonDB_For_UI", "INSERT INTO AuxPlans (companyid, policycateg, PlanName) VALUES (@c, 'HEALTH', 'Family floater'), ('HEALTH', @c, 'Senior care')", ("@c", code));
            var (_, plans) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "309", ButtonID = "2786",
                PostedJson = new[] { new { FieldID = "2785", FieldName = "Type", FieldValue = "HEALTH" }, new { FieldID = "2789", FieldName = "Company", FieldValue = code } } }, token);
            Assert.Equal(2787, (int)plans["FieldID"]);
            Assert.Equal("Family floater", (string)plans["Table"].Single()["PlanName"]);

            // approval_pdf also holds the approvals' files by their ids: an id of its own keeps them apart.
            int corres = new Random().Next(90000000, 100000000);
            Db.Scalar("INSURANCE", "INSERT INTO correspondance (app_id, yatracode, Subject, due_date) VALUES (@a, @c, 'Rent agreement', '2025-07-01')", ("@a", corres), ("@c", code));
            Db.Scalar("INSURANCE", "INSERT INTO approval_pdf (app_id, type, FileLink, Filename) VALUES (@a, 'Letter', '', 'l1.pdf'), (@a, 'Letter', '', 'l2.pdf'), (@a, 'Annexure', '', 'x.pdf')", ("@a", corres));
            var (_, letters) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "354", ButtonID = "2833",
                PostedJson = new[] { new { FieldID = "2817", FieldName = "Code", FieldValue = code } } }, token);
            Assert.Equal("Rent agreement|l1.pdf,l2.pdf|x.pdf", string.Join("|", new[] { "Subject", "Letter", "Others" }.Select(c => (string)letters["Table"].Single()[c])));

            var (_, com) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "354", ButtonID = "2828",
                PostedJson = new[] { new { FieldID = "1", FieldName = "Code", FieldValue = code } } }, token);
            Assert.Equal(new[] { "AI", "HDFC Ergo" }, com["Table"].Select(r => (string)r["Company"]).ToArray());
        }
    }
}
