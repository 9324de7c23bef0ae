/*
 * Backs the dynamic form screen and mail sending. GetBulkFieldIDDetails gets the field IDs for a
 * user and module, then loads a multi-table DataSet per field and maps it into a BulkFieldRequest.
 * Table 0 describes the field; tables 1, 2, 6 and 8 add its static values, dependent fields,
 * section rules and placements; a row in table 3 turns the entry into a button whose values
 * overwrite the field's. Add_UpdateSectionDetails checks a section name and hands it on for insert
 * or update. send_emailAsync builds and sends an SMTP message, fetching link attachments through
 * getstring64, then for one mail type files a copy in the IMAP Sent Items folder, and finally
 * removes the draft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Security.Claims;
using AdminPanelAPI.Models;
using System.Data.OleDb;
using System.IO;
using System.Net;
using System.Net.Mail;
using MimeKit;
using MailKit.Net.Imap;
using MailKit;
using MailKit.Security;
using System.Net.Http;
using System.Web.Http;
using HttpPostAttribute = System.Web.Http.HttpPostAttribute;
using FromBodyAttribute = System.Web.Http.FromBodyAttribute;
using HttpGetAttribute = System.Web.Http.HttpGetAttribute;
using RestSharp;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;


namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Returns 201 in both outcomes. On a Userid mismatch (case ignored) only ErrorMessage is
        /// filled and no field list is built, so callers must check ErrorMessage rather than the
        /// status code.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost,Route("api/Login/GetBulkFieldIDDetails")]
        public HttpResponseMessage GetBulkFieldIDDetails(CommonCls common)
        {
            // Userid is set only at the end, after every field is mapped, so an exception partway
            // through returns nothing of this object.
            GetBulkFieldDetailsResp resp = new GetBulkFieldDetailsResp();
            
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {                
                UserAuthentication user = new UserAuthentication();               
                DataTable dtt = new DataTable();               
                // Each row supplies one FieldID, and each FieldID costs one more GetFieldIDDetails
                // call in the loop.
                dtt = user.GetFieldID(common.Userid,common.ModuleID);

                // These default section values are fixed in code and sent with every successful
                // response.
                resp.DefaultSectionID = 8;
                resp.DefaultSectionName = "DEFAULT";

                resp.bulkFieldRequests = new List<BulkFieldRequest>();
                String eror = string.Empty;

                // Output order follows the row order of dtt, one BulkFieldRequest per row.
                for (int i = 0; i < dtt.Rows.Count; i++)
                {
                    BulkFieldRequest bulkFieldRequests = new BulkFieldRequest();

                    // A FieldID that is not an integer throws and fails the whole request.
                    int fieldid = int.Parse(dtt.Rows[i]["FieldID"].ToString());
                    DataSet dataS = new DataSet();
                    dataS = user.GetFieldIDDetails(common.Userid, common.ModuleID,fieldid);
                    // A null DataSet still adds an entry, but with no dynamicuifields or
                    // buttondetail. Otherwise tables 0 to 8 are indexed directly, so the set must
                    // contain at least nine tables even when some are empty, or the indexing
                    // throws.
                    if (dataS != null)
                    {
                        bulkFieldRequests.dynamicuifields = new DynamicUIFields();
                        // dynamicuifields is created before this check, so with table 0 empty it
                        // stays a bare object unless the button block below fills it.
                        if (dataS.Tables[0].Rows.Count > 0)
                        {
                            DataTable dtfd;
                            dtfd = new DataTable();
                            dtfd = dataS.Tables[0];
                            bool isheader = false;
                            // IsHeaderField and IsForMail use TryParse, so null or unreadable text
                            // becomes false. The other flags use bool.Parse and throw on anything
                            // but "True"/"False", including the "" that a DBNull gives.
                            bool.TryParse(dtfd.Rows[0]["IsHeaderField"].ToString(), out isheader);

                            bool ismail = false;
                            bool.TryParse(dtfd.Rows[0]["IsForMail"].ToString(), out ismail);

                            bulkFieldRequests.dynamicuifields.AutoIDDisplay = bool.Parse(dtfd.Rows[0]["AutoIDDisplay"].ToString());
                            bulkFieldRequests.dynamicuifields.Col_IDX = int.Parse(dtfd.Rows[0]["Col_IDX"].ToString());
                            bulkFieldRequests.dynamicuifields.ConditionalFields = dtfd.Rows[0]["ConditionalFields"].ToString();
                            bulkFieldRequests.dynamicuifields.ConditionalFieldsColumns = dtfd.Rows[0]["ConditionalFieldsColumns"].ToString();
                            bulkFieldRequests.dynamicuifields.DBColumnName = dtfd.Rows[0]["DBColumnName"].ToString();
                            bulkFieldRequests.dynamicuifields.DBName = dtfd.Rows[0]["DBName"].ToString();
                            bulkFieldRequests.dynamicuifields.DefaultVisibility = bool.Parse(dtfd.Rows[0]["DefaultVisibility"].ToString());
                            bulkFieldRequests.dynamicuifields.DependentCol = bool.Parse(dtfd.Rows[0]["DependentCol"].ToString());
                            bulkFieldRequests.dynamicuifields.Align = dtfd.Rows[0]["Align"].ToString();
                            bulkFieldRequests.dynamicuifields.IsHeaderField = isheader;
                            bulkFieldRequests.dynamicuifields.SearchValueDropDown = dtfd.Rows[0]["SearchValueDropDown"].ToString();
                            bulkFieldRequests.dynamicuifields.IsForMail = ismail;

                            //dependent section on field value
                            bulkFieldRequests.dynamicuifields.dependentSectiononFieldValues = new List<DependentSectiononFieldValue>();
                            // Table 6 holds rules that set a section's visibility when the main
                            // field holds a given value.
                            if (dataS.Tables[6].Rows.Count > 0)
                            {
                                for (int i6s = 0; i6s < dataS.Tables[6].Rows.Count; i6s++)
                                {
                                    DependentSectiononFieldValue dependentSectiononFieldValue = new DependentSectiononFieldValue();
                                    dependentSectiononFieldValue.MainFieldID = int.Parse(dataS.Tables[6].Rows[i6s]["mainfieldid"].ToString());
                                    dependentSectiononFieldValue.MainFieldValue = dataS.Tables[6].Rows[i6s]["mainfieldvalue"].ToString();
                                    dependentSectiononFieldValue.SectionID = int.Parse(dataS.Tables[6].Rows[i6s]["SectionID"].ToString());
                                    dependentSectiononFieldValue.SectionName = dataS.Tables[6].Rows[i6s]["SectionName"].ToString();
                                    dependentSectiononFieldValue.SectionVisibility = bool.Parse(dataS.Tables[6].Rows[i6s]["SectionVisibility"].ToString());
                                    bulkFieldRequests.dynamicuifields.dependentSectiononFieldValues.Add(dependentSectiononFieldValue);
                                }
                            }
                            // Table 2 lists dependent columns, each tied to a main field and a
                            // main column value.
                            bulkFieldRequests.dynamicuifields.dependentFields = new List<DependentFields>();
                            if (dataS.Tables[2].Rows.Count > 0)
                            {
                                for (int i2D = 0; i2D < dataS.Tables[2].Rows.Count; i2D++)
                                {
                                    DependentFields dependentTablefields = new DependentFields();
                                    dependentTablefields.Dbname = dataS.Tables[2].Rows[i2D]["Dbname"].ToString();
                                    dependentTablefields.FieldVisible = bool.Parse(dataS.Tables[2].Rows[i2D]["FieldVisible"].ToString());
                                    dependentTablefields.IsActive = bool.Parse(dataS.Tables[2].Rows[i2D]["IsActive"].ToString());
                                    dependentTablefields.MainColValue = dataS.Tables[2].Rows[i2D]["MainColValue"].ToString();
                                    dependentTablefields.MainFieldID = int.Parse(dataS.Tables[2].Rows[i2D]["MainFieldID"].ToString());
                                    dependentTablefields.ModuleID = int.Parse(dataS.Tables[2].Rows[i2D]["ModuleID"].ToString());
                                    dependentTablefields.SubcolID = int.Parse(dataS.Tables[2].Rows[i2D]["SubcolID"].ToString());
                                    dependentTablefields.Tabname = dataS.Tables[2].Rows[i2D]["Tabname"].ToString();
                                    bulkFieldRequests.dynamicuifields.dependentFields.Add(dependentTablefields);
                                }
                            }
                            // A non-numeric MainFieldID, ModuleID or Row_IDX throws here, just as
                            // Col_IDX would above.
                            bulkFieldRequests.dynamicuifields.FieldHeight = dtfd.Rows[0]["FieldHeight"].ToString();
                            bulkFieldRequests.dynamicuifields.FieldID = int.Parse(dtfd.Rows[0]["FieldID"].ToString());
                            bulkFieldRequests.dynamicuifields.FieldName = dtfd.Rows[0]["FieldName"].ToString();
                            bulkFieldRequests.dynamicuifields.FieldWidth = dtfd.Rows[0]["FieldWidth"].ToString();
                            bulkFieldRequests.dynamicuifields.inputtype = dtfd.Rows[0]["inputtype"].ToString();
                            bulkFieldRequests.dynamicuifields.IsActive = bool.Parse(dtfd.Rows[0]["IsActive"].ToString());
                            bulkFieldRequests.dynamicuifields.IsAutoFill = bool.Parse(dtfd.Rows[0]["IsAutoFill"].ToString());
                            bulkFieldRequests.dynamicuifields.IsCalender = bool.Parse(dtfd.Rows[0]["IsCalender"].ToString());
                            bulkFieldRequests.dynamicuifields.IsCheckinDependentTable = bool.Parse(dtfd.Rows[0]["IsCheckinDependentTable"].ToString());
                            bulkFieldRequests.dynamicuifields.IsClickEventAvailable = bool.Parse(dtfd.Rows[0]["IsClickEventAvailable"].ToString());
                            bulkFieldRequests.dynamicuifields.IsMandatory = bool.Parse(dtfd.Rows[0]["IsMandatory"].ToString());
                            bulkFieldRequests.dynamicuifields.IsToolTip = bool.Parse(dtfd.Rows[0]["IsToolTip"].ToString());
                            bulkFieldRequests.dynamicuifields.MainFieldID = int.Parse(dtfd.Rows[0]["MainFieldID"].ToString());
                            bulkFieldRequests.dynamicuifields.ModuleID = int.Parse(dtfd.Rows[0]["ModuleID"].ToString());
                            bulkFieldRequests.dynamicuifields.PlaceHolder_Label = dtfd.Rows[0]["PlaceHolder_Label"].ToString();
                            bulkFieldRequests.dynamicuifields.Row_IDX = int.Parse(dtfd.Rows[0]["Row_IDX"].ToString());
                            bulkFieldRequests.dynamicuifields.SearchColumn = dtfd.Rows[0]["SearchColumn"].ToString();
                            bulkFieldRequests.dynamicuifields.SearchValueDropDown = dtfd.Rows[0]["SearchValueDropDown"].ToString();

                            bulkFieldRequests.dynamicuifields.sectionsLists = new List<SectionsList>();
                            DataTable sections = new DataTable();
                            sections.Reset();
                            sections = dataS.Tables[8];

                            // Table 8 gives this field's section placements. When it is empty, the
                            // first row of table 7 becomes a single fallback placement, and that
                            // throws if table 7 is empty too.
                            if (sections.Rows.Count > 0)
                            {                            
                                for (int j = 0; j < sections.Rows.Count; j++)
                                {
                                    SectionsList sectionsList = new SectionsList();
                                    sectionsList.SectionID = int.Parse(sections.Rows[j]["SectionID"].ToString());
                                    sectionsList.SectionName = sections.Rows[j]["SectionName"].ToString();
                                    sectionsList.Sec_ColIDX = int.Parse(sections.Rows[j]["Sec_ColIDX"].ToString());
                                    sectionsList.Sec_RowIDX = int.Parse(sections.Rows[j]["Sec_RowIDX"].ToString());
                                    bulkFieldRequests.dynamicuifields.sectionsLists.Add(sectionsList);
                                }
                            }
                            else
                            {
                                //sectionidlist
                                DataTable sections1 = new DataTable();
                                sections1 = dataS.Tables[7];
                                SectionsList sectionsList = new SectionsList();
                                sectionsList.SectionID = int.Parse(sections1.Rows[0]["SectionID"].ToString());
                                sectionsList.SectionName = sections1.Rows[0]["SectionName"].ToString();
                                sectionsList.Sec_ColIDX = int.Parse(sections1.Rows[0]["Sec_ColIDX"].ToString());
                                sectionsList.Sec_RowIDX = int.Parse(sections1.Rows[0]["Sec_RowIDX"].ToString());
                                bulkFieldRequests.dynamicuifields.sectionsLists.Add(sectionsList);
                            }

                            bulkFieldRequests.dynamicuifields.staticfieldvalue = new List<StaticFieldsValue>();
                            // Table 1 supplies the fixed choice list, each choice with a sequence
                            // number and an active flag.
                            if (dataS.Tables[1].Rows.Count > 0)
                            {
                                for (int i1 = 0; i1 < dataS.Tables[1].Rows.Count; i1++)
                                {
                                    StaticFieldsValue staticFieldsValue = new StaticFieldsValue();
                                    staticFieldsValue.IsActive = bool.Parse(dataS.Tables[1].Rows[i1]["IsActive"].ToString());
                                    staticFieldsValue.Seqno = int.Parse(dataS.Tables[1].Rows[i1]["Seqno"].ToString());
                                    staticFieldsValue.Value = dataS.Tables[1].Rows[i1]["Value"].ToString();
                                    bulkFieldRequests.dynamicuifields.staticfieldvalue.Add(staticFieldsValue);
                                }
                            }
                           
                            // Tabname and value_dbname/value_tablename tell the client where the
                            // field's values live; Values_static_db_api_computed is passed through
                            // as an integer.
                            bulkFieldRequests.dynamicuifields.Tabname = dtfd.Rows[0]["Tabname"].ToString();
                            bulkFieldRequests.dynamicuifields.ToolTipText = dtfd.Rows[0]["ToolTipText"].ToString();
                            bulkFieldRequests.dynamicuifields.ValueColumnname = dtfd.Rows[0]["ValueColumnname"].ToString();
                            bulkFieldRequests.dynamicuifields.Values_static_db_api_computed = int.Parse(dtfd.Rows[0]["Values_static_db_api_computed"].ToString());
                            bulkFieldRequests.dynamicuifields.value_dbname = dtfd.Rows[0]["value_dbname"].ToString();
                            bulkFieldRequests.dynamicuifields.value_tablename = dtfd.Rows[0]["value_tablename"].ToString();
                            bulkFieldRequests.dynamicuifields.colspan = dtfd.Rows[0]["colspan"].ToString();
                        }

                        // A row in table 3 makes this entry a button. Its values overwrite
                        // whatever the field branch set, and properties a button lacks get fixed
                        // defaults. This runs even when table 0 was empty.
                        if(dataS.Tables[3].Rows.Count>0)
                        {
                            bulkFieldRequests.buttondetail = new ButtonDetails();
                            DataTable buttdtl = new DataTable();
                            buttdtl = dataS.Tables[3];
                            bulkFieldRequests.buttondetail.Buttoncolorcode = buttdtl.Rows[0]["Buttoncolorcode"].ToString();

                            //buttondetaillist
                            bulkFieldRequests.buttondetail.buttonFields = new List<ButtonFields>();
                            // Table 4 lists the columns linked to the button, each with its field
                            // id and active flag.
                            if (dataS.Tables[4].Rows.Count > 0)
                            {
                                for (int i4 = 0; i4 < dataS.Tables[4].Rows.Count; i4++)
                                {
                                    ButtonFields buttonFields = new ButtonFields();
                                    buttonFields.buttonID = int.Parse(dataS.Tables[4].Rows[i4]["buttonID"].ToString());
                                    buttonFields.Colname = dataS.Tables[4].Rows[i4]["Colname"].ToString();
                                    buttonFields.DBname = dataS.Tables[4].Rows[i4]["DBname"].ToString();
                                    buttonFields.FieldID = int.Parse(dataS.Tables[4].Rows[i4]["FieldID"].ToString());
                                    buttonFields.IsActive = bool.Parse(dataS.Tables[4].Rows[i4]["IsActive"].ToString());
                                    buttonFields.Tabname = dataS.Tables[4].Rows[i4]["Tabname"].ToString();
                                    bulkFieldRequests.buttondetail.buttonFields.Add(buttonFields);
                                }
                            }
                            // Same TryParse fallback to false as the field branch, but read from
                            // the button row.
                            bool isheader = false;
                            bool.TryParse(buttdtl.Rows[0]["IsHeaderField"].ToString(), out isheader);

                            bool ismail = false;
                            bool.TryParse(buttdtl.Rows[0]["IsForMail"].ToString(), out ismail);

                            bulkFieldRequests.buttondetail.ButtonOperation = buttdtl.Rows[0]["ButtonOperation"].ToString();
                            bulkFieldRequests.buttondetail.IsButtonforFileUpload = bool.Parse(buttdtl.Rows[0]["IsButtonforFileUpload"].ToString());
                            bulkFieldRequests.buttondetail.UploadPathforfile = buttdtl.Rows[0]["UploadPathforfile"].ToString();

                            // Align, the header flag and colspan now come from the button row
                            // instead of the field row.
                            bulkFieldRequests.dynamicuifields.Align = buttdtl.Rows[0]["Align"].ToString();
                            bulkFieldRequests.dynamicuifields.IsHeaderField = isheader;
                            bulkFieldRequests.dynamicuifields.colspan = buttdtl.Rows[0]["colspan"].ToString();

                            //use for button entity
                            bulkFieldRequests.dynamicuifields.AutoIDDisplay = false;
                            bulkFieldRequests.dynamicuifields.Col_IDX = int.Parse(buttdtl.Rows[0]["Col_IDX"].ToString());
                            bulkFieldRequests.dynamicuifields.ConditionalFields = "";
                            bulkFieldRequests.dynamicuifields.ConditionalFieldsColumns = "";
                            bulkFieldRequests.dynamicuifields.DBColumnName = "";
                            bulkFieldRequests.dynamicuifields.DBName = "";
                            bulkFieldRequests.dynamicuifields.DefaultVisibility = true;
                            bulkFieldRequests.dynamicuifields.DependentCol = false;
                            bulkFieldRequests.dynamicuifields.IsForMail = ismail;
                            // Height, id, name and width map from button columns onto the field
                            // properties the client lays out, so FieldID here is the button id.
                            bulkFieldRequests.dynamicuifields.FieldHeight = buttdtl.Rows[0]["buttonheight"].ToString();
                            bulkFieldRequests.dynamicuifields.FieldID = int.Parse(buttdtl.Rows[0]["buttonid"].ToString());
                            bulkFieldRequests.dynamicuifields.FieldName = buttdtl.Rows[0]["buttonname"].ToString();
                            bulkFieldRequests.dynamicuifields.FieldWidth = buttdtl.Rows[0]["buttonwidth"].ToString();
                            // Fixed defaults for a button: input type BUTTON, mandatory, visible
                            // by default, with autofill, calendar, tooltip and click event all
                            // off.
                            bulkFieldRequests.dynamicuifields.inputtype = "BUTTON";
                            bulkFieldRequests.dynamicuifields.IsActive = bool.Parse(buttdtl.Rows[0]["IsActive"].ToString());
                            bulkFieldRequests.dynamicuifields.IsAutoFill = false;
                            bulkFieldRequests.dynamicuifields.IsCalender = false;
                            bulkFieldRequests.dynamicuifields.IsCheckinDependentTable = false;
                            bulkFieldRequests.dynamicuifields.IsClickEventAvailable = false;
                            bulkFieldRequests.dynamicuifields.IsMandatory = true;
                            bulkFieldRequests.dynamicuifields.IsToolTip = false;
                            bulkFieldRequests.dynamicuifields.MainFieldID = 0;
                            bulkFieldRequests.dynamicuifields.ModuleID = int.Parse(buttdtl.Rows[0]["ModuleID"].ToString());
                            bulkFieldRequests.dynamicuifields.PlaceHolder_Label = "";
                            bulkFieldRequests.dynamicuifields.Row_IDX = int.Parse(buttdtl.Rows[0]["Row_IDX"].ToString());
                            bulkFieldRequests.dynamicuifields.SearchColumn = "";
                            bulkFieldRequests.dynamicuifields.SearchValueDropDown = "";
                            // Sections are rebuilt from table 8 alone. There is no table 7
                            // fallback here, so a button with no table 8 rows ends up with an
                            // empty section list.
                            bulkFieldRequests.dynamicuifields.sectionsLists = new List<SectionsList>();
                            DataTable sections = new DataTable();
                            sections.Reset();
                            sections = dataS.Tables[8];

                            for (int j = 0; j < sections.Rows.Count; j++)
                            {
                                SectionsList sectionsList = new SectionsList();
                                sectionsList.SectionID = int.Parse(sections.Rows[j]["SectionID"].ToString());
                                sectionsList.SectionName = sections.Rows[j]["SectionName"].ToString();
                                sectionsList.Sec_ColIDX = int.Parse(sections.Rows[j]["Sec_ColIDX"].ToString());
                                sectionsList.Sec_RowIDX = int.Parse(sections.Rows[j]["Sec_RowIDX"].ToString());
                                bulkFieldRequests.dynamicuifields.sectionsLists.Add(sectionsList);
                            }
                            bulkFieldRequests.dynamicuifields.Tabname = "";
                            bulkFieldRequests.dynamicuifields.ToolTipText = "";
                            bulkFieldRequests.dynamicuifields.ValueColumnname = "";
                            bulkFieldRequests.dynamicuifields.Values_static_db_api_computed = 0;
                            bulkFieldRequests.dynamicuifields.value_dbname = "";
                            bulkFieldRequests.dynamicuifields.value_tablename = "";

                            // Replaces the list from the field branch with a fresh copy of the
                            // same table 6 rules, so a button without a table 0 row still gets
                            // them.
                            bulkFieldRequests.dynamicuifields.dependentSectiononFieldValues = new List<DependentSectiononFieldValue>();
                            if (dataS.Tables[6].Rows.Count > 0)
                            {
                                for (int i6s = 0; i6s < dataS.Tables[6].Rows.Count; i6s++)
                                {
                                    DependentSectiononFieldValue dependentSectiononFieldValue = new DependentSectiononFieldValue();
                                    dependentSectiononFieldValue.MainFieldID = int.Parse(dataS.Tables[6].Rows[i6s]["mainfieldid"].ToString());
                                    dependentSectiononFieldValue.MainFieldValue = dataS.Tables[6].Rows[i6s]["mainfieldvalue"].ToString();
                                    dependentSectiononFieldValue.SectionID = int.Parse(dataS.Tables[6].Rows[i6s]["SectionID"].ToString());
                                    dependentSectiononFieldValue.SectionName = dataS.Tables[6].Rows[i6s]["SectionName"].ToString();
                                    dependentSectiononFieldValue.SectionVisibility = bool.Parse(dataS.Tables[6].Rows[i6s]["SectionVisibility"].ToString());
                                    bulkFieldRequests.dynamicuifields.dependentSectiononFieldValues.Add(dependentSectiononFieldValue);
                                }
                            }
                        }

                        //UISections
                        DataTable uiSections;
                        uiSections = new DataTable();
                        // Tables 5 and 7 are read for every field, and UiSections is reassigned
                        // each time. The response therefore carries only the sections from the
                        // last field whose DataSet was not null.
                        uiSections = dataS.Tables[5];
                        //sections
                        DataTable uiSections2;
                        uiSections2 = new DataTable();
                        uiSections2 = dataS.Tables[7];
                        resp.UiSections = new List<UISections>();

                        for (int i5 = 0; i5 < uiSections.Rows.Count; i5++)
                        {
                            UISections uiSections3 = new UISections();
                            uiSections3.SectionID = uiSections.Rows[i5]["SectionID"].ToString();
                            uiSections3.SectionName = uiSections.Rows[i5]["SectionName"].ToString();
                            uiSections3.SectionsValues = new List<UISectionsValues>();
                            // Groups by SectionID compared as text. Each table 5 section collects
                            // every table 7 row with the same SectionID, so section "3" gets the
                            // FieldID and placement of each row whose SectionID is 3.
                            for (int i7 = 0; i7 < uiSections2.Rows.Count; i7++)
                            {
                                if (uiSections2.Rows[i7]["SectionID"].ToString() == uiSections3.SectionID)
                                {
                                    UISectionsValues uiSectionsValues = new UISectionsValues();
                                    uiSectionsValues.FieldID = int.Parse(uiSections2.Rows[i7]["FieldID"].ToString());
                                    uiSectionsValues.Sec_ColIDX = int.Parse(uiSections2.Rows[i7]["Sec_ColIDX"].ToString());
                                    uiSectionsValues.Sec_RowIDX = int.Parse(uiSections2.Rows[i7]["Sec_RowIDX"].ToString());
                                    uiSections3.SectionsValues.Add(uiSectionsValues);
                                }
                            }
                            resp.UiSections.Add(uiSections3);

                        }
                    }
                   
                    resp.bulkFieldRequests.Add(bulkFieldRequests);
                }

                resp.Userid = common.Userid;
                resp.ErrorMessage = "";
            }
            else
            {
                // The failure path leaves Userid and the field list unset.
                resp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }

            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }


        /// <summary>
        /// A trimmed name shorter than 3 characters is rejected with "Enter SectionName" and
        /// nothing is saved; a null SectionName throws. The status is 201 in every outcome, so the
        /// result must be read from ErrorMessage and Resp.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost, Route("api/Login/Add_UpdateSectionDetails")]
        public HttpResponseMessage Add_UpdateSectionDetails(AddSectionRequest sectionRequest)
        {
            CommonResp resp = new CommonResp();
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            if (sectionRequest.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                if (sectionRequest.SectionName.Trim().Length < 3)
                {
                    resp.ErrorMessage = "Enter SectionName";
                }
                else
                {
                    UserAuthentication user = new UserAuthentication();
                    string eror = string.Empty;
                    DataTable dtt = new DataTable();
                    // Reports "Added.." for SectionID 0 and "Updated.." for anything else. The
                    // message comes from the request alone, not from what this call returned.
                    user.Add_UpdateSectionDetails(sectionRequest.Userid,sectionRequest.ModuleID, sectionRequest.SectionID, sectionRequest.SectionName,sectionRequest.IsActive);
                    resp.ErrorMessage = "";
                    if (sectionRequest.SectionID == 0)
                        resp.Resp = "Added..";
                    else
                        resp.Resp = "Updated..";
                }
            }
            else
            {
                resp.ErrorMessage = "Invalid Userid Please Check the Userid";
            }

            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }
        /// <summary>
        /// Runs synchronously despite its name, and every failure reaches the caller. The order is
        /// SMTP send, then IMAP copy, then draft removal, so a failure at the IMAP step after a
        /// successful send still leaves the draft in place.
        /// </summary>
        protected void send_emailAsync(string To, string CC, string htmlString, string Bcc, string Subject, string Username, string Pass, string EmailType, string Draftmsgnum, string tablename, SendMailReq sendMail)
        {
            //SMTP SETTINGS
            try
            {
                var To1 = To;
                int port;
                string Host;
                MailMessage msg = new MailMessage();
                string From = Username;
                string password = Pass;
                bool EnableSsl = false;

                // EmailType "0" uses the configured Smarter host and port, with SSL only when
                // SmarterSSL is "1". Any other value uses the Gmail settings with SSL always on.
                // The SMTP host comes from SmarterReadServer, the same setting the IMAP copy uses
                // below.
                if (EmailType == "0")
                {
                    Host = ConfigurationManager.AppSettings["SmarterReadServer"].ToString();
                    port = int.Parse(ConfigurationManager.AppSettings["SmarterSentPort"].ToString());
                    EnableSsl = ConfigurationManager.AppSettings["SmarterSSL"].ToString() == "1";

                }
                else
                {
                    Host = ConfigurationManager.AppSettings["GmailSentServer"].ToString();
                    port = int.Parse(ConfigurationManager.AppSettings["GmailSentPort"].ToString());
                    EnableSsl = true;
                }
                SmtpClient smtp = new SmtpClient(Host);
                 msg.From = new MailAddress(From);

                    // Add parses a comma-separated list, so To, CC and Bcc can each hold several
                    // addresses.
                    msg.To.Add(To1);
                
                
                // CC needs more than 5 characters and Bcc more than 2 to be added, so shorter
                // values, including empty ones, are ignored. A null CC or Bcc throws.
                if (CC.Length > 5)
                    msg.CC.Add(CC);               
                if (Bcc.Length > 2)
                    msg.Bcc.Add(Bcc);
                msg.Subject = Subject;
                msg.IsBodyHtml = true;
                msg.Body = htmlString;
                if (sendMail.Attachments != null)
                {
                    try
                    {
                        foreach (var list in sendMail.Attachments)
                        {
                            // A string containing "https:" in any case is a link. It is fetched
                            // through getstring64, whose JSON reply must carry base64string.
                            // Anything else is read as a data URL, and the text after the first
                            // comma is decoded; a value with no comma throws at array11[1].
                            if (list.base64string.ToUpper().Contains("HTTPS:"))
                            {
                                downloadresp resp = new downloadresp();
                                var vbvb = getstring64(list.base64string, Username);
                                resp = JsonConvert.DeserializeObject<downloadresp>(vbvb);

                                var filename = list.Filename;
                                var infobytes = System.Convert.FromBase64String(resp.base64string);
                                msg.Attachments.Add(new Attachment(new MemoryStream(infobytes), filename));
                            }
                            else
                            {
                                string[] array11 = list.base64string.Split(',');
                                var filename = list.Filename;
                                var infobytes = System.Convert.FromBase64String(array11[1].ToString());
                                msg.Attachments.Add(new Attachment(new MemoryStream(infobytes), filename));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }


                // Credentials are the sending account's own username and password; the default
                // Windows credentials are switched off.
                smtp.Port = port;
                smtp.UseDefaultCredentials = false;
                smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtp.Credentials = new NetworkCredential(From, password);
                smtp.EnableSsl = EnableSsl;
                // 300000 ms gives each SMTP send up to five minutes.
                smtp.Timeout = 300000;
                smtp.Send(msg);
                // Only EmailType "0" keeps a copy on the server. The sent MailMessage is converted
                // with MimeKit and appended to "Sent Items" over IMAP, which throws if that folder
                // is missing.
                if (EmailType == "0")
                {
                    var _port = int.Parse(ConfigurationManager.AppSettings["SmarterReadPort"].ToString());

                    string server = ConfigurationManager.AppSettings["SmarterReadServer"].ToString();
                    var message = MimeKit.MimeMessage.CreateFromMailMessage(msg);
                    
                    using (var client = new ImapClient())
                    {
                        client.Connect(server, _port, false);
                        client.Authenticate(Username, Pass);
                        
                        var sentiitems = client.GetFolder("Sent Items");
                        sentiitems.Open(FolderAccess.ReadWrite);
                        sentiitems.Append(message);
                        client.Disconnect(true);
                    }

                }

                int _Draftmsgnum;
                _Draftmsgnum = 0;
                // An empty, non-numeric or zero Draftmsgnum leaves drafts alone. Otherwise that
                // draft is removed from tablename, but only after sending has succeeded.
                int.TryParse(Draftmsgnum, out _Draftmsgnum);
                if (_Draftmsgnum != 0)
                {
                    UserAuthentication user = new UserAuthentication();
                    user.RemoveDraft(tablename, _Draftmsgnum.ToString());
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Takes the text between the first and second '=' of the link as the file path; for
        /// ".../x?path=abc/f.pdf" that is "abc/f.pdf". A link with no '=' throws at array[1]. The
        /// path and user id are posted as JSON to the configured file service, and the raw response
        /// body is returned.
        /// </summary>
        public string getstring64(string Filepath,string Userid)
        {
            string[] array = Filepath.Split('=');
            FileDownload filedownload = new FileDownload();
            filedownload.Filepath = array[1].ToString();
            filedownload.Userid = Userid;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            string Body = "";
            Body = JsonConvert.SerializeObject(filedownload).ToString();

            var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["FilesURL"] + "api/proposal/DownloadFilesfromDropbox");
            // No client timeout, so the mail send waits as long as the file service takes.
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", Body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            Console.WriteLine(response.Content);
            // The body is returned whatever the HTTP status, and send_emailAsync then deserializes
            // it as downloadresp.
            return response.Content.ToString();

        }

    }
}
