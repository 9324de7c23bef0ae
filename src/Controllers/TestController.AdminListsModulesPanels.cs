/*
 * Serves admin-panel API actions under api/Login that move mail between folders and list or edit
 * users, companies, departments, modules, panels and main menus. Every action compares the
 * caller-supplied user id with the authenticated identity name, case-insensitively, before
 * touching data. Each data step is delegated to a fresh UserAuthentication instance, and the
 * returned DataTable or DataSet rows are copied into a response model. Every action replies with
 * HTTP 201 Created, so outcomes are carried in the model's ErrorMessage or Resp text rather than
 * in the status. GetPanelList alone can decrypt its request and encrypt its reply, depending on
 * the Isallapiencrypt app setting.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Claims;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        #region "Ensuite ShiftMail"
        /// <summary>
        /// The Roles string is a comma-separated list; Web API trims each entry, and a caller
        /// holding any one listed role is admitted. The same list guards every action in this file.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ShiftEmail")]
        public HttpResponseMessage ShiftEmail(ShiftMailReq shiftmail)
        {
            // Stays empty until one of the two branches below sets it to either the success text
            // or the id-mismatch text.
            string SaveResp = "";
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            // Upper-casing both sides makes the match case-insensitive: a body userid of "user01"
            // passes for an identity named "USER01". Any other value skips all mail work.
            if (shiftmail.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string Userids = "";
                // A null or empty EmailID falls back to userid, so the mailbox owner defaults to
                // the caller. Any non-empty EmailID selects that mailbox instead.
                if (shiftmail.EmailID == null)
                {
                    Userids = shiftmail.userid;
                }
                else if (shiftmail.EmailID == "")
                {
                    Userids = shiftmail.userid;
                }
                else
                {
                    Userids = shiftmail.EmailID;
                }
                UserAuthentication authwrp = new UserAuthentication();
                DataTable userCred = new DataTable();
                // The credential lookup gets the id as chosen, without upper-casing, while the
                // Shiftmail calls below get it upper-cased.
                userCred = authwrp.GetUseridEmailCredentials(Userids);
                // Reads only the first row and needs at least one row with an inboxtable column.
                // That table name is then handed to every Shiftmail call.
                string InboxTableName = userCred.Rows[0]["inboxtable"].ToString();
                UserAuthentication authwrp1 = new UserAuthentication();
                DataTable dtgetmsg = new DataTable();
                // Each list entry names one message number and its old and new folder. The entries
                // are processed in list order, one Shiftmail call per entry.
                foreach (ShiftMailList data in shiftmail.shiftmaillist)
                {
                    // Shiftmail's return value is not read, so the loop continues through every
                    // entry whatever each call produces.
                    authwrp1.Shiftmail(Userids.ToUpper(), data.Msgnum, data.OldMailFolderName, data.NewMailFolderName, InboxTableName);
                }



                #region IP Address Logs Information
                UserAuthentication web = new UserAuthentication();
                string webpage1 = "";
                webpage1 = "ShiftMail API Called ";

                // The log entry is written under the resolved mailbox id, which may be the EmailID
                // rather than the caller's own userid.
                web.SaveIPLogs(Userids, "ShiftEmail", "", webpage1, "", "");


                // Set once the loop and log call complete without throwing, so it reflects that
                // the calls ran, not a per-message result.
                SaveResp = "Success";
                #endregion
            }
            else
            {
                // The mismatch case still uses the 201 status below, so clients must read the body
                // text to tell it from "Success".
                SaveResp = "Invalid Userid Please Check the Userid";
            }
            // Created is returned on both branches; the string body is the only signal of success
            // or failure.
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, SaveResp);
            return response;
        }
        #endregion

        #region "GetUserList"
        /// <summary>
        /// Uses the same role list as every other action here.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetUserList")]
        public HttpResponseMessage GetUserList(CommonCls common)
        {
            StaffListResponse staffListResponse = new StaffListResponse();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            // On an id mismatch the response carries only ErrorMessage, and staffLists stays
            // unset.
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataSet dt = new DataSet();
                // Returns a DataSet whose first table's first row holds one packed "users" string
                // that lists every visible staff member.
                dt = authwrp.GetUserList(common.Userid);
                // Only a null DataSet is handled here. A DataSet with no tables or no rows is not
                // covered by this check and fails at the indexing below.
                if (dt != null)
                {
                    staffListResponse.staffLists = new List<StaffList>();
                    dt.Tables[0].TableName = "StaffList";
                    // The whole staff list comes from this single cell. Entries are
                    // comma-separated and fields within an entry are pipe-separated.
                    string Userid = dt.Tables[0].Rows[0]["users"].ToString();
                    // Example: "u1|F1|L1|D1|C1,u2|F2|L2|D2|C1" splits into two entries, giving two
                    // StaffList items.
                    string[] UserIds = Userid.Split(',');
                    for (int i = 0; i < UserIds.Length; i++)
                    {
                        // Each entry must split into at least five fields, in the order userid,
                        // first name, last name, department, company. Fewer fields make the index
                        // reads below throw.
                        string[] UserS = UserIds[i].ToString().Split('|');

                        StaffList staffList = new StaffList();
                        // Fields are copied by position, so reordering the packed string changes
                        // which property receives which value.
                        staffList.Userid = UserS[0].ToString();
                        staffList.Fname = UserS[1].ToString();
                        staffList.Lname = UserS[2].ToString();
                        staffList.Department = UserS[3].ToString();
                        staffList.Company = UserS[4].ToString();
                        staffListResponse.staffLists.Add(staffList);
                    }
                    // Cleared only on the success path. When the DataSet is null, neither list nor
                    // message is set.
                    staffListResponse.ErrorMessage = "";
                }
            }
            else
            {
                staffListResponse.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // The response body is the model itself, serialized by Web API's formatter.
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, staffListResponse);
            return response;
        }
        #endregion

        #region "GetAutoAssignedstaff"
        /// <summary>
        /// Returns one staff user id chosen by the data layer for the given product.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetAutoAssignedstaff")]
        public HttpResponseMessage GetAutoAssignedstaff(CommonCls common)
        {
            CommonResp commonresp = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataTable dt = new DataTable();
                // Passes both Userid and Product through as received; any choice between
                // candidates is made inside GetAutoAssignedstaff.
                dt = authwrp.GetAutoAssignedstaff(common.Userid, common.Product);
                // An empty table is reported as "Try Again" with an empty Resp rather than as an
                // error status.
                if (dt.Rows.Count > 0)
                {
                    // Only the first row's Userid is used, even when several rows come back.
                    commonresp.Resp = dt.Rows[0]["Userid"].ToString();
                    commonresp.ErrorMessage = "";
                }
                else
                {
                    commonresp.Resp = "";
                    // Resp is set to empty here so clients always see the field on this branch. On
                    // the id-mismatch branch Resp is not assigned.
                    commonresp.ErrorMessage = "Try Again";
                }
            }
            else
            {
                commonresp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, commonresp);
            return response;
        }
        #endregion

        #region "GetCompanyList"
        /// <summary>
        /// Builds a distinct company list from the same packed string GetUserList returns, so it
        /// shares that data's format rules.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetCompanyList")]
        public HttpResponseMessage GetCompanyList(CommonCls common)
        {
            CompanyList compList = new CompanyList();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataSet dt = new DataSet();
                // Calls the user-list query, not a company-specific one; companies are derived
                // from field index 4 of each entry.
                dt = authwrp.GetUserList(common.Userid);
                if (dt != null)
                {
                    compList.companies = new List<Companies>();
                    dt.Tables[0].TableName = "Companies";
                    string Userid = dt.Tables[0].Rows[0]["users"].ToString();
                    // Same comma split as GetUserList; each piece is one user entry.
                    string[] UserIds = Userid.Split(',');

                    DataTable dtable = new DataTable();

                    // A scratch one-column table exists so DataView.ToTable can remove duplicates.
                    dtable.Columns.Add("Companyname", typeof(string));
                    for (int i = 0; i < UserIds.Length; i++)
                    {
                        string[] UserS = UserIds[i].ToString().Split('|');

                        DataRow d = dtable.NewRow();
                        // Index 4 is the company field, so every entry needs at least five
                        // pipe-separated parts.
                        d["Companyname"] = UserS[4].ToString();

                        dtable.Rows.Add(d);
                    }

                    DataView dv = new DataView(dtable);
                    // ToTable with distinct=true keeps one row per distinct Companyname. Example:
                    // companies C1, C1, C2 become C1, C2.
                    DataTable dtcom = dv.ToTable(true, "Companyname");

                    // Output order follows the distinct table, which keeps the first-seen order of
                    // each name.
                    for (int i = 0; i < dtcom.Rows.Count; i++)
                    {
                        Companies comp = new Companies();

                        comp.CompanyName = dtcom.Rows[i]["Companyname"].ToString();

                        compList.companies.Add(comp);
                    }
                    compList.ErrorMessage = "";
                }
            }
            else
            {
                compList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, compList);
            return response;
        }
        #endregion

        #region "GetDepartmentList"
        /// <summary>
        /// Mirrors GetCompanyList but takes field index 3, the department, and removes duplicates
        /// the same way.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDepartmentList")]
        public HttpResponseMessage GetDepartmentList(CommonCls common)
        {
            DepartmentList depList = new DepartmentList();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataSet dt = new DataSet();
                // Relies on the same packed "users" cell, so a change to that format affects
                // users, companies and departments together.
                dt = authwrp.GetUserList(common.Userid);
                if (dt != null)
                {
                    depList.departments = new List<Departments>();
                    dt.Tables[0].TableName = "Departments";
                    string Userid = dt.Tables[0].Rows[0]["users"].ToString();
                    string[] UserIds = Userid.Split(',');

                    DataTable dtable = new DataTable();

                    dtable.Columns.Add("Departments", typeof(string));
                    for (int i = 0; i < UserIds.Length; i++)
                    {
                        string[] UserS = UserIds[i].ToString().Split('|');

                        DataRow d = dtable.NewRow();
                        // Index 3 must exist in every entry, or the read throws before any
                        // department is added.
                        d["Departments"] = UserS[3].ToString();

                        dtable.Rows.Add(d);
                    }

                    DataView dv = new DataView(dtable);
                    // Example: departments D1, D2, D1 reduce to D1, D2 in first-seen order.
                    DataTable dtcom = dv.ToTable(true, "Departments");

                    for (int i = 0; i < dtcom.Rows.Count; i++)
                    {
                        Departments comp = new Departments();

                        comp.DepartmentName = dtcom.Rows[i]["Departments"].ToString();

                        depList.departments.Add(comp);
                    }
                    depList.ErrorMessage = "";
                }
            }
            else
            {
                depList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, depList);
            return response;
        }
        #endregion

        #region "GetModuleList"
        /// <summary>
        /// Lists the modules the data layer returns for the user, as id and name pairs only.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetModuleList")]
        public HttpResponseMessage GetModuleList(CommonCls common)
        {
            ModuleListResp ModuleList = new ModuleListResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataTable dt = new DataTable();
                // Unlike the user-list actions, this works on a DataTable and checks the row
                // count, not null.
                dt = authwrp.GetModules(common.Userid);
                // Zero rows gives "No Records" and leaves modules unset, so clients cannot rely on
                // an empty list.
                if (dt.Rows.Count > 0)
                {
                    ModuleList.modules = new List<Modules>();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Modules md = new Modules();
                        // Values are copied as text, so ModuleID reaches the client as a string
                        // even though other actions parse ids to int.
                        md.ModuleID = dt.Rows[i]["ModuleID"].ToString();
                        md.ModuleName = dt.Rows[i]["ModuleName"].ToString();
                        ModuleList.modules.Add(md);
                    }
                    ModuleList.ErrorMessage = "";
                }
                else
                {
                    // This text is sent with the same 201 status as a successful list.
                    ModuleList.ErrorMessage = "No Records";
                }
            }
            else
            {
                ModuleList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, ModuleList);
            return response;
        }
        #endregion

        #region "GetModuleDetails"
        /// <summary>
        /// Returns the full settings of one module, taken from the first row of the detail query.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetModuleDetails")]
        public HttpResponseMessage GetModuleDetails(ModuleDetailsReq common)
        {
            ModuleDetailsResp ModuleList = new ModuleDetailsResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataTable dt = new DataTable();
                // ModuleID is converted to text for the data call, so the data layer receives it
                // as a string.
                dt = authwrp.GetModulesDetails(common.Userid, common.ModuleID.ToString());
                // Only row 0 is read; any extra rows are ignored.
                if (dt.Rows.Count > 0)
                {
                    // int.Parse needs plain integer text; a DBNull converts to an empty string and
                    // makes the parse throw.
                    ModuleList.PanelID = int.Parse(dt.Rows[0]["PanelID"].ToString());
                    ModuleList.ModuleID = int.Parse(dt.Rows[0]["ModuleID"].ToString());
                    ModuleList.MainMenuID = int.Parse(dt.Rows[0]["MainMenuId"].ToString());
                    // bool.Parse accepts only "True" or "False" text, in any case. A boolean
                    // column's ToString gives exactly that, but 0/1 text would throw.
                    ModuleList.DisplayTabular = bool.Parse(dt.Rows[0]["DisplayTabular"].ToString());
                    ModuleList.IDPrefix = dt.Rows[0]["IDPrefix"].ToString();
                    ModuleList.IDTypeSearch = dt.Rows[0]["IDTypeSearch"].ToString();
                    ModuleList.IsActive = bool.Parse(dt.Rows[0]["IsActive"].ToString());
                    ModuleList.IsIDGenerate = bool.Parse(dt.Rows[0]["IsIDGenerate"].ToString());
                    ModuleList.MenuID = int.Parse(dt.Rows[0]["MenuID"].ToString());
                    ModuleList.ModuleName = dt.Rows[0]["ModuleName"].ToString();
                    ModuleList.SeoCharset = dt.Rows[0]["SeoCharset"].ToString();
                    ModuleList.SeoContentType = dt.Rows[0]["SeoContentType"].ToString();
                    ModuleList.SeoCopyRight = dt.Rows[0]["SeoCopyRight"].ToString();
                    ModuleList.SeoMetaDescription = dt.Rows[0]["SeoMetaDescription"].ToString();
                    ModuleList.SeoMetaKeywords = dt.Rows[0]["SeoMetaKeywords"].ToString();
                    ModuleList.SeoPageTitle = dt.Rows[0]["SeoPageTitle"].ToString();
                    ModuleList.SeoRobots = dt.Rows[0]["SeoRobots"].ToString();
                    ModuleList.SeoViewPort = dt.Rows[0]["SeoViewPort"].ToString();
                    ModuleList.IsForMail = bool.Parse(dt.Rows[0]["IsForMail"].ToString());
                    ModuleList.ErrorMessage = "";
                }
                else
                {
                    ModuleList.ErrorMessage = "No Records";
                }
            }
            else
            {
                ModuleList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, ModuleList);
            return response;
        }
        #endregion

        #region "Add_UpdateModuleDetails"
        /// <summary>
        /// Adds or updates one module through a single data call; ModuleID 0 marks a new module.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Add_UpdateModuleDetails")]
        public HttpResponseMessage Add_UpdateModuleDetails(AddModuleRequest common)
        {
            CommonResp commonresp = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // Names shorter than three characters after trimming are rejected. Example: " ab "
                // trims to "ab", length 2, so nothing is saved.
                if (common.ModuleName.Trim().Length < 3)
                {
                    commonresp.ErrorMessage = "Enter Modulename";
                    // Returns early with only ErrorMessage set and skips the data layer entirely.
                    HttpResponseMessage response2 = Request.CreateResponse(HttpStatusCode.Created, commonresp);
                    return response2;
                }
                else
                {
                    UserAuthentication authwrp = new UserAuthentication();
                    string Resp = string.Empty;
                    DataTable dt = new DataTable();
                    bool valPage = common.IsPhysicalPage;
                    if (common.IsPhysicalPage == null)
                        common.IsPhysicalPage = false;
                    if (common.PhysicalPagePath == null)
                        common.PhysicalPagePath = "";
                    bool valMail = common.IsForMail;
                    if (common.IsForMail == null)
                        common.IsForMail = false;
                    // All module fields, the panel id and the physical-page and mail flags go to
                    // the data layer in one call, which decides between insert and update.
                    authwrp.Add_UpdateModuleDetails(common.Userid, common.ModuleID, common.DisplayTabular, common.IDPrefix, common.IDTypeSearch, common.IsActive, common.IsIDGenerate, common.MenuID, common.ModuleName, common.SeoCharset, common.SeoContentType, common.SeoCopyRight, common.SeoMetaDescription, common.SeoMetaKeywords, common.SeoPageTitle, common.SeoRobots, common.SeoViewPort,common.PanelID, common.IsPhysicalPage, common.PhysicalPagePath,common.IsForMail);
                    commonresp.ErrorMessage = "";
                    // Only the response text depends on ModuleID. The same data call above is made
                    // whether ModuleID is 0 or not.
                    if (common.ModuleID == 0)
                        commonresp.Resp = "Added..";
                    else
                        commonresp.Resp = "Updated..";
                }
            }
            else
            {
                commonresp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, commonresp);
            return response;
        }
        #endregion

        #region "GetPanelList"
        /// <summary>
        /// Lists panels and is the one action here that honours the Isallapiencrypt setting on both
        /// request and response.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetPanelList")]
        public HttpResponseMessage GetPanelList(CommonCls common)
        {
            PanelListResp PanelList = new PanelListResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            // The setting is read on every call, so changing it affects the next request without
            // other code changes.
            string IsAllApiEncrypt = System.Configuration.ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (IsAllApiEncrypt.ToUpper() == "YES")
            {
                // When encryption is on, the real request is carried in EncryptedData, and
                // Decryptapidata turns it into JSON text.
                string EncryptedData = Decryptapidata(common.EncryptedData);
                // The decrypted JSON replaces the whole request object, so the Userid check below
                // uses the decrypted value, not any plain field.
                common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonCls>(EncryptedData);
            }
            // The identity check runs after decryption so it compares the decrypted Userid.
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataTable dt = new DataTable();
                dt = authwrp.GetPanelList(common.Userid);
                if (dt.Rows.Count > 0)
                {
                    PanelList.panelLists = new List<AdminPanelAPI.Models.PanelList>();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        AdminPanelAPI.Models.PanelList pl = new AdminPanelAPI.Models.PanelList();
                        // Each panel row is parsed field by field; IsActive, PanelID and Vertical
                        // must hold text that bool.Parse or int.Parse accept.
                        pl.IsActive = bool.Parse(dt.Rows[i]["IsActive"].ToString());
                        pl.MainLogoURL = dt.Rows[i]["MainLogoURL"].ToString();
                        pl.PanelID = int.Parse(dt.Rows[i]["PanelID"].ToString());
                        pl.PanelName = dt.Rows[i]["PanelName"].ToString();
                        pl.Vertical = bool.Parse(dt.Rows[i]["Vertical"].ToString());
                        PanelList.panelLists.Add(pl);

                    }
                    PanelList.ErrorMessage = "";
                }
                else
                {
                    PanelList.ErrorMessage = "No Records";
                }
            }
            else
            {
                PanelList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }

            // The same setting, already read above, chooses the reply shape, so request and reply
            // are always encrypted or plain together.
            if (IsAllApiEncrypt.ToUpper() == "YES")
            {
                // The whole model, including any ErrorMessage, is serialized to JSON first and
                // then encrypted, so the body is a single string.
                string resp = Encryptapidata(Newtonsoft.Json.JsonConvert.SerializeObject(PanelList).ToString());
                HttpResponseMessage response2 = Request.CreateResponse(HttpStatusCode.Created, resp);
                return response2;
            }
            else
            {
                // In plain mode the model is returned as-is for the formatter to serialize.
                HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, PanelList);
                return response;
            }


        }
        #endregion

        #region "Add_UpdatePanelList"
        /// <summary>
        /// Adds or updates one panel; PanelID 0 marks a new panel.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Add_UpdatePanelList")]
        public HttpResponseMessage Add_UpdatePanelList(AddUpdatePanelListReq common)
        {
            CommonResp commonresp = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // Uses the same three-character minimum as module names, measured after trimming.
                if (common.PanelName.Trim().Length < 3)
                {
                    // The validation message goes into Resp here, not ErrorMessage, and there is
                    // no early return, so the shared response below sends it.
                    commonresp.Resp = "Enter Panel Name";
                }
                else
                {
                    UserAuthentication authwrp = new UserAuthentication();
                    string Resp = string.Empty;
                    // User id, panel id, name, active flag, vertical flag and logo URL go to the
                    // data layer in one call.
                    authwrp.Add_UpdatePanelList(common.Userid,common.PanelID, common.PanelName, common.IsActive,common.Vertical, common.MainLogoURL);
                    commonresp.ErrorMessage = "";
                    // Only the response text depends on PanelID; the data call above is the same
                    // in both cases.
                    if (common.PanelID == 0)
                        commonresp.Resp = "Added..";
                    else
                        commonresp.Resp = "Updated..";
                }
            }
            else
            {
                commonresp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, commonresp);
            return response;
        }
        #endregion

        #region "GetMainMenuList"
        /// <summary>
        /// The route is api/Login/MainMenuList, and the list is filtered by the panel id sent with
        /// the request.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/MainMenuList")]
        public HttpResponseMessage MainMenuList(CommonCls common)
        {
            MainMenuListResp MenuList = new MainMenuListResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication authwrp = new UserAuthentication();
                string Resp = string.Empty;
                DataTable dt = new DataTable();
                // Passes PanelID straight through; which menus match is decided inside
                // GetMainMenuList.
                dt = authwrp.GetMainMenuList(common.Userid, common.PanelID);
                if (dt.Rows.Count > 0)
                {
                    MenuList.mainMenuItems = new List<MainMenuItems>();

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        MainMenuItems md = new MainMenuItems();
                        md.IconClassName = dt.Rows[i]["IconClassName"].ToString();
                        md.IconHeight = dt.Rows[i]["IconHeight"].ToString();
                        md.IconWidth = dt.Rows[i]["IconWidth"].ToString();
                        md.IsActive = bool.Parse(dt.Rows[i]["IsActive"].ToString());
                        // MainMenuID, PanelID, MenuSequenceNo and the heading id are parsed with
                        // int.Parse, so each column must hold integer text.
                        md.MainMenuID = int.Parse(dt.Rows[i]["MainMenuID"].ToString());
                        md.MainMenuLogopath = dt.Rows[i]["MainMenuLogopath"].ToString();
                        md.MainMenuName = dt.Rows[i]["MainMenuName"].ToString();
                        md.PanelID = int.Parse(dt.Rows[i]["PanelID"].ToString());
                        md.MenuSequenceNo = int.Parse(dt.Rows[i]["MenuSequenceNo"].ToString());
                        // The property is HeaderID but the column read is HeadingID, so a rename
                        // on either side must keep this mapping.
                        md.HeaderID = int.Parse(dt.Rows[i]["HeadingID"].ToString());
                        md.HeaderName = dt.Rows[i]["HeaderName"].ToString();
                        md.DefaultDBname= dt.Rows[i]["DefaultDBname"].ToString();
                        md.DefaultTableName= dt.Rows[i]["DefaultTableName"].ToString();
                        // ServerName is filled from the DefaultServerName column; like the other
                        // string fields it passes through as text.
                        md.ServerName= dt.Rows[i]["DefaultServerName"].ToString();

                        MenuList.mainMenuItems.Add(md);
                    }
                    MenuList.ErrorMessage = "";
                }
                else
                {
                    MenuList.ErrorMessage = "No Records";
                }
            }
            else
            {
                MenuList.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Returns 201 for lists, "No Records" and id mismatches alike; only ErrorMessage tells
            // them apart.
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.Created, MenuList);
            return response;
        }
        #endregion


    }
}
