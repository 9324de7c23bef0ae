/*
 * Tests saves that carry a grid in tabledata beside the posted fields, and checks each grid's rows
 * through SQL or through the PostDynamic view that lists them. Grid builds a one-row, column-major
 * grid. Save posts a main LeadID with that grid. View posts a single field value to a module's
 * button and returns the body, whose Table holds the rows. Each test registers the module's main
 * LeadID with INSERT IGNORE, then seeds, saves and reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Saving a record with the grid a module's screen posts beside its fields: a vendor's (309) contact persons or
    // products, an approval's (334) GST bill, each read back through the PostDynamic view that lists it; a TDS
    // return's (80) pending challans, recorded with their deductees; a voucher entry's (296) lines; a software
    // purchase's (369) products, requested and mailed as a payment link.
    public class RecordSaveTablesTests
    {
        /// <summary>
        /// Builds a one-row grid for the given grid field: each column name is paired with a single
        /// value.
        /// </summary>
        private static object Grid(int field, params (string Col, string Value)[] cols) =>
            new { FieldID = field, Cols = cols.Select(c => new { Colname = c.Col, Values = new[] { new { Values = c.Value } } }).ToArray() };

        /// <summary>
        /// Every save here posts the same single main field, LeadID, with the given id, and puts
        /// the grid as the sole element of tabledata.
        /// </summary>
        private static async Task<JToken> Save(string userid, string token, int module, string mainId, object grid) =>
            (await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = module,
                fieldsDatanew = new[] { new { FieldID = 1, Colname = "LeadID", FieldValue = mainId, IsMain = true } }, tabledata = new[] { grid } }, token)).Body;

        /// <summary>
        /// Calls a module's button with one field filled in; the caller picks the rows out of the
        /// returned Table.
        /// </summary>
        private static async Task<JToken> View(string userid, string token, string module, string button, string field, string value) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = new[] { new { FieldID = field, FieldName = "", FieldValue = value } } }, token)).Body;

        [Fact]
        public async Task AVendorsAndAnApprovalsGridsAreSavedWithTheRecord()
        {
            string userid = Db.NewStaff("Pw-grid-1"), token = await Site.Token(userid, "Pw-grid-1");
            // Both modules share one main-field definition on INSURANCE leads, and INSERT IGNORE
            // leaves an existing one untouched.
            foreach (int module in new[] { 309, 334 })
                Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) " +
                    "VALUES (1, @m, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1)", ("@m", module));
            string vendor = "G" + Guid.NewGuid().ToString("N").Substring(0, 9);

            // Grid 2760 holds one contact person whose supid is the vendor id.
            var body = await Save(userid, token, 309, vendor, Grid(2760, ("supid", vendor), ("PersonName", "Kiran Shah"), ("Mobile", "9800011111")));
            Assert.Equal("Success", (string)body["Resp"]);
            // Button 2761, with field 1122 set to the vendor, must list exactly one person; Single
            // fails on none or several.
            var person = (await View(userid, token, "309", "2761", "1122", vendor))["Table"].Single();
            Assert.Equal("Kiran Shah|9800011111", person["PersonName"] + "|" + person["Mobile"]);
            // Grid 2774 adds one product, and button 2775 lists the vendor's products.
            await Save(userid, token, 309, vendor, Grid(2774, ("RecNumber", "0"), ("supid", vendor), ("ProductName", "Rail passes")));
            Assert.Equal("Rail passes", (string)(await View(userid, token, "309", "2775", "1122", vendor))["Table"].Single()["ProductName"]);

            // The approval's GST bill is kept under the approval saved, whatever app_id the grid carried.
            string approval = new Random().Next(80000000, 90000000).ToString();
            // app_id is posted as "1", while account_of carries two parts joined by a bar.
            var bill = new List<(string, string)> { ("app_id", "1"), ("billno", "HB-" + approval), ("billdate", "2025-07-04"), ("bill_amount", "1180"), ("gst_on", "1000"),
                ("gst_rate", "18"), ("cgst", "90"), ("sgst", "90"), ("igst", "0"), ("vengstnumber", "29BBBBB1111B1Z5"), ("gst_frm", "2025-07-01"), ("gst_to", "2025-07-31"),
                ("gst_input", "YES"), ("report_type", "GSTR-2"), ("account_of", "Veltaza|Head office"), ("fileperiodfrom", ""), ("fileperiodto", ""), ("mainbillno", "") };
            body = await Save(userid, token, 334, approval, Grid(2776, bill.ToArray()));
            Assert.Equal("Success", (string)body["Resp"]);
            // Button 2777, filtered on field 1887, lists the approval's bills.
            var entry = (await View(userid, token, "334", "2777", "1887", approval))["Table"].Single();
            // The row is found under the saved approval id, not app_id 1, and account_of reads
            // back as only its part before the bar.
            Assert.Equal("HB-" + approval + "|1180|Veltaza", entry["billno"] + "|" + (decimal)entry["bill_amount"] + "|" + entry["account_of"]);
        }

        [Fact]
        public async Task SavingATdsReturnsPendingChallanRecordsItsDeducteesAndTheSummaryShowsItAdded()
        {
            string userid = Db.NewStaff("Pw-grid-2"), token = await Site.Token(userid, "Pw-grid-2");
            // Module 80's main LeadID is registered, but the save posts no main field.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) " +
                "VALUES (1, 80, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1)");
            string tag = Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper(), company = "Deductor " + tag;
            // Three deductees: two under 194C (TDS 2000 and 400) and one under 194J (1000).
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSDeduction (Company, PartyName, PAN, SectionCode, TDSDate, TDSON, Rate, StoredTDS) VALUES " +
                "(@c, 'Kapoor Builders', 'ABKPS1234Q', '194C', '2025-08-05', 100000, 2, 2000), (@c, 'Rao Movers', 'ABRPM4321K', '194C', '2025-08-05', 20000, 2, 400), " +
                "(@c, 'Iyer Legal', 'ABIPL5555L', '194J', '2025-08-05', 10000, 10, 1000)", ("@c", company));
            // The deposited challan of 2400 equals the two 194C deductions, 2000 + 400.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSData (Company, tax, taxdepdate, challanno, bsrcode) VALUES (@c, 2400, '2025-08-05', @n, '0510308')", ("@c", company), ("@n", tag));
            // Maps the deductor's name onto the company name written into the report rows.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO CompanyProfile (refcompany, company) VALUES (@c, 'Deductor Ltd')", ("@c", company));
            // Field ids paired with the return's period start, period end, deductor and LEDGERDB.
            var period = new[] { (2884, "2025-08-01"), (2885, "2025-08-31"), (2886, company), (2894, "LEDGERDB") };
            // One PENDING challan row for section 194C whose number is the run's tag, so the
            // report rows can be found by it.
            var challans = Grid(3091, ("Status", "PENDING"), ("tdsdate", "2025-08-05"), ("sectioncode", "194C"), ("challanno", tag), ("bsrcode", "0510308"), ("challanamt", "2400"));

            // The return's save writes no row of its own, so it answers with its initial "Failure".
            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = 80,
                fieldsDatanew = period.Select(p => new { FieldID = p.Item1, Colname = "", FieldValue = p.Item2, IsMain = false }).ToArray(), tabledata = new[] { challans } }, token);
            // The failure text comes back in ErrorMessage even though the challan's deductees were
            // still recorded.
            Assert.Equal("Failure", (string)body["ErrorMessage"]);
            // Only the two 194C deductees are recorded, numbered 1 and 2, with the profile's
            // company name; the 194J deductee is left out.
            Assert.Equal("1|ABKPS1234Q|Deductor Ltd|2000.00,2|ABRPM4321K|Deductor Ltd|400.00", Db.Scalar("CommonDB_For_UI",
                "SELECT GROUP_CONCAT(CONCAT_WS('|', sno, PAN, Company, TDS) ORDER BY sno) FROM temptdsreports WHERE challanno = @n", ("@n", tag)));
            // The summary button gets the same period fields, sent without FieldName.
            var (_, summary) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "80", ButtonID = "3090",
                PostedJson = period.Select(p => new { FieldID = p.Item1.ToString(), FieldValue = p.Item2 }) }, token);
            // The 194C row of the summary reads ADDED once its challan has been recorded.
            Assert.Equal("ADDED", (string)summary["Table"].Single(r => (string)r["SectionCode"] == "194C")["Status"]);
        }

        [Fact]
        public async Task SavingAVoucherEntryRecordsItsAccountingEntryAndPostsItsLinesUnderTheTypesNextNumber()
        {
            string userid = Db.NewStaff("Pw-grid-3"), token = await Site.Token(userid, "Pw-grid-3");
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) " +
                "VALUES (1, 296, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1)");
            // The expected voucher number is the shared ledger's BRV counter plus one, read before
            // the save.
            int next = Convert.ToInt32(Db.Scalar("Aldevex", "SELECT PAR_RM_TOT + 1 FROM PINKITEST2025.hpparam WHERE PAR_TYPE = 'FA' AND Par_ID = 'BRV'"));
            // The ticketing reference is stored as VC_PAY_TO, which is how the lines are found.
            string entry = "VE" + Guid.NewGuid().ToString("N").Substring(0, 10), ticketing = "T" + entry;
            // One column of the Lines add-more group; value i of every column belongs to line i.
            object Lines(int id, params string[] values) => new { FieldID = id, Colname = "", FieldValue = "", IsMain = false, IsAddMore = true, AddMoreGroup = "Lines",
                addmorevalues = values.Select(v => new { Value = v }).ToArray() };
            // Only the main field carries a column name (LeadID); the others are posted by id with
            // an empty column.
            object Field(int id, string value, bool main = false) => new { FieldID = id, Colname = main ? "LeadID" : "", FieldValue = value, IsMain = main, IsAddMore = false, AddMoreGroup = "",
                addmorevalues = new object[0] };

            // A bank payment (BPV) is booked under the receipt's (BRV) numbering, and the other way round.
            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = 296, fieldsDatanew = new[] {
                Field(1, entry, true), Field(626, "2025-06-10"), Field(628, "ORA-7"), Field(631, ticketing), Field(644, "BPV"),
                Lines(854, "D", "C"), Lines(856, "170010", "162010"), Lines(855, "", "P100"), Lines(625, "500", "500") } }, token);
            // The lines are a debit of 500 to 170010 and a credit of 500 to 162010 under
            // sub-ledger P100.
            Assert.Equal("Success", (string)body["Resp"]);
            // The counter is zero-padded to six digits, so 42 becomes 000042.
            string vno = next.ToString("000000");
            // The credit line is stored as a negative amount, -500.00, and both lines share the
            // BRV type and number.
            Assert.Equal("BRV|" + vno + "|170010|D|500.00|,BRV|" + vno + "|162010|C|-500.00|P100", Db.Scalar("Aldevex",
                "SELECT GROUP_CONCAT(CONCAT_WS('|', VC_TYPE, VC_VOUCHNO, VC_CODE, VC_DR_CR, VC_AMOUNT, VC_SUB_LED) ORDER BY VC_SRNO) FROM PINKITEST2025.Voucher WHERE VC_PAY_TO = @t", ("@t", ticketing)));
            // Button 2725 lists the entry by its main id.
            var (_, entries) = await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "296", ButtonID = "2725",
                PostedJson = new[] { new { FieldID = "1", FieldName = "", FieldValue = entry } } }, token);
            // The entry records the module and the saving user.
            Assert.Equal("296|" + userid, (string)entries["Table"].Single()["ModuleID"] + "|" + entries["Table"].Single()["Userid"]);
        }

        [Fact]
        public async Task SavingASoftwarePurchaseRequestsEachProductAndMailsThePaymentLink()
        {
            string userid = Db.NewStaff("Pw-grid-4"), token = await Site.Token(userid, "Pw-grid-4");
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) " +
                "VALUES (1, 369, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1)");
            // INSERT IGNORE keeps an existing PAYMENT template; the assertions below expect the
            // invoice number, total and rows to fill this one.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO EmailTemplates (templateType, EmailTemplate) VALUES ('PAYMENT', 'Invoice {{InvoiceNo}}: Rs. {{TotalAmount}}<table>{{TABLE}}</table><a href=\"{{PaymentLink}}\">Pay</a>')");
            // Two products, ACC-1 at 1499.50 and HR-2 at 500, posted column by column.
            var products = new { FieldID = 3672, Cols = new[] {
                new { Colname = "Productcode", Values = new[] { new { Values = "ACC-1" }, new { Values = "HR-2" } } },
                new { Colname = "Productname", Values = new[] { new { Values = "Ledger pack" }, new { Values = "Payroll" } } },
                new { Colname = "Price", Values = new[] { new { Values = "1499.50" }, new { Values = "500" } } } } };

            var body = await Save(userid, token, 369, "SW" + Guid.NewGuid().ToString("N").Substring(0, 10), products);
            Assert.Equal("Success", (string)body["Resp"]);
            // Requests are found by ClientID, the saving user, in insertion order.
            string requests = (string)Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(CONCAT_WS('|', Productcode, Price, Status, enquiryno) ORDER BY RecID) FROM SoftwareSubscription WHERE ClientID = @u", ("@u", userid));
            // The enquiry number is generated by the save, so it is read from the first row's
            // fourth part.
            string enquiry = requests.Split(',')[0].Split('|')[3];
            // Each product gets its own PENDING request, and both share one enquiry number.
            Assert.Equal("ACC-1|1499.50|PENDING|" + enquiry + ",HR-2|500.00|PENDING|" + enquiry, requests);
            // The mail is delivered to a folder named after the user id; Single requires exactly
            // one message.
            string mail = System.IO.File.ReadAllText(System.IO.Directory.GetFiles(System.IO.Path.Combine(Site.Root, ".run", "mail", userid, "new")).Single());
            Assert.Contains("Payment Link For Software Products", mail);
            // The total is the sum of the prices: 1499.50 + 500 = 1999.50.
            Assert.Contains("Invoice " + enquiry + ": Rs. 1999.50", mail);
        }
    }
}
