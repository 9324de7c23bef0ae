/*
 * Exposes authenticated POST endpoints that pass request fields to UserAuthentication and return
 * its DataSet or string result, usually after naming the tables for serialization. Each action
 * first compares the posted Userid, ignoring case, with the name on the caller's claims identity,
 * and calls the data layer only on a match. The actions cover enquiry lookup, checking and
 * requesting booking limits, a six-digit OTP that GenerateOTP stores through SaveOTP and VerifyOTP
 * checks through VerifyOTP_LoadData, listing databases, tables and columns, and reading the header
 * row of an uploaded Excel workbook.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MySql.Data.MySqlClient;
using AdminPanelAPI.Models;
using System.IO;
using AdminPanelAPI.Models.Admin;
using AdminPanelAPI.Models.Dynamic;
using ClosedXML.Excel;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns the DataSet from ua.GetEnquiryList for the given input type and enquiry number;
        /// a user mismatch here answers 403, while the other actions in this file answer a mismatch
        /// with 201 and a message.
        /// </summary>
        [HttpPost]
        [Route("api/Login/GetEnquiryList")]
        public HttpResponseMessage GetEnquiryList(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            DataSet dt = new DataSet();

            // Both sides are uppercased, so a posted "admin" matches an identity named "ADMIN"; a
            // null Userid throws at ToUpper before any comparison.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                dt = ua.GetEnquiryList(myclass.Userid, myclass.InputType, myclass.Enquiryno);
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Forbidden, "Invalid User");
            }
        }
        /// <summary>
        /// Checks an amount against the booking limit for a product, either for the caller or for
        /// the user being emulated.
        /// </summary>
        [HttpPost]
        [Route("api/Login/Validate_ReqLimit")]
        public HttpResponseMessage Validate_ReqLimit(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet dt = new DataSet();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                decimal amt;
                amt = 0;
                // TryParse sets amt to 0 when Value does not parse, so an input of "abc" is
                // checked as an amount of zero.
                decimal.TryParse(myclass.Value, out amt);
                string userid = "";
                // A null or empty EmulateID checks the caller's own limit; any other value checks
                // the emulated user's limit.
                if (myclass.EmulateID == null || myclass.EmulateID=="")
                    userid = myclass.Userid;
                else
                    userid = myclass.EmulateID;
                dt = ua.CheckBookingLimit(userid, myclass.Product, amt);
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
            {
                // A mismatch still returns 201, with a plain string instead of a DataSet, so
                // clients have to tell the two apart by the shape of the body.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }

        /// <summary>
        /// Creates a new code and stores it through SaveOTP against EmulateUserId and Product,
        /// recording the caller's Userid; the code is not sent in the response. VerifyOTP reads
        /// EmulateID, not EmulateUserId.
        /// </summary>
        [HttpPost]
        [Route("api/Login/GenerateOTP")]
        public HttpResponseMessage GenerateOTP(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                ua.SaveOTP(myclass.EmulateUserId, CreateRandomOtpCode(),myclass.Product,myclass.Userid);
                return Request.CreateResponse(HttpStatusCode.Created, "OTP Generated Successfully..");
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }

        /// <summary>
        /// Returns a uniformly distributed six-digit string from 000000 to 999999 drawn from a
        /// cryptographic generator.
        /// </summary>
        private static string CreateRandomOtpCode()
        {
            const uint range = 1000000;
            // limit is the largest multiple of 1,000,000 that fits in a uint: uint.MaxValue is
            // 4,294,967,295, and the remainder 967,295 is subtracted to give 4,294,000,000.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                // Draws at or above limit are rejected and drawn again, so every remainder from 0
                // to 999,999 comes from exactly 4,294 accepted values and no code is favoured.
                do
                {
                    rng.GetBytes(buffer);
                    // The four bytes are read in machine byte order; with random bytes, that order
                    // does not change the distribution.
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
            }
            // D6 pads with leading zeros, so a value of 42 becomes "000042" and the code always
            // has six digits.
            return (value % range).ToString("D6");
        }

        /// <summary>
        /// Passes the emulated id, product, entered OTP and caller to VerifyOTP_LoadData and
        /// returns the resulting tables under fixed names.
        /// </summary>
        [HttpPost]
        [Route("api/Login/VerifyOTP")]
        public HttpResponseMessage VerifyOTP(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                DataSet dt = new DataSet();
                dt = ua.VerifyOTP_LoadData(myclass.EmulateID, myclass.Product, myclass.OTP,myclass.Userid);
                // The count checks let a DataSet with zero or one table pass through without an
                // index error; only tables that are present get renamed.
                if (dt.Tables.Count > 0)
                {
                    dt.Tables[0].TableName = "Permissions";
                    if (dt.Tables.Count > 1)
                        dt.Tables[1].TableName = "Booking Limits";
                }
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }
        /// <summary>
        /// Forwards the emulated id, booking amount, product and difference amount to
        /// ua.RequestBookingLimit and returns its string result unchanged.
        /// </summary>
        [HttpPost]
        [Route("api/Login/RequestBookingLimit")]
        public HttpResponseMessage RequestBookingLimit(BookValidateReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                string str = ua.RequestBookingLimit(myclass.EmulateID,myclass.BookingAmount,myclass.Product,myclass.DiffAmount);
                return Request.CreateResponse(HttpStatusCode.Created, str);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }
        /// <summary>
        /// Lists the databases for the requested type in a table named "Databases".
        /// </summary>
        [HttpPost]
        [Route("api/Login/LoadDatabases")]
        public HttpResponseMessage LoadDatabases(MyClass myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                DataSet dt = new DataSet();
                dt = ua.LoadDatabase(myclass.type);
                // This assumes LoadDatabase returns at least one table; an empty DataSet makes
                // Tables[0] throw.
                dt.Tables[0].TableName = "Databases";
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }

        /// <summary>
        /// Lists the tables of one database for the requested type in a table named "Tables"; it
        /// needs at least one returned table, like LoadDatabases.
        /// </summary>
        [HttpPost]
        [Route("api/Login/LoadDatabaseTables")]
        public HttpResponseMessage LoadDatabaseTables(MyClass myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                DataSet dt = new DataSet();
                dt = ua.LoadDatabaseTables(myclass.type, myclass.databaseName);
                dt.Tables[0].TableName = "Tables";
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }

        /// <summary>
        /// Builds a filter from the requested table names and returns the matching column list in a
        /// table named "ColumnsList".
        /// </summary>
        [HttpPost]
        [Route("api/Login/LoadDatabaseTableColumns")]
        public HttpResponseMessage LoadDatabaseTableColumns(TableColumnRequest myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string tables = "";
                // Each name is escaped with MySqlHelper.EscapeString, and a null name becomes an
                // empty string; tables "a" and "b" give "Table_name='a' or Table_name='b' or ".
                foreach(TableList tl in myclass.tablelist)
                {
                    string tableName = tl.Tablename == null ? "" : MySqlHelper.EscapeString(tl.Tablename);
                    tables += "Table_name='" + tableName + "' or ";
                }
                // Cutting the last three characters removes "or " and leaves a trailing space; an
                // empty tablelist leaves tables as "", so Substring with a length of -3 throws.
                tables = tables.Substring(0, tables.Length - 3);
                UserAuthentication ua = new UserAuthentication();
                DataSet dt = new DataSet();
                dt = ua.LoadDatabaseTableColumns(myclass.type, myclass.databaseName,tables);
                dt.Tables[0].TableName = "ColumnsList";
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }



        #region Banking Template Xl
        /// <summary>
        /// Decodes a base64 workbook, saves it under HostingPath plus AdminPanelAPI\FILES\, and
        /// reads its first sheet through the ACE OLE DB provider. It returns the columns the server
        /// expects (OurColumns) next to the header names found in the file (ExcelColumns).
        /// </summary>
        [HttpPost]
        [Route("api/Login/UploadTransactions")]
        public HttpResponseMessage UploadTransactions(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet dt = new DataSet();
                DataTable dataTable = new DataTable();
                byte[] bytes = Convert.FromBase64String(myclass.Base64string);
                string filepath = DateTime.Now.ToString();
                // The file name is the current time in the server culture with ':', '-', '/' and
                // spaces removed, so uploads in the same second get the same path and
                // WriteAllBytes replaces the earlier file.
                filepath = filepath.Replace(":", "").Replace("-", "").Replace("/", "").Replace(" ", "") + ".xlsx";
                File.WriteAllBytes(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\" + filepath, bytes);

                // Formatting HDR as "Yes" makes the first sheet row supply the column names;
                // IMEX=1 makes the provider read mixed-type columns as text.
                string excelConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0 Xml;HDR={1};IMEX=1'";
                string filename = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\" + filepath;

                excelConnectionString = string.Format(excelConnectionString, filename, "Yes");
                OleDbConnection excelConnection = new OleDbConnection(excelConnectionString);
                OleDbCommand cmd = new OleDbCommand();
                OleDbDataAdapter oda = new OleDbDataAdapter();
                cmd.Connection = excelConnection;
                excelConnection.Open();
                DataTable dtExcelSchema;
                // The schema table lists the workbook's sheets, and only the first one the
                // provider lists is read.
                dtExcelSchema = excelConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                string SheetName = dtExcelSchema.Rows[0]["TABLE_NAME"].ToString();
                excelConnection.Close();
                excelConnection.Open();
                // The sheet name is bracketed because names such as "Sheet1$" are not plain
                // identifiers in the provider's SQL.
                cmd.CommandText = "SELECT * From [" + SheetName + "]";
                oda.SelectCommand = cmd;
                oda.Fill(dataTable);
                excelConnection.Close();



                UserAuthentication ua = new UserAuthentication();

                DataTable dtExcel = new DataTable();
                dtExcel.Columns.Add("excelcolname", typeof(string));
                string AccountNo = "";
                // Each header of the read sheet becomes one row of dtExcel, in column order.
                for(int i=0;i< dataTable.Columns.Count; i++)
                {
                    DataRow dr = dtExcel.NewRow();
                    dr["excelcolname"] = dataTable.Columns[i].ColumnName.ToString();
                    dtExcel.Rows.Add(dr);
                }
                // For BANKING, the Accountno value from the first data row selects the expected
                // columns; a sheet with headers but no data rows makes Rows[0] throw. Other input
                // types pass an empty AccountNo.
                if (myclass.InputType.ToUpper() == "BANKING")
                {
                    if (dataTable.Columns.Contains("Accountno"))
                        AccountNo = dataTable.Rows[0]["Accountno"].ToString();
                    else
                    {
                        ErrorResp er = new ErrorResp();
                        er.ErrorMessage = "Accountno Column Missing";
                        // The missing-column error is returned as an ErrorResp with status 201,
                        // not as a failure status.
                        return Request.CreateResponse(HttpStatusCode.Created, er);
                    }
                }
                DataTable hdt = new DataTable();
                hdt.Reset();
                hdt = ua.GetExcelColumn(myclass.InputType.ToUpper(), AccountNo);
                DataTable newHistoryDt = new DataTable();
                newHistoryDt.Reset();
                // A DataTable can belong to only one DataSet, so adding a copy works whether or
                // not hdt already belongs to one.
                newHistoryDt = hdt.Copy(); 
                dt.Tables.Add(newHistoryDt);
                dt.Tables.Add(dtExcel);
                // These names depend on the order in which the tables were added: the server's
                // expected columns first, then the workbook headers.
                dt.Tables[0].TableName = "OurColumns";
                dt.Tables[1].TableName = "ExcelColumns";
                return Request.CreateResponse(HttpStatusCode.Created, dt);
            }
            else
            {
                ErrorResp er = new ErrorResp();
                er.ErrorMessage = "Invalid User";
                return Request.CreateResponse(HttpStatusCode.Created, er);
            }

        }
        #endregion
    }
}
