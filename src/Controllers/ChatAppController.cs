/*
 * Serves the chat app's POST endpoints and wraps every JSON body in one transport envelope. The
 * client's EncryptedData string is Base64-decoded, AES-decrypted with the configured PrivateKey
 * and gunzipped, then deserialised into a request model. The reply object goes back through the
 * same steps in reverse. Most routes first compare the user id inside the payload with the
 * authenticated identity name, ignoring case, and only then call the data classes
 * UserAuthentication or ChatDB, whose DataSets the handlers read by table position and column
 * name. Decompress, DecryptData, CompressData and EncryptData are shared by every route, so client
 * and server must use the same key, IV and gzip framing. Outcomes are mostly reported inside the
 * encrypted payload rather than through the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using Newtonsoft.Json;
using System.Configuration;
using AdminPanelAPI.Models;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Text;
using System.Data;
using RestSharp;

namespace AdminPanelAPI.Controllers
{
    /// <summary>
    /// Web API controller whose actions each carry an explicit route. It holds no fields, so every
    /// request creates its own UserAuthentication or ChatDB object and reads PrivateKey from
    /// configuration again. Most actions carry the same Authorize role list. GetPageContent and
    /// Signup have none.
    /// </summary>
    public class ChatAppController : ApiController
	{

        /// <summary>
        /// Returns the caller's profile as a tree of sections, nested tabs and field items. The
        /// decrypted JSON is read as MyClass, and only its Userid is used; it must match the
        /// signed-in name.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/GetUserProfile")]
        public HttpResponseMessage GetUserProfile(EncData encreq)
        {
            // The identity name is the login that the payload's Userid is compared with further
            // down.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            EncData encRespo = new EncData();

            // Base64 encoded data from the incoming request
            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            // FromBase64String throws on text that is not valid Base64. No step in this method
            // catches exceptions, so malformed input ends the request with a server error instead
            // of an encrypted reply.
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            MyClass MyCls = new MyClass();
            // The instance created on the previous line is replaced by the deserialised object.
            MyCls = JsonConvert.DeserializeObject<MyClass>(decresponse);

            DataSet ds = new DataSet();
            Models.ChatApp.ProfileResponse resp = new Models.ChatApp.ProfileResponse();


            // Both sides are upper-cased, so "abc" and "ABC" count as the same user. A mismatch
            // skips all database work, and the reply carries only ErrorMsg.
            if (MyCls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication obj = new UserAuthentication();
                // The tables are read by position below: 0 holds field definitions (GroupName,
                // nestedtab, colname, Fieldid, Fieldname, FieldType), 1 holds the user's own row,
                // 2 lists section names and 3 lists nested tabs with their GroupName.
                ds = obj.mobileprofiledata(MyCls.Userid);
                // Only the table count is tested. Once any table is present, the loops expect
                // tables 0 to 3 to exist and table 1 to have at least one row.
                if (ds.Tables.Count > 0)
                {
                    resp.ProfileSections = new List<Models.ChatApp.ProfileSection>();
                    // Each row of table 2 becomes one section, in the table's row order.
                    for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                    {
                        Models.ChatApp.ProfileSection Profsections = new Models.ChatApp.ProfileSection();
                        Profsections.SectionName = ds.Tables[2].Rows[i]["GroupName"].ToString();
                        Profsections.nestedsections = new List<Models.ChatApp.NestedSection>();

                        // Clone copies only the schema, so nestedsecdt starts empty and receives
                        // only the tab rows whose GroupName equals this section's name.
                        DataTable nestedsecdt = ds.Tables[3].Clone();
                        // The filter compares GroupName with the section name as a quoted literal
                        // in a DataTable.Select expression.
                        foreach (DataRow drcon in ds.Tables[3].Select("GroupName='" + Profsections.SectionName + "'"))
                            nestedsecdt.ImportRow(drcon);

                        for (int j = 0; j < nestedsecdt.Rows.Count; j++)
                        {
                            Models.ChatApp.NestedSection nestedsection = new Models.ChatApp.NestedSection();
                            nestedsection.Nestedsectionname = nestedsecdt.Rows[j]["Nestedtab"].ToString();
                            nestedsection.items = new List<Models.ChatApp.ItemData>();

                            // Items are filtered on both the section name and the tab name, so a
                            // field is listed under a tab only when both columns match that tab's
                            // section and name.
                            DataTable Itemdt = ds.Tables[0].Clone();
                            foreach (DataRow drcon in ds.Tables[0].Select("GroupName='" + Profsections.SectionName + "' and nestedtab='" + nestedsection.Nestedsectionname + "'"))
                                Itemdt.ImportRow(drcon);

                            for (int k = 0; k < Itemdt.Rows.Count; k++)
                            {
                                // colname names the column of the user row in table 1 that holds
                                // this field's value. For example, a field whose colname is Mobile
                                // takes its value from Tables[1].Rows[0]["Mobile"].
                                string Colname = Itemdt.Rows[k]["colname"].ToString();

                                Models.ChatApp.ItemData iteminfo = new Models.ChatApp.ItemData();
                                // Fieldid must be numeric text. Any other value makes int.Parse
                                // throw.
                                iteminfo.ItemID = int.Parse(Itemdt.Rows[k]["Fieldid"].ToString());
                                iteminfo.ItemName = Itemdt.Rows[k]["Fieldname"].ToString();
                                iteminfo.ItemType = Itemdt.Rows[k]["FieldType"].ToString();
                                // IMAGE fields ignore colname and always read the fixed profimgurl
                                // column. The comparison is case-insensitive, so "image" and
                                // "Image" match too.
                                if (iteminfo.ItemType.ToUpper() == "IMAGE")
                                    iteminfo.ItemValue = ds.Tables[1].Rows[0]["profimgurl"].ToString();
                                else
                                    iteminfo.ItemValue = ds.Tables[1].Rows[0][Colname].ToString();
                                nestedsection.items.Add(iteminfo);
                            }

                            Profsections.nestedsections.Add(nestedsection);
                        }

                        resp.ProfileSections.Add(Profsections);
                    }

                }
                else
                {
                    resp.ErrorMsg = "Some Error Occured";
                }
            }
            else {
                resp.ErrorMsg = "Invalid Userid Please Check the Userid";
            }


            // The success tree and the error-only object are serialised the same way. On either
            // error path ProfileSections is left unset and only ErrorMsg carries information.
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            // Message is "Success" even when resp holds an ErrorMsg, so the client must decrypt
            // the payload to learn the outcome.
            encRespo.Message = "Success";
            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }

        /// <summary>
        /// Writes the submitted field values into the caller's Staff row, using one UPDATE
        /// statement built from the profile field definitions after the same user-id match.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/Updateprofile")]
        public HttpResponseMessage Updateprofile(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            EncData encRespo = new EncData();

            // Base64 encoded data from the incoming request
            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.UpdateprofileRequest MyCls = new Models.ChatApp.UpdateprofileRequest();
            MyCls = JsonConvert.DeserializeObject<Models.ChatApp.UpdateprofileRequest>(decresponse);

            CommonResp CommonResp = new CommonResp();
            if (MyCls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication obj = new UserAuthentication();
                string UpdateQry = "Update insurance.dbo.Staff set ";
                DataSet ds = new DataSet();
                // The profile DataSet is loaded here only so that table 0 can map each FieldID to
                // its column name.
                ds = obj.mobileprofiledata(MyCls.Userid);

                // Each entry in Fieldsdata appends one col='value' pair followed by a comma.
                foreach (Models.ChatApp.ProfileRequest prof in MyCls.Fieldsdata)
                {
                    DataTable dt = ds.Tables[0].Clone();
                    // Fieldid is compared as a quoted value. An id with no matching row leaves dt
                    // empty, and the Rows[0] access on the next line then throws.
                    foreach (DataRow drcon in ds.Tables[0].Select("Fieldid='" + prof.FieldID + "'"))
                        dt.ImportRow(drcon);

                    // A field mapped to the USERID column is skipped, so the column used in the
                    // WHERE clause is left as it is. Every single quote in a value is doubled and
                    // null becomes empty text. For example, O'Neil is written as 'O''Neil'.
                    if (dt.Rows[0]["colname"].ToString().ToUpper() != "USERID")
                        UpdateQry = UpdateQry + dt.Rows[0]["colname"].ToString() + "='" + (prof.FieldValue ?? "").Replace("'", "''") + "',";
                }
                // Drops the last character, which is the trailing comma after the final pair:
                // "...set Mobile='98'," becomes "...set Mobile='98'". If no pair was appended, the
                // character removed is the space after set.
                UpdateQry = UpdateQry.Substring(0, UpdateQry.Length - 1);
                // Adds the row filter, with quotes doubled in the user id, giving for example:
                // Update insurance.dbo.Staff set Mobile='98' Where Userid='u1'.
                UpdateQry = UpdateQry + " Where Userid='" + MyCls.Userid.Replace("'", "''") + "'";
                // The finished statement is handed to UpdateBillseries. Its result is not
                // inspected, so Success is reported whenever no exception occurs.
                obj.UpdateBillseries(UpdateQry);

                CommonResp.ErrorCode = 0;
                CommonResp.ErrorMessage = "";
                CommonResp.Response = "Success";

            }
            else
            {
                CommonResp.ErrorMessage = "Invalid Userid Please Check the Userid";
                // The mismatch case puts ErrorCode 500 inside the payload while the HTTP status
                // stays 201.
                CommonResp.ErrorCode = 500;
            }


            string jsonResponse = JsonConvert.SerializeObject(CommonResp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            encRespo.Message = "Success";
            HttpResponseMessage httpResponse = Request.CreateResponse(HttpStatusCode.Created, encRespo);
            return httpResponse;
        }

        /// <summary>
        /// Returns the CHAT content of a named page as a list of components, each with optional
        /// image items. The route carries no Authorize attribute and compares no user id; only
        /// PageName from the payload is used.
        /// </summary>
        [HttpPost]
        [Route("api/Chat/GetPageContent")]
        public HttpResponseMessage GetPageContent(EncData encreq)
        {
            EncData encRespo = new EncData();

            // Base64 encoded data from the incoming request
            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            MyClass MyCls = new MyClass();
            MyCls = JsonConvert.DeserializeObject<MyClass>(decresponse);

            Models.ChatApp.PageContentResp resp = new Models.ChatApp.PageContentResp();

            DataSet ds = new DataSet();
            UserAuthentication obj = new UserAuthentication();
            // GetChatPageData receives the fixed key "CHAT" and the page name. Table 0 lists
            // components, and table 1 holds image rows linked to them by LinkID.
            ds = obj.GetChatPageData("CHAT", MyCls.PageName);
            // A null DataSet leaves components unset, so the client receives a response object
            // with no component list.
            if (ds != null)
            {
                resp.components = new List<Models.ChatApp.ComponentType>();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Models.ChatApp.ComponentType ComponentType = new Models.ChatApp.ComponentType();

                    // ComponentName and Heading both come from the ItemType column. ImageURL is
                    // always empty at component level; images are carried only by the items.
                    ComponentType.ComponentName = ds.Tables[0].Rows[i]["ItemType"].ToString();
                    ComponentType.Heading = ds.Tables[0].Rows[i]["ItemType"].ToString();
                    ComponentType.ImageURL = "";
                    // SortOrder must be numeric text. It is copied for the client, and the list
                    // itself keeps the table's row order.
                    ComponentType.SortOrder = int.Parse(ds.Tables[0].Rows[i]["SortOrder"].ToString());
                    ComponentType.SubHeading = ds.Tables[0].Rows[i]["SubHeading"].ToString();
                    ComponentType.Text = ds.Tables[0].Rows[i]["BodyContent"].ToString();

                    string ItemID = ds.Tables[0].Rows[i]["ItemID"].ToString();
                    ComponentType.Items = new List<Models.ChatApp.ComponentItems>();
                    // An empty ItemID means the component has no linked images. Otherwise each
                    // table 1 row whose LinkID equals the ItemID becomes an item that carries only
                    // an image URL.
                    if (ItemID.Length > 0)
                    {
                        DataTable dt = ds.Tables[1].Clone();
                        foreach (DataRow drcon in ds.Tables[1].Select("LinkID='" + ItemID + "'"))
                            dt.ImportRow(drcon);

                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            Models.ChatApp.ComponentItems items = new Models.ChatApp.ComponentItems();
                            items.Heading = "";
                            items.ImageURL = dt.Rows[j]["itemImgURL"].ToString();
                            items.SubHeading = "";
                            items.Text = "";

                            ComponentType.Items.Add(items);
                        }
                    }

                    resp.components.Add(ComponentType);
                }

            }

            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            encRespo.Message = "Success";
            // The envelope is serialised by hand and sent as UTF-8 application/json with status
            // 200. The routes that let CreateResponse choose the formatter return 201 instead.
            string data = JsonConvert.SerializeObject(encRespo).ToString();


            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.OK);
            result.Content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");
            return result;
        }

        /// <summary>
        /// Registers a user in two round trips, keyed by EmailID. A request without a six-character
        /// OTP passes a freshly generated code to SignUp. A repeat request that carries the code
        /// asks SignUp to verify it. The route has no Authorize attribute.
        /// </summary>
        [HttpPost]
        [Route("api/Signup")]
        public HttpResponseMessage Signup(EncData ENCReq)
        {
            string req = ENCReq.EncryptedData;

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();

            string base64EncodedData = req;

            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(base64EncodedData);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            EncData ENCResp = new EncData();
            Models.ChatApp.SignUpReq SignReg = new Models.ChatApp.SignUpReq();
            SignReg = JsonConvert.DeserializeObject<Models.ChatApp.SignUpReq>(decresponse);
            CommonResp commonresp = new CommonResp();

            DataSet dtsignupcheck = new DataSet();
            UserAuthentication obj = new UserAuthentication();
            // Any row returned for the email means an account exists. The request stops there,
            // whatever OTP it carries.
            dtsignupcheck = obj.GetUserDetails(SignReg.EmailID);
            if (dtsignupcheck.Tables[0].Rows.Count > 0)
            {
                commonresp.ErrorCode = 1;
                commonresp.ErrorMessage = "User Already Exist";
                commonresp.Response = "User Already Exist";
            }
            else
            {
                // Pass and Confirmpass are compared with ordinal string equality before any OTP
                // handling takes place.
                if (SignReg.Pass == SignReg.Confirmpass)
                {
                    // Only the length decides the branch: exactly six characters means
                    // verification, and any other length, including empty, means a new code is
                    // issued.
                    if (SignReg.OTP.Length == 6)
                    {
                        // The third argument true marks this call as verification. ErrorCode "0"
                        // in the first result row means the code was accepted; any other value is
                        // reported as Invalid OTP.
                        dtsignupcheck = obj.SignUp(SignReg, SignReg.OTP.ToString(), true);
                        if (dtsignupcheck.Tables[0].Rows[0]["ErrorCode"].ToString() == "0")
                        {
                            commonresp.ErrorCode = 0;
                            commonresp.ErrorMessage = "";
                            commonresp.Response = "OTP Verified";

                            ChatDB Adobj = new ChatDB();
                            // After a successful verification, the client's DeviceToken is stored
                            // against the email through ChatDB.
                            Adobj.UpdateDeviceToken(SignReg.EmailID, SignReg.DeviceToken);
                        }
                        else
                        {
                            commonresp.ErrorCode = 1;
                            commonresp.ErrorMessage = "Invalid OTP";
                            commonresp.Response = "Invalid OTP";
                        }
                    }
                    else
                    {
                        int OTP = 0;
                        // Draws a code between 111111 and 999998; the range is worked out in
                        // GenerateOtp.
                        OTP = GenerateOtp(111111, 999999);
                        // The new code is passed with false. A non-zero ErrorCode from this call
                        // is reported to the client as an existing user.
                        dtsignupcheck = obj.SignUp(SignReg, OTP.ToString(), false);
                        if (dtsignupcheck.Tables[0].Rows[0]["ErrorCode"].ToString() == "0")
                        {
                            commonresp.ErrorCode = 0;
                            commonresp.ErrorMessage = "";
                            // The reply quotes the phone number from the request. This method
                            // itself contains no sending step.
                            commonresp.Response = "An Authentication Code has been Sent on " + SignReg.PhoneNumber;
                        }
                        else
                        {
                            commonresp.ErrorCode = 1;
                            commonresp.ErrorMessage = "User Already Exist";
                            commonresp.Response = "User Already Exist";
                        }

                    }
                }
                else
                {
                    commonresp.ErrorCode = 1;
                    commonresp.ErrorMessage = "Password Do Not Match";
                    commonresp.Response = "Password Do Not Match";
                }
            }
            string jsonResponse = JsonConvert.SerializeObject(commonresp, Formatting.Indented);

            // Compress the data
            byte[] compressedDataResp = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedDataResp, privateKey);

            // Convert encrypted data to Base64 string for transport
            ENCResp.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            ENCResp.Message = "Success";
            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.OK);
            // Same hand-built UTF-8 JSON content and status 200 as GetPageContent.
            result.Content = new StringContent(JsonConvert.SerializeObject(ENCResp).ToString(), System.Text.Encoding.UTF8, "application/json");
            return result;
        }

        /// <summary>
        /// Builds the caller's chat list after matching Userid with the signed-in name. Each
        /// conversation carries group or contact details and all of its messages. RecID from the
        /// request is passed to both history queries.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/ChatHistory")]
        public HttpResponseMessage ChatHistory(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            // Base64 encoded data from the incoming request
            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            DataSet dt = new DataSet();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);

            CommonCls CommonClss = new CommonCls();
            CommonClss = JsonConvert.DeserializeObject<CommonCls>(decresponse);
            Models.ChatApp.ChathistoryResp resp = new Models.ChatApp.ChathistoryResp();

            if (CommonClss.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                resp.chats = new List<Models.ChatApp.ChatList>();

                ChatDB obj = new ChatDB();
                // GetChatHistory gives one row per conversation. A null result is reported as "No
                // Chats".
                dt = obj.GetChatHistory(CommonClss.Userid, CommonClss.RecID);
                if (dt != null)
                {
                    DataSet dtnew = new DataSet();
                    // All messages are fetched once here and then split per conversation by
                    // ChatListID further down, rather than queried per conversation.
                    dtnew = obj.GetChatdata(CommonClss.Userid, CommonClss.RecID);
                    for (int i = 0; i < dt.Tables[0].Rows.Count; i++)
                    {
                        int Unread = 0;
                        bool groupcheck = false;
                        // bool.TryParse accepts only "True" or "False" text in any casing. Any
                        // other value leaves groupcheck false, so the row is treated as a
                        // one-to-one chat.
                        bool.TryParse(dt.Tables[0].Rows[i]["IsGroup"].ToString(), out groupcheck);

                        Models.ChatApp.ChatList chatlist_ = new Models.ChatApp.ChatList();
                        chatlist_.ChatListID = dt.Tables[0].Rows[i]["ChatListID"].ToString();
                        chatlist_.IsGroup = groupcheck;
                        chatlist_.GroupID = dt.Tables[0].Rows[i]["GroupID"].ToString();
                        // DateTime.Parse reads the stored value with the server's current culture.
                        // Every timestamp in this method is then rewritten in the fixed yyyy-MM-dd
                        // HH:mm:ss form.
                        chatlist_.LastChatTime = DateTime.Parse(dt.Tables[0].Rows[i]["LastMessageDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                        chatlist_.LastMessage = dt.Tables[0].Rows[i]["LastMessage"].ToString();

                        // A missing or non-numeric UNREADCNT gives 0 unread.
                        int.TryParse(dt.Tables[0].Rows[i]["UNREADCNT"].ToString(), out Unread);
                        if (groupcheck)
                        {
                            chatlist_.Name = dt.Tables[0].Rows[i]["GroupName"].ToString();
                            chatlist_.ProfImgurl = dt.Tables[0].Rows[i]["GroupIMGURL"].ToString();


                            chatlist_.GrpDetails = new Models.ChatApp.GroupDetails();
                            DataSet GrpData = new DataSet();
                            // GetGroupData returns the group header in table 0, row 0, and its
                            // members in table 1. A null result leaves GrpDetails present but
                            // empty.
                            GrpData = obj.GetGroupData(chatlist_.GroupID);
                            if (GrpData != null)
                            {
                                chatlist_.GrpDetails.Createdby = GrpData.Tables[0].Rows[0]["createdby"].ToString();
                                chatlist_.GrpDetails.Createdon = DateTime.Parse(GrpData.Tables[0].Rows[0]["createdon"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                                chatlist_.GrpDetails.GroupDescrip = GrpData.Tables[0].Rows[0]["groupdescription"].ToString();
                                chatlist_.GrpDetails.GroupName = GrpData.Tables[0].Rows[0]["Groupname"].ToString();

                                chatlist_.GrpDetails.GrpMembers = new List<Models.ChatApp.GroupMembers>();
                                for (int k = 0; k < GrpData.Tables[1].Rows.Count; k++)
                                {
                                    bool isadmin = false;
                                    // Same parsing rule as IsGroup: only "True" text makes a
                                    // member an admin.
                                    bool.TryParse(GrpData.Tables[1].Rows[k]["IsAdmin"].ToString(), out isadmin);

                                    Models.ChatApp.GroupMembers mem = new Models.ChatApp.GroupMembers();
                                    mem.IsAdmin = isadmin;
                                    mem.MemberID = GrpData.Tables[1].Rows[k]["MemberID"].ToString();
                                    mem.Membername = GrpData.Tables[1].Rows[k]["MemberName"].ToString();
                                    mem.ProfIMGUrl = GrpData.Tables[1].Rows[k]["ImgURL"].ToString();

                                    chatlist_.GrpDetails.GrpMembers.Add(mem);
                                }

                            }
                        }
                        else
                        {
                            chatlist_.ProfID = dt.Tables[0].Rows[i]["ProfID"].ToString();
                            chatlist_.Name = dt.Tables[0].Rows[i]["ProfName"].ToString();
                            chatlist_.ProfImgurl = dt.Tables[0].Rows[i]["ProfileImgURL"].ToString();
                            chatlist_.memberDetails = new Models.ChatApp.MemberDetails();

                            DataSet MemberData = new DataSet();
                            // GetMemberData looks up the contact by ProfID. When its first table
                            // is empty, memberDetails keeps its default values.
                            MemberData = obj.GetMemberData(chatlist_.ProfID);
                            if (MemberData.Tables[0].Rows.Count > 0)
                            {
                                chatlist_.memberDetails.LastSeen = DateTime.Parse(MemberData.Tables[0].Rows[0]["LastSeen"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                                chatlist_.memberDetails.MemberID = MemberData.Tables[0].Rows[0]["MemberID"].ToString();
                                chatlist_.memberDetails.MemberName = MemberData.Tables[0].Rows[0]["MemberName"].ToString();
                                chatlist_.memberDetails.MemberNumber = MemberData.Tables[0].Rows[0]["Mobile"].ToString();
                                chatlist_.memberDetails.ProfImgURL = MemberData.Tables[0].Rows[0]["ProfileIMGURL"].ToString();
                                chatlist_.memberDetails.ProfStatus = MemberData.Tables[0].Rows[0]["ProfileStatus"].ToString();
                                chatlist_.memberDetails.StatusUpdateDate = DateTime.Parse(MemberData.Tables[0].Rows[0]["StatusUpdateDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                        }
                        chatlist_.Unreadcnt = Unread;

                        chatlist_.chatdata = new List<Models.ChatApp.ChatData>();


                        //Get Chats From Here

                        DataTable chatsdt = dtnew.Tables[0].Clone();
                        // Selects only this conversation's messages from the combined message
                        // table.
                        foreach (DataRow drcon in dtnew.Tables[0].Select("ChatListID='" + chatlist_.ChatListID + "'"))
                            chatsdt.ImportRow(drcon);

                        for (int j = 0; j < chatsdt.Rows.Count; j++)
                        {
                            string Recname = "";
                            string RecImgURL = "";
                            string Sendername = "";
                            string SenderIMGURL = "";
                            string para = "";

                            Recname = chatsdt.Rows[j]["RecName"].ToString();
                            RecImgURL = chatsdt.Rows[j]["RecIMGURL"].ToString();
                            Sendername = chatsdt.Rows[j]["Sendername"].ToString();
                            SenderIMGURL = chatsdt.Rows[j]["SendIMGURL"].ToString();
                            para = chatsdt.Rows[j]["SenderID"].ToString();

                            Models.ChatApp.ChatData chatdatas = new Models.ChatApp.ChatData();
                            chatdatas.ChatID = chatsdt.Rows[j]["ChatID"].ToString();
                            chatdatas.ChatTime = DateTime.Parse(chatsdt.Rows[j]["ChatTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                            chatdatas.ChatType = chatsdt.Rows[j]["MessageType"].ToString();
                            // Delivery and read flags are constants here: every message is
                            // returned as delivered and unread.
                            chatdatas.IsDelivered = true;
                            chatdatas.IsRead = false;
                            chatdatas.RecID = chatsdt.Rows[j]["RecID"].ToString();
                            chatdatas.RecName = Recname;
                            chatdatas.RecProfImgurl = RecImgURL;
                            chatdatas.SenderID = para;
                            chatdatas.SenderName = Sendername;
                            chatdatas.SenderProfImgurl = SenderIMGURL;
                            if (chatdatas.ChatType.ToUpper() == "TEXT")
                                chatdatas.ChatMessage = chatsdt.Rows[j]["TextMessage"].ToString();
                            else
                            {
                                // ToString of a DBNull column is empty, so an empty string means a
                                // non-text message stored without file bytes. That message falls
                                // back to TextMessage.
                                string FileBase64 = chatsdt.Rows[j]["FileBasestring"].ToString();
                                if (FileBase64.Length == 0)
                                {
                                    chatdatas.ChatMessage = chatsdt.Rows[j]["TextMessage"].ToString();
                                }
                                else
                                {
                                    // When the column is not null, it is cast straight to byte[],
                                    // so it must hold binary data.
                                    byte[] Imgsource = (byte[])chatsdt.Rows[j]["FileBasestring"];
                                    var FileStr = "";
                                    var FileExt = "";

                                    // Only IMAGE maps to .jpg; every other non-text type is
                                    // written as .pdf. The file is named by ChatID, so each
                                    // history request rewrites the same file.
                                    if (chatdatas.ChatType.ToUpper() == "IMAGE")
                                        FileStr = chatdatas.ChatID + ".jpg";
                                    else
                                        FileStr = chatdatas.ChatID + ".pdf";

                                    // HostingPath is joined by plain concatenation, so it must end
                                    // with a path separator. The file goes into the ChatData
                                    // folder that UploadFile also writes to, and the message
                                    // becomes its public URL. For example, ChatID 42 of type IMAGE
                                    // becomes .../ChatData/42.jpg.
                                    File.WriteAllBytes(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\ChatData\\" + FileStr, Imgsource);
                                    string FileURL = "https://chatfiles.example/ChatData/" + FileStr;
                                    chatdatas.ChatMessage = FileURL;
                                }
                            }
                            chatdatas.Caption = chatsdt.Rows[j]["Caption"].ToString();
                            chatlist_.chatdata.Add(chatdatas);

                        }

                        resp.chats.Add(chatlist_);
                    }
                }
                else
                    resp.ErrorMsg = "No Chats";
            }
            else
            {
                resp.ErrorMsg = "Invalid Userid Please Check the Userid";
            }
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            encRespo.Message = "Success";

            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/ManageGroup")]
        public HttpResponseMessage ManageGroup(EncData encreq)
        {
            // As in the other routes, the identity name is what the payload's Userid must match.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.ManageGroupReq Mycls = new Models.ChatApp.ManageGroupReq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.ManageGroupReq>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                DataSet dt = new DataSet();
                // PerformOn is upper-cased, so any casing of group or member selects a branch. Any
                // other value returns "Invalid Perform Operation".
                if (Mycls.PerformOn.ToUpper() == "GROUP")
                {
                    // ReqType is passed through unchanged. The first result row supplies
                    // ErrorCode, Resp and, on success, GroupID.
                    dt = chatobj.ManageGroups(Mycls.GroupID, Mycls.GroupName, Mycls.Userid, Mycls.Groupimage, Mycls.GroupDescription, Mycls.ReqType);
                    if (dt != null)
                    {
                        if (dt.Tables[0].Rows.Count > 0)
                        {
                            resp.ErrorCode = int.Parse(dt.Tables[0].Rows[0]["ErrorCode"].ToString());
                            if (resp.ErrorCode == 0)
                            {
                                // Members are attached to the GroupID returned by the group call,
                                // not to the one in the request.
                                string GrpID = dt.Tables[0].Rows[0]["GroupID"].ToString();

                                foreach (Models.ChatApp.GroupMemberList GMem in Mycls.MembersList)
                                {
                                    DataSet dtMem = new DataSet();
                                    // Member results in this branch are not inspected. resp
                                    // reflects only the group call.
                                    dtMem = chatobj.ManageGroupsMembers(GrpID, GMem.MemberID, GMem.IsAdmin, GMem.IsRemove, GMem.IsAdd, Mycls.Userid);
                                }
                                resp.ErrorMessage = "";
                            }
                            else
                                resp.ErrorMessage = dt.Tables[0].Rows[0]["Resp"].ToString();

                            resp.Response = dt.Tables[0].Rows[0]["Resp"].ToString();
                            resp.Resp = dt.Tables[0].Rows[0]["Resp"].ToString();

                        }
                        else
                        {
                            resp.ErrorCode = 1;
                            resp.ErrorMessage = "Some Error Occured";
                            resp.Response = "";
                            resp.Resp = "";
                        }

                    }
                    else
                    {
                        resp.ErrorCode = 1;
                        resp.ErrorMessage = "Some Error Occured";
                        resp.Response = "";
                        resp.Resp = "";
                    }
                }
                else if (Mycls.PerformOn.ToUpper() == "MEMBER")
                {
                    // Each member call overwrites resp, so the reply shows only the outcome of the
                    // last entry. An empty MembersList leaves resp at its defaults.
                    foreach (Models.ChatApp.GroupMemberList GMem in Mycls.MembersList)
                    {
                        DataSet dtMem = new DataSet();
                        dtMem = chatobj.ManageGroupsMembers(Mycls.GroupID, GMem.MemberID, GMem.IsAdmin, GMem.IsRemove, GMem.IsAdd, Mycls.Userid);
                        resp.ErrorCode = int.Parse(dtMem.Tables[0].Rows[0]["ErrorCode"].ToString());
                        if (resp.ErrorCode == 0)
                            resp.ErrorMessage = "";
                        else
                            resp.ErrorMessage = dtMem.Tables[0].Rows[0]["Resp"].ToString();
                        resp.Response = dtMem.Tables[0].Rows[0]["Resp"].ToString();
                        resp.Resp = dtMem.Tables[0].Rows[0]["Resp"].ToString();
                    }
                }
                else
                {
                    resp.ErrorCode = 1;
                    resp.ErrorMessage = "Invalid Perform Operation";
                    resp.Response = "";
                    resp.Resp = "";
                }
            }
            else
            {
                resp.ErrorCode = 1;
                resp.ErrorMessage = "Invalid UserID";
                resp.Response = "";
                resp.Resp = "";
                encRespo.Message = "Invalid UserID";
            }
            // Message is set to Success after every branch, replacing the "Invalid UserID" text
            // assigned above. The outer envelope therefore never signals the mismatch; only the
            // encrypted CommonResp does.
            encRespo.Message = "Success";
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);


            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }

        /// <summary>
        /// For each entry of chatlist, either deletes the whole conversation or handles its
        /// messages one by one, deleting a message or setting its star flag. The caller must match
        /// Userid.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/ManageChats")]
        public HttpResponseMessage ManageChats(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.ManageChats Mycls = new Models.ChatApp.ManageChats();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.ManageChats>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                DataSet dt = new DataSet();
                foreach (Models.ChatApp.ChatListing ChatList in Mycls.chatlist)
                {
                    var chatlistID = ChatList.ChatListID;
                    // IsRemoveAll deletes the whole conversation and ignores its chatMessages.
                    if (ChatList.IsRemoveAll)
                    {
                        dt = chatobj.DeleteChatList(Mycls.Userid, chatlistID);
                        resp.ErrorCode = int.Parse(dt.Tables[0].Rows[0]["ErrorCode"].ToString());
                        if (resp.ErrorCode == 0)
                            resp.ErrorMessage = "";
                        else
                            resp.ErrorMessage = dt.Tables[0].Rows[0]["Resp"].ToString();
                        resp.Response = dt.Tables[0].Rows[0]["Resp"].ToString();
                        resp.Resp = dt.Tables[0].Rows[0]["Resp"].ToString();
                    }
                    else
                    {
                        foreach (Models.ChatApp.ChatMessages ChatMes in ChatList.chatMessages)
                        {
                            var ChahID = ChatMes.ChatID;
                            // Removal takes precedence over starring. A message that is not
                            // removed always gets a StarredChats call with true or false taken
                            // from IsStarred, so every listed message has its star state set.
                            if (ChatMes.IsRemove)
                            {
                                dt = chatobj.DeleteChats(Mycls.Userid, ChahID);
                                // Only deletions write into resp, and each overwrites the previous
                                // one, so the reply shows the last deletion's result.
                                resp.ErrorCode = int.Parse(dt.Tables[0].Rows[0]["ErrorCode"].ToString());
                                if (resp.ErrorCode == 0)
                                    resp.ErrorMessage = "";
                                else
                                    resp.ErrorMessage = dt.Tables[0].Rows[0]["Resp"].ToString();
                                resp.Response = dt.Tables[0].Rows[0]["Resp"].ToString();
                                resp.Resp = dt.Tables[0].Rows[0]["Resp"].ToString();
                            }
                            else if (ChatMes.IsStarred)
                            {
                                // Star results are not copied into resp. A request that only
                                // changes stars returns the default CommonResp.
                                dt = chatobj.StarredChats(Mycls.Userid, ChahID, true);
                            }
                            else if (!ChatMes.IsStarred)
                            {
                                dt = chatobj.StarredChats(Mycls.Userid, ChahID, false);
                            }
                        }
                    }
                }
            }
            else
            {
                resp.ErrorCode = 1;
                resp.ErrorMessage = "Invalid UserID";
                resp.Response = "";
                resp.Resp = "";
                encRespo.Message = "Invalid UserID";
            }
            encRespo.Message = "Success";
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.Created, encRespo);

            return result;
        }

        /// <summary>
        /// Blocks or unblocks MemberID for the caller according to IsBlock, and relays the first
        /// result row's ErrorCode and Resp.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/Block_Unblock")]
        public HttpResponseMessage Block_Unblock(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.blockunblockreq Mycls = new Models.ChatApp.blockunblockreq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.blockunblockreq>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                DataSet dt = new DataSet();
                // The member id is passed first and the caller second.
                dt = chatobj.Block_unblock(Mycls.MemberID, Mycls.Userid, Mycls.IsBlock);
                // The first row of table 0 must hold an integer ErrorCode. A non-zero code also
                // copies Resp into ErrorMessage.
                resp.ErrorCode = int.Parse(dt.Tables[0].Rows[0]["ErrorCode"].ToString());
                if (resp.ErrorCode == 0)
                    resp.ErrorMessage = "";
                else
                    resp.ErrorMessage = dt.Tables[0].Rows[0]["Resp"].ToString();
                resp.Response = dt.Tables[0].Rows[0]["Resp"].ToString();
                resp.Resp = dt.Tables[0].Rows[0]["Resp"].ToString();
            }
            else
            {
                resp.ErrorCode = 1;
                resp.ErrorMessage = "Invalid UserID";
                resp.Response = "";
                resp.Resp = "";
                encRespo.Message = "Invalid UserID";
            }
            encRespo.Message = "Success";
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);

            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }

        /// <summary>
        /// Stores a bug report with name, email and remarks for the caller, and returns the
        /// database's result row through CommonResp.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/ReportBug")]
        public HttpResponseMessage ReportBug(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.ReportBugreq Mycls = new Models.ChatApp.ReportBugreq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.ReportBugreq>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                DataSet dt = new DataSet();
                // The same first-row ErrorCode and Resp pattern as Block_Unblock follows.
                dt = chatobj.reportbug(Mycls.Name, Mycls.Userid, Mycls.EmailID, Mycls.Remarks);
                resp.ErrorCode = int.Parse(dt.Tables[0].Rows[0]["ErrorCode"].ToString());
                if (resp.ErrorCode == 0)
                    resp.ErrorMessage = "";
                else
                    resp.ErrorMessage = dt.Tables[0].Rows[0]["Resp"].ToString();
                resp.Response = dt.Tables[0].Rows[0]["Resp"].ToString();
                resp.Resp = dt.Tables[0].Rows[0]["Resp"].ToString();
            }
            else
            {
                resp.ErrorCode = 1;
                resp.ErrorMessage = "Invalid UserID";
                resp.Response = "";
                resp.Resp = "";
                encRespo.Message = "Invalid UserID";
            }
            encRespo.Message = "Success";
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);

            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }

        /// <summary>
        /// Syncs the caller's phone contacts.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/UpdateContacts")]
        public HttpResponseMessage UpdateContacts(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.UpdateContactReq Mycls = new Models.ChatApp.UpdateContactReq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.UpdateContactReq>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                foreach (Models.ChatApp.Mobileno mobnos in Mycls.mobilenolist)
                {
                    // One call per Mobile and Name pair. The reply says "Synced" without looking
                    // at any individual result.
                    chatobj.SyncAppUser(Mycls.Userid, mobnos.Mobile, mobnos.Name);
                }
                resp.ErrorCode = 0;
                resp.ErrorMessage = "";
                resp.Response = "Synced";
                resp.Resp = "Synced";
            }
            else
            {
                resp.ErrorCode = 1;
                resp.ErrorMessage = "Invalid UserID";
                resp.Response = "";
                resp.Resp = "";
                encRespo.Message = "Invalid UserID";
            }
            encRespo.Message = "Success";
            string jsonResponse = JsonConvert.SerializeObject(resp, Formatting.Indented);

            // Compress the data
            byte[] compressedData = CompressData(jsonResponse);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.Created, encRespo);
            return result;
        }

        /// <summary>
        /// Accepts a Base64 file from the sender and checks its content type and target path. It
        /// saves the file under ChatData with a unique name, records it as a chat message to one
        /// user or to each member of a group, and returns the saved message details with the file's
        /// URL.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/UploadFiles")]
        public HttpResponseMessage UploadFile(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            // dt is declared at method scope so it outlives the save branches and holds the result
            // of the last save.
            DataSet dt = new DataSet();
            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;

            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            Models.ChatApp.AppFileuploadreq Mycls = new Models.ChatApp.AppFileuploadreq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.AppFileuploadreq>(decresponse);


            // This route matches Senderid. A mismatch returns the bare text "Invalid User" instead
            // of an encrypted envelope, still with status 201.
            if (Mycls.Senderid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                Models.ChatApp.AppFileuploadresp appresp = new Models.ChatApp.AppFileuploadresp();
                ChatDB chatobj = new ChatDB();
                // Missing or empty file data skips all checks and saving, and returns an appresp
                // with no fields set.
                if (Mycls.Base64string == null || Mycls.Base64string.Length == 0)
                {
                }
                else
                {
                    byte[] fileBytesCHK = System.Convert.FromBase64String(Mycls.Base64string);
                    // The type is judged from the leading bytes of the content, not from Filename
                    // or MessageType.
                    string mimetype = GetMimeType(fileBytesCHK);
                    string chatDataDir = Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\ChatData\\");
                    // A GUID in "N" format (32 hex digits) plus an underscore is put before the
                    // client's file name, so two uploads with the same name do not collide.
                    // GetFullPath resolves any relative segments before the directory check.
                    string chatFilePath = Path.GetFullPath(Path.Combine(chatDataDir, Guid.NewGuid().ToString("N") + "_" + (Mycls.Filename ?? "")));
                    // Rejection order: unrecognised content first, then a resolved path that does
                    // not start with chatDataDir, such as a file name with enough .. segments to
                    // climb above the folder.
                    if (mimetype.ToUpper() == "application/octet-stream".ToUpper())
                    {
                        appresp.ErrorMsg = "Invalid File Format";
                    }
                    else if (!chatFilePath.StartsWith(chatDataDir, StringComparison.OrdinalIgnoreCase))
                    {
                        appresp.ErrorMsg = "Invalid File Name";
                    }
                    else
                    {
                        appresp.ErrorMsg = "";
                        string chatID = "";
                        // The Base64 text is decoded a second time for writing; it is the same
                        // content that was type-checked above.
                        File.WriteAllBytes(chatFilePath, System.Convert.FromBase64String(Mycls.Base64string));
                        // The URL is built from the stored file name only, so it includes the GUID
                        // prefix.
                        string FileURL = "https://chatfiles.example/ChatData/" + Path.GetFileName(chatFilePath);

                        DataTable dtprofile = new DataTable();
                        // A non-empty result makes this a group upload addressed to the listed
                        // members. No rows means Recid is treated as a single recipient.
                        dtprofile = chatobj.getmembers(Mycls.Recid, Mycls.Senderid);
                        string grpind = "";
                        if (dtprofile.Rows.Count == 0)
                        {
                            // The raw Base64 string is what SaveChatMessage receives. The URL goes
                            // only into the reply.
                            dt = chatobj.SaveChatMessage("", Mycls.Senderid, Mycls.Recid, Mycls.MessageType, Mycls.Caption, "", Mycls.Base64string, false);
                            grpind = "INDIVIDUAL";
                        }
                        else
                        {
                            // Makes one save per member row with the group flag true and Recid as
                            // an extra argument. dt keeps only the last call's result, which fills
                            // the reply.
                            for (int j = 0; j < dtprofile.Rows.Count; ++j)
                                dt = chatobj.SaveChatMessage("", Mycls.Senderid, dtprofile.Rows[j]["Userid"].ToString(), Mycls.MessageType, Mycls.Caption, "", Mycls.Base64string, true, Mycls.Recid);
                            grpind = "GROUP";
                        }

                        // dix and dt.Tables[0] are the same table. The reply is filled only when
                        // the first row's ChatType is not TEXT; otherwise appresp carries only the
                        // empty ErrorMsg.
                        DataTable dix = dt.Tables[0];
                        if (dt.Tables[0].Rows.Count > 0)
                        {
                            if (dix.Rows[0]["ChatType"].ToString().ToUpper() != "TEXT")
                            {
                                appresp.SenderID = dix.Rows[0]["SenderID"].ToString();
                                appresp.ReceiverID = dix.Rows[0]["RecID"].ToString();
                                // The reply's Message is the new file URL, not text from the
                                // database row.
                                appresp.Message = FileURL;
                                appresp.SentAt = dix.Rows[0]["ChatTime"].ToString();
                                appresp.ChatType = dix.Rows[0]["ChatType"].ToString();
                                appresp.Sendername = dix.Rows[0]["Sendername"].ToString();
                                appresp.Receivername = dix.Rows[0]["Recname"].ToString();
                                appresp.Senderimgurl = dix.Rows[0]["senderimgurl"].ToString();
                                appresp.Receiverurl = dix.Rows[0]["Recimgurl"].ToString();
                                appresp.Caption = dix.Rows[0]["Caption"].ToString();
                            }
                        }
                    }

                }
                // encRespo.Message is never set in this route, so the envelope carries only
                // EncryptedData.
                string jsonResponse = JsonConvert.SerializeObject(appresp, Formatting.Indented);
                byte[] compressedData = CompressData(jsonResponse);
                byte[] encryptedDataResp = EncryptData(compressedData, privateKey);
                encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);
                return Request.CreateResponse(HttpStatusCode.Created, encRespo);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }
        /// <summary>
        /// Identifies a file by comparing its first bytes with the signature listed for each MIME
        /// type. It returns the first type whose signature matches, or application/octet-stream
        /// when none does.
        /// </summary>
        protected string GetMimeType(byte[] fileBytes)
        {
            // Each type maps to a list so it could carry several signatures; each list here holds
            // one. Both legacy Office types share one signature, and both OpenXML types share
            // theirs with zip, so the entry reached first during enumeration decides among them.
            var mimeTypes = new Dictionary<string, List<byte[]>>
            {
                { "image/png", new List<byte[]> { new byte[] { 0x89, 0x50, 0x4E, 0x47 } } },
                { "image/jpeg", new List<byte[]> { new byte[] { 0xFF, 0xD8, 0xFF } } },
                { "image/gif", new List<byte[]> { new byte[] { 0x47, 0x49, 0x46, 0x38 } } },
                { "application/pdf", new List<byte[]> { new byte[] { 0x25, 0x50, 0x44, 0x46 } } },
                { "application/msword", new List<byte[]> { new byte[] { 0xD0, 0xCF, 0x11, 0xE0 } } },
                { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } },
                { "application/vnd.ms-excel", new List<byte[]> { new byte[] { 0xD0, 0xCF, 0x11, 0xE0 } } },
                { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } },
                { "application/zip", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } },
                { "image/bmp", new List<byte[]> { new byte[] { 0x42, 0x4D } } }
            };

            foreach (var kvp in mimeTypes)
            {
                foreach (var signature in kvp.Value)
                {
                    // A file shorter than a signature skips it, so an empty array falls through to
                    // application/octet-stream.
                    if (fileBytes.Length >= signature.Length)
                    {
                        bool signatureMatches = true;
                        for (int i = 0; i < signature.Length; i++)
                        {
                            if (fileBytes[i] != signature[i])
                            {
                                signatureMatches = false;
                                break;
                            }
                        }
                        if (signatureMatches)
                        {

                            // For OpenXML formats, check content types
                            if (kvp.Key == "application/vnd.openxmlformats-officedocument.wordprocessingml.document" ||
                                kvp.Key == "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                            {
                                // The whole file is decoded as UTF-8 text so the search can find
                                // the entry names a zip archive stores uncompressed in its
                                // headers. word/ marks a document and xl/ a spreadsheet. If
                                // neither is found, the matched key itself is returned.
                                string contentTypes = System.Text.Encoding.UTF8.GetString(fileBytes);

                                if (contentTypes.Contains("[Content_Types].xml"))
                                {
                                    if (contentTypes.Contains("word/"))
                                        return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                                    else if (contentTypes.Contains("xl/"))
                                        return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                                }
                            }
                            // Reached for every non-OpenXML match, and for OpenXML matches whose
                            // content check did not decide the type.
                            return kvp.Key;
                        }
                    }
                }
            }
            // Callers treat this value as unrecognised content; UploadFile rejects it.
            return "application/octet-stream";
        }


        /// <summary>
        /// Returns the app users available to the caller as the JSON of a whole DataSet.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Chat/GetUserlist")]
        public HttpResponseMessage GetUserlist(EncData encreq)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            var privateKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            EncData encRespo = new EncData();
            string ENCReq = encreq.EncryptedData;


            // Convert Base64 string back to encrypted data
            byte[] encryptedData = Convert.FromBase64String(ENCReq);

            // Decrypt the data
            byte[] decryptedData = DecryptData(encryptedData, privateKey);

            // Decompress the data to original string
            string decresponse = Decompress(decryptedData);
            string jsonResp = "";
            Models.ChatApp.Userlistreq Mycls = new Models.ChatApp.Userlistreq();
            Mycls = JsonConvert.DeserializeObject<Models.ChatApp.Userlistreq>(decresponse);

            CommonResp resp = new CommonResp();
            if (Mycls.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                ChatDB chatobj = new ChatDB();
                DataSet dsg1 = new DataSet();
                dsg1 = chatobj.GetAPPUsers(Mycls.Userid);
                // Naming table 0 makes Json.NET write the DataSet as an object keyed by table
                // name, for example {"AppUsers":[{...},...]}.
                dsg1.Tables[0].TableName = "AppUsers";
                encRespo.Message = "Success";
                jsonResp = JsonConvert.SerializeObject(dsg1).ToString();
            }
            else
            {
                // On a mismatch jsonResp stays empty, so the client receives an encrypted,
                // compressed empty string with Message "Invalid UserID".
                encRespo.Message = "Invalid UserID";
            }
            // Compress the data
            byte[] compressedData = CompressData(jsonResp);

            // Encrypt the data
            byte[] encryptedDataResp = EncryptData(compressedData, privateKey);

            // Convert encrypted data to Base64 string for transport
            encRespo.EncryptedData = Convert.ToBase64String(encryptedDataResp);

            return Request.CreateResponse(HttpStatusCode.Created, encRespo);
        }


        /// <summary>
        /// Inverse of CompressData: reads the whole gzip stream into memory and decodes it as
        /// UTF-8. Input that is not gzip makes GZipStream throw.
        /// </summary>
        public static string Decompress(byte[] compressedData)
        {
            using (MemoryStream msIn = new MemoryStream(compressedData))
            using (GZipStream gzipStream = new GZipStream(msIn, CompressionMode.Decompress))
            using (MemoryStream msOut = new MemoryStream())
            {
                gzipStream.CopyTo(msOut);
                return Encoding.UTF8.GetString(msOut.ToArray());
            }
        }

        /// <summary>
        /// Uses the AES instance from Aes.Create, whose defaults are CBC mode with PKCS7 padding.
        /// The UTF-8 bytes of the key text become the key, so the text must encode to 16, 24 or 32
        /// bytes or assigning Key throws. A wrong key or damaged data usually surfaces as a padding
        /// error while reading.
        /// </summary>
        public static byte[] DecryptData(byte[] encryptedData, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16];  // Setting IV to a zero array of 16 bytes

                using (MemoryStream msIn = new MemoryStream(encryptedData))
                using (CryptoStream csDecrypt = new CryptoStream(msIn, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (MemoryStream msOut = new MemoryStream())
                {
                    // Reading through the CryptoStream strips the padding, so msOut holds exactly
                    // the compressed bytes that EncryptData received.
                    csDecrypt.CopyTo(msOut);
                    return msOut.ToArray();
                }
            }
        }

        /// <summary>
        /// Gzips the UTF-8 bytes of the text. An empty string still yields a complete gzip stream
        /// with header and trailer.
        /// </summary>
        private static byte[] CompressData(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);

			using (var output = new MemoryStream())
			{
				// leaveOpen true keeps output usable after the gzip stream is disposed. Disposing
				// it is what writes the final block and trailer, so ToArray must come after this
				// using block.
				using (var gZipStream = new GZipStream(output, CompressionMode.Compress, true))
				{
					gZipStream.Write(bytes, 0, bytes.Length);
				}

				return output.ToArray();
			}
		}

		/// <summary>
		/// Mirror of DecryptData with the same key and IV handling. The output is the input rounded
		/// up to the next 16-byte block: 20 bytes encrypt to 32, and exactly 32 encrypt to 48.
		/// </summary>
		private static byte[] EncryptData(byte[] data, string key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.UTF8.GetBytes(key);
				aes.IV = new byte[16];  // Setting IV to a zero array of 16 bytes

				using (MemoryStream msEncrypt = new MemoryStream())
				{
					// Closing the CryptoStream at the end of this using block writes the padded
					// final block. Reading msEncrypt before then would miss it.
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						csEncrypt.Write(data, 0, data.Length);
					}
					return msEncrypt.ToArray();
				}
			}
		}

        /// <summary>
        /// Draws four bytes from the system's cryptographic generator, reads them as an unsigned
        /// integer and maps that value onto the range with a modulus.
        /// </summary>
        private static int GenerateOtp(int minValue, int maxValue)
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                rng.GetBytes(buffer);
                uint value = BitConverter.ToUInt32(buffer, 0);
                // The modulus is maxValue - minValue, so results run from minValue to maxValue -
                // 1. With 111111 and 999999 that gives 888888 possible values, 111111 to 999998,
                // always six digits.
                return minValue + (int)(value % (uint)(maxValue - minValue));
            }
        }
	}
}
