/*
 * Helper methods on the partial UserAuthentication class that read and write several SQL Server
 * databases. Each method builds its own SqlConnection from a named connection string in the
 * application configuration, runs one stored procedure or one SQL text, and lets a using block
 * dispose the connection before it returns. Reads load results into a DataSet or DataTable through
 * SqlDataAdapter.Fill, and every read method has an empty catch that discards errors raised by the
 * query itself. Writes use ExecuteNonQuery: the two CLOUD writes close the connection and rethrow
 * on failure, and the others have no catch, so exceptions go straight to the caller. None of these
 * methods touch instance state, so related calls, such as adding Digilocker document rows,
 * changing their FinalStatus and listing the names at status 1, are linked only through the tables
 * they share.
 */
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System;
using System.Configuration;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Passes all 24 arguments unchanged as strings to the InsertB2BVoucherReconcile procedure
        /// on the CLOUD database. Dates and amounts are only converted to the procedure's parameter
        /// types on the server, so a value the server cannot convert fails there, and that
        /// exception reaches the caller.
        /// </summary>
        public void InsertB2BVoucherReconcile(string bank_name, string acc_no, string company, string bank_date, string bank_dr_cr, string bank_amt, string aldevex_date, string aldevex_amt, string aldevex_vouchno, string aldevex_vc_type, string portal_date, string portal_vouchno, string portal_amt, string portal_vc_type, string vouchno_diff, string date_diff, string amount_diff, string type_diff, string status, string entry_date, string entry_by, string transid, string descrip, string yatraname)
        {
            // The outer catch only does a bare throw, which keeps the original stack trace, so the
            // caller receives the same exception the inner block rethrew.
            try
            {
                string Maindbconstr = ConfigurationManager.ConnectionStrings["CLOUD"].ConnectionString;
                using (SqlConnection sqlcon = new SqlConnection(Maindbconstr))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand("InsertB2BVoucherReconcile"))
                        {
                            cmd.Connection = sqlcon;
                            cmd.CommandType = CommandType.StoredProcedure;
                            // Each name must match a parameter the procedure declares.
                            // AddWithValue infers NVarChar from a string, and a null argument is
                            // not sent as SQL NULL, because that takes DBNull.Value. The server
                            // then reports a missing parameter unless the procedure gives that
                            // parameter a default.
                            cmd.Parameters.AddWithValue("@bank_name", bank_name);
                            cmd.Parameters.AddWithValue("@acc_no", acc_no);
                            cmd.Parameters.AddWithValue("@company", company);
                            cmd.Parameters.AddWithValue("@bank_date", bank_date);
                            cmd.Parameters.AddWithValue("@bank_dr_cr", bank_dr_cr);
                            cmd.Parameters.AddWithValue("@bank_amt", bank_amt);
                            cmd.Parameters.AddWithValue("@aldevex_date", aldevex_date);
                            cmd.Parameters.AddWithValue("@aldevex_amt", aldevex_amt);
                            cmd.Parameters.AddWithValue("@aldevex_vouchno", aldevex_vouchno);
                            cmd.Parameters.AddWithValue("@aldevex_vc_type", aldevex_vc_type);
                            cmd.Parameters.AddWithValue("@portal_date", portal_date);
                            cmd.Parameters.AddWithValue("@portal_vouchno", portal_vouchno);
                            cmd.Parameters.AddWithValue("@portal_amt", portal_amt);
                            cmd.Parameters.AddWithValue("@portal_vc_type", portal_vc_type);
                            cmd.Parameters.AddWithValue("@vouchno_diff", vouchno_diff);
                            cmd.Parameters.AddWithValue("@date_diff", date_diff);
                            cmd.Parameters.AddWithValue("@amount_diff", amount_diff);
                            cmd.Parameters.AddWithValue("@type_diff", type_diff);
                            cmd.Parameters.AddWithValue("@status", status);
                            cmd.Parameters.AddWithValue("@entry_date", entry_date);
                            cmd.Parameters.AddWithValue("@entry_by", entry_by);
                            cmd.Parameters.AddWithValue("@transid", transid);
                            cmd.Parameters.AddWithValue("@descrip", descrip);
                            cmd.Parameters.AddWithValue("@yatraname", yatraname);
                            // The connection is opened only after the whole parameter list is
                            // built, so it stays open just for the single ExecuteNonQuery call.
                            sqlcon.Open();
                            cmd.ExecuteNonQuery();
                            sqlcon.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // Close runs here, again in the finally, and once more through Dispose at
                        // the end of the using block. Closing a SqlConnection that is already
                        // closed has no effect, and the bare throw then passes the error on.
                        sqlcon.Close();
                        throw;
                    }
                    finally
                    {
                        sqlcon.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public DataSet GetReconcileRecord(string recno)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetReconcileDataProc"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@recordno", recno);
                        // A CommandTimeout of 0 removes the time limit, so a slow procedure holds
                        // the calling thread until the server finishes.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            // If Fill throws, the empty catch discards the exception, and the DataSet comes back
            // with only the tables loaded before the failure, which may be none.
            return ds;

        }
        /// <summary>
        /// Runs whatever SQL text the caller passes, exactly as given, against CLOUD and ignores
        /// the affected-row count. The whole statement comes from the caller, so quoting and
        /// formatting any values inside it is the caller's job.
        /// </summary>
        public void updaterecodatafinal(string Query)
        {
            try
            {
                // Error handling matches InsertB2BVoucherReconcile: on failure the connection is
                // closed and the exception is rethrown to the caller.
                string constr = ConfigurationManager.ConnectionStrings["CLOUD"].ConnectionString;
                using (SqlConnection sqlcon = new SqlConnection(constr))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(Query))
                        {
                            cmd.Connection = sqlcon;
                            cmd.CommandType = CommandType.Text;
                            sqlcon.Open();
                            cmd.ExecuteNonQuery();
                            sqlcon.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        sqlcon.Close();
                        throw;
                    }
                    finally
                    {
                        sqlcon.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns all result sets of the AldevexMappingData procedure on CommonDB_For_UI. ModuleID
        /// is sent as a string, and the server converts it if the procedure declares a numeric
        /// parameter. A failure leaves the DataSet empty or partly filled instead of throwing.
        /// </summary>
        public DataSet AldevexMappingData(string ModuleID)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("AldevexMappingData"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            return ds;
        }
        /// <summary>
        /// Calls UpdateStaffCL on InsuranceCon with the user, the caller's start and end strings,
        /// and today's date added by the method. There is no catch, so connection or procedure
        /// errors reach the caller, while the using blocks still release the connection.
        /// </summary>
        public void updatestaffcl(string userid, string stdate, string endate)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateStaffCL"))
                {
                    cmd.Connection = sqlcon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", userid);
                    // DateTime.Now is the local clock of the machine running this code, not the
                    // database server's clock. The fixed year-month-day pattern keeps the order of
                    // the parts the same under any current culture.
                    cmd.Parameters.AddWithValue("@ClDate", DateTime.Now.ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@stdate", stdate);
                    cmd.Parameters.AddWithValue("@enddate", endate);
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Runs CreateAPSalary on InsuranceCon with the caller's 21 string arguments plus a
        /// timestamp, then returns the APPID value the procedure selects. Unlike most reads here,
        /// it returns one string, not the result set.
        /// </summary>
        public string CreateAP(string checker, string payment_type, string amount, string due_date, string company, string status, string account_of, string person_id, string period_frm, string period_to, string gst_input, string Bank_chg_apply, string Month_chg_apply, string gst_frm
            , string gst_to, string gst_verify, string report_type, string gst_rate, string AldevexCode, string FilePeriodFrom, string FilePeriodTo)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CreateAPSalary"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        // No time limit, so a long-running procedure keeps this call waiting.
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@checker", checker);
                        cmd.Parameters.AddWithValue("@payment_type", payment_type);
                        cmd.Parameters.AddWithValue("@amount", amount);
                        // DateTime.Now.ToString() is called with no format, so this text follows
                        // the current culture's date and time pattern.
                        cmd.Parameters.AddWithValue("date", DateTime.Now.ToString());
                        cmd.Parameters.AddWithValue("@due_date", due_date);
                        cmd.Parameters.AddWithValue("@company", company);
                        cmd.Parameters.AddWithValue("@status", status);
                        cmd.Parameters.AddWithValue("@account_of", account_of);
                        cmd.Parameters.AddWithValue("@person_id", person_id);
                        cmd.Parameters.AddWithValue("@period_frm", period_frm);
                        cmd.Parameters.AddWithValue("@period_to", period_to);
                        cmd.Parameters.AddWithValue("@gst_input", gst_input);
                        cmd.Parameters.AddWithValue("@Bank_chg_apply", Bank_chg_apply);
                        cmd.Parameters.AddWithValue("@Month_chg_apply", Month_chg_apply);
                        cmd.Parameters.AddWithValue("@gst_frm", gst_frm);
                        cmd.Parameters.AddWithValue("@gst_to", gst_to);
                        cmd.Parameters.AddWithValue("@gst_verify", gst_verify);
                        cmd.Parameters.AddWithValue("@report_type", report_type);
                        cmd.Parameters.AddWithValue("@gst_rate", gst_rate);
                        cmd.Parameters.AddWithValue("@AldevexCode", AldevexCode);
                        cmd.Parameters.AddWithValue("@FilePeriodFrom", FilePeriodFrom);
                        cmd.Parameters.AddWithValue("@FilePeriodTo", FilePeriodTo);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            // Fill opens the connection itself. Any error it raises is swallowed
                            // by the empty catch below.
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            // Reads the APPID column from row 0 of the first result set, and a database NULL there
            // becomes an empty string through ToString. If the procedure returned no table or no
            // row, this line throws IndexOutOfRangeException, and because it is outside the try,
            // that exception reaches the caller.
            return ds.Tables[0].Rows[0]["APPID"].ToString();
        }
        /// <summary>
        /// Inserts one approval_pdf row linking a stored file to an app id, using parameters for
        /// every value. The type and content type are fixed constants, so a call with filename
        /// "scan.pdf" is still recorded as "Attach Proof" with the Excel content type. Each call
        /// adds a new row, and nothing here checks for an existing one.
        /// </summary>
        public void InsertApFile(string appid, string datapath, string filelink, string filename)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string query = "insert into approval_pdf(app_id,type,filename,contenttype,DataPath,FileLink) values(@app_id,@type,@filename,@contenttype,@DataPath,@FileLink)";
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = sqlcon;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@app_id", appid);
                    cmd.Parameters.AddWithValue("@type", "Attach Proof");
                    cmd.Parameters.AddWithValue("@filename", filename);
                    cmd.Parameters.AddWithValue("@contenttype", "application/vnd.ms-excel");
                    cmd.Parameters.AddWithValue("@DataPath", datapath);
                    cmd.Parameters.AddWithValue("@FileLink", filelink);
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Runs the caller's SQL text on TravelsMAIN and returns only the first result set. If the
        /// statement produces no result set, as an UPDATE does, or if Fill fails, the method
        /// returns the new empty DataTable instead.
        /// </summary>
        public DataTable GetBlivseries(string Query)
        {
            string constr = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            // Example: text with two SELECT statements fills Tables[0] and Tables[1], and only
            // Tables[0] comes back, while any further tables are dropped.
            if (ds.Tables.Count > 0)
                return ds.Tables[0];
            else
                return dt;
        }
        /// <summary>
        /// Same as GetBlivseries, but it runs against InsuranceCon: first result set, or an empty
        /// DataTable when none was loaded.
        /// </summary>
        public DataTable GetBlivseriesins(string Query)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            if (ds.Tables.Count > 0)
                return ds.Tables[0];
            else
                return dt;
        }
        /// <summary>
        /// Runs the caller's SQL text on InsuranceCon with no catch, so a bad statement raises a
        /// SqlException at ExecuteNonQuery, and the using blocks still close the connection.
        /// </summary>
        public void UpdateBillseries(string Query)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(Query))
                {
                    cmd.Connection = sqlcon;
                    cmd.CommandType = CommandType.Text;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Runs the caller's SQL text on a database chosen by the Server argument. A null Server
        /// throws NullReferenceException at ToUpper before any connection is made.
        /// </summary>
        public void UpdateCommon(string Query, string Server)
        {
            string constr = "";
            // The comparison is made on the upper-cased name, so "dlf" or "Dlf" selects DLFServer
            // and "Cloud2" selects TravelsAPI. Every other value, including an empty string, falls
            // through to CommonDB_For_UI.
            if (Server.ToUpper() == "DLF")
                constr = ConfigurationManager.ConnectionStrings["DLFServer"].ConnectionString;
            else if (Server.ToUpper() == "CLOUD2")
                constr = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
            else
                constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(Query))
                {
                    cmd.Connection = sqlcon;
                    cmd.CommandType = CommandType.Text;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Returns all result sets of CreateIDModuleWise on CommonDB_For_UI for an integer module
        /// ID, which is sent as an Int parameter. Errors are swallowed, and the DataSet is returned
        /// as it stands.
        /// </summary>
        public DataSet CreateIDModuleWise(int ModuleID)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CreateIDModuleWise"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            return ds;
        }

        /// <summary>
        /// Loads the TabViewFields rows of one module that have IsCardApply=1. Fill loads the first
        /// result set straight into a DataTable, so a failure returns an empty table with no
        /// columns instead of throwing.
        /// </summary>
        public DataTable GetCardData(int ModuleID)
        {
            // The three-part name ties the query to the CommonDB_For_UI database by name, whatever
            // the connection's default database is.
            string Query = "select * from  CommonDB_For_UI.DBO.TabViewFields  where IsCardApply=1 and ModuleID=@ModuleID";
            DataTable dt = new DataTable();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            return dt;

        }
        /// <summary>
        /// Sends the database, table, column and record id as four plain string parameters to
        /// GetCloud2Data on TravelsAPI and returns its result sets. This method does not check the
        /// names; the procedure receives them exactly as the caller gave them.
        /// </summary>
        public DataSet GetDataFromCloud2(string Dbname, string Tabname, string Colname, string RecordID)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetCloud2Data"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Dbname", Dbname);
                        cmd.Parameters.AddWithValue("@Tabname", Tabname);
                        cmd.Parameters.AddWithValue("@Colname", Colname);
                        cmd.Parameters.AddWithValue("@RecordID", RecordID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            return ds;
        }

        /// <summary>
        /// Returns the first result set of GetGSTRTOKEN on InsuranceCon for a GST number. Errors
        /// during Fill are swallowed by the catch.
        /// </summary>
        public DataTable GetGSTRTOKEN(string gstnum)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetGSTRTOKEN"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@gstnum", gstnum);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex) { }
                finally { con.Close(); }
            }
            // If Fill loaded no table, Tables[0] throws IndexOutOfRangeException here, outside the
            // try, so that exception reaches the caller.
            return ds.Tables[0];
        }
        /// <summary>
        /// Returns the Email_SMSFields rows for a module from CommonDB_For_UI. The table name is
        /// unqualified, so it resolves in the connection's default database. A failed Fill leaves
        /// no table, and the Tables[0] access below then throws.
        /// </summary>
        public DataTable GetFieldsForSMSEmail(int ModuleID)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    string Query = "select * from Email_SMSFields where Moduleid=@Moduleid";
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Moduleid", ModuleID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        public DataTable GetFieldsVisibility(int ModuleID, int FieldID, string FieldValue)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    string Query = "GetFieldsVisibility";
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", ModuleID);
                        cmd.Parameters.AddWithValue("@Value", FieldValue);
                        cmd.Parameters.AddWithValue("@MainID", FieldID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        public void UpdateDigilockerID(string ID, string Aadharnum)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateDropboxID"))
                {
                    cmd.Connection = sqlcon;
                    cmd.Parameters.AddWithValue("@DigilockerID", ID);
                    cmd.Parameters.AddWithValue("@Aadharnum", Aadharnum);
                    cmd.CommandType = CommandType.StoredProcedure;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Looks up DropboxDocReq by refno and returns its aadharnum column under the name userid.
        /// No match gives an empty table, and several rows with the same refno give several rows. A
        /// failed Fill leaves no table, and the Tables[0] access then throws.
        /// </summary>
        public DataTable GetUseridIDbyDigilockerid(string Digilockerid)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    string Query = "select aadharnum as userid from DropboxDocReq where refno=@DigilockerID";
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@DigilockerID", Digilockerid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        /// <summary>
        /// Adds one Digilockerdocs row on InsuranceCon with a creation stamp made here. Repeated
        /// calls for the same user and document add duplicate rows, because nothing in this method
        /// checks for an existing one.
        /// </summary>
        public void InsertDigilockerDocs(string Userid, string Docname, string Filepath, int FinalStatus)
        {
            string Query = "insert into Digilockerdocs(Userid,Docname,Createdon,Filepath,FinalStatus) values(@Userid,@Docname,@Createdon,@Filepath,@FinalStatus)";
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(Query))
                {
                    cmd.Connection = sqlcon;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Docname", Docname);
                    // Local time with a 24-hour clock and a fixed part order, sent as a string
                    // that the server converts to the column's type.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@Filepath", Filepath);
                    cmd.Parameters.AddWithValue("@FinalStatus", FinalStatus);
                    cmd.CommandType = CommandType.Text;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Lists only the document names whose FinalStatus is 1 for the user. Rows inserted with
        /// any other status stay hidden until UpdateDigilockerdocstatus sets them to 1.
        /// </summary>
        public DataTable GetDigilockerDocstatus(string Userid)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    string Query = "select Docname from Digilockerdocs where Userid=@Userid and Finalstatus=1";
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        /// <summary>
        /// Sets FinalStatus on every Digilockerdocs row of the user, not on a single document.
        /// Example: a user with three rows inserted at 0 and updated to 1 will then have all three
        /// names returned by GetDigilockerDocstatus.
        /// </summary>
        public void UpdateDigilockerdocstatus(string Userid, int FinalStatus)
        {
            string Query = "update Digilockerdocs set FinalStatus=@FinalStatus where Userid=@Userid";
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(Query))
                {
                    cmd.Connection = sqlcon;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@FinalStatus", FinalStatus);
                    cmd.CommandType = CommandType.Text;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Returns the first result set of GetUploadFiles for a record and module. Only module 340
        /// reads from the Forex connection string, and every other module ID uses CommonDB_For_UI.
        /// The same procedure name is called on whichever database is chosen.
        /// </summary>
        public DataTable GetUploadFiles(string Recordid, int Moduleid)
        {
            DataSet ds = new DataSet();
            string constr = "";
            if (Moduleid == 340)
                constr = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            else
                constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetUploadFiles"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Recordid", Recordid);
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        /// <summary>
        /// Returns every TabViewFields row for a module, with no filter on IsCardApply, unlike
        /// GetCardData. The module ID is passed as a string and is converted on the server. A
        /// failed Fill leaves no table, and the Tables[0] access then throws.
        /// </summary>
        public DataTable CheckTabField(string Moduleid)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    string Query = "select * from TabViewFields where ModuleID=@Moduleid";
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                        {
                            adp.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                finally
                {
                    con.Close();
                }
            }
            return ds.Tables[0];
        }
        /// <summary>
        /// Saves the screen, PDF and search layout of one field through UpdateFieldPropertyV2 on
        /// CommonDB_For_UI, with no catch, so procedure errors reach the caller.
        /// </summary>
        public void UpdateFieldProperty(int Moduleid, int FieldID, string Rownum, string Colnum, string Height, string Width, string Zindex, string PDFRownum, string PDFColnum, bool IsPDFCol, string Userid,string Searchrownum,string searchcolnum,string searchheight,string searchwidth,bool IsSearchcol)
        {
            // A null argument given to AddWithValue is not sent to the server, so these five
            // screen values are replaced with "0" first. Example: Height null and Width "120" are
            // sent as "0" and "120". The PDF and search values are passed on as given.
            if (Height == null)
                Height = "0";
            if (Width == null)
                Width = "0";
            if (Zindex == null)
                Zindex = "0";
            if (Rownum == null)
                Rownum = "0";
            if (Colnum == null)
                Colnum = "0";
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateFieldPropertyV2"))
                {
                    cmd.Connection = sqlcon;
                    cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                    cmd.Parameters.AddWithValue("@FieldID", FieldID);
                    cmd.Parameters.AddWithValue("@Rownum", Rownum);
                    cmd.Parameters.AddWithValue("@Colnum", Colnum);
                    cmd.Parameters.AddWithValue("@Height", Height);
                    cmd.Parameters.AddWithValue("@Width", Width);
                    cmd.Parameters.AddWithValue("@zindex", Zindex);
                    cmd.Parameters.AddWithValue("@PDFRownum", PDFRownum);
                    cmd.Parameters.AddWithValue("@PDFColnum", PDFColnum);
                    // Booleans are inferred as bit. IsSearchcol goes out under the name @IsSearch,
                    // and the search row, column and size are added after Userid.
                    cmd.Parameters.AddWithValue("@IsPDFCol", IsPDFCol);
                    cmd.Parameters.AddWithValue("@IsSearch", IsSearchcol);
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Searchrownum", Searchrownum);
                    cmd.Parameters.AddWithValue("@Searchcolnum", searchcolnum);
                    cmd.Parameters.AddWithValue("@SearchHeight", searchheight);
                    cmd.Parameters.AddWithValue("@SearchWidth", searchwidth);
                    cmd.CommandType = CommandType.StoredProcedure;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// Saves only the PDF row, column, height and width of one field through
        /// UpdateFieldPropertyPDF. Null strings are not replaced here the way UpdateFieldProperty
        /// replaces them, and errors reach the caller.
        /// </summary>
        public void UpdateFieldPropertyPDF(int Moduleid, int FieldID, string PDFRownum, string PDFColnum, string PDFHeight, string PDFWidth)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection sqlcon = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateFieldPropertyPDF"))
                {
                    cmd.Connection = sqlcon;
                    cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                    cmd.Parameters.AddWithValue("@FieldID", FieldID);
                    cmd.Parameters.AddWithValue("@PDFRownum", PDFRownum);
                    cmd.Parameters.AddWithValue("@PDFColnum", PDFColnum);
                    cmd.Parameters.AddWithValue("@PDFHeight", PDFHeight);
                    cmd.Parameters.AddWithValue("@PDFWidth", PDFWidth);
                    cmd.CommandType = CommandType.StoredProcedure;
                    sqlcon.Open();
                    cmd.ExecuteNonQuery();
                    sqlcon.Close();
                }
            }
        }
    }
}
