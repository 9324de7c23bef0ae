using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's actions that write: a vendor opened in a company's ledger, a lead's customer details
    // and comments, and the saves that the button's fields map onto columns (motor quotes and details).
    public class PostDynamicWritesTests
    {
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Field, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Field, FieldName = "", FieldValue = f.Value }).ToArray() }, token)).Body;

        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        private static void ButtonField(int module, int button, int field, string db, string table, string column, bool main = false) =>
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ButtonFields (ModuleID, buttonID, FieldID, DBname, Tabname, Colname, Ismaincol) VALUES (@m, @b, @f, @d, @t, @c, @k)",
                ("@m", module), ("@b", button), ("@f", field), ("@d", db), ("@t", table), ("@c", column), ("@k", main));

        [Fact]
        public async Task OpenVendorAddsTheVendorToTheLedger()
        {
            string userid = Db.NewStaff("Pw-writes-1"), token = await Site.Token(userid, "Pw-writes-1");
            string ledger = "VEN" + Unique();
            Db.Scalar("Aldevex", "CREATE DATABASE " + ledger);
            Db.Scalar("Aldevex", "CREATE TABLE " + ledger + ".VENDOR LIKE Aldevex.VENDOR");

            var body = await Post(userid, token, "341", "0", ("2092", "AB1234"), ("2110", "9876543210"), ("2101", ""), ("2099", ledger));
            Assert.Equal("91234", (string)body["fields"][0]["Value"]);
            Assert.Equal("9876543210AB1234", Db.Scalar("Aldevex", "SELECT VN_CHQ_NAM FROM " + ledger + ".VENDOR WHERE VN_VEN_COD = '91234' AND VN_STATUS = 'A'"));
        }

        [Fact]
        public async Task LeadDetailsAndCommentsSaveOnTheLead()
        {
            string userid = Db.NewStaff("Pw-writes-2"), token = await Site.Token(userid, "Pw-writes-2");
            string known = "98" + new Random().Next(10000000, 99999999), fresh = "97" + new Random().Next(10000000, 99999999);
            int lead = Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1) VALUES ('Old name', @p); SELECT LAST_INSERT_ID()", ("@p", known)));

            // An existing lead (by its mobile) takes the new details; a new mobile becomes a new lead.
            var body = await Post(userid, token, "67", "2413", ("112", "Mr"), ("113", "Ravi Kumar"), ("116", "Pune"), ("120", known), ("123", "ABCDE1234F"), ("125", "Sita"));
            Assert.Equal("Success", (string)body["Message"]);
            Assert.Equal("Ravi Kumar", Db.Scalar("OUTBOUNDCALLS", "SELECT cust_name FROM call_data WHERE record_id = @r", ("@r", lead)));
            Assert.Equal("Sita", Db.Scalar("OUTBOUNDCALLS", "SELECT Nominee FROM LeadCustomerDetails WHERE Mobile = @p AND Record_ID = @r", ("@p", known), ("@r", lead)));
            await Post(userid, token, "67", "2413", ("113", "New Lead"), ("120", fresh));
            Assert.Equal("New Lead", Db.Scalar("OUTBOUNDCALLS", "SELECT cust_name FROM call_data WHERE phone1 = @p", ("@p", fresh)));

            // A listed reason is kept as it is; OTHERS keeps the typed comment. Each is added to the lead's comments.
            await Post(userid, token, "67", "2418", ("112", lead.ToString()), ("2416", "Call back"), ("2417", ""));
            body = await Post(userid, token, "67", "2418", ("112", lead.ToString()), ("2416", "Others"), ("2417", "Wants a quote"));
            string comments = (string)body["fields"][0]["Value"];
            Assert.Contains(userid + ": Call back", comments);
            Assert.EndsWith(userid + ": Wants a quote", comments);
        }

        [Fact]
        public async Task MotorQuotesAndDetailsSaveToTheButtonsColumns()
        {
            string userid = Db.NewStaff("Pw-writes-3"), token = await Site.Token(userid, "Pw-writes-3");
            int lead = Convert.ToInt32(Db.Scalar("OUTBOUNDCALLS", "INSERT INTO call_data (cust_name, phone1) VALUES ('Motor lead', '9000000000'); SELECT LAST_INSERT_ID()"));
            ButtonField(67, 2514, 901, "OUTBOUNDCALLS", "call_data", "record_id", true);
            ButtonField(67, 2514, 902, "OUTBOUNDCALLS", "call_data", "Vehicleno");
            ButtonField(67, 2514, 903, "OUTBOUNDCALLS", "call_data", "Manufacturer");
            var body = await Post(userid, token, "67", "2514", ("901", lead.ToString()), ("902", "MH12AB1234"), ("903", "Tata's"));
            Assert.Equal("Success", (string)body["Message"]);
            Assert.Equal("MH12AB1234|Tata's", Db.Scalar("OUTBOUNDCALLS", "SELECT CONCAT(Vehicleno, '|', Manufacturer) FROM call_data WHERE record_id = @r", ("@r", lead)));

            string quote = "Q" + Unique();
            ButtonField(356, 2511, 911, "InsurancePortal", "QuoteBreakupDetails", "QuoteNo");
            ButtonField(356, 2511, 912, "InsurancePortal", "QuoteBreakupDetails", "Insurer");
            ButtonField(356, 2511, 913, "InsurancePortal", "QuoteBreakupDetails", "TotalPremium");
            await Post(userid, token, "356", "2511", ("911", quote), ("912", "Acme General"), ("913", "12450"), ("999", "not a column"));
            Assert.Equal("Acme General|12450", Db.Scalar("InsurancePortal", "SELECT CONCAT(Insurer, '|', TotalPremium) FROM QuoteBreakupDetails WHERE QuoteNo = @q", ("@q", quote)));
        }

        private static string Field(JToken body, string id) => (string)body["fields"].Single(f => (string)f["FieldID"] == id)["Value"];

        [Fact]
        public async Task ForexStockGstApprovalQueueAndCards()
        {
            string userid = Db.NewStaff("Pw-writes-4"), token = await Site.Token(userid, "Pw-writes-4");
            string cur = "X" + Unique().Substring(0, 5), enq = "FX" + Unique(), card = "C" + Unique();

            // The stock from 1 April of the year holding the date to the date, per side.
            foreach (var (side, amt, date) in new[] { ("P", 500, "2024-03-31"), ("P", 1000, "2024-04-01"), ("P", 250, "2024-06-01"), ("S", 400, "2024-07-01"), ("S", 99, "2024-09-01") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_DATE) VALUES (@c, @s, @a, @d)", ("@c", cur), ("@s", side), ("@a", amt), ("@d", date));
            var body = await Post(userid, token, "340", "2084", ("2034", cur), ("2042", "2024-08-15"));
            Assert.Equal(1250m, (decimal)body["Table"].Single(r => (string)r["Type"] == "Purchase")["Qty"]);
            Assert.Equal(400m, (decimal)body["Table"].Single(r => (string)r["Type"] == "Sale")["Qty"]);

            // GST: the band's rate on the amount above its start plus its fixed part, at least its least GST, at 18%.
            int start = new Random().Next(1, 9000) * 1000000;
            Db.Scalar("PTS_B2B", "INSERT INTO ForexGSTPer (mintrans, maxtrans, gstper, Fixed, Mingst) VALUES (@m, @m + 100000, 1, 500, 600)", ("@m", start));
            body = await Post(userid, token, "352", "2377", ("2358", (start + 50001).ToString()), ("2363", "100"), ("2355", "USD"));
            Assert.Equal(180m, decimal.Parse(Field(body, "2365")));
            Assert.Equal(start + 50001 + 100 + 180m, decimal.Parse(Field(body, "2364")));
            body = await Post(userid, token, "352", "2377", ("2358", (start + 1001).ToString()), ("2363", "0"));
            Assert.Equal(108m, decimal.Parse(Field(body, "2365")));

            // An enquiry waits in the queue until its documents are approved; an unknown one gives no fields.
            foreach (var (c, amt) in new[] { ("USD", 700), ("EUR", 300) })
                Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, CustomerName, CurrencyWant, ForexAmount, createdon) VALUES (@e, 'Meera Iyer', @c, @a, NOW())", ("@e", enq), ("@c", c), ("@a", amt));
            ButtonField(344, 3440, 3441, "FOREX", "ForexEnquiry", "Enquiryno");
            body = await Post(userid, token, "344", "3440");
            Assert.Equal(3441, (int)body["FieldID"]);
            Assert.Contains(body["Table"], r => (string)r["Enquiryno"] == enq);
            body = await Post(userid, token, "340", "2181", ("2028", enq));
            Assert.Equal(userid, Field(body, "2182"));
            Assert.Equal("APPROVED", Field(body, "2184"));
            Assert.DoesNotContain((await Post(userid, token, "344", "3440"))["Table"], r => (string)r["Enquiryno"] == enq);
            Assert.Empty((await Post(userid, token, "340", "2181", ("2028", "NO" + enq)))["fields"]);

            // A card takes each currency of the enquiry; no enquiry fails.
            body = await Post(userid, token, "340", "2111", ("2028", enq), ("2139", card));
            Assert.Equal("Success", (string)body["Message"]);
            Assert.Equal(300m, Convert.ToDecimal(Db.Scalar("CommonDB_For_UI", "SELECT Amount FROM PrepaidCardLoads WHERE cardno = @c AND currencytype = 'EUR'", ("@c", card))));
            Assert.Equal("Fail", (string)(await Post(userid, token, "340", "2111", ("2139", card)))["Message"]);
        }
    }
}
