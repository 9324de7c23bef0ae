/*
 * Builds the description of a dynamic form for one menu and returns it as JSON to the signed-in
 * user. It first checks that the requested user id is the caller's own identity. It then loads a
 * multi-table DataSet of field definitions and button-to-field links, logs the call, and fills a
 * UIDisplayclsResp object. The filling goes in this order: page header, optional generated ID,
 * input fields with their values and sections, buttons, common style, extra controls, and finally
 * the section list. GetUIStyle is shared by fields and buttons. It picks the style row for an
 * input type from the same DataSet.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Net;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Net.Http;
using System.Linq;
namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Only authenticated callers whose role claim matches one of these comma-separated role
        /// names can reach the action; it is exposed as a POST on a fixed route rather than by
        /// convention.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDynamicUI")]
        public HttpResponseMessage GetDynamicUIControls(int MenuID, string Userid, string ipaddress = "")
        {

            // The role claims are gathered from the current ClaimsIdentity.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);

            UIDisplayclsResp udc = new UIDisplayclsResp();

            // Both sides are upper-cased so "jdoe" and "JDOE" match; a null Userid throws here
            // because ToUpper is called on it.
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                // The parameter value is overwritten, so what the client sent never reaches the
                // logs.
                ipaddress = getIpAddress(); // Auto Fetch ipaddress
                // This connection string is used for every ad hoc lookup query below, including
                // queries that name another database through a three-part table name.
                string connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                UserAuthentication UA = new UserAuthentication();
                UserAuthentication Ua1 = new UserAuthentication();
                DataSet MainDS = new DataSet();
                DataTable dtlist = new DataTable();
                DataSet BButtonds = new DataSet();

                // MainDS is read by table position throughout this method and GetUIStyle: 0
                // fields, 1 buttons, 2 and 3 style rows, 4 common style, 5 extra controls, 6
                // sections, 7 field-to-section links.
                MainDS = UA.GetUIItems(MenuID, Userid);

                dtlist = MainDS.Tables[0];
                // Each row links a button id to a field id; the button loop later copies the field
                // ids for each button into uibuttonfields.
                BButtonds = Ua1.Getbuttonfield(MenuID, Userid); // For populating value in default page load  

                DataTable BButtondt = new DataTable();
                BButtondt = BButtonds.Tables[0];
                UserAuthentication Ua2 = new UserAuthentication();
                string logmsg = "";
                logmsg = "GetDynamicUIControls API Called For the MenuID :" + MenuID;
                // Logging happens before the field table is checked, so a call for a menu with no
                // fields is still recorded.
                Ua2.SaveIPLogs(Userid, "GetDynamicUIControls", ipaddress, logmsg, "", "");
                SaveIPInformation(ipaddress, Userid);


                // When the menu has no field rows, nothing else is filled in, and the caller gets
                // a UIDisplayclsResp with only its default values.
                if (dtlist.Rows.Count > 0)
                {

                    // Module-level values come from the first field row only; every row is
                    // expected to carry the same module and page settings.
                    udc.ModuleHeading = dtlist.Rows[0]["ModuleName"].ToString();
                    udc.ModuleID = Int32.Parse(dtlist.Rows[0]["ModuleID"].ToString());
                    // These default section values are fixed constants, not read from the DataSet.
                    udc.DefaultSectionID = 8;
                    udc.DefaultSectionName = "DEFAULT";
                    // DataTable.Compute returns DBNull when every Row_IDX is null, and
                    // Convert.ToInt32 then throws; these maxima are later compared against the
                    // button grid to size the layout.
                    int MaxRow = Convert.ToInt32(dtlist.Compute("max([Row_IDX])", string.Empty));
                    int Maxcol = Convert.ToInt32(dtlist.Compute("max([Col_IDX])", string.Empty));

                    //From here Page Header part
                    udc.pageheaderclass = new PageHeaderClass();
                    // The SEO and header values are copied as strings with no validation; a DBNull
                    // column becomes an empty string.
                    udc.pageheaderclass.SeoCharset = dtlist.Rows[0]["SeoCharset"].ToString();
                    udc.pageheaderclass.SeoContentType = dtlist.Rows[0]["SeoContentType"].ToString();
                    udc.pageheaderclass.SeoCopyRight = dtlist.Rows[0]["SeoCopyRight"].ToString();
                    udc.pageheaderclass.SeoMetaDescription = dtlist.Rows[0]["SeoMetaDescription"].ToString();
                    udc.pageheaderclass.SeoMetaKeywords = dtlist.Rows[0]["SeoMetaKeywords"].ToString();
                    udc.pageheaderclass.SeoPageTitle = dtlist.Rows[0]["SeoPageTitle"].ToString();
                    udc.pageheaderclass.SeoRobots = dtlist.Rows[0]["SeoRobots"].ToString();
                    udc.pageheaderclass.SeoViewPort = dtlist.Rows[0]["SeoViewPort"].ToString();
                    // To here Page Header Part
                    //From here Autogenerateid part
                    bool IsIDGenerate = false;
                    // TryParse accepts only "True"/"False" in any case; anything else, such as "1"
                    // or "Y", leaves IsIDGenerate false.
                    bool.TryParse(dtlist.Rows[0]["IsIDGenerate"].ToString(), out IsIDGenerate);

                    string NewID = "";
                    if (IsIDGenerate)
                    {
                        // GenerateID gets the search type and module id and returns the variable
                        // tail of the new ID as a string.
                        string GeneratedSeconddpart = GenerateID(dtlist.Rows[0]["IDTypeSearch"].ToString(), udc.ModuleID);
                        // A tail of "0" makes the whole action return null instead of a response.
                        if (GeneratedSeconddpart != "0")
                        {
                            // The ID is prefix + four-digit year + month + tail, with the month
                            // not zero-padded: prefix "REQ", month 3 and tail "0042" give "REQ" +
                            // year + "3" + "0042", while month 11 adds two digits.
                            NewID = dtlist.Rows[0]["IDPrefix"].ToString() + System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + GeneratedSeconddpart;
                        }
                        else
                            return null;
                    }

                    //To here Autogenerateid on autogen is yes

                    //From here UI Items

                    udc.uiitems = new List<UIItems>();
                    // Each field row becomes one UIItems entry in table order; buttons are
                    // appended to the same list afterwards.
                    for (int i = 0; i < dtlist.Rows.Count; i++)
                    {
                        UIItems Items = new UIItems();
                        // Int32.Parse throws on an empty or non-numeric FieldID, which aborts the
                        // whole request.
                        Items.FieldID = Int32.Parse(dtlist.Rows[i]["FieldID"].ToString());
                        Items.FieldName = dtlist.Rows[i]["fieldname"].ToString();
                        Items.inputtype = dtlist.Rows[i]["inputtype"].ToString();
                        Items.PlaceHolder_Label = dtlist.Rows[i]["PlaceHolder_Label"].ToString();

                        bool mandatory = false;
                        bool IsAutoFill = false;
                        bool IsCalender = false;
                        bool autoiddisplay = false;
                        bool IsClickEvent = false;
                        bool Dependcol = false;
                        // visible starts true, but TryParse sets its out value to false on
                        // failure, so an unparsable DefaultVisibility hides the field.
                        bool visible = true;
                        bool IsToolTip = false;
                        bool IsHeaderField = false;
                        bool IsForMail = false;
                        // All flag columns use the same TryParse rule: only text that reads as
                        // True or False counts, and any failure yields false.
                        bool.TryParse(dtlist.Rows[i]["DefaultVisibility"].ToString(), out visible);
                        bool.TryParse(dtlist.Rows[i]["IsMandatory"].ToString(), out mandatory);
                        bool.TryParse(dtlist.Rows[i]["IsAutoFill"].ToString(), out IsAutoFill);
                        bool.TryParse(dtlist.Rows[i]["IsCalender"].ToString(), out IsCalender);
                        bool.TryParse(dtlist.Rows[i]["AutoIDDisplay"].ToString(), out autoiddisplay);
                        bool.TryParse(dtlist.Rows[i]["IsClickEventAvailable"].ToString(), out IsClickEvent);
                        bool.TryParse(dtlist.Rows[i]["DependentCol"].ToString(), out Dependcol);
                        bool.TryParse(dtlist.Rows[i]["IsToolTip"].ToString(), out IsToolTip);
                        bool.TryParse(dtlist.Rows[i]["IsheaderField"].ToString(), out IsHeaderField);
                        bool.TryParse(dtlist.Rows[i]["IsForMail"].ToString(), out IsForMail);
                        Items.IsForMail = IsForMail;
                        Items.IsAutoFill = IsAutoFill;
                        Items.IsCalender = IsCalender;
                        Items.IsMandatory = mandatory;
                        // Row and column indexes must be integers; they place the field in the
                        // grid whose size is computed after the button loop.
                        Items.RowIDX = Int32.Parse(dtlist.Rows[i]["Row_IDX"].ToString());
                        Items.ColIDX = Int32.Parse(dtlist.Rows[i]["Col_IDX"].ToString());
                        Items.DefaultVisibility = visible;
                        Items.IsToolTip = IsToolTip;
                        Items.ToolTiptext = dtlist.Rows[i]["ToolTipText"].ToString();
                        Items.colspan = dtlist.Rows[i]["colspan"].ToString();
                        Items.IsHeaderField = IsHeaderField;

                        Items.ConditionalFields = dtlist.Rows[i]["ConditionalFields"].ToString();

                        // dtSection is rebuilt from Tables[7] for every field, so the link table
                        // is scanned once per field (fields × links comparisons).
                        DataTable dtSection = new DataTable();
                        dtSection.Reset();
                        dtSection = MainDS.Tables[7];
                        Items.sectionsLists = new List<SectionsList>();
                        for (int j = 0; j < dtSection.Rows.Count; j++)
                        {

                            // Ids are compared as strings, so a link row stored as "07" would not
                            // match field 7.
                            if (dtSection.Rows[j]["FieldID"].ToString() == Items.FieldID.ToString())
                            {
                                SectionsList Sectnlist = new SectionsList();
                                Sectnlist.SectionID = int.Parse(dtSection.Rows[j]["SectionID"].ToString());
                                Sectnlist.SectionName = dtSection.Rows[j]["SectionName"].ToString();
                                Sectnlist.Sec_ColIDX = Int32.Parse(dtSection.Rows[j]["Sec_ColIDX"].ToString());
                                Sectnlist.Sec_RowIDX = Int32.Parse(dtSection.Rows[j]["Sec_RowIDX"].ToString());
                                Items.sectionsLists.Add(Sectnlist);

                            }
                        }




                        Items.Align = dtlist.Rows[i]["Align"].ToString();
                        Items.IsClickEventAvailable = IsClickEvent;
                        // Only fields flagged for click events get a URL; for others ClickEventURL
                        // keeps the UIItems default.
                        if (IsClickEvent)
                        {
                            string condfields = dtlist.Rows[i]["ConditionalFields"].ToString();
                            // A missing ClickEventURL app setting makes this line throw.
                            string ClickEventUrl = ConfigurationManager.AppSettings["ClickEventURL"].ToString();
                            // The URL ends with "&Value=", so the client appends the selected
                            // value itself: base "h/x" with field 12 and user "u1" gives
                            // "h/x?FieldID=12&Userid=u1&Value=".
                            ClickEventUrl = ClickEventUrl + "?FieldID=" + Items.FieldID + "&Userid=" + Userid + "&Value=";
                            Items.ClickEventURL = ClickEventUrl;
                        }
                        Items.FieldHeight = dtlist.Rows[i]["FieldHeight"].ToString();
                        Items.FieldWidth = dtlist.Rows[i]["FieldWidth"].ToString();

                        Items.uiitemsvalues = new List<UIItemsValues>();


                        // Fields marked for auto ID display get the generated ID as their only
                        // value; NewID is empty when ID generation is off, so the field shows "".
                        if (autoiddisplay)
                        {
                            UIItemsValues UIItemsValues = new UIItemsValues();
                            UIItemsValues.UIValue = NewID;
                            Items.uiitemsvalues.Add(UIItemsValues);

                        }
                        else
                        {



                            // From here Db code for Value binding
                            if (dtlist.Rows[i]["Values_static_db_api_computed"].ToString() == "1" && Dependcol == false)
                            // For static Values in Dropdown Type
                            {
                                string sourcequery = "";
                                // The static option values for a field are looked up by its id in
                                // DynamicModuleStaticValues, with distinct removing repeats.
                                sourcequery = "select distinct(value) from DynamicModuleStaticValues where fieldid='" + Items.FieldID + "'";

                                DataTable dt1 = new DataTable();
                                dt1.Reset();
                                UserAuthentication Ua = new UserAuthentication();
                                dt1 = Ua.GetDataFromQuery(sourcequery, connstr);

                                // Dropdowns get a leading "Select" entry ahead of the loaded
                                // options; other input types get only the loaded values.
                                if (Items.inputtype.ToUpper() == "DROPDOWN")
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "Select";
                                    Items.uiitemsvalues.Add(UIItemsValues);
                                }


                                // When the query returns nothing, one empty value is added, so a
                                // dropdown ends up as ["Select", ""] and other types as [""]; the
                                // list is never empty.
                                if (dt1.Rows.Count > 0)
                                {
                                    for (int vs = 0; vs < dt1.Rows.Count; vs++)
                                    {
                                        UIItemsValues UIItemsValues = new UIItemsValues();
                                        UIItemsValues.UIValue = dt1.Rows[vs]["value"].ToString();
                                        Items.uiitemsvalues.Add(UIItemsValues);
                                    }
                                }
                                else
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "";
                                    Items.uiitemsvalues.Add(UIItemsValues);

                                }



                            }
                            else if (dtlist.Rows[i]["Values_static_db_api_computed"].ToString() == "2" && Dependcol == false)
                            // For db Values in Dropdown Type
                            {
                                string sourcequery = "";
                                string DBName = "";
                                string Tablename = "";
                                string Labelcolumn = "";
                                string Searchvalue = "";
                                // The database, table, column and search value all come from the
                                // field row and are placed directly into the SQL text.
                                DBName = dtlist.Rows[i]["value_dbname"].ToString();
                                Tablename = dtlist.Rows[i]["value_tablename"].ToString();
                                Labelcolumn = dtlist.Rows[i]["ValueColumnname"].ToString();
                                Searchvalue = dtlist.Rows[i]["SearchValueDropDown"].ToString();
                                // The table must have a SearchType column, because the filter
                                // always uses that fixed name.
                                sourcequery = "select distinct(" + Labelcolumn + ") from " + DBName + ".dbo." + Tablename + " where SearchType='" + Searchvalue + "'";

                                DataTable dt1 = new DataTable();
                                dt1.Reset();
                                UserAuthentication Ua = new UserAuthentication();
                                dt1 = Ua.GetDataFromQuery(sourcequery, connstr);

                                if (Items.inputtype.ToUpper() == "DROPDOWN")
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "Select";
                                    Items.uiitemsvalues.Add(UIItemsValues);
                                }





                                if (dt1.Rows.Count > 0)
                                {
                                    for (int vs = 0; vs < dt1.Rows.Count; vs++)
                                    {
                                        UIItemsValues UIItemsValues = new UIItemsValues();
                                        // Result values are read by the configured column name;
                                        // distinct(col) keeps that column name, which this lookup
                                        // relies on.
                                        UIItemsValues.UIValue = dt1.Rows[vs][Labelcolumn].ToString();
                                        Items.uiitemsvalues.Add(UIItemsValues);
                                    }
                                }
                                else
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "";
                                    Items.uiitemsvalues.Add(UIItemsValues);

                                }

                            }
                            else if (dtlist.Rows[i]["Values_static_db_api_computed"].ToString() == "3" && Dependcol == false)
                            // For db Values in Dropdown Type
                            {
                                string sourcequery = "";
                                string DBName = "";
                                string Tablename = "";
                                string Labelcolumn = "";
                                string Searchvalue = "";
                                string SearchColumn = "";
                                DBName = dtlist.Rows[i]["value_dbname"].ToString();
                                Tablename = dtlist.Rows[i]["value_tablename"].ToString();
                                Labelcolumn = dtlist.Rows[i]["ValueColumnname"].ToString();
                                Searchvalue = dtlist.Rows[i]["SearchValueDropDown"].ToString();
                                SearchColumn = dtlist.Rows[i]["SearchColumn"].ToString();
                                // There are three query shapes. A filter column and a value filter
                                // on both. A filter column with no value, or no filter column at
                                // all, gives only the non-null check. Null labels are excluded in
                                // every shape.
                                if (SearchColumn.Length > 0)
                                {
                                    if (Searchvalue.Length > 0)
                                        sourcequery = "select distinct(" + Labelcolumn + ") from " + DBName + ".dbo." + Tablename + " where " + SearchColumn + "='" + Searchvalue + "' and " + Labelcolumn + " is not null";
                                    else
                                        sourcequery = "select distinct(" + Labelcolumn + ") from " + DBName + ".dbo." + Tablename + " where  " + Labelcolumn + " is not null";
                                }
                                else
                                    sourcequery = "select distinct(" + Labelcolumn + ") from " + DBName + ".dbo." + Tablename + " where  " + Labelcolumn + " is not null";
                                DataTable dt1 = new DataTable();
                                dt1.Reset();
                                UserAuthentication Ua = new UserAuthentication();
                                dt1 = Ua.GetDataFromQuery(sourcequery, connstr);

                                if (Items.inputtype.ToUpper() == "DROPDOWN")
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "Select";
                                    Items.uiitemsvalues.Add(UIItemsValues);
                                }





                                if (dt1.Rows.Count > 0)
                                {
                                    for (int vs = 0; vs < dt1.Rows.Count; vs++)
                                    {
                                        UIItemsValues UIItemsValues = new UIItemsValues();
                                        // Reads the option text by the configured column name, as
                                        // in the SearchType branch.
                                        UIItemsValues.UIValue = dt1.Rows[vs][Labelcolumn].ToString();
                                        Items.uiitemsvalues.Add(UIItemsValues);
                                    }
                                }
                                else
                                {
                                    UIItemsValues UIItemsValues = new UIItemsValues();
                                    UIItemsValues.UIValue = "";
                                    Items.uiitemsvalues.Add(UIItemsValues);

                                }

                            }
                            // To here Db Code for Value Binding
                            else
                            {
                                // Any field that is dependent or has an unrecognized source code
                                // gets a single empty value; a dependent field's options must come
                                // from elsewhere, such as the click-event URL.
                                UIItemsValues UIItemsValues = new UIItemsValues();
                                UIItemsValues.UIValue = "";
                                Items.uiitemsvalues.Add(UIItemsValues);

                            }
                        }

                        Items.uIstyleItems = new UIstyleItems();
                        // Style is matched on the upper-cased input type; if no style row matches,
                        // the item gets a UIstyleItems with default values.
                        Items.uIstyleItems = GetUIStyle(MainDS, dtlist.Rows[i]["inputtype"].ToString().ToUpper());
                        udc.uiitems.Add(Items);

                    }


                    // this is for buttons
                    string defvalue = "";
                    // Reset clears MainDS.Tables[0] itself, since dtlist still refers to it; every
                    // read of the field table must come before this line.
                    dtlist.Reset();
                    dtlist = MainDS.Tables[1];
                    int m = 0, n = 0;
                    // TryParse is used here because an empty button table makes Compute return
                    // DBNull, whose ToString is "", which leaves n and m at 0.
                    Int32.TryParse(dtlist.Compute("max([Row_IDX])", string.Empty).ToString(), out n);
                    Int32.TryParse(dtlist.Compute("max([Col_IDX])", string.Empty).ToString(), out m);
                    // A form with no button rows still reports at least one row.
                    if (n == 0)
                        n = 1;
                    if (m == 0)
                        m = 0;
                    // The layout size is the larger of the field grid and the button grid: fields
                    // up to row 5 and buttons up to row 7 give Maxrow 7; on a tie the button value
                    // is used, which is equal anyway.
                    if (Maxcol > m)
                        udc.Maxcol = Maxcol;
                    else
                        udc.Maxcol = m;
                    if (MaxRow > n)
                        udc.Maxrow = MaxRow;
                    else
                        udc.Maxrow = n;

                    //For Buttons adding

                    for (int i = 0; i < dtlist.Rows.Count; i++)
                    {
                        // The ButtonEventURL app setting must exist, or this throws on the first
                        // button.
                        string ButtonEventURL = ConfigurationManager.AppSettings["ButtonEventURL"].ToString();
                        bool IsFileUpload = false;
                        bool IsHeaderField = false;
                        bool.TryParse(dtlist.Rows[i]["IsButtonforFileUpload"].ToString(), out IsFileUpload);
                        bool.TryParse(dtlist.Rows[i]["IsHeaderField"].ToString(), out IsHeaderField);


                        // Buttons are stored as UIItems with inputtype "BUTTON", so the client
                        // gets fields and buttons in one list and tells them apart by that value.
                        UIItems Items = new UIItems();
                        Items.inputtype = "BUTTON";
                        Items.FieldID = Int32.Parse(dtlist.Rows[i]["buttonid"].ToString());
                        Items.FieldName = dtlist.Rows[i]["buttonname"].ToString();
                        Items.ButtonOperation = dtlist.Rows[i]["buttonoperation"].ToString();
                        Items.FieldHeight = dtlist.Rows[i]["buttonheight"].ToString();
                        Items.FieldWidth = dtlist.Rows[i]["buttonwidth"].ToString();
                        // The colour code is read into defvalue for each button, but it is not
                        // assigned to any property of the item.
                        defvalue = dtlist.Rows[i]["buttoncolorcode"].ToString();
                        // Button grid positions use lower-case column names, unlike the field
                        // table.
                        Items.RowIDX = Int32.Parse(dtlist.Rows[i]["row_idx"].ToString());
                        Items.ColIDX = Int32.Parse(dtlist.Rows[i]["col_idx"].ToString());
                        Items.colspan = dtlist.Rows[i]["colspan"].ToString();


                        //this is for sectioning 


                        DataTable dtSection = new DataTable();
                        dtSection.Reset();
                        // Buttons use the same field-to-section link table as fields, matched on
                        // the button id against its FieldID column.
                        dtSection = MainDS.Tables[7];
                        Items.sectionsLists = new List<SectionsList>();
                        for (int j = 0; j < dtSection.Rows.Count; j++)
                        {

                            if (dtSection.Rows[j]["FieldID"].ToString() == Items.FieldID.ToString())
                            {
                                SectionsList Sectnlist = new SectionsList();
                                Sectnlist.SectionID = int.Parse(dtSection.Rows[j]["SectionID"].ToString());
                                Sectnlist.SectionName = dtSection.Rows[j]["SectionName"].ToString();
                                Sectnlist.Sec_ColIDX = Int32.Parse(dtSection.Rows[j]["Sec_ColIDX"].ToString());
                                Sectnlist.Sec_RowIDX = Int32.Parse(dtSection.Rows[j]["Sec_RowIDX"].ToString());
                                Items.sectionsLists.Add(Sectnlist);

                            }
                        }




                        Items.IsHeaderField = IsHeaderField;
                        Items.Align = dtlist.Rows[i]["Align"].ToString();
                        // Unlike the field flags, bool.Parse throws a FormatException when
                        // IsForMail is not "True" or "False", and that aborts the request.
                        Items.IsForMail = bool.Parse(dtlist.Rows[i]["IsForMail"].ToString());
                        // Buttons are always visible; the button table has no visibility column
                        // here.
                        Items.DefaultVisibility = true;




                        Items.IsButtonforFileUpload = IsFileUpload;
                        // The button URL carries user, button id and operation: base "h/b", user
                        // "u1", button 3 and operation "SAVE" give
                        // "h/b?Userid=u1&ButtonID=3&ButtonOperation=SAVE".
                        ButtonEventURL = ButtonEventURL + "?Userid=" + Userid + "&ButtonID=" + Items.FieldID + "&ButtonOperation=" + Items.ButtonOperation;
                        Items.ButtonEventURL = ButtonEventURL;




                        Items.uibuttonfields = new List<UIButtonFields>();
                        // The link rows are matched to the button by comparing the buttonid text;
                        // a button with no links keeps an empty list.
                        for (int k = 0; k < BButtondt.Rows.Count; k++)
                        {
                            if (BButtondt.Rows[k]["buttonid"].ToString() == dtlist.Rows[i]["buttonid"].ToString())
                            {
                                UIButtonFields UIButtonFields = new UIButtonFields();
                                UIButtonFields.FieldID = Int32.Parse(BButtondt.Rows[k]["fieldid"].ToString());
                                Items.uibuttonfields.Add(UIButtonFields);
                            }
                        }

                        Items.uIstyleItems = new UIstyleItems();
                        // All buttons share the style row for input type "BUTTON".
                        Items.uIstyleItems = GetUIStyle(MainDS, "BUTTON");


                        udc.uiitems.Add(Items);
                    }
                    // To here For Buttons






                    udc.commonstyle = new CommonStyle();
                    // This clears Tables[1] in the DataSet, the button table, before dtlist is
                    // pointed at the common-style table.
                    dtlist.Reset();
                    dtlist = MainDS.Tables[4];

                    // Only the first common-style row is used; with no rows, commonstyle stays a
                    // new object with default values.
                    if (dtlist.Rows.Count > 0)
                    {
                        udc.commonstyle.Commonbgcolorcode = dtlist.Rows[0]["bgcolorcode"].ToString();
                        udc.commonstyle.Commonforecolorcode = dtlist.Rows[0]["forcolorcode"].ToString();
                        udc.commonstyle.CommonFontName = dtlist.Rows[0]["Fontname"].ToString();
                        udc.commonstyle.CommonFontSize = dtlist.Rows[0]["fontsize"].ToString();
                        udc.commonstyle.pagecolor = dtlist.Rows[0]["pagecolor"].ToString();
                    }


                    // This clears Tables[4], the common-style table, after its values have been
                    // copied.
                    dtlist.Reset();
                    dtlist = MainDS.Tables[5];

                    // extracols is created only when extra-control rows exist, so an empty
                    // Tables[5] leaves it at the UIDisplayclsResp default.
                    if (dtlist.Rows.Count > 0)
                    {
                        udc.extracols = new List<ExtraControls>();
                        for (int i = 0; i < dtlist.Rows.Count; i++)
                        {
                            ExtraControls ectrl = new ExtraControls();
                            ectrl.ControlID = Int32.Parse(dtlist.Rows[i]["controlid"].ToString());
                            ectrl.ControlType = dtlist.Rows[i]["controlType"].ToString();
                            ectrl.RowIDX = Int32.Parse(dtlist.Rows[i]["RowIDX"].ToString());
                            ectrl.ColIDX = Int32.Parse(dtlist.Rows[i]["ColIDX"].ToString());

                            ectrl.extrasubcontrolitems = new List<ExtraSubcontrolsItems>();

                            DataTable dtsub = new DataTable();
                            dtsub.Reset();
                            string subquery = "";
                            // One query runs per extra control, giving its active sub-items in
                            // seqno order; each control's id is placed into the SQL text.
                            subquery = "select * from ExtraSubcontrolTypes where controlID='" + ectrl.ControlID + "' and isactive=1 order by seqno";
                            UserAuthentication Ua = new UserAuthentication();
                            dtsub = Ua.GetDataFromQuery(subquery, connstr);
                            if (dtsub.Rows.Count > 0)
                            {
                                for (int j = 0; j < dtsub.Rows.Count; j++)
                                {

                                    ExtraSubcontrolsItems EShelveItems = new ExtraSubcontrolsItems();
                                    EShelveItems.SubcontrolID = Int32.Parse(dtsub.Rows[j]["subcontrolid"].ToString());
                                    EShelveItems.SubcontrolitemName = dtsub.Rows[j]["subcontrolitemname"].ToString();
                                    EShelveItems.Seqno = Int32.Parse(dtsub.Rows[j]["Seqno"].ToString());
                                    // bool.Parse throws on any IsClickEvent text other than "True"
                                    // or "False".
                                    EShelveItems.IsClickEvent = bool.Parse(dtsub.Rows[j]["IsClickEvent"].ToString());
                                    // Sub-item click URLs are always left empty, whatever
                                    // IsClickEvent holds.
                                    EShelveItems.ClickEventURL = "";
                                    ectrl.extrasubcontrolitems.Add(EShelveItems);

                                }
                            }

                            // The control is added even when it has no active sub-items, with an
                            // empty sub-item list.
                            udc.extracols.Add(ectrl);

                        }
                    }




                    DataTable dtsec = new DataTable();
                    // Every row of Tables[6] becomes a section with an empty value list; SectionID
                    // stays text here, while SectionsList on items stores it as an int.
                    dtsec = MainDS.Tables[6];
                    DataTable dtsubsec = new DataTable();
                    udc.UiSections = new List<UISections>();
                    for (int i = 0; i < dtsec.Rows.Count; i++)
                    {
                        UISections section = new UISections();
                        section.SectionID = dtsec.Rows[i]["SectionID"].ToString();
                        section.SectionName = dtsec.Rows[i]["SectionName"].ToString();
                        section.SectionsValues = new List<UISectionsValues>();

                        udc.UiSections.Add(section);
                    }




                }

                // A successful build answers 201 Created with the filled object.
                return Request.CreateResponse(HttpStatusCode.Created, udc);
            }
            else
            {

                // A user-id mismatch also answers 201 Created, with an unfilled UIDisplayclsResp
                // rather than an error status.
                return Request.CreateResponse(HttpStatusCode.Created, udc);
            }
        }


        /// <summary>
        /// Returns the style of the first row whose inputtype matches Inputtype, ignoring case,
        /// from the DataSet built in GetDynamicUIControls.
        /// </summary>
        public UIstyleItems GetUIStyle(DataSet ds, string Inputtype)
        {
            UIstyleItems ST = new UIstyleItems();
            try
            {

                DataTable dttemp = new DataTable();
                dttemp.Reset();
                // Tables[2] takes precedence; Tables[3] is used only when Tables[2] has no rows at
                // all, not when it merely lacks a row for this input type.
                dttemp = ds.Tables[2];
                if (dttemp.Rows.Count == 0)
                    dttemp = ds.Tables[3];
                if (dttemp.Rows.Count > 0)
                {

                    for (int k = 0; k < dttemp.Rows.Count; k++)
                    {
                        // The first match wins, and the break stops the scan, so a duplicate style
                        // row for the same type is ignored.
                        if (dttemp.Rows[k]["inputtype"].ToString().ToUpper() == Inputtype.ToUpper())
                        {
                            ST.bgcolorcode = dttemp.Rows[k]["bgcolorcode"].ToString();
                            ST.BottomMgn = dttemp.Rows[k]["BottomMgn"].ToString();
                            ST.FontName = dttemp.Rows[k]["FontName"].ToString();
                            ST.FontSize = dttemp.Rows[k]["Fontsize"].ToString();
                            ST.forecolorcode = dttemp.Rows[k]["forcolorcode"].ToString();
                            ST.Height = dttemp.Rows[k]["height"].ToString();
                            // bool.Parse throws on text other than "True"/"False"; the exception
                            // is caught below, leaving the fields set before it filled and the
                            // rest at their defaults.
                            ST.IsBold = bool.Parse(dttemp.Rows[k]["Isbold"].ToString());
                            ST.IsItalic = bool.Parse(dttemp.Rows[k]["IsItalic"].ToString());
                            ST.IsUnderLine = bool.Parse(dttemp.Rows[k]["IsUnderLine"].ToString());
                            ST.LeftMgn = dttemp.Rows[k]["LeftMgn"].ToString();
                            ST.RightMgn = dttemp.Rows[k]["RightMgn"].ToString();
                            ST.TopMgn = dttemp.Rows[k]["TopMgn"].ToString();
                            ST.Width = dttemp.Rows[k]["Width"].ToString();
                            break;

                        }
                    }

                }



            }
            catch (Exception ex)
            {
                // Exceptions are converted to text and not logged or rethrown, so a caller cannot
                // tell a failed lookup from a missing style.
                string msg = ex.ToString();
            }



            // Never null: the caller always receives a UIstyleItems, possibly all defaults.
            return ST;
        }
    }
}
