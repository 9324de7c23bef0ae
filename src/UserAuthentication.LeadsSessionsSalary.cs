/*
 * Data-access methods on the partial class UserAuthentication. They cover lead searching across
 * booking, insurance and call tables, login and session records, file-upload logging, and salary
 * and attendance data. Each method reads a named connection string from the configuration file,
 * opens its own SqlConnection, runs one stored procedure or text command, and disposes everything
 * before returning, so the methods share no state and need no call order. Most read methods
 * swallow any exception and return the DataSet or DataTable as it stands. Every method that
 * returns void lets the exception reach its caller. A few methods choose the database from a
 * module id before connecting.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
namespace AdminPanelAPI
{
    public partial class UserAuthentication :IDisposable
    {
        /// <summary>
        /// Builds one of several fixed SQL texts from moduleid and from which of Record and the
        /// period bounds are present, then fills a single DataTable from the "outbound" or
        /// "TravelsAPI" database.
        /// </summary>
        public DataTable SearchLead(string Record, int moduleid,string periodfrm,string periodto)
        {
            // Null bounds become empty strings so that the ToUpper calls below cannot throw, and
            // so that an empty string means "no period" throughout.
            if (periodfrm == null) periodfrm = "";
            if (periodto == null) periodto = "";
            // The ordinal, case-sensitive Contains overrides any passed moduleid with 334, which
            // routes the search to the insurance approvals query. For example, Record "XAP9" with
            // moduleid 290 searches approvals, while "ap9" does not. The override happens before
            // the connection choice, so these searches still use "outbound".
            if (Record != null && Record.Contains("AP")) moduleid = 334;
            string query = "";

            // The bound is compared against the literal text "Invalid date" with both sides
            // upper-cased, so "invalid DATE" is also cleared to empty and treated as an absent
            // bound.
            if(periodfrm.ToUpper()== "Invalid date".ToUpper())
            {
                periodfrm = "";
            }
            if (periodto.ToUpper() == "Invalid date".ToUpper())
            {
                periodto = "";
            }
                
            // Each module branch has three forms, selected only by periodfrm and Record. With an
            // empty periodfrm, the query matches on the record alone and ignores periodto. With a
            // periodfrm but an empty Record, it filters only by date range. With both, it filters
            // by both. Any moduleid not listed falls through to the call_data query, which matches
            // record_id or phone1 exactly, or Vehicleno ending with Record. For example, "1234"
            // matches "XY1234".
            if (moduleid==290) {
                if (periodfrm == null || periodfrm == "")
                    query = "select * from PTS_B2B.dbo.HotelBookings where Type='mis' and BookingRefno=@phone1 order by BillDate desc ";
                else if (Record == null || Record == "")
                    query = "select * from PTS_B2B.dbo.HotelBookings where billdate between @from and @to and Type='mis' order by BillDate desc ";
                else
                    query = "select * from PTS_B2B.dbo.HotelBookings where billdate between @from and @to and Type='mis' and BookingRefno=@phone1 order by BillDate desc ";
            } 
            else if (moduleid == 292|| moduleid == 298) {
                // Modules 292 and 298 share one flight-header query, and Record may be either the
                // booking reference or the header id.
                if (periodfrm == null || periodfrm == "")
                    query = "select * from PTS_B2B.dbo.T_FLT_Header where BookingRefno=@phone1 or FLT_HeaderID=@phone1 order by Bill_Date desc ";
                else if (Record == null || Record == "")
                    query = "select * from PTS_B2B.dbo.T_FLT_Header where bill_date between @from and @to  order by Bill_Date desc ";
                else
                    query = "select * from PTS_B2B.dbo.T_FLT_Header where bill_date between @from and @to and (BookingRefno=@phone1 or FLT_HeaderID=@phone1) order by Bill_Date desc ";
            }
            else if(moduleid==291 || moduleid ==334) {
                // The approvals queries add MainCol (a copy of app_id) and a constant Moduleid
                // column of 334. Rows found under moduleid 291 therefore also report 334.
                if (periodfrm == null || periodfrm == "")
                    query = "select *,app_id as MainCol,334 as Moduleid from insurance.dbo.approvals where (app_id=@phone1 or payment_type=@phone1 or sub_drpdwn=@phone1 or label1=@phone1) order by due_date desc ";
                else if (Record == null || Record == "")
                    query = "select *,app_id as MainCol,334 as Moduleid  from insurance.dbo.approvals where due_date between @from and @to order by due_date desc ";
                else
                    query = "select *,app_id as MainCol,334 as Moduleid  from insurance.dbo.approvals where due_date between @from and @to and (app_id=@phone1 or payment_type=@phone1 or sub_drpdwn=@phone1 or label1=@phone1) order by due_date desc ";
            }
            else if(moduleid==301)
            {
                // Every 301 form returns at most one row from the booking tables joined with
                // addons, fares and passengers. All three forms filter by EnquiryNo or airlinepnr.
                // The dated forms also restrict BookingDate to the range.
                if (periodfrm == null || periodfrm == "")
                    query = "SELECT top(1)* FROM BookingDetails bk left JOIN BookingDetailsAddons addon ON bk.EnquiryNo = addon.EnquiryNo " +
                    "left JOIN BookingDetailsFare fare ON bk.EnquiryNo = fare.EnquiryNo left JOIN BookingDetailsPax pax ON bk.EnquiryNo = pax.EnquiryNo WHERE (bk.EnquiryNo = @phone1 or bk.airlinepnr=@phone1)";
                else if (Record == null || Record == "")
                    query = "SELECT top(1)* FROM BookingDetails bk left JOIN BookingDetailsAddons addon ON bk.EnquiryNo = addon.EnquiryNo " +
                    "left JOIN BookingDetailsFare fare ON bk.EnquiryNo = fare.EnquiryNo left JOIN BookingDetailsPax pax ON bk.EnquiryNo = pax.EnquiryNo WHERE bk.BookingDate between @from and @to and (bk.EnquiryNo = @phone1 or bk.airlinepnr=@phone1)";
                else
                    query = "SELECT top(1)* FROM BookingDetails bk left JOIN BookingDetailsAddons addon ON bk.EnquiryNo = addon.EnquiryNo " +
                    "left JOIN BookingDetailsFare fare ON bk.EnquiryNo = fare.EnquiryNo left JOIN BookingDetailsPax pax ON bk.EnquiryNo = pax.EnquiryNo WHERE bk.BookingDate between @from and @to and (bk.EnquiryNo = @phone1 or bk.airlinepnr=@phone1)";
            }
            else
                query = "select record_id as Record_ID,caller_name,cust_name,lead_type,status,lastupdatedate from call_data where record_id=@phone1 or phone1=@phone1 or Vehicleno like '%'+@phone1";
            DataTable dt = new DataTable();
            string strConnString = "";
            // Only module 301 reads from the "TravelsAPI" database. Every other module id,
            // including 334 set by the override above, reads from "outbound".
            if (moduleid == 301) 
             strConnString = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
            else 
                strConnString = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                // Any failure in building, connecting or filling is swallowed here. The caller
                // gets dt with whatever rows Fill loaded before the error, which is none if the
                // connection or the query fails to start.
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        // All three parameters are added whatever query was chosen, even when the
                        // text uses only @phone1. Record is bound unchanged, so unlike the period
                        // bounds it is not converted from null.
                        cmd.Parameters.AddWithValue("@phone1", Record);
                        cmd.Parameters.AddWithValue("@from", periodfrm);
                        cmd.Parameters.AddWithValue("@to", periodto);
                        // A timeout of 0 makes the command wait without limit for the search to
                        // finish.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            // Fill opens the closed connection itself and closes it again when
                            // done, which is why no explicit Open is needed.
                            sda.Fill(dt);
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

        /// <summary>
        /// Delegates the whole search to the stored procedure SearchLeadV2, passing the same record
        /// and period values plus the module id. Every result set the procedure returns is kept as
        /// a separate table in the returned DataSet.
        /// </summary>
        public DataSet SearchLeadv2(string Record, int moduleid, string periodfrm, string periodto)
        {
            string query = "SearchLeadV2";
            DataSet dt = new DataSet();
            string strConnString = "";
            // Module 340 reads from the "Forex" database. Every other module id reads from
            // "CommonDB_For_UI", and the procedure receives the module id to tell them apart.
            if (moduleid == 340)  
                strConnString = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString; 
            else 
                strConnString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Unlike SearchLead, no null or "Invalid date" handling happens here. The
                        // inputs reach the procedure exactly as received.
                        cmd.Parameters.AddWithValue("@phone1", Record);
                        cmd.Parameters.AddWithValue("@from", periodfrm);
                        cmd.Parameters.AddWithValue("@to", periodto);
                        cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            // Fill names the tables Table, Table1 and so on, in the order the
                            // procedure emits them. Callers index them by that order.
                            sda.Fill(dt);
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

        /// <summary>
        /// Runs SearchLeadv2_OtherData for a module and user against "CommonDB_For_UI" on every
        /// call, returning all result sets. Errors are swallowed, so the caller receives an empty
        /// DataSet.
        /// </summary>
        public DataSet SearchLeadv2_OtherData(int moduleid, string userid)
        {
            string query = "SearchLeadv2_OtherData";
            DataSet dt = new DataSet();
            string strConnString = "";
 
                strConnString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                        cmd.Parameters.AddWithValue("@Userid", userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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

        /// <summary>
        /// Fetches FAQ data through GetFaq on "outbound". Calling with no argument sends a module
        /// id of 0.
        /// </summary>
        public DataSet DisplayFaq(int moduleid=0)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {          
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetFaq"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", moduleid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        public DataTable GetLeadnumber(string Query, string Recordno)
        {
            DataTable dt = new DataTable();
            string strConnString = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@recordid", Recordno);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Returns the result sets of GetSideDrawerData for a user, module and field from
        /// "CommonDB_For_UI". Parameters are added by name, so their order here does not matter to
        /// the procedure.
        /// </summary>
        public DataSet  GetSideDrawerData(string Userid, int ModuleID,int FieldID)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetSideDrawerData"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@FieldID", FieldID);
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        public DataSet GetEmailViewTagsMapping(string EmailID)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetEmailViewTagsMapping"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", EmailID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Module and field ids are taken as strings and bound as string parameters. Any conversion
        /// to numbers is left to GetDynamicJsonField on the server.
        /// </summary>
        public DataTable GetDynamicJsonField(string ModuleID, string Fieldid)
        {
            DataTable dt = new DataTable();
            string strConnString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDynamicJsonField"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", ModuleID);
                        cmd.Parameters.AddWithValue("@FieldID", Fieldid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Writes one mapping row through ClientMapping on "InsuranceTESTAPI". There is no try
        /// block, so connection and procedure errors propagate to the caller.
        /// </summary>
        public void ClientMapping(string Userid, string Type)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceTESTAPI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand("ClientMapping"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Type", Type);
                    // The entry time is the server's local clock, formatted as text in 24-hour
                    // form. For example, 2:05:09 PM is sent with the time part "14:05:09".
                    cmd.Parameters.AddWithValue("@EntryTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Same call shape as ClientMapping, but runs the ClientMapping1 procedure on
        /// "InsuranceCon" instead of the test connection.
        /// </summary>
        public void ClientMapping1(string Userid, string Type)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                                                                                           
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand("ClientMapping1"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Type", Type);
                    cmd.Parameters.AddWithValue("@EntryTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Records metadata for an uploaded file through InsertUploadFile. The database is chosen
        /// from the module id string before the command is built, and errors propagate to the
        /// caller.
        /// </summary>
        public void InsertUploadFile(string Userid,string FileType,string Filename,string Recordid,string DataPath,string Filelink
            ,string Moduleid)
        {
            string strConnString = "";
            // The match is an exact string comparison. Only "340" selects "Forex", and values such
            // as " 340" or "0340" go to "CommonDB_For_UI".
            if (Moduleid == "340") 
                 strConnString = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString; 
            else 
                strConnString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            
            // A null file type defaults to "Uploaded File". An empty string is kept and sent as it
            // is.
            if (FileType == null) FileType = "Uploaded File";
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand("InsertUploadFile"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@FileType", FileType);
                    cmd.Parameters.AddWithValue("@EntryTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@RecordID", Recordid);
                    cmd.Parameters.AddWithValue("@Filename", Filename);
                    cmd.Parameters.AddWithValue("@DataPath", DataPath);
                    cmd.Parameters.AddWithValue("@FileLink", Filelink);
                    cmd.Parameters.AddWithValue("@ModuleId", Moduleid);
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Stores a login record with its token, client details and computed expiry through
        /// Get_SaveLoginLogs on "InsuranceCon". It returns whatever result sets the procedure
        /// produces, or an empty DataSet if anything fails.
        /// </summary>
        public DataSet Get_SaveLoginLogs(string Userid,string Token, string IpAddress, string Browser,string OriginURL,string PlaformUsed,bool IsMobile,int seconds,string BrowserVersion,string UserAgent,string sessionid)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    string expiretime;
                    // Expiry is the current local time plus seconds. For example, seconds = 3600
                    // gives an expiry one hour after the moment of this call, and a negative value
                    // gives a time already past.
                    DateTime ss = DateTime.Now;
                    ss = ss.AddSeconds(seconds);
                    expiretime = ss.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SqlCommand cmd = new SqlCommand("Get_SaveLoginLogs"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@Token", Token);
                        // CreationDate reads the clock a second time, so it can be a few
                        // milliseconds later than the base used for ExpireDate.
                        cmd.Parameters.AddWithValue("@CreationDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@IpAddress", IpAddress);
                        cmd.Parameters.AddWithValue("@Browser", Browser);
                        cmd.Parameters.AddWithValue("@OriginURL", OriginURL);
                        cmd.Parameters.AddWithValue("@PlaformUsed", PlaformUsed);
                        cmd.Parameters.AddWithValue("@IsMobile", IsMobile);
                        cmd.Parameters.AddWithValue("@ExpireDate", expiretime);
                        cmd.Parameters.AddWithValue("@BrowserVersion", BrowserVersion);
                        cmd.Parameters.AddWithValue("@UserAgent", UserAgent);
                        cmd.Parameters.AddWithValue("@SessionID", sessionid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Returns the file types that GetFileTypes lists for the given input type, from
        /// "InsuranceCon".
        /// </summary>
        public DataSet GetFileTypes(string Inputtype)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetFileTypes"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@InputType", Inputtype);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Passes the token and user id to the checksession procedure on "InsuranceCon" and returns
        /// its result sets unchanged. Deciding whether the session is valid from those rows is left
        /// to the caller.
        /// </summary>
        public DataSet checksession(string token,string userid)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("checksession"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", userid);
                        cmd.Parameters.AddWithValue("@token", token);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Runs caller-supplied SQL text on "InsuranceCon" with no parameters and returns only the
        /// first table filled. Any further result sets are dropped.
        /// </summary>
        public DataTable GetStaffDataSalary(string Query)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {

                }
                con.Close();

            }
            return dt.Tables[0];
        }
        /// <summary>
        /// Calls DisableSalary on "InsuranceCon" for one period string. Errors propagate, and
        /// nothing is returned to show how many rows changed.
        /// </summary>
        public void DisableSalary(string Period)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand("DisableSalary"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Period", Period);
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }

        }
        /// <summary>
        /// Saves one employee's salary row through SaveSalarySheet. Every amount and count is
        /// passed as a string, so parsing and validation happen in the procedure. Errors propagate
        /// to the caller.
        /// </summary>
        public void SaveSalarySheet(string Employeename,string SalaryType,string Days,string WDays, string LoginDays,string LateEntryDays,string LoginTime,string MiscTime,
            string Gross,string Basic,string HRA,string Conv,string Advance,string bonus,string Payable,string Userid,string Accountno,string Bank,string Branch,
            string IFSCCode,string Company,string Period,string Createdby,string TDS,string ESI,string PF)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand("SaveSalarySheet"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Employeename", Employeename);
                    cmd.Parameters.AddWithValue("@SalaryType", SalaryType);
                    cmd.Parameters.AddWithValue("@Days", Days);
                    cmd.Parameters.AddWithValue("@WDays", WDays);
                    cmd.Parameters.AddWithValue("@LoginDays", LoginDays);
                    cmd.Parameters.AddWithValue("@LateEntryDays", LateEntryDays);
                    cmd.Parameters.AddWithValue("@LoginTime", LoginTime);
                    cmd.Parameters.AddWithValue("@MiscTime", MiscTime);
                    cmd.Parameters.AddWithValue("@Gross", Gross);
                    cmd.Parameters.AddWithValue("@Basic", Basic);
                    cmd.Parameters.AddWithValue("@HRA", HRA);
                    cmd.Parameters.AddWithValue("@Conv", Conv);
                    cmd.Parameters.AddWithValue("@Advance", Advance);
                    cmd.Parameters.AddWithValue("@bonus", bonus);
                    cmd.Parameters.AddWithValue("@Payable", Payable);
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Accountno", Accountno);
                    cmd.Parameters.AddWithValue("@Bank", Bank);
                    cmd.Parameters.AddWithValue("@Branch", Branch);
                    cmd.Parameters.AddWithValue("@IFSCCode", IFSCCode);
                    cmd.Parameters.AddWithValue("@Company", Company);
                    cmd.Parameters.AddWithValue("@Period", Period);
                    cmd.Parameters.AddWithValue("@Createdby", Createdby);
                    // Createdon is stamped here from the local clock in the same fixed format as
                    // the other entry times, rather than being taken from the caller.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@TDS", TDS);
                    cmd.Parameters.AddWithValue("@ESI", ESI);
                    cmd.Parameters.AddWithValue("@PF", PF);
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        public DataSet GetattandanceData(string Userid,string FromDate,string Todate)
        {
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("Getattendancedata"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@periodfrm", FromDate);
                        cmd.Parameters.AddWithValue("@periodto", Todate);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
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
        /// <summary>
        /// Counts holiday rows between two dates on "InsuranceCon" and returns a table with one row
        /// and one column named cnt.
        /// </summary>
        public DataTable gethoildays(string stdate,string enddate)
        {
            // BETWEEN includes both ends. Passing the same day as stdate and enddate counts the
            // holidays recorded on that day.
            string query = "select count(*) as cnt from holidays where holidaydate between @stdate and @enddate";
            DataSet dt = new DataSet();
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@stdate", stdate);
                        cmd.Parameters.AddWithValue("@enddate", enddate);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
                        }
                    }
                }
                catch (Exception)
                {

                }
                con.Close();

            }
            // Only the first table is returned, which holds the single count row when the query
            // succeeds.
            return dt.Tables[0];
        }
        /// <summary>
        /// Marks a login token inactive by setting Isactive to 0 on every LoginTokenLogs row
        /// matching both userid and token.
        /// </summary>
        public void Logout(string token,string userid)
        {
            string strConnString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string query = "";
            // If no row matches the pair, the update changes nothing and raises no error.
            // Connection and SQL errors are not caught and reach the caller.
            query = "Update LoginTokenLogs set Isactive=0 where userid=@Userid and token=@token";
            using (SqlConnection con = new SqlConnection(strConnString))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Userid", userid);
                    cmd.Parameters.AddWithValue("@token", token);
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }

        }
        /// <summary>
        /// Posts one voucher row through InsertB2BVoucher on "CLOUD". Every value arrives as a
        /// string and is bound unchanged, apart from three fields this method sets itself.
        /// </summary>
        public void InsertB2BVoucher(string payid, string Userid, string type, string amt, string date, string vouchno, string narration, string appid, string subledcode,
            string headcode, string vcdrcr, string company, string transid, string headname, string subledname)
        {
          try
            {
                string cs31 = ConfigurationManager.ConnectionStrings["CLOUD"].ConnectionString;
                using (SqlConnection con = new SqlConnection(cs31))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand("InsertB2BVoucher"))
                        {
                            cmd.Connection = con;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.AddWithValue("@payid", payid);
                            cmd.Parameters.AddWithValue("@Userid", Userid);
                            cmd.Parameters.AddWithValue("@type", type);
                            cmd.Parameters.AddWithValue("@amt", amt);
                            cmd.Parameters.AddWithValue("@date", date);
                            cmd.Parameters.AddWithValue("@vouchno", vouchno);
                            cmd.Parameters.AddWithValue("@narration", narration);
                            // Unlike the other entry times in this class, this uses the default
                            // ToString of the current culture, so the text format follows the
                            // server's regional settings.
                            cmd.Parameters.AddWithValue("@entrydate", DateTime.Now.ToString());
                            // Status is always sent as "APPROVED" and verifystatus as "PENDING",
                            // whatever the caller passes.
                            cmd.Parameters.AddWithValue("@status", "APPROVED");
                            cmd.Parameters.AddWithValue("@appid", appid);
                            cmd.Parameters.AddWithValue("@subledcode", subledcode);
                            cmd.Parameters.AddWithValue("@headcode", headcode);
                            cmd.Parameters.AddWithValue("@vcdrcr", vcdrcr);
                            cmd.Parameters.AddWithValue("@company", company);
                            cmd.Parameters.AddWithValue("@transid", transid);
                            cmd.Parameters.AddWithValue("@headname", headname);
                            cmd.Parameters.AddWithValue("@subledname", subledname);
                            cmd.Parameters.AddWithValue("@verifystatus", "PENDING");
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // On failure the connection is closed before the bare throw rethrows the
                        // same exception with its stack trace intact.
                        con.Close();
                        throw;
                    }
                }
            }
            catch (Exception)
            {
                // The outer handler rethrows again without changing anything, so the caller sees
                // the original exception from either the configuration lookup or the command.
                throw;
            }
        }
    }
  }
