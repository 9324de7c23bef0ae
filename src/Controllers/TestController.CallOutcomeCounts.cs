/*
 * Builds small summary tables of record counts for a report. Each protected method runs one or two
 * count queries filtered by a status or date condition, and returns the results as rows of a
 * three-column table of strings. Every method follows the same path. It turns the comma-separated
 * user list into an SQL filter clause, then builds a query with a date boundary taken from the
 * server clock. It appends the filter unless the role is ADMINISTRATOR, then copies the single
 * result row into the output table. Queries run through UserAuthentication.GetQueryData, using a
 * connection string read from configuration under "outbound" or "InsuranceCon".
 */
using System;
using System.Configuration;
using System.Data;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Returns two rows for records with status 'noanswer': the count updated after today's
        /// midnight (keyword TODAYNOANS) and the count updated before it (keyword PREVNOANS).
        /// userlist and role must not be null, since Contains and ToUpper are called on them
        /// directly.
        /// </summary>
        protected DataTable NoAnswer(string userlist, string role)
        {
            string wherecond = "";
            string query = "";
            // The output table holds every value as a string, including the count, so cnt arrives
            // as text and must be parsed where a number is needed.
            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            // Builds the filter appended to each query for non-administrators. For "amy,bob" the
            // result is " and ( caller_id='amy' or  caller_id='bob')", and for "amy" alone it is "
            // and caller_id='amy'". An empty list gives " and caller_id=''". A trailing comma, as
            // in "amy,", adds a final clause caller_id='', which matches only blank ids.
            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                // The loop stops one short of the end, so every name but the last is followed by
                // "or"; the last one is added below and closes the parenthesis.
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    // Each single quote in a name is doubled, so o'neil is written as 'o''neil'
                    // and stays inside its SQL string literal. Spaces around names are not
                    // trimmed, so "amy, bob" compares against ' bob'.
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                // The parentheses group the OR list into one condition after "and". Without them,
                // the status and date conditions before it would bind only to the first name.
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                // A list with no comma becomes a single equality test with no parentheses.
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            // Reads the connection string named outbound. If that entry is missing from
            // configuration, ConnectionStrings returns null and reading ConnectionString throws
            // before any query runs.
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // The date literal is today's date without a time, so the comparison is against
            // midnight at the start of today on the server's clock. The strict > here and the < in
            // the second query both leave out a timestamp of exactly midnight.
            query = "select count(*) as cnt,'TODAY NOANSWER' AS DESCRIPTION,'TODAYNOANS' as Keyword from call_data where status='noanswer' and lastupdatedate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            // The role is upper-cased before comparing, so any casing of administrator sees counts
            // for all callers. Every other role, including an empty string, gets the caller
            // filter.
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            // Reset clears the columns and rows of the table held in dt before the variable is
            // pointed at the table returned by the next query.
            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            // A new UserAuthentication instance is made for each query, and the third argument is
            // an empty string in every call in this file.
            dt = reg.GetQueryData(query, conn, "");
            // NewRow gives a row with the output table's three columns; each value is copied in
            // with ToString.
            DataRow newDR = table.NewRow();
            // count(*) without GROUP BY always yields exactly one row, so Rows[0] exists whenever
            // the query returns. The column names read here match the aliases cnt, DESCRIPTION and
            // Keyword in the query text.
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            // The today row is added first and the earlier-days row second, so reading the result
            // by position depends on this order.
            table.Rows.Add(newDR);


            // Same count for records updated before today's midnight, which covers every earlier
            // day rather than only the previous one.
            query = "select count(*) as cnt,'TOTAL NOANSWER' AS DESCRIPTION,'PREVNOANS' as Keyword from call_data where status='noanswer' and lastupdatedate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns today's and earlier counts of records whose status is 'NOT INTERESTED', with
        /// keywords TODAYNI and PREVNI. The caller filter and administrator rule are the same as in
        /// NoAnswer.
        /// </summary>
        protected DataTable NotInterest(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            // Same comma-split filter on caller_id as in NoAnswer, with quotes doubled.
            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // The today bucket uses a strict > against midnight at the start of today.
            query = "select count(*) as cnt,'TODAY NOT INTERESTED' AS DESCRIPTION,'TODAYNI' as Keyword from call_data where status='NOT INTERESTED' and lastupdatedate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);


            // Earlier bucket: records whose lastupdatedate falls before today's midnight.
            query = "select count(*) as cnt,'TOTAL NOT INTERESTED' AS DESCRIPTION,'PREVNI' as Keyword from call_data where status='NOT INTERESTED' and lastupdatedate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns counts of records with status 'NOT MATURE', keywords TODAYNOTMATURE and
        /// ALLNOTMATURE.
        /// </summary>
        protected DataTable NotMature(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // This today query uses >=, unlike NoAnswer, so a record updated exactly at midnight
            // counts as today. Together, the two buckets here cover every non-null date.
            query = "select count(*) as cnt,'TODAY NOT MATURE' AS DESCRIPTION,'TODAYNOTMATURE' as Keyword from call_data where lastupdatedate >='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and status='NOT MATURE'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);


            // Earlier bucket with < against the same midnight, so it never overlaps the >= bucket
            // above.
            query = "select count(*) as cnt,'TOTAL NOT MATURE' AS DESCRIPTION,'ALLNOTMATURE' as Keyword from call_data where lastupdatedate < '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and status='NOT MATURE'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns counts of records with status 'REJECTED': keyword REJECTED for today and
        /// ALLNOTREJECTED for earlier days. The keyword strings travel in the result rows, so
        /// changing them changes what anything matching on Keyword sees.
        /// </summary>
        protected DataTable Rejected(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // Strict > against today's midnight, as in NoAnswer.
            query = "select count(*) as cnt,'TODAY REJECTED' AS DESCRIPTION,'REJECTED' as Keyword from call_data where status='REJECTED' and lastupdatedate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);
            // wherecond is reused unchanged, so both rows apply the same caller filter.
            query = "select count(*) as cnt,'TOTAL REJECTED' AS DESCRIPTION,'ALLNOTREJECTED' as Keyword from call_data where status='REJECTED' and lastupdatedate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns counts of records with status 'CROSSSELLING', keywords TODAYCROSS and PREVCROSS.
        /// </summary>
        protected DataTable CrossSelling(string userlist, string role)
        {
            string wherecond = "";
            string query = "";
            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));


            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // Uses >= for today, so the today and earlier buckets meet at midnight without a gap.
            query = "select count(*) as cnt,'TODAY CROSSSELLING' AS DESCRIPTION,'TODAYCROSS' as Keyword from call_data where lastupdatedate >='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and status='CROSSSELLING'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);
            // Earlier bucket, strictly before today's midnight.
            query = "select count(*) as cnt,'TOTAL CROSSSELLING' AS DESCRIPTION,'PREVCROSS' as Keyword from call_data where lastupdatedate< '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and status='CROSSSELLING'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns counts of records with status 'DISPUTE', keywords DISPUTE and ALLDISPUTE.
        /// </summary>
        protected DataTable Dispute(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));


            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // Strict > against today's midnight.
            query = "select count(*) as cnt,'TODAY DISPUTE' AS DESCRIPTION,'DISPUTE' as Keyword from call_data where status='DISPUTE' and lastupdatedate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);

            // Earlier bucket: records updated before today's midnight.
            query = "select count(*) as cnt,'TOTAL DISPUTE' AS DESCRIPTION,'ALLDISPUTE' as Keyword from call_data where status='DISPUTE' and lastupdatedate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Counts assigned leads instead of a status: records with assignlead='YES', split by
        /// AssignDate rather than lastupdatedate. The keywords are ASSIGN and TOTALASSIGN.
        /// </summary>
        protected DataTable Assigned(string userlist, string role)
        {
            string wherecond = "";
            string query = "";
            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // The literal ends with a space before the appended filter, which itself begins with "
            // and".
            query = "select count(*) as cnt,'TODAY ASSIGNED' AS DESCRIPTION,'ASSIGN' as Keyword from call_data where assignlead='YES' and AssignDate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "' ";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);

            // Earlier bucket by AssignDate before today's midnight. In SQL a null AssignDate
            // satisfies neither comparison, so such rows appear in neither count.
            query = "select count(*) as cnt,'TOTAL ASSIGNED' AS DESCRIPTION,'TOTALASSIGN' as Keyword from call_data where assignlead='YES' and AssignDate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "' ";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Counts dial log entries joined to call records and returns TODAYDIAL and ALLDIAL rows.
        /// It reads through the InsuranceCon connection and reaches call_data by the three-part
        /// name OUTBOUNDCALLS.dbo.call_data, so both tables must be reachable from that one
        /// connection.
        /// </summary>
        protected DataTable TodayDialed(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));


            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            // ip_Log_Report has no database prefix in the query, so it is resolved in the database
            // that the InsuranceCon connection opens.
            string conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataTable dt = new DataTable();
            // A log entry counts only when all of these hold: it joins to a call record through
            // record_id = recordno, the lead type is neither 'calling' nor 'pos', and remarks is
            // 'manual dialed' or 'Lead Dialed'. Both entrydate and lastupdatedate must also be
            // after today's midnight. A record with several matching log entries joins once per
            // entry, so the count is of dial entries rather than distinct records.
            query = "select count(*) as cnt,'TODAY DIALED' AS DESCRIPTION,'TODAYDIAL' as Keyword from ip_Log_Report IPLOG,OUTBOUNDCALLS.dbo.call_data CL where CL.record_id=IPLOG.recordno and CL.lead_type<>'calling' and CL.lead_type<>'pos' and (remarks='manual dialed' or remarks='Lead Dialed') and entrydate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "' and lastupdatedate>'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";

            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);

            // The ALL DIALED row needs both dates before today. A log entry from an earlier day on
            // a record updated today therefore appears in neither row.
            query = "select count(*) as cnt,'ALL DIALED' AS DESCRIPTION,'ALLDIAL' as Keyword from ip_Log_Report IPLOG,OUTBOUNDCALLS.dbo.call_data CL where CL.record_id=IPLOG.recordno and CL.lead_type<>'calling' and CL.lead_type<>'pos' and (remarks='manual dialed' or remarks='Lead Dialed') and entrydate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "' and lastupdatedate<'" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns a single row, keyword VERIFY, with no date limit. It counts credit-card records
        /// with status 'INPROCESS' whose filesentstatus is anything other than 'SENT'.
        /// </summary>
        protected DataTable POSVerification(string userlist, string role)
        {
            string wherecond = "";
            string query = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt = new DataTable();
            // The explicit "is null" test is needed because filesentstatus<>'SENT' is not true for
            // a null value in SQL; without it, records with no file status would be dropped.
            query = "select count(*) as cnt,'POS VERIFICATION' AS DESCRIPTION,'VERIFY' as Keyword from call_data where status='INPROCESS' and lead_type='creditcard' and (filesentstatus<>'SENT' or filesentstatus is null)";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            // The result has one row, unlike the two-row methods around it.
            table.Rows.Add(newDR);

            return table;
        }

        /// <summary>
        /// Returns two counts from the agent table: all agents with status 'pending' (POSPENDING),
        /// and those among them created today (POSREGN). For non-administrators the filter is on
        /// reference_by rather than caller_id.
        /// </summary>
        protected DataTable POS_REGIST_PENDING(string userlist, string role)
        {
            string wherecond = "";
            string query = "";
            string wherecond1 = "";
            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            // Builds the caller_id clause in the same form as the other methods; the agent queries
            // below append wherecond1.
            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            // Builds the same OR list against reference_by. For "amy,bob" it yields " and (
            // reference_by='amy' or  reference_by='bob')".
            if (userlist.Contains(","))
            {
                wherecond1 = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond1 = wherecond1 + " reference_by='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond1 = wherecond1 + " reference_by='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond1 = "" + " and reference_by='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            string conn1 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            DataTable dt = new DataTable();
            // No date condition, so this row counts every pending agent whenever it was created.
            query = "select count(*) as cnt,'PENDING POS' AS DESCRIPTION,'POSPENDING' as Keyword from agent where status='pending'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond1;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            // The query runs on conn1, which is read from the same InsuranceCon entry as conn.
            dt = reg.GetQueryData(query, conn1, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);
            // BETWEEN includes both ends, so the range runs from midnight starting today up to and
            // including midnight starting tomorrow. An agent created exactly at that second
            // midnight is counted today and also falls inside tomorrow's range.
            query = "select count(*) as cnt,'TODAY REGISTRATION' AS DESCRIPTION,'POSREGN' as Keyword from agent where status='pending' and creationdate between '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and '" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond1;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn1, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            return table;
        }

        /// <summary>
        /// Returns two rows from the agent table: pending agents updated today (UPDATEPOS), and
        /// agents activated in about the last ten days as POS or AGENT (MATUREPOS).
        /// Non-administrators are filtered on reference_by.
        /// </summary>
        protected DataTable POS_UPDATE_MATURE(string userlist, string role)
        {
            string wherecond = "";
            string query = "";
            string wherecond1 = "";

            DataTable table = new DataTable();
            table.Columns.Add("cnt", typeof(string));
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("Keyword", typeof(string));

            // caller_id clause, same form as elsewhere; the queries here append the reference_by
            // clause wherecond1.
            if (userlist.Contains(","))
            {
                wherecond = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond = wherecond + " caller_id='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond = wherecond + " caller_id='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond = "" + " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            // reference_by OR list, built exactly as in POS_REGIST_PENDING.
            if (userlist.Contains(","))
            {
                wherecond1 = "" + " and (";
                string[] userstring = userlist.Split(',');
                for (int i = 0; i < userstring.Length - 1; i++)
                {
                    wherecond1 = wherecond1 + " reference_by='" + userstring[i].ToString().Replace("'", "''") + "' or ";
                }
                wherecond1 = wherecond1 + " reference_by='" + userstring[(userstring.Length - 1)].ToString().Replace("'", "''") + "')";
            }
            else
            {
                wherecond1 = "" + " and reference_by='" + userlist.Replace("'", "''") + "'";
            }
            string conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string conn1 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            DataTable dt = new DataTable();

            // Today's window runs from midnight to the next midnight, both inclusive, as in the
            // registration count of POS_REGIST_PENDING, but here on lastupdatedate.
            query = "select count(*) as cnt,'POS UPDATE' AS DESCRIPTION,'UPDATEPOS' as Keyword from agent where status='pending' and lastupdatedate between '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and '" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond1;
            }

            dt.Reset();
            UserAuthentication reg = new UserAuthentication();
            dt = reg.GetQueryData(query, conn1, "");
            DataRow newDR = table.NewRow();
            newDR["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR);

            // startdate becomes the first day of the current month as text, with the month
            // zero-padded: in March it ends "-03-01", in November "-11-01".
            string startdate = "";
            // Months 1 to 9 need the added "0"; months 10 to 12 already have two digits.
            if (DateTime.Now.Month < 10)
            {
                startdate = DateTime.Now.Year + "-0" + DateTime.Now.Month + "-01";
            }
            else
            {
                startdate = DateTime.Now.Year + "-" + DateTime.Now.Month + "-01";
            }

            // The window runs from midnight ten days ago to midnight starting today, both
            // inclusive, so activations later on the current day fall outside it. Only status
            // 'ACTIVATED' with usertype POS or AGENT is counted.
            query = "select count(*) as cnt,'MATURE POS' AS DESCRIPTION,'MATUREPOS' as Keyword from agent where ActiveDate BETWEEN '" + DateTime.Now.AddDays(-10).ToString("yyyy-MM-dd") + "' and '" + DateTime.Now.ToString("yyyy-MM-dd") + "' and status='ACTIVATED' and (usertype='POS' or usertype='AGENT')";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                query = query + wherecond1;
            }

            dt.Reset();
            UserAuthentication reg1 = new UserAuthentication();
            dt = reg1.GetQueryData(query, conn1, "");
            DataRow newDR1 = table.NewRow();
            newDR1["cnt"] = dt.Rows[0]["cnt"].ToString();
            newDR1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            newDR1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            table.Rows.Add(newDR1);

            // The UPDATEPOS row comes first and the MATUREPOS row second.
            return table;
        }
    }
}
