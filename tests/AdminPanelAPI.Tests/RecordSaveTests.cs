/*
 * Tests the plain record saves: UpdateDynamicFieldsValuesNew inserting, updating and refusing a
 * record defined in TabViewFields; UpdateDynamicFieldBulk inserting and updating many
 * ModuleFieldID_New records; and UpdateDynamicFieldsModuleWise changing field layouts. Most tests
 * define a fresh random module, so their field definitions are their own. SignIn gives each test a
 * new staff user and token. Later tests cover fixed modules whose saves also post a ledger entry,
 * send mail, split a flight booking over three tables, or confirm a booking.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Saving a record: a record screen's module (TabViewFields) saved field by field, many records of a
    // module (ModuleFieldID_New) at once, and a module's field layout changed.
    public class RecordSaveTests
    {
        /// <summary>
        /// A random module id of at least 1000000, so a test's field definitions don't mix with
        /// those of fixed modules or of other runs.
        /// </summary>
        private static int NewModule() => new Random().Next(1000000, int.MaxValue);

        /// <summary>
        /// Creates a staff user with a known password and signs in, returning the id and the token
        /// the saves are posted with.
        /// </summary>
        private static async Task<(string Userid, string Token)> SignIn()
        {
            string userid = Db.NewStaff("Pw-save-1");
            return (userid, await Site.Token(userid, "Pw-save-1"));
        }

        /// <summary>
        /// A single-valued posted field; main marks the record's key column.
        /// </summary>
        private static object Field(int id, string col, string value, bool main = false) => new { FieldID = id, Colname = col, FieldValue = value, IsMain = main };

        /// <summary>
        /// A save of three fields on INSURANCE leads: the main LeadID, a fixed customer name and
        /// the given city.
        /// </summary>
        private static object Save(string userid, int module, string leadId, string city) => new
        {
            Userid = userid, ModuleID = module,
            fieldsDatanew = new[] { Field(1, "LeadID", leadId, true), Field(2, "CustomerName", "Ravi"), Field(3, "city", city) }
        };

        [Fact]
        public async Task SavingANewRecordInsertsItAndSavingItAgainUpdatesIt()
        {
            var (userid, token) = await SignIn();
            int module = NewModule();
            // The module's three fields all map to INSURANCE leads, and LeadID is the main column.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) VALUES " +
                "(1, @m, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1), (2, @m, 'INSURANCE', 'leads', 'CustomerName', 'Name', 'TEXT', 0), " +
                "(3, @m, 'INSURANCE', 'leads', 'city', 'City', 'TEXT', 0)", ("@m", module));
            string leadId = "SV" + Guid.NewGuid().ToString("N").Substring(0, 10);

            // Saving a new LeadID answers 201 Created with Resp Success.
            var (status, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", Save(userid, module, leadId, "Pune"), token);
            Assert.Equal(HttpStatusCode.Created, status);
            Assert.Equal("Success", (string)body["Resp"]);
            Assert.Equal("Pune", Db.Scalar("INSURANCE", "SELECT city FROM leads WHERE LeadID = @l", ("@l", leadId)));

            (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", Save(userid, module, leadId, "Nagpur"), token);
            // Saving the same LeadID again reports ErrorCode 0.
            Assert.Equal(0, (int)body["ErrorCode"]);
            // The count stays 1 and the city is now the new one, so the second save updated the
            // row.
            Assert.Equal("1|Nagpur", Db.Scalar("INSURANCE", "SELECT CONCAT(COUNT(*), '|', MAX(city)) FROM leads WHERE LeadID = @l", ("@l", leadId)));

            // The main column left empty takes the next number of the table's main column, and none can be made of lead ids.
            (status, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", Save(userid, module, "", "Goa"), token);
            // This failure answers 400 with a bare string body rather than a JSON object.
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("Main ID Not Generated", (string)body);
            // Another user's save is refused.
            (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", Save("someone@example.com", module, leadId, "Goa"), token);
            // The token still belongs to the signed-in user; only the posted Userid differs.
            Assert.Equal("Invalid User", (string)body);
        }

        [Fact]
        public async Task BulkSavesNumberNewRecordsAndUpdateThemByTheirMainColumn()
        {
            var (userid, token) = await SignIn();
            int module = NewModule();
            // The bulk module's fields map to AldevexEntries, keyed by RecID.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ModuleFieldID_New (ModuleID, FieldName, Dbname, TabName, Colname, IsMainCol, Createdon) VALUES " +
                "(@m, 'No', 'CommonDB_For_UI', 'AldevexEntries', 'RecID', 1, NOW()), (@m, 'Entry', 'CommonDB_For_UI', 'AldevexEntries', 'MainID', 0, NOW()), " +
                "(@m, 'Module', 'CommonDB_For_UI', 'AldevexEntries', 'ModuleID', 0, NOW())", ("@m", module));
            // A seed row ensures MAX(RecID) below is never NULL on an empty table.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO AldevexEntries (ModuleID, MainID) VALUES ('0', 'seed')");
            string name = "Bulk " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // One bulk record: an empty RecID asks for a new number, and otherwise it names the
            // row to update.
            object Record(string id, string value) => new { fieldsDatanew = new[] { Field(0, "RecID", id, true), Field(0, "MainID", value), Field(0, "ModuleID", module.ToString()) } };
            int last = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT MAX(RecID) FROM AldevexEntries"));

            // Two records posted in order A then B with no RecID; the body is a bare "Success".
            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldBulk", new { Userid = userid, ModuleID = module, Operation = "INSERT",
                recordsbulk = new[] { Record("", name + " A"), Record("", name + " B") } }, token);
            Assert.Equal("Success", (string)body);
            // The new rows take the next numbers in posting order, last+1 and last+2.
            Assert.Equal(name + " A|" + name + " B", Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(MainID ORDER BY RecID SEPARATOR '|') FROM AldevexEntries WHERE RecID IN (@a, @b)", ("@a", last + 1), ("@b", last + 2)));

            (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldBulk", new { Userid = userid, ModuleID = module, Operation = "UPDATE",
                recordsbulk = new[] { Record((last + 1).ToString(), name + " C") } }, token);
            Assert.Equal("Success", (string)body);
            // The UPDATE found the row by its RecID and replaced MainID.
            Assert.Equal(name + " C", Db.Scalar("CommonDB_For_UI", "SELECT MainID FROM AldevexEntries WHERE RecID = @r", ("@r", last + 1)));
        }

        [Fact]
        public async Task ModuleWiseSaveChangesTheRecordScreensOrItsSideDrawersFieldsOrElseTheModulesFields()
        {
            var (userid, token) = await SignIn();
            int screen = NewModule(), plain = NewModule();
            // Field 7 exists in the screen's TabViewFields.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Tabname, Colname, FieldName) VALUES (7, @m, 'leads', 'city', 'City')", ("@m", screen));
            // Field 8 exists only in the screen's side drawer.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFieldsSideDrawer (FieldID, ModuleID, FieldName) VALUES (8, @m, 'Town')", ("@m", screen));
            Db.Scalar("CommonDB_For_UI", "INSERT INTO ModuleFieldID_New (ModuleID, FieldName, TabName, Colname, Createdon) VALUES (@m, 'City', 'leads', 'city', NOW())", ("@m", plain));
            // The plain module's field id is assigned on insert, so it is read back.
            int plainField = Convert.ToInt32(Db.Scalar("CommonDB_For_UI", "SELECT FieldID FROM ModuleFieldID_New WHERE ModuleID = @m", ("@m", plain)));
            // A layout for one field, renaming it to Town at Seqno 4 and width 150; Formula is
            // posted as given, or null.
            object Layout(int field, int module, object formula) => new { Userid = userid, Fields = new[] { new { FieldID = field, ModuleID = module, FieldName = "Town",
                FieldType = "TEXT", ServerName = "", Dbname = "INSURANCE", TabName = "leads", Colname = "city", IsActive = true, Seqno = 4, Width = "150",
                Height = "30", ValueType = "", ParentID = "0", Formula = formula } } };

            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsModuleWise", Layout(7, screen, null), token);
            Assert.Equal("Success", (string)body);
            // Field 7, found in TabViewFields, is changed there.
            Assert.Equal("Town|4|150", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', FieldName, Seqno, Width) FROM TabViewFields WHERE ModuleID = @m", ("@m", screen)));
            // A field of the screen's side drawer (not in TabViewFields) is changed there.
            (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsModuleWise", Layout(8, screen, null), token);
            Assert.Equal("Success", (string)body);
            // Besides name and sizes, the drawer row takes the posted table and column.
            Assert.Equal("leads|city|4|150", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', Tabname, Colname, Seqno, Width) FROM TabViewFieldsSideDrawer WHERE ModuleID = @m", ("@m", screen)));

            (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsModuleWise", Layout(plainField, plain, new[] { new { label = "a" }, new { label = "b" } }), token);
            Assert.Equal("Success", (string)body);
            // A module found in neither screen table is changed in ModuleFieldID_New; the
            // formula's labels are joined with '#' and IsFormulaApply is set to 1.
            Assert.Equal("Town|a#b|1", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT_WS('|', FieldName, Formula, IsFormulaApply) FROM ModuleFieldID_New WHERE ModuleID = @m", ("@m", plain)));
        }

        [Fact]
        public async Task SavingALedgerModuleRecordsItsAccountingEntryAndMailsTheAddressInTheRecord()
        {
            var (userid, token) = await SignIn();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10), mail = "saved" + tag + "@example.com", leadId = "AL" + tag;
            // Module 289's Email field has no database or table, so its value feeds the mail
            // rather than a leads column.
            Db.Scalar("CommonDB_For_UI", "INSERT IGNORE INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, FieldType, IsMaincol) VALUES " +
                "(1, 289, 'INSURANCE', 'leads', 'LeadID', 'Lead', 'TEXT', 1), (2, 289, 'INSURANCE', 'leads', 'CustomerName', 'Name', 'TEXT', 0), " +
                "(3, 289, 'INSURANCE', 'leads', 'city', 'City', 'TEXT', 0), (4, 289, '', '', 'Email', 'Email', 'TEXT', 0)");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO MailCredentials (Type, EmailTemplate, Subject, sender, smtpserver, smtpport) " +
                "VALUES (@t, 'Your record is saved.{{TABLE}}', 'Saved', 'desk@example.com', '127.0.0.1', '10025')", ("@t", "SAVE" + tag));
            // Clearing module 289's mappings first leaves only this run's template tied to field
            // 4.
            Db.Scalar("CommonDB_For_UI", "DELETE FROM Email_SMSFields WHERE Moduleid = 289");
            Db.Scalar("CommonDB_For_UI", "INSERT INTO Email_SMSFields (Moduleid, FieldID, Type, TemplateType) VALUES (289, 4, 'EMAIL', @t)", ("@t", "SAVE" + tag));
            var save = new { Userid = userid, ModuleID = 289, fieldsDatanew = new[] { Field(1, "LeadID", leadId, true), Field(2, "CustomerName", "Ravi"), Field(3, "city", "Pune"), Field(4, "Email", mail) } };

            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", save, token);
            Assert.Equal("Success", (string)body["Resp"]);
            // The save records an AldevexEntries row under the lead id, for module 289 and the
            // saving user.
            Assert.Equal("289|" + userid, Db.Scalar("CommonDB_For_UI", "SELECT CONCAT(ModuleID, '|', Userid) FROM AldevexEntries WHERE MainID = @l", ("@l", leadId)));
            // Mail is delivered into a folder named after the address posted in field 4.
            string inbox = Path.Combine(Site.Root, ".run", "mail", mail, "new");
            Assert.Contains("Your record is saved.", File.ReadAllText(Directory.GetFiles(inbox).Single()));
        }

        [Fact]
        public async Task AFlightBookingIsSavedWithItsPassengerAndFareUnderTheHeader()
        {
            var (userid, token) = await SignIn();
            int module = NewModule();
            // The header, passenger and fare fields span three PTS_B2B tables, and FLT_HeaderID is
            // the main column.
            Db.Scalar("CommonDB_For_UI", "INSERT INTO TabViewFields (FieldID, ModuleID, Dbname, Tabname, Colname, FieldName, IsMaincol) VALUES " +
                "(1, @m, 'PTS_B2B', 'T_FLT_Header', 'FLT_HeaderID', 'Header', 1), (2, @m, 'PTS_B2B', 'T_FLT_Header', 'BookingRefno', 'PNR', 0), " +
                "(3, @m, 'PTS_B2B', 'T_FLT_PaxInfo', 'FLT_Header', 'Header', 0), (4, @m, 'PTS_B2B', 'T_FLT_PaxInfo', 'PaxName', 'Passenger', 0), " +
                "(5, @m, 'PTS_B2B', 'T_FLT_FareInfo', 'TotalFare', 'Fare', 0)", ("@m", module));
            string pnr = "P" + Guid.NewGuid().ToString("N").Substring(0, 9);

            // A new booking's header id is made by the save; the passenger and the fare are kept under it.
            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = module, fieldsDatanew = new[] {
                Field(1, "FLT_HeaderID", "", true), Field(2, "BookingRefno", pnr), Field(3, "FLT_Header", ""), Field(4, "PaxName", "Meera Iyer"), Field(5, "TotalFare", "5400") } }, token);
            Assert.Equal("Success", (string)body["Resp"]);
            // The join ties the passenger to the header by both key and header id, and the fare to
            // both. LENGTH 11 checks the length of the generated header id.
            Assert.Equal("Meera Iyer|5400.00", Db.Scalar("PTS_B2B", "SELECT CONCAT(p.PaxName, '|', f.TotalFare) FROM T_FLT_Header h " +
                "JOIN T_FLT_PaxInfo p ON p.FLT_HeaderFK = h.FLT_HeaderPK AND p.FLT_Header = h.FLT_HeaderID JOIN T_FLT_FareInfo f ON f.FLT_HeaderFK = h.FLT_HeaderPK " +
                "AND f.FLT_PaxInfoFK = p.FLT_PaxInfoPK WHERE h.BookingRefno = @p AND LENGTH(h.FLT_HeaderID) = 11", ("@p", pnr)));
        }

        [Fact]
        public async Task AHeldFlightBookingIsConfirmedThroughTheTravelApi()
        {
            var (userid, token) = await SignIn();
            string enquiry = "ENQ" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Module 301 is posted with only its main EnquiryNo field.
            var (_, body) = await Site.PostJson("api/Login/UpdateDynamicFieldsValuesNew", new { Userid = userid, ModuleID = 301, fieldsDatanew = new[] { Field(1, "EnquiryNo", enquiry, true) } }, token);
            string pnr;
            // The expected PNR is the first six characters of the enquiry's SHA-1 in uppercase
            // hex, with the dashes that BitConverter adds removed.
            using (var sha = SHA1.Create())
                pnr = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(enquiry))).Replace("-", "").Substring(0, 6);
            Assert.Equal("CONFIRMED " + pnr, (string)body["Resp"]);
        }
    }
}
