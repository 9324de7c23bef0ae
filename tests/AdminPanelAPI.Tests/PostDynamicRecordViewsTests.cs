/*
 * Seeds rows for a single record, party or company and posts to PostDynamic with a module id, a
 * button id and field values, then checks the reply, which names a result field in FieldID and
 * holds the rows in Table. The views cover an approval's files, GST entries of an approval and of
 * a GSTIN for a period, accounting entries of several records, vendor mail filter rules, bill-wise
 * outstanding and day-wise ageing in ledgers kept per financial year, mails from a domain, and
 * pending compliance work. Every test makes its own staff user and codes, so its rows are told
 * apart from others in shared tables.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // PostDynamic's views of one record or party: its account statement of approvals with their files, the GST
    // entries of an approval and of a company's GSTIN, the accounting entries of a record, a vendor's mail filter
    // rules, a party's bill-wise outstanding and a vendor's day-wise ageing, the team's mails from a domain, and the
    // staff's pending compliance work over a period.
    public class PostDynamicRecordViewsTests
    {
        /// <summary>
        /// Posts one PostDynamic request: each (Id, Value) pair becomes a posted field with an
        /// empty FieldName, and the parsed reply body is returned.
        /// </summary>
        private static async Task<JToken> Post(string userid, string token, string module, string button, params (string Id, string Value)[] fields) =>
            (await Site.PostJson("api/Login/PostDynamic", new { Userid = userid, ModuleID = module, ButtonID = button,
                PostedJson = fields.Select(f => new { FieldID = f.Id, FieldName = "", FieldValue = f.Value }).ToArray() }, token)).Body;

        [Fact]
        public async Task EachRecordViewListsThePostedRecordsRows()
        {
            string userid = Db.NewStaff("Pw-rec-1"), token = await Site.Token(userid, "Pw-rec-1");
            // An R followed by nine hex characters serves as the record's code across the views
            // below.
            string code = "R" + Guid.NewGuid().ToString("N").Substring(0, 9);

            // approval_pdf also holds other tables' files by their ids: an id of its own keeps them apart.
            int app = new Random().Next(70000000, 80000000);
            Db.Scalar("INSURANCE", "INSERT INTO approvals (app_id, payment_type, due_date, amount, AldevexCode) VALUES (@a, 'Rent', '2025-07-01', 900, @c)", ("@a", app), ("@c", code));
            Db.Scalar("INSURANCE", "INSERT INTO approval_pdf (app_id, type, FileLink, Filename) VALUES (@a, 'Invoice', 'i.pdf', ''), (@a, 'Our Ledger', 'o.pdf', ''), (@a, 'Note', 'n.pdf', '')", ("@a", app));
            // The statement view of the record is looked up by its code.
            var body = await Post(userid, token, "309", "2769", ("1134", code));
            Assert.Equal(2768, (int)body["FieldID"]);
            // Each file type fills its own column: Invoice, Our Ledger as OurLedger, Note under
            // Others; VendorLedger stays empty, as no file of that type was added.
            Assert.Equal("i.pdf|o.pdf||n.pdf", string.Join("|", new[] { "Invoice", "OurLedger", "VendorLedger", "Others" }.Select(c => (string)body["Table"].Single()[c])));

            // The GST rows of an approval are keyed by "AP" followed by the code.
            string gst = "AP" + code;
            Db.Scalar("INSURANCE", "INSERT INTO ApprovalsGST (app_id, billno, gst_rate) VALUES (@a, 'B-7', 18)", ("@a", gst));
            body = await Post(userid, token, "334", "2777", ("1887", gst));
            Assert.Equal("B-7", (string)body["Table"].Single()["billno"]);

            // The GST entries of a company's GSTIN: its GSTR-2 lines of the period.
            string gstin = "27" + code.Substring(1, 5).ToUpper() + "1234A1Z5";
            Db.Scalar("INSURANCE", "INSERT INTO products (ProductName, company_name, Gstnumber, GstPanelID) VALUES ('GST', @c, @g, 'u1')", ("@c", code), ("@g", gstin));
            Db.Scalar("INSURANCE", "INSERT INTO GSTR_2_Report_API (GstNumber, FyPeriod, InvoiceType, IsActive, InvNumber, PartyGSTNumber) VALUES " +
                "(@g, '072025', 'B2B', 1, 'INV-9', '29BBBBB1111B1Z5'), (@g, '082025', 'B2B', 1, 'INV-10', '29BBBBB1111B1Z5')", ("@g", gstin));
            body = await Post(userid, token, "309", "2797", ("2799", "GSTR2"), ("2800", "2025-07-01"), ("2801", "2025-07-31"), ("2669", code));
            Assert.Equal(2798, (int)body["FieldID"]);
            Assert.Equal("INV-9|072025", (string)body["Table"].Single()["Invoice Number"] + "|" + body["Table"].Single()["ReturnPeriod"]);
            // The difference for a party with no GSTR-2 lines still lists the company's own entries for it.
            Db.Scalar("PTS_B2B", "INSERT INTO agent_gst_entry (invoice_id, companyname, invoice_no, invoice_date, gst_number, gst_on, gst_rate, InvPeriodFrom) VALUES (@id, @c, 'GT-5', '2025-07-10', '29CCCCC2222C1Z5', 500, 18, '2025-07-10')",
                ("@id", app), ("@c", code));
            // For DIFF, a party with no GSTR-2 lines still shows the company's own entry.
            body = await Post(userid, token, "309", "2797", ("2799", "DIFF"), ("2800", "2025-07-01"), ("2801", "2025-07-31"), ("2669", code), ("2674", "29CCCCC2222C1Z5"));
            // The invoice number comes back with a leading apostrophe.
            Assert.Equal("'GT-5|Not found In GSTR-2 API", (string)body["Table"].Single()["Invoice Number"] + "|" + body["Table"].Single()["Message"]);
            // The GSTR-1 difference flags a sale whose own tax exceeds the filed tax on the same taxable value.
            Db.Scalar("INSURANCE", "INSERT INTO GSTR_1_Report_API (GstNumber, FyPeriod, InvoiceType, IsActive, InvNumber, InvDate, PartyGSTNumber, rate, gston, igst) " +
                "VALUES (@g, '072025', 'B2B', 1, 'S-1', '2025-07-05', '29CCCCC2222C1Z5', 18, 1000, 180)", ("@g", gstin));
            Db.Scalar("PTS_B2B", "INSERT INTO agent_gst_entry (companyname, invoice_no, invoice_date, gst_number, gst_on, gst_rate, IGST, report_type) " +
                "VALUES (@c, 'S-1', '2025-07-05', '29CCCCC2222C1Z5', 1000, 18, 200, 'GSTR-1')", ("@c", code));
            body = await Post(userid, token, "309", "2797", ("2799", "GSTR1DIFF"), ("2800", "2025-07-01"), ("2801", "2025-07-31"), ("2669", code), ("2674", "29CCCCC2222C1Z5"));
            Assert.Equal("Amount Mismatch", (string)body["Table"].Single(r => (string)r["InvoiceNumber"] == "S-1")["AmountMismatch"]);

            Db.Scalar("CommonDB_For_UI", "INSERT INTO AldevexEntries (ModuleID, MainID, Billno) VALUES ('296', @c, 'J1'), ('296', @d, 'J2')", ("@c", code), ("@d", "d" + code));
            // Several record ids can be posted in one field, separated by commas, and the entries
            // of each are listed, J1 then J2.
            body = await Post(userid, token, "296", "2725", ("1", code + ",d" + code));
            Assert.Equal(2726, (int)body["FieldID"]);
            Assert.Equal(new[] { "J1", "J2" }, body["Table"].Select(r => (string)r["Billno"]).ToArray());

            // Only the VENDOR mapping row of the company is shown, with the prompt whose
            // mappingtype and Type match; the PARTY row is left out.
            Db.Scalar("EmailHtml", "INSERT INTO EmailFilterRules (company, mappingtype, Type, FilterValue) VALUES (@c, 'VENDOR', 'VENDOR', 'invoice'), (@c, 'PARTY', 'VENDOR', 'x')", ("@c", code));
            Db.Scalar("EmailHtml", "INSERT INTO FilterPrompts (mappingtype, Type, AIPrompt) VALUES ('VENDOR', 'VENDOR', 'Read the bill')");
            body = await Post(userid, token, "309", "2773", ("1134", code));
            Assert.Equal("invoice|Read the bill", (string)body["Table"].Single()["FilterValue"] + "|" + body["Table"].Single()["Prompt"]);

            // Bill-wise outstanding: the party's bills in the year's ledger (the booking division's prefix and the
            // financial year of the posted date), of the posted booking type only when one is posted.
            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS BILLWISE2031");
            Db.Scalar("Aldevex", "CREATE TABLE IF NOT EXISTS BILLWISE2031.Voucher LIKE Aldevex.Voucher");
            // Two debit bills, AIR and HTL, and one credit voucher, so the listed outstanding
            // bills are B1 and B2 but not R1.
            foreach (var (type, no, drcr) in new[] { ("AIR", "B1", "D"), ("HTL", "B2", "D"), ("BRV", "R1", "C") })
                Db.Scalar("Aldevex", "INSERT INTO BILLWISE2031.Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_SUB_LED, VC_DR_CR, VC_AMOUNT) VALUES (@t, @n, '2032-02-01', '162010', @p, @d, 250)",
                    ("@t", type), ("@n", no), ("@p", code), ("@d", drcr));
            body = await Post(userid, token, "345", "2268", ("2228", code), ("2269", "BILLWISE"), ("2217", "2032-02-10"));
            Assert.Equal(2267, (int)body["FieldID"]);
            Assert.Equal(new[] { "B1", "B2" }, body["Table"].Select(r => (string)r["VC_VOUCHNO"]).ToArray());
            // With booking type HTL posted, only B2 remains, with its amount of 250.
            body = await Post(userid, token, "309", "2738", ("1134", code), ("2670", "BILLWISE"), ("2217", "2032-02-10"), ("2213", "HTL"));
            Assert.Equal("2739|B2|250", body["FieldID"] + "|" + body["Table"].Single()["VC_VOUCHNO"] + "|" + (decimal)body["Table"].Single()["Amount"]);

            // Day-wise ageing of a vendor in the ledger of the posted prefix: its vouchers of the last 15 days and of
            // the 15 before, each in the financial year's database of its date.
            int year = DateTime.Now.Month < 4 ? DateTime.Now.Year - 1 : DateTime.Now.Year;
            // The vendor table holds an opening-balance column per year, named VN_OB_ followed by
            // the year; both are added if they are missing.
            Db.Scalar("Aldevex", "CREATE DATABASE IF NOT EXISTS DAYWISEV; CREATE TABLE IF NOT EXISTS DAYWISEV.VENDOR LIKE Aldevex.VENDOR; " +
                $"ALTER TABLE DAYWISEV.VENDOR ADD COLUMN IF NOT EXISTS VN_OB_{year - 1} DECIMAL(18,2) NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS VN_OB_{year} DECIMAL(18,2) NOT NULL DEFAULT 0");
            // Voucher databases are made for both years, since a date 20 days back can fall in the
            // previous financial year.
            foreach (int y in new[] { year - 1, year })
                Db.Scalar("Aldevex", $"CREATE DATABASE IF NOT EXISTS DAYWISEV{y}; CREATE TABLE IF NOT EXISTS DAYWISEV{y}.Voucher LIKE Aldevex.Voucher");
            Db.Scalar("Aldevex", $"INSERT INTO DAYWISEV.VENDOR (VN_VEN_COD, VN_COMPANY, VN_OB_{year}) VALUES (@p, 'Day Wise Tours', 100)", ("@p", code));
            // A voucher 3 days old falls in the last 15 days, and one 20 days old falls in the 15
            // days before that; each goes into the database of its own date's financial year.
            foreach (var (days, amount) in new[] { (3, 50m), (20, 70m) })
            {
                DateTime date = DateTime.Today.AddDays(-days);
                string db = "DAYWISEV" + (date.Month < 4 ? date.Year - 1 : date.Year);
                Db.Scalar("Aldevex", $"INSERT INTO {db}.Voucher (VC_TYPE, VC_VOUCHNO, VC_VOUCHDT, VC_CODE, VC_SUB_LED, VC_AMOUNT) VALUES ('AIR', 'D1', @d, '250010', @p, @a)", ("@d", date), ("@p", code), ("@a", amount));
            }
            body = await Post(userid, token, "309", "2767", ("1134", code), ("2670", "DAYWISEV"));
            var aged = body["Table"].Single();
            // The opening is the 100 in the current year's column, followed by the 50.00 of the
            // last 15 days and the 70.00 of the 15 before.
            Assert.Equal("2766|Day Wise Tours|100|50.00|70.00", string.Join("|", body["FieldID"], aged["NAME"], (decimal)aged["Opening"], aged["LAST15DAYS"], aged["LAST30DAYS"]));

            // Mails: the exact domain for module 309, a part of the sender's address for the others.
            string domain = code.ToLower() + ".example";
            Db.Scalar("EmailHtml", "INSERT INTO ben_gmail_inbox (MSGNUM, FolderPath, SUBJECT, FROMMAIL, MAILDATE, emaildomains, HTMLBODY_BIN) VALUES " +
                "(1, 'INBOX', 'Fares', @f, NOW(), @d, sqlserver.gzip_compress(CAST(CONVERT('<p>hi</p>' USING utf16le) AS BINARY)))", ("@f", "desk@" + domain), ("@d", domain));
            Db.Scalar("EmailHtml", "INSERT INTO eve_gmail_inbox (MSGNUM, FolderPath, SUBJECT, FROMMAIL, MAILDATE, emaildomains) VALUES (2, 'INBOX', 'Visa', @f, NOW(), 'other')", ("@f", "ops@" + domain));
            // For module 309 the domain is matched exactly against emaildomains, so only the first
            // mail, whose emaildomains value is the domain itself, is found, with EmailTab naming
            // its inbox table.
            body = await Post(userid, token, "309", "2783", ("2759", domain));
            Assert.Equal(2784, (int)body["FieldID"]);
            Assert.Equal("ben_gmail_inbox|Fares|<p>hi</p>", string.Join("|", new[] { "EmailTab", "SUBJECT", "HTMLBODY" }.Select(c => (string)body["Table"].Single()[c])));
            // For module 354 the posted "@domain" is matched as a part of the sender's address, so
            // the mails in both inboxes are found.
            body = await Post(userid, token, "354", "2827", ("2719", "@" + domain));
            Assert.Equal(new[] { "Fares", "Visa" }, body["Table"].Select(r => (string)r["SUBJECT"]).OrderBy(s => s).ToArray());
        }

        [Fact]
        public async Task PendingReportMarksWorkDoneByItsColourAndPendingWithoutAConfiguration()
        {
            // The company code is a C followed by nine hex characters, and it keeps this test's
            // events apart in the calendar tables.
            string userid = Db.NewStaff("Pw-rec-2"), token = await Site.Token(userid, "Pw-rec-2");
            string company = "C" + Guid.NewGuid().ToString("N").Substring(0, 9);
            // Adds the COMPLIANCE calendar type and its green 'Paid' colour only when missing,
            // then two events of the company in March 2043.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO CalenderTypes VALUES ('COMPLIANCE', 'R7');" +
                "INSERT INTO CalenderColors (CalenderType, ColorCode, ColorName, CondName) SELECT 'COMPLIANCE', '#0ea41c', 'GREEN', 'Paid' FROM DUAL " +
                "WHERE NOT EXISTS (SELECT 1 FROM CalenderColors c WHERE c.CalenderType = 'COMPLIANCE' AND c.ColorCode = '#0ea41c');" +
                "INSERT INTO CalenderEvents (CalenderType, Type, Subtype, Description, Company_name, Colname, EventDate, dateflag) VALUES " +
                "('COMPLIANCE', 'TDS', 'TDS Payment', 'TDS deposit', @c, '', '2043-03-07', '2043-03-07'), " +
                "('COMPLIANCE', 'EPF', 'EPF Payment', 'EPF deposit', @c, '', '2043-03-09', '2043-03-09')", ("@c", company));
            // An approved tax payment of type TDS on the TDS event's date marks that event as
            // done.
            Db.Scalar("INSURANCE", "INSERT INTO approvals (payment_type, due_date, company, account_of, status) VALUES ('Govt. Tax', '2043-03-07', 'TDS', @c, 'Approved')", ("@c", company));

            var body = await Post(userid, token, "359", "2749", ("2745", "2043-03-01"), ("2746", "2043-03-31"), ("2747", company));
            Assert.Equal(2748, (int)body["FieldID"]);
            // Only the company's own rows are taken, with TDS expected first and EPF second.
            var rows = body["Table"].Where(r => (string)r["Company_name"] == company).ToList();
            // The TDS event is DONE, with the colour's CondName, Paid, as its remark.
            Assert.Equal("TDS|DONE|Paid", string.Join("|", new[] { "Type", "Status", "WorkRemarks" }.Select(c => (string)rows[0][c])));
            // The EPF event has no matching approval, so it is PENDING with the remark No
            // Configuration.
            Assert.Equal("EPF|PENDING|No Configuration", string.Join("|", new[] { "Type", "Status", "WorkRemarks" }.Select(c => (string)rows[1][c])));
        }
    }
}
