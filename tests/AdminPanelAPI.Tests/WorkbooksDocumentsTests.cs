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
        private static async Task<(string Userid, string Token)> Admin()
        {
            string userid = Db.NewStaff("Pw-books-1");
            return (userid, await Site.Token(userid, "Pw-books-1"));
        }

        private static async Task<JToken> Post(string route, string token, object body) => (await Site.PostJson("api/Login/" + route, body, token)).Body;

        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        // A one-sheet workbook: a header row, then the rows, as base64.
        private static string Workbook(string sheet, string[] header, params object[][] rows)
        {
            using (var workbook = new XLWorkbook())
            {
                var ws = workbook.Worksheets.Add(sheet);
                for (int c = 0; c < header.Length; c++) ws.Cell(1, c + 1).Value = header[c];
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++) ws.Cell(r + 2, c + 1).Value = rows[r][c];
                using (var stream = new MemoryStream())
                {
                    workbook.SaveAs(stream);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        [Fact]
        public async Task ABankStatementGivesItsColumnsNextToTheBanksExpectedColumns()
        {
            var (userid, token) = await Admin();
            string account = Unique("AC");
            foreach (string col in new[] { "TransDate", "Amount", "CRDR" })
                Db.Scalar("CommonDB_For_UI", "INSERT INTO ExcelUploadColumns (UploadType, Accountno, ourcolname) VALUES ('BANKING', @a, @c)", ("@a", account), ("@c", col));
            string book = Workbook("Statement", new[] { "Accountno", "Txn Date", "Value", "Dr/Cr" },
                new object[] { account, "10/04/2024", 1500.5, "DR" }, new object[] { account, "11/04/2024", 200, "CR" });

            var answer = await Post("UploadTransactions", token, new { Userid = userid, InputType = "banking", Base64string = book });

            Assert.Equal(new[] { "TransDate", "Amount", "CRDR" }, answer["OurColumns"].Select(r => (string)r["ourcolname"]));
            Assert.Equal(new[] { "Accountno", "Txn Date", "Value", "Dr/Cr" }, answer["ExcelColumns"].Select(r => (string)r["excelcolname"]));
        }

        [Fact]
        public async Task AStatementWithoutItsAccountColumnIsRefused()
        {
            var (userid, token) = await Admin();
            string book = Workbook("Sheet1", new[] { "Account", "Amount" }, new object[] { "X1", 10 });

            var answer = await Post("UploadTransactions", token, new { Userid = userid, InputType = "BANKING", Base64string = book });

            Assert.Equal("Accountno Column Missing", (string)answer["ErrorMessage"]);
        }

        [Fact]
        public async Task DocumentsUploadedToARecordAreStoredAndListedAndTheirTypesRead()
        {
            var (userid, token) = await Admin();
            string record = Unique("REC");
            string category = Unique("KYC");
            Db.Scalar("INSURANCE", "INSERT INTO DocumentTypes (InputType, DocumentType) VALUES (@t, 'PAN CARD'), (@t, 'AADHAAR')", ("@t", category));
            string pdf = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 statement"));

            var types = await Site.Call(HttpMethod.Get, "api/Login/GetFileType?InputType=" + category);
            Assert.Equal(new[] { "PAN CARD", "AADHAAR" }, JObject.Parse(types.Text)["DocumentType"].Select(r => (string)r["DocumentType"]));

            var (_, simple) = await Site.PostJson("api/Login/UploadFile1", new { Userid = userid, Base64string = pdf, FileName = "pan.pdf", RecordID = record, ModuleID = 12, InputType = "PAN CARD" });
            Assert.Equal("Success", (string)simple);
            var listed = await Post("UploadFile", token, new { Userid = userid, Base64string = pdf, FileName = "id.pdf", RecordID = record, ModuleID = 12, FileType = "AADHAAR" });

            Assert.Equal("", (string)listed["ErrorMsg"]);
            var files = listed["files"].ToArray();
            Assert.Equal(new[] { "PAN CARD", "AADHAAR" }, files.Select(f => (string)f["Type"]));
            Assert.Equal(new[] { "pan.pdf", "id.pdf" }, files.Select(f => (string)f["Filename"]));
            Assert.All(files, f => Assert.Equal(userid, (string)f["UploadedBy"]));
            string path = ((string)files[1]["FileLink"]).Split(new[] { "FilePath=" }, StringSplitOptions.None)[1];
            Assert.StartsWith("/JAIPURSERVER/INSURANCE/12/", path);
            Assert.EndsWith("/AADHAAR_" + record + "_id.pdf", path);
            Assert.Equal(path, Db.Scalar("CommonDB_For_UI", "SELECT DataPath FROM UploadFiles WHERE RecordID = @r AND Filename = 'id.pdf'", ("@r", record)));
        }

        [Fact]
        public async Task AFileOfATypeARecordDoesNotTakeIsRefusedAndNotRegistered()
        {
            var (userid, token) = await Admin();
            string record = Unique("REC");
            string unknown = Convert.ToBase64String(new byte[] { 0x4D, 0x5A, 0x90, 0x00, 0x03 });

            var listed = await Post("UploadFile", token, new { Userid = userid, Base64string = unknown, FileName = "tool.exe", RecordID = record, ModuleID = 12, FileType = "PAN" });
            var (_, simple) = await Site.PostJson("api/Login/UploadFile1", new { Userid = userid, Base64string = unknown, FileName = "tool.exe", RecordID = record, ModuleID = 12, InputType = "PAN" });

            Assert.Equal("Invalid File Format", (string)listed["ErrorMsg"]);
            Assert.Empty(listed["files"]);
            Assert.Equal("Invalid File Format", (string)simple);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("CommonDB_For_UI", "SELECT COUNT(*) FROM UploadFiles WHERE RecordID = @r", ("@r", record))));
        }
    }
}
