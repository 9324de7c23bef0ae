/*
 * Handles a POST that turns a report request into SQL Server query text, runs it and sends the
 * result back as one JSON object. Once the request's Userid matches the signed-in name, the module
 * ID stored for the report decides the path: two module IDs take rows from GSTR1 or GSTR1Diff, and
 * all others build SELECT, FROM, WHERE, join and GROUP BY text from the request's lists. Each
 * chart column then runs a second, per-Employeename aggregate query that reuses the same FROM and
 * WHERE text. The tables are gathered in one DataSet in a fixed order ("Report" first, chart
 * tables next, "Query Executed" last) and written out as hand-built JSON. The last condition
 * table's name can trigger Reconcile or AirlineReco before the response is sent.
 */
using AdminPanelAPI.Models;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {

        /// <summary>
        /// Only authenticated callers holding one of the listed role claims reach this action; the
        /// request body is bound to GetReportRequest, whose lists drive every clause of the
        /// generated query.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetReportData")]
        public HttpResponseMessage GetReportData(GetReportRequest myclass)
        {
            // The role claim values are collected here, and ident.Name is compared below with the
            // Userid in the request body.
            var ident = User.Identity as ClaimsIdentity;
            var values = from c in ident.Claims
                         where c.Type == ClaimTypes.Role
                         select c.Value;

            // Tables are added to ds in a fixed order that the JSON writer depends on: index 0 is
            // "Report", indexes 1 to n-2 are chart tables, and the last index is "Query Executed".
            DataSet ds = new DataSet();
            // dt2 gets exactly one row holding the SQL text that was run, or an empty string on
            // the GSTR path, so the caller can see the statement behind the report.
            DataTable dt2 = new DataTable();
            dt2.Columns.Add("QueryExecuted", typeof(string));

            // tabname keeps the unescaped ConditionTabname of the last condition processed by the
            // WHERE builder, and after serialization it decides whether Reconcile or AirlineReco
            // runs.
            string tabname = "";

            // The comparison ignores case, so "abc" in the body matches a signed-in "ABC"; on a
            // mismatch no query is built and ds gets no tables.
            if (myclass.Userid.ToUpper() == ident.Name.ToString().ToUpper())
            {

                // This runs before the WHERE builder reads ConditionTypeApply, so any condition on
                // a database named JUSTICE (any case) becomes a LIKE match whatever operator was
                // requested.
                foreach (ConditionalColsList cc in myclass.conditionalColsLists)
                {
                    if (cc.ConditionDbname.ToUpper() == "JUSTICE")
                        cc.ConditionTypeApply = "LIKE";
                }
                UserAuthentication ob_user_auth = new UserAuthentication();
                DataTable dtModuleIDS = new DataTable();
                // The report's module ID comes from the SubMenuID of the first row returned for
                // ReportID; with no rows it stays empty and is later written out as -1.
                dtModuleIDS = ob_user_auth.GetModuleidFromReportID(myclass.ReportID);
                string ModuleNameFinal = "";
                if (dtModuleIDS.Rows.Count > 0)
                    ModuleNameFinal = dtModuleIDS.Rows[0]["SubMenuID"].ToString();
                // These lines map some module IDs onto others before the value is used to choose
                // the path and is emitted as the ModuleID column.
                if (ModuleNameFinal == "11")
                    ModuleNameFinal = "0";
                if (ModuleNameFinal == "169" || ModuleNameFinal == "330")
                    ModuleNameFinal = "292";
                if (ModuleNameFinal == "327")
                    ModuleNameFinal = "326";
                // Module IDs 307 and 308 do not use the dynamic SQL builder; the report table
                // comes ready-made from GSTR1 or GSTR1Diff.
                if (ModuleNameFinal == "307" || ModuleNameFinal == "308")
                {
                    string cname = "";
                    string sdate = "";
                    string edate = "";
                    string runby = "";
                    // Condition columns are matched by name ignoring case, and a later matching
                    // entry overwrites an earlier one.
                    foreach (ConditionalColsList cc in myclass.conditionalColsLists)
                    {
                        if (cc.ConditionColumn.ToUpper() == "Company_name".ToUpper())
                        {
                            // Only the part before the first '|' is kept as the company name, so
                            // "ACME|27" gives "ACME".
                            string[] a = cc.conditionValues[0].ConditionValue.Split('|');
                            cname = a[0].ToString();
                        }
                        if (cc.ConditionColumn.ToUpper() == "FromDate".ToUpper())
                        {
                            // The FromDate condition has to carry at least two values: the first
                            // is the start date and the second the end date.
                            sdate = cc.conditionValues[0].ConditionValue;
                            edate = cc.conditionValues[1].ConditionValue;
                        }
                        // Gstr1type and Gstr2type both set runby, so whichever appears later in
                        // the condition list wins.
                        if (cc.ConditionColumn.ToUpper() == "Gstr1type".ToUpper())
                            runby = cc.conditionValues[0].ConditionValue;
                        if (cc.ConditionColumn.ToUpper() == "Gstr2type".ToUpper())
                            runby = cc.conditionValues[0].ConditionValue;
                    }
                    DataTable dt = new DataTable();
                    // The runby value ignores case: "GSTR1" calls GSTR1 and "DIFF" calls
                    // GSTR1Diff, and any value matching none of the branches keeps the empty table
                    // created just above.
                    if (runby.ToUpper() == "GSTR1P")
                        dt = null;
                    else if (runby.ToUpper() == "GSTR1")
                        dt = GSTR1(sdate, edate, cname);
                    else if (runby.ToUpper() == "DIFF")
                        dt = GSTR1Diff(sdate, edate, cname);


                    // A DataTable can belong to only one DataSet, so a detached copy is added
                    // instead of the table returned by the helper.
                    DataTable dt1 = dt.Copy();
                    ds.Tables.Add(dt1);
                    ds.Tables[0].TableName = "Report";
                    // No SQL text is built on this path, so the "Query Executed" row holds an
                    // empty string.
                    DataRow dr = dt2.NewRow();
                    dr["QueryExecuted"] = "";
                    dt2.Rows.Add(dr);
                    ds.Tables.Add(dt2);
                    ds.Tables[1].TableName = "Query Executed";

                }
                else
                {
                    // The statement is assembled from parts: selectresult for the column list,
                    // joinDbname for FROM, conditionString for WHERE, joinresult for join
                    // equalities and groupColumn for GROUP BY.
                    string sqlCommand = "Select ";
                    string selectresult = "";
                    string joinDbname = "";
                    string conditionString = "";
                    string joinresult = "";
                    string groupCond = "";
                    string groupColumn = "";
                    // conditionVal is overwritten for each report column, so the ServerName of the
                    // last column is passed to every GetQueryData call below.
                    string conditionVal = "";
                    // Maincol is read from the report's view settings and emitted as a constant
                    // string column named Maincol in every result row.
                    string Maincol = "";
                    if (myclass.reportsColumns.Count > 0)
                    {
                        DataTable dtcol = new DataTable();
                        UserAuthentication ob = new UserAuthentication();
                        int reportid = myclass.ReportID;
                        dtcol = ob.Getmaincolforreportview(reportid.ToString());
                        if (dtcol.Rows.Count > 0)
                            Maincol = dtcol.Rows[0]["Maincol"].ToString();
                        foreach (ReportsColumns rc in myclass.reportsColumns)
                        {
                            string aggF = "";
                            // Each column overwrites conditionVal, so the last column's ServerName
                            // is the one kept.
                            conditionVal = rc.ServerName;
                            if (rc.AggFuncApplied == null)
                                aggF = "";
                            else
                                aggF = rc.AggFuncApplied.ToUpper();
                            // Database, table and column names pass through EscapeSqlIdentifier so
                            // that each can sit between [ and ] in the three-part name
                            // [db].dbo.[table].[column].
                            string colDb = EscapeSqlIdentifier(rc.Dbname);
                            string colTab = EscapeSqlIdentifier(rc.Tabname);
                            string colName = EscapeSqlIdentifier(rc.Colname);
                            if (aggF.Length > 0)
                            {
                                // The aggregate name is pasted into the SQL as a function name, so
                                // it may contain only letters and underscores; "SUM" passes, while
                                // "SUM(" or "SUM X" gets a 400 Bad Request.
                                if (!aggF.All(ch => char.IsLetter(ch) || ch == '_'))
                                    throw new HttpResponseException(HttpStatusCode.BadRequest);
                                // A DISTINCT aggregate also puts its column into groupColumn,
                                // which is the only way a GROUP BY clause is produced for the main
                                // query.
                                if (aggF.ToUpper() == "DISTINCT")
                                {
                                    groupColumn = groupColumn + "[" + colDb + "].dbo.[" + colTab + "].[" + colName + "],";
                                }
                                // An aggregated column is aliased with its own name, so SUM over
                                // column Amt gives "SUM([d].dbo.[t].[Amt]) as [Amt],".
                                selectresult = selectresult + aggF + "(" + "[" + colDb + "].dbo.[" + colTab + "].[" + colName + "])" + " as " + "[" + colName + "],";
                            }
                            else
                                selectresult = selectresult + "[" + colDb + "].dbo.[" + colTab + "].[" + colName + "],";
                        }

                        // When no module row was found, the ModuleID column gets the numeric
                        // literal -1.
                        if (ModuleNameFinal.Length == 0)
                            ModuleNameFinal = "-1";
                        // These two trailing constant columns also use up the comma left by the
                        // loop; for example "[d].dbo.[t].[c],292 as 'ModuleID','Id' as Maincol".
                        selectresult = selectresult + ModuleNameFinal + " as 'ModuleID','" + EscapeSqlValue(Maincol) + "' as Maincol";
                    }
                    if (myclass.selected_DB_Tables.Count > 0)
                    {
                        joinDbname = joinDbname + " From ";

                        foreach (Selected_DB_Tables sdt in myclass.selected_DB_Tables)
                        {
                            // Entries whose database or table name has one character or fewer are
                            // skipped.
                            if (sdt.SelectedTab.Length > 1 && sdt.SelectedDb.Length > 1)
                            {
                                // Tables are listed with commas, so they are cross-joined in FROM
                                // and their join conditions have to come through joinresult in
                                // WHERE.
                                joinDbname = joinDbname + " [" + EscapeSqlIdentifier(sdt.SelectedDb) + "].dbo.[" + EscapeSqlIdentifier(sdt.SelectedTab) + "],";
                            }
                        }
                        // This strips the comma after the last table.
                        joinDbname = joinDbname.Substring(0, joinDbname.Length - 1);

                    }
                    if (myclass.conditionalColsLists.Count > 0)
                    {

                        foreach (ConditionalColsList cc in myclass.conditionalColsLists)
                        {
                            // The name is captured before escaping, so the Reconcile check after
                            // serialization sees the table name as the client sent it.
                            tabname = cc.ConditionTabname;
                            // Escaping changes the request's condition objects in place, so later
                            // code that reads these fields sees the escaped names.
                            cc.ConditionDbname = EscapeSqlIdentifier(cc.ConditionDbname);
                            cc.ConditionTabname = EscapeSqlIdentifier(cc.ConditionTabname);
                            cc.ConditionColumn = EscapeSqlIdentifier(cc.ConditionColumn);
                            // Every operator branch follows the same pattern: several values
                            // become a parenthesized group joined with "or", and a single value
                            // becomes one bare comparison.
                            if (cc.ConditionTypeApply.ToUpper() == "LIKE")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    // For values "a" and "b" this yields "( [d].dbo.[t].[c] Like
                                    // '%a%' or  [d].dbo.[t].[c] Like '%b%')", and empty values are
                                    // left out of the group.
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] Like " + "'%" + EscapeSqlValue(cv.ConditionValue) + "%'" + " or ";
                                    }
                                    // Four characters are cut to drop the trailing " or " after
                                    // the last value.
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    // With one value, the column is written once and the value
                                    // follows as " Like '%v%'".
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                        conditionString += " Like " + "'%" + EscapeSqlValue(cv.ConditionValue) + "%'";
                                }

                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "NOT_LIKE")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] NOT Like " + "'%" + EscapeSqlValue(cv.ConditionValue) + "%'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";
                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        conditionString += " NOT Like " + "'%" + EscapeSqlValue(cv.ConditionValue) + "%'";
                                    }
                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "EQUAL")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] = " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    // For a single EQUAL value the column text is added only when
                                    // the value is non-empty, so an empty value adds nothing to
                                    // the clause.
                                    string cond = "";
                                    cond = " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {

                                        if (cv.ConditionValue.Length > 0)
                                        {
                                            conditionString += cond;
                                            conditionString += " = " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                        }
                                    }

                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "NOT_EQUAL")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] <> " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " <> " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                    }
                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "GREATER_THAN")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] > " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " > " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                    }
                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "GREATER_THEN_EQUAL")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] >= " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " >= " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                    }

                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "LESS_THAN")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] < " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";

                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " < " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                    }
                                }
                            }

                            else if (cc.ConditionTypeApply.ToUpper() == "LESS_THEN_EQUAL")
                            {
                                if (cc.conditionValues.Count > 1)
                                {
                                    conditionString += "(";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] <= " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " or ";
                                    }
                                    conditionString = conditionString.Substring(0, conditionString.Length - 4);
                                    conditionString += ")";
                                }
                                else if (cc.conditionValues.Count == 1)
                                {
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "]";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                        conditionString += " <= " + "'" + EscapeSqlValue(cv.ConditionValue) + "'";
                                }
                            }
                            else if (cc.ConditionTypeApply.ToUpper() == "BETWEEN")
                            {
                                if (cc.conditionValues.Count == 2)
                                {
                                    // With values "1" and "9" the text becomes " [d].dbo.[t].[c]
                                    // Between  '1' And  '9' And " before trimming.
                                    conditionString += " [" + cc.ConditionDbname + "].dbo.[" + cc.ConditionTabname + "].[" + cc.ConditionColumn + "] Between ";
                                    foreach (ConditionValues cv in cc.conditionValues)
                                    {
                                        if (cv.ConditionValue.Length > 0)
                                            conditionString += " " + "'" + EscapeSqlValue(cv.ConditionValue) + "'" + " And ";
                                    }

                                    // Five characters are cut to drop the trailing " And ".
                                    conditionString = conditionString.Substring(0, conditionString.Length - 5);
                                }
                            }
                            // Conditions are joined with " and ", so separate condition entries
                            // must all hold, while values inside one entry are joined with "or".
                            if (cc.conditionValues.Count > 0 && conditionString.Length > 0)
                                conditionString = conditionString + " and ";
                        }
                        // This drops the final " and " (five characters) left after the last
                        // condition.
                        if (conditionString.Length > 4)
                            conditionString = conditionString.Substring(0, conditionString.Length - 5);
                    }
                    // joiningColumns may be null, and that case is checked before Count is read;
                    // each pair becomes "Main = Join", and the pairs are joined with "and" inside
                    // one set of parentheses.
                    if (myclass.joiningColumns != null)
                    {
                        if (myclass.joiningColumns.Count > 0)
                        {
                            joinresult = joinresult + "(";
                            foreach (JoiningColumns jc in myclass.joiningColumns)
                            {
                                joinresult = joinresult + "[" + EscapeSqlIdentifier(jc.MainDbname) + "].dbo.[" + EscapeSqlIdentifier(jc.MainTabname) + "].[" + EscapeSqlIdentifier(jc.MainColname) + "]=[" + EscapeSqlIdentifier(jc.JoinDbname) + "].dbo.[" + EscapeSqlIdentifier(jc.JoinTabname) + "].[" + EscapeSqlIdentifier(jc.JoinColname) + "] and ";
                            }
                            // This cuts the trailing " and " and then closes the parenthesis.
                            joinresult = joinresult.Substring(0, joinresult.Length - 5);
                            joinresult = joinresult + ")";
                        }
                    }
                    // groupColumn is non-empty only when some column used DISTINCT; the trailing
                    // comma is removed before " Group by " is put in front.
                    if (groupColumn.Length > 1)
                    {
                        groupColumn = groupColumn.Substring(0, groupColumn.Length - 1);
                        groupColumn = " Group by " + groupColumn;
                        // The join group is appended to the conditions with " AND ", for example
                        // "where A and B AND ([x].dbo.[t1].[id]=[x].dbo.[t2].[id])".
                        if (joinresult.Length > 1)
                            sqlCommand = sqlCommand + selectresult + joinDbname + " where " + conditionString + " AND " + joinresult + groupColumn;
                        else
                        {
                            sqlCommand = sqlCommand + selectresult + joinDbname + " where " + conditionString + groupColumn;

                        }
                    }
                    else
                    {
                        if (joinresult.Length > 1)
                            sqlCommand = sqlCommand + selectresult + joinDbname + " where " + conditionString + " AND " + joinresult;
                        else
                        {
                            // Without joins or grouping, WHERE is left out when no condition text
                            // was built.
                            if (conditionString.Length > 0)
                                sqlCommand = sqlCommand + selectresult + joinDbname + " where " + conditionString;
                            else
                                sqlCommand = sqlCommand + selectresult + joinDbname;
                        }
                    }

                    // Report 71 gets an extra filter on loginid with two fixed values, appended to
                    // the end of whatever statement was built.
                    if (myclass.ReportID == 71)
                    {
                        sqlCommand += " and (loginid='DEMO101' or loginid='APITESTID')";
                    }

                    // The exact SQL text is stored before execution, so the caller sees it in
                    // "Query Executed".
                    DataRow dr = dt2.NewRow();
                    dr["QueryExecuted"] = sqlCommand;
                    dt2.Rows.Add(dr);
                    DataTable dtQueryResult = new DataTable();
                    UserAuthentication ob_user_auth1 = new UserAuthentication();
                    // The query runs with the ServerName of the last report column.
                    dtQueryResult = ob_user_auth1.GetQueryData(sqlCommand, "", conditionVal);

                    ds.Tables.Add(dtQueryResult);
                    ds.Tables[0].TableName = "Report";
                    // i is the DataSet index of the next chart table; it starts at 1 because
                    // "Report" is at 0, and it ends up as the index where "Query Executed" is
                    // added.
                    int i = 1, i1 = 0;
                    foreach (ReportsColumns rc in myclass.reportsColumns)
                    {
                        // Each chart column adds one table of per-Employeename sums and counts.
                        if (rc.ischartColumn)
                        {

                            DataTable dtchartvalue = new DataTable();
                            string sql = "";
                            string val = "";
                            // A comma list gives numbered triples; "A,B" produces Value, ValueCnt
                            // and Colname for A, then Value1, ValueCnt1 and Colname1 for B.
                            if (rc.ChartjoinCols.Contains(","))
                            {
                                string[] chartjoincols = rc.ChartjoinCols.Split(',');
                                for (int k = 0; k < chartjoincols.Length; k++)
                                {
                                    if (chartjoincols[k].ToString().Length > 0)
                                    {
                                        // The same text is used twice: bracketed as a column
                                        // reference and quoted as a literal label in the Colname
                                        // column.
                                        string chartCol = "[" + EscapeSqlIdentifier(chartjoincols[k].ToString()) + "]";
                                        string chartColName = EscapeSqlValue(chartjoincols[k].ToString());
                                        if (k == 0)
                                            val = val + "IsNull(SUM(try_cast(" + chartCol + " as numeric)),0) AS Value ,COUNT(" + chartCol + ") AS ValueCnt,'" + chartColName + "' AS Colname,";
                                        else
                                            val = val + "IsNull(SUM(try_cast(" + chartCol + " as numeric)),0) AS Value" + k + ",COUNT(" + chartCol + ") AS ValueCnt" + k + ",'" + chartColName + "' AS Colname" + k + ",";
                                    }
                                }
                                // This drops the comma after the last triple.
                                val = val.Substring(0, val.Length - 1);
                            }
                            else if (rc.ChartjoinCols.Length > 0)
                            {
                                // A single name without commas produces one unsuffixed triple.
                                string chartCol = "[" + EscapeSqlIdentifier(rc.ChartjoinCols) + "]";
                                val = "IsNull(SUM(try_cast(" + chartCol + " as numeric)),0) AS Value ,COUNT(" + chartCol + ") AS ValueCnt,'" + EscapeSqlValue(rc.ChartjoinCols) + "' as Colname";
                            }
                            else
                            {
                                // With no ChartjoinCols, the chart uses the report column's own
                                // name.
                                string chartCol = "[" + EscapeSqlIdentifier(rc.Colname) + "]";
                                val = "IsNull(SUM(try_cast(" + chartCol + " as numeric)),0) AS Value ,COUNT(" + chartCol + ") AS ValueCnt,'" + EscapeSqlValue(rc.Colname) + "' as Colname";
                            }
                            // The chart query reuses the main FROM list and WHERE text and groups
                            // by Employeename; Name and ChartColumnType come first because the
                            // JSON writer skips the first two columns when counting Colname
                            // columns.
                            sql = "SELECT DISTINCT(Employeename) as Name,'" + EscapeSqlValue(rc.chartColumnTypes) + "' as ChartColumnType," + val + joinDbname + " where " + conditionString + " Group by Employeename";

                            UserAuthentication user_auth = new UserAuthentication();
                            dtchartvalue = user_auth.GetQueryData(sql, "", conditionVal);
                            ds.Tables.Add(dtchartvalue);
                            // The chart table takes the report column's name, which becomes its
                            // key in the JSON output.
                            ds.Tables[i].TableName = rc.Colname;
                            i1 = i;
                            i = i1 + 1;
                        }
                    }

                    // "Query Executed" is added last, so the JSON writer can find it at the final
                    // index.
                    ds.Tables.Add(dt2);
                    ds.Tables[i].TableName = "Query Executed";
                    
                }
            }
            else
            {
            }


            // The response JSON is built as text and parsed once at the end.
            DataSet finalds = new DataSet();
            string finalstring = "";
            if (ds != null)
            {

                // The first table ("Report") and the last table ("Query Executed") are written
                // first, each as the object key of its table's JSON.
                finalstring += "\"" + ds.Tables[0].TableName + "\":" + DataTableToJSONWithStringBuilder(ds.Tables[0]) + ",";

                finalstring += "\"" + ds.Tables[ds.Tables.Count - 1].TableName + "\":" + DataTableToJSONWithStringBuilder(ds.Tables[ds.Tables.Count - 1]) + ",";

                DataTable dcols = new DataTable();
                dcols.Columns.Add("Colname", typeof(string));
                dcols.Columns.Add("Value", typeof(string));
                dcols.Columns.Add("Count", typeof(string));
                // Only the tables between the first and the last, the chart tables, reach this
                // loop.
                for (int i = 1; i < ds.Tables.Count - 1; i++)
                {
                    finalstring += "\"" + ds.Tables[i].TableName + "\":[";
                    int colscnt = 0;
                    // Counting starts at column 2 to skip Name and ChartColumnType; the "A,B"
                    // example has Colname and Colname1, which gives colscnt 2.
                    for (int j = 2; j < ds.Tables[i].Columns.Count; j++)
                    {
                        if (ds.Tables[i].Columns[j].ColumnName.ToString().ToUpper().Contains("COLNAME"))
                            colscnt++;
                    }
                    // Each row becomes {"Name":…,"ChartColumnType":…,"Columns":[…]}, with one
                    // entry per Colname triple.
                    for (int j1 = 0; j1 < ds.Tables[i].Rows.Count; j1++)
                    {
                        int chartcols = 0;
                        finalstring += "{";
                        finalstring += "\"Name\":\"" + ds.Tables[i].Rows[j1]["Name"].ToString() + "\",";
                        finalstring += "\"ChartColumnType\":\"" + ds.Tables[i].Rows[j1]["ChartColumnType"].ToString() + "\",";
                        finalstring += "\"Columns\":[";
                        for (int j2 = 0; j2 < colscnt; j2++)
                        {

                            finalstring += "{";
                            // Triple 0 uses the unsuffixed columns and triple j2 uses names ending
                            // in j2, following the naming used when the chart SQL was built.
                            if (j2 == 0)
                            {
                                finalstring += "\"Colname\":\"" + ds.Tables[i].Rows[j1]["Colname"].ToString() + "\",";
                                finalstring += "\"Value\":\"" + ds.Tables[i].Rows[j1]["Value"].ToString() + "\",";
                                finalstring += "\"Count\":\"" + ds.Tables[i].Rows[j1]["ValueCnt"].ToString() + "\"";
                            }
                            else
                            {
                                string colname = "Colname" + j2.ToString();
                                string valname = "Value" + j2.ToString();
                                string valentnt = "ValueCnt" + j2.ToString();
                                finalstring += "\"Colname\":\"" + ds.Tables[i].Rows[j1][colname].ToString() + "\",";
                                finalstring += "\"Value\":\"" + ds.Tables[i].Rows[j1][valname].ToString() + "\",";
                                finalstring += "\"Count\":\"" + ds.Tables[i].Rows[j1][valentnt].ToString() + "\"";
                            }
                            finalstring += "},";
                        }
                        // This removes the comma after the last column object before the array and
                        // row object are closed.
                        finalstring = finalstring.Substring(0, finalstring.Length - 1);
                        finalstring += "]},";

                    }

                    // The row separator is trimmed only when rows were written, so an empty chart
                    // table comes out as [].
                    if (ds.Tables[i].Rows.Count > 0)
                        finalstring = finalstring.Substring(0, finalstring.Length - 1);

                    finalstring += "],";
                }
                // This drops the comma after the last key and wraps everything in braces to form
                // one object.
                finalstring = finalstring.Substring(0, finalstring.Length - 1);
                finalstring = "{" + finalstring + "}";

                // Parsing into a JObject makes the response serialize as a JSON object instead of
                // a quoted string.
                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(finalstring);


                // The table name of the last condition decides whether Reconcile or AirlineReco
                // runs, and it runs after the report data has been turned into JSON.
                if (tabname.ToUpper() == "EMAILTRANSACTION")
                    Reconcile();
                else if (tabname.ToUpper() == "RECONCILE_DATA")
                    AirlineReco();
                // A successful report is returned with status 201 Created.
                return Request.CreateResponse(HttpStatusCode.Created, json);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "");

        }


        /// <summary>
        /// Doubles every "]" so a name can sit inside [ ] delimiters in T-SQL, so "a]b" becomes
        /// "a]]b"; null is returned as null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? value : value.Replace("]", "]]");
        }

    }
}
