/*
 * Admin panel endpoints that add or update main menus and submenus, list a module's fields, store
 * static values for a field, and save dynamic UI field mappings one at a time or in bulk. Each
 * action first requires the body's Userid to equal the authenticated identity's name, ignoring
 * case. Storage is left to a new UserAuthentication instance, and the outcome is reported in the
 * response object's Resp and ErrorMessage. The mapping actions run a fixed order of calls: section
 * reset, field or button save, then section, dependent-field, static-value and dependent-section
 * writes keyed by the resulting field id.
 */
using AdminPanelAPI.Controllers;
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        #region -- Add UPdate Main Menu

        /// <summary>
        /// Adds a main menu or updates an existing one, then writes an IP log entry. A caller
        /// holding any one of the listed role claims gets in, and each role string must match the
        /// claim value exactly, including inner spaces such as "TEAM LEADER".
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/Add_UpdateMainMenuList")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage Add_UpdateMainMenuList(AddUpdateMainMenuReq common)
        {
            CommonResp res = new CommonResp();
            // The cast assumes claims-based authentication, so User.Identity is a ClaimsIdentity
            // whose Name holds the user id that the request body is checked against.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            // Both sides are upper-cased, so "admin1" in the body matches an identity named
            // "ADMIN1". A body without Userid throws here, because ToUpper is called on null
            // before any check.
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                // The name is trimmed before its length is counted, so "  ab " becomes "ab" with
                // length 2 and is rejected. In that case only Resp is set and ErrorMessage keeps
                // its default, so callers should test Resp as well.
                if (common.MainMenuName.Trim().Length < 3)
                {
                    res.Resp = "Enter Main Menu Name";
                }
                else
                {
                    string resp = string.Empty;
                    UserAuthentication login = new UserAuthentication();
                    // Every request field is passed in a fixed order, and this call must come
                    // before the response text is chosen because a thrown exception would skip
                    // that step.
                    login.Add_UpdateMainMenuList(common.Userid, common.PanelID, common.MainMenuID, common.MainMenuName, common.MainMenuLogopath, common.IsActive, common.IconHeight, common.IconWidth, common.IconClassName, common.MenuSequenceNo, common.HeaderID, common.HeaderName, common.DefaultDBname, common.DefaultTableName, common.ServerName);
                    res.ErrorMessage = "";
                    // The reply text depends only on the id sent: 0 gives "Added..", and any other
                    // value such as 14 gives "Updated..".
                    if (common.MainMenuID == 0)
                        res.Resp = "Added..";
                    else
                        res.Resp = "Updated..";

                    string details = "";
                    // The log entry records the caller's IP and the menu name under the action
                    // label "GetMenuItems", and it is written only after the save call has
                    // returned.
                    string ipAddress = getIpAddress();
                    details = "Add_UpdateMainMenuList API Called For header Type:" + common.MainMenuName;
                    login.SaveIPLogs(common.Userid, "GetMenuItems", ipAddress, details, "","");

                }
            }
            else
            {
                // A user mismatch skips validation, the save and logging alike, and sets only
                // ErrorMessage.
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // Every outcome returns HTTP 201 Created, including validation failures and user
            // mismatch, so success can only be told from the body.
            return Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
        }

        #endregion

        #region ----------------Add_updateSubMenuList

        /// <summary>
        /// Adds a submenu or updates an existing one under a main menu, following the same user
        /// check, name rule, reply text and IP logging as the main-menu action.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/Add_UpdateSubMenuList")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage Add_UpdateSubMenuList(Add_UpdateSubmenuList common)
        {
            CommonResp res = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                // A submenu name must have at least 3 characters after trimming, so "Ab" is
                // rejected while " Abc " is accepted.
                if (common.SubmenuName.Trim().Length < 3)
                {
                    res.Resp = "Enter Submenu Name";
                }
                else
                {
                    string resp = string.Empty;
                   
                    UserAuthentication login = new UserAuthentication();

                    // Null database and table names become empty strings before being passed on.
                    // The other optional strings, such as LinkURL and PathUrl, are passed through
                    // unchanged.
                    if (common.DefaultDbname == null) common.DefaultDbname = "";

                    if (common.DefaultTabname == null) common.DefaultTabname = "";

                    login.Add_UpdateSubMenuList(common.Userid, common.MainMenuID, common.MenuID, common.SubmenuName, common.IsActive, common.PanelID, common.SubMenuSequenceNo, common.DeviceType, common.IconPathUrl, common.SubMenuIconClsName, common.DefaultDbname, common.DefaultTabname, common.PathUrl, common.HeaderID, common.HeaderName,common.Servername, common.LinkURL);
                    res.ErrorMessage = "";
                    // MenuID decides the wording: 0 gives "Added.." and any other id gives
                    // "Updated..".
                    if (common.MenuID == 0)
                        res.Resp = "Added..";
                    else
                        res.Resp = "Updated..";

                    string details = "";
                    string ipAddress = getIpAddress();
                    // The log detail holds the submenu name and is written after the save.
                    details = "Add_UpdateMainMenuList API Called For header Type:" + common.SubmenuName;
                    login.SaveIPLogs(common.Userid, "GetMenuItems", ipAddress, details, "","");

                }
            }
            else
            {
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
        }

        #endregion

        #region --------Get FieldID
        /// <summary>
        /// Returns the id and name of each field for the ModuleID in the request, as a list built
        /// from the rows of the returned DataTable.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/GetFieldID")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage GetFieldID(CommonCls common)
        {
            FieldIDResp res = new FieldIDResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication login = new UserAuthentication();
                DataTable dt = new DataTable();
                string resp = string.Empty;
                // The query is keyed by both the user and the module, and its result replaces the
                // empty table created just above.
                dt = login.GetFieldID(common.Userid, common.ModuleID);
                // The list is created before the loop, so a module with no rows returns an empty
                // list rather than null.
                res.fields = new List<FieldIDcls>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    FieldIDcls fld = new FieldIDcls();
                    // The id is parsed from the cell's text, so a cell holding "42" gives 42,
                    // while a DBNull or non-numeric value makes int.Parse throw and fails the
                    // whole request. DataTable column lookup by name ignores case, which is why
                    // "fieldname" can be read with that spelling.
                    fld.FieldID = int.Parse(dt.Rows[i]["FieldID"].ToString());
                    fld.FieldName = dt.Rows[i]["fieldname"].ToString();
                    res.fields.Add(fld);
                }
                res.ErrorMessage = "";
            }
            else
            {
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
        }

        #endregion

        #region --------Insert STatic Field Values

        /// <summary>
        /// Stores one static value for a field, with its sequence number and active flag.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/InsertStaticValues")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage InsertStaticValues(InsertStaticReq common)
        {
            CommonResp res = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                // Whitespace-only values are rejected after trimming, and unlike the menu actions
                // both Resp and ErrorMessage are set in that case. A null Value throws.
                if (common.Value.Trim().Length > 0)
                {

                    UserAuthentication login = new UserAuthentication();
                    string resp = string.Empty;
                    // The FieldID is taken from the request as is, so the field must already exist
                    // for the value to attach to it.
                    login.InsertStaticValues(common.Userid, common.FieldID, common.IsActive, common.Seqno, common.Value);
                    res.Resp = "Success";
                    res.ErrorMessage = "";
                }
                else
                {
                    res.Resp = "Enter Value";
                    res.ErrorMessage = "Empty value";
                }
            }
            else
            {
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
        }

        #endregion

        #region --------SaveColumns

        /// <summary>
        /// Saves one dynamic field or button definition together with its sections, dependent
        /// fields, static values and section-visibility rules, all taken from one request.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/Insert_Save_FinalMappingFields")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage Insert_Save_FinalMappingFields(SaveFieldRequest common)
        {
            CommonResp res = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication login = new UserAuthentication();

                string resp = string.Empty;
                // The request values are copied into locals so they can be passed by position to
                // the long insert signature, and the order of the arguments there must match these
                // names.
                int ModuleID = common.dynamicuifields.ModuleID;  

                // FieldID 0 marks a new field. This local is the one later replaced by the id the
                // insert returns, while common.dynamicuifields.FieldID keeps the value that was
                // sent.
                int FieldID = common.dynamicuifields.FieldID;           
                string FieldName = common.dynamicuifields.FieldName;              
                string inputtype = common.dynamicuifields.inputtype;              
                string PlaceHolder_Label = common.dynamicuifields.PlaceHolder_Label;            
                bool IsMandatory = common.dynamicuifields.IsMandatory;
                bool IsAutoFill = common.dynamicuifields.IsAutoFill;
                bool IsCalender = common.dynamicuifields.IsCalender;
                bool DefaultVisibility = common.dynamicuifields.DefaultVisibility;
                int Row_IDX = common.dynamicuifields.Row_IDX;
                int Col_IDX = common.dynamicuifields.Col_IDX;
                string DBColumnName = common.dynamicuifields.DBColumnName;
                bool DependentCol = common.dynamicuifields.DependentCol;
                string Tabname = common.dynamicuifields.Tabname;
                string DBName = common.dynamicuifields.DBName;
                bool IsActive = common.dynamicuifields.IsActive;
                string CreatedBy = common.Userid;
                // The creation time is taken from the server's local clock and formatted as text,
                // so 2:05:07 pm appears as 14:05:07 in the time part.
                string CreatedOn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                int MainFieldID = common.dynamicuifields.MainFieldID;
                int Values_static_db_api_computed = common.dynamicuifields.Values_static_db_api_computed;
                string value_dbname = common.dynamicuifields.value_dbname;
                string value_tablename = common.dynamicuifields.value_tablename;
                string ValueColumnname = common.dynamicuifields.ValueColumnname;
                string SearchColumn = common.dynamicuifields.SearchColumn; 
                string SearchValueDropDown = common.dynamicuifields.SearchValueDropDown;
                bool AutoIDDisplay = common.dynamicuifields.AutoIDDisplay;
                bool IsClickEventAvailable = common.dynamicuifields.IsClickEventAvailable;
                string FieldHeight = common.dynamicuifields.FieldHeight;
                string FieldWidth = common.dynamicuifields.FieldWidth;
                bool IsToolTip = common.dynamicuifields.IsToolTip;
                string ToolTipText = common.dynamicuifields.ToolTipText;
                bool IsCheckinDependentTable = common.dynamicuifields.IsCheckinDependentTable;
                // IsForMail starts as false, is then set from the request, and this local is what
                // both the button insert and the field insert receive.
                bool IsForMail = false;
                string ConditionalFields = common.dynamicuifields.ConditionalFields;
                string ConditionalFieldsColumns = common.dynamicuifields.ConditionalFieldsColumns;
                string colspan = common.dynamicuifields.colspan;
                string Align = "";
                if (common.dynamicuifields.Align == null) Align = "";
                else Align = common.dynamicuifields.Align;
                bool IsHeaderField = false;
                if (common.dynamicuifields.IsHeaderField == null) IsHeaderField = false;
                else IsHeaderField = common.dynamicuifields.IsHeaderField;

                if (common.dynamicuifields.IsForMail == null) IsForMail = false;
                else IsForMail = common.dynamicuifields.IsForMail;

                // This runs before any insert and receives the FieldID from the request, which is
                // 0 for a new field, so it never sees the id created below.
                login.DisableSectionList_on_Fields(common.Userid, common.dynamicuifields.FieldID);

                // The type check ignores case, so "button" and "Button" both take the button path.
                // A null inputtype throws, and the button path also needs buttondetail to be
                // present.
                if (common.dynamicuifields.inputtype.ToUpper() == "BUTTON")
                {

                    int newly_created_buttonid = login.Insert_UpdateButtonFields(common.Userid, common.dynamicuifields.ModuleID, common.dynamicuifields.FieldID, common.dynamicuifields.FieldName, common.buttondetail.ButtonOperation,
                        common.dynamicuifields.IsActive, common.dynamicuifields.FieldHeight, common.dynamicuifields.FieldWidth, common.buttondetail.Buttoncolorcode, common.dynamicuifields.Row_IDX, common.dynamicuifields.Col_IDX,
                        common.buttondetail.IsButtonforFileUpload, common.buttondetail.UploadPathforfile, colspan, common.dynamicuifields.Align, common.dynamicuifields.IsHeaderField, IsForMail);
                    // Only a new field takes the returned id: a request FieldID of 0 with an
                    // insert result of 57 makes the local 57, while a request FieldID of 12 keeps
                    // 12 whatever the insert returns.
                    if (FieldID == 0) FieldID = newly_created_buttonid;

                    // Each dependent button row is passed with its own buttonID and FieldID from
                    // the request, not the id just created, and buttonFields must not be null.
                    foreach (ButtonFields btnfleds in common.buttondetail.buttonFields)
                    {
                        login.Insert_UpdateButtonDependFields(common.Userid, common.dynamicuifields.ModuleID, btnfleds.buttonID, btnfleds.FieldID, btnfleds.IsActive, btnfleds.DBname, btnfleds.Tabname, btnfleds.Colname);
                    }
                }
                else
                {
                    // The returned id is used only when the request FieldID is 0, and it decides
                    // which field the section rows and static values below are attached to.
                    int newly_created_fieldid = 0;
                    newly_created_fieldid = login.Insert_UpdateDynamicFields(common.Userid, ModuleID, FieldID, FieldName, inputtype, PlaceHolder_Label, IsMandatory, IsAutoFill, IsCalender, DefaultVisibility,
                                Row_IDX, Col_IDX, DBColumnName, DependentCol, Tabname, DBName, IsActive, CreatedBy, CreatedOn, MainFieldID,
                                Values_static_db_api_computed, value_dbname, value_tablename, ValueColumnname, SearchColumn, SearchValueDropDown, AutoIDDisplay, IsClickEventAvailable, FieldHeight, FieldWidth,
                                IsToolTip, ToolTipText, IsCheckinDependentTable, colspan, common.dynamicuifields.Align, common.dynamicuifields.IsHeaderField, IsForMail);

                    if (FieldID == 0) FieldID = newly_created_fieldid;
                }

                // Count is read directly, so sectionsLists must be present even if it is empty,
                // and an empty list skips the section writes.
                if (common.dynamicuifields.sectionsLists.Count>0)
                {
                    foreach(SectionsList sec in common.dynamicuifields.sectionsLists)
                    {
                        // When the request carried FieldID 0, the section rows are linked to the
                        // id returned by the field or button insert, since the request value is
                        // still 0.
                        if (common.dynamicuifields.FieldID == 0)
                            login.InsertSectionList(common.Userid, sec.SectionID, sec.SectionName, ModuleID, FieldID, sec.Sec_RowIDX.ToString(), sec.Sec_ColIDX.ToString());
                        else
                            login.InsertSectionList(common.Userid, sec.SectionID, sec.SectionName, ModuleID, common.dynamicuifields.FieldID, sec.Sec_RowIDX.ToString(), sec.Sec_ColIDX.ToString());
                    }
                }

                // Dependent field rows are written only when the flag is set, and each row's
                // MainFieldID and ModuleID come from the row itself rather than from the field
                // saved above.
                if (IsCheckinDependentTable)
                {
                    foreach(DependentFields dependentfld in common.dynamicuifields.dependentFields)
                    {
                        login.Insert_UpdateDependentFields(common.Userid, dependentfld.MainFieldID, dependentfld.MainColValue, dependentfld.ModuleID, dependentfld.SubcolID, dependentfld.FieldVisible,
                            dependentfld.IsActive);
                    }
                }               

                // Static values are written only when Values_static_db_api_computed is exactly 1,
                // and any other value, such as 0 or 2, skips them. They use the local FieldID, so
                // a new field's values attach to the id the insert returned.
                if (common.dynamicuifields.Values_static_db_api_computed == 1)
                {
                    foreach(StaticFieldsValue stcval in common.dynamicuifields.staticfieldvalue)
                    {
                        login.InsertStaticValues(common.Userid, FieldID, stcval.IsActive, stcval.Seqno, stcval.Value);
                    }                  

                }

                // Count is read directly, so dependentSectiononFieldValues must not be null. Each
                // rule is written with its own MainFieldID, whatever field was saved above.
                if (common.dynamicuifields.dependentSectiononFieldValues.Count>0)
                {
                    foreach(DependentSectiononFieldValue depsec in common.dynamicuifields.dependentSectiononFieldValues)
                    {
                        login.InsertDependSectionValues(common.Userid, depsec.MainFieldID, depsec.SectionVisibility, depsec.MainFieldValue, depsec.SectionID, depsec.SectionName);
                    }                   
                }

                // Success is reported only after every write has returned, and an exception from
                // any of them ends the request before this point.
                res.Resp = "Success";
                res.ErrorMessage = "";
            }
            else
            {
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            var resp1 = Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
            return resp1;
        }

        #endregion

        #region ------Insert final Mapping Bulk

        /// <summary>
        /// Applies the single-field save to each item in the list. The user check is made once on
        /// the outer Userid, and that Userid is also used as CreatedBy and as the user passed to
        /// every call.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [Route("api/Login/Insert_Save_BulkFinalMappingFields")]
        [HttpPost]
        public System.Net.Http.HttpResponseMessage Insert_Save_BulkFinalMappingFields(SaveFieldBulkRequest bulkRequest)
        {
            CommonResp res = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> claims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            if (bulkRequest.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // Items are processed in list order. An exception on one item stops the loop,
                // leaving earlier items already processed, and an empty list writes nothing but
                // still reports Success.
                foreach (BulkRequest common in bulkRequest.bulkRequests)
                {
                    // A fresh UserAuthentication is created for each item, so no instance state
                    // carries over from one item to the next.
                    UserAuthentication login = new UserAuthentication();

                    string resp = string.Empty;
                    int ModuleID = common.dynamicuifields.ModuleID;

                    // The field id is reset from each item, so an id created for one item never
                    // reaches the next.
                    int FieldID = common.dynamicuifields.FieldID;
                    string FieldName = common.dynamicuifields.FieldName;
                    string inputtype = common.dynamicuifields.inputtype;
                    string PlaceHolder_Label = common.dynamicuifields.PlaceHolder_Label;
                    bool IsMandatory = common.dynamicuifields.IsMandatory;
                    bool IsAutoFill = common.dynamicuifields.IsAutoFill;
                    bool IsCalender = common.dynamicuifields.IsCalender;
                    bool DefaultVisibility = common.dynamicuifields.DefaultVisibility;
                    int Row_IDX = common.dynamicuifields.Row_IDX;
                    int Col_IDX = common.dynamicuifields.Col_IDX;
                    string DBColumnName = common.dynamicuifields.DBColumnName;
                    bool DependentCol = common.dynamicuifields.DependentCol;
                    string Tabname = common.dynamicuifields.Tabname;
                    string DBName = common.dynamicuifields.DBName;
                    bool IsActive = common.dynamicuifields.IsActive;
                    string CreatedBy = bulkRequest.Userid;
                    // The timestamp is recomputed for each item, so items in one batch can carry
                    // different CreatedOn values.
                    string CreatedOn = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    int MainFieldID = common.dynamicuifields.MainFieldID;
                    int Values_static_db_api_computed = common.dynamicuifields.Values_static_db_api_computed;
                    string value_dbname = common.dynamicuifields.value_dbname;
                    string value_tablename = common.dynamicuifields.value_tablename;
                    string ValueColumnname = common.dynamicuifields.ValueColumnname;
                    string SearchColumn = common.dynamicuifields.SearchColumn;
                    string SearchValueDropDown = common.dynamicuifields.SearchValueDropDown;
                    bool AutoIDDisplay = common.dynamicuifields.AutoIDDisplay;
                    bool IsClickEventAvailable = common.dynamicuifields.IsClickEventAvailable;
                    string FieldHeight = common.dynamicuifields.FieldHeight;
                    string FieldWidth = common.dynamicuifields.FieldWidth;
                    bool IsToolTip = common.dynamicuifields.IsToolTip;
                    string ToolTipText = common.dynamicuifields.ToolTipText;
                    bool IsCheckinDependentTable = common.dynamicuifields.IsCheckinDependentTable;
                    bool IsForMail = false;
                    string ConditionalFields = common.dynamicuifields.ConditionalFields;
                    string ConditionalFieldsColumns = common.dynamicuifields.ConditionalFieldsColumns;
                    string colspan = common.dynamicuifields.colspan;
                    string Align = "";
                    if (common.dynamicuifields.Align == null) Align = "";
                    else Align = common.dynamicuifields.Align;
                    bool IsHeaderField = false;
                    if (common.dynamicuifields.IsHeaderField == null) IsHeaderField = false;
                    else IsHeaderField = common.dynamicuifields.IsHeaderField;

                    if (common.dynamicuifields.IsForMail == null) IsForMail = false;
                    else IsForMail = common.dynamicuifields.IsForMail;

                    // As in the single save, this runs before the item's insert and receives the
                    // item's FieldID as sent, 0 for a new field.
                    login.DisableSectionList_on_Fields(bulkRequest.Userid, common.dynamicuifields.FieldID);

                    // The case-insensitive type check sends each item down either the button path
                    // or the field path, and a button item needs buttondetail to be present.
                    if (common.dynamicuifields.inputtype.ToUpper() == "BUTTON")
                    {

                        int newly_created_buttonid = login.Insert_UpdateButtonFields(bulkRequest.Userid, common.dynamicuifields.ModuleID, common.dynamicuifields.FieldID, common.dynamicuifields.FieldName, 
                            common.buttondetail.ButtonOperation,common.dynamicuifields.IsActive, common.dynamicuifields.FieldHeight, common.dynamicuifields.FieldWidth, common.buttondetail.Buttoncolorcode, 
                            common.dynamicuifields.Row_IDX, common.dynamicuifields.Col_IDX,common.buttondetail.IsButtonforFileUpload, common.buttondetail.UploadPathforfile, colspan,
                            common.dynamicuifields.Align, common.dynamicuifields.IsHeaderField, IsForMail);
                        // For a button item sent with FieldID 0, the returned button id becomes
                        // the id used for the item's sections and static values.
                        if (FieldID == 0) FieldID = newly_created_buttonid;

                        foreach (ButtonFields btnfleds in common.buttondetail.buttonFields)
                        {
                            login.Insert_UpdateButtonDependFields(bulkRequest.Userid, common.dynamicuifields.ModuleID, btnfleds.buttonID, btnfleds.FieldID, btnfleds.IsActive, btnfleds.DBname, btnfleds.Tabname, btnfleds.Colname);
                        }
                    }
                    else
                    {
                        int newly_created_fieldid = 0;
                        newly_created_fieldid = login.Insert_UpdateDynamicFields(bulkRequest.Userid, ModuleID, FieldID, FieldName, inputtype, PlaceHolder_Label, IsMandatory, IsAutoFill, IsCalender, DefaultVisibility,
                                    Row_IDX, Col_IDX, DBColumnName, DependentCol, Tabname, DBName, IsActive, CreatedBy, CreatedOn, MainFieldID,
                                    Values_static_db_api_computed, value_dbname, value_tablename, ValueColumnname, SearchColumn, SearchValueDropDown, AutoIDDisplay, IsClickEventAvailable, FieldHeight, FieldWidth,
                                    IsToolTip, ToolTipText, IsCheckinDependentTable, colspan, common.dynamicuifields.Align, common.dynamicuifields.IsHeaderField, IsForMail);

                        // A field item sent with FieldID 0 adopts the id returned by the insert,
                        // while items with a nonzero id keep it.
                        if (FieldID == 0) FieldID = newly_created_fieldid;
                    }

                    if (common.dynamicuifields.sectionsLists.Count > 0)
                    {
                        foreach (SectionsList sec in common.dynamicuifields.sectionsLists)
                        {
                            // Sections of a new item are linked to the id created above, while
                            // items with an existing id use the id from the request.
                            if (common.dynamicuifields.FieldID == 0)
                                login.InsertSectionList(bulkRequest.Userid, sec.SectionID, sec.SectionName, ModuleID, FieldID, sec.Sec_RowIDX.ToString(), sec.Sec_ColIDX.ToString());
                            else
                                login.InsertSectionList(bulkRequest.Userid, sec.SectionID, sec.SectionName, ModuleID, common.dynamicuifields.FieldID, sec.Sec_RowIDX.ToString(), sec.Sec_ColIDX.ToString());
                        }
                    }

                    if (IsCheckinDependentTable)
                    {
                        foreach (DependentFields dependentfld in common.dynamicuifields.dependentFields)
                        {
                            login.Insert_UpdateDependentFields(bulkRequest.Userid, dependentfld.MainFieldID, dependentfld.MainColValue, dependentfld.ModuleID, dependentfld.SubcolID, dependentfld.FieldVisible,
                                dependentfld.IsActive);
                        }
                    }

                    // As in the single save, static values are written only when
                    // Values_static_db_api_computed is exactly 1, using the item's resolved
                    // FieldID.
                    if (common.dynamicuifields.Values_static_db_api_computed == 1)
                    {
                        foreach (StaticFieldsValue stcval in common.dynamicuifields.staticfieldvalue)
                        {
                            login.InsertStaticValues(bulkRequest.Userid, FieldID, stcval.IsActive, stcval.Seqno, stcval.Value);
                        }

                    }

                    if (common.dynamicuifields.dependentSectiononFieldValues.Count > 0)
                    {
                        foreach (DependentSectiononFieldValue depsec in common.dynamicuifields.dependentSectiononFieldValues)
                        {
                            login.InsertDependSectionValues(bulkRequest.Userid, depsec.MainFieldID, depsec.SectionVisibility, depsec.MainFieldValue, depsec.SectionID, depsec.SectionName);
                        }
                    }
                }
                // Success is set once, after all items have been processed, with no per-item
                // result in the reply.
                res.Resp = "Success";
                res.ErrorMessage = "";
            }
            else
            {
                res.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            var resp1 = Request.CreateResponse(System.Net.HttpStatusCode.Created, res);
            return resp1;
        }

        #endregion
    }
}
