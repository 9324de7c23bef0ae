/*
 * Integration tests drive the API over HTTP through Site and seed or read its databases through
 * Db.Scalar, each time naming the schema to use. Services.LogLine recovers what the app sent
 * outward, such as a GST OTP or a file upload. Files under Site.Root/.run are written as inputs
 * and read back as outputs. Every test signs in a fresh staff user and tags its rows with a random
 * GSTIN, GUID fragment or day, so tests that share these databases and folders do not see each
 * other's rows. The shared Random is taken under a lock in most places, since xUnit may run tests
 * in parallel.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // GST portal and e-invoicing, party token and documents, TDS returns and the AI batch jobs.
    public class ComplianceTests
    {
        /// <summary>
        /// One generator shared by all tests; System.Random is not thread-safe, so NewGstin and the
        /// random days lock on it before drawing.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>
        /// Builds a 15-character GSTIN-shaped value: "07", five random capital letters, a
        /// four-digit number from 1000 to 9999, "F1Z" and one digit, so 2+5+4+3+1 = 15.
        /// </summary>
        private static string NewGstin()
        {
            // The lock makes the seven draws of one GSTIN happen together, so a parallel test
            // cannot interleave its own draws on the same Random.
            lock (Random)
                return "07" + new string(Enumerable.Range(0, 5).Select(_ => (char)('A' + Random.Next(26))).ToArray()) + Random.Next(1000, 10000) + "F1Z" + Random.Next(10);
        }

        /// <summary>
        /// Creates a new staff user with a fixed password and returns that user together with the
        /// bearer token Site issues for it; the callers pass the token to every secured call.
        /// </summary>
        private static async Task<(string Userid, string Token)> SignIn()
        {
            // A fresh user per test keeps token, party and GST rows isolated between tests.
            string userid = Db.NewStaff("Pw-gst-1");
            return (userid, await Site.Token(userid, "Pw-gst-1"));
        }

        // Links a GSTIN with the OTP that the portal sent (read from the stand-in's log, as from the phone).
        private static async Task<string> Link(string userid, string token, string gstin)
        {
            // The GSTPanelID sent here ("user" plus the GSTIN) matches the one sent at
            // verification, so both calls name the same portal account.
            var (_, sent) = await Site.PostJson("api/Login/GenerateGstOTP", new { Userid = userid, GstNum = gstin, GSTPanelID = "user" + gstin }, token);
            Assert.Contains("OTP sent", (string)sent);
            string line = await Services.LogLine("GST OTP for " + gstin);
            // The OTP is taken as the last six characters of the logged line, so the log line must
            // end with the code itself.
            var (_, verified) = await Site.PostJson("api/Login/VerifyGstOTP", new { Userid = userid, GstNum = gstin, GSTPanelID = "user" + gstin, OTP = line.Substring(line.Length - 6) }, token);
            return (string)verified;
        }

        private static int Count(string sql, string gstin) => Convert.ToInt32(Db.Scalar("INSURANCE", sql, ("@g", gstin)));

        [Fact]
        public async Task AGstinLinkedByOtpImportsItsReturns()
        {
            var (userid, token) = await SignIn();
            string gstin = NewGstin();
            // A successful link returns a body containing access_token; the GST calls later in
            // this test depend on this link.
            Assert.Contains("access_token", await Link(userid, token, gstin));
            // Linking stores exactly one GSTToken row for the GSTIN with both the GST token and
            // the sandbox token filled in.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM GSTToken WHERE Gstnumber = @g AND GSTToken IS NOT NULL AND SandboxToken IS NOT NULL", gstin));
            // Month "4" and Year "2025" become the six-character period "042025" (zero-padded
            // month, then year), which the SQL below filters on.
            var period = new { Userid = userid, GstNum = gstin, Month = "4", Year = "2025", GSTPanelID = "user" + gstin };

            // GetGSTR3 answers 201 Created and returns the portal's JSON as a string, so the body
            // is parsed a second time.
            var (status, r3b) = await Site.PostJson("api/Login/GetGSTR3", period, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // The taxable value of outward supplies in the portal answer must equal TotTaxValue
            // stored for row 3.1(a) of the same period.
            decimal sales = (decimal)JObject.Parse((string)r3b)["data"]["data"]["sup_details"]["osup_det"]["txval"];
            Assert.Equal(sales, Convert.ToDecimal(Db.Scalar("INSURANCE", "SELECT TotTaxValue FROM GSTR3_Report WHERE GSTNumber = @g AND SupplyNumber = '3.1(a)' AND ReturnPeriod = '042025'", ("@g", gstin))));
            // Four "Payment of Tax" rows are expected for the imported GSTR-3B.
            Assert.Equal(4, Count("SELECT COUNT(*) FROM GSTR3_Report WHERE GSTNumber = @g AND SupplyType LIKE 'Payment of Tax%'", gstin));

            Assert.Equal("Done", (string)(await Site.PostJson("api/Login/GSTGSTR1", period, token)).Body);
            // After GSTGSTR1 answers "Done", the active GSTR-1 rows for the period cover exactly
            // the invoice types B2B, B2BA and CDNR, listed in sorted order.
            Assert.Equal("B2B,B2BA,CDNR", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(InvoiceType ORDER BY InvoiceType) FROM GSTR_1_Report_API WHERE GstNumber = @g AND FyPeriod = '042025' AND IsActive = 1", ("@g", gstin)));
            var (_, summary) = await Site.PostJson("api/Login/GetGSTR1Summary", period, token);
            // The first counterparty GSTIN in the portal summary must match the one stored in the
            // detail summary table. MAX is used only to get one scalar value back.
            Assert.Equal((string)JObject.Parse((string)summary)["data"]["sec_sum"][0]["cpty_sum"][0]["ctin"],
                Db.Scalar("INSURANCE", "SELECT MAX(ctin) FROM GSTR_1_DetailsSummary WHERE gstin = @g AND IsActive = 1", ("@g", gstin)));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM GSTR_1_Summary WHERE gstin = @g AND IsActive = 1", gstin));

            // GetCompleteGST2A is called before SaveGSTR1; the test then expects an empty body
            // from SaveGSTR1 and one active B2B purchase row.
            await Site.PostJson("api/Login/GetCompleteGST2A", period, token);
            Assert.Equal("", (string)(await Site.PostJson("api/Login/SaveGSTR1", period, token)).Body);
            // Purchase invoice numbers carry the prefix "PI" plus the period, so "PI042025-%"
            // matches only this month's import.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM GSTR_2_Report_API WHERE GstNumber = @g AND InvoiceType = 'B2B' AND InvNumber LIKE 'PI042025-%' AND IsActive = 1", gstin));
        }

        [Fact]
        public async Task AWrongOtpLinksNothingAndAPeriodWithNoReturnRecordsNoTransaction()
        {
            var (userid, token) = await SignIn();
            string gstin = NewGstin();
            await Site.PostJson("api/Login/GenerateGstOTP", new { Userid = userid, GstNum = gstin, GSTPanelID = "user" + gstin }, token);
            // A fixed wrong code is sent instead of the one read from the log.
            var (_, wrong) = await Site.PostJson("api/Login/VerifyGstOTP", new { Userid = userid, GstNum = gstin, GSTPanelID = "user" + gstin, OTP = "000000" }, token);
            Assert.Contains("Invalid OTP", (string)wrong);
            // A failed verification must leave no GSTToken row with a token for this GSTIN.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM GSTToken WHERE Gstnumber = @g AND GSTToken IS NOT NULL", gstin));
            // Without a linked token, GetGSTR3 answers the text "Unable To Generate Token" instead
            // of return data; this request also carries no GSTPanelID.
            var (_, unlinked) = await Site.PostJson("api/Login/GetGSTR3", new { Userid = userid, GstNum = gstin, Month = "4", Year = "2025" }, token);
            Assert.Equal("Unable To Generate Token", (string)unlinked);

            // A month two months ahead is formatted as MMyyyy; the first two characters become
            // Month and the last four Year. No return can exist yet for that period.
            string later = DateTime.Today.AddMonths(2).ToString("MMyyyy");
            // The same GSTIN is linked properly this time, so the call that follows gets past the
            // token check.
            Assert.Contains("access_token", await Link(userid, token, gstin));
            await Site.PostJson("api/Login/GetGSTR3", new { Userid = userid, GstNum = gstin, Month = later.Substring(0, 2), Year = later.Substring(2) }, token);
            // For a period with no return, GetGSTR3 records a single row whose SupplyType is "No
            // Transaction"; GROUP_CONCAT would show any further rows as well.
            Assert.Equal("No Transaction", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(SupplyType) FROM GSTR3_Report WHERE GSTNumber = @g AND ReturnPeriod = @p", ("@g", gstin), ("@p", later)));
        }

        [Fact]
        public async Task APartyTokenIsKeptAndDigilockerDocsListTheFinalOnes()
        {
            var (userid, token) = await SignIn();
            // AuthenticateParty needs an agent row for the user, so one is inserted first.
            Db.Scalar("INSURANCE", "INSERT INTO agent (fname, Userid) VALUES ('Party', @u)", ("@u", userid));
            // The party value is unique per user, so the read-back on the next line proves it came
            // from this user's row.
            Assert.Equal("SUCCESS", (string)(await Site.PostJson("api/Login/AuthenticateParty", new { Userid = userid, Value = "party-" + userid }, token)).Body);
            Assert.Equal("party-" + userid, (string)(await Site.PostJson("api/Login/GetAuthenticateParty", new { Userid = userid }, token)).Body);
            // An unknown user gets the text "Invalid User" and not an empty value.
            Assert.Equal("Invalid User", (string)(await Site.PostJson("api/Login/GetAuthenticateParty", new { Userid = "other@example.com" }, token)).Body);

            // One final document (Finalstatus 1) and one non-final document are seeded for the
            // user.
            Db.Scalar("INSURANCE", "INSERT INTO Digilockerdocs (Userid, Docname, Finalstatus) VALUES (@u, 'PAN', 1), (@u, 'AADHAAR', 0)", ("@u", userid));
            // Site.Call with a null body sends a plain GET; this endpoint answers 201 Created
            // rather than 200.
            var (status, text) = await Site.Call(System.Net.Http.HttpMethod.Get, "api/CheckDigilockerDocs?Userid=" + Uri.EscapeDataString(userid), null, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // Only the final PAN document is listed, serialized with its name alone.
            Assert.Equal("[{\"Docname\":\"PAN\"}]", text);
            // The same request without a token is refused with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, (await Site.Call(System.Net.Http.HttpMethod.Get, "api/CheckDigilockerDocs?Userid=" + Uri.EscapeDataString(userid))).Status);
            var (_, otherToken) = await SignIn();
            // A different signed-in user asking for the same Userid gets "[]", so the caller's
            // token, not the query string, decides whose documents come back.
            Assert.Equal("[]", (await Site.Call(System.Net.Http.HttpMethod.Get, "api/CheckDigilockerDocs?Userid=" + Uri.EscapeDataString(userid), null, otherToken)).Text);
        }

        [Fact]
        public async Task CreateTDSSheetBuildsTheReturnWorkbookOfTheCompanyAndCreateTXTFileWritesTheFvuFiles()
        {
            var (userid, token) = await SignIn();
            // A random company name keeps this test's company, deductee and challan rows apart
            // from other runs.
            string company = "Co" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // TDSCompany is filled positionally, so the value order must follow the table's column
            // order.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSCompany VALUES (@c, 'DELA12345B', 'AAACD1234K', 'Head office', '07AAACD1234K1Z5', '1 Ring Road', 'Lajpat Nagar', 'Delhi', 'DELHI', '110024', 'tds@example.com', '9811111111', 'R Mehta')", ("@c", company));
            // The column layout for the payee and challan sheets is shared by all runs; INSERT
            // IGNORE lets a repeat run leave existing rows in place.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TDSSheetColumns VALUES ('payee', 1, 'sno'), ('payee', 2, 'pan'), ('payee', 3, 'name'), ('payee', 4, 'category'), " +
                "('challan', 1, 'sno'), ('challan', 2, 'challan_serial'), ('challan', 3, 'bsr_code'), ('challan', 4, 'date_of_deposit'), ('challan', 5, 'tds')");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSDeductee (Company, Type, PAN, Name, Category) VALUES (@c, 'CONTRACT', 'ABKPS1234Q', 'S Kapoor', 'individual')", ("@c", company));
            // A second challan of type SALARY is seeded so the CONTRACT request can be shown to
            // pick only its own type: the challan sheet below has a single row.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSChallan (Company, Type, ChallanNo, BSRCode, DepositDate, TDS) VALUES (@c, 'CONTRACT', '20417', '0510308', '2025-07-07', 2400), (@c, 'SALARY', '99999', '0510308', '2025-07-07', 1)", ("@c", company));
            var (status, text) = await Site.Call(System.Net.Http.HttpMethod.Post, "api/Login/CreateTDSSheet", new { Userid = userid, InputType = "CONTRACT", Company = company, CalcType = "26Q" }, token);
            Assert.Equal(HttpStatusCode.OK, status);
            var book = JObject.Parse(text);
            Assert.Equal("form26q_workbook", (string)book["name"]);
            // Sheet 0 holds the company: block 0 carries the TAN and block 1 the responsible
            // person's name.
            Assert.Contains("\"tan\":\"DELA12345B\"", book["sheets"][0]["blocks"][0].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Contains("\"name\":\"R Mehta\"", book["sheets"][0]["blocks"][1].ToString(Newtonsoft.Json.Formatting.None));
            // The payee row follows the column order seeded above: the serial number, then PAN,
            // name and category.
            Assert.Equal("[1,\"ABKPS1234Q\",\"S Kapoor\",\"individual\"]", book["sheets"][1]["blocks"][0]["rows"].Single().ToString(Newtonsoft.Json.Formatting.None));
            var challan = book["sheets"][2]["blocks"][0];
            // The header of the challan sheet comes from TDSSheetColumns, so position 1 is
            // challan_serial and the row holds the challan number there.
            Assert.Equal("challan_serial", (string)challan["header"][1]);
            Assert.Equal("20417", (string)challan["rows"].Single()[1]);

            var (txtStatus, ok) = await Site.Call(System.Net.Http.HttpMethod.Post, "api/Login/CreateTXTFile", new { Userid = userid }, token);
            Assert.Equal("OK", ok);
            // CreateTXTFile writes its output under .run/TDSFiles with fixed file names, which the
            // test reads directly.
            string folder = System.IO.Path.Combine(Site.Root, ".run", "TDSFiles");
            string[] fvu = System.IO.File.ReadAllLines(System.IO.Path.Combine(folder, "Q2FY25_24Q_FVU.txt"));
            // The first record of the generated text file must carry today's date in ddMMyyyy
            // form, so the check is built from DateTime.Now at run time.
            Assert.StartsWith("1^FH^NS1^R^" + DateTime.Now.ToString("ddMMyyyy") + "^1^D^ABCD12345E^", fvu[0]);
            // Exactly three challan-detail records (lines starting "3^CD^") are expected in the
            // text file.
            Assert.Equal(3, fvu.Count(l => l.StartsWith("3^CD^")));
            Assert.Contains("CHALLANNO:45282", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Q2FY25_24Q_FVU.csi")));
        }

        [Fact]
        public async Task GeneratingEinvoicesRegistersAnIrnForEachB2BBillOnceOnly()
        {
            var (userid, token) = await SignIn();
            string day;
            // A random day within 20000 days of a fixed start serves as both ends of the period,
            // so the listing only finds the bills this test inserts.
            lock (Random) day = new DateTime(1990, 1, 1).AddDays(Random.Next(20000)).ToString("yyyy-MM-dd");
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), buyer = NewGstin(), unknown = NewGstin();
            Db.Scalar("PTS_B2B", "INSERT INTO PartyGST VALUES (@c, @g, 'Known Buyer Pvt Ltd', 'Known Buyer', '4 Park St', 'Central', 'Kolkata', 'WB.19', '700016')", ("@c", "C" + tag), ("@g", buyer));
            // Three bills are seeded: A goes to a buyer known in PartyGST, B to a GSTIN with no
            // PartyGST row, and N has an empty buyer GSTIN. Each row gives a taxable value and a
            // tax amount.
            Db.Scalar("PTS_B2B", "INSERT INTO MISInvoice VALUES (@a, @d, @c, @g, 1000, 180), (@b, @d, @u, @x, 500, 90), (@n, @d, @c, '', 200, 36)",
                ("@a", "A" + tag), ("@b", "B" + tag), ("@n", "N" + tag), ("@d", day), ("@c", "C" + tag), ("@u", "U" + tag), ("@g", buyer), ("@x", unknown));
            var period = new { Userid = userid, PeriodFrm = day, PeriodTo = day, GstNum = "07ABCDE1234F1Z5", GSTUsername = "einv-user", GSTPassword = "einv-pass" };
            var (_, list) = await Site.PostJson("api/Login/Listgsteinvbills", period, token);
            // The listing returns all three bills of the day, whether or not a buyer GSTIN is
            // present.
            Assert.Equal(3, list["INVOICES"].Count());

            var (status, done) = await Site.PostJson("api/Login/Generategsteinvbills", period, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // All three bills appear in the batch answer, even though N gets no IRN.
            Assert.Equal(3, done["MISINVOICES"].Count());
            // Bill A's IRN is stored as active and tagged with the user who ran the batch.
            string irn = (string)Db.Scalar("PTS_B2B", "SELECT IRNnumber FROM EinvoiceData WHERE Billno = @b AND Status = 'ACT' AND createdby = @u", ("@b", "A" + tag), ("@u", userid));
            // The IRN must be 64 lowercase hexadecimal characters.
            Assert.Matches("^[0-9a-f]{64}$", irn);
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM EinvoiceData WHERE Billno = @b", ("@b", "B" + tag))));
            // The bill without a buyer GSTIN is never registered, so it has no EinvoiceData row.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM EinvoiceData WHERE Billno = @b", ("@b", "N" + tag))));
            // Each e-invoice request and response is also written as a text file named after the
            // bill, under SandBox/EinvoiceRequest and SandBox/EinvoiceResponse.
            string sandbox = System.IO.Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "SandBox");
            var sent = JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(sandbox, "EinvoiceRequest", "B" + tag + ".txt")));
            // A buyer missing from PartyGST is still sent, with the GSTIN taken from the bill
            // itself.
            Assert.Equal(unknown, (string)sent["BuyerDtls"]["Gstin"]);
            // The total invoice value is the taxable value plus the tax: for bill B, 500 + 90 =
            // 590.
            Assert.Equal(590.0, (double)sent["ValDtls"]["TotInvVal"]);
            Assert.Contains(irn, System.IO.File.ReadAllText(System.IO.Path.Combine(sandbox, "EinvoiceResponse", "A" + tag + ".txt")));

            // A second run over the same period must not register A or B again.
            var (_, again) = await Site.PostJson("api/Login/Generategsteinvbills", period, token);
            // Only N is still pending and is the one bill listed in the second answer.
            Assert.Equal("N" + tag, (string)again["MISINVOICES"].Single()["INVNO"]);
            // A and B keep one row each after the rerun, so two rows in total.
            Assert.Equal(2, Convert.ToInt32(Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM EinvoiceData WHERE Billno IN (@a, @b)", ("@a", "A" + tag), ("@b", "B" + tag))));
        }

        [Fact]
        public async Task AnEinvoiceTokenRefusedForAnEmptyPasswordRegistersNoBill()
        {
            var (userid, token) = await SignIn();
            // A new tag, buyer and day give this test its own bill, apart from the previous test's
            // bills.
            string day, tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), buyer = NewGstin();
            lock (Random) day = new DateTime(1990, 1, 1).AddDays(Random.Next(20000)).ToString("yyyy-MM-dd");
            Db.Scalar("PTS_B2B", "INSERT INTO PartyGST VALUES (@c, @g, 'Known Buyer Pvt Ltd', 'Known Buyer', '4 Park St', 'Central', 'Kolkata', 'WB.19', '700016')", ("@c", "C" + tag), ("@g", buyer));
            Db.Scalar("PTS_B2B", "INSERT INTO MISInvoice VALUES (@a, @d, @c, @g, 1000, 180)", ("@a", "A" + tag), ("@d", day), ("@c", "C" + tag), ("@g", buyer));

            // The token is "Error", which the e-invoice API refuses for the bill; the batch still answers.
            var (status, done) = await Site.PostJson("api/Login/Generategsteinvbills", new { Userid = userid, PeriodFrm = day, PeriodTo = day, GstNum = "07ABCDE1234F1Z5", GSTUsername = "einv-user", GSTPassword = "" }, token);
            Assert.Equal(HttpStatusCode.Created, status);
            // The refused bill is still listed in the batch answer.
            Assert.Equal("A" + tag, (string)done["MISINVOICES"].Single()["INVNO"]);
            // The refusal shows up in the response file written for the bill.
            Assert.Contains("Invalid Token", System.IO.File.ReadAllText(System.IO.Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "SandBox", "EinvoiceResponse", "A" + tag + ".txt")));
            // No EinvoiceData row is stored for a bill the API refused.
            Assert.Equal(0, Convert.ToInt32(Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM EinvoiceData WHERE Billno = @b", ("@b", "A" + tag))));
        }

        // A one-page PDF whose page shows the lines given (none: a scanned page with no text).
        private static string Pdf(params string[] lines)
        {
            // Each line becomes a PDF string literal followed by the Tj (show text) and T* (next
            // line) operators; parentheses are escaped with a backslash because they delimit PDF
            // strings.
            string text = string.Concat(lines.Select(l => "(" + l.Replace("(", "\\(").Replace(")", "\\)") + ") Tj T* "));
            // With no lines, the content stream holds only the BT and ET text operators and draws
            // nothing, like a scanned page with no text layer.
            return "%PDF-1.4\n1 0 obj << /Type /Page >> endobj\n2 0 obj << /Length " + text.Length + " >>\nstream\nBT /F1 10 Tf 14 TL 40 800 Td " + text + "ET\nendstream\nendobj\n%%EOF\n";
        }

        [Fact]
        public async Task ProcesstdsExtractsEachChallanOfTheCompanyAndMarksItsApprovalDone()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), company = "Payer " + tag;
            // The CHALLAN prompt row is shared by all runs; INSERT IGNORE keeps an existing one.
            Db.Scalar("EmailHtml", "INSERT IGNORE INTO AIPrompts VALUES ('CHALLAN', 'Read this TDS challan and answer its details as JSON.', 'ai-key', 'DEEPSEEK')");
            string folder = System.IO.Path.Combine(Site.Root, ".run", "Hosting", "AdminPanelAPI", "FILES");
            string readable = System.IO.Path.Combine(folder, "challan" + tag + ".pdf"), scanned = System.IO.Path.Combine(folder, "scan" + tag + ".pdf");
            // The payer name carries the tag, so the TDSData row written from this PDF can be
            // found by payer_name below.
            System.IO.File.WriteAllText(readable, Pdf("TAN: DELA12345B", "Payer Name: " + company, "Assessment Year: 2026-27", "Financial Year: 2025-26",
                "Major Head: Income Tax (Other than Companies) (0021)", "Minor Head: TDS/TCS Payable by Taxpayer (200)", "Nature of Payment: 194C",
                "Amount in Rupees: 2400", "Amount in Words: Two Thousand Four Hundred Only", "CIN: 25070705103" + tag, "Mode of Payment: Net Banking",
                "Bank Name: State Bank", "Bank Reference Number: IK" + tag, "Date of Deposit: 2025-07-07", "BSR Code: 0510308", "Challan Number: 20417",
                "Tender Date: 07/07/2025", "Tax: 2400", "Surcharge: 0", "Cess: 0", "Interest: 0", "Penalty: 0", "Fee under section 234E: 0", "Total Amount: 2400",
                "Total in Words: Two Thousand Four Hundred Only"));
            System.IO.File.WriteAllText(scanned, Pdf());
            // Two approvals for the same payer differ only in due date, which the next statement
            // uses to pick each one's PDF.
            Db.Scalar("INSURANCE", "INSERT INTO approvals (company, account_of, payment_type, due_date) VALUES ('TDS', @c, 'GOVT PAYMENT', '2025-07-07'), ('TDS', @c, 'GOVT PAYMENT', '2025-07-06')", ("@c", company));
            // The readable PDF is linked to one approval and the text-less PDF to the other, both
            // as file URIs.
            Db.Scalar("INSURANCE", "INSERT INTO approval_pdf (app_id, type, FileLink) SELECT a.app_id, 'CHALLAN', IF(a.due_date = '2025-07-07', @fa, @fb) FROM approvals a WHERE a.account_of = @c",
                ("@c", company), ("@fa", new Uri(readable).AbsoluteUri), ("@fb", new Uri(scanned).AbsoluteUri));

            // processtds is called without a token and answers 201 with the JSON string "Success".
            var (status, text) = await Site.Call(System.Net.Http.HttpMethod.Get, "processtds?Company=" + Uri.EscapeDataString(company));
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("\"Success\"", text);
            // Both approvals are marked Done, including the one whose PDF had no text.
            Assert.Equal("Done,Done", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(fname) FROM approvals WHERE account_of = @c", ("@c", company)));
            // The stored challan fields come from the labelled lines of the readable PDF: challan
            // number, BSR code, deposit date, total amount, section from Nature of Payment, and
            // TAN.
            Assert.Equal("20417|0510308|2025-07-07|2400|194C|DELA12345B", Db.Scalar("CommonDB_For_UI",
                "SELECT CONCAT_WS('|', challanno, bsrcode, taxdepdate, totalamount, Sectioncode, tan) FROM TDSData WHERE payer_name = @c", ("@c", company)));
            // Only one TDSData row exists for the payer, so the scanned PDF added none.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM TDSData WHERE payer_name = @c", ("@c", company))));
        }

        [Fact]
        public async Task SaveurlsImportsTheAiUrlMetadataOnceEvenFromATruncatedAnswer()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Builds one metadata object per document; n sets the URL file name, the product name
            // and page_count.
            string Doc(string n) => "{\"url\":\"https://docs.example/" + tag + "/" + n + ".pdf\",\"company_name\":\"Insurer " + tag + "\",\"product_name\":\"Plan " + n + "\",\"file_type\":\"pdf\"," +
                "\"page_count\":" + n + ",\"key_entities\":[\"premium\",\"cover\"],\"tags\":[\"brochure\"],\"related_docs\":[],\"section_headers_sample\":[\"Benefits\"],\"status\":\"ok\",\"error\":\"\"}";
            // The answer mimics a chat completion whose content opens with a json code fence,
            // holds three complete objects (document 3 has its tags field removed) and ends in a
            // truncated fourth object that cannot be parsed.
            var answer = new JObject { ["id"] = "resp-" + tag, ["choices"] = new JArray(new JObject { ["index"] = 0, ["message"] = new JObject { ["role"] = "assistant", ["content"] = "```json[" + Doc("1") + "," + Doc("3").Replace(",\"tags\":[\"brochure\"]", "") + "," + Doc("2") + ",{\"url\":\"https://docs.ex" } }) };
            string folder = System.IO.Path.Combine(Site.Root, ".run", "Fenravel", "Deepseek", "Response");
            // saveurls reads the saved response files from this folder; the file name is the tag.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, tag + ".txt"), answer.ToString());

            // The endpoint runs twice to show the same response is not imported twice.
            for (int i = 0; i < 2; i++)
            {
                var (status, text) = await Site.Call(System.Net.Http.HttpMethod.Get, "api/Login/saveurls");
                Assert.Equal(HttpStatusCode.Accepted, status);
                Assert.Equal("\"ok\"", text);
            }
            // Rows come back ordered by URL (documents 1, 2 and 3). List fields are stored with a
            // trailing comma after each item, and document 3's tags are empty. The truncated
            // object adds no row.
            Assert.Equal("resp-" + tag + "|Plan 1|1|premium,cover,|brochure,|Benefits,;resp-" + tag + "|Plan 2|2|premium,cover,|brochure,|Benefits,;resp-" + tag + "|Plan 3|3|premium,cover,||Benefits,", Db.Scalar("CommonDB_For_UI",
                "SELECT GROUP_CONCAT(CONCAT_WS('|', EnquiryNo, product_name, page_count, key_entities, tags, section_headers_sample) ORDER BY url SEPARATOR ';') FROM URLDATA WHERE company_name = @c", ("@c", "Insurer " + tag)));
        }

        /// <summary>
        /// Presses button ButtonID on dynamic module 80, sending each field as a FieldID and
        /// FieldValue pair.
        /// </summary>
        private static Task<(HttpStatusCode Status, JToken Body)> Button(string userid, string token, string button, params (string Field, string Value)[] fields) =>
            Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = "80", ButtonID = button, PostedJson = fields.Select(f => new { FieldID = f.Field, FieldValue = f.Value }) }, token);

        [Fact]
        public async Task TheTdsReturnScreenListsTheDeductionsMatchesChallansAndFilesTheTxtAndFvu()
        {
            var (userid, token) = await SignIn();
            // The TAN is "DEL", the first tag character, a five-digit number and "B", which makes
            // ten characters.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(), company = "Deductor " + tag, tan = "DEL" + tag.Substring(0, 1) + Random.Next(10000, 99999) + "B";
            // Two deductions fall inside the July period and one "Old" row falls outside it, so
            // the listing shows two rows.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSDeduction (Company, PartyName, PAN, SectionCode, TDSDate, TDSON, Rate, StoredTDS) VALUES " +
                "(@c, 'Kapoor Builders', 'ABKPS1234Q', '194C', '2025-07-05', 100000, 2, 2000), (@c, 'Rao Movers', 'ABRPM4321K', '194C', '2025-07-05', 20000, 2, 300), (@c, 'Old', 'ABOPX1111A', '194C', '2024-01-05', 500, 2, 10)", ("@c", company));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSData (Company, tax, taxdepdate, challanno, bsrcode) VALUES (@c, 2300, '2025-07-05', @n, '0510308')", ("@c", company), ("@n", tag));
            // Field IDs 2884 and 2885 carry the period ends, 2886 the company and 2894 the value
            // "LEDGERDB".
            var period = new[] { ("2884", "2025-07-01"), ("2885", "2025-07-31"), ("2886", company), ("2894", "LEDGERDB") };

            var (status, list) = await Button(userid, token, "2887", period);
            Assert.Equal(HttpStatusCode.Created, status);
            // The list answer names field 2888 as the one to fill.
            Assert.Equal(2888, (int)list["FieldID"]);
            // The calculated TDS is the amount times the rate: 100000 × 2% = 2000 and 20000 × 2% =
            // 400. The second row's stored 300 is not used for it.
            Assert.Equal(new[] { 2000m, 400m }, list["Table"].Select(r => (decimal)r["CalcTDS"]));
            var (_, summary) = await Button(userid, token, "3090", period);
            var row = summary["Table"].Single();
            // For the section summary, the stored TDS of 2300 comes from the challan in TDSData
            // and the calculated total is 2000 + 400 = 2400.
            Assert.Equal((2300m, 2400m), ((decimal)row["StoredTDS"], (decimal)row["CalcTDS"]));
            Assert.Equal("194C|" + tag + "|0510308|PENDING", string.Join("|", row["SectionCode"], row["Challanno"], row["bsrcode"], row["Status"]));
            // A report row with the same challan number and BSR code turns the status from PENDING
            // to ADDED.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO temptdsreports (challanno, bsrcode, Chlamt) VALUES (@n, '0510308', 2300)", ("@n", tag));
            Assert.Equal("ADDED", (string)(await Button(userid, token, "3090", period)).Body["Table"][0]["Status"]);

            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSCompany (Company, TAN, pan, TDSPersonName) VALUES (@c, @t, 'AAACD1234K', 'R Mehta')", ("@c", company), ("@t", tan));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TDSChallan (Company, Type, ChallanNo, BSRCode, DepositDate, TDS) VALUES (@c, 'NON', @n, '0510308', '2025-07-05', 2300)", ("@c", company), ("@n", tag));
            // Button 3089 answers "created" on the first press; a second press answers "succeeded"
            // and returns the job id in its fields.
            var (_, created) = await Button(userid, token, "3089", ("2886", company));
            Assert.Equal("created", (string)created["Message"]);
            var (_, done) = await Button(userid, token, "3089", ("2886", company));
            Assert.Equal("succeeded", (string)done["Message"]);
            string job = (string)done["fields"].Single()["Value"];
            // The finished job is recorded with the company's TAN and a text file URL ending in
            // return.txt.
            Assert.Equal(tan, Db.Scalar("CommonDB_For_UI", "SELECT tannum FROM TDS_TXTReportstatus WHERE job_id = @j AND status = 'succeeded' AND txt_url LIKE '%return.txt'", ("@j", job)));

            // Before a CSI file is uploaded, button 3092 asks for one named after the job id.
            Assert.Equal("Upload CSI File with name jobid", (string)(await Button(userid, token, "3092", ("2886", company), ("3093", job))).Body["Message"]);
            Db.Scalar("CommonDB_For_UI", "INSERT INTO CompanyProfile (refcompany, company, Tan) VALUES (@c, @c, @t)", ("@c", company), ("@t", tan));
            // The CSI content is the company name, a TAN line and a CHALLANNO line joined with
            // CRLF, Base64-encoded for the upload.
            string csi = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(company + "\r\nTAN:" + tan + "\r\nCHALLANNO:" + tag + "\r\n"));
            // The file name and RecordID are both the job id, which is how button 3092 finds the
            // upload; an empty ErrorMsg means it was accepted.
            Assert.Equal("", (string)(await Site.PostJson("api/Login/UploadFile", new { Userid = userid, Base64string = csi, FileName = job + ".csi", RecordID = job, ModuleID = 80 }, token)).Body["ErrorMsg"]);
            Assert.Equal("Uploaded", (string)(await Button(userid, token, "3092", ("2886", company), ("3093", job))).Body["Message"]);
            // The text and CSI files are copied to LIVETDS, named after the job.
            string txt = System.IO.File.ReadAllText(System.IO.Path.Combine(Site.Root, ".run", "Hosting", "AdminPanel", "LIVETDS", job + "_txtfile.txt"));
            Assert.Contains("^CD^1^" + tag + "^0510308^", txt);
            Assert.Contains("CHALLANNO:" + tag, System.IO.File.ReadAllText(System.IO.Path.Combine(Site.Root, ".run", "Hosting", "AdminPanel", "LIVETDS", job + "_csifile.csi")));
            // The job row also records a separate FVU job id, and the CSI upload is expected in
            // the log under that id.
            string fvu = (string)Db.Scalar("CommonDB_For_UI", "SELECT fvu_job_id FROM TDS_TXTReportstatus WHERE job_id = @j AND txtuploadurl LIKE '%return.txt'", ("@j", job));
            Assert.NotNull(await Services.LogLine("PUT /tds/files/" + fvu + "/challans.csi"));
        }

        [Fact]
        public async Task TheGstReturnsScreenAsksForAnOtpImportsTheMonthAndShowsItsPurchases()
        {
            var (userid, token) = await SignIn();
            string gstin = NewGstin(), company = "GST Co " + gstin;
            Db.Scalar("INSURANCE", "INSERT INTO products (ProductName, company_name, Gstnumber, GstPanelID) VALUES ('GST', @c, @g, @u)", ("@c", company), ("@g", gstin), ("@u", "user" + gstin));
            // Presses a button on dynamic module 324. Fields 1608 and 1609 carry the period, 1610
            // the company, 1611 the report type (GSTR2 by default) and 1612 the OTP.
            Task<(HttpStatusCode Status, JToken Body)> Press(string button, string otp = "", string report = "GSTR2") => Site.PostJson("api/Login/PostDynamic", new
            {
                Userid = userid, ModuleID = "324", ButtonID = button,
                PostedJson = new[] { new { FieldID = "1608", FieldValue = "2025-07-01" }, new { FieldID = "1609", FieldValue = "2025-07-31" }, new { FieldID = "1610", FieldValue = company },
                    new { FieldID = "1611", FieldValue = report }, new { FieldID = "1612", FieldValue = otp } },
            }, token);

            // With no token yet, button 1614 sends an OTP and makes the OTP field visible instead
            // of building a report.
            var (_, asked) = await Press("1614");
            Assert.Equal("OTP Generated", (string)asked["Message"]);
            Assert.True((bool)asked["fields"][0]["Visibility"]);
            var (_, wrong) = await Press("1613", "000000");
            Assert.Contains("Invalid OTP", (string)wrong["Message"]);
            // A wrong OTP imports no purchase rows for the GSTIN.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM GSTR_2_Report_API WHERE GstNumber = @g", gstin));
            Assert.Equal("OTP Generated", (string)(await Press("1614")).Body["Message"]);

            string line = await Services.LogLine("GST OTP for " + gstin);
            // Verifying with the OTP from the log links the GSTIN and imports the month at once,
            // as the GSTR-1 check below shows.
            var (_, verified) = await Press("1613", line.Substring(line.Length - 6));
            Assert.Contains("access_token", (string)verified["Message"]);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM GSTR_1_Report_API WHERE GstNumber = @g AND FyPeriod = '072025' AND InvoiceType = 'B2B' AND IsActive = 1", gstin));
            string party = (string)Db.Scalar("INSURANCE", "SELECT PartyGSTNumber FROM GSTR_2_Report_API WHERE GstNumber = @g AND FyPeriod = '072025' AND InvoiceType = 'B2B'", ("@g", gstin));
            // The supplier's name is registered for the purchase's party GSTIN. The no-op ON
            // DUPLICATE KEY UPDATE lets an existing entry stand without an error.
            Db.Scalar("INSURANCE", "INSERT INTO other_gst_number_data VALUES (@p, 'Supplier Traders') ON DUPLICATE KEY UPDATE gst_name = gst_name", ("@p", party));

            // Now that a token exists, the same button builds the report instead of asking for an
            // OTP.
            var (_, report) = await Press("1614");
            Assert.Equal("Report Generated", (string)report["Message"]);
            var purchase = report["Table"].Single(r => (string)r["Invoice Type"] == "B2B");
            Assert.StartsWith("PI072025-", (string)purchase["Invoice Number"]);
            Assert.Equal(party + "|Supplier Traders|072025", purchase["GSTIN/UIN of Recipient"] + "|" + purchase["Receiver Name"] + "|" + purchase["ReturnPeriod"]);
            // Three rows of the report say "No Transaction" in place of an invoice number.
            Assert.Equal(3, report["Table"].Count(r => (string)r["Invoice Number"] == "No Transaction"));

            // Two consecutive ids are used: id for the copied purchase and id + 1 for the made-up
            // entry.
            int id = Random.Next(100000, 999999);
            // The copied purchase is given the previous month as its period, so it differs from
            // the period of the return.
            Db.Scalar("PTS_B2B", "INSERT INTO agent_gst_entry (invoice_id, companyname, invoice_no, invoice_date, gst_number, gst_on, gst_rate, InvPeriodFrom, InvPeriodTo) " +
                "SELECT @id, @c, a.InvNumber, a.InvDate, a.PartyGSTNumber, a.gston, 18, '2025-06-01', '2025-06-30' FROM INSURANCE.GSTR_2_Report_API a WHERE a.GstNumber = @g AND a.InvoiceType = 'B2B' AND a.FyPeriod = '072025'",
                ("@id", id), ("@c", company), ("@g", gstin));
            Db.Scalar("PTS_B2B", "INSERT INTO agent_gst_entry (invoice_id, companyname, invoice_no, invoice_date, gst_number, gst_on, gst_rate, InvPeriodFrom) VALUES (@id, @c, @n, '2025-07-10', @p, 500, 18, '2025-07-10')",
                ("@id", id + 1), ("@c", company), ("@n", "GT-" + id), ("@p", party));
            Db.Scalar("INSURANCE", "INSERT INTO ApprovalsGST (app_id, account_of, billno, billdate, vengstnumber, gst_on, gst_rate, FilePeriodFrom, FilePeriodTo) VALUES (@n, @c, @n, '2025-07-05', @p, 700, 18, '2025-07-05', '2025-07-31')",
                ("@c", company), ("@n", "AP-" + id), ("@p", party));
            var (_, diff) = await Press("1614", "", "DIFF");
            Assert.Equal("Report Generated", (string)diff["Message"]);
            // Invoice numbers in the DIFF table carry a leading apostrophe, so the lookup adds
            // one.
            string Message(string number) => (string)diff["Table"].First(r => (string)r["Invoice Number"] == "'" + number)["Message"];
            // The purchase entered under another period is reported as filed in another period by
            // the client.
            Assert.Equal("File in Another Period by Client", Message((string)purchase["Invoice Number"]));
            Assert.Equal("Not found In GSTR-2 API", Message("GT-" + id));
            Assert.Equal("Not found In GSTR-2 API", Message("AP-" + id));
            // Running the DIFF report moved that entry's period to the month of the screen.
            Assert.Equal("2025-07-01|2025-07-31", Db.Scalar("PTS_B2B", "SELECT CONCAT(InvPeriodFrom, '|', InvPeriodTo) FROM agent_gst_entry WHERE invoice_id = @id", ("@id", id)));
        }

        [Fact]
        public async Task TheGstr1ReportFetchesTheMonthFromTheGstPortalByOtpThenReadsItBack()
        {
            var (userid, token) = await SignIn();
            string gstin = NewGstin(), company = "GSTR1 Co " + gstin;
            Db.Scalar("INSURANCE", "INSERT INTO products (ProductName, company_name, Gstnumber, GstPanelID) VALUES ('GST', @c, @g, @u)", ("@c", company), ("@g", gstin), ("@u", "user" + gstin));
            // Presses button 2000 of module 336. Fields are sent by FieldName, and the company
            // value ends with a "|".
            Task<(HttpStatusCode Status, JToken Body)> Report(string fetch, string otp) => Site.PostJson("api/Login/PostDynamic", new
            {
                Userid = userid, ModuleID = "336", ButtonID = "2000",
                PostedJson = new[] { new { FieldName = "From", FieldValue = "2025-07-01" }, new { FieldName = "To", FieldValue = "2025-08-01" }, new { FieldName = "Company", FieldValue = company + "|" },
                    new { FieldName = "ReportType", FieldValue = "GSTR1" }, new { FieldName = "Fetch Report From GST", FieldValue = fetch }, new { FieldName = "otp", FieldValue = otp } },
            }, token);

            // Asking to fetch without an OTP reveals field 2001 and returns an empty table.
            var (_, asked) = await Report("YES", "");
            Assert.Equal("2001|True", asked["fields"][0]["FieldID"] + "|" + asked["fields"][0]["Visibility"]);
            Assert.Empty(asked["Table"]);
            string line = await Services.LogLine("GST OTP for " + gstin);
            var (_, fetched) = await Report("YES", line.Substring(line.Length - 6));
            // With the OTP, the month is fetched and three records are reported.
            Assert.Equal("3 Record(s) Found..", (string)fetched["Message"]);
            Assert.Equal("B2B,B2BA,CDNR", string.Join(",", fetched["Table"].Select(r => (string)r["InvoiceType"]).OrderBy(t => t)));
            var note = fetched["Table"].Single(r => (string)r["InvoiceType"] == "CDNR");
            // For the credit note, the invoice value equals the taxable value plus IGST.
            Assert.Equal((decimal)note["GSTon"] + (decimal)note["IGST"], (decimal)note["InvoiceValue"]);
            // With fetch set to "NO", the stored rows are read back, and they match the fetched
            // table exactly.
            var (_, stored) = await Report("NO", "");
            Assert.Equal(fetched["Table"].ToString(), stored["Table"].ToString());
        }
    }
}
