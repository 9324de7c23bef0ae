/*
 * Builds the count tiles for a dashboard and the menu structure for a logged-in user. Each
 * protected counting method fills a three-column table (cnt, description, Keyword) from one or two
 * count queries against the InsuranceCon database, run through UserAuthentication.GetQueryData.
 * Most of them narrow a count to the staff named in a comma-separated user list unless the role is
 * ADMINISTRATOR. GetMenuItems checks that the caller is the authenticated user, logs the call, and
 * turns a four-table DataSet into menu headers, main menus with their submenus, and header-bar
 * items. The counting methods share no state; each builds its own tables and query strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Claims;
using System.Web.Http;
using AdminPanelAPI.Models;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit;
using MailKit.Security;
using System.Data.OleDb;
using System.Configuration;
using System.Net.Http.Headers;
using MySql.Data.MySqlClient;
using System.Data.Common;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Returns two rows: pending support tickets, then AMC records whose end date falls in the
        /// next 30 days. Each row carries the count, a display description and a keyword, all as
        /// strings. A null userlist or role throws at the first string call on it.
        /// </summary>
        protected System.Data.DataTable SUPPORT_AMC(string userlist , string role)
        {
            string strUserlist = "", strCmd = "", strUserlist2 = "";
            
            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            // Doubles each single quote so a user id can sit inside the quoted SQL literals below;
            // for example O'Neil becomes O''Neil.
            userlist = userlist.Replace("'", "''");
            // A list with commas becomes one parenthesised OR group over staff_id. For example,
            // "u1,u2" gives " and ( staff_id='u1' or  staff_id='u2')", and a single id gives " and
            // staff_id='u1'".
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                // The loop stops one short of the end so the last id can close the group with ")"
                // and no trailing "or".
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " staff_id='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " staff_id='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and staff_id='" + userlist + "'";
            }

            if (userlist.Contains(","))
            {
                strUserlist2 = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist2 = strUserlist2 + " reference_by='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist2 = strUserlist2 + " reference_by='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist2 = " and reference_by='" + userlist + "'";
            }
            string sqlcon = "", servername = "";
          
            // Both variables get the same InsuranceCon connection string, and servername is the
            // one passed to GetQueryData as its second argument.
            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
          
            
            System.Data.DataTable dt1 = new DataTable();

            strCmd = @"select count(*) as cnt,'SUPPORT TICKETS' AS DESCRIPTION,'SUPPORT' as Keyword from agent_query where status='PENDING'";
            // The role test ignores case, so "administrator" also skips the user filter and counts
            // tickets for every staff member.
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist; }
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            // GetQueryData hands back a new table, so dt1 is replaced by this assignment; the
            // Reset just before it only clears the old instance.
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            // A count query with no GROUP BY returns exactly one row, so Rows[0] holds the count
            // and the two literal columns selected with it.
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);

            string Fpolicy="", EPolicy="";
            // Both bounds use yyyy-MM-dd so they compare as dates in the SQL text. BETWEEN
            // includes both ends, so the window covers today and the next 30 days, 31 calendar
            // dates in all.
            Fpolicy = DateTime.Now.ToString("yyyy-MM-dd");
            EPolicy = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd");

            // This AMC count takes no user filter, whatever the role.
            strCmd = @"select count(amc_id) as cnt,'AMC' AS DESCRIPTION,'AMC' as Keyword from amc where enddate between '" + Fpolicy + "' and '" + EPolicy + "'";
            dt1.Reset();
            UserAuthentication objuser2 = new UserAuthentication();
            dt1 = objuser2.GetQueryData(strCmd, servername, "");
            DataRow dw1 = dt.NewRow();
            dw1["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw1["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw1["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw1);


            return dt;
        }

        /// <summary>
        /// Returns two rows: reminders due today with no status, filtered by entry_by for roles
        /// other than ADMINISTRATOR, then all reminders with no status. The second count is never
        /// filtered by user.
        /// </summary>
        protected System.Data.DataTable Reminders(string userlist, string role)
        {
            string  strCmd = "", strUserlist = "";
           
            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " entry_by='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " entry_by='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and entry_by='" + userlist + "'";
            }
            string sqlcon = "", servername = "";

            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            System.Data.DataTable dt1 = new DataTable();

            // Matches reminder_date to today's yyyy-MM-dd string, and "status is null" limits the
            // count to reminders that have no status set.
            strCmd = @"select count(*) as cnt,'Today Reminders' AS DESCRIPTION,'TODAYREMINDER' as Keyword from reminder_details where status is null and reminder_date='" + System.DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist; }
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);
            // No user filter is appended here, so the second row gives the total across all users
            // for any role.
            strCmd = @"select count(*) as cnt,'All Reminders' AS DESCRIPTION,'ALLREMINDER' as Keyword from reminder_details where status is null";
            dt1.Reset();
            UserAuthentication objuser2 = new UserAuthentication();
            dt1 = objuser2.GetQueryData(strCmd, servername, "");
            DataRow dw1 = dt.NewRow();
            dw1["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw1["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw1["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw1);


            return dt;
        }

        /// <summary>
        /// Returns a single row counting PENDING records in policy_record_manual. For roles other
        /// than ADMINISTRATOR it counts only those whose verify_by is one of the listed users.
        /// </summary>
        protected System.Data.DataTable HoldPolicy(string userlist, string role)
        {
            string strCmd = "", strUserlist = "";

            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " verify_by='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " verify_by='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and verify_by='" + userlist + "'";
            }
            string sqlcon = "", servername = "";

            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            System.Data.DataTable dt1 = new DataTable();

            strCmd = @"select count(recordno) as cnt,'Hold Policies' AS DESCRIPTION,'HOLDPOLICY' as Keyword from policy_record_manual where status='PENDING'";
            // The filter is appended after the WHERE clause, so it is ANDed with status='PENDING'.
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist; }
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);
            // Clears only the scratch table; the returned dt has already copied the values as
            // strings.
            dt1.Reset();
         
            return dt;
        }
        /// <summary>
        /// Returns two rows from the approvals table. The first counts status NA, filtered on
        /// person_id. The second counts status VERIFIED, filtered on verifier. Both filters apply
        /// only to roles other than ADMINISTRATOR.
        /// </summary>
        protected System.Data.DataTable Approvals(string userlist, string role)
        {
            string strUserlist = "", strCmd = "", strUserlist2 ="";
            
            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " person_id='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " person_id='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and person_id='" + userlist + "'";
            }

            if (userlist.Contains(","))
            {
                strUserlist2 = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist2 = strUserlist2 + " verifier='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist2 = strUserlist2 + " verifier='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist2 = " and verifier='" + userlist + "'";
            }
            string sqlcon = "", servername = "";
           
            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
           

            System.Data.DataTable dt1 = new DataTable();

            strCmd = @"select count(app_id) as cnt,'PENDING APPROVALS' AS DESCRIPTION,'NAAPPROVALS' as Keyword from approvals where status='NA'";
            // The first count is filtered by the person_id clause.
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist; }
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);

            strCmd = @"select count(app_id) as cnt,'VERIFY APPROVALS' AS DESCRIPTION,'VERIFIED' as Keyword from approvals where status='VERIFIED'";
            // The second count uses the separate verifier clause, so the same user list selects
            // the approvals a user verified rather than the ones they raised.
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist2; }
            dt1.Reset();
            UserAuthentication objuser2 = new UserAuthentication();
            dt1 = objuser2.GetQueryData(strCmd, servername, "");
            DataRow dw1 = dt.NewRow();
            dw1["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw1["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw1["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw1);

            return dt;
        }

        /// <summary>
        /// Returns two rows. The first counts GST approvals not yet verified, with no user filter.
        /// The second counts APPROVED approvals, filtered on checker for roles other than
        /// ADMINISTRATOR.
        /// </summary>
        protected System.Data.DataTable GST_Approvals(string userlist, string role)
        {
            string strUserlist = "", strCmd = "", strUserlist2 = "";
            
            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " person_id='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " person_id='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and person_id='" + userlist + "'";
            }

            if (userlist.Contains(","))
            {
                strUserlist2 = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist2 = strUserlist2 + " checker='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist2 = strUserlist2 + " checker='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist2 = " and checker='" + userlist + "'";
            }
            string sqlcon = "", servername = "";

            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            System.Data.DataTable dt1 = new DataTable();

          // Counts rows whose gst_frm runs from a fixed start date up to today and whose
          // gst_verify is not 'Yes' or is null. The count leaves out the listed payment types and
          // label1 values. Under SQL comparison rules, a row with NULL payment_type or NULL label1
          // fails the <> tests and is not counted.
          strCmd = "select count(app_id) as cnt,'GST APPROVALS' AS DESCRIPTION,'GSTAPPROVALS' as Keyword from approvals where gst_frm between '2017-07-01' and '"+ System.DateTime.Now.ToString("yyyy-MM-dd") + "' and (gst_verify<>'Yes' or gst_verify is null) " +
                 " and payment_type<>'Vendor' and payment_type<>'Bank' and payment_type<>'credit card' and label1<>'TPDDL' and label1<>'RAJDHANI' and label1<>'DJB' and label1<>'BSES'";
            
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);

            // The APPROVED count filters on checker, not on person_id.
            strCmd = @"select count(app_id) as cnt,'APPROVED APPROVALS' AS DESCRIPTION,'APPROVED' as Keyword from approvals where status='APPROVED'";
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist2; }
            dt1.Reset();
            UserAuthentication objuser2 = new UserAuthentication();
            dt1 = objuser2.GetQueryData(strCmd, servername, "");
            DataRow dw1 = dt.NewRow();
            dw1["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw1["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw1["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw1);

            return dt;
        }

        /// <summary>
        /// Returns one row per distinct status in insurance_vendor_business, with its count; a NULL
        /// status is shown and keyed as 'ZERO'. The userlist and role arguments do not change the
        /// query.
        /// </summary>
        protected System.Data.DataTable VendorCom(string userlist, string role)
        {
            string strUserlist = "", strCmd = "", strUserlist2 = "";

            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " person_id='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " person_id='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and person_id='" + userlist + "'";
            }

            if (userlist.Contains(","))
            {
                strUserlist2 = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist2 = strUserlist2 + " checker='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist2 = strUserlist2 + " checker='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist2 = " and checker='" + userlist + "'";
            }
            string sqlcon = "", servername = "";

            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            System.Data.DataTable dt1 = new DataTable();

         
            // GROUP BY status puts all NULLs into one group, which isnull labels 'ZERO'. The rows
            // are sorted by that label, so the tiles come back in alphabetical order of status.
            strCmd = "select distinct(isnull(status,'ZERO')) as DESCRIPTION,count(*) as cnt,isnull(status,'ZERO') as Keyword from insurance_vendor_business group by status order by DESCRIPTION";
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            // Copies every grouped row, unlike the single-row methods, so an empty table yields an
            // empty result rather than a zero row.
            for(int i=0;i<dt1.Rows.Count;i++)
            { 
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[i]["cnt"].ToString();
            dw["description"] = dt1.Rows[i]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[i]["Keyword"].ToString();
            dt.Rows.Add(dw);
            }
            return dt;
        }

        /// <summary>
        /// Returns one row counting call_data records marked NOT RENEW whose lastupdatedate is
        /// after today's yyyy-MM-dd string. For roles other than ADMINISTRATOR it counts only calls
        /// whose caller_id is in the list.
        /// </summary>
        protected System.Data.DataTable PolNotRenew(string userlist, string role)
        {
            string strUserlist = "", strCmd = "", strUserlist2 = "";

            DataTable dt = new DataTable();
            dt.Columns.Add("cnt", typeof(string));
            dt.Columns.Add("description", typeof(string));
            dt.Columns.Add("Keyword", typeof(string));
            userlist = userlist.Replace("'", "''");
            if (userlist.Contains(","))
            {
                strUserlist = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist = strUserlist + " caller_id='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist = strUserlist + " caller_id='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist = " and caller_id='" + userlist + "'";
            }

            if (userlist.Contains(","))
            {
                strUserlist2 = " and (";
                string[] columnNames = userlist.Split(',');
                for (int i = 0; i < columnNames.Length - 1; i++)
                {
                    strUserlist2 = strUserlist2 + " verifier='" + columnNames[i].ToString() + "' or ";
                }
                strUserlist2 = strUserlist2 + " verifier='" + columnNames[columnNames.Length - 1].ToString() + "')";
            }
            else
            {
                strUserlist2 = " and verifier='" + userlist + "'";
            }
            string sqlcon = "", servername = "";

            sqlcon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            servername = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            System.Data.DataTable dt1 = new DataTable();


            // The comparison is strict (>), against a value formatted as yyyy-MM-dd.
            strCmd = "select count(*) as cnt,'TODAY NOT RENEW' AS DESCRIPTION,'NOTRENEW' as Keyword from call_data where status='NOT RENEW' and lastupdatedate>'"+ System.DateTime.Now.ToString("yyyy-MM-dd") + "'";
            if (role.ToUpper() != "ADMINISTRATOR") { strCmd = strCmd + strUserlist; }
            dt1.Reset();
            UserAuthentication objuser = new UserAuthentication();
            dt1 = objuser.GetQueryData(strCmd, servername, "");
            DataRow dw = dt.NewRow();
            dw["cnt"] = dt1.Rows[0]["cnt"].ToString();
            dw["description"] = dt1.Rows[0]["DESCRIPTION"].ToString();
            dw["Keyword"] = dt1.Rows[0]["Keyword"].ToString();
            dt.Rows.Add(dw);
           
            return dt;
        }
        /// <summary>
        /// Several roles are joined into one comma-separated Roles string. Authorize matches the
        /// caller against any of them, and MANAGER appears twice with no effect.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR" + ", " + "MANAGER" + ", " + "SUPERVISIOR" + ", " + "TEAM LEADER" + ", " + "GM")]
        [HttpPost]
        [Route("api/Login/GetMenuItems")]
        public HttpResponseMessage GetMenuItems(int ProjectType, string Userid, int device = 0, string ipaddress="")
        {
            // The role claims are gathered here, but access is checked only by the Authorize
            // attribute and the user-id match below.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            MenuItemClsResp response = new MenuItemClsResp();
            // The requested Userid must equal the authenticated name, ignoring case. Otherwise the
            // request gets error code 1 and no menu data.
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication con = new UserAuthentication();
                // The ipaddress argument is overwritten with the address from getIpAddress, so a
                // value sent by the client is not used.
                ipaddress = getIpAddress();
                DataTable dt = new DataTable();

                DataTable dt2 = new DataTable();
                DataSet Mydataset = new DataSet();
                // The DataSet is read by position. Table 0 holds menu rows, table 1 header-bar
                // items, table 2 header-bar values and table 3 menu headers, so the order of the
                // result sets fixes what each loop below reads.
                Mydataset = con.GetMenuItems(ProjectType, Userid);
                dt = Mydataset.Tables[0];
                UserAuthentication muser = new UserAuthentication();
                string ActionEvent = "";
                ActionEvent = "Menu API Called For Project Type:" + ProjectType;
                // Each call is logged with the user, the IP and the project type before the menu
                // is built.
                muser.SaveIPLogs(Userid, "GetMenuItems", ipaddress, ActionEvent, "", "");
                SaveIPInformation(ipaddress, Userid);
                DataView view = new DataView(dt);
                // ToTable with distinct=true keeps one row per unique combination of these eight
                // columns. A main menu that appears under two headings therefore yields two menu
                // items.
                DataTable distinctValues = view.ToTable(true, "MainMenuName", "MainMenuID", "MainMenuLogopath", "IconWidth", "IconHeight", "IconClassName", "HeadingID", "HeaderName");
                // Table 3 supplies the headers. int.Parse throws a FormatException if HeadingID or
                // Seqno is empty or not numeric.
                dt2 = Mydataset.Tables[3];
                MenuHeader objheader; 
                response.MenuHeaders = new List<MenuHeader>();
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    objheader = new MenuHeader();
                    // Headers are added in the order table 3 returns them; SortOrder is passed to
                    // the client, not applied here.
                    objheader.MenuHeaderID = int.Parse(dt2.Rows[i]["HeadingID"].ToString());
                    objheader.MenuHeaderName = dt2.Rows[i]["HeaderName"].ToString();
                    objheader.SortOrder = int.Parse(dt2.Rows[i]["Seqno"].ToString());
                    response.MenuHeaders.Add(objheader);
                }

                bool vertical = false;
                // The layout flag comes from the first menu row only. With no rows, or a value
                // TryParse cannot read, vertical stays false.
                if (dt.Rows.Count > 0)
                    bool.TryParse(dt.Rows[0]["Vertical"].ToString(), out vertical);
                response.DisplayVertical = vertical;
                response.IsIconDisplay =false;
                response.menuitems = new List<MenuItems>();
                // Builds one MenuItems per distinct main menu and heading pair, then attaches the
                // submenu rows that share both values.
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    MenuItems item= new MenuItems();
                    item.MainMenuID =int.Parse(distinctValues.Rows[i]["MainMenuID"].ToString());
                    item.MainMenuName=distinctValues.Rows[i]["MainMenuName"].ToString();
                    // PanelName always comes from the first row of table 0, so every menu item
                    // carries the same panel name.
                    item.PanelName = dt.Rows[0]["PanelName"].ToString();
                    item.IconPathUrl=distinctValues.Rows[i]["MainMenuLogopath"].ToString();
                    item.IconWidth= distinctValues.Rows[i]["IconWidth"].ToString();
                    item.IconHeight=distinctValues.Rows[i]["IconHeight"].ToString();
                    item.IconClassName=distinctValues.Rows[i]["IconClassName"].ToString();
                    item.MenuHeaderID=int.Parse(distinctValues.Rows[i]["HeadingID"].ToString());
                    item.MenuHeaderName=distinctValues.Rows[i]["HeaderName"].ToString();
                    item.DefaultDbname = "";
                    item.DefaultTablename = "";
                    item.DefaultServername = "";
                    // These hold the defaults from the submenu loop. They stay empty when no
                    // submenu rows match, so the item's defaults stay empty strings.
                    string Defdb = "", Deftbl = "", Defserver="";
                 
                    item.submenuitems = new List<SubmenuItems>();
                    DataTable dt1 = dt.Clone();
                    // Selects the full rows for this menu by name and heading, then imports them
                    // into a clone of table 0 so the column layout is kept.
                    DataRow[] dr = dt.Select("MainMenuName='" + distinctValues.Rows[i]["MainMenuName"].ToString() + "' and HeadingID='" + distinctValues.Rows[i]["HeadingID"].ToString() + "'");
                    foreach (DataRow row in dr) dt1.ImportRow(row);
                    // An item with no matching rows is sent with an empty submenu list and
                    // IsSubmenu false.
                    if (dt1.Rows.Count == 0)
                    {
                        item.IsSubmenu = false;
                    }
                    else
                    {
                        for (int j = 0; j < dt1.Rows.Count; j++)
                        {

                            SubmenuItems additem = new SubmenuItems();

                            additem.MenuID = int.Parse(dt1.Rows[j]["MenuID"].ToString());
                            additem.SubmenuName = dt1.Rows[j]["SubmenuName"].ToString();
                            additem.SubMenuIconClsName = dt1.Rows[j]["SubMenuIconClsName"].ToString();
                            additem.SubMenuSequenceNo = int.Parse(dt1.Rows[j]["SubMenuSequenceNo"].ToString());
                            additem.SubmenuIconPathUrl = dt1.Rows[j]["SubmenuIconPathUrl"].ToString();
                            // bool.Parse accepts only "True" or "False", in any case, and throws
                            // on anything else, including an empty value.
                            additem.IsSubmenuActive = bool.Parse(dt1.Rows[j]["IsSubmenuActive"].ToString());
                            additem.DefaultDbname = dt1.Rows[j]["DefaultDbname"].ToString();
                            additem.ServerName = dt1.Rows[j]["ServerName"].ToString();
                            additem.DefaultTablename = dt1.Rows[j]["DefaultTabname"].ToString();
                            additem.PathUrl = dt1.Rows[j]["PathUrl"].ToString();
                            additem.HeadingID = int.Parse(dt1.Rows[j]["HeadingID"].ToString());
                            additem.LinkURL= dt1.Rows[j]["LinkURL"].ToString();
                            // Overwritten on each pass, so after the loop the menu item takes its
                            // defaults from the last matching submenu row. With three rows, the
                            // third row's database, table and server are used.
                            Defdb = additem.DefaultDbname;
                            Deftbl = additem.DefaultTablename;
                            Defserver = additem.ServerName;

                            item.submenuitems.Add(additem);
                        }
                        item.IsSubmenu = true;     
                    }
                    item.DefaultDbname = Defdb;
                    item.DefaultTablename = Deftbl;
                    item.DefaultServername = Defserver;
                    response.menuitems.Add(item);
                }
                response.headerbar = new HeaderBar();
                // Clears table 0 in place; the menu items above have already copied its values, so
                // the response is not affected. dt and dt2 are then pointed at tables 1 and 2.
                dt.Reset();
                dt2 = new DataTable();
                dt2.Reset();
                dt =  Mydataset.Tables[1];
                dt2 = Mydataset.Tables[2];
                response.headerbar.headerbaritems = new List<HeaderBarItems>();
                // Builds one HeaderBarItems per row of table 1. Each gets the rows of table 2
                // whose ItemID matches, as its list of values.
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    HeaderBarItems additem = new HeaderBarItems();
                    additem.ItemID = int.Parse(dt.Rows[j]["ItemID"].ToString());
                    additem.ItemType = dt.Rows[j]["ItemType"].ToString();
                    additem.ItemName = dt.Rows[j]["ItemName"].ToString();
                    additem.ItemIconPath = dt.Rows[j]["ItemIconPath"].ToString();
                    additem.headeritemvalues=new List<HeaderItemValues>();
                    DataTable dttemp1 = dt2.Clone();
                  
                    // The ItemID is compared as a quoted string in the filter expression, and the
                    // matches are imported into a clone of table 2 so the rest can read them by
                    // column name.
                    foreach (DataRow row in dt2.Select("ItemID='" + dt.Rows[j]["ItemID"].ToString() + "'")) dttemp1.ImportRow(row);

                    for (int k = 0; k < dttemp1.Rows.Count; k++)
                    {
                        HeaderItemValues itemvalues= new HeaderItemValues();
                        itemvalues.Headervalues = dttemp1.Rows[k]["DisplayValue"].ToString();
                        itemvalues.HeadervalueICONPath = dttemp1.Rows[k]["ValueIconPathURL"].ToString();
                        itemvalues.ValueID = int.Parse(dttemp1.Rows[k]["ValueID"].ToString());
                        additem.headeritemvalues.Add(itemvalues);
                    }
                    response.headerbar.headerbaritems.Add(additem);

                }
                response.ErrorMsg = "";
                response.Errorcode = 0;
                // A successful build returns HTTP 201 with Errorcode 0 and an empty ErrorMsg.
                return Request.CreateResponse(HttpStatusCode.Created, response);
            }
            else
            {
                // The mismatch case also returns HTTP 201, so clients must check Errorcode, which
                // is 1 here, rather than the status code.
                response.ErrorMsg = "Invalid User/Timeout";
                response.Errorcode = 1;
                return Request.CreateResponse(HttpStatusCode.Created, response);
            }

        }

    }
}
