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
            string query = "SELECT VLOG.call_date,VLOG.phone_number,VLOG.status,VLOG.length_in_sec,'' AS CustName,VL.vendor_lead_code AS Record_ID "
                + "FROM vicidial_log VLOG LEFT JOIN vicidial_list VL ON VL.lead_id=VLOG.lead_id "
                + "WHERE VLOG.user=@user ORDER BY VLOG.call_date DESC LIMIT 10";
            using (MySqlConnection con = new MySqlConnection(constr))
            {
                try
                {
                    using (MySqlCommand cmd = new MySqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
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
                    return null;
                }
                con.Close();
            }
            return ds;
        }
    }
}
