/*
 * Drives the payment-approval and compliance-calendar routes over HTTP, seeding rows straight into
 * the INSURANCE and CommonDB_For_UI databases with Db.Scalar and then checking both the JSON
 * answers and the rows left behind. The Approvals helpers hold the shared steps. They make unique
 * keys so that each test sees only its own rows, insert a pending approval and work out the year
 * the routes group by. They also unseal ENC answers and change a record's status by sending back
 * the row the records route lists. Most tests sign in a fresh staff user first because the routes
 * take a bearer token. The calendar tests sign in through the sealed Login route, since the sealed
 * calendar refuses a token from Site.Token.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Payment approvals, the compliance calendar, notifications and the approval condition run.
    public static class Approvals
    {
        /// <summary>
        /// Appends the first ten characters of a new GUID in N format (hex digits, no dashes) to
        /// the prefix. Names made this way are all but certain to differ between tests and runs, so
        /// a route filtered by such a name sees only the rows this test made.
        /// </summary>
        public static string Key(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        // A pending approval to a payee on account of a group company; its app_id.
        public static string New(string payee, string accountOf, DateTime due, decimal amount = 1200, decimal paid = 0, string billno = "")
        {
            // Every approval made here is a Govt. Tax / TDS Payment row with sub_drpdwn 194C and
            // label1 Q3, and both period dates equal the due date; the dashboard and record
            // filters in the tests match on exactly these values. No status is given, and the
            // tests expect a fresh record to read Pending. RETURNING yields the generated app_id,
            // which is turned into a string.
            return Db.Scalar("INSURANCE", "INSERT INTO approvals (payment_type, paymentfor, amount, amount_paid, due_date, company, account_of, " +
                "period_frm, period_to, sub_drpdwn, label1, billno, remarks) VALUES ('Govt. Tax', 'TDS Payment', @amount, @paid, @due, @payee, " +
                "@account, @due, @due, '194C', 'Q3', @billno, 'deposit') RETURNING app_id",
                ("@amount", amount), ("@paid", paid), ("@due", due), ("@payee", payee), ("@account", accountOf), ("@billno", billno)).ToString();
        }

        /// <summary>
        /// Years start in April. A due date in January, February or March of year N gives N-1, and
        /// one from April on gives N. Tests pass this as the Year filter and compare it with the
        /// year the dashboard lists.
        /// </summary>
        public static string Year(DateTime due) => (due.Month < 4 ? due.Year - 1 : due.Year).ToString();

        /// <summary>
        /// ENC routes answer 201 Created with a sealed string as the body. The assert fails the
        /// test on any other status, and Envelope.Open turns the body back into JSON text that is
        /// then parsed.
        /// </summary>
        public static async Task<JObject> Sealed(string route, object body, string token)
        {
            var (status, answer) = await Site.PostJson("api/Login/" + route, body, token);
            Assert.Equal(HttpStatusCode.Created, status);
            return JObject.Parse(Envelope.Open((string)answer));
        }

        // The record as ApprovalRecords lists it, sent back with a new status.
        public static async Task<string> Decide(string userid, string token, string payee, DateTime due, string status)
        {
            // The Company filter is the payee, which each test keeps unique, so Approvals[0] is
            // one of that test's records; where a payee has several records, the first one listed
            // is the one changed.
            var (_, records) = await Site.PostJson("api/Login/ApprovalRecords", new { Userid = userid, InputType = "ALL", Company = payee, Year = Year(due) }, token);
            var row = (JObject)records["Approvals"][0];
            // Only status is changed, so the update sends every other field back exactly as the
            // route listed it. The raw body is returned; success is the JSON string Success with
            // its quotes.
            row["status"] = status;
            return (await Site.Call(HttpMethod.Put, "api/Login/UpdateApproval", new { Userid = userid, approvalsDataLists = new[] { row } }, token)).Text;
        }
    }

    public class ApprovalTests
    {
        [Fact]
        public async Task ApproverDrillsFromTheDashboardToTheRecordItsFilesAndASearch()
        {
            // A fresh staff user signed in with its own password, giving the bearer token every
            // call below carries.
            string userid = Db.NewStaff("Pw-appr-1"), token = await Site.Token(userid, "Pw-appr-1");
            string payee = Approvals.Key("Payee"), group = Approvals.Key("Group"), ledger = Approvals.Key("L");
            DateTime due = DateTime.Today.AddDays(-1);
            // The group company gets a ledger name in Products and Companies, and CompanyStaff
            // ties it to the user; the approval is then made on account of that group and due
            // yesterday, with a bill number built from the payee.
            Db.Scalar("INSURANCE", "INSERT INTO Products (company_name, aldevex_name) VALUES (@group, @ledger)", ("@group", group), ("@ledger", ledger));
            Db.Scalar("INSURANCE", "INSERT INTO Companies (Company, AldevexName) VALUES (@group, @ledger)", ("@group", group), ("@ledger", ledger));
            Db.Scalar("INSURANCE", "INSERT INTO CompanyStaff (Company, Userid) VALUES (@group, @u)", ("@group", group), ("@u", userid));
            string id = Approvals.New(payee, group, due, billno: "BILL-" + payee);
            // One attachment row for the approval, which GetAttachments and the search must both
            // return.
            Db.Scalar("INSURANCE", "INSERT INTO ApprovalFiles (app_id, FileName, FileLink, UploadDate) VALUES (@id, 'challan.pdf', 'https://files/challan.pdf', NOW())", ("@id", id));

            var (status, board) = await Site.PostJson("api/Login/ApprovalDashBoard", new { Userid = userid, SearchKey = payee }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            var pending = board["StatusApprovals"].Single();
            // SearchKey narrows the dashboard to this payee, whose single approval is still
            // pending, so exactly one status group with a count of 1 is expected.
            Assert.Equal("Pending|1", pending["Status"] + "|" + pending["Count"]);
            Assert.Equal("1", (string)pending["companies"].Single(c => (string)c["CompanyName"] == payee)["Count"]);
            var year = board["YearWise"]["years"].Single();
            Assert.Equal(Approvals.Year(due), (string)year["Year"]);
            // Values() of the single head entry, in the order the route gives them: payment for,
            // sub_drpdwn, label1 and the count, all as Approvals.New inserted them.
            Assert.Equal("TDS Payment|194C|Q3|1", string.Join("|", year["subHeads"].Single()["approvalHeadData"].Single().Values()));

            var (_, details) = await Site.PostJson("api/Login/ApprovalDetails", new { Userid = userid, InputType = "Pending", Company = payee }, token);
            // Details group by year and then by payment_type, which is the SubHead here.
            Assert.Equal("Govt. Tax", (string)details["years"].Single()["subHeads"].Single()["SubHead"]);
            // Records are narrowed by every level of the drill-down: status, payee, year, sub
            // head, payment for and sub_drpdwn as Value1.
            var (_, records) = await Site.PostJson("api/Login/ApprovalRecords", new { Userid = userid, InputType = "Pending", Company = payee, Year = Approvals.Year(due),
                SubHead = "Govt. Tax", PaymentFor = "TDS Payment", Value1 = "194C" }, token);
            Assert.Equal(id, (string)records["Approvals"].Single()["app_id"]);
            var (_, files) = await Site.PostJson("api/Login/GetAttachments", new { Userid = userid, RecordID = id }, token);
            Assert.Equal("challan.pdf", (string)files["Attachments"].Single()["FileName"]);
            // Search filters by the group (account_of), not the payee, and matches on the bill
            // number; the record and its file links come back in separate lists.
            var (_, found) = await Site.PostJson("api/Login/SearchData", new { Userid = userid, Company = group, InputType = "APPROVAL", Value = "BILL-" + payee }, token);
            Assert.Equal(id, (string)found["SearchData"].Single()["app_id"]);
            Assert.Equal("https://files/challan.pdf", (string)found["SearchFiles"].Single()["FileLink"]);

            var sealedDetails = await Approvals.Sealed("ApprovalDetailsENC", new { Userid = userid, InputType = "Pending", Company = payee }, token);
            Assert.Equal("1", (string)sealedDetails["years"].Single()["YearCount"]);
            var sealedRecords = await Approvals.Sealed("ApprovalRecordsENC", new { Userid = userid, InputType = "ALL", Company = payee, Year = Approvals.Year(due) }, token);
            // The sealed records carry amount as a number, the default 1200 of Approvals.New.
            Assert.Equal(1200m, (decimal)sealedRecords["Approvals"].Single()["amount"]);
        }

        [Fact]
        public async Task AnApprovedRecordLeavesThePendingCountAndARejectedOneIsCountedApart()
        {
            string userid = Db.NewStaff("Pw-appr-2"), token = await Site.Token(userid, "Pw-appr-2");
            string key = Approvals.Key("K"), approved = key + "-paid", rejected = key + "-refused";
            DateTime due = DateTime.Today.AddDays(-2);
            // Both payees share the key as a prefix, so a SearchKey of the bare key catches both
            // records.
            string approvedId = Approvals.New(approved, "Group A", due), rejectedId = Approvals.New(rejected, "Group A", due);

            var before = await Approvals.Sealed("ApprovalDashBoardENC", new { Userid = userid, SearchKey = key }, token);
            // Before any decision both records are pending, so the Pending group counts 2.
            Assert.Equal("2", (string)before["StatusApprovals"].Single(s => (string)s["Status"] == "Pending")["Count"]);

            Assert.Equal("\"Success\"", await Approvals.Decide(userid, token, approved, due, "Approved"));
            Assert.Equal("\"Success\"", await Approvals.Decide(userid, token, rejected, due, "Rejected"));
            var after = await Approvals.Sealed("ApprovalDashBoardENC", new { Userid = userid, SearchKey = key }, token);
            // Once both are decided no pending group is left at all. AllApprovals counts one per
            // status, and the order Approved then Rejected is part of the check.
            Assert.Empty(after["StatusApprovals"]);
            Assert.Equal("Approved:1 Rejected:1", string.Join(" ", after["AllApprovals"].Select(s => s["Status"] + ":" + s["Count"])));
            // Sending the whole listed row back changed status and left sub_drpdwn as it was.
            Assert.Equal("Approved|194C", Db.Scalar("INSURANCE", "SELECT CONCAT(status, '|', sub_drpdwn) FROM approvals WHERE app_id = @id", ("@id", approvedId)));
            Assert.Equal("Rejected", Db.Scalar("INSURANCE", "SELECT status FROM approvals WHERE app_id = @id", ("@id", rejectedId)));
        }

        [Fact]
        public async Task ThePendingCountsOfACompanyLeaveOutApprovalsNotYetDue()
        {
            string userid = Db.NewStaff("Pw-appr-5"), token = await Site.Token(userid, "Pw-appr-5");
            string payee = Approvals.Key("Payee");
            Approvals.New(payee, "Group A", DateTime.Today.AddDays(-1));
            // The second approval is due 30 days ahead. The status total and the payee's own count
            // must both stay 1, so a record not yet due is left out of both.
            Approvals.New(payee, "Group A", DateTime.Today.AddDays(30));

            var (_, board) = await Site.PostJson("api/Login/ApprovalDashBoard", new { Userid = userid, SearchKey = payee }, token);
            var pending = board["StatusApprovals"].Single();
            Assert.Equal("1|1", pending["Count"] + "|" + pending["companies"].Single(c => (string)c["CompanyName"] == payee)["Count"]);
        }

        [Fact]
        public async Task AUserOutsideTheApproverRolesOrUnderAnotherIdCannotApprove()
        {
            string payee = Approvals.Key("Payee");
            // Due today and pending. It must still read Pending after both refused attempts below.
            string id = Approvals.New(payee, "Group A", DateTime.Today);
            // A user of type AGENT is answered 401 Unauthorized.
            string agent = Db.NewStaff("Pw-appr-3", usertype: "AGENT"), agentToken = await Site.Token(agent, "Pw-appr-3");
            var update = new { Userid = agent, approvalsDataLists = new[] { new { app_id = id, status = "Approved" } } };
            Assert.Equal(HttpStatusCode.Unauthorized, (await Site.Call(HttpMethod.Put, "api/Login/UpdateApproval", update, agentToken)).Status);

            // A MANAGER passes the role check but sends the agent's Userid rather than its own.
            // The answer is the JSON string Invalid User, and the record is unchanged.
            string manager = Db.NewStaff("Pw-appr-4", usertype: "MANAGER"), managerToken = await Site.Token(manager, "Pw-appr-4");
            Assert.Equal("\"Invalid User\"", (await Site.Call(HttpMethod.Put, "api/Login/UpdateApproval", update, managerToken)).Text);
            Assert.Equal("Pending", Db.Scalar("INSURANCE", "SELECT status FROM approvals WHERE app_id = @id", ("@id", id)));
        }

        [Fact]
        public async Task NotificationsCountTheOpenApprovalsDueAndDropThemOnceApproved()
        {
            string userid = Db.NewStaff("Pw-note-1"), token = await Site.Token(userid, "Pw-note-1");
            string payee = Approvals.Key("Payee");
            DateTime due = DateTime.Today.AddDays(-3);
            Approvals.New(payee, "Group A", due);
            // Due 37 days from today (three days back plus 40), so not yet due: the payee's
            // notification count is 1, not 2.
            Approvals.New(payee, "Group A", due.AddDays(40));

            var (status, body) = await Site.PostJson("api/Login/GetNotificationsENC", new { Userid = userid }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // The body of this ENC route is parsed as JSON directly, without Envelope.Open, unlike
            // the ENC routes read through Approvals.Sealed.
            var mine = JObject.Parse((string)body)["Notifications"].Single(n => (string)n["Category"] == payee);
            Assert.Equal("Approvals Pending|1", mine["NotificationType"] + "|" + mine["cnt"]);

            // Decide changes the first record ApprovalRecords lists for the payee. Afterwards the
            // payee has no notification entry at all.
            Assert.Equal("\"Success\"", await Approvals.Decide(userid, token, payee, due, "Approved"));
            var (_, again) = await Site.PostJson("api/Login/GetNotificationsENC", new { Userid = userid }, token);
            Assert.DoesNotContain(JObject.Parse((string)again)["Notifications"], n => (string)n["Category"] == payee);
        }

        [Fact]
        public async Task TestcondAppliesTheStoredConditionsToEachApproval()
        {
            // Stores one condition set in CommonDB_For_UI: a table entry for INSURANCE.approvals,
            // three of its columns, two mappings on amount and amount_paid (the first against the
            // static value 50000) and two result rows. Each result row gives a status, a colour
            // code and name, and the section code AUTO.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicCondTables (Moduleid, Button_tabid, TableSeq, Alias, Colname, FilterField, dbname, tablename) " +
                "VALUES (334, 1951, 1, 'ap', 'app_id', '1887', 'INSURANCE', 'approvals');" +
                "INSERT INTO DynamicCondColumns VALUES (334, 1951, 1, 1, 'ap', 'app_id'), (334, 1951, 2, 1, 'ap', 'amount'), (334, 1951, 3, 1, 'ap', 'amount_paid');" +
                "INSERT INTO DynamicCondMapping (Moduleid, Button_tabid, Seqno, tableseq, colname, fieldtype, cond1, cond2, condmatchingseq, IsStaticValue, Defaultvalue) " +
                "VALUES (334, 1951, 1, 1, 'amount', 'NUMERIC', '<', '>', '0', 1, '50000'), (334, 1951, 2, 1, 'amount_paid', 'NUMERIC', '=', '>', '2', 0, '');" +
                "INSERT INTO DynamicCondResults (Moduleid, Button_tabid, ConditionSymbol, Statuscol, Status, colorcode, colorname, dbname, tablename, maincol, MainColFieldid, sectioncode) " +
                "VALUES (334, 1951, '<=', 'status', 'Approved', '#0ea41c', 'Green', 'INSURANCE', 'approvals', 'app_id', '1887', 'AUTO'), " +
                "(334, 1951, '<>', 'status', 'Verified', '#f0df13', 'Yellow', 'INSURANCE', 'approvals', 'app_id', '1887', 'AUTO')");
            DateTime due = new DateTime(2030, 1, 5);
            // Four approvals due in the same month. Under account_of Alpha regd are one paid in
            // full (1200 of 1200), one partly paid (200 of 1200) and one of 90000 paid in full;
            // the fourth, of 100 paid in full, is under Alpha Travels.
            string paid = Approvals.New("Fuel Co", "Alpha regd", due, 1200, 1200), part = Approvals.New("Fuel Co", "Alpha regd", due, 1200, 200);
            string large = Approvals.New("Fuel Co", "Alpha regd", due, 90000, 90000), other = Approvals.New("Fuel Co", "Alpha Travels", due, 100, 100);
            // Joins status, colour code, colour name and section code with a bar. CONCAT_WS skips
            // NULLs, so a record the run left alone reads just its status.
            Func<string, object> state = id => Db.Scalar("INSURANCE", "SELECT CONCAT_WS('|', status, colorcode, Colorname, SectionCode) FROM approvals WHERE app_id = @id", ("@id", id));

            // A plain GET of testcond runs the stored conditions over the approvals and answers
            // 201 Created with the JSON string done.
            var (status, text) = await Site.Call(HttpMethod.Get, "testcond");
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("\"done\"", text);
            Assert.Equal("Approved|#0ea41c|Green|AUTO", state(paid));
            Assert.Equal("Verified|#f0df13|Yellow|AUTO", state(part));
            // The 90000 record stays Pending though fully paid, and so does the record under the
            // other account.
            Assert.Equal("Pending", state(large));
            Assert.Equal("Pending", state(other));

            // Run again with that one app_id given as APPID and a Period, the record the plain run
            // left Pending is set Approved with the green colour.
            Assert.Equal("\"done\"", (await Site.Call(HttpMethod.Get, "testcond?APPID=" + other + "&Period=2029-12-01")).Text);
            Assert.Equal("Approved|#0ea41c|Green|AUTO", state(other));
        }
    }

    public class CalendarTests
    {
        [Fact]
        public async Task TheMonthsComplianceEventsComeWithTheirCompaniesAndStatusColours()
        {
            string userid = Db.NewStaff("Pw-cal-1"), group = Approvals.Key("Group");
            // Signs in through the sealed Login route with DeviceType WEB. Its access_token is the
            // one the sealed calendar accepts, where a token from Site.Token is answered Session
            // Expired, as the next test shows.
            var (_, _, login) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-cal-1", DeviceType = "WEB" });
            string token = (string)login["access_token"];
            // INSERT IGNORE keeps the shared type and subtype rows if another test or run already
            // made them. There are two events: a TDS one naming the group, and a GST one with no
            // company but Colname GST, for which the answer below names the group, whose GST
            // column is 1.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO CalenderTypes VALUES ('COMPLIANCE', 'R7');" +
                "INSERT IGNORE INTO CalenderSubtypes VALUES ('GSTR-1', '#1e90ff');" +
                "INSERT INTO CalenderCompanies (Company_name, GST) VALUES (@group, 1);" +
                "INSERT INTO CalenderEvents (CalenderType, Type, Subtype, Description, Company_name, Colname, EventDate, dateflag) VALUES " +
                "('COMPLIANCE', 'TDS', 'TDS Payment', 'TDS deposit', @group, '', '2031-03-07', '2031-03-07'), " +
                "('COMPLIANCE', 'GST', 'GSTR-1', 'GSTR-1 filing', '', 'GST', '2031-03-11', '1900-01-01')", ("@group", group));
            // An Approved approval for the group due on the TDS event's day. The sealed calendar
            // shows that day in the green #0ea41c, while the GST day, with no such approval, gets
            // #f01313.
            Db.Scalar("INSURANCE", "INSERT INTO approvals (payment_type, due_date, company, account_of, status) VALUES ('Govt. Tax', '2031-03-07', 'TDS', @group, 'Approved')", ("@group", group));

            var (status, plain) = await Site.PostJson("api/Login/GetCalender", new { Userid = userid, Year = "2031", Month = "3" }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            var days = plain["calenders"].Single(c => (string)c["CalenderType"] == "COMPLIANCE")["eventDates"];
            // Days with events come back as dd-MM-yyyy in date order, one entry per day.
            Assert.Equal("07-03-2031 11-03-2031", string.Join(" ", days.Select(d => (string)d["EventDate"])));
            Assert.Equal(group, (string)days[0]["eventTypes"].Single()["companiesNames"].Single()["Company"]);
            // For the GST event the type text is the event type, a space, then each matching
            // company followed by a comma.
            Assert.Equal("GST " + group + ",", (string)days[1]["eventTypes"].Single()["EventType"]);

            var sealedCalendar = await Approvals.Sealed("GetCalenderENC", new { Userid = userid, Year = "2031", Month = "3" }, token);
            var compliance = sealedCalendar["calenders"].Single(c => (string)c["CalenderType"] == "COMPLIANCE");
            // The type's report id, seeded with the type, comes back as ReportID.
            Assert.Equal("R7", (string)compliance["ReportID"]);
            Assert.Equal("#0ea41c #f01313", string.Join(" ", compliance["eventDates"].Select(d => (string)d["eventTypes"].Single()["ColorCode"])));
        }

        [Fact]
        public async Task AMonthWithoutEventsGivesEachTypeAnEmptyFirstDayAndTheSealedCalendarNeedsASession()
        {
            string userid = Db.NewStaff("Pw-cal-2");
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO CalenderTypes VALUES ('Reconciliation', 'R8')");
            // A token from Site.Token alone. The sealed calendar answers it with 401 and the text
            // Session Expired.
            string bare = await Site.Token(userid, "Pw-cal-2");
            var (status, refused) = await Site.PostJson("api/Login/GetCalenderENC", new { Userid = userid, Year = "2031", Month = "2" }, bare);
            Assert.Equal(HttpStatusCode.Unauthorized, status);
            Assert.Equal("Session Expired", (string)refused);

            var (_, _, login) = await Site.PostSealed("Login", new { Userid = userid, password = "Pw-cal-2", DeviceType = "WEB" });
            var (_, plain) = await Site.PostJson("api/Login/GetCalender", new { Userid = userid, Year = "2031", Month = "2" }, (string)login["access_token"]);
            var sealedCalendar = await Approvals.Sealed("GetCalenderENC", new { Userid = userid, Year = "2031", Month = "2" }, (string)login["access_token"]);
            foreach (var calendar in new[] { plain, sealedCalendar })
            {
                var day = calendar["calenders"].Single(c => (string)c["CalenderType"] == "Reconciliation")["eventDates"].Single();
                // A month with no events still gives each type one day, the first of the month.
                // Its month is not padded to two digits, unlike the dd-MM-yyyy dates of event
                // days, and it holds one event type with empty text; the plain and sealed routes
                // agree on this.
                Assert.Equal("01-2-2031", (string)day["EventDate"]);
                Assert.Equal("", (string)day["eventTypes"].Single()["EventType"]);
            }
        }
    }
}
