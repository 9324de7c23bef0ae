/*
 * Builds the complete screen description for one call record in a module. It checks that the
 * posted user id matches the signed-in identity, then settles which record to show. It loads a
 * layout dataset plus the record's values from several databases and assembles a
 * UserProfileNewResponse of groups, nested tabs, fields, buttons, lists and files. GetAutoCallsv3
 * returns the layout dataset, and the code reads its tables by position, so each numbered table
 * has a fixed role such as field definitions, groups, nested tabs, buttons, add-more sources or
 * visibility rows. Record values come from the record row (dtaddmoredata), per-table lookups kept
 * in dss, and repeated add-more rows kept in dsaddmore. The steps must run in order, because
 * RecordID is rewritten while the record is resolved and later branches treat "0" as a new record.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AdminPanelAPI.Models;
using RestSharp;
using System.Net.Http;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using System.Net.Mime;
using System.IO;
using ClosedXML.Excel;
using System.Web.ModelBinding;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Only callers holding one of the listed roles reach the body. The posted CommonCls
        /// supplies Userid, ModuleID, RecordID, ValueType, InputType and Enquiryno. Every path
        /// returns HTTP 201 with the response object. When the user id does not match the signed-in
        /// name, that object carries only ErrorMsg; otherwise it carries the full layout and
        /// values.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/AutoCallv3")]
        public HttpResponseMessage AutoCallv3(CommonCls myclass)
        {
            // The signed-in identity's Name is the value the posted Userid must match below.
            // Userid must be non-null, because ToUpper is called on it before any other check.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleClaims = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            // ds holds the positional layout tables from GetAutoCallsv3. dss collects one result
            // table per source table listed in ds.Tables[19], named by table name, and the
            // field-value fallback at the dss loop further down searches it by that name.
            DataSet ds = new DataSet();
            DataSet dss = new DataSet();
            UserProfileNewResponse profileresponse = new UserProfileNewResponse();
            string JSONresult;
            // The comparison ignores case, so "User1" and "USER1" match. On a mismatch nothing
            // else is queried and the else branch at the end only sets ErrorMsg.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // This one literal record id is treated as no record. Blanking it here sends it
                // through the same path as an empty id, which becomes "0" a few steps later.
                if (myclass.RecordID == "CALL202309250121")
                    myclass.RecordID = "";
                UserAuthentication objua = new UserAuthentication();
                // ValueType is normalised from null to empty so the ToUpper calls that follow
                // cannot throw.
                if (myclass.ValueType == null)
                    myclass.ValueType = "";
                // EncKey is the passphrase placed into the DecryptByPassPhrase expressions built
                // for encrypted columns in the per-table loop over ds.Tables[19].
                string EncKey = ConfigurationManager.AppSettings["EncKey"];
                // NEXT and PREVIOUS move from the current record to a neighbour in the module. The
                // neighbour replaces RecordID only when GetNext_Previous returns a row with a
                // non-empty RecordID, so at either end of the list the current record stays on
                // screen.
                if(myclass.ValueType.ToUpper()=="NEXT" || myclass.ValueType.ToUpper()=="PREVIOUS")
                {
                    DataTable dtt = objua.GetNext_Previous(myclass.ModuleID, myclass.RecordID,myclass.ValueType);
                    if (dtt.Rows.Count > 0)
                    {
                        if (dtt.Rows[0]["RecordID"].ToString().Length > 0)
                            myclass.RecordID = dtt.Rows[0]["RecordID"].ToString();
                    }
                }
                // In module 292 an 8-character id is treated as an alternate number and looked up
                // against two columns of the header table. When a header row matches, its
                // FLT_HeaderID becomes the RecordID used from here on; otherwise the 8-character
                // value is kept as is.
                if (myclass.RecordID.Length == 8 && myclass.ModuleID==292)
                {
                    // Single quotes in the id are doubled before it is placed inside the SQL
                    // string literals, so an id such as O'B becomes O''B in the text sent to the
                    // server.
                    string Query = "select top(1)FLT_HeaderID FROM PTS_B2B.DBO.T_FLT_Header WHERE LtdBlivNo='" + myclass.RecordID.Replace("'", "''") + "' OR bill_no='" + myclass.RecordID.Replace("'", "''") + "'";
                    DataTable dtflt = new DataTable();
                        dtflt = objua.GetBlivseries(Query);
                        if (dtflt.Rows.Count > 0)
                            myclass.RecordID = dtflt.Rows[0]["FLT_HeaderID"].ToString();

                   
                }
                // From here on, "0" marks a new, unsaved record. The add-more WHERE clause,
                // MainColVal and the new-id branches for main columns all test for it.
                if (myclass.RecordID == "")
                    myclass.RecordID = "0";
                // Everything below reads tables of ds by position, from Tables[0] up to
                // Tables[21]. The procedure's result-set order is therefore a contract, and a
                // missing table raises an index error at the first access. Only Tables[18] is
                // guarded by a count check.
                ds = objua.GetAutoCallsv3(myclass.Userid, myclass.ModuleID, myclass.RecordID);
                // Naming tables 0 and 1 makes them identifiable in the response: table 0 is the
                // record row and table 1 holds uploaded-file rows.
                ds.Tables[0].TableName = "UserDetails";
                ds.Tables[1].TableName = "UserFiles";
                // When the procedure returns no uploaded-file rows, the file rows are read
                // directly from the source table of the module's Upload field and merged into
                // table 1. That lets the file list at the end of the method be filled either way.
                if (ds.Tables[1].Rows.Count == 0)
                {
                    // Clone copies only the schema, and ImportRow then copies the matching rows
                    // into it. This Clone, Select and ImportRow pattern recurs throughout the
                    // method to get a filtered table with the same columns as the source.
                    DataTable dtct = ds.Tables[2].Clone();
                    foreach (DataRow dtrw in ds.Tables[2].Select("FieldType='Upload'"))
                        dtct.ImportRow(dtrw);
                    DataTable dtres = new DataTable();
                    dtres.Reset();
                    if (dtct.Rows.Count > 0)
                    {
                        // Only the first Upload field decides the server, database and table to
                        // read from. Any further Upload rows are ignored.
                        string dbname = dtct.Rows[0]["dbname"].ToString();
                        string servername = dtct.Rows[0]["servername"].ToString();
                        string tabname = dtct.Rows[0]["tabname"].ToString();
                        string Query = "select ";
                        string ColID = "";
                        // ds.Tables[20] maps file-list columns to source columns. The row flagged
                        // IsMain gives the key column for the WHERE clause. Each other row becomes
                        // either "[Mapped] as FileCol" or "'' as FileCol" when unmapped, so the
                        // result columns carry the names that table 1 expects. Example: rows
                        // (Filename→DocName), (Type→empty), (IsMain→DocID) give "select [DocName]
                        // as Filename,'' as Type from [db].dbo.[tab] where DocID=@value".
                        for (int i = 0; i < ds.Tables[20].Rows.Count; i++)
                        {
                            string Colname = ds.Tables[20].Rows[i]["FileColname"].ToString();
                            string MappedColname = ds.Tables[20].Rows[i]["MappedColname"].ToString();
                            bool IsMain = false;
                            // TryParse leaves IsMain false for anything other than a true/false
                            // text, so a mapping row stored as "1" is treated as a normal column,
                            // not as the key.
                            bool.TryParse(ds.Tables[20].Rows[i]["IsMain"].ToString(), out IsMain);
                            if (IsMain)
                            {
                                ColID = MappedColname;
                            }
                            else
                            {
                                if (MappedColname.Length==0)
                                    Query = Query + "'' as "+Colname+",";
                                else
                                    Query = Query + "[" + MappedColname + "] as "+Colname+",";
                            }
                        }
                        // This strips the trailing comma left by the column loop.
                        Query=Query.Substring(0, Query.Length - 1);
                        Query = Query + " from [" + dbname + "].dbo.[" + tabname + "] where "+ColID+"=@value";
                        // The query runs only when a key column was found. Otherwise dtres stays
                        // an empty table and the Merge below adds nothing. RecordID is passed
                        // alongside for the @value placeholder, on the server named in the field
                        // row.
                        if (ColID.Length >0)
                            dtres = objua.getdatafromquery(Query, myclass.RecordID,servername);
                        // Merge matches columns by name, so file rows read this way land in the
                        // same columns as rows the procedure would have returned.
                        ds.Tables[1].Merge(dtres);
                    }
                }
                DataSet dsfaq = new DataSet();
                // The FAQ dataset is requested with argument 0 and does not depend on the user,
                // module or record. Its first two tables are named so the client can tell types
                // from entries.
                dsfaq=objua.DisplayFaq(0);
                dsfaq.Tables[0].TableName = "FaqTypes";
                dsfaq.Tables[1].TableName = "FaqData";
                profileresponse.dsfaq=dsfaq;
                // ds.Tables[19] lists every source table holding values for this record, with its
                // server, database, table and key column. Each one gets a single SELECT covering
                // all its field columns, and the result is stored in dss under the table's name.
                // The field loops later look up a field's value in dss by matching the field's
                // Tabname against these names.
                for (int i=0;i< ds.Tables[19].Rows.Count;i++)
                {
                    DataTable dtres = new DataTable();
                    dtres.Reset();
                    string dbname = ds.Tables[19].Rows[i]["dbname"].ToString();
                    string servername = ds.Tables[19].Rows[i]["servername"].ToString();
                    string tabname = ds.Tables[19].Rows[i]["tabname"].ToString();
                    DataTable dtct = ds.Tables[2].Clone();
                    // A field row belongs to this source only when its server, database and table
                    // names all match, so two tables with the same name on different servers are
                    // kept apart here.
                    foreach (DataRow dtrw in ds.Tables[2].Select("servername='" + servername + "' and dbname='" + dbname + "' and tabname='" + tabname + "'"))
                        dtct.ImportRow(dtrw);
                        string Query = "select ";
                    for(int j = 0; j < dtct.Rows.Count;j++)
                    {
                        bool IsEncrypted = false;
                        bool.TryParse(dtct.Rows[j]["IsEncrypted"].ToString(), out IsEncrypted);
                        string Colname = dtct.Rows[j]["Colname"].ToString();
                        string Fieldtype = dtct.Rows[j]["FieldType"].ToString();
                        // BUTTON fields and rows without a column name have nothing stored, so
                        // they are left out of the select list.
                        if(Colname.Length>0 && Fieldtype.ToUpper()!="BUTTON")
                        {
                            // Encrypted columns are decrypted in SQL with EncKey, cast to
                            // nvarchar(max), and aliased back to the same column name. Lookups by
                            // Colname then work the same for encrypted and plain columns.
                            if(IsEncrypted)
                                Query = Query + "CONVERT(nVARCHAR(max), DecryptByPassPhrase('"+EncKey+"', cast(["+Colname+"] AS VARBINARY(MAX)))) as ["+Colname+"],";
                            else
                                Query = Query + Colname + ",";
                        }
                    }
                    // This strips the trailing comma from the select list built above.
                    Query=Query.Substring(0, Query.Length - 1);
                    // The WHERE column comes from the ds.Tables[19] row itself, and @value is
                    // bound to the current RecordID. For a new record that is "0", which normally
                    // matches no row and leaves an empty table with the right columns.
                    Query = Query + " from [" + dbname + "].dbo.[" + tabname + "] where [" + ds.Tables[19].Rows[i]["Colname"].ToString() + "]=@value";
                    dtres = objua.getdatafromquery(Query, myclass.RecordID,servername);
                    // When dss already holds a table with this name, the new result is dropped.
                    // The first ds.Tables[19] row for a given table name therefore decides the
                    // values shown.
                    if (dss.Tables.Contains(ds.Tables[19].Rows[i]["tabname"].ToString()))
                    {

                    }
                    else
                    {
                        DataTable dtr = new DataTable();
                        // Copy gives a table that no DataSet owns, which DataSet.Tables.Add
                        // requires. The name is set before adding so the lookups by TableName can
                        // find it.
                        dtr = dtres.Copy();
                        dtr.TableName = ds.Tables[19].Rows[i]["tabname"].ToString();
                        dss.Tables.Add(dtr);
                    }
                }
                DataTable dt = new DataTable();
                // ds.Tables[18] holds the visibility rows used to hide groups and nested tabs.
                // When the procedure returns 18 or fewer tables, dt stays empty and every group
                // and nested tab is shown.
                if (ds.Tables.Count > 18)
                    dt = ds.Tables[18];
                DataTable calldata = new DataTable();
                // calldata (ds.Tables[7]) maps database column names (dbcolname) to display names
                // (UIColname). It is applied to the four assigned-lead lists built further down.
                calldata=ds.Tables[7];
                DataTable dtaddmoredata = new DataTable();
                DataSet dsaddmore = new DataSet();
                dtaddmoredata.Reset();
                // Each row of AddMoreTabs (ds.Tables[12]) names a table whose repeated rows fill
                // add-more fields. Its results go into dsaddmore in the same order as these rows.
                DataTable AddMoreTabs = ds.Tables[12];
                UserAuthentication objGD = new UserAuthentication();
                string Query1 = "";
                string FilterColname = "";
                // This starting value from the first ds.Tables[5] row is always replaced inside
                // the loop below: by a matching row's column, or by empty when no row matches.
                if(ds.Tables[5].Rows.Count>0)
                    FilterColname = ds.Tables[5].Rows[0]["colname"].ToString();
                for (int i = 0; i < AddMoreTabs.Rows.Count; i++)
                {
                    // These are the field definitions that live in the current add-more table.
                    // Their columns become the select list, so only columns that appear on screen
                    // are read.
                    DataTable dtk = ds.Tables[2].Clone();
                    foreach (DataRow dtrw in ds.Tables[2].Select("Servername='" + AddMoreTabs.Rows[i]["Servername"].ToString() + "' and dbname='" + AddMoreTabs.Rows[i]["dbname"].ToString() + "' and tabname='" + AddMoreTabs.Rows[i]["tabname"].ToString() + "'"))
                        dtk.ImportRow(dtrw);
                    int chk = 0;
                    // The filter column is the ds.Tables[5] row whose tabname matches this
                    // add-more table, ignoring case. With no match, chk stays 0 and FilterColname
                    // is cleared, which leads to the (1=0) form below.
                    for (int k=0;k< ds.Tables[5].Rows.Count;k++)
                    {
                        if (ds.Tables[5].Rows[k]["tabname"].ToString().ToUpper()==AddMoreTabs.Rows[i]["tabname"].ToString().ToUpper())
                        {
                            FilterColname = ds.Tables[5].Rows[k]["colname"].ToString();
                            chk = 1;
                            break;
                        }
                    }
                    if (chk == 0)
                        FilterColname = "";
                    bool IsModuleIDExist = false;
                    Query1 = "SELECT ";
                    for (int j = 0; j < dtk.Rows.Count; j++)
                    {
                        // BUTTON and CARD fields hold no stored value and are skipped.
                        // Distinct(...) is written only when the very first definition row is
                        // kept; in T-SQL it then applies to the whole select list, removing
                        // duplicate rows.
                        if (dtk.Rows[j]["fieldtype"].ToString().ToUpper() != "BUTTON" && dtk.Rows[j]["fieldtype"].ToString().ToUpper() != "CARD")
                        {
                            if (j == 0)
                                Query1 = Query1 + " Distinct(" + dtk.Rows[j]["colname"].ToString() + "),";
                            else
                                Query1 = Query1 + dtk.Rows[j]["colname"].ToString() + ",";
                            // A ModuleID column in the add-more table triggers an extra module
                            // filter, so rows saved under other modules in a shared table are
                            // excluded.
                            if (dtk.Rows[j]["colname"].ToString().ToUpper() == "MODULEID")
                                IsModuleIDExist = true;
                        }
                    }
                    // The alias is written into every result row as the constant column
                    // AddmoreGroupname. The add-more value loops later find a field's table by
                    // reading this column from row 0, so a result with no rows can never be
                    // matched.
                    string aliasName = "";
                    if (AddMoreTabs.Rows[i]["ADDMOREGRPNAME"].ToString().Length == 0)
                        aliasName = AddMoreTabs.Rows[i]["tabname"].ToString();
                    else
                        aliasName = AddMoreTabs.Rows[i]["ADDMOREGRPNAME"].ToString();
                    Query1 = Query1 + "'" + aliasName + "' as AddmoreGroupname ";
                    // Three WHERE forms are possible. With no filter column, (1=0) returns the
                    // columns but no rows. For a new record ("0"), rows whose filter column is
                    // empty, null or '0' are returned. Otherwise only rows tied to the record are
                    // returned; for example RecordID A12 gives FilterColname='A12'.
                    if (FilterColname.Length==0)
                        Query1 = Query1 + " from [" + AddMoreTabs.Rows[i]["dbname"].ToString() + "].dbo.[" + AddMoreTabs.Rows[i]["tabname"].ToString() + "] where (1=0)";
                    else if (myclass.RecordID=="0")
                        Query1 = Query1 + " from ["+ AddMoreTabs.Rows[i]["dbname"].ToString() + "].dbo.[" + AddMoreTabs.Rows[i]["tabname"].ToString() + "] where (" + FilterColname + "='' or " + FilterColname + " is null or " + FilterColname + "='0')";
                    else
                        Query1 = Query1 + " from [" + AddMoreTabs.Rows[i]["dbname"].ToString() + "].dbo.[" + AddMoreTabs.Rows[i]["tabname"].ToString() + "] where (" + FilterColname + "='" + myclass.RecordID.Replace("'", "''") + "')";
                    if (IsModuleIDExist)
                        Query1 = Query1 + " AND Moduleid='" + myclass.ModuleID + "'";
                    DataTable dtresultaddmore = new DataTable();
                    // GetQueryData runs the query on the server named by the row's Servername,
                    // upper-cased. The result is added to dsaddmore even when it is empty, so
                    // positions in dsaddmore follow AddMoreTabs.
                    dtresultaddmore = objGD.GetQueryData(Query1, "", AddMoreTabs.Rows[i]["Servername"].ToString().ToUpper());
                    dsaddmore.Tables.Add(dtresultaddmore);
                    dtresultaddmore = objGD.GetDataFromQuery(Query1,"","");
                }
                // Module 301 takes its record row from the first add-more result instead of
                // ds.Tables[0]. At least one AddMoreTabs row is then needed, or Tables[0] throws.
                if (myclass.ModuleID == 301)
                {
                    dtaddmoredata = dsaddmore.Tables[0];
                }
                else
                {
                    // An OtherServer column in the record table means the real record lives
                    // elsewhere. Row 0 supplies the database, server, table and key column, and
                    // the full row is re-read with SELECT *. Only two server names choose a
                    // configured connection string; for any other name conname stays empty.
                    if (ds.Tables[0].Columns.Contains("OtherServer"))
                    {
                        string CDDBName = ds.Tables[0].Rows[0]["Dbname"].ToString();
                        string CDServer = ds.Tables[0].Rows[0]["Servername"].ToString();
                        string CDTabname = ds.Tables[0].Rows[0]["Tabname"].ToString();
                        string CDCOlName = ds.Tables[0].Rows[0]["Colname"].ToString();
                        string conname = "";
                        // The record id is quote-doubled before going into the literal. The
                        // database, table and column names are inserted exactly as stored in row
                        // 0.
                        string Query2 = "Select * from "+ CDDBName + ".dbo." + CDTabname+ " where "+ CDCOlName + "='"+myclass.RecordID.Replace("'", "''") +"'";
                        if(CDServer.ToUpper() == "DLF")
                            conname = System.Configuration.ConfigurationManager.ConnectionStrings["Fino"].ConnectionString;
                        else if (CDServer.ToUpper() == "CLOUD2")
                            conname = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                        dtaddmoredata = objGD.GetDataFromQuery(Query2, conname, "");
                    }
                    else
                        dtaddmoredata = ds.Tables[0];
                }
                // Bar buttons come from ds.Tables[15]. The list is created even when that table is
                // empty, so the response never carries a null list.
                profileresponse.barbuttons = new List<BarButtons>();
                // Only module 67 is marked for a socket connection and given its endpoint address.
                // For every other module IsSocketCall keeps its default.
                if (myclass.ModuleID == 67)
                {
                    profileresponse.IsSocketCall = true;
                    profileresponse.SocketURL = "wss://vicisocket.example/NumberHub";
                }
                    // Each ds.Tables[15] row becomes one BarButtons entry. ButtonID must be an
                    // integer text, because int.Parse throws otherwise.
                    for (int i = 0; i < ds.Tables[15].Rows.Count;i++)
                {
                    BarButtons objbar = new BarButtons();
                    objbar.BarButtonCls = ds.Tables[15].Rows[i]["iconclass"].ToString();
                    objbar.BarButtonName=ds.Tables[15].Rows[i]["buttontext"].ToString();
                    objbar.BarbuttonURL=ds.Tables[15].Rows[i]["APIURL"].ToString();
                    objbar.ButtonID= int.Parse(ds.Tables[15].Rows[i]["ButtonID"].ToString());
                    objbar.PopupHeight = ds.Tables[15].Rows[i]["PopupHeight"].ToString();
                    objbar.PopupWidth = ds.Tables[15].Rows[i]["PopupWidth"].ToString();
                    objbar.IsShow = true;
                    objbar.buttonFields = new List<ButtonFieldsUpload>();
                    objbar.ValueType = ds.Tables[15].Rows[i]["Valuetype"].ToString();
                    // ds.Tables[13] links buttons to the field ids they carry. APIURL is assigned
                    // on every pass of this loop and depends only on ValueType: CHECK buttons get
                    // an empty URL and the rest get the fixed posting endpoint. When ds.Tables[13]
                    // is empty, APIURL is never assigned.
                    for (int j = 0;j< ds.Tables[13].Rows.Count;j++)
                    {
                        if (ds.Tables[13].Rows[j]["buttonid"].ToString() == objbar.ButtonID.ToString())
                        {
                            ButtonFieldsUpload objbuttonfield = new ButtonFieldsUpload();
                            objbuttonfield.FieldID= int.Parse(ds.Tables[13].Rows[j]["fieldid"].ToString());
                            objbar.buttonFields.Add(objbuttonfield);
                        }
                        if (objbar.ValueType.ToUpper() == "CHECK")
                        {
                            objbar.APIURL = "";
                        }
                        else
                        {
                            objbar.APIURL = "https://logpanel.example/api/Login/PostDynamic";
                        }
                    }
                    objbar.APIMethod = "POST";
                    profileresponse.barbuttons.Add(objbar);
                }
                // BarButtons1 is filled from ds.Tables[16] with full field descriptions, using the
                // same field shape as the fields inside groups.
                profileresponse.BarButtons1 = new List<ProfileFieldData>();
                DataTable TabControlsData = new DataTable();
                TabControlsData = ds.Tables[16];
                for (int i = 0; i < TabControlsData.Rows.Count; i++)
                {
                    ProfileFieldData profilefield = new ProfileFieldData();
                    bool IsReadonly = false;
                    bool IsMandatory = false;
                    // bool.TryParse accepts only "True" or "False" in any letter case. A SQL bit
                    // read as Boolean prints as "True"/"False" and parses, but a value stored as
                    // "1" or "Y" gives false.
                    bool.TryParse(TabControlsData.Rows[i]["IsReadonly"].ToString(), out IsReadonly);
                    bool.TryParse(TabControlsData.Rows[i]["IsMandatory"].ToString(), out IsMandatory);
                    bool IsCard = false;
                    bool IsBold = false,IsItalic = false,IsUnderline = false,IsReport=false;
                    // IsCard is parsed from the MWidth column, whose text is also copied into
                    // MWidth a few lines below. Only a MWidth of "True" or "False" sets the card
                    // flag.
                    bool.TryParse(TabControlsData.Rows[i]["MWidth"].ToString(), out IsCard);
                    bool.TryParse(TabControlsData.Rows[i]["IsBold"].ToString(), out IsBold);
                    bool.TryParse(TabControlsData.Rows[i]["IsItallic"].ToString(), out IsItalic);
                    bool.TryParse(TabControlsData.Rows[i]["IsUnderline"].ToString(), out IsUnderline);
                    profilefield.Colname = TabControlsData.Rows[i]["Colname"].ToString();
                    profilefield.Dbname = TabControlsData.Rows[i]["Dbname"].ToString();
                    profilefield.FieldName = TabControlsData.Rows[i]["FieldName"].ToString();
                    profilefield.ToolTip = TabControlsData.Rows[i]["tooltip"].ToString();
                    profilefield.FieldType = TabControlsData.Rows[i]["FieldType"].ToString();
                    // Rownum and Colnum must be integer text; int.Parse throws on empty or
                    // non-numeric values, which would fail the whole request.
                    profilefield.Rownum = int.Parse(TabControlsData.Rows[i]["Rownum"].ToString());
                    profilefield.Colnum = int.Parse(TabControlsData.Rows[i]["Colnum"].ToString());
                    profilefield.Moduleid = myclass.ModuleID;
                    profilefield.ValueType = TabControlsData.Rows[i]["ValueType"].ToString();
                    profilefield.Tabname = TabControlsData.Rows[i]["Tabname"].ToString();
                    profilefield.Width = TabControlsData.Rows[i]["Width"].ToString();
                    profilefield.LabelDirection = TabControlsData.Rows[i]["LabelDirection"].ToString();
                    profilefield.Height = TabControlsData.Rows[i]["Height"].ToString();
                    profilefield.Align = TabControlsData.Rows[i]["Align"].ToString();
                    profilefield.Bgcolor = TabControlsData.Rows[i]["Bgcolor"].ToString();
                    profilefield.fontcolor = TabControlsData.Rows[i]["fontcolor"].ToString();
                    profilefield.FontSize = TabControlsData.Rows[i]["FontSize"].ToString();
                    profilefield.ClsIcon = TabControlsData.Rows[i]["ClsIcon"].ToString();
                    profilefield.MWidth = TabControlsData.Rows[i]["MWidth"].ToString();
                    profilefield.Linkmoduleid = TabControlsData.Rows[i]["Linkmoduleid"].ToString();
                    profilefield.StructureModuleID = TabControlsData.Rows[i]["StructureModuleID"].ToString();
                    profilefield.TextFontSize = TabControlsData.Rows[i]["TextFontSize"].ToString();
                    profilefield.TextFontColor = TabControlsData.Rows[i]["TextFontColor"].ToString();
                    profilefield.TextBgcolor = TabControlsData.Rows[i]["TextBgcolor"].ToString();
                    profilefield.TextAlignment = TabControlsData.Rows[i]["TextAlignment"].ToString();
                    profilefield.PopupHeight = TabControlsData.Rows[i]["PopupHeight"].ToString();
                    profilefield.PopupWidth = TabControlsData.Rows[i]["PopupWidth"].ToString();
                    bool IsTextUnderLine = false, IsTextItalic = false, IsTextBold = false,IsMarkasFilter=false,IsEdit=false;
                    bool.TryParse(TabControlsData.Rows[i]["IsReportcol"].ToString(), out IsReport);
                    bool.TryParse(TabControlsData.Rows[i]["Markasfilter"].ToString(), out IsMarkasFilter);
                    bool.TryParse(TabControlsData.Rows[i]["IsTextUnderLine"].ToString(), out IsTextUnderLine);
                    bool.TryParse(TabControlsData.Rows[i]["IsTextItalic"].ToString(), out IsTextItalic);
                    bool.TryParse(TabControlsData.Rows[i]["IsTextBold"].ToString(), out IsTextBold);
                    bool.TryParse(TabControlsData.Rows[i]["IsEdit"].ToString(), out IsEdit);
                    profilefield.IsEdit=IsEdit;
                    profilefield.EditIconclass = TabControlsData.Rows[i]["EditIconclass"].ToString();
                    profilefield.IsTextBold=IsTextBold;
                    profilefield.IsTextItalic = IsTextItalic;
                    profilefield.IsTextUnderLine= IsTextUnderLine;
                    profilefield.ControlImageUrl = TabControlsData.Rows[i]["ControlImageUrl"].ToString();
                    profilefield.ControlImageHeight= TabControlsData.Rows[i]["ControlImageHeight"].ToString();
                    profilefield.ControlImageWidth = TabControlsData.Rows[i]["ControlImageWidth"].ToString();
                    profilefield.IsCardApply =IsCard;
                    profilefield.CardAlign= TabControlsData.Rows[i]["CardAlign"].ToString();
                    profilefield.CardRowspan = TabControlsData.Rows[i]["CardRowspan"].ToString();
                    profilefield.CardColspan = TabControlsData.Rows[i]["CardColspan"].ToString();
                    profilefield.CardRownum= TabControlsData.Rows[i]["CardRownum"].ToString();
                    profilefield.CardColnum = TabControlsData.Rows[i]["CardColnum"].ToString();
                    profilefield.CardBackgroundImg = TabControlsData.Rows[i]["CardBackgroundImg"].ToString();
                    profilefield.CardBackgroundImgHeight = TabControlsData.Rows[i]["CardBackgroundImgHeight"].ToString();
                    profilefield.CardBackgroundImgWidth = TabControlsData.Rows[i]["CardBackgroundImgWidth"].ToString();
                    profilefield.ReadServername = TabControlsData.Rows[i]["ReadServername"].ToString();
                    profilefield.ReadDbname = TabControlsData.Rows[i]["ReadDbname"].ToString();
                    profilefield.ReadTabname = TabControlsData.Rows[i]["ReadTabname"].ToString();
                    profilefield.ReadColname = TabControlsData.Rows[i]["ReadColname"].ToString();
                    profilefield.IsBold = IsBold;
                    profilefield.IsItallic= IsItalic;
                    profilefield.IsUnderline= IsUnderline;
                    profilefield.IsReadonly = IsReadonly;
                    profilefield.IsMandatory = IsMandatory;
                    profilefield.Link = TabControlsData.Rows[i]["linkurl"].ToString();
                    // Each TryParse always writes its out argument, so the initial true for
                    // IsDefaultVisiblility survives only until the parse. An empty or unparsable
                    // DefaultVisibility ends as false.
                    bool IsMainCOl=false,IsFormulaApply=false, IsSideDrawer=false, IsWatermarkPrint = false, IsFieldNamePrint = false,IsDefaultVisiblility=true, IsPopUpOpen=false;
                    bool.TryParse(TabControlsData.Rows[i]["IsMaincol"].ToString(), out IsMainCOl);
                    bool.TryParse(TabControlsData.Rows[i]["IsFormulaApply"].ToString(), out IsFormulaApply);
                    bool.TryParse(TabControlsData.Rows[i]["IsSideDrawer"].ToString(), out IsSideDrawer);
                    bool.TryParse(TabControlsData.Rows[i]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint);
                    bool.TryParse(TabControlsData.Rows[i]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint);
                    bool.TryParse(TabControlsData.Rows[i]["DefaultVisibility"].ToString(), out IsDefaultVisiblility);
                    bool.TryParse(TabControlsData.Rows[i]["IsPopUpOpen"].ToString(), out IsPopUpOpen);
                    profilefield.IsPopUpOpen= IsPopUpOpen;
                    profilefield.DefaultVisible = IsDefaultVisiblility;
                    int iszindex = 0;
                    // An unparsable zindex ends as 0.
                    int.TryParse(TabControlsData.Rows[i]["zindex"].ToString(), out iszindex);
                    profilefield.Zindex = iszindex;
                    profilefield.Fieldbgcolor = TabControlsData.Rows[i]["Fieldbgcolor"].ToString();
                    profilefield.ServerName = TabControlsData.Rows[i]["ServerName"].ToString();
                    string formula= TabControlsData.Rows[i]["formula"].ToString();
                    // A formula is split into labels only when it contains '#'. Example:
                    // "Qty#Rate#Amount" gives three labels, while "Qty#" gives "Qty" and an empty
                    // label. A formula with no '#' leaves Formula null.
                    if (formula.Contains("#"))
                    {
                        profilefield.Formula=new List<Formulas>();
                        string[] formulas= formula.Split('#');
                        for(int j = 0; j < formulas.Length; j++)
                        {
                            Formulas objformulas = new Formulas();
                            objformulas.label = formulas[j].ToString();
                            profilefield.Formula.Add(objformulas);
                        }
                    }
                    bool iscalcAPI = false;
                    bool.TryParse(TabControlsData.Rows[i]["iscalcapi"].ToString(),out iscalcAPI);
                    profilefield.IscalcapiCall= iscalcAPI;
                    profilefield.ParentIDFormula = TabControlsData.Rows[i]["ParentIDFormula"].ToString();
                    profilefield.IsFormulaApply = IsFormulaApply;
                    profilefield.IsSideDrawer=IsSideDrawer;
                    profilefield.FieldID = TabControlsData.Rows[i]["FieldID"].ToString();
                    profilefield.IsFieldNamePrint = IsFieldNamePrint;
                    profilefield.IsWatermarkPrint = IsWatermarkPrint;
                    profilefield.WatermarkText = TabControlsData.Rows[i]["WatermarkText"].ToString();
                    profilefield.IsMainCol = IsMainCOl;
                    profilefield.IsConfirmCheck = true;
                    profilefield.buttonFields=new List<ButtonFieldsUpload>();
                    // Every ds.Tables[13] row whose buttonid equals this control's FieldID adds a
                    // linked field id, and msgbox keeps the text of the last such row. APIMethod
                    // and APIURL are set on every pass, matched or not, so they depend only on
                    // ds.Tables[13] being non-empty and on ValueType.
                    for (int j = 0; j < ds.Tables[13].Rows.Count; j++)
                    {
                        if (ds.Tables[13].Rows[j]["buttonid"].ToString() == profilefield.FieldID)
                        {
                            ButtonFieldsUpload objbuttonfield = new ButtonFieldsUpload();
                            objbuttonfield.FieldID = int.Parse(ds.Tables[13].Rows[j]["fieldid"].ToString());
                            profilefield.buttonFields.Add(objbuttonfield);
                            profilefield.msgbox=ds.Tables[13].Rows[j]["msgbox"].ToString();
                        }
                        profilefield.APIMethod = "POST";
                        if (profilefield.ValueType.ToUpper() == "CHECK")
                        {
                            profilefield.APIURL = "";
                        }
                        else
                        {
                            profilefield.APIURL = "https://logpanel.example/api/Login/PostDynamic";
                        }
                    }
                    bool IsAddMore = false;
                    bool.TryParse(TabControlsData.Rows[i]["IsAddMore"].ToString(), out IsAddMore);
                    profilefield.IsAddMore = IsAddMore;
                    profilefield.DropDownSplitData = new List<Dropdownsplit>();
                    profilefield.parentFields = new List<ParentFields1>();
                    profileresponse.BarButtons1.Add(profilefield);
                }
                // The side lists below are keyed by the resolved record id, which is "0" for a new
                // record.
                string UserTxnID =myclass.RecordID;
                DataSet newdtss = new DataSet();
                // GetEnquiryData must return three tables when it returns any. The Pending Leads,
                // Matured and Not Matured nested tabs read Tables[0], [1] and [2] after checking
                // only that at least one exists.
                newdtss = objGD.GetEnquiryData(UserTxnID);
                DataSet dt90=new DataSet();
                // MySqlFunc supplies the last calls, shown under the "Last 10 Calls" nested tab.
                // Each call is enriched with a customer name and record id from a phone lookup
                // before it is used.
                dt90 = new MySqlFunc().GetLastTenCalls("2001", profileresponse.MainCol, myclass.ModuleID.ToString());
                DataSet newdtsn = new DataSet();
                newdtsn= objGD.GetEmailLogs(UserTxnID);
                DataSet newdtsnews = new DataSet();
                newdtsnews= objGD.GetSMSLogs(UserTxnID);
                string LoginStaffIDs = "";
                // GetStaffListUsingProceduer returns the ids of staff whose records this user may
                // see, comma-separated. The caller_id filter added to the reminder and
                // assigned-lead queries is built from this list.
                LoginStaffIDs = objGD.GetStaffListUsingProceduer(myclass.Userid.ToUpper());
                DataTable dtreminders = new DataTable();
                // Orderby is the reminder base query. @status, @status1 and @Remind_Date appear as
                // placeholders and GetRemindersData must supply them. RemindHours is the text
                // before the first ':' in remind_time, so "14:30" gives "14"; the Reminders group
                // later uses it to split reminders by hour.
                string Orderby = "select record_id as RecordID,caller_name,cust_name,lead_type,status,lastupdatedate,remind_time,left(remind_time,CHARINDEX(':', remind_time)-1) as RemindHours from Call_Data where (status=@status or status=@status1) and Remind_Date=@Remind_Date";
                string Query19 = "";
                // With several staff ids the filter is an OR chain inside brackets. Example:
                // "S1,S2,S3" gives " and ( caller_id='S1' or  caller_id='S2' or  caller_id='S3')
                // order by ...". A single id gives " and caller_id='S1' order by ...". Both forms
                // end with ORDER BY, so Query19 must be the last text appended to any query.
                if (LoginStaffIDs.Contains(","))
                {
                    Query19 = " and (";
                    string[] sr = LoginStaffIDs.Split(',');
                    for (int i = 0; i < sr.Length - 1; i++)
                    {
                        Query19 = Query19 + " caller_id='" + sr[i].ToString() + "' or ";
                    }
                    Query19 = Query19 + " caller_id='" + sr[sr.Length - 1].ToString() + "') order by left(remind_time,CHARINDEX(':', remind_time)-1)";
                }
                else
                {
                    Query19 = " and caller_id='" + LoginStaffIDs + "' order by left(remind_time,CHARINDEX(':', remind_time)-1)";
                }
                // One specific user id is exempt and sees reminders for every caller. For all
                // other users the staff filter and ordering are appended.
                if (myclass.Userid.ToUpper() != "SUPERVISOR@COMPANY.EXAMPLE")
                    Orderby = Orderby + Query19;
                dtreminders = objGD.GetRemindersData(Orderby);
                // The assigned-lead windows are built from today's date D as yyyy-MM-dd text.
                // Query21 covers D-7 to D+1, Query22 covers D-15 to D-7, Query23 covers dates
                // before D-13, and Query24 covers leads whose caller_id is the requesting user.
                // The SQL BETWEEN test includes both ends, so a lead assigned exactly on D-7 falls
                // into both of the first two lists.
                string Query21 = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate between '" + DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "' and '" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "'";
                string Query22 = "select top(50)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate between '" + DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd") + "' and '" + DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "'";
                string Query23 = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate < '" + DateTime.Now.AddDays(-13).ToString("yyyy-MM-dd") + "'";
                string Query24 = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and caller_id='" + myclass.Userid.Replace("'", "''") + "'";
                // The same exempt user id skips the staff filter on the three date windows.
                // Query24 is never extended, because it already filters on the user's own id.
                if (myclass.Userid.ToUpper() != "SUPERVISOR@COMPANY.EXAMPLE")
                {
                    Query21 = Query21 + Query19;
                    Query22 = Query22 + Query19;
                    Query23 = Query23 + Query19;
                }
                DataTable dtlast7days = new DataTable();
                DataTable dtlast8to15days=new DataTable();
                DataTable dtlastmorethen15 = new DataTable();
                DataTable dtlastowncalls = new DataTable();
                dtlast7days = objGD.GetAssignData(Query21);
                dtlast8to15days = objGD.GetAssignData(Query22);
                dtlastmorethen15 = objGD.GetAssignData(Query23);
                dtlastowncalls=objGD.GetAssignData(Query24);
                // Each result column whose name appears as a dbcolname in calldata is renamed to
                // its UIColname, so the lists reach the client under display names. Columns
                // without a mapping keep their database names. The same rename is repeated for
                // each of the four lists.
                for (int j = 0; j < dtlast7days.Columns.Count; j++)
                {
                    DataTable dtr = calldata.Clone();
                    foreach (DataRow dtrw in calldata.Select("dbcolname='" + dtlast7days.Columns[j].ColumnName +"'"))
                        dtr.ImportRow(dtrw);
                    if(dtr.Rows.Count>0)
                        dtlast7days.Columns[j].ColumnName= dtr.Rows[0]["UIColname"].ToString();
                }
                for (int j = 0; j < dtlast8to15days.Columns.Count; j++)
                {
                    DataTable dtr = calldata.Clone();
                    foreach (DataRow dtrw in calldata.Select("dbcolname='" + dtlast8to15days.Columns[j].ColumnName + "'"))
                        dtr.ImportRow(dtrw);
                    if (dtr.Rows.Count > 0)
                        dtlast8to15days.Columns[j].ColumnName = dtr.Rows[0]["UIColname"].ToString();
                }
                for (int j = 0; j < dtlastmorethen15.Columns.Count; j++)
                {
                    DataTable dtr = calldata.Clone();
                    foreach (DataRow dtrw in calldata.Select("dbcolname='" + dtlastmorethen15.Columns[j].ColumnName + "'"))
                        dtr.ImportRow(dtrw);
                    if (dtr.Rows.Count > 0)
                        dtlastmorethen15.Columns[j].ColumnName = dtr.Rows[0]["UIColname"].ToString();
                }
                for (int j = 0; j < dtlastowncalls.Columns.Count; j++)
                {
                    DataTable dtr = calldata.Clone();
                    foreach (DataRow dtrw in calldata.Select("dbcolname='" + dtlastowncalls.Columns[j].ColumnName + "'"))
                        dtr.ImportRow(dtrw);
                    if (dtr.Rows.Count > 0)
                        dtlastowncalls.Columns[j].ColumnName = dtr.Rows[0]["UIColname"].ToString();
                }
                // Each recent call is matched to a lead by phone_number. When GetLeadIDByPhone
                // finds one, its customer name and record id overwrite CustName and Record_ID in
                // the call row, so the client can open the lead. dt90.Tables[0] must have
                // phone_number, CustName and Record_ID columns.
                if(dt90!=null)
                if (dt90.Tables.Count > 0)
                {
                    for(int remin=0;remin < dt90.Tables[0].Rows.Count; remin++)
                    {
                        DataSet Newds = new DataSet();
                        Newds=objGD.GetLeadIDByPhone(dt90.Tables[0].Rows[remin]["phone_number"].ToString());
                        if(Newds.Tables[0].Rows.Count>0)
                        {
                            dt90.Tables[0].Rows[remin]["CustName"] = Newds.Tables[0].Rows[0]["cust_name"].ToString();
                            dt90.Tables[0].Rows[remin]["Record_ID"] = Newds.Tables[0].Rows[0]["record_id"].ToString();
                        }
                    }
                }
                // MainCol names the record's key column and is taken from the first ds.Tables[5]
                // row when there is one.
                if (ds.Tables[5].Rows.Count > 0)
                    profileresponse.MainCol = ds.Tables[5].Rows[0]["Colname"].ToString();
                profileresponse.Data = new List<profiledata>();
                string MainColVal = "";
                // For an existing record, the record id pre-fills main-column fields. For "0"
                // MainColVal stays empty, so the first main-column field generates a new id, which
                // later main-column fields in the same request then reuse.
                if(myclass.RecordID!="0" && myclass.RecordID.Length>0)
                    MainColVal = myclass.RecordID;
                bool CheckRowExists = false;
                // When any visibility row exists, groups and nested tabs need a matching row with
                // the visible flags set to be included. When there are none, everything is
                // included.
                if (dt.Rows.Count > 0)
                    CheckRowExists = true;
                // Each row of ds.Tables[3] is one group (a top-level tab), processed in table
                // order.
                for (int grp = 0; grp < ds.Tables[3].Rows.Count; grp++)
                {
                    bool ok = false;
                    DataTable dr1 = dt.Clone();
                    // The Select matches Groupname exactly, so the visibility rows must spell the
                    // group name exactly as ds.Tables[3] does.
                    foreach (DataRow dtrw in dt.Select("Groupname='" + ds.Tables[3].Rows[grp]["Groupname"].ToString() + "' and IsVisible=1"))
                        dr1.ImportRow(dtrw);
                    if (CheckRowExists)
                    {
                        if (dr1.Rows.Count > 0)
                            ok = true;
                        else
                            ok = false;
                    }
                    else
                        ok = true;
                    if (ok)
                    {
                        profiledata profileobj = new profiledata();
                        bool Stepper = false, Accordion=false,IsUpdateTabAll=false, IsTabReport=false;
                        profileobj.Tabname = ds.Tables[3].Rows[grp]["Groupname"].ToString();
                        profileobj.Bgcolor = ds.Tables[3].Rows[grp]["bgcolor"].ToString();
                        profileobj.Clsname = ds.Tables[3].Rows[grp]["Clsicon"].ToString();
                        profileobj.fontcolor = ds.Tables[3].Rows[grp]["fontcolor"].ToString();
                        profileobj.FontSize = ds.Tables[3].Rows[grp]["FontSize"].ToString();
                        profileobj.Height= ds.Tables[3].Rows[grp]["Height"].ToString();
                        profileobj.Width= ds.Tables[3].Rows[grp]["Width"].ToString();
                        bool.TryParse(ds.Tables[3].Rows[grp]["IsStepper"].ToString(),out Stepper);
                        bool.TryParse(ds.Tables[3].Rows[grp]["IsAccordion"].ToString(), out Accordion);
                        bool.TryParse(ds.Tables[3].Rows[grp]["IsUpdateTabWise"].ToString(), out IsUpdateTabAll);
                        bool.TryParse(ds.Tables[3].Rows[grp]["IsReport"].ToString(), out IsTabReport);
                        profileobj.IsReport= IsTabReport;
                        profileobj.IsUpdateTabWise = IsUpdateTabAll;
                        profileobj.IsStepper = Stepper;
                        profileobj.IsAccordion = Accordion;
                        // A group named "Assigned Leads", in any letter case, is always shown as
                        // an accordion, whatever its IsAccordion column says.
                        if(profileobj.Tabname.ToUpper()=="Assigned Leads".ToUpper())
                            profileobj.IsAccordion=true;
                        profileobj.Fields = new List<ProfileFields>();
                        // Nested tabs come from ds.Tables[4]; a row belongs to this group when its
                        // Groupname equals the group name, ignoring case.
                        for (int k = 0; k < ds.Tables[4].Rows.Count; k++)
                        {
                            if (ds.Tables[4].Rows[k]["Groupname"].ToString().ToUpper() == profileobj.Tabname.ToUpper())
                            {
                                bool ok2 = false;
                                // Rows of ds.Tables[11] whose Tabname equals the group name mark
                                // this nested tab as built from add-more subtabs. With any such
                                // rows, the subtab loop in the final else branch runs instead of
                                // the normal field path.
                                DataTable newAddmoreTabs = ds.Tables[11].Clone();
                                foreach (DataRow dtrw in ds.Tables[11].Select("Tabname='" + ds.Tables[4].Rows[k]["Groupname"].ToString() + "'"))
                                    newAddmoreTabs.ImportRow(dtrw);
                                DataTable drnest = dt.Clone();
                                // A nested tab is visible only when a visibility row matches the
                                // group, the nested tab name and both visible flags. As with
                                // groups, this check is skipped when no visibility rows exist.
                                foreach (DataRow dtrw in dt.Select("Groupname='" + ds.Tables[3].Rows[grp]["Groupname"].ToString() + "' and IsVisible=1 and nestedtab='" + ds.Tables[4].Rows[k]["NestedTab"].ToString() + "' and IsNestedVisible=1"))
                                    drnest.ImportRow(dtrw);
                                if (CheckRowExists)
                                {
                                    if (drnest.Rows.Count > 0)
                                        ok2 = true;
                                    else
                                        ok2 = false;
                                }
                                else
                                    ok2 = true;

                                if (ok2)
                                {
                                    if (newAddmoreTabs.Rows.Count == 0)
                                    {
                                        bool Isnestedbalancedisplay = false, Isnestedaddmore = false, IsTableData = false, IsFileUpload=false, IsTimeline = false;
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsShowbalance"].ToString(), out Isnestedbalancedisplay);
                                        bool.TryParse(ds.Tables[4].Rows[k]["Isaddmore"].ToString(), out Isnestedaddmore);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsTableDisplay"].ToString(), out IsTableData);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsFileUpload"].ToString(), out IsFileUpload);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsTimeline"].ToString(), out IsTimeline);

                                        ProfileFields profilefield = new ProfileFields();
                                        profilefield.Nestedtab = ds.Tables[4].Rows[k]["NestedTab"].ToString();
                                        profilefield.TabAliasName = profilefield.Nestedtab;
                                        profilefield.IsAddMore = Isnestedaddmore;
                                        profilefield.IsTableDisplay = IsTableData;
                                        profilefield.SubmenuHeight = ds.Tables[4].Rows[k]["SubmenuHeight"].ToString();
                                        profilefield.SubmenuWidth = ds.Tables[4].Rows[k]["SubmenuWidth"].ToString();
                                        profilefield.IsFileUpload= IsFileUpload;
                                        profilefield.IsTimeline= IsTimeline;
                                        // A nested tab literally named TABLE, in any letter case,
                                        // carries a data table instead of ordinary values. Module
                                        // 0 gets a yearly ledger summary; other modules get
                                        // voucher lines when ds.Tables[14] has a row.
                                        if (profilefield.Nestedtab.ToUpper() == "TABLE")
                                        {
                                            if(myclass.ModuleID == 0)
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication objrp = new UserAuthentication();
                                                // GetYatraname gives the party's database-name
                                                // prefix and its party code for the record. When it
                                                // finds nothing, TableData stays unset.
                                                dtyatra = objrp.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    // The year follows an April-to-March cycle: in
                                                    // January to March the previous calendar year is
                                                    // used. For example, February gives last year and
                                                    // May gives this year.
                                                    if (DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = DateTime.Now.AddYears(-1).Year;
                                                    }
                                                    else
                                                    {
                                                        Currentyear = DateTime.Now.Year;
                                                    }
                                                    int previousyear = 0;
                                                    // PrevYearDataView sets how many earlier years are
                                                    // shown; if it is empty or not a number it parses as
                                                    // 0 and only the current year is listed.
                                                    int.TryParse(dtyatra.Rows[0]["PrevYearDataView"].ToString(), out previousyear);
                                                    string aldevex = "";
                                                    string yatracode = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                    string Many = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    DataTable dtresult = new DataTable();
                                                    dtresult.Columns.Add("Year", typeof(String));
                                                    dtresult.Columns.Add("Opening", typeof(String));
                                                    dtresult.Columns.Add("DR", typeof(String));
                                                    dtresult.Columns.Add("CR", typeof(String));
                                                    dtresult.Columns.Add("Closing", typeof(String));
                                                    // The loop runs over years from Currentyear -
                                                    // previousyear to Currentyear. Example: Currentyear
                                                    // 2024 and previousyear 2 give 2022, 2023 and 2024,
                                                    // labelled "2022-2023", "2023-2024" and "2024-2025".
                                                    // Each year's vouchers live in a database named by
                                                    // the prefix followed by the year, while the party
                                                    // table stays in the prefix database.
                                                    for (int i = Currentyear - previousyear; i <= Currentyear; i++)
                                                    {
                                                        aldevex = Many + i.ToString();
                                                        // For one party, the query reads the opening balance
                                                        // from that year's CS_OB_ column, the debit and
                                                        // credit sums of that year's vouchers for the
                                                        // party's ledger code, and a closing figure equal to
                                                        // the opening plus the sum of all those voucher
                                                        // amounts.
                                                        string Query150 = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_" + i + ",0) as Opening,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE and VC_DR_CR='D'),'0') as DR,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE and VC_DR_CR='C'),'0') as CR,  PR.CS_OB_" + i + "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE),'0') AS Closing from " + Many + ".DBO.PARTY PR where code='" + yatracode + "'";
                                                        DataTable newdtwe = new DataTable();
                                                        newdtwe = new UserAuthentication().GetBlivseries(Query150);
                                                        // A year with no party row adds nothing, so the
                                                        // table may list fewer years than the range asked
                                                        // for.
                                                        if (newdtwe.Rows.Count > 0)
                                                        {
                                                            DataRow dr = dtresult.NewRow();
                                                            dr["Year"] = i.ToString() + "-" + (i+1).ToString();
                                                            dr["Opening"] = newdtwe.Rows[0]["Opening"].ToString();
                                                            dr["DR"] = newdtwe.Rows[0]["DR"].ToString();
                                                            dr["CR"] = newdtwe.Rows[0]["CR"].ToString();
                                                            dr["Closing"] = newdtwe.Rows[0]["Closing"].ToString();
                                                            dtresult.Rows.Add(dr);
                                                        }
                                                    }
                                                    profilefield.TableData = dtresult;
                                                }

                                            }
                                            else if (ds.Tables[14].Rows.Count > 0)
                                            {
                                                // The first row of ds.Tables[14] gives the voucher
                                                // number and bill date. The bill date goes through
                                                // the same April rule to pick the yearly database;
                                                // for example a bill dated in March is looked up in
                                                // the previous year's database.
                                                string blivno = ds.Tables[14].Rows[0]["blivno"].ToString();
                                                string voucherdate = ds.Tables[14].Rows[0]["billdate"].ToString();
                                                int year = 0;

                                                // DateTime.Parse uses the server's culture and
                                                // throws on an empty or unreadable billdate, which
                                                // fails the whole request.
                                                if (DateTime.Parse(voucherdate).Month < 4)
                                                {
                                                    year = DateTime.Parse(voucherdate).AddYears(-1).Year;
                                                }
                                                else
                                                {
                                                    year = DateTime.Parse(voucherdate).Year;
                                                }
                                                // Voucher lines are fetched only for 8-character
                                                // voucher numbers; with any other length this nested
                                                // tab gets no TableData.
                                                if (blivno.Length == 8)
                                                {
                                                    // One row per voucher line. Code shows the
                                                    // sub-ledger for two control codes and the account
                                                    // code otherwise. Description is looked up in the
                                                    // party list, the vendor list or the year's account
                                                    // master, depending on the code. Debit and Credit
                                                    // are filled by direction, and the credit amount is
                                                    // multiplied by -1.
                                                    string Query89 = "select format(VC_VOUCHDT,'dd/MM/yyyy') AS Date,(case when VC_CODE='250010' or VC_CODE='162010' then VC_SUB_LED ELSE VC_CODE END) AS Code,(case when VC_CODE='162010' then (select top(1) name from veltaza.dbo.PARTY where CODE=pt.vc_sub_led) when VC_CODE='250010' then (select top(1)VN_COMPANY from veltaza.dbo.VENDOR where VN_VEN_COD=pt.vc_sub_led) else (select top(1)GL_DESCRIP from veltaza" + year + ".dbo.GLMST where (GL_MAIN+GL_SUBHEAD+GL_MINOR)=pt.VC_CODE) end ) as Description,(case when VC_DR_CR='D' then cast(VC_AMOUNT as nvarchar) else '' end) as Debit,(case when VC_DR_CR='C' then cast (VC_AMOUNT*-1 as nvarchar) else '' end) as Credit,VC_TYPE as Type from veltaza" + year + ".dbo.Voucher pt where VC_VOUCHNO='" + blivno + "'";
                                                    DataTable dtblv = new DataTable();
                                                    UserAuthentication objrp = new UserAuthentication();
                                                    dtblv = objrp.GetBlivseries(Query89);
                                                    // This select has no FROM clause, so it always
                                                    // returns exactly one row, even when the voucher has
                                                    // no lines. That makes the Rows[0] reads below
                                                    // valid. Its sums are appended to the lines as a
                                                    // final "Total" row with blank Date and Code.
                                                    Query89 = "select '' as Date,'' as Code,'Total' as Description,(select sum(vc_amount) from VELTAZA" + year + ".dbo.voucher where vc_vouchno='" + blivno + "' and VC_DR_CR='D') as Debit,(select sum(vc_amount) from VELTAZA" + year + ".dbo.voucher where vc_vouchno='" + blivno + "' and VC_DR_CR='c') as Credit,(SELECT TOP(1)VC_TYPE FROM VELTAZA" + year + ".DBO.Voucher WHERE VC_VOUCHNO='" + blivno + "') AS Type";
                                                    DataTable dttotal = new DataTable();
                                                    dttotal = objrp.GetBlivseries(Query89);
                                                    DataRow drr = dtblv.NewRow();
                                                    drr["Date"] = "";
                                                    drr["Code"] = "";
                                                    drr["Description"] = dttotal.Rows[0]["Description"].ToString();
                                                    drr["Debit"] = dttotal.Rows[0]["Debit"].ToString();
                                                    drr["Credit"] = dttotal.Rows[0]["Credit"].ToString();
                                                    dtblv.Rows.Add(drr);
                                                    profilefield.TableData = dtblv;
                                                    // The footer has one row per direction, Debit or
                                                    // Credit, with its total, ordered by amount from
                                                    // largest to smallest.
                                                    Query89 = "select distinct(case when VC_DR_CR='D' then 'Debit' else 'Credit' end) as Keyname,sum(vc_amount) as KeyValue from veltaza" + year + ".dbo.Voucher where VC_VOUCHNO='" + blivno + "' group by VC_DR_CR order by KeyValue desc";
                                                    DataTable newdtre = new DataTable();
                                                    newdtre = objrp.GetBlivseries(Query89);
                                                    profilefield.TableFooter = newdtre;
                                                }
                                            }
                                        }
                                        else if (IsTableData)
                                        {
                                            profilefield.Nestedtab = "Table";
                                            if(profilefield.TabAliasName.ToUpper()== "TRANSACTIONS")
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication objrp = new UserAuthentication();
                                                dtyatra = objrp.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    if (DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = DateTime.Now.AddYears(-1).Year;
                                                    }
                                                    else
                                                    {
                                                        Currentyear = DateTime.Now.Year;
                                                    }
                                                    string aldevex = "";
                                                    string Many = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    aldevex = Many + Currentyear.ToString();
                                                    string yatracode = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                    // For the current year only, the party's voucher
                                                    // amounts are summed per voucher type into DR, CR
                                                    // and Total columns.
                                                    string Query150 = "SELECT VC_TYPE as Type,SUM(CASE WHEN VC_DR_CR = 'D' THEN VC_AMOUNT ELSE 0 END) AS DR, SUM(CASE WHEN VC_DR_CR = 'C' THEN VC_AMOUNT ELSE 0 END) AS CR,SUM(VC_AMOUNT) AS Total FROM " + aldevex + ".DBO.Voucher WHERE VC_SUB_LED = '"+yatracode+"'  AND VC_CODE = '162010' GROUP BY VC_TYPE";
                                                    DataTable newdtwe = new DataTable();
                                                    newdtwe = objrp.GetBlivseries(Query150);
                                                    profilefield.TableData = newdtwe;
                                                }
                                            }
                                            else if (profilefield.TabAliasName.ToUpper() == "MONTHLY BALANCE")
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication objrp = new UserAuthentication();
                                                dtyatra = objrp.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    if (DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = DateTime.Now.AddYears(-1).Year;
                                                    }
                                                    else
                                                    {
                                                        Currentyear = DateTime.Now.Year;
                                                    }
                                                    string aldevex = "";
                                                    string Many = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    aldevex = Many + Currentyear.ToString();
                                                    string yatracode = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                    // Vouchers for the current year are grouped by the
                                                    // month text "MMMM yyyy", with debit, credit and
                                                    // total sums for each month.
                                                    string Query150 = "SELECT FORMAT(VC_VOUCHDT, 'MMMM yyyy') AS [Month],SUM(CASE WHEN VC_DR_CR = 'D' THEN VC_AMOUNT ELSE 0 END) AS Dr,SUM(CASE WHEN VC_DR_CR = 'C' THEN VC_AMOUNT ELSE 0 END) AS Cr,SUM(VC_AMOUNT) AS TotalAmount FROM " + aldevex + ".DBO.Voucher WHERE VC_SUB_LED = '" + yatracode + "' AND VC_CODE = '162010' GROUP BY FORMAT(VC_VOUCHDT, 'MMMM yyyy') ORDER BY [Month]";
                                                    DataTable newdtwe = new DataTable();
                                                    newdtwe = objrp.GetBlivseries(Query150);
                                                    profilefield.TableData = newdtwe;
                                                }
                                            }
                                            else if (myclass.ModuleID == 0)
                                            {
                                                profilefield.TableData = ds.Tables[14];
                                            }
                                            else if (profilefield.TabAliasName.ToUpper() == "LOGS")
                                            {
                                                // A LOGS tab shows ds.Tables[21] as it is; timeline
                                                // fields further down read the same table.
                                                profilefield.TableData = ds.Tables[21];
                                            }
                                        }
                                        profilefield.Values = new List<ProfileFieldData>();
                                        profilefield.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                        profilefield.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                        profilefield.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                        profilefield.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                        // List-style nested tabs are chosen by exact name,
                                        // ignoring case, and fed the lists fetched earlier.
                                        // KeyName gives the id column in that list: "RecordID" for
                                        // most, "MsgNum" for email and empty for SMS. A list is
                                        // attached only when its source has at least one table.
                                        if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Last 10 Calls".ToUpper())
                                        {
                                            if (dt90.Tables.Count > 0)
                                            {
                                                profilefield.ds = dt90.Tables[0];
                                                profilefield.KeyName = "RecordID";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Pending Leads".ToUpper())
                                        {
                                            if (newdtss.Tables.Count > 0)
                                            {
                                                profilefield.ds = newdtss.Tables[0];
                                                profilefield.KeyName = "RecordID";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Matured".ToUpper())
                                        {
                                            if (newdtss.Tables.Count > 0)
                                            {
                                                profilefield.ds = newdtss.Tables[1];
                                                profilefield.KeyName = "RecordID";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Not Matured".ToUpper())
                                        {
                                            if (newdtss.Tables.Count > 0)
                                            {
                                                profilefield.ds = newdtss.Tables[2];
                                                profilefield.KeyName = "RecordID";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "EMAIL".ToUpper())
                                        {
                                            if (newdtsn.Tables.Count > 0)
                                            {
                                                profilefield.ds = newdtsn.Tables[0];
                                                profilefield.KeyName = "MsgNum";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "SMS".ToUpper())
                                        {
                                            if (newdtsnews.Tables.Count > 0)
                                            {
                                                profilefield.ds = newdtsnews.Tables[0];
                                                profilefield.KeyName = "";
                                            }
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Own Leads".ToUpper())
                                        {
                                            profilefield.ds = dtlastowncalls;
                                            profilefield.KeyName = "RecordID";
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Last 7 Days".ToUpper())
                                        {
                                            profilefield.ds = dtlast7days;
                                            profilefield.KeyName = "RecordID";
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Last 8-15 Days".ToUpper())
                                        {
                                            profilefield.ds = dtlast8to15days;
                                            profilefield.KeyName = "RecordID";
                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "More Than 15 Days".ToUpper())
                                        {
                                            profilefield.ds = dtlastmorethen15;
                                            profilefield.KeyName = "RecordID";
                                        }
                                        else if(profileobj.Tabname.ToUpper()== "REMINDERS")
                                        {
                                            string RemindHoursFilter = ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper();
                                            DataTable dtreminds = dtreminders.Clone();
                                            foreach (DataRow dtrw in dtreminders.Select("RemindHours='" + RemindHoursFilter + "'"))
                                            {
                                                dtreminds.ImportRow(dtrw);
                                            }
                                            profilefield.ds = dtreminds;
                                            profilefield.KeyName = "RecordID";
                                        }
                                        // dr3 collects the field definitions for this group and
                                        // nested tab that are not dynamic-print fields. InputType
                                        // narrows them further: "OTHERS" drops CHART and TABLE
                                        // fields, any other non-empty value keeps only fields of
                                        // that exact type (quote-doubled), and empty keeps them
                                        // all.
                                        DataTable dr3 = ds.Tables[2].Clone();
                                        if (myclass.InputType == null)
                                            myclass.InputType = "";
                                        if (myclass.InputType.ToUpper() == "OTHERS")
                                        {
                                            // These filters use profilefield.Nestedtab, which has
                                            // already been renamed to "Table" for IsTableDisplay
                                            // tabs. Such a tab therefore matches field rows whose
                                            // NestedTab is "Table", not its original name.
                                            foreach (DataRow dtrw2 in ds.Tables[2].Select("Groupname='" + profileobj.Tabname + "' and NestedTab='" + profilefield.Nestedtab + "' and IsUseforDynamicPrint=0 and fieldtype<>'CHART' and FieldType<>'TABLE'"))
                                            {
                                                dr3.ImportRow(dtrw2);
                                            }
                                        }
                                        else if (myclass.InputType.Length > 0)
                                        {
                                            foreach (DataRow dtrw2 in ds.Tables[2].Select("Groupname='" + profileobj.Tabname + "' and NestedTab='" + profilefield.Nestedtab + "' and IsUseforDynamicPrint=0 and fieldtype='" + myclass.InputType.Replace("'", "''") + "'"))
                                            {
                                                dr3.ImportRow(dtrw2);
                                            }
                                        }
                                        else
                                        {
                                            foreach (DataRow dtrw2 in ds.Tables[2].Select("Groupname='" + profileobj.Tabname + "' and NestedTab='" + profilefield.Nestedtab + "' and IsUseforDynamicPrint=0"))
                                            {
                                                dr3.ImportRow(dtrw2);
                                            }
                                        }
                                        // The rename to "File Upload" comes after the field
                                        // filters on purpose, so those filters still match the
                                        // nested tab's stored name.
                                        if(IsFileUpload)
                                            profilefield.Nestedtab = "File Upload";
                                        // Each dr3 row becomes one ProfileFieldData in this nested
                                        // tab, filled with its style, layout, value, buttons,
                                        // add-more rows, dependencies and nested structure.
                                        for (int l = 0; l < dr3.Rows.Count; l++)
                                        {
                                            ProfileFieldData profilefielda = new ProfileFieldData();
                                            bool IsReadonly = false;
                                            bool IsMandatory=false;
                                            bool.TryParse(dr3.Rows[l]["IsReadonly"].ToString(), out IsReadonly);
                                            bool.TryParse(dr3.Rows[l]["IsMandatory"].ToString(), out IsMandatory);
                                            bool IsCard = false;
                                            bool IsBold = false, IsItalic = false, IsUnderline = false;
                                            bool.TryParse(dr3.Rows[l]["MWidth"].ToString(), out IsCard);
                                            bool.TryParse(dr3.Rows[l]["IsBold"].ToString(), out IsBold);
                                            bool.TryParse(dr3.Rows[l]["IsItallic"].ToString(), out IsItalic);
                                            bool.TryParse(dr3.Rows[l]["IsUnderline"].ToString(), out IsUnderline);
                                            bool IsPDF = false;
                                            bool.TryParse(dr3.Rows[l]["IsPDF"].ToString(),out IsPDF);
                                            profilefielda.IsPDFCol= IsPDF;
                                            int PDFRownum=0, PDFColnum=0;
                                            int.TryParse(dr3.Rows[l]["PDFRownum"].ToString(), out PDFRownum);
                                            int.TryParse(dr3.Rows[l]["PDFColnum"].ToString(), out PDFColnum);
                                            profilefielda.PDFRownum = PDFRownum.ToString();
                                            profilefielda.PDFColnum = PDFColnum.ToString();
                                            profilefielda.PDFHeight = dr3.Rows[l]["PDFHeight"].ToString();
                                            profilefielda.PDFWidth = dr3.Rows[l]["PDFWidth"].ToString(); 
                                            profilefielda.Colname = dr3.Rows[l]["Colname"].ToString();
                                            profilefielda.Dbname = dr3.Rows[l]["Dbname"].ToString();
                                            profilefielda.FieldName = dr3.Rows[l]["FieldName"].ToString();
                                            profilefielda.ToolTip = dr3.Rows[l]["tooltip"].ToString();
                                            // bool.Parse, unlike the TryParse calls around it,
                                            // throws on an empty or non-boolean IsFieldNamePrint.
                                            // The value set here is replaced by the TryParse
                                            // result further down.
                                            profilefielda.IsFieldNamePrint = bool.Parse(dr3.Rows[l]["IsFieldNamePrint"].ToString());
                                            profilefielda.FieldType = dr3.Rows[l]["FieldType"].ToString();
                                            // CHART fields receive a fixed list of four quarterly
                                            // entries, each with two columns of literal values and
                                            // colours; nothing is read from ds for them.
                                            if(profilefielda.FieldType.ToUpper()=="CHART")
                                            {
                                                profilefielda.ChartData = new List<ChartDatum>();
                                                ChartDatum obj = new ChartDatum();
                                                obj.Name = "January-March";
                                                obj.Columns = new List<ChartColumn>();
                                                ChartColumn chartcol = new ChartColumn();
                                                chartcol.Colname = "Source 1";
                                                chartcol.Value = 100;
                                                chartcol.Color = "#ED3511";
                                                obj.Columns.Add(chartcol);
                                                ChartColumn chartcol1 = new ChartColumn();
                                                chartcol1.Colname = "Source 2";
                                                chartcol1.Value = 150;
                                                chartcol1.Color = "#E9ED11";
                                                obj.Columns.Add(chartcol1);
                                                profilefielda.ChartData.Add(obj);
                                                obj = new ChartDatum();
                                                obj.Name = "April-June";
                                                obj.Columns = new List<ChartColumn>();
                                                chartcol = new ChartColumn();
                                                chartcol.Colname = "Source 1";
                                                chartcol.Value = 120;
                                                chartcol.Color = "#ED3511";
                                                obj.Columns.Add(chartcol);
                                                chartcol1 = new ChartColumn();
                                                chartcol1.Colname = "Source 2";
                                                chartcol1.Value = 110;
                                                chartcol1.Color = "#E9ED11";
                                                obj.Columns.Add(chartcol1);
                                                profilefielda.ChartData.Add(obj);
                                                obj = new ChartDatum();
                                                obj.Name = "July-September";
                                                obj.Columns = new List<ChartColumn>();
                                                chartcol = new ChartColumn();
                                                chartcol.Colname = "Source 1";
                                                chartcol.Value = 150;
                                                chartcol.Color = "#ED3511";
                                                obj.Columns.Add(chartcol);
                                                chartcol1 = new ChartColumn();
                                                chartcol1.Colname = "Source 2";
                                                chartcol1.Value = 130;
                                                chartcol1.Color = "#E9ED11";
                                                obj.Columns.Add(chartcol1);
                                                profilefielda.ChartData.Add(obj);
                                                obj = new ChartDatum();
                                                obj.Name = "October-Decemeber";
                                                obj.Columns = new List<ChartColumn>();
                                                chartcol = new ChartColumn();
                                                chartcol.Colname = "Source 1";
                                                chartcol.Value = 180;
                                                chartcol.Color = "#ED3511";
                                                obj.Columns.Add(chartcol);
                                                chartcol1 = new ChartColumn();
                                                chartcol1.Colname = "Source 2";
                                                chartcol1.Value = 190;
                                                chartcol1.Color = "#E9ED11";
                                                obj.Columns.Add(chartcol1);
                                                profilefielda.ChartData.Add(obj);
                                            }
                                            // Timeline fields get their own copy of ds.Tables[21].
                                            // The type check is case-sensitive, so "timeline" in
                                            // lower case is not matched.
                                            if(profilefielda.FieldType == "TIMELINEV" || profilefielda.FieldType == "TIMELINE")
                                            {
                                                profilefielda.TimelineData= ds.Tables[21].Copy();
                                            }
                                            profilefielda.Rownum = int.Parse(dr3.Rows[l]["Rownum"].ToString());
                                            profilefielda.Colnum = int.Parse(dr3.Rows[l]["Colnum"].ToString());
                                            profilefielda.Moduleid = myclass.ModuleID;
                                            profilefielda.ValueType = dr3.Rows[l]["ValueType"].ToString();
                                            profilefielda.Tabname = dr3.Rows[l]["Tabname"].ToString();
                                            profilefielda.Width = dr3.Rows[l]["Width"].ToString();
                                            profilefielda.LabelDirection = dr3.Rows[l]["LabelDirection"].ToString();
                                            profilefielda.Height= dr3.Rows[l]["Height"].ToString();
                                            profilefielda.Align = dr3.Rows[l]["Align"].ToString();
                                            profilefielda.Bgcolor= dr3.Rows[l]["Bgcolor"].ToString();
                                            profilefielda.fontcolor = dr3.Rows[l]["fontcolor"].ToString();
                                            profilefielda.FontSize= dr3.Rows[l]["FontSize"].ToString();
                                            profilefielda.ClsIcon= dr3.Rows[l]["ClsIcon"].ToString();
                                            profilefielda.MWidth= dr3.Rows[l]["MWidth"].ToString();
                                            profilefielda.Linkmoduleid = dr3.Rows[l]["Linkmoduleid"].ToString();
                                            profilefielda.StructureModuleID = dr3.Rows[l]["StructureModuleID"].ToString();
                                            profilefielda.TextFontSize = dr3.Rows[l]["TextFontSize"].ToString();
                                            profilefielda.TextFontColor = dr3.Rows[l]["TextFontColor"].ToString();
                                            profilefielda.TextBgcolor = dr3.Rows[l]["TextBgcolor"].ToString();
                                            profilefielda.TextAlignment = dr3.Rows[l]["TextAlignment"].ToString();
                                            profilefielda.PopupHeight= dr3.Rows[l]["PopupHeight"].ToString();
                                            profilefielda.PopupWidth = dr3.Rows[l]["PopupWidth"].ToString();
                                            bool IsTextUnderLine = false, IsTextItalic=false, IsTextBold=false, IsReport=false,IsMarkasFilter=false;
                                            bool.TryParse(dr3.Rows[l]["IsReportcol"].ToString(),out IsReport);
                                            bool.TryParse(dr3.Rows[l]["Markasfilter"].ToString(),out IsMarkasFilter);
                                            bool.TryParse(dr3.Rows[l]["IsTextUnderLine"].ToString(), out IsTextUnderLine);
                                            bool.TryParse(dr3.Rows[l]["IsTextItalic"].ToString(), out IsTextItalic);
                                            bool.TryParse(dr3.Rows[l]["IsTextBold"].ToString(), out IsTextBold);
                                            profilefielda.IsTextBold=IsTextBold;
                                            profilefielda.IsTextItalic = IsTextItalic;
                                            profilefielda.IsTextUnderLine= IsTextUnderLine;
                                            profilefielda.IsReportCol= IsReport;
                                            profilefielda.MarkasFilter = IsMarkasFilter;
                                            profilefielda.ControlImageUrl = dr3.Rows[l]["ControlImageUrl"].ToString();
                                            profilefielda.ControlImageHeight= dr3.Rows[l]["ControlImageHeight"].ToString();
                                            profilefielda.ControlImageWidth = dr3.Rows[l]["ControlImageWidth"].ToString();
                                            profilefielda.IsCardApply =IsCard;
                                            profilefielda.CardAlign= dr3.Rows[l]["CardAlign"].ToString();
                                            profilefielda.CardRowspan = dr3.Rows[l]["CardRowspan"].ToString();
                                            profilefielda.CardColspan = dr3.Rows[l]["CardColspan"].ToString();
                                            profilefielda.CardRownum= dr3.Rows[l]["CardRownum"].ToString();
                                            profilefielda.CardColnum = dr3.Rows[l]["CardColnum"].ToString();
                                            profilefielda.CardBackgroundImg= dr3.Rows[l]["CardBackgroundImg"].ToString();
                                            profilefielda.CardBackgroundImgHeight = dr3.Rows[l]["CardBackgroundImgHeight"].ToString();
                                            profilefielda.CardBackgroundImgWidth = dr3.Rows[l]["CardBackgroundImgWidth"].ToString();
                                            profilefielda.ReadServername = dr3.Rows[l]["ReadServername"].ToString();
                                            profilefielda.ReadDbname = dr3.Rows[l]["ReadDbname"].ToString();
                                            profilefielda.ReadTabname = dr3.Rows[l]["ReadTabname"].ToString();
                                            profilefielda.ReadColname = dr3.Rows[l]["ReadColname"].ToString();
                                            profilefielda.IsBold = IsBold;
                                            profilefielda.IsItallic = IsItalic;
                                            profilefielda.IsUnderline = IsUnderline;
                                            // In module 291 every field carries the same five card
                                            // field ids.
                                            if (myclass.ModuleID == 291)
                                            {
                                                profilefielda.CardFields = new List<ButtonFieldsUpload>();
                                                ButtonFieldsUpload ff = new ButtonFieldsUpload();
                                                ff.FieldID = 366;
                                                ButtonFieldsUpload ff1 = new ButtonFieldsUpload();
                                                ff1.FieldID = 869;
                                                ButtonFieldsUpload ff2 = new ButtonFieldsUpload();
                                                ff2.FieldID = 380;
                                                ButtonFieldsUpload ff3 = new ButtonFieldsUpload();
                                                ff3.FieldID = 370;
                                                ButtonFieldsUpload ff4 = new ButtonFieldsUpload();
                                                ff4.FieldID = 373;
                                                profilefielda.CardFields.Add(ff);
                                                profilefielda.CardFields.Add(ff1);
                                                profilefielda.CardFields.Add(ff2);
                                                profilefielda.CardFields.Add(ff3);
                                                profilefielda.CardFields.Add(ff4);
                                            }
                                            profilefielda.IsReadonly = IsReadonly;
                                            profilefielda.IsMandatory = IsMandatory;
                                            // In module 280 each link gets the enquiry number
                                            // appended as a query parameter, for example
                                            // "page?Enquiryno=E17".
                                            if(myclass.ModuleID==280)
                                                profilefielda.Link = dr3.Rows[l]["linkurl"].ToString()+"?Enquiryno="+myclass.Enquiryno;
                                            else
                                                profilefielda.Link = dr3.Rows[l]["linkurl"].ToString();
                                            bool IsMainCOl = false, IsFormulaApply = false, IsSideDrawer = false, IsWatermarkPrint = false, IsFieldNamePrint = false, IsDefaultVisiblility = true, IsPopUpOpen = false;
                                            bool.TryParse(dr3.Rows[l]["IsMaincol"].ToString(), out IsMainCOl);
                                            bool.TryParse(dr3.Rows[l]["IsFormulaApply"].ToString(), out IsFormulaApply);
                                            bool.TryParse(dr3.Rows[l]["IsSideDrawer"].ToString(), out IsSideDrawer);
                                            bool.TryParse(dr3.Rows[l]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint);
                                            bool.TryParse(dr3.Rows[l]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint);
                                            bool.TryParse(dr3.Rows[l]["DefaultVisibility"].ToString(), out IsDefaultVisiblility);
                                            bool.TryParse(dr3.Rows[l]["IsPopUpOpen"].ToString(), out IsPopUpOpen);
                                            profilefielda.Fieldbgcolor = dr3.Rows[l]["Fieldbgcolor"].ToString();
                                            profilefielda.DefaultVisible = IsDefaultVisiblility;
                                            profilefielda.IsPopUpOpen = IsPopUpOpen;
                                            int iszindex = 0;
                                            int.TryParse(dr3.Rows[l]["zindex"].ToString(), out iszindex);
                                            profilefielda.Zindex = iszindex;
                                            // When a record row exists, its row 0 supplies the
                                            // value if the record has a column of that name.
                                            // Otherwise the value is searched in dss: the source
                                            // table whose name matches the field's Tabname,
                                            // ignoring case, gives row 0 of that column, or empty
                                            // when that table has no rows. When no record row
                                            // exists, the new-record defaults below apply instead.
                                            if (dtaddmoredata.Rows.Count > 0)
                                            {
                                                if (profilefielda.Colname.Length>0 && dtaddmoredata.Columns.Contains(profilefielda.Colname))
                                                    profilefielda.FieldValue = dtaddmoredata.Rows[0][profilefielda.Colname].ToString();
                                                else
                                                {
                                                    for (int j1 = 0; j1 < dss.Tables.Count; j1++)
                                                    {
                                                        if (dss.Tables[j1].TableName.ToUpper() == profilefielda.Tabname.ToUpper())
                                                        {
                                                            if (profilefielda.Colname.Length > 0) 
                                                            if (dss.Tables[j1].Columns.Contains(profilefielda.Colname))
                                                            {
                                                                if (dss.Tables[j1].Rows.Count > 0)
                                                                      profilefielda.FieldValue= dss.Tables[j1].Rows[0][profilefielda.Colname].ToString();
                                                                else
                                                                    profilefielda.FieldValue = "";
                                                        }
                                                        }

                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For a new record, a main-column field gets
                                                // MainColVal when that is already set. Otherwise,
                                                // for the listed modules, it gets a fresh
                                                // 11-character id made from the first characters of
                                                // UsingGuid() followed by RNGCharacterMask(). All
                                                // other modules get CreateIDModuleWise's RecordID.
                                                // The generated id is stored in MainColVal so later
                                                // main-column fields in this response show the same
                                                // id.
                                                if (IsMainCOl)
                                                {
                                                    if (MainColVal.Length > 0)
                                                        profilefielda.FieldValue = MainColVal;
                                                    else if (myclass.ModuleID == 292 || myclass.ModuleID == 290 || myclass.ModuleID == 289 || myclass.ModuleID == 339 || myclass.ModuleID == 325 || myclass.ModuleID == 341 || myclass.ModuleID == 342 || myclass.ModuleID == 345 || myclass.ModuleID == 343 || myclass.ModuleID == 80 || myclass.ModuleID == 296)
                                                    {
                                                        string myString = UsingGuid() + RNGCharacterMask();
                                                        // Substring(0, 11) throws if the two helpers
                                                        // together return fewer than 11 characters.
                                                        string myStringSubstr = myString.Substring(0, 11);
                                                        profilefielda.FieldValue = myStringSubstr;
                                                        MainColVal = myStringSubstr;
                                                    }
                                                    else
                                                    {
                                                        DataSet garr = new DataSet();
                                                        UserAuthentication objdk = new UserAuthentication();
                                                        // CreateIDModuleWise must return at least one table;
                                                        // when its first table has no rows, the field keeps
                                                        // whatever value it had.
                                                        garr = objdk.CreateIDModuleWise(myclass.ModuleID);
                                                        if(garr.Tables[0].Rows.Count>0)
                                                        {
                                                            profilefielda.FieldValue = garr.Tables[0].Rows[0]["RecordID"].ToString();
                                                            MainColVal = profilefielda.FieldValue;
                                                        }
                                                    }
                                                }
                                                // Rules are applied in this order. NUMERIC fields
                                                // that are still empty get "0". Fields whose column
                                                // is one of the listed user columns get the
                                                // requesting user id, even if a value was already
                                                // set. Any other empty field gets its DefaultValue.
                                                // The NUMERIC test is case-sensitive.
                                                if (profilefielda.FieldValue == null)
                                                    profilefielda.FieldValue = "";
                                                if (dr3.Rows[l]["ValueType"].ToString() == "NUMERIC" && profilefielda.FieldValue.Length == 0)
                                                    profilefielda.FieldValue = "0";
                                                else if (profilefielda.Colname.ToUpper() == "gst_verify_by".ToUpper() || profilefielda.Colname.ToUpper() == "CHECKER".ToUpper() || profilefielda.Colname.ToUpper() == "USERID".ToUpper() || profilefielda.Colname.ToUpper() == "CREATEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDED_BY".ToUpper() || profilefielda.Colname.ToUpper() == "emulatedby".ToUpper())
                                                    profilefielda.FieldValue = myclass.Userid;
                                                else if (profilefielda.FieldValue.Length == 0)
                                                    profilefielda.FieldValue = dr3.Rows[l]["DefaultValue"].ToString();
                                            }
                                            profilefielda.ServerName = dr3.Rows[l]["ServerName"].ToString();
                                            string formula = dr3.Rows[l]["formula"].ToString();
                                            if (formula.Contains("#"))
                                            {
                                                profilefielda.Formula = new List<Formulas>();
                                                string[] formulas = formula.Split('#');
                                                for (int j = 0; j < formulas.Length; j++)
                                                {
                                                    Formulas objformulas = new Formulas();
                                                    objformulas.label = formulas[j].ToString();
                                                    profilefielda.Formula.Add(objformulas);
                                                }
                                            }
                                            bool iscalcAPI = false;
                                            bool.TryParse(dr3.Rows[l]["iscalcapi"].ToString(), out iscalcAPI);
                                            profilefielda.IscalcapiCall = iscalcAPI;
                                            profilefielda.ParentIDFormula = dr3.Rows[l]["ParentIDFormula"].ToString();
                                            bool IsAPICall = false;
                                            bool.TryParse(dr3.Rows[l]["IsAPICall"].ToString(), out IsAPICall);
                                            // API-call fields get their own copy of ds.Tables[17]
                                            // as apifields. Method and URL come from the field row
                                            // in both branches, though the buttons loop below may
                                            // still change the method.
                                            if (IsAPICall)
                                            {
                                                DataTable apiftab = ds.Tables[17].Copy();
                                                profilefielda.IsAPICall = IsAPICall;
                                                profilefielda.APIMethod = dr3.Rows[l]["ApiMethod"].ToString();
                                                profilefielda.APIURL = dr3.Rows[l]["APIURL"].ToString();
                                                profilefielda.apifields = apiftab;

                                            }
                                            else
                                            {
                                                profilefielda.IsAPICall = IsAPICall;
                                                profilefielda.APIMethod = dr3.Rows[l]["ApiMethod"].ToString();
                                                profilefielda.APIURL = dr3.Rows[l]["APIURL"].ToString();
                                            }
                                            profilefielda.IsFormulaApply = IsFormulaApply;
                                            profilefielda.IsSideDrawer = IsSideDrawer;
                                            profilefielda.EditIconclass = dr3.Rows[l]["EditIconclass"].ToString();
                                            bool IsEdit=false;
                                            bool.TryParse(dr3.Rows[l]["IsEdit"].ToString(), out IsEdit);
                                            profilefielda.IsEdit=IsEdit;
                                            profilefielda.FieldID = dr3.Rows[l]["FieldID"].ToString();
                                            profilefielda.IsFieldNamePrint = IsFieldNamePrint;
                                            profilefielda.IsWatermarkPrint = IsWatermarkPrint;
                                            profilefielda.WatermarkText = dr3.Rows[l]["WatermarkText"].ToString();
                                            profilefielda.IsMainCol = IsMainCOl;
                                            profilefielda.IsConfirmCheck=true;
                                            // Field 564 is always linked to dependent field 565,
                                            // and field 1181 to field 1179. Field 1181 also posts
                                            // to the fixed endpoint unless its ValueType is CHECK,
                                            // in which case the URL is empty.
                                            if (profilefielda.FieldID == "564")
                                            {
                                                profilefielda.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                DependentFieldsUpload df = new DependentFieldsUpload();
                                                df.FieldID = 565;
                                                profilefielda.dependentFieldsUploads.Add(df);
                                            }
                                            if (profilefielda.FieldID == "1181")
                                            {
                                                profilefielda.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                DependentFieldsUpload df = new DependentFieldsUpload();
                                                df.FieldID = 1179;
                                                profilefielda.dependentFieldsUploads.Add(df);
                                                profilefielda.APIMethod = "POST";
                                                if(profilefielda.ValueType.ToUpper()=="CHECK")
                                                {
                                                    profilefielda.APIURL = "";
                                                }
                                                else
                                                {
                                                    profilefielda.APIURL = "https://logpanel.example/api/Login/PostDynamic";
                                                }
                                                
                                            }
                                            // Linked field ids and msgbox are collected as for the
                                            // tab controls. APIMethod is set to POST on every
                                            // pass, so whenever ds.Tables[13] has any rows, it
                                            // replaces the method read from the field row above.
                                            profilefielda.buttonFields = new List<ButtonFieldsUpload>();
                                            for (int j = 0; j < ds.Tables[13].Rows.Count; j++)
                                            {
                                                if (ds.Tables[13].Rows[j]["buttonid"].ToString() == profilefielda.FieldID)
                                                {
                                                    ButtonFieldsUpload objbuttonfield = new ButtonFieldsUpload();
                                                    objbuttonfield.FieldID = int.Parse(ds.Tables[13].Rows[j]["fieldid"].ToString());
                                                    profilefielda.buttonFields.Add(objbuttonfield);
                                                    profilefielda.msgbox = ds.Tables[13].Rows[j]["msgbox"].ToString();
                                                }
                                                profilefielda.APIMethod = "POST";
                                            }
                                            bool IsAddMore = false;
                                            bool.TryParse(dr3.Rows[l]["IsAddMore"].ToString(), out IsAddMore);
                                            profilefielda.IsAddMore = IsAddMore;
                                            // Add-more fields are matched to a group named by
                                            // Addmoregrpname, or by the field's Tabname when that
                                            // is empty. Their repeated values come from the
                                            // dsaddmore table for that group; when dsaddmore holds
                                            // no tables at all, the record rows themselves are
                                            // used.
                                            if (IsAddMore)
                                            {
                                                string AddMoreGrpname = "";
                                                if (dr3.Rows[l]["Addmoregrpname"].ToString().Length == 0)
                                                    AddMoreGrpname = profilefielda.Tabname;
                                                else
                                                    AddMoreGrpname = dr3.Rows[l]["Addmoregrpname"].ToString();
                                                profilefielda.AddMoreGroup = AddMoreGrpname;
                                                profilefielda.addmorevalues = new List<AddMoreValues>();
                                                if (dsaddmore.Tables.Count > 0)
                                                {
                                                    // index stays -1 when no add-more table's first row
                                                    // carries this group name; the field then gets no
                                                    // repeated values from dsaddmore.
                                                    int index = -1;
                                                    for (int i2 = 0; i2 < dsaddmore.Tables.Count; i2++)
                                                    {
                                                        if (dsaddmore.Tables[i2].Columns.Contains("AddmoreGroupname"))
                                                        {
                                                            if (dsaddmore.Tables[i2].Rows.Count > 0)
                                                            {
                                                                // Only row 0's group name is checked, which is
                                                                // enough because every row of an add-more result
                                                                // carries the same constant alias.
                                                                if (dsaddmore.Tables[i2].Rows[0]["AddmoreGroupname"].ToString().ToUpper() == profilefielda.AddMoreGroup.ToUpper())
                                                                {
                                                                    index = i2;
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    if (index != -1)
                                                    {
                                                        // Each row with a non-empty value for this column
                                                        // adds an entry whose ValIndex is the row number
                                                        // starting at 1. Rows with empty values are skipped,
                                                        // so ValIndex can have gaps, for example 1 and 3.
                                                        for (int i2 = 0; i2 < dsaddmore.Tables[index].Rows.Count; i2++)
                                                        {
                                                            DataTable dtaddmore = new DataTable();
                                                            dtaddmore = dsaddmore.Tables[index].Copy();
                                                            if (dtaddmore.Columns.Contains(profilefielda.Colname))
                                                            {
                                                                string FieldValue = dsaddmore.Tables[index].Rows[i2][profilefielda.Colname].ToString();
                                                                if (FieldValue.Length > 0)
                                                                {
                                                                    AddMoreValues objaddmore = new AddMoreValues();
                                                                    objaddmore.ValIndex = i2 + 1;
                                                                    objaddmore.FieldValue = dsaddmore.Tables[index].Rows[i2][profilefielda.Colname].ToString();
                                                                    // FieldID must be integer text here, or int.Parse
                                                                    // throws.
                                                                    objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                                    objaddmore.FieldName_N = profilefielda.FieldName;
                                                                    profilefielda.addmorevalues.Add(objaddmore);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    for (int i2 = 0; i2 < dtaddmoredata.Rows.Count; i2++)
                                                    {
                                                        // This path needs the field's column to exist in the
                                                        // record table, or the column lookup throws.
                                                        string FieldValue = dtaddmoredata.Rows[i2][profilefielda.Colname].ToString();
                                                        if (FieldValue.Length > 0)
                                                        {
                                                            AddMoreValues objaddmore = new AddMoreValues();
                                                            objaddmore.ValIndex = i2 + 1;
                                                            objaddmore.FieldValue = dtaddmoredata.Rows[i2][profilefielda.Colname].ToString();
                                                            objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                            objaddmore.FieldName_N = profilefielda.FieldName;
                                                            profilefielda.addmorevalues.Add(objaddmore);

                                                        }
                                                    }

                                                }
                                                // This loop runs once only when the record table has
                                                // no rows, starting at 0 and stopping before 1. It
                                                // adds an entry with ValIndex 1, holding "0" for
                                                // NUMERIC fields and empty text otherwise. The
                                                // condition looks only at the record table, so the
                                                // entry is added even when dsaddmore already
                                                // supplied values.
                                                for (int i2 = dtaddmoredata.Rows.Count; i2 < 1; i2++)
                                                {
                                                    AddMoreValues objaddmore = new AddMoreValues();
                                                    objaddmore.ValIndex = i2 + 1;
                                                    if (dr3.Rows[l]["ValueType"].ToString() == "NUMERIC")
                                                        objaddmore.FieldValue = "0";
                                                    else
                                                        objaddmore.FieldValue = "";
                                                    objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                    objaddmore.FieldName_N = profilefielda.FieldName;
                                                    profilefielda.addmorevalues.Add(objaddmore);
                                                }
                                            }
                                            // Side-drawer fields get JSON tags from
                                            // GetDynamicJsonField. Only USERID, FieldID and
                                            // ModuleID, matched ignoring case, are given values;
                                            // other tags keep an unset value, which adds as empty
                                            // text. Example: tags USERID and ModuleID give
                                            // {"USERID":"u1","ModuleID":"67"}, and with no tags
                                            // the result is {}.
                                            if (IsSideDrawer)
                                            {
                                                string newJsonx = "";
                                                profilefielda.jsonTags = new List<JsonTags>();
                                                DataTable dtjsonnames = new DataTable();
                                                dtjsonnames = objua.GetDynamicJsonField(myclass.ModuleID.ToString(), profilefielda.FieldID);
                                                for (int jso = 0; jso < dtjsonnames.Rows.Count; jso++)
                                                {
                                                    JsonTags js = new JsonTags();
                                                    js.Tagname = dtjsonnames.Rows[jso]["JsonTag"].ToString();
                                                    if (js.Tagname.ToUpper() == "USERID".ToUpper())
                                                        js.TagValue = myclass.Userid;
                                                    else if (js.Tagname.ToUpper() == "FieldID".ToUpper())
                                                        js.TagValue = profilefielda.FieldID;
                                                    else if (js.Tagname.ToUpper() == "ModuleID".ToUpper())
                                                        js.TagValue = myclass.ModuleID.ToString();
                                                    profilefielda.jsonTags.Add(js);
                                                    newJsonx = newJsonx+"\""+js.Tagname+"\":\""+js.TagValue+"\",";
                                                }
                                                // Removing the last character drops the trailing
                                                // comma left by the tag loop; an empty string is
                                                // left as it is.
                                                if (newJsonx.Length > 1)
                                                    newJsonx = newJsonx.Substring(0, newJsonx.Length-1);
                                                newJsonx = "{" + newJsonx + "}";
                                                profilefielda.NewJson = newJsonx;
                                            }
                                            profilefielda.DropDownSplitData = new List<Dropdownsplit>();
                                            // Each ds.Tables[8] row for this field adds a split
                                            // target (field id and index), and IsSplit is set once
                                            // any row matches. Both columns must be integer text.
                                            for (int j = 0; j < ds.Tables[8].Rows.Count; j++)
                                            {
                                                if (profilefielda.FieldID == ds.Tables[8].Rows[j]["fieldid"].ToString())
                                                {
                                                    Dropdownsplit objdropdownspit = new Dropdownsplit();
                                                    objdropdownspit.FieldID = int.Parse(ds.Tables[8].Rows[j]["printinfieldid"].ToString());
                                                    objdropdownspit.Index = int.Parse(ds.Tables[8].Rows[j]["printindex"].ToString());
                                                    profilefielda.DropDownSplitData.Add(objdropdownspit);
                                                    profilefielda.IsSplit = true;
                                                }
                                            }
                                            profilefielda.parentFields = new List<ParentFields1>();
                                            // Parent field ids come from ds.Tables[10] rows with
                                            // this module and field. The module id and field id
                                            // are compared as quoted text in the filter.
                                            if (ds.Tables[10].Rows.Count > 0)
                                            {
                                                DataTable dtstate1 = ds.Tables[10].Clone();
                                                foreach (DataRow dtrw in ds.Tables[10].Select("Moduleid='" + myclass.ModuleID + "' AND Fieldid='" + profilefielda.FieldID + "'"))
                                                {
                                                    dtstate1.ImportRow(dtrw);
                                                }
                                                for (int j4 = 0; j4 < dtstate1.Rows.Count; j4++)
                                                {
                                                    ParentFields1 p = new ParentFields1();
                                                    p.ParentID = int.Parse(dtstate1.Rows[j4]["ParentID"].ToString());
                                                    profilefielda.parentFields.Add(p);
                                                }
                                            }
                                            profilefielda.NestedStructure = new List<ProfileFields>();
                                            // TAB and ACCORDION fields get a nested structure from
                                            // GetAutoCallsNestedStructure: its table 1 lists the
                                            // nested tab names and table 0 the fields, grouped by
                                            // nestedtab. Nested fields are never main columns and
                                            // carry only basic layout. Their bool.Parse and
                                            // int.Parse calls throw on bad values.
                                            if (profilefielda.FieldType == "TAB" || profilefielda.FieldType == "ACCORDION")
                                            {
                                                UserAuthentication objupl = new UserAuthentication();
                                                DataSet newdsupl = new DataSet();
                                                newdsupl = objupl.GetAutoCallsNestedStructure(myclass.Userid, myclass.ModuleID, int.Parse(profilefielda.FieldID));
                                                if (newdsupl.Tables[0].Rows.Count > 0)
                                                {
                                                    for (int nstu = 0; nstu < newdsupl.Tables[1].Rows.Count; nstu++)
                                                    {
                                                        ProfileFields objn = new ProfileFields();
                                                        objn.Nestedtab = newdsupl.Tables[1].Rows[nstu]["NestedTab"].ToString();
                                                        objn.Values = new List<ProfileFieldData>();
                                                        DataTable dstab = newdsupl.Tables[0].Clone();
                                                        foreach (DataRow dtrw in newdsupl.Tables[0].Select("nestedtab='" + objn.Nestedtab + "'"))
                                                        {
                                                            dstab.ImportRow(dtrw);
                                                        }
                                                        for (int i1 = 0; i1 < dstab.Rows.Count; i1++)
                                                        {
                                                            ProfileFieldData mod = new ProfileFieldData();
                                                            mod.FieldID = dstab.Rows[i1]["Fieldid"].ToString();
                                                            mod.FieldName = dstab.Rows[i1]["FieldName"].ToString();
                                                            mod.FieldType = dstab.Rows[i1]["FieldType"].ToString();
                                                            mod.Rownum = int.Parse(dstab.Rows[i1]["ROWNUM"].ToString());
                                                            mod.Colnum = int.Parse(dstab.Rows[i1]["COLNUM"].ToString());
                                                            mod.Colname = dstab.Rows[i1]["Colname"].ToString();
                                                            mod.Dbname = dstab.Rows[i1]["dbname"].ToString();
                                                            mod.IsFieldNamePrint = bool.Parse(dstab.Rows[i1]["IsFieldNamePrint"].ToString());
                                                            mod.DefaultVisible = bool.Parse(dstab.Rows[i1]["DefaultVisibility"].ToString());
                                                            mod.IsMainCol = false;
                                                            mod.Moduleid = myclass.ModuleID;
                                                            mod.Height = dstab.Rows[i1]["Height"].ToString();
                                                            mod.Width = dstab.Rows[i1]["Width"].ToString();
                                                            objn.Values.Add(mod);
                                                        }
                                                        profilefielda.NestedStructure.Add(objn);
                                                    }
                                                }
                                            }
                                            profilefield.Values.Add(profilefielda);
                                        }
                                        // The nested tab is added to the group only after all its
                                        // fields are built.
                                        profileobj.Fields.Add(profilefield);
                                        // A balance nested tab is followed by eleven year tabs,
                                        // from the current April-to-March year down to ten years
                                        // earlier. Example: in March 2024 the current year is
                                        // 2023, so tabs 2023 to 2013 are added.
                                        if (Isnestedbalancedisplay)
                                        {
                                            int currentyear = 0;
                                            if (DateTime.Now.Month > 3)
                                            {
                                                currentyear = DateTime.Now.Year;
                                            }
                                            else
                                            {
                                                currentyear = DateTime.Now.AddYears(-1).Year;
                                            }
                                            for (int i = currentyear; i >= currentyear - 10; i--)
                                            {
                                                ProfileFields profilefields = new ProfileFields();
                                                profilefields.Nestedtab = i.ToString();
                                                profilefields.TabAliasName = i.ToString();
                                                profilefields.Values = new List<ProfileFieldData>();
                                                profilefields.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                                profilefields.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                                profilefields.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                                profilefields.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                                profilefields.Values = new List<ProfileFieldData>();
                                                DataTable dr2n = ds.Tables[2].Clone();
                                                // Year tabs use only the dynamic-print fields of
                                                // this group and nested tab. The filter uses
                                                // profilefield.Nestedtab after the renames to
                                                // "Table" or "File Upload".
                                                foreach (DataRow dtrw2 in ds.Tables[2].Select("Groupname='" + profileobj.Tabname + "' and NestedTab='" + profilefield.Nestedtab + "' and IsUseforDynamicPrint=1"))
                                                {
                                                    dr2n.ImportRow(dtrw2);

                                                }
                                                for (int l = 0; l < dr2n.Rows.Count; l++)
                                                {
                                                    ProfileFieldData profilefielda = new ProfileFieldData();
                                                    bool IsReadonly = false;
                                                    bool IsMandatory = false;
                                                    bool.TryParse(dr2n.Rows[l]["IsReadonly"].ToString(), out IsReadonly);
                                                    bool.TryParse(dr2n.Rows[l]["IsMandatory"].ToString(), out IsMandatory);
                                                    bool IsCard = false;
                                                    bool IsBold = false, IsItalic = false, IsUnderline = false;
                                                    bool.TryParse(dr2n.Rows[l]["MWidth"].ToString(), out IsCard);
                                                    bool.TryParse(dr2n.Rows[l]["IsBold"].ToString(), out IsBold);
                                                    bool.TryParse(dr2n.Rows[l]["IsItallic"].ToString(), out IsItalic);
                                                    bool.TryParse(dr2n.Rows[l]["IsUnderline"].ToString(), out IsUnderline);
                                                    profilefielda.EditIconclass = dr2n.Rows[l]["EditIconclass"].ToString();
                                                    bool IsEdit = false;
                                                    bool.TryParse(dr2n.Rows[l]["IsEdit"].ToString(), out IsEdit);
                                                    profilefielda.IsEdit = IsEdit;
                                                    profilefielda.Colname = dr2n.Rows[l]["Colname"].ToString();
                                                    profilefielda.Dbname = dr2n.Rows[l]["Dbname"].ToString();
                                                    profilefielda.FieldName = dr2n.Rows[l]["FieldName"].ToString();
                                                    profilefielda.ToolTip = dr2n.Rows[l]["tooltip"].ToString();
                                                    profilefielda.FieldType = dr2n.Rows[l]["FieldType"].ToString();
                                                    profilefielda.Rownum = int.Parse(dr2n.Rows[l]["Rownum"].ToString());
                                                    profilefielda.Colnum = int.Parse(dr2n.Rows[l]["Colnum"].ToString());
                                                    profilefielda.Moduleid = myclass.ModuleID;
                                                    profilefielda.ValueType = dr2n.Rows[l]["ValueType"].ToString();
                                                    profilefielda.Tabname = dr2n.Rows[l]["Tabname"].ToString();
                                                    profilefielda.Width = dr2n.Rows[l]["Width"].ToString();
                                                    profilefielda.LabelDirection = dr2n.Rows[l]["LabelDirection"].ToString();
                                                    profilefielda.Height = dr2n.Rows[l]["Height"].ToString();
                                                    profilefielda.Align = dr2n.Rows[l]["Align"].ToString();
                                                    profilefielda.Bgcolor = dr2n.Rows[l]["Bgcolor"].ToString();
                                                    profilefielda.fontcolor = dr2n.Rows[l]["fontcolor"].ToString();
                                                    profilefielda.FontSize = dr2n.Rows[l]["FontSize"].ToString();
                                                    profilefielda.ClsIcon = dr2n.Rows[l]["ClsIcon"].ToString();
                                                    profilefielda.MWidth = dr2n.Rows[l]["MWidth"].ToString();
                                                    profilefielda.Linkmoduleid = dr2n.Rows[l]["Linkmoduleid"].ToString();
                                                    profilefielda.StructureModuleID = dr2n.Rows[l]["StructureModuleID"].ToString();
                                                    profilefielda.TextFontSize = dr2n.Rows[l]["TextFontSize"].ToString();
                                                    profilefielda.TextFontColor = dr2n.Rows[l]["TextFontColor"].ToString();
                                                    profilefielda.TextBgcolor = dr2n.Rows[l]["TextBgcolor"].ToString();
                                                    profilefielda.TextAlignment = dr2n.Rows[l]["TextAlignment"].ToString();
                                                    profilefielda.PopupHeight = dr2n.Rows[l]["PopupHeight"].ToString();
                                                    profilefielda.PopupWidth = dr2n.Rows[l]["PopupWidth"].ToString();
                                                    bool IsTextUnderLine = false, IsTextItalic = false, IsTextBold = false, IsReport = false,IsMarkasFilter=false;
                                                    bool.TryParse(dr2n.Rows[l]["IsReportcol"].ToString(), out IsReport);
                                                    bool.TryParse(dr2n.Rows[l]["Markasfilter"].ToString(), out IsMarkasFilter);
                                                    bool.TryParse(dr2n.Rows[l]["IsTextUnderLine"].ToString(), out IsTextUnderLine);
                                                    bool.TryParse(dr2n.Rows[l]["IsTextItalic"].ToString(), out IsTextItalic);
                                                    bool.TryParse(dr2n.Rows[l]["IsTextBold"].ToString(), out IsTextBold);
                                                    profilefielda.IsTextBold = IsTextBold;
                                                    profilefielda.IsTextItalic = IsTextItalic;
                                                    profilefielda.IsTextUnderLine = IsTextUnderLine;
                                                    profilefielda.IsReportCol=IsReport;
                                                    profilefielda.MarkasFilter = IsMarkasFilter;
                                                    profilefielda.ControlImageUrl = dr2n.Rows[l]["ControlImageUrl"].ToString();
                                                    profilefielda.ControlImageHeight = dr2n.Rows[l]["ControlImageHeight"].ToString();
                                                    profilefielda.ControlImageWidth = dr2n.Rows[l]["ControlImageWidth"].ToString();
                                                    profilefielda.IsCardApply = IsCard;
                                                    profilefielda.CardAlign = dr2n.Rows[l]["CardAlign"].ToString();
                                                    profilefielda.CardRowspan = dr2n.Rows[l]["CardRowspan"].ToString();
                                                    profilefielda.CardColspan = dr2n.Rows[l]["CardColspan"].ToString();
                                                    profilefielda.CardRownum = dr2n.Rows[l]["CardRownum"].ToString();
                                                    profilefielda.CardColnum = dr2n.Rows[l]["CardColnum"].ToString();
                                                    profilefielda.CardBackgroundImg = dr2n.Rows[l]["CardBackgroundImg"].ToString();
                                                    profilefielda.CardBackgroundImgHeight = dr2n.Rows[l]["CardBackgroundImgHeight"].ToString();
                                                    profilefielda.CardBackgroundImgWidth = dr2n.Rows[l]["CardBackgroundImgWidth"].ToString();
                                                    profilefielda.ReadServername = dr2n.Rows[l]["ReadServername"].ToString();
                                                    profilefielda.ReadDbname = dr2n.Rows[l]["ReadDbname"].ToString();
                                                    profilefielda.ReadTabname = dr2n.Rows[l]["ReadTabname"].ToString();
                                                    profilefielda.ReadColname = dr2n.Rows[l]["ReadColname"].ToString();
                                                    profilefielda.IsBold = IsBold;
                                                    profilefielda.IsItallic = IsItalic;
                                                    profilefielda.IsUnderline = IsUnderline;
                                                    profilefielda.IsReadonly = IsReadonly;
                                                    profilefielda.IsMandatory = IsMandatory;
                                                    if (myclass.ModuleID == 280)
                                                        profilefielda.Link = dr2n.Rows[l]["linkurl"].ToString() + "?Enquiryno=" + myclass.Enquiryno;
                                                    else
                                                        profilefielda.Link = dr2n.Rows[l]["linkurl"].ToString();
                                                    bool IsMainCOl = false, IsFormulaApply = false, IsSideDrawer = false, IsWatermarkPrint = false, IsFieldNamePrint = false, IsDefaultVisiblility = true, IsPopUpOpen = false;
                                                    bool.TryParse(dr2n.Rows[l]["IsMaincol"].ToString(), out IsMainCOl);
                                                    bool.TryParse(dr2n.Rows[l]["IsFormulaApply"].ToString(), out IsFormulaApply);
                                                    bool.TryParse(dr2n.Rows[l]["IsSideDrawer"].ToString(), out IsSideDrawer);
                                                    bool.TryParse(dr2n.Rows[l]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint);
                                                    bool.TryParse(dr2n.Rows[l]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint);
                                                    bool.TryParse(dr2n.Rows[l]["DefaultVisibility"].ToString(), out IsDefaultVisiblility);
                                                    bool.TryParse(dr2n.Rows[l]["IsPopUpOpen"].ToString(), out IsPopUpOpen);
                                                    profilefielda.DefaultVisible = IsDefaultVisiblility;
                                                    profilefielda.IsPopUpOpen = IsPopUpOpen;
                                                    profilefielda.Fieldbgcolor = dr2n.Rows[l]["Fieldbgcolor"].ToString();
                                                    int iszindex = 0;
                                                    int.TryParse(dr2n.Rows[l]["zindex"].ToString(), out iszindex);
                                                    profilefielda.Zindex = iszindex;
                                                    // In year tabs, NUMERIC fields are set to "0" before
                                                    // anything else, so they never reach the balance
                                                    // lookup. Main-column fields are left with no value,
                                                    // and the listed user columns get the requesting
                                                    // user id.
                                                    if (dr2n.Rows[l]["ValueType"].ToString() == "NUMERIC")
                                                        profilefielda.FieldValue = "0";
                                                    else
                                                    {
                                                        if (IsMainCOl)
                                                        {}
                                                        else if (profilefielda.Colname.ToUpper() == "gst_verify_by".ToUpper() || profilefielda.Colname.ToUpper() == "CHECKER".ToUpper() || profilefielda.Colname.ToUpper() == "USERID".ToUpper() || profilefielda.Colname.ToUpper() == "CREATEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDED_BY".ToUpper())
                                                            profilefielda.FieldValue = myclass.Userid;
                                                        else if (Isnestedbalancedisplay)
                                                        {
                                                            DataTable dtyatra = new DataTable();
                                                            UserAuthentication objrp = new UserAuthentication();
                                                            // For the party behind the record, the balance query
                                                            // runs on the database for year i, with @CODE bound
                                                            // to the party code through GetPARTYVENData. When
                                                            // the party is not found the field keeps no value.
                                                            dtyatra = objrp.GetYatraname("", myclass.RecordID, "PARTY");
                                                            if (dtyatra.Rows.Count > 0)
                                                            {
                                                                string aldevex = dtyatra.Rows[0]["Aldevex"].ToString() + i.ToString();
                                                                string yatracode = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                                Query1 = "";
                                                                string MM_TYPE = "PARTY";
                                                                if (MM_TYPE.ToUpper() == "PARTY") Query1 = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_" + i + ",0) as Opening,PR.CS_OB_" + i + "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE),'0') AS AMOUNT from " + dtyatra.Rows[0]["Aldevex"].ToString() + ".DBO.PARTY PR where code=@CODE";
                                                                else if (MM_TYPE.ToUpper() == "VENDOR") Query1 = "SELECT PR.VN_VEN_COD as Code, PR.VN_COMPANY as Name,Isnull(PR.VN_OB_" + i + ",0) as Opening, PR.VN_OB_" + i + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS AMOUNT FROM " + dtyatra.Rows[0]["Aldevex"].ToString() + ".DBO.VENDOR PR WHERE  VN_VEN_COD=@CODE order by AMOUNT desc";
                                                                UserAuthentication newobj = new UserAuthentication();
                                                                DataTable newdtt = new DataTable();
                                                                newdtt = newobj.GetPARTYVENData(yatracode,Query1);
                                                                if (newdtt.Rows.Count > 0)
                                                                {
                                                                    // A field whose column the balance query does not
                                                                    // return is shown as "0"; a matching column, such as
                                                                    // Opening or AMOUNT, is copied from the first result
                                                                    // row.
                                                                    if (newdtt.Columns.Contains(profilefielda.Colname))
                                                                        profilefielda.FieldValue=newdtt.Rows[0][profilefielda.Colname].ToString();
                                                                    else
                                                                        profilefielda.FieldValue = "0";
                                                                }
                                                            }
                                                        }
                                                        else profilefielda.FieldValue = dr2n.Rows[l]["DefaultValue"].ToString();
                                                    }
                                                    profilefielda.ServerName = dr2n.Rows[l]["ServerName"].ToString();
                                                    string formula = dr2n.Rows[l]["formula"].ToString();
                                                    if (formula.Contains("#"))
                                                    {
                                                        profilefielda.Formula = new List<Formulas>();
                                                        string[] formulas = formula.Split('#');
                                                        for (int j = 0; j < formulas.Length; j++)
                                                        {
                                                            Formulas objformulas = new Formulas();
                                                            objformulas.label = formulas[j].ToString();
                                                            profilefielda.Formula.Add(objformulas);
                                                        }
                                                    }
                                                    bool iscalcAPI = false;
                                                    bool.TryParse(dr2n.Rows[l]["iscalcapi"].ToString(), out iscalcAPI);
                                                    profilefielda.IscalcapiCall = iscalcAPI;
                                                    profilefielda.ParentIDFormula = dr2n.Rows[l]["ParentIDFormula"].ToString();
                                                    profilefielda.IsFormulaApply = IsFormulaApply;
                                                    profilefielda.IsSideDrawer = IsSideDrawer;
                                                    profilefielda.FieldID = dr2n.Rows[l]["FieldID"].ToString();
                                                    profilefielda.IsFieldNamePrint = IsFieldNamePrint;
                                                    profilefielda.IsWatermarkPrint = IsWatermarkPrint;
                                                    profilefielda.WatermarkText = dr2n.Rows[l]["WatermarkText"].ToString();
                                                    profilefielda.IsMainCol = IsMainCOl;
                                                    profilefielda.IsConfirmCheck = true;
                                                    // Year-tab fields carry no buttons, splits or parent
                                                    // links; the lists are created empty rather than
                                                    // left null.
                                                    profilefielda.buttonFields = new List<ButtonFieldsUpload>();
                                                    profilefielda.DropDownSplitData = new List<Dropdownsplit>();
                                                    profilefielda.parentFields=new List<ParentFields1>();
                                                    profilefields.Values.Add(profilefielda);
                                                }
                                                profileobj.Fields.Add(profilefields);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Each ds.Tables[11] subtab becomes its own nested tab
                                        // built from the fields whose Groupname equals the subtab
                                        // name and whose NestedTab equals this nested tab. Unlike
                                        // the main path, there is no filter on
                                        // IsUseforDynamicPrint or InputType, and no check for
                                        // IsFileUpload or balance display.
                                        for (int j2 = 0; j2 < newAddmoreTabs.Rows.Count; j2++)
                                        {
                                            ProfileFields objnest = new ProfileFields();
                                            objnest.Nestedtab = ds.Tables[4].Rows[k]["NestedTab"].ToString();
                                            objnest.TabAliasName = objnest.Nestedtab;
                                            bool Isaddmore = false;
                                            bool.TryParse(ds.Tables[4].Rows[k]["IsAddmore"].ToString(), out Isaddmore);
                                            if(objnest.Nestedtab.ToUpper().Contains("ADD MORE"))
                                                objnest.IsAddMore = true;
                                            else
                                                objnest.IsAddMore = false;
                                            objnest.IsAddMore = Isaddmore;
                                            objnest.Values = new List<ProfileFieldData>();
                                            objnest.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                            objnest.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                            objnest.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                            objnest.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                            string Subtabname = newAddmoreTabs.Rows[j2]["Subtabname"].ToString();
                                            DataTable dr2 = ds.Tables[2].Clone();
                                            foreach (DataRow dtrw2 in ds.Tables[2].Select("Groupname='" + Subtabname + "' and NestedTab='" + ds.Tables[4].Rows[k]["NestedTab"].ToString() + "'"))
                                            {
                                                dr2.ImportRow(dtrw2);

                                            }
                                            for (int l = 0; l < dr2.Rows.Count; l++)
                                            {
                                                ProfileFieldData profilefielda = new ProfileFieldData();
                                                bool IsReadonly = false;
                                                bool IsMandatory = false;
                                                bool.TryParse(dr2.Rows[l]["IsReadonly"].ToString(), out IsReadonly);
                                                bool.TryParse(dr2.Rows[l]["IsMandatory"].ToString(), out IsMandatory);
                                                bool IsCard = false;
                                                bool IsBold = false, IsItalic = false, IsUnderline = false;
                                                bool.TryParse(dr2.Rows[l]["MWidth"].ToString(), out IsCard);
                                                bool.TryParse(dr2.Rows[l]["IsBold"].ToString(), out IsBold);
                                                bool.TryParse(dr2.Rows[l]["IsItallic"].ToString(), out IsItalic);
                                                bool.TryParse(dr2.Rows[l]["IsUnderline"].ToString(), out IsUnderline);
                                                bool IsPDF = false;
                                                bool.TryParse(dr2.Rows[l]["IsPDF"].ToString(), out IsPDF);
                                                profilefielda.IsPDFCol = IsPDF;
                                                int PDFRownum = 0, PDFColnum = 0;
                                                int.TryParse(dr2.Rows[l]["PDFRownum"].ToString(), out PDFRownum);
                                                int.TryParse(dr2.Rows[l]["PDFColnum"].ToString(), out PDFColnum);
                                                profilefielda.PDFRownum = PDFRownum.ToString();
                                                profilefielda.PDFColnum = PDFColnum.ToString();
                                                profilefielda.PDFHeight = dr2.Rows[l]["PDFHeight"].ToString();
                                                profilefielda.PDFWidth = dr2.Rows[l]["PDFWidth"].ToString();
                                                profilefielda.Colname = dr2.Rows[l]["Colname"].ToString();
                                                profilefielda.Dbname = dr2.Rows[l]["Dbname"].ToString();
                                                profilefielda.FieldName = dr2.Rows[l]["FieldName"].ToString();
                                                profilefielda.ToolTip = dr2.Rows[l]["tooltip"].ToString();
                                                profilefielda.EditIconclass = dr2.Rows[l]["EditIconclass"].ToString();
                                                bool IsEdit = false;
                                                bool.TryParse(dr2.Rows[l]["IsEdit"].ToString(), out IsEdit);
                                                profilefielda.IsEdit = IsEdit;
                                                profilefielda.FieldType = dr2.Rows[l]["FieldType"].ToString();
                                                profilefielda.Rownum = int.Parse(dr2.Rows[l]["Rownum"].ToString());
                                                profilefielda.Colnum = int.Parse(dr2.Rows[l]["Colnum"].ToString());
                                                profilefielda.Moduleid = myclass.ModuleID;
                                                profilefielda.ValueType = dr2.Rows[l]["ValueType"].ToString();
                                                profilefielda.Tabname = dr2.Rows[l]["Tabname"].ToString();
                                                profilefielda.LabelDirection = dr2.Rows[l]["LabelDirection"].ToString();
                                                profilefielda.Width = dr2.Rows[l]["Width"].ToString();
                                                profilefielda.Height = dr2.Rows[l]["Height"].ToString();
                                                profilefielda.Align = dr2.Rows[l]["Align"].ToString();
                                                profilefielda.Bgcolor = dr2.Rows[l]["Bgcolor"].ToString();
                                                profilefielda.fontcolor = dr2.Rows[l]["fontcolor"].ToString();
                                                profilefielda.FontSize = dr2.Rows[l]["FontSize"].ToString();
                                                profilefielda.ClsIcon = dr2.Rows[l]["ClsIcon"].ToString();
                                                bool IsTextUnderLine = false, IsTextItalic = false, IsTextBold = false, IsReport = false,IsMarkasFilter=false;
                                                bool.TryParse(dr2.Rows[l]["IsReportcol"].ToString(), out IsReport);
                                                bool.TryParse(dr2.Rows[l]["Markasfilter"].ToString(), out IsMarkasFilter);
                                                bool.TryParse(dr2.Rows[l]["IsTextUnderLine"].ToString(), out IsTextUnderLine);
                                                bool.TryParse(dr2.Rows[l]["IsTextItalic"].ToString(), out IsTextItalic);
                                                bool.TryParse(dr2.Rows[l]["IsTextBold"].ToString(), out IsTextBold);
                                                profilefielda.IsReportCol = IsReport;
                                                profilefielda.MarkasFilter= IsMarkasFilter;
                                                profilefielda.IsTextBold = IsTextBold;
                                                profilefielda.IsTextItalic = IsTextItalic;
                                                profilefielda.IsTextUnderLine = IsTextUnderLine;
                                                profilefielda.Linkmoduleid = dr2.Rows[l]["Linkmoduleid"].ToString();
                                                profilefielda.StructureModuleID = dr2.Rows[l]["StructureModuleID"].ToString();
                                                profilefielda.MWidth = dr2.Rows[l]["MWidth"].ToString();
                                                profilefielda.PopupHeight = dr2.Rows[l]["PopupHeight"].ToString();
                                                profilefielda.PopupWidth = dr2.Rows[l]["PopupWidth"].ToString();
                                                profilefielda.TextFontSize = dr2.Rows[l]["TextFontSize"].ToString();
                                                profilefielda.TextFontColor = dr2.Rows[l]["TextFontColor"].ToString();
                                                profilefielda.TextBgcolor = dr2.Rows[l]["TextBgcolor"].ToString();
                                                profilefielda.TextAlignment = dr2.Rows[l]["TextAlignment"].ToString();
                                                profilefielda.ControlImageUrl = dr2.Rows[l]["ControlImageUrl"].ToString();
                                                profilefielda.ControlImageHeight = dr2.Rows[l]["ControlImageHeight"].ToString();
                                                profilefielda.ControlImageWidth = dr2.Rows[l]["ControlImageWidth"].ToString();
                                                profilefielda.IsCardApply = IsCard;
                                                profilefielda.CardAlign = dr2.Rows[l]["CardAlign"].ToString();
                                                profilefielda.CardRowspan = dr2.Rows[l]["CardRowspan"].ToString();
                                                profilefielda.CardColspan = dr2.Rows[l]["CardColspan"].ToString();
                                                profilefielda.CardRownum = dr2.Rows[l]["CardRownum"].ToString();
                                                profilefielda.CardColnum = dr2.Rows[l]["CardColnum"].ToString();
                                                profilefielda.CardBackgroundImg = dr2.Rows[l]["CardBackgroundImg"].ToString();
                                                profilefielda.CardBackgroundImgHeight = dr2.Rows[l]["CardBackgroundImgHeight"].ToString();
                                                profilefielda.CardBackgroundImgWidth = dr2.Rows[l]["CardBackgroundImgWidth"].ToString();
                                                profilefielda.ReadServername = dr2.Rows[l]["ReadServername"].ToString();
                                                profilefielda.ReadDbname = dr2.Rows[l]["ReadDbname"].ToString();
                                                profilefielda.ReadTabname = dr2.Rows[l]["ReadTabname"].ToString();
                                                profilefielda.ReadColname = dr2.Rows[l]["ReadColname"].ToString();
                                                profilefielda.IsBold = IsBold;
                                                profilefielda.IsItallic = IsItalic;
                                                profilefielda.IsUnderline = IsUnderline;
                                                if (myclass.ModuleID == 291)
                                                {
                                                    profilefielda.CardFields = new List<ButtonFieldsUpload>();
                                                    ButtonFieldsUpload ff = new ButtonFieldsUpload();
                                                    ff.FieldID = 366;
                                                    ButtonFieldsUpload ff1 = new ButtonFieldsUpload();
                                                    ff1.FieldID = 869;
                                                    ButtonFieldsUpload ff2 = new ButtonFieldsUpload();
                                                    ff2.FieldID = 380;
                                                    ButtonFieldsUpload ff3 = new ButtonFieldsUpload();
                                                    ff3.FieldID = 370;
                                                    ButtonFieldsUpload ff4 = new ButtonFieldsUpload();
                                                    ff4.FieldID = 373;
                                                    profilefielda.CardFields.Add(ff);
                                                    profilefielda.CardFields.Add(ff1);
                                                    profilefielda.CardFields.Add(ff2);
                                                    profilefielda.CardFields.Add(ff3);
                                                    profilefielda.CardFields.Add(ff4);
                                                }

                                                bool iscalcAPI = false;
                                                bool.TryParse(dr2.Rows[l]["iscalcapi"].ToString(), out iscalcAPI);
                                                profilefielda.IscalcapiCall = iscalcAPI;
                                                profilefielda.ParentIDFormula = dr2.Rows[l]["ParentIDFormula"].ToString();
                                                profilefielda.IsReadonly = IsReadonly;
                                                profilefielda.IsMandatory = IsMandatory;
                                                if (myclass.ModuleID == 280)
                                                    profilefielda.Link = dr2.Rows[l]["linkurl"].ToString() + "?Enquiryno=" + myclass.Enquiryno;
                                                else
                                                    profilefielda.Link = dr2.Rows[l]["linkurl"].ToString();
                                                bool IsMainCOl = false, IsFormulaApply = false, IsSideDrawer = false, IsWatermarkPrint = false, IsFieldNamePrint = false, IsDefaultVisiblility = true, IsPopUpOpen = false;
                                                bool.TryParse(dr2.Rows[l]["IsMaincol"].ToString(), out IsMainCOl);
                                                bool.TryParse(dr2.Rows[l]["IsFormulaApply"].ToString(), out IsFormulaApply);
                                                bool.TryParse(dr2.Rows[l]["IsSideDrawer"].ToString(), out IsSideDrawer);
                                                bool.TryParse(dr2.Rows[l]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint);
                                                bool.TryParse(dr2.Rows[l]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint);
                                                bool.TryParse(dr2.Rows[l]["DefaultVisibility"].ToString(), out IsDefaultVisiblility);
                                                bool.TryParse(dr2.Rows[l]["IsPopUpOpen"].ToString(), out IsPopUpOpen);

                                                profilefielda.DefaultVisible = IsDefaultVisiblility;
                                                profilefielda.IsPopUpOpen = IsPopUpOpen;
                                                profilefielda.Fieldbgcolor = dr2.Rows[l]["Fieldbgcolor"].ToString();
                                                int iszindex = 0;
                                                int.TryParse(dr2.Rows[l]["zindex"].ToString(), out iszindex);
                                                profilefielda.Zindex = iszindex;
                                                // Value rules here differ from the main path. Saved
                                                // values come only from row 0 of the record table,
                                                // with no dss fallback. For a new record: NUMERIC
                                                // gives "0"; main columns get a random id only for
                                                // modules 292 and 339 and CreateIDModuleWise
                                                // otherwise; the user columns list is shorter;
                                                // anything else is empty.
                                                if (dtaddmoredata.Rows.Count > 0)
                                                {
                                                    if (profilefielda.Colname.Length>0 && dtaddmoredata.Columns.Contains(profilefielda.Colname))
                                                        profilefielda.FieldValue = dtaddmoredata.Rows[0][profilefielda.Colname].ToString();
                                                }
                                                else
                                                {
                                                    if (dr2.Rows[l]["ValueType"].ToString() == "NUMERIC")
                                                        profilefielda.FieldValue = "0";
                                                    else if (IsMainCOl)
                                                    {
                                                        // MainColVal is neither read nor updated here, so
                                                        // each main-column field on this path gets its own
                                                        // new id.
                                                        if (myclass.ModuleID == 292 || myclass.ModuleID == 339)
                                                        {
                                                            string myString = UsingGuid() + RNGCharacterMask();
                                                            string myStringSubstr = myString.Substring(0, 11);
                                                            profilefielda.FieldValue = myStringSubstr;
                                                        }
                                                        else
                                                        {
                                                            DataSet garr = new DataSet();
                                                            UserAuthentication objdk = new UserAuthentication();
                                                            garr = objdk.CreateIDModuleWise(myclass.ModuleID);
                                                            if (garr.Tables[0].Rows.Count > 0)
                                                            {
                                                                profilefielda.FieldValue = garr.Tables[0].Rows[0]["RecordID"].ToString();
                                                            }
                                                        }
                                                    }
                                                    else if (profilefielda.Colname.ToUpper() == "CHECKER".ToUpper() || profilefielda.Colname.ToUpper() == "USERID".ToUpper() || profilefielda.Colname.ToUpper() == "CREATEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDEDBY".ToUpper() || profilefielda.Colname.ToUpper() == "ADDED_BY".ToUpper())
                                                        profilefielda.FieldValue = myclass.Userid;
                                                    else
                                                        profilefielda.FieldValue = "";
                                                }
                                                profilefielda.ServerName = dr2.Rows[l]["ServerName"].ToString();
                                                string formula = dr2.Rows[l]["formula"].ToString();
                                                if (formula.Contains("#"))
                                                {
                                                    profilefielda.Formula = new List<Formulas>();
                                                    string[] formulas = formula.Split('#');
                                                    for (int j = 0; j < formulas.Length; j++)
                                                    {
                                                        Formulas objformulas = new Formulas();
                                                        objformulas.label = formulas[j].ToString();
                                                        profilefielda.Formula.Add(objformulas);
                                                    }
                                                }
                                                profilefielda.IsFormulaApply = IsFormulaApply;
                                                profilefielda.IsSideDrawer = IsSideDrawer;
                                                profilefielda.FieldID = dr2.Rows[l]["FieldID"].ToString();
                                                profilefielda.IsFieldNamePrint = IsFieldNamePrint;
                                                profilefielda.IsWatermarkPrint = IsWatermarkPrint;
                                                profilefielda.WatermarkText = dr2.Rows[l]["WatermarkText"].ToString();
                                                profilefielda.IsMainCol = IsMainCOl;
                                                if (profilefielda.FieldID == "564")
                                                {
                                                    profilefielda.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                    DependentFieldsUpload df = new DependentFieldsUpload();
                                                    df.FieldID = 565;
                                                    profilefielda.dependentFieldsUploads.Add(df);
                                                }
                                                // Unlike the main path, field 1181 here always posts
                                                // to the fixed endpoint, whatever its ValueType.
                                                if (profilefielda.FieldID == "1181")
                                                {
                                                    profilefielda.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                    DependentFieldsUpload df = new DependentFieldsUpload();
                                                    df.FieldID = 1179;
                                                    profilefielda.dependentFieldsUploads.Add(df);
                                                    profilefielda.APIMethod = "POST";
                                                    profilefielda.APIURL = "https://logpanel.example/api/Login/PostDynamic";
                                                }
                                                profilefielda.buttonFields = new List<ButtonFieldsUpload>();
                                                // The buttons loop sets POST and the fixed URL on
                                                // every pass. The API block just below then replaces
                                                // both with the field row's APIMethod and APIURL, so
                                                // on this path the row's own values always win.
                                                for (int j = 0; j < ds.Tables[13].Rows.Count; j++)
                                                {
                                                    if (ds.Tables[13].Rows[j]["buttonid"].ToString() == profilefielda.FieldID)
                                                    {
                                                        ButtonFieldsUpload objbuttonfield = new ButtonFieldsUpload();
                                                        objbuttonfield.FieldID = int.Parse(ds.Tables[13].Rows[j]["fieldid"].ToString());
                                                        profilefielda.buttonFields.Add(objbuttonfield);
                                                        profilefielda.msgbox = ds.Tables[13].Rows[j]["msgbox"].ToString();
                                                    }
                                                    profilefielda.APIMethod = "POST";
                                                    profilefielda.APIURL = "https://logpanel.example/api/Login/PostDynamic";
                                                }
                                                bool IsAPICall = false;
                                                bool.TryParse(dr2.Rows[l]["IsAPICall"].ToString(), out IsAPICall);
                                                if (IsAPICall)
                                                {
                                                    DataTable apiftab = ds.Tables[17].Copy();
                                                    profilefielda.IsAPICall = IsAPICall;
                                                    profilefielda.APIMethod = dr2.Rows[l]["APIMethod"].ToString();
                                                    profilefielda.APIURL = dr2.Rows[l]["APIURL"].ToString();
                                                    profilefielda.apifields = apiftab;

                                                }
                                                else
                                                {
                                                    profilefielda.IsAPICall = IsAPICall;
                                                    profilefielda.APIMethod = dr2.Rows[l]["APIMethod"].ToString();
                                                    profilefielda.APIURL = dr2.Rows[l]["APIURL"].ToString();
                                                }
                                                bool IsAddMore = false;
                                                bool.TryParse(dr2.Rows[l]["IsAddMore"].ToString(), out IsAddMore);
                                                profilefielda.IsAddMore = IsAddMore;
                                                if (IsAddMore)
                                                {
                                                    string AddMoreGrpname = "";
                                                    if (dr2.Rows[l]["Addmoregrpname"].ToString().Length == 0)
                                                        AddMoreGrpname = profilefielda.Tabname;
                                                    else
                                                        AddMoreGrpname = dr2.Rows[l]["Addmoregrpname"].ToString();
                                                    profilefielda.AddMoreGroup = AddMoreGrpname;
                                                    profilefielda.addmorevalues = new List<AddMoreValues>();
                                                    if (dsaddmore.Tables.Count > 0)
                                                    {
                                                        int index = -1;
                                                        for (int i2 = 0; i2 < dsaddmore.Tables.Count; i2++)
                                                        {
                                                            if (dsaddmore.Tables[i2].Columns.Contains("AddmoreGroupname"))
                                                            {
                                                                if (dsaddmore.Tables[i2].Rows.Count > 0)
                                                                {
                                                                    if (dsaddmore.Tables[i2].Rows[0]["AddmoreGroupname"].ToString().ToUpper() == profilefielda.AddMoreGroup.ToUpper())
                                                                    {
                                                                        index = i2;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (index != -1)
                                                        {
                                                            // Every row of the group's add-more table adds an
                                                            // entry, empty values included, and a missing column
                                                            // gives empty text. The count of entries therefore
                                                            // always equals the row count, unlike the main path.
                                                            for (int jj = 0; jj < dsaddmore.Tables[index].Rows.Count; jj++)
                                                            {
                                                                AddMoreValues objaddmore = new AddMoreValues();
                                                                objaddmore.ValIndex = jj + 1;
                                                                objaddmore.FieldValue = dsaddmore.Tables[index].Columns.Contains(profilefielda.Colname) ? dsaddmore.Tables[index].Rows[jj][profilefielda.Colname].ToString() : "";
                                                                objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                                objaddmore.FieldName_N = profilefielda.FieldName;
                                                                profilefielda.addmorevalues.Add(objaddmore);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int jj = 0; jj < dtaddmoredata.Rows.Count; jj++)
                                                        {
                                                            AddMoreValues objaddmore = new AddMoreValues();
                                                            objaddmore.ValIndex = jj + 1;
                                                            objaddmore.FieldValue = dtaddmoredata.Rows[jj][profilefielda.Colname].ToString();
                                                            objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                            objaddmore.FieldName_N = profilefielda.FieldName;
                                                            profilefielda.addmorevalues.Add(objaddmore);
                                                        }
                                                    }
                                                    // As in the main path, this adds one default entry
                                                    // with ValIndex 1 only when the record table is
                                                    // empty.
                                                    for (int jj = dtaddmoredata.Rows.Count; jj < 1; jj++)
                                                    {
                                                        AddMoreValues objaddmore = new AddMoreValues();
                                                        objaddmore.ValIndex = jj + 1;
                                                        if (dr2.Rows[l]["ValueType"].ToString() == "NUMERIC")
                                                            objaddmore.FieldValue = "0";
                                                        else
                                                            objaddmore.FieldValue = "";
                                                        objaddmore.FieldID_N = int.Parse(profilefielda.FieldID);
                                                        objaddmore.FieldName_N = profilefielda.FieldName;
                                                        profilefielda.addmorevalues.Add(objaddmore);
                                                    }
                                                }
                                                if (IsSideDrawer)
                                                {
                                                    string newJsonx = "";
                                                    profilefielda.jsonTags = new List<JsonTags>();
                                                    DataTable dtjsonnames = new DataTable();
                                                    dtjsonnames = objua.GetDynamicJsonField(myclass.ModuleID.ToString(), profilefielda.FieldID);
                                                    for (int jso = 0; jso < dtjsonnames.Rows.Count; jso++)
                                                    {
                                                        JsonTags js = new JsonTags();
                                                        js.Tagname = dtjsonnames.Rows[jso]["JsonTag"].ToString();
                                                        if (js.Tagname.ToUpper() == "USERID".ToUpper())
                                                            js.TagValue = myclass.Userid;
                                                        else if (js.Tagname.ToUpper() == "FieldID".ToUpper())
                                                            js.TagValue = profilefielda.FieldID;
                                                        else if (js.Tagname.ToUpper() == "ModuleID".ToUpper())
                                                            js.TagValue = myclass.ModuleID.ToString();
                                                        profilefielda.jsonTags.Add(js);
                                                        newJsonx = newJsonx + "\"" + js.Tagname + "\":\"" + js.TagValue + "\",";
                                                    }
                                                    if (newJsonx.Length > 1)
                                                        newJsonx = newJsonx.Substring(0, newJsonx.Length - 1);
                                                    newJsonx = "{" + newJsonx + "}";
                                                    profilefielda.NewJson = newJsonx;
                                                }
                                                profilefielda.DropDownSplitData = new List<Dropdownsplit>();
                                                for (int j = 0; j < ds.Tables[8].Rows.Count; j++)
                                                {
                                                    if (profilefielda.FieldID == ds.Tables[8].Rows[j]["fieldid"].ToString())
                                                    {
                                                        Dropdownsplit objdropdownspit = new Dropdownsplit();
                                                        objdropdownspit.FieldID = int.Parse(ds.Tables[8].Rows[j]["printinfieldid"].ToString());
                                                        objdropdownspit.Index = int.Parse(ds.Tables[8].Rows[j]["printindex"].ToString());
                                                        profilefielda.DropDownSplitData.Add(objdropdownspit);
                                                        profilefielda.IsSplit = true;
                                                    }
                                                }
                                                profilefielda.parentFields = new List<ParentFields1>();
                                                if (ds.Tables[10].Rows.Count > 0)
                                                {
                                                    DataTable dtstate1 = ds.Tables[10].Clone();
                                                    foreach (DataRow dtrw in ds.Tables[10].Select("Moduleid='" + myclass.ModuleID + "' AND Fieldid='" + profilefielda.FieldID + "'"))
                                                    {
                                                        dtstate1.ImportRow(dtrw);
                                                    }
                                                    for (int j4 = 0; j4 < dtstate1.Rows.Count; j4++)
                                                    {
                                                        ParentFields1 p = new ParentFields1();
                                                        p.ParentID = int.Parse(dtstate1.Rows[j4]["ParentID"].ToString());
                                                        profilefielda.parentFields.Add(p);
                                                    }
                                                }
                                                objnest.Values.Add(profilefielda);
                                            }
                                            profileobj.Fields.Add(objnest);
                                        }
                                    }
                                }
                            }
                        }
                        // For the group whose Groupseq is "1", a nested tab named after the
                        // record's Lead_type is added with no fields, when the record row has that
                        // column.
                        if (ds.Tables[3].Rows[grp]["Groupseq"].ToString().ToUpper() == "1")
                        {
                            if (dtaddmoredata.Rows.Count > 0)
                            {
                                if (dtaddmoredata.Columns.Contains("Lead_Type"))
                                {
                                    ProfileFields profilefield = new ProfileFields();
                                    profilefield.Nestedtab = dtaddmoredata.Rows[0]["Lead_type"].ToString();
                                    profilefield.TabAliasName = profilefield.Nestedtab;
                                    profilefield.Values = new List<ProfileFieldData>();
                                    profileobj.Fields.Add(profilefield);
                                }
                            }
                        }
                        // The same list of add-more group names from ds.Tables[9] is attached to
                        // every group.
                        profileobj.addmoregroupslist = new List<AddMoreGroupsList>();
                        for (int j = 0; j < ds.Tables[9].Rows.Count; j++)
                        {
                            AddMoreGroupsList objadd = new AddMoreGroupsList();
                            objadd.Groupname=ds.Tables[9].Rows[j]["Addmoregroup"].ToString();
                            profileobj.addmoregroupslist.Add(objadd);
                        }
                        profileresponse.Data.Add(profileobj);
                    }
                }
                // Uploaded files come from table 1, including rows merged in from the Upload
                // field's source table near the top of the method.
                profileresponse.UserUploadedFiles = new List<UserFiles>(); ;
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    UserFiles uf = new UserFiles();
                    uf.Type = ds.Tables[1].Rows[i]["Type"].ToString();
                    uf.FileLink = ds.Tables[1].Rows[i]["FileLink"].ToString();
                    uf.Filename = ds.Tables[1].Rows[i]["Filename"].ToString();
                    uf.Uploadedon = ds.Tables[1].Rows[i]["creationdate"].ToString();
                    uf.AccuracyPer = ds.Tables[1].Rows[i]["AccuracyPer"].ToString();
                    uf.Status = ds.Tables[1].Rows[i]["Status"].ToString();
                    profileresponse.UserUploadedFiles.Add(uf);
                }
                // A single fixed Approve table button is always returned, linked to the Filename
                // column.
                profileresponse.tablebuttons = new List<TableButtons>();
                TableButtons tb = new TableButtons();
                tb.ButtonName = "Approve";
                tb.columnnames = new List<ColList>();
                ColList c = new ColList();
                c.Colname = "Filename";
                tb.columnnames.Add(c);
                profileresponse.tablebuttons.Add(tb);
                // An extra UserFiles entry carrying only the allowed file types from ds.Tables[6]
                // is added last. The list is therefore one longer than the file rows, and its last
                // entry holds no file data.
                UserFiles uf1 = new UserFiles();
                uf1.fileTypes = new List<FileType>();
                for (int i = 0; i < ds.Tables[6].Rows.Count; i++)
                {
                    FileType ft = new FileType();
                    ft.FileTypeName = ds.Tables[6].Rows[i]["filetype"].ToString();
                    uf1.fileTypes.Add(ft);
                }
                profileresponse.UserUploadedFiles.Add(uf1);
            }
            else
            {
                // On a user id mismatch the response carries only this message, with every list
                // left unset.
                profileresponse.ErrorMsg = "Invalid Userid Please Check the Userid";
            }
                JSONresult = JsonConvert.SerializeObject(profileresponse, Formatting.Indented);
            // Web API serializes profileresponse itself, and the status is 201 Created for both
            // success and mismatch, so clients must check ErrorMsg to tell them apart.
            return Request.CreateResponse(HttpStatusCode.Created, profileresponse);
        }
    }
}
