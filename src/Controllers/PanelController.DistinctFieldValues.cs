/*
 * Serves the candidate values for a dependent form field. A POST request names a module, field,
 * database, table and column, plus the current values of the field's parent fields. The answer
 * lists matching values, and for each value the fields and tabs it shows, hides or renames. The
 * request may arrive encrypted; one setting decides whether it is decrypted and re-read, and
 * whether the response is encrypted. After checking that the request's Userid matches the
 * signed-in name, the method reads field metadata from UserAuthentication. It then picks one
 * source in a fixed order: schema lookups for database, table and column pickers; a
 * metadata-driven query when the field's data source is flagged common; a chain of module- and
 * field-specific SQL texts; and last a generic query built from column metadata. Every result row
 * is read through its ColValue and ColValue1 columns, whichever source produced it.
 */
using AdminPanelAPI.Models;
using Google.Apis.Util.Store;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web.Http;
using System.Net.Http.Formatting;
using System.Security.Claims;
using System.Web;
using System.Dynamic;
using System.Web.UI.WebControls;
using RestSharp;
using Microsoft.SqlServer.Server;
using ClosedXML.Excel;
using System.Runtime.Caching;
using System.Xml.Serialization;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Newtonsoft.Json.Serialization;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// A caller holding any one of the listed roles passes authorization. The same route then
        /// answers either with data or with an ErrorMessage, so callers must inspect the body
        /// rather than rely on the status code.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetDistinctValues")]
        public HttpResponseMessage GetDistinctValues(DistinctValueReq myclass)
        {
            // The identity's Name is what the request's Userid is compared against further down,
            // so the cast to ClaimsIdentity is needed to read it.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleClaims = from c in identity.Claims
                                             where c.Type == ClaimTypes.Role
                                             select c.Value;
            // The Isallapiencrypt app setting controls both directions: whether the incoming body
            // is decrypted, and whether the outgoing response is encrypted before it is returned.
            string Isapiencrypt = System.Configuration.ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (Isapiencrypt == "YES")
            {
                // In encrypted mode only EncryptedData is read from the posted object. The
                // decrypted text must be the JSON of a whole DistinctValueReq, because it replaces
                // the request wholesale and every later field comes from it.
                var decryptdata = Decryptapidata(myclass.EncryptedData);
                myclass = JsonConvert.DeserializeObject<DistinctValueReq>(decryptdata);
            }
            // The response object is filled on both paths: with values when the user matches, or
            // with only an error message when it does not.
            DistinctValueResp res = new DistinctValueResp();

            // This is a case-insensitive check that the request speaks for the signed-in user; for
            // example "abc01" matches a name of "ABC01". Every data lookup below runs only when
            // this holds, and later queries such as the prepaid-card one filter by this same
            // Userid.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataTable dtdatasouce = new DataTable();
                UserAuthentication temp = new UserAuthentication();
                DataTable dtchildfields = new DataTable();
                DataSet dschildfield = new DataSet();
                // GetChildFields returns three tables that the rest of the method reads by
                // position. Table 0 lists the dependent child fields, table 1 lists display
                // columns for composite values, and table 2 holds the data-source flags.
                dschildfield = temp.GetChildFields(myclass.FieldID, myclass.ModuleID,myclass.Userid);
                dtchildfields = dschildfield.Tables[0];
                DataTable dtcols = new DataTable();
                dtcols = dschildfield.Tables[1];
                DataTable dtdt = new DataTable();
                // Only the first row of table 2 is read. If that table is empty,
                // isdatasourcecommon stays false and readcolId stays empty, which sends the
                // request past the common-source branch.
                dtdt = dschildfield.Tables[2];
                bool isdatasourcecommon = false;
                string readcolId = "";
                if (dtdt.Rows.Count > 0)
                {
                    // bool.TryParse leaves isdatasourcecommon false for any text other than "True"
                    // or "False" (case-insensitive), including an empty or DBNull value.
                    bool.TryParse(dtdt.Rows[0]["isdatasourcecommon"].ToString(), out isdatasourcecommon);
                    // readcolId is passed only to distinctvaluev2, next to a query that may name a
                    // @ReadColnameType parameter.
                    readcolId = dtdt.Rows[0]["ReadColnameType"].ToString();
                }

                DataSet dstabvisiblity = new DataSet();
                // Tab visibility rules for this field are fetched once and then filtered per value
                // inside the result loop. This avoids one database call per returned value.
                dstabvisiblity = temp.Gettabvisible(myclass.FieldID.ToString(), myclass.ModuleID.ToString());
                res.childfields = new List<ChildFields>();
                // Each child field is returned by ID only, so the client knows which dependent
                // fields to refresh. An unparsable Fieldid becomes 0 because the TryParse result
                // is ignored.
                for (int i = 0; i < dtchildfields.Rows.Count; i++)
                {
                    int colid = 0;
                    int.TryParse(dtchildfields.Rows[i]["Fieldid"].ToString(), out colid);
                    ChildFields fields = new ChildFields();
                    fields.FieldID = colid;
                    res.childfields.Add(fields);
                }
                res.ErrorMessage = "";
                // When the client names no server, "CLOUD" is used. The server name is passed to
                // both distinctvalue and distinctvaluev2.
                string servername = "CLOUD";
                if (myclass.ServerName != null)
                    servername = myclass.ServerName;
                // Null search text is turned into an empty string so that the later Length checks
                // and string concatenations do not fail. An empty search then matches everything
                // in the LIKE '%...%' filters.
                if (myclass.SearchText == null)
                    myclass.SearchText = "";
                string dbname = "";
                // These locals start empty and are filled only by the branches that need them. The
                // final distinctvalue call always receives all of them, so an unused one arrives
                // as "".
                string traveldate = "", tabname = "", colname = "", readdbname = "", readtabname = "", customquery = "";
                // Schema pickers are checked first, before the common-source flag and every module
                // rule. A field whose column is DBNAME, DEFAULTDBNAME or READDBNAME therefore
                // always lists databases, whatever its other metadata says.
                if (myclass.Colname.ToUpper() == "DEFAULTDBNAME" || myclass.Colname.ToUpper() == "DBNAME" || myclass.Colname.ToUpper() == "READDBNAME")
                {
                    if (myclass.parentFields != null)
                    {
                        string _loadcompanies = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            // Each pass overwrites the value, so only the last parent's value is
                            // used; with parents [A, B], databases are loaded for B.
                            _loadcompanies = pfields.ParentValue;
                        }
                        // When parentFields is null, this call is skipped and dtdatasouce stays an
                        // empty table, so the response carries no values.
                        dtdatasouce = temp.LoadDatabaseNEW(_loadcompanies);
                    }

                }

                else if (myclass.Colname.ToUpper() == "DefaultTablename".ToUpper() || myclass.Colname.ToUpper() == "DefaultTabname".ToUpper() || myclass.Colname.ToUpper() == "TABNAME" || myclass.Colname.ToUpper() == "READTABNAME")
                {
                    if (myclass.parentFields != null)
                    {
                        string _companycode = "", _dbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            // Two parent ID pairs feed the database name and the company code, so
                            // the same picker works under either parent layout. If both IDs of a
                            // pair are present, the one later in the list wins.
                            if (pfields.ParentID == 1563 || pfields.ParentID == 1441)
                                _dbname = pfields.ParentValue;
                            if (pfields.ParentID == 1564 || pfields.ParentID == 1440)
                                _companycode = pfields.ParentValue;
                        }
                        DataSet dsloadtables = new DataSet();
                        dsloadtables = temp.LoadDatabaseTables(_companycode, _dbname);
                        // Only the first table of the returned set is used as the value source.
                        dtdatasouce = dsloadtables.Tables[0];
                    }
                }

                else if (myclass.Colname.ToUpper() == "Colname".ToUpper() || myclass.Colname.ToUpper() == "readColname".ToUpper())
                {
                    if (myclass.parentFields != null)
                    {
                        string tabnamenew = "", dbnamenew = "", companycode = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            // Column pickers use the same database parent IDs as table pickers.
                            // Parent 1564 satisfies both the tabnamenew and the companycode tests,
                            // so that one value fills both.
                            if (pfields.ParentID == 1563 || pfields.ParentID == 1441)
                                dbnamenew = pfields.ParentValue;
                            if (pfields.ParentID == 1564 || pfields.ParentID == 1440)
                                tabnamenew = pfields.ParentValue;
                            if (pfields.ParentID == 1564 || pfields.ParentID == 1442)
                                companycode = pfields.ParentValue;
                        }
                        dtdatasouce = temp.LoadDatabaseTableColumnsv2(tabnamenew, dbnamenew, companycode);
                    }
                }
                else if (isdatasourcecommon)
                {
                    // In the common-source branch the request's own Dbname and Tabname are the
                    // query target. readdbname and readtabname are set here but are not passed on,
                    // because this branch ends in distinctvaluev2.
                    dbname = myclass.Dbname;
                    tabname = myclass.Tabname;
                    colname = myclass.Colname;
                    readdbname = myclass.Dbname;
                    readtabname = myclass.Tabname;
                    // When display columns are configured, each value becomes a pipe-joined
                    // composite. The row-0 Colname is the searchable key, and every PrintColname
                    // is appended after it.
                    if (dtcols.Rows.Count > 0)
                    {
                        customquery = "";
                        string subcolnameread = "";
                        // Worked example: with row 0 Colname = Code and PrintColname entries Code
                        // and Name, the loop below builds "Cast(Code as Nvarchar)+'|'+cast(Code as
                        // nvarchar)+'|'+cast(Name as nvarchar)". A row then returns something like
                        // "P1|P1|Acme", while ColValue1 holds the raw key.
                        subcolnameread = "Cast(" + dtcols.Rows[0]["Colname"].ToString() + " as Nvarchar)";
                        colname = dtcols.Rows[0]["Colname"].ToString();
                        for (int i = 0; i < dtcols.Rows.Count; i++)
                            subcolnameread = subcolnameread + "+'|'+cast(" + dtcols.Rows[i]["PrintColname"].ToString() + " as nvarchar)";
                        // At most 100 rows are returned. The key column is matched by substring
                        // against the search text, and the database and table names go through
                        // SqlIdentifier while the search text goes through EscapeSqlLiteral.
                        customquery = "Select top(100) (" + subcolnameread + ") as ColValue," + colname + " as ColValue1 from " + SqlIdentifier(myclass.Dbname) + ".dbo." + SqlIdentifier(myclass.Tabname) + " Where " + colname + " Like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                        
                        DataSet dsparent = new DataSet();
                        // Parent metadata maps each parent field ID to the column in the target
                        // table that it filters. A null data set, or a first table with no rows,
                        // adds no parent filters.
                        dsparent = temp.GetParentFields(myclass.FieldID);
                        DataTable dtparentfields = new DataTable();
                        if (dsparent != null)
                        {
                            if (dsparent.Tables[0].Rows.Count > 0)
                            {
                                // For each parent sent by the client, the matching metadata rows
                                // are copied into a fresh clone. Only the first match's
                                // ParentColname is used, and it adds one AND condition per parent.
                                foreach (ParentFields pfields in myclass.parentFields)
                                {
                                    dtparentfields = dsparent.Tables[0].Clone();
                                    // The filter text compares ParentID as a quoted literal; for
                                    // example parent 1441 gives "ParentID='1441'".
                                    foreach (DataRow dr in dsparent.Tables[0].Select("ParentID='" + pfields.ParentID + "'"))
                                    {
                                        dtparentfields.ImportRow(dr);
                                    }
                                    
                                    if (dtparentfields.Rows.Count > 0)
                                    {
                                        // Field 165 is special-cased: every matched parent column
                                        // is required to equal '1', whatever value the client
                                        // sent.
                                        if (myclass.FieldID == 165)
                                            customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='1'";
                                        else
                                        {
                                            // Metadata rows with an empty ParentColname add no
                                            // condition, so a parent can be listed without
                                            // filtering the values.
                                            if (dtparentfields.Rows[0]["ParentColname"].ToString().Length > 0)
                                                customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='" + EscapeSqlLiteral(pfields.ParentValue) + "'";
                                        }
                                    }
                                }
                            }

                        }
                        // Ordering is by ColValue1, which is the raw key column, not by the
                        // composite display text.
                        customquery += " order by ColValue1";
                    }
                    else
                    {
                        DataSet dsparent = new DataSet();
                        dsparent = temp.GetParentFields(myclass.FieldID);
                        DataTable dtparentfields = new DataTable();
                        if (dsparent != null)
                        {
                            if (dsparent.Tables[0].Rows.Count > 0)
                            {
                                // Without display columns, the distinct values of the requested
                                // column itself are listed. This form is built only when parent
                                // metadata exists, and null values are excluded.
                                customquery = "Select Distinct(" + SqlIdentifier(myclass.Colname) + ") as ColValue," + SqlIdentifier(myclass.Colname) + " as ColValue1 from " + SqlIdentifier(myclass.Dbname) + ".dbo." + SqlIdentifier(myclass.Tabname) + " where  " + SqlIdentifier(myclass.Colname) + " is not null";
                                // The LIKE filter is added only for a non-empty search, so an
                                // empty search lists every distinct value that passes the parent
                                // filters.
                                if(myclass.SearchText.Length>0)
                                    customquery = customquery+ " and " + SqlIdentifier(myclass.Colname) + " like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                                foreach (ParentFields pfields in myclass.parentFields)
                                {
                                    dtparentfields = dsparent.Tables[0].Clone();
                                    foreach (DataRow dr in dsparent.Tables[0].Select("ParentID='" + pfields.ParentID + "'"))
                                    {
                                        dtparentfields.ImportRow(dr);
                                    }
                                    
                                    if (dtparentfields.Rows.Count > 0)
                                    {
                                        // Each matched parent adds an equality on its
                                        // ParentColname. For example ParentColname "Region" with
                                        // value "North" appends " and Region ='North'".
                                        customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='" + pfields.ParentValue + "'";
                                    }
                                }
                                // Here ColValue and ColValue1 are the same column, so ordering by
                                // ColValue gives the same order as ColValue1.
                                customquery += " order by ColValue";
                            }
                            else
                            {
                                // With no parent metadata at all, the rows are filtered by
                                // ReadColnameType. The query text names @ReadColnameType and
                                // @searchtext, and readcolId and SearchText are passed next to it
                                // to distinctvaluev2. A non-empty search uses the extra LIKE form.
                                if (myclass.SearchText.Length > 0)
                                    customquery = "Select Distinct(" + colname + ") as ColValue," + colname + " as ColValue1 from [" + myclass.Dbname + "].dbo.[" + myclass.Tabname + "] where ReadColnameType=@ReadColnameType and " + colname + " like '%'+@searchtext+'%' and len(@searchtext)>0 order by ColValue1";
                                else
                                    customquery = "Select Distinct(" + colname + ") as ColValue," + colname + " as ColValue1 from [" + myclass.Dbname + "].dbo.[" + myclass.Tabname + "] where ReadColnameType=@ReadColnameType order by ColValue1";
                            }
                        }
                    }
                    if (readdbname.Length == 0)
                        readdbname = myclass.Dbname;
                    // distinctvaluev2 is used only by the common-source branch. It receives the
                    // finished SQL text, the server name, readcolId and the search text, and
                    // returns the table that the loop below turns into values.
                    dtdatasouce = temp.distinctvaluev2(customquery, servername, readcolId,myclass.SearchText);
                }
                else
                {
                    // This branch handles the GL_descrip column, except for module 345 and for
                    // field 636, which fall through to their own rules further down. Branch order
                    // matters: the first condition that matches decides the query.
                    if (myclass.Colname.ToUpper() == "GL_descrip".ToUpper() && myclass.ModuleID != 345 && myclass.FieldID != 636)
                    {
                        string finyear = "";
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                DateTime dte;
                                // Each parent value is classified by whether it parses as a date.
                                // Date parents set the financial year, and any other parent
                                // overwrites dbname, so the last non-date parent names the
                                // database.
                                bool ifint = DateTime.TryParse(pfields.ParentValue, out dte);
                                if (ifint)
                                {
                                    DateTime _date = DateTime.Parse(pfields.ParentValue);
                                    // The year is counted as starting in April and is labelled by
                                    // its starting calendar year. For example 2024-02-10 gives
                                    // "2023", and 2024-04-01 gives "2024".
                                    if (_date.Month < 4)
                                    {
                                        _date = DateTime.Parse(pfields.ParentValue);
                                        _date = _date.AddYears(-1);
                                        finyear = _date.Year.ToString();
                                    }
                                    else
                                    {
                                        _date = DateTime.Parse(pfields.ParentValue);
                                        finyear = _date.Year.ToString();
                                    }

                                }
                                else
                                    dbname = pfields.ParentValue;
                            }
                        }
                        // A database name "XYZ" and a date of 2024-03-15 give "XYZ2023". With no
                        // date parent, finyear is empty and dbname is used unchanged.
                        dbname = dbname + finyear;
                    }
                    else if (myclass.Tabname.ToUpper() == "payment_details".ToUpper() && myclass.Colname.ToUpper() == "subled_code".ToUpper() && myclass.FieldID != 636)
                    {
                        // This branch leaves customquery empty and instead rewrites Tabname and
                        // Colname. distinctvalue then receives the rewritten names: parent value
                        // 250010 switches the lookup to Vendor/VN_VEN_COD, and 162010 switches it
                        // to Party/Code.
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                // Two parent ID pairs are read here, 629/2730 for the database and
                                // 637/856 for the source code, so either form layout is accepted.
                                // Field 636 never reaches this branch.
                                if (pfields.ParentID == 629 || pfields.ParentID == 2730)
                                    dbname = pfields.ParentValue;
                                else if (pfields.ParentID == 637 || pfields.ParentID == 856)
                                {
                                    if (pfields.ParentValue == "250010")
                                    {
                                        myclass.Tabname = "Vendor";
                                        myclass.Colname = "VN_VEN_COD";
                                    }
                                    else if (pfields.ParentValue == "162010")
                                    {
                                        myclass.Tabname = "Party";
                                        myclass.Colname = "Code";
                                    }
                                }
                            }
                        }
                    }
                    else if (myclass.Tabname.ToUpper() == "T_RegUser".ToUpper() && myclass.FieldID != 319 && myclass.FieldID != 271)
                    {
                        // Fields 319 and 271 are excluded here so that they reach their own
                        // T_RegUser query lower down. The other T_RegUser fields collect their
                        // read targets from parents.
                        dbname = myclass.Dbname;
                        string tableidpass = "", yatracoderead = "";
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                if (pfields.ParentID == 438)
                                    readdbname = pfields.ParentValue;
                                else if (pfields.ParentID == 491)
                                {
                                    // An empty date parent becomes the placeholder "1900-01-01". A
                                    // non-empty one is parsed and normalised to yyyy-MM-dd, so
                                    // "15/03/2024" (when parseable under the current culture)
                                    // becomes "2024-03-15".
                                    if (pfields.ParentValue.Length == 0)
                                        traveldate = "1900-01-01";
                                    else
                                    {
                                        DateTime _date = DateTime.Parse(pfields.ParentValue);
                                        traveldate = _date.ToString("yyyy-MM-dd");
                                    }
                                }
                                else if (pfields.ParentID == 446)
                                    tabname = pfields.ParentValue;
                                else if (pfields.ParentID == 460)
                                {
                                    // readtabname holds a date here, not a table name. Parent 460
                                    // supplies it, normalised the same way as the travel date, and
                                    // it later sets the financial year for the G lookup.
                                    if (pfields.ParentValue.Length == 0)
                                        readtabname = "1900-01-01";
                                    else
                                    {
                                        DateTime _date = DateTime.Parse(pfields.ParentValue);
                                        readtabname = _date.ToString("yyyy-MM-dd");
                                    }
                                }
                                else if (pfields.ParentID == 1993)
                                {
                                    // The Contains check guarantees that Split yields at least two
                                    // parts, so index 1 exists. For example "A|B|C" keeps "B" as
                                    // the database prefix.
                                    if (pfields.ParentValue.Contains("|"))
                                    {
                                        string[] str = pfields.ParentValue.Split('|');
                                        yatracoderead = str[1].ToString();
                                    }
                                }
                                else if (pfields.ParentID == 1994)
                                {
                                    tableidpass = pfields.ParentValue;                                    
                                }
                            }
                            // Only when parent 1994 carries "G" (any case) is a custom query
                            // built. This needs parent 460 to have supplied a date, since
                            // readtabname is parsed right below. Other values leave customquery
                            // empty for distinctvalue.
                            if (tableidpass.ToUpper() == "G")
                            {
                                string _finyear = "";
                                DateTime _date = DateTime.Parse(readtabname);
                                if (_date.Month < 4)
                                {
                                    _date = DateTime.Parse(readtabname);
                                    _date = _date.AddYears(-1);
                                    _finyear = _date.Year.ToString();
                                }
                                else
                                {
                                    _date = DateTime.Parse(readtabname);
                                    _finyear = _date.Year.ToString();
                                }
                                // The account code is the concatenation of GL_MAIN, GL_SUBHEAD and
                                // GL_MINOR. ColValue packs that code twice, the marker G, the
                                // description and two zeros into a fixed pipe-separated layout.
                                // The search matches a code prefix or a description substring.
                                customquery = "select ((GL_MAIN+GL_SUBHEAD+GL_MINOR)+'|'+(GL_MAIN+GL_SUBHEAD+GL_MINOR)+'|G|||||'+GL_DESCRIP+'||0|0') AS ColValue,(GL_MAIN+GL_SUBHEAD+GL_MINOR) As ColValue1 from " + SqlIdentifier(yatracoderead + _finyear) + ".dbo.GLMST where  (GL_MAIN+GL_SUBHEAD+GL_MINOR) like '" + EscapeSqlLiteral(myclass.SearchText) + "%' or gl_descrip like'%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                            }
                        }
                    }
                    else if (myclass.ModuleID == 334 && myclass.FieldID == 1893)
                    {
                        // For module 334, field 1893, the source depends on parent 1890 (_util) or
                        // parent 2682 (_tabtype). If none of the listed _util values match and
                        // _tabtype is not "V", customquery stays empty.
                        string _util = "", _tabtype = "", _companycode = "", _utildbname = "", _finyear = "", _category = "";
                        DateTime _date = DateTime.Now;
                        // The financial year comes from today's date by the April rule; run in
                        // January 2025, it gives "2024". Only the OTHERS lookup uses it.
                        if (_date.Month < 4)
                        {
                            _date = DateTime.Now;
                            _date = _date.AddYears(-1);
                            _finyear = _date.Year.ToString();
                        }
                        else
                        {
                            _date = DateTime.Now;
                            _finyear = _date.Year.ToString();
                        }
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                // Each parent ID fills exactly one local. A missing parent leaves
                                // its local empty, which still yields valid query text, just with
                                // an empty filter value or an empty database prefix.
                                if (pfields.ParentID == 2685)
                                    _utildbname = pfields.ParentValue;
                                else if (pfields.ParentID == 2684)
                                    _companycode = pfields.ParentValue;
                                else if (pfields.ParentID == 2682)
                                    _tabtype = pfields.ParentValue;
                                else if (pfields.ParentID == 1890)
                                    _util = pfields.ParentValue;
                                else if (pfields.ParentID == 1899)
                                    _category= pfields.ParentValue;

                            }
                        }
                        // Credit cards are limited to active cards with a non-null code, and they
                        // match the search on card number, code or owner.
                        if (_util.ToUpper() == "CREDIT CARD")
                            customquery = "select owner+'|'+aldevex_code+'|'+card_no+'|'+bank+'|'+Category+'|'+Limit as ColValue,owner as ColValue1 from INSURANCE.dbo.credit_cards where status='Active' and (card_no like '%" + myclass.SearchText + "%' or aldevex_code like '%" + myclass.SearchText + "%' or  owner like '%" + myclass.SearchText + "%') and aldevex_code is not null";
                        else if (_util.ToUpper() == "VENDOR" || _tabtype.ToUpper() == "V")
                            customquery = "select ( isnull(sup_name,'') + '|' + isnull(vendor_code,'') + '|||||' +  isnull(ReportingPeriod,'') + '|' +  isnull(ReportdateType,'') + '|' +   CONVERT(varchar(10), ISNULL(ReportingDate,GETDATE()), 23)) AS ColValue,sup_name AS ColValue1 FROM PTS_B2B.DBO.suppliers where vendor_code like '%" + EscapeSqlLiteral(myclass.SearchText) + "%' AND (COMPANY='" + EscapeSqlLiteral(_category) + "' OR DBNAME = '" + EscapeSqlLiteral(_utildbname) + "')";
                        else if (_util.ToUpper() == "BANK")
                            customquery = "select (bank_name+'|'+bank_head+'|'+branch+'|'+acc_no) as ColValue,bank_name as ColValue1 from INSURANCE.dbo.bank_info where bank_name like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                        else if (_util.ToUpper() == "PARTY")
                            customquery = "select top(100)name+'|'+code+'|'+CS_TERITOR as ColValue,name as ColValue1 from " + SqlIdentifier(_utildbname) + ".dbo.party where code like '%" + EscapeSqlLiteral(myclass.SearchText) + "%' or name like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                        else if (_util.ToUpper() == "OTHERS")
                            customquery = "select (GL_DESCRIP+'|'+GL_MAIN+GL_SUBHEAD+gl_minor) as ColValue,GL_DESCRIP as ColValue1 from " + SqlIdentifier(_utildbname + _finyear) + ".dbo.GLMST  where len(GL_SUBHEAD)>0 and len(gl_minor)>0 and GL_MAIN='" + EscapeSqlLiteral(_companycode) + "' and gl_descrip like '%" + EscapeSqlLiteral(myclass.SearchText) + "%' and gl_descrip not like '%not known%'";
                    }
                    else if (myclass.ModuleID == 334 && myclass.FieldID == 2705)
                    {
                        // For module 334, field 2705, parent 2704 (read into _companycode) chooses
                        // the source table, and parent 1892 gives the date for the ledger's
                        // financial year.
                        string _utildbname = "", _companycode = "", _finyear="",_date="";
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                if (pfields.ParentID == 2685)
                                    _utildbname = pfields.ParentValue;
                                else if (pfields.ParentID == 2704)
                                    _companycode = pfields.ParentValue;
                                else if (pfields.ParentID == 1892)
                                    _date = pfields.ParentValue;
                            }
                        }
                        // A dated parent uses the April rule. With no date, the current calendar
                        // year is used without the April shift, so in February 2025 the fallback
                        // gives "2025" where a February 2025 date would give "2024".
                        if (_date.Length > 0)
                        {
                            DateTime _dte = DateTime.Parse(_date);
                            if (_dte.Month < 4)
                            {
                                _dte = DateTime.Parse(_date);
                                _dte = _dte.AddYears(-1);
                                _finyear = _dte.Year.ToString();
                            }
                            else
                            {
                                _dte = DateTime.Parse(_date);
                                _finyear = _dte.Year.ToString();
                            }

                        }
                        else
                        {
                            DateTime _dte = DateTime.Now;
                            _finyear = _dte.Year.ToString();
                        }
                        // When _companycode matches none of the four named sources, the final else
                        // queries the ledger table in the database named by _utildbname plus the
                        // financial year.
                        if (_companycode.ToUpper() == "CREDIT CARD")
                            customquery = "select owner+'|'+aldevex_code as ColValue,owner as ColValue1 from INSURANCE.dbo.credit_cards where card_no like '%" + myclass.SearchText + "%' or aldevex_code like '%" + myclass.SearchText + "%' or   owner like '%" + myclass.SearchText + "%'";
                        else if (_companycode.ToUpper() == "VENDOR")
                            customquery = "select distinct(Vendor+'|'+yatracode) as ColValue,Vendor as ColValue1 from INSURANCE.dbo.vendor_due_date where Vendor like '%" + myclass.SearchText + "%'";
                        else if (_companycode.ToUpper() == "BANK")
                            customquery = "select distinct(bank_name+'|'+bank_head) as ColValue,bank_name as ColValue1 from INSURANCE.dbo.bank_info where bank_head like '" + myclass.SearchText + "%' or bank_name like '%" + myclass.SearchText + "%'";
                        else if (_companycode.ToUpper() == "PARTY")
                            customquery = "select top(100)name+'|'+code+'|'+CS_TERITOR as ColValue,name as ColValue1 from " + _utildbname + ".dbo.party where code like '%" + myclass.SearchText + "%' or name like '%" + myclass.SearchText + "%'";
                        else
                            customquery = "select (gl_descrip+'|'+(GL_MAIN+GL_SUBHEAD+GL_MINOR)) as ColValue,gl_descrip as ColValue1 from "+ _utildbname +_finyear + ".dbo.GLMST where (GL_MAIN+GL_SUBHEAD+GL_MINOR) like '" + myclass.SearchText + "%' or  gl_descrip like '%" + myclass.SearchText + "%' and len(GL_MAIN+GL_SUBHEAD+GL_MINOR)=6";
                    }
                    else if (myclass.Tabname.ToUpper() == "APPROVALS" && myclass.Colname.ToUpper() == "SubType".ToUpper())
                    {
                        // For the APPROVALS SubType column, parents 369/1890 give the approval
                        // type and 379/1899 the company. A type other than CREDIT CARD, VENDOR or
                        // BANK leaves customquery empty.
                        dbname = myclass.Dbname;
                        string _type = "", _companycode = "";
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                if (pfields.ParentID == 369 || pfields.ParentID == 1890)
                                    _type = pfields.ParentValue;
                                else if (pfields.ParentID == 379 || pfields.ParentID == 1899)
                                    _companycode = pfields.ParentValue;
                            }
                        }
                        // Credit card owners are filtered by both the company name and the search
                        // text. The vendor and bank lists ignore the company.
                        if (_type.ToUpper() == "CREDIT CARD")
                            customquery = "select distinct(owner) as ColValue,owner as ColValue1 from INSURANCE.dbo.credit_cards where company_name='" + _companycode + "' and owner like '%" + myclass.SearchText + "%'";
                        else if (_type.ToUpper() == "VENDOR")
                            customquery = "select distinct(Vendor) as ColValue,Vendor as ColValue1 from INSURANCE.dbo.vendor_due_date where Vendor like '%" + myclass.SearchText + "%'";
                        else if (_type.ToUpper() == "BANK")
                            customquery = "select distinct(bank_name) as ColValue,bank_name as ColValue1 from INSURANCE.dbo.bank_info where bank_name like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.Tabname.ToUpper() == "APPROVALS" && myclass.Colname.ToUpper() == "sub_drpdwn".ToUpper())
                    {
                        // For the sub_drpdwn column, the parents are read with independent ifs, so
                        // one parent ID matching several tests would fill several locals. Only
                        // CREDIT CARD and VENDOR produce a query.
                        dbname = myclass.Dbname;
                        string _type = "", _tabtype = "", _companycode = "";
                        if (myclass.parentFields != null)
                        {
                            foreach (ParentFields pfields in myclass.parentFields)
                            {
                                if (pfields.ParentID == 369 || pfields.ParentID == 2682)
                                    _type = pfields.ParentValue;
                                if (pfields.ParentID == 373 || pfields.ParentID == 1893)
                                    _tabtype = pfields.ParentValue;
                                if (pfields.ParentID == 379 || pfields.ParentID == 1899)
                                    _companycode = pfields.ParentValue;
                            }
                        }
                        // Here the credit card list ignores the search text and filters only by
                        // company. The vendor list appends three pipes to each name to keep the
                        // client's field layout.
                        if (_type.ToUpper() == "CREDIT CARD")
                            customquery = "select distinct(owner) as ColValue,owner as ColValue1 from insurance.dbo.credit_cards where company_name='" + _companycode + "'";
                        else if (_type.ToUpper() == "VENDOR")
                            customquery = "select DISTINCT(CONCAT(Vendor,'|||')) AS ColValue,Vendor AS ColValue1 from INSURANCE.dbo.vendor_due_date WHERE vendor LIKE '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.FieldID == 456)
                    {
                        // parentFields is enumerated without a null check in this branch and the
                        // ones below, so the request must carry a parent list for these fields.
                        string _dbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 3362)
                            {
                                _dbname = pfields.ParentValue;
                                // The loop stops at the first parent 3362, so a later duplicate of
                                // it is ignored.
                                break;
                            }
                        }
                        // ColValue packs the vendor code, the name and the secondary-company
                        // details. The last slot is "C" only when seccompany is non-empty, and
                        // results are ordered by vendor code.
                        customquery = "select (vendor_code+'|'+sup_name+'|'+ISNULL(seccompany,'')+'|'+ISNULL(secdbname,'')+'|'+ISNULL(secyatracode,'')+'|'+ISNULL(secyatraheadcode,'')+'|'+ISNULL(sup_name,'')+'|'+ISNULL(Secyatraheadname,'')+'|'+(case when len(ISNULL(seccompany,''))>0 then 'C' ELSE'' END)) AS ColValue,vendor_code as ColValue1 from PTS_B2B.DBO.suppliers WHERE dbname='" + EscapeSqlLiteral(_dbname) + "' AND vendor_code LIKE '%" + EscapeSqlLiteral(myclass.SearchText) + "%' order by vendor_code";
                    }
                    else if (myclass.FieldID == 3342)
                    {
                        // Parent 3341 names the database whose Vendor table is searched by company
                        // substring or code prefix. Parent 3344 is read but does not enter the
                        // query text.
                        string _dbname = "", _companycode = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 3341)
                                _dbname = pfields.ParentValue;
                            if (pfields.ParentID == 3344)
                                _companycode = pfields.ParentValue;

                        }
                        customquery = "select (VN_VEN_COD+'|'+VN_COMPANY) as ColValue,VN_VEN_COD as ColValue1 from " + _dbname + ".dbo.Vendor where VN_COMPANY like '%" + myclass.SearchText + "%' or VN_VEN_COD like '" + myclass.SearchText + "%'";
                    }
                    else if (myclass.FieldID == 3350)
                    {
                        // Parent 3349 names the database whose party table is searched by name
                        // substring or code prefix.
                        string _dbname = "", _readdbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 3349)
                                _dbname = pfields.ParentValue;
                        }
                        customquery = "select (code+'|'+name) as ColValue,code as ColValue1 from " + _dbname + ".dbo.party where name like '%" + myclass.SearchText + "%' or code like '" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 296 && myclass.FieldID == 636)
                    {
                        // Module 296, field 636 must be tested before the general module 296
                        // branch below it, and the earlier GL_descrip and payment_details branches
                        // exclude 636 so that it arrives here.
                        string _dbname = "", sourcetype = "", drcr = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 629)
                                _dbname = pfields.ParentValue;
                            if (pfields.ParentID == 637)
                                sourcetype = pfields.ParentValue;
                            if (pfields.ParentID == 635)
                                drcr = pfields.ParentValue;
                        }
                        // The debit/credit flag is inverted, and any other value passes through
                        // unchanged. A "d" or "D" from parent 635 becomes "C", and "C" becomes
                        // "D". The flag is then written into ColValue's last slot only for rows
                        // with a secondary company.
                        if (drcr.ToUpper() == "D")
                            drcr = "C";
                        else if (drcr.ToUpper() == "C")
                            drcr = "D";
                        // Source 162010 lists registered users and 250010 lists suppliers, both
                        // limited to the database named by parent 629. Any other source leaves
                        // customquery empty.
                        if (sourcetype == "162010")
                            customquery = "select (party_code+'|'+company+'|'+ISNULL(seccompany,'')+'|'+ISNULL(second_bill,'')+'|'+ISNULL(secyatracode,'')+'|'+ISNULL(secyatraheadcode,'')+'|'+company+'|'+ISNULL(Secyatraheadname,'')+'|'+(case when len(ISNULL(seccompany,''))>0 then '" + drcr + "' ELSE'' END)) as ColValue,party_code as ColValue1 from PTS_B2B.DBO.T_RegUser where dbname='" + _dbname + "' AND (party_code like '" + myclass.SearchText + "%' or company like '%" + myclass.SearchText + "%')";
                        else if (sourcetype == "250010")
                            customquery = "select (vendor_code+'|'+sup_name+'|'+ISNULL(seccompany,'')+'|'+ISNULL(secdbname,'')+'|'+ISNULL(secyatracode,'')+'|'+ISNULL(secyatraheadcode,'')+'|'+ISNULL(sup_name,'')+'|'+ISNULL(Secyatraheadname,'')+'|'+(case when len(ISNULL(seccompany,''))>0 then '" + drcr + "' ELSE'' END)) AS ColValue,vendor_code as ColValue1 from PTS_B2B.DBO.suppliers WHERE dbname='" + _dbname + "' AND vendor_code LIKE '%" + myclass.SearchText + "%' order by vendor_code";
                    }
                    else if (myclass.ModuleID == 296)
                    {
                        // Every other field of module 296 reads the database from parent 2730 and
                        // the source from parent 856. It then lists party codes or vendor codes
                        // from that database.
                        string _dbname = "", sourcetype = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2730)
                                _dbname = pfields.ParentValue;
                            if (pfields.ParentID == 856)
                                sourcetype = pfields.ParentValue;
                        }
                        if (sourcetype == "162010")
                            customquery = "select (code+'|'+name) as ColValue,code as ColValue1 from " + _dbname + ".dbo.party where code like '" + myclass.SearchText + "%' or name like '%" + myclass.SearchText + "%'";
                        else if (sourcetype == "250010")
                            customquery = "select (VN_VEN_COD+'|'+VN_COMPANY) as ColValue,VN_VEN_COD as ColValue1 from " + _dbname + ".dbo.vendor where VN_VEN_COD like '" + myclass.SearchText + "%' or VN_COMPANY like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 325 && (myclass.FieldID == 1656 || myclass.FieldID == 1660 || myclass.FieldID == 1662||myclass.FieldID==1688))
                    {
                        // Each of fields 1656, 1660, 1662 and 1688 has its own source-type parent,
                        // and any of those four IDs fills sourcetype. The payment date comes from
                        // parent 1622.
                        string _dbname = "", sourcetype = "", paymentdate = "",finyear="";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2071)
                                _dbname = pfields.ParentValue;
                            if (pfields.ParentID == 1655 || pfields.ParentID == 1659 || pfields.ParentID == 1661 || pfields.ParentID == 1687)
                                sourcetype = pfields.ParentValue;
                            if (pfields.ParentID == 1622)
                            {
                                // An empty payment date becomes today's date, so once parent 1622
                                // is present, paymentdate is never empty.
                                if (pfields.ParentValue.Length > 0)
                                {
                                    DateTime _date = DateTime.Parse(pfields.ParentValue);
                                    paymentdate = _date.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    DateTime _date = DateTime.Now;
                                    paymentdate = _date.ToString("yyyy-MM-dd");
                                }

                            }
                        }
                        // A query is built only when the database, the source type and the payment
                        // date are all present. If parent 1622 is absent, paymentdate stays empty
                        // and customquery stays empty.
                        if (_dbname.Length > 0 && sourcetype.Length > 0 && paymentdate.Length > 0)
                        {
                            DateTime _date = DateTime.Parse(paymentdate);
                            if (_date.Month < 4)
                            {
                                _date = DateTime.Parse(paymentdate);
                                _date = _date.AddYears(-1);
                                finyear = _date.Year.ToString();
                            }
                            else
                            {
                                _date = DateTime.Parse(paymentdate);
                                finyear = _date.Year.ToString();
                            }
                            // A source type of P lists party codes, V lists vendor codes, and G
                            // lists ledger codes from the year-suffixed database. For example
                            // database "XYZ" with a payment on 2024-01-05 reads XYZ2023.
                            if (sourcetype.ToUpper() == "P")
                                customquery = "select code as ColValue,code as ColValue1 from " + _dbname + ".dbo.party where code like '" + myclass.SearchText + "%' or name like '%" + myclass.SearchText + "%'";
                            else if (sourcetype.ToUpper() == "V")
                                customquery = "select VN_VEN_cod as ColValue,VN_VEN_cod as ColValue1 from " + _dbname + ".dbo.vendor where VN_VEN_cod like '" + myclass.SearchText + "%' or  vn_company like '%" + myclass.SearchText + "%'";
                            else if (sourcetype.ToUpper() == "G")
                                customquery = "select (GL_MAIN+GL_SUBHEAD+GL_MINOR) as ColValue,(GL_MAIN+GL_SUBHEAD+GL_MINOR) as ColValue1 from " + _dbname + finyear + ".dbo.GLMST where (GL_MAIN+GL_SUBHEAD+GL_MINOR) like '" + myclass.SearchText + "%' or  gl_descrip like '%" + myclass.SearchText + "%' and len(GL_MAIN+GL_SUBHEAD+GL_MINOR)=6";
                        }
                    }
                    else if (myclass.ModuleID == 341 && myclass.FieldID == 2100)
                    {
                        // For module 341, field 2100, the only parent used is 2099, which names
                        // the database. Without it no query is built.
                        string _dbname = "", sourcetype = "", paymentdate = "", finyear = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2099)
                                _dbname = pfields.ParentValue;
                        }
                        if (_dbname.Length > 0)
                            customquery = "select VN_VEN_cod as ColValue,VN_VEN_cod as ColValue1 from " + _dbname + ".dbo.vendor where VN_VEN_cod like '" + myclass.SearchText + "%' or  vn_company like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 325 && myclass.FieldID == 1630)
                    {
                        // For module 325, field 1630, the sale/purchase type comes from parent
                        // 1629. Both result columns carry the same "code|name" pair.
                        string _sourcetype = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 1629)
                                _sourcetype = pfields.ParentValue;
                        }
                        customquery = "Select distinct(SalePurFrmCode+'|'+SalePurFrm) as ColValue,(SalePurFrmCode+'|'+SalePurFrm) as ColValue1 from [" + myclass.Dbname + "].dbo.[" + myclass.Tabname + "] where sale_purtype='" + _sourcetype + "'";
                    }
                    else if (myclass.ModuleID == 325 && myclass.FieldID == 1632)
                        customquery = "select (Purpose+'|'+FemaCode) as ColValue,Purpose as ColValue1 from CommonDB_For_UI.dbo.FLM_FemaCodes where purpose like '%" + myclass.SearchText + "%'";
                    else if (myclass.ModuleID == 340 && myclass.FieldID == 2139)
                        customquery = "select (Cardno+'|'+cast(Amount as nvarchar)) as ColValue,Cardno as ColValue1 from CommonDB_For_UI.dbo.prepaidcards where staffid='" + myclass.Userid + "' and Cardno like '%" + myclass.SearchText + "%'";
                    else if (myclass.ModuleID == 352 && myclass.FieldID == 2355)
                    {
                        // For module 352, field 2355, parent 2353 gives the type and parent 2354
                        // the product, and both must equal the price row's columns.
                        string _type = "", _product = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2353)
                                _type = pfields.ParentValue;
                            if (pfields.ParentID == 2354)
                                _product = pfields.ParentValue;
                        }
                        // ColValue is currency|price|vendor margin|markup. The margin and markup
                        // come from the first matching ForexMarkup row. If none matches, the
                        // subquery yields NULL, and under SQL Server's default null concatenation
                        // the whole ColValue becomes NULL, which reads back as an empty string.
                        customquery = "SELECT (CurrencyCode+'|'+CAST(Price AS nvarchar)+'|'+(select top(1) cast(VendorFixMargin as nvarchar)+'|'+cast(OurMarkup as nvarchar) " +
                                    " from Forex.dbo.ForexMarkup where Product=cp.Product and Type=cp.Type and CurrencyCode=cp.CurrencyCode)) as Colvalue,Currencycode as Colvalue1 " +
                                    " FROM [Forex].[dbo].[CurrencyPrices] cp where Product='" + _product + "' and Type='" + _type + "' and currencycode like '" + myclass.SearchText + "%' order by Currencycode";
                    }
                    else if (myclass.ModuleID == 345 && myclass.FieldID == 2219)
                    {
                        // For module 345, field 2219, bank accounts are limited to the company
                        // from parent 2227 and matched by bank-name substring.
                        string _companycode = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2227)
                                _companycode = pfields.ParentValue;
                        }
                        customquery = "select (bank_name+'|'+branch+'|'+acc_no+'|'+bank_head+'|'+aldevex_name) as ColValue,bank_name as ColValue1 From INSURANCE.dbo.bank_info where company_name='" + _companycode + "' and bank_name like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 345 && myclass.FieldID == 2398)
                    {
                        // Parent 2269 gives the ledger database prefix and parent 2217 the date.
                        // The dated path uses the April rule, while an empty date falls back to
                        // the current calendar year.
                        string date = "", finyear = "", _readdbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 2269)
                                _readdbname = pfields.ParentValue;
                            if (pfields.ParentID == 2217)
                                date = pfields.ParentValue;
                        }
                        if (date.Length > 0)
                        {
                            DateTime _date = DateTime.Parse(date);
                            if (_date.Month < 4)
                            {
                                _date = DateTime.Parse(date);
                                _date = _date.AddYears(-1);
                                finyear = _date.Year.ToString();
                            }
                            else
                            {
                                _date = DateTime.Parse(date);
                                finyear = _date.Year.ToString();
                            }
                        }
                        else
                        {
                            DateTime _date = DateTime.Now;
                            finyear = _date.Year.ToString();
                        }
                        // The database read is the prefix plus the year. Prefix "XYZ" with date
                        // 2024-05-20 gives XYZ2024.
                        _readdbname = _readdbname + finyear;
                        customquery = "SELECT (GL_DESCRIP+'|'+(GL_MAIN+GL_SUBHEAD+GL_MINOR)) as ColValue,Gl_descrip as ColValue1 FROM " + _readdbname + ".DBO.GLMST where gl_descrip like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 356 && myclass.FieldID == 2424)
                    {
                        // Companies offering either insurance type are listed with the ID of their
                        // first active default plan. A company without such a plan gets a NULL
                        // ColValue through concatenation.
                        customquery = "SELECT (CompanyName+'|'+(SELECT TOP(1)cast(PlanId as nvarchar) FROM insuranceportal.dbo.Plans WHERE CompanyID=CMP.CompanyID AND IsActive=1 AND IsDefaultShow=1)) AS ColValue,CompanyName as ColValue1 FROM insuranceportal.dbo.Companies CMP WHERE (CarInsurance=1 OR TwowheelerInsurance=1) and CompanyName like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.ModuleID == 67 && myclass.FieldID == 2421)
                    {
                        // The table name carries no database prefix, so it resolves in whatever
                        // database the executing connection is using.
                        customquery = "select (Type+'|'+EmailTemplate) as ColValue,Type as ColValue1 from MailCredentials where  Type like '%" + myclass.SearchText + "%'";
                    }
                    else if (myclass.FieldID == 319 || myclass.FieldID == 271)
                    {
                        // Fields 319 and 271 list registered users of the database from parent
                        // 3355 or 3357. They are matched by party-code prefix or company
                        // substring, and each value ends with the marker P.
                        string _dbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 3355 || pfields.ParentID == 3357)
                                _dbname = pfields.ParentValue;
                        }
                        customquery = "Select (Userid+'|'+party_code+'|P') as ColValue,Userid as ColValue1 from pts_b2b.dbo.T_RegUser where dbname='"+ _dbname + "' and (party_code like '" + myclass.SearchText + "%' or company like '%" + myclass.SearchText + "%')";
                    }

                    else if (myclass.FieldID == 321 || myclass.FieldID == 273)
                    {
                        // Fields 321 and 273 use the same parents to list suppliers. Each value
                        // ends with the V|V markers.
                        string _dbname = "";
                        foreach (ParentFields pfields in myclass.parentFields)
                        {
                            if (pfields.ParentID == 3355 || pfields.ParentID == 3357)
                                _dbname = pfields.ParentValue;
                        }
                        customquery = "SELECT (vendor_code+'|'+sup_name+'|'+GSTnum+'|V|V') as ColValue,vendor_code as ColValue1 FROM PTS_B2B.DBO.suppliers where dbname='" + _dbname + "' and (vendor_code like '" + myclass.SearchText + "%' or sup_name like '%" + myclass.SearchText + "%')";
                    }
                    else if (dtcols.Rows.Count > 0)
                    {
                        // Any field not caught by a named rule but having display columns gets the
                        // same composite top-100 query as the common-source branch. The difference
                        // is that the later parent filters here pass values without escaping.
                        customquery = "";
                        string subcolnameread = "";
                        subcolnameread = "Cast(" + dtcols.Rows[0]["Colname"].ToString() + " as Nvarchar)";
                        colname = dtcols.Rows[0]["Colname"].ToString();
                        for (int i = 0; i < dtcols.Rows.Count; i++)
                            subcolnameread = subcolnameread + "+'|'+cast(" + dtcols.Rows[i]["PrintColname"].ToString() + " as nvarchar)";
                        customquery = "Select top(100) (" + subcolnameread + ") as ColValue," + colname + " as ColValue1 from " + SqlIdentifier(myclass.Dbname) + ".dbo." + SqlIdentifier(myclass.Tabname) + " Where " + colname + " Like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                        // Staff lookups are further limited to active staff-type users.
                        if (myclass.Tabname.ToUpper() == "STAFF")
                            customquery += " and status='ACTIVE' and  UserType='staff'";

                        DataSet dsparent = new DataSet();
                        // Parent filters follow the same rules as above: the first ParentColname
                        // match per parent, and field 165 forces '1'.
                        dsparent = temp.GetParentFields(myclass.FieldID);
                        DataTable dtparentfields = new DataTable();
                        if (dsparent != null)
                        {
                            if (dsparent.Tables[0].Rows.Count > 0)
                            {
                                foreach (ParentFields pfields in myclass.parentFields)
                                {
                                    dtparentfields = dsparent.Tables[0].Clone();
                                    foreach (DataRow dr in dsparent.Tables[0].Select("ParentID='" + pfields.ParentID + "'"))
                                    {
                                        dtparentfields.ImportRow(dr);
                                    }
                                    
                                    if (dtparentfields.Rows.Count > 0)
                                    {
                                        if (myclass.FieldID == 165)
                                            customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='1'";
                                        else
                                        {
                                            if (dtparentfields.Rows[0]["ParentColname"].ToString().Length > 0)
                                                customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='" + pfields.ParentValue + "'";

                                        }
                                    }
                                }
                            }

                        }
                        // Ordering is by the raw key column.
                        customquery += " order by ColValue1";
                    }
                    else
                    {
                        // With neither a named rule nor display columns, a distinct-value query is
                        // built only when parent metadata exists. Otherwise customquery stays
                        // empty and distinctvalue receives just the database, table and column
                        // names.
                        DataSet dsparent = new DataSet();
                        dsparent = temp.GetParentFields(myclass.FieldID);
                        DataTable dtparentfields = new DataTable();
                        if (dsparent != null)
                        {
                            if (dsparent.Tables[0].Rows.Count > 0)
                            {
                                customquery = "Select Distinct(" + SqlIdentifier(myclass.Colname) + ") as ColValue," + SqlIdentifier(myclass.Colname) + " as ColValue1 from " + SqlIdentifier(myclass.Dbname) + ".dbo." + SqlIdentifier(myclass.Tabname) + " where  " + SqlIdentifier(myclass.Colname) + " is not null";
                                if (myclass.SearchText.Length > 0)
                                    customquery = customquery + " and " + SqlIdentifier(myclass.Colname) + " like '%" + EscapeSqlLiteral(myclass.SearchText) + "%'";
                                foreach (ParentFields pfields in myclass.parentFields)
                                {
                                    dtparentfields = dsparent.Tables[0].Clone();
                                    foreach (DataRow dr in dsparent.Tables[0].Select("ParentID='" + pfields.ParentID + "'"))
                                    {
                                        dtparentfields.ImportRow(dr);
                                    }
                                    
                                    if (dtparentfields.Rows.Count > 0)
                                    {
                                        customquery = customquery + " and " + dtparentfields.Rows[0]["ParentColname"].ToString() + " ='" + pfields.ParentValue + "'";
                                    }
                                }
                                customquery += " order by ColValue";
                            }
                        }
                        // dbname is forced to the request's database here, even though the generic
                        // query already names it.
                        dbname = myclass.Dbname;
                    }
                    // Branches that did not set dbname fall back to the request's database, so
                    // distinctvalue always receives a database name.
                    if (dbname.Length == 0)
                        dbname = myclass.Dbname;
                    // Every non-common path ends here: with the SQL text built above, or with an
                    // empty string, in which case distinctvalue works from the database, table,
                    // column and the read and date values gathered by the branches.
                    dtdatasouce = temp.distinctvalue(dbname, myclass.Colname, myclass.Tabname, "", servername, myclass.SearchText, myclass.ModuleID, traveldate, tabname, readdbname, readtabname, customquery);
                }

                // The result table is converted row by row. Each value carries its own visibility,
                // rename and tab lists, which start empty so the client always receives lists
                // rather than nulls.
                res.colvalues = new List<Colvalues>();
                for (int i = 0; i < dtdatasouce.Rows.Count; i++)
                {
                    Colvalues _colvalues = new Colvalues();
                    // Apostrophes are removed from the value before it is placed in the
                    // FieldValue='...' filter below, where one would end the literal. For example
                    // "O'Neil|12" becomes "ONeil|12" in both the response and the lookup. A DBNull
                    // cell becomes "".
                    _colvalues.Colvalue = dtdatasouce.Rows[i]["ColValue"].ToString().Replace("'", "");
                    _colvalues.colvaluesAlias = dtdatasouce.Rows[i]["ColValue1"].ToString().Replace("'", "");
                    _colvalues.visibilityfields = new List<Visibility>();
                    _colvalues.fieldnamechange = new List<FieldNameChange>();
                    _colvalues.TabVisibility = new List<tabsvisibility>();
                    _colvalues.OuterTabVisibility = new List<tabsvisibility>();
                    DataTable dtvisibility = new DataTable();
                    // Field visibility is looked up per returned value, so the number of database
                    // calls grows with the number of rows.
                    dtvisibility = temp.GetFieldsVisibility(myclass.ModuleID, myclass.FieldID, _colvalues.Colvalue);
                    DataTable dttab = new DataTable();
                    dttab = dstabvisiblity.Tables[0].Clone();
                    // Table 0 of the tab data holds inner-tab rules keyed by FieldValue. Only the
                    // rules for this exact value are copied.
                    foreach (DataRow dr in dstabvisiblity.Tables[0].Select("FieldValue='" + _colvalues.Colvalue + "'"))
                    {
                        dttab.ImportRow(dr);
                    }
                    for (int j = 0; j < dttab.Rows.Count; j++)
                    {
                        tabsvisibility _tabvis = new tabsvisibility();
                        // bool.Parse accepts only "True" or "False" in any case, so the visibility
                        // column must hold a boolean or bit value.
                        _tabvis.IsVisible = bool.Parse(dttab.Rows[j]["visibility"].ToString());
                        _tabvis.Tabname = dttab.Rows[j]["tabname"].ToString();
                        _colvalues.TabVisibility.Add(_tabvis);
                    }
                    dttab.Reset();
                    // Table 1 holds the outer-tab rules and is filtered by the same value into
                    // OuterTabVisibility.
                    dttab = dstabvisiblity.Tables[1].Clone();
                    foreach (DataRow dr in dstabvisiblity.Tables[1].Select("FieldValue='" + _colvalues.Colvalue + "'"))
                    {
                        dttab.ImportRow(dr);
                    }
                    for (int j = 0; j < dttab.Rows.Count; j++)
                    {
                        tabsvisibility _tabvis = new tabsvisibility();
                        _tabvis.IsVisible = bool.Parse(dttab.Rows[j]["visibility"].ToString());
                        _tabvis.Tabname = dttab.Rows[j]["tabname"].ToString();
                        _colvalues.OuterTabVisibility.Add(_tabvis);
                    }

                    // Each visibility row yields one Visibility entry and one FieldNameChange
                    // entry with the same subcolid. The two lists therefore match in length and
                    // order.
                    if (dtvisibility.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtvisibility.Rows.Count; j++)
                        {
                            Visibility _visibility = new Visibility();
                            // subcolid must be a whole number, because int.Parse is used here.
                            _visibility.FieldID = int.Parse(dtvisibility.Rows[j]["subcolid"].ToString());
                            _visibility.IsDisplay = bool.Parse(dtvisibility.Rows[j]["FieldVisible"].ToString());
                            _colvalues.visibilityfields.Add(_visibility);
                            FieldNameChange _fieldnamechange = new FieldNameChange();
                            _fieldnamechange.FieldID = int.Parse(dtvisibility.Rows[j]["subcolid"].ToString());
                            _fieldnamechange.FieldName = dtvisibility.Rows[j]["SubFieldName"].ToString();
                            _colvalues.fieldnamechange.Add(_fieldnamechange);
                        }
                    }
                    res.colvalues.Add(_colvalues);
                }


            }
            else
            {
                // A request whose Userid does not match the signed-in name gets only this message,
                // with empty child-field and value lists left null.
                res.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            // The comparison here ignores case; the decryption check at the top compares against
            // "YES" exactly.
            if (Isapiencrypt.ToUpper() == "YES")
            {
                // The whole response, including any error message, is serialised to JSON and
                // encrypted. The encrypted text is returned as the body.
                var encryptdata = Encryptapidata(JsonConvert.SerializeObject(res).ToString());
                // Both outcomes return 201 Created, so success must be judged from ErrorMessage
                // being empty.
                return Request.CreateResponse(HttpStatusCode.Created, encryptdata);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, res);
        }
    }
}
