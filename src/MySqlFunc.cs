/*
 * Reads from the MySQL database named by the ViciDialer connection string. getnumber runs whatever
 * SQL text it is given; GetLastTenCalls fetches the ten auto-call rows with the highest ids for
 * one dialer user. Each call builds its own connection, which the adapter opens and closes, and
 * runs with no time limit. On a failure, getnumber returns an empty DataTable and GetLastTenCalls
 * returns null.
 */
using MySql.Data.MySqlClient;
using System;
using System.Configuration;
using System.Data;

namespace AdminPanelAPI
{
    public class MySqlFunc
    {
        public DataTable getnumber(string query)
        {
            DataTable dt = new DataTable();
            string constr = ConfigurationManager.ConnectionStrings["ViciDialer"].ConnectionString;
            using (MySqlConnection con = new MySqlConnection(constr))
            {
                try
                {
                    using (MySqlCommand cmd = new MySqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dt;
        }

        public DataSet GetLastTenCalls(string ViciUser, string MainCol, string ModuleID)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["ViciDialer"].ConnectionString;
            // The join to vicidial_list lets the query filter on the lead's user and take
            // vendor_lead_code as Record_ID. CustName always comes back as an empty string. Rows
            // are sorted by auto_call_id, highest first, and cut to ten.
            string query = "SELECT AC.phone_number,AC.status,'' AS CustName,VL.vendor_lead_code AS Record_ID "
                + "FROM vicidial_auto_calls AC JOIN vicidial_list VL ON VL.lead_id=AC.lead_id "
                + "WHERE VL.user=@user ORDER BY AC.auto_call_id DESC LIMIT 10";
            using (MySqlConnection con = new MySqlConnection(constr))
            {
                try
                {
                    using (MySqlCommand cmd = new MySqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        // The dialer user goes in as a parameter, so its text is never spliced
                        // into the SQL.
                        cmd.Parameters.AddWithValue("@user", ViciUser);
                        cmd.CommandTimeout = 0;
                        using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                    // Unlike getnumber, a failure here returns null rather than an empty set, so
                    // callers must check for null before reading tables.
                    return null;
                }
                con.Close();
            }
            return ds;
        }
    }
}
