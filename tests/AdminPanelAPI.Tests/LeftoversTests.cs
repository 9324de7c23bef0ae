/*
 * Each test logs in a new staff member, or uses a mailbox for the mail test, and seeds rows marked
 * with a random tag. It then calls an API endpoint and checks both the answer and what landed in
 * the database or on the file server. SearchLead is called through Search with a module id, a key
 * and an optional period. The record screen, the mail tagging and the upload button first need
 * their configuration rows inserted into CommonDB_For_UI.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // What was left of landed jobs: the lead search over the hotel, flight, approval and travel-booking modules
    // (and the record screen opening a flight by its bill number), a mail's vendor tagged as a future vendor, and a
    // dynamic form's UPLOAD button that puts the file on the file server and lists the record's files.
    public class LeftoversTests
    {
        /// <summary>
        /// A fresh staff member and its token, so no two tests share a session.
        /// </summary>
        private static async Task<(string Userid, string Token)> Agent()
        {
            string userid = Db.NewStaff("Pw-left-1");
            return (userid, await Site.Token(userid, "Pw-left-1"));
        }

        /// <summary>
        /// An 8-character hex tag that keeps each run's keys apart.
        /// </summary>
        private static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// A null period sends no bounds. Only the answer's body is returned.
        /// </summary>
        private static async Task<JToken> Search(string token, string userid, int module, string record, string from = null, string to = null) =>
            (await Site.PostJson("api/Login/SearchLead", new { Userid = userid, RecordID = record, ModuleID = module, PeriodFrm = from, PeriodTo = to }, token)).Body;

        [Fact]
        public async Task SearchLeadFindsHotelBookingsFlightsApprovalsAndTravelBookings()
        {
            var (userid, token) = await Agent();
            string tag = Tag();
            // Two hotel rows share the reference, but Single expects only H-1, the 'mis' row. The
            // 'api' row is not returned.
            Db.Scalar("PTS_B2B", "INSERT INTO HotelBookings (BookingRefno, BillDate, Type, VenBlivno) VALUES (@r, '2026-03-01', 'mis', 'H-1'), (@r, '2026-03-02', 'api', 'H-2')", ("@r", "HB" + tag));
            Db.Scalar("PTS_B2B", "INSERT INTO T_FLT_Header (FLT_HeaderID, BookingRefno, Bill_Date) VALUES (@h, @r, '2026-03-05')", ("@h", "FH" + tag), ("@r", "BR" + tag));
            Db.Scalar("INSURANCE", "INSERT INTO approvals (payment_type, due_date, label1, amount) VALUES ('RENT', '2026-03-10', @l, 900)", ("@l", "LB" + tag));
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetails (EnquiryNo, airlinepnr, BookingDate) VALUES (@e, @p, '2026-03-03 10:00')", ("@e", "EN" + tag), ("@p", "PN" + tag));
            // Several INSERT statements run in one command. The booking is found with its addon,
            // fare and passenger joined in.
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetailsAddons (EnquiryNo, Addon) VALUES (@e, 'Meal'); INSERT INTO BookingDetailsFare (EnquiryNo, TotalFare) VALUES (@e, 4500); " +
                "INSERT INTO BookingDetailsPax (EnquiryNo, PaxName) VALUES (@e, 'Ravi')", ("@e", "EN" + tag));

            Assert.Equal("H-1", (string)(await Search(token, userid, 290, "HB" + tag)).Single()["VenBlivno"]);
            // Module 292 finds the flight by its booking reference or by its header id.
            foreach (string key in new[] { "BR" + tag, "FH" + tag })
                Assert.Equal("FH" + tag, (string)(await Search(token, userid, 292, key)).Single()["FLT_HeaderID"]);
            var approval = (await Search(token, userid, 291, "LB" + tag)).Single();
            Assert.Equal(900m, (decimal)approval["amount"]);
            // An approval found through module 291 reports Moduleid 334.
            Assert.Equal(334, (int)approval["Moduleid"]);
            var booking = (await Search(token, userid, 301, "PN" + tag)).Single();
            Assert.Equal("EN" + tag, (string)booking["EnquiryNo"]);
            Assert.Equal(("Meal", 4500m, "Ravi"), ((string)booking["Addon"], (decimal)booking["TotalFare"], (string)booking["PaxName"]));

            // SearchLead2 finds the booking by its enquiry number and answers it under Table1.
            var withCards = await Site.PostJson("api/Login/SearchLead2", new { Userid = userid, RecordID = "EN" + tag, ModuleID = 301 }, token);
            Assert.Equal("PN" + tag, (string)withCards.Body["Table1"].Single()["airlinepnr"]);
        }

        // A period narrows each module's search to its bill, due or booking date, and with no key lists the period's
        // rows; a key holding "AP" searches the approvals whatever the module; a key that names nothing finds nothing;
        // and the record screen of the flights module opens a flight by its 8-character bill number.
        [Fact]
        public async Task SearchLeadWithAPeriodAnApprovalKeyAndTheFlightScreenByBillNumber()
        {
            var (userid, token) = await Agent();
            string tag = Tag(), bill = "L" + new Random().Next(1000000, 9999999);
            Db.Scalar("PTS_B2B", "INSERT INTO HotelBookings (BookingRefno, BillDate, Type, VenBlivno) VALUES (@r, '2025-01-10', 'mis', 'H-jan'), (@r, '2025-02-10', 'mis', 'H-feb')", ("@r", "HB" + tag));
            // Only the first header carries the 8-character bill number (L plus 7 digits); the
            // second has an empty LtdBlivNo.
            Db.Scalar("PTS_B2B", "INSERT INTO T_FLT_Header (FLT_HeaderID, BookingRefno, Bill_Date, LtdBlivNo) VALUES (@h, @r, '2025-01-05', @b), (@h2, @r, '2025-02-05', '')",
                ("@h", "FH" + tag), ("@h2", "FG" + tag), ("@r", "BR" + tag), ("@b", bill));
            Db.Scalar("INSURANCE", "INSERT INTO approvals (payment_type, due_date, sub_drpdwn) VALUES ('RENT', '2025-01-20', @s), ('RENT', '2025-02-20', @s)", ("@s", "AP" + tag));
            Db.Scalar("TRAVELSAPI", "INSERT INTO BookingDetails (EnquiryNo, airlinepnr, BookingDate) VALUES (@e, NULL, '2025-01-03 10:00')", ("@e", "EN" + tag));

            Assert.Equal("H-feb", (string)(await Search(token, userid, 290, "HB" + tag, "2025-02-01", "2025-02-28")).Single()["VenBlivno"]);
            // Contains rather than Single, because other runs may leave rows in the same period.
            Assert.Contains("H-jan", (await Search(token, userid, 290, "", "2025-01-01", "2025-01-31")).Select(r => (string)r["VenBlivno"]));
            Assert.Equal("FG" + tag, (string)(await Search(token, userid, 298, "BR" + tag, "2025-02-01", "2025-02-28")).Single()["FLT_HeaderID"]);
            Assert.Contains("FH" + tag, (await Search(token, userid, 292, "", "2025-01-01", "2025-01-31")).Select(r => (string)r["FLT_HeaderID"]));
            // Module 290 is a hotel module, yet the AP key returns both approval rows.
            Assert.Equal(2, (await Search(token, userid, 290, "AP" + tag)).Count());
            Assert.Equal("2025-01-20", ((DateTime)(await Search(token, userid, 290, "AP" + tag, "2025-01-01", "2025-01-31")).Single()["due_date"]).ToString("yyyy-MM-dd"));
            Assert.Single(await Search(token, userid, 301, "EN" + tag, "2025-01-01", "2025-01-31"));
            Assert.Empty(await Search(token, userid, 301, "EN" + tag, "2025-02-01", "2025-02-28"));
            Assert.Empty(await Search(token, userid, 292, "none-" + tag));

            // Module 292's record screen needs its module row with prefix FH, one tab group and
            // one nested tab before AutoCall can open it.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO Modules (ModuleID, ModuleName, IDPrefix) VALUES (292, 'Flights', 'FH'); " +
                "INSERT INTO RecordTabGroups (ModuleID, Groupname, Groupseq) VALUES (292, 'Bill', 1); " +
                "INSERT INTO RecordNestedTabs (ModuleID, Groupname, NestedTab, IsTableDisplay) VALUES (292, 'Bill', 'Header', 0)");
            // Two fields on T_FLT_Header, with FLT_HeaderID marked as the main column. Their
            // values come back in this order.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, Rownum, Colnum, Groupname, NestedTab, IsMaincol, Linkmoduleid) VALUES " +
                "(1, 292, 'PTS_B2B', 'T_FLT_Header', 'FLT_HeaderID', 'Header', 'TEXT', '1', '1', 'Bill', 'Header', 1, ''), (2, 292, 'PTS_B2B', 'T_FLT_Header', 'BookingRefno', 'Booking', 'TEXT', '1', '2', 'Bill', 'Header', 0, '')");
            // The record id is the bill number rather than a header id, yet the FH header row is
            // opened.
            var screen = (await Site.PostJson("api/Login/AutoCall", new { Userid = userid, ModuleID = 292, RecordID = bill }, token)).Body;
            var values = screen["Data"].Single(t => (string)t["Tabname"] == "Bill")["Fields"].Single()["Values"];
            Assert.Equal(new[] { "FH" + tag, "BR" + tag }, values.Select(v => (string)v["FieldValue"]));
        }

        // Tagging a mail's vendor as a future vendor keeps the sender's domain with the tag, whether the mail is
        // newly mapped or mapped again; a tag that is not for a future vendor keeps none.
        [Fact]
        public async Task UpdateMailTagKeepsAFutureVendorsDomain()
        {
            var box = await Mailbox.New();
            string domain = "air" + Tag() + ".example";
            box.Mail(1, "Inbox", "Fares", "fares", from: "desk@" + domain);
            box.Mail(2, "Inbox", "Hotel", "stay", from: "desk@other-" + domain);
            object tagMail(int msgnum, string vendor, bool future) =>
                new { Userid = box.User, Msgnum = msgnum.ToString(), FolderName = "Inbox", VendorName = vendor, VendorTag = "Airline", MappingType = "Ticket", RecordID = "7", IsFutureVendor = future };
            // COUNT(*) comes back from MySqlConnector as a long, hence 2L and 0L below.
            object rows(string d) => Db.Scalar("PTS_B2B", "SELECT COUNT(*) FROM FutureSuppliers WHERE DomainList = @d", ("@d", d));

            Assert.Equal("Success", (string)(await box.Post("UpdateMailTag", tagMail(1, "IndiGo", true)))["Resp"]);
            // The domain stored is the sender address after the @. Type, company, user and message
            // number come from the request.
            var kept = Db.Scalar("PTS_B2B", "SELECT CONCAT_WS('|', TYPE, company, entry_by, FromMail, msgnum) FROM FutureSuppliers WHERE DomainList = @d", ("@d", domain));
            Assert.Equal("Airline|Ticket|" + box.User + "|desk@" + domain + "|1", kept);
            // Tagging the same mail again adds a second row rather than replacing the first.
            Assert.Equal("Success", (string)(await box.Post("UpdateMailTag", tagMail(1, "Air India", true)))["Resp"]);
            Assert.Equal(2L, rows(domain));
            // With IsFutureVendor false, no row is kept for the other sender's domain.
            Assert.Equal("Success", (string)(await box.Post("UpdateMailTag", tagMail(2, "Taj", false)))["Resp"]);
            Assert.Equal(0L, rows("other-" + domain));
        }

        // An UPLOAD button saves the form's fields with the file's name, puts the file on the file server under the
        // button's upload path, sets the row's link to it, and answers every file of the record; the links give the files.
        [Fact]
        public async Task AnUploadButtonStoresTheFileAndListsTheRecordsFiles()
        {
            var (userid, token) = await Agent();
            // The field and button ids derive from a random module id. For module 123456 they are
            // 1234561, 1234562 and 1234563; the largest module gives 8999993, well within int.
            int module = new Random().Next(100000, 900000), lead = module * 10 + 1, file = lead + 1, button = lead + 2;
            string tag = Tag(), leadId = "LD" + tag;
            // The file field is stored in the leads table's CustomerName column, and that column
            // receives the uploaded file's path.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicModuleFields (FieldID, ModuleID, FieldName, inputtype, DBColumnName, Tabname, DBName, AutoIDDisplay) VALUES " +
                "(@l, @m, 'Lead ID', 'TEXT', 'LeadID', 'leads', 'INSURANCE', 1), (@f, @m, 'Proposal', 'FILEUPLOAD', 'CustomerName', 'leads', 'INSURANCE', 0)", ("@l", lead), ("@f", file), ("@m", module));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO DynamicModuleButtons (buttonid, ModuleID, buttonname, ButtonOperation, IsButtonforFileUpload, UploadPathforfile) VALUES (@b, @m, 'Upload', 'UPLOAD', 1, @p)",
                ("@b", button), ("@m", module), ("@p", "proposals/" + tag));
            // The button's saved fields are the two listed here.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ButtonFields (ModuleID, buttonID, FieldID) VALUES (@m, @b, @l), (@m, @b, @f)", ("@m", module), ("@b", button), ("@l", lead), ("@f", file));

            JToken answer = null;
            foreach (var (name, text) in new[] { ("form.pdf", "signed form " + tag), ("kyc.pdf", "kyc " + tag) })
            {
                // The file travels as a base64 data URL of its text. Its declared type is
                // application/json whatever the file name.
                var form = new { uiresponse = new[] { new { FieldID = lead.ToString(), FieldValue = leadId },
                    new { FieldID = file.ToString(), FieldValue = "data:application/json;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)) } } };
                // The user, button and operation travel in the query string; the body carries the
                // form as a JSON string plus the file name.
                answer = (await Site.PostJson("api/Login/ButtonEventData?Userid=" + userid + "&ButtonID=" + button + "&ButtonOperation=UPLOAD",
                    new { ButtonJsonstring = JsonConvert.SerializeObject(form), Filename = name }, token)).Body;
                Assert.Equal("Success", (string)answer["Message"]);
            }
            // The path is the button's upload path plus the file name, stored on the row whose
            // FILENAME is kyc.pdf.
            Assert.Equal("proposals/" + tag + "/kyc.pdf", Db.Scalar("INSURANCE", "SELECT CustomerName FROM leads WHERE LeadID = @l AND FILENAME = 'kyc.pdf'", ("@l", leadId)));
            var files = answer["attachmentFiles"];
            // The answer after the second upload lists both of the lead's files in upload order.
            Assert.Equal(new[] { "form.pdf", "kyc.pdf" }, files.Select(f => (string)f["Filename"]));
            var http = new HttpClient();
            Assert.Equal("signed form " + tag, await http.GetStringAsync((string)files[0]["DownloadLink"]));
            Assert.Equal("kyc " + tag, await http.GetStringAsync((string)files[1]["DownloadLink"]));
            // The file server also gives the file straight from its stored path.
            Assert.Equal("kyc " + tag, await http.GetStringAsync("http://127.0.0.1:18090/files/api/proposal/GetFile?FilePath=proposals/" + tag + "/kyc.pdf"));
        }
    }
}
