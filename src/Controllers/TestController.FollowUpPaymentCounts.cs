/*
 * Builds small dashboard count tables, each returned as a DataTable with untyped (so string)
 * columns cnt, description and Keyword. Each method builds one or two SQL strings, runs each
 * through a new UserAuthentication's GetQueryData against a connection string read from
 * configuration, and copies the first row or every returned row into that table. The call_data
 * methods add a caller_id filter built from the comma-separated userlist unless the role is
 * administrator. The other methods count or measure across all rows regardless of userlist or
 * role. No state is shared between methods, and the current date is read from the server clock on
 * every call.
 */
using AdminPanelAPI;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.Configuration;
using ClosedXML.Excel;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Returns two rows for status CALLBACK: callbacks whose remind date is today, then
        /// callbacks whose remind date is before today. userlist is a comma-separated list of
        /// caller ids and must not be null, because Contains is called on it directly.
        /// </summary>
        protected DataTable Callback(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            // The columns are added without a type, so they hold strings, and every value below is
            // copied in through ToString.
            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            // Turns the list into an OR group, for example "a,b,c" becomes " and ( caller_id='a'
            // or  caller_id='b' or  caller_id='c')". Each single quote is doubled, so o'x is
            // written as o''x inside the literal.
            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                // The loop stops one element early so that the last id can be written with the
                // closing parenthesis instead of a trailing " or ". With a trailing comma such as
                // "a," the last element is empty, and the filter ends with caller_id=''.
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString().Replace("'", "''") + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString().Replace("'", "''") + "')";
            }
            else
            {
                // A list with no comma, including an empty string, becomes a single equality test.
                // An empty list yields caller_id='', which matches only rows whose caller_id is
                // the empty string.
                condition = " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            // ConfigurationManager.ConnectionStrings returns null for a missing name, so reading
            // ConnectionString throws if "outbound" is absent from the configuration.
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // The date is formatted as yyyy-MM-dd and compared with = against REMIND_DATE, so this
            // counts only rows whose remind date equals that string for today.
            callousql = "select count(*) as cnt,'TODAY CALLBACK' AS DESCRIPTION,'CALLBACK' as Keyword from call_data where status='CALLBACK' AND REMIND_DATE='" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            // Uppercasing makes the role test case-insensitive, so "Administrator" also skips the
            // filter. Administrators count every caller's rows, and all other roles see only the
            // listed callers.
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            // Reset clears any columns and rows left in dt before it is replaced by the table
            // returned by the query.
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            // COUNT(*) with no GROUP BY always returns exactly one row, which is why row 0 can be
            // read without a row-count check.
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // Counts callbacks with a remind date before today. Together with the first row, this
            // covers today and earlier, and remind dates after today appear in neither row.
            callousql = "select count(*) as cnt,'TOTAL CALLBACK' AS DESCRIPTION,'TOTALCALLBACK' as Keyword from call_data where status='CALLBACK' AND REMIND_DATE<'" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

        /// <summary>
        /// Returns two NOT RENEW counts from call_data, split on LASTUPDATEDATE at the start of
        /// today, with the same caller filter and administrator bypass as Callback.
        /// </summary>
        protected DataTable Not_renew(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString().Replace("'", "''") + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString().Replace("'", "''") + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // Uses >= against today's date string, so any update from the start of today onward,
            // including later timestamps, lands in this first row.
            callousql = "select count(*) as cnt,'TODAY NOT RENEW' AS DESCRIPTION,'NOTRENEW' as Keyword from call_data where status='NOT RENEW' AND LASTUPDATEDATE>='" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // Uses < against the same string, so the two rows never overlap and together cover
            // every NOT RENEW row that has a non-null LASTUPDATEDATE.
            callousql = "select count(*) as cnt,'TOTAL NOT RENEW' AS DESCRIPTION,'TOTALNOTRENEW' as Keyword from call_data where status='NOT RENEW' AND LASTUPDATEDATE<'" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

        /// <summary>
        /// Returns two lead-creation counts from call_data: leads created today, and leads created
        /// since the start of the current April-to-March year. The caller filter is added for
        /// non-administrators, as in Callback.
        /// </summary>
        protected DataTable LeadCreated(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString().Replace("'", "''") + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString().Replace("'", "''") + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // Counts rows whose CreationDate is at or after the start of today.
            callousql = "select count(*) as cnt,'TODAY CREATE LEAD' AS DESCRIPTION,'TODAYCREATE' as Keyword from call_data where CreationDate>='" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            string fromdate = "";
            // Picks the most recent April 1 on or before today. For a month from January to March
            // of year Y, the start is (Y-1)-04-01. For April through December of year Y, the start
            // is Y-04-01.
            if (DateTime.Now.Month < 4)
            {
                fromdate = (DateTime.Now.AddYears(-1)).Year.ToString() + "-04-01";
            }
            else
            {
                fromdate = (DateTime.Now).Year.ToString() + "-04-01";
            }
            // BETWEEN is inclusive at both ends, and the upper bound is today's date with no time
            // part. For a datetime column, a row created later today compares greater than that
            // bound and is not counted here, although the first query counts it.
            callousql = "select count(*) as cnt,'TOTAL CREATED LEAD' AS DESCRIPTION,'TOTALCREATE' as Keyword from call_data where  CreationDate between '" + fromdate + "' and  '" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

        /// <summary>
        /// Returns two counts of PENDING reconcile rows after a fixed transaction-date cutoff:
        /// ticket rows, then every other type. The queries contain no caller or role filter, so
        /// every caller gets the same numbers.
        /// </summary>
        protected DataTable pendingtickets(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            DataTable dt = new DataTable();
            // Counts rows whose Ticket_Type is either TKT or TKTT, reading from a table qualified
            // with its database name, through the "outbound" connection.
            callousql = "select count(*) as cnt,'PENDING TICKETS' AS DESCRIPTION,'TICKETS' as Keyword FROM FENLELIX.DBO.Reconcile_Data WHERE STATUS='PENDING'  AND Transaction_date>'2024-03-31' and (Ticket_Type='TKT' OR Ticket_Type='TKTT')";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // Counts the complement by type. Under SQL's three-valued logic a NULL Ticket_Type
            // fails both <> tests, so such rows fall into neither count.
            callousql = "select count(*) as cnt,'REFUNDS & OTHERS' AS DESCRIPTION,'OTHERS' as Keyword FROM FENLELIX.DBO.Reconcile_Data WHERE STATUS='PENDING'  AND Transaction_date>'2024-03-31' and Ticket_Type<>'TKT' AND Ticket_Type<>'TKTT'";
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);
            return DT;
        }

        /// <summary>
        /// Returns one row per airline and user pair whose Reportstatus is Y. The Keyword is the
        /// user id, and cnt is the number of days between that pair's latest reconciled transaction
        /// date and yesterday.
        /// </summary>
        protected DataTable MissingDates(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            // Reads a different named connection string from the one used by the call_data
            // methods, so these queries run against another database.
            string connectionOutBound = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            DataTable dt = new DataTable();
            // DATEDIFF counts day boundaries from the last transaction date to yesterday. For
            // example, a last date three days ago gives 2, and a last date of yesterday gives 0.
            // If the pair has no reconcile rows, MAX is NULL, so DATEDIFF is NULL, and ISNULL
            // turns it into 9999.
            callousql = "SELECT DISTINCT Airline as DESCRIPTION, userid as keyword, isnull(DATEDIFF(DAY, (SELECT MAX(Transaction_date) FROM Reconcile_Data WHERE Airline = CRD.airline AND Login_id = CRD.userid), DATEADD(DAY, -1, GETDATE())),9999) AS Cnt FROM T_FLT_ServiceProvider_CRD CRD WHERE Reportstatus = 'Y'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            // Copies every returned row, in the order the database returns it, because no ORDER BY
            // is given. An empty result yields an empty table rather than an error.
            for (int i = 0; i < dt.Rows.Count; i++) { 
              DataRow navRow = DT.NewRow();
              // DataTable column lookup falls back to a case-insensitive match, so "cnt" finds the
              // Cnt alias, and "Keyword" finds keyword.
              navRow["cnt"] = dt.Rows[i]["cnt"].ToString();
              navRow["description"] = dt.Rows[i]["DESCRIPTION"].ToString();
              navRow["Keyword"] = dt.Rows[i]["Keyword"].ToString();
              DT.Rows.Add(navRow);
            }
            return DT;
        }

        /// <summary>
        /// Returns one row per ACTIVE bank account: the bank name as description, the account
        /// number as Keyword, and the days from the latest bank_date to yesterday as cnt.
        /// </summary>
        protected DataTable MissingDatesBANK(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            DataTable dt = new DataTable();
            // Uses the same day arithmetic as MissingDates, keyed on bank name and account number.
            // An account with no bank reconcile rows gets 9999.
            callousql = "SELECT DISTINCT BANK_NAME as DESCRIPTION, acc_no as keyword,isnull(DATEDIFF(DAY, (SELECT MAX(bank_date) FROM reconcile_data_bank WHERE bank_name = BK.bank_name AND acc_no = BK.acc_no), DATEADD(DAY, -1, GETDATE())),9999) AS Cnt FROM INSURANCE.DBO.bank_info BK WHERE status='ACTIVE'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow navRow = DT.NewRow();
                navRow["cnt"] = dt.Rows[i]["cnt"].ToString();
                navRow["description"] = dt.Rows[i]["DESCRIPTION"].ToString();
                navRow["Keyword"] = dt.Rows[i]["Keyword"].ToString();
                DT.Rows.Add(navRow);
            }
            return DT;
        }

        /// <summary>
        /// Returns one row per refund status for the statuses INPROCESS and REQUESTED. Each row
        /// holds that status's count, regardless of caller or role.
        /// </summary>
        protected DataTable refunds(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            DataTable dt = new DataTable();
            // Grouping by status means at most two rows, and a status with no refunds produces no
            // row at all. Descending order puts REQUESTED before INPROCESS, and the Keyword is the
            // status prefixed with REFUND_, for example REFUND_REQUESTED.
            callousql = "select distinct(status) AS DESCRIPTION,('REFUND_'+status) AS KEYWORD, count(status) as CNT from refunds where status='INPROCESS' OR STATUS='REQUESTED' group by status order by DESCRIPTION desc";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow navRow = DT.NewRow();
                navRow["cnt"] = dt.Rows[i]["cnt"].ToString();
                navRow["description"] = dt.Rows[i]["DESCRIPTION"].ToString();
                navRow["Keyword"] = dt.Rows[i]["Keyword"].ToString();
                DT.Rows.Add(navRow);
            }
            return DT;
        }

        /// <summary>
        /// Like MissingDatesBANK, but it measures days since the latest Reconcile_Date in the
        /// upload-status table, matching the bank name to Vendor_Name and the account number to
        /// Login_ID.
        /// </summary>
        protected DataTable MissingDatesBalanceBANK(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            DataTable dt = new DataTable();
            // The Keyword is the account number prefixed with bal, which keeps it apart from the
            // plain account number used by MissingDatesBANK. An account with no upload-status row
            // gets -1 instead of 9999.
            callousql = "SELECT DISTINCT BANK_NAME as DESCRIPTION,('bal'+ acc_no) as keyword,isnull(DATEDIFF(DAY, (SELECT MAX(Reconcile_Date) FROM Vendor_Report_Upload_Status WHERE Vendor_Name = BK.bank_name AND Login_ID = BK.acc_no), DATEADD(DAY, -1, GETDATE())),-1) AS Cnt FROM INSURANCE.DBO.bank_info BK WHERE status='ACTIVE'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow navRow = DT.NewRow();
                navRow["cnt"] = dt.Rows[i]["cnt"].ToString();
                navRow["description"] = dt.Rows[i]["DESCRIPTION"].ToString();
                navRow["Keyword"] = dt.Rows[i]["Keyword"].ToString();
                DT.Rows.Add(navRow);
            }
            return DT;
        }

        /// <summary>
        /// Like MissingDates, but it measures days since the latest Reconcile_Date in the
        /// upload-status table for each airline and user pair with Reportstatus Y.
        /// </summary>
        protected DataTable MissingDatesBalanceVENDOR(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            DataTable dt = new DataTable();
            // The Keyword is the user id prefixed with bal_, and -1 marks a pair with no
            // upload-status row. Yesterday's date as the latest Reconcile_Date gives 0.
            callousql = "SELECT DISTINCT Airline as DESCRIPTION, ('bal_'+userid) as keyword, isnull(DATEDIFF(DAY, (SELECT MAX(Reconcile_Date) FROM Vendor_Report_Upload_Status WHERE Vendor_Name = CRD.airline AND Login_id = CRD.userid), DATEADD(DAY, -1, GETDATE())),-1) AS Cnt FROM T_FLT_ServiceProvider_CRD CRD WHERE Reportstatus = 'Y'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow navRow = DT.NewRow();
                navRow["cnt"] = dt.Rows[i]["cnt"].ToString();
                navRow["description"] = dt.Rows[i]["DESCRIPTION"].ToString();
                navRow["Keyword"] = dt.Rows[i]["Keyword"].ToString();
                DT.Rows.Add(navRow);
            }
            return DT;
        }


        /// <summary>
        /// Returns a single row counting PENDING bank reconcile rows after a fixed bank-date
        /// cutoff, across all callers and roles.
        /// </summary>
        protected DataTable pendingbanking(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // This is a single COUNT(*) query, so the table always has exactly one row.
            callousql = "select count(*) as cnt,'PENDING TRANSACTION' AS DESCRIPTION,'BANKING' as Keyword from FENLELIX.dbo.reconcile_data_bank where status='PENDING' AND bank_date>'2024-03-31'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);
            return DT;
        }


        /// <summary>
        /// Returns two agent payment counts: pending requests deposited up to today, then requests
        /// approved with a deposit date in the last month. Neither query has a caller or role
        /// filter.
        /// </summary>
        protected DataTable pendingagentpayment(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString() + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString() + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // Uses <= against today's date string, so pending requests with a deposit date after
            // today are left out.
            callousql = "select count(*) as cnt,'PENDING AGENT PAYMENT' AS DESCRIPTION,'PENDINGAGTPAYMENT' as Keyword from FENLELIX.dbo.Agent_Payment_Request where status='PENDING' AND Deposit_date<='"+ (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // AddMonths(-1) keeps the day number unless the earlier month is shorter, in which
            // case it clamps to that month's last day. For example, the 31st of a month after a
            // 30-day month gives the 30th. Both ends of BETWEEN are inclusive.
            callousql = "select count(*) as cnt,'APPROVED AGENT PAYMENT' AS DESCRIPTION,'APPROVEDAGTPAYMENT' as Keyword from FENLELIX.dbo.Agent_Payment_Request where status='APPROVED' AND Deposit_date between '"+ (DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd")) + "' and '" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

        /// <summary>
        /// Has the same shape as Callback, but for status INFOLLOWUP. The first row counts
        /// follow-ups reminded for today, and the second counts those whose remind date is before
        /// today, with the caller filter for non-administrators.
        /// </summary>
        protected DataTable Infollowup(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString().Replace("'", "''") + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString().Replace("'", "''") + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // REMIND_DATE must equal today's date string to be counted in the first row.
            callousql = "select count(*) as cnt,'TODAY INFOLLOWUP' AS DESCRIPTION,'INFOLLOWUP' as Keyword from call_data where status='INFOLLOWUP' AND REMIND_DATE='" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // Follow-ups with a remind date after today are counted in neither row.
            callousql = "select count(*) as cnt,'TOTAL INFOLLOWUP' AS DESCRIPTION,'TOTALFOLLOWUP' as Keyword from call_data where status='INFOLLOWUP' AND REMIND_DATE<'" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

        /// <summary>
        /// Returns two INPROCESS counts from call_data that exclude the creditcard lead type, split
        /// on lastupdatedate, with the caller filter applied unless the role is administrator.
        /// </summary>
        protected DataTable Inprocess(string userlist, string role)
        {
            string condition = "";
            string callousql = "";

            DataTable DT = new DataTable();
            DT.Columns.Add("cnt");
            DT.Columns.Add("description");
            DT.Columns.Add("Keyword");

            if (userlist.Contains(","))
            {
                condition = " and (";
                string[] list = userlist.Split(',');
                for (int i = 0; i < list.Length - 1; i++)
                {
                    condition = condition + " caller_id='" + list[i].ToString().Replace("'", "''") + "' or ";
                }
                condition = condition + " caller_id='" + list[list.Length - 1].ToString().Replace("'", "''") + "')";
            }
            else
            {
                condition = " and caller_id='" + userlist.Replace("'", "''") + "'";
            }
            string connectionOutBound = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;


            DataTable dt = new DataTable();
            // Uses a strict > against today's date string. A lastupdatedate equal to the start of
            // today matches neither this row nor the second one, which uses a strict <. A NULL
            // lead_type fails the <> test and is not counted.
            callousql = "select count(*) as cnt,'TODAY INPROCESS' AS DESCRIPTION,'INPROCESS' as Keyword from call_data where status='INPROCESS' and lead_type<>'creditcard' and lastupdatedate>'" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin = new UserAuthentication();
            dt = portalLogin.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow = DT.NewRow();
            navRow["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow);

            // Counts INPROCESS rows last updated before the start of today, with the same
            // lead-type exclusion as the first query.
            callousql = "select count(*) as cnt,'TOTAL INPROCESS' AS DESCRIPTION,'TOTALINPROCESS' as Keyword from call_data where status='INPROCESS' and lead_type<>'creditcard' and lastupdatedate<'" + (DateTime.Now.ToString("yyyy-MM-dd")) + "'";
            if (role.ToUpper() != "ADMINISTRATOR")
            {
                callousql = callousql + condition;
            }
            dt.Reset();
            UserAuthentication portalLogin1 = new UserAuthentication();
            dt = portalLogin1.GetQueryData(callousql, connectionOutBound, "");
            DataRow navRow1 = DT.NewRow();
            navRow1["cnt"] = dt.Rows[0]["cnt"].ToString();
            navRow1["description"] = dt.Rows[0]["DESCRIPTION"].ToString();
            navRow1["Keyword"] = dt.Rows[0]["Keyword"].ToString();
            DT.Rows.Add(navRow1);

            return DT;
        }

    }
}
