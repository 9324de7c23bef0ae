/*
 * Returns the definition of a dynamic report to a caller whose submitted user id matches the
 * signed-in identity, with optional encryption of both request and response. When the
 * Isallapiencrypt setting is YES, the whole request arrives as one encrypted string carried in
 * Userid. Decryptapidata restores it into the real request, and Encryptapidata wraps the outgoing
 * JSON the same way. The report data comes back as a DataSet: table 0 has one row per report
 * column with the report-level fields on each row, table 1 lists database and table pairs, and
 * table 2 lists upload file types. These are reshaped into a DynamicReportRequest, which is
 * returned with status Created in both modes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.Caching;
using System.Web;
using System.Web.Http;
using AdminPanelAPI.Models;
using ClosedXML.Excel;
using iTextSharp.text;
using iTextSharp.text.pdf;
using MailKit.Net.Smtp;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Configuration;
using System.Security.Claims;
using RestSharp;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {    
        // Returns the report definition for ReportID
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDynamicReportDetail")]
        public HttpResponseMessage GetDynamicReportDetail(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            string isallapiencryptcheck = ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (isallapiencryptcheck == "YES")
            {
                // In encrypted mode the decrypted JSON is deserialized and replaces myclass, so
                // the ReportID and Userid used below come from the decrypted payload rather than
                // the outer object.
                string Reqdecrypted = Decryptapidata(myclass.Userid);
                myclass = JsonConvert.DeserializeObject<CommonCls>(Reqdecrypted);
            }
            // Created up front so every path, including a user mismatch, returns the same object
            // shape with at least ErrorMessage set.
            DynamicReportRequest reportDetails = new DynamicReportRequest();
            // The caller may only read definitions under its own login. The comparison ignores
            // case, so alice and ALICE match, and any mismatch skips the database call and returns
            // the session-expired message.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet retData = new DataSet();
                var userAuthentication = new UserAuthentication();
                reportDetails.ErrorMessage = "";
                
                retData = userAuthentication.GetDynamicReportDetails(myclass.ReportID, myclass.Userid);
                // An empty first table means there is no definition for this report id and user,
                // which is reported as No Records.
                if (retData.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = new DataTable();
                    dt = retData.Tables[0];

                    bool isExceldatavalidati = false;
                    bool isFormvalidatios = false;
                    // These two flags use TryParse, so a missing or non-boolean value leaves them
                    // false. The Boolean.Parse calls below throw on anything other than true or
                    // false text.
                    bool.TryParse(dt.Rows[0]["Isreadonly"].ToString(), out isFormvalidatios);
                    bool.TryParse(dt.Rows[0]["IsExcelUpload"].ToString(), out isExceldatavalidati);

                    // Report-level values are taken from the first row only, so the copies of
                    // these columns on later rows are ignored.
                    reportDetails.headings = dt.Rows[0]["HeadingName"].ToString();
                    reportDetails.IsActive = Boolean.Parse(dt.Rows[0]["IsActive"].ToString());
                    reportDetails.isMultipleChart = Boolean.Parse(dt.Rows[0]["IsMultipleChart"].ToString());
                    reportDetails.MainMenuID = int.Parse(dt.Rows[0]["MenuID"].ToString());
                    reportDetails.MainMenuName = dt.Rows[0]["MenuName"].ToString();
                    reportDetails.MenuID = int.Parse(dt.Rows[0]["SubMenuID"].ToString());
                    reportDetails.MenuName = dt.Rows[0]["SubMenuName"].ToString();
                    reportDetails.reportid = int.Parse(dt.Rows[0]["Reportid"].ToString());
                    reportDetails.reportName = dt.Rows[0]["ReportName"].ToString();
                    reportDetails.Userid = myclass.Userid;
                    reportDetails.IsExcelUpload = isExceldatavalidati;
                    reportDetails.ReportTitlePosition = dt.Rows[0]["ReportTitlePosition"].ToString();
                    
                    // File types are loaded only for reports that accept Excel upload, reading the
                    // third table of the DataSet, and each row contributes one UploadTypes string.
                    if (isExceldatavalidati)
                    {
                        reportDetails.fileTypes = new List<FileTypes>();
                        for (int j = 0; j < retData.Tables[2].Rows.Count; j++)
                        {
                            var fields = new FileTypes();
                            fields.Filetype = retData.Tables[2].Rows[j]["UploadTypes"].ToString();
                            reportDetails.fileTypes.Add(fields);
                        }
                    }
                    reportDetails.columnsArray = new List<ColumnsArray>();
                    // Each row of the first table becomes one column entry, in the order the rows
                    // were returned; seqNo is copied onto the entry, not used to sort.
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        var fields = new ColumnsArray();
                        fields.chartColumnTypes = dt.Rows[j]["ChartColumnType"].ToString();
                        fields.columnName = dt.Rows[j]["Colname"].ToString();
                        fields.dbName = dt.Rows[j]["dbname"].ToString();
                        fields.ServerName = dt.Rows[j]["ServerName"].ToString();
                        fields.Inputtype = dt.Rows[j]["InputType"].ToString();
                        fields.ischartColumn = Boolean.Parse(dt.Rows[j]["IsChartColumn"].ToString());
                        fields.IsChecked = Boolean.Parse(dt.Rows[j]["IsChecked"].ToString());
                        fields.joiningCol = dt.Rows[j]["JoiningCol"].ToString();
                        fields.joiningDb = dt.Rows[j]["JoiningDbname"].ToString();
                        fields.joiningTable = dt.Rows[j]["JoiningTable"].ToString();
                        fields.MarkasFilter = Boolean.Parse(dt.Rows[j]["MarkasFilter"].ToString());
                        fields.seqNo = int.Parse(dt.Rows[j]["seqNo"].ToString());
                        fields.tableName = dt.Rows[j]["Tabname"].ToString();
                        fields.ChartOperationType = dt.Rows[j]["ChartOperationType"].ToString();
                        fields.AggFuncApplied = dt.Rows[j]["AggFuncApplied"].ToString();
                        fields.ChartjoinCols = dt.Rows[j]["ChartjoinCols"].ToString();
                        fields.IsMandtory = Boolean.Parse(dt.Rows[j]["IsMandtory"].ToString());
                        fields.IsHyperlink = Boolean.Parse(dt.Rows[j]["IsHyperlink"].ToString());
                        fields.RecordLinkPath = dt.Rows[j]["RecordLinkPath"].ToString();
                        fields.ReadServerName = dt.Rows[j]["ReadServername"].ToString();
                        fields.ReadDBName = dt.Rows[j]["ReadDbname"].ToString();
                        fields.ReadtableName = dt.Rows[j]["ReadTabName"].ToString();
                        fields.ReadcolumnName = dt.Rows[j]["ReadColname"].ToString();
                        bool isMainColumns = false;
                        // IsMaincol also uses TryParse, so a blank or null value becomes false
                        // instead of raising an exception.
                        bool.TryParse(dt.Rows[j]["IsMaincol"].ToString(), out isMainColumns);
                        fields.IsMaincol = isMainColumns;

                        reportDetails.columnsArray.Add(fields);
                    }

                    var dbs = new DataTable();
                    dbs = retData.Tables[1];

                    reportDetails.dbnameLists = new List<dbnameList>();
                    // ToTable with distinct set to true keeps one row per Dbname value, so several
                    // table rows for the same database yield a single database entry.
                    DataView viewdbs = new DataView(dbs);
                    DataTable selectedDbs = viewdbs.ToTable(true, new string[] { "Dbname" });

                    for (int j = 0; j < selectedDbs.Rows.Count; j++)
                    {
                        var db = new dbnameList();
                        db.Dbname = selectedDbs.Rows[j]["dbname"].ToString();
                        db.tablenameLists = new List<TablenameList>();
                        // Every table row whose database name matches, ignoring case, is attached.
                        // For example, rows (A,t1), (B,t2), (A,t3) give A the tables t1 and t3 and
                        // give B the table t2. The nested scan costs distinct databases times
                        // table rows.
                        for (int i = 0; i < dbs.Rows.Count; i++)
                        {
                            if (db.Dbname.ToUpper() == dbs.Rows[i]["dbname"].ToString().ToUpper())
                            {
                                var tab = new TablenameList();
                                tab.Tablename = dbs.Rows[i]["tabname"].ToString();
                                db.tablenameLists.Add(tab);
                            }
                        }
                        reportDetails.dbnameLists.Add(db);
                    }
                    reportDetails.ErrorMessage = "";
                }
                else
                {
                    reportDetails.ErrorMessage = "No Records";
                }
            }
            else
            {
                reportDetails.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            // Here the setting is upper-cased before the comparison. The encrypted body is the
            // serialized JSON of the whole result, error message included, sent as a Base64 string
            // instead of an object.
            if (isallapiencryptcheck.ToUpper() == "YES")
            {
                string Responseencryt = Encryptapidata(JsonConvert.SerializeObject(reportDetails).ToString());
                return Request.CreateResponse(HttpStatusCode.Created, Responseencryt);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, reportDetails);
            }
            
        }

        /// <summary>
        /// Reverses Encryptapidata: it Base64-decodes the text, decrypts it with the PrivateKey app
        /// setting, then decompresses the bytes into a string. Any exception along the way, such as
        /// invalid Base64 or a missing setting, is caught, and the method returns an empty string.
        /// </summary>
        protected string Decryptapidata(string enctext)
        {
            string finaltext = "";
            try
            {
                string keytouse = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                string enctxt = enctext;

                byte[] encbyte = Convert.FromBase64String(enctxt);
                byte[] decdata = DecryptData(encbyte, keytouse);
                finaltext = Decompress(decdata);
            }
            catch (Exception)
            {
            }
            return finaltext;
        }

        /// <summary>
        /// Compresses the text first, encrypts the compressed bytes with the PrivateKey setting,
        /// then Base64-encodes them so the result travels as JSON text. This order has to mirror
        /// Decryptapidata step for step. On any exception the result is an empty string rather than
        /// an error.
        /// </summary>
        protected string Encryptapidata(string enctext)
        {
            string finaltext = "";
            try
            {
                string keytouse = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] compbytearr = CompressData(enctext);
                byte[] encdata = EncryptData(compbytearr, keytouse);
                finaltext = Convert.ToBase64String(encdata);
            }
            catch (Exception)
            {
            }
            return finaltext;
        }
    }
}
