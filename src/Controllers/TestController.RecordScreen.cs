/*
 * Builds the whole screen description for one record of a configurable module. It checks the
 * posted user id against the authenticated name and decrypts the request when encryption is on. It
 * then works out which record to show and calls GetAutoCalls, whose DataSet holds the layout,
 * field definitions, buttons and data sources in tables addressed by position. From these it
 * builds a UserProfileNewResponse of outer groups, nested tabs and fields, taking each field's
 * value from the record row, from extra per-table queries, from newly generated ids for new
 * records, or from configured defaults. Some module ids add dialer, lead-list, ledger and
 * yearly-balance data, and the finished response is serialized to JSON and encrypted when the
 * setting asks for it.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
       
        /// <summary>
        /// The Authorize attribute splits this list on commas and trims each entry, and a caller
        /// needs any one of the roles. Callers who are not authenticated, or who hold none of the
        /// roles, are turned away before the body runs, so User.Identity below is always an
        /// authenticated identity.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/AutoCall")]
        public HttpResponseMessage AutoCall(CommonCls myclass, int ModelModuleID = 0)
        {

            // The cast throws InvalidCastException if the current identity is not a
            // ClaimsIdentity. Its Name is the value the posted Userid must match before any data
            // is read.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> Role = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // ds receives the multi-table result of GetAutoCalls. tblUserTable collects one result
            // table per distinct table name from the dynamic add-more step, and fields missing
            // from the main record later look up their values there by Tabname.
            DataSet ds = new DataSet();
            DataSet tblUserTable = new DataSet();
            // ToString on a missing app setting throws NullReferenceException, so the
            // Isallapiencrypt key must exist in configuration. The request is decrypted only when
            // the value is exactly YES. The response check at the end upper-cases the value first,
            // so there "yes" also counts.
            string Isallapiencrypt = System.Configuration.ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (Isallapiencrypt == "YES")
            {
                // In encrypted mode only EncryptedData matters. Decryptapidata turns it into JSON
                // text that replaces myclass entirely, so any plain fields posted alongside it are
                // dropped.
                string Data = Decryptapidata(myclass.EncryptedData);
                myclass = JsonConvert.DeserializeObject<CommonCls>(Data);
            }
            // myres is filled step by step and serialized at the end whether or not the user check
            // passes. On a mismatch it carries only ErrorMsg and its default values.
            UserProfileNewResponse myres = new UserProfileNewResponse();
            string Jsonstring;

            // Both sides are upper-cased, so the posted user id must equal the authenticated name
            // apart from case. A null Userid throws here. Everything down to the file-type list
            // runs only when the ids match.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // myadmin is the data-access object behind most lookups in this method. A second
                // instance, myhp, runs the add-more and remote-record queries, and some branches
                // create their own short-lived instances.
                UserAuthentication myadmin = new UserAuthentication();
               
                // ValueType is set to an empty string when missing, so the ToUpper comparison
                // below cannot throw on a null.
                if (myclass.ValueType == null) myclass.ValueType = "";
                // EncKey is the passphrase written into the DecryptByPassPhrase expressions built
                // for encrypted columns in the dynamic add-more queries. It is read once here and
                // reused for every such column.
                string Enckey = System.Configuration.ConfigurationManager.AppSettings["EncKey"];

                // Two fixed page sizes go out with every response, with width and height as
                // strings: A4 at 595 by 841 and A3 at 841 by 1190. A3's width equals A4's height
                // because an A3 sheet is two A4 sheets side by side.
                myres.pdfsizes = new List<PDFSizes>();
                PDFSizes pszcls = new PDFSizes();
                pszcls.PageHeight = "841";
                pszcls.PageWidth = "595";
                pszcls.PageType = "A4";
                myres.pdfsizes.Add(pszcls);
                pszcls = new PDFSizes();
                pszcls.PageHeight = "1190";
                pszcls.PageWidth = "841";
                pszcls.PageType = "A3";
                myres.pdfsizes.Add(pszcls);

                // NEXT or PREVIOUS, in any case, asks GetNext_Previous for the neighbouring record
                // of the same module. The current RecordID is replaced only when the first
                // returned row has a non-empty RecordID. Otherwise the posted id is kept and the
                // same record is built again.
                if (myclass.ValueType.ToUpper() == "NEXT" || myclass.ValueType.ToUpper() == "PREVIOUS")
                {
                    DataTable dsrecordid = myadmin.GetNext_Previous(myclass.ModuleID,myclass.RecordID,myclass.ValueType);
                    if (dsrecordid.Rows.Count > 0)
                    {
                        if (dsrecordid.Rows[0]["RecordID"].ToString().Length > 0) myclass.RecordID = dsrecordid.Rows[0]["RecordID"].ToString();
                    }
                }
                // For module 292, an eight-character RecordID is treated as a bill number. The
                // header table is searched on LtdBlivNo or bill_no, and the FLT_HeaderID of the
                // first match becomes the record id. Without a match the eight-character value is
                // used as it is. RecordID must not be null here, because Length is read directly.
                if(myclass.RecordID.Length==8 && myclass.ModuleID==292)
                {
                    // QuoteSqlText doubles any single quote in the id so it stays inside the
                    // quoted literal. The same quoted value is used for both columns.
                    string Querystr = "select top(1)FLT_HeaderID FROM PTS_B2B.DBO.T_FLT_Header WHERE LtdBlivNo='" + QuoteSqlText(myclass.RecordID) + "' OR bill_no='" + QuoteSqlText(myclass.RecordID) + "'";
                    DataTable paging = new DataTable();
                    paging = myadmin.GetBlivseries(Querystr);
                    if (paging.Rows.Count > 0)
                        myclass.RecordID = paging.Rows[0]["FLT_HeaderID"].ToString();

                }
                // An empty RecordID becomes "0", which the rest of the method reads as a new
                // record. The add-more queries then look for empty keys, Updateid stays empty, and
                // main-column fields receive generated ids.
                if (myclass.RecordID == "") myclass.RecordID = "0";
                // Every table below is read by position. As used here: 0 main record, 1 uploaded
                // files, 2 field definitions, 3 outer groups, 4 nested tabs, 5 key column per
                // table, 6 file types, 7 column display names, 8 dropdown splits, 9 add-more
                // groups, 10 parent fields, 11 sub-tabs, 12 add-more tables, 13 button-to-field
                // links, 14 table data or bill, 15 bar buttons, 16 bar fields, 17 API fields, 18
                // visibility rows, 19 dynamic add-more sources, 20 file column map, 21 logs, 22
                // dialer login, 23 default table data, 24 outer settings, 25 table buttons.
                ds = myadmin.GetAutoCalls(myclass.Userid, myclass.ModuleID, myclass.RecordID, ModelModuleID);
                // These two names do not change how the tables are read here, because every access
                // below goes through the index.
                ds.Tables[0].TableName = "UserDetails";
                ds.Tables[1].TableName = "UserFiles";
                string ViciUser = "";
                string Vicipass = "";
                string phonelogin = "";
                string phonepass = "";
                // Only the first row of table 22 is read. Through ToString a NULL cell becomes an
                // empty string, so missing values and an empty table both leave the four dialer
                // credentials empty, and the module 67 address below is built with blanks.
                if (ds.Tables[22].Rows.Count > 0)
                {
                    ViciUser = ds.Tables[22].Rows[0]["ViciUser"].ToString();
                    Vicipass = ds.Tables[22].Rows[0]["Vicipass"].ToString();
                    phonelogin = ds.Tables[22].Rows[0]["phonelogin"].ToString();
                    phonepass = ds.Tables[22].Rows[0]["phonepass"].ToString();

                }

                // MainCol is the key column name from the first row of table 5. Besides being
                // returned, it is passed to GetLastTenCalls for module 67.
                if (ds.Tables[5].Rows.Count > 0) myres.MainCol = ds.Tables[5].Rows[0]["Colname"].ToString();

                // Table 24 must hold at least one row. Its first row supplies the bar button
                // colour here and the popup and side-drawer settings after the loop. An empty
                // table throws IndexOutOfRangeException at the next line.
                DataTable tabouterbuttons = new DataTable();
                tabouterbuttons = ds.Tables[24];
                myres.Barbuttonbgcolor = tabouterbuttons.Rows[0]["Barbuttonbgcolor"].ToString();
                myres.Tablebuttoncss = new List<Tableouterbuttonscss>();
                // Each row of table 25 becomes one table-button style. int.Parse and bool.Parse
                // are strict: ButtonID must be an integer and visibility must read True or False
                // in any case, which is what a SQL bit column gives through ToString. Anything
                // else, including NULL, throws, unlike the TryParse calls elsewhere that fall back
                // to false.
                for (int j = 0; j < ds.Tables[25].Rows.Count; j++)
                {
                    Tableouterbuttonscss tabcss = new Tableouterbuttonscss();

                    tabcss.Buttonname = ds.Tables[25].Rows[j]["Buttonname"].ToString();
                    tabcss.buttoncolor = ds.Tables[25].Rows[j]["buttoncolor"].ToString();
                    tabcss.buttonfontcolor = ds.Tables[25].Rows[j]["buttonfontcolor"].ToString();
                    tabcss.buttonfontname = ds.Tables[25].Rows[j]["buttonfontname"].ToString();
                    tabcss.buttonfontsize = ds.Tables[25].Rows[j]["buttonfontsize"].ToString();
                    tabcss.ButtonID = int.Parse(ds.Tables[25].Rows[j]["ButtonID"].ToString());
                    tabcss.buttonshape = ds.Tables[25].Rows[j]["buttonshape"].ToString();
                    tabcss.ButtonURL = ds.Tables[25].Rows[j]["ButtonURL"].ToString();
                    tabcss.visibility = bool.Parse(ds.Tables[25].Rows[j]["visibility"].ToString());

                    tabcss.buttonFields = new List<ButtonFieldsUpload>();
                    // A button's linked fields are all rows of table 13 whose buttonid text equals
                    // this ButtonID. The match is on strings, so "7" and "07" differ. Example:
                    // rows (buttonid 7, fieldid 12) and (7, 15) give button 7 the field list 12,
                    // 15 in table order.
                    for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                    {
                        if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == tabcss.ButtonID.ToString())
                        {
                            ButtonFieldsUpload tbtflds = new ButtonFieldsUpload();
                            tbtflds.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                            tabcss.buttonFields.Add(tbtflds);
                        }
                    }
                    myres.Tablebuttoncss.Add(tabcss);
                }
                // TryParse leaves pops and sides false for any text other than True or False,
                // including NULL, which reads as an empty string.
                bool pops = false, sides = false;
                bool.TryParse(tabouterbuttons.Rows[0]["IsPopup"].ToString(), out pops);
                bool.TryParse(tabouterbuttons.Rows[0]["IsSidedrawer"].ToString(), out sides);
                myres.popupdrawersettings = new Popup_Drawer();
                myres.popupdrawersettings.popheight = tabouterbuttons.Rows[0]["popupheight"].ToString();
                myres.popupdrawersettings.popupwidth = tabouterbuttons.Rows[0]["popupwidth"].ToString();
                myres.popupdrawersettings.Pos_Trans = tabouterbuttons.Rows[0]["Position_Transition"].ToString();
                myres.popupdrawersettings.IsPopup = pops;
                myres.popupdrawersettings.IsSidedrawer = sides;
                // Module 67 gets an embedded dialer page. Its address is built from the four login
                // values read from table 22 plus fixed campaign and session parameters, and the
                // values are placed into the query string as they are.
                if (myclass.ModuleID == 67)
                {
                    myres.IframeURL = "https://dialer.callcenter.example/agc/vicidial.php?relogin=YES&session_epoch=1580115277&session_id=8600061&session_name=1580115274_610112861720&VD_login=" + ViciUser + "&VD_campaign=AIRBULK&phone_login=" + phonelogin + "&phone_pass=" + phonepass + "&VD_pass=" + Vicipass + "&LOGINvarONE=&LOGINvarTWO=&LOGINvarTHREE=&LOGINvarFOUR=&LOGINvarFIVE=";

                }

                // Only when the procedure returned no uploaded files does the code look for them
                // in the module's own table. Otherwise table 1 is used unchanged for the file list
                // at the end.
                if (ds.Tables[1].Rows.Count == 0)
                {
                    //2. Fetching internal files data
                    DataTable dt1 = new DataTable();
                    dt1 = ds.Tables[2].Clone();
                    // Clone copies only table 2's schema, and ImportRow copies each matching row
                    // into it. Only the server, database and table of the first Upload field are
                    // used below, so all upload fields of a module are expected to live in that
                    // one table.
                    foreach (DataRow yc in ds.Tables[2].Select("FieldType='Upload'"))
                        dt1.ImportRow(yc);
                    DataTable paging = new DataTable();
                    // paging starts empty. If no key column is found below it stays empty, and
                    // merging it into table 1 adds nothing.
                    paging.Reset();

                    if (dt1.Rows.Count > 0)
                    {
                        string dbname = dt1.Rows[0]["dbname"].ToString();
                        string ServerName = dt1.Rows[0]["servername"].ToString();
                        string Tabname = dt1.Rows[0]["tabname"].ToString();
                        string Querystr = "select ";
                        string Maincol = "";
                        // Table 20 maps the response's file columns to columns of the module
                        // table. The row flagged IsMain gives the key column and is not selected.
                        // A row with no mapped column yields an empty string under its file name.
                        // Example: rows Filename→DocName, Type→(none) and an IsMain row build
                        // "select [DocName] as Filename,'' as Type,".
                        for (int j = 0; j < ds.Tables[20].Rows.Count; j++)
                        {
                            string FileColname = ds.Tables[20].Rows[j]["FileColname"].ToString();
                            string Mappedcolname = ds.Tables[20].Rows[j]["MappedColname"].ToString();
                            bool Ismaincol = false;
                            bool.TryParse(ds.Tables[20].Rows[j]["IsMain"].ToString(), out Ismaincol);
                            if (Ismaincol)
                            {
                                Maincol = Mappedcolname;
                            }
                            else
                            {
                                if (Mappedcolname.Length == 0) Querystr += "'' as " + FileColname + ",";
                                else Querystr += "[" + Mappedcolname + "] as " + FileColname + ",";
                            }

                        }
                        // Removes the trailing comma left after the last column. At least one
                        // non-main row in table 20 is needed for a column list to remain.
                        Querystr = Querystr.Substring(0, Querystr.Length - 1);
                        // The key column is written without brackets, and the record id goes
                        // separately to getdatafromquery as @value. Example: database D, table T
                        // and key Key give "... from [D].dbo.[T] where Key=@value". With no IsMain
                        // row Maincol stays empty and the query is skipped.
                        Querystr += " from [" + dbname + "].dbo.[" + Tabname + "] where " + Maincol + "=@value";
                        if (Maincol.Length > 0) paging = myadmin.getdatafromquery(Querystr, myclass.RecordID, ServerName);
                        // Merge appends the fetched rows to table 1, so the file loop near the end
                        // reads them like files the procedure returned. The aliases from table 20
                        // should match table 1's column names, such as Filename and Type, for the
                        // values to land in the columns that loop reads.
                        ds.Tables[1].Merge(paging);
                    }

                }

                //For Faq
                DataSet dsFaq = new DataSet();
                // The FAQ set is fetched with argument 0 on every call, whatever the module. The
                // tables are renamed because Json.NET writes a DataSet as an object keyed by table
                // name, so FaqTypes and FaqData become the JSON property names of myres.dsfaq.
                dsFaq = myadmin.DisplayFaq(0);
                dsFaq.Tables[0].TableName = "FaqTypes";
                dsFaq.Tables[1].TableName = "FaqData";
                myres.dsfaq = dsFaq;
                //till here for Faq

                //3.for getting data from dynamic addmore
                for (int j = 0; j < ds.Tables[19].Rows.Count; j++)
                {
                    DataTable dt1 = new DataTable();
                    dt1.Reset();
                    // Each row of table 19 names a server, database and table that hold fields
                    // outside the main record. The field definitions of table 2 for that table are
                    // collected, and one query keyed by the record id reads their columns, so
                    // later fields can find values by table name.
                    string dbname = ds.Tables[19].Rows[j]["dbname"].ToString();
                    string ServerName = ds.Tables[19].Rows[j]["servername"].ToString();
                    string Tabname = ds.Tables[19].Rows[j]["tabname"].ToString();
                    DataTable tb1 = ds.Tables[2].Clone();
                    // A definition row is taken only when its server, database and table name all
                    // equal this table 19 row.
                    foreach (DataRow yc in ds.Tables[2].Select("servername='" + ServerName + "' and dbname='" + dbname + "' and tabname='" + Tabname + "'"))
                        tb1.ImportRow(yc);
                    string Querystr = "select ";
                    for (int m = 0; m < tb1.Rows.Count; m++)
                    {
                        bool Isencrypted = false;
                        bool.TryParse(tb1.Rows[m]["IsEncrypted"].ToString(), out Isencrypted);
                        string colname = tb1.Rows[m]["Colname"].ToString();
                        string fieldtype = tb1.Rows[m]["FieldType"].ToString();
                        // Fields without a column name and BUTTON fields are left out of the
                        // select list. Example for an encrypted column PAN: CONVERT(nVARCHAR(max),
                        // DecryptByPassPhrase('<EncKey>', cast([PAN] AS VARBINARY(MAX)))) as
                        // [PAN]. The decrypted text keeps the original column name, so the value
                        // lookup by Colname still finds it.
                        if (colname.Length > 0 && fieldtype.ToUpper() != "BUTTON")
                        {
                            if (Isencrypted)
                                Querystr += "CONVERT(nVARCHAR(max), DecryptByPassPhrase('" + Enckey + "', cast([" + colname + "] AS VARBINARY(MAX)))) as [" + colname + "],";
                            else
                                Querystr += colname + ",";
                        }

                    }
                    // Removes the trailing comma. The where column is table 19's own Colname, in
                    // brackets, and it is compared with @value, which getdatafromquery binds to
                    // the record id on the named server.
                    Querystr = Querystr.Substring(0, Querystr.Length - 1);
                    Querystr += " from [" + dbname + "].dbo.[" + Tabname + "] where [" + ds.Tables[19].Rows[j]["Colname"].ToString() + "]=@value";
                    dt1 = myadmin.getdatafromquery(Querystr, myclass.RecordID, ServerName);

                    // Results are stored in tblUserTable under the table name. When two table 19
                    // rows share a table name, only the first result is kept, even if they point
                    // at different servers or databases. A copy is stored rather than dt1 itself.
                    if (tblUserTable.Tables.Contains(ds.Tables[19].Rows[j]["tabname"].ToString()))
                    {
                    }
                    else
                    {
                        DataTable tempdt = new DataTable();
                        tempdt = dt1.Copy();
                        tempdt.TableName = ds.Tables[19].Rows[j]["tabname"].ToString();
                        tblUserTable.Tables.Add(tempdt);
                    }
                }
                //Till here

                DataTable addmorefolders = new DataTable();
                // Table 18 holds the visibility rows that later decide which groups and nested
                // tabs are shown. When the result has 18 or fewer tables, addmorefolders stays an
                // empty table with no columns.
                if (ds.Tables.Count > 18)
                    addmorefolders = ds.Tables[18];


                //4. Getting the data from Own Database
                DataTable db1 = new DataTable();
                // Table 7 maps database column names (dbcolname) to display names (UIColname). It
                // is used only to rename the columns of the module 67 lead lists.
                db1 = ds.Tables[7];
                DataTable ownDB1 = new DataTable();
                ownDB1.Reset();
                // mdswithdiffservers collects one result table per row of table 12, in the same
                // order. The add-more value lookups later search it by its AddmoreGroupname
                // column, and module 301 uses its first table as the main record.
                DataSet mdswithdiffservers = new DataSet();


                // Each row of table 12 names a server, database, table and optional ADDMOREGRPNAME
                // whose rows feed repeatable add-more fields. Unlike the one-row reads above,
                // these results may hold many rows per record.
                DataTable mycols = ds.Tables[12];
                UserAuthentication myhp = new UserAuthentication();
                string Str = "";


                string MaincolName = "";
                // MaincolName is seeded from the first key row, but the loop below overwrites it
                // for every table, either with the matching key column or with an empty string.
                if (ds.Tables[5].Rows.Count > 0) MaincolName = ds.Tables[5].Rows[0]["colname"].ToString();
                for (int i = 0; i < mycols.Rows.Count; i++)
                {
                    DataTable dt1 = ds.Tables[2].Clone();
                    // Collects this table's field definitions from table 2 by matching server,
                    // database and table name, as in the dynamic add-more step.
                    foreach (DataRow yc in ds.Tables[2].Select("Servername='" + mycols.Rows[i]["Servername"].ToString() + "' and dbname='" + mycols.Rows[i]["dbname"].ToString() + "' and tabname='" + mycols.Rows[i]["tabname"].ToString() + "'"))
                        dt1.ImportRow(yc);

                    int cf = 0;
                    // Finds the key column for this table by comparing table names without regard
                    // to case. cf records whether a match was found, so the name can be cleared
                    // when none was. Example: table 5 rows (Orders, OrderNo) and (Items, ItemNo)
                    // give the Items table the key ItemNo.
                    for (int j = 0; j < ds.Tables[5].Rows.Count; j++)
                    {
                        if (ds.Tables[5].Rows[j]["tabname"].ToString().ToUpper() == mycols.Rows[i]["tabname"].ToString().ToUpper())
                        {
                            MaincolName = ds.Tables[5].Rows[j]["colname"].ToString();
                            cf = 1;
                            break;
                        }
                    }

                    if (cf == 0) MaincolName = "";


                    bool IsEncrypted = false;
                    Str = "SELECT ";

                    
                    // Builds the select list from this table's definitions, skipping BUTTON and
                    // CARD types. The first definition row's column is written as Distinct(col).
                    // In SQL, DISTINCT applies to the whole selected row, so identical rows
                    // collapse into one. If the first row is a button or card, no DISTINCT is
                    // written.
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                       
                        if (dt1.Rows[j]["fieldtype"].ToString().ToUpper() != "BUTTON" && dt1.Rows[j]["fieldtype"].ToString().ToUpper() != "CARD")
                        {
                            if (j == 0)
                                Str = Str + " Distinct(" + dt1.Rows[j]["colname"].ToString() + "),";
                            else
                                Str = Str + dt1.Rows[j]["colname"].ToString() + ",";

                            // When any selected column is named MODULEID, IsEncrypted is set and
                            // the query is later limited to rows of the current module. Here the
                            // flag only drives that module filter.
                            if (dt1.Rows[j]["colname"].ToString().ToUpper() == "MODULEID")
                                IsEncrypted = true;
                        }
                       
                    }
                    // The group name defaults to the table name when ADDMOREGRPNAME is blank. It
                    // is written into each result row as a literal column, so the field loops can
                    // tell which result belongs to which add-more group.
                    string AddmoreGroupname = "";
                    if (mycols.Rows[i]["ADDMOREGRPNAME"].ToString().Length == 0)
                        AddmoreGroupname = mycols.Rows[i]["tabname"].ToString();
                    else
                        AddmoreGroupname = mycols.Rows[i]["ADDMOREGRPNAME"].ToString();

                    // The column list already ends with a comma, so the literal completes it.
                    // Example: group Items gives "..., 'Items' as AddmoreGroupname from ...".
                    Str = Str+"'"+AddmoreGroupname+"' as AddmoreGroupname ";

                    // For a new record (RecordID "0") or a table without a key column, rows with
                    // an empty, NULL or '0' key are read. Otherwise the rows whose key equals the
                    // quoted record id are read. Example: key ItemNo and record 45 give "where
                    // (ItemNo='45')".
                    if (MaincolName.Length == 0 || myclass.RecordID == "0")
                    {
                        Str = Str + " from [" + mycols.Rows[i]["dbname"].ToString() + "].dbo.[" + mycols.Rows[i]["tabname"].ToString() + "] where (" + MaincolName + "='' or " + MaincolName + " is null or "+ MaincolName + "='0')";
                    }

                    else
                    {
                        Str = Str + " from [" + mycols.Rows[i]["dbname"].ToString() + "].dbo.[" + mycols.Rows[i]["tabname"].ToString() + "] where (" + MaincolName + "='" + QuoteSqlText(myclass.RecordID) + "')";
                    }
                    // ModuleID is an int, so it goes in as digits inside quotes, for example "AND
                    // Moduleid='67'".
                    if (IsEncrypted) Str = Str + " AND Moduleid='" + myclass.ModuleID + "'";

                    DataTable temptble = new DataTable();
                    // GetQueryData runs the query on the named server, with the name upper-cased.
                    // The result is added to the DataSet in table 12's order, so indexes in
                    // mdswithdiffservers follow the rows of table 12. DataTableCollection.Add
                    // throws if the returned table already belongs to another DataSet.
                    temptble = myhp.GetQueryData(Str, "", mycols.Rows[i]["Servername"].ToString().ToUpper());
                    mdswithdiffservers.Tables.Add(temptble);
                    temptble = myhp.GetDataFromQuery(Str, "", "");
                }
                //till here


                //2.  OLD Code its for External Databases

                if (myclass.ModuleID == 301)
                {
                    // Picks the row set that acts as the main record. Module 301 takes the first
                    // add-more result. When table 0 has an OtherServer column, the record is read
                    // from the remote database that table 0 names. Otherwise table 0 itself is the
                    // record. Every field value below reads row 0 of ownDB1.
                    ownDB1 = mdswithdiffservers.Tables[0];
                }
                else if (ds.Tables[0].Columns.Contains("OtherServer"))
                {
                    // The first row of table 0 names the remote database, server, table and key
                    // column. Select * returns every column, so fields can match their values by
                    // column name later.
                    string RemoteDB = ds.Tables[0].Rows[0]["Dbname"].ToString();
                    string ServerName = ds.Tables[0].Rows[0]["Servername"].ToString();
                    string tablename = ds.Tables[0].Rows[0]["Tabname"].ToString();
                    string Maincol = ds.Tables[0].Rows[0]["Colname"].ToString();
                    string connstr = "";
                    string Querystr = "Select * from " + RemoteDB + ".dbo." + tablename + " where " + Maincol + "='" + QuoteSqlText(myclass.RecordID) + "'";
                    // Only DLF and CLOUD2 map to configured connection strings, and DLF uses the
                    // Fino entry. Any other server name passes an empty connection string to
                    // GetDataFromQuery, which then decides where the query runs.
                    if (ServerName.ToUpper() == "DLF") connstr = ConfigurationManager.ConnectionStrings["Fino"].ConnectionString;
                    else if (ServerName.ToUpper() == "CLOUD2") connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                    ownDB1 = myhp.GetDataFromQuery(Querystr, connstr, "");
                }
                else
                    ownDB1 = ds.Tables[0];


                // Module 309 falls back to the BROKER table when no main record row was found. The
                // query aliases its columns to the names the field definitions use and supplies
                // fixed values such as BROKER, ACTIVE and '0'. The record id is bound as @value.
                if (myclass.ModuleID == 309 && ownDB1.Rows.Count == 0)
                {
                    string Querystr = "SELECT sup_id,codename AS sup_airline,code AS sup_login_id,'' AS airline_code, 'BROKER' AS airline_type";
                    Querystr = Querystr + ",company AS sup_name,branch, entry_date AS  sup_add_date, entry_by AS  add_by,address,cnrn_person_cntc AS sup_phone,cnrn_person_email AS sup_email,'ACTIVE' AS status";
                    Querystr = Querystr + ",PartyCode AS vendor_code,Accountno,ifsccode,nameonbank,Bankname,Company,dbname,panno,nameonpan,Pancateg,GSTNumber AS GSTnum";
                    Querystr = Querystr + ",propname,clientcompanyname,'0' AS tempamt,'' AS duedate,BANKVERIFIED,PANVERIFIED,GSTVERIFIED,'' AS fromdate,'' AS todate,'' AS billno";
                    Querystr = Querystr + ",EmailSentBranchWise,RenewalBodyMessage,PaymentBodyMessage,MisBodyMessage,FooterRenewalMessage,FooterPaymentMessage,FooterMisBodyMessage";
                    Querystr = Querystr + ",SupplierType,domainlist";
                    Querystr = Querystr + " FROM INSURANCE.DBO.BROKER where sup_id=@value";

                    ownDB1 = myhp.getdatafromquery(Querystr, myclass.RecordID, "");
                }

                // barbuttons is created for every module. Module 67 is also marked as a socket
                // client with a fixed hub address.
                myres.barbuttons = new List<BarButtons>();
                if (myclass.ModuleID == 67)
                {
                    myres.IsSocketCall = true;
                    myres.SocketURL = "wss://vicisocket.callcenter.example/NumberHub";
                }
                // Each row of table 15 becomes a bar button. The style flags use TryParse and fall
                // back to false, but ButtonID uses int.Parse and must be an integer.
                for (int j = 0; j < ds.Tables[15].Rows.Count; j++)
                {
                    bool bold = false, underline = false, italic = false;
                    bool.TryParse(ds.Tables[15].Rows[j]["IsBold"].ToString(), out bold);
                    bool.TryParse(ds.Tables[15].Rows[j]["IsItalic"].ToString(), out italic);
                    bool.TryParse(ds.Tables[15].Rows[j]["IsUnderline"].ToString(), out underline);

                    BarButtons barbttn = new BarButtons();

                    barbttn.BarButtonCls = ds.Tables[15].Rows[j]["iconclass"].ToString();
                    barbttn.BarButtonName = ds.Tables[15].Rows[j]["buttontext"].ToString();
                    barbttn.BarbuttonURL = ds.Tables[15].Rows[j]["APIURL"].ToString();
                    barbttn.ButtonID = int.Parse(ds.Tables[15].Rows[j]["ButtonID"].ToString());
                    barbttn.PopupHeight = ds.Tables[15].Rows[j]["PopupHeight"].ToString();
                    barbttn.PopupWidth = ds.Tables[15].Rows[j]["PopupWidth"].ToString();
                    barbttn.Bgcolor = ds.Tables[15].Rows[j]["Bgcolor"].ToString();
                    barbttn.FontColor = ds.Tables[15].Rows[j]["FontColor"].ToString();
                    barbttn.FontName = ds.Tables[15].Rows[j]["FontName"].ToString();
                    barbttn.FontSize = ds.Tables[15].Rows[j]["FontSize"].ToString();
                    barbttn.IsBold = bold;
                    barbttn.IsItalic = italic;
                    barbttn.IsUnderline = underline;
                    // PopupWidth is read from the same column more than once, so the value is the
                    // same each time.
                    barbttn.PopupWidth = ds.Tables[15].Rows[j]["PopupWidth"].ToString();
                    barbttn.PopupWidth = ds.Tables[15].Rows[j]["PopupWidth"].ToString();
                    barbttn.IsShow = true;
                    barbttn.buttonFields = new List<ButtonFieldsUpload>();
                    barbttn.ValueType = ds.Tables[15].Rows[j]["Valuetype"].ToString();
                    // Linked fields come from the table 13 rows whose buttonid matches. APIURL is
                    // set inside this loop on every pass, so a button gets an APIURL only when
                    // table 13 has at least one row, and CHECK buttons get an empty one.
                    for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                    {
                        if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == barbttn.ButtonID.ToString())
                        {
                            ButtonFieldsUpload buttonfields = new ButtonFieldsUpload();
                            buttonfields.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                            barbttn.buttonFields.Add(buttonfields);
                        }
                        if (barbttn.ValueType.ToUpper() == "CHECK") barbttn.APIURL = "";
                        else barbttn.APIURL = "https://logpanel.callcenter.example/api/Login/PostDynamic";

                    }
                    // Every bar button uses POST, whatever table 15 says.
                    barbttn.APIMethod = "POST";
                    myres.barbuttons.Add(barbttn);
                }
                myres.BarButtons1 = new List<ProfileFieldData>();

                DataTable tbb = new DataTable();
                tbb = ds.Tables[16];

                // Each row of table 16 becomes a ProfileFieldData in BarButtons1. The mapping
                // mirrors the table 2 field definitions, but no FieldValue is looked up for these
                // entries.
                for (int k = 0; k < tbb.Rows.Count; k++)
                {
                    ProfileFieldData prf = new ProfileFieldData();

                    bool Isreadonly = false, Ismandatory = false;
                    bool.TryParse(tbb.Rows[k]["IsReadonly"].ToString(), out Isreadonly);
                    bool.TryParse(tbb.Rows[k]["IsMandatory"].ToString(), out Ismandatory);

                    bool Mwidth = false, Bold = false, Setunderline = false, Italic = false, IsReportcol = false;
                    // MWidth is parsed as a flag and copied to IsCardApply, while its raw text is
                    // also copied to prf.MWidth.
                    bool.TryParse(tbb.Rows[k]["MWidth"].ToString(), out Mwidth);
                    bool.TryParse(tbb.Rows[k]["IsBold"].ToString(), out Bold);
                    bool.TryParse(tbb.Rows[k]["IsItallic"].ToString(), out Italic);
                    bool.TryParse(tbb.Rows[k]["IsUnderline"].ToString(), out Setunderline);

                    prf.Colname = tbb.Rows[k]["Colname"].ToString();
                    prf.Dbname = tbb.Rows[k]["Dbname"].ToString();
                    prf.FieldName = tbb.Rows[k]["FieldName"].ToString();
                    prf.ToolTip = tbb.Rows[k]["tooltip"].ToString();
                    prf.FieldType = tbb.Rows[k]["FieldType"].ToString();
                    // Rownum and Colnum use int.Parse, so a blank or non-numeric grid position
                    // throws. The other numeric-looking columns are copied as strings.
                    prf.Rownum = int.Parse(tbb.Rows[k]["Rownum"].ToString());
                    prf.Colnum = int.Parse(tbb.Rows[k]["Colnum"].ToString());
                    prf.Moduleid = myclass.ModuleID;
                    prf.ValueType = tbb.Rows[k]["ValueType"].ToString();
                    prf.Tabname = tbb.Rows[k]["Tabname"].ToString();
                    prf.Width = tbb.Rows[k]["Width"].ToString();
                    prf.LabelDirection = tbb.Rows[k]["LabelDirection"].ToString();
                    prf.Height = tbb.Rows[k]["Height"].ToString();
                    prf.Align = tbb.Rows[k]["Align"].ToString();
                    prf.Bgcolor = tbb.Rows[k]["Bgcolor"].ToString();
                    prf.fontcolor = tbb.Rows[k]["fontcolor"].ToString();
                    prf.FontSize = tbb.Rows[k]["FontSize"].ToString();
                    prf.ClsIcon = tbb.Rows[k]["ClsIcon"].ToString();
                    prf.MWidth = tbb.Rows[k]["MWidth"].ToString();
                    prf.Linkmoduleid = tbb.Rows[k]["Linkmoduleid"].ToString();
                    prf.StructureModuleID = tbb.Rows[k]["StructureModuleID"].ToString();
                    prf.TextFontSize = tbb.Rows[k]["TextFontSize"].ToString();
                    prf.TextFontColor = tbb.Rows[k]["TextFontColor"].ToString();
                    prf.TextBgcolor = tbb.Rows[k]["TextBgcolor"].ToString();
                    prf.TextAlignment = tbb.Rows[k]["TextAlignment"].ToString();
                    prf.PopupHeight = tbb.Rows[k]["PopupHeight"].ToString();
                    prf.PopupWidth = tbb.Rows[k]["PopupWidth"].ToString();

                    bool Isbgunderline = false, Isbgitalic = false, Isbgbold = false, Isedit = false, Markasfilter = false;
                    bool.TryParse(tbb.Rows[k]["IsReportcol"].ToString(), out IsReportcol);
                    bool.TryParse(tbb.Rows[k]["Markasfilter"].ToString(), out Markasfilter);
                    bool.TryParse(tbb.Rows[k]["IsTextUnderLine"].ToString(), out Isbgunderline);
                    bool.TryParse(tbb.Rows[k]["IsTextItalic"].ToString(), out Isbgitalic);
                    bool.TryParse(tbb.Rows[k]["IsTextBold"].ToString(), out Isbgbold);
                    bool.TryParse(tbb.Rows[k]["IsEdit"].ToString(), out Isedit);

                    prf.IsEdit = Isedit;
                    prf.EditIconclass = tbb.Rows[k]["EditIconclass"].ToString();

                    prf.IsTextBold = Isbgbold;
                    prf.IsTextItalic = Isbgitalic;
                    prf.IsTextUnderLine = Isbgunderline;
                    prf.ControlImageUrl = tbb.Rows[k]["ControlImageUrl"].ToString();
                    prf.ControlImageHeight = tbb.Rows[k]["ControlImageHeight"].ToString();
                    prf.ControlImageWidth = tbb.Rows[k]["ControlImageWidth"].ToString();
                    prf.IsCardApply = Mwidth;
                    prf.CardAlign = tbb.Rows[k]["CardAlign"].ToString();
                    prf.CardRowspan = tbb.Rows[k]["CardRowspan"].ToString();
                    prf.CardColspan = tbb.Rows[k]["CardColspan"].ToString();
                    prf.CardRownum = tbb.Rows[k]["CardRownum"].ToString();
                    prf.CardColnum = tbb.Rows[k]["CardColnum"].ToString();
                    prf.CardBackgroundImg = tbb.Rows[k]["CardBackgroundImg"].ToString();
                    prf.CardBackgroundImgHeight = tbb.Rows[k]["CardBackgroundImgHeight"].ToString();
                    prf.CardBackgroundImgWidth = tbb.Rows[k]["CardBackgroundImgWidth"].ToString();
                    prf.ReadServername = tbb.Rows[k]["ReadServername"].ToString();
                    prf.ReadDbname = tbb.Rows[k]["ReadDbname"].ToString();
                    prf.ReadTabname = tbb.Rows[k]["ReadTabname"].ToString();
                    prf.ReadColname = tbb.Rows[k]["ReadColname"].ToString();
                    prf.IsBold = Bold;
                    prf.IsItallic = Italic;
                    prf.IsUnderline = Setunderline;
                    prf.IsReadonly = Isreadonly;
                    prf.IsMandatory = Ismandatory;
                    prf.Link = tbb.Rows[k]["linkurl"].ToString();

                    bool Ismaincol = false, IsFormulaApply = false, IsSideDrawer = false, IsWatermarkPrint = false, IsFieldNamePrint = false;
                    bool.TryParse(tbb.Rows[k]["IsMaincol"].ToString(), out Ismaincol);
                    bool.TryParse(tbb.Rows[k]["IsFormulaApply"].ToString(), out IsFormulaApply);
                    bool.TryParse(tbb.Rows[k]["IsSideDrawer"].ToString(), out IsSideDrawer);
                    bool.TryParse(tbb.Rows[k]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint);
                    bool.TryParse(tbb.Rows[k]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint);

                    // DefaultVisibility starts as true, but TryParse writes false on any failed
                    // parse. A NULL or unreadable value therefore hides the field instead of
                    // keeping the starting true.
                    bool DefaultVisibility = true, IsPopUpOpen = false;
                    bool.TryParse(tbb.Rows[k]["DefaultVisibility"].ToString(), out DefaultVisibility);
                    bool.TryParse(tbb.Rows[k]["IsPopUpOpen"].ToString(), out IsPopUpOpen);

                    prf.IsPopUpOpen = IsPopUpOpen;
                    prf.DefaultVisible = DefaultVisibility;
                    // int.TryParse sets Zindex to 0 when the column is empty or not a number.
                    int Zindex = 0;
                    int.TryParse(tbb.Rows[k]["zindex"].ToString(), out Zindex);
                    prf.Zindex = Zindex;
                    prf.Fieldbgcolor = tbb.Rows[k]["Fieldbgcolor"].ToString();
                    prf.ServerName = tbb.Rows[k]["ServerName"].ToString();
                    string formula = tbb.Rows[k]["formula"].ToString();
                    // A formula is split on # only when it contains one, and every piece is kept,
                    // even empty ones. Example: "#qty#rate#" gives "", "qty", "rate", "". Without
                    // a # the Formula list is left unset.
                    if (formula.Contains("#"))
                    {
                        prf.Formula = new List<Formulas>();
                        string[] Splittedstring = formula.Split('#');
                        for (int ii = 0; ii < Splittedstring.Length; ii++)
                        {
                            Formulas frm = new Formulas();
                            frm.label = Splittedstring[ii].ToString();
                            prf.Formula.Add(frm);
                        }
                    }
                    bool iscalcAPI = false;
                    bool.TryParse(tbb.Rows[k]["iscalcapi"].ToString(), out iscalcAPI);
                    prf.IscalcapiCall = iscalcAPI;
                    prf.ParentIDFormula = tbb.Rows[k]["ParentIDFormula"].ToString();
                    prf.IsFormulaApply = IsFormulaApply;
                    prf.IsSideDrawer = IsSideDrawer;
                    prf.FieldID = tbb.Rows[k]["FieldID"].ToString();
                    prf.IsFieldNamePrint = IsFieldNamePrint;
                    prf.IsWatermarkPrint = IsWatermarkPrint;
                    prf.WatermarkText = tbb.Rows[k]["WatermarkText"].ToString();
                    prf.IsMainCol = Ismaincol;
                    prf.IsConfirmCheck = true;
                    prf.buttonFields = new List<ButtonFieldsUpload>();

                    // Table 13 is scanned for rows whose buttonid equals this FieldID. msgbox ends
                    // up with the last matching row's text. APIMethod and APIURL are set on every
                    // pass, so they stay unset when table 13 is empty.
                    for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                    {
                        if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == prf.FieldID)
                        {
                            ButtonFieldsUpload buttonfields = new ButtonFieldsUpload();
                            buttonfields.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                            prf.buttonFields.Add(buttonfields);
                            prf.msgbox = ds.Tables[13].Rows[bu]["msgbox"].ToString();

                        }
                        prf.APIMethod = "POST";
                        if (prf.ValueType.ToUpper() == "CHECK") prf.APIURL = "";
                        else prf.APIURL = "https://logpanel.callcenter.example/api/Login/PostDynamic";
                    }
                    bool tempIsaddmore = false;
                    bool.TryParse(tbb.Rows[k]["IsAddMore"].ToString(), out tempIsaddmore);
                    prf.IsAddMore = tempIsaddmore;
                    // Empty split and parent lists are created so these bar fields serialize as
                    // empty arrays instead of null.
                    prf.DropDownSplitData = new List<Dropdownsplit>();
                    prf.parentFields = new List<ParentFields1>();

                    myres.BarButtons1.Add(prf);
                }
                // TILLL HERE   STEP 2




                // STEP 3 


                DataSet chartdataset = new DataSet();

                DataSet ds1 = new DataSet();
                DataSet moreGroupsdata = new DataSet();
                DataSet smsdataset = new DataSet();

                // The lead lists for module 67 are: dt1lastsevendays for leads assigned in the
                // last seven days, dt1pdf for those assigned 8 to 15 days back, dt1card for older
                // ones, dt1watermark for the user's own leads, and dt1discord for reminders. Their
                // names do not say what they hold.
                DataTable dt1pdf = new DataTable();
                DataTable dt1card = new DataTable();
                DataTable dt1watermark = new DataTable();
                DataTable dt1discord = new DataTable();
                DataTable dt1lastsevendays = new DataTable();
                string UID = "";
                UID = myclass.RecordID;

                // Only module 67 loads dialer data. For other modules, ds1, chartdataset,
                // moreGroupsdata and smsdataset stay empty DataSets and the lead tables stay empty
                // DataTables.
                if (myclass.ModuleID == 67)
                {

                    ds1 = myadmin.GetEnquiryData(UID);
                    MySqlFunc sm = new MySqlFunc();
                    // The last calls come from a MySqlFunc helper keyed by the dialer user, the
                    // main column name and the module id. Their rows are filled with customer name
                    // and record id further down.
                    chartdataset = sm.GetLastTenCalls(ViciUser, myres.MainCol, myclass.ModuleID.ToString());


                    moreGroupsdata = myadmin.GetEmailLogs(UID);

                    smsdataset = myadmin.GetSMSLogs(UID);

                    string StaffCallerid = "";
                    // The staff list comes back as one string of caller ids. If it has commas it
                    // is split into an OR list, otherwise it is used as a single id.
                    StaffCallerid = myadmin.GetStaffListUsingProceduer(myclass.Userid.ToUpper());
                    // RemindHours is the text before the first colon of remind_time, so 14:30
                    // gives 14. The reminder nested tabs later pick rows by this value. The status
                    // and date parameters are bound inside GetRemindersData.
                    Str = "select record_id as RecordID,caller_name,cust_name,lead_type,status,lastupdatedate,remind_time,left(remind_time,CHARINDEX(':', remind_time)-1) as RemindHours from Call_Data where (status=@status or status=@status1) and Remind_Date=@Remind_Date";

                    string Subqryobrs = "";
                    // Example: "a,b,c" yields " and ( caller_id='a' or  caller_id='b' or
                    // caller_id='c') order by left(remind_time,CHARINDEX(':', remind_time)-1)".
                    // The loop stops one item early so the last id can close the parenthesis. Both
                    // forms end with the ORDER BY.
                    if (StaffCallerid.Contains(","))
                    {
                        Subqryobrs = " and (";

                        string[] Splittedstring = StaffCallerid.Split(',');
                        for (int ii = 0; ii < Splittedstring.Length - 1; ii++)
                        {
                            Subqryobrs = Subqryobrs + " caller_id='" + Splittedstring[ii].ToString() + "' or ";
                        }
                        Subqryobrs = Subqryobrs + " caller_id='" + Splittedstring[Splittedstring.Length - 1].ToString() + "') order by left(remind_time,CHARINDEX(':', remind_time)-1)";


                    }
                    else
                    {
                        Subqryobrs = " and caller_id='" + StaffCallerid + "' order by left(remind_time,CHARINDEX(':', remind_time)-1)";
                    }
                    // One fixed user id skips the caller filter and its ordering, so for that user
                    // the reminder and date-window queries cover every caller.
                    if (myclass.Userid.ToUpper()!= "SUPERVISOR@HEADOFFICE.EXAMPLE")
                        Str = Str + Subqryobrs;

                    dt1discord = myadmin.GetRemindersData(Str);


                    // The windows are built from the server clock as yyyy-MM-dd strings. The first
                    // covers assigndate from seven days back to tomorrow, with both ends included
                    // by BETWEEN. The second covers fifteen to seven days back. The third takes
                    // everything before thirteen days back. Own leads match caller_id to the
                    // posting user id and get no extra filter.
                    string Lastsevendays = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate between '" + System.DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "' and '" + System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "'";
                    string LastEightFifteenDays = "select top(50)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate between '" + System.DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd") + "' and '" + System.DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd") + "'";
                    string GreaterThanFifteen = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and assigndate < '" + System.DateTime.Now.AddDays(-13).ToString("yyyy-MM-dd") + "'";
                    string OwnLeads = "select top(100)record_id,caller_name,cust_name,lead_type,status,lastupdatedate,AssignDate,MONITOR,PREVENDDATE,Priority from call_data where assignlead='YES' and caller_id='" + myclass.Userid + "'";

                    if (myclass.Userid.ToUpper()!= "SUPERVISOR@HEADOFFICE.EXAMPLE")
                    {
                        // The three date-window queries get the same caller filter, including its
                        // ORDER BY on the remind hour, so they are sorted that way as well.
                        Lastsevendays = Lastsevendays + Subqryobrs;
                        LastEightFifteenDays = LastEightFifteenDays + Subqryobrs;
                        GreaterThanFifteen = GreaterThanFifteen + Subqryobrs;
                    }
                    

                    dt1lastsevendays = myadmin.GetAssignData(Lastsevendays);
                    dt1pdf = myadmin.GetAssignData(LastEightFifteenDays);
                    dt1card = myadmin.GetAssignData(GreaterThanFifteen);
                    dt1watermark = myadmin.GetAssignData(OwnLeads);

                    // Renames each lead-list column whose name appears as dbcolname in table 7 to
                    // that row's UIColname, so the client sees display names. Example: a mapping
                    // cust_name→Customer renames that column. The same loop is repeated for each
                    // of the four lists.
                    for (int i = 0; i < dt1lastsevendays.Columns.Count; i++)
                    {
                        DataTable dtmycols = new DataTable();
                        dtmycols = db1.Clone();

                        foreach (DataRow yc in db1.Select("dbcolname='" + dt1lastsevendays.Columns[i].ColumnName + "'"))
                            dtmycols.ImportRow(yc);
                        if (dtmycols.Rows.Count > 0)
                            dt1lastsevendays.Columns[i].ColumnName = dtmycols.Rows[0]["UIColname"].ToString();
                    }

                    for (int i = 0; i < dt1pdf.Columns.Count; i++)
                    {
                        DataTable dtmycols = new DataTable();
                        dtmycols = db1.Clone();

                        foreach (DataRow yc in db1.Select("dbcolname='" + dt1pdf.Columns[i].ColumnName + "'"))
                            dtmycols.ImportRow(yc);
                        if (dtmycols.Rows.Count > 0)
                            dt1pdf.Columns[i].ColumnName = dtmycols.Rows[0]["UIColname"].ToString();
                    }

                    for (int i = 0; i < dt1card.Columns.Count; i++)
                    {
                        DataTable dtmycols = new DataTable();
                        dtmycols = db1.Clone();

                        foreach (DataRow yc in db1.Select("dbcolname='" + dt1card.Columns[i].ColumnName + "'"))
                            dtmycols.ImportRow(yc);
                        if (dtmycols.Rows.Count > 0)
                            dt1card.Columns[i].ColumnName = dtmycols.Rows[0]["UIColname"].ToString();
                    }
                    for (int i = 0; i < dt1watermark.Columns.Count; i++)
                    {
                        DataTable dtmycols = new DataTable();
                        dtmycols = db1.Clone();

                        foreach (DataRow yc in db1.Select("dbcolname='" + dt1watermark.Columns[i].ColumnName + "'"))
                            dtmycols.ImportRow(yc);
                        if (dtmycols.Rows.Count > 0)
                            dt1watermark.Columns[i].ColumnName = dtmycols.Rows[0]["UIColname"].ToString();
                    }

                    // For each last-call row, the phone number is looked up. When a lead is found,
                    // its customer name and record id are written into the row's CustName and
                    // Record_ID columns, which the MySqlFunc result must contain.
                    if (chartdataset != null)
                    {
                        if (chartdataset.Tables.Count > 0)
                        {
                            for (int i = 0; i < chartdataset.Tables[0].Rows.Count; i++)
                            {
                                DataSet grtyurt = new DataSet();
                                grtyurt = myadmin.GetLeadIDByPhone(chartdataset.Tables[0].Rows[i]["phone_number"].ToString());
                                if (grtyurt.Tables[0].Rows.Count > 0)
                                {
                                    chartdataset.Tables[0].Rows[i]["CustName"] = grtyurt.Tables[0].Rows[0]["cust_name"].ToString();
                                    chartdataset.Tables[0].Rows[i]["Record_ID"] = grtyurt.Tables[0].Rows[0]["record_id"].ToString();

                                }

                            }
                        }
                    }
                }


                // Data will hold one entry per allowed outer group, each with its nested tabs and
                // fields.
                myres.Data = new List<profiledata>();
                // update the record



                string Updateid = "";
                // Updateid is the existing record id, or empty for a new record. The first
                // generated main-column id is stored back here, so later main-column fields on the
                // main path show the same id.
                if (myclass.RecordID != "0" && myclass.RecordID.Length > 0) Updateid = myclass.RecordID;

                bool IsGroupissues = false;
                // When table 18 has any rows, visibility is opt-in: a group is shown only if a row
                // with its Groupname and IsVisible=1 exists. With no rows every group is shown.
                // Example: visibility rows only for Profile hide a Bank group.
                if (addmorefolders.Rows.Count > 0) IsGroupissues = true;


                for (int i = 0; i < ds.Tables[3].Rows.Count; i++)
                {
                    bool IsAllowed = false;
                    DataTable empty = addmorefolders.Clone();
                    foreach (DataRow yc in addmorefolders.Select("Groupname='" + ds.Tables[3].Rows[i]["Groupname"].ToString() + "' and IsVisible=1"))
                        empty.ImportRow(yc);
                    if (IsGroupissues && empty.Rows.Count > 0) IsAllowed = true;
                    else if (!IsGroupissues)
                        IsAllowed = true;

                    if (IsAllowed)
                    {
                        profiledata data = new profiledata();
                        bool Isbold = false, IsUnderline = false, Isitalic = false, IsReport = false, IsUpdateTabWise = false, Isallowallforms = false,
                        IsStepper = false, IsAccordion = false;
                        data.Tabname = ds.Tables[3].Rows[i]["Groupname"].ToString();
                        data.Bgcolor = ds.Tables[3].Rows[i]["bgcolor"].ToString();
                        data.Clsname = ds.Tables[3].Rows[i]["Clsicon"].ToString();
                        data.ActiveColor = ds.Tables[3].Rows[i]["OuterActiveColor"].ToString();
                        data.Hovercolor = ds.Tables[3].Rows[i]["Hovercolor"].ToString();
                        data.InActiveColor = ds.Tables[3].Rows[i]["OuterInactiveColor"].ToString();
                        data.fontcolor = ds.Tables[3].Rows[i]["fontcolor"].ToString();
                        data.FontSize = ds.Tables[3].Rows[i]["FontSize"].ToString();
                        data.Height = ds.Tables[3].Rows[i]["Height"].ToString();
                        data.Width = ds.Tables[3].Rows[i]["Width"].ToString();
                        data.outertabtype = ds.Tables[3].Rows[i]["outertabtype"].ToString();
                        bool.TryParse(ds.Tables[3].Rows[i]["IsStepper"].ToString(), out IsStepper);
                        bool.TryParse(ds.Tables[3].Rows[i]["IsAccordion"].ToString(), out IsAccordion);
                        bool.TryParse(ds.Tables[3].Rows[i]["IsUpdateTabWise"].ToString(), out IsUpdateTabWise);
                        bool.TryParse(ds.Tables[3].Rows[i]["IsReport"].ToString(), out IsReport);
                        bool.TryParse(ds.Tables[3].Rows[i]["Isbold"].ToString(), out Isbold);
                        bool.TryParse(ds.Tables[3].Rows[i]["IsItalic"].ToString(), out Isitalic);
                        bool.TryParse(ds.Tables[3].Rows[i]["IsUnderline"].ToString(), out IsUnderline);
                        data.Isbold = Isbold;
                        data.IsUnderline = IsUnderline;
                        data.IsItalic = Isitalic;
                        data.FontName = ds.Tables[3].Rows[i]["Fontname"].ToString();
                        data.IsReport = IsReport;
                        data.IsUpdateTabWise = IsUpdateTabWise;
                        data.IsStepper = IsStepper;
                        data.IsAccordion = IsAccordion;

                        // The Assigned Leads group is always sent as an accordion, whatever table
                        // 3 says.
                        if(data.Tabname.ToUpper() == "Assigned Leads".ToUpper())
                        {
                            data.IsAccordion = true;
                        }
                        data.Fields = new List<ProfileFields>();
                        // Nested tabs come from table 4 rows whose Groupname matches this group
                        // without regard to case. Each one may be split further into sub-tabs
                        // listed in table 11 under the same name.
                        for (int k = 0; k < ds.Tables[4].Rows.Count; k++)
                        {
                            if (ds.Tables[4].Rows[k]["Groupname"].ToString().ToUpper() == data.Tabname.ToUpper())
                            {
                                bool Isallowed = false;
                                DataTable emsubtabs = ds.Tables[11].Clone();
                                foreach (DataRow yc in ds.Tables[11].Select("Tabname='" + ds.Tables[4].Rows[k]["Groupname"].ToString() + "'"))
                                {
                                    emsubtabs.ImportRow(yc);
                                }

                                DataTable empty1 = addmorefolders.Clone();
                                // Nested tabs follow the same opt-in rule as groups, but the
                                // visibility row must also match the nested tab name and have
                                // IsNestedVisible=1.
                                foreach (DataRow yc in addmorefolders.Select("Groupname='" + ds.Tables[3].Rows[i]["Groupname"].ToString() + "' and IsVisible=1 and nestedtab='" + ds.Tables[4].Rows[k]["NestedTab"].ToString() + "' and IsNestedVisible=1"))
                                {
                                    empty1.ImportRow(yc);
                                }

                                if (IsGroupissues && empty1.Rows.Count > 0) Isallowed = true;
                                else if (!IsGroupissues)
                                    Isallowed = true;

                                if (Isallowed)
                                {
                                    // A nested tab without sub-tabs becomes one ProfileFields
                                    // built from its own field definitions, plus table data where
                                    // configured. With sub-tabs, each sub-tab becomes its own
                                    // ProfileFields in the else branch.
                                    if (emsubtabs.Rows.Count == 0)
                                    {
                                        bool IsShowbalance = false;
                                        bool Isaddmore = false;
                                        bool IsTableDisplay = false;
                                        bool IsFileUpload = false;
                                        bool IsTimeline = false;
                                        bool IsAPICAll = false;


                                        bool.TryParse(ds.Tables[4].Rows[k]["IsShowbalance"].ToString(), out IsShowbalance);
                                        bool.TryParse(ds.Tables[4].Rows[k]["Isaddmore"].ToString(), out Isaddmore);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsTableDisplay"].ToString(), out IsTableDisplay);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsFileUpload"].ToString(), out IsFileUpload);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsTimeline"].ToString(), out IsTimeline);
                                        bool.TryParse(ds.Tables[4].Rows[k]["IsAPICall"].ToString(), out IsAPICAll);

                                        ProfileFields prof = new ProfileFields();
                                        prof.Nestedtab = ds.Tables[4].Rows[k]["NestedTab"].ToString();
                                        prof.TabAliasName = prof.Nestedtab;
                                        prof.IsAddMore = Isaddmore;
                                        prof.IsTableDisplay = IsTableDisplay;
                                        prof.SubmenuHeight = ds.Tables[4].Rows[k]["SubmenuHeight"].ToString();
                                        prof.SubmenuWidth = ds.Tables[4].Rows[k]["SubmenuWidth"].ToString();
                                        prof.IsFileUpload = IsFileUpload;
                                        prof.IsTimeline = IsTimeline;
                                        prof.IsAPICall = IsAPICAll;
                                        prof.APIURL = ds.Tables[4].Rows[k]["APIURL"].ToString();
                                        prof.Tabid = int.Parse(ds.Tables[4].Rows[k]["tabid"].ToString());
                                        prof.buttonFields = new List<ButtonFieldsUpload>();
                                        // Tab-level linked fields use the tab's tabid as the
                                        // button id in table 13. APIMethod becomes POST only when
                                        // table 13 has rows.
                                        for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                                        {
                                            if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == prof.Tabid.ToString())
                                            {
                                                ButtonFieldsUpload buttonfields = new ButtonFieldsUpload();
                                                buttonfields.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                                                prof.buttonFields.Add(buttonfields);

                                            }
                                            prof.APIMethod = "POST";
                                        }

                                        // A nested tab named TABLE gets computed table data.
                                        // Module 0 shows a yearly ledger summary for the party.
                                        // Other modules with a bill in table 14 show that bill's
                                        // voucher lines.
                                        if (prof.Nestedtab.ToUpper() == "TABLE")
                                        {
                                            if (myclass.ModuleID == 0)
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication ua = new UserAuthentication();
                                                dtyatra = ua.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    // The financial year starts in April, so from
                                                    // January to March the current year is the previous
                                                    // calendar year. Example: month 2 of year N gives
                                                    // N-1, and month 4 of year N gives N.
                                                    if (System.DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = System.DateTime.Now.AddYears(-1).Year;

                                                    }
                                                    else
                                                    {
                                                        Currentyear = System.DateTime.Now.Year;
                                                    }
                                                    int PrevYears = 0;

                                                    int.TryParse(dtyatra.Rows[0]["PrevYearDataView"].ToString(), out PrevYears);
                                                    string Tablename = "";
                                                    string Aldevex = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    DataTable tabless = new DataTable();
                                                    tabless.Columns.Add("Year", typeof(string));
                                                    tabless.Columns.Add("Opening", typeof(string));
                                                    tabless.Columns.Add("DR", typeof(string));
                                                    tabless.Columns.Add("CR", typeof(string));
                                                    tabless.Columns.Add("Closing", typeof(string));
                                                    // Produces one row per financial year, from
                                                    // PrevYears back up to the current one. Example:
                                                    // PrevYears 2 and Currentyear N query the databases
                                                    // Aldevex+(N-2), Aldevex+(N-1) and Aldevex+N, and
                                                    // label the first row "(N-2)-(N-1)". When PrevYears
                                                    // is not a number it falls back to 0, giving only
                                                    // the current year.
                                                    for (int XS = Currentyear - PrevYears; XS <= Currentyear; XS++)
                                                    {
                                                        Tablename = Aldevex + XS.ToString();
                                                        string AldevexCode = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                        // Opening is the party's CS_OB column for that year.
                                                        // DR and CR are the sums of voucher amounts under
                                                        // the fixed VC_CODE with this party as sub-ledger,
                                                        // split by the D or C flag. Closing is the opening
                                                        // plus all those amounts. A year whose query returns
                                                        // no row is left out.
                                                        string Querystr = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_" + XS + ",0) as Opening,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + Tablename + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE and VC_DR_CR='D'),'0') as DR,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + Tablename + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE and VC_DR_CR='C'),'0') as CR,  PR.CS_OB_" + XS + "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + Tablename + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE),'0') AS Closing from " + Aldevex + ".DBO.PARTY PR where code='" + AldevexCode + "'";
                                                        DataTable paging = new DataTable();
                                                        paging = myadmin.GetBlivseries(Querystr);
                                                        if (paging.Rows.Count > 0)
                                                        {
                                                            DataRow AldevexNewRow = tabless.NewRow();
                                                            AldevexNewRow["Year"] = XS+"-"+(XS + 1);
                                                            AldevexNewRow["Opening"] = paging.Rows[0]["Opening"].ToString();
                                                            AldevexNewRow["DR"] = paging.Rows[0]["DR"].ToString();
                                                            AldevexNewRow["CR"] = paging.Rows[0]["CR"].ToString();
                                                            AldevexNewRow["Closing"] = paging.Rows[0]["Closing"].ToString();
                                                            tabless.Rows.Add(AldevexNewRow);
                                                        
                                                        }
                                                        
                                                    }
                                                    prof.TableData = tabless;
                                                }
                                                
                                            }
                                            else if (ds.Tables[14].Rows.Count > 0)
                                            {
                                                // The first row of table 14 supplies the bill number
                                                // and bill date. DateTime.Parse uses the server
                                                // culture and throws on text it cannot read. The
                                                // bill date's financial year picks the yearly
                                                // database, so a bill in month 3 of year N reads the
                                                // year N-1 database.
                                                string blivno = ds.Tables[14].Rows[0]["blivno"].ToString();
                                                string BillDate = ds.Tables[14].Rows[0]["billdate"].ToString();
                                                int Currentyear = 0;
                                                if (System.DateTime.Parse(BillDate).Month < 4)
                                                {
                                                    Currentyear = System.DateTime.Parse(BillDate).AddYears(-1).Year;

                                                }
                                                else
                                                {
                                                    Currentyear = System.DateTime.Parse(BillDate).Year;
                                                }
                                                // Only eight-character bill numbers are looked up.
                                                // Any other length leaves TableData unset for this
                                                // tab.
                                                if (blivno.Length == 8)
                                                {
                                                    // For the two fixed ledger codes, each voucher line
                                                    // shows the sub-ledger as Code, and otherwise the
                                                    // ledger code. The description comes from PARTY,
                                                    // VENDOR or that year's GLMST. Debit lines fill
                                                    // Debit, and credit lines show their amount negated
                                                    // in Credit.
                                                    string Querystr = "select format(VC_VOUCHDT,'dd/MM/yyyy') AS Date,(case when VC_CODE='250010' or VC_CODE='162010' then VC_SUB_LED ELSE VC_CODE END) AS Code,(case when VC_CODE='162010' then (select top(1) name from veltaza.dbo.PARTY where CODE=pt.vc_sub_led) when VC_CODE='250010' then (select top(1)VN_COMPANY from veltaza.dbo.VENDOR where VN_VEN_COD=pt.vc_sub_led) else (select top(1)GL_DESCRIP from veltaza" + Currentyear + ".dbo.GLMST where (GL_MAIN+GL_SUBHEAD+GL_MINOR)=pt.VC_CODE) end ) as Description,(case when VC_DR_CR='D' then cast(VC_AMOUNT as nvarchar) else '' end) as Debit,(case when VC_DR_CR='C' then cast (VC_AMOUNT*-1 as nvarchar) else '' end) as Credit,VC_TYPE as Type from veltaza" + Currentyear + ".dbo.Voucher pt where VC_VOUCHNO='" + blivno + "'";
                                                    DataTable paging = new DataTable();
                                                    UserAuthentication ua = new UserAuthentication();
                                                    paging = ua.GetBlivseries(Querystr);
                                                    Querystr = "select '' as Date,'' as Code,'Total' as Description,(select sum(vc_amount) from VELTAZA" + Currentyear + ".dbo.voucher where vc_vouchno='" + blivno + "' and VC_DR_CR='D') as Debit,(select sum(vc_amount) from VELTAZA" + Currentyear + ".dbo.voucher where vc_vouchno='" + blivno + "' and VC_DR_CR='c') as Credit,(SELECT TOP(1)VC_TYPE FROM VELTAZA" + Currentyear + ".DBO.Voucher WHERE VC_VOUCHNO='" + blivno + "') AS Type";
                                                    DataTable paging1 = new DataTable();
                                                    paging1 = ua.GetBlivseries(Querystr);
                                                    // The total row is added to the line table with Date
                                                    // and Code blank. A SELECT without FROM always
                                                    // returns exactly one row, so paging1.Rows[0] exists
                                                    // here even when the bill has no vouchers.
                                                    DataRow dr = paging.NewRow();
                                                    dr["Date"] = "";
                                                    dr["Code"] = "";
                                                    dr["Description"] = paging1.Rows[0]["Description"].ToString();
                                                    dr["Debit"] = paging1.Rows[0]["Debit"].ToString();
                                                    dr["Credit"] = paging1.Rows[0]["Credit"].ToString();
                                                    paging.Rows.Add(dr);
                                                    prof.TableData = paging;

                                                    // The footer has one row for each of the debit and
                                                    // credit sides with its summed amount, largest
                                                    // first.
                                                    Querystr = "select distinct(case when VC_DR_CR='D' then 'Debit' else 'Credit' end) as Keyname,sum(vc_amount) as KeyValue from veltaza" + Currentyear + ".dbo.Voucher where VC_VOUCHNO='" + blivno + "' group by VC_DR_CR order by KeyValue desc";
                                                    DataTable paging2 = new DataTable();
                                                    paging2 = ua.GetBlivseries(Querystr);
                                                    prof.TableFooter = paging2;

                                                }
                                            }
                                        }

                                        else if (IsTableDisplay)
                                        {
                                            // Setting Nestedtab to "Table" tells the client to
                                            // draw a grid. TabAliasName keeps the configured name
                                            // for the choice of data below, while the field filter
                                            // further down uses the new "Table" value.
                                            prof.Nestedtab = "Table";

                                            // TRANSACTIONS sums debits, credits and the total per
                                            // voucher type for this party in the current financial
                                            // year's database. For example, from April of year N
                                            // it reads Aldevex+N.
                                            if (prof.TabAliasName.ToUpper() == ("TRANSACTIONS"))
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication ua = new UserAuthentication();
                                                dtyatra = ua.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    if (System.DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = System.DateTime.Now.AddYears(-1).Year;

                                                    }
                                                    else
                                                    {
                                                        Currentyear = System.DateTime.Now.Year;
                                                    }

                                                    string Tablename = "";
                                                    string Aldevex = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    Tablename = Aldevex + Currentyear.ToString();

                                                    string AldevexCode = dtyatra.Rows[0]["AldevexCode"].ToString();

                                                    string Querystr = "SELECT VC_TYPE as Type,"

                                               + "SUM(CASE WHEN VC_DR_CR = 'D' THEN VC_AMOUNT ELSE 0 END) AS DR, "
                                               + "SUM(CASE WHEN VC_DR_CR = 'C' THEN VC_AMOUNT ELSE 0 END) AS CR,"
                                               + "SUM(VC_AMOUNT) AS Total"
                                              + " FROM " + Tablename + ".DBO.Voucher"
                                              + " WHERE VC_SUB_LED = '" + AldevexCode + "' "
                                              + " AND VC_CODE = '162010'"
                                              + " GROUP BY VC_TYPE";
                                                    DataTable paging = new DataTable();
                                                    paging = myadmin.GetBlivseries(Querystr);
                                                    prof.TableData = paging;

                                                }
                                            }
                                            else if(prof.TabAliasName.ToUpper() == ("MONTHLY BALANCE"))
                                            {
                                                DataTable dtyatra = new DataTable();
                                                UserAuthentication ua = new UserAuthentication();
                                                dtyatra = ua.GetYatraname("", myclass.RecordID, "PARTY");
                                                if (dtyatra.Rows.Count > 0)
                                                {
                                                    int Currentyear = 0;
                                                    if (System.DateTime.Now.Month < 4)
                                                    {
                                                        Currentyear = System.DateTime.Now.AddYears(-1).Year;

                                                    }
                                                    else
                                                    {
                                                        Currentyear = System.DateTime.Now.Year;
                                                    }

                                                    string Tablename = "";
                                                    string Aldevex = dtyatra.Rows[0]["Aldevex"].ToString();
                                                    Tablename = Aldevex + Currentyear.ToString();

                                                    string AldevexCode = dtyatra.Rows[0]["AldevexCode"].ToString();

                                                    // Rows are grouped by the month name text, so ORDER
                                                    // BY [Month] sorts them alphabetically by that text,
                                                    // putting April before January, rather than by date.
                                                    string Querystr = "SELECT FORMAT(VC_VOUCHDT, 'MMMM yyyy') AS [Month],"
       + "SUM(CASE WHEN VC_DR_CR = 'D' THEN VC_AMOUNT ELSE 0 END) AS Dr,"
       + "SUM(CASE WHEN VC_DR_CR = 'C' THEN VC_AMOUNT ELSE 0 END) AS Cr,"
       + "SUM(VC_AMOUNT) AS TotalAmount "
       + "FROM " + Tablename + ".DBO.Voucher "
       + "WHERE VC_SUB_LED = '" + AldevexCode + "' "
       + "AND VC_CODE = '162010' "
       + "GROUP BY FORMAT(VC_VOUCHDT, 'MMMM yyyy') "
       + "ORDER BY [Month]";
                                                    DataTable paging = new DataTable();
                                                    paging = myadmin.GetBlivseries(Querystr);
                                                    prof.TableData = paging;

                                                }
                                            }
                                            else
                                            {
                                                // Other table tabs use a ready table: table 14 for
                                                // module 0, table 21 for LOGS, the last-calls result
                                                // for LAST CALLS, ds1's tables 0 to 2 for the three
                                                // enquiry names, the log sets for EMAIL and SMS, and
                                                // table 23 for anything else.
                                                if (myclass.ModuleID == 0)
                                                {

                                                    prof.TableData = ds.Tables[14];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == "LOGS")
                                                {
                                                    prof.TableData = ds.Tables[21];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == "LAST CALLS")
                                                {
                                                    prof.TableData = chartdataset.Tables[0];
                                                }

                                                else if (prof.TabAliasName.ToUpper() == ("Pending Leads").ToUpper())
                                                {
                                                    prof.TableData = ds1.Tables[0];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == ("Matured").ToUpper())
                                                {
                                                    prof.TableData = ds1.Tables[1];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == ("Not Matured").ToUpper())
                                                {
                                                    prof.TableData = ds1.Tables[2];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == ("EMAIL").ToUpper())
                                                {
                                                    prof.TableData = moreGroupsdata.Tables[0];
                                                }
                                                else if (prof.TabAliasName.ToUpper() == ("SMS").ToUpper())
                                                {
                                                    prof.TableData = smsdataset.Tables[0];
                                                }
                                                else
                                                {
                                                    prof.TableData = ds.Tables[23];

                                                }
                                            }
                                        }

                                        // Values is created before the styling is copied, so the
                                        // field loop below can add to it.
                                        prof.Values = new List<ProfileFieldData>();

                                        prof.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                        prof.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                        prof.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                        prof.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                        prof.TabType = ds.Tables[4].Rows[k]["TabType"].ToString();
                                        prof.ActiveColor = ds.Tables[4].Rows[k]["ActiveColor"].ToString();
                                        prof.InActiveColor = ds.Tables[4].Rows[k]["inactivecolor"].ToString();
                                        prof.Hovercolor = ds.Tables[4].Rows[k]["nest_Hovercolor"].ToString();

                                        bool Nest_Isbold = false, Nest_IsItalic = false, Nest_IsUnderline = false;
                                        bool.TryParse(ds.Tables[4].Rows[k]["Nest_Isbold"].ToString(), out Nest_Isbold);
                                        bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsItalic"].ToString(), out Nest_IsItalic);
                                        bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsUnderline"].ToString(), out Nest_IsUnderline);
                                        prof.Isbold = Isbold;
                                        prof.IsItalic = Isitalic;
                                        prof.IsUnderline = IsUnderline;
                                        prof.FontName = ds.Tables[4].Rows[k]["Nest_fontname"].ToString();
                                        prof.nestdtabsecbgcolor = ds.Tables[4].Rows[k]["nestdtabsecbgcolor"].ToString();
                                        // prof.ds and KeyName attach a row list the client can
                                        // open by key column. These checks compare the configured
                                        // NestedTab text, not the possibly renamed Nestedtab. The
                                        // dialer-based lists check Tables.Count first, so for
                                        // other modules they stay unset.
                                        if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == "Last 10 Calls".ToUpper())
                                        {
                                            if (chartdataset.Tables.Count > 0)
                                            {
                                                prof.ds = chartdataset.Tables[0];
                                                prof.KeyName = "Record_ID";
                                            }

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Pending Leads").ToUpper())
                                        {
                                            if (ds1.Tables.Count > 0)
                                            {
                                                prof.ds = ds1.Tables[0];
                                                prof.KeyName = "RecordID";
                                            }

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Matured").ToUpper())
                                        {
                                            if (ds1.Tables.Count > 0)
                                            {
                                                prof.ds = ds1.Tables[1];
                                                prof.KeyName = "RecordID";
                                            }

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Not Matured").ToUpper())
                                        {
                                            if (ds1.Tables.Count > 0)
                                            {
                                                prof.ds = ds1.Tables[2];
                                                prof.KeyName = "RecordID";
                                            }

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("EMAIL").ToUpper())
                                        {
                                            if (moreGroupsdata.Tables.Count > 0)
                                            {
                                                prof.ds = moreGroupsdata.Tables[0];
                                                prof.KeyName = "MsgNum";
                                            }

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("SMS").ToUpper())
                                        {
                                            if (smsdataset.Tables.Count > 0)
                                            {
                                                prof.ds = smsdataset.Tables[0];
                                                prof.KeyName = "";
                                            }


                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Own Leads").ToUpper())
                                        {

                                            // Own Leads and the three date windows are always
                                            // DataTables, so these branches need no count check.
                                            // For modules other than 67 they are empty tables.
                                            prof.ds = dt1watermark;
                                            prof.KeyName = "RecordID";


                                        }

                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Last 7 Days").ToUpper())
                                        {

                                            prof.ds = dt1lastsevendays;
                                            prof.KeyName = "RecordID";

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("Last 8-15 Days").ToUpper())
                                        {

                                            prof.ds = dt1pdf;
                                            prof.KeyName = "RecordID";

                                        }
                                        else if (ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper() == ("More Than 15 Days").ToUpper())
                                        {

                                            prof.ds = dt1card;
                                            prof.KeyName = "RecordID";

                                        }
                                        else if (data.Tabname.ToUpper() == "REMINDERS")
                                        {
                                            // Inside the REMINDERS group, any nested tab not
                                            // matched above takes the reminder rows whose
                                            // RemindHours equals the tab name, so tabs are meant
                                            // to be named by hour. Example: a tab named 14 lists
                                            // reminders set for 14:xx.
                                            string uio = ds.Tables[4].Rows[k]["NestedTab"].ToString().ToUpper();
                                            DataTable tabfinal = new DataTable();
                                            tabfinal = dt1discord.Clone();

                                            foreach (DataRow yc in dt1discord.Select("RemindHours='" + uio + "'"))
                                            {
                                                tabfinal.ImportRow(yc);
                                            }

                                            prof.ds = tabfinal;
                                            prof.KeyName = "RecordID";
                                        }

                                        DataTable singleDataTable = new DataTable();
                                        // singleDataTable collects the nested tab's field
                                        // definitions. Rows flagged IsUseforDynamicPrint are left
                                        // out here and used only by the yearly balance tabs.
                                        singleDataTable = ds.Tables[2].Clone();
                                        if (myclass.InputType == null) myclass.InputType = "";
                                        // InputType narrows the fields. OTHERS keeps everything
                                        // except CHART and TABLE types, any other non-empty value
                                        // keeps only that field type, and an empty value keeps all
                                        // fields. The filter uses prof.Nestedtab, which is already
                                        // "Table" for table-display tabs.
                                        if (myclass.InputType.ToUpper() == "OTHERS")
                                        {
                                            foreach (DataRow yc in ds.Tables[2].Select("Groupname='" + data.Tabname + "' and NestedTab='" + prof.Nestedtab + "' and IsUseforDynamicPrint=0 and fieldtype<>'CHART' and FieldType<>'TABLE'"))
                                            {
                                                singleDataTable.ImportRow(yc);
                                            }
                                        }
                                        else if (myclass.InputType.Length > 0)
                                        {
                                            foreach (DataRow yc in ds.Tables[2].Select("Groupname='" + data.Tabname + "' and NestedTab='" + prof.Nestedtab + "' and IsUseforDynamicPrint=0 and fieldtype='" + myclass.InputType + "'"))
                                            {
                                                singleDataTable.ImportRow(yc);
                                            }
                                        }
                                        else
                                        {
                                            foreach (DataRow yc in ds.Tables[2].Select("Groupname='" + data.Tabname + "' and NestedTab='" + prof.Nestedtab + "' and IsUseforDynamicPrint=0"))
                                            {
                                                singleDataTable.ImportRow(yc);
                                            }

                                        }

                                        // The rename comes after the field filter, so the filter
                                        // above used the configured name while the client receives
                                        // "File Upload".
                                        if (IsFileUpload)
                                            prof.Nestedtab = "File Upload";


                                        // Builds one ProfileFieldData per definition row. The
                                        // value lookup, id generation, add-more values and links
                                        // further down rely on Colname, Tabname, FieldType and
                                        // ValueType being set first.
                                        for (int j = 0; j < singleDataTable.Rows.Count; j++)
                                        {
                                            ProfileFieldData profil1 = new ProfileFieldData();

                                            bool Isreadonly = false, Ismandatory = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsReadonly"].ToString(), out Isreadonly);
                                            bool.TryParse(singleDataTable.Rows[j]["IsMandatory"].ToString(), out Ismandatory);

                                            bool Mwidth = false, Bold = false, Setunderline = false, Italic = false, IsReportcol = false;
                                            bool.TryParse(singleDataTable.Rows[j]["MWidth"].ToString(), out Mwidth);
                                            bool.TryParse(singleDataTable.Rows[j]["IsBold"].ToString(), out Bold);
                                            bool.TryParse(singleDataTable.Rows[j]["IsItallic"].ToString(), out Italic);
                                            bool.TryParse(singleDataTable.Rows[j]["IsUnderline"].ToString(), out Setunderline);

                                            bool ISPDF = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsPDF"].ToString(), out ISPDF);
                                            profil1.IsPDFCol = ISPDF;
                                            int PDFRownum = 0, PDFColnum = 0, SearchRownum = 0, SearchColnum = 0;
                                            int.TryParse(singleDataTable.Rows[j]["PDFRownum"].ToString(), out PDFRownum);
                                            int.TryParse(singleDataTable.Rows[j]["PDFColnum"].ToString(), out PDFColnum);
                                            int.TryParse(singleDataTable.Rows[j]["SearchRownum"].ToString(), out SearchRownum);
                                            int.TryParse(singleDataTable.Rows[j]["SearchColnum"].ToString(), out SearchColnum);

                                            profil1.SearchRownum = SearchRownum;
                                            profil1.SearchColnum = SearchColnum;

                                            profil1.SearchHeight = singleDataTable.Rows[j]["SearchHeight"].ToString();
                                            profil1.SearchWidth = singleDataTable.Rows[j]["SearchWidth"].ToString();
                                            profil1.PDFRownum = PDFRownum.ToString();
                                            profil1.PDFColnum = PDFColnum.ToString();
                                            profil1.PDFHeight = singleDataTable.Rows[j]["PDFHeight"].ToString();
                                            profil1.PDFWidth = singleDataTable.Rows[j]["PDFWidth"].ToString();

                                            profil1.Regex = singleDataTable.Rows[j]["Regex"].ToString();
                                            profil1.RegexMessage = singleDataTable.Rows[j]["RegexMessage"].ToString();
                                            profil1.Colname = singleDataTable.Rows[j]["Colname"].ToString();
                                            profil1.Dbname = singleDataTable.Rows[j]["Dbname"].ToString();
                                            profil1.FieldName = singleDataTable.Rows[j]["FieldName"].ToString();
                                            profil1.ToolTip = singleDataTable.Rows[j]["tooltip"].ToString();
                                            profil1.FieldType = singleDataTable.Rows[j]["FieldType"].ToString();
                                            // The comparison is case-sensitive. Each timeline
                                            // field gets its own copy of table 21.
                                            if(profil1.FieldType== "TIMELINEV" || profil1.FieldType == "TIMELINE")
                                            {
                                                profil1.TimelineData = ds.Tables[21].Copy();
                                            }
                                            profil1.Rownum = int.Parse(singleDataTable.Rows[j]["Rownum"].ToString());
                                            profil1.Colnum = int.Parse(singleDataTable.Rows[j]["Colnum"].ToString());
                                            profil1.Moduleid = myclass.ModuleID;
                                            profil1.ValueType = singleDataTable.Rows[j]["ValueType"].ToString();
                                            profil1.Tabname = singleDataTable.Rows[j]["Tabname"].ToString();
                                            profil1.Width = singleDataTable.Rows[j]["Width"].ToString();
                                            profil1.LabelDirection = singleDataTable.Rows[j]["LabelDirection"].ToString();
                                            profil1.Height = singleDataTable.Rows[j]["Height"].ToString();
                                            profil1.Align = singleDataTable.Rows[j]["Align"].ToString();
                                            profil1.Bgcolor = singleDataTable.Rows[j]["Bgcolor"].ToString();
                                            profil1.fontcolor = singleDataTable.Rows[j]["fontcolor"].ToString();
                                            profil1.FontSize = singleDataTable.Rows[j]["FontSize"].ToString();
                                            profil1.Fontname = singleDataTable.Rows[j]["Fontname"].ToString();
                                            profil1.TextFontname = singleDataTable.Rows[j]["TextFontname"].ToString();
                                            profil1.bordercolor = singleDataTable.Rows[j]["bordercolor"].ToString();
                                            // A non-empty border colour switches the border on,
                                            // and an empty one switches it off.
                                            if(profil1.bordercolor.Length>0) profil1.IsBorderApply = true;
                                            else profil1.IsBorderApply = false;
                                            profil1.Shape = singleDataTable.Rows[j]["Shape"].ToString();
                                            profil1.ClsIcon = singleDataTable.Rows[j]["ClsIcon"].ToString();
                                            profil1.MWidth = singleDataTable.Rows[j]["MWidth"].ToString();
                                            profil1.Linkmoduleid = singleDataTable.Rows[j]["Linkmoduleid"].ToString();
                                            profil1.StructureModuleID = singleDataTable.Rows[j]["StructureModuleID"].ToString();
                                            profil1.TextFontSize = singleDataTable.Rows[j]["TextFontSize"].ToString();
                                            profil1.TextFontColor = singleDataTable.Rows[j]["TextFontColor"].ToString();
                                            profil1.TextBgcolor = singleDataTable.Rows[j]["TextBgcolor"].ToString();
                                            profil1.TextAlignment = singleDataTable.Rows[j]["TextAlignment"].ToString();
                                            profil1.PopupHeight = singleDataTable.Rows[j]["PopupHeight"].ToString();
                                            profil1.PopupWidth = singleDataTable.Rows[j]["PopupWidth"].ToString();
                                            profil1.APIURL2 = singleDataTable.Rows[j]["APIURL2"].ToString();

                                            bool Isbgunderline = false, Isbgitalic = false, Isbgbold = false, Markasfilter = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsReportcol"].ToString(), out IsReportcol);
                                            bool.TryParse(singleDataTable.Rows[j]["Markasfilter"].ToString(), out Markasfilter);
                                            bool.TryParse(singleDataTable.Rows[j]["IsTextUnderLine"].ToString(), out Isbgunderline);
                                            bool.TryParse(singleDataTable.Rows[j]["IsTextItalic"].ToString(), out Isbgitalic);
                                            bool.TryParse(singleDataTable.Rows[j]["IsTextBold"].ToString(), out Isbgbold);
                                            profil1.IsTextBold = Isbgbold;
                                            profil1.IsTextItalic = Isbgitalic;
                                            profil1.IsTextUnderLine = Isbgunderline;
                                            profil1.IsReportCol = IsReportcol;
                                            profil1.MarkasFilter = Markasfilter;
                                            profil1.ControlImageUrl = singleDataTable.Rows[j]["ControlImageUrl"].ToString();
                                            profil1.ControlImageHeight = singleDataTable.Rows[j]["ControlImageHeight"].ToString();
                                            profil1.ControlImageWidth = singleDataTable.Rows[j]["ControlImageWidth"].ToString();
                                            profil1.IsCardApply = Mwidth;
                                            profil1.CardAlign = singleDataTable.Rows[j]["CardAlign"].ToString();
                                            profil1.CardRowspan = singleDataTable.Rows[j]["CardRowspan"].ToString();
                                            profil1.CardColspan = singleDataTable.Rows[j]["CardColspan"].ToString();
                                            profil1.CardRownum = singleDataTable.Rows[j]["CardRownum"].ToString();
                                            profil1.CardColnum = singleDataTable.Rows[j]["CardColnum"].ToString();
                                            profil1.CardBackgroundImg = singleDataTable.Rows[j]["CardBackgroundImg"].ToString();
                                            profil1.CardBackgroundImgHeight = singleDataTable.Rows[j]["CardBackgroundImgHeight"].ToString();
                                            profil1.CardBackgroundImgWidth = singleDataTable.Rows[j]["CardBackgroundImgWidth"].ToString();
                                            profil1.ReadServername = singleDataTable.Rows[j]["ReadServername"].ToString();
                                            profil1.ReadDbname = singleDataTable.Rows[j]["ReadDbname"].ToString();
                                            profil1.ReadTabname = singleDataTable.Rows[j]["ReadTabname"].ToString();
                                            profil1.ReadColname = singleDataTable.Rows[j]["ReadColname"].ToString();
                                            profil1.IsBold = Bold;
                                            profil1.IsItallic = Italic;
                                            profil1.IsUnderline = Setunderline;
                                            profil1.IsReadonly = Isreadonly;
                                            profil1.IsMandatory = Ismandatory;
                                            // Module 280 appends its Enquiryno to every field link
                                            // as a query parameter, so link /x with Enquiryno 12
                                            // becomes /x?Enquiryno=12. An empty link becomes just
                                            // "?Enquiryno=12".
                                            if (myclass.ModuleID == 280) profil1.Link = singleDataTable.Rows[j]["linkurl"].ToString() + "?Enquiryno=" + myclass.Enquiryno;
                                            else profil1.Link = singleDataTable.Rows[j]["linkurl"].ToString();
                                            if (profil1.Link == null) profil1.Link = "";

                                            // Module 291 attaches the same five fixed card field
                                            // ids to every field.
                                            if (myclass.ModuleID == 291)
                                            {
                                                profil1.CardFields = new List<ButtonFieldsUpload>();
                                                ButtonFieldsUpload profil1card = new ButtonFieldsUpload();
                                                profil1card.FieldID = 366;
                                                ButtonFieldsUpload profil2card = new ButtonFieldsUpload();
                                                profil2card.FieldID = 869;
                                                ButtonFieldsUpload profil3card = new ButtonFieldsUpload();
                                                profil3card.FieldID = 380;
                                                ButtonFieldsUpload profil4card = new ButtonFieldsUpload();
                                                profil4card.FieldID = 370;
                                                ButtonFieldsUpload profil5card = new ButtonFieldsUpload();
                                                profil5card.FieldID = 373;
                                                profil1.CardFields.Add(profil1card);
                                                profil1.CardFields.Add(profil2card);
                                                profil1.CardFields.Add(profil3card);
                                                profil1.CardFields.Add(profil4card);
                                                profil1.CardFields.Add(profil5card);
                                            }

                                            bool Ismaincol1 = false, IsFormulaApply1 = false, IsSideDrawer1 = false, IsWatermarkPrint1 = false, IsFieldNamePrint1 = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsMaincol"].ToString(), out Ismaincol1);
                                            bool.TryParse(singleDataTable.Rows[j]["IsFormulaApply"].ToString(), out IsFormulaApply1);
                                            bool.TryParse(singleDataTable.Rows[j]["IsSideDrawer"].ToString(), out IsSideDrawer1);
                                            bool.TryParse(singleDataTable.Rows[j]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint1);
                                            bool.TryParse(singleDataTable.Rows[j]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint1);

                                            bool DefaultVisibility1 = true, IsPopUpOpen = false;
                                            bool.TryParse(singleDataTable.Rows[j]["DefaultVisibility"].ToString(), out DefaultVisibility1);
                                            bool.TryParse(singleDataTable.Rows[j]["IsPopUpOpen"].ToString(), out IsPopUpOpen);
                                            profil1.Fieldbgcolor = singleDataTable.Rows[j]["Fieldbgcolor"].ToString();
                                            profil1.Linkcol = singleDataTable.Rows[j]["linkcol"].ToString();
                                            profil1.DefaultVisible = DefaultVisibility1;
                                            profil1.IsPopUpOpen = IsPopUpOpen;
                                            int Zindex = 0;
                                            int.TryParse(singleDataTable.Rows[j]["zindex"].ToString(), out Zindex);
                                            profil1.Zindex = Zindex;



                                            // When a record row exists, the value is the field's
                                            // column in row 0 of ownDB1 if that column is present.
                                            // Otherwise it is the first row of a tblUserTable
                                            // entry whose name equals the field's Tabname without
                                            // regard to case, or empty if that table returned no
                                            // rows. A field found in neither keeps a null value.
                                            if (ownDB1.Rows.Count > 0)
                                            {
                                                if (profil1.Colname.Length > 0 && ownDB1.Columns.Contains(profil1.Colname))
                                                    profil1.FieldValue = ownDB1.Rows[0][profil1.Colname].ToString();
                                                else
                                                {

                                                    for (int m = 0; m < tblUserTable.Tables.Count; m++)
                                                    {
                                                        if (tblUserTable.Tables[m].TableName.ToUpper() == profil1.Tabname.ToUpper())
                                                        {
                                                            if (profil1.Colname.Length > 0 && tblUserTable.Tables[m].Columns.Contains(profil1.Colname))
                                                            {
                                                                if (tblUserTable.Tables[m].Rows.Count > 0)
                                                                    profil1.FieldValue = tblUserTable.Tables[m].Rows[0][profil1.Colname].ToString();
                                                                else
                                                                    profil1.FieldValue = "";
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // For a new record, a main column gets Updateid when
                                                // it is set. Otherwise the listed modules take the
                                                // first 11 characters of
                                                // UsingGuid()+RNGCharacterMask(), and the others ask
                                                // CreateIDModuleWise. The id is stored in Updateid,
                                                // so later main-column fields on this path show the
                                                // same id.
                                                if (Ismaincol1)
                                                {
                                                    if (Updateid.Length > 0)
                                                        profil1.FieldValue = Updateid;
                                                    else
                                                    {
                                                        if (myclass.ModuleID == 292|| myclass.ModuleID == 290 || myclass.ModuleID==289 || 
                                                            myclass.ModuleID == 339 || myclass.ModuleID==325 ||
                                                            myclass.ModuleID == 341 || myclass.ModuleID == 342 ||
                                                            myclass.ModuleID == 345 || myclass.ModuleID == 343 || myclass.ModuleID == 80 || myclass.ModuleID == 296)
                                                        {
                                                            string IDuni = UsingGuid() + RNGCharacterMask();
                                                            // Substring needs the combined string to be at least
                                                            // 11 characters long.
                                                            string Recordid1 = IDuni.Substring(0, 11);

                                                            profil1.FieldValue = Recordid1;
                                                            Updateid = Recordid1;
                                                        }
                                                        else
                                                        {
                                                            DataSet dtuniqueid = new DataSet();
                                                            UserAuthentication ua = new UserAuthentication();
                                                            dtuniqueid = ua.CreateIDModuleWise(myclass.ModuleID);
                                                            if (dtuniqueid.Tables[0].Rows.Count > 0)
                                                            {
                                                                profil1.FieldValue = dtuniqueid.Tables[0].Rows[0]["RecordID"].ToString();
                                                                Updateid = profil1.FieldValue;
                                                            }
                                                        }
                                                       
                                                    }

                                                }
                                                // The fallbacks for new records run in this order.
                                                // An empty NUMERIC field, matched case-sensitively,
                                                // becomes "0". Otherwise the listed audit columns,
                                                // emulatedby included, take the posting user id even
                                                // if a value was set above. Otherwise an empty value
                                                // takes DefaultValue. Example: a NUMERIC main column
                                                // given id A1 keeps A1.
                                                if (profil1.FieldValue == null) profil1.FieldValue = "";
                                                if (singleDataTable.Rows[j]["ValueType"].ToString() == "NUMERIC" && profil1.FieldValue.Length == 0) profil1.FieldValue = "0";
                                                else if (profil1.Colname.ToUpper() == ("gst_verify_by").ToUpper() || profil1.Colname.ToUpper() == ("CHECKER") ||
                                                    profil1.Colname.ToUpper() == ("USERID") || profil1.Colname.ToUpper() == ("CREATEDBY") ||
                                                    profil1.Colname.ToUpper() == ("ADDEDBY") || profil1.Colname.ToUpper() == ("ADDED_BY") || profil1.Colname.ToUpper() == "emulatedby".ToUpper())
                                                    profil1.FieldValue = myclass.Userid;
                                                else
                                                if (profil1.FieldValue.Length == 0) profil1.FieldValue = singleDataTable.Rows[j]["DefaultValue"].ToString();
                                            }


                                            profil1.ServerName = singleDataTable.Rows[j]["ServerName"].ToString();
                                            profil1.FieldID = singleDataTable.Rows[j]["FieldID"].ToString();

                                            // An IMAGE field with a value uses that value as its
                                            // image address.
                                            if (profil1.FieldValue != null)
                                            {
                                                if (profil1.FieldType.ToUpper() == "IMAGE" && profil1.FieldValue.Length > 0)
                                                {
                                                    profil1.ControlImageUrl = profil1.FieldValue;
                                                }
                                            }

                                            string formula = singleDataTable.Rows[j]["formula"].ToString();

                                            // An IFRAME field with no configured link uses its
                                            // value as the page address.
                                            if(profil1.FieldType.ToUpper()== "IFRAME" && profil1.Link.Length==0)
                                            {
                                                profil1.Link = profil1.FieldValue;
                                            }

                                            // Unlike the bar fields above, empty pieces are
                                            // skipped here, so "#qty#rate#" gives qty and rate. A
                                            // formula without # gives an empty list rather than
                                            // none.
                                            if (formula.Contains("#"))
                                            {
                                                profil1.Formula = new List<Formulas>();
                                                string[] Splittedstring = formula.Split('#');
                                                for (int m = 0; m < Splittedstring.Length; m++)
                                                {
                                                    if (Splittedstring[m].ToString().Length > 0)
                                                    {
                                                        Formulas frm = new Formulas();
                                                        frm.label = Splittedstring[m].ToString();
                                                        profil1.Formula.Add(frm);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                profil1.Formula = new List<Formulas>();
                                            }

                                            


                                            bool iscalcAPI = false;
                                            bool.TryParse(singleDataTable.Rows[j]["iscalcapi"].ToString(), out iscalcAPI);
                                            profil1.IscalcapiCall = iscalcAPI;
                                            profil1.ParentIDFormula = singleDataTable.Rows[j]["ParentIDFormula"].ToString();

                                            
                                            bool IsAPICall = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsAPICall"].ToString(), out IsAPICall);
                                            // Fields flagged IsAPICall carry a copy of table 17 as
                                            // their API field list. Both branches read ApiMethod
                                            // and APIURL from the definition.
                                            if(IsAPICall)
                                            { 
                                                DataTable paging = ds.Tables[17].Copy();
                                                
                                                profil1.IsAPICall = IsAPICall;
                                                profil1.APIMethod = singleDataTable.Rows[j]["ApiMethod"].ToString();
                                                profil1.APIURL = singleDataTable.Rows[j]["APIURL"].ToString();
                                                profil1.apifields = paging;
                                            }
                                            else
                                            {
                                                profil1.IsAPICall = IsAPICall;
                                                profil1.APIMethod = singleDataTable.Rows[j]["ApiMethod"].ToString();
                                                profil1.APIURL = singleDataTable.Rows[j]["APIURL"].ToString();
                                            }

                                            bool EnableFutureDate = false;
                                            bool.TryParse(singleDataTable.Rows[j]["EnableFutureDate"].ToString(), out EnableFutureDate);
                                            string EndDate = singleDataTable.Rows[j]["enddate"].ToString();
                                            // With EnableFutureDate, EndDate is empty. Otherwise
                                            // TODAY or a blank value becomes the server's current
                                            // date. Any other value is parsed with the server
                                            // culture and rewritten as yyyy-MM-dd, and it throws
                                            // if it cannot be parsed.
                                            if (EnableFutureDate)
                                            {
                                                profil1.EnableFutureDate = true;
                                                profil1.EndDate = "";
                                            }
                                            else
                                            {
                                                profil1.EnableFutureDate = false;
                                                if (EndDate.ToUpper() == "TODAY")
                                                {
                                                    EndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                                                }
                                                else if (EndDate.Length == 0)
                                                {
                                                    EndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                                                }
                                                else
                                                {
                                                    EndDate = System.DateTime.Parse(EndDate).ToString("yyyy-MM-dd");
                                                }
                                                profil1.EndDate = EndDate;
                                            }

                                            profil1.IsFormulaApply = IsFormulaApply1;
                                            profil1.IsSideDrawer = IsSideDrawer1;
                                            profil1.EditIconclass = singleDataTable.Rows[j]["EditIconclass"].ToString();
                                            bool Isedit = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsEdit"].ToString(), out Isedit);
                                            profil1.IsEdit = Isedit;
                                            profil1.IsFieldNamePrint = IsFieldNamePrint1;
                                            profil1.IsWatermarkPrint = IsWatermarkPrint1;
                                            profil1.WatermarkText = singleDataTable.Rows[j]["WatermarkText"].ToString();
                                            profil1.IsMainCol = Ismaincol1;
                                            profil1.IsConfirmCheck = true;
                                            // Field 564 gets the fixed dependent field 565. Field
                                            // 1181 gets 1179 plus a POST endpoint, which is empty
                                            // for CHECK value types.
                                            if (profil1.FieldID == "564")
                                            {
                                                profil1.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                DependentFieldsUpload dpflds = new DependentFieldsUpload();
                                                dpflds.FieldID = 565;
                                                profil1.dependentFieldsUploads.Add(dpflds);

                                            }

                                            if (profil1.FieldID == "1181")
                                            {
                                                profil1.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                DependentFieldsUpload dpflds = new DependentFieldsUpload();
                                                dpflds.FieldID = 1179;
                                                profil1.dependentFieldsUploads.Add(dpflds);
                                                profil1.APIMethod = "POST";
                                                if (profil1.ValueType.ToUpper() == "CHECK") profil1.APIURL = "";
                                                else profil1.APIURL = "https://logpanel.callcenter.example/api/Login/PostDynamic";

                                            }

                                            profil1.buttonFields = new List<ButtonFieldsUpload>();
                                            // Linked fields come from table 13. APIMethod is set
                                            // to POST on every pass, so whenever table 13 has rows
                                            // it overrides the ApiMethod read from the definition
                                            // above. msgbox ends with the last match's text.
                                            for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                                            {
                                                if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == profil1.FieldID)
                                                {
                                                    ButtonFieldsUpload buttonfields = new ButtonFieldsUpload();
                                                    buttonfields.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                                                    profil1.buttonFields.Add(buttonfields);
                                                    profil1.msgbox = ds.Tables[13].Rows[bu]["msgbox"].ToString();
                                                }
                                                profil1.APIMethod = "POST";
                                            }
                                            bool tempIsaddmore = false;
                                            bool.TryParse(singleDataTable.Rows[j]["IsAddMore"].ToString(), out tempIsaddmore);
                                            profil1.IsAddMore = tempIsaddmore;
                                            // Add-more fields get one entry per stored row. The
                                            // group name defaults to the field's Tabname and must
                                            // equal the AddmoreGroupname literal in one of the
                                            // table 12 results. Only results with at least one row
                                            // can match, and the first match wins.
                                            if (tempIsaddmore)
                                            {
                                                string AddmoreGrpname = "";
                                                if (singleDataTable.Rows[j]["Addmoregrpname"].ToString().Length == 0) AddmoreGrpname = profil1.Tabname;
                                                else AddmoreGrpname = singleDataTable.Rows[j]["Addmoregrpname"].ToString();

                                                profil1.AddMoreGroup = AddmoreGrpname;
                                                profil1.addmorevalues = new List<AddMoreValues>();

                                                if (mdswithdiffservers.Tables.Count > 0)
                                                {
                                                    int indexvalue = -1;
                                                    for (int bu = 0; bu < mdswithdiffservers.Tables.Count; bu++)
                                                    {
                                                        if (mdswithdiffservers.Tables[bu].Columns.Contains("AddmoreGroupname"))
                                                        {
                                                            if (mdswithdiffservers.Tables[bu].Rows.Count > 0)
                                                            {
                                                                if (mdswithdiffservers.Tables[bu].Rows[0]["AddmoreGroupname"].ToString().ToUpper() == profil1.AddMoreGroup.ToUpper())
                                                                {
                                                                    indexvalue = bu;
                                                                    break;
                                                                }
                                                            }

                                                        }
                                                    }
                                                    if (indexvalue != -1)
                                                    {

                                                        // Each row with a non-empty value in the field's
                                                        // column becomes an entry whose ValIndex is its row
                                                        // position plus one, so skipped blank rows leave
                                                        // gaps. Example: values in rows 0 and 2 give indexes
                                                        // 1 and 3. FieldID must parse as an integer.
                                                        for (int bu = 0; bu < mdswithdiffservers.Tables[indexvalue].Rows.Count; bu++)
                                                        {
                                                            DataTable dtcheck = new DataTable();
                                                            dtcheck = mdswithdiffservers.Tables[indexvalue];
                                                            if (dtcheck.Columns.Contains(profil1.Colname))
                                                            {
                                                                string ty = mdswithdiffservers.Tables[indexvalue].Rows[bu][profil1.Colname].ToString();
                                                                if (ty.Length > 0)
                                                                {
                                                                    AddMoreValues values = new AddMoreValues();
                                                                    values.ValIndex = bu + 1;
                                                                    values.FieldValue = mdswithdiffservers.Tables[indexvalue].Rows[bu][profil1.Colname].ToString();
                                                                    values.FieldID_N = int.Parse(profil1.FieldID);
                                                                    values.FieldName_N = profil1.FieldName;
                                                                    profil1.addmorevalues.Add(values);
                                                                }
                                                            }
                                                        }

                                                    }

                                                }
                                                else
                                                {
                                                    // With no table 12 results at all, values come from
                                                    // the main record rows, and each of those rows must
                                                    // have the field's column.
                                                    for (int bu = 0; bu < ownDB1.Rows.Count; bu++)
                                                    {
                                                        string nytyt = ownDB1.Rows[bu][profil1.Colname].ToString();
                                                        if (nytyt.Length > 0)
                                                        {
                                                            AddMoreValues values = new AddMoreValues();
                                                            values.ValIndex = bu + 1;
                                                            values.FieldValue = ownDB1.Rows[bu][profil1.Colname].ToString();
                                                            values.FieldID_N = int.Parse(profil1.FieldID);
                                                            values.FieldName_N = profil1.FieldName;
                                                            profil1.addmorevalues.Add(values);

                                                        }
                                                    }

                                                }
                                                // This loop runs at most once, and only when the
                                                // main record has no rows. It adds a single blank
                                                // entry with ValIndex 1, or "0" for NUMERIC. When
                                                // ownDB1 has rows, nothing is added.
                                                for (int bu = ownDB1.Rows.Count; bu < 1; bu++)
                                                {
                                                    AddMoreValues values = new AddMoreValues();
                                                    values.ValIndex = bu + 1;
                                                    if (singleDataTable.Rows[j]["ValueType"].ToString() == "NUMERIC") values.FieldValue = "0";
                                                    else values.FieldValue = "";
                                                    values.FieldID_N = int.Parse(profil1.FieldID);
                                                    values.FieldName_N = profil1.FieldName;
                                                    profil1.addmorevalues.Add(values);

                                                }
                                            }
                                            // Side-drawer fields get a JSON body built from the
                                            // tags that GetDynamicJsonField returns. Tags named
                                            // USERID, FieldID or ModuleID, in any case, are filled
                                            // in, and the others keep their default value.
                                            // Example: tags USERID and ModuleID give
                                            // {"USERID":"u1","ModuleID":"67"}.
                                            if (IsSideDrawer1)
                                            {
                                                string newjson = "";
                                                profil1.jsonTags = new List<JsonTags>();
                                                DataTable dtjson = new DataTable();
                                                dtjson = myadmin.GetDynamicJsonField(myclass.ModuleID.ToString(), profil1.FieldID);
                                                for (int bu = 0; bu < dtjson.Rows.Count; bu++)
                                                {
                                                    JsonTags tags = new JsonTags();
                                                    tags.Tagname = dtjson.Rows[bu]["JsonTag"].ToString();
                                                    if (tags.Tagname.ToUpper() == ("USERID").ToUpper()) tags.TagValue = myclass.Userid;
                                                    else if (tags.Tagname.ToUpper() == ("FieldID").ToUpper()) tags.TagValue = profil1.FieldID;
                                                    else if (tags.Tagname.ToUpper() == ("ModuleID").ToUpper()) tags.TagValue = myclass.ModuleID.ToString();
                                                    profil1.jsonTags.Add(tags);
                                                    newjson = newjson + "\"" + tags.Tagname + "\":\"" + tags.TagValue + "\",";
                                                }
                                                // Drops the trailing comma. With no tags the string
                                                // stays empty and the braces give {}.
                                                if (newjson.Length > 1) newjson = newjson.Substring(0, newjson.Length - 1);
                                                newjson = "{" + newjson + "}";

                                                profil1.NewJson = newjson;
                                            }
                                            profil1.DropDownSplitData = new List<Dropdownsplit>();
                                            // Dropdown splits from table 8 say which field and
                                            // index each part of this field's value goes to.
                                            // IsSplit is set when at least one split exists, and
                                            // both ids must parse as integers.
                                            for (int bu = 0; bu < ds.Tables[8].Rows.Count; bu++)
                                            {
                                                if (profil1.FieldID == ds.Tables[8].Rows[bu]["fieldid"].ToString())
                                                {
                                                    Dropdownsplit dsplit = new Dropdownsplit();
                                                    dsplit.FieldID = int.Parse(ds.Tables[8].Rows[bu]["printinfieldid"].ToString());
                                                    dsplit.Index = int.Parse(ds.Tables[8].Rows[bu]["printindex"].ToString());
                                                    profil1.DropDownSplitData.Add(dsplit);
                                                    profil1.IsSplit = true;
                                                }

                                            }




                                            profil1.parentFields = new List<ParentFields1>();
                                            // Parent links come from table 10 rows for this module
                                            // and field, and each ParentID must parse as an
                                            // integer.
                                            if (ds.Tables[10].Rows.Count > 0)
                                            {
                                                DataTable dtTable4 = ds.Tables[10].Clone();
                                                foreach (DataRow yc in ds.Tables[10].Select("Moduleid='" + myclass.ModuleID + "' AND Fieldid='" + profil1.FieldID + "'"))
                                                {
                                                    dtTable4.ImportRow(yc);
                                                }
                                                for (int m = 0; m < dtTable4.Rows.Count; m++)
                                                {
                                                    ParentFields1 pfld = new ParentFields1();
                                                    pfld.ParentID = int.Parse(dtTable4.Rows[m]["ParentID"].ToString());
                                                    profil1.parentFields.Add(pfld);
                                                }
                                            }
                                            prof.Values.Add(profil1);
                                        }
                                        data.Fields.Add(prof);

                                        // Adds eleven more nested tabs, one for each financial
                                        // year from the current one back ten years. Example:
                                        // current year N gives tabs N, N-1, down to N-10. A month
                                        // greater than 3 is the same April cut-off used above.
                                        if (IsShowbalance)
                                        {
                                            int CurrentYear = 0;
                                            if (System.DateTime.Now.Month > 3)
                                            {
                                                CurrentYear = System.DateTime.Now.Year;

                                            }
                                            else
                                            {
                                                CurrentYear = System.DateTime.Now.AddYears(-1).Year;
                                            }

                                            for (int bu = CurrentYear; bu >= (CurrentYear - 10); bu--)
                                            {
                                                ProfileFields profil = new ProfileFields();
                                                profil.Nestedtab = bu.ToString();
                                                profil.TabAliasName = bu.ToString();
                                                profil.Values = new List<ProfileFieldData>();
                                                profil.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                                profil.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                                profil.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                                prof.TabType = ds.Tables[4].Rows[k]["TabType"].ToString();
                                                prof.ActiveColor = ds.Tables[4].Rows[k]["ActiveColor"].ToString();
                                                prof.InActiveColor = ds.Tables[4].Rows[k]["inactivecolor"].ToString();
                                                prof.Hovercolor = ds.Tables[4].Rows[k]["nest_Hovercolor"].ToString();
                                                profil.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                                bool Nest_Isbold1 = false, Nest_IsItalic1 = false, Nest_IsUnderline1 = false;
                                                bool.TryParse(ds.Tables[4].Rows[k]["Nest_Isbold"].ToString(), out Nest_Isbold1);
                                                bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsItalic"].ToString(), out Nest_IsItalic1);
                                                bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsUnderline"].ToString(), out Nest_IsUnderline1);
                                                prof.Isbold = Isbold;
                                                prof.IsItalic = Isitalic;
                                                prof.IsUnderline = IsUnderline;
                                                prof.FontName = ds.Tables[4].Rows[k]["Nest_fontname"].ToString();
                                                prof.nestdtabsecbgcolor = ds.Tables[4].Rows[k]["nestdtabsecbgcolor"].ToString();

                                                profil.Values = new List<ProfileFieldData>();
                                                singleDataTable.Reset();
                                                singleDataTable = ds.Tables[2].Clone();
                                                // Balance tab fields are the IsUseforDynamicPrint=1
                                                // definitions of this nested tab, filtered by
                                                // prof.Nestedtab as it stands after any rename
                                                // above.
                                                foreach (DataRow yc in ds.Tables[2].Select("Groupname='" + data.Tabname + "' and NestedTab='" + prof.Nestedtab + "' and IsUseforDynamicPrint=1"))
                                                {
                                                    singleDataTable.ImportRow(yc);
                                                }
                                                for (int v = 0; v < singleDataTable.Rows.Count; v++)
                                                {
                                                    ProfileFieldData profil1 = new ProfileFieldData();
                                                    bool Isreadonly = false, Ismandatory = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["IsReadonly"].ToString(), out Isreadonly);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsMandatory"].ToString(), out Ismandatory);

                                                    bool Mwidth = false, Bold = false, Setunderline = false, Italic = false, IsReportcol = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["MWidth"].ToString(), out Mwidth);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsBold"].ToString(), out Bold);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsItallic"].ToString(), out Italic);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsUnderline"].ToString(), out Setunderline);
                                                    profil1.EditIconclass = singleDataTable.Rows[v]["EditIconclass"].ToString();
                                                    bool Isedit = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["IsEdit"].ToString(), out Isedit);
                                                    profil1.IsEdit = Isedit;

                                                    profil1.Colname = singleDataTable.Rows[v]["Colname"].ToString();
                                                    profil1.Dbname = singleDataTable.Rows[v]["Dbname"].ToString();
                                                    profil1.FieldName = singleDataTable.Rows[v]["FieldName"].ToString();
                                                    profil1.ToolTip = singleDataTable.Rows[v]["tooltip"].ToString();
                                                    profil1.FieldType = singleDataTable.Rows[v]["FieldType"].ToString();
                                                    profil1.Rownum = int.Parse(singleDataTable.Rows[v]["Rownum"].ToString());
                                                    profil1.Colnum = int.Parse(singleDataTable.Rows[v]["Colnum"].ToString());
                                                    profil1.Moduleid = myclass.ModuleID;
                                                    profil1.ValueType = singleDataTable.Rows[v]["ValueType"].ToString();
                                                    profil1.Tabname = singleDataTable.Rows[v]["Tabname"].ToString();
                                                    profil1.Width = singleDataTable.Rows[v]["Width"].ToString();
                                                    profil1.LabelDirection = singleDataTable.Rows[v]["LabelDirection"].ToString();
                                                    profil1.Height = singleDataTable.Rows[v]["Height"].ToString();
                                                    profil1.Align = singleDataTable.Rows[v]["Align"].ToString();
                                                    profil1.Bgcolor = singleDataTable.Rows[v]["Bgcolor"].ToString();
                                                    profil1.fontcolor = singleDataTable.Rows[v]["fontcolor"].ToString();
                                                    profil1.FontSize = singleDataTable.Rows[v]["FontSize"].ToString();
                                                    profil1.Fontname = singleDataTable.Rows[v]["Fontname"].ToString();
                                                    profil1.TextFontname = singleDataTable.Rows[v]["TextFontname"].ToString();
                                                    profil1.bordercolor = singleDataTable.Rows[v]["bordercolor"].ToString();
                                                    if (profil1.bordercolor.Length > 0) profil1.IsBorderApply = true;
                                                    else profil1.IsBorderApply = false;
                                                    profil1.Shape = singleDataTable.Rows[v]["Shape"].ToString();
                                                    profil1.ClsIcon = singleDataTable.Rows[v]["ClsIcon"].ToString();
                                                    profil1.MWidth = singleDataTable.Rows[v]["MWidth"].ToString();
                                                    profil1.Linkmoduleid = singleDataTable.Rows[v]["Linkmoduleid"].ToString();
                                                    profil1.StructureModuleID = singleDataTable.Rows[v]["StructureModuleID"].ToString();
                                                    profil1.TextFontSize = singleDataTable.Rows[v]["TextFontSize"].ToString();
                                                    profil1.TextFontColor = singleDataTable.Rows[v]["TextFontColor"].ToString();
                                                    profil1.TextBgcolor = singleDataTable.Rows[v]["TextBgcolor"].ToString();
                                                    profil1.TextAlignment = singleDataTable.Rows[v]["TextAlignment"].ToString();
                                                    profil1.PopupHeight = singleDataTable.Rows[v]["PopupHeight"].ToString();
                                                    profil1.PopupWidth = singleDataTable.Rows[v]["PopupWidth"].ToString();
                                                    profil1.APIURL2 = singleDataTable.Rows[v]["APIURL2"].ToString();

                                                    bool Isbgunderline = false, Isbgitalic = false, Isbgbold = false, Markasfilter = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["IsReportcol"].ToString(), out IsReportcol);
                                                    bool.TryParse(singleDataTable.Rows[v]["Markasfilter"].ToString(), out Markasfilter);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsTextUnderLine"].ToString(), out Isbgunderline);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsTextItalic"].ToString(), out Isbgitalic);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsTextBold"].ToString(), out Isbgbold);
                                                    profil1.IsTextBold = Isbgbold;
                                                    profil1.IsTextItalic = Isbgitalic;
                                                    profil1.IsTextUnderLine = Isbgunderline;
                                                    profil1.IsReportCol = IsReportcol;
                                                    profil1.MarkasFilter = Markasfilter;
                                                    // Balance fields always carry the current date as
                                                    // EndDate, with no future-date check.
                                                    profil1.EndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                                                    profil1.ControlImageUrl = singleDataTable.Rows[v]["ControlImageUrl"].ToString();
                                                    profil1.ControlImageHeight = singleDataTable.Rows[v]["ControlImageHeight"].ToString();
                                                    profil1.ControlImageWidth = singleDataTable.Rows[v]["ControlImageWidth"].ToString();
                                                    profil1.IsCardApply = Mwidth;
                                                    profil1.CardAlign = singleDataTable.Rows[v]["CardAlign"].ToString();
                                                    profil1.CardRowspan = singleDataTable.Rows[v]["CardRowspan"].ToString();
                                                    profil1.CardColspan = singleDataTable.Rows[v]["CardColspan"].ToString();
                                                    profil1.CardRownum = singleDataTable.Rows[v]["CardRownum"].ToString();
                                                    profil1.CardColnum = singleDataTable.Rows[v]["CardColnum"].ToString();
                                                    profil1.CardBackgroundImg = singleDataTable.Rows[v]["CardBackgroundImg"].ToString();
                                                    profil1.CardBackgroundImgHeight = singleDataTable.Rows[v]["CardBackgroundImgHeight"].ToString();
                                                    profil1.CardBackgroundImgWidth = singleDataTable.Rows[v]["CardBackgroundImgWidth"].ToString();
                                                    profil1.ReadServername = singleDataTable.Rows[v]["ReadServername"].ToString();
                                                    profil1.ReadDbname = singleDataTable.Rows[v]["ReadDbname"].ToString();
                                                    profil1.ReadTabname = singleDataTable.Rows[v]["ReadTabname"].ToString();
                                                    profil1.ReadColname = singleDataTable.Rows[v]["ReadColname"].ToString();
                                                    profil1.IsBold = Bold;
                                                    profil1.IsItallic = Italic;
                                                    profil1.IsUnderline = Setunderline;
                                                    profil1.IsReadonly = Isreadonly;
                                                    profil1.IsMandatory = Ismandatory;
                                                    if (myclass.ModuleID == 280) profil1.Link = singleDataTable.Rows[v]["linkurl"].ToString() + "?Enquiryno=" + myclass.Enquiryno;
                                                    else profil1.Link = singleDataTable.Rows[v]["linkurl"].ToString();
                                                    bool Ismaincol1 = false, IsFormulaApply1 = false, IsSideDrawer1 = false, IsWatermarkPrint1 = false, IsFieldNamePrint1 = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["IsMaincol"].ToString(), out Ismaincol1);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsFormulaApply"].ToString(), out IsFormulaApply1);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsSideDrawer"].ToString(), out IsSideDrawer1);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint1);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint1);

                                                    bool DefaultVisibility1 = true, IsPopUpOpen = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["DefaultVisibility"].ToString(), out DefaultVisibility1);
                                                    bool.TryParse(singleDataTable.Rows[v]["IsPopUpOpen"].ToString(), out IsPopUpOpen);

                                                    profil1.DefaultVisible = DefaultVisibility1;
                                                    profil1.IsPopUpOpen = IsPopUpOpen;
                                                    profil1.Fieldbgcolor = singleDataTable.Rows[v]["Fieldbgcolor"].ToString();
                                                    profil1.Linkcol = singleDataTable.Rows[v]["linkcol"].ToString();
                                                    int Zindex = 0;
                                                    int.TryParse(singleDataTable.Rows[v]["zindex"].ToString(), out Zindex);
                                                    profil1.Zindex = Zindex;



                                                    // In balance tabs a NUMERIC field stops at "0"
                                                    // before the balance lookup. Main columns stay null,
                                                    // the audit columns take the user id, and other
                                                    // fields read their column from that year's balance
                                                    // query.
                                                    if (singleDataTable.Rows[v]["ValueType"].ToString() == "NUMERIC") profil1.FieldValue = "0";
                                                    else if (Ismaincol1)
                                                    {
                                                    }
                                                    else if (profil1.Colname.ToUpper() == ("gst_verify_by").ToUpper() ||
                                                        profil1.Colname.ToUpper() == ("CHECKER") || profil1.Colname.ToUpper() == ("USERID") ||
                                                        profil1.Colname.ToUpper() == ("CREATEDBY") || profil1.Colname.ToUpper() == ("ADDEDBY") || profil1.Colname.ToUpper() == ("ADDED_BY"))
                                                        profil1.FieldValue = myclass.Userid;
                                                    else if (IsShowbalance)
                                                    {
                                                        DataTable dtyatra = new DataTable();
                                                        UserAuthentication ua = new UserAuthentication();
                                                        // The party's database prefix and code come from
                                                        // GetYatraname. The query is rebuilt for each field
                                                        // and each year tab.
                                                        dtyatra = ua.GetYatraname("", myclass.RecordID, "PARTY");
                                                        if (dtyatra.Rows.Count > 0)
                                                        {
                                                            string Tablename = "";
                                                            string Aldevex = dtyatra.Rows[0]["Aldevex"].ToString();
                                                            Tablename = Aldevex + bu.ToString();
                                                            string Code = dtyatra.Rows[0]["AldevexCode"].ToString();
                                                            string Querystr = "";

                                                            string Code1 = "PARTY";
                                                            // Code1 is fixed to PARTY, so the PARTY form runs.
                                                            // AMOUNT is that year's opening column plus the sum
                                                            // of the party's voucher amounts, with @CODE bound
                                                            // to the party code. A field whose column is missing
                                                            // gets "0", and when no row comes back the value
                                                            // stays unset.
                                                            if (Code1.ToUpper() == ("PARTY"))
                                                                Querystr = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_" + bu + ",0) as Opening,PR.CS_OB_" + bu + "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + Tablename + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE),'0') AS AMOUNT from " + dtyatra.Rows[0]["Aldevex"].ToString() + ".DBO.PARTY PR where code=@CODE";
                                                            else if (Code1.ToUpper() == ("VENDOR"))
                                                                Querystr = "SELECT PR.VN_VEN_COD as Code, PR.VN_COMPANY as Name,Isnull(PR.VN_OB_" + bu + ",0) as Opening, PR.VN_OB_" + bu + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + Tablename + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS AMOUNT FROM " + dtyatra.Rows[0]["Aldevex"].ToString() + ".DBO.VENDOR PR WHERE  VN_VEN_COD=@CODE order by AMOUNT desc";


                                                            UserAuthentication ua1 = new UserAuthentication();
                                                            DataTable yyu = new DataTable();
                                                            yyu = ua1.GetPARTYVENData(Code, Querystr);
                                                            if (yyu.Rows.Count > 0)
                                                            {
                                                                if (yyu.Columns.Contains(profil1.Colname))
                                                                    profil1.FieldValue = yyu.Rows[0][profil1.Colname].ToString();
                                                                else
                                                                    profil1.FieldValue = "0";

                                                            }
                                                        }
                                                    }
                                                    else
                                                        profil1.FieldValue = singleDataTable.Rows[v]["DefaultValue"].ToString();


                                                    profil1.ServerName = singleDataTable.Rows[v]["ServerName"].ToString();

                                                    string formula = singleDataTable.Rows[v]["formula"].ToString();

                                                    if (formula.Contains("#"))
                                                    {
                                                        profil1.Formula = new List<Formulas>();
                                                        string[] Splittedstring = formula.Split('#');
                                                        for (int m = 0; m < Splittedstring.Length; m++)
                                                        {
                                                            Formulas frm = new Formulas();
                                                            frm.label = Splittedstring[m].ToString();
                                                            profil1.Formula.Add(frm);
                                                        }
                                                    }

                                                    bool iscalcAPI = false;
                                                    bool.TryParse(singleDataTable.Rows[v]["iscalcapi"].ToString(), out iscalcAPI);
                                                    profil1.IscalcapiCall = iscalcAPI;
                                                    profil1.ParentIDFormula = singleDataTable.Rows[v]["ParentIDFormula"].ToString();

                                                    profil1.IsFormulaApply = IsFormulaApply1;
                                                    profil1.IsSideDrawer = IsSideDrawer1;
                                                    profil1.FieldID = singleDataTable.Rows[v]["FieldID"].ToString();

                                                    profil1.IsFieldNamePrint = IsFieldNamePrint1;
                                                    profil1.IsWatermarkPrint = IsWatermarkPrint1;
                                                    profil1.WatermarkText = singleDataTable.Rows[v]["WatermarkText"].ToString();
                                                    profil1.IsMainCol = Ismaincol1;
                                                    profil1.IsConfirmCheck = true;
                                                    profil1.buttonFields = new List<ButtonFieldsUpload>();
                                                    profil1.DropDownSplitData = new List<Dropdownsplit>();
                                                    profil1.parentFields = new List<ParentFields1>();



                                                    profil.Values.Add(profil1);
                                                }
                                                data.Fields.Add(profil);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // On the sub-tab path, each sub-tab listed in table 11
                                        // becomes a ProfileFields named after the nested tab. Its
                                        // fields are the table 2 rows whose Groupname is the
                                        // sub-tab name and whose NestedTab is this nested tab.
                                        for (int j = 0; j < emsubtabs.Rows.Count; j++)
                                        {
                                            ProfileFields profil = new ProfileFields();
                                            profil.Nestedtab = ds.Tables[4].Rows[k]["NestedTab"].ToString();
                                            profil.TabAliasName = profil.Nestedtab;
                                            bool Isaddmore = false;
                                            bool.TryParse(ds.Tables[4].Rows[k]["Isaddmore"].ToString(), out Isaddmore);
                                            if (profil.Nestedtab.ToUpper().Contains("ADD MORE")) profil.IsAddMore = true;
                                            else profil.IsAddMore = false;

                                            // IsAddMore ends up with the table 4 flag.
                                            profil.IsAddMore = Isaddmore;
                                            profil.Values = new List<ProfileFieldData>();

                                            profil.fontcolor = ds.Tables[4].Rows[k]["nest_fontcolor"].ToString();
                                            profil.TabType = ds.Tables[4].Rows[k]["TabType"].ToString();

                                            profil.Hovercolor = ds.Tables[4].Rows[k]["nest_Hovercolor"].ToString();
                                            profil.ActiveColor = ds.Tables[4].Rows[k]["ActiveColor"].ToString();
                                            profil.InActiveColor = ds.Tables[4].Rows[k]["inactivecolor"].ToString();
                                            profil.FontSize = ds.Tables[4].Rows[k]["nest_fontsize"].ToString();
                                            profil.Bgcolor = ds.Tables[4].Rows[k]["nest_bgcolor"].ToString();
                                            profil.clsicon = ds.Tables[4].Rows[k]["nest_clsicon"].ToString();
                                            profil.nestdtabsecbgcolor = ds.Tables[4].Rows[k]["nestdtabsecbgcolor"].ToString();


                                            bool Nest_Isbold = false, Nest_IsItalic = false, Nest_IsUnderline = false;
                                            bool.TryParse(ds.Tables[4].Rows[k]["Nest_Isbold"].ToString(), out Nest_Isbold);
                                            bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsItalic"].ToString(), out Nest_IsItalic);
                                            bool.TryParse(ds.Tables[4].Rows[k]["Nest_IsUnderline"].ToString(), out Nest_IsUnderline);
                                            profil.Isbold = Isbold;
                                            profil.IsItalic = Isitalic;
                                            profil.IsUnderline = IsUnderline;
                                            profil.FontName = ds.Tables[4].Rows[k]["Nest_fontname"].ToString();
                                            string nestedtabname = emsubtabs.Rows[j]["Subtabname"].ToString();
                                            DataTable tableaa11 = ds.Tables[2].Clone();
                                            foreach (DataRow yc in ds.Tables[2].Select("Groupname='" + nestedtabname + "' and NestedTab='" + ds.Tables[4].Rows[k]["NestedTab"].ToString() + "'"))
                                            {
                                                tableaa11.ImportRow(yc);
                                            }
                                            for (int v = 0; v < tableaa11.Rows.Count; v++)
                                            {
                                                ProfileFieldData profil1 = new ProfileFieldData();
                                                bool Isreadonly = false, Ismandatory = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsReadonly"].ToString(), out Isreadonly);
                                                bool.TryParse(tableaa11.Rows[v]["IsMandatory"].ToString(), out Ismandatory);

                                                bool Mwidth = false, Bold = false, Setunderline = false, Italic = false, IsReportcol = false;
                                                bool.TryParse(tableaa11.Rows[v]["MWidth"].ToString(), out Mwidth);
                                                bool.TryParse(tableaa11.Rows[v]["IsBold"].ToString(), out Bold);
                                                bool.TryParse(tableaa11.Rows[v]["IsItallic"].ToString(), out Italic);
                                                bool.TryParse(tableaa11.Rows[v]["IsUnderline"].ToString(), out Setunderline);

                                                bool ISPDF = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsPDF"].ToString(), out ISPDF);
                                                profil1.IsPDFCol = ISPDF;
                                                int PDFRownum = 0, PDFColnum = 0;
                                                int.TryParse(tableaa11.Rows[v]["PDFRownum"].ToString(), out PDFRownum);
                                                int.TryParse(tableaa11.Rows[v]["PDFColnum"].ToString(), out PDFColnum);
                                                profil1.PDFRownum = PDFRownum.ToString();
                                                profil1.PDFColnum = PDFColnum.ToString();
                                                int SearchRownum = 0, SearchColnum = 0;
                                                int.TryParse(tableaa11.Rows[v]["SearchRownum"].ToString(), out SearchRownum);
                                                int.TryParse(tableaa11.Rows[v]["SearchColnum"].ToString(), out SearchColnum);
                                                profil1.SearchRownum = SearchRownum;
                                                profil1.SearchColnum = SearchColnum;
                                                profil1.SearchHeight = tableaa11.Rows[v]["SearchHeight"].ToString();
                                                profil1.SearchWidth = tableaa11.Rows[v]["SearchWidth"].ToString();
                                                profil1.PDFHeight = tableaa11.Rows[v]["PDFHeight"].ToString();
                                                profil1.PDFWidth = tableaa11.Rows[v]["PDFWidth"].ToString();
                                                profil1.Regex = tableaa11.Rows[v]["Regex"].ToString();
                                                profil1.RegexMessage = tableaa11.Rows[v]["RegexMessage"].ToString();
                                                profil1.Colname = tableaa11.Rows[v]["Colname"].ToString();
                                                profil1.Dbname = tableaa11.Rows[v]["Dbname"].ToString();
                                                profil1.FieldName = tableaa11.Rows[v]["FieldName"].ToString();
                                                profil1.ToolTip = tableaa11.Rows[v]["tooltip"].ToString();

                                                profil1.EditIconclass = tableaa11.Rows[v]["EditIconclass"].ToString();
                                                bool Isedit = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsEdit"].ToString(), out Isedit);
                                                profil1.IsEdit = Isedit;

                                                profil1.FieldType = tableaa11.Rows[v]["FieldType"].ToString();
                                                profil1.Rownum = int.Parse(tableaa11.Rows[v]["Rownum"].ToString());
                                                profil1.Colnum = int.Parse(tableaa11.Rows[v]["Colnum"].ToString());
                                                profil1.Moduleid = myclass.ModuleID;
                                                profil1.ValueType = tableaa11.Rows[v]["ValueType"].ToString();
                                                profil1.Tabname = tableaa11.Rows[v]["Tabname"].ToString();
                                                profil1.LabelDirection = tableaa11.Rows[v]["LabelDirection"].ToString();
                                                profil1.Width = tableaa11.Rows[v]["Width"].ToString();
                                                profil1.Height = tableaa11.Rows[v]["Height"].ToString();
                                                profil1.Align = tableaa11.Rows[v]["Align"].ToString();
                                                profil1.Fontname = tableaa11.Rows[v]["Fontname"].ToString();
                                                profil1.bordercolor = tableaa11.Rows[v]["bordercolor"].ToString();
                                                if (profil1.bordercolor.Length > 0) profil1.IsBorderApply = true;
                                                else profil1.IsBorderApply = false;
                                                profil1.TextFontname = tableaa11.Rows[v]["TextFontname"].ToString();
                                                profil1.Shape = tableaa11.Rows[v]["Shape"].ToString();
                                                profil1.Bgcolor = tableaa11.Rows[v]["Bgcolor"].ToString();
                                                profil1.fontcolor = tableaa11.Rows[v]["fontcolor"].ToString();
                                                profil1.FontSize = tableaa11.Rows[v]["FontSize"].ToString();
                                                profil1.ClsIcon = tableaa11.Rows[v]["ClsIcon"].ToString();
                                                bool Isbgunderline = false, Isbgitalic = false, Isbgbold = false, Markasfilter = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsReportcol"].ToString(), out IsReportcol);
                                                bool.TryParse(tableaa11.Rows[v]["Markasfilter"].ToString(), out Markasfilter);
                                                bool.TryParse(tableaa11.Rows[v]["IsTextUnderLine"].ToString(), out Isbgunderline);
                                                bool.TryParse(tableaa11.Rows[v]["IsTextItalic"].ToString(), out Isbgitalic);
                                                bool.TryParse(tableaa11.Rows[v]["IsTextBold"].ToString(), out Isbgbold);
                                                profil1.IsReportCol = IsReportcol;
                                                profil1.MarkasFilter = Markasfilter;
                                                // Sub-tab fields always carry the current date as
                                                // EndDate.
                                                profil1.EndDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                                                profil1.IsTextBold = Isbgbold;
                                                profil1.IsTextItalic = Isbgitalic;
                                                profil1.IsTextUnderLine = Isbgunderline;

                                                profil1.Linkmoduleid = tableaa11.Rows[v]["Linkmoduleid"].ToString();
                                                profil1.StructureModuleID = tableaa11.Rows[v]["StructureModuleID"].ToString();

                                                profil1.MWidth = tableaa11.Rows[v]["MWidth"].ToString();
                                                profil1.APIURL2 = tableaa11.Rows[v]["APIURL2"].ToString();
                                                profil1.PopupHeight = tableaa11.Rows[v]["PopupHeight"].ToString();
                                                profil1.PopupWidth = tableaa11.Rows[v]["PopupWidth"].ToString();
                                                profil1.TextFontSize = tableaa11.Rows[v]["TextFontSize"].ToString();
                                                profil1.TextFontColor = tableaa11.Rows[v]["TextFontColor"].ToString();
                                                profil1.TextBgcolor = tableaa11.Rows[v]["TextBgcolor"].ToString();
                                                profil1.TextAlignment = tableaa11.Rows[v]["TextAlignment"].ToString();
                                                profil1.ControlImageUrl = tableaa11.Rows[v]["ControlImageUrl"].ToString();
                                                profil1.ControlImageHeight = tableaa11.Rows[v]["ControlImageHeight"].ToString();
                                                profil1.ControlImageWidth = tableaa11.Rows[v]["ControlImageWidth"].ToString();
                                                profil1.IsCardApply = Mwidth;
                                                profil1.CardAlign = tableaa11.Rows[v]["CardAlign"].ToString();
                                                profil1.CardRowspan = tableaa11.Rows[v]["CardRowspan"].ToString();
                                                profil1.CardColspan = tableaa11.Rows[v]["CardColspan"].ToString();
                                                profil1.CardRownum = tableaa11.Rows[v]["CardRownum"].ToString();
                                                profil1.CardColnum = tableaa11.Rows[v]["CardColnum"].ToString();
                                                profil1.CardBackgroundImg = tableaa11.Rows[v]["CardBackgroundImg"].ToString();
                                                profil1.CardBackgroundImgHeight = tableaa11.Rows[v]["CardBackgroundImgHeight"].ToString();
                                                profil1.CardBackgroundImgWidth = tableaa11.Rows[v]["CardBackgroundImgWidth"].ToString();
                                                profil1.ReadServername = tableaa11.Rows[v]["ReadServername"].ToString();
                                                profil1.ReadDbname = tableaa11.Rows[v]["ReadDbname"].ToString();
                                                profil1.ReadTabname = tableaa11.Rows[v]["ReadTabname"].ToString();
                                                profil1.ReadColname = tableaa11.Rows[v]["ReadColname"].ToString();
                                                profil1.IsBold = Bold;
                                                profil1.IsItallic = Italic;
                                                profil1.IsUnderline = Setunderline;
                                                profil1.IsReadonly = Isreadonly;
                                                profil1.IsMandatory = Ismandatory;
                                                if (myclass.ModuleID == 280) profil1.Link = tableaa11.Rows[v]["linkurl"].ToString() + "?Enquiryno=" + myclass.Enquiryno;
                                                else profil1.Link = tableaa11.Rows[v]["linkurl"].ToString();
                                                if (myclass.ModuleID == 291)
                                                {
                                                    profil1.CardFields = new List<ButtonFieldsUpload>();
                                                    ButtonFieldsUpload profil1card = new ButtonFieldsUpload();
                                                    profil1card.FieldID = 366;
                                                    ButtonFieldsUpload profil2card = new ButtonFieldsUpload();
                                                    profil2card.FieldID = 869;
                                                    ButtonFieldsUpload profil3card = new ButtonFieldsUpload();
                                                    profil3card.FieldID = 380;
                                                    ButtonFieldsUpload profil4card = new ButtonFieldsUpload();
                                                    profil4card.FieldID = 370;
                                                    ButtonFieldsUpload profil5card = new ButtonFieldsUpload();
                                                    profil5card.FieldID = 373;
                                                    profil1.CardFields.Add(profil1card);
                                                    profil1.CardFields.Add(profil2card);
                                                    profil1.CardFields.Add(profil3card);
                                                    profil1.CardFields.Add(profil4card);
                                                    profil1.CardFields.Add(profil5card);
                                                }
                                                bool IsReadonly1 = false;
                                                bool.TryParse(tableaa11.Rows[v]["iscalcapi"].ToString(), out IsReadonly1);
                                                profil1.IscalcapiCall = IsReadonly1;
                                                profil1.ParentIDFormula = tableaa11.Rows[v]["ParentIDFormula"].ToString();

                                                bool Ismaincol1 = false, IsFormulaApply1 = false, IsSideDrawer1 = false, IsWatermarkPrint1 = false, IsFieldNamePrint1 = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsMaincol"].ToString(), out Ismaincol1);
                                                bool.TryParse(tableaa11.Rows[v]["IsFormulaApply"].ToString(), out IsFormulaApply1);
                                                bool.TryParse(tableaa11.Rows[v]["IsSideDrawer"].ToString(), out IsSideDrawer1);
                                                bool.TryParse(tableaa11.Rows[v]["IsWatermarkPrint"].ToString(), out IsWatermarkPrint1);
                                                bool.TryParse(tableaa11.Rows[v]["IsFieldNamePrint"].ToString(), out IsFieldNamePrint1);

                                                bool DefaultVisibility1 = true, IsPopUpOpen = false;
                                                bool.TryParse(tableaa11.Rows[v]["DefaultVisibility"].ToString(), out DefaultVisibility1);
                                                bool.TryParse(tableaa11.Rows[v]["IsPopUpOpen"].ToString(), out IsPopUpOpen);

                                                profil1.DefaultVisible = DefaultVisibility1;
                                                profil1.IsPopUpOpen = IsPopUpOpen;
                                                profil1.Fieldbgcolor = tableaa11.Rows[v]["Fieldbgcolor"].ToString();
                                                profil1.Linkcol = tableaa11.Rows[v]["linkcol"].ToString();
                                                int Zindex = 0;
                                                int.TryParse(tableaa11.Rows[v]["zindex"].ToString(), out Zindex);
                                                profil1.Zindex = Zindex;



                                                // Here a record row supplies a value only from row 0
                                                // of ownDB1, with no fallback to the per-table
                                                // results. For a new record: NUMERIC gives "0", main
                                                // columns get a local id for modules 292 and 339 or
                                                // one from CreateIDModuleWise without touching
                                                // Updateid, the five audit columns take the user id,
                                                // and everything else is empty.
                                                if (ownDB1.Rows.Count > 0)
                                                {
                                                    if (profil1.Colname.Length > 0 && ownDB1.Columns.Contains(profil1.Colname))
                                                        profil1.FieldValue = ownDB1.Rows[0][profil1.Colname].ToString();

                                                }
                                                else
                                                {
                                                    if (tableaa11.Rows[v]["ValueType"].ToString() == "NUMERIC") profil1.FieldValue = "0";
                                                    else if (Ismaincol1)
                                                    {
                                                        if (myclass.ModuleID == 292 || myclass.ModuleID == 339)
                                                        {
                                                            string IDuni = UsingGuid() + RNGCharacterMask();
                                                            string Recordid1 = IDuni.Substring(0, 11);
                                                            profil1.FieldValue = Recordid1;
                                                        }
                                                        else
                                                        {
                                                            DataSet dtuniqueid = new DataSet();
                                                            UserAuthentication ua = new UserAuthentication();
                                                            dtuniqueid = ua.CreateIDModuleWise(myclass.ModuleID);
                                                            if (dtuniqueid.Tables[0].Rows.Count > 0)
                                                            {
                                                                profil1.FieldValue = dtuniqueid.Tables[0].Rows[0]["RecordID"].ToString();
                                                            }
                                                        }

                                                    }
                                                    else if (profil1.Colname.ToUpper() == ("CHECKER") || profil1.Colname.ToUpper() == ("USERID") || profil1.Colname.ToUpper() == ("CREATEDBY")
                                                        || profil1.Colname.ToUpper() == ("ADDEDBY") || profil1.Colname.ToUpper() == ("ADDED_BY"))
                                                        profil1.FieldValue = myclass.Userid;
                                                    else profil1.FieldValue = "";
                                                }
                                                profil1.ServerName = tableaa11.Rows[v]["ServerName"].ToString();

                                                string formula = tableaa11.Rows[v]["formula"].ToString();

                                                if (formula.Contains("#"))
                                                {
                                                    profil1.Formula = new List<Formulas>();
                                                    string[] Splittedstring = formula.Split('#');
                                                    for (int m = 0; m < Splittedstring.Length; m++)
                                                    {
                                                        Formulas frm = new Formulas();
                                                        frm.label = Splittedstring[m].ToString();
                                                        profil1.Formula.Add(frm);
                                                    }
                                                }

                                                profil1.IsFormulaApply = IsFormulaApply1;
                                                profil1.IsSideDrawer = IsSideDrawer1;
                                                profil1.FieldID = tableaa11.Rows[v]["FieldID"].ToString();
                                                profil1.IsFieldNamePrint = IsFieldNamePrint1;
                                                profil1.IsWatermarkPrint = IsWatermarkPrint1;
                                                profil1.WatermarkText = tableaa11.Rows[v]["WatermarkText"].ToString();
                                                profil1.IsMainCol = Ismaincol1;
                                                if (profil1.FieldID == "564")
                                                {
                                                    profil1.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                    DependentFieldsUpload dpflds = new DependentFieldsUpload();
                                                    dpflds.FieldID = 565;
                                                    profil1.dependentFieldsUploads.Add(dpflds);

                                                }
                                                if (profil1.FieldID == "1181")
                                                {
                                                    profil1.dependentFieldsUploads = new List<DependentFieldsUpload>();
                                                    DependentFieldsUpload dpflds = new DependentFieldsUpload();
                                                    dpflds.FieldID = 1179;
                                                    profil1.dependentFieldsUploads.Add(dpflds);
                                                    profil1.APIMethod = "POST";
                                                    profil1.APIURL = "https://logpanel.callcenter.example/api/Login/PostDynamic";

                                                }
                                                profil1.buttonFields = new List<ButtonFieldsUpload>();
                                                // On this path each table 13 pass sets APIURL to the
                                                // fixed endpoint. The IsAPICall block right after
                                                // replaces APIMethod and APIURL with the
                                                // definition's values, so the definition wins.
                                                for (int bu = 0; bu < ds.Tables[13].Rows.Count; bu++)
                                                {
                                                    if (ds.Tables[13].Rows[bu]["buttonid"].ToString() == profil1.FieldID)
                                                    {
                                                        ButtonFieldsUpload buttonfields = new ButtonFieldsUpload();
                                                        buttonfields.FieldID = int.Parse(ds.Tables[13].Rows[bu]["fieldid"].ToString());
                                                        profil1.buttonFields.Add(buttonfields);
                                                        profil1.msgbox = ds.Tables[13].Rows[bu]["msgbox"].ToString();
                                                    }
                                                    profil1.APIMethod = "POST";
                                                    profil1.APIURL = "https://logpanel.callcenter.example/api/Login/PostDynamic";
                                                }

                                                bool IsAPICall = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsAPICall"].ToString(), out IsAPICall);
                                                if (IsAPICall)
                                                {
                                                    DataTable paging = ds.Tables[17].Copy();

                                                    profil1.IsAPICall = IsAPICall;
                                                    profil1.APIMethod = tableaa11.Rows[v]["APIMethod"].ToString();
                                                    profil1.APIURL = tableaa11.Rows[v]["APIURL"].ToString();
                                                    profil1.apifields = paging;
                                                }
                                                else
                                                {
                                                    profil1.IsAPICall = IsAPICall;
                                                    profil1.APIMethod = tableaa11.Rows[v]["APIMethod"].ToString();
                                                    profil1.APIURL = tableaa11.Rows[v]["APIURL"].ToString();
                                                }

                                                bool tempIsaddmore = false;
                                                bool.TryParse(tableaa11.Rows[v]["IsAddMore"].ToString(), out tempIsaddmore);
                                                profil1.IsAddMore = tempIsaddmore;
                                                // The add-more group is found the same way as on the
                                                // main path: the first table 12 result with rows
                                                // whose AddmoreGroupname matches.
                                                if (tempIsaddmore)
                                                {
                                                    string AddmoreGrpname = "";
                                                    if (tableaa11.Rows[v]["Addmoregrpname"].ToString().Length == 0) AddmoreGrpname = profil1.Tabname;
                                                    else AddmoreGrpname = tableaa11.Rows[v]["Addmoregrpname"].ToString();

                                                    profil1.AddMoreGroup = AddmoreGrpname;
                                                    profil1.addmorevalues = new List<AddMoreValues>();

                                                    if (mdswithdiffservers.Tables.Count > 0)
                                                    {
                                                        int indexvalue = -1;
                                                        for (int bu = 0; bu < mdswithdiffservers.Tables.Count; bu++)
                                                        {
                                                            if (mdswithdiffservers.Tables[bu].Columns.Contains("AddmoreGroupname"))
                                                            {
                                                                if (mdswithdiffservers.Tables[bu].Rows.Count > 0)
                                                                {
                                                                    if (mdswithdiffservers.Tables[bu].Rows[0]["AddmoreGroupname"].ToString().ToUpper() == profil1.AddMoreGroup.ToUpper())
                                                                    {
                                                                        indexvalue = bu;
                                                                        break;
                                                                    }
                                                                }

                                                            }
                                                        }
                                                        if (indexvalue != -1)
                                                        {
                                                            // Unlike the main path, blank values are kept, so
                                                            // ValIndex runs 1 to n without gaps. A missing
                                                            // column gives empty strings.
                                                            for (int bu = 0; bu < mdswithdiffservers.Tables[indexvalue].Rows.Count; bu++)
                                                            {
                                                                AddMoreValues values = new AddMoreValues();
                                                                values.ValIndex = bu + 1;
                                                                values.FieldValue = mdswithdiffservers.Tables[indexvalue].Columns.Contains(profil1.Colname) ? mdswithdiffservers.Tables[indexvalue].Rows[bu][profil1.Colname].ToString() : "";
                                                                values.FieldID_N = int.Parse(profil1.FieldID);
                                                                values.FieldName_N = profil1.FieldName;
                                                                profil1.addmorevalues.Add(values);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int bu = 0; bu < ownDB1.Rows.Count; bu++)
                                                        {
                                                            AddMoreValues values = new AddMoreValues();
                                                            values.ValIndex = bu + 1;
                                                            values.FieldValue = ownDB1.Rows[bu][profil1.Colname].ToString();
                                                            values.FieldID_N = int.Parse(profil1.FieldID);
                                                            values.FieldName_N = profil1.FieldName;
                                                            profil1.addmorevalues.Add(values);
                                                        }
                                                    }
                                                    // As on the main path, one blank entry is added only
                                                    // when the main record has no rows.
                                                    for (int bu = ownDB1.Rows.Count; bu < 1; bu++)
                                                    {
                                                        AddMoreValues values = new AddMoreValues();
                                                        values.ValIndex = bu + 1;
                                                        if (tableaa11.Rows[v]["ValueType"].ToString() == "NUMERIC") values.FieldValue = "0";
                                                        else values.FieldValue = "";
                                                        values.FieldID_N = int.Parse(profil1.FieldID);
                                                        values.FieldName_N = profil1.FieldName;
                                                        profil1.addmorevalues.Add(values);
                                                    }
                                                }
                                                if (IsSideDrawer1)
                                                {
                                                    string newjson = "";
                                                    profil1.jsonTags = new List<JsonTags>();
                                                    DataTable dtjson = new DataTable();
                                                    dtjson = myadmin.GetDynamicJsonField(myclass.ModuleID.ToString(), profil1.FieldID);
                                                    for (int bu = 0; bu < dtjson.Rows.Count; bu++)
                                                    {
                                                        JsonTags tags = new JsonTags();
                                                        tags.Tagname = dtjson.Rows[bu]["JsonTag"].ToString();
                                                        if (tags.Tagname.ToUpper() == ("USERID").ToUpper()) tags.TagValue = myclass.Userid;
                                                        else if (tags.Tagname.ToUpper() == ("FieldID").ToUpper()) tags.TagValue = profil1.FieldID;
                                                        else if (tags.Tagname.ToUpper() == ("ModuleID").ToUpper()) tags.TagValue = myclass.ModuleID.ToString();
                                                        profil1.jsonTags.Add(tags);
                                                        newjson = newjson + "\"" + tags.Tagname + "\":\"" + tags.TagValue + "\",";
                                                    }
                                                    if (newjson.Length > 1) newjson = newjson.Substring(0, newjson.Length - 1);
                                                    newjson = "{" + newjson + "}";

                                                    profil1.NewJson = newjson;
                                                }
                                                profil1.DropDownSplitData = new List<Dropdownsplit>();
                                                for (int bu = 0; bu < ds.Tables[8].Rows.Count; bu++)
                                                {
                                                    if (profil1.FieldID == ds.Tables[8].Rows[bu]["fieldid"].ToString())
                                                    {
                                                        Dropdownsplit dsplit = new Dropdownsplit();
                                                        dsplit.FieldID = int.Parse(ds.Tables[8].Rows[bu]["printinfieldid"].ToString());
                                                        dsplit.Index = int.Parse(ds.Tables[8].Rows[bu]["printindex"].ToString());
                                                        profil1.DropDownSplitData.Add(dsplit);
                                                        profil1.IsSplit = true;
                                                    }
                                                }
                                                profil1.parentFields = new List<ParentFields1>();
                                                if (ds.Tables[10].Rows.Count > 0)
                                                {
                                                    DataTable dtTable4 = ds.Tables[10].Clone();
                                                    foreach (DataRow yc in ds.Tables[10].Select("Moduleid='" + myclass.ModuleID + "' AND Fieldid='" + profil1.FieldID + "'"))
                                                    {
                                                        dtTable4.ImportRow(yc);
                                                    }
                                                    for (int m = 0; m < dtTable4.Rows.Count; m++)
                                                    {
                                                        ParentFields1 pfld = new ParentFields1();
                                                        pfld.ParentID = int.Parse(dtTable4.Rows[m]["ParentID"].ToString());
                                                        profil1.parentFields.Add(pfld);
                                                    }
                                                }
                                                profil.Values.Add(profil1);
                                            }
                                            data.Fields.Add(profil);
                                        }
                                    }

                                }
                            }
                        }
                        // The group whose Groupseq is 1 gets an extra empty nested tab named after
                        // the record's Lead_type value, but only when the main record has that
                        // column and at least one row.
                        if (ds.Tables[3].Rows[i]["Groupseq"].ToString().ToUpper() == "1")
                        {
                            if (ownDB1.Rows.Count > 0)
                            {
                                if (ownDB1.Columns.Contains("Lead_Type"))
                                {
                                    ProfileFields profil = new ProfileFields();

                                    profil.Nestedtab = ownDB1.Rows[0]["Lead_type"].ToString();
                                    profil.TabAliasName = profil.Nestedtab;
                                    profil.Values = new List<ProfileFieldData>();
                                    data.Fields.Add(profil);
                                }
                            }
                        }
                        // Every group receives the same add-more group list from table 9.
                        data.addmoregroupslist = new List<AddMoreGroupsList>();
                        for (int k = 0; k < ds.Tables[9].Rows.Count; k++)
                        {
                            AddMoreGroupsList add = new AddMoreGroupsList();
                            add.Groupname = ds.Tables[9].Rows[k]["Addmoregroup"].ToString();
                            data.addmoregroupslist.Add(add);
                        }
                        myres.Data.Add(data);
                    }//if (IsAllowed)
                }
                // Each row of table 1, including any files merged in from the module table
                // earlier, becomes one UserFiles entry.
                myres.UserUploadedFiles = new List<UserFiles>();
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    UserFiles ufls = new UserFiles();
                    ufls.Type = ds.Tables[1].Rows[i]["Type"].ToString();
                    ufls.FileLink = ds.Tables[1].Rows[i]["FileLink"].ToString();
                    ufls.Filename = ds.Tables[1].Rows[i]["Filename"].ToString();
                    ufls.Uploadedon = ds.Tables[1].Rows[i]["creationdate"].ToString();
                    ufls.AccuracyPer = ds.Tables[1].Rows[i]["AccuracyPer"].ToString();
                    ufls.Status = ds.Tables[1].Rows[i]["Status"].ToString();
                    myres.UserUploadedFiles.Add(ufls);
                }
                // One fixed Approve button, tied to the Filename column, is sent with every
                // successful response.
                myres.tablebuttons = new List<TableButtons>();
                TableButtons tabb = new TableButtons();
                tabb.ButtonName = "Approve";
                tabb.columnnames = new List<ColList>();
                ColList col = new ColList();
                col.Colname = "Filename";
                tabb.columnnames.Add(col);
                myres.tablebuttons.Add(tabb);
                // The file types travel in an extra UserFiles entry added after the real files, so
                // the list's last element holds only fileTypes.
                UserFiles uf = new UserFiles();
                uf.fileTypes = new List<FileType>();
                for (int i = 0; i < ds.Tables[6].Rows.Count; i++)
                {
                    FileType ft = new FileType();
                    ft.FileTypeName = ds.Tables[6].Rows[i]["filetype"].ToString();
                    uf.fileTypes.Add(ft);
                }
                myres.UserUploadedFiles.Add(uf);





            }

            else
            {
                // On a user mismatch the response carries only this message and default values,
                // and it still goes out with status 201.
                myres.ErrorMsg = "Invalid Userid Please Check the Userid";
            }
            // Jsonstring holds an indented rendering of the response. The encrypted branch
            // serializes again without indentation.
            Jsonstring = Newtonsoft.Json.JsonConvert.SerializeObject(myres, Newtonsoft.Json.Formatting.Indented);
            if (Isallapiencrypt.ToUpper() == "YES")
            {

                // Encrypted mode returns the encrypted text as the body, so the client receives a
                // JSON string to decrypt. Plain mode hands myres to content negotiation. Both
                // return 201 Created.
                string jsonStringencrypt = Encryptapidata(Newtonsoft.Json.JsonConvert.SerializeObject(myres).ToString());
                return Request.CreateResponse(HttpStatusCode.Created, jsonStringencrypt);

            }
            else return Request.CreateResponse(HttpStatusCode.Created, myres);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a T-SQL single-quoted literal, so
        /// ab'c becomes ab''c. A null is returned as null, and string concatenation in C# turns it
        /// into an empty string.
        /// </summary>
        private static string QuoteSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
