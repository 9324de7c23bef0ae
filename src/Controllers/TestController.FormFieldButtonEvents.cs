/*
 * Serves two authenticated form endpoints: one works out, after a field is clicked with a value,
 * which fields and sections are visible and which values each field offers; the other inserts a
 * row of submitted field values into a table described by field metadata. Both first compare the
 * Userid argument with the signed-in name, ignoring case, and on a mismatch answer with ErrorCode
 * 1 and no data. Field metadata comes from UserAuthentication calls that return DataSets whose
 * table order the code depends on. Lookup queries go through GetQueryTable, which returns an empty
 * table instead of throwing. PerformOperation uploads file fields through uploadfileondropbox
 * before running its insert, and an upload failure aborts the insert.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        #region [API for  Click Event Data]
        /// <summary>
        /// Both the success and the mismatch branch reply with HTTP 201, so callers must read
        /// ErrorCode in the body to tell them apart.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetClickEventFieldData")]
        public HttpResponseMessage GetClickEventFieldData(int FieldID, string Userid, string Value, RequiredFieldReq fieldReq)
        {
            ClickEventClsResp clickeventrsp = new ClickEventClsResp();

            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                                        .Where(c => c.Type == ClaimsIdentity.DefaultRoleClaimType)
                                        .Select(c => c.Value);

            Random generator = new Random();
            // Next excludes its upper bound, so r falls between 11111 and 99998; the same r names
            // both the request file and the response file of one call.
            string r = generator.Next(11111, 99999).ToString();
            // A null Userid throws here, before any logging, and the request fails with an
            // unhandled exception rather than ErrorCode 1.
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                string WriteTextFile = "FieldID:" + FieldID + "| Value : " + Value;
                // HostingPath is joined to the folder with no separator, so the setting must end
                // with a backslash.
                File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\Req_Resp\\Request_" + r + ".txt", WriteTextFile);

                string ConnectionsString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                // A null Value becomes "" so the ToUpper and Length calls below never meet null.
                string searchValue = Value ?? "";
                clickeventrsp.clickeventitems = new List<ClickEventItems>();
                UserAuthentication userauthentication = new UserAuthentication();
                DataTable dt = new DataTable();
                DataTable dtin = new DataTable();
                DataTable dtdd = new DataTable();
                DataTable dtfp = new DataTable();
                dtin.Reset();
                dtdd.Reset();
                DataSet dtt = new DataSet();
                // GetClickEvent must return at least four tables: 0 lists the fields in order, 1
                // holds value-dependent visibility rules, 2 holds per-field visibility rows, and 3
                // holds sections; table 4 is read only when table 3 is empty.
                dtt = userauthentication.GetClickEvent(FieldID, Userid, Value);
                dt = dtt.Tables[0];
                dtin = dtt.Tables[1];
                dtdd = dtt.Tables[2];
                dtfp = dtt.Tables[3];
                // Rows are handled in order, and the order matters because a field that is not
                // input-dependent copies the visibility of a parent added earlier in this loop.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ClickEventItems clickeventitem = new ClickEventItems();
                    clickeventitem.FieldID = int.Parse(dt.Rows[i]["Fieldid"].ToString());
                    clickeventitem.FieldName = dt.Rows[i]["Fieldname"].ToString();
                    bool bvisible = false;
                    bool binputdependent = false;
                    // A missing or non-boolean IsCheckinDependentTable value counts as false, so
                    // the field takes the parent-inheritance path below.
                    binputdependent = bool.TryParse(dt.Rows[i]["IsCheckinDependentTable"].ToString(), out binputdependent) ? binputdependent : false;
                    if (binputdependent)
                    {
                        // When several rows match, the last one decides; with no match the field
                        // stays hidden.
                        for (int j = 0; j < dtin.Rows.Count; j++)
                        {
                            // A rule matches when its subcolid equals this field id and its
                            // maincolvalue equals the clicked value, ignoring case; for example a
                            // rule with subcolid 12 and maincolvalue "yes" matches field 12
                            // clicked with "YES".
                            if (dtin.Rows[j]["subcolid"].ToString() == dt.Rows[i]["Fieldid"].ToString() && dtin.Rows[j]["maincolvalue"].ToString().ToUpper() == searchValue.ToUpper())
                            {
                                bool btestvis = false;
                                btestvis = bool.TryParse(dtin.Rows[j]["FieldVisible"].ToString(), out btestvis) ? btestvis : false;
                                bvisible = btestvis;
                            }

                        }

                        // Rows in table 2 are matched on field id only, ignoring the clicked
                        // value, and run after table 1, so any match here replaces what table 1
                        // decided.
                        for (int j = 0; j < dtdd.Rows.Count; j++)
                        {
                            if (dtdd.Rows[j]["fieldid"].ToString() == dt.Rows[i]["Fieldid"].ToString())
                            {
                                bool btestvis = false;
                                btestvis = bool.TryParse(dtdd.Rows[j]["visibility"].ToString(), out btestvis) ? btestvis : false;
                                bvisible = btestvis;
                            }

                        }
                    }
                    else
                    {
                        // mainfieldid must parse as an int; a blank or non-numeric value throws,
                        // and the whole request fails.
                        int mainidfield = int.Parse(dt.Rows[i]["mainfieldid"].ToString());
                        int cnt = 0;

                        // Only items built earlier in this loop are searched, and the last match
                        // wins; for example, if field 12 has mainfieldid 10 and field 10 was added
                        // earlier with Visibility false, field 12 is hidden too.
                        foreach (ClickEventItems clkit in clickeventrsp.clickeventitems)
                        {
                            if (mainidfield == clkit.FieldID)
                            {
                                bvisible = clkit.Visibility;
                                cnt = 1;
                            }

                        }
                        // A field whose parent has not been built yet, or does not exist, is
                        // shown.
                        if (cnt == 0)
                            bvisible = true;

                    }
                    clickeventitem.Visibility = bvisible;
                    clickeventitem.clickeventitemvalues = new List<ClickEventItemValues>();
                    // Values_static_db_api_computed picks the value source: "1" reads static
                    // values, "2" reads a table filtered by SearchType and the clicked value, "3"
                    // reads a table with an optional search column and conditional filters, and
                    // any other value yields one empty entry.
                    if (dt.Rows[i]["Values_static_db_api_computed"].ToString() == "1")
                    {

                        string ss = "";
                        string ConnectionStrings = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                        // Only the field id is passed, as a parameter, so the static list is the
                        // same whatever value was clicked.
                        ss = "select distinct(value) from DynamicModuleStaticValues where fieldid=@fieldid";
                        DataTable ssatt = new DataTable();
                        ssatt.Reset();
                        UserAuthentication userauth = new UserAuthentication();
                        ssatt = GetQueryTable(ss, ConnectionStrings, new Dictionary<string, string> { { "@fieldid", dt.Rows[i]["Fieldid"].ToString() } });
                        // An empty result still adds one empty entry, so every item leaves this
                        // block with at least one value.
                        if (ssatt.Rows.Count > 0)
                        {
                            for (int j = 0; j < ssatt.Rows.Count; j++)
                            {
                                ClickEventItemValues clkvalue = new ClickEventItemValues();
                                clkvalue.UIValue = ssatt.Rows[j]["value"].ToString();
                                clickeventitem.clickeventitemvalues.Add(clkvalue);
                            }
                        }
                        else
                        {
                            ClickEventItemValues clkvalue = new ClickEventItemValues();
                            clkvalue.UIValue = "";
                            clickeventitem.clickeventitemvalues.Add(clkvalue);
                        }
                    }
                    else if (dt.Rows[i]["Values_static_db_api_computed"].ToString() == "2")
                    {
                        string ss = "";
                        string dbname = "";
                        string tblname = "";
                        string valuecolumnname = "";
                        string searchvaluedropdown = "";
                        string mainsearchvaluetype = "";
                        string maincolumnname = "";
                        dbname = dt.Rows[i]["value_dbname"].ToString();
                        tblname = dt.Rows[i]["value_tablename"].ToString();
                        valuecolumnname = dt.Rows[i]["ValueColumnname"].ToString();
                        searchvaluedropdown = dt.Rows[i]["SearchValueDropDown"].ToString();
                        mainsearchvaluetype = dt.Rows[i]["mainsearchvalue"].ToString();
                        maincolumnname = dt.Rows[i]["maincolvalue"].ToString();
                        // Database, table and column names come from the metadata row and are
                        // joined into the text, while the search type and the clicked value are
                        // bound as parameters.
                        ss = "select distinct(" + valuecolumnname + ") from " + dbname + ".dbo." + tblname + " where SearchType=@searchtype and " + maincolumnname + "=@value";
                        DataTable ssatt = new DataTable();
                        ssatt.Reset();
                        UserAuthentication userauth = new UserAuthentication();
                        ssatt = GetQueryTable(ss, ConnectionsString, new Dictionary<string, string> { { "@searchtype", mainsearchvaluetype }, { "@value", searchValue } });
                        // A DROPDOWN field always gets a leading "Select" entry, even when the
                        // query finds nothing; in that case its list ends up as "Select" followed
                        // by "".
                        if (dt.Rows[i]["inputtype"].ToString().ToUpper() == "DROPDOWN")
                        {
                            ClickEventItemValues clkvalue = new ClickEventItemValues();
                            clkvalue.UIValue = "Select";
                            clickeventitem.clickeventitemvalues.Add(clkvalue);
                        }
                        if (ssatt.Rows.Count > 0)
                        {
                            string finalvalue = "";
                            // A dropdown gets one entry per row. Any other input type gets all the
                            // rows joined into a single entry.
                            for (int j = 0; j < ssatt.Rows.Count; j++)
                            {
                                if (dt.Rows[i]["inputtype"].ToString().ToUpper() == "DROPDOWN")
                                {
                                    ClickEventItemValues clkvalue = new ClickEventItemValues();
                                    clkvalue.UIValue = ssatt.Rows[j][valuecolumnname].ToString();
                                    clickeventitem.clickeventitemvalues.Add(clkvalue);
                                }
                                else
                                {
                                    // Values of one character or fewer are dropped from the joined
                                    // text, and each kept value is followed by a comma; rows "AB",
                                    // "C", "DE" give "AB,DE,".
                                    if (ssatt.Rows[j][valuecolumnname].ToString().Length > 1)
                                        finalvalue = finalvalue + ssatt.Rows[j][valuecolumnname].ToString() + ",";
                                }
                            }
                            if (dt.Rows[i]["inputtype"].ToString().ToUpper() != "DROPDOWN")
                            {
                                ClickEventItemValues clkvalue = new ClickEventItemValues();
                                clkvalue.UIValue = finalvalue;
                                clickeventitem.clickeventitemvalues.Add(clkvalue);
                            }
                        }
                        else
                        {
                            ClickEventItemValues clkvalue = new ClickEventItemValues();
                            clkvalue.UIValue = "";
                            clickeventitem.clickeventitemvalues.Add(clkvalue);
                        }
                    }
                    else if (dt.Rows[i]["Values_static_db_api_computed"].ToString() == "3")
                    {
                        string ss = "";
                        string dbname = "";
                        string tblname = "";
                        string valuecolumnname = "";
                        string searchvaluedropdown = "";
                        string mainsearchvaluetype = "";
                        string maincolumnname = "";
                        string searchcolumn = "";
                        dbname = dt.Rows[i]["value_dbname"].ToString();
                        tblname = dt.Rows[i]["value_tablename"].ToString();
                        valuecolumnname = dt.Rows[i]["ValueColumnname"].ToString();
                        searchvaluedropdown = dt.Rows[i]["SearchValueDropDown"].ToString();
                        mainsearchvaluetype = dt.Rows[i]["mainsearchvalue"].ToString();
                        maincolumnname = dt.Rows[i]["maincolvalue"].ToString();
                        searchcolumn = dt.Rows[i]["SearchColumn"].ToString();
                        
                        // Parameters are collected as the query grows, and the count of entries
                        // already present is later used to name each condition parameter.
                        Dictionary<string, string> queryParams = new Dictionary<string, string>();
                        // The clicked value filters on SearchColumn only when both the column name
                        // and the value are non-empty; otherwise the query returns every non-null
                        // value of the column.
                        if (searchcolumn.Length > 0)
                        {
                            if (searchValue.Length > 0)
                            {
                                ss = "select distinct(" + valuecolumnname + ") from " + dbname + ".dbo." + tblname + " where " + searchcolumn + "=@value and " + valuecolumnname + " is not null";
                                queryParams["@value"] = searchValue;
                            }
                            else
                                ss = "select distinct(" + valuecolumnname + ") from " + dbname + ".dbo." + tblname + " where  " + valuecolumnname + " is not null";
                        }
                        else
                            ss = "select distinct(" + valuecolumnname + ") from " + dbname + ".dbo." + tblname + " where  " + valuecolumnname + " is not null";
                        // fieldReq is optional. When it is given, each required field named in
                        // ConditionalFields adds an extra equality filter on the matching column.
                        if (fieldReq != null)
                        {
                            string columnname = "";
                            string columnvalue = "";
                            columnname = dt.Rows[i]["ConditionalFieldsColumns"].ToString();
                            columnvalue = dt.Rows[i]["ConditionalFields"].ToString();
                            foreach (RequiredField ssreq in fieldReq.requiredFields)
                            {
                                if (columnname.Length > 0)
                                {
                                    // ConditionalFieldsColumns and ConditionalFields are parallel
                                    // comma lists in which the j-th column pairs with the j-th
                                    // field id. The value list must have at least as many entries
                                    // as the column list, or the indexing below throws.
                                    if (columnname.Contains(","))
                                    {
                                        string[] ssa = columnname.Split(',');
                                        string[] ssv = columnvalue.Split(',');
                                        // A null field value is bound as "", so the filter then
                                        // matches empty strings rather than being left out.
                                        string fvalue = ssreq.FieldValue ?? "";
                                        string fid = ssreq.FieldID;
                                        for (int j = 0; j < ssa.Length; j++)
                                        {
                                            if (ssv[j].ToString() == fid.ToString())
                                            {
                                                // The name comes from the current dictionary size,
                                                // so each name is unique. With @value present, the
                                                // first condition is @cond1 and the next @cond2;
                                                // without it they start at @cond0.
                                                string pname = "@cond" + queryParams.Count.ToString();
                                                ss = ss + " and " + ssa[j].ToString() + "=" + pname;
                                                queryParams[pname] = fvalue;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (columnvalue == ssreq.FieldID)
                                        {
                                            string pname = "@cond" + queryParams.Count.ToString();
                                            ss = ss + " and " + columnname + "=" + pname;
                                            queryParams[pname] = ssreq.FieldValue ?? "";
                                        }
                                    }
                                }
                            }


                        }
                        DataTable ssatt = new DataTable();
                        ssatt.Reset();
                        UserAuthentication userauth = new UserAuthentication();
                        // A query that fails, for example because of a bad column name in the
                        // metadata, comes back as an empty table, so the field quietly gets ""
                        // instead of an error.
                        ssatt = GetQueryTable(ss, ConnectionsString, queryParams);
                        if (dt.Rows[i]["inputtype"].ToString().ToUpper() == "DROPDOWN")
                        {
                            ClickEventItemValues clkvalue = new ClickEventItemValues();
                            clkvalue.UIValue = "Select";
                            clickeventitem.clickeventitemvalues.Add(clkvalue);
                        }
                        if (ssatt.Rows.Count > 0)
                        {
                            string finalvalue = "";
                            for (int j = 0; j < ssatt.Rows.Count; j++)
                            {
                                if (dt.Rows[i]["inputtype"].ToString().ToUpper() == "DROPDOWN")
                                {
                                    ClickEventItemValues clkvalue = new ClickEventItemValues();
                                    clkvalue.UIValue = ssatt.Rows[j][valuecolumnname].ToString();
                                    clickeventitem.clickeventitemvalues.Add(clkvalue);
                                }
                                else
                                {
                                    if (ssatt.Rows[j][valuecolumnname].ToString().Length > 1)
                                        finalvalue = finalvalue + ssatt.Rows[j][valuecolumnname].ToString() + ",";
                                }
                            }
                            // Mirrors mode "2": the non-dropdown case collapses all kept rows into
                            // one comma-terminated entry.
                            if (dt.Rows[i]["inputtype"].ToString().ToUpper() != "DROPDOWN")
                            {
                                ClickEventItemValues clkvalue = new ClickEventItemValues();
                                clkvalue.UIValue = finalvalue;
                                clickeventitem.clickeventitemvalues.Add(clkvalue);
                            }
                        }
                        else
                        {
                            ClickEventItemValues clkvalue = new ClickEventItemValues();
                            clkvalue.UIValue = "";
                            clickeventitem.clickeventitemvalues.Add(clkvalue);
                        }
                    }
                    else
                    {
                        // An unknown or blank mode still gives the field exactly one empty value.
                        ClickEventItemValues clkvalue = new ClickEventItemValues();
                        clkvalue.UIValue = "";
                        clickeventitem.clickeventitemvalues.Add(clkvalue);
                    }
                    clickeventrsp.clickeventitems.Add(clickeventitem);

                }
                clickeventrsp.sectionsLists = new List<DependentSectionsList>();
                // Sections come from table 3 and fall back to table 4 only when table 3 has no
                // rows, so table 4 must exist in that case.
                if(dtfp.Rows.Count==0)
                    dtfp = dtt.Tables[4];
                for (int k = 0; k < dtfp.Rows.Count; k++)
                {

                    DependentSectionsList dependentSection = new DependentSectionsList();
                    // SectionID must parse as an int, and SectionVisibility text that is not a
                    // boolean counts as hidden.
                    dependentSection.SectionID = int.Parse(dtfp.Rows[k]["SectionID"].ToString());
                    dependentSection.SectionName = dtfp.Rows[k]["SectionName"].ToString();
                    bool bsv = false;
                    bsv = bool.TryParse(dtfp.Rows[k]["SectionVisibility"].ToString(), out bsv) ? bsv : false;
                    dependentSection.SectionVisibility = bsv;
                    clickeventrsp.sectionsLists.Add(dependentSection);
                }
                clickeventrsp.ErrorMsg = "";
                clickeventrsp.ErrorCode = 0;
                string lg = JsonConvert.SerializeObject(clickeventrsp).ToString();
                // The response log reuses r, so it shares its number with the request log written
                // at the start.
                File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\Req_Resp\\Response_" + r + ".txt", lg);
                return Request.CreateResponse(HttpStatusCode.Created, clickeventrsp);
            }
            else
            {
                // The mismatch branch writes only a response log, with no request file, and
                // returns an empty error response.
                clickeventrsp.ErrorMsg = "Invalid Userid";
                clickeventrsp.ErrorCode = 1;
                string lg = JsonConvert.SerializeObject(clickeventrsp).ToString();
                File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\Req_Resp\\Response_" + r + ".txt", lg);
                return Request.CreateResponse(HttpStatusCode.Created, clickeventrsp);

            }


        }
        /// <summary>
        /// Returns the IDCounter of the first row from GetCountersForID as text, or "0" when no row
        /// comes back or any exception is thrown.
        /// </summary>
        public string GenerateID(string IDTypeSearch, int ModuleID)
        {
            string id = "0";
            try
            {
                UserAuthentication userauthentication = new UserAuthentication();
                DataTable dtidname = new DataTable();
                dtidname = userauthentication.GetCountersForID(IDTypeSearch, ModuleID);
                if (dtidname.Rows.Count > 0)
                {
                    id = dtidname.Rows[0]["IDCounter"].ToString();
                }
            }
            catch (Exception ex)
            {
                // The message is kept only in a local, so every failure shows up to the caller as
                // the default "0".
                string errr = ex.Message;
            }
            return id;

        }

        /// <summary>
        /// The reply is HTTP 201 whether the operation worked or not; success or failure is carried
        /// in ErrorCode and ErrorMsg.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ButtonEventData")]
        public HttpResponseMessage ButtonEventData(string Userid, int ButtonID, string ButtonOperation, ButtonEventReqcls buttoneventreq)
        {
            ButtonEventRespcls butoneventresp = new ButtonEventRespcls();
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                                        .Where(c => c.Type == ClaimsIdentity.DefaultRoleClaimType)
                                        .Select(c => c.Value);
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // The whole request is serialized for the log file written after the operation
                // finishes; each call overwrites the same test.txt under CodesPath.
                string WriteTextFile = JsonConvert.SerializeObject(buttoneventreq).ToString();
                string JsonString = buttoneventreq.ButtonJsonstring;

                // ButtonJsonstring holds a second JSON document whose uiresponse list carries the
                // field id and value pairs that PerformOperation reads.
                ButtonEventResponse ss = JsonConvert.DeserializeObject<ButtonEventResponse>(JsonString);
                // PerformOperation catches its own exceptions, so database or upload failures come
                // back here as ErrorCode 1 and the log file is still written.
                butoneventresp = PerformOperation(ss, ButtonOperation, ButtonID, buttoneventreq.Filename);
                File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["CodesPath"] + "test.txt", WriteTextFile);
                return Request.CreateResponse(HttpStatusCode.Created, butoneventresp);
            }
            else
            {
                butoneventresp.ErrorMsg = "Invalid Userid";
                butoneventresp.ErrorCode = 1;
                return Request.CreateResponse(HttpStatusCode.Created, butoneventresp);

            }




        }
        #endregion

        #region [Protected Method]
        /// <summary>
        /// Builds a parameterized INSERT from GetFieldsData(ButtonID). Table 0 gives one row per
        /// target column, with colname, fieldid, inputtype, dbname, tabname and UploadPathforfile,
        /// and table 1 marks the main field through AutoIDDisplay. For UPLOAD it then sets the file
        /// link and returns the attachment list. Any exception ends with ErrorCode 1 and the
        /// exception message.
        /// </summary>
        protected ButtonEventRespcls PerformOperation(ButtonEventResponse eventResponse, string ButtonOperation, int ButtonID, string filename)
        {
            ButtonEventRespcls respcls = new ButtonEventRespcls();
            try
            {
                UserAuthentication userauthentication = new UserAuthentication();
                DataSet dsfielddata = new DataSet();
                dsfielddata = userauthentication.GetFieldsData(ButtonID);
                DataTable dt = new DataTable();
                DataTable dta = new DataTable();
                dt = dsfielddata.Tables[0];
                dta = dsfielddata.Tables[1];
                string ConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                string UploadFileLink = ConfigurationManager.AppSettings["DownloadLink"].ToString();
                var newdt = new DataView(dt);
                // Only the first distinct row is used, so every column must belong to the same
                // database and table; an empty table 0 makes Rows[0] throw, which becomes
                // ErrorCode 1.
                var distinctdbforfields = newdt.ToTable(true, "dbname", "tabname", "UploadPathforfile");


                string dbname = "";
                string tblname = "";
                string insertqry = "";
                string uploadpath = "";
                dbname = distinctdbforfields.Rows[0]["dbname"].ToString();
                tblname = distinctdbforfields.Rows[0]["tabname"].ToString();
                uploadpath = distinctdbforfields.Rows[0]["UploadPathforfile"].ToString();
                insertqry = "INSERT INTO [" + dbname + "].dbo.[" + tblname + "](";

                string dbcolumns = "";
                string parmsvalue = "";
                string params1 = "";
                string MainFieldDbColumn = "";
                string MainFieldFieldID = "";
                string downloadlink = "";
                // The loop stops one short so the last column can be appended without a trailing
                // comma; colnames A, B, C give "A,B,C" and "@param0,@param1,@param2".
                for (int i = 0; i < dt.Rows.Count - 1; i++)
                {
                    dbcolumns = dbcolumns + dt.Rows[i]["colname"].ToString() + ",";
                    params1 = "@param" + i.ToString();
                    parmsvalue = parmsvalue + params1 + ",";
                }


                for (int i = 0; i < dta.Rows.Count; i++)
                {
                    // bool.Parse throws on blank or non-boolean text. The first row marked true
                    // sets the column and field id that the UPLOAD update and select rely on.
                    if (bool.Parse(dta.Rows[i]["AutoIDDisplay"].ToString()))
                    {
                        MainFieldDbColumn = dta.Rows[i]["dbcolumnname"].ToString();
                        MainFieldFieldID = dta.Rows[i]["FieldID"].ToString();
                        break;
                    }
                }

                dbcolumns = dbcolumns + dt.Rows[dt.Rows.Count - 1]["colname"].ToString();
                params1 = "@param" + (dt.Rows.Count - 1).ToString();
                parmsvalue = parmsvalue + params1;

                string externallnk = "";
                // UPLOAD adds a FILENAME column bound to @FILENAME after the metadata columns.
                if (ButtonOperation.ToUpper() == "UPLOAD")
                    insertqry = insertqry + dbcolumns + ",FILENAME) values(" + parmsvalue + ",@FILENAME)";
                else
                    insertqry = insertqry + dbcolumns + ") values(" + parmsvalue + ")";

                using (SqlConnection conn = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(insertqry))
                    {
                        cmd.Connection = conn;
                        // Parameter i is bound from row i of the same table, so values line up
                        // with the column list built above.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string valuefromresp = "";
                            params1 = "@param" + i.ToString();
                            // The first uiresponse entry with the same field id supplies the
                            // value; a column with no entry is inserted as "".
                            foreach (Uiresponse r in eventResponse.uiresponse)
                            {
                                string fieldid = r.FieldID;
                                string fieldvaluee = r.FieldValue;
                                if (dt.Rows[i]["fieldid"].ToString() == fieldid)
                                {
                                    valuefromresp = fieldvaluee;
                                    break;
                                }

                            }
                            // File columns search again, skipping entries whose value contains
                            // "FAKEPATH" in any case. If no other entry matches, the value from
                            // the first pass is kept.
                            if (dt.Rows[i]["inputtype"].ToString().ToUpper() == "FILEUPLOAD")
                            {
                                foreach (Uiresponse r in eventResponse.uiresponse)
                                {
                                    string fieldid = r.FieldID;
                                    string fieldvaluee = r.FieldValue;
                                    if (dt.Rows[i]["fieldid"].ToString() == fieldid)
                                    {
                                        if (fieldvaluee.ToUpper().Contains("FAKEPATH"))
                                        {

                                        }
                                        else
                                        {
                                            valuefromresp = fieldvaluee;
                                            // Only this exact prefix is removed; any other prefix
                                            // stays in the text passed to the upload.
                                            valuefromresp = valuefromresp.Replace("data:application/json;base64,", "");
                                            if (uploadpath.Length == 0)
                                                downloadlink = UploadFileLink + "/" + filename;
                                            else
                                                downloadlink = UploadFileLink + "/" + uploadpath + "/" + filename;
                                            break;
                                        }
                                    }
                                }


                                // The upload runs before the insert, and its exception propagates
                                // to the outer catch, so a failed upload leaves no row. The column
                                // stores uploadpath + "/" + filename, which is "/a.pdf" when the
                                // path is empty.
                                uploadfileondropbox(valuefromresp, filename, uploadpath + "/" + filename);
                                cmd.Parameters.AddWithValue(params1, uploadpath + "/" + filename);
                            }
                            else
                            {
                                cmd.Parameters.AddWithValue(params1, valuefromresp);
                            }
                        }
                        if (ButtonOperation.ToUpper() == "UPLOAD")
                            cmd.Parameters.AddWithValue("@FILENAME", filename);
                        // The connection is opened only after every parameter is bound and every
                        // upload has finished; the using blocks dispose it even if the insert
                        // throws.
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        respcls.ErrorCode = 0;
                        respcls.ErrorMsg = "";
                    }
                }
                // After the insert, an UPLOAD sets Filelink on the rows for this main field value
                // and file name, then returns every row for that main value as attachments.
                if (ButtonOperation.ToUpper() == "UPLOAD")
                {
                    string mainfieldvalue = "";

                    foreach (Uiresponse r in eventResponse.uiresponse)
                    {
                        string fieldid = r.FieldID;
                        string fieldvaluee = r.FieldValue;
                        // MainFieldFieldID is empty when no field in table 1 has AutoIDDisplay
                        // true; then no value matches and the update below is built with an empty
                        // column name.
                        if (MainFieldFieldID == fieldid)
                        {
                            mainfieldvalue = fieldvaluee;
                            break;
                        }

                    }
                    // Filelink gets the link from the last file column processed, or "" when the
                    // button has no FILEUPLOAD column. The inserted row stays in place even if
                    // this update fails.
                    externallnk = "Update [" + dbname + "].dbo.[" + tblname + "] set Filelink=@Filelink where " + MainFieldDbColumn + " = @MainFieldCol and Filename=@filename";
                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        using (SqlCommand cmd = new SqlCommand(externallnk))
                        {
                            cmd.Connection = conn;
                            cmd.Parameters.AddWithValue("@Filelink", downloadlink);
                            cmd.Parameters.AddWithValue("@MainFieldCol", mainfieldvalue);
                            cmd.Parameters.AddWithValue("@filename", filename);
                            conn.Open();
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }
                    }
                    // This select swallows its own errors, so a failure here just leaves the
                    // attachment list unset instead of failing the call.
                    externallnk = "select * from [" + dbname + "].dbo.[" + tblname + "] where " + MainFieldDbColumn + "=@MainFieldCol";
                    DataTable dtext = new DataTable();

                    using (SqlConnection conn = new SqlConnection(ConnectionString))
                    {
                        try
                        {
                            using (SqlCommand cmd = new SqlCommand(externallnk, conn))
                            {
                                cmd.Parameters.AddWithValue("@MainFieldCol", mainfieldvalue);
                                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                                sda.Fill(dtext);
                            }
                            conn.Close();
                        }
                        catch (Exception)
                        {
                            conn.Close();
                        }
                    }
                    if (dtext.Rows.Count > 0)
                    {
                        respcls.attachmentFiles = new List<AttachmentFiles>();
                        for (int i = 0; i < dtext.Rows.Count; i++)
                        {
                            AttachmentFiles att = new AttachmentFiles();
                            // The result set must contain filename and FILELINK columns, or the
                            // indexer throws into the outer catch.
                            att.Filename = dtext.Rows[i]["filename"].ToString();
                            att.DownloadLink = dtext.Rows[i]["FILELINK"].ToString();
                            respcls.attachmentFiles.Add(att);
                        }
                    }


                }


                // Message is "Success" only when no step threw; ErrorCode 0 was already set right
                // after the insert.
                respcls.Message = "Success";
            }
            catch (Exception ex)
            {
                // Work done before the failure, such as the insert or an upload, is not undone.
                respcls.ErrorMsg = ex.Message;
                respcls.ErrorCode = 1;
            }

            return respcls;

        }

        /// <summary>
        /// Binds each dictionary entry as a string parameter and fills a table. Any exception is
        /// caught and the table is returned as it stands, which is usually empty, so callers cannot
        /// tell a failed query from an empty result.
        /// </summary>
        private static DataTable GetQueryTable(string query, string connectionString, Dictionary<string, string> queryParams)
        {
            DataTable table = new DataTable();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        foreach (KeyValuePair<string, string> p in queryParams)
                            cmd.Parameters.AddWithValue(p.Key, p.Value);
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        sda.Fill(table);
                    }
                    conn.Close();
                }
                catch (Exception)
                {
                    conn.Close();
                }
            }
            return table;
        }

        /// <summary>
        /// Posts the base64 content, file name and target path as JSON to MailReadFilesURL plus the
        /// upload route. A non-success response throws with the client error message, or with the
        /// status code when there is none.
        /// </summary>
        public void uploadfileondropbox(string Base64string, string FileName, string FilePath)
        {
            try
            {
                UploadFileReq uploadfilereq = new UploadFileReq();
                uploadfilereq.Base64string = Base64string;
                uploadfilereq.FileName = FileName;
                uploadfilereq.FilePath = FilePath;
                string jsonstring = JsonConvert.SerializeObject(uploadfilereq).ToString();
                // ServicePointManager is process-wide, so this setting applies to every later
                // outgoing connection in the application, not only to this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["MailReadFilesURL"] + "api/proposal/UploadFilesOnDropbox");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("application/json", jsonstring, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                if (!response.IsSuccessful)
                    throw new Exception("File upload failed: " + (response.ErrorMessage ?? response.StatusCode.ToString()));
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack, so PerformOperation receives the
                // real failure.
                throw;
            }
        }
        /// <summary>
        /// Fetches details for IPAddress from IpApiURL plus "json/", deserializes them into
        /// IpinfoReq and saves them with SaveIPinfo for the given user.
        /// </summary>
        public void SaveIPInformation(string IPAddress, string Userid)
        {
            try
            {
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["IpApiURL"] + "json/" + IPAddress);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                IRestResponse response = client.Execute(request);
                string strresp = response.Content.ToString();
                IpinfoReq ipinforeq = JsonConvert.DeserializeObject<IpinfoReq>(strresp);
                UserAuthentication ag = new UserAuthentication();
                ag.SaveIPinfo(ipinforeq, Userid);
            }
            catch (Exception ww)
            {
                // Any failure is discarded here, including a network error, null content or bad
                // JSON, so nothing is saved and the caller gets no error.
                string wwee = ww.Message;

            }
        }
        #endregion
    }
}
