/*
 * Tests what saving a record through UpdateDynamicFieldsValuesNew or PostDynamic writes outside
 * the record's own row. Each test signs in a new staff user and, where needed, registers its
 * screen's fields in TabViewFields through Screen. It then seeds rows in the ledger, forex or
 * approval tables, posts a save with Save, and reads the side effects back with SQL. Keys carry a
 * Tag suffix so runs don't collide. Setup that must exist once, such as condition rules or button
 * fields, is inserted only when a COUNT finds none.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // What saving a record does beside its own row: a forex enquiry's (340) vendors logged and its GST priced, a forex
    // report request (343) ticking the paid enquiries' checklists, a forex purchase (325) raising its approval, a vendor's
    // (309) bill approval and mail filter rules; and PostDynamic's mail template save (309/2802).
    public class RecordSaveSideEffectsTests
    {
        /// <summary>
        /// Ten hex characters of a new GUID, used as a suffix so each run's enquiry, vendor and
        /// report keys are its own.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Builds one posted field; passing any rows makes it an add-more field whose rows are
        /// posted one value each under addmorevalues, all sharing the given group name.
        /// </summary>
        private static object Field(int id, string col, string value, bool main = false, string group = "", params string[] rows) => new { FieldID = id,
            Colname = col, FieldValue = value, IsMain = main, IsAddMore = rows.Length > 0, AddMoreGroup = group, addmorevalues = rows.Select(v => new { Value = v }).ToArray() };

        /// <summary>
        /// Posts the fields to UpdateDynamicFieldsValuesNew, wrapping the optional grid as the
        /// one-element tabledata array or sending null without one, and returns only the response
        /// body.
        /// </summary>
        private static async Task<JToken> Save(string userid, string token, int module, object[] fields, object grid = null) =>
            (await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = module, fieldsDatanew = fields,
                tabledata = grid == null ? null : new[] { grid } }, token)).Body;

        /// <summary>
        /// Registers each field of a screen as TEXT; INSERT IGNORE keeps a definition already
        /// there, so reruns and tests sharing a module don't fail on it.
        /// </summary>
        private static void Screen(int module, string db, string table, params (int Id, string Col, bool Main, bool AddMore)[] fields)
        {
            // An add-more field takes the table name as its group, matching the group the tests
            // post, while other fields get a NULL group.
            foreach (var f in fields)
                Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol, IsAddMore, Addmoregrpname) " +
                    "VALUES (@f, @m, @d, @t, @c, @c, 'TEXT', @k, @a, IF(@a, @t, NULL))", ("@f", f.Id), ("@m", module), ("@d", db), ("@t", table), ("@c", f.Col), ("@k", f.Main), ("@a", f.AddMore));
        }

        [Fact]
        public async Task SavingAForexEnquirysVendorsLogsEachAssignmentAndPricesItsGst()
        {
            // The main Enquiryno is the only non-add-more field; the five others are the vendor
            // rows' columns, all grouped as ForexEnquiryVendor.
            string userid = Db.NewStaff("Pw-fx-1"), token = await Site.Token(userid, "Pw-fx-1"), enq = "FX" + Tag();
            Screen(340, "FOREX", "ForexEnquiryVendor", (3401, "Enquiryno", true, false), (3402, "VendorCode", false, true), (3403, "CurrencyRec", false, true),
                (3404, "VendorForexQty", false, true), (3405, "StaffID", false, true), (3406, "CurrRecvStatus", false, true));
            int start = new Random().Next(9001, 99000) * 1000000;
            // One GST band starting at start and spanning 100000, with rate 1, fixed 500 and
            // minimum 600, so the enquiry's amount below falls inside it.
            Db.Scalar("PTS_B2B", "INSERT INTO ForexGSTPer (mintrans, maxtrans, gstper, Fixed, Mingst) VALUES (@m, @m + 100000, 1, 500, 600)", ("@m", start));
            // The enquiry's amount sits 50001 above the band start with delivery charges 100, and
            // its order status starts as PENDING.
            Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, INRAmount, DeliveryCharges, Vendororderstatus) VALUES (@e, @a, 100, 'PENDING')", ("@e", enq), ("@a", start + 50001));
            const string g = "ForexEnquiryVendor";

            // Two vendor rows are posted column by column: row 1 is V01, USD 500, staff one,
            // status NO; row 2 is V02, EUR 300, staff two, status YES.
            var body = await Save(userid, token, 340, new[] { Field(3401, "Enquiryno", enq, true, g), Field(3402, "VendorCode", "", false, g, "V01", "V02"),
                Field(3403, "CurrencyRec", "", false, g, "USD", "EUR"), Field(3404, "VendorForexQty", "", false, g, "500", "300"),
                Field(3405, "StaffID", "", false, g, "stf-ravi", "stf-anil"), Field(3406, "CurrRecvStatus", "", false, g, "NO", "YES") });
            // Worked through: 1% of 50001 is 500.01, plus 500 makes 1000.01, and 18% of that is
            // 180.0018, stored as 180.00. The total is the amount plus 100 plus 180, and the
            // status moves from PENDING to INPROCESS.
            Assert.Equal("Success", (string)body["Resp"]);
            // GST: 1% of the amount above the band's start plus 500, at 18%; the total adds the delivery charges.
            Assert.Equal("180.00|" + (start + 50001 + 100 + 180) + ".00|INPROCESS", Db.Scalar("FOREX",
                "SELECT CONCAT_WS('|', GSTAmount, TotalAmount, Vendororderstatus) FROM ForexEnquiry WHERE Enquiryno = @e", ("@e", enq)));
            // In log order, each row's staff entry comes first: NO logs a staff assignment for
            // that currency, and YES logs a receipt handed over to the saving user by that row's
            // staff. Each vendor's assignment follows.
            Assert.Equal("ORDER PROCESSING:Staff Assigned For Currency USD of Quantity 500 To stf-ravi|" +
                "ORDER RECIEVED ASSIGN:Currency EUR For Quantity 300 Recieved and Handdover To " + userid + " By stf-anil|" +
                "ORDER PROCESSING:Vendor Assigned V01 For Currency USD 500|ORDER PROCESSING:Vendor Assigned V02 For Currency EUR 300",
                Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(CONCAT(Type, ':', Remarks) ORDER BY Recnumber SEPARATOR '|') FROM IPLogsData WHERE Recordno = @e", ("@e", enq)));
        }

        [Fact]
        public async Task SavingAForexReportRequestTicksThatReportOnThePeriodsPaidEnquiries()
        {
            // The report type doubles as the checklist description, so only this run's checklist
            // rows are read back.
            string userid = Db.NewStaff("Pw-fx-2"), token = await Site.Token(userid, "Pw-fx-2"), tag = Tag(), report = "LRS " + tag;
            Screen(343, "CommonDB_For_UI", "ForexReportsUpload", (3431, "refno", true, false), (3432, "Fromdate", false, false), (3433, "todate", false, false), (3434, "ReportType", false, false));
            // A is paid in May, B is unpaid in May and C is paid in July, so only A falls both in
            // the period and among paid enquiries.
            foreach (var (enq, paid, date) in new[] { ("A", "SUCCESS", "2025-05-10"), ("B", "PENDING", "2025-05-12"), ("C", "SUCCESS", "2025-07-01") })
            {
                Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, PayStatus, createdon) VALUES (@e, @p, @d)", ("@e", enq + tag), ("@p", paid), ("@d", date));
                Db.Scalar("CommonDB_For_UI", "INSERT INTO ForexChecklist (enquiryno, description) VALUES (@e, @r)", ("@e", enq + tag), ("@r", report));
            }

            // The posted period is 2025-05-01 to 2025-05-31; refno is the main field and the other
            // three are plain fields.
            var body = await Save(userid, token, 343, new[] { Field(3431, "refno", "RP" + tag, true), Field(3432, "Fromdate", "2025-05-01"),
                Field(3433, "todate", "2025-05-31"), Field(3434, "ReportType", report) });
            Assert.Equal("Success", (string)body["Resp"]);
            // Only A is ticked (IsSelected 1). B is unpaid and C lies outside the period, so both
            // stay 0.
            Assert.Equal("A" + tag + ":1,B" + tag + ":0,C" + tag + ":0", Db.Scalar("CommonDB_For_UI",
                "SELECT GROUP_CONCAT(CONCAT(enquiryno, ':', IsSelected) ORDER BY enquiryno) FROM ForexChecklist WHERE description = @r", ("@r", report)));
        }

        [Fact]
        public async Task SavingAForexPurchaseRaisesAnApprovalForItsBill()
        {
            // The purchase's serial doubles as the posted LeadID, which is how the save finds its
            // FLM_MAST row.
            string userid = Db.NewStaff("Pw-fx-3"), token = await Site.Token(userid, "Pw-fx-3"), enq = "PB" + Tag(), vendor = "Vendor " + enq;
            Screen(325, "INSURANCE", "leads", (1, "LeadID", true, false));
            // A purchase ('P') header with the vendor name, bill date and currency that the
            // approval copies.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FLM_MAST (FM_SERIAL, FM_PUR_SOL, FM_NAME, FM_DATE, FM_CUR_COD) VALUES (@e, 'P', @v, '2025-06-14', 'USD')", ("@e", enq), ("@v", vendor));
            // Two purchase lines whose rupee equivalents are summed into the approval amount.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_PUR_SOL, FT_RS_EQUL) VALUES (@e, 'P', '41500'), (@e, 'P', '8300')", ("@e", enq));

            var body = await Save(userid, token, 325, new[] { Field(1, "LeadID", enq, true) });
            // Worked through: 41500 + 8300 = 49800.00. From the bill date 2025-06-14 the period
            // runs from 2025-05-31 to 2025-06-30. The approval is found by the vendor name stored
            // in company.
            Assert.Equal("Success", (string)body["Resp"]);
            // Due on the bill's date, for the month from the last day of the month before.
            Assert.Equal("Vendor|49800.00|2025-06-14|CONTOSO FINANCE CORP|" + userid + "|2025-05-31|2025-06-30|USD", Db.Scalar("INSURANCE",
                "SELECT CONCAT_WS('|', payment_type, amount, due_date, account_of, person_id, period_frm, period_to, AldevexCode) FROM approvals WHERE company = @v", ("@v", vendor)));
        }

        [Fact]
        public async Task AnApprovedPaymentRequestLeavesItsBillsPendingWithoutVoucherRightsAndIsVoucheredWithThem()
        {
            // The ledger name also names a per-year database, ledger plus 2025, created below for
            // this run alone.
            string userid = Db.NewStaff("Pw-fx-6"), token = await Site.Token(userid, "Pw-fx-6"), tag = Tag(), pay = "PR" + tag, ledger = "PAYL" + tag;
            Screen(345, "PTS_B2B", "Agent_Payment_Request", (3451, "pay_id", true, false), (3452, "STATUS", false, false));
            // A positive RECEIVE deposit of 1500 for party P7001 into bank code 110020; its dbname
            // points the vouchers at this run's ledger.
            Db.Scalar("PTS_B2B", "INSERT INTO Agent_Payment_Request (pay_id, Deposit_date, dbname, Payment_mode, TransactionType, Amount, Remarks, BankCode, PartyCode, ref_no, Accountno) " +
                "VALUES (@p, '2025-06-10', @l, 'NEFT', 'RECEIVE', 1500, 'Agent deposit', '110020', 'P7001', 'UTR1', '5550001')", ("@p", pay), ("@l", ledger));
            // The save's condition (345/2229): a request of a positive amount is saved with SUCCESS.
            if (Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM DynamicCondResults r WHERE r.Moduleid = 345 AND r.Button_tabid = 2229")) == 0)
                Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicCondTables (Moduleid, Button_tabid, TableSeq, Alias, Colname, FilterField, dbname, tablename) " +
                    "VALUES (345, 2229, 1, 'pr', 'pay_id', '3451', 'PTS_B2B', 'Agent_Payment_Request');" +
                    "INSERT INTO DynamicCondColumns VALUES (345, 2229, 1, 1, 'pr', 'pay_id'), (345, 2229, 2, 1, 'pr', 'Amount');" +
                    "INSERT INTO DynamicCondMapping (Moduleid, Button_tabid, Seqno, tableseq, colname, fieldtype, cond1, cond2, condmatchingseq, IsStaticValue, Defaultvalue) " +
                    "VALUES (345, 2229, 1, 1, 'Amount', 'NUMERIC', '>', '<', '0', 1, '0');" +
                    "INSERT INTO DynamicCondResults (Moduleid, Button_tabid, ConditionSymbol, Statuscol, Status, colorcode, colorname, dbname, tablename, maincol, MainColFieldid, sectioncode, Message) " +
                    "VALUES (345, 2229, '>', 'STATUS', 'APPROVED', '#0ea41c', 'Green', 'PTS_B2B', 'Agent_Payment_Request', 'pay_id', '3451', 'AUTO', 'SUCCESS')");
            // The voucher tables are created LIKE the shared Aldevex ones, so this test's vouchers
            // and counter don't touch other ledgers.
            Db.Scalar("Aldevex", $"CREATE DATABASE {ledger}2025");
            foreach (var table in new[] { "Voucher", "hpparam" })
                Db.Scalar("Aldevex", $"CREATE TABLE {ledger}2025.{table} LIKE Aldevex.{table}");
            // The BRV counter starts at 41, so the voucher posted below is numbered 000042.
            Db.Scalar("Aldevex", $"INSERT INTO {ledger}2025.hpparam (PAR_TYPE, Par_ID, PAR_RM_TOT) VALUES ('FA', 'BRV', 41)");
            // The bills grid is column-major: each column carries one value per bill, giving bill
            // B-1 for 1000 and bill B-2 for 500.
            var bills = new { FieldID = 2267, Cols = new[] { ("VC_TYPE", "SAL", "SAL"), ("VC_VOUCHNO", "B-1", "B-2"), ("VC_VOUCHDT", "2025-05-01", "2025-05-09"), ("RequestAmount", "1000", "500") }
                .Select(c => new { Colname = c.Item1, Values = new[] { new { Values = c.Item2 }, new { Values = c.Item3 } } }).ToArray() };
            // Each approval posts the same main id, APPROVED status and bills, so a second call
            // re-approves the same request.
            async Task<JToken> Approve() => await Save(userid, token, 345, new[] { Field(3451, "pay_id", pay, true), Field(3452, "STATUS", "APPROVED") }, bills);
            // Lists the request's bills as billno:amount:status in bill order.
            string Bills() => (string)Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(CONCAT_WS(':', billno, amount, status) ORDER BY billno) FROM BillwiseEntries WHERE payid = @p", ("@p", pay));

            // SUCCESS is the condition's message for a positive amount, not the save's usual
            // Success.
            Assert.Equal("SUCCESS", (string)(await Approve())["Resp"]);
            // Without a voucher access right the bills are recorded but left PENDING, and no
            // voucher is posted.
            Assert.Equal("B-1:1000:PENDING,B-2:500:PENDING", Bills());

            // A VOUCHER right for this user over a period that covers the request's dates.
            Db.Scalar("PTS_B2B", "INSERT INTO StaffAccessRights (userid, type, startdate, enddate) VALUES (@u, 'VOUCHER', '2025-04-01', '2026-03-31')", ("@u", userid));
            Assert.Equal("SUCCESS", (string)(await Approve())["Resp"]);
            // Re-approving with the right marks both bills DONE, and there are still two bill
            // rows, not four.
            Assert.Equal("B-1:1000:DONE,B-2:500:DONE", Bills());
            // A bank receipt: the bank debited the whole deposit, each bill credited to the party under the next BRV number.
            Assert.Equal("D 110020  1500.00 000042;C 162010 P7001 -1000.00 B-1;C 162010 P7001 -500.00 B-2", Db.Scalar("Aldevex",
                $"SELECT GROUP_CONCAT(CONCAT_WS(' ', VC_DR_CR, VC_CODE, VC_SUB_LED, VC_AMOUNT, VC_BLIV_NO) ORDER BY VC_SRNO SEPARATOR ';') FROM {ledger}2025.Voucher WHERE VC_TYPE = 'BRV' AND VC_PAY_TO = @p", ("@p", pay)));
            // The request takes the condition's status, section and colour, plus the voucher
            // number that was posted.
            Assert.Equal("APPROVED|000042|AUTO|Green", Db.Scalar("PTS_B2B", "SELECT CONCAT_WS('|', STATUS, Voucherno, SectionCode, Colorname) FROM Agent_Payment_Request WHERE pay_id = @p", ("@p", pay)));
        }

        [Fact]
        public async Task AVendorsBillApprovalAndMailFilterRulesAreSavedWithTheRecord()
        {
            string userid = Db.NewStaff("Pw-fx-4"), token = await Site.Token(userid, "Pw-fx-4"), vendor = "VEN" + Tag();
            // Only the main LeadID is registered; the vendor's id is posted as it.
            Screen(309, "INSURANCE", "leads", (1, "LeadID", true, false));
            // One-row grid: each column has a single value.
            object Grid(int field, params (string Col, string Value)[] cols) =>
                new { FieldID = field, Cols = cols.Select(c => new { Colname = c.Col, Values = new[] { new { Values = c.Value } } }).ToArray() };

            // Field 1134 has no column and repeats the vendor; the 2739 grid carries the bill
            // number and amount that the approval is raised from.
            var body = await Save(userid, token, 309, new[] { Field(1, "LeadID", vendor, true), Field(1134, "", vendor) }, Grid(2739, ("VC_VOUCHNO", "B-17"), ("VC_AMOUNT", "2500")));
            Assert.Equal("Success", (string)body["Resp"]);
            // The approval is found by paymentfor, the vendor id, and is raised as a VENDOR
            // payment of 2500.00, Pending, for the saving user.
            Assert.Equal("VENDOR|2500.00|Pending|" + userid, Db.Scalar("INSURANCE", "SELECT CONCAT_WS('|', payment_type, amount, status, person_id) FROM approvals WHERE paymentfor = @v", ("@v", vendor)));

            // A second save with the 2772 grid adds a mail filter rule; RecNumber 0 posts the rule
            // as a new row.
            await Save(userid, token, 309, new[] { Field(1, "LeadID", vendor, true) }, Grid(2772, ("RecNumber", "0"), ("company", vendor), ("mappingtype", "VENDOR"),
                ("Type", "VENDOR"), ("FilterColumn", "FromEmail"), ("FilterValue", "@acme.example")));
            // The rule lands in the testemail database, keyed by the vendor as company.
            Assert.Equal("VENDOR|FromEmail|@acme.example", Db.Scalar("testemail", "SELECT CONCAT_WS('|', Type, FilterColumn, FilterValue) FROM EmailFilterRules WHERE company = @v", ("@v", vendor)));
        }

        [Fact]
        public async Task AMailTemplateIsAddedByItsTypeAndThenUpdated()
        {
            string userid = Db.NewStaff("Pw-fx-5"), token = await Site.Token(userid, "Pw-fx-5"), type = "T" + Tag();
            // The button's fields are seeded only when absent. Field 28021 maps to the main
            // templateType column and 28022 to EmailTemplate.
            if (Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM ButtonFields b WHERE b.ModuleID = 309 AND b.buttonID = 2802")) == 0)
                Db.Scalar("CommonDB_For_UI", "INSERT INTO ButtonFields (ModuleID, buttonID, FieldID, DBname, Tabname, Colname, Ismaincol) VALUES " +
                    "(309, 2802, 28021, 'CommonDB_For_UI', 'EmailTemplates', 'templateType', 1), (309, 2802, 28022, 'CommonDB_For_UI', 'EmailTemplates', 'EmailTemplate', 0)");
            // Posts the type and template text as the button's two fields; this endpoint reports
            // its outcome in Message rather than Resp.
            async Task<JToken> Post(string template) => (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "309", ButtonID = "2802",
                PostedJson = new[] { new { FieldID = "28021", FieldName = "", FieldValue = type }, new { FieldID = "28022", FieldName = "", FieldValue = template } } }, token)).Body;

            Assert.Equal("Success", (string)(await Post("Dear {{Name}},"))["Message"]);
            // The second post has the same type and new text.
            Assert.Equal("Success", (string)(await Post("Hello {{Name}}, it's done."))["Message"]);
            // The template is found by its type: the second post replaced the first text in place,
            // so one row remains.
            Assert.Equal("1|Hello {{Name}}, it's done.", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT(COUNT(*), '|', MAX(EmailTemplate)) FROM EmailTemplates WHERE templateType = @t", ("@t", type)));
        }
    }
}
