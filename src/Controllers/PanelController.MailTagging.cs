/*
 * Exposes authorized POST endpoints that read distinct column values, tag mails in a mailbox's
 * inbox table with a vendor name, tag and mapping type, delete filtered mails and save drafts.
 * Every endpoint first checks that the Userid in the body matches the signed-in identity name,
 * ignoring case, and on a mismatch skips all data work. Mail endpoints resolve the mailbox as
 * EmailID, or as Userid when EmailID is null or empty, then read that mailbox's inbox table name
 * through GetUseridEmailCredentials and pass it to the UserAuthentication data calls. The tagging
 * endpoints finish with UpdateOtherMailTag, which finds mails with the same normalized subject and
 * sender addresses and tags them too. Every returned response uses status 201 Created, so callers
 * must read ErrorMessage and Resp to tell outcomes apart.
 */
using AdminPanelAPI.Models;
using MailKit.Net.Smtp;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using System.Security.Cryptography;
using MimeKit.Utils;
using static Google.Apis.Requests.BatchRequest;
using Newtonsoft.Json.Converters;
using Google.Apis.Requests;
using Mysqlx.Crud;
using System.Data.SqlClient;
using System.Net.Http.Headers;
using System.Web;
using static System.Net.Mime.MediaTypeNames;
using MySqlX.XDevAPI.Relational;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns, for each entry in valueReqs and in the same order, one DistinctValueResp
        /// holding the distinct values that UserAuthentication.distinctvalue reads for that column.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDistinctValuesBulk")]
        public HttpResponseMessage GetDistinctValuesBulk(DistinctvalueBulk myclass1)
        {
            // The signed-in name from the claims identity is what the body's Userid is compared
            // against below.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            Distinctbulkvalueresp obj = new Distinctbulkvalueresp();
            obj.valueResps = new List<DistinctValueResp>();
            // Case-insensitive match: a body Userid of "ab" passes for the identity "AB". On a
            // mismatch no lookup runs and valueResps stays an empty list.
            if (myclass1.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                foreach(var reqobj in myclass1.valueReqs)
                {
                    // A new response entry per column keeps one column's values from mixing with
                    // another's, and the empty ErrorMessage marks each entry as successful.
                    DistinctValueResp distinctValueResp = new DistinctValueResp();
                    DataTable dt=new DataTable();
                    UserAuthentication userAuthentication = new UserAuthentication();
                    distinctValueResp.ErrorMessage = "";
                    distinctValueResp.Colname = reqobj.Colname;
                    // Server defaults to CLOUD only when ServerName is null; an empty string is
                    // passed through unchanged.
                    string ServerName = "CLOUD";
                    if (reqobj.ServerName!=null)
                    {
                        ServerName = reqobj.ServerName;
                    }    
                    // Only database, column, table and server vary per request; the connection
                    // string is empty and the remaining arguments are the same fixed values
                    // GetValuesForUI passes.
                    dt = userAuthentication.distinctvalue(reqobj.Dbname, reqobj.Colname, reqobj.Tabname, "", ServerName, "", 0, "1900-01-01","","","1900-01-01","");
                    distinctValueResp.colvalues = new List<Colvalues>();
                    
                    // Each row's ColValue becomes one Colvalues entry as text, so a DBNull value
                    // becomes an empty string.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Colvalues obj1 = new Colvalues();
                        obj1.Colvalue = dt.Rows[i]["ColValue"].ToString();
                        distinctValueResp.colvalues.Add(obj1);
                    }
                    obj.valueResps.Add(distinctValueResp);
                }

                
            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            // 201 Created is used whether or not the user check passed; ErrorMessage carries the
            // failure.
            var response = Request.CreateResponse<Distinctbulkvalueresp>(HttpStatusCode.Created, obj);

            return response;
        }

        /// <summary>
        /// Looks up where a product's values live through GetMappingValue and returns that column's
        /// distinct values; database, column, table and connection string all come from the first
        /// mapping row, and any further rows are ignored.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetValuesForUI")]
        public HttpResponseMessage GetValuesForUI(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            DistinctValueResp obj = new DistinctValueResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataTable dtcolM = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                dtcolM = userAuthentication.GetMappingValue(myclass.Product);
                // With no mapping row, colvalues stays null and ErrorMessage is never set, so the
                // caller gets a response with neither values nor an error.
                if(dtcolM.Rows.Count>0)
                {
                    DataTable dt = new DataTable();
                    UserAuthentication userAuthentication1 = new UserAuthentication();
                    obj.ErrorMessage = "";
                    // Unlike the bulk endpoint, the connection string comes from the mapping row's
                    // constr column and the server is always CLOUD.
                    dt = userAuthentication1.distinctvalue(dtcolM.Rows[0]["dbname"].ToString(), dtcolM.Rows[0]["Colname"].ToString(), dtcolM.Rows[0]["Tabname"].ToString(), dtcolM.Rows[0]["constr"].ToString(), "CLOUD", "", 0, "1900-01-01","","","1900-01-01","");
                    obj.colvalues = new List<Colvalues>();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Colvalues obj1 = new Colvalues();
                        obj1.Colvalue = dt.Rows[i]["ColValue"].ToString();
                        obj.colvalues.Add(obj1);
                    }
                }
            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            var response = Request.CreateResponse<DistinctValueResp>(HttpStatusCode.Created, obj);

            return response;
        }
       
        /// <summary>
        /// Tags one mail with a vendor name, tag and mapping type, records it in the common mapping
        /// table, optionally registers the sender's domain as a future supplier, and then tags
        /// related mails through UpdateOtherMailTag.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateMailTag")]
        public HttpResponseMessage UpdateMailTag(VendorTagRequest myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            CommonResp obj = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region logicupdate
                // A null or empty EmailID falls back to the caller's Userid; any other value,
                // including whitespace, is used as given.
                string EmailID = "";
                if (myclass.EmailID == null)
                {
                    EmailID = myclass.Userid;
                }
                else if (myclass.EmailID == "")
                {
                    EmailID = myclass.Userid;
                }
                else
                {
                    EmailID = myclass.EmailID;
                }



                DataTable dt = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                // Only the first credentials row is read; its InboxTable names the table every
                // later data call in this method works on.
                dt = userAuthentication.GetUseridEmailCredentials(EmailID);
                string inboxtable = dt.Rows[0]["InboxTable"].ToString();
                UserAuthentication userAuthentication1 = new UserAuthentication();
                // The mail's own row in the inbox table is tagged first, before either mapping
                // branch runs.
                userAuthentication1.UpdateVendorTag(inboxtable, myclass.VendorName, myclass.VendorTag, myclass.FolderName, myclass.Msgnum, myclass.MappingType, myclass.RecordID);
                // IsMappOld picks between mapping this one mail (false) and mapping every mail
                // EmailData returns for the request's Subject and Domain (true).
                if (myclass.IsMappOld == false)
                {
                    UserAuthentication userAuthentication2 = new UserAuthentication();
                    int maxupdateid = 0;
                    // The returned number decides the next step: zero leads to copying the mail
                    // into the common mapping table, any other value skips that copy.
                    maxupdateid = userAuthentication2.Insert_UpdateCommonVendorTag(myclass.FolderName, myclass.Msgnum, EmailID, myclass.VendorName, myclass.VendorTag, myclass.MappingType);
                    if (maxupdateid == 0)
                    {
                        DataTable dtmain = new DataTable();
                        dtmain.Reset();
                        UserAuthentication us = new UserAuthentication();
                        // EmailData with false and two empty strings fetches the mail by Msgnum
                        // and folder; only its first row is used.
                        dtmain = us.EmailData(myclass.Msgnum, inboxtable, myclass.FolderName, false, "", "");
                        if (dtmain.Rows.Count > 0)
                        {
                            UserAuthentication usAuth = new UserAuthentication();
                            // The mail date is parsed with the current culture and rewritten as
                            // yyyy-MM-dd HH:mm:ss before being stored.
                            usAuth.Insertincommonmappingtable(EmailID, dtmain.Rows[0]["CC"].ToString(), dtmain.Rows[0]["TOMAIL"].ToString(), dtmain.Rows[0]["BCC"].ToString(), dtmain.Rows[0]["subject"].ToString(), dtmain.Rows[0]["htmlbody"].ToString(), dtmain.Rows[0]["frommail"].ToString(), DateTime.Parse(dtmain.Rows[0]["maildate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"), dtmain.Rows[0]["msgnum"].ToString(), dtmain.Rows[0]["textbody"].ToString(), dtmain.Rows[0]["folderpath"].ToString(), myclass.MappingType, myclass.VendorName, myclass.VendorTag, dtmain.Rows[0]["recordid"].ToString());
                            if (myclass.IsFutureVendor == true)
                            {
                                var splitVal = dtmain.Rows[0]["frommail"].ToString().Split('@');
                                UserAuthentication userAuthentication6 = new UserAuthentication();

                                userAuthentication6.InsertfutureSupplier(myclass.Msgnum, myclass.VendorTag, myclass.MappingType, myclass.Userid, splitVal[1].ToString(), dtmain.Rows[0]["frommail"].ToString());
                            }
                        }
                    }
                    else
                    {
                        // When the common mapping call returned non-zero the mail is not copied
                        // again, but the future-supplier record is still written if requested.
                        if (myclass.IsFutureVendor == true)
                        {
                            DataTable dtmain = new DataTable();
                            dtmain.Reset();
                            UserAuthentication us = new UserAuthentication();
                            dtmain = us.EmailData(myclass.Msgnum, inboxtable, myclass.FolderName, false, "", "");

                            var splitVal = dtmain.Rows[0]["frommail"].ToString().Split('@');
                            UserAuthentication userAuthentication6 = new UserAuthentication();

                            userAuthentication6.InsertfutureSupplier(myclass.Msgnum, myclass.VendorTag, myclass.MappingType, myclass.Userid, splitVal[1].ToString(), dtmain.Rows[0]["frommail"].ToString());
                        }
                    }
                }
                else
                {
                    UserAuthentication userAuthentication3 = new UserAuthentication();
                    DataTable dt1 = new DataTable();
                    dt1.Reset();
                    UserAuthentication userAuthentication4 = new UserAuthentication();
                    // Here EmailData receives IsMappOld as true along with the request's Subject
                    // and Domain, and may return several mails.
                    dt1 = userAuthentication4.EmailData(myclass.Msgnum, inboxtable, myclass.FolderName, myclass.IsMappOld, myclass.Subject, myclass.Domain);
                    if (dt1.Rows.Count > 0)
                    {
                        UserAuthentication usAuth = new UserAuthentication();
                        for (int j = 0; j < dt1.Rows.Count; j++)
                        {
                            // Each returned mail gets its own mapping row with its own msgnum and
                            // recordid, while mapping type, vendor name and tag come from the
                            // request.
                            usAuth.Insertincommonmappingtable1(EmailID, dt1.Rows[j]["CC"].ToString(), dt1.Rows[j]["TOMAIL"].ToString(), dt1.Rows[j]["BCC"].ToString(), dt1.Rows[j]["subject"].ToString(), dt1.Rows[j]["htmlbody"].ToString(), dt1.Rows[j]["frommail"].ToString(), DateTime.Parse(dt1.Rows[j]["maildate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"), dt1.Rows[j]["msgnum"].ToString(), dt1.Rows[j]["textbody"].ToString(), dt1.Rows[j]["folderpath"].ToString(), myclass.MappingType, myclass.VendorName, myclass.VendorTag, dt1.Rows[j]["recordid"].ToString());
                            if (myclass.IsFutureVendor == true)
                            {
                                var splitVal = dt1.Rows[0]["frommail"].ToString().Split('@');
                                UserAuthentication userAuthentication6 = new UserAuthentication();

                                userAuthentication6.InsertfutureSupplier(myclass.Msgnum, myclass.VendorTag, myclass.MappingType, myclass.Userid, splitVal[1].ToString(), dt1.Rows[0]["frommail"].ToString());
                            }
                        }

                    }
                }
                // Success is set before UpdateOtherMailTag runs; that method discards its own
                // exceptions, so a failure there does not change the response.
                obj.ErrorMessage = "";
                obj.Resp = "Success";
                #endregion
                // Related mails, matched by normalized subject and sender addresses, receive the
                // same vendor tag.
                UpdateOtherMailTag(myclass.Msgnum, myclass.FolderName, inboxtable, myclass.VendorName, myclass.VendorTag, myclass.MappingType, myclass.RecordID, EmailID);
            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            var response = Request.CreateResponse<CommonResp>(HttpStatusCode.Created, obj);
            return response;
        }
        
        /// <summary>
        /// Applies the single-mail tagging flow to each entry of vendorreq against one shared inbox
        /// table; there is no IsMappOld branch, so every entry takes the one-mail path.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateMailTagBulk")]
        public HttpResponseMessage UpdateMailTagBulk(VendorTagRequestBulk myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            CommonResp obj = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region logicupdate
                string EmailID = "";
                if (myclass.EmailID == null)
                {
                    EmailID = myclass.Userid;
                }
                else if (myclass.EmailID == "")
                {
                    EmailID = myclass.Userid;
                }
                else
                {
                    EmailID = myclass.EmailID;
                }

                // Builds a per-day log folder under the HostingPath setting, named by the current
                // date as dd-MM-yyyy, with backslashes converted to the platform's directory
                // separator.
                string threadfilepath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + (@"AdminPanelAPI\Req_Resp\UpdateMailTagBulk\" + DateTime.Now.ToString("dd-MM-yyyy") + "\\").Replace('\\', Path.DirectorySeparatorChar);
                if (!Directory.Exists(threadfilepath))
                    Directory.CreateDirectory(threadfilepath);
                Random random = new Random();
                // Random.Next excludes its upper bound, so the file name is a six-digit number
                // from 111111 to 999998.
                string randomnum = random.Next(111111, 999999).ToString();
                // The whole request is written as JSON before any data is changed.
                File.WriteAllText(threadfilepath + randomnum + ".txt", JsonConvert.SerializeObject(myclass).ToString());
                DataTable dt = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                dt = userAuthentication.GetUseridEmailCredentials(EmailID);
                // One inbox table lookup serves every entry in the list.
                string inboxtable = dt.Rows[0]["InboxTable"].ToString();
                foreach (var vendorreq in myclass.vendorreq)
                {
                    UserAuthentication userAuthentication1 = new UserAuthentication();
                    userAuthentication1.UpdateVendorTag(inboxtable, vendorreq.VendorName, vendorreq.VendorTag, vendorreq.FolderName, vendorreq.Msgnum, vendorreq.MappingType, vendorreq.RecordID);
                    UserAuthentication userAuthentication2 = new UserAuthentication();
                    int maxupdateid = 0;
                    maxupdateid = userAuthentication2.Insert_UpdateCommonVendorTag(vendorreq.FolderName, vendorreq.Msgnum, EmailID, vendorreq.VendorName, vendorreq.VendorTag, vendorreq.MappingType);
                    if (maxupdateid == 0)
                    {
                        DataTable dtmain = new DataTable();
                        dtmain.Reset();
                        UserAuthentication us = new UserAuthentication();
                        dtmain = us.EmailData(vendorreq.Msgnum, inboxtable, vendorreq.FolderName, false, "", "");
                        if (dtmain.Rows.Count > 0)
                        {
                            UserAuthentication usAuth = new UserAuthentication();
                            // Same copy as in UpdateMailTag, using this entry's mapping type,
                            // vendor name and tag.
                            usAuth.Insertincommonmappingtable(EmailID, dtmain.Rows[0]["CC"].ToString(), dtmain.Rows[0]["TOMAIL"].ToString(), dtmain.Rows[0]["BCC"].ToString(), dtmain.Rows[0]["subject"].ToString(), dtmain.Rows[0]["htmlbody"].ToString(), dtmain.Rows[0]["frommail"].ToString(), DateTime.Parse(dtmain.Rows[0]["maildate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"), dtmain.Rows[0]["msgnum"].ToString(), dtmain.Rows[0]["textbody"].ToString(), dtmain.Rows[0]["folderpath"].ToString(), vendorreq.MappingType, vendorreq.VendorName, vendorreq.VendorTag, dtmain.Rows[0]["recordid"].ToString());
                            if (vendorreq.IsFutureVendor == true)
                            {
                                var splitVal = dtmain.Rows[0]["frommail"].ToString().Split('@');
                                UserAuthentication userAuthentication6 = new UserAuthentication();

                                userAuthentication6.InsertfutureSupplier(vendorreq.Msgnum, vendorreq.VendorTag, vendorreq.MappingType, myclass.Userid, splitVal[1].ToString(), dtmain.Rows[0]["frommail"].ToString());
                            }
                        }
                    }
                    else
                    {
                        if (vendorreq.IsFutureVendor == true)
                        {
                            DataTable dtmain = new DataTable();
                            dtmain.Reset();
                            UserAuthentication us = new UserAuthentication();
                            dtmain = us.EmailData(vendorreq.Msgnum, inboxtable, vendorreq.FolderName, false, "", "");

                            var splitVal = dtmain.Rows[0]["frommail"].ToString().Split('@');
                            UserAuthentication userAuthentication6 = new UserAuthentication();

                            userAuthentication6.InsertfutureSupplier(vendorreq.Msgnum, vendorreq.VendorTag, vendorreq.MappingType, myclass.Userid, splitVal[1].ToString(), dtmain.Rows[0]["frommail"].ToString());
                        }
                    }

                    // Resp and ErrorMessage are set inside the loop, so an empty vendorreq list
                    // leaves both unset in the response.
                    obj.ErrorMessage = "";
                    obj.Resp = "Success";
                    // Each entry's related mails are tagged right after that entry, before the
                    // next one is processed.
                    UpdateOtherMailTag(vendorreq.Msgnum, vendorreq.FolderName, inboxtable, vendorreq.VendorName, vendorreq.VendorTag, vendorreq.MappingType, vendorreq.RecordID, EmailID);
                }
               
                #endregion

            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            var response = Request.CreateResponse<CommonResp>(HttpStatusCode.Created, obj);
            return response;
        }
        /// <summary>
        /// Logs the filter request to a per-day folder under HostingPath, resolves the mailbox's
        /// inbox table and sets Resp to Success.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateMailTagBulkCondition")]
        public HttpResponseMessage UpdateMailTagBulkCondition(FilterReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            CommonResp obj = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region logicupdate
                string EmailID = "";
                if (myclass.EmailID == null)
                {
                    EmailID = myclass.Userid;
                }
                else if (myclass.EmailID == "")
                {
                    EmailID = myclass.Userid;
                }
                else
                {
                    EmailID = myclass.EmailID;
                }

                string threadfilepath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + (@"AdminPanelAPI\Req_Resp\UpdateMailTagBulkCondition\" + DateTime.Now.ToString("dd-MM-yyyy") + "\\").Replace('\\', Path.DirectorySeparatorChar);
                if (!Directory.Exists(threadfilepath))
                    Directory.CreateDirectory(threadfilepath);
                Random random = new Random();
                // File names follow the same six-digit scheme as UpdateMailTagBulk, in a folder of
                // their own.
                string randomnum = random.Next(111111, 999999).ToString();
                File.WriteAllText(threadfilepath + randomnum + ".txt", JsonConvert.SerializeObject(myclass).ToString());
                DataTable dt = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                dt = userAuthentication.GetUseridEmailCredentials(EmailID);
                string inboxtable = dt.Rows[0]["InboxTable"].ToString();
                obj.Resp = "Success";
                #endregion

            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            var response = Request.CreateResponse<CommonResp>(HttpStatusCode.Created, obj);
            return response;
        }

        /// <summary>
        /// Deletes the mails the filter selects from the mailbox's inbox table by passing the whole
        /// FilterReq to DeleteFilterEmailListNEW, and returns that method's result string as Resp.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DeleteBulkMail")]
        public HttpResponseMessage DeleteBulkMail(FilterReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            CommonResp obj = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region logicupdate
                string EmailID = "";
                if (myclass.EmailID == null)
                {
                    EmailID = myclass.Userid;
                }
                else if (myclass.EmailID == "")
                {
                    EmailID = myclass.Userid;
                }
                else
                {
                    EmailID = myclass.EmailID;
                }
                DataTable dt = new DataTable();

                UserAuthentication userAuthentication = new UserAuthentication();
                dt = userAuthentication.GetUseridEmailCredentials(EmailID);
                string inboxtable = dt.Rows[0]["InboxTable"].ToString();
                string resp = "";
                // The same UserAuthentication instance that read the credentials runs the delete;
                // ErrorMessage is left unset on this path.
                resp = userAuthentication.DeleteFilterEmailListNEW(inboxtable, myclass);
                obj.Resp = resp;
                #endregion

            }
            else
            {
                obj.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            var response = Request.CreateResponse<CommonResp>(HttpStatusCode.Created, obj);
            return response;
        }
        /// <summary>
        /// Propagates a vendor tag from one mail to others in the same table whose subject matches
        /// once reply and forward prefixes are removed and whose sender addresses match; each match
        /// is copied into the common mapping table, then UpdateBulkTagging tags them in the inbox
        /// table. Any exception is caught and discarded, so callers cannot tell whether this step
        /// ran.
        /// </summary>
        public void UpdateOtherMailTag(string msgnum, string Foldername, string tablename, string VendorName, string VendorTag, string MappingType, string RecordID, string EmailID)
        {
            try
            {
                DataTable dt = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                dt = userAuthentication.EmailData(msgnum, tablename, Foldername, false, "", "");
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        string Frommail = "";
                        string FinalSubject = "";
                        // DataRow column lookup ignores case, so Frommail reads the same column
                        // other calls name frommail.
                        Frommail = dt.Rows[0]["Frommail"].ToString();
                        string pattern = @"\b[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}\b";
                        MatchCollection matches = Regex.Matches(Frommail, pattern);
                        string emailAddresses = "";
                        foreach (Match match in matches)
                        {
                            string emailAddress = match.Value.ToString();
                            emailAddresses = emailAddresses + emailAddress + ",";
                        }
                        // Drops the trailing comma the loop leaves; with no match the string stays
                        // empty.
                        if (emailAddresses.Contains(","))
                        {
                            emailAddresses = emailAddresses.Substring(0, emailAddresses.Length - 1);
                        }
                        FinalSubject = dt.Rows[0]["subject"].ToString();
                        // Each step upper-cases the subject and removes every occurrence of a
                        // prefix, not only a leading one: "Re: Fw: Order" becomes "RE: FW: ORDER",
                        // then "RE:  ORDER" trimmed, then "ORDER". FW: is removed before FWD:,
                        // which it does not overlap.
                        FinalSubject = FinalSubject.ToUpper().Replace("FW:", "").Trim();
                        FinalSubject = FinalSubject.ToUpper().Replace("RE:", "").Trim();
                        FinalSubject = FinalSubject.ToUpper().Replace("FWD:", "").Trim();
                        FinalSubject = FinalSubject.Trim();
                        DataSet ds = new DataSet();
                        UserAuthentication userAuthentication1 = new UserAuthentication();
                        // Matching mails come back in the first table of the returned DataSet; the
                        // subject passed here is upper-case.
                        ds = userAuthentication1.GetMatchedMailForMapping(FinalSubject, emailAddresses, tablename);
                        for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                        {
                            userAuthentication1.Insertincommonmappingtable(EmailID, ds.Tables[0].Rows[j]["CC"].ToString(), ds.Tables[0].Rows[j]["TOMAIL"].ToString(), ds.Tables[0].Rows[j]["BCC"].ToString(), ds.Tables[0].Rows[j]["subject"].ToString(), ds.Tables[0].Rows[j]["htmlbody"].ToString(), ds.Tables[0].Rows[j]["frommail"].ToString(), DateTime.Parse(ds.Tables[0].Rows[j]["maildate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"), ds.Tables[0].Rows[j]["msgnum"].ToString(), ds.Tables[0].Rows[j]["textbody"].ToString(), ds.Tables[0].Rows[j]["folderpath"].ToString(), MappingType, VendorName, VendorTag, ds.Tables[0].Rows[j]["recordid"].ToString());
                        }
                        // Runs after the mapping rows are copied, with the same subject and
                        // address list plus the originating RecordID.
                        userAuthentication.UpdateBulkTagging(FinalSubject, emailAddresses, tablename, VendorName, VendorTag, MappingType, RecordID);
                    }
                }
            }
            catch (Exception)
            {
               
            }

        }

        /// <summary>
        /// Stores a draft for the mailbox through Insert_UpdateDraftmail and reports Saved when it
        /// returns 1, Error for any other value.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SaveDraftMail")]
        public HttpResponseMessage SaveDraftMail(DraftEmailReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> userRoles = identity.Claims
         .Where(c => c.Type == ClaimTypes.Role)
         .Select(c => c.Value);
            CommonResp obj = new CommonResp();
            // This endpoint has no else branch, so a Userid mismatch returns a CommonResp with no
            // fields set.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {


                string EmailID = "";
                if (myclass.EmailID == null)
                {
                    EmailID = myclass.Userid;
                }
                else if (myclass.EmailID == "")
                {
                    EmailID = myclass.Userid;
                }
                else
                {
                    EmailID = myclass.EmailID;
                }

                
                UserAuthentication userAuthentication = new UserAuthentication();
                DataTable dt = new DataTable();

                dt = userAuthentication.GetUseridEmailCredentials(EmailID);

                // Lower-case inboxtable reaches the same column as InboxTable elsewhere, since
                // DataRow name lookup ignores case.
                string inboxtable = dt.Rows[0]["inboxtable"].ToString();
                int ReturnVal = 0;
                UserAuthentication objua = new UserAuthentication();
                ReturnVal = objua.Insert_UpdateDraftmail(myclass.Msgnum, inboxtable, myclass.Tomail, myclass.CCMail, myclass.BCCMail, myclass.Subject, myclass.BodyString);
                if (ReturnVal == 1)
                {
                    obj.Resp = "Saved";
                    obj.ErrorMessage = "";
                }
                else
                {
                    obj.Resp = "";
                    obj.ErrorMessage = "Error";
                }
            }
            var response = Request.CreateResponse<CommonResp>(HttpStatusCode.Created, obj);

            return response;
        }
    }
}
