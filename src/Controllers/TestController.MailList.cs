/*
 * Serves the mail screens: a paged message list, a conversation view, a folder list with sort
 * order, the detail of one message with its attachments, and a filtered list. Each endpoint first
 * compares the request's Userid with the authenticated name. When they match, it resolves the
 * mailbox address and looks up that mailbox's credential row, whose inbox table name is passed to
 * the UserAuthentication queries. Rows from the returned DataSet are copied into response models.
 * Several endpoints also start HitAPI, Insertfolder or log writes with Task.Run and never await
 * them, so the response does not wait for that work. Every reply uses status 201 Created; an
 * identity mismatch only fills ErrorMessage.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        #region Email APIs

        /// <summary>
        /// Any role in this list may call the endpoint. The body then also requires Userid to equal
        /// the signed-in identity name, ignoring case.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMailList")]
        public HttpResponseMessage GetEmailList(GetMailListReq getmailList)
        {
            // The response model is built up in place; on an identity mismatch it goes back with
            // only ErrorMessage set.
            DisplayEmailList DEL = new DisplayEmailList();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == System.Security.Claims.ClaimTypes.Role).Select(c => c.Value);

            // Both sides are upper-cased, so "jdoe" matches an identity named "JDOE".
            if (getmailList.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // A null or empty EmailID falls back to the caller's own Userid, so the same
                // endpoint serves both the caller's own mailbox and a mailbox named in the
                // request.
                string EmailID = "";
                if (getmailList.EmailID == null) EmailID = getmailList.Userid;
                else if (getmailList.EmailID == "") EmailID = getmailList.Userid;
                else EmailID = getmailList.EmailID;

                UserAuthentication getuseridcred = new UserAuthentication();
                DataTable dtcred = new DataTable();
                // The credential row for the mailbox supplies the inbox table name, the password,
                // the sent table and the mail type. Only the first row is read.
                dtcred = getuseridcred.GetUseridEmailCredentials(EmailID);
                string tablename1 = dtcred.Rows[0]["inboxtable"].ToString();

                // Fire-and-forget: the listing below does not wait for HitAPI, so it reflects what
                // the tables hold when the query runs. The lambda reads dtcred when the task
                // starts. DataTable column names match without regard to case, so "Inboxtable"
                // reads the same column as "inboxtable".
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(), dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));

                DEL.emailLists = new List<EmailListFormat>();
                UserAuthentication U1 = new UserAuthentication();
                DataTable dt1 = new DataTable();

                DataSet ds5 = new DataSet();
                // Transfer listings use a separate query keyed by priority and ignore the folder,
                // the inbox table and the starred flag. Normal listings use the upper-cased
                // address and the requested folder.
                if (getmailList.IsTransfer)
                    ds5 = U1.GetEmailListTransfer(EmailID, getmailList.PageNumber, getmailList.Priority);
                else
                    ds5 = U1.GetEmailList(EmailID.ToUpper(), getmailList.MailboxType.ToString(), getmailList.PageNumber, tablename1, getmailList.IsStarredMail);

                // The query's result set is read by position: table 0 holds the page of messages
                // and table 1 holds the counts.
                dt1 = ds5.Tables[0];

                DataTable dt2 = new DataTable();
                dt2.Reset();
                dt2 = ds5.Tables[1];
                string cnt = "0";
                string recordscount = "0";
                int pages = 0;
                // With no count row, the totals stay at zero and the page count stays 0.
                if (dt2.Rows.Count > 0)
                {
                    cnt = dt2.Rows[0]["CNT"].ToString();

                    recordscount = dt2.Rows[0]["RecordsCount"].ToString();

                    if (int.Parse(cnt) > 0)
                    {
                        // Ceiling division gives the page count. For example, CNT 45 and
                        // RecordsCount 20 give 45/20 = 2, remainder 5, so 3 pages. CNT 40 gives
                        // exactly 2.
                        pages = int.Parse(cnt) / int.Parse(recordscount);
                        int rem = int.Parse(cnt) % int.Parse(recordscount);
                        if (rem > 0)
                            pages++;
                    }
                }
                UserAuthentication U = new UserAuthentication();
                string remarks = "";
                remarks = "GetMailList API Called ";
                // The log entry is keyed by the resolved mailbox address rather than the caller's
                // Userid.
                U.SaveIPLogs(EmailID, "GetEmailList", "", remarks, "", "");

                DEL.FolderName = getmailList.MailboxType.ToString();
                DEL.UserID = EmailID.ToUpper();
                DEL.MailCount = int.Parse(cnt);
                DEL.PageNumber = getmailList.PageNumber;
                DEL.RecordsCount = int.Parse(recordscount);
                DEL.TotalPages = pages;
                // These constant keys go to the client with every list response, alongside the
                // per-message vendor fields below.
                DEL.VendorMappingForAPI = "MAPPING";
                DEL.VendorNameValueForAPI = "VENDORNAME";
                DEL.VendorTagValueForAPI = "VENDORTAG";
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    EmailListFormat ELF = new EmailListFormat();
                    string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string emailIDsString = "";
                    MatchCollection matches = Regex.Matches(dt1.Rows[i]["FROMMAIL"].ToString(), pattern);
                    foreach (Match match in matches)
                    {
                        string email = match.Value.ToString();
                        emailIDsString += email + ",";
                    }
                    // A missing or non-boolean value leaves mailread false, because TryParse sets
                    // its out value to false when it fails.
                    bool mailread = false; bool.TryParse(dt1.Rows[i]["mailread"].ToString(), out mailread);
                    ELF.FolderName = dt1.Rows[i]["FolderName"].ToString();
                    ELF.FROMMAIL = emailIDsString;
                    ELF.Msgcnt = dt1.Rows[i]["MsgCnt"].ToString();
                    ELF.MSGNUM = dt1.Rows[i]["MSGNUM"].ToString();
                    // Dates are parsed with the current culture and reformatted to a fixed
                    // sortable form, e.g. "2/3/2021 4:05:00 PM" may become "2021-02-03 16:05:00",
                    // depending on that culture.
                    ELF.RecieveDate = DateTime.Parse(dt1.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.SUBJECT = dt1.Rows[i]["SUBJECT"].ToString();
                    ELF.GroupNum = dt1.Rows[i]["GroupNum"].ToString();
                    ELF.IsMailRead = mailread;
                    ELF.Endtime = DateTime.Parse(dt1.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.Priority = dt1.Rows[i]["Priority"].ToString();
                    ELF.Status = dt1.Rows[i]["Status"].ToString();
                    ELF.UpdateBy = dt1.Rows[i]["UpdateBy"].ToString();
                    ELF.UpdateDate = dt1.Rows[i]["UpdateTime"].ToString();
                    ELF.Textbody = dt1.Rows[i]["textbody"].ToString();
                    ELF.Bodyhtml = dt1.Rows[i]["HTMLBODY"].ToString();
                    ELF.Bcc = dt1.Rows[i]["BCC"].ToString();
                    ELF.CC = dt1.Rows[i]["CC"].ToString();
                    ELF.Tomail = dt1.Rows[i]["Tomail"].ToString();
                    ELF.VendorName = dt1.Rows[i]["vendorname"].ToString();
                    ELF.VendorTag = dt1.Rows[i]["VendorTag"].ToString();
                    ELF.MappingType = dt1.Rows[i]["MappingType"].ToString();
                    ELF.TaskID = dt1.Rows[i]["TaskID"].ToString();
                    // TransferTime keeps only the date part, unlike the other timestamps.
                    ELF.TransferTime = DateTime.Parse(dt1.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");
                    bool isStarred = false; bool.TryParse(dt1.Rows[i]["IsStarred"].ToString(), out isStarred);
                    ELF.IsStarred = isStarred;
                    DEL.emailLists.Add(ELF);
                }
                // An empty ErrorMessage tells the client that the identity check passed, even if
                // the list has no rows.
                DEL.ErrorMessage = "";
            }
            else
            {
                DEL.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Success and identity mismatch both return 201; the client tells them apart by
            // ErrorMessage.
            HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.Created, DEL);
            return resp;
        }

        /// <summary>
        /// Builds a lighter list than GetEmailList, with no pagination totals, no background
        /// mailbox call and no EmailID override.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetEmailConversationView")]
        public HttpResponseMessage GetEmailConversationView(GetMailListReq getmailList)
        {
            DisplayEmailList DEL = new DisplayEmailList();
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == System.Security.Claims.ClaimTypes.Role).Select(c => c.Value);

            // The same case-insensitive identity check as the other endpoints.
            if (getmailList.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication getuseridcred = new UserAuthentication();
                DataTable dtcred = new DataTable();
                // Credentials are looked up by Userid directly, so this view always shows the
                // caller's own mailbox.
                dtcred = getuseridcred.GetUseridEmailCredentials(getmailList.Userid);
                string tablename1 = dtcred.Rows[0]["inboxtable"].ToString();

                DEL.emailLists = new List<EmailListFormat>();

                UserAuthentication U1 = new UserAuthentication();
                DataTable dt1 = new DataTable();

                DataSet ds5 = new DataSet();
                // Uses the same list query as the non-transfer branch of GetEmailList, so results
                // come back in the same two-table layout.
                ds5 = U1.GetEmailList(getmailList.Userid.ToUpper(), getmailList.MailboxType.ToString(), getmailList.PageNumber, tablename1, getmailList.IsStarredMail);
                dt1 = ds5.Tables[0];

                DataTable dt2 = new DataTable();
                dt2.Reset();
                dt2 = ds5.Tables[1];
                string cnt = "0";
                if (dt2.Rows.Count > 0)
                {
                    // Only CNT is read here; with no count row MailCount stays 0.
                    cnt = dt2.Rows[0]["CNT"].ToString();
                }
                UserAuthentication U = new UserAuthentication();
                string remarks = "";
                remarks = "GetMailList API Called ";
                U.SaveIPLogs(getmailList.Userid, "GetEmailList", "", remarks, "", "");

                DEL.FolderName = getmailList.MailboxType.ToString();
                DEL.UserID = getmailList.Userid.ToUpper();
                DEL.MailCount = int.Parse(cnt);
                DEL.VendorMappingForAPI = "MAPPING";
                DEL.VendorNameValueForAPI = "VENDORNAME";
                DEL.VendorTagValueForAPI = "VENDORTAG";
                // Only core fields are copied per message; status, bodies, recipients and vendor
                // fields are left unset.
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    bool mailread = false; bool.TryParse(dt1.Rows[i]["mailread"].ToString(), out mailread);
                    EmailListFormat ELF = new EmailListFormat();
                    ELF.FolderName = dt1.Rows[i]["FolderName"].ToString();
                    // FROMMAIL is passed through as stored, without the address extraction used by
                    // the other lists.
                    ELF.FROMMAIL = dt1.Rows[i]["FROMMAIL"].ToString();
                    ELF.MSGNUM = dt1.Rows[i]["MSGNUM"].ToString();
                    ELF.Msgcnt = dt1.Rows[i]["MsgCnt"].ToString();
                    ELF.GroupNum = dt1.Rows[i]["Groupnum"].ToString();
                    ELF.IsMailRead = mailread;
                    ELF.RecieveDate = DateTime.Parse(dt1.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.SUBJECT = dt1.Rows[i]["SUBJECT"].ToString();
                    ELF.Endtime = DateTime.Parse(dt1.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.Priority = dt1.Rows[i]["Priority"].ToString();

                    bool isStarred = false; bool.TryParse(dt1.Rows[i]["IsStarred"].ToString(), out isStarred);
                    ELF.IsStarred = isStarred;
                    DEL.emailLists.Add(ELF);
                }

                DEL.ErrorMessage = "";
            }
            else
            {
                DEL.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, DEL);
        }

        /// <summary>
        /// Lists the mailbox's folders, each with a Seqno the client can sort on.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMailFolderList")]
        public HttpResponseMessage GetMailFolderList(CommonCls common)
        {
            DisplayEmailFolders Res = new DisplayEmailFolders();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == System.Security.Claims.ClaimTypes.Role).Select(c => c.Value);

            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // A null or empty EmailID falls back to Userid, as in GetEmailList.
                string EmailID = "";
                if (common.EmailID == null) EmailID = common.Userid;
                else if (common.EmailID == "") EmailID = common.Userid;
                else EmailID = common.EmailID;

                Res.mailfoldername = new List<MailFolderName>();
                UserAuthentication getuseridcred = new UserAuthentication();
                DataTable dtcred = new DataTable();
                dtcred = getuseridcred.GetUseridEmailCredentials(EmailID);
                string Tablename = dtcred.Rows[0]["inboxtable"].ToString();
                // Both background tasks run alongside the folder query below and are not awaited.
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(), dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));
                // Insertfolder works on the mailbox's inbox table, so folders it adds may not show
                // up until a later call.
                Task.Run(() => Insertfolder(Tablename, EmailID));
                UserAuthentication Folder = new UserAuthentication();
                DataTable dt = new DataTable();
                // The folder query takes the upper-cased address, matching the casing used by the
                // list queries.
                dt = Folder.GetemailFoldername(EmailID.ToUpper());

                UserAuthentication U = new UserAuthentication();
                string remarks = "";
                remarks = "GetMailFolderList API Called ";
                U.SaveIPLogs(EmailID, "GetMailFolderList", "", remarks, "", "");
                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    MailFolderName MFN = new MailFolderName();
                    MFN.FolderName = dt.Rows[i]["FolderName"].ToString();
                    // Known folder names get fixed positions, compared without case: INBOX 1, SENT
                    // or SENT ITEMS 2, DRAFT 3, TRASH or DELETED ITEMS 4. Any other folder, e.g.
                    // "Archive", gets -1.
                    if (MFN.FolderName.ToUpper() == "INBOX") MFN.Seqno = 1;
                    else if (MFN.FolderName.ToUpper() == "Sent".ToUpper() || MFN.FolderName.ToUpper() == "SENT ITEMS") MFN.Seqno = 2;
                    else if (MFN.FolderName.ToUpper() == "DRAFT") MFN.Seqno = 3;
                    else if (MFN.FolderName.ToUpper() == "TRASH" || MFN.FolderName.ToUpper() == "DELETED ITEMS") MFN.Seqno = 4;
                    else MFN.Seqno = -1;
                    Res.mailfoldername.Add(MFN);
                }

                Res.ErrorMessage = "";
            }
            else
            {
                Res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Folder rows keep the order the query returned; Seqno is only attached, not used to
            // sort here.
            return Request.CreateResponse(HttpStatusCode.Created, Res);
        }
        /// <summary>
        /// Runs from Task.Run in GetMailFolderList, with its own UserAuthentication instance.
        /// </summary>
        public void Insertfolder(string Tablename, string EmailID)
        {
            UserAuthentication Folder = new UserAuthentication();
            Folder.InsertFolders(Tablename, EmailID);
        }

        /// <summary>
        /// Returns one message's header, body and attachments, may mark it read, and logs the open
        /// together with the caller's IP.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMessageDetails")]
        public HttpResponseMessage GetMessageDetails(GetMessageReq getMessage)
        {
            GetMessageResponse Response = new GetMessageResponse();
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == System.Security.Claims.ClaimTypes.Role).Select(c => c.Value);

            if (getMessage.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                // Besides null and empty, the literal text "undefined" also falls back to Userid.
                if (getMessage.EmailID == null || getMessage.EmailID == "undefined") EmailID = getMessage.Userid;
                else if (getMessage.EmailID == "") EmailID = getMessage.Userid;
                else EmailID = getMessage.EmailID;

                UserAuthentication genUsrAuth = new UserAuthentication();
                DataTable usrDT = new DataTable();
                usrDT = genUsrAuth.GetUseridEmailCredentials(EmailID);
                string tablename = usrDT.Rows[0]["inboxtable"].ToString();

                // DownloadLink is the base URL placed in front of stored body and attachment
                // paths.
                string strImagePath = ConfigurationManager.AppSettings["DownloadLink"].ToString();

                UserAuthentication GetMsg = new UserAuthentication();
                DataSet dtMsg = new DataSet();
                // Transfer messages come from a separate query that takes no table name. Both
                // queries return message rows in table 0 and attachment rows in table 1.
                if (getMessage.IsTransfer)
                    dtMsg = GetMsg.GetMessageDetailsTransfer(EmailID.ToUpper(), getMessage.FolderName, getMessage.Msgnum);
                else
                    dtMsg = GetMsg.GetMessageDetails(EmailID.ToUpper(), getMessage.FolderName, getMessage.Msgnum, tablename);


                UserAuthentication U = new UserAuthentication();
                string remarks = "";
                remarks = "GetMessageDetails API Called ";
                // The log write and the IP record run in the background, so the response does not
                // wait for them.
                Task.Run(() => U.SaveIPLogs(EmailID, "GetMessageDetails", "", remarks, "", ""));


                string IP = getIpAddress();
                UserAuthentication mailip = new UserAuthentication();
                // The caller's IP goes into both IP arguments, together with the folder, message
                // number and resolved mailbox.
                Task.Run(() => mailip.insertipdetailsmail(IP, IP, getMessage.Userid, getMessage.FolderName, "Mail Open", getMessage.Msgnum, EmailID));


                DataSet sds = new DataSet();
                // The message is marked read only when the permission query's first row has cnt
                // exactly 1. A null DataSet skips the check. A non-numeric cnt parses to 0, which
                // also skips it.
                sds = mailip.CheckMailReadPerm(EmailID);
                if (sds != null)
                {
                    int cnt = 0;
                    int.TryParse(sds.Tables[0].Rows[0]["cnt"].ToString(), out cnt);
                    if (cnt == 1)
                    {
                        // The read flag is updated in the mailbox's inbox table by folder and
                        // message number, even when the message was fetched through the transfer
                        // query.
                        mailip.UpdateMailRead(tablename , getMessage.FolderName, getMessage.Msgnum);
                    }
                }

                DataTable dtbl = new DataTable();
                DataTable dtbl1 = new DataTable();
                dtbl = dtMsg.Tables[0];
                dtbl1 = dtMsg.Tables[1];
                // Each pass fills the response from row 0, so the response describes a single
                // message however many rows come back.
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    // A body containing MAILHTMLBODY (in any case) is a stored file path. It is
                    // made absolute with DownloadLink, fetched, and the fetched HTML is written
                    // back through Updatehtmlbody. The response still carries the URL in
                    // HtmlBodyPath. Any other value is passed through as the body itself.
                    if (dtbl.Rows[0]["HTMLBODY"].ToString().ToUpper().Contains("MAILHTMLBODY"))
                    {
                        Response.HtmlBodyPath = strImagePath + dtbl.Rows[0]["HTMLBODY"].ToString();
                        string strHTMLBody = DownloadFiles(Response.HtmlBodyPath);

                        genUsrAuth.Updatehtmlbody(tablename, getMessage.Msgnum, getMessage.FolderName, strHTMLBody);

                    }
                    else
                        Response.HtmlBodyPath = dtbl.Rows[0]["HTMLBODY"].ToString();
                    Response.Msgnum = dtbl.Rows[0]["MSGNUM"].ToString();
                    Response.Subject = dtbl.Rows[0]["SUBJECT"].ToString();
                    Response.Tomail = dtbl.Rows[0]["ToMail"].ToString();
                    Response.CC = dtbl.Rows[0]["cc"].ToString();
                    Response.Bcc = dtbl.Rows[0]["bcc"].ToString();
                    string pattern1 = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string emailIDsString1 = "";
                    MatchCollection matches1 = Regex.Matches(dtbl.Rows[0]["FROMMAIL"].ToString(), pattern1);
                    foreach (Match match in matches1)
                    {
                        string email = match.Value.ToString();
                        emailIDsString1 += email + ",";
                    }
                    Response.FromMail = emailIDsString1;
                    Response.TextBody = dtbl.Rows[0]["TEXTBODY"].ToString();
                    Response.RecieveDate = dtbl.Rows[0]["RecieveDate"].ToString();
                    Response.VendorName = dtbl.Rows[0]["VendorName"].ToString();
                    Response.VendorTag = dtbl.Rows[0]["VendorTag"].ToString();
                    Response.MappingType = dtbl.Rows[0]["MappingType"].ToString();
                    Response.TaskID = dtbl.Rows[0]["TaskID"].ToString();
                    // TransferTime is returned with full time here, while the list endpoints
                    // return only its date.
                    Response.TransferTime = DateTime.Parse(dtbl.Rows[0]["TransferTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    // Only transfer messages carry a real EndTime; others get the fixed value
                    // "1900-01-01".
                    if (getMessage.IsTransfer)
                        Response.EndTime = DateTime.Parse(dtbl.Rows[0]["EndTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    else
                        Response.EndTime = "1900-01-01";
                }
                // Attachments stays null when table 1 is empty, so clients must handle a missing
                // list rather than an empty one.
                if (dtbl1.Rows.Count > 0)
                {
                    Response.Attachments = new List<MessageAttachments>();
                    for (int i = 0; i < dtbl1.Rows.Count; i++)
                    {
                        MessageAttachments MA = new MessageAttachments();
                        MA.Filename = dtbl1.Rows[i]["filename"].ToString();
                        // Each download URL is DownloadLink followed by the stored filepath.
                        MA.DownloadURL = strImagePath + dtbl1.Rows[i]["filepath"].ToString();
                        MA.FileSize = dtbl1.Rows[i]["filesize"].ToString();
                        int flid = 0;
                        int.TryParse(getMessage.Msgnum, out flid);
                        // DownloadLink2 is always sent as an empty string.
                        MA.DownloadLink2 = "";

                        Response.Attachments.Add(MA);
                    }
                }
                Response.ErrorMessage = "";
            }
            else
            {
                Response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.Created, Response);
            return resp;
        }

        /// <summary>
        /// Fetches a URL and decodes the bytes as UTF-8. Any exception, such as a network error or
        /// an invalid URL, yields "", and GetMessageDetails then stores that empty string as the
        /// HTML body.
        /// </summary>
        public string DownloadFiles(string url)
        {
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this assignment affects
                // every later outbound connection in the application, not only this download.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                using (WebClient client = new WebClient())
                {
                    // The whole response is read into memory before decoding.
                    byte[] array = client.DownloadData(url);
                    string mktgToken = System.Text.Encoding.UTF8.GetString(array);
                    return mktgToken;
                }
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Same response shape as GetEmailList, but rows come from the filter query, and each row
        /// also carries an IsAttachment flag.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/FilterEmails")]
        public HttpResponseMessage FilterEmails(FilterReq filterReq)
        {
            DisplayEmailList DEL = new DisplayEmailList();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == System.Security.Claims.ClaimTypes.Role).Select(c => c.Value);

            if (filterReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                if (filterReq.EmailID == null) EmailID = filterReq.Userid;
                else if (filterReq.EmailID == "") EmailID = filterReq.Userid;
                else EmailID = filterReq.EmailID;

                UserAuthentication getuseridcred = new UserAuthentication();
                DataTable dtcred = new DataTable();
                dtcred = getuseridcred.GetUseridEmailCredentials(EmailID);
                string tablename1 = dtcred.Rows[0]["inboxtable"].ToString();

                DEL.emailLists = new List<EmailListFormat>();
                UserAuthentication U1 = new UserAuthentication();
                DataTable dt1 = new DataTable();

                DataSet ds5 = new DataSet();
                // Fire-and-forget, as in GetEmailList, started before the list query runs.
                Task.Run(() => HitAPI(EmailID, dtcred.Rows[0]["EmailPass"].ToString(), dtcred.Rows[0]["Inboxtable"].ToString(), dtcred.Rows[0]["SentTable"].ToString(), dtcred.Rows[0]["MailType"].ToString()));

                // Transfer requests ignore the filter criteria and use the priority-based transfer
                // list. Otherwise the whole request goes to the filter query with a fixed "Inbox"
                // and an empty last argument.
                if (filterReq.IsTransfer)
                    ds5 = U1.GetEmailListTransfer(EmailID, filterReq.PageNumber, filterReq.Priority);
                else
                    ds5 = U1.GetFilterEmailListNEW(tablename1, filterReq, filterReq.PageNumber, "Inbox", "");

                dt1 = ds5.Tables[0];

                DataTable dt2 = new DataTable();
                dt2.Reset();
                dt2 = ds5.Tables[1];
                string cnt = "0";
                string recordscount = "0";
                int pages = 0;
                if (dt2.Rows.Count > 0)
                {
                    cnt = dt2.Rows[0]["CNT"].ToString();

                    recordscount = dt2.Rows[0]["RecordsCount"].ToString();

                    if (int.Parse(cnt) > 0)
                    {
                        // The same ceiling division as GetEmailList: CNT 45 with 20 per page gives
                        // 3 pages.
                        pages = int.Parse(cnt) / int.Parse(recordscount);
                        int rem = int.Parse(cnt) % int.Parse(recordscount);
                        if (rem > 0)
                            pages++;
                    }
                }
                UserAuthentication U = new UserAuthentication();
                string remarks = "";
                string Mailfoldername = "";
                remarks = "FilterEmails API Called ";
                // This log entry is keyed by the caller's Userid, not the resolved EmailID.
                U.SaveIPLogs(filterReq.Userid, "FilterEmails", "", remarks, "", "");

                // An empty folder name is reported back as "ALL"; this changes only the echoed
                // FolderName, not the query.
                if (filterReq.MailFolderName.Length == 0) Mailfoldername = "ALL";
                else Mailfoldername = filterReq.MailFolderName;

                DEL.FolderName = Mailfoldername;
                DEL.UserID = filterReq.Userid.ToUpper();
                DEL.PageNumber = filterReq.PageNumber;
                DEL.MailCount = int.Parse(cnt);
                DEL.TotalPages = pages;
                DEL.RecordsCount = int.Parse(recordscount);
                DEL.VendorMappingForAPI = "MAPPING";
                DEL.VendorNameValueForAPI = "VENDORNAME";
                DEL.VendorTagValueForAPI = "VENDORTAG";
                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    EmailListFormat ELF = new EmailListFormat();

                    // Sender addresses are extracted with the same pattern and trailing-comma
                    // format as GetEmailList.
                    string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string emailIDsString = "";
                    MatchCollection matches = Regex.Matches(dt1.Rows[i]["FROMMAIL"].ToString(), pattern);
                    foreach (Match match in matches)
                    {
                        string email = match.Value.ToString();
                        emailIDsString += email + ",";
                    }
                    bool mailread = false; bool.TryParse(dt1.Rows[i]["mailread"].ToString(), out mailread);
                    ELF.FolderName = dt1.Rows[i]["FolderName"].ToString();
                    ELF.FROMMAIL = emailIDsString;
                    ELF.Msgcnt = dt1.Rows[i]["MsgCnt"].ToString();
                    ELF.MSGNUM = dt1.Rows[i]["MSGNUM"].ToString();
                    ELF.RecieveDate = DateTime.Parse(dt1.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.SUBJECT = dt1.Rows[i]["SUBJECT"].ToString();
                    ELF.GroupNum = dt1.Rows[i]["GroupNum"].ToString();
                    ELF.IsMailRead = mailread;
                    ELF.Endtime = DateTime.Parse(dt1.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    ELF.Priority = dt1.Rows[i]["Priority"].ToString();
                    ELF.Status = dt1.Rows[i]["Status"].ToString();
                    ELF.UpdateBy = dt1.Rows[i]["UpdateBy"].ToString();
                    ELF.UpdateDate = dt1.Rows[i]["UpdateTime"].ToString();
                    ELF.Textbody = dt1.Rows[i]["textbody"].ToString();
                    ELF.Bodyhtml = dt1.Rows[i]["HTMLBODY"].ToString();
                    ELF.Bcc = dt1.Rows[i]["BCC"].ToString();
                    ELF.CC = dt1.Rows[i]["CC"].ToString();
                    ELF.Tomail = dt1.Rows[i]["Tomail"].ToString();
                    ELF.VendorName = dt1.Rows[i]["vendorname"].ToString();
                    ELF.VendorTag = dt1.Rows[i]["VendorTag"].ToString();
                    ELF.MappingType = dt1.Rows[i]["MappingType"].ToString();
                    ELF.TaskID = dt1.Rows[i]["TaskID"].ToString();
                    ELF.TransferTime = DateTime.Parse(dt1.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");
                    bool isStarred = false; bool.TryParse(dt1.Rows[i]["IsStarred"].ToString(), out isStarred);
                    // IsAttachment defaults to false when the column value is missing or not a
                    // boolean.
                    bool isAttachment = false; bool.TryParse(dt1.Rows[i]["IsAttachment"].ToString(), out isAttachment);
                    ELF.IsAttachment = isAttachment;
                    ELF.IsStarred = isStarred;
                    DEL.emailLists.Add(ELF);
                }
                DEL.ErrorMessage = "";
            }
            else
            {
                DEL.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Like the other endpoints, this returns 201 whether or not the identity check passed.
            HttpResponseMessage resp = Request.CreateResponse(HttpStatusCode.Created, DEL);
            return resp;
        }

        #endregion
    }
}
