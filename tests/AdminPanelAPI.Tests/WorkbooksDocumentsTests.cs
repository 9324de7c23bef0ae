/*
 * Drives the API end to end with workbooks built in memory by ClosedXML and with small files, then
 * checks both the JSON answers and the rows left in the databases through Db.Scalar and
 * Ledgers.Sql. Each test makes its own staff login through Admin and salts account numbers, tables
 * and record ids with Unique, so repeated runs do not meet earlier rows. Workbook, AddSheet and
 * Bytes turn a header and data rows into xlsx bytes. The bytes are sent as base64 for statement
 * and marketing uploads, or written to disk by StructureWorkbook for the structure route. Several
 * tests seed ledger counters, approvals and bank accounts first, so statement lines have something
 * to match.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AdminPanelAPI.Tests
{
    // Excel workbooks read through the OleDb stand-in (bank statements) and documents uploaded to a
    // record: workbooks and files made here, sent through the routes, answers and rows read back.
    public class WorkbooksDocumentsTests
    {
        /// <summary>
        /// Makes a fresh staff user with a known password and logs it in, returning the user id
        /// with the token that the guarded routes need.
        /// </summary>
        internal static async Task<(string Userid, string Token)> Admin()
        {
            string userid = Db.NewStaff("Pw-books-1");
            return (userid, await Site.Token(userid, "Pw-books-1"));
        }

        /// <summary>
        /// Only the body of the answer is kept; tests that need the status code call Site.PostJson
        /// themselves.
        /// </summary>
        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, so each run uses names that no earlier run
        /// left behind in the shared databases.
        /// </summary>
        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        // A one-sheet workbook: a header row, then the rows, as base64.
        private static string Workbook(string sheet, string[] header, params object[][] rows)
        {
            using (var workbook = new XLWorkbook())
            {
                AddSheet(workbook, sheet, header, rows);
                return Convert.ToBase64String(Bytes(workbook));
            }
        }

        /// <summary>
        /// Row 1 holds the header and data starts at row 2, with columns counted from 1 as
        /// ClosedXML expects. Rows may be shorter than the header; missing cells stay empty.
        /// </summary>
        internal static void AddSheet(XLWorkbook workbook, string sheet, string[] header, object[][] rows)
        {
            var ws = workbook.Worksheets.Add(sheet);
            for (int c = 0; c < header.Length; c++) ws.Cell(1, c + 1).Value = header[c];
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                {
                    var cell = ws.Cell(r + 2, c + 1);
                    // The text format is set before the value so that a string such as a day-first
                    // date stays text in the saved file.
                    if (rows[r][c] is string) cell.Style.NumberFormat.Format = "@"; // text, as a bank's export writes dates
                    cell.Value = rows[r][c];
                }
        }

        /// <summary>
        /// The workbook is saved into a memory stream and its whole buffer copied out, so the
        /// caller gets plain bytes it can base64 or write to disk.
        /// </summary>
        internal static byte[] Bytes(XLWorkbook workbook)
        {
            using (var stream = new MemoryStream())
            {
                workbook.SaveAs(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Registers three expected columns for a fresh account, then uploads a statement with
        /// different headers. The route answers with both lists so that the two can be mapped side
        /// by side.
        /// </summary>
        [Fact]
        public async Task ABankStatementGivesItsColumnsNextToTheBanksExpectedColumns()
        {
            var (userid, token) = await Admin();
            string account = Unique("AC");
            // Rows are keyed by upload type and account number, so the account on the statement's
            // rows is what selects these three columns.
            foreach (string col in new[] { "TransDate", "Amount", "CRDR" })
                Db.Scalar("CommonDB_For_UI", "INSERT INTO ExcelUploadColumns (UploadType, Accountno, ourcolname) VALUES ('BANKING', @a, @c)", ("@a", account), ("@c", col));
            string book = Workbook("Statement", new[] { "Accountno", "Txn Date", "Value", "Dr/Cr" },
                new object[] { account, "10/04/2024", 1500.5, "DR" }, new object[] { account, "11/04/2024", 200, "CR" });

            // The input type is sent in lower case, yet the columns registered under upper-case
            // BANKING are found.
            var answer = await Post("UploadTransactions", token, new { Userid = userid, InputType = "banking", Base64string = book });

            // The expected columns come back in the order they were inserted, and the Excel
            // headers come back in sheet order.
            Assert.Equal(new[] { "TransDate", "Amount", "CRDR" }, answer["OurColumns"].Select(r => (string)r["ourcolname"]));
            Assert.Equal(new[] { "Accountno", "Txn Date", "Value", "Dr/Cr" }, answer["ExcelColumns"].Select(r => (string)r["excelcolname"]));
        }

        /// <summary>
        /// The header says Account rather than Accountno, so the route cannot find the account
        /// number and answers with an error message instead of column lists.
        /// </summary>
        [Fact]
        public async Task AStatementWithoutItsAccountColumnIsRefused()
        {
            var (userid, token) = await Admin();
            string book = Workbook("Sheet1", new[] { "Account", "Amount" }, new object[] { "X1", 10 });

            var answer = await Post("UploadTransactions", token, new { Userid = userid, InputType = "BANKING", Base64string = book });

            Assert.Equal("Accountno Column Missing", (string)answer["ErrorMessage"]);
        }

        /// <summary>
        /// Seven pairs of our column name and Excel header. They match the seven headers of the
        /// mapped statements below, and the same seven rows are later counted in
        /// EXCELMAPPEDCOLUMNS.
        /// </summary>
        private static object[] StatementMapping() => new[]
        {
            new { OurColumn = "AccountCode", excelcolname = "Account" }, new { OurColumn = "TransDate", excelcolname = "Txn Date" },
            new { OurColumn = "Amount", excelcolname = "Value" }, new { OurColumn = "CRDR", excelcolname = "Dr/Cr" },
            new { OurColumn = "DESCRIPTION", excelcolname = "Narration" }, new { OurColumn = "Transid", excelcolname = "Ref" },
            new { OurColumn = "Msgnum", excelcolname = "Msg" }
        };

        /// <summary>
        /// One debit line has no matching approval and stays pending. A credit line whose amount
        /// matches an approval posts a BRV voucher, takes the next number from hpparam and marks
        /// every linked table done. A second upload of the same book then checks that nothing is
        /// posted twice.
        /// </summary>
        [Fact]
        public async Task AMappedStatementIsImportedAndALineMatchingAnApprovalPostsAReceiptVoucher()
        {
            var (userid, token) = await Admin();
            var (company, aldevex) = Ledgers.NewCompany(userid, 2024);
            Ledgers.List(company, aldevex);
            // The voucher counter table is copied empty into the company's year database and
            // seeded with 41, so the first BRV voucher must be numbered 000042.
            Ledgers.Sql($"CREATE TABLE {aldevex}2024.hpparam LIKE Aldevex.hpparam");
            Ledgers.Sql($"INSERT INTO {aldevex}2024.hpparam (PAR_TYPE, Par_ID, PAR_RM_TOT) VALUES ('FA', 'BRV', 41)");
            string account = Unique("AC"), bank = Unique("Bank ");
            // Links the statement's account to the company, to its year database and to ledger
            // code 110020, which appears as the bank side of the posted voucher.
            Ledgers.Sql("INSERT INTO BankAccounts (AccountNumber, Company, InputType, Bank, AldevexName, AldevexCode) VALUES (@a, @c, 'BANK', @b, @y, '110020')",
                ("@a", account), ("@c", company), ("@b", bank), ("@y", aldevex + "2024"));
            // An approval of exactly 8123.37, the amount of the credit line, is what the second
            // statement line is expected to match.
            string appId = (string)Db.Scalar("INSURANCE", "INSERT INTO approvals (amount, due_date, company, AldevexCode, sub_drpdwn) " +
                "VALUES (8123.37, '2024-04-15', @c, 'V2001', '250010') RETURNING app_id", ("@c", company));
            string book = Workbook("Statement", new[] { "Account", "Txn Date", "Value", "Dr/Cr", "Narration", "Ref", "Msg" },
                new object[] { account, "10/04/2024", 91234.57, "DR", "NEFT/VENDOR PAYMENT", "T1", "M1" },
                new object[] { account, "12/04/2024", 8123.37, "CR", "REFUND FROM VENDOR", "T2", "M2" });

            // The mapped upload answers with the imported rows themselves, one per statement line
            // and in sheet order.
            var (_, rows) = await Site.PostJson("api/Login/UploadTransWithMapping", new { Userid = userid, InputType = "BANKING", Base64string = book, MappedCols = StatementMapping() }, token);

            Assert.Equal(new[] { "T1", "T2" }, rows.Select(r => (string)r["Transid"]));
            // A line with no match has a null AppID, folded to an empty string here so that both
            // rows compare in one array.
            Assert.Equal(new[] { "", appId }, rows.Select(r => (string)r["AppID"] ?? ""));
            // The day-first text date is stored as a date. The unmatched line stays PENDING with
            // no voucher number, and CONCAT_WS-free CONCAT keeps the empty field as two bars.
            Assert.Equal("2024-04-10 00:00:00|PENDING||110020", Db.Scalar("EmailHtml", "SELECT CONCAT(DATE_FORMAT(TransDate, '%Y-%m-%d %H:%i:%s'), '|', Status, '|', Vouchno, '|', vccodecr) " +
                "FROM EmailTransaction WHERE AccountCode = @a AND Transid = 'T1' AND MailboxType = 'EXCELUPLOAD'", ("@a", account)));
            // The matched line is DONE and carries voucher 000042, one past the seeded counter,
            // and its approval id.
            Assert.Equal("DONE|000042|" + appId, Db.Scalar("EmailHtml", "SELECT CONCAT(Status, '|', Vouchno, '|', appid) FROM EmailTransaction WHERE AccountCode = @a AND Transid = 'T2'", ("@a", account)));
            // The reco row keeps the full statement amount and the uploading user. Its voucher
            // type stays empty until a voucher is posted.
            Assert.Equal("PENDING|91234.57||" + userid, Db.Scalar("PTS_B2B", "SELECT CONCAT(status, '|', bank_amt, '|', vctype, '|', Entryby) FROM BankingRecoData WHERE Accno = @a AND Transid = 'T1'", ("@a", account)));
            Assert.Equal("DONE|BRV|000042", Db.Scalar("PTS_B2B", "SELECT CONCAT(status, '|', vctype, '|', Vouchno) FROM BankingRecoData WHERE Accno = @a AND Transid = 'T2'", ("@a", account)));
            // The bank code is debited and the approval's ledger and sub-ledger credited, with the
            // amount negated. The double space after 110020 is the empty sub-ledger: CONCAT_WS
            // skips only NULLs, not empty strings.
            Assert.Equal("D 110020  8123.37 001;C 250010 V2001 -8123.37 002", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS(' ', VC_DR_CR, VC_CODE, VC_SUB_LED, VC_AMOUNT, VC_SRNO) ORDER BY VC_SRNO SEPARATOR ';') " +
                $"FROM {aldevex}2024.Voucher WHERE VC_TYPE = 'BRV' AND VC_VOUCHNO = '000042' AND VC_VOUCHDT = '2024-04-12'"));
            // The counter is left at the number just used, 41 plus one.
            Assert.Equal(42m, Convert.ToDecimal(Db.Scalar("INSURANCE", $"SELECT PAR_RM_TOT FROM {aldevex}2024.hpparam WHERE Par_ID = 'BRV'")));
            // The payment id joins the voucher type to its number, and the two lines are stored
            // with the debit amount first.
            Assert.Equal("8123.37,-8123.37", Db.Scalar("CommonDB_For_UI", "SELECT GROUP_CONCAT(amt ORDER BY Recnumber) FROM B2BVoucher WHERE payid = 'BRV000042' AND transid = 'T2' AND appid = @p", ("@p", appId)));
            Assert.Equal("DONE|C", Db.Scalar("CommonDB_For_UI", "SELECT CONCAT(status, '|', bank_dr_cr) FROM B2BVoucherReconcile WHERE acc_no = @a", ("@a", account)));
            // All seven mapping pairs are saved under the bank's name for later uploads.
            Assert.Equal(7L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM EXCELMAPPEDCOLUMNS WHERE Bankname = @b AND MappingType = 'BANKING'", ("@b", bank))));

            // The same statement uploaded again posts no second voucher for the line already done.
            await Site.PostJson("api/Login/UploadTransWithMapping", new { Userid = userid, InputType = "BANKING", Base64string = book, MappedCols = StatementMapping() }, token);
            // Still two voucher lines, one voucher, and the counter unchanged: the line already
            // done is not posted again.
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("INSURANCE", $"SELECT COUNT(*) FROM {aldevex}2024.Voucher WHERE VC_TYPE = 'BRV'")));
            Assert.Equal(42m, Convert.ToDecimal(Db.Scalar("INSURANCE", $"SELECT PAR_RM_TOT FROM {aldevex}2024.hpparam WHERE Par_ID = 'BRV'")));
        }

        /// <summary>
        /// Debit lines whose narration names an approval, a salary IR entry or an agent payment
        /// request post BPV vouchers numbered on from the seeded 6 and set each source record to
        /// its paid state.
        /// </summary>
        [Fact]
        public async Task ADebitLineNamingItsApprovalPostsAPaymentVoucherAndApprovesIt()
        {
            var (userid, token) = await Admin();
            var (company, aldevex) = Ledgers.NewCompany(userid, 2024);
            Ledgers.List(company, aldevex);
            Ledgers.Sql($"CREATE TABLE {aldevex}2024.hpparam LIKE Aldevex.hpparam");
            Ledgers.Sql($"INSERT INTO {aldevex}2024.hpparam (PAR_TYPE, Par_ID, PAR_RM_TOT) VALUES ('FA', 'BPV', 6)");
            string account = Unique("AC");
            Ledgers.Sql("INSERT INTO BankAccounts (AccountNumber, Company, InputType, Bank, AldevexName, AldevexCode) VALUES (@a, @c, 'BANK', @b, @y, '110020')",
                ("@a", account), ("@c", company), ("@b", Unique("Bank ")), ("@y", aldevex + "2024"));
            // Two approvals of the same amount and date: the one the narration names is paid, even though it sorts last.
            Ledgers.Sql("INSERT INTO approvals (amount, due_date, company, AldevexCode, sub_drpdwn) VALUES (2750, '2024-05-02', @c, 'V2002', '250010'), " +
                "(2750, '2024-05-02', @c, 'V2002', '250010')", ("@c", company));
            // Picks the approval with the greatest app_id among the two equal ones; the narration
            // names this one, so the match goes by id and not by amount and date alone.
            string named = (string)Db.Scalar("INSURANCE", "SELECT MAX(app_id) FROM approvals WHERE company = @c", ("@c", company));
            // A staff member's salary (IR entry, party = the user id, as the salary run makes it) and an agent's payment request, each named by a line of its amount.
            string commission = Unique("SALIR2024"), request = Unique("PAY2024"), agent = Unique("AG"), staff = Db.NewStaff("Pw-salary-2", "STAFF");
            // The IR entry's final amount is 1800 after 200 TDS, and the statement line carries
            // 1800, not the 2000 total.
            Ledgers.Sql("INSERT INTO IRDetails (ComID, party, com_type, basic, Total, st_date, end_date, party_tds, final_com_amt, TDS_PER, SectionCode) " +
                "VALUES (@i, @p, 'SALARY', 2000, 2000, '2024-04-01', '2024-04-30', 200, 1800, '10', '92B')", ("@i", commission), ("@p", staff));
            // Lives in a different database from the approvals; the request id in the narration is
            // what links the 950 line to it.
            Db.Scalar("PTS_B2B", "INSERT INTO Agent_Payment_Request (pay_id, PartyCode, Amount, STATUS) VALUES (@i, @p, 950, 'PENDING')", ("@i", request), ("@p", agent));
            string book = Workbook("Statement", new[] { "Account", "Txn Date", "Value", "Dr/Cr", "Narration", "Ref", "Msg" },
                new object[] { account, "03/05/2024", 2750, "DR", "NEFT/" + named + "/VENDOR", "T1", "M1" },
                new object[] { account, "03/05/2024", 1800, "DR", "NEFT/" + commission + "/COMMISSION", "T2", "M2" },
                new object[] { account, "03/05/2024", 950, "DR", "IMPS/" + request + "/REFUND", "T3", "M3" });

            var (_, rows) = await Site.PostJson("api/Login/UploadTransWithMapping", new { Userid = userid, InputType = "BANKING", Base64string = book, MappedCols = StatementMapping() }, token);

            // Each row reports the id it was matched by, whichever of the three kinds of record it
            // came from.
            Assert.Equal(new[] { named, commission, request }, rows.Select(r => (string)r["AppID"]));
            // Here the party is debited and the bank code 110020 credited, the reverse of the
            // receipt voucher above. Numbers 7, 8 and 9 follow the seeded 6 in line order. Salary
            // and agent payments both go to ledger 162010 with the staff or agent id as
            // sub-ledger.
            Assert.Equal("000007 D 250010 V2002 2750.00;000007 C 110020  -2750.00;000008 D 162010 " + staff + " 1800.00;000008 C 110020  -1800.00;" +
                "000009 D 162010 " + agent + " 950.00;000009 C 110020  -950.00", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS(' ', VC_VOUCHNO, VC_DR_CR, VC_CODE, VC_SUB_LED, VC_AMOUNT) " +
                $"ORDER BY VC_VOUCHNO, VC_SRNO SEPARATOR ';') FROM {aldevex}2024.Voucher WHERE VC_TYPE = 'BPV'"));
            // Sorting by app_id = @a DESC puts the named approval first. It is approved with
            // voucher data, while the other approval of the same amount stays pending and unpaid.
            Assert.Equal("Approved|2750.00|000007|BPV,Pending|0.00||", Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS('|', status, amount_paid, IFNULL(yatravouchno, ''), " +
                "IFNULL(yatravouchertype, '')) ORDER BY app_id = @a DESC) FROM approvals WHERE company = @c", ("@a", named), ("@c", company)));
            // The salary entry is marked PAID with the voucher of the 1800 line.
            Assert.Equal("PAID|000008", Db.Scalar("INSURANCE", "SELECT CONCAT(Status, '|', Vouchno) FROM IRDetails WHERE ComID = @i", ("@i", commission)));
            Assert.Equal("APPROVED|000009|BPV", Db.Scalar("PTS_B2B", "SELECT CONCAT(STATUS, '|', Voucherno, '|', vouchertype) FROM Agent_Payment_Request WHERE pay_id = @i", ("@i", request)));
            Assert.Equal("T1 000007 V2002,T2 000008 " + staff + ",T3 000009 " + agent, Db.Scalar("PTS_B2B",
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', Transid, Vouchno, yatraname) ORDER BY Transid) FROM BankingRecoData WHERE Accno = @a", ("@a", account)));
        }

        /// <summary>
        /// The upload target for this input type is read from UploadExcelTables, not fixed in the
        /// route, so a new table can be pointed to by one row.
        /// </summary>
        [Fact]
        public async Task AMarketingWorkbooksRowsLandInTheConfiguredTable()
        {
            var (userid, token) = await Admin();
            string table = Unique("mkt");
            Db.Scalar("CommonDB_For_UI", $"CREATE TABLE {table} (RecordID VARCHAR(20) PRIMARY KEY, LeadName VARCHAR(100), Mobile VARCHAR(20))");
            // REPLACE keeps reruns from failing on the input-type row and points it at the freshly
            // made table, with RecordID as its key column.
            Db.Scalar("CommonDB_For_UI", "REPLACE INTO UploadExcelTables VALUES ('DIGITALMARKETING', 'CommonDB_For_UI', @t, 'RecordID')", ("@t", table));
            string book = Workbook("Leads", new[] { "Name", "Phone", "Campaign" }, new object[] { "Asha Rao", "9800000001", "Diwali" }, new object[] { "Ravi Jain", "9800000002", "Diwali" });
            var mapping = new[] { new { OurColumn = "LeadName", excelcolname = "Name" }, new { OurColumn = "Mobile", excelcolname = "Phone" } };

            // Only the two mapped columns are stored; the Campaign column is in the sheet but
            // neither mapped nor present in the table.
            var (status, _) = await Site.PostJson("api/Login/UploadTransWithMapping", new { Userid = userid, InputType = "DIGITALMARKETING", Base64string = book, MappedCols = mapping }, token);

            Assert.Equal(System.Net.HttpStatusCode.Created, status);
            // Sorting by lead name makes the check independent of the order the rows were
            // inserted.
            Assert.Equal("Asha Rao|9800000001,Ravi Jain|9800000002", Db.Scalar("CommonDB_For_UI", $"SELECT GROUP_CONCAT(CONCAT(LeadName, '|', Mobile) ORDER BY LeadName) FROM {table}"));
        }

        /// <summary>
        /// None of the mapped Excel headers exist in this sheet. The route fails with a 500, and
        /// the count shows no transaction row was written for the account.
        /// </summary>
        [Fact]
        public async Task AStatementWhoseColumnsDoNotMatchTheMappingImportsNothing()
        {
            var (userid, token) = await Admin();
            string account = Unique("AC");
            string book = Workbook("Statement", new[] { "Acct No", "Date", "Amt" }, new object[] { account, "10/04/2024", 55 });

            var (status, _) = await Site.PostJson("api/Login/UploadTransWithMapping", new { Userid = userid, InputType = "BANKING", Base64string = book, MappedCols = StatementMapping() }, token);

            Assert.Equal(System.Net.HttpStatusCode.InternalServerError, status);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("EmailHtml", "SELECT COUNT(*) FROM EmailTransaction WHERE AccountCode = @a", ("@a", account))));
        }

        /// <summary>
        /// Seeds one staff member's pay, attendance, a holiday and a TDS deduction for a month,
        /// then runs the salary report and checks the sheet row, the IR entries, the approvals and
        /// the workbook saved to the file server.
        /// </summary>
        [Fact]
        public async Task TheSalaryRunSavesTheSheetRaisesIrEntriesAndApprovalsWithTheirWorkbooks()
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string staff = Db.NewStaff("Pw-salary-1", "STAFF"), company = "Acme " + id + " LTD", name = "Ravi " + id;
            Db.Scalar("INSURANCE", "UPDATE staff SET nameonbank = @n, basic = 30000, hra = 5000, conv = 1000, Salarytype = 'FIXED', company = @c, " +
                "accountno = '5550001', bankname = 'HDFC', branchname = 'Fort', ifsccode = 'HDFC0000001', EmpPFShare = 12, StaffPfShare = 12, ESIShare = 0.75 WHERE userid = @u",
                ("@n", name), ("@c", company), ("@u", staff));
            // Office starts at 10:00, so the first four days, logged at 10:30, count as late and
            // the rest, at 09:55, do not.
            Db.Scalar("INSURANCE", "INSERT INTO OfficeTimings (Company, LoginTime) VALUES (@c, '10:00:00')", ("@c", company));
            for (int day = 1; day <= 20; day++)
                Db.Scalar("INSURANCE", "INSERT INTO StaffAttendance (userid, LoginDate, LoginTime) VALUES (@u, @d, @t)",
                    ("@u", staff), ("@d", new DateTime(2025, 11, day)), ("@t", day <= 4 ? "10:30:00" : "09:55:00"));
            // IGNORE lets the insert pass when another run has already put the same holiday into
            // the shared table.
            Db.Scalar("INSURANCE", "INSERT IGNORE INTO holidays (holidaydate) VALUES ('2025-11-14')");
            // The 1000 deducted here is the TDS value expected on the sheet and taken out of the
            // payable amount.
            Db.Scalar("INSURANCE", "INSERT INTO stafftdsdeductions (userid, tdsamount, tdsdate) VALUES (@u, 1000, '2025-11-30')", ("@u", staff));

            var (_, text) = await Site.Call(HttpMethod.Get, "salaryreport?frmtext=2025-11-01&totxt=2025-11-30");

            // The expected figures follow from a gross of 23000. ESI at 0.75 percent is 172.5,
            // shown as 173. PF at 12 plus 12 percent is 5520. 23000 less 1000, 173 and 5520 leaves
            // 16307.
            Assert.Equal("\"OK\"", text);
            // 20 days present, 3 more for 18 or more, 1 holiday, less 1 for 4 late days: 23 of 30 days of 30000.
            Assert.Equal("23.0|4|23000.00|1000.00|173.00|5520.00|16307.00", Db.Scalar("INSURANCE",
                "SELECT CONCAT_WS('|', WDays, LateEntryDays, Gross, TDS, ESI, PF, Payable) FROM SalarySheet WHERE Userid = @u AND Period = '2025-11-01' AND IsActive = 1", ("@u", staff)));
            Assert.Equal("ESI 16134.00;PF 10787.00;SALARY 15307.00", Db.Scalar("INSURANCE",
                "SELECT GROUP_CONCAT(CONCAT(com_type, ' ', Total) ORDER BY com_type SEPARATOR ';') FROM IRDetails WHERE party = @u", ("@u", staff)));
            var approvals = Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS('|', a.payment_type, a.amount, a.company, a.due_date) ORDER BY a.amount SEPARATOR ';') " +
                "FROM approvals a WHERE a.account_of = @c", ("@c", company));
            // Sorted by amount, the two tax approvals come first, carrying the staff name; the
            // salary approval of the gross amount carries SALARY LTD.
            Assert.Equal($"Govt. Tax|173.00|{name}|2025-11-10;Govt. Tax|5520.00|{name}|2025-11-10;Salary Expense|23000.00|SALARY LTD|2025-11-10", approvals);
            // The salary approval's attachment row gives the path under which the sheet was
            // stored.
            string path = (string)Db.Scalar("INSURANCE", "SELECT f.DataPath FROM approval_pdf f JOIN approvals a ON a.app_id = f.app_id WHERE a.account_of = @c AND a.payment_type = 'Salary Expense'", ("@c", company));
            // The sheet went to the file server (the /files stand-in) under the approval's path.
            byte[] uploaded = await new HttpClient().GetByteArrayAsync("http://127.0.0.1:18090/files/api/proposal/GetFile?FilePath=" + Uri.EscapeDataString(path));
            // The downloaded bytes are opened as a workbook to prove that the generated sheet
            // itself was uploaded.
            using (var workbook = new XLWorkbook(new MemoryStream(uploaded)))
            {
                var ws = workbook.Worksheet("SalaryData");
                Assert.Equal("EmployeeName", ws.Cell(1, 2).GetString());
                Assert.Equal(name, ws.Cell(2, 2).GetString());
                // Column 19 of the first data row holds the payable amount, read back as text
                // without decimals.
                Assert.Equal("16307", ws.Cell(2, 19).GetString());
            }
        }

        // The structure workbook, which CreateStructure reads from the FenravelPath folder.
        private static void StructureWorkbook(string database, string table, object[][] dropdownValues, params string[][] columns)
        {
            // These 27 headers are the columns the structure route reads. Each column row is lined
            // up against them from column_name onward.
            var header = new[] { "Servername", "database_name", "table_name", "column_name", "data_type", "length_precision", "allow_nulls", "is_identity",
                "default_value", "IsComputed", "Formula", "IsCompressed", "IsEncrypted", "is_pk", "indexname", "FieldName", "FieldType", "ModuleID",
                "GroupName", "NestedTab", "ValueType", "ReadServername", "ReadDbname", "ReadTabname", "ReadColname", "IsAPICall", "APIURL" };
            // Every row starts with the server, database and table, then the given values, then
            // empty strings up to 27 cells. An 11-value column row gets 3 plus 11 plus 13 cells.
            // So a value's place in the array decides which header it falls under: index 10 is
            // is_pk, 11 indexname and 12 FieldName.
            var rows = columns.Select(c => new object[] { "CLOUD", database, table }.Concat(c).Concat(Enumerable.Repeat("", header.Length - 3 - c.Length)).ToArray()).ToArray();
            using (var workbook = new XLWorkbook())
            {
                AddSheet(workbook, "Structure", header, rows);
                AddSheet(workbook, "Dropdownvalue", new[] { "Moduleid", "table_name", "column_name", "ReadColnameType", "FieldValue1", "FieldValue2", "FieldValue3" }, dropdownValues);
                // The route reads a fixed file, so each call overwrites the previous workbook.
                // xUnit runs the tests of one class one after another, so two tests never write it
                // at once.
                File.WriteAllBytes(Path.Combine(Site.Root, ".run", "Fenravel", "structure.xlsx"), Bytes(workbook));
            }
        }

        /// <summary>
        /// Lists each column as name, type, nullability, key and default, in table order. A dash
        /// marks a column with no default at all, and the table name is matched in lower case.
        /// </summary>
        internal static string Columns(string database, string table) => (string)Db.Scalar("INSURANCE", "SELECT GROUP_CONCAT(CONCAT_WS(' ', COLUMN_NAME, COLUMN_TYPE, IS_NULLABLE, COLUMN_KEY, IFNULL(COLUMN_DEFAULT, '-')) " +
            "ORDER BY ORDINAL_POSITION SEPARATOR ', ') FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @d AND TABLE_NAME = @t", ("@d", database), ("@t", table.ToLowerInvariant()));

        /// <summary>
        /// Builds one table in a new database from three column rows and checks the resulting
        /// types, nullability, primary key, default and index.
        /// </summary>
        [Fact]
        public async Task TheStructureWorkbookCreatesItsDatabaseTableColumnsKeyAndIndex()
        {
            var (userid, token) = await Admin();
            string database = Unique("mod");
            // The database name is unique, so the route has to create the database as well as the
            // table.
            StructureWorkbook(database, "Leads", new object[0][],
                new[] { "LeadID", "INT", "", "NO", "", "", "", "", "", "", "PK" },
                new[] { "CustName", "NVARCHAR", "100", "", "", "", "", "", "", "", "", "IX_Leads_Cust" },
                new[] { "Amount", "DECIMAL", "18,2", "NO", "", "0" });

            var answer = await Post("CreateStructure", token, new { Userid = userid });

            Assert.True((bool)answer["Issuccess"]);
            // INT becomes int(11) and NVARCHAR becomes varchar. NO in allow_nulls gives NOT NULL,
            // while an empty value leaves the column nullable. The DECIMAL default of 0 is stored
            // as 0.00.
            Assert.Equal("LeadID int(11) NO PRI -, CustName varchar(100) YES MUL NULL, Amount decimal(18,2) NO  0.00", Columns(database, "Leads"));
            // The index named in the indexname cell is created on CustName, which is why that
            // column shows MUL as its key.
            Assert.Equal("IX_Leads_Cust", Db.Scalar("INSURANCE", "SELECT INDEX_NAME FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = @d AND COLUMN_NAME = 'CustName'", ("@d", database)));
        }

        /// <summary>
        /// Runs the structure workbook against a table that already holds a row. Only the missing
        /// column is added, the existing column's type is left alone, and fields and dropdown
        /// values are registered for the listed columns.
        /// </summary>
        [Fact]
        public async Task AStructureWorkbookNamingATableThatExistsAddsOnlyItsMissingColumnsAndRegistersItsFields()
        {
            var (userid, token) = await Admin();
            // A random module id in a range of its own keeps the field and dropdown rows of this
            // run apart from others.
            string table = Unique("Leads"), module = new Random().Next(700000, 799999).ToString();
            // Notes exists only in the table, not in the workbook, and must survive the run with
            // its data.
            Db.Scalar("CommonDB_For_UI", $"CREATE TABLE {table} (LeadID INT NOT NULL, Notes VARCHAR(20) NULL)");
            Db.Scalar("CommonDB_For_UI", $"INSERT INTO {table} (LeadID, Notes) VALUES (7, 'kept')");
            // The dropdown sheet gives two Source values and one Notes value. Only the Source
            // values should be stored, because Notes has no field row.
            StructureWorkbook("CommonDB_For_UI", table, new[] { new object[] { module, table, "Source", "LEADSOURCE", "WEB", "Website", "1" },
                    new object[] { module, table, "Source", "LEADSOURCE", "REF", "Referral", "2" }, new object[] { module, table, "Notes", "NOTES", "X", "", "" } },
                new[] { "LeadID", "BIGINT", "", "NO", "", "", "", "", "", "", "PK", "", "Lead ID", "TEXTBOX", module, "Lead", "Main", "NUMBER" },
                new[] { "Source", "NVARCHAR", "30", "", "", "", "", "", "", "", "", "", "Source", "DROPDOWN", module, "Lead", "Main", "TEXT" });

            var answer = await Post("CreateStructure", token, new { Userid = userid });

            Assert.True((bool)answer["Issuccess"]);
            // LeadID stays int(11) although the workbook says BIGINT, so existing columns are not
            // altered. Source is appended after Notes.
            Assert.Equal("LeadID int(11) NO PRI -, Notes varchar(20) YES  NULL, Source varchar(30) YES  NULL", Columns("CommonDB_For_UI", table));
            Assert.Equal("7 kept", Db.Scalar("CommonDB_For_UI", $"SELECT CONCAT_WS(' ', LeadID, Notes) FROM {table}"));
            // IsMainCol is 1 for LeadID, the column marked PK, and 0 for Source. The field name,
            // type and value type come from the FieldName, FieldType and ValueType cells.
            Assert.Equal($"LeadID Lead ID TEXTBOX 1 NUMBER;Source Source DROPDOWN 0 TEXT", Db.Scalar("CommonDB_For_UI",
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', Colname, FieldName, FieldType, IsMainCol, ValueType) ORDER BY FieldID SEPARATOR ';') FROM TabViewFields WHERE ModuleID = @m AND Tabname = @t",
                ("@m", module), ("@t", table)));
            // The dropdown values of registered fields only (Notes has no field).
            Assert.Equal("WEB Website 1;REF Referral 2", Db.Scalar("CommonDB_For_UI",
                "SELECT GROUP_CONCAT(CONCAT_WS(' ', FieldValue, FieldValue1, FieldValue2) ORDER BY Recnumber SEPARATOR ';') FROM DropdownMaster WHERE ReadColnameType = 'LEADSOURCE' AND FieldValue2 IN ('1', '2')"));
            // No dropdown value was stored for Notes, since it has no registered field.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM DropdownMaster WHERE ReadColnameType = 'NOTES'")));
        }

        /// <summary>
        /// Registers two document types for a fresh category, reads them back, then uploads one
        /// file through each upload route. Both files are listed with their types, names, uploader
        /// and stored path.
        /// </summary>
        [Fact]
        public async Task DocumentsUploadedToARecordAreStoredAndListedAndTheirTypesRead()
        {
            var (userid, token) = await Admin();
            string record = Unique("REC");
            string category = Unique("KYC");
            // Both types are tied to the unique category, so the type list holds exactly these two
            // in insert order.
            Db.Scalar("INSURANCE", "INSERT INTO DocumentTypes (InputType, DocumentType) VALUES (@t, 'PAN CARD'), (@t, 'AADHAAR')", ("@t", category));
            // The bytes begin with the PDF signature, which is what lets the upload accept a file
            // of this name.
            string pdf = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 statement"));

            var types = await Site.Call(HttpMethod.Get, "api/Login/GetFileType?InputType=" + category);
            Assert.Equal(new[] { "PAN CARD", "AADHAAR" }, JObject.Parse(types.Text)["DocumentType"].Select(r => (string)r["DocumentType"]));

            // UploadFile1 takes the type as InputType and answers with a bare string, while
            // UploadFile takes it as FileType and answers with the record's file list.
            var (_, simple) = await Site.PostJson("api/Login/UploadFile1", new { Userid = userid, Base64string = pdf, FileName = "pan.pdf", RecordID = record, ModuleID = 12, InputType = "PAN CARD"  }, token);
            Assert.Equal("Success", (string)simple);
            var listed = await Post("UploadFile", token, new { Userid = userid, Base64string = pdf, FileName = "id.pdf", RecordID = record, ModuleID = 12, FileType = "AADHAAR" });

            // An empty ErrorMsg marks success. The list already includes the file sent through the
            // other route, in upload order.
            Assert.Equal("", (string)listed["ErrorMsg"]);
            var files = listed["files"].ToArray();
            Assert.Equal(new[] { "PAN CARD", "AADHAAR" }, files.Select(f => (string)f["Type"]));
            Assert.Equal(new[] { "pan.pdf", "id.pdf" }, files.Select(f => (string)f["Filename"]));
            Assert.All(files, f => Assert.Equal(userid, (string)f["UploadedBy"]));
            // The link carries the stored path after FilePath=. The path sits under the module
            // folder and ends with type, record and file name joined by underscores.
            string path = ((string)files[1]["FileLink"]).Split(new[] { "FilePath=" }, StringSplitOptions.None)[1];
            Assert.StartsWith("/JAIPURSERVER/INSURANCE/12/", path);
            Assert.EndsWith("/AADHAAR_" + record + "_id.pdf", path);
            Assert.Equal(path, Db.Scalar("CommonDB_For_UI", "SELECT DataPath FROM UploadFiles WHERE RecordID = @r AND Filename = 'id.pdf'", ("@r", record)));
        }

        /// <summary>
        /// Sends bytes that are not of an accepted format through both upload routes with a token,
        /// then once without one. Neither route stores the file, and the untokened call is turned
        /// away before any check.
        /// </summary>
        [Fact]
        public async Task AFileOfATypeARecordDoesNotTakeIsRefusedAndNotRegistered()
        {
            var (userid, token) = await Admin();
            string record = Unique("REC");
            // These few bytes carry no accepted file signature, whatever the .exe name says.
            string unknown = Convert.ToBase64String(new byte[] { 0x4D, 0x5A, 0x90, 0x00, 0x03 });

            var listed = await Post("UploadFile", token, new { Userid = userid, Base64string = unknown, FileName = "tool.exe", RecordID = record, ModuleID = 12, FileType = "PAN" });
            var (_, simple) = await Site.PostJson("api/Login/UploadFile1", new { Userid = userid, Base64string = unknown, FileName = "tool.exe", RecordID = record, ModuleID = 12, InputType = "PAN"  }, token);

            Assert.Equal("Invalid File Format", (string)listed["ErrorMsg"]);
            Assert.Empty(listed["files"]);
            Assert.Equal("Invalid File Format", (string)simple);
            // The same call without a token is refused with 401.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, (await Site.PostJson("api/Login/UploadFile1", new { Userid = userid, Base64string = unknown, FileName = "tool.exe", RecordID = record, ModuleID = 12, InputType = "PAN" })).Status);
            // Neither route left a row for the record, so the format check runs before anything is
            // registered.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM UploadFiles WHERE RecordID = @r", ("@r", record))));
        }
    }
}
