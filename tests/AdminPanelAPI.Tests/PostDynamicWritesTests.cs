/*
 * Drives each PostDynamic write through Post, which turns (field, value) pairs into the PostedJson
 * array, then reads with Db.Scalar the rows the call left behind. Every test makes its own staff
 * user and token and seeds the databases first. Unique codes and random years keep rows and year
 * databases apart from those of other runs. Where a button's fields are resolved through the
 * ButtonFields table, ButtonField inserts those mappings before the post. Several tests chain
 * calls, so a later assertion depends on rows an earlier post wrote.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's actions that write: vendors, parties and vouchers, forex bills, stock, GST, approvals,
    // cards and brokerage, the FLM returns, a lead's details and comments, and the saves that a button's
    // fields map onto columns (motor quotes and details, portal vendors and parties).
    public class PostDynamicWritesTests
    {
        /// <summary>
        /// The tuples keep their order in the PostedJson array, and the FieldName sent is always
        /// empty.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Field, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Field, FieldName = "", FieldValue = f.Value }).ToArray() }, token)).Body;

        /// <summary>
        /// Eight hex characters of a new GUID, used to keep codes, ledgers and references unique
        /// per run.
        /// </summary>
        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Adds one mapping from a module's button field to a database, table and column; main sets
        /// Ismaincol, which the tests give to the identifying column such as record_id, RefNo or
        /// Userid.
        /// </summary>
        private static void ButtonField(int module, int button, int field, string db, string table, string column, bool main = false) =>
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ButtonFields (ModuleID, buttonID, FieldID, DBname, Tabname, Colname, Ismaincol) VALUES (@m, @b, @f, @d, @t, @c, @k)",
                ("@m", module), ("@b", button), ("@f", field), ("@d", db), ("@t", table), ("@c", column), ("@k", main));

        [Fact]
        public async Task OpenVendorAddsTheVendorToTheLedger()
        {
            string userid = Db.NewStaff("Pw-writes-1"), token = await Site.Token(userid, "Pw-writes-1");
            // A fresh database named VEN plus a code, with a VENDOR table cloned from
            // Aldevex.VENDOR, serves as the ledger named in field 2099.
            string ledger = "VEN" + Unique();
            Db.Scalar("Aldevex", "CREATE DATABASE " + ledger);
            Db.Scalar("Aldevex", "CREATE TABLE " + ledger + ".VENDOR LIKE Aldevex.VENDOR");

            // Field 2101 is sent empty, so the server picks the vendor code itself and returns it
            // as the first field; the cheque name is the mobile of field 2110 followed by the
            // value of field 2092, here 9876543210AB1234.
            var body = await Post(userid, token, "341", "0", ("2092", "AB1234"), ("2110", "9876543210"), ("2101", ""), ("2099", ledger));
            Assert.Equal("91234", (string)body["fields"][0]["Value"]);
            Assert.Equal("9876543210AB1234", Db.Scalar("Aldevex", "SELECT VN_CHQ_NAM FROM " + ledger + ".VENDOR WHERE VN_VEN_COD = '91234' AND VN_STATUS = 'A'"));
        }

        [Fact]
        public async Task OpenVendorAddsTheVendorToTheForexDesksLedgers()
        {
            string userid = Db.NewStaff("Pw-writes-25"), token = await Site.Token(userid, "Pw-writes-25");
            foreach (string ledger in new[] { "PINKIAIRSERVICES", "GARNETO" })
            {
                string vendor = "V" + Unique();
                // Here field 2101 carries a vendor code, and the same code comes back unchanged as
                // the first field.
                var body = await Post(userid, token, "341", "0", ("2092", "CD5678"), ("2110", "9123456789"), ("2101", vendor), ("2099", ledger));
                Assert.Equal(vendor, (string)body["fields"][0]["Value"]);
                // The WHERE also demands the company column equal the cheque name, so both hold
                // the mobile followed by field 2092, and the status must be A.
                Assert.Equal("9123456789CD5678|A", Db.Scalar(ledger, "SELECT CONCAT(VN_CHQ_NAM, '|', VN_STATUS) FROM VENDOR WHERE VN_VEN_COD = @v AND VN_COMPANY = VN_CHQ_NAM", ("@v", vendor)));
            }
        }

        [Fact]
        public async Task LeadDetailsAndCommentsSaveOnTheLead()
        {
            string userid = Db.NewStaff("Pw-writes-2"), token = await Site.Token(userid, "Pw-writes-2");
            // Random eight-digit tails behind 98 and 97 make two mobiles: one seeded on a lead,
            // one on no lead yet.
            string known = "98" + new Random().Next(10000000, 99999999), fresh = "97" + new Random().Next(10000000, 99999999);
            // The lead's record_id is read back through LAST_INSERT_ID in the same statement
            // batch.
            int lead = Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1) VALUES ('Old name', @p); SELECT LAST_INSERT_ID()", ("@p", known)));

            // An existing lead (by its mobile) takes the new details; a new mobile becomes a new lead.
            var body = await Post(userid, token, "67", "2413", ("112", "Mr"), ("113", "Ravi Kumar"), ("116", "Pune"), ("120", known), ("123", "ABCDE1234F"), ("125", "Sita"));
            Assert.Equal("Success", (string)body["Message"]);
            // The matched lead is updated in place and keeps its record_id, so the new name of
            // field 113 is read by that id.
            Assert.Equal("Ravi Kumar", Db.Scalar("OUTBOUNDCALLS", "SELECT cust_name FROM call_data WHERE record_id = @r", ("@r", lead)));
            // The value of field 125 goes to LeadCustomerDetails, keyed by both the mobile and the
            // lead's record id.
            Assert.Equal("Sita", Db.Scalar("OUTBOUNDCALLS", "SELECT Nominee FROM LeadCustomerDetails WHERE Mobile = @p AND Record_ID = @r", ("@p", known), ("@r", lead)));
            // Only a name and an unknown mobile are sent, and the new lead is found by phone1
            // afterwards, so the insert works without the other fields.
            await Post(userid, token, "67", "2413", ("113", "New Lead"), ("120", fresh));
            Assert.Equal("New Lead", Db.Scalar("OUTBOUNDCALLS", "SELECT cust_name FROM call_data WHERE phone1 = @p", ("@p", fresh)));

            // A listed reason is kept as it is; OTHERS keeps the typed comment. Each is added to the lead's comments.
            await Post(userid, token, "67", "2418", ("112", lead.ToString()), ("2416", "Call back"), ("2417", ""));
            body = await Post(userid, token, "67", "2418", ("112", lead.ToString()), ("2416", "Others"), ("2417", "Wants a quote"));
            // The first field returns the lead's whole comment text: the listed reason appears
            // somewhere in it, the typed comment comes last, and each entry is prefixed with the
            // user id and a colon.
            string comments = (string)body["fields"][0]["Value"];
            Assert.Contains(userid + ": Call back", comments);
            Assert.EndsWith(userid + ": Wants a quote", comments);
        }

        [Fact]
        public async Task MotorQuotesAndDetailsSaveToTheButtonsColumns()
        {
            string userid = Db.NewStaff("Pw-writes-3"), token = await Site.Token(userid, "Pw-writes-3");
            int lead = Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1) VALUES ('Motor lead', '9000000000'); SELECT LAST_INSERT_ID()"));
            // Field 901 maps to record_id as the main column, so the update is aimed at the seeded
            // lead's row, while 902 and 903 map to the columns it writes.
            ButtonField(67, 2514, 901, "OUTBOUNDCALLS", "call_data", "record_id", true);
            ButtonField(67, 2514, 902, "OUTBOUNDCALLS", "call_data", "Vehicleno");
            ButtonField(67, 2514, 903, "OUTBOUNDCALLS", "call_data", "Manufacturer");
            // The apostrophe in field 903's value has to reach the column intact, as the CONCAT
            // read below shows.
            var body = await Post(userid, token, "67", "2514", ("901", lead.ToString()), ("902", "MH12AB1234"), ("903", "Tata's"));
            Assert.Equal("Success", (string)body["Message"]);
            Assert.Equal("MH12AB1234|Tata's", Db.Scalar("OUTBOUNDCALLS", "SELECT CONCAT(Vehicleno, '|', Manufacturer) FROM call_data WHERE record_id = @r", ("@r", lead)));

            string quote = "Q" + Unique();
            // The quote mappings set no main column, and the saved row is afterwards found by its
            // QuoteNo alone.
            ButtonField(356, 2511, 911, "InsurancePortal", "QuoteBreakupDetails", "QuoteNo");
            ButtonField(356, 2511, 912, "InsurancePortal", "QuoteBreakupDetails", "Insurer");
            ButtonField(356, 2511, 913, "InsurancePortal", "QuoteBreakupDetails", "TotalPremium");
            // Field 999 has no ButtonFields row, yet the mapped fields still save, so an unmapped
            // field is passed over rather than failing the post.
            await Post(userid, token, "356", "2511", ("911", quote), ("912", "Acme General"), ("913", "12450"), ("999", "not a column"));
            Assert.Equal("Acme General|12450", Db.Scalar("InsurancePortal", "SELECT CONCAT(Insurer, '|', TotalPremium) FROM QuoteBreakupDetails WHERE QuoteNo = @q", ("@q", quote)));
        }

        /// <summary>
        /// Single throws when the ID appears zero times or more than once, so each lookup also
        /// checks the field comes back exactly once.
        /// </summary>
        private static string Field(JToken body, string id) => (string)body["fields"].Single(f => (string)f["FieldID"] == id)["Value"];

        [Fact]
        public async Task ForexStockGstApprovalQueueAndCards()
        {
            string userid = Db.NewStaff("Pw-writes-4"), token = await Site.Token(userid, "Pw-writes-4");
            // A made-up currency code limits the stock sums below to the rows this test inserts.
            string cur = "X" + Unique().Substring(0, 5), enq = "FX" + Unique(), card = "C" + Unique();

            // The stock from 1 April of the year holding the date to the date, per side.
            foreach (var (side, amt, date) in new[] { ("P", 500, "2024-03-31"), ("P", 1000, "2024-04-01"), ("P", 250, "2024-06-01"), ("S", 400, "2024-07-01"), ("S", 99, "2024-09-01") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_DATE) VALUES (@c, @s, @a, @d)", ("@c", cur), ("@s", side), ("@a", amt), ("@d", date));
            // For 2024-08-15 the window runs from 2024-04-01 to 2024-08-15: the 500 bought on 31
            // March and the 99 sold in September fall outside, leaving purchases of 1000 + 250 =
            // 1250 and sales of 400.
            var body = await Post(userid, token, "340", "2084", ("2034", cur), ("2042", "2024-08-15"));
            Assert.Equal(1250m, (decimal)body["Table"].Single(r => (string)r["Type"] == "Purchase")["Qty"]);
            Assert.Equal(400m, (decimal)body["Table"].Single(r => (string)r["Type"] == "Sale")["Qty"]);

            // GST: the band's rate on the amount above its start plus its fixed part, at least its least GST, at 18%.
            int start = new Random().Next(1, 9000) * 1000000;
            // Rate 1 per cent, fixed part 500, least GST 600.
            Db.Scalar("PTS_B2B", "INSERT INTO ForexGSTPer (mintrans, maxtrans, gstper, Fixed, Mingst) VALUES (@m, @m + 100000, 1, 500, 600)", ("@m", start));
            // At 50001 above the start, 1% is 500.01; adding the fixed 500 gives 1000.01, whose
            // 18% is asserted as 180. Field 2364's total adds the amount, the 100 of field 2363
            // and that 180.
            body = await Post(userid, token, "352", "2377", ("2358", (start + 50001).ToString()), ("2363", "100"), ("2355", "USD"));
            Assert.Equal(180m, decimal.Parse(Field(body, "2365")));
            Assert.Equal(start + 50001 + 100 + 180m, decimal.Parse(Field(body, "2364")));
            // At 1001 above the start, 10.01 + 500 = 510.01 is under the least 600, so 600 is
            // taxed instead, and 18% of 600 is 108.
            body = await Post(userid, token, "352", "2377", ("2358", (start + 1001).ToString()), ("2363", "0"));
            Assert.Equal(108m, decimal.Parse(Field(body, "2365")));

            // An enquiry waits in the queue until its documents are approved; an unknown one gives no fields.
            foreach (var (c, amt) in new[] { ("USD", 700), ("EUR", 300) })
                Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, CustomerName, CurrencyWant, ForexAmount, createdon) VALUES (@e, 'Meera Iyer', @c, @a, NOW())", ("@e", enq), ("@c", c), ("@a", amt));
            // Field 3441 is mapped to Enquiryno, and the queue answers under that field ID with a
            // table of enquiries.
            ButtonField(344, 3440, 3441, "FOREX", "ForexEnquiry", "Enquiryno");
            body = await Post(userid, token, "344", "3440");
            Assert.Equal(3441, (int)body["FieldID"]);
            Assert.Contains(body["Table"], r => (string)r["Enquiryno"] == enq);
            // Approving through field 2028 returns the posting user in field 2182 and APPROVED in
            // 2184; after that the enquiry leaves the queue.
            body = await Post(userid, token, "340", "2181", ("2028", enq));
            Assert.Equal(userid, Field(body, "2182"));
            Assert.Equal("APPROVED", Field(body, "2184"));
            Assert.DoesNotContain((await Post(userid, token, "344", "3440"))["Table"], r => (string)r["Enquiryno"] == enq);
            // An enquiry number no row holds gives an empty fields array rather than an error
            // message.
            Assert.Empty((await Post(userid, token, "340", "2181", ("2028", "NO" + enq)))["fields"]);

            // A card takes each currency of the enquiry; no enquiry fails.
            body = await Post(userid, token, "340", "2111", ("2028", enq), ("2139", card));
            Assert.Equal("Success", (string)body["Message"]);
            // Each currency row of the enquiry becomes its own load on the card, so the EUR load
            // carries that row's 300.
            Assert.Equal(300m, Convert.ToDecimal(Db.Scalar("CommonDB_For_UI", "SELECT Amount FROM PrepaidCardLoads WHERE cardno = @c AND currencytype = 'EUR'", ("@c", card))));
            // Without field 2028 there is no enquiry to load from, and the answer is Fail.
            Assert.Equal("Fail", (string)(await Post(userid, token, "340", "2111", ("2139", card)))["Message"]);
        }

        [Fact]
        public async Task APaymentRaisedForAVendorIsVoucheredOnceApproved()
        {
            string userid = Db.NewStaff("Pw-writes-5"), token = await Site.Token(userid, "Pw-writes-5");
            // The vendor's name carries the ref number, so the approval raised for it can be found
            // by name alone.
            string refno = "R" + Unique(), vendor = "Acme Supplies " + refno;
            Db.Scalar("INSURANCE", "INSERT INTO vendor_due_date (refno, vendor, due_day) VALUES (@r, @v, 10)", ("@r", refno), ("@v", vendor));

            // Field 1122 finds the vendor by refno in vendor_due_date; an unknown refno returns
            // Vendor Not Found.
            Assert.Equal("Success", (string)(await Post(userid, token, "309", "1128", ("1122", refno), ("2668", "5400")))["Message"]);
            Assert.Equal("Vendor Not Found", (string)(await Post(userid, token, "309", "1128", ("1122", "NO" + refno), ("2668", "1")))["Message"]);
            // The raised payment is a Pending approval in the vendor's name, for the amount of
            // field 2668, under the posting user.
            string raised = Db.Scalar("INSURANCE", "SELECT app_id FROM approvals WHERE account_of = @v AND amount = 5400 AND status = 'Pending' AND person_id = @u", ("@v", vendor), ("@u", userid)).ToString();

            // A pending approval makes no voucher; an approved one books its two heads in the year's ledger under the next JUR number.
            var (company, aldevex) = Ledgers.NewCompany(userid, 2024);
            Ledgers.List(company, aldevex);
            Ledgers.Sql($"CREATE TABLE {aldevex}2024.hpparam LIKE Aldevex.hpparam");
            // The year database's hpparam holds 9 as the last JUR number, so the next voucher is
            // numbered 000010.
            Ledgers.Sql($"INSERT INTO {aldevex}2024.hpparam (PAR_TYPE, Par_ID, PAR_RM_TOT) VALUES ('FA', 'JUR', 9)");
            Ledgers.Sql("UPDATE approvals SET company = @c WHERE app_id = @a", ("@c", company), ("@a", raised));
            // Even with the company set, a Pending approval makes no voucher and the message
            // starts with Approval not Create.
            Assert.StartsWith("Approval not Create", (string)(await Post(userid, token, "334", "2707", ("1887", raised)))["Message"]);

            // RETURNING app_id hands back the new row's id; the row names both heads: sub-ledger
            // V3001 of type V, and the BANK code 110020 as the second head.
            string approved = Convert.ToString(Db.Scalar("INSURANCE", "INSERT INTO approvals (amount, due_date, company, remarks, AldevexCode, subtype, SecondHeadType, SecondAldevexCode, status) " +
                "VALUES (2500.50, '2024-05-20', @c, 'Office rent ', 'V3001', 'V', 'BANK', '110020', 'Approved') RETURNING app_id", ("@c", company)));
            Assert.Equal("Success", (string)(await Post(userid, token, "334", "2707", ("1887", approved)))["Message"]);
            Assert.Equal("D 250010 V3001 2500.50 001;C 110020  -2500.50 002", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS(' ', VC_DR_CR, VC_CODE, VC_SUB_LED, VC_AMOUNT, VC_SRNO) ORDER BY VC_SRNO SEPARATOR ';') " +
                $"FROM {aldevex}2024.Voucher WHERE VC_TYPE = 'JUR' AND VC_VOUCHNO = '000010' AND VC_VOUCHDT = '2024-05-20' AND VC_PAY_TO = @a", ("@a", approved)));
            // The two lines are copied into B2BVoucher under payid JUR000010 with the same order
            // and signs.
            Assert.Equal("2500.50,-2500.50", Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(amt ORDER BY Recnumber) FROM B2BVoucher WHERE payid = 'JUR000010' AND appid = @a", ("@a", approved)));
            // The voucher is marked DONE in the reconcile table against the posting user.
            Assert.Equal("DONE", Db.Scalar("CommonDB_For_UI", "SELECT status FROM B2BVoucherReconcile WHERE portal_vouchno = '000010' AND portal_vc_type = 'JUR' AND entry_by = @u", ("@u", userid)));
        }

        [Fact]
        public async Task ForexSaleAndPurchaseBillsAnEnquiryUnderTheNextBillNumbers()
        {
            string userid = Db.NewStaff("Pw-writes-6"), token = await Site.Token(userid, "Pw-writes-6");
            string enq = "FE" + Unique(), bare = "FB" + Unique(), party = "P" + Unique(), vendor = "V" + Unique();
            // A random year from 2100 to 2899 names a year database that no other run is likely to
            // hold.
            int year = new Random().Next(2100, 2900);
            Db.Scalar("PINKIAIRSERVICES", $"CREATE DATABASE PINKIAIRSERVICES{year}");
            Db.Scalar("PINKIAIRSERVICES", $"CREATE TABLE PINKIAIRSERVICES{year}.hpparam LIKE Aldevex.hpparam");
            // Its hpparam keeps 41 as the last SOL number and 7 as the last DPU number.
            Db.Scalar("PINKIAIRSERVICES", $"INSERT INTO PINKIAIRSERVICES{year}.hpparam (PAR_TYPE, Par_ID, par_passwd, par_dr_cr, par_bak_no) VALUES ('RT', 'SOL', '41', 'S', 'L'), ('RT', 'DPU', '7', 'P', 'L')");
            Db.Scalar("PINKIAIRSERVICES", "INSERT INTO PARTY (CODE, NAME, CS_TERITOR) VALUES (@p, 'Dealer', 'FX')", ("@p", party));
            Db.Scalar("PINKIAIRSERVICES", "INSERT INTO VENDOR (VN_VEN_COD, VN_GRP_CD) VALUES (@v, 'FX')", ("@v", vendor));
            // The enquiry holds two currencies with different products, while the bare one holds a
            // single GBP row and gets no vendor entries.
            foreach (var (e, cur, amt, product) in new[] { (enq, "USD", 1000, "Currency Notes"), (enq, "EUR", 200, "Forex Card"), (bare, "GBP", 50, "Currency Notes") })
                Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, CustomerName, Product, CurrencyWant, ForexAmount, ConversionAmount, INRAmount, createdon, Purpose, CitySelected, Phone, TravelStartDate, Travelenddate) " +
                    "VALUES (@e, 'Ravi Kumar Shah', @p, @c, @a, 90, @a * 90, @d, 'Tourism', 'Pune', '9876543210', @s, @t)",
                    ("@e", e), ("@p", product), ("@c", cur), ("@a", amt), ("@d", $"{year}-05-10 11:00:00"), ("@s", $"{year}-06-01"), ("@t", $"{year}-06-08"));
            // One vendor entry for the enquiry: 1000 USD bought at 82.75.
            Db.Scalar("FOREX", "INSERT INTO ForexVendorEntries (Enquiryno, Vendorcode, CurrencyRec, VendorForexQty, PurchaseAmount) VALUES (@e, @v, 'USD', 1000, 82.75)", ("@e", enq), ("@v", vendor));

            // A sale to a dealer party (territory FX): a DPS bill with a line per currency, registered under the next SOL bill number.
            var body = await Post(userid, token, "340", "2083", ("2028", enq), ("2086", party));
            // The next SOL number after 41 is 42, padded to SL00042 and returned in field 2090.
            Assert.Equal("SL00042", Field(body, "2090"));
            // The sale master splits the customer's name into first name and surname and keeps D
            // and DPS. It counts 7 days from the 1 June start of travel to the 8 June end.
            Assert.Equal("Ravi|Kumar|D|DPS|7", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', FM_NAME, FM_SUR_NME, FM_PU_SL_T, FM_VOC_TYP, FM_NO_DAYS) FROM FLM_MAST WHERE FM_SERIAL = @e AND FM_PUR_SOL = 'S'", ("@e", enq)));
            // Each currency becomes a line in enquiry order: Currency Notes as type C, Forex Card
            // as type B.
            Assert.Equal("C USD 1000.00;B EUR 200.00", Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(CONCAT_WS(' ', FT_TYPE, FT_CURENCY, FT_AMOUNT) ORDER BY RecID SEPARATOR ';') FROM FLM_TRAN WHERE FT_SERIAL = @e AND FT_PUR_SOL = 'S'", ("@e", enq)));
            // The bill is registered under the desk's database name with type SALE.
            Assert.Equal("SALE|SL00042|PINKIAIRSERVICES", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', Type, Billno, Dbname) FROM AldevexEntries WHERE MainID = @e", ("@e", enq)));
            // With no enquiry in field 2028 the sale is refused with Fail.
            Assert.Equal("Fail", (string)(await Post(userid, token, "340", "2083", ("2086", party)))["Message"]);

            // The purchase from each vendor entry: a line at the vendor's rate under the next DPU number; none without vendor entries.
            Assert.Equal("Success", (string)(await Post(userid, token, "340", "2232", ("2028", enq)))["Message"]);
            // The purchase master records S and DPS with the vendor's code in FM_CUR_COD.
            Assert.Equal("S|DPS|" + vendor, Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', FM_PU_SL_T, FM_VOC_TYP, FM_CUR_COD) FROM FLM_MAST WHERE FM_SERIAL = @e AND FM_PUR_SOL = 'P'", ("@e", enq)));
            // The rupee equivalent is the vendor's quantity times its rate, 1000 × 82.75 = 82750,
            // parsed with the invariant culture so the decimal point reads the same on every
            // machine.
            Assert.Equal(82750m, decimal.Parse((string)Db.Scalar("CommonDB_For_UI", "SELECT FT_RS_EQUL FROM FLM_TRAN WHERE FT_SERIAL = @e AND FT_PUR_SOL = 'P' AND FT_CARD_REFNO = @v", ("@e", enq), ("@v", vendor)), System.Globalization.CultureInfo.InvariantCulture));
            // The next DPU number after 7 is 8, padded to PL00008.
            Assert.Equal("PL00008", Db.Scalar("CommonDB_For_UI", "SELECT Billno FROM AldevexEntries WHERE MainID = @e AND Type = 'PURCHASE'", ("@e", enq)));
            // The bare enquiry has no vendor entries, so its purchase is refused with that
            // message.
            Assert.Equal("Vendor Entries Missing", (string)(await Post(userid, token, "340", "2232", ("2028", bare)))["Message"]);
        }

        [Fact]
        public async Task Flm8AndBrokerageReportTheDesksBillsInThePeriod()
        {
            string userid = Db.NewStaff("Pw-writes-7"), token = await Site.Token(userid, "Pw-writes-7");
            string cur = "Z" + Unique().Substring(0, 6), bought = "B" + Unique(), sold = "S" + Unique();
            // Years from 5000 to 8999 keep these bills out of the period of any other test.
            int year = new Random().Next(5000, 9000);
            // A purchase of 100 on 1 January, before the May period, becomes the opening stock.
            Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_DATE) VALUES (@c, 'P', 100, @d)", ("@c", cur), ("@d", $"{year}-01-01"));
            // The bought bill is a dealer purchase (side P, kind D) of 500. The sold one is a
            // public sale (side S, kind P) of 200, and only it gives 150 commission to BRK1.
            foreach (var (serial, side, type, amt) in new[] { (bought, "P", "D", 500), (sold, "S", "P", 200) })
            {
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_PUR_SOL, FM_PU_SL_T, FM_COM_GTO, FM_COM_ON, FM_COM_PER, FM_COM_GVN) VALUES (@s, @d, @p, @t, 'BRK1', 'INR', 50, @g)",
                    ("@s", serial), ("@d", $"{year}-05-05"), ("@p", side), ("@t", type), ("@g", side == "S" ? 150 : 0));
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_DATE, FT_SERIAL, FT_TYPE, FT_RATE) VALUES (@c, @p, @a, @d, @s, 'C', 91.5)",
                    ("@c", cur), ("@p", side), ("@a", amt), ("@d", $"{year}-05-05"), ("@s", serial));
            }

            // FLM 8: per currency, the opening, each kind of purchase and sale in the period and the closing.
            var body = await Post(userid, token, "54", "2145", ("2143", $"{year}-05-01"), ("2144", $"{year}-05-31"));
            Assert.Equal(2146, (int)body["FieldID"]);
            // The table has a row per description and a column per currency, so the made-up
            // currency's column is read by description.
            var rows = body["Table"].ToDictionary(r => (string)r["Description"], r => (string)r[cur]);
            // Opening 100, dealer purchase 500, public sale 200, closing 100 + 500 - 200 = 400.
            Assert.Equal(new[] { "100.00", "500.00", "200.00", "400.00" }, new[] { "Opening", "Purchase From Dealer", "Sale to Public", "Closing Balance (Purchase-Sale)" }.Select(d => rows[d]));

            // Brokerage: the sales in the period that gave commission, with their forex and rates.
            body = await Post(userid, token, "54", "2393", ("2391", $"{year}-05-01"), ("2392", $"{year}-05-31"));
            // Only the sale gave commission, so Single also checks that the purchase is left out;
            // its row carries the serial, BRK1, forex 200 and commission 150.
            var sale = body["Table"].Single();
            Assert.Equal(sold + "|BRK1|200|" + cur + "|150", string.Join("|", (string)sale["Billno"], (string)sale["PartyCode"], (decimal)sale["ForexAmount"], (string)sale["Currency"], (decimal)sale["CommAmt"]));
        }

        [Fact]
        public async Task PortalVendorsAndPartiesSaveToTheButtonsTableAndReachTheirLists()
        {
            string userid = Db.NewStaff("Pw-writes-8"), token = await Site.Token(userid, "Pw-writes-8");
            string vendor = "PV" + Unique(), party = "PP" + Unique();
            // With no ButtonFields rows for button 2074 yet, the save has no columns to write and
            // answers Fail.
            Assert.Equal("Fail", (string)(await Post(userid, token, "354", "2074", ("2724", party)))["Message"]);
            // Each button maps its first field to the key column, RefNo or Userid, and the others
            // to the name and the due day or territory.
            ButtonField(309, 1135, 1122, "INSURANCE", "PortalVendors", "RefNo", true);
            ButtonField(309, 1135, 1123, "INSURANCE", "PortalVendors", "VendorName");
            ButtonField(309, 1135, 1124, "INSURANCE", "PortalVendors", "DueDay");
            ButtonField(354, 2074, 2724, "PTS_B2B", "PortalParties", "Userid", true);
            ButtonField(354, 2074, 2725, "PTS_B2B", "PortalParties", "PartyName");
            ButtonField(354, 2074, 2726, "PTS_B2B", "PortalParties", "Territory");

            // A new vendor is inserted, a known one updated; either way its payments can be raised under its latest name.
            Assert.Equal("Success", (string)(await Post(userid, token, "309", "1135", ("1122", vendor), ("1123", "Acme Traders"), ("1124", "5")))["Message"]);
            // The second post reuses the ref number, so it updates rather than inserts.
            await Post(userid, token, "309", "1135", ("1122", vendor), ("1123", "Acme Traders Ltd"), ("1124", "7"));
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("INSURANCE", "SELECT COUNT(*) FROM PortalVendors WHERE RefNo = @r", ("@r", vendor))));
            // The count stays at 1, and vendor_due_date, which the payment button looks vendors up
            // in, shows the later name and due day 7.
            Assert.Equal("Acme Traders Ltd|7", Db.Scalar("INSURANCE", "SELECT CONCAT(vendor, '|', due_day) FROM vendor_due_date WHERE refno = @r", ("@r", vendor)));

            // The portal party also reaches the desk's PARTY table with its name and territory.
            await Post(userid, token, "354", "2074", ("2724", party), ("2725", "Globe Forex"), ("2726", "FX"));
            Assert.Equal("Globe Forex|FX", Db.Scalar("PINKIAIRSERVICES", "SELECT CONCAT(NAME, '|', CS_TERITOR) FROM PARTY WHERE CODE = @p", ("@p", party)));
        }

        [Fact]
        public async Task BrokerageOnASaleIsBookedAgainstItsBill()
        {
            string userid = Db.NewStaff("Pw-writes-9"), token = await Site.Token(userid, "Pw-writes-9");
            // The broker code is BR plus six hex characters, and the random year names a fresh
            // year database for the vouchers.
            string enq = "FK" + Unique(), broker = "BR" + Unique().Substring(0, 6);
            int year = new Random().Next(2100, 2900);
            Db.Scalar("Aldevex", $"CREATE DATABASE GARNETO{year}");
            Db.Scalar("Aldevex", $"CREATE TABLE GARNETO{year}.Voucher LIKE Aldevex.Voucher");
            Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, CurrencyWant, ForexAmount) VALUES (@e, 'USD', 1000)", ("@e", enq));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_PUR_SOL) VALUES (@e, @d, 'S')", ("@e", enq), ("@d", $"{year}-05-10"));
            // The sale master dated in that year and its SALE entry under bill SL00077 are what
            // the brokerage is booked against.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO AldevexEntries (ModuleID, MainID, Type, Billno) VALUES ('340', @e, 'SALE', 'SL00077')", ("@e", enq));
            (string, string)[] Brokerage(string amount) => new[] { ("2028", enq), ("1651", amount), ("1653", "INR"), ("1654", "0.5"), ("1663", "P"), ("1652", broker), ("2388", "Globe Brokers"), ("2389", "BILL") };
            // Reads the SOL vouchers of bill SL00077 in the year database as sign, code,
            // sub-ledger and amount, in serial order.
            string vouchers = $"SELECT GROUP_CONCAT(CONCAT_WS(' ', VC_DR_CR, VC_CODE, VC_SUB_LED, VC_AMOUNT) ORDER BY VC_SRNO SEPARATOR ';') FROM GARNETO{year}.Voucher WHERE VC_TYPE = 'SOL' AND VC_VOUCHNO = 'SL00077'";

            Assert.Equal("Added Successfully", (string)(await Post(userid, token, "340", "2390", Brokerage("150")))["Message"]);
            // 150 is credited to 162010 under the broker's sub-ledger and debited to 320080 with
            // no sub-ledger.
            Assert.Equal($"C 162010 {broker} -150.00;D 320080  150.00", Db.Scalar("Aldevex", vouchers));
            // The enquiry keeps the amount, the broker's code and name, and the 0.5 rate.
            Assert.Equal($"150|{broker}|Globe Brokers|0.5", Db.Scalar("FOREX", "SELECT CONCAT_WS('|', FM_COM_GVN, FM_COM_GTO, brokerpartyname, FM_COM_PER) FROM ForexEnquiry WHERE Enquiryno = @e", ("@e", enq)));

            // A brokerage of nought takes the vouchers back; an enquiry with no sale bill adds nothing.
            await Post(userid, token, "340", "2390", Brokerage("0"));
            // Reposting with 0 deletes both lines; GROUP_CONCAT over no rows yields NULL, read
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, Db.Scalar("Aldevex", vouchers));
            // An enquiry with no sale entry answers Not Added.
            Assert.Equal("Not Added", (string)(await Post(userid, token, "340", "2390", ("2028", "NO" + enq), ("1651", "1"), ("1654", "1")))["Message"]);
        }

        [Fact]
        public async Task FlmReturnsListTheDealersBillsInThePeriod()
        {
            string userid = Db.NewStaff("Pw-writes-10"), token = await Site.Token(userid, "Pw-writes-10");
            string vendor = "GV" + Unique(), party = "GP" + Unique(), bought = "GB" + Unique(), sold = "GS" + Unique();
            int year = new Random().Next(5000, 9000);
            // The vendor's company, location and street, and the party's name, address and street,
            // are what the returns join into one name-and-address column.
            Db.Scalar("GARNETO", "INSERT INTO VENDOR (VN_VEN_COD, VN_COMPANY, VN_LOCATION, VN_STREET) VALUES (@v, 'Orbit FX', 'Mumbai', 'Link Road')", ("@v", vendor));
            Db.Scalar("GARNETO", "INSERT INTO PARTY (CODE, NAME, ADDRESS, CS_STREET) VALUES (@p, 'Globe Money', 'Pune', 'FC Road')", ("@p", party));
            foreach (var (serial, side, code) in new[] { (bought, "P", vendor), (sold, "S", party) })
            {
                // Each serial is a dealer bill, kind D, on 9 July, with its vendor or party in
                // FM_CB_CODE and two USD lines of 300 and 200 at 83.5.
                Db.Scalar("GARNETO", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_PUR_SOL, FM_PU_SL_T, FM_CB_CODE) VALUES (@s, @d, @p, 'D', @c)", ("@s", serial), ("@d", $"{year}-07-09"), ("@p", side), ("@c", code));
                foreach (int amt in new[] { 300, 200 })
                    Db.Scalar("GARNETO", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_RATE, FT_RS_EQUL) VALUES (@s, @d, 'USD', @p, @a, 83.5, @a * 83.5)",
                        ("@s", serial), ("@d", $"{year}-07-09"), ("@p", side), ("@a", amt));
            }
            (string, string)[] Period(string from, string to) => new[] { (from, $"{year}-07-01"), (to, $"{year}-07-31") };

            // FLM 1 on the day: per currency, the opening, each kind of purchase and sale (nought where there was none) and the closing.
            Db.Scalar("GARNETO", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT) VALUES (@s, @d, 'USD', 'P', 120)", ("@s", "GO" + Unique()), ("@d", $"{year}-01-01"));
            Db.Scalar("GARNETO", $"CREATE DATABASE GARNETO{year}");
            Db.Scalar("GARNETO", $"CREATE TABLE GARNETO{year}.HPPARAM LIKE Aldevex.hpparam");
            var flm1 = (await Post(userid, token, "54", "2153", ("2152", $"{year}-07-09")))["Table"].ToDictionary(r => (string)r["Description"], r => (string)r["USD"]);
            // Opening 120, dealer purchase 300 + 200 = 500, dealer sale 500, public ones 0,
            // closing 120 + 500 - 500 = 120.
            Assert.Equal(new[] { "120.00", "500.00", "0", "500.00", "0", "120.00" }, new[] { "Opening", "Purchase From Dealer", "Purchase From Public", "Sale to Dealer", "Sale to Public", "Closing Balance (Purchase-Sale)" }.Select(d => flm1[d]));

            // FLM 4: purchases from dealers, with the vendor's name and address; FLM 6 and 7: sales to dealers, with the party's.
            var body = await Post(userid, token, "54", "2164", Period("2162", "2163"));
            Assert.Equal(2165, (int)body["FieldID"]);
            var row = body["Table"].Single();
            // The date reads as dd/MM/yy, the address joins company, location and street with
            // spaces, and the rupees are 500 × 83.5 = 41750.
            Assert.Equal($"09/07/{year % 100:00}|{bought}|Orbit FX Mumbai Link Road|USD|500|41750", string.Join("|", (string)row["Date"], (string)row["Serial"],
                (string)row["Name And Address of Authorised Dealer or Authorised Money Changer to Whom Purchase"], (string)row["Currency"], (decimal)row["Amount"], (decimal)row["Rupees Equivalent Recieved"]));
            // FLM 6 shows the sold bill with the party's name, address and street and its 500
            // sold.
            row = (await Post(userid, token, "54", "2172", Period("2170", "2171")))["Table"].Single();
            Assert.Equal($"{sold}|Globe Money Pune FC Road|500", string.Join("|", (string)row["Serial"], (string)row["Name And Address of Authorised Dealer or Authorised Money Changer to Whom Sold"], (decimal)row["Amount"]));
            // FLM 7: the travellers cheques sold, not the currency notes.
            Db.Scalar("GARNETO", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_RATE, FT_RS_EQUL, FT_TYPE) VALUES (@s, @d, 'USD', 'S', 100, 83.5, 8350, 'T')",
                ("@s", sold), ("@d", $"{year}-07-09"));
            body = await Post(userid, token, "54", "2660", Period("2658", "2659"));
            Assert.Equal(2661, (int)body["FieldID"]);
            // Only the type T line appears, so the 300 and 200 lines of the same bill are left
            // out.
            Assert.Equal(8350m, (decimal)body["Table"].Single()["Rupees Equivalent Recieved"]);

            // A period with no sales gives the form's numbered header row.
            body = await Post(userid, token, "54", "2172", ("2170", $"{year + 1}-07-01"), ("2171", $"{year + 1}-07-31"));
            Assert.Equal("1", (string)body["Table"].Single()["Date"]);
        }
    }
}
