/*
 * Seeds bills, transactions, enquiries and vouchers straight into several databases through
 * Db.Scalar. It then asks PostDynamic, as a fresh staff member, for a return and checks the table
 * it answers. Each return is reached through module 54 and a button id, with the form's date
 * fields given by their field ids. Serials, currency codes and years are drawn at random so rows
 * from other runs fall outside each query.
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
    // PostDynamic's FLM returns of the forex desk's own bills (FLM 2 of the day's dealings, FLM 3 of purchases from
    // the public, FLM 5 of sales to the public) and the LRS return of a day's sales, whose zip the utility API makes.
    public class FlmLrsReturnsTests
    {
        /// <summary>
        /// Each (field id, value) pair becomes one PostedJson item with an empty FieldName. Only
        /// the body is returned; the HTTP status is not checked.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Field, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Field, FieldName = "", FieldValue = f.Value }).ToArray() }, token)).Body;

        /// <summary>
        /// The first 8 hex characters of a new GUID.
        /// </summary>
        private static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public async Task Flm2Flm3AndFlm5ListTheDesksDealingsInThePeriod()
        {
            // The staff row must exist before Site.Token is asked to log it in.
            string userid = Db.NewStaff("Pw-flm-1"), token = await Site.Token(userid, "Pw-flm-1");
            // The currency code is "Y" plus 5 random characters. FLM 2 answers one column per
            // currency, named by the code, so this run's figures are read from their own column.
            string cur = "Y" + Unique().Substring(0, 5), bought = "PB" + Unique(), dealt = "PD" + Unique(), sold = "SB" + Unique(), enq = "FQ" + Unique();
            // Next's upper bound is exclusive, so the year runs from 3000 to 4998. Those dates lie
            // far from any other data.
            int year = new Random().Next(3000, 4999);

            // FLM 2 on the day: each kind of dealing of the desk's T lines per currency, between the form's headings.
            var bills = new[] { ("D", "P", "D"), ("P", "P", "P"), ("S", "S", "P"), ("R", "S", "S") };
            // Each bill's serial is the currency code plus a letter. The letter also picks the
            // bill's side (P or S) and type, which decide the FLM 2 line the bill lands on.
            foreach (var (serial, side, type) in bills)
                Db.Scalar("GARNETO", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_PUR_SOL, FM_PU_SL_T) VALUES (@s, @d, @p, @t)", ("@s", cur + serial), ("@d", $"{year}-07-09"), ("@p", side), ("@t", type));
            // Trace: the two D lines give 300 + 200 = 500, shown as Purchase From Dealer 500.00.
            // The R line of type C (99) is not counted, so Surrender Sale shows only 10.00. A
            // line's side is looked up from its bill.
            foreach (var (serial, amt, ft) in new[] { ("D", 300, "T"), ("D", 200, "T"), ("P", 50, "T"), ("S", 120, "T"), ("R", 10, "T"), ("R", 99, "C") })
                Db.Scalar("GARNETO", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_TYPE) VALUES (@s, @d, @c, @p, @a, @f)",
                    ("@s", cur + serial), ("@d", $"{year}-07-09"), ("@c", cur), ("@p", bills.Single(b => b.Item1 == serial).Item2), ("@a", amt), ("@f", ft));
            // Button 2156 takes the day in field 2155, and the answer names field 2157.
            var body = await Post(userid, token, "54", "2156", ("2155", $"{year}-07-09"));
            Assert.Equal(2157, (int)body["FieldID"]);
            // Heading rows such as Opening and Total Purchase carry an empty value in the currency
            // column.
            Assert.Equal("Opening=|Purchase of Currency Notes=|Purchase From Dealer=500.00|Purchase From Public=50.00|Total Purchase=|Sale of Currency Notes=|" +
                "Sale to Public=120.00|Surrender Sale=10.00|Total Sale=|Closing Balance (Purchase-Sale)=", string.Join("|", body["Table"].Select(r => r["Description"] + "=" + r[cur])));

            // FLM 3: purchases from the public per currency and rate, with the documents of the bill's enquiry.
            foreach (var (serial, type) in new[] { (bought, "P"), (dealt, "D") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_NAME, FM_PUR_SOL, FM_PU_SL_T, FM_NATION, FM_ADDRESS, FM_STREET, FM_CITY) " +
                    "VALUES (@s, @d, 'Anil Joshi', 'P', @t, 'Indian', '12 MG Road', 'Camp', 'Pune')", ("@s", serial), ("@d", $"{year}-07-09"), ("@t", type));
            // Trace: the bought bill's USD lines give 100 + 50 = 150 at 83.5, or 12525.00. Its EUR
            // line gives 20 at 90, or 1800.00. The dealt bill is of type D, so its USD 70 does not
            // appear in FLM 3.
            foreach (var (serial, c, amt) in new[] { (bought, "USD", 100), (bought, "USD", 50), (bought, "EUR", 20), (dealt, "USD", 70) })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_RATE, FT_RS_EQUL) VALUES (@s, @d, @c, 'P', @a, @r, @a * @r)",
                    ("@s", serial), ("@d", $"{year}-07-09"), ("@c", c), ("@a", amt), ("@r", c == "USD" ? 83.5 : 90));
            // This row maps the bill number to the enquiry number. The enquiry's documents then
            // appear joined as "Passport, PAN Card".
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FLM_MAST (BILLNO, FM_SERIAL, FM_PUR_SOL) VALUES (@b, @e, 'P')", ("@b", bought), ("@e", enq));
            Db.Scalar("FOREX", "INSERT INTO ForexEnquiryDocs (Enquiryno, DOCUMENTNAME) VALUES (@e, 'Passport'), (@e, 'PAN Card')", ("@e", enq));
            // Button 2160 takes the period from fields 2158 and 2159, and the answer names field
            // 2161.
            body = await Post(userid, token, "54", "2160", ("2158", $"{year}-07-01"), ("2159", $"{year}-07-31"));
            Assert.Equal(2161, (int)body["FieldID"]);
            // The date is shown as dd/MM/yy. The rows are sorted ordinally because the answer's
            // order is not asserted.
            Assert.Equal(new[] { $"09/07/{year % 100:00}|Anil Joshi|Indian 12 MG Road Camp Pune|Passport, PAN Card|150.00||83.5000|12525.00", $"09/07/{year % 100:00}|Anil Joshi|Indian 12 MG Road Camp Pune|Passport, PAN Card||20.00|90.0000|1800.00" },
                body["Table"].Select(r => string.Join("|", r["Date"], r["Name"], r["Nationality And Full Address"], r["Details of Identification of Documents"], r["USD"], r["EUR"], r["Rate"], r["Rupees Equivalent"])).OrderBy(r => r, StringComparer.Ordinal));
            // A January period with none of these bills still answers a single row, whose Date is
            // "1".
            Assert.Equal("1", (string)(await Post(userid, token, "54", "2160", ("2158", $"{year}-01-01"), ("2159", $"{year}-01-31")))["Table"].Single()["Date"]);

            // FLM 5: sales to the public, voided lines left out, the cash and cash memos from the CRV vouchers of the
            // financial year's ledger (a February bill's in the year begun the April before).
            Db.Scalar("PINKIAIRSERVICES", $"CREATE DATABASE PINKIAIRSERVICES{year}");
            // The bill is dated February of year + 1, so its financial year begins in April of the
            // year before. Its vouchers therefore live in PINKIAIRSERVICES{year}, a database
            // created here with a Voucher table copied from Aldevex.
            Db.Scalar("PINKIAIRSERVICES", $"CREATE TABLE PINKIAIRSERVICES{year}.Voucher LIKE Aldevex.Voucher");
            Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_NAME, FM_SUR_NME, FM_PUR_SOL, FM_PU_SL_T, FM_NATION, FM_ADDRESS, FM_STREET, FM_CITY, FM_PASSPOR, FM_PUR_VIS, FM_PROC_TO, FM_NO_DAYS, FM_BY_CHEQ) " +
                "VALUES (@s, @d, 'Meera', 'Iyer', 'S', 'P', 'Indian', '4 Park St', 'Salt Lake', 'Kolkata', 'Z1234567', 'Tourism', 'France', 7, 2000)", ("@s", sold), ("@d", $"{year + 1}-02-10"));
            // The line whose FT_CUR_NO is "void" (500 EUR) must be left out. Only 100 EUR at 91 =
            // 9100.00 remains, with commission 50.00.
            foreach (var (amt, com, no) in new[] { (100, 50, "N1"), (500, 0, "void") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_RATE, FT_RS_EQUL, FT_COM_AMT, FT_CUR_NO) VALUES (@s, @d, 'EUR', 'S', @a, 91, @a * 91, @m, @n)",
                    ("@s", sold), ("@d", $"{year + 1}-02-10"), ("@a", amt), ("@m", com), ("@n", no));
            // Two CRV vouchers carry the bill number. Their 162010 lines sum to 5000 + 2150 =
            // 7150.00. The expected 2000.00 matches FM_BY_CHEQ.
            Db.Scalar("PINKIAIRSERVICES", $"INSERT INTO PINKIAIRSERVICES{year}.Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_AMOUNT, VC_BLIV_NO) VALUES " +
                "('CRV', '000011', @d, '162010', -5000, @s), ('CRV', '000011', @d, '110010', 5000, @s), ('CRV', '000012', @n, '162010', -2150, @s)", ("@s", sold), ("@d", $"{year + 1}-02-10"), ("@n", $"{year + 1}-02-11"));
            // The answer lists the bills' details first, then a "Name of Currency" heading row,
            // then each bill's amount row in the same order.
            var rows = (await Post(userid, token, "54", "2168", ("2166", $"{year + 1}-02-01"), ("2167", $"{year + 1}-02-28")))["Table"].ToList();
            int at = rows.FindIndex(r => (string)r["Srno"] == sold), heading = rows.FindIndex(r => (string)r["Date"] == "Name of Currency");
            Assert.Equal("Meera Iyer|Indian 4 Park St Salt Lake Kolkata|Z1234567|France|Tourism|7", string.Join("|", rows[at]["Name of Tenderer"], rows[at]["Nationality And Full Address"],
                rows[at]["Details of Identification of Documents"], rows[at]["Countries of Visit"], rows[at]["Purpose of Visit"], rows[at]["Duration of Stay Abroad(no of days)"]));
            // A bill's amount row sits as far past the heading as its detail row sits from the
            // top. The columns there hold other values than their names say.
            var amounts = rows[heading + 1 + at];
            Assert.Equal("EUR|100.00|9100.00|50.00|7150.00|2000.00", string.Join("|", amounts["Date"], amounts["Srno"], amounts["Details of Identification of Documents"],
                amounts["Name of the sponsoring Organisation"], amounts["Countries of Visit"], amounts["Purpose of Visit"]));
            // The voucher number and date pairs come comma-joined in no fixed order, so they are
            // sorted before comparing.
            Assert.Equal(new[] { $"CRV 000011(10/02/{year + 1})", $"CRV 000012(11/02/{year + 1})" }, ((string)amounts["Duration of Stay Abroad(no of days)"]).Split(',').OrderBy(v => v));
        }

        [Fact]
        public async Task LrsListsTheDaysSalesInUsdAndAsksForTheirZipUntilItsLinksAreStored()
        {
            // A new staff member with its own password, so this test shares no session with the
            // FLM test.
            string userid = Db.NewStaff("Pw-flm-2"), token = await Site.Token(userid, "Pw-flm-2");
            string bill = "SL" + Unique(), bought = "PL" + Unique(), enq = "FL" + Unique(), day = $"{new Random().Next(3000, 4999)}-08-05";
            // Only the S bill is a sale. The purchase bill's USD line must stay out, or
            // ToDictionary below would throw on a second USD key.
            foreach (var (serial, side) in new[] { (bill, "S"), (bought, "P") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_MAST (FM_SERIAL, FM_DATE, FM_NAME, FM_SUR_NME, FM_PUR_SOL, FM_PU_SL_T, FM_PUR_VIS) VALUES (@s, @d, 'Meera', 'Iyer', @p, 'P', 'Tourism')",
                    ("@s", serial), ("@d", day), ("@p", side));
            // FT_TYPE C is reported as Product CURRENCY and B as FOREX CARD.
            foreach (var (serial, side, c, amt, type) in new[] { (bill, "S", "USD", 1000, "C"), (bill, "S", "EUR", 200, "B"), (bill, "S", "GBP", 10, "C"), (bought, "P", "USD", 5, "C") })
                Db.Scalar("PINKIAIRSERVICES", "INSERT INTO FLM_TRAN (FT_SERIAL, FT_DATE, FT_CURENCY, FT_PUR_SOL, FT_AMOUNT, FT_TYPE) VALUES (@s, @d, @c, @p, @a, @t)",
                    ("@s", serial), ("@d", day), ("@c", c), ("@p", side), ("@a", amt), ("@t", type));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO FLM_MAST (BILLNO, FM_SERIAL, FM_PUR_SOL) VALUES (@b, @e, 'S')", ("@b", bill), ("@e", enq));
            // The enquiry supplies the remitter's PAN, Aadhaar number, purpose (FEMA) code and
            // country code for each sale line.
            Db.Scalar("FOREX", "INSERT INTO ForexEnquiry (Enquiryno, Billno, PanNum, Aadharnumber, FemaCode, nationcode) VALUES (@e, @b, 'ABCDE1234F', '123412341234', 'S0301', 'FR')", ("@e", enq), ("@b", bill));
            // No GBP rate is stored for the day, so the GBP line gets an empty USD amount.
            Db.Scalar("FOREX", "INSERT INTO ForexCurrencyHistory (CurrCode, CurrDate, CurrAmount) VALUES ('USD', @d, 83), ('EUR', @d, 91.3)", ("@d", day));

            // Each currency line of the day's sales: the enquiry's remitter and codes, the amount in USD at the day's
            // rates (a USD line as it is, none without a rate); no links yet, so the utility API is asked for the zip.
            var body = await Post(userid, token, "54", "2263", ("2262", day));
            // Button 2263 takes the day in field 2262, and the answer names field 2264.
            Assert.Equal(2264, (int)body["FieldID"]);
            var lines = body["Table"].ToDictionary(r => (string)r["Currency"]);
            Assert.Equal(new[] { "EUR", "GBP", "USD" }, lines.Keys.OrderBy(k => k));
            // The date is dd/MM/yy, so the year's last two digits come from day.Substring(2, 2).
            Assert.Equal($"ABCDE1234F|Meera Iyer|123412341234|FR|05/08/{day.Substring(2, 2)}|S0301|{bill}|FOREX PURCHASE", string.Join("|", lines["EUR"]["PAN of Remitter"],
                lines["EUR"]["Name of Remitter"], lines["EUR"]["Aadhar No"], lines["EUR"]["Beneficiary Country Code"], lines["EUR"]["Date of remittance"], lines["EUR"]["Purpose Code"], lines["EUR"]["Track Number"], lines["EUR"]["Remarks/Any other comments"]));
            Assert.Equal("1000.00|CURRENCY", lines["USD"]["Amount(Amount in USD)"] + "|" + lines["USD"]["Product"]);
            // Trace: 200 EUR × 91.3 = 18260 rupees, and 18260 ÷ 83 = 220 USD.
            Assert.Equal(220m, decimal.Parse((string)lines["EUR"]["Amount(Amount in USD)"], System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("FOREX CARD", (string)lines["EUR"]["Product"]);
            Assert.Equal("", (string)lines["GBP"]["Amount(Amount in USD)"]);
            Assert.Null((string)lines["USD"]["LRSLink"]);
            // The zip already being served by the file server on port 18090 shows that the first
            // run asked the utility API to make it.
            using (var client = new HttpClient())
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"http://127.0.0.1:18090/files/Forex/{enq}/LRS.zip")).StatusCode);

            // The zip maker stored the links on the enquiry, so the next run gives them with each line.
            string links = $"http://127.0.0.1:18090/files/Forex/{enq}/";
            // Any line will do, because the stored links belong to the enquiry.
            var line = (await Post(userid, token, "54", "2263", ("2262", day)))["Table"].First();
            Assert.Equal(links + "LRS.zip|" + links + "ADForm.txt", line["LRSLink"] + "|" + line["Adformlink"]);
        }
    }
}
