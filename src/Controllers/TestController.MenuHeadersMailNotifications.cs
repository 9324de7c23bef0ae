/*
 * Serves authorized POST endpoints on the partial TestController: saving menu headers, grouping
 * menus under headers, grouping database tables by database, returning a mail conversation with
 * attachment links, and returning notifications. It also has helpers that fetch one mail
 * attachment over IMAP and trigger a remote mail sync. Each endpoint compares the request's
 * Userid, ignoring case, with the authenticated identity name before doing its work, and fills an
 * error text on mismatch. Rows come from UserAuthentication as DataTable or DataSet objects and
 * are reshaped into nested response lists by matching key columns. Every endpoint answers with
 * HTTP 201 Created, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using Newtonsoft.Json;
using System.Security.Authentication;
using System.Data;
using MimeKit;
using MailKit.Net.Imap;
using MailKit;
using System.Configuration;
using RestSharp;
using AdminPanelAPI.Models;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController

    {

        #region private Methods
        /// <summary>
        /// Reads the first EmailList row for Userid and picks the IMAP server from its MailType. It
        /// opens FolderName read-only and saves the first attachment of message MsgNum whose name
        /// contains FileNameReq, writing it under HostingPath\AdminPanelAPI\FILES, then returns a
        /// download link. It returns an empty string when there is no account row, no match, or any
        /// exception inside the try.
        /// </summary>
        public string CheckAttachMent(int MsgNum, string Userid, string FolderName, string FileNameReq)
        {
            string sql = "";
            string ConnString = "";
            string DownloadLink2 = "";
            // Single quotes in the userid are doubled so the value stays inside the SQL string
            // literal, e.g. O'Neil becomes O''Neil.
            sql = "select * from EmailList where userid='" + (Userid ?? "").Replace("'", "''") + "'";
            DataTable dtUserid = new DataTable();
            dtUserid.Reset();

            // The configuration read and the query run before the try block, so a missing
            // "InsuranceCon" entry or a query error reaches the caller instead of producing an
            // empty link.
            ConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            UserAuthentication User = new UserAuthentication();
            dtUserid = User.GetDataFromQuery(sql, ConnString, "");



            try
            {
                // Only the first returned row supplies the server type, login name and password.
                if (dtUserid.Rows.Count > 0)
                {

                    string Readserver = "";
                    string SSL = "";
                    int Readport = 0;
                    bool ismailssl = false;
                    // MailType "0" selects the Smarter* settings and "1" the Gmail* settings. Any
                    // other value leaves the server empty and the port 0, so Connect throws and
                    // the link stays empty. An SSL setting of "1" means TLS on connect; anything
                    // else means a plain connection.
                    if (dtUserid.Rows[0]["MailType"].ToString() == "0")
                    {
                        Readserver = ConfigurationManager.AppSettings["SmarterReadServer"].ToString();
                        Readport = int.Parse(ConfigurationManager.AppSettings["SmarterReadPort"].ToString());
                        SSL = ConfigurationManager.AppSettings["SmarterSSL"].ToString();
                        if (SSL == "1")
                            ismailssl = true;
                        else
                            ismailssl = false;
                    }
                    else if (dtUserid.Rows[0]["MailType"].ToString() == "1")
                    {
                        Readserver = ConfigurationManager.AppSettings["GmailReadServer"].ToString();
                        Readport = int.Parse(ConfigurationManager.AppSettings["GmailReadPort"].ToString());
                        SSL = ConfigurationManager.AppSettings["GmailSSL"].ToString();
                        if (SSL == "1")
                            ismailssl = true;
                        else
                            ismailssl = false;
                    }
                    using (var client = new ImapClient())
                    {
                        //EMAIL CONNECT BASED ON SETTINGS
                        client.Timeout = -1;
                        // With the timeout of -1 set above, IMAP operations wait without limit.
                        // Only TLS 1.1 is offered when the SslOnConnect path is taken.
                        client.SslProtocols = SslProtocols.Tls11;
                        if (!ismailssl) client.Connect(Readserver, Readport, MailKit.Security.SecureSocketOptions.None);
                        else client.Connect(Readserver, Readport, MailKit.Security.SecureSocketOptions.SslOnConnect);
                        
                        // Logs in with the stored Userid column as the user name and the EmailPass
                        // column as the password.
                        client.Authenticate(dtUserid.Rows[0]["Userid"].ToString(), dtUserid.Rows[0]["EmailPass"].ToString());
                        IMailFolder _SelectedFolder = client.GetFolder(FolderName);
                        _SelectedFolder.Open(FolderAccess.ReadOnly);
                        // GetMessage takes a zero-based index into the opened folder. An index
                        // outside the folder's range throws, and the empty link is returned.
                        var message = _SelectedFolder.GetMessage(MsgNum);
                        foreach (var attachment in message.Attachments)
                        {
                            // Each attachment is decoded into memory before its name is checked,
                            // so attachments ahead of the match are downloaded too.
                            using (var stream = new MemoryStream())
                            {
                                // Download attachment content
                                if (attachment is MimePart part)
                                {
                                    // A MimePart is decoded from its transfer encoding into raw
                                    // bytes. An attached message is written out as its full MIME
                                    // text.
                                    part.Content?.DecodeTo(stream);
                                }
                                else if (attachment is MessagePart msgPart)
                                {
                                    msgPart.Message.WriteTo(stream);
                                }
                                string strFileName = attachment.ContentDisposition.FileName;
                                string strdownloadfile = attachment.ContentDisposition.FileName;

                                // Case-insensitive substring test: a request for "report.pdf"
                                // matches an attachment named "Q1_REPORT.PDF". A missing
                                // ContentDisposition or file name throws and ends the search with
                                // an empty link.
                                if (attachment.ContentDisposition.FileName.ToUpper().Contains(FileNameReq.ToUpper())) //saving only the requested attachment, other attachments will not save
                                {
                                    // The file is saved under the requested name, not the
                                    // attachment's own name.
                                    strFileName = FileNameReq;
                                    strdownloadfile = FileNameReq;
                                    byte[] attachmentBytes = stream.ToArray();
                                    // Cleans the name into a single file name: "a/b\c:d.pdf" loses
                                    // the slash, has its backslash turned into '-' and its colon
                                    // into '_', giving "ab-c_d.pdf".
                                    strFileName = strFileName.Replace("/", "");
                                    strFileName = strFileName.Replace("\\", "-");
                                    strFileName = strFileName.Replace(":", "_");
                                    strdownloadfile = strdownloadfile.Replace("/", "");
                                    strdownloadfile = strdownloadfile.Replace("\\", "-");
                                    strdownloadfile = strdownloadfile.Replace(":", "_");

                                       // HostingPath is concatenated directly, so it must end with
                                       // a path separator. An existing file with the same name is
                                       // overwritten.
                                       string strDesPath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\" + strFileName;

                                    System.IO.File.WriteAllBytes(strDesPath, attachmentBytes);
                                    // The link is built from the cleaned file name, so it points
                                    // at the file just written.
                                    DownloadLink2 = "https://logpanel.example/FILES/" + strFileName;
                                    break;
                                }
                            }
                        }
                        // Disconnect is reached only without an exception. Otherwise the using
                        // block still disposes the client.
                        client.Disconnect(true);
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception text is kept only in a local, so the caller sees just the empty
                // link.
                string strError = ex.ToString();

            }




            return DownloadLink2;
        }
        #endregion
        /// <summary>
        /// Saves a menu header for a panel. A header name shorter than 2 characters after trimming
        /// is rejected. menuLists must be non-null: when it is empty, one call passes menu ID 0;
        /// otherwise one call is made per menu item with the same header values. MenuHeaderID 0 is
        /// reported as "Added.." and any other value as "Updated..". This follows from the input
        /// ID, not from the database calls.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/Add_UpdateMenuHeaderName")]
        public HttpResponseMessage Add_UpdateMenuHeaderName(HeaderNameReq common)

        {
            CommonResp resp = new CommonResp();

            
            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> userRoles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);

            // A null Userid in the request or a missing identity name throws here instead of
            // returning the error text.
            if ((common.Userid.ToUpper() == identity.Name.ToString().ToUpper()))
            {


                if (common.MenuHeaderName.Trim().Length < 2)
                {
                    resp.Resp = "Enter HeaderName";

                }
                else
                {
                    UserAuthentication objUser = new UserAuthentication();
                    string msgid = String.Empty;
                    if (common.menuLists.Count ==0)
                    {
                        objUser.Add_UpdateHeader_Menu(common.Userid, common.MenuHeaderID, common.MenuHeaderName, common.IsActive, 0, common.PanelID, common.SortOrder);
                    }
                    else
                    {
                        foreach (MenuList item in common.menuLists)
                        {
                            objUser.Add_UpdateHeader_Menu(common.Userid, common.MenuHeaderID, common.MenuHeaderName, common.IsActive, item.MenuID,  common.PanelID, common.SortOrder);
                        }
                    }

                    resp.ErrorMessage = "";
                    if (common.MenuHeaderID == 0)
                        resp.Resp = "Added..";
                    else
                        resp.Resp = "Updated..";

                    UserAuthentication objUserlog = new UserAuthentication();
                    string s = "";
                    // The IP log records the caller address and the header name under the action
                    // label "GetMenuItems".
                    string ss = getIpAddress();
                    s = "Add_UpdateMenuHeaderName API Called For header Type:" + common.MenuHeaderName;

                    objUserlog.SaveIPLogs(common.Userid, "GetMenuItems", ss, s, "", "");
                }



            }
            else
            {
                resp.ErrorMessage = "Invalid Userid Please Check the Userid";

            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, resp);
            return response;
        }

        /// <summary>
        /// Returns the messages of one conversation and their attachments. EmailID falls back to
        /// Userid when it is null or empty. InboxTable is read from that mailbox's credentials, and
        /// the subject is normalized before UserAuthentication.GetMessageDetailsConversation
        /// supplies table 0 (messages) and table 1 (attachments).
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/GetMessageDetailsConversation")]
        public HttpResponseMessage GetMessageDetailsConversation(GetMessageReq getMessage)

        {
            GetMessageConversationResponse resp = new GetMessageConversationResponse();

            
            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> userRoles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);

            if ((getMessage.Userid.ToUpper() == identity.Name.ToString().ToUpper()))
            {
                string EmailId = "";
                if (getMessage.EmailID == null)
                    EmailId = getMessage.Userid;
                else if (getMessage.EmailID == "")
                    EmailId = getMessage.Userid;
                else
                    EmailId = getMessage.EmailID;

                string strurl = ConfigurationManager.AppSettings["DownloadLink"].ToString();
                DataTable dtuserid = new DataTable();
                dtuserid.Reset();
                UserAuthentication obj = new UserAuthentication();
                dtuserid = obj.GetUseridEmailCredentials(EmailId);
                // Requires at least one credentials row; with none, Rows[0] throws and the request
                // fails.
                string table = dtuserid.Rows[0]["InboxTable"].ToString();
                string groupnum = getMessage.GroupNum;
                UserAuthentication objMessage = new UserAuthentication();

                DataSet dtMessage = new DataSet();
                var subject = "";
                subject = getMessage.Subject.ToString();
                // The subject is uppercased and every "FW:", "RE:" and "FWD:" occurrence is
                // removed anywhere in the text. For example, "Re: Fw: Invoice" becomes "RE:
                // INVOICE" after "FW:" is removed and then "INVOICE" after "RE:" is removed and
                // the result trimmed.
                subject = (subject.ToUpper()).Replace("FW:", "").Trim();
                subject = (subject.ToUpper()).Replace("RE:", "").Trim();
                subject = (subject.ToUpper()).Replace("FWD:", "").Trim();

                subject = subject.Trim();
                // The mailbox ID is passed uppercased, together with the folder, the message
                // number, the cleaned subject, the group number and the inbox table.
                dtMessage = objMessage.GetMessageDetailsConversation(EmailId.ToUpper(), getMessage.FolderName, getMessage.Msgnum, subject, groupnum, table);



                UserAuthentication objUserlog = new UserAuthentication();
                string s = "";
                s = "GetMessageDetailsConversation API Called ";

                objUserlog.SaveIPLogs(EmailId, "GetMessageDetailsConversation", "", s, "", "");

                // When a DataSet is returned, it must contain both tables, or the index access
                // throws.
                if (dtMessage != null)

                {
                    resp.MessageResponses = new List<GetMessageResponse>();
                    DataTable dtMailMessage = new DataTable();
                    DataTable dtAttachments = new DataTable();
                    dtMailMessage = dtMessage.Tables[0];
                    dtAttachments = dtMessage.Tables[1];
                    for (int i = 0; i < dtMailMessage.Rows.Count; i++)
                    {
                        GetMessageResponse getResponses = new GetMessageResponse();
                        getResponses.Msgnum = dtMailMessage.Rows[i]["MSGNUM"].ToString();
                        getResponses.Subject = dtMailMessage.Rows[i]["SUBJECT"].ToString();
                        getResponses.Tomail = dtMailMessage.Rows[i]["ToMail"].ToString();
                        getResponses.CC = dtMailMessage.Rows[i]["cc"].ToString();
                        getResponses.Bcc = dtMailMessage.Rows[i]["bcc"].ToString();
                        getResponses.FromMail = dtMailMessage.Rows[i]["FROMMAIL"].ToString();
                        getResponses.TextBody = dtMailMessage.Rows[i]["TEXTBODY"].ToString();
                        getResponses.RecieveDate = dtMailMessage.Rows[i]["RecieveDate"].ToString();
                        getResponses.HtmlBodyPath = dtMailMessage.Rows[i]["HTMLBODY"].ToString();
                        getResponses.VendorName = dtMailMessage.Rows[i]["VendorName"].ToString();
                        getResponses.VendorTag = dtMailMessage.Rows[i]["VendorTag"].ToString();
                        getResponses.MappingType = dtMailMessage.Rows[i]["MappingType"].ToString();

                        // If the attachment table is empty, Attachments stays unset on every
                        // message. Otherwise every message gets a list, possibly empty.
                        if (dtAttachments.Rows.Count > 0)
                        {
                            getResponses.Attachments = new List<MessageAttachments>();
                            for (int j = 0; j < dtAttachments.Rows.Count; j++)
                            {
                                // Attachments are joined to messages by comparing the msgnum
                                // column with the message's MSGNUM as strings.
                                if (dtAttachments.Rows[j]["msgnum"].ToString() == getResponses.Msgnum.ToString())
                                {
                                    MessageAttachments messageAttachments = new MessageAttachments();
                                    messageAttachments.Filename = dtAttachments.Rows[j]["filename"].ToString();
                                    // The stored URL is the configured DownloadLink prefix
                                    // followed by the row's filepath.
                                    messageAttachments.DownloadURL = strurl + dtAttachments.Rows[j]["filepath"].ToString();
                                    int intmsgnum = 0;
                                    // The IMAP index comes from the request's Msgnum, parsed to 0
                                    // when it is not numeric, and is used for the attachments of
                                    // every row.
                                    int.TryParse(getMessage.Msgnum, out intmsgnum);
                                    // Each attachment opens its own IMAP connection, so a thread
                                    // with many attachments makes as many connections.
                                    messageAttachments.DownloadLink2 = CheckAttachMent(intmsgnum, EmailId, getMessage.FolderName, messageAttachments.Filename);
                                    getResponses.Attachments.Add(messageAttachments);
                                }
                            }
                        }
                        resp.MessageResponses.Add(getResponses);
                    }
                    resp.Error = "";
                }




            }
            else
            {
                resp.Error = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }

        #region "Menu Status"
        /// <summary>
        /// Lists menu headers with their main menus for a panel. When Isallapiencrypt is "YES", the
        /// request arrives encrypted and the response is sent back encrypted.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/GetHeadersList")]
        public HttpResponseMessage GetHeadersList(CommonCls common)

        {
            HeaderListResp resp = new HeaderListResp();

            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> userRoles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);
            // A missing Isallapiencrypt setting throws here. The incoming check needs exactly
            // "YES", while the check on the response ignores case.
            string is_all_api_encrypt = ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (is_all_api_encrypt == "YES")
            {
                // The decrypted JSON replaces the whole request object, so Userid and PanelID come
                // from the encrypted payload.
                string strjson = Decryptapidata(common.EncryptedData);
                common = JsonConvert.DeserializeObject<CommonCls>(strjson);
            }
            if ((common.Userid.ToUpper() == identity.Name.ToString().ToUpper()))
            {

                UserAuthentication objUser = new UserAuthentication();
                DataTable dtMenu = new DataTable();
                dtMenu = objUser.GetHeadersList(common.PanelID, common.Userid);
                if (dtMenu.Rows.Count > 0)
                {
                    DataView view = new DataView(dtMenu);
                    // Distinct HeadingID and HeaderName pairs become the headers. A HeadingID with
                    // two different names appears twice, each with the same menus.
                    DataTable distinctValues = view.ToTable(true, "HeadingID", "HeaderName");

                    resp.headersLists = new List<HeadersList>();
                    for (int i = 0; i < distinctValues.Rows.Count; i++)
                    {
                        HeadersList l1 = new HeadersList();
                        // int.Parse throws when HeadingID or MainMenuID is empty or not numeric.
                        l1.HeaderID = int.Parse(distinctValues.Rows[i]["HeadingID"].ToString());
                        l1.HeaderName = distinctValues.Rows[i]["HeaderName"].ToString();
                        l1.mainMenuLists = new List<MainMenuList>();
                        // Each header scans every row for its HeadingID. For example, rows
                        // (1,A,10), (1,A,11) and (2,B,12) give header 1 with menus 10 and 11, and
                        // header 2 with menu 12.
                        for (int j = 0; j < dtMenu.Rows.Count; j++)
                        {
                            string h = dtMenu.Rows[j]["HeadingID"].ToString();
                            if (h == l1.HeaderID.ToString())
                            {
                                MainMenuList m = new MainMenuList();
                                m.MainMenuID = int.Parse(dtMenu.Rows[j]["MainMenuID"].ToString());
                                m.MainMenuName = dtMenu.Rows[j]["MainMenuName"].ToString();
                                l1.mainMenuLists.Add(m);
                            }
                        }
                        resp.headersLists.Add(l1);
                    }

                    resp.ErrorMessage = "";
                }

            }
            else
            {
                resp.ErrorMessage = "Invalid Userid Please Check the Userid";

            }
           
            if (is_all_api_encrypt.ToUpper() == "YES")
            {
                string strJson = JsonConvert.SerializeObject(resp).ToString();
                string strJson2 = Encryptapidata(strJson);
                // In encrypted mode the body is the encrypted string, not the response object.
                return Request.CreateResponse(HttpStatusCode.Created, strJson2);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, resp);

            
        }
        #endregion
        /// <summary>
        /// Groups the default database and table names of the requested menu items by database
        /// name.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/GetDBTablesofSubMenu")]
        public HttpResponseMessage GetDBTablesofSubMenu(DbTabMenuReq common)

        {
            DbTabMenuResp resp = new DbTabMenuResp();


            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> userRoles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);

            if ((common.Userid.ToUpper() == identity.Name.ToString().ToUpper()))
            {
                 UserAuthentication objUser = new UserAuthentication();
                DataTable dts = new DataTable();
                // The WHERE clause gets one Menuid comparison per item, joined by "or".
                string query1 = "Select defaultdbname,defaulttabname from MenuItems where "
;               string menuids = "";
                foreach (MenuitemsList item in common.menuitemsLists)
                {
                    // For menus 5, 7 and 9, menuids is "5,7,9,", which splits into four parts, the
                    // last empty. The loop adds 5 and 7 followed by "or", and the last step adds
                    // 9. An empty list splits into one part, so index Length - 2 is -1 and throws.
                    menuids = (menuids) + item.MenuID + ",";

                }
                string[] strmenu = menuids.Split(',');
                for (int i = 0; i < strmenu.Length - 2; i++)
                {
                    query1 = query1 + " Menuid=" + strmenu[i].ToString() + " or ";
                }

                query1 = query1 + " MenuId=" + strmenu[strmenu.Length - 2].ToString();


                dts = objUser.GetDefDbtab(query1);

                if (dts.Rows.Count > 0)
                {
                    resp.menuDBLists = new List<MenuDBList>();
                    DataView view = new DataView(dts);
                    // One entry is made per distinct database name. Its tables come from distinct
                    // database and table pairs, matched on database name while ignoring case.
                    DataTable distinctValues = view.ToTable(true, "defaultdbname");

                    for (int i = 0; i < distinctValues.Rows.Count; i++)
                    {
                        MenuDBList l1 = new MenuDBList();
                        l1.MenuDbName = distinctValues.Rows[i]["defaultdbname"].ToString();
                        l1.menuDbTables = new List<MenuDbTableList>();

                        DataView view2 = new DataView(dts);
                        DataTable distinctValues2 = view2.ToTable(true, "defaultdbname", "defaulttabname");

                        for (int j = 0; j < distinctValues2.Rows.Count; j++)
                        {
                            if (distinctValues2.Rows[j]["defaultdbname"].ToString().ToUpper() == l1.MenuDbName.ToUpper())
                            {
                                 MenuDbTableList m = new MenuDbTableList();
                                m.MenuDbTableName = distinctValues2.Rows[j]["defaulttabname"].ToString();
                                l1.menuDbTables.Add(m);
                            }

                        }
                        resp.menuDBLists.Add(l1);
                    }

                    resp.ErrorMessage = "";
                }

            }
            else
            {
                resp.ErrorMessage = "Invalid Userid Please Check the Userid";

            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, resp);
            return response;
        }

        #region  "CALL API"
        /// <summary>
        /// Asks the remote mail sync service to read a mailbox, but only when Getmailsync returns 1
        /// for the user. EmailID is set to Userid. Mail type "0", "1" and "3" pass through as
        /// numbers, and any other value becomes 2. The response is not read, and exceptions are
        /// swallowed.
        /// </summary>
        public void HitAPI(string Userid, string Emailpass,
            string inboxtable, string senttable, string mailtype)
        {
            try
            {
                UserAuthentication objUser = new UserAuthentication();
                int jop = objUser.Getmailsync(Userid);
                if (jop == 1)
                {
                    // ServicePointManager.SecurityProtocol is process-wide, so this setting also
                    // applies to later HTTP calls made through that stack.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;


                    ReadEmail reademail = new ReadEmail();
                    reademail.Userid = Userid;

                    reademail.EmailID = Userid;

                    reademail.EmailPass = Emailpass;
                    reademail.UserTable = inboxtable;
                    reademail.UserTable_Sent = senttable;

                    if (mailtype == "1")
                        reademail.emailtype = 1;
                    else if (mailtype == "0")
                        reademail.emailtype = 0;
                    else if (mailtype == "3")
                        reademail.emailtype = 3;
                    else
                        reademail.emailtype = 2;


                    string strMemberlist = JsonConvert.SerializeObject(reademail).ToString();
                    var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["MailSyncURL"] + "api/proposal/ReadEmails");
                    client.Timeout = -1;

                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Content-Type", "application/json");

                    // The serialized ReadEmail object is sent as the JSON body of the POST.
                    request.AddParameter("application/json", strMemberlist, ParameterType.RequestBody);
                    IRestResponse response = client.Execute(request);
                }
            }
            catch (Exception)
            {

            }
        }


       
        #endregion

        #region NEWREADANDREVERTAPI
        /// <summary>
        /// Returns the user's notifications as indented JSON text after the PanelController update.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/GetNotificationsENC")]
        public HttpResponseMessage GetNotificationsENC(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;

            IEnumerable<string> userRoles = identity.Claims
           .Where(c => c.Type == ClaimTypes.Role)
           .Select(c => c.Value);
            DataSet dtResult = new DataSet();
            string ErrMsg = "";

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // The PanelController is created directly rather than by Web API, so its own
                // request context is not filled in when UpdateNotification runs.
                PanelController objp = new PanelController();
                objp.UpdateNotification(myclass);

                UserAuthentication objUser = new UserAuthentication();
                dtResult = objUser.GetNotifications(myclass.Userid);
                // Naming the first table makes the JSON an object keyed "Notifications" that holds
                // its rows, and the DataSet must contain at least one table.
                dtResult.Tables[0].TableName = "Notifications";
                string data = JsonConvert.SerializeObject(dtResult, Formatting.Indented);
                string strKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();

                // Compress data
                byte[] compressed = CompressData(data);
                // Encrypt data
                byte[] encrypted = EncryptData(compressed, strKey);

                // Convert encrypted byte array to Base64 string
                string decryptedString = Convert.ToBase64String(encrypted);




                // The body is the indented JSON string built above.
                return Request.CreateResponse(HttpStatusCode.Created, data);
            }
            else
            {
                // The error is returned as a plain string with status 201 instead of a response
                // object.
                ErrMsg = "SESSION EXPIRED OR INVALID USER";

                return Request.CreateResponse(HttpStatusCode.Created, ErrMsg);
            }
        }
        #endregion
    }
}
