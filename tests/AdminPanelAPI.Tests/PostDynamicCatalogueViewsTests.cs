/*
 * Checks PostDynamic's catalogue views. Each view is asked for by module and button ID, with field
 * values posted as PostedJson. The test seeds matching rows for a random vendor code and for
 * "other" plus that code, then checks that each view returns only the posted vendor's rows, in the
 * expected order and with the expected follow-up FieldID. Each seed uses a new code, so rows from
 * other runs don't collide.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's catalogue views of a vendor or party: gift cards, SIM card plans, currency rates, credit cards,
    // supplier products, commissions by company or airline vendor, commission entries, and the ticket lists.
    public class PostDynamicCatalogueViewsTests
    {
        /// <summary>
        /// Turns (Id, Value) pairs into PostedJson entries with an empty FieldName and returns only
        /// the reply body.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Id, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Id, FieldName = "", FieldValue = f.Value }).ToArray() }, token)).Body;

        [Fact]
        public async Task EachCatalogueViewListsThePostedVendorsRows()
        {
            string userid = Db.NewStaff("Pw-cat-1"), token = await Site.Token(userid, "Pw-cat-1");
            string code = "V" + Guid.NewGuid().ToString("N").Substring(0, 9);
            Db.Scalar("GiftCard", "INSERT INTO GiftProducts (ProductID, ProductName, MinQty, MaxQty) VALUES (@c, 'Pine card', 1, 5)", ("@c", code));
            Db.Scalar("GiftCard", "INSERT INTO GiftProducts_razorpay (ProductID, ProductName, MinQty, MaxQty) VALUES (@c, 'Razor card', 1, 9)", ("@c", code));
            // The "other" copies give every view a second vendor's rows, which the single-row
            // assertions must not see.
            foreach (var c in new[] { code, "other" + code })
            {
                Db.Scalar("FOREX", "INSERT INTO SimCardData (Company, CountryName, PlanAmount, Planname) VALUES (@c, 'Japan', 25, 'Roam 7')", ("@c", c));
                Db.Scalar("FOREX", "INSERT INTO CurrencyList (VendorCode, Currencyname, CurrencyCode, Price, DisplayOrder) VALUES (@c, 'Yen', 'JPY', 0.55, 2), (@c, 'Dollar', 'USD', 83.1, 1)", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO credit_cards (owner, card_no, `limit`, aldevex_code) VALUES ('Asha Rao', '4111', 50000, @c)", ("@c", c));
                Db.Scalar("PTS_B2B", "INSERT INTO supplierproducts (supid, ProductName) VALUES (@c, 'Hotels')", ("@c", c));
                Db.Scalar("PTS_B2B", "INSERT INTO Vendor_AirLineCommission (VendorCode, AirlineCode, BasicPer, STATUS) VALUES (@c, '6E', 3, 'Y'), (@c, 'AI', 2, 'N')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO sup_commission (sup_id, company, basic_per, status) VALUES ('S1', @c, 15, 'Y')", ("@c", c));
                Db.Scalar("INSURANCE", "INSERT INTO insurance_vendor_business (Business_ID, company_name, branch, Total_Com, st_date) VALUES ('B1', 'Acko', @c, 120, '2025-05-01'), ('B2', 'Acko', @c, 80, '2025-06-01')", ("@c", c));
            }

            // A posted value of PINELB reads GiftProducts; any other value, such as the code
            // below, reads GiftProducts_razorpay.
            var body = await Post(userid, token, "309", "2805", ("1", "PINELB"));
            Assert.Equal(2806, (int)body["FieldID"]);
            Assert.Equal("Pine card", (string)body["Table"].Single(r => (string)r["ProductID"] == code)["ProductName"]);
            body = await Post(userid, token, "309", "2805", ("1", code));
            Assert.Equal("Razor card", (string)body["Table"].Single(r => (string)r["ProductID"] == code)["ProductName"]);

            body = await Post(userid, token, "309", "2807", ("1", code));
            Assert.Equal("Roam 7", (string)body["Table"].Single()["Planname"]);
            body = await Post(userid, token, "309", "2809", ("1", code));
            // Rows come back in DisplayOrder, so USD (1) comes before JPY (2) although JPY was
            // inserted first.
            Assert.Equal(new[] { "USD", "JPY" }, body["Table"].Select(r => (string)r["CurrencyCode"]).ToArray());
            body = await Post(userid, token, "309", "2824", ("1", code));
            Assert.Equal(2825, (int)body["FieldID"]);
            Assert.Equal(50000m, (decimal)body["Table"].Single()["limit"]);
            body = await Post(userid, token, "309", "2775", ("1122", code));
            Assert.Equal("Hotels", (string)body["Table"].Single()["ProductName"]);

            // Commissions: an airline vendor's active ones for the type TRAVELS, else the posted company's.
            body = await Post(userid, token, "309", "2790", ("2758", "TRAVELS"), ("1134", code));
            // Of the vendor's two airline rows, only the one with STATUS Y is returned.
            Assert.Equal("6E", (string)body["Table"].Single()["CompanyCode"]);
            body = await Post(userid, token, "309", "2790", ("2758", "INSURANCE"), ("1127", code));
            Assert.Equal(15m, (decimal)body["Table"].Single()["BasicPer"]);
            body = await Post(userid, token, "309", "2792", ("1127", "Acko"), ("2794", code));
            // Rows come back newest st_date first: B2 (June) comes before B1 (May).
            Assert.Equal(new[] { "B2", "B1" }, body["Table"].Select(r => (string)r["Business_ID"]).ToArray());

            // The ticket lists: tickets billed after 1 August 2025.
            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS sampledb");
            // The ticket views read sampledb.ticket, so the test creates it with Aldevex.ticket's
            // layout when it is missing.
            Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS sampledb.ticket LIKE Aldevex.ticket");
            Db.Scalar("Aldevex", "INSERT INTO sampledb.ticket (tk_bliv_no, TK_PASSGER, TK_BLIV_DT, tk_net_amt) VALUES (@c, 'Ravi', '2025-09-01', 5400), (@o, 'Old', '2025-07-01', 10)",
                ("@c", code), ("@o", "o" + code));
            // Each button pairs with the FieldID its reply must carry. Both must return the
            // September ticket and leave out the July one.
            foreach (var (button, field) in new[] { ("2346", 2344), ("2349", 2348) })
            {
                body = await Post(userid, token, "350", button);
                Assert.Equal(field, (int)body["FieldID"]);
                Assert.Equal("Ravi", (string)body["Table"].Single(r => (string)r["tk_bliv_no"] == code)["TK_PASSGER"]);
                Assert.DoesNotContain("o" + code, body["Table"].Select(r => (string)r["tk_bliv_no"]));
            }
        }
    }
}
