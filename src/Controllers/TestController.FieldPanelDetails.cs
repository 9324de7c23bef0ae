/*
 * Serves the admin panel's configuration endpoints: it loads a dynamic UI field with its buttons,
 * sections and dependencies, deletes a field, reads a panel with its header items, saves a panel,
 * and lists distinct column values for autofill. Each action first checks that the posted user id
 * matches the authenticated identity's name, ignoring case. It then calls a UserAuthentication
 * data method and copies the returned DataSet or DataTable rows into response models by table
 * position and column name. Every action returns HTTP 201 Created, and failure is reported only
 * through the ErrorMessage field.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Only callers in one of the listed roles reach this action; the same role list guards
        /// every action in this file.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]

        [HttpPost]
        [Route("api/Login/GetFieldIDDetails")]
        public HttpResponseMessage GetFieldIDDetails(CommonCls common)
        {
            // The response object is built up in place; on a user mismatch it goes back with only
            // ErrorMessage set.
            SaveFieldRequest save = new SaveFieldRequest();
            // The authenticated name comes from the identity, so a caller cannot speak for another
            // user just by posting a different Userid.
            var identity = (ClaimsIdentity)User.Identity;
            // Both sides are upper-cased, so "jdoe" and "JDOE" match; Userid must not be null, or
            // ToUpper throws before any check.
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication _myobj = new UserAuthentication();
                DataSet ds = new DataSet();


                // The result set is read purely by position: 0 field row, 1 static values, 2
                // dependent fields, 3 button row, 4 button fields, 5 sections, 6 section
                // visibility by field value, 7 field positions in sections, 8 section list. Every
                // branch below relies on that order.
                ds = _myobj.GetFieldIDDetails(common.Userid, common.ModuleID, common.FieldID);

                if (ds != null)
                {
                    // These defaults are set whenever the data call returns a DataSet, even when
                    // neither a field row nor a button row is found.
                    save.DefaultSectionID = 8;
                    save.DefaultSectionName = "DEFAULT";
                    // The field object is created before the table checks so the button branch can
                    // fill it even when table 0 is empty.
                    save.dynamicuifields = new DynamicUIFields();
                    // Only the first row of table 0 is read; the field is expected to be a single
                    // row.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        bool IsHeaderField = false;
                        // TryParse leaves the flag false when the column is empty or unreadable,
                        // while the bool.Parse and int.Parse calls below throw FormatException on
                        // an empty (DBNull) value.
                        bool.TryParse(ds.Tables[0].Rows[0]["IsHeaderField"].ToString(),out IsHeaderField);
                        bool IsForMail = false;
                        bool.TryParse(ds.Tables[0].Rows[0]["IsForMail"].ToString(), out IsForMail);
                        save.dynamicuifields.AutoIDDisplay = bool.Parse(ds.Tables[0].Rows[0]["AutoIDDisplay"].ToString());
                        save.dynamicuifields.Col_IDX = int.Parse(ds.Tables[0].Rows[0]["Col_IDX"].ToString());
                        save.dynamicuifields.ConditionalFields = ds.Tables[0].Rows[0]["ConditionalFields"].ToString();
                        save.dynamicuifields.ConditionalFieldsColumns = ds.Tables[0].Rows[0]["ConditionalFieldsColumns"].ToString();
                        save.dynamicuifields.DBColumnName = ds.Tables[0].Rows[0]["DBColumnName"].ToString();
                        save.dynamicuifields.DBName = ds.Tables[0].Rows[0]["DBName"].ToString();
                        save.dynamicuifields.DefaultVisibility = bool.Parse(ds.Tables[0].Rows[0]["DefaultVisibility"].ToString());
                        save.dynamicuifields.DependentCol = bool.Parse(ds.Tables[0].Rows[0]["DependentCol"].ToString());
                        save.dynamicuifields.Align = ds.Tables[0].Rows[0]["Align"].ToString();
                        save.dynamicuifields.IsHeaderField = IsHeaderField;
                        save.dynamicuifields.IsForMail = IsForMail;
                        save.dynamicuifields.dependentFields = new List<DependentFields>();
                        // Each row of table 2 becomes one dependent-field entry, in table order;
                        // if the table is empty the list stays empty.
                        if (ds.Tables[2].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                            {
                                DependentFields _dependentFields = new DependentFields();
                                _dependentFields.Dbname = ds.Tables[2].Rows[i]["Dbname"].ToString();
                                _dependentFields.FieldVisible = bool.Parse(ds.Tables[2].Rows[i]["FieldVisible"].ToString());
                                _dependentFields.IsActive = bool.Parse(ds.Tables[2].Rows[i]["IsActive"].ToString());
                                _dependentFields.MainColValue = ds.Tables[2].Rows[i]["MainColValue"].ToString();
                                _dependentFields.MainFieldID = int.Parse(ds.Tables[2].Rows[i]["MainFieldID"].ToString());
                                _dependentFields.ModuleID = int.Parse(ds.Tables[2].Rows[i]["ModuleID"].ToString());
                                _dependentFields.SubcolID = int.Parse(ds.Tables[2].Rows[i]["SubcolID"].ToString());
                                _dependentFields.Tabname = ds.Tables[2].Rows[i]["Tabname"].ToString();

                                save.dynamicuifields.dependentFields.Add(_dependentFields);
                            }
                        }
                        save.dynamicuifields.FieldHeight = ds.Tables[0].Rows[0]["FieldHeight"].ToString();
                        save.dynamicuifields.FieldID = int.Parse(ds.Tables[0].Rows[0]["FieldID"].ToString());
                        save.dynamicuifields.FieldName = ds.Tables[0].Rows[0]["FieldName"].ToString();
                        save.dynamicuifields.FieldWidth = ds.Tables[0].Rows[0]["FieldWidth"].ToString();
                        save.dynamicuifields.inputtype = ds.Tables[0].Rows[0]["inputtype"].ToString();
                        save.dynamicuifields.IsActive = bool.Parse(ds.Tables[0].Rows[0]["IsActive"].ToString());
                        save.dynamicuifields.IsAutoFill = bool.Parse(ds.Tables[0].Rows[0]["IsAutoFill"].ToString());
                        save.dynamicuifields.IsCalender = bool.Parse(ds.Tables[0].Rows[0]["IsCalender"].ToString());
                        save.dynamicuifields.IsCheckinDependentTable = bool.Parse(ds.Tables[0].Rows[0]["IsCheckinDependentTable"].ToString());
                        save.dynamicuifields.IsClickEventAvailable = bool.Parse(ds.Tables[0].Rows[0]["IsClickEventAvailable"].ToString());
                        save.dynamicuifields.IsMandatory = bool.Parse(ds.Tables[0].Rows[0]["IsMandatory"].ToString());
                        save.dynamicuifields.IsToolTip = bool.Parse(ds.Tables[0].Rows[0]["IsToolTip"].ToString());
                        save.dynamicuifields.MainFieldID = int.Parse(ds.Tables[0].Rows[0]["MainFieldID"].ToString());
                        save.dynamicuifields.ModuleID = int.Parse(ds.Tables[0].Rows[0]["ModuleID"].ToString());
                        save.dynamicuifields.PlaceHolder_Label = ds.Tables[0].Rows[0]["PlaceHolder_Label"].ToString();
                        save.dynamicuifields.Row_IDX = int.Parse(ds.Tables[0].Rows[0]["Row_IDX"].ToString());
                        save.dynamicuifields.SearchColumn = ds.Tables[0].Rows[0]["SearchColumn"].ToString();
                        save.dynamicuifields.SearchValueDropDown = ds.Tables[0].Rows[0]["SearchValueDropDown"].ToString();
                        save.dynamicuifields.sectionsLists = new List<SectionsList>();

                        DataTable sublists = new DataTable();
                        sublists.Reset();
                        // Table 8 is taken without a row-count check, so an empty table simply
                        // gives an empty section list.
                        sublists = ds.Tables[8];

                        // Each section row supplies its id, name and its own row and column
                        // position inside the layout.
                        for (int k = 0; k < sublists.Rows.Count; k++)
                        {
                            SectionsList _ssection = new SectionsList();

                            _ssection.SectionID = int.Parse(sublists.Rows[k]["SectionID"].ToString());
                            _ssection.SectionName = sublists.Rows[k]["SectionName"].ToString();
                            _ssection.Sec_ColIDX = int.Parse(sublists.Rows[k]["Sec_ColIDX"].ToString());
                            _ssection.Sec_RowIDX = int.Parse(sublists.Rows[k]["Sec_RowIDX"].ToString());

                            save.dynamicuifields.sectionsLists.Add(_ssection);
                        }

                        save.dynamicuifields.staticfieldvalue = new List<StaticFieldsValue>();
                        // Static values keep the stored Seqno and the table's row order; they are
                        // not sorted here.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            for (int j = 0; j < ds.Tables[1].Rows.Count; j++)
                            {
                                StaticFieldsValue _staticvalue = new StaticFieldsValue();

                                _staticvalue.IsActive = bool.Parse(ds.Tables[1].Rows[j]["IsActive"].ToString());
                                _staticvalue.Seqno = int.Parse(ds.Tables[1].Rows[j]["Seqno"].ToString());
                                _staticvalue.Value = ds.Tables[1].Rows[j]["Value"].ToString();

                                save.dynamicuifields.staticfieldvalue.Add(_staticvalue);
                            }
                        }

                        save.dynamicuifields.Tabname = ds.Tables[0].Rows[0]["Tabname"].ToString();
                        save.dynamicuifields.ToolTipText = ds.Tables[0].Rows[0]["ToolTipText"].ToString();
                        save.dynamicuifields.ValueColumnname = ds.Tables[0].Rows[0]["ValueColumnname"].ToString();
                        // The integer comes straight from the stored column; this code gives its
                        // values no meaning, it only copies them.
                        save.dynamicuifields.Values_static_db_api_computed = int.Parse(ds.Tables[0].Rows[0]["Values_static_db_api_computed"].ToString());
                        save.dynamicuifields.value_dbname = ds.Tables[0].Rows[0]["value_dbname"].ToString();
                        save.dynamicuifields.value_tablename = ds.Tables[0].Rows[0]["value_tablename"].ToString();
                        save.dynamicuifields.colspan = ds.Tables[0].Rows[0]["colspan"].ToString();
                        save.dynamicuifields.dependentSectiononFieldValues = new List<DependentSectiononFieldValue>();

                        // Table 6 gives, for a main field value, the section to show or hide; the
                        // same table is read again in the button branch below.
                        if (ds.Tables[6].Rows.Count > 0)
                        {
                            for (int k = 0; k < ds.Tables[6].Rows.Count; k++)
                            {
                                DependentSectiononFieldValue _depeneventvalue = new DependentSectiononFieldValue();

                                _depeneventvalue.MainFieldID = int.Parse(ds.Tables[6].Rows[k]["mainfieldid"].ToString());
                                _depeneventvalue.MainFieldValue = ds.Tables[6].Rows[k]["mainfieldvalue"].ToString();
                                _depeneventvalue.SectionID = int.Parse(ds.Tables[6].Rows[k]["SectionID"].ToString());
                                _depeneventvalue.SectionName = ds.Tables[6].Rows[k]["SectionName"].ToString();
                                _depeneventvalue.SectionVisibility = bool.Parse(ds.Tables[6].Rows[k]["SectionVisibility"].ToString());

                                save.dynamicuifields.dependentSectiononFieldValues.Add(_depeneventvalue);
                            }
                        }
                    }

                    // A row in table 3 means the id refers to a button. Most of dynamicuifields is
                    // then overwritten with button data, so the button wins over any field row
                    // that was also returned.
                    if (ds.Tables[3].Rows.Count > 0)
                    {
                        save.buttondetail = new ButtonDetails();
                        // Later steps read only the first row of this table.
                        DataTable buttondetail = new DataTable();
                        buttondetail = ds.Tables[3];
                        save.buttondetail.Buttoncolorcode = buttondetail.Rows[0]["Buttoncolorcode"].ToString();

                        save.buttondetail.buttonFields = new List<ButtonFields>();

                        // Table 4 links the button to the fields it works on; rows are added in
                        // table order.
                        if (ds.Tables[4].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[4].Rows.Count; i++)
                            {
                                ButtonFields _buttonFils = new ButtonFields();
                                _buttonFils.buttonID = int.Parse(ds.Tables[4].Rows[i]["buttonID"].ToString());
                                _buttonFils.Colname = ds.Tables[4].Rows[i]["Colname"].ToString();
                                _buttonFils.DBname = ds.Tables[4].Rows[i]["DBname"].ToString();
                                _buttonFils.FieldID = int.Parse(ds.Tables[4].Rows[i]["FieldID"].ToString());
                                _buttonFils.IsActive = bool.Parse(ds.Tables[4].Rows[i]["IsActive"].ToString());

                                _buttonFils.Tabname = ds.Tables[4].Rows[i]["Tabname"].ToString();

                                save.buttondetail.buttonFields.Add(_buttonFils);
                            }
                        }

                        bool IsHeaderField = false;
                        // As for fields, header and mail flags fall back to false when the button
                        // row's value cannot be parsed.
                        bool.TryParse(buttondetail.Rows[0]["IsHeaderField"].ToString(), out IsHeaderField);
                        bool IsForMail = false;
                        bool.TryParse(buttondetail.Rows[0]["IsForMail"].ToString(), out IsForMail);

                        save.buttondetail.ButtonOperation = buttondetail.Rows[0]["ButtonOperation"].ToString();
                        save.buttondetail.IsButtonforFileUpload = bool.Parse(buttondetail.Rows[0]["IsButtonforFileUpload"].ToString());
                        save.buttondetail.UploadPathforfile = buttondetail.Rows[0]["UploadPathforfile"].ToString();
                        // From here the button is described in field terms: size, id and name come
                        // from the button columns, inputtype is fixed to "BUTTON", and the options
                        // that do not apply to a button get empty or false values.
                        save.dynamicuifields.Align = buttondetail.Rows[0]["Align"].ToString();

                        save.dynamicuifields.IsHeaderField = IsHeaderField;
                        save.dynamicuifields.colspan = buttondetail.Rows[0]["colspan"].ToString();
                        save.dynamicuifields.AutoIDDisplay = false;
                        save.dynamicuifields.Col_IDX = int.Parse(buttondetail.Rows[0]["Col_IDX"].ToString());
                        save.dynamicuifields.ConditionalFields = "";
                        save.dynamicuifields.ConditionalFieldsColumns = "";
                        save.dynamicuifields.DBColumnName = "";
                        save.dynamicuifields.DBName = "";
                        save.dynamicuifields.DefaultVisibility = true;
                        save.dynamicuifields.DependentCol = false;
                        save.dynamicuifields.IsForMail = IsForMail;
                        save.dynamicuifields.FieldHeight = buttondetail.Rows[0]["buttonheight"].ToString();
                        save.dynamicuifields.FieldID = int.Parse(buttondetail.Rows[0]["buttonid"].ToString());
                        save.dynamicuifields.FieldName = buttondetail.Rows[0]["buttonname"].ToString();
                        save.dynamicuifields.FieldWidth = buttondetail.Rows[0]["buttonwidth"].ToString();
                        save.dynamicuifields.inputtype = "BUTTON";
                        save.dynamicuifields.IsActive = bool.Parse(buttondetail.Rows[0]["IsActive"].ToString());
                        save.dynamicuifields.IsAutoFill = false;
                        save.dynamicuifields.IsCalender = false;
                        save.dynamicuifields.IsCheckinDependentTable = false;
                        save.dynamicuifields.IsClickEventAvailable = false;
                        // Buttons are always marked mandatory and visible by default, whatever the
                        // field row said.
                        save.dynamicuifields.IsMandatory = true;
                        save.dynamicuifields.IsToolTip = false;
                        save.dynamicuifields.MainFieldID = 0;
                        save.dynamicuifields.ModuleID = int.Parse(buttondetail.Rows[0]["ModuleID"].ToString());
                        save.dynamicuifields.PlaceHolder_Label = "";
                        save.dynamicuifields.Row_IDX = int.Parse(buttondetail.Rows[0]["Row_IDX"].ToString());
                        save.dynamicuifields.SearchColumn = "";
                        save.dynamicuifields.SearchValueDropDown = "";
                        save.dynamicuifields.Tabname = "";
                        save.dynamicuifields.ToolTipText = "";
                        save.dynamicuifields.ValueColumnname = "";
                        save.dynamicuifields.Values_static_db_api_computed = 0;
                        save.dynamicuifields.value_dbname = "";
                        save.dynamicuifields.value_tablename = "";
                        // The list is replaced, not added to, so section dependencies from the
                        // field branch do not appear twice; it is rebuilt from the same table 6.
                        save.dynamicuifields.dependentSectiononFieldValues = new List<DependentSectiononFieldValue>();

                        // Lists filled only in the field branch (dependent fields, section list,
                        // static values) are left as they were; they stay unset when table 0 had
                        // no row.
                        if (ds.Tables[6].Rows.Count > 0)
                        {
                            for (int k = 0; k < ds.Tables[6].Rows.Count; k++)
                            {
                                DependentSectiononFieldValue _depeneventvalue = new DependentSectiononFieldValue();

                                _depeneventvalue.MainFieldID = int.Parse(ds.Tables[6].Rows[k]["mainfieldid"].ToString());
                                _depeneventvalue.MainFieldValue = ds.Tables[6].Rows[k]["mainfieldvalue"].ToString();
                                _depeneventvalue.SectionID = int.Parse(ds.Tables[6].Rows[k]["SectionID"].ToString());
                                _depeneventvalue.SectionName = ds.Tables[6].Rows[k]["SectionName"].ToString();
                                _depeneventvalue.SectionVisibility = bool.Parse(ds.Tables[6].Rows[k]["SectionVisibility"].ToString());

                                save.dynamicuifields.dependentSectiononFieldValues.Add(_depeneventvalue);
                            }
                        }
                    }

                    // Tables 5 and 7 are read whether or not a field or button row was found.
                    DataTable sections = new DataTable();
                    sections = ds.Tables[5];


                    DataTable Sectionvalue = new DataTable();
                    Sectionvalue = ds.Tables[7];


                    save.UiSections = new List<UISections>();                    
                    // Every section in table 5 gets a UISections entry, even one with no field
                    // placed in it.
                    for (int i = 0; i < sections.Rows.Count; i++)
                    {
                        UISections _UI = new UISections();

                        _UI.SectionID = sections.Rows[i]["SectionID"].ToString();
                        _UI.SectionName = sections.Rows[i]["SectionName"].ToString();
                        _UI.SectionsValues = new List<UISectionsValues>();
                        // Field positions are grouped under their section by a nested scan: with
                        // sections 1 and 2 and position rows for sections 1, 1 and 2, section 1
                        // gets two entries and section 2 gets one. The cost grows with sections
                        // times rows.
                        for (int k = 0; k < Sectionvalue.Rows.Count; k++)
                        {
                            // The SectionIDs are compared as text, so both tables must format the
                            // id the same way for a match.
                            if (Sectionvalue.Rows[k]["SectionID"].ToString() == _UI.SectionID)
                            {
                                UISectionsValues _uisectionvalue = new UISectionsValues();

                                _uisectionvalue.FieldID = int.Parse(Sectionvalue.Rows[k]["FieldID"].ToString());
                                _uisectionvalue.Sec_ColIDX = int.Parse(Sectionvalue.Rows[k]["Sec_ColIDX"].ToString());
                                _uisectionvalue.Sec_RowIDX = int.Parse(Sectionvalue.Rows[k]["Sec_RowIDX"].ToString());

                                _UI.SectionsValues.Add(_uisectionvalue);
                            }
                        }


                        save.UiSections.Add(_UI);
                    }
                }
                // The user id is echoed back only after a successful check.
                save.Userid = common.Userid;
                save.ErrorMessage = "";
            }
            else
            {
                save.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            // The status is 201 on both paths; clients must check ErrorMessage to tell success
            // from a rejected user.
            return Request.CreateResponse(HttpStatusCode.Created, save);
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]

        [HttpPost]
        [Route("api/Login/DeleteFieldID")]
        public HttpResponseMessage DeleteFieldID(CommonCls common)
        {
            // The reply carries only a status text and an error message.
            CommonResp save = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication _myobj = new UserAuthentication();

                // The argument order here is field id then module id, the reverse of
                // GetFieldIDDetails; InputType is passed so the data layer knows what kind of item
                // is removed.
                _myobj.DeleteFieldID(common.Userid, common.FieldID, common.ModuleID, common.InputType);
                // "Success" is set as soon as the call returns, without reading any result; an
                // exception from the data layer is not caught here.
                save.Resp = "Success";

                save.ErrorMessage = "";
            }
            else
            {
                save.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, save);
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]

        [HttpPost]
        [Route("api/Login/GetPanelDetails")]
        public HttpResponseMessage GetPanelDetails(CommonCls common)
        {
            // Panel data is returned in one flat object holding the panel's own columns plus its
            // header list.
            PanelListResponse save = new PanelListResponse();
            var identity = (ClaimsIdentity)User.Identity;
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication _myobj = new UserAuthentication();
                DataSet ds = new DataSet();
                // Result tables by position: 0 panel row, 1 header items, 2 values of those items.
                ds = _myobj.GetPanelDetails(common.Userid, common.PanelID);

                if (ds != null)
                {
                    // Each row of table 0 overwrites the panel fields, so with several rows the
                    // last one wins. The header list is also rebuilt on every pass, which leaves a
                    // single copy of it.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        save.IsActive = bool.Parse(ds.Tables[0].Rows[i]["Isactive"].ToString());
                        save.MainLogoUrl = ds.Tables[0].Rows[i]["MainLogoURL"].ToString();
                        save.PanelID = int.Parse(ds.Tables[0].Rows[i]["PanelID"].ToString());
                        save.PanelName = ds.Tables[0].Rows[i]["PanelName"].ToString();
                        save.Vertical = bool.Parse(ds.Tables[0].Rows[i]["Vertical"].ToString());

                        // When table 1 has no rows, panelheaderlist is never assigned and keeps
                        // the model's default value.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            save.panelheaderlist = new List<PanelHeaderList>();

                            for (int j = 0; j < ds.Tables[1].Rows.Count; j++)
                            {
                                PanelHeaderList _panelheaderlist = new PanelHeaderList();

                                _panelheaderlist.IsItemActive = bool.Parse(ds.Tables[1].Rows[j]["Isactive"].ToString());
                                _panelheaderlist.ItemIconPath = ds.Tables[1].Rows[j]["itemiconpath"].ToString();
                                _panelheaderlist.ItemID = int.Parse(ds.Tables[1].Rows[j]["ItemID"].ToString());
                                _panelheaderlist.ItemName = ds.Tables[1].Rows[j]["Itemname"].ToString();
                                _panelheaderlist.ItemType = ds.Tables[1].Rows[j]["ItemType"].ToString();
                                _panelheaderlist.Seqno = int.Parse(ds.Tables[1].Rows[j]["Seqno"].ToString());
                                _panelheaderlist.panelheaderitemvalue = new List<PanelHeaderItemValues>();
                                // Values are attached to an item by matching itemid as an integer;
                                // for example, item 5 collects every table 2 row whose itemid is
                                // 5, in table order. Rows whose itemid matches no header item are
                                // dropped.
                                for (int k = 0; k < ds.Tables[2].Rows.Count; k++)
                                {
                                    if (_panelheaderlist.ItemID == int.Parse(ds.Tables[2].Rows[k]["itemid"].ToString()))
                                    {
                                        PanelHeaderItemValues _panelHeaderItemValues = new PanelHeaderItemValues();
                                        _panelHeaderItemValues.ValueID = int.Parse(ds.Tables[2].Rows[k]["ValueID"].ToString());
                                        _panelHeaderItemValues.DisplayValue = ds.Tables[2].Rows[k]["displayValue"].ToString();
                                        _panelHeaderItemValues.IsValueActive = bool.Parse(ds.Tables[2].Rows[k]["Isactive"].ToString());
                                        _panelHeaderItemValues.ValuePathIconUrl = ds.Tables[2].Rows[k]["ValueIconPathUrl"].ToString();
                                        _panelheaderlist.panelheaderitemvalue.Add(_panelHeaderItemValues);
                                    }
                                }
                                save.panelheaderlist.Add(_panelheaderlist);
                            }

                        }
                    }

                }
                // ErrorMessage is cleared even when the data call returns null and nothing was
                // filled in.
                save.ErrorMessage = "";
            }
            else
            {
                save.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, save);
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]

        [HttpPost]
        [Route("api/Login/Update_AddPanelDetails")]
        public HttpResponseMessage Update_AddPanelDetails(PanelListResponse common)
        {
            // The same request model used to read a panel is posted back here to save it.
            CommonResp save = new CommonResp();
            var identity = (ClaimsIdentity)User.Identity;
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication _myobj = new UserAuthentication();
                DataTable dt = new DataTable();
                // Userid is passed twice, once as the acting user and once in the next argument
                // position. The returned table supplies the panel id to use, so a panel created by
                // this call gets its new id before any headers are saved.
                dt = _myobj.Update_AddPanelDetails(common.Userid, common.PanelID, common.PanelName, common.Userid, common.IsActive, common.Vertical, common.MainLogoUrl);

                DataTable dpanelitem = new DataTable();

                // A null header list is treated as empty, so only the panel row itself is saved.
                foreach (PanelHeaderList header in common.panelheaderlist ?? new List<PanelHeaderList>())
                {
                    // Without a returned panel row every header is skipped without an error, and
                    // the reply still reports success.
                    if (dt.Rows.Count > 0)
                    {
                        // The id comes from the data layer's result rather than from the request,
                        // so headers attach to the panel it actually saved.
                        int panelid = int.Parse(dt.Rows[0]["PanelID"].ToString());
                        // Reset clears the previous header's result before the next call replaces
                        // it.
                        dpanelitem.Reset();
                        dpanelitem = _myobj.Update_AddPanelHeaderDetails(common.Userid, panelid, header.ItemID, header.ItemName, header.ItemType, header.ItemIconPath, header.Seqno, header.IsItemActive);
                        if (dpanelitem.Rows.Count > 0)
                        {
                            // The returned ItemID is used for the values, so a header created in
                            // this pass gets its values linked to its new id.
                            int panelitemid = int.Parse(dpanelitem.Rows[0]["ItemID"].ToString());
                            // Values are saved one call each, in request order, after their own
                            // header; a null list counts as empty.
                            foreach (PanelHeaderItemValues itemvalues in header.panelheaderitemvalue ?? new List<PanelHeaderItemValues>())
                            {
                                _myobj.Insert_UpdateHeaderItemValue(common.Userid, panelid, panelitemid, itemvalues.ValueID, itemvalues.DisplayValue, itemvalues.IsValueActive, itemvalues.ValuePathIconUrl);
                            }
                        }

                    }
                }
                // No per-item result is checked; any exception from the data calls escapes the
                // action.
                save.ErrorMessage = "";
            }
            else
            {
                save.ErrorMessage = "Invalid Userid Please Check the Userid";
            }

            var response = Request.CreateResponse(HttpStatusCode.Created, save);
            return response;
        }

        /// <summary>
        /// Returns the X-Forwarded-For header when present, else the connection's remote address.
        /// The header is returned as received, which may be a comma-separated chain of addresses
        /// set by proxies.
        /// </summary>
        public string getIpAddress()
        {
            string ipAddress;
            HttpContext context = HttpContext.Current;
            ipAddress = context.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            // Only a missing header causes the fallback; an empty header value is returned as it
            // is.
            if (ipAddress == null)
            {
                ipAddress = context.Request.ServerVariables["REMOTE_ADDR"];
            }

            return ipAddress;
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]

        [HttpPost]
        [Route("api/Login/GetAutoFillValues")]
        public HttpResponseMessage GetAutoFillValues(DistValueReq common)
        {
            // The result lists the distinct non-null values of one column, for use as autofill
            // choices.
            DistValueResp save = new DistValueResp();
            var identity = (ClaimsIdentity)User.Identity;
            // This request model names the user field in lower case, userid; the check is the same
            // as elsewhere.
            if (common.userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // All three names are spliced into the SQL text below, so each must consist only
                // of letters, digits and underscores; anything else ends the request early.
                if (!IsSafeIdentifier(common.Colname) || !IsSafeIdentifier(common.Dbname) || !IsSafeIdentifier(common.Tabname))
                {
                    save.ErrorMessage = "Invalid column, database or table name";
                    // The early return keeps the 201 status; only ErrorMessage tells the client
                    // the names were refused.
                    return Request.CreateResponse(HttpStatusCode.Created, save);
                }

                // The query runs against the connection string named "outbound" in the
                // configuration file, not the data layer's usual connection.
                string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
                UserAuthentication _myobj = new UserAuthentication();
                DataTable dt = new DataTable();

                string sqlquery = "";

                // For example, Colname "City", Dbname "Sales" and Tabname "Orders" give: select
                // Distinct(City) from Sales.dbo.Orders where City is not null. The schema is
                // always dbo.
                sqlquery = "select Distinct("+common.Colname+") from " + common.Dbname + ".dbo."+common.Tabname+ " where " + common.Colname + " is not null";


                dt = _myobj.GetQueryData(sqlquery, connectionString,"");
                // When the data call returns null, values is never assigned and the reply carries
                // only the cleared ErrorMessage.
                if (dt != null)
                {
                    save.values = new List<ValuesResp>();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ValuesResp _valuesResp = new ValuesResp();

                        // Each value is read by the requested column name and turned into text;
                        // the order is whatever the query returns.
                        _valuesResp.Value = dt.Rows[i][common.Colname].ToString();

                        save.values.Add(_valuesResp);
                    }
                }
                save.ErrorMessage = "";
            }
            else
            {
                save.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, save);
        }

        /// <summary>
        /// True only for a non-empty string made up of ASCII letters, digits and underscores.
        /// "Order_2" passes, while "dbo.Orders", "[City]" and "a b" fail, which is why the query
        /// itself adds the ".dbo." part.
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z0-9_]+$");
        }
    }
}
