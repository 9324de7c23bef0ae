/*
 * Saves one dynamic form submission for the signed-in user. The body is decrypted when configured
 * and its Userid is checked against the token, then per-module metadata lists the target tables
 * and their columns. For each table the code builds and runs INSERT or UPDATE text, one statement
 * per add-more row, and picks the operation by looking up the record's main-column value. mainid,
 * the header row number and the first failing insert result are shared across tables, so table
 * order matters both to later tables and to the module-specific follow-up steps keyed on ModuleID.
 * Module 301 instead confirms and commits a hold payment through the booking API, and the normal
 * reply is a CommonResp, encrypted when Isallapiencrypt is YES.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using Newtonsoft.Json;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Most outcomes come back as 201 Created, and the CommonResp ErrorCode (0 or 1) carries
        /// success or failure. An identity mismatch returns the plain text "Invalid User", also as
        /// 201. Only a failed main-id lookup returns 400 Bad Request, and any tables already
        /// written earlier in the same request stay written.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateDynamicFieldsValuesNew")]
        public HttpResponseMessage UpdateDynamicFieldsValuesNew([FromBody] UpdateDynamicFieldNewReq myclass)
        {
            // The cast assumes the request principal carries a ClaimsIdentity; any other identity
            // type throws InvalidCastException before any work is done. Its Name is the value the
            // request's Userid must match below.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> rolesResult = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataTable emptydt2 = new DataTable();
            DataSet dataset = new DataSet();
            // resp starts as "Failure" and is only overwritten by a write result or a module step.
            // If no statement runs, for example when every table is skipped, the final check maps
            // it to ErrorCode 1 with ErrorMessage "Failure".
            String resp = "Failure";
            // ToString is called on whatever AppSettings returns, so the Isallapiencrypt key must
            // exist; a missing key gives null and the call throws.
            string isapiencrypt = ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            // The comparison here is exact, so only "YES" in capitals decrypts. When it matches,
            // the decrypted JSON replaces the whole request object, so only EncryptedData in the
            // posted body is used.
            if (isapiencrypt == "YES")
            {
                string decryptedData = Decryptapidata(myclass.EncryptedData);
                myclass = JsonConvert.DeserializeObject<UpdateDynamicFieldNewReq>(decryptedData);
            }
            // The Userid and token name are compared case-insensitively, so "abc" and "ABC" match.
            // A null Userid throws here, and a mismatch falls through to the "Invalid User" reply
            // without touching the database.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // Operation starts as INSERT and is reassigned per table by the main-column
                // lookup. A table without a main column keeps whatever value the previous table
                // left, because the field lives on the shared request object.
                myclass.Operation = "INSERT";
                UserAuthentication UA = new UserAuthentication();
                // The client IP is resolved once here and reused later in the module 340
                // activity-log entries.
                TestController TC = new TestController(); string clientip = TC.getIpAddress();
                string jsonString = JsonConvert.SerializeObject(myclass).ToString();
                // The request is serialized after decryption, so the logged JSON is the plain
                // form. It is recorded with the route name and module id before any table is
                // written, and SaveIPInformation then gets the same IP and user.
                UA.InsertIPReport(myclass.Userid, "UpdateDynamicFieldsValuesNew", clientip, jsonString, myclass.ModuleID.ToString());
                TC.SaveIPInformation(clientip, myclass.Userid);
                CommonResp comm = new CommonResp();
                // Module 301 has its own branch below. Every other module goes through the
                // metadata-driven write path, followed by the ModuleID-specific follow-up steps.
                if (myclass.ModuleID != 301)
                {
                    // The returned set is read positionally. Tables[0] lists the target tables
                    // (dbname, TabName, Servername, Autocol, Skipcnt). Tables[1] maps fields to
                    // columns (DBNAME, TABNAME, colname, Fieldid, IsMainCol, FieldType). Any row
                    // in Tables[3] switches on duplicate mode.
                    dataset = UA.GetFieldsInfo(myclass.ModuleID.ToString());
                    DataTable dt2 = dataset.Tables[1];
                    bool IsAllowDuplicates = false;
                    // Only the row count of Tables[3] is used; its contents are never read.
                    if (dataset.Tables[3].Rows.Count > 0) IsAllowDuplicates = true;
                    string mainid = "";
                    string flt_gdspnr = "";
                    string rownum = "";
                    string addmorecol = "";
                    bool insertFailed = false;
                    // In duplicate mode, only the table whose name equals the first field's
                    // AddMoreGroup is written. The group is taken from the first entry of
                    // fieldsDatanew alone.
                    if (IsAllowDuplicates)
                        if (myclass.fieldsDatanew.Count > 0)
                            addmorecol = myclass.fieldsDatanew[0].AddMoreGroup;
                    // With no field-to-column rows, nothing is written and none of the module
                    // steps run, including the email/SMS call. resp then stays "Failure".
                    if (dt2.Rows.Count > 0)
                    {
                        // Tables are handled in the order the metadata returns them. mainid,
                        // flt_gdspnr and rownum set while writing one table feed the tables after
                        // it.
                        for (int j = 0; j < dataset.Tables[0].Rows.Count; j++)
                        {
                            // Only metadata rows whose Skipcnt reads exactly "0" are processed;
                            // any other value skips that table entirely.
                            if (dataset.Tables[0].Rows[j]["Skipcnt"].ToString() == "0")
                            {
                                string dbname = dataset.Tables[0].Rows[j]["dbname"].ToString();
                                string tabName = dataset.Tables[0].Rows[j]["TabName"].ToString();
                                string servername = dataset.Tables[0].Rows[j]["Servername"].ToString();
                                // The column named in Autocol is left out of both the INSERT
                                // column list and its values, so the database supplies it.
                                string autocol = dataset.Tables[0].Rows[j]["Autocol"].ToString();
                                String Query = "";
                                if (IsAllowDuplicates)
                                {
                                    // The comparison ignores case, so a group "paxinfo" selects
                                    // table "PaxInfo".
                                    if (tabName.ToUpper() != addmorecol.ToUpper())
                                    { continue; }
                                }
                                // Clone copies only the schema. The Select filter then keeps this
                                // table's main-column rows, and the first of them decides the
                                // lookup key.
                                DataTable maindt = dt2.Clone();
                                foreach (DataRow row in dt2.Select("DBNAME='" + dbname + "' AND TABNAME='" + tabName + "' and IsMainCol=1"))
                                    maindt.ImportRow(row);
                                if (maindt.Rows.Count > 0)
                                {
                                    string fieldval = "";
                                    string fieldvalcol = "";
                                    // The main column's name and its submitted value are both
                                    // needed before the existence lookup below can run.
                                    fieldvalcol = maindt.Rows[0]["colname"].ToString();
                                    // The first non-null field whose FieldID equals the main
                                    // column's Fieldid supplies the key. With no such field,
                                    // fieldval stays empty and the lookup is skipped.
                                    foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                    {
                                        if (d != null)
                                            if (d.FieldID.ToString() == maindt.Rows[0]["Fieldid"].ToString())
                                            {
                                                fieldval = d.FieldValue; break;
                                            }
                                    }
                                    // For module 340 the ForexEnquiry table defaults to UPDATE.
                                    // The lookup below still overrides this when a key is present,
                                    // so the default only matters when fieldval is empty.
                                    if (myclass.ModuleID == 340 && tabName.ToUpper() == "ForexEnquiry".ToUpper())
                                    {
                                        myclass.Operation = "UPDATE";
                                    }
                                    else if ((fieldval.Length > 0) && (myclass.ModuleID == 292 || myclass.ModuleID == 340 || myclass.ModuleID == 296))
                                    {
                                        // For modules 292, 296 and 340 (other tables), existing
                                        // rows with this key are deleted first. The lookup below
                                        // then finds none, so the new rows are inserted in their
                                        // place, which replaces the whole set. 292 and 296 run the
                                        // delete through UpdateBillseries; 340 runs it through
                                        // UpdateCommon with the "DLF" target.
                                        Query = "delete from [" + dbname + "].dbo.[" + tabName + "] where [" + maindt.Rows[0]["colname"].ToString() + "]='" + SqlLiteral(fieldval) + "'";
                                        if (myclass.ModuleID == 292 || myclass.ModuleID == 296)
                                            UA.UpdateBillseries(Query);
                                        else
                                            UA.UpdateCommon(Query, "DLF");
                                    }
                                    // The key is passed as the @value parameter rather than
                                    // spliced into the text. Any row found means UPDATE, none
                                    // means INSERT. The query runs against the table's own
                                    // Servername.
                                    if ((fieldval.Length > 0) && (fieldvalcol.Length > 0))
                                    {
                                        Query = "select * from [" + dbname + "].dbo.[" + tabName + "] where [" + fieldvalcol + "]=@value";
                                        DataTable dtf = new DataTable();
                                        dtf = UA.getdatafromquery(Query, fieldval, servername);
                                        if (dtf.Rows.Count > 0)
                                            myclass.Operation = "UPDATE";
                                        else
                                            myclass.Operation = "INSERT";
                                    }
                                }
                                // numrows is the count of add-more values of the first add-more
                                // field in this table's group. For example, three passenger
                                // entries give three INSERT statements.
                                int numrows = 0;
                                foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                {
                                    if (d != null)
                                        if (d.IsAddMore && d.AddMoreGroup.ToUpper() == tabName.ToUpper())
                                        {
                                            numrows = d.addmorevalues.Count;
                                            break;
                                        }
                                }
                                // A form with no add-more group for this table still writes
                                // exactly one row.
                                if (numrows == 0) numrows = 1;
                                // Module 80 writes no table rows here; its work happens in the TDS
                                // step after the loop.
                                if (myclass.ModuleID != 80)
                                {
                                    DataTable pdt = new DataTable();
                                    // Fare rows need the passenger keys of the same header. mainid
                                    // was set while writing an earlier table, so the passenger
                                    // table must come before the fare table in the metadata order.
                                    if (tabName.ToUpper() == "T_FLT_FareInfo".ToUpper())
                                    {
                                        string Que = "SELECT * FROM PTS_B2B.DBO.T_FLT_PAXInfo WHERE FLT_Header='" + SqlLiteral(mainid) + "'";
                                        pdt = UA.GetBlivseries(Que);
                                    }
                                    // rows is the add-more index. Both the INSERT and UPDATE
                                    // builders use it to pick each field's value for the current
                                    // row.
                                    for (int rows = 0; rows < numrows; rows++)
                                    {
                                        if (myclass.Operation.ToUpper() == "INSERT")
                                        {
                                            // colcheck is rebuilt for every row, so each statement
                                            // lists each column once regardless of earlier rows.
                                            List<string> colcheck = new List<string>();
                                            // UTILITYFILES tables are never inserted into. The
                                            // loop moves on for every row, and that table gets no
                                            // statement.
                                            if (tabName.ToUpper() == "UTILITYFILES")
                                            { continue; }
                                            // The database and table names are joined as they
                                            // stand, unbracketed, and columns are appended with
                                            // trailing commas that are trimmed later.
                                            Query = "insert into " + dbname + ".dbo." + tabName + "(";
                                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                            {
                                                if (d == null) continue;
                                                if (d.FieldValue.ToUpper() == "GDS PNR")
                                                { }
                                                // The field's metadata row is found by column,
                                                // database and table together. A field mapped to
                                                // another table yields no rows and is left out of
                                                // this statement.
                                                DataTable dt = dt2.Clone();
                                                foreach (DataRow row in dt2.Select("colname='" + d.Colname + "' AND DBNAME='" + dbname + "' AND TABNAME='" + tabName + "'"))
                                                    dt.ImportRow(row);
                                                if (dt.Rows.Count > 0)
                                                {
                                                    // This repeats the Select match in upper case. A
                                                    // column is taken only when database, table and
                                                    // column all agree.
                                                    if (dt.Rows[0]["dbname"].ToString().ToUpper() == dbname.ToUpper() && dt.Rows[0]["Tabname"].ToString().ToUpper() == tabName.ToUpper() && dt.Rows[0]["colname"].ToString().ToUpper() == d.Colname.ToUpper())
                                                    {
                                                        string tempcol = "(" + d.Colname.ToUpper() + ",";
                                                        string tempcol2 = "," + d.Colname.ToUpper() + ",";
                                                        string tempcol3 = "," + d.Colname.ToUpper() + ")";
                                                        string searchTerm = d.Colname.ToUpper();
                                                        bool contains;
                                                        // The duplicate test ignores case, so a second field
                                                        // mapped to the same column is dropped and only the
                                                        // first occurrence is written.
                                                        contains = colcheck.Exists(x => x.Equals(searchTerm, StringComparison.OrdinalIgnoreCase));
                                                        if (contains) continue;
                                                        // BUTTON fields have no stored column and are never
                                                        // written.
                                                        if (dt.Rows[0]["FieldType"].ToString().ToUpper() != "BUTTON")
                                                        {
                                                            if (d.Colname.ToUpper() != autocol.ToUpper())
                                                            {
                                                                Query = Query + d.Colname + ",";
                                                                colcheck.Add(d.Colname.ToUpper());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The flight, fare and passenger tables get
                                            // FLT_HeaderFK appended after the form columns, and
                                            // fare also gets FLT_PaxInfoFK. Their values are
                                            // appended in the same order after the value loop, so
                                            // the two lists stay aligned.
                                            if (tabName.ToUpper() == "T_FLT_FlightInfo".ToUpper() || tabName.ToUpper() == "T_FLT_FareInfo".ToUpper() || tabName.ToUpper() == "T_FLT_PaxInfo".ToUpper())
                                            {
                                                Query = Query + "FLT_HeaderFK,";
                                                if (tabName.ToUpper() == "T_FLT_FareInfo".ToUpper())
                                                {
                                                    Query = Query + "FLT_PaxInfoFK,";
                                                }
                                            }
                                            // This removes the final comma, for example "(A,B,"
                                            // becomes "(A,B" before ") values(" is added.
                                            Query = Query.Substring(0, Query.Length - 1);
                                            Query = Query + ") values(";
                                            // The value loop must apply the same filters in the
                                            // same order as the column loop. Any difference shifts
                                            // values onto the wrong columns.
                                            List<string> colcheck2 = new List<string>();
                                            string newcolnames = "";
                                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                            {
                                                if (d == null) continue;
                                                DataTable dt = dt2.Clone();
                                                foreach (DataRow row in dt2.Select("colname='" + d.Colname + "' AND DBNAME='" + dbname + "' AND TABNAME='" + tabName + "'"))
                                                    dt.ImportRow(row);
                                                string tempcol = d.Colname.ToUpper() + ",";
                                                string tempcol2 = "," + d.Colname.ToUpper() + ",";
                                                string tempcol3 = "," + d.Colname.ToUpper() + "";
                                                string searchTerm = d.Colname.ToUpper();
                                                if (searchTerm == "InvType".ToUpper()) { }
                                                bool contains;
                                                // colcheck2 gets a column only after its value is
                                                // appended. This mirrors colcheck, so a repeated
                                                // column is skipped in both lists.
                                                contains = colcheck2.Exists(x => x.Equals(searchTerm, StringComparison.OrdinalIgnoreCase));
                                                if (contains) continue;
                                                if (dt.Rows.Count > 0)
                                                {
                                                    if (dt.Rows[0]["dbname"].ToString().ToUpper() == dbname.ToUpper() && dt.Rows[0]["Tabname"].ToString().ToUpper() == tabName.ToUpper() && dt.Rows[0]["colname"].ToString().ToUpper() == d.Colname.ToUpper())
                                                    {
                                                        if (dt.Rows[0]["FieldType"].ToString().ToUpper() != "BUTTON")
                                                        {
                                                            if (d.Colname.ToUpper() != autocol.ToUpper())
                                                            {
                                                                // Main fields carry the record key. A non-empty
                                                                // submitted value becomes mainid, trimmed, and stays
                                                                // set for later rows, later tables and the module
                                                                // steps.
                                                                if (d.IsMain)
                                                                {
                                                                    if (d.FieldValue.Length > 0) mainid = d.FieldValue.Trim();
                                                                    // For BOOKINGREFNO and FLT_Headerid a missing key is
                                                                    // generated instead of looked up. Once mainid is
                                                                    // set, every later row of the request reuses it.
                                                                    if (d.Colname.ToUpper() == "BOOKINGREFNO" || d.Colname.ToUpper() == "FLT_Headerid".ToUpper())
                                                                    {
                                                                        string fcol = "";
                                                                        if (mainid.Length == 0)
                                                                        {
                                                                            // The key is the first 11 characters of the
                                                                            // concatenated GUID-based and random-mask strings,
                                                                            // which assumes the pair is at least 11 characters
                                                                            // long.
                                                                            string combinedGuid = UsingGuid() + RNGCharacterMask();
                                                                            fcol = combinedGuid.Substring(0, 11);
                                                                            mainid = fcol;
                                                                            // flt_gdspnr keeps the first generated header id so
                                                                            // that FLT_Header columns in later rows and tables
                                                                            // can point back to it.
                                                                            if (flt_gdspnr.Length == 0 && d.Colname.ToUpper() == "FLT_Headerid".ToUpper())
                                                                                flt_gdspnr = mainid;
                                                                        }
                                                                        else
                                                                            fcol = mainid;
                                                                        Query = Query + "'" + SqlLiteral(fcol.Trim()) + "',";
                                                                    }
                                                                    else
                                                                    {
                                                                        // Other main columns take the submitted value. When
                                                                        // none is given, the next number after the column's
                                                                        // current maximum is used.
                                                                        if (d.FieldValue.Length > 0) mainid = d.FieldValue.Trim();
                                                                        if (mainid.Length == 0)
                                                                        {
                                                                            // MAX without GROUP BY always returns one row, which
                                                                            // is NULL for an empty table. That is why Rows[0] is
                                                                            // read without a count check.
                                                                            string querym = "Select max(" + d.Colname + ") as colval from " + dbname + ".dbo." + tabName;
                                                                            DataTable klmp = new DataTable();
                                                                            klmp = UA.GetLastValue(querym);
                                                                            int lastid = 0;
                                                                            // A NULL or non-integer maximum leaves lastid at 0.
                                                                            // For example, a maximum of 1041 writes '1042',
                                                                            // while an empty table ends the request with the 400
                                                                            // reply.
                                                                            Int32.TryParse(klmp.Rows[0]["colval"].ToString(), out lastid);
                                                                            if (lastid != 0)
                                                                                Query = Query + "'" + (lastid + 1) + "',";
                                                                            else
                                                                            {
                                                                                // The error is returned mid-loop, so statements
                                                                                // already run for earlier rows or tables are kept
                                                                                // and the module steps are skipped.
                                                                                var error = Request.CreateResponse(HttpStatusCode.BadRequest, "Main ID Not Generated");
                                                                                return error;
                                                                            }
                                                                        }
                                                                        else
                                                                            Query = Query + "'" + SqlLiteral(mainid.Trim()) + "',";
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Audit columns ignore the submitted value and get
                                                                    // the server's local time in yyyy-MM-dd HH:mm:ss,
                                                                    // the same format the UPDATE path uses.
                                                                    if (d.Colname.ToUpper() == "CREATEDON" || d.Colname.ToUpper() == "UPDATEON")
                                                                        Query = Query + "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',";
                                                                    else if (d.Colname.ToUpper() == "CREATEDBY" || d.Colname.ToUpper() == "UPDATEBY")
                                                                        Query = Query + "'" + SqlLiteral(myclass.Userid) + "',";
                                                                    else if (d.Colname.ToUpper() == "FLT_Header".ToUpper())
                                                                    {
                                                                        Query = Query + "'" + SqlLiteral(flt_gdspnr) + "',";
                                                                    }
                                                                    else
                                                                    {
                                                                        // When this row index exists in the field's add-more
                                                                        // list, that entry is used. A null entry is replaced
                                                                        // with "" on the request object itself.
                                                                        if (d.IsAddMore && d.addmorevalues.Count > 0 && rows < d.addmorevalues.Count)
                                                                        {
                                                                            if (d.addmorevalues[rows].Value == null) d.addmorevalues[rows].Value = "";
                                                                            Query = Query + "'" + SqlLiteral(d.addmorevalues[rows].Value.ToString().Trim()) + "',";
                                                                        }

                                                                        else
                                                                        {
                                                                            if (contains) continue;
                                                                            // Fields without an add-more value for this row
                                                                            // repeat their single FieldValue, trimmed, on every
                                                                            // row.
                                                                            Query = Query + "'" + SqlLiteral(d.FieldValue.Trim()) + "',";
                                                                        }
                                                                    }
                                                                }
                                                                // The column is recorded only once its value has
                                                                // been appended, which keeps colcheck2 in step with
                                                                // colcheck.
                                                                colcheck2.Add(d.Colname.ToUpper());
                                                                newcolnames = newcolnames + d.Colname + ",";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // These values match the FK columns added to the
                                            // column list, in the same order: header row number
                                            // first, then the passenger key for fare rows.
                                            if (tabName.ToUpper() == "T_FLT_FlightInfo".ToUpper() || tabName.ToUpper() == "T_FLT_FareInfo".ToUpper() || tabName.ToUpper() == "T_FLT_PaxInfo".ToUpper())
                                            {
                                                if (rownum.Length == 0)
                                                    rownum = getrownum(mainid);
                                                Query = Query + "'" + rownum + "',";
                                                if (tabName.ToUpper() == "T_FLT_FareInfo".ToUpper())
                                                {
                                                    // The fare row at index rows takes the passenger key
                                                    // from the passenger row at the same index. The
                                                    // passenger query must therefore return at least
                                                    // numrows rows, or this indexer throws.
                                                    Query = Query + "'" + pdt.Rows[rows]["FLT_PaxInfoPK"].ToString() + "',";
                                                }
                                            }
                                            // The trailing comma is removed and the statement
                                            // closed. It is then run on the table's own server,
                                            // and the returned text decides success.
                                            Query = Query.Substring(0, Query.Length - 1);
                                            Query = Query + ")";
                                            string qresp = UA.DynamicQuery(Query, servername);
                                            // resp follows each insert result until the first one
                                            // that is not SUCCESS. For example, SUCCESS, "err",
                                            // SUCCESS leaves resp as "err", because insertFailed
                                            // stops later assignments.
                                            if (!insertFailed) resp = qresp;
                                            if (qresp == null || qresp.ToUpper() != "SUCCESS") insertFailed = true;
                                        }
                                        else if (myclass.Operation.ToUpper() == "UPDATE")
                                        {
                                            // UPDATE builds a SET list from the non-key fields and
                                            // a WHERE clause from the main fields, both from the
                                            // same metadata checks as the insert.
                                            Query = "Update " + dbname + ".dbo." + tabName + " set ";
                                            String resquery = "";
                                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                            {
                                                if (d == null) continue;
                                                DataTable dt = dt2.Clone();
                                                foreach (DataRow row in dt2.Select("colname='" + d.Colname + "' AND DBNAME='" + dbname + "' AND TABNAME='" + tabName + "'"))
                                                    dt.ImportRow(row);
                                                if (dt.Rows.Count > 0)
                                                {
                                                    if (dt.Rows[0]["dbname"].ToString().ToUpper() == dbname.ToUpper() && dt.Rows[0]["Tabname"].ToString().ToUpper() == tabName.ToUpper() && dt.Rows[0]["colname"].ToString().ToUpper() == d.Colname.ToUpper())
                                                    {
                                                        string tempcol = "," + d.Colname.ToUpper() + "=";
                                                        string tempcol2 = "," + d.Colname.ToUpper() + ",";
                                                        string tempcol3 = "," + d.Colname.ToUpper() + ")";
                                                        if (Query.ToUpper().Contains(tempcol) || Query.ToUpper().Contains(tempcol2) || Query.ToUpper().Contains(tempcol3))
                                                        { }
                                                        else
                                                        {
                                                            // The UPDATE path excludes both BUTTON and TABLE
                                                            // field types, whereas the insert path excludes only
                                                            // BUTTON.
                                                            if (dt.Rows[0]["FieldType"].ToString().ToUpper() != "BUTTON" && dt.Rows[0]["FieldType"].ToString().ToUpper() != "TABLE")
                                                            {
                                                                // Main fields become equality conditions joined by "
                                                                // and ". The first main value also fills mainid when
                                                                // it is still empty, so the module steps can use it.
                                                                if (d.IsMain)
                                                                {
                                                                    resquery = resquery + d.Colname + "='" + SqlLiteral(d.FieldValue) + "' and ";
                                                                    if (mainid.Length == 0)
                                                                        mainid = d.FieldValue;
                                                                }
                                                                else if (d.Colname.ToUpper() == "CREATEDON" || d.Colname.ToUpper() == "UPDATEON")
                                                                    Query = Query + d.Colname + "='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',";
                                                                else if (d.Colname.ToUpper() == "CREATEDBY" || d.Colname.ToUpper() == "UPDATEBY")
                                                                    Query = Query + d.Colname + "='" + SqlLiteral(myclass.Userid) + "',";
                                                                else if (d.IsAddMore && d.addmorevalues.Count > 0)
                                                                {
                                                                    // The UPDATE path indexes add-more values by rows
                                                                    // without a length check. Every add-more list must
                                                                    // have at least numrows entries.
                                                                    if (d.addmorevalues[rows].Value == null) d.addmorevalues[rows].Value = "";
                                                                    Query = Query + d.Colname + "='" + SqlLiteral(d.addmorevalues[rows].Value.ToString()) + "',";
                                                                }
                                                                else
                                                                    Query = Query + d.Colname + "='" + SqlLiteral(d.FieldValue) + "',";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // This cuts the last four characters, so "ID='5' and "
                                            // becomes "ID='5' ".
                                            if (resquery.Length > 4)
                                                resquery = resquery.Substring(0, resquery.Length - 4);
                                            // This removes the trailing comma from the SET list
                                            // before the WHERE clause is attached.
                                            Query = Query.Substring(0, Query.Length - 1);
                                            Query = Query + " where " + resquery;
                                            // Each update assigns resp directly, so the last
                                            // update's result is what the reply reports for this
                                            // path.
                                            resp = UA.DynamicQuery(Query, servername);
                                        }
                                    }
                                }
                            }
                        }
                        // msg holds the HTML summary built by module 345 and is passed to the
                        // email/SMS step at the end; other modules pass it empty.
                        string msg = "";
                        // Module 296 builds voucher lines from the add-more rows after the table
                        // writes.
                        if (myclass.ModuleID == 296)
                        {
                            // mainid, as set by the table writes, is passed to the same posting
                            // call that modules 289 and 290 make.
                            InsertInAldevex(myclass, mainid, "");
                            int numrows = 0;
                            // The line count comes from the first add-more field in any group.
                            // Non-add-more fields then repeat their single value on every line.
                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                            {
                                if (d != null)
                                    if (d.IsAddMore)
                                    {
                                        numrows = d.addmorevalues.Count;
                                        break;
                                    }
                            }
                            // All columns are strings; the amount is parsed to decimal only when
                            // each voucher line is posted.
                            DataTable dtable = new DataTable();
                            dtable.Columns.Add("vcdate", typeof(string));
                            dtable.Columns.Add("vcType", typeof(string));
                            dtable.Columns.Add("vccode", typeof(string));
                            dtable.Columns.Add("vcdrcr", typeof(string));
                            dtable.Columns.Add("vcsubled", typeof(string));
                            dtable.Columns.Add("amount", typeof(string));
                            dtable.Columns.Add("vc_pay_to", typeof(string));
                            string Oracle_Ledgercode = "";
                            string ticketingcode = "";
                            string cdate = "";
                            for (int i1 = 0; i1 < numrows; i1++)
                            {
                                DataRow dr = dtable.NewRow();
                                foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                {
                                    if (d == null) continue;
                                    // Fields 854, 856, 855 and 625 fill a line from their add-more
                                    // entry at this index, when it exists. Fields 626, 628, 631
                                    // and 644 are read from FieldValue.
                                    if (d.FieldID == 854 && d.addmorevalues.Count > i1)
                                        dr["vcdrcr"] = d.addmorevalues[i1].Value.ToString();
                                    else if (d.FieldID == 856 && d.addmorevalues.Count > i1)
                                        dr["vccode"] = d.addmorevalues[i1].Value.ToString();
                                    else if (d.FieldID == 855 && d.addmorevalues.Count > i1)
                                        dr["vcsubled"] = d.addmorevalues[i1].Value.ToString();
                                    else if (d.FieldID == 625 && d.addmorevalues.Count > i1)
                                        dr["amount"] = d.addmorevalues[i1].Value.ToString();
                                    else if (d.FieldID == 626)
                                    {
                                        // DateTime.Parse uses the server culture and throws
                                        // FormatException on an unparseable date. The normalised
                                        // date also becomes cdate for CheckCond.
                                        dr["vcdate"] = DateTime.Parse(d.FieldValue).ToString("yyyy-MM-dd"); cdate = DateTime.Parse(d.FieldValue).ToString("yyyy-MM-dd");
                                    }
                                    else if (d.FieldID == 628)
                                        Oracle_Ledgercode = d.FieldValue;
                                    else if (d.FieldID == 631)
                                        ticketingcode = d.FieldValue;
                                    else if (d.FieldID == 644)
                                    {
                                        // The voucher type is mirrored: BPV becomes BRV and BRV
                                        // becomes BPV, CRV and CPV likewise. Any other value
                                        // passes through unchanged.
                                        string vchtype = d.FieldValue;
                                        if (vchtype == "BPV") vchtype = "BRV";
                                        else if (vchtype == "BRV") vchtype = "BPV";
                                        else if (vchtype == "CRV") vchtype = "CPV";
                                        else if (vchtype == "CPV") vchtype = "CRV";
                                        dr["vcType"] = vchtype;
                                    }
                                }
                                dtable.Rows.Add(dr);
                            }
                            // Posting happens only when the first line has a dr/cr value. Its date
                            // and type fetch one voucher number that every line then shares.
                            if (dtable.Rows.Count > 0 && dtable.Rows[0]["vcdrcr"].ToString().Length > 0)
                            {
                                UserAuthentication UA1 = new UserAuthentication(); string vno = Getvouchno(dtable.Rows[0]["vcdate"].ToString(), "PINKITEST", dtable.Rows[0]["vcType"].ToString());
                                for (int i1 = 0; i1 < dtable.Rows.Count; i1++)
                                {
                                    decimal db = 0;
                                    // An unparseable amount posts as 0. Lines marked "C" are
                                    // negated, so "250" with C posts -250.
                                    decimal.TryParse(dtable.Rows[i1]["amount"].ToString(), out db);
                                    if (dtable.Rows[i1]["vcdrcr"].ToString() == "C")
                                    {
                                        db = db * -1;
                                    }
                                    // DataRow name lookup falls back to a case-insensitive match,
                                    // so "vctype" finds vcType. Line numbers are "00" plus the
                                    // position: 001, 002, and a tenth line gives 0010.
                                    UA1.InsertVoucher("PINKITEST2025", dtable.Rows[i1]["vctype"].ToString(), dtable.Rows[i1]["vccode"].ToString(), vno, dtable.Rows[i1]["vcdate"].ToString(),
                                        Oracle_Ledgercode, vno, dtable.Rows[i1]["vcdate"].ToString(), dtable.Rows[i1]["vcdrcr"].ToString(), db, dtable.Rows[i1]["vcsubled"].ToString(), "00" + (i1 + 1).ToString(), ticketingcode);
                                }
                            }
                            // CheckCond runs even when no voucher was posted, with whatever
                            // ticketing code and date were read (possibly empty).
                            CheckCond(ticketingcode, cdate);
                        }
                        // Module 340 logs one activity entry per add-more row, then recomputes the
                        // enquiry's GST and total.
                        if (myclass.ModuleID == 340)
                        {
                            ///forexcharges calculation
                            int numrows = 0;
                            // The row count follows the add-more group that was captured only in
                            // duplicate mode. Without one, no group matches and a single pass
                            // runs.
                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                            {
                                if (d != null)
                                    if (d.IsAddMore && d.AddMoreGroup.ToUpper() == addmorecol.ToUpper())
                                    {
                                        numrows = d.addmorevalues.Count;
                                        break;
                                    }
                            }
                            if (numrows == 0) numrows = 1;
                            for (int rownum1 = 0; rownum1 < numrows; rownum1++)
                            {
                                string staffid = "";
                                string currrec = "";
                                string delvstaffid = "";
                                string delstatus = "";
                                string otp = "";
                                string currencyrec = "";
                                string venqty = "";
                                // Each named column's value at this row index is picked up when
                                // the list is long enough; otherwise it stays "".
                                foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                {
                                    if (d.Colname.ToUpper() == "StaffID".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            staffid = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "CurrRecvStatus".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            currrec = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "DelvStaffID".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            delvstaffid = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "DeliveryStatus".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            delstatus = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "DeliveryOTP".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            otp = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "CurrencyRec".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            currencyrec = d.addmorevalues[rownum1].Value;
                                    if (d.Colname.ToUpper() == "VendorForexQty".ToUpper())
                                        if (d.addmorevalues.Count > rownum1)
                                            venqty = d.addmorevalues[rownum1].Value;
                                }
                                string act = "";
                                string actname = "";
                                // Checks run in order and the first match wins. A 6-character OTP
                                // with status YES means delivered. No OTP with status not YES
                                // means delivery assigned. After that, currency received YES with
                                // a staff id is checked, then not YES with a staff id. Staff ids
                                // must be longer than three characters.
                                if (otp.Length == 6 && delstatus == "YES" && delvstaffid.Length > 3)
                                {
                                    act = "Currency " + currencyrec + " Deliverd By " + delvstaffid + " Quantity " + venqty;
                                    actname = "DELIVERY";
                                }
                                else if (otp.Length == 0 && delstatus != "YES" && delvstaffid.Length > 3)
                                {
                                    act = "Currency " + currencyrec + " Delivery Staff Assigned Delivery By " + delvstaffid + " For Quantity " + venqty;
                                    actname = "DELIVERY ASSIGN";
                                }
                                else if (currrec.ToUpper() == "YES" && staffid.Length > 3)
                                {
                                    act = "Currency " + currencyrec + " For Quantity " + venqty + " Recieved and Handdover To " + myclass.Userid + " By " + staffid;
                                    actname = "ORDER RECIEVED ASSIGN";
                                }
                                else if (currrec.ToUpper() != "YES" && staffid.Length > 3)
                                {
                                    act = "Staff Assigned For Currency " + currencyrec + " of Quantity " + venqty + " To " + staffid;
                                    actname = "ORDER PROCESSING";
                                }
                                else if (currrec.ToUpper() == "NO" && staffid.Length > 3)
                                {
                                    act = "Vendor Details Updated";
                                    actname = "UPDATE";
                                }
                                // A log entry is written for every row, even when no case matched
                                // and action and text are both empty.
                                UserAuthentication UA3 = new UserAuthentication();
                                UA3.InsertIPReport(myclass.Userid, actname, clientip, act, mainid);
                            }
                            DataTable dforex = new DataTable();
                            // The enquiry's INR amount and delivery charges are read back after
                            // the writes, so the total reflects the values just saved.
                            dforex = UA.GetForexamount(mainid);
                            if (dforex.Rows.Count > 0)
                            {
                                decimal Amount = 0, deliverycharges = 0, gst = 0;
                                decimal.TryParse(dforex.Rows[0]["INRAmount"].ToString(), out Amount);
                                decimal.TryParse(dforex.Rows[0]["DeliveryCharges"].ToString(), out deliverycharges);
                                DataTable dforexgst = new DataTable();
                                // The GST slab is chosen by the amount. With no slab or a zero
                                // amount, gst stays 0 and the total is amount plus delivery
                                // charges.
                                dforexgst = UA.GetForexGSTPer(Amount);
                                if (dforexgst.Rows.Count > 0 && Amount != 0)
                                {
                                    decimal mingst = 0, Fixed = 0, gstper = 0, mintrasaction = 0;
                                    decimal.TryParse(dforexgst.Rows[0]["Mingst"].ToString(), out mingst);
                                    decimal.TryParse(dforexgst.Rows[0]["Fixed"].ToString(), out Fixed);
                                    decimal.TryParse(dforexgst.Rows[0]["gstper"].ToString(), out gstper);
                                    decimal.TryParse(dforexgst.Rows[0]["mintrans"].ToString(), out mintrasaction);
                                    // Example: Amount 50000, mintrans 25000, gstper 0.5 gives amt
                                    // 24999, and 124.995 rounds away from zero to 125. Fixed is
                                    // then added, and the result is raised to Mingst when lower.
                                    decimal amt = Amount - mintrasaction - 1;
                                    gst = Math.Round((amt * gstper / 100), 0, MidpointRounding.AwayFromZero);
                                    gst = gst + Fixed;
                                    if (gst < mingst) gst = mingst;
                                    // 18% of the slab result is then rounded to a whole number:
                                    // 125 gives 22.5, which becomes 23. With delivery 200 the
                                    // stored total is 50000 + 200 + 23 = 50223.
                                    gst = Math.Round((gst * 18 / 100), 0, MidpointRounding.AwayFromZero);
                                }
                                decimal amount1 = Amount + deliverycharges + gst;
                                UA.UpdateForexgstandamount(mainid, gst.ToString(), amount1.ToString());
                            }
                        }
                        // Module 345 evaluates the payment condition and, when approval data
                        // exists, creates vouchers and marks the payment request approved.
                        if (myclass.ModuleID == 345)
                        {
                            DataTable paydt = new DataTable();
                            DataSet paymentdataset = new DataSet();
                            // Tables[0] holds the payment row read by the voucher code. Any row in
                            // Tables[1] is required before approval is attempted.
                            paymentdataset = UA.GetPayIDData(mainid, myclass.Userid);
                            paydt = paymentdataset.Tables[0];
                            {
                                // Every field is copied as posted, nulls included, since this loop
                                // has no null check.
                                List<PostedJson> pJson = new List<PostedJson>();
                                foreach (FieldsDataNew dnew in myclass.fieldsDatanew)
                                {
                                    PostedJson p = new PostedJson();
                                    p.FieldID = dnew.FieldID.ToString(); p.FieldName = dnew.Fieldname; p.FieldValue = dnew.FieldValue;
                                    pJson.Add(p);
                                }
                                // "Condition Not Mapped" counts as success. This result replaces
                                // resp, so it decides the reply whatever the table writes
                                // returned.
                                string res = Execcond(myclass.ModuleID.ToString(), "2229", pJson);
                                if (res == "Condition Not Mapped") res = "SUCCESS";
                                resp = res;
                                // approved entry
                                if (paymentdataset.Tables[1].Rows.Count > 0 && res.ToUpper() == "SUCCESS")
                                {
                                    if (paydt.Rows.Count > 0)
                                    {
                                        string dbname = "";
                                        string YearPADBPrefix = "";
                                        string vchtype = "";

                                        // Deposits dated January to March use the previous year. A
                                        // February deposit in year N yields N-1, while a July
                                        // deposit yields N.
                                        if (DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).Month < 4)
                                            dbname = DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).AddYears(-1).Year.ToString();
                                        else
                                            dbname = DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).Year.ToString();
                                        // The database name is the payment's dbname column
                                        // followed by that year.
                                        YearPADBPrefix = paydt.Rows[0]["dbname"].ToString() + dbname;
                                        string vouchertype = paydt.Rows[0]["vouchertype"].ToString();
                                        // Cash payments give CPV for PAY and CRV otherwise; any
                                        // other mode gives BPV for PAY and BRV otherwise.
                                        if (paydt.Rows[0]["Payment_mode"].ToString().ToUpper() == "CASH")
                                        {
                                            if (paydt.Rows[0]["TransactionType"].ToString().ToUpper() == "PAY") vchtype = "CPV"; else vchtype = "CRV";
                                        }
                                        else if (paydt.Rows[0]["TransactionType"].ToString().ToUpper() == "PAY") vchtype = "BPV"; else vchtype = "BRV";
                                        string vouchno = "";
                                        // A stored voucher type overrides the derived one and
                                        // brings its existing voucher number, which is handed to
                                        // CreateVoucher.
                                        if (vouchertype.Length == 0) vouchertype = vchtype;
                                        else
                                        {
                                            vouchno = paydt.Rows[0]["Voucherno"].ToString();
                                            vchtype = vouchertype;
                                        }
                                        // The existing contra voucher number and difference code
                                        // are read as stored and passed through to the voucher
                                        // calls.
                                        string ConvouchNo = paydt.Rows[0]["conVoucherno"].ToString();
                                        string diff_code = paydt.Rows[0]["diffcode"].ToString();
                                        DataSet dfrex = new DataSet();
                                        dfrex = UA.GetForexSaleEntry(mainid);
                                        decimal bankcharge = 0;
                                        // The bank charge is the paid amount minus the forex sale
                                        // total, computed only when both a sale entry and a
                                        // difference code exist. Paid 10250 against 10000 gives
                                        // 250.
                                        if ((dfrex.Tables[0].Rows.Count > 0) && (diff_code.Length > 0))
                                        {
                                            decimal amt1 = 0, amt2 = 0;
                                            decimal.TryParse(dfrex.Tables[0].Rows[0]["TotalAmount"].ToString(), out amt1);
                                            decimal.TryParse(paydt.Rows[0]["Amount"].ToString(), out amt2);
                                            bankcharge = (amt2 - amt1);
                                        }
                                        // blist collects the bill lines that appear in the summary
                                        // and are passed to every CreateVoucher call.
                                        DataTable blist = new DataTable();
                                        blist.Columns.Add("VCTYPE", typeof(string));
                                        blist.Columns.Add("VCBLIVNO", typeof(string));
                                        blist.Columns.Add("DATE", typeof(string));
                                        blist.Columns.Add("DIFFAMOUNT", typeof(string));
                                        //  insert voucher
                                        if (myclass.tabledata != null && myclass.tabledata.Any() && myclass.tabledata[0].FieldID == 2267)
                                        {
                                            // Bill lines are read only when the first table has
                                            // FieldID 2267. The row count comes from the first
                                            // column, so every column must have that many values.
                                            foreach (Tables tb in myclass.tabledata)
                                            {
                                                int cnt = tb.Cols[0].Values.Count;
                                                for (int jk = 0; jk < cnt; jk++)
                                                {
                                                    DataRow dr = blist.NewRow();
                                                    foreach (ColumnsList rl in tb.Cols)
                                                    {

                                                        if (rl.Colname.ToUpper() == "VC_TYPE") dr["VCTYPE"] = rl.Values[jk].Values.ToString();
                                                        if (rl.Colname.ToUpper() == "VC_VOUCHNO") dr["VCBLIVNO"] = rl.Values[jk].Values.ToString();
                                                        if (rl.Colname.ToUpper() == "VC_VOUCHDT") dr["DATE"] = DateTime.Parse(rl.Values[jk].Values.ToString()).ToString("yyyy-MM-dd");
                                                        if (rl.Colname.ToUpper() == "RequestAmount".ToUpper()) dr["DIFFAMOUNT"] = rl.Values[jk].Values.ToString();
                                                    }
                                                    blist.Rows.Add(dr);
                                                }
                                            }
                                        }
                                        //// get permission
                                        DataTable voucherpermissiontable = new DataTable();
                                        // Permission is checked for this user, the "VOUCHER" type
                                        // and the deposit date.
                                        voucherpermissiontable = UA.getvoucherpermission(myclass.Userid, "VOUCHER", DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).ToString("yyyy-MM-dd"));
                                        // With no permission, each bill line is marked PENDING and
                                        // listed in msg, and no voucher is created.
                                        if (voucherpermissiontable.Rows.Count == 0)
                                        {
                                            msg = "<table border='1'><tr><th>Billno</th><th>RequestAmount</th></tr>";
                                            for (int gf1 = 0; gf1 < blist.Rows.Count; gf1++)
                                            {
                                                msg = msg + "<tr><td>" + blist.Rows[gf1]["VCBLIVNO"].ToString() + "</td><td>" + blist.Rows[gf1]["DIFFAMOUNT"].ToString() + "</td></tr>";
                                                UA.updatebillwiseentry(mainid, blist.Rows[gf1]["VCBLIVNO"].ToString(), blist.Rows[gf1]["DIFFAMOUNT"].ToString(), "PENDING");
                                            }
                                            msg = msg + "</table>";
                                        }
                                        else if (voucherpermissiontable.Rows.Count > 0)
                                        {
                                            // The four cash and bank types post against the
                                            // payment's BankCode and mark the bill lines DONE.
                                            if (vchtype.ToUpper() == "BRV" || vchtype.ToUpper() == "BPV" || vchtype.ToUpper() == "CPV" || vchtype.ToUpper() == "CRV")
                                            {
                                                msg = "Voucher Created For below <br><table border='1'><tr><th>Billno</th><th>RequestAmount</th></tr>";
                                                for (int gf1 = 0; gf1 < blist.Rows.Count; gf1++)
                                                {
                                                    msg = msg + "<tr><td>" + blist.Rows[gf1]["VCBLIVNO"].ToString() + "</td><td>" + blist.Rows[gf1]["DIFFAMOUNT"].ToString() + "</td></tr>";
                                                    UA.updatebillwiseentry(mainid, blist.Rows[gf1]["VCBLIVNO"].ToString(), blist.Rows[gf1]["DIFFAMOUNT"].ToString(), "DONE");
                                                }
                                                msg = msg + "</table>";
                                                // The returned number replaces vouchno, which is
                                                // later stored on the payment request.
                                                vouchno = CreateVoucher(YearPADBPrefix, paydt.Rows[0]["Remarks"].ToString(), paydt.Rows[0]["BankCode"].ToString(), "162010", DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).ToString("yyyy-MM-dd"), decimal.Parse(paydt.Rows[0]["Amount"].ToString()),
                                                                        "", paydt.Rows[0]["PartyCode"].ToString(), vchtype, myclass.Userid, mainid, paydt.Rows[0]["ref_no"].ToString(), paydt.Rows[0]["Accountno"].ToString(), "", vouchno, bankcharge, diff_code, blist);
                                            }
                                            else
                                            {
                                                // Any other voucher type posts between the two fixed
                                                // account codes instead of the bank code.
                                                vouchno = CreateVoucher(YearPADBPrefix, paydt.Rows[0]["Remarks"].ToString(), "170010", "162010", DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).ToString("yyyy-MM-dd"), decimal.Parse(paydt.Rows[0]["Amount"].ToString()),
                                                                        "", paydt.Rows[0]["PartyCode"].ToString(), vchtype, myclass.Userid, mainid, paydt.Rows[0]["ref_no"].ToString(), paydt.Rows[0]["Accountno"].ToString(), "", vouchno, bankcharge, diff_code, blist);
                                                if (myclass.ModuleID != 345)
                                                {
                                                    ConvouchNo = CreateVoucher(YearPADBPrefix, paydt.Rows[0]["Remarks"].ToString(), "170034", "170010", DateTime.Parse(paydt.Rows[0]["Deposit_date"].ToString()).ToString("yyyy-MM-dd"), decimal.Parse(paydt.Rows[0]["Amount"].ToString()),
                                                                            "", "", "CON", myclass.Userid, mainid, paydt.Rows[0]["ref_no"].ToString(), paydt.Rows[0]["Accountno"].ToString(), "", ConvouchNo, bankcharge, diff_code, blist);
                                                    vouchno = vouchno + "," + ConvouchNo;
                                                }
                                            }
                                            // The request is marked APPROVED together with the
                                            // voucher numbers. This happens only on the permitted
                                            // path, so pending requests keep their status.
                                            string Queryapp = "Update PTS_B2B.DBO.Agent_Payment_Request SET STATUS='APPROVED',Voucherno='" + vouchno + "',conVoucherno='" + ConvouchNo + "' where pay_id='" + SqlLiteral(mainid) + "'";
                                            UA.UpdateBillseries(Queryapp);
                                        }
                                    }
                                }
                            }
                        }
                        // Only enquiries still at PENDING move to INPROCESS; later saves leave a
                        // later status untouched.
                        if (myclass.ModuleID == 340)
                        {
                            string Querycomm = "Update FOREX.dbo.ForexEnquiry set Vendororderstatus='INPROCESS' WHERE Enquiryno='" + SqlLiteral(mainid) + "' and Vendororderstatus='PENDING'";
                            UA.UpdateCommon(Querycomm, "DLF");
                            // @RecordNo is bound to mainid. One "ORDER PROCESSING" entry is then
                            // logged per vendor row, naming the vendor, currency and quantity.
                            Querycomm = "select * from FOREX.dbo.ForexEnquiryVendor where Enquiryno=@RecordNo";
                            DataSet enqdata = new DataSet();
                            DataTable edata = new DataTable();
                            enqdata = UA.GetOtherServerData(Querycomm, mainid, "DLF");
                            edata = enqdata.Tables[0];
                            for (int k = 0; k < edata.Rows.Count; k++)
                            {
                                string act = "Vendor Assigned " + edata.Rows[k]["VendorCode"].ToString() + " For Currency " + edata.Rows[k]["Currencyrec"].ToString() + " " + edata.Rows[k]["Vendorforexqty"].ToString();
                                UserAuthentication UA3 = new UserAuthentication();
                                UA3.InsertIPReport(myclass.Userid, "ORDER PROCESSING", clientip, act, mainid);
                            }
                        }
                        // Module 343 marks the report type as selected on every paid enquiry
                        // inside the uploaded report's date range.
                        if (myclass.ModuleID == 343)
                        {
                            string Qu = "select * from  CommonDB_For_UI.DBO.ForexReportsUpload where refno='" + SqlLiteral(mainid) + "'";
                            DataTable dtt = new DataTable();
                            dtt = UA.GetBlivseries(Qu);
                            if (dtt.Rows.Count > 0)
                            {
                                string fromdate = DateTime.Parse(dtt.Rows[0]["Fromdate"].ToString()).ToString("yyyy-MM-dd");
                                string todate = DateTime.Parse(dtt.Rows[0]["todate"].ToString()).ToString("yyyy-MM-dd");
                                string reporttype = dtt.Rows[0]["ReportType"].ToString();
                                // PayStatus is bound as the parameter "SUCCESS". The dates are
                                // inlined in yyyy-MM-dd form, and BETWEEN includes both ends.
                                Qu = "select * from forex.dbo.ForexEnquiry WHERE PayStatus=@value AND Createdon BETWEEN '" + fromdate + "' and '" + todate + "'";
                                DataTable dft = new DataTable();
                                dft.Reset(); dft = UA.getdatafromquery(Qu, "SUCCESS", "DLF");
                                if (dft.Rows.Count > 0)
                                {
                                    for (int k = 0; k < dft.Rows.Count; k++)
                                    {
                                        // Each matching enquiry's checklist row whose description
                                        // equals the report type gets IsSelected=1.
                                        Qu = "Update CommonDB_For_UI.DBO.ForexChecklist set IsSelected=1 where description='" + SqlLiteral(reporttype) + "' and enquiryno='" + dft.Rows[k]["Enquiryno"].ToString() + "'";
                                        UA.UpdateBillseries(Qu);
                                    }
                                }
                            }
                        }
                        // Module 325 creates an AP entry from the purchase bill saved under
                        // mainid.
                        if (myclass.ModuleID == 325)
                        {
                            //apsave 
                            DataSet Difftab;
                            UserAuthentication UA1 = new UserAuthentication();
                            Difftab = UA1.Getpurchasebill(mainid);
                            if (Difftab.Tables[0].Rows.Count > 0)
                            {
                                // The amount comes from Tables[1] but the date, vendor and
                                // currency come from Tables[0]. Both need a row, though only
                                // Tables[0] is checked.
                                string mastamount12 = Difftab.Tables[1].Rows[0]["Amount"].ToString();
                                string voudate12 = DateTime.Parse(Difftab.Tables[0].Rows[0]["fm_date"].ToString()).ToString("yyyy-MM-dd");
                                string acnt12 = Difftab.Tables[0].Rows[0]["Vendorname"].ToString();
                                string sacnt12 = "CONTOSO FINANCE CORP";
                                string currcode = Difftab.Tables[0].Rows[0]["FM_CUR_COD"].ToString();
                                // Subtracting the day number gives the last day of the previous
                                // month. AddMonths(1) then keeps that day or clamps to the next
                                // month's length, so the window ends on a same-numbered or last
                                // day in the voucher's month.
                                int d = DateTime.Parse(voudate12).Day;
                                string fromdate = DateTime.Parse(voudate12).AddDays(-d).ToString("yyyy-MM-dd");
                                string todate = DateTime.Parse(fromdate).AddMonths(1).ToString("yyyy-MM-dd");
                                // Userid is passed as both creator and approver, and the same
                                // window is passed three times.
                                string apstatus12 = UA1.CreateAP(myclass.Userid, "Vendor", mastamount12, voudate12, acnt12, "NA", sacnt12, myclass.Userid, fromdate, todate, "No", "No", "No", fromdate, todate, "Yes", "NONE", "0", currcode, fromdate, todate);
                            }
                        }
                        // Module 334 posts a balanced two-line journal for each row that carries a
                        // reference approval id in field 1955.
                        if (myclass.ModuleID == 334)
                        {
                            int numrows = 0;
                            foreach (FieldsDataNew d in myclass.fieldsDatanew)
                            {
                                if (d != null)
                                    if (d.IsAddMore && d.AddMoreGroup.ToUpper() == addmorecol.ToUpper())
                                    {
                                        numrows = d.addmorevalues.Count;
                                        break;
                                    }
                            }
                            if (numrows == 0) numrows = 1;
                            for (int rownum1 = 0; rownum1 < numrows; rownum1++)
                            {
                                string reffappid = "";
                                foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                {
                                    if (d.FieldID == 1955)
                                    {
                                        if (d.addmorevalues.Count > rownum1)
                                        {
                                            reffappid = d.addmorevalues[rownum1].Value;
                                            break;
                                        }
                                    }
                                }
                                if (reffappid.Length > 0)
                                {
                                    DataSet headdata = new DataSet();
                                    // Tables[0] supplies the payable head and its side, Tables[1]
                                    // the voucher database prefix and the second line's sub-ledger
                                    // code, and Tables[2] the amount and description.
                                    headdata = UA.GetApdata_headdetails(reffappid, mainid);
                                    if (headdata.Tables[0].Rows.Count > 0 && headdata.Tables[1].Rows.Count > 0)
                                    {
                                        string paybleshead = headdata.Tables[0].Rows[0]["payablehead"].ToString();
                                        string paybledrcr = headdata.Tables[0].Rows[0]["payabledrcr"].ToString();
                                        // The payable side is reversed, C to D and D to C, and
                                        // anything else becomes D.
                                        if (paybledrcr == "C") paybledrcr = "D"; else if (paybledrcr == "D") paybledrcr = "C"; else paybledrcr = "D";
                                        string vouchtype = headdata.Tables[1].Rows[0]["Yatraname"].ToString();
                                        string vouchageind = headdata.Tables[1].Rows[0]["AldevexCode"].ToString();
                                        string amount = headdata.Tables[2].Rows[0]["Amount"].ToString();
                                        string drpdwn = headdata.Tables[2].Rows[0]["sub_drpdwn"].ToString();
                                        decimal amt = 0;
                                        decimal.TryParse(amount, out amt);
                                        string voucherno = "";
                                        string dbname = "";
                                        string cdate = DateTime.Now.ToString("yyyy-MM-dd");
                                        string drcr = "";
                                        // The financial year changes in April, as for payments, so
                                        // January to March use the previous year.
                                        if (DateTime.Now.Month < 4)
                                            dbname = vouchtype + DateTime.Now.AddYears(-1).Year.ToString();
                                        else
                                            dbname = vouchtype + DateTime.Now.Year.ToString();
                                        int vacstatus = 0;
                                        // The two lines net to zero. With amount 1000 and stored
                                        // side D, the side flips to C, amt becomes -1000, and the
                                        // lines post C -1000 then D +1000.
                                        if (paybledrcr == "C")
                                        {
                                            drcr = "D"; amt = amt * -1;
                                        }
                                        else drcr = "C";
                                        // A number is fetched and checked repeatedly; the loop
                                        // only exits when Checkvoucher returns 0 or -1, and has no
                                        // retry limit.
                                        do
                                        {
                                            voucherno = UA.Getvoucherno(dbname, "JUR");
                                            vacstatus = UA.Checkvoucher(dbname, "JUR", voucherno);
                                            if (vacstatus == 0 || vacstatus == -1)
                                            { break; }
                                        } while (1 == 1);
                                        // Both lines share the voucher number, date and
                                        // description, and are numbered 001 and 002.
                                        UA.InsertVoucher(dbname, "JUR", paybleshead, voucherno, cdate, "Payment For " + drpdwn, voucherno, cdate, paybledrcr, amt, "", "001", reffappid);
                                        UA.InsertVoucher(dbname, "JUR", "250010", voucherno, cdate, "Payment For " + drpdwn, voucherno, cdate, drcr, amt * -1, vouchageind, "002", reffappid);
                                    }
                                }
                            }
                            if (myclass.tabledata != null)
                            {
                                // Only the first table's FieldID selects this step, and tabledata
                                // must hold at least one table.
                                if (myclass.tabledata[0].FieldID == 2776)
                                {
                                    DataTable dtable = new DataTable();
                                    // Columns are collected from every table. A column name
                                    // repeated across tables makes DataColumnCollection.Add throw
                                    // DuplicateNameException.
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                // APP_ID is forced to the saved record's mainid,
                                                // whatever was posted.
                                                if (rl.Colname.ToUpper() == "APP_ID") dr[rl.Colname] = mainid;
                                                else dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    // Each row is passed to updateapprovalsgst by column name. A
                                    // missing column throws, while case differences still resolve.
                                    for (int k = 0; k < dtable.Rows.Count; k++)
                                    {
                                        //app_id,billno,billdate,bill_amount,gst_on,gst_rate,cgst,sgst,igst,vengstnumber,gst_frm,gst_to,gst_input,report_type,account_of,fileperiodfrom,fileperiodto,mainbillno
                                        UA.updateapprovalsgst(dtable.Rows[k]["app_id"].ToString(), dtable.Rows[k]["billno"].ToString(), dtable.Rows[k]["billdate"].ToString(), dtable.Rows[k]["bill_amount"].ToString(), dtable.Rows[k]["gst_on"].ToString(), dtable.Rows[k]["gst_rate"].ToString(), dtable.Rows[k]["cgst"].ToString(), dtable.Rows[k]["sgst"].ToString(), dtable.Rows[k]["igst"].ToString(), dtable.Rows[k]["vengstnumber"].ToString(), dtable.Rows[k]["gst_frm"].ToString(), dtable.Rows[k]["gst_to"].ToString(), dtable.Rows[k]["gst_input"].ToString(), dtable.Rows[k]["report_type"].ToString(), dtable.Rows[k]["account_of"].ToString(), dtable.Rows[k]["fileperiodfrom"].ToString(), dtable.Rows[k]["fileperiodto"].ToString(), dtable.Rows[k]["mainbillno"].ToString());
                                    }
                                }
                            }
                        }
                        // Module 309 handles three table layouts, chosen by the first table's
                        // FieldID.
                        if (myclass.ModuleID == 309)
                        {
                            if (myclass.tabledata != null)
                            {
                                // Layout 2760 inserts each posted row into supplierpersons.
                                if (myclass.tabledata[0].FieldID == 2760)
                                {
                                    DataTable dtable = new DataTable();
                                    int numrows = 0;
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    numrows = dtable.Rows.Count;
                                    string fcol = "";
                                    for (int k = 0; k < dtable.Rows.Count; k++)
                                    {
                                        // Every column except RECNUMBER is listed in brackets,
                                        // with "]" doubled inside names.
                                        fcol = "insert into INSURANCE.dbo.supplierpersons(";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + "[" + dtable.Columns[col].ColumnName.Replace("]", "]]") + "],";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 1);
                                        // Values a and b build "values('a','b','". Cutting two
                                        // characters leaves "values('a','b'", and ")" closes it.
                                        fcol = fcol + ") values('";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + SqlLiteral(dtable.Rows[k][dtable.Columns[col].ColumnName].ToString()) + "','";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 2);
                                        fcol = fcol + ")";
                                        UA.UpdateBillseries(fcol);
                                    }
                                }
                                // Layout 2739 gathers voucher numbers and amounts from the posted
                                // table.
                                if (myclass.tabledata[0].FieldID == 2739)
                                {
                                    DataTable dtable = new DataTable();
                                    dtable.Columns.Add("VCBLIVNO", typeof(string));
                                    dtable.Columns.Add("AMOUNT", typeof(string));
                                    string voucherbill = "";
                                    string voucher_amount = "";
                                    string voucher = "";
                                    foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                    {
                                        // The voucher id comes from the first field with FieldID
                                        // 1134; without one it stays "".
                                        if (d.FieldID == 1134)
                                        {
                                            voucher = d.FieldValue;
                                            break;
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0, j = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                if (rl.Colname.ToUpper() == "VC_VOUCHNO")
                                                {
                                                    dr["VCBLIVNO"] = rl.Values[k].Values.ToString();
                                                    voucherbill = rl.Values[k].Values.ToString();
                                                }
                                                if (rl.Colname.ToUpper() == "VC_AMOUNT")
                                                {
                                                    dr["AMOUNT"] = rl.Values[k].Values.ToString();
                                                    voucher_amount = rl.Values[k].Values.ToString();
                                                }
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    // Each row overwrites voucher_amount, so only the last row's
                                    // amount reaches AddApproval.
                                    UA.AddApproval(myclass.Userid, voucher_amount, voucher);
                                }
                                // Layout 2774 inserts into supplierproducts, built the same way as
                                // the supplierpersons insert.
                                if (myclass.tabledata[0].FieldID == 2774)
                                {
                                    DataTable dtable = new DataTable();
                                    int numrows = 0;
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    numrows = dtable.Rows.Count;
                                    string fcol = "";
                                    for (int k = 0; k < dtable.Rows.Count; k++)
                                    {
                                        fcol = "insert into PTS_B2B.dbo.supplierproducts(";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + "[" + dtable.Columns[col].ColumnName.Replace("]", "]]") + "],";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 1);
                                        fcol = fcol + ") values('";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + SqlLiteral(dtable.Rows[k][dtable.Columns[col].ColumnName].ToString()) + "','";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 2);
                                        fcol = fcol + ")";
                                        UA.UpdateBillseries(fcol);
                                    }
                                }
                                // Layout 2772 inserts into EmailFilterRules, built the same way.
                                if (myclass.tabledata[0].FieldID == 2772)
                                {
                                    DataTable dtable = new DataTable();
                                    int numrows = 0;
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    numrows = dtable.Rows.Count;
                                    string fcol = "";
                                    for (int k = 0; k < dtable.Rows.Count; k++)
                                    {
                                        fcol = "insert into testemail.dbo.EmailFilterRules(";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + "[" + dtable.Columns[col].ColumnName.Replace("]", "]]") + "],";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 1);
                                        fcol = fcol + ") values('";
                                        for (int col = 0; col < dtable.Columns.Count; col++)
                                        {
                                            if (dtable.Columns[col].ColumnName.ToUpper() != "RECNUMBER") fcol = fcol + SqlLiteral(dtable.Rows[k][dtable.Columns[col].ColumnName].ToString()) + "','";
                                        }
                                        fcol = fcol.Substring(0, fcol.Length - 2);
                                        fcol = fcol + ")";
                                        UA.UpdateBillseries(fcol);
                                    }
                                }
                            }
                        }
                        // Module 80 attaches challan details to pending TDS rows matched by date
                        // and section.
                        if (myclass.ModuleID == 80)
                        {
                            //tds
                            if (myclass.tabledata != null)
                            {
                                DataTable dtable = new DataTable();
                                int numrows = 0;
                                foreach (Tables tb in myclass.tabledata)
                                {
                                    // Only tables with FieldID 3091 supply challan rows, and each
                                    // one checks its own id.
                                    if (tb.FieldID == 3091)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                }
                                foreach (Tables tb in myclass.tabledata)
                                {
                                    if (tb.FieldID == 3091)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                }
                                numrows = dtable.Rows.Count;
                                string todate = "";
                                string company = "";
                                string dbname = "";
                                string Companypan = "";
                                string fromdate = "";
                                // Fields 2885, 2886, 2894 and 2884 give the to-date, company,
                                // database and from-date for the TDS fetch.
                                foreach (FieldsDataNew d in myclass.fieldsDatanew)
                                {
                                    if (d.FieldID == 2885)
                                        todate = d.FieldValue;
                                    else if (d.FieldID == 2886)
                                        company = d.FieldValue;
                                    else if (d.FieldID == 2894)
                                        dbname = d.FieldValue;
                                    else if (d.FieldID == 2884)
                                        fromdate = d.FieldValue;
                                }
                                //get tds
                                DataSet difftab = new DataSet();
                                difftab = UA.gettdsdata(company, fromdate, todate, dbname);
                                DataTable tdsrecord = new DataTable();
                                // Merge adds missing columns to the empty tdsrecord, so rows from
                                // every returned table end up in one table.
                                for (int k = 0; k < difftab.Tables.Count; k++)
                                {
                                    DataTable SourceTable = new DataTable();
                                    SourceTable = difftab.Tables[k].Copy();
                                    tdsrecord.Merge(SourceTable);
                                }
                                string coname = "";
                                // The company name is looked up with the company reference bound
                                // as @value; with no match coname stays "".
                                string qry = "select company from CommonDB_For_UI.dbo.CompanyProfile where refcompany=@value";
                                DataTable dcomperef = new DataTable();
                                dcomperef = UA.getdatafromquery(qry, company, "");
                                if (dcomperef.Rows.Count > 0) coname = dcomperef.Rows[0]["company"].ToString();
                                for (int k = 0; k < dtable.Rows.Count; k++)
                                {
                                    // Only challan rows whose Status is exactly PENDING are
                                    // applied.
                                    if (dtable.Rows[k]["Status"].ToString() == "PENDING")
                                    {
                                        DataTable datatds = tdsrecord.Clone();
                                        // TDS records match on tdsdate and sectioncode, and each
                                        // match receives this challan's number, BSR code and
                                        // amount.
                                        foreach (DataRow Row in tdsrecord.Select("tdsdate='" + dtable.Rows[k]["tdsdate"].ToString() + "' and sectioncode='" + dtable.Rows[k]["sectioncode"].ToString() + "'"))
                                        {
                                            datatds.ImportRow(Row);
                                        }
                                        // jk numbers the matched records from 1 within each
                                        // challan row.
                                        int jk = 1;
                                        for (int y = 0; y < datatds.Rows.Count; y++)
                                        {
                                            UA.Updatetdsrecordwithchallan(jk, datatds.Rows[y]["pan"].ToString(), datatds.Rows[y]["Nameonpan"].ToString(), coname, datatds.Rows[y]["Sectioncode"].ToString(), datatds.Rows[y]["TDSon"].ToString(), datatds.Rows[y]["StoredTDS"].ToString(), dtable.Rows[k]["challanno"].ToString(), dtable.Rows[k]["bsrcode"].ToString(), dtable.Rows[k]["challanamt"].ToString(), DateTime.Parse(datatds.Rows[y]["tdsdate"].ToString()).ToString("yyyy-MM-dd"));
                                            jk = jk + 1;
                                        }
                                    }
                                }
                            }
                        }
                        // Modules 289 and 290 only run the posting call with mainid and make no
                        // other change.
                        if (myclass.ModuleID == 290 || myclass.ModuleID == 289)
                        {
                            InsertInAldevex(myclass, mainid, "");
                        }
                        // Module 369 records a purchase request per product and sends one payment
                        // link for the total.
                        if (myclass.ModuleID == 369)
                        {
                            if (myclass.tabledata != null)
                            {
                                if (myclass.tabledata[0].FieldID == 3672)
                                {
                                    DataTable dtable = new DataTable();
                                    int numrows = 0;
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        foreach (ColumnsList rl in tb.Cols)
                                        {
                                            dtable.Columns.Add(rl.Colname, typeof(string));
                                        }
                                    }
                                    foreach (Tables tb in myclass.tabledata)
                                    {
                                        int cnt = tb.Cols[0].Values.Count;
                                        for (int k = 0; k < cnt; k++)
                                        {
                                            DataRow dr = dtable.NewRow();
                                            foreach (ColumnsList rl in tb.Cols)
                                            {
                                                if (rl.Colname.ToUpper() == "APP_ID") dr[rl.Colname] = mainid;
                                                else dr[rl.Colname] = rl.Values[k].Values;
                                            }
                                            dtable.Rows.Add(dr);
                                        }
                                    }
                                    // Random.Next(111111, 999999) returns values from 111111 to
                                    // 999998, so the lead number is "ENQ" plus six digits, such as
                                    // ENQ482913.
                                    decimal totamt = 0; string prodnames = ""; string leadno = ""; Random rnd = new Random();
                                    int mnth = rnd.Next(111111, 999999); leadno = "ENQ" + mnth.ToString();
                                    string mailrows = "";
                                    for (int k = 0; k < dtable.Rows.Count; k++)
                                    {
                                        decimal amt = 0;
                                        decimal.TryParse(dtable.Rows[k]["Price"].ToString(), out amt);
                                        totamt = totamt + amt;
                                        // Product names are joined with commas, keeping a trailing
                                        // comma.
                                        prodnames = prodnames + dtable.Rows[k]["Productname"].ToString()+",";
                                        // Each product row is stored under the shared lead number
                                        // with its parsed price; an unparseable price counts as 0.
                                        UA.insertsoftwarepurchasereq(dtable.Rows[k]["Productcode"].ToString(), myclass.Userid, amt.ToString(), leadno);

                                        // Each product adds one HTML row for the payment link
                                        // email.
                                        mailrows = mailrows + "<tr>";

                                        // Dynamic Product Name
                                        mailrows = mailrows +
                                            " <td style='padding:15px 16px; font-size:15px; color:#374151; border-bottom:1px solid #e5e7eb;'>" +
                                            dtable.Rows[k]["Productname"].ToString() +
                                            "</td>";

                                        mailrows = mailrows +
                                            " <td style='padding:15px 16px; font-size:15px; color:#374151; border-bottom:1px solid #e5e7eb;'>" +    
                                            amt +
                                            "</td>";

                                        // Dynamic Amount
                                        mailrows = mailrows +
                                            " <td style='padding:15px 16px; font-size:15px; color:#374151; border-bottom:1px solid #e5e7eb;'>" +
                                            amt +
                                            "</td>";

                                        mailrows = mailrows + "</tr>";
                                    }

                                    // The total, user, product list, lead number and rows go into
                                    // one payment link call.
                                    Generatepaymentlink(totamt.ToString(), myclass.Userid, prodnames, leadno, "https://dashboard.example/", mailrows);
                                    // resp is set to Success here whatever the earlier writes
                                    // returned.
                                    resp = "Success";
                                }
                            }
                        }
                        // The email/SMS step runs for every module reaching this point, with msg
                        // empty except for module 345.
                        SendEmailSMS(myclass, msg);
                    }
                    // The comparison ignores case, so "SUCCESS" and "Success" both give ErrorCode
                    // 0. Any other text is returned as ErrorMessage with Resp "Fail".
                    if (resp.ToUpper() == "Success".ToUpper())
                    {
                        comm.ErrorMessage = "";
                        comm.Resp = resp;
                        comm.ErrorCode = 0;
                    }
                    else
                    {
                        comm.ErrorMessage = resp;
                        comm.Resp = "Fail";
                        comm.ErrorCode = 1;
                    }
                }
                else if (myclass.ModuleID == 301)
                {
                    // The hold key is the first field marked IsMain; with none, an empty key is
                    // sent.
                    string mainid = "";
                    foreach (FieldsDataNew d in myclass.fieldsDatanew)
                    {
                        if (d.IsMain)
                        {
                            mainid = d.FieldValue;
                            break;
                        }
                    }
                    // The configured base URL is joined directly to the path, so it must end with
                    // "/". The confirmation reply is overwritten, and only the commit reply is
                    // read.
                    string jSON = HoldPayment(mainid, System.Configuration.ConfigurationManager.AppSettings["TravelBookingURL"] + "api/TravelAPI/HoldConfirmation");
                    jSON = HoldPayment(mainid, System.Configuration.ConfigurationManager.AppSettings["TravelBookingURL"] + "api/TravelAPI/Commit");
                    holdpayconfirmresp resp1 = new holdpayconfirmresp();
                    // The commit reply is shown as "Status PNR", and ErrorCode is 0 regardless of
                    // that status.
                    resp1 = JsonConvert.DeserializeObject<holdpayconfirmresp>(jSON);
                    comm.ErrorMessage = "";
                    comm.Resp = resp1.Status + " " + resp1.PNR;
                    comm.ErrorCode = 0;
                }
                else
                {
                    comm.ErrorMessage = "";
                    comm.Resp = "";
                    comm.ErrorCode = 0;
                }
                // This check ignores case. The response is the encrypted JSON text, or the object
                // serialized by Web API, and both use 201 Created.
                if (isapiencrypt.ToUpper() == "YES")
                {
                    string resp112 = Encryptapidata(JsonConvert.SerializeObject(comm).ToString());
                    var response22 = Request.CreateResponse(HttpStatusCode.Created, resp112);
                    return response22;
                }
                else
                {
                    var response22 = Request.CreateResponse(HttpStatusCode.Created, comm);
                    return response22;
                }
            }
            else
            {
                var response2 = Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
                return response2;
            }
        }

        /// <summary>
        /// Each single quote is doubled so the text stays inside a quoted SQL literal; O'Neil
        /// becomes O''Neil. Null is returned as null, which string concatenation treats as empty.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
    }
}
