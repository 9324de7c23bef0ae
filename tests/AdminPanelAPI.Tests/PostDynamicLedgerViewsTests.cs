/*
 * Tests the ledger-style PostDynamic views against vouchers seeded straight into per-year
 * databases whose tables copy the schema of the Aldevex tables. One party code, unique to the run,
 * ties all the voucher rows together. Because the databases and tables are made with IF NOT
 * EXISTS, reruns reuse them, and the fresh party code and currency keep old rows out of the
 * single-row and filtered assertions. Every call goes through the Post helper, which sends the
 * fields in the order given.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's ledger-side views: a party's ledger of a financial year's vouchers (LedgerDownload, and getledger
    // with the party's name and a totals row; getyearwise's six years' totals; the 350/2345 voucher list), the forex
    // stock per currency (GetStock) and the files uploaded against a utility (GetUploadedFiles).
    public class PostDynamicLedgerViewsTests
    {
        /// <summary>
        /// Builds the PostDynamic request from (id, name, value) triples and returns only the
        /// response body, so the HTTP status is never checked here.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Id, string Name, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Id, FieldName = f.Name, FieldValue = f.Value }).ToArray() }, token)).Body;

        [Fact]
        public async Task LedgerStockAndFileViewsAnswerFromTheirTables()
        {
            string userid = Db.NewStaff("Pw-ledger-1"), token = await Site.Token(userid, "Pw-ledger-1");
            string party = "L" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS VELTAZA2031");
            Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS VELTAZA2031.Voucher LIKE Aldevex.Voucher");
            // The third voucher is dated 2032-05-01, after the 2032-03-31 end of the posted
            // period, so the ledger views never show it.
            foreach (var (type, no, date, drcr, amount) in new[] { ("AIR", "A1", "2031-05-02", "D", 900m), ("BRV", "R1", "2031-05-09", "C", 400m), ("AIR", "A2", "2032-05-01", "D", 50m) })
                Db.Scalar("Aldevex", "INSERT INTO VELTAZA2031.Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_SUB_LED, VC_DR_CR, VC_AMOUNT) VALUES (@t, @n, @d, 'P', @p, @c, @a)",
                    ("@t", type), ("@n", no), ("@d", date), ("@p", party), ("@c", drcr), ("@a", amount));

            var body = await Post(userid, token, "316", "1", ("1", "Code", party), ("2", "PeriodFrom", "2031-04-01"), ("3", "PeriodTo", "2032-03-31"), ("4", "OrderBy", "voucherdate"));
            // Dates come back as dd/MM/yyyy and amounts with two decimals. A debit leaves CR empty
            // and a credit leaves DR empty.
            Assert.Equal(new[] { "A1|02/05/2031|900.00|", "R1|09/05/2031||400.00" }, body["Table"].Select(r => r["Vouchno"] + "|" + r["Date"] + "|" + r["DR"] + "|" + r["CR"]).ToArray());
            // BRV set to NO drops the receipt voucher R1, and HideVoucherNo set to YES removes the
            // Vouchno property from the one row that remains.
            body = await Post(userid, token, "316", "1", ("1", "Code", party), ("2", "PeriodFrom", "2031-04-01"), ("3", "PeriodTo", "2032-03-31"), ("4", "BRV", "NO"), ("5", "HideVoucherNo", "YES"));
            Assert.Equal("AIR", (string)body["Table"].Single()["Type"]);
            Assert.Null(body["Table"].Single()["Vouchno"]);

            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS VELTAZA");
            // getledger takes the party's name from VELTAZA.PARTY, so that database and its tables
            // have to exist even though VENDOR stays empty.
            foreach (var table in new[] { "PARTY", "VENDOR" })
                Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS VELTAZA." + table + " LIKE Aldevex." + table);
            Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS VELTAZA2031.GLMST LIKE Aldevex.GLMST");
            Db.Scalar("Aldevex", "INSERT INTO VELTAZA.PARTY (CODE, NAME) VALUES (@p, 'Sunrise Travels')", ("@p", party));
            // Moves the party's vouchers onto the same account code that the year-wise and
            // 350/2345 vouchers below are seeded with.
            Db.Scalar("Aldevex", "UPDATE VELTAZA2031.Voucher SET VC_CODE = '162010' WHERE VC_SUB_LED = @p", ("@p", party));
            body = await Post(userid, token, "354", "2814", ("2817", "Code", party), ("2811", "From", "2031-04-01"), ("2812", "To", "2032-03-31"));
            Assert.Equal(2813, (int)body["FieldID"]);
            // The totals row comes first with an empty Vouchno and "Total " in Descrip, which is
            // why Head falls back to Descrip. Credits are shown as negative amounts, so the totals
            // are 900.00 and -400.00.
            Assert.Equal(new[] { "|Total |900.00|-400.00", "A1|Sunrise Travels|900.00|", "R1|Sunrise Travels||-400.00" },
                body["Table"].Select(r => r["Vouchno"] + "|" + (r["Head"] + "" == "" ? r["Descrip"] : r["Head"]) + "|" + r["DR"] + "|" + r["CR"]).ToArray());

            // The financial year starts in April, so a run in February 2026 takes 2025 as the
            // current year.
            int year = DateTime.Now.Month < 4 ? DateTime.Now.Year - 1 : DateTime.Now.Year;
            for (int y = year - 5; y <= year; y++)
            {
                Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS ORVANE" + y);
                Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS ORVANE" + y + ".Voucher LIKE Aldevex.Voucher");
                // Each year's amount is y - 2000 (for example 25 for 2025), so every year column
                // of the answer carries a different total.
                Db.Scalar("Aldevex", "INSERT INTO ORVANE" + y + ".Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_SUB_LED, VC_AMOUNT) VALUES ('AIR', 'Y1', NOW(), '162010', @p, @a)",
                    ("@p", party), ("@a", y - 2000));
            }
            body = await Post(userid, token, "354", "2821", ("2817", "Code", party));
            Assert.Equal(2820, (int)body["FieldID"]);
            // The single answer row has one column per year named by the year itself; the check
            // reads the current year and the year five back.
            Assert.Equal((year - 2000) + ".00|" + (year - 2005) + ".00", body["Table"].Single()[year.ToString()] + "|" + body["Table"].Single()[(year - 5).ToString()]);

            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS sampledb2025");
            Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS sampledb2025.voucher LIKE Aldevex.Voucher");
            // The party code is used as the voucher number, so the run can find its own voucher in
            // a list that other rows may share.
            Db.Scalar("Aldevex", "INSERT INTO sampledb2025.voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_AMOUNT) VALUES ('JUR', @n, '2025-06-01', '162010', 75)", ("@n", party));
            body = await Post(userid, token, "350", "2345");
            Assert.Equal(2343, (int)body["FieldID"]);
            Assert.Contains(party, body["Table"].Select(r => (string)r["VC_VOUCHNO"]));
            // tableproperty must hold one entry for each returned row.
            Assert.Equal(body["Table"].Count(), body["tableproperty"].Count());

            string currency = "X" + Guid.NewGuid().ToString("N").Substring(0, 5);
            foreach (var (kind, amount) in new[] { ("P", 1000m), ("S", 300m), ("P", 50m) })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_CURENCY, FT_PUR_SOL, FT_AMOUNT) VALUES (@c, @k, @a)", ("@c", currency), ("@k", kind), ("@a", amount));
            body = await Post(userid, token, "340", "2310", ("2028", "Enquiry", ""));
            // Purchases add and sales subtract, so the opening stock is 1000 + 50 - 300 = 750.
            Assert.Equal(750m, (decimal)body["Table"].Single(r => (string)r["Currency"] == currency)["Opening"]);

            string utility = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO UtilityFiles (UtilityID, FileName) VALUES (@u, 'bill-may.pdf')", ("@u", utility));
            body = await Post(userid, token, "343", "2663", ("2174", "Utility", utility));
            Assert.Equal(2251, (int)body["FieldID"]);
            Assert.Equal("bill-may.pdf", (string)body["Table"].Single()["FileName"]);
        }
    }
}
