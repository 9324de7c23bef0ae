/*
 * Serves three authorized POST endpoints that return a user's mail listing as one Base64 string,
 * built by serializing the response to JSON, passing it through CompressData and then EncryptData
 * with the PrivateKey app setting, and Base64-encoding the bytes. Each endpoint first checks that
 * the request's Userid matches the signed-in identity name. It then resolves the mailbox from
 * EmailID or Userid, loads that mailbox's credential row, and starts HitAPI in the background.
 * Next it reads mail rows from the database and maps each row into an EmailListFormat.
 * FilterEmailsENC returns one flat list, and FilterEmailsENCv2_Working returns a Primary tab plus
 * one tab per configured tag. FilterEmailsENCv2 builds a single SQL batch that pages every folder
 * at once and unpacks gzip-compressed HTML bodies with DecompressSqlNVarChar.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Mail;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using MimeKit;
using System.Configuration;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Returns one page of the mailbox as a single flat list. On a user mismatch the payload
        /// holds only ErrorMessage, but it is still compressed, encrypted and sent with status 201
        /// like a normal result.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/FilterEmailsENC")]
        public HttpResponseMessage FilterEmailsENC(FilterReq filterReq)
        {
            DisplayEmailList displayEmailList = new DisplayEmailList();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            // Both names are upper-cased, so the match ignores case; for example "jdoe" matches an
            // identity named "JDoe". No data is read unless they match.
            if (filterReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                // A null or empty EmailID falls back to the caller's own Userid, so by default the
                // caller reads their own mailbox.
                if (filterReq.EmailID == null)
                    EmailID = filterReq.Userid;
                else if (filterReq.EmailID == "")
                    EmailID = filterReq.Userid;
                else
                    EmailID = filterReq.EmailID;
                var dtcred = new DataTable();
                UserAuthentication userauthentication = new UserAuthentication();
                // The code reads only the first credential row, and it expects at least one. That
                // row supplies the inbox table name for the query and every value handed to
                // HitAPI.
                dtcred = userauthentication.GetUseridEmailCredentials(EmailID);
                string tablename = dtcred.Rows[0]["inboxtable"].ToString();
                displayEmailList.emailLists = new List<EmailListFormat>();
                UserAuthentication get = new UserAuthentication();
                DataTable dt = new DataTable();
                DataSet getdt = new DataSet();
                // HitAPI is started with Task.Run and is not awaited. The listing below is read
                // from the table in whatever state it is in at that moment, and HitAPI's outcome
                // and exceptions are not observed here.
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(),
                    dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));
                // Transfer requests read a separate list keyed by mailbox, page and priority.
                // Every other request queries the inbox table with the filter and the fixed folder
                // "Inbox".
                if (filterReq.IsTransfer)
                    getdt = get.GetEmailListTransfer(EmailID, filterReq.PageNumber, filterReq.Priority);
                else
                    getdt = get.GetFilterEmailListNEW(tablename, filterReq, filterReq.PageNumber, "Inbox", "");
                // The returned DataSet is expected to hold two tables. The first has the rows for
                // the page and the second has a single row of totals, CNT and RecordsCount.
                dt = getdt.Tables[0];
                DataTable dt2 = new DataTable();
                dt2.Reset();
                dt2 = getdt.Tables[1];
                string MailCount = "0";
                string RecordCount = "0";
                int Pages = 0;
                // The page count is a ceiling division of the total by the page size. For example,
                // CNT 101 and RecordsCount 50 give 101/50 = 2, a remainder of 1, and so 3 pages. A
                // zero or missing total leaves Pages at 0.
                if (dt2.Rows.Count > 0)
                {
                    MailCount = dt2.Rows[0]["CNT"].ToString();
                    RecordCount = dt2.Rows[0]["RecordsCount"].ToString();
                    if (int.Parse(MailCount) > 0)
                    {
                        Pages = int.Parse(MailCount) / int.Parse(RecordCount);
                        int intPages = int.Parse(MailCount) % int.Parse(RecordCount);
                        if (intPages > 0)
                            Pages++;
                    }
                }
                UserAuthentication ua = new UserAuthentication();
                string Message = "";
                string FolderName = "";
                Message = "FilterEmails API Called ";
                // The call is logged through SaveIPLogs only on the matched-user path, before the
                // list is built.
                ua.SaveIPLogs(filterReq.Userid, "FilterEmails", "", Message, "", "");
                // An empty folder name is reported back as "ALL". MailFolderName must be non-null
                // for the Length check.
                if (filterReq.MailFolderName.Length == 0)
                    FolderName = "ALL";
                else
                    FolderName = filterReq.MailFolderName;
                displayEmailList.FolderName = FolderName;
                displayEmailList.UserID = filterReq.Userid.ToUpper();
                displayEmailList.PageNumber = filterReq.PageNumber;
                displayEmailList.MailCount = int.Parse(MailCount);
                displayEmailList.TotalPages = Pages;
                displayEmailList.RecordsCount = int.Parse(RecordCount);
                // These three constant labels are copied into every response unchanged.
                displayEmailList.VendorMappingForAPI = "MAPPING";
                displayEmailList.VendorNameValueForAPI = "VENDORNAME";
                displayEmailList.VendorTagValueForAPI = "VENDORTAG";
                // Rows become list entries in the order the query returned them.
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    EmailListFormat eml = new EmailListFormat();
                    string text = "";
                    string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string emailAddress = "";
                    MatchCollection matches = Regex.Matches(dt.Rows[i]["FROMMAIL"].ToString(), pattern);
                    foreach (Match m in matches)
                    {
                        string sinData = m.Value.ToString();
                        text = text + sinData + ",";
                    }
                    bool bl = false;
                    // bool.TryParse accepts only "true" or "false" in any case. Any other value,
                    // such as "1" or an empty cell, leaves the flag false.
                    bool.TryParse(dt.Rows[i]["mailread"].ToString(), out bl);
                    eml.FolderName = dt.Rows[i]["FolderName"].ToString();
                    eml.FROMMAIL = text;
                    eml.Msgcnt = dt.Rows[i]["MsgCnt"].ToString();
                    eml.MSGNUM = dt.Rows[i]["MSGNUM"].ToString();
                    // DateTime.Parse uses the current culture and throws on an empty or
                    // unparseable cell. The date is re-emitted in the fixed format yyyy-MM-dd
                    // HH:mm:ss.
                    eml.RecieveDate = DateTime.Parse(dt.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    eml.SUBJECT = dt.Rows[i]["SUBJECT"].ToString();
                    eml.GroupNum = dt.Rows[i]["GroupNum"].ToString();
                    eml.IsMailRead = bl;
                    eml.Endtime = DateTime.Parse(dt.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    eml.Priority = dt.Rows[i]["Priority"].ToString();
                    eml.Status = dt.Rows[i]["Status"].ToString();
                    eml.UpdateBy = dt.Rows[i]["UpdateBy"].ToString();
                    eml.UpdateDate = dt.Rows[i]["UpdateTime"].ToString();
                    eml.Textbody = dt.Rows[i]["textbody"].ToString();
                    eml.Bodyhtml = dt.Rows[i]["HTMLBODY"].ToString();

                    eml.Bcc = dt.Rows[i]["BCC"].ToString();
                    eml.CC = dt.Rows[i]["CC"].ToString();
                    eml.Tomail = dt.Rows[i]["Tomail"].ToString();
                    eml.VendorName = dt.Rows[i]["vendorname"].ToString();
                    eml.VendorTag = dt.Rows[i]["VendorTag"].ToString();
                    eml.MappingType = dt.Rows[i]["MappingType"].ToString();
                    eml.TaskID = dt.Rows[i]["TaskID"].ToString();
                    // TransferTime keeps only the date part, formatted as yyyy-MM-dd.
                    eml.TransferTime = Convert.ToDateTime(dt.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");

                    bool bstar = false;
                    bool battach = false;
                    bool.TryParse(dt.Rows[i]["IsStarred"].ToString(), out bstar);
                    bool.TryParse(dt.Rows[i]["IsAttachment"].ToString(), out battach);
                    eml.IsAttachment = battach;
                    eml.IsStarred = bstar;

                    displayEmailList.emailLists.Add(eml);

                }
                displayEmailList.ErrorMessage = "";
            }
            else
            {
                displayEmailList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Serialize, compress, encrypt, then Base64: a client must undo these in reverse
            // order. That means Base64-decode, decrypt with the same key, decompress, and parse
            // the JSON.
            string strmessage = JsonConvert.SerializeObject(displayEmailList).ToString();
            string key = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
            byte[] compressedData = CompressData(strmessage);
            byte[] encdata = EncryptData(compressedData, key);
            string base64encdata = Convert.ToBase64String(encdata);
            // The encrypted text is the entire body, returned with 201 Created whether or not the
            // user check passed.
            var response = this.Request.CreateResponse(HttpStatusCode.Created, base64encdata);
            return response;
        }

        /// <summary>
        /// Returns a tabbed response. The Primary tab comes from the same query as FilterEmailsENC
        /// but uses the requested folder, and each tag mapped to the mailbox adds one more tab
        /// filled by GetMailTabWiseData.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/FilterEmailsENCv2_Working")]
        public HttpResponseMessage FilterEmailsENCv2_Working(FilterReq filterReq)
        {
            EmailListTabwiseResponse emailGridData = new EmailListTabwiseResponse();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            if (filterReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";

                if (filterReq.EmailID == null)
                    EmailID = filterReq.Userid;
                else if (filterReq.EmailID == "")
                    EmailID = filterReq.Userid;
                else
                    EmailID = filterReq.EmailID;

                var dtcred = new DataTable();
                UserAuthentication userauthentication = new UserAuthentication();
                dtcred = userauthentication.GetUseridEmailCredentials(EmailID);
                string tablename = dtcred.Rows[0]["inboxtable"].ToString();
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(),
                    dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));

                UserAuthentication get = new UserAuthentication();
                DataSet getTabTags = new DataSet();
                // The tag mapping is read once, and its first table's TagName column drives the
                // extra tabs added after Primary.
                getTabTags = userauthentication.GetEmailViewTagsMapping(EmailID);
                string FolderName = "";
                emailGridData.emaildata = new List<MailData>();
                MailData primaryTab = new MailData();
                primaryTab.TabName = "Primary";
                primaryTab.displayEmails = new DisplayEmailList();
                DisplayEmailList displayEmailList = new DisplayEmailList();
                DataTable dt = new DataTable();
                DataSet getdt = new DataSet();
                if (filterReq.IsTransfer)
                    getdt = get.GetEmailListTransfer(EmailID, filterReq.PageNumber, filterReq.Priority);
                else
                    getdt = get.GetFilterEmailListNEW(tablename, filterReq, filterReq.PageNumber, filterReq.MailFolderName, "");
                dt = getdt.Tables[0];
                DataTable dt2 = new DataTable();
                dt2.Reset();
                dt2 = getdt.Tables[1];
                string MailCount = "0";
                string RecordCount = "0";
                int Pages = 0;
                if (dt2.Rows.Count > 0)
                {
                    MailCount = dt2.Rows[0]["CNT"].ToString();
                    RecordCount = dt2.Rows[0]["RecordsCount"].ToString();
                    if (int.Parse(MailCount) > 0)
                    {
                        // The same ceiling division applies here: 120 mails at 50 per page give 2
                        // full pages plus a remainder of 20, so 3 pages.
                        Pages = int.Parse(MailCount) / int.Parse(RecordCount);
                        int intPages = int.Parse(MailCount) % int.Parse(RecordCount);
                        if (intPages > 0)
                            Pages++;
                    }
                }
                if (filterReq.MailFolderName.Length == 0)
                    FolderName = "ALL";
                else
                    FolderName = filterReq.MailFolderName;
                displayEmailList.FolderName = FolderName;
                displayEmailList.UserID = filterReq.Userid.ToUpper();
                displayEmailList.PageNumber = filterReq.PageNumber;
                displayEmailList.MailCount = int.Parse(MailCount);
                displayEmailList.TotalPages = Pages;
                displayEmailList.RecordsCount = int.Parse(RecordCount);
                displayEmailList.VendorMappingForAPI = "MAPPING";
                displayEmailList.VendorNameValueForAPI = "VENDORNAME";
                displayEmailList.VendorTagValueForAPI = "VENDORTAG";
                displayEmailList.emailLists = new List<EmailListFormat>();
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    EmailListFormat eml = new EmailListFormat();
                    string text = "";
                    string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string emailAddress = "";
                    MatchCollection matches = Regex.Matches(dt.Rows[i]["FROMMAIL"].ToString(), pattern);
                    foreach (Match m in matches)
                    {
                        string sinData = m.Value.ToString();
                        text = text + sinData + ",";
                    }
                    bool bl = false;
                    bool.TryParse(dt.Rows[i]["mailread"].ToString(), out bl);
                    eml.FolderName = dt.Rows[i]["FolderName"].ToString();
                    eml.FROMMAIL = text;
                    eml.Msgcnt = dt.Rows[i]["MsgCnt"].ToString();
                    eml.MSGNUM = dt.Rows[i]["MSGNUM"].ToString();
                    eml.RecieveDate = DateTime.Parse(dt.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    eml.SUBJECT = dt.Rows[i]["SUBJECT"].ToString();
                    eml.GroupNum = dt.Rows[i]["GroupNum"].ToString();
                    eml.IsMailRead = bl;
                    eml.Endtime = DateTime.Parse(dt.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    eml.Priority = dt.Rows[i]["Priority"].ToString();
                    eml.Status = dt.Rows[i]["Status"].ToString();
                    eml.UpdateBy = dt.Rows[i]["UpdateBy"].ToString();
                    eml.UpdateDate = dt.Rows[i]["UpdateTime"].ToString();
                    eml.Textbody = dt.Rows[i]["textbody"].ToString();
                    // A body containing the marker text MAILHTMLBODY is treated as a stored file
                    // path and turned into a file-fetch link with that path appended. Otherwise
                    // the stored HTML is returned as-is.
                    if (dt.Rows[i]["HTMLBODY"].ToString().ToUpper().Contains("MAILHTMLBODY"))
                        eml.Bodyhtml = "https://mailread.example/api/proposal/GetFile?FilePath=" + dt.Rows[i]["HTMLBODY"].ToString();
                    else
                        eml.Bodyhtml = dt.Rows[i]["HTMLBODY"].ToString();
                    eml.Bcc = dt.Rows[i]["BCC"].ToString();
                    eml.CC = dt.Rows[i]["CC"].ToString();
                    eml.Tomail = dt.Rows[i]["Tomail"].ToString();
                    eml.VendorName = dt.Rows[i]["vendorname"].ToString();
                    eml.VendorTag = dt.Rows[i]["VendorTag"].ToString();
                    eml.MappingType = dt.Rows[i]["MappingType"].ToString();
                    eml.TaskID = dt.Rows[i]["TaskID"].ToString();
                    eml.TransferTime = Convert.ToDateTime(dt.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");

                    bool bstar = false;
                    bool battach = false;
                    bool.TryParse(dt.Rows[i]["IsStarred"].ToString(), out bstar);
                    bool.TryParse(dt.Rows[i]["IsAttachment"].ToString(), out battach);
                    eml.IsAttachment = battach;
                    eml.IsStarred = bstar;
                    displayEmailList.emailLists.Add(eml);
                }
                displayEmailList.ErrorMessage = "";
                // Primary is always added first, so clients find it at index 0 of emaildata.
                primaryTab.displayEmails = displayEmailList;
                emailGridData.emaildata.Add(primaryTab);
                // Each tag triggers its own GetMailTabWiseData call with the same filter and page.
                // The number of queries therefore grows with the number of tags, and tabs keep the
                // tag table's row order.
                for (int a = 0; a < getTabTags.Tables[0].Rows.Count; a++)
                {
                    MailData eml1 = new MailData();
                    eml1.displayEmails = new DisplayEmailList();
                    DisplayEmailList eml2 = new DisplayEmailList();
                    eml2 = GetMailTabWiseData(filterReq, EmailID, tablename, getTabTags.Tables[0].Rows[a]["TagName"].ToString());
                    eml1.displayEmails = eml2;
                    eml1.TabName = getTabTags.Tables[0].Rows[a]["TagName"].ToString();
                    emailGridData.emaildata.Add(eml1);
                }

                // Logging here happens after all tabs are built, so a failure while building a tab
                // means no log entry is written.
                UserAuthentication ua = new UserAuthentication();
                string Message = "";
                Message = "FilterEmails API Called ";
                ua.SaveIPLogs(filterReq.Userid, "FilterEmails", "", Message, "", "");
            }
            else
            {
                // Only ErrorMessage is set, and the response still goes through the same
                // encryption and 201 status.
                emailGridData.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            string strmessage = JsonConvert.SerializeObject(emailGridData).ToString();
            string key = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
            byte[] compressedData = CompressData(strmessage);
            byte[] encdata = EncryptData(compressedData, key);
            string base64encdata = Convert.ToBase64String(encdata);
            var response = this.Request.CreateResponse(HttpStatusCode.Created, base64encdata);
            return response;
        }

        /// <summary>
        /// Reverses gzip compression and decodes the bytes as UTF-16LE (Encoding.Unicode), the
        /// layout SQL Server's COMPRESS yields for an nvarchar value. Null or empty input returns
        /// an empty string without touching a stream. Bytes that are not valid gzip make GZipStream
        /// throw.
        /// </summary>
        public static string DecompressSqlNVarChar(byte[] compressedData)
        {
            if (compressedData == null || compressedData.Length == 0)
                return string.Empty;

            using (var inputStream = new MemoryStream(compressedData))
            using (var gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
            using (var outputStream = new MemoryStream())
            {
                // The whole decompressed body is buffered in memory before decoding, so decoding
                // sees complete UTF-16 code units.
                gzipStream.CopyTo(outputStream);
                byte[] decompressedBytes = outputStream.ToArray();
                return Encoding.Unicode.GetString(decompressedBytes);
            }
        }


        /// <summary>
        /// Returns one page for every folder in a single round trip. A batch lists Inbox plus each
        /// tag folder, counts matching mail per folder, and applies a per-folder OFFSET/FETCH. A
        /// user mismatch here returns a plain, unencrypted 400.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/FilterEmailsENCv2")]
        public HttpResponseMessage FilterEmailsENCv2(FilterReq filterReq)
        {
            EmailListTabwiseResponse emailGridData = new EmailListTabwiseResponse();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            if (filterReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";

                if (filterReq.EmailID == null)
                    EmailID = filterReq.Userid;
                else if (filterReq.EmailID == "")
                    EmailID = filterReq.Userid;
                else
                    EmailID = filterReq.EmailID;

                var dtcred = new DataTable();
                UserAuthentication userauthentication = new UserAuthentication();
                dtcred = userauthentication.GetUseridEmailCredentials(EmailID);
                string tablename = dtcred.Rows[0]["inboxtable"].ToString();
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(),
                    dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));

                UserAuthentication get = new UserAuthentication();
                DataSet getTabTags = new DataSet();
                getTabTags = userauthentication.GetEmailViewTagsMapping(EmailID);
                // A synthetic "Inbox" row is inserted at position 0, so Inbox is always the first
                // tab and is always in the folder IN list. DataTable column names ignore case, so
                // "tagname" reaches the TagName column.
                DataRow dr = getTabTags.Tables[0].NewRow();
                dr["tagname"] = "Inbox";
                getTabTags.Tables[0].Rows.InsertAt(dr, 0);

                string Condi = "";
                string Condi2 = "";
                string strSearch = "";
                // A non-empty SearchWords adds a full-text CONTAINS over TEXTBODY and SUBJECT,
                // with single quotes doubled for the SQL literal (O'Neil becomes O''Neil).
                // SearchWords, StartDate and EndDate must all be non-null for these Length checks.
                if (filterReq.SearchWords.Length > 0)
                {
                    strSearch = " and contains((TEXTBODY,SUBJECT),'" + filterReq.SearchWords.Replace("'", "''") + "') ";

                }

                // The date range applies only when both ends are given. Because strSearch is
                // reused in the count CTE and in the per-folder page, totals and page rows are
                // filtered the same way.
                if (filterReq.EndDate.Length > 0 && filterReq.StartDate.Length > 0)
                {
                    if (strSearch.Length > 0)
                        strSearch += " and MAILDATE between '" + filterReq.StartDate.Replace("'", "''") + "' and '" + filterReq.EndDate.Replace("'", "''") + "' ";
                    else
                        strSearch = " and MAILDATE between '" + filterReq.StartDate.Replace("'", "''") + "' and '" + filterReq.EndDate.Replace("'", "''") + "' ";
                }
                // FolderList always starts with the literal 'inbox', and tag rows named INBOX in
                // any case are skipped when adding UNION ALL entries. This avoids listing Inbox
                // twice, but every tag, Inbox included, still goes into Condi for the IN list.
                string SQLAsync = ";WITH FolderList AS (SELECT 'inbox' AS FolderPath";
                for (int fol = 0; fol < getTabTags.Tables[0].Rows.Count; fol++)
                {
                    string tagname = getTabTags.Tables[0].Rows[fol]["tagname"].ToString();
                    string sqlTagname = tagname.Replace("'", "''");
                    if (tagname.ToUpper() != "INBOX")
                        SQLAsync += " UNION ALL SELECT '" + sqlTagname + "'";
                    Condi += "'" + sqlTagname + "',";
                    Condi2 += "FOLDERPATH='" + sqlTagname + "' or ";
                }
                // This drops the trailing comma. With tags Inbox and Vendor, "'Inbox','Vendor',"
                // becomes "'Inbox','Vendor'", and the inserted Inbox row guarantees the list is
                // never empty.
                if (Condi.Length > 2)
                    Condi = Condi.Substring(0, Condi.Length - 1);
                if (Condi2.Length > 1)
                    Condi2 = Condi2.Substring(0, Condi2.Length - 3);

                // FolderCounts totals the active, filtered mail per folder in the mailbox's own
                // inbox table, whose name comes from the credential row.
                SQLAsync += "),FolderCounts AS ( SELECT ibox.FolderPath,COUNT(1) AS TotalEmailCount FROM dbo." + tablename + " ibox WHERE ibox.IsActive = 1 " +
                    strSearch + " AND ibox.FolderPath IN (";


                SQLAsync += Condi + ") GROUP BY ibox.FolderPath)";

                // The LEFT JOIN keeps every listed folder even when it has no matching mail, and
                // ISNULL turns its missing total into 0. OUTER APPLY then yields one row per
                // folder with NULL mail columns when the folder's page is empty.
                SQLAsync += "SELECT X.MSGNUM,X.SUBJECT, X.FROMMAIL,X.TOMAIL,X.CC,X.BCC,X.FolderName,X.RecieveDate,X.Msgcnt,X.Groupnum,X.mailread,X.Endtime,X.Priority,X.Status,X.UpdateBy,X.UpdateTime,X.IsStarred,    X.TEXTBODY,X.HTMLBODY,X.VendorName,X.VendorTag,X.mappingType,X.TaskID,X.TransferTime,X.IsAttachment,ISNULL(FC.TotalEmailCount, 0) AS TotalEmailCount FROM FolderList F LEFT JOIN FolderCounts FC ON FC.FolderPath = F.FolderPath OUTER APPLY";

                SQLAsync += "(";
                // Endtime, TransferTime, Priority, Status, UpdateBy and UpdateTime are fixed
                // placeholders, so rows have the same columns the mapping code reads in the other
                // endpoints. The HTML column carries the compressed htmlbody_bin bytes, not text.
                SQLAsync += "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL,ibox.TOMAIL,ibox.CC,ibox.BCC,ibox.FolderPath AS FolderName,ibox.MAILDATE AS RecieveDate,ibox.Groupcnt AS Msgcnt,ibox.Groupnum,        ibox.mailread,ibox.htmlbody_bin as Htmlbody,ibox.TEXTBODY as TEXTBODY, CAST('1900-01-01' AS datetime) AS Endtime,'' AS Priority,'' AS Status,'' AS UpdateBy,'' AS UpdateTime,        ibox.IsStarred,ibox.VendorName,ibox.VendorTag,ibox.mappingType,ISNULL(ibox.TaskID,'') AS TaskID,CAST('1900-01-01' AS datetime) AS TransferTime,ibox.IsAttachment,ibox.Recnumber";




                // Paging is applied inside each folder, so every folder returns its own slice for
                // the same @Offset and @PageSize. The outer ORDER BY groups rows by folder, newest
                // first, with Recnumber breaking ties between equal dates.
                SQLAsync += " FROM dbo." + tablename + " ibox " +
                    " WHERE ibox.IsActive = 1 AND ibox.FolderPath = F.FolderPath " + strSearch + " ORDER BY ibox.MAILDATE DESC, ibox.Recnumber DESC" +
                    " OFFSET @Offset ROWS FETCH NEXT @PageSize ROWS ONLY" +
                    @") X ORDER BY X.FolderName, X.RecieveDate DESC, X.Recnumber DESC;";


                DataTable dt = new DataTable();
                // The batch is executed with the requested page number, and it returns one flat
                // table mixing all folders.
                dt = userauthentication.GetFilterEmailListNEW_TAG(SQLAsync, filterReq.PageNumber);
                emailGridData.emaildata = new List<MailData>();
                for (int a = 0; a < getTabTags.Tables[0].Rows.Count; a++)
                {
                    MailData eml1 = new MailData();
                    eml1.TabName = getTabTags.Tables[0].Rows[a]["tagname"].ToString();
                    eml1.displayEmails = new DisplayEmailList();
                    eml1.displayEmails.FolderName = eml1.TabName;
                    eml1.displayEmails.PageNumber = filterReq.PageNumber;
                    eml1.displayEmails.UserID = filterReq.Userid;
                    eml1.displayEmails.VendorMappingForAPI = "MAPPING";
                    eml1.displayEmails.VendorNameValueForAPI = "VENDORNAME";
                    eml1.displayEmails.VendorTagValueForAPI = "VENDORTAG";
                    // Clone copies only the schema. Select then picks this tab's rows, with the
                    // tab name's quotes doubled for the filter expression. DataTable.Select
                    // ignores case by default, so a tab name matches folder values that differ
                    // from it only in case.
                    DataTable dtTab = dt.Clone();
                    System.Data.DataRow[] rowstab = dt.Select("foldername='" + eml1.TabName.Replace("'", "''") + "'");
                    foreach (System.Data.DataRow drTab in rowstab)
                    {
                        dtTab.ImportRow(drTab);
                    }
                    int mailcounts = 0;
                    if (dtTab.Rows.Count > 0)
                    {
                        // TotalEmailCount is repeated on every row of a folder, so the first row
                        // is enough. If no row matches, the count stays 0.
                        int.TryParse(dtTab.Rows[0]["TotalEmailCount"].ToString(), out mailcounts);
                    }
                    eml1.displayEmails.MailCount = mailcounts;
                    int Pages = 0;
                    // The page size here is the fixed number 50; for example, 120 mails give
                    // 120/50 = 2 with a remainder of 20, so 3 pages.
                    Pages = mailcounts / 50;
                    if (mailcounts % 50 > 0)
                        Pages++;
                    eml1.displayEmails.TotalPages = Pages;

                    eml1.displayEmails.emailLists = new List<EmailListFormat>();
                    int i = 0;
                    while (i < dtTab.Rows.Count)
                    {
                        // Rows with an empty MSGNUM are the NULL placeholder rows from OUTER APPLY
                        // for a folder with no mail on this page. DBNull converts to an empty
                        // string, so these rows are skipped rather than listed.
                        if (dtTab.Rows[i]["MSGNUM"].ToString().Length == 0)
                        {
                            i++;
                            continue;
                        }
                        EmailListFormat eml = new EmailListFormat();
                        string text = "";
                        string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";

                        string emailAddress = "";

                        MatchCollection matches = Regex.Matches(dtTab.Rows[i]["FROMMAIL"].ToString(), pattern);
                        foreach (Match m in matches)
                        {
                            string sinData = m.Value.ToString();
                            text = text + sinData + ",";
                        }
                        bool bl = false;
                        bool.TryParse(dtTab.Rows[i]["mailread"].ToString(), out bl);
                        eml.FolderName = dtTab.Rows[i]["FolderName"].ToString();
                        eml.FROMMAIL = text;
                        eml.Msgcnt = dtTab.Rows[i]["MsgCnt"].ToString();
                        eml.MSGNUM = dtTab.Rows[i]["MSGNUM"].ToString();
                        eml.RecieveDate = DateTime.Parse(dtTab.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        eml.SUBJECT = dtTab.Rows[i]["SUBJECT"].ToString();
                        eml.GroupNum = dtTab.Rows[i]["GroupNum"].ToString();
                        eml.IsMailRead = bl;
                        eml.Endtime = DateTime.Parse(dtTab.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        eml.Priority = dtTab.Rows[i]["Priority"].ToString();
                        eml.Status = dtTab.Rows[i]["Status"].ToString();
                        eml.UpdateBy = dtTab.Rows[i]["UpdateBy"].ToString();
                        eml.UpdateDate = dtTab.Rows[i]["UpdateTime"].ToString();
                        eml.Textbody = dtTab.Rows[i]["textbody"].ToString();
                        if (dtTab.Rows[i]["HTMLBODY"].ToString().ToUpper().Contains("MAILHTMLBODY"))
                            eml.Bodyhtml = "https://mailread.example/api/proposal/GetFile?FilePath=" + dtTab.Rows[i]["HTMLBODY"].ToString();
                        else
                        {
                            // The cast with `as` yields null for any cell that is not a byte
                            // array, such as DBNull. DecompressSqlNVarChar then returns an empty
                            // body instead of throwing.
                            byte[] compressedBytes = dtTab.Rows[i]["HTMLBODY"] as byte[];
                            eml.Bodyhtml = DecompressSqlNVarChar(compressedBytes);
                        }
                        eml.Bcc = dtTab.Rows[i]["BCC"].ToString();
                        eml.CC = dtTab.Rows[i]["CC"].ToString();
                        eml.Tomail = dtTab.Rows[i]["Tomail"].ToString();
                        eml.VendorName = dtTab.Rows[i]["vendorname"].ToString();
                        eml.VendorTag = dtTab.Rows[i]["VendorTag"].ToString();
                        eml.MappingType = dtTab.Rows[i]["MappingType"].ToString();
                        eml.TaskID = dtTab.Rows[i]["TaskID"].ToString();
                        eml.TransferTime = Convert.ToDateTime(dtTab.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");

                        bool bstar = false;
                        bool battach = false;
                        bool.TryParse(dtTab.Rows[i]["IsStarred"].ToString(), out bstar);
                        bool.TryParse(dtTab.Rows[i]["IsAttachment"].ToString(), out battach);
                        eml.IsAttachment = battach;
                        eml.IsStarred = bstar;
                        eml1.displayEmails.emailLists.Add(eml);
                        i++;
                    }


                    emailGridData.emaildata.Add(eml1);

                }

                // Serialization and encryption happen only on the matched-user path, with the same
                // order as the other endpoints: JSON, CompressData, EncryptData, then Base64.
                string strmessage = JsonConvert.SerializeObject(emailGridData).ToString();
                string key = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] compressedData = CompressData(strmessage);
                byte[] encdata = EncryptData(compressedData, key);
                string base64encdata = Convert.ToBase64String(encdata);
                var response = this.Request.CreateResponse(HttpStatusCode.Created, base64encdata);
                return response;
            }
            // A mismatched user gets status 400 with a plain string body. Unlike the other two
            // endpoints, this path returns no encrypted payload.
            return this.Request.CreateResponse(HttpStatusCode.BadRequest, "Invalid Userid");
        }
    }
}
