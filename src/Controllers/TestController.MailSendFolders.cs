/*
 * Serves the mailbox endpoints of the test controller, plus a helper that turns a paged mail query
 * into a list model. Every endpoint first requires the request's user id to match the
 * authenticated identity name, ignoring case. Most then choose the mailbox, using EmailID when it
 * is non-empty and the user id otherwise, call UserAuthentication for the mail operation, and
 * write an IP log entry. The move, delete and send endpoints first read the mailbox's inbox table
 * name from its credential row. Every endpoint answers HTTP 201 Created and reports problems only
 * through a message or ErrorMessage string, while sending runs on a background task after the
 * response text is set.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Caching;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Builds one page of a folder's mail list from a two-table DataSet. Table 0 holds one row
        /// per mail. The first row of table 1 carries the total count (CNT) and the page size
        /// (RecordsCount). Any exception, such as a missing table or column or a failed parse, is
        /// caught, and only its message is returned in ErrorMessage. Fields already set on mails
        /// before the failure are kept, and the list holds only the rows added so far.
        /// </summary>
        public DisplayEmailList GetMailTabWiseData(FilterReq filterReq, string EmailID, string Tablename, string TagName)
        {

            UserAuthentication userobj = new UserAuthentication();
            DisplayEmailList mails = new DisplayEmailList();
            try
            {
                string Folder = "";
                DataTable mailTable = new DataTable();
                DataSet ds = new DataSet();
                // The transfer path queries by mailbox address and priority. The normal path
                // queries by table name and tag and passes an empty string as the last argument.
                if (filterReq.IsTransfer)
                    ds = userobj.GetEmailListTransfer(EmailID, filterReq.PageNumber, filterReq.Priority);
                else
                    ds = userobj.GetFilterEmailListNEW(Tablename, filterReq, filterReq.PageNumber, TagName, "");
                mailTable = ds.Tables[0];
                DataTable detailTable = new DataTable();

                // The reset table is replaced at once by the second result table, so only
                // ds.Tables[1] is read below.
                detailTable.Reset();
                detailTable = ds.Tables[1];
                string Count = "0";
                string Records = "0";
                int TotalPage = 0;
                // When table 1 has no rows, Count and Records stay "0". MailCount, RecordsCount
                // and TotalPages then all come out as 0.
                if (detailTable.Rows.Count > 0)
                {
                    Count = detailTable.Rows[0]["CNT"].ToString();
                    Records = detailTable.Rows[0]["RecordsCount"].ToString();
                    // Pages are a ceiling division of count by page size. For example, CNT 45 and
                    // RecordsCount 20 give 45/20 = 2 with remainder 5, so TotalPage becomes 3. A
                    // positive CNT with RecordsCount 0 throws, and the method ends in the catch
                    // block.
                    if (int.Parse(Count) > 0)
                    {
                        TotalPage = int.Parse(Count) / int.Parse(Records);
                        int PendingPage = int.Parse(Count) % int.Parse(Records);
                        if (PendingPage > 0) TotalPage++;
                    }
                }
                // An empty folder name is reported as "ALL"; otherwise the requested name is
                // echoed back. A null MailFolderName throws here and is caught.
                if (filterReq.MailFolderName.Length == 0)
                    Folder = "ALL";
                else Folder = filterReq.MailFolderName;
                mails.FolderName = Folder;
                // The user id is echoed in upper case, so "abc" comes back as "ABC".
                mails.UserID = filterReq.Userid.ToUpper();
                mails.PageNumber = filterReq.PageNumber;
                mails.MailCount = int.Parse(Count);
                mails.TotalPages = TotalPage;
                mails.RecordsCount = int.Parse(Records);
                // These three labels are fixed strings and are the same in every response,
                // whatever rows were read.
                mails.VendorMappingForAPI = "MAPPING";
                mails.VendorNameValueForAPI = "VENDORNAME";
                mails.VendorTagValueForAPI = "VENDORTAG";
                mails.emailLists = new List<EmailListFormat>();
                for (int i = 0; i < mailTable.Rows.Count; i++)
                {
                    EmailListFormat fm = new EmailListFormat();
                    string Sender = "";
                    string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                    string str = "";
                    MatchCollection matches = Regex.Matches(mailTable.Rows[i]["FROMMAIL"].ToString(), pattern);

                    // Output the matched email addresses
                    foreach (Match match in matches)
                    {
                        string email = match.Value.ToString();
                        Sender += email + ",";
                    }
                    bool EmailRead = false;
                    // TryParse accepts only "True" or "False" in any letter case. A value such as
                    // "1" or an empty database value leaves EmailRead false.
                    bool.TryParse(mailTable.Rows[i]["mailread"].ToString(), out EmailRead);
                    fm.FolderName = mailTable.Rows[i]["FolderName"].ToString();
                    fm.FROMMAIL = Sender;
                    fm.Msgcnt = mailTable.Rows[i]["MsgCnt"].ToString();
                    fm.MSGNUM = mailTable.Rows[i]["MSGNUM"].ToString();
                    // Dates are parsed with the current culture and rewritten as yyyy-MM-dd
                    // HH:mm:ss. An empty or unparsable value throws and stops the whole list
                    // through the catch block.
                    fm.RecieveDate = DateTime.Parse(mailTable.Rows[i]["RecieveDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    fm.SUBJECT = mailTable.Rows[i]["SUBJECT"].ToString();
                    fm.GroupNum = mailTable.Rows[i]["GroupNum"].ToString();
                    fm.IsMailRead = EmailRead;
                    fm.Endtime = DateTime.Parse(mailTable.Rows[i]["Endtime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    fm.Priority = mailTable.Rows[i]["Priority"].ToString();
                    fm.Status = mailTable.Rows[i]["Status"].ToString();
                    fm.UpdateBy = mailTable.Rows[i]["UpdateBy"].ToString();
                    // UpdateTime is passed through as stored, unlike the other date columns, which
                    // are reformatted.
                    fm.UpdateDate = mailTable.Rows[i]["UpdateTime"].ToString();
                    fm.Textbody = mailTable.Rows[i]["textbody"].ToString();
                    fm.Bodyhtml = mailTable.Rows[i]["HTMLBODY"].ToString();
                    fm.Bcc = mailTable.Rows[i]["BCC"].ToString();
                    fm.CC = mailTable.Rows[i]["CC"].ToString();

                    fm.Tomail = mailTable.Rows[i]["Tomail"].ToString();
                    fm.VendorName = mailTable.Rows[i]["vendorname"].ToString();
                    fm.VendorTag = mailTable.Rows[i]["VendorTag"].ToString();
                    fm.MappingType = mailTable.Rows[i]["MappingType"].ToString();
                    fm.TaskID = mailTable.Rows[i]["TaskID"].ToString();

                    // TransferTime keeps only the date part, for example "2020-01-31"; it throws
                    // on an empty value just as the other parsed dates do.
                    fm.TransferTime = DateTime.Parse(mailTable.Rows[i]["TransferTime"].ToString()).ToString("yyyy-MM-dd");
                    bool IsStar=false;
                    bool Attachment = false;
                    // IsStarred and IsAttachment follow the same TryParse rule as mailread,
                    // defaulting to false.
                    bool.TryParse(mailTable.Rows[i]["IsStarred"].ToString(), out IsStar);
                    bool.TryParse(mailTable.Rows[i]["IsAttachment"].ToString(), out Attachment);
                    fm.IsAttachment = Attachment;
                    fm.IsStarred = IsStar;                    
                    mails.emailLists.Add(fm);
                }
                // An empty ErrorMessage tells the caller that every row was converted.
                mails.ErrorMessage = "";
            }
            catch (Exception ex)
            {
                // Only the exception text is returned; the count and page fields keep whatever
                // values were set before the failure.
                mails.ErrorMessage = ex.Message;
            }
            return mails;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetAutoFillTo_CC")]
        public HttpResponseMessage GetAutoFillTo_CC(AutofillReq autofillReq)
        {
            AutoFillResp autoFillResp = new AutoFillResp();
            // The identity is read from the request's ClaimsIdentity. Its Name is the value
            // compared with the user id in the body.
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            // A mismatched user id skips all work and returns an error message, still with status
            // 201.
            if (autofillReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                // A null or empty EmailID falls back to the user id, so the user's own mailbox is
                // searched.
                if (autofillReq.EmailID == null)
                    user = autofillReq.Userid;
                else if (autofillReq.EmailID == "") user = autofillReq.Userid;
                else user = autofillReq.EmailID;
                autoFillResp.autofillItems = new List<AutofillItems>();
                UserAuthentication login = new UserAuthentication();

                DataTable dataTable = new DataTable();
                // The mailbox is upper-cased before the lookup; the keyword is passed unchanged.
                dataTable = login.GetAutoFillData(user.ToUpper(), autofillReq.SearchKeyword);

                UserAuthentication ua = new UserAuthentication();
                string Msg = "";

                Msg = "GetAutoFillTo_CC API Called ";
                // The log entry is written before the results are copied, so it is recorded even
                // if copying later throws.
                ua.SaveIPLogs(user, "GetAutoFillTo_CC", "", Msg, "", "");

                // Each row's SearchItem column becomes one suggestion, in the order returned.
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    AutofillItems FM = new AutofillItems();
                    FM.Items = dataTable.Rows[i]["SearchItem"].ToString(); 
                    autoFillResp.autofillItems.Add(FM);
                }
                autoFillResp.ErrorMessage = "";
            }
            else
            {
                autoFillResp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Success and the user id mismatch both return 201; callers must inspect ErrorMessage.
            return Request.CreateResponse(HttpStatusCode.Created, autoFillResp);
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DeleteEmail")]
        public HttpResponseMessage DeleteEmail(DelEmailReq delEmail)
        {
            string message = "";
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);
            // The same identity check and mailbox fallback as the other endpoints decide whose
            // mail is deleted.
            if (delEmail.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (delEmail.EmailID == null)
                    user = delEmail.userid;
                else if (delEmail.EmailID == "") user = delEmail.userid;
                else user = delEmail.EmailID;

                UserAuthentication loginobjNew = new UserAuthentication();
                DataTable dt1 = new DataTable();
                dt1 = loginobjNew.GetUseridEmailCredentials(user);
                // Only the first credential row is used. A mailbox with no credential row throws
                // here, and nothing here catches it.
                string tablename = dt1.Rows[0]["inboxtable"].ToString();

                UserAuthentication login = new UserAuthentication();
                DataTable dataTable = new DataTable();
                // Each listed message is deleted with its own DelMail call, using the upper-cased
                // mailbox, its message number, its folder and the mailbox's inbox table. An
                // exception partway leaves the earlier deletions done.
                foreach (var list in delEmail.delEmailLists)
                {
                    login.DelMail(user.ToUpper(), list.Msgnum, list.MailFolderName, tablename);
                }
                UserAuthentication ua = new UserAuthentication();
                string Msg = "";

                Msg = "DeleteEmail API Called ";
                ua.SaveIPLogs(user, "DeleteEmail", "", Msg, "", "");
                // "Success" is set only after every DelMail call has returned.
                message = "Success";
            }
            else
            {
                message = "Invalid Userid Please Check the Userid";
            }
            var message1 = Request.CreateResponse(HttpStatusCode.Created, message);
            return message1;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SendEmail")]
        public HttpResponseMessage SendEmail(SendMailReq sendMail)
        {
            string message = "";
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (sendMail.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (sendMail.EmailID == null)
                    user = sendMail.Userid;
                else if (sendMail.EmailID == "") user = sendMail.Userid;
                else user = sendMail.EmailID;
                UserAuthentication loginobjNew = new UserAuthentication();
                DataTable dt1 = new DataTable();
                DataTable dataTable = new DataTable();
                UserAuthentication login = new UserAuthentication();
                UserAuthentication ua = new UserAuthentication();
                // The credential row supplies the account name, password, mail type and inbox
                // table that the send needs.
                dt1 = loginobjNew.GetUseridEmailCredentials(user);
                string Msg = "";

                string Username = "";
                string Pass = "";
                string EmailType = "";
                Username = dt1.Rows[0]["Userid"].ToString();
                Pass = dt1.Rows[0]["EmailPass"].ToString();
                EmailType = dt1.Rows[0]["MailType"].ToString();
                string Tablename = dt1.Rows[0]["inboxtable"].ToString();

                // The send is started with Task.Run and not awaited. The action returns "Sent"
                // once the task is queued, and errors inside send_emailAsync do not reach this
                // response. The draft message number and the full request are also passed along.
                Task.Run(() => send_emailAsync(sendMail.To, sendMail.CC, sendMail.BodyText, sendMail.BCC, sendMail.Subject, Username, Pass, EmailType, sendMail.Draftmsgnum, Tablename, sendMail));


                Msg = "sendMail API Called ";
                // The log entry records the mailbox, not the account name read from the
                // credentials.
                ua.SaveIPLogs(user, "SendEmail", "", Msg, "", "");
                message = "Sent";
            }
            else
            {
                message = "Invalid Userid Please Check the Userid";
            }
            var message1 = Request.CreateResponse(HttpStatusCode.Created, message);
            return message1;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SendEmailv2")]
        public HttpResponseMessage SendEmailv2(EncData EncReq)
        {

            // The body arrives as Base64 text. It is decoded, decrypted with the PrivateKey app
            // setting, decompressed to a JSON string and then deserialized into SendMailReq. Any
            // failure along this chain throws before the identity check runs.
            string PrivateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            string EncString = EncReq.EncryptedData;
            byte[] encBytes = Convert.FromBase64String(EncString);

            byte[] bytes = DecryptData(encBytes, PrivateKey);

            string reqData = Decompress(bytes);


            SendMailReq sendMail = new SendMailReq();
            sendMail = Newtonsoft.Json.JsonConvert.DeserializeObject<SendMailReq>(reqData);
            string message = "";
            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            // The identity check uses the user id inside the decrypted payload, not any outer
            // field.
            if (sendMail.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (sendMail.EmailID == null)
                    user = sendMail.Userid;
                else if (sendMail.EmailID == "") user = sendMail.Userid;
                else user = sendMail.EmailID;
                UserAuthentication loginobjNew = new UserAuthentication();
                DataTable dt1 = new DataTable();
                DataTable dataTable = new DataTable();
                UserAuthentication login = new UserAuthentication();
                string Msg = "";
                string Username = "";
                string Pass = "";
                string EmailType = "";
                dt1 = loginobjNew.GetUseridEmailCredentials(user);
                Username = dt1.Rows[0]["Userid"].ToString();
                Pass = dt1.Rows[0]["EmailPass"].ToString();
                EmailType = dt1.Rows[0]["MailType"].ToString();

                string Tablename = dt1.Rows[0]["inboxtable"].ToString();

                // From here on, the flow matches SendEmail: the credential lookup, a
                // fire-and-forget send, and the reply "Sent".
                Task.Run(() => send_emailAsync(sendMail.To, sendMail.CC, sendMail.BodyText, sendMail.BCC, sendMail.Subject, Username, Pass, EmailType, sendMail.Draftmsgnum, Tablename, sendMail));

                UserAuthentication ua = new UserAuthentication();
                Msg = "sendMail API Called ";
                // Logged under the action name "SendEmail", so log entries do not separate this
                // endpoint from the plain one.
                ua.SaveIPLogs(user, "SendEmail", "", Msg, "", "");
                message = "Sent";
            }
            else
            {
                message = "Invalid Userid Please Check the Userid";
            }
            var message1 = Request.CreateResponse(HttpStatusCode.Created, message);
            return message1;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ConnectDB")]
        public HttpResponseMessage ConnectDB(DBConnectReq dBConnectReq)
        {

            DBResponse response = new DBResponse();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (dBConnectReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // No database is contacted. The request fields are compared with fixed literal
                // values: the password and user name after upper-casing, the URL and type exactly.
                // Only a full match returns a fixed list of two database names.
                if(dBConnectReq.DbPass.ToUpper()== "TEST123" && dBConnectReq.UserName.ToUpper()== "SA" && dBConnectReq.DbUrl== "http:\\localhost:1234" && dBConnectReq.DbType==1)
                {
                    response.dbLists = new List<DbList>();
                    DbList list = new DbList();
                    list.Dbname = "MYDB1";
                    response.dbLists.Add(list);
                    DbList list1 = new DbList();
                    list1.Dbname = "TESTDB";
                    response.dbLists.Add(list1);
                    response.ErrorMessage = "";
                }
                else
                {
                    response.ErrorMessage = "Details Incorrect";
                }
            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDBTables")]
        public HttpResponseMessage GetDBTables(GetTableReq dBConnectReq)
        {

            GetTableResp response = new GetTableResp();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (dBConnectReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // Applies the same fixed-value check as ConnectDB and also requires DBName to be
                // one of the two names ConnectDB returns, ignoring case. A match returns a fixed
                // list of two table names.
                if (dBConnectReq.DbPass.ToUpper() == "TEST123" && dBConnectReq.UserName.ToUpper() == "SA" && dBConnectReq.DbUrl == "http:\\localhost:1234" && dBConnectReq.DbType == 1 &&
                    (dBConnectReq.DBName.ToUpper()== "MYDB1" || dBConnectReq.DBName.ToUpper() == "TESTDB"))
                {
                    response.table = new List<TableList>();
                    TableList list = new TableList();
                    list.Tablename = "tab1";
                    response.table.Add(list);
                    TableList list1 = new TableList();
                    list1.Tablename = "tab2";
                    response.table.Add(list1);
                    response.ErrorMessage = "";
                }
                else
                {
                    response.ErrorMessage = "Details Incorrect";
                }


            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ViewhtmlBody")]
        public HttpResponseMessage ViewhtmlBody(htmlbodyreq htmlreq)
        {

            htmlbodyresp response = new htmlbodyresp();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (htmlreq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                // The whole request object, including Userid, is serialized and posted as the JSON
                // body to the MailReadURL setting plus the download path.
                string BodyReq=Newtonsoft.Json.JsonConvert.SerializeObject(htmlreq);
                // ServicePointManager.SecurityProtocol is process-wide, so this assignment also
                // changes the protocols allowed for every later outgoing connection in the
                // process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestSharp.RestClient(System.Configuration.ConfigurationManager.AppSettings["MailReadURL"] + "api/proposal/DownloadFilesfromDropbox");
                client.Timeout = -1;
                var request = new RestSharp.RestRequest(RestSharp.Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", BodyReq, RestSharp.ParameterType.RequestBody);
                // The call is synchronous, so the action blocks until the remote service answers.
                RestSharp.IRestResponse respnse = client.Execute(request);
                 string ResponseCont= respnse.Content.ToString();

                Dropboxfiledownresp txtresp = new Dropboxfiledownresp();
                // The reply must be JSON with a base64string field. Its bytes are read as UTF-8
                // and returned as the HTML text. A missing field or bad Base64 throws out of the
                // action, since nothing here catches it.
                txtresp = Newtonsoft.Json.JsonConvert.DeserializeObject<Dropboxfiledownresp>(ResponseCont);
                string Base64String = txtresp.base64string;
                byte[] data = Convert.FromBase64String(Base64String);
                string decodedString = Encoding.UTF8.GetString(data);

                response.ErrorMessage = "";
                response.HtmlString = decodedString;
            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CreateMailFolder")]
        public HttpResponseMessage CreateMailFolder(CreateFolderReq createFolderReq)
        {

            CreateFolderResp response = new CreateFolderResp();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (createFolderReq.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (createFolderReq.EmailID == null)
                    user = createFolderReq.userid;
                else if (createFolderReq.EmailID == "") user = createFolderReq.userid;
                else user = createFolderReq.EmailID;
                UserAuthentication login = new UserAuthentication();
                // The folder path is passed as given. Unlike move and delete, no inbox table is
                // looked up first.
                login.CreateMailFolder(user, createFolderReq.Folderpath);
                UserAuthentication ua = new UserAuthentication();
                string Msg = "";

                // The path is appended right after "Folder Name" with no separator; for example,
                // "Work" logs as "...Folder NameWork".
                Msg = "CreateMailFolder API Called Folder Name" + createFolderReq.Folderpath;
                
                ua.SaveIPLogs(user, "CreateMailFolder", "", Msg, "", "");
                // "Created" is set once CreateMailFolder returns without throwing; the method's
                // result is not read.
                response.Message = "Created";
                response.ErrorMessage = "";
            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/MoveMailFolder")]
        public HttpResponseMessage MoveMailFolder(MoveFolderReq moveFolder)
        {

            MoveFolderResp response = new MoveFolderResp();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (moveFolder.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (moveFolder.EmailID == null)
                    user = moveFolder.userid;
                else if (moveFolder.EmailID == "") user = moveFolder.userid;
                else user = moveFolder.EmailID;

                UserAuthentication loginobjNew = new UserAuthentication();
                DataTable dt1 = new DataTable();
                dt1 = loginobjNew.GetUseridEmailCredentials(user);
                // The mailbox's inbox table is looked up first, and a mailbox with no credential
                // row throws here.
                string tablename = dt1.Rows[0]["inboxtable"].ToString();

                UserAuthentication login = new UserAuthentication();
                // The old and new paths are passed unchanged, together with the inbox table.
                login.MoveMailFolder(user,moveFolder.Oldfolderpath, moveFolder.Newfolderpath, tablename);
                UserAuthentication ua = new UserAuthentication();
                string Msg = "";

                // The log message records both the old and the new path, so the move can be traced
                // afterwards.
                Msg = "MoveMailFolder API Called Old Folder Name:" + moveFolder.Oldfolderpath + " With NewPath:" + moveFolder.Newfolderpath;
                
                ua.SaveIPLogs(user, "MoveMailFolder", "", Msg, "", "");
                response.Message = "Shifted..";
                response.ErrorMessage = "";
            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DeleteMailFolder")]
        public HttpResponseMessage DeleteMailFolder(CreateFolderReq createFolderReq)
        {

            // Folder deletion reuses the create-folder request type and the move-folder response
            // type.
            MoveFolderResp response = new MoveFolderResp();

            var identity = (ClaimsIdentity)User.Identity;
            var roles = identity.Claims
                        .Where(c => c.Type == ClaimTypes.Role)
                        .Select(c => c.Value);

            if (createFolderReq.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string user = "";
                if (createFolderReq.EmailID == null)
                    user = createFolderReq.userid;
                else if (createFolderReq.EmailID == "") user = createFolderReq.userid;
                else user = createFolderReq.EmailID;

                UserAuthentication loginobjNew = new UserAuthentication();
                DataTable dt1 = new DataTable();
                dt1 = loginobjNew.GetUseridEmailCredentials(user);
                string tablename = dt1.Rows[0]["inboxtable"].ToString();

                UserAuthentication login = new UserAuthentication();
                // Deletes the named folder from the mailbox's inbox table. "Deleted.." is reported
                // only if this call does not throw.
                login.DeleteMailFolder(user,createFolderReq.Folderpath,tablename);
                UserAuthentication ua = new UserAuthentication();
                string Msg = "";

                Msg = "DeleteMailFolder API Called Delete Folder Name:" + createFolderReq.Folderpath;
                
                ua.SaveIPLogs(user, "DeleteMailFolder", "", Msg, "", "");
                response.Message = "Deleted..";
                response.ErrorMessage = "";
            }
            else
            {
                response.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, response);

        }

    }
}
