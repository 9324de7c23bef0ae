/*
 * Part of UserAuthentication that works with three further connection strings. GetDalvitro runs a
 * query on Dalvitro. Leaddataupdate saves a lead customer through SaveLeadCustomerDetails on
 * outbound. InsertInAldevex records a forex bill through the procedure of that name on
 * CommonDB_For_UI. Both writers report by their return value, "Success" or the exception's
 * message, rather than by throwing, so callers compare the string to learn the outcome.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        public DataTable GetDalvitro(string Query)
        {
            // Runs Query unchanged through GetDataFromQuery, handing it the Dalvitro connection
            // string.
            return GetDataFromQuery(Query, ConfigurationManager.ConnectionStrings["Dalvitro"].ConnectionString);
        }

        /// <summary>
        /// Every argument goes to SaveLeadCustomerDetails as a string, whatever the column's type,
        /// so Age, Pincode and DOB must be text that SQL Server can convert. A null argument is
        /// sent with no value, and the procedure reports it as missing unless that parameter has a
        /// default.
        /// </summary>
        public string Leaddataupdate(string Title, string Name, string Gender, string Age, string City, string Pincode, string State, string DOB, string Mobile, string Email, string MCode, string Pan_No, string Aadhar, string Nominee, string NomineeRelation, string PID, string TID, string DID, string UID, string IpAddress, string Moduleid)
        {
            string Qry = "SaveLeadCustomerDetails";
            string constr = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Title", Title);
                        cmd.Parameters.AddWithValue("@Name", Name);
                        cmd.Parameters.AddWithValue("@Gender", Gender);
                        cmd.Parameters.AddWithValue("@Age", Age);
                        cmd.Parameters.AddWithValue("@City", City);
                        cmd.Parameters.AddWithValue("@Pincode", Pincode);
                        cmd.Parameters.AddWithValue("@State", State);
                        cmd.Parameters.AddWithValue("@DOB", DOB);
                        cmd.Parameters.AddWithValue("@Mobile", Mobile);
                        cmd.Parameters.AddWithValue("@Email", Email);
                        cmd.Parameters.AddWithValue("@MCode", MCode);
                        cmd.Parameters.AddWithValue("@Pan_No", Pan_No);
                        cmd.Parameters.AddWithValue("@Aadhar", Aadhar);
                        cmd.Parameters.AddWithValue("@Nominee", Nominee);
                        cmd.Parameters.AddWithValue("@NomineeRelation", NomineeRelation);
                        cmd.Parameters.AddWithValue("@PID", PID);
                        cmd.Parameters.AddWithValue("@TID", TID);
                        cmd.Parameters.AddWithValue("@DID", DID);
                        cmd.Parameters.AddWithValue("@UID", UID);
                        cmd.Parameters.AddWithValue("@IpAddress", IpAddress);
                        // LastUpdate is the web server's local time, on a 24-hour clock, and not
                        // the database server's clock.
                        cmd.Parameters.AddWithValue("@LastUpdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        // Success is returned once ExecuteNonQuery ends without error. Rows
                        // affected are not checked, so a call that changes nothing still yields
                        // Success.
                        return "Success";
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, from opening the connection to an error raised inside the
                    // procedure, returns the exception's message in place of Success. Close on a
                    // connection that never opened does nothing.
                    conn.Close();
                    return ex.Message.ToString();
                }
            }
        }

        public string InsertInAldevex(string ModuleID, string MainID, string Type, string Billno, string Dbname, string Userid)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("InsertInAldevex"))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.Parameters.AddWithValue("@MainID", MainID);
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.Parameters.AddWithValue("@Billno", Billno);
                        cmd.Parameters.AddWithValue("@Dbname", Dbname);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        // UpdateDate is the web server's local time, sent as yyyy-MM-dd HH:mm:ss
                        // text.
                        cmd.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The timeout of 0 lets this procedure run with no limit, unlike
                        // Leaddataupdate, which keeps SqlCommand's default of 30 seconds.
                        cmd.CommandTimeout = 0;

                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        return "Success";
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    return ex.Message.ToString();
                }
            }
        }
    }
}
