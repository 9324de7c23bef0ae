/*
 * Turns report metadata into one ad-hoc SQL query, runs it, and packs the rows, chart series and
 * linked field values into a DynamicPostResp. GetPricing runs a single fixed query over
 * SoftwareProducts. TEMPDATA does the real work: it fetches sixteen metadata tables with
 * ProcessReport and reads them by position. It then fills string accumulators in order: select
 * list, calculated columns, FROM list, LEFT JOINs, WHERE filters, ORDER BY and, in nested mode, a
 * top(1) subquery. It joins these and runs the result on the server named in the form fields, with
 * EscapeSqlName doubling brackets in database names taken from posted values. Any exception inside
 * either method is caught and ends in a response rather than being rethrown.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;
using AdminPanelAPI.Models;
using System.Security.Cryptography;
using System.Net.Mail;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : System.Web.Http.ApiController
    {
        /// <summary>
        /// Runs a fixed query listing every SoftwareProducts row ordered by Module and returns it
        /// as the response table; the request argument is not read.
        /// </summary>
        protected DynamicPostResp GetPricing(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string squery = @"select recnumber as sno,ProductCode,Module,Productname,Description,Price,PriceDetail from SoftwareProducts order by Module";
                DataSet ds = new DataSet();
                UserAuthentication login = new UserAuthentication();
                ds = login.GetPricing(squery);
                // Only the first result set is used, so the query must return at least one table
                // or this line throws into the catch.
                resp.Table = ds.Tables[0];

                // The fixed FieldID is set only on the success path. An exception leaves resp
                // exactly as constructed, with no table, message or remarks.
                resp.FieldID = 3672;
            }
            catch (Exception ex)
            {

            }
            return resp;
        }


        /// <summary>
        /// Doubles every closing bracket so the value can sit inside [ ] delimiters, e.g. "Sales]X"
        /// becomes "Sales]]X". A null input returns null, which later string concatenation treats
        /// as empty.
        /// </summary>
        private static string EscapeSqlName(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Builds and runs a report query from metadata keyed by user, module and button,
        /// substituting posted field values into filters and database names. It then returns the
        /// rows plus optional chart series and link fields. Any failure, including a missing table,
        /// row or posted field, ends in the catch with remarks "Fail".
        /// </summary>
        protected DynamicPostResp TEMPDATA(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {

                UserAuthentication login = new UserAuthentication();
                DataTable dt = new DataTable();
                // Reading index 0 requires at least one posted field; an empty PostedJson list
                // throws here and lands in the catch.
                string sessionid = myclass.PostedJson[0].FieldValue;
                // A request without a ModuleID falls back to the fixed module "334" before the
                // metadata lookup.
                if (myclass.ModuleID == null)
                    myclass.ModuleID = "334";
                DataSet dsDynamic = new DataSet();
                // The returned set must hold at least sixteen tables in a fixed order, because
                // every table below is picked by its index rather than by name.
                dsDynamic = login.ProcessReport(myclass.Userid, myclass.ModuleID, myclass.ButtonID);
                DataTable dtFilterMaster = new DataTable();
                DataTable dtFilterTable = new DataTable();
                DataTable dtRestrictions = new DataTable();
                DataTable dtFormFields = new DataTable();
                DataTable dtBasictable = new DataTable();
                DataTable dtCalcFields = new DataTable();
                DataTable dtSelectFields = new DataTable();
                DataTable dtChartids = new DataTable();

                DataTable dtprintSettings = new DataTable();
                DataTable dtQueryFilterFields = new DataTable();
                DataTable dtReadCols = new DataTable();
                DataTable dtOrderBy = new DataTable();
                DataTable dtFormmapping = new DataTable();
                DataTable dtAggFunct = new DataTable();
                DataTable dtLinktable = new DataTable();
                DataTable dtApMaster = new DataTable();





                // Role of each result set by position: 0 FROM tables, 1 joined tables, 2 join
                // restrictions, 3 form fields and flags, 4 WHERE filters, 5 calculated fields, 6
                // chart label column, 7 chart series. Then 8 chart ids, 9 and 11 link-id sources,
                // 10 ORDER BY columns, 12 aggregate mapping, 13 aggregate functions, 14 link
                // fields and 15 case-pivot settings.
                dtFilterMaster = dsDynamic.Tables[0];
                dtFilterTable = dsDynamic.Tables[1];
                dtRestrictions = dsDynamic.Tables[2];
                dtFormFields = dsDynamic.Tables[3];
                dtBasictable = dsDynamic.Tables[4];
                dtCalcFields = dsDynamic.Tables[5];
                dtSelectFields = dsDynamic.Tables[6];
                dtChartids = dsDynamic.Tables[7];

                dtprintSettings = dsDynamic.Tables[8];
                dtQueryFilterFields = dsDynamic.Tables[9];
                dtReadCols = dsDynamic.Tables[10];
                dtOrderBy = dsDynamic.Tables[11];
                dtFormmapping = dsDynamic.Tables[12];
                dtAggFunct = dsDynamic.Tables[13];
                dtLinktable = dsDynamic.Tables[14];
                dtApMaster = dsDynamic.Tables[15];


                string selectionquery = "";
                string selectcols = "";
                string fromtable = "";
                string jointableondata = "";
                string queryfilter = "";
                string sorder = "";
                string Esql = "";
                bool IsAggregateFunApply = false;
                bool IscaseApply = false;
                bool IsNestedApply = false;
                // The three mode flags come from the first form-field row only, so dtFormFields
                // must have at least one row; text that does not parse as a bool leaves the flag
                // false.
                bool.TryParse(dtFormFields.Rows[0]["IsAggFuncApply"].ToString(), out IsAggregateFunApply);
                bool.TryParse(dtFormFields.Rows[0]["Iscaseapply"].ToString(), out IscaseApply);
                bool.TryParse(dtFormFields.Rows[0]["IsNestedQuery"].ToString(), out IsNestedApply);


                // The modes are exclusive and checked in order: nested wins over aggregate, and
                // aggregate wins over the plain column list.
                if (IsNestedApply)
                {
                    // Clone copies only the schema, and ImportRow then adds the rows with
                    // isbasetable=1, so only base-table columns enter the outer select in nested
                    // mode.
                    DataTable dtnestedselectfields = dtFormFields.Clone();
                    foreach (DataRow dr in dtFormFields.Select("isbasetable=1"))
                    {
                        dtnestedselectfields.ImportRow(dr);
                    }
                    for (int dj = 0; dj < dtnestedselectfields.Rows.Count; dj++)
                    {
                        string alias = dtnestedselectfields.Rows[dj]["Alias"].ToString();
                        string aliascolname = alias + "_" + dtnestedselectfields.Rows[dj]["Colname"].ToString();
                        // Each column is emitted as alias.Colname aliased to Alias_Colname, e.g.
                        // "a.Amount as a_Amount,". The chart and link code later looks columns up
                        // by that combined name.
                        selectcols += alias + '.' + dtnestedselectfields.Rows[dj]["Colname"].ToString() + " as " + aliascolname + ",";
                    }
                }
                else if (IsAggregateFunApply)
                {



                    // For every mapped column, each aggregate function row names a flag column in
                    // dtFormmapping through Jsonkeyname. When that flag parses true, the function
                    // named in funname is applied to the column.
                    for (int di = 0; di < dtFormmapping.Rows.Count; di++)
                    {
                        string alias = dtFormmapping.Rows[di]["Alias"].ToString();
                        string aliascolname = alias + "_" + dtFormmapping.Rows[di]["Colname"].ToString();
                        for (int dfunc = 0; dfunc < dtAggFunct.Rows.Count; dfunc++)
                        {
                            string funkey = dtAggFunct.Rows[dfunc]["Jsonkeyname"].ToString();
                            string funcvalue = dtAggFunct.Rows[dfunc]["funname"].ToString();
                            bool iscol = false;
                            bool.TryParse(dtFormmapping.Rows[di][funkey].ToString(), out iscol);
                            if (iscol)
                            {
                                if (IscaseApply)
                                {
                                    {
                                        // The case pivot takes its list of values from the first
                                        // dtApMaster row; its comma count sets how many
                                        // conditional columns each aggregated column produces.
                                        string casefilters = dtApMaster.Rows[0]["Defaultvaluefilter"].ToString();
                                        string casediffcolname = dtApMaster.Rows[0]["Casediffcolname"].ToString();
                                        // Only a list that contains a comma yields output; a
                                        // single value produces no select column at all for this
                                        // aggregate.
                                        if (casefilters.Contains(","))
                                        {
                                            string[] filtercolumns = casefilters.Split(',');
                                            string casecolname = funcvalue + "( case";

                                            // One conditional column per listed value. With values
                                            // "A,B", one dtApMaster row x.Type, function SUM and
                                            // column a.Amt, this emits "SUM( case when x.Type='A'
                                            // THEN a.Amt ELSE 0 END) as A," and the same for B.
                                            for (int i = 0; i < filtercolumns.Length; i++)
                                            {
                                                selectcols = selectcols + funcvalue + "( case when ";

                                                casecolname += " When ";
                                                for (int j = 0; j < dtApMaster.Rows.Count; j++)
                                                {
                                                    // Every dtApMaster row must list at least as many
                                                    // comma values as the first row, otherwise
                                                    // colvalues[i] is out of range and the method fails.
                                                    string[] colvalues = dtApMaster.Rows[j]["Defaultvaluefilter"].ToString().Split(',');
                                                    selectcols = selectcols + dtApMaster.Rows[j]["Alias"].ToString() + '.' + dtApMaster.Rows[j]["Colname"].ToString() + "='" + colvalues[i].ToString() + "'" + " and ";
                                                    casecolname = casecolname + dtApMaster.Rows[j]["Alias"].ToString() + '.' + dtApMaster.Rows[j]["Colname"].ToString() + "='" + colvalues[i].ToString() + "'" + " and ";
                                                }
                                                // Cuts the trailing "and " left by the inner loop,
                                                // so several dtApMaster rows combine as "x.Type='A'
                                                // and y.Zone='A' ".
                                                selectcols = selectcols.Substring(0, selectcols.Length - 4);
                                                // casecolname gathers all branches into one CASE.
                                                // For the A,B example it ends as "SUM( case When
                                                // x.Type='A' THEN a.Amt When x.Type='B' THEN a.Amt
                                                // ELSE 0 END) AS" followed by Casediffcolname, a
                                                // combined total across the listed values.
                                                casecolname = casecolname.Substring(0, casecolname.Length - 4);
                                                selectcols = selectcols + " THEN " + alias + '.' + dtFormmapping.Rows[di]["Colname"].ToString() + " ELSE 0 END) as " + filtercolumns[i].ToString() + ",";

                                                casecolname = casecolname + " THEN " + alias + '.' + dtFormmapping.Rows[di]["Colname"].ToString();

                                            }
                                            casecolname = casecolname + " ELSE 0 END) AS " + casediffcolname;
                                            selectcols = selectcols + casecolname + ",";
                                        }


                                    }
                                }
                                else
                                {
                                    // Without the case pivot each flagged function gives one
                                    // column, e.g. "SUM(a.Amt) as a_Amt,".
                                    selectcols = selectcols + funcvalue + '(' + alias + '.' + dtFormmapping.Rows[di]["Colname"].ToString() + ") as " + aliascolname + ",";
                                }


                            }
                        }
                    }
                }

                else
                {
                    // Plain mode walks every form-field row and emits either a literal or a real
                    // column for each.
                    for (int i = 0; i < dtFormFields.Rows.Count; i++)
                    {
                        string colvalue = "";
                        string alias = dtFormFields.Rows[i]["Alias"].ToString();
                        bool isstaticcol = false;
                        bool.TryParse(dtFormFields.Rows[i]["Isstaticcol"].ToString(), out isstaticcol);
                        if (isstaticcol)
                        {
                            // A static column selects its DefaultValueFilter text as a quoted
                            // literal under the bare Colname, e.g. "'Open' as Status,", with no
                            // alias prefix.
                            colvalue = dtFormFields.Rows[i]["Defaultvaluefilter"].ToString();
                            selectcols = selectcols + "'" + colvalue + "'" + " as " + dtFormFields.Rows[i]["Colname"].ToString() + ",";
                        }

                        else
                        {
                            colvalue = alias + '_' + dtFormFields.Rows[i]["Colname"].ToString();
                            selectcols = selectcols + alias + '.' + dtFormFields.Rows[i]["Colname"].ToString() + " as " + colvalue + ",";
                        }


                    }
                }

                #region Calc field
                // Calculated fields add comparison columns after the main list; each holds an
                // empty string when the check passes and a remark text when it fails.
                string diffcols = "";
                for (int ifields = 0; ifields < dtCalcFields.Rows.Count; ifields++)
                {

                    string CalcApplyType = dtCalcFields.Rows[ifields]["CalcApplyType"].ToString();
                    string calcfield = dtCalcFields.Rows[ifields]["CalcField"].ToString();



                    DataTable dtCalfieldfilter = dtFormFields.Clone();
                    // Finds the form field whose seq equals CalcField to supply the compared
                    // column; Rows[0] below requires at least one match or the method fails.
                    foreach (DataRow dr in dtFormFields.Select("seq='" + calcfield + "'"))
                    {
                        dtCalfieldfilter.ImportRow(dr);
                    }

                    string maintablealias = dtCalcFields.Rows[ifields]["Alias"].ToString();
                    string maintablecol = dtCalcFields.Rows[ifields]["Colname"].ToString();

                    string joincol = dtCalfieldfilter.Rows[0]["Colname"].ToString();
                    string joinalias = dtCalfieldfilter.Rows[0]["Alias"].ToString();
                    string maincol = "";
                    string subcol = "";

                    subcol = joinalias + "." + "[" + joincol + "]";
                    maincol = maintablealias + "." + "[" + maintablecol + "]";
                    diffcols = dtCalcFields.Rows[ifields]["remarks"].ToString();
                    // DIFF compares the difference of absolute values with a range. With
                    // m.[Amt]=100, s.[Amt]=98 and range 0 to 5, abs(100)-abs(98)=2 falls inside,
                    // so the column is ''. Otherwise it holds the remarks text plus "Cols:
                    // Amt_Amt".
                    if (CalcApplyType.ToUpper() == ("DIFF"))
                    {
                        string startrange = "";
                        string endrange = "";

                        startrange = dtCalcFields.Rows[ifields]["calcrangefrom"].ToString();
                        endrange = dtCalcFields.Rows[ifields]["calcrangeto"].ToString();
                        selectcols = selectcols + "(case when (abs(" + maincol + ")-abs(" + subcol + "))  between '" + startrange + "' and '" + endrange + "' then '' else '" + diffcols + ",Cols: " + maintablecol + "_" + joincol + "' end) as Diff_" + maintablecol + ",";
                    }
                    else if (CalcApplyType.ToUpper() == ("EQUAL"))
                    {
                        // EQUAL yields '' when both columns are equal and the remark text
                        // otherwise. The output name is Diff_ plus the main column, so two calc
                        // rows on the same column produce duplicate column names.
                        selectcols = selectcols + "( case when " + maincol + "=" + subcol + " then '' else '" + diffcols + ",Cols: " + maintablecol + "_" + joincol + "' end) as Diff_" + maintablecol + ",";
                    }

                }
                #endregion


                // Removes the final comma of the select list; an empty list reaches Substring with
                // length -1, which throws.
                selectcols = selectcols.Substring(0, selectcols.Length - 1);


                // Every dtFilterMaster row becomes one comma-separated FROM entry, so these tables
                // are cross joined and any link between them must come from the WHERE clause.
                for (int it = 0; it < dtFilterMaster.Rows.Count; it++)
                {
                    bool isdynamicdb = false;
                    bool.TryParse(dtFilterMaster.Rows[it]["IsDbnameDynamic"].ToString(), out isdynamicdb);
                    string aliasname = dtFilterMaster.Rows[it]["Alias"].ToString();
                    string dbname = "";
                    // A dynamic database name comes from the posted field whose FieldID equals
                    // DbnameFieldId. If none matches, the name stays empty and only the year
                    // suffix, if any, remains.
                    if (isdynamicdb)
                    {
                        string dbnamefieldid = dtFilterMaster.Rows[it]["DbnameFieldId"].ToString();
                        foreach (PostedJson p in myclass.PostedJson)
                        {
                            if (p.FieldID == dbnamefieldid)
                            {
                                dbname = EscapeSqlName(p.FieldValue);
                                break;
                            }
                        }

                        bool isyearaddinDb = false;
                        bool isDBYearisFin = false;
                        bool.TryParse(dtFilterMaster.Rows[it]["IsYearaddinDb"].ToString(), out isyearaddinDb);
                        bool.TryParse(dtFilterMaster.Rows[it]["IsDBYearisFin"].ToString(), out isDBYearisFin);

                        string fieldid = dtFilterMaster.Rows[it]["PeriodFieldforDb"].ToString();
                        string reqdate = "";
                        string reqyear = "";
                        // When a year is part of the database name, the date comes from the posted
                        // field named by PeriodFieldforDb and is normalised to yyyy-MM-dd.
                        if (isyearaddinDb)
                        {
                            foreach (PostedJson p in myclass.PostedJson)
                            {
                                if (p.FieldID == fieldid)
                                {
                                    DateTime date = DateTime.Parse(p.FieldValue);
                                    reqdate = date.ToString("yyyy-MM-dd");

                                    break;
                                }
                            }
                            // Financial-year mode moves January through March into the previous
                            // year, so a posted 15 Feb 2024 gives 2023 and 1 Apr 2024 gives 2024.
                            // If no period field was posted, reqdate is empty and DateTime.Parse
                            // throws.
                            if (isDBYearisFin)
                            {
                                DateTime date = DateTime.Parse(reqdate);
                                if (date.Month < 4)
                                {
                                    date = DateTime.Parse(reqdate);
                                    date = date.AddYears(-1);
                                    reqyear = date.Year.ToString();
                                }
                                else
                                {
                                    date = DateTime.Parse(reqdate);
                                    reqyear = date.Year.ToString();
                                }
                            }
                            else
                            {
                                DateTime date = DateTime.Parse(reqdate);
                                reqyear = date.Year.ToString();
                            }
                        }
                        // The year is appended directly, e.g. "Sales" plus "2023" gives
                        // "Sales2023". Without the year flag, reqyear stays empty and the name is
                        // unchanged.
                        dbname = dbname + reqyear;
                    }
                    else
                        dbname = dtFilterMaster.Rows[it]["dbname"].ToString();
                    // Each entry has the form "[db].dbo.[table] alias,", three-part naming that
                    // lets one query span several databases on the same server.
                    fromtable = fromtable + "[" + dbname + "].dbo.[" + dtFilterMaster.Rows[it]["tablename"].ToString() + "] " + aliasname + ",";
                }
                // Drops the last comma; at least one dtFilterMaster row is required or Substring
                // receives -1.
                fromtable = fromtable.Substring(0, fromtable.Length - 1);
                // Joined tables are skipped entirely in nested mode; there the WHERE clause and
                // subquery carry the conditions instead.
                if (dtFilterTable.Rows.Count > 0 && !IsNestedApply)
                {
                    // Each joined table resolves its database name with the same posted-field and
                    // year rules as the FROM tables above.
                    for (int i = 0; i < dtFilterTable.Rows.Count; i++)
                    {
                        string aliasname = dtFilterTable.Rows[i]["Alias"].ToString();
                        string dbname = dtFilterTable.Rows[i]["dbname"].ToString();
                        string tablename = dtFilterTable.Rows[i]["tablename"].ToString();
                        bool isdynamicdb = false;
                        bool.TryParse(dtFilterTable.Rows[i]["IsDbnameDynamic"].ToString(), out isdynamicdb);
                        if (isdynamicdb)
                        {
                            string dbnamefieldid = dtFilterTable.Rows[i]["DbnameFieldId"].ToString();
                            foreach (PostedJson p in myclass.PostedJson)
                            {
                                if (p.FieldID == dbnamefieldid)
                                {
                                    dbname = EscapeSqlName(p.FieldValue);
                                    break;
                                }
                            }

                            bool isyearaddinDb = false;
                            bool isDBYearisFin = false;
                            bool.TryParse(dtFilterTable.Rows[i]["IsYearaddinDb"].ToString(), out isyearaddinDb);
                            bool.TryParse(dtFilterTable.Rows[i]["IsDBYearisFin"].ToString(), out isDBYearisFin);
                            string fieldid = dtFilterTable.Rows[i]["PeriodFieldforDb"].ToString();
                            string reqdate = "";
                            string reqyear = "";
                            if (isyearaddinDb)
                            {
                                foreach (PostedJson p in myclass.PostedJson)
                                {
                                    if (p.FieldID == fieldid)
                                    {
                                        DateTime date = DateTime.Parse(p.FieldValue);
                                        reqdate = date.ToString("yyyy-MM-dd");
                                        break;
                                    }
                                }
                                if (isDBYearisFin)
                                {
                                    DateTime date = DateTime.Parse(reqdate);
                                    if (date.Month < 4)
                                    {
                                        date = DateTime.Parse(reqdate);
                                        date = date.AddYears(-1);
                                        reqyear = date.Year.ToString();
                                    }
                                    else
                                    {
                                        date = DateTime.Parse(reqdate);
                                        reqyear = date.Year.ToString();
                                    }
                                }
                                else
                                {
                                    DateTime date = DateTime.Parse(reqdate);
                                    reqyear = date.Year.ToString();
                                }
                            }
                            dbname = dbname + reqyear;
                        }


                        // Opens a LEFT JOIN so rows from the FROM tables are kept even when the
                        // joined table has no match; the ON conditions are appended next.
                        jointableondata = jointableondata + " LEFT JOIN [" + dbname + "].dbo.[" + tablename + "] " + aliasname + " on ";


                        DataTable dtFiltersource = dtRestrictions.Clone();
                        // For dynamic databases, join restrictions are matched on table name
                        // alone; for static ones on both database and table name. Either way, only
                        // rows with a non-empty Joinformula count.
                        if (isdynamicdb)
                        {
                            foreach (DataRow dr in dtRestrictions.Select("tablename='" + tablename + "' AND LEN(Joinformula)>0"))
                            {
                                dtFiltersource.ImportRow(dr);
                            }
                        }
                        else
                        {
                            foreach (DataRow dr in dtRestrictions.Select("dbname='" + dbname + "' and tablename='" + tablename + "' AND LEN(Joinformula)>0"))
                            {
                                dtFiltersource.ImportRow(dr);
                            }
                        }

                        for (int j = 0; j < dtFiltersource.Rows.Count; j++)
                        {
                            // The right side of each condition is found through another
                            // restriction whose formfields equals this row's seq, giving
                            // alias.Colname. Failing that, the quoted default value is used when
                            // flagged, and otherwise the right side is empty.
                            string seq = dtFiltersource.Rows[j]["seq"].ToString();
                            string maincol = aliasname + "." + dtFiltersource.Rows[j]["colname"].ToString();
                            string subcol = "";


                            DataTable dtformedcol = dtRestrictions.Clone();
                            foreach (DataRow dr in dtRestrictions.Select("formfields='" + seq + "'"))
                            {
                                dtformedcol.ImportRow(dr);
                            }
                            if (dtformedcol.Rows.Count > 0)
                                subcol = dtformedcol.Rows[0]["Alias"].ToString() + "." + dtformedcol.Rows[0]["Colname"].ToString();
                            else
                            {
                                bool useDefaultValuefilter = false;
                                string defaultvaluefilter = "";
                                bool.TryParse(dtFiltersource.Rows[j]["IsUseDefaultValueFilter"].ToString(), out useDefaultValuefilter);
                                defaultvaluefilter = dtFiltersource.Rows[j]["DefaultValueFilter"].ToString();
                                if (useDefaultValuefilter)
                                    subcol = "'" + defaultvaluefilter + "'";
                            }
                            // Joinformula holds the operator text put between the two sides, so
                            // "=" yields e.g. "t.Id=m.Id And ".
                            string jointype = dtFiltersource.Rows[j]["Joinformula"].ToString();
                            jointableondata = jointableondata + maincol + jointype + subcol + " And ";
                        }
                        // Removes the final "And " of this join. With no matching restriction rows
                        // it removes the trailing " on " instead, leaving the join without an ON
                        // clause.
                        jointableondata = jointableondata.Substring(0, jointableondata.Length - 4);

                        // A space separates consecutive joins; the Substring after the loop
                        // removes the one left after the last join.
                        jointableondata += " ";
                    }
                    jointableondata = jointableondata.Substring(0, jointableondata.Length - 1);
                }
                #region
                //Where condition
                //Restrictions(Query filtering)
                if (dtBasictable.Rows.Count > 0)
                {
                    // Each dtBasictable row adds one condition ending in " and"; the last " and"
                    // is cut after the loop.
                    for (int i = 0; i < dtBasictable.Rows.Count; i++)
                    {
                        string alias = dtBasictable.Rows[i]["Alias"].ToString();
                        string queryfilterfieldids = dtBasictable.Rows[i]["Fieldid"].ToString();
                        string filteroperator = dtBasictable.Rows[i]["OperationPerform"].ToString();
                        string colname = alias + '.' + dtBasictable.Rows[i]["colname"].ToString();
                        bool useDefaultValuefilter = false;

                        string defaultvaluefilter = "";
                        bool.TryParse(dtBasictable.Rows[i]["IsUseDefaultValueFilter"].ToString(), out useDefaultValuefilter);
                        defaultvaluefilter = dtBasictable.Rows[i]["DefaultValueFilter"].ToString();
                        string defaultvalue = "";
                        // A flagged default value ignores posted input and compares the column to
                        // the stored text, e.g. " a.Status='Open' and".
                        if (useDefaultValuefilter)
                        {

                            defaultvalue = defaultvaluefilter;
                            queryfilter = queryfilter + " " + colname + "='" + defaultvalue + "' and";
                        }
                        else
                        {
                            // A comma list of field ids combines several posted values; only the
                            // operators EQUAL and BETWEEN are handled here, and any other operator
                            // adds nothing for the row.
                            if (queryfilterfieldids.Contains(","))
                            {
                                string[] strArray = queryfilterfieldids.Split(',');
                                // EQUAL ORs one equality per posted id. Ids whose field was not
                                // posted are skipped, and if none were posted, the Substring below
                                // gets a negative length and throws.
                                if (filteroperator.ToUpper() == "EQUAL")
                                {
                                    string selectqueryfilter = "";
                                    for (int i4 = 0; i4 < strArray.Length; i4++)
                                    {
                                        foreach (PostedJson p in myclass.PostedJson)
                                        {
                                            if (p.FieldID == strArray[i4].ToString())
                                            {
                                                selectqueryfilter = selectqueryfilter + " " + colname + "='" + EscapeSqlValue(p.FieldValue) + "'" + " or";
                                                break;
                                            }
                                        }

                                    }
                                    // Cuts the final " or", giving e.g. " ( a.Code='X' or
                                    // a.Code='Y') and".
                                    selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }
                                else if (filteroperator.ToUpper() == "BETWEEN")
                                {
                                    // With field ids "11,12" posted as 10 and 20, this builds "
                                    // a.Qty between  '10' and '20' ", which the trim then leaves
                                    // ready for wrapping in parentheses.
                                    string selectqueryfilter = " " + colname + " between ";
                                    for (int j4 = 0; j4 < strArray.Length; j4++)
                                    {
                                        foreach (PostedJson p in myclass.PostedJson)
                                        {
                                            if (p.FieldID == strArray[j4].ToString())
                                            {
                                                selectqueryfilter = selectqueryfilter + " '" + EscapeSqlValue(p.FieldValue) + "'" + " and";
                                                break;
                                            }
                                        }
                                    }

                                    selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }

                            }


                            else
                            {
                                // A single field id is matched on the symbol "=", while the comma
                                // branch above matches the word EQUAL. Operator text other than
                                // "=", BETWEEN and ">" falls to the last branch.
                                if (filteroperator.ToUpper() == "=")
                                {
                                    string selectqueryfilter = "";

                                    foreach (PostedJson p in myclass.PostedJson)
                                    {
                                        if (p.FieldID == queryfilterfieldids.ToString())
                                        {
                                            selectqueryfilter = selectqueryfilter + " " + colname + "='" + EscapeSqlValue(p.FieldValue) + "'" + " or";
                                            break;
                                        }
                                    }

                                    selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }

                                else if (filteroperator.ToUpper() == "BETWEEN")
                                {
                                    // A single-id BETWEEN adds only one value, so the second bound
                                    // has to come from the text that follows this clause.
                                    string selectqueryfilter = " " + colname + " between ";

                                    foreach (PostedJson p in myclass.PostedJson)
                                    {
                                        if (p.FieldID == queryfilterfieldids.ToString())
                                        {
                                            selectqueryfilter = selectqueryfilter + " '" + EscapeSqlValue(p.FieldValue) + "'" + " and";
                                            break;
                                        }
                                    }

                                    selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }
                                else if (filteroperator.ToUpper() == ">")
                                {
                                    string selectqueryfilter = "";

                                    foreach (PostedJson p in myclass.PostedJson)
                                    {
                                        if (p.FieldID == queryfilterfieldids.ToString())
                                        {
                                            selectqueryfilter = selectqueryfilter + " " + colname + ">" + "'" + EscapeSqlValue(p.FieldValue) + "'" + " or";
                                            break;
                                        }
                                    }
                                    // When no posted field matches, the clause becomes just the
                                    // column and ">" with no right side. In nested mode the
                                    // subquery appended at the end of the WHERE text completes it.
                                    if (selectqueryfilter.Length == 0)
                                    {
                                        selectqueryfilter = selectqueryfilter + " " + colname + ">";
                                    }
                                    else

                                        selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }
                                else
                                {
                                    // Any other operator text is placed verbatim between column
                                    // and value, e.g. "<=" gives " a.Qty<='5'".
                                    string selectqueryfilter = " ";

                                    foreach (PostedJson p in myclass.PostedJson)
                                    {
                                        if (p.FieldID == queryfilterfieldids.ToString())
                                        {
                                            selectqueryfilter = selectqueryfilter + " " + colname + filteroperator + "'" + EscapeSqlValue(p.FieldValue) + "'" + " or";
                                            break;
                                        }
                                    }




                                    selectqueryfilter = selectqueryfilter.Substring(0, selectqueryfilter.Length - 3);
                                    queryfilter = queryfilter + " (" + selectqueryfilter + ") and";
                                }

                            }
                        }





                    }
                    // Cuts the final " and". With no filter rows queryfilter stays empty and "
                    // where " is followed directly by the ORDER BY text.
                    queryfilter = queryfilter.Substring(0, queryfilter.Length - 4);
                }


                // Builds ORDER BY from dtReadCols in row order; rows a.Date descending and a.No
                // give "Order by a.Date DESC,a.No".
                if (dtReadCols.Rows.Count > 0)
                {
                    sorder = "Order by ";
                    for (int i = 0; i < dtReadCols.Rows.Count; i++)
                    {
                        bool desc = false;
                        bool.TryParse(dtReadCols.Rows[i]["IsDescending"].ToString(), out desc);

                        string alias = dtReadCols.Rows[i]["Alias"].ToString();
                        string colname = alias + '.' + dtReadCols.Rows[i]["colname"].ToString();

                        if (desc)
                            sorder = sorder + colname + " DESC,";
                        else
                            sorder = sorder + colname + ",";

                    }
                    sorder = sorder.Substring(0, sorder.Length - 1);
                }
                #endregion

                #region Nested Query only
                // Removing every parenthesis lets a last clause such as " a.Id>" sit directly
                // before the "(select top(1) ...)" appended below. It also removes the grouping
                // around OR lists.
                if (IsNestedApply)
                {
                    queryfilter = queryfilter.Replace("(", "");
                    queryfilter = queryfilter.Replace(")", "");


                    DataTable dtNestedQuery = dtFormFields.Clone();
                    // Subquery columns come from form fields that are neither base-table nor
                    // filter columns. iddd keeps the alias name of the last one for the subquery's
                    // ORDER BY.
                    foreach (DataRow dr in dtFormFields.Select("isbasetable=0 and isfiltercondition=0"))
                    {
                        dtNestedQuery.ImportRow(dr);
                    }

                    string iddd = "";
                    for (int dj = 0; dj < dtNestedQuery.Rows.Count; dj++)
                    {
                        string alias = dtNestedQuery.Rows[dj]["Alias"].ToString();
                        string aliascolname = alias + "_" + dtNestedQuery.Rows[dj]["Colname"].ToString();
                        iddd = aliascolname;
                        Esql = Esql + alias + '.' + dtNestedQuery.Rows[dj]["Colname"].ToString() + " as " + aliascolname + ",";
                    }
                    // Esql must have at least one column here, otherwise Substring gets -1 and
                    // throws.
                    Esql = Esql.Substring(0, Esql.Length - 1);

                    // The table is reset and recloned so the same variable can hold the
                    // filter-condition rows next.
                    dtNestedQuery.Reset();
                    dtNestedQuery = dtFormFields.Clone();
                    foreach (DataRow dr in dtFormFields.Select("isbasetable=0 and isfiltercondition=1"))
                    {
                        dtNestedQuery.ImportRow(dr);
                    }
                    for (int i = 0; i < dtNestedQuery.Rows.Count; i++)
                    {
                        string alias = dtNestedQuery.Rows[i]["Alias"].ToString();
                        // The first filter row adds "from [db].dbo.[table] alias where" and each
                        // later row adds " and ". Every row then contributes "alias.col=" plus its
                        // posted value, and all compared columns use the first row's table.
                        Esql = Esql + (i == 0 ? " from [" + dtNestedQuery.Rows[i]["dbname"].ToString() + "].dbo.[" + dtNestedQuery.Rows[i]["tablename"].ToString() + "] " + alias + " where " : " and ") + alias + "." + dtNestedQuery.Rows[i]["colname"].ToString() + "=";
                        string queryfilterfieldids = dtNestedQuery.Rows[i]["Fieldid"].ToString();
                        string fieldval = "";
                        foreach (PostedJson p in myclass.PostedJson)
                        {
                            if (p.FieldID == queryfilterfieldids.ToString())
                            {
                                fieldval = "'" + EscapeSqlValue(p.FieldValue) + "'";
                                break;
                            }
                        }
                        // A filter field with no posted value leaves "alias.col=" with nothing
                        // after it.
                        Esql = Esql + fieldval;
                    }
                    // Wraps the subquery as "select top(1) ... order by <last alias column> Desc"
                    // so it returns a single row, the highest by that column. Without filter rows
                    // Esql stays a bare column list.
                    if (dtNestedQuery.Rows.Count > 0)
                        Esql = "select top(1) " + Esql + " order by " + iddd + " Desc";
                }
                #endregion
                if (IsNestedApply)
                {
                    // Nested form: the outer WHERE text ends straight into the parenthesised
                    // subquery, and sorder follows the closing parenthesis with no space.
                    selectionquery = "select " + selectcols.ToString() + " from " + fromtable.ToString() + " " + jointableondata + " where " + queryfilter.ToString() +
                     "(" + Esql + ")" + sorder;
                }
                else
                {
                    selectionquery = "select " + selectcols.ToString() + " from " + fromtable.ToString() + " " + jointableondata + " where " + queryfilter.ToString() + " " + sorder;
                }

                // The target server name comes from the first form-field row and goes in as the
                // third argument, with an empty second argument.
                string dbname2 = dtFormFields.Rows[0]["Servername"].ToString();
                dt = login.GetDataFromQuery(selectionquery, "", dbname2);
                if (dt.Rows.Count > 0)
                {
                    // Chart series are built only when the query returned rows and chart columns
                    // are configured; one ChartDatum is added per result row.
                    if (dtChartids.Rows.Count > 0)
                    {
                        resp.ChartData = new List<AdminPanelAPI.Models.ChartDatum>();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {

                            // The label column is the first dtSelectFields row, looked up by its
                            // Alias_Colname name, which must match an alias from the select list.
                            string dtaliasname = dtSelectFields.Rows[0]["Alias"].ToString() + "_" + dtSelectFields.Rows[0]["Colname"].ToString();

                            AdminPanelAPI.Models.ChartDatum chartdatum = new AdminPanelAPI.Models.ChartDatum();

                            chartdatum.Name = dt.Rows[i][dtaliasname].ToString();
                            chartdatum.Columns = new List<AdminPanelAPI.Models.ChartColumn>();
                            for (int j = 0; j < dtChartids.Rows.Count; j++)
                            {
                                string aliasname = dtChartids.Rows[j]["Alias"].ToString() + "_" + dtChartids.Rows[j]["Colname"].ToString();
                                decimal amount;
                                // A value that does not parse as decimal leaves amount at 0
                                // instead of failing.
                                decimal.TryParse(dt.Rows[i][aliasname].ToString(), out amount);
                                AdminPanelAPI.Models.ChartColumn column = new AdminPanelAPI.Models.ChartColumn();
                                column.Colname = dtChartids.Rows[j]["ChartColumnname"].ToString();
                                column.Value = amount;
                                column.Color = dtChartids.Rows[j]["Chartcolor"].ToString();

                                chartdatum.Columns.Add(column);
                            }
                            resp.ChartData.Add(chartdatum);
                        }

                        // Chart ids are copied from the print-settings rows; a Fieldid that is not
                        // an integer makes Int32.Parse throw into the catch.
                        resp.Chartids = new List<AdminPanelAPI.Models.ChartID>();
                        // Chart Ids get
                        for (int i = 0; i < dtprintSettings.Rows.Count; i++)
                        {
                            AdminPanelAPI.Models.ChartID chartdatum = new AdminPanelAPI.Models.ChartID();
                            chartdatum.FieldID = Int32.Parse(dtprintSettings.Rows[i]["Fieldid"].ToString());
                            resp.Chartids.Add(chartdatum);
                        }



                    }
                }
                // The response FieldID comes from the first query-filter row's linktableid, else
                // the first order-by row's, else stays 0.
                int apFieldid = 0;
                if (dtQueryFilterFields.Rows.Count > 0)
                    apFieldid = Int32.Parse(dtQueryFilterFields.Rows[0]["linktableid"].ToString());
                else if (dtOrderBy.Rows.Count > 0)
                    apFieldid = Int32.Parse(dtOrderBy.Rows[0]["linktableid"].ToString());

                resp.fields = new System.Collections.Generic.List<AdminPanelAPI.Models.RespFields>();
                // Adds one field per link row. Value and FieldName are filled only when the query
                // returned rows; otherwise only FieldID and Visibility are set.
                if (dtLinktable.Rows.Count > 0)
                {

                    for (int i = 0; i < dtLinktable.Rows.Count; i++)
                    {
                        AdminPanelAPI.Models.RespFields objfields = new AdminPanelAPI.Models.RespFields();
                        objfields.FieldID = dtLinktable.Rows[i]["Fieldid"].ToString();
                        if (dt.Rows.Count > 0)
                        {
                            // The value is read by column position in the first result row and
                            // must parse as a date; it is returned as yyyy-MM-dd.
                            int readcolindexindt = Int32.Parse(dtLinktable.Rows[i]["readcolindexindt"].ToString());
                            objfields.Value = DateTime.Parse(dt.Rows[0][readcolindexindt].ToString()).ToString("yyyy-MM-dd");
                            objfields.FieldName = dtLinktable.Rows[i]["Fieldname"].ToString();
                        }

                        objfields.Visibility = true;

                        resp.fields.Add(objfields);
                    }
                }


                // Success values are set only after the query and all shaping steps have completed
                // without an exception.
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = apFieldid;
                resp.IscheckBoxReq = true;
                resp.TabVisibility = true;
                resp.Table = dt;

            }
            catch (Exception ex)
            {
                // Any failure reports "Fail" with the full exception text as Message, an empty
                // field list and FieldID 0. Table is not assigned here, while ChartData or
                // Chartids filled before the failure stay on the response.
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }


    }
}
