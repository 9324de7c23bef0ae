/*
 * Runs stored procedures and raw SQL text against SQL Server for an admin panel API. Each public
 * method reads a named connection string from the application configuration, opens its own
 * SqlConnection inside a using block, runs one command, and returns a DataTable, DataSet, status
 * string or Base64 text. No state is shared between calls, so the methods can be called in any
 * order. ValidateUser is the only method that calls another: it turns the first row from
 * GetLogininfo into a tilde-joined string. Some methods catch every exception and return an empty
 * result, while others let SqlClient exceptions reach the caller.
 */
using AdminPanelAPI.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Returns "usertype~Firstname~LastName~Mobile" built from the first row GetLogininfo
        /// returns, or the literal "false" when there is no row. For example, a row with usertype
        /// "admin", Firstname "F", LastName "L" and Mobile "123" gives "admin~F~L~123". A DBNull
        /// column becomes an empty segment, so a missing LastName gives "admin~F~~123". A value
        /// that itself contains '~' adds an extra segment for anyone who splits the result on that
        /// character.
        /// </summary>
        public string ValidateUser(string username, string password)
        {
            DataTable dataTable = new DataTable();
            dataTable.Reset();
            // GetLogininfo swallows its own exceptions, so a database or connection failure
            // reaches this point as an empty table and the method returns "false", the same as for
            // wrong credentials.
            dataTable = GetLogininfo(username, password);
            // Only row 0 is read. If the procedure returns more than one row for the same
            // credentials, the extra rows are ignored.
            if (dataTable.Rows.Count > 0)
            {
                // The '~' separators are chars, and string + char concatenation yields a string.
                // The column names must match the procedure's result columns, or DataRow indexing
                // throws ArgumentException to the caller.
                return dataTable.Rows[0]["usertype"].ToString() + '~' + dataTable.Rows[0]["Firstname"].ToString() + '~' + dataTable.Rows[0]["LastName"].ToString() + '~' + dataTable.Rows[0]["Mobile"].ToString();
            }
            else
                return "false";
        }

        /// <summary>
        /// The body is empty because the class holds no fields. Every connection, command and
        /// adapter is created and disposed inside the method that uses it.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Runs GetSTAFFloginInfoByUseridPass with the user id and password exactly as received.
        /// Any exception inside the try is caught and discarded, and dt1 is returned as it stands,
        /// with no rows if the failure came before any were read.
        /// </summary>
        public DataTable GetLogininfo(string Userid, string Password)
        {
            DataTable dt1 = new DataTable();
            // If the "InsuranceCon" entry is missing, the indexer returns null and
            // .ConnectionString throws a NullReferenceException. That happens outside the try, so
            // it reaches the caller instead of being swallowed.
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetSTAFFloginInfoByUseridPass"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@Password", Password);
                        // A CommandTimeout of 0 tells SqlClient to wait without limit, so a slow
                        // procedure blocks the calling request until it finishes.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // SqlDataAdapter.Fill opens the closed connection itself and closes it
                            // again afterwards, which is why no con.Open appears in the
                            // adapter-based methods.
                            da.Fill(dt1);
                        }
                    }

                }
                catch (Exception)
                {
                }
                // Dispose at the end of the using block also closes the connection, so this call
                // changes nothing when the connection is already closed.
                con.Close();
            }
            return dt1;
        }
        public DataTable GetUserinfo(string Userid)
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetStaffInfoByUseridPass"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt1);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Fills a DataSet instead of a DataTable, so each result set the procedure returns becomes
        /// its own table, named Table, Table1 and so on in order. Exceptions are swallowed, and
        /// whatever tables were filled before a failure are returned.
        /// </summary>
        public DataSet GetUserDetails(string Userid)
        {
            DataSet dt1 = new DataSet();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetUserDetails"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt1);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Calls a procedure with the same name as GetUserDetails, but through the
        /// "CommonDB_For_UI" connection string. The result therefore depends on that database's
        /// version of GetUserDetails.
        /// </summary>
        public DataSet GetUserDetails1(string Userid)
        {
            DataSet dt1 = new DataSet();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetUserDetails"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt1);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Runs GetDashboardStaff1 for one user against "InsuranceCon". Errors are swallowed and
        /// come back as an empty or partly filled table.
        /// </summary>
        public DataTable GetDashBoardinfo(string Userid)
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDashboardStaff1"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt1);
                        }
                    }

                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Queries GetChartData over a window running from one year before now up to today on the
        /// server's local clock, both sent as yyyy-MM-dd text. For example, a call on 15 March of
        /// year Y sends StartDate (Y-1)-03-15 and Enddate Y-03-15. This method has no try/catch, so
        /// SQL errors propagate to the caller.
        /// </summary>
        public DataTable GetChartData(string Userid)
        {
            string StartDate = "";
            string EndDate = "";
            // DateTime.AddYears(-1) on 29 February lands on 28 February of the previous year,
            // because that year has no 29th.
            StartDate = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
            EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            DataTable dt1 = new DataTable();

            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetChartData"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@StartDate", StartDate);
                    cmd.Parameters.AddWithValue("@Enddate", EndDate);
                    cmd.CommandTimeout = 0;
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;

        }

        /// <summary>
        /// Uses the same one-year window and parameter names as GetChartData, but runs the
        /// GetPieChartData procedure. Exceptions also propagate to the caller here.
        /// </summary>
        public DataTable GetPieChartData(string Userid)
        {
            string StartDate = "";
            string EndDate = "";
            StartDate = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd");
            EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            DataTable dt1 = new DataTable();

            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetPieChartData"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@StartDate", StartDate);
                    cmd.Parameters.AddWithValue("@Enddate", EndDate);
                    cmd.CommandTimeout = 0;
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Passes the caller's Type, startdate and enddate strings through unchanged. Their format
        /// is whatever the caller sends and the procedure accepts, because nothing here parses or
        /// validates them.
        /// </summary>
        public DataTable GetPolicyReportsData(string Userid, string Type, string startdate, string enddate)
        {

            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetPolicyReport"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Type", Type);
                    cmd.Parameters.AddWithValue("@startdate", startdate);
                    cmd.Parameters.AddWithValue("@enddate", enddate);
                    cmd.CommandTimeout = 0;
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;

        }

        /// <summary>
        /// Returns the given user id followed by the "Users" column of the first GetStaffList row,
        /// joined with a comma. For example, userid "u1" with Users "u2,u3" gives "u1,u2,u3". With
        /// no rows it returns just "u1", and with a DBNull Users value it returns "u1,". Exceptions
        /// are not caught here.
        /// </summary>
        public string GetStaffListUsingProceduer(string userid)
        {
            string Userslist = userid;
            string InsDPConn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            DataTable dtFilteredData = new DataTable();
            dtFilteredData.Reset();
            using (SqlConnection Cs = new SqlConnection(InsDPConn))
            {
                // This SqlCommand constructor attaches the connection directly. The adapter below
                // then opens and closes that connection during Fill.
                using (SqlCommand cmd = new SqlCommand("GetStaffList", Cs))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    SqlDataAdapter sqlDA = new SqlDataAdapter(cmd);
                    sqlDA.Fill(dtFilteredData);
                }
                Cs.Close();
            }
            if (dtFilteredData.Rows.Count > 0)
            {
                Userslist = Userslist + "," + dtFilteredData.Rows[0]["Users"].ToString();
            }
            return Userslist;
        }

        /// <summary>
        /// Writes the profile fields through UpdateProfileData and returns "Success", or "Some
        /// Error Occured" when anything throws. The exception message is copied into a local
        /// variable and is not returned or logged.
        /// </summary>
        public string UpdateProfileData(string Userid, string Name, string MidName, string LastName, string Title, string Address, string City, string State, string PinCode, string DOB, string Gender, string Mobile, string EmailID)
        {
            try
            {
                string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection con = new SqlConnection(Dpconn))
                {
                    using (SqlCommand cmd = new SqlCommand("UpdateProfileData"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@Name", Name);
                        cmd.Parameters.AddWithValue("@MidName", MidName);
                        cmd.Parameters.AddWithValue("@LastName", LastName);
                        cmd.Parameters.AddWithValue("@Title", Title);
                        cmd.Parameters.AddWithValue("@Address", Address);
                        cmd.Parameters.AddWithValue("@City", City);
                        cmd.Parameters.AddWithValue("@State", State);
                        cmd.Parameters.AddWithValue("@PinCode", PinCode);
                        // DateTime.Parse uses the server's current culture. The text "03/04" plus
                        // a year reads as the fourth of March under en-US but the third of April
                        // under en-GB before it is reformatted to yyyy-MM-dd. An unparseable or
                        // null DOB throws before con.Open, so no connection is opened and the
                        // error string is returned.
                        cmd.Parameters.AddWithValue("@DOB", DateTime.Parse(DOB).ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@Gender", Gender);
                        cmd.Parameters.AddWithValue("@Mobile", Mobile);
                        cmd.Parameters.AddWithValue("@EmailID", EmailID);
                        // LastUpdate is the API server's local time as 24-hour text, not a
                        // database-side timestamp.
                        cmd.Parameters.AddWithValue("@LastUpdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));                        
                        con.Open();
                        // The affected-row count from ExecuteNonQuery is discarded, so "Success"
                        // is returned even when no row matched Userid, as long as nothing throws.
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
                return "Some Error Occured";
            }
        }

        /// <summary>
        /// Reads the DataBytes column of the first row GetFile returns and gives it back
        /// Base64-encoded. It returns an empty string when there is no row or the value is DBNull.
        /// For example, the bytes {1, 2, 3} come back as "AQID". There is no try/catch, so SQL
        /// errors or a missing DataBytes column reach the caller.
        /// </summary>
        public string GetFile(string Userid, string Type, string FileType, string Filename, string RecID)
        {
            byte[] blob = null;
            string _InBSsystemDBConn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(_InBSsystemDBConn))
            {
                using (SqlCommand cmd = new SqlCommand("GetFile"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@Type", Type);
                    cmd.Parameters.AddWithValue("@FileType", FileType);
                    cmd.Parameters.AddWithValue("@Filename", Filename);
                    cmd.Parameters.AddWithValue("@RecID", RecID);

                    cmd.CommandTimeout = 0;
                    // ExecuteReader, unlike SqlDataAdapter.Fill, requires an already open
                    // connection, so the connection must be opened explicitly here.
                    con.Open();
                    using (SqlDataReader oReader = cmd.ExecuteReader())
                    {
                        // The && short-circuits, so when Read() finds no row, the column is never
                        // indexed and blob stays null.
                        if (oReader.Read() && oReader["DataBytes"] != DBNull.Value)
                            blob = (Byte[])oReader["DataBytes"];
                    }
                    con.Close();
                }
            }
            string illa;
            illa = "";
            if (blob != null)
                illa = Convert.ToBase64String(blob);
            return illa;
        }

        /// <summary>
        /// Fetches the GetProducts list with no parameters. Errors propagate to the caller.
        /// </summary>
        public DataTable GetProducts()
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetProducts"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;

        }

        /// <summary>
        /// Same pattern as GetProducts, running GetInsurer with no parameters.
        /// </summary>
        public DataTable GetInsurer()
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetInsurer"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;

        }

        /// <summary>
        /// Stores a policy record and its attached file through AddRecordPolicy. The caller
        /// supplies the record number, and the Base64 file text in filedata is decoded to raw bytes
        /// first. Returns "Success", or "Some Error Occured" on any exception.
        /// </summary>
        public string AddRecordPolicies(AddRecordPolicyReq addRecordPolicyreq, string Recordno)
        {
            try
            {
                // Decoding happens before any connection is created. Invalid Base64 throws
                // FormatException and a null filedata throws ArgumentNullException, and both are
                // caught below, so nothing reaches the database.
                byte[] bytes = Convert.FromBase64String(addRecordPolicyreq.filedata);
                string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection con = new SqlConnection(Dpconn))
                {
                    using (SqlCommand cmd = new SqlCommand("AddRecordPolicy"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@RecID", Recordno);
                        cmd.Parameters.AddWithValue("@Userid", addRecordPolicyreq.Userid);
                        cmd.Parameters.AddWithValue("@StartDate", addRecordPolicyreq.StartDate);
                        cmd.Parameters.AddWithValue("@EndDate", addRecordPolicyreq.EndDate);
                        cmd.Parameters.AddWithValue("@PolicyNo", addRecordPolicyreq.PolicyNo);
                        cmd.Parameters.AddWithValue("@Product", addRecordPolicyreq.Product);
                        cmd.Parameters.AddWithValue("@Insurer", addRecordPolicyreq.Insurer);
                        // The @FileHex parameter receives the decoded byte array itself, so
                        // AddWithValue infers a binary SQL type for it.
                        cmd.Parameters.AddWithValue("@FileHex", bytes);
                        // The stored file name is always the record number plus ".pdf", for
                        // example "R100" gives "R100.pdf". The content type is fixed as
                        // application/pdf whatever the decoded bytes contain.
                        cmd.Parameters.AddWithValue("@FileName", Recordno + ".pdf");
                        cmd.Parameters.AddWithValue("@ContentType", "application/pdf");

                        con.Open();
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
                return "Some Error Occured";
            }
        }


        /// <summary>
        /// Returns the raw GetPolicyRecordno result with no parameters. Reading a value out of the
        /// table is left to the caller, and errors propagate.
        /// </summary>
        public DataTable GetPolicyRecordno()
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("GetPolicyRecordno"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Sends the user id, old and new passwords and OTP to ChangePass, together with a
        /// ten-minute window ending now. For example, a call at 14:30:00 sends VerifytimeST
        /// 14:20:00 and VerifytimeED 14:30:00 on the same date, both as text from the server's
        /// local clock. Whatever table the procedure returns is passed back as is, and errors are
        /// not caught.
        /// </summary>
        public DataTable ChangePassWord(ChangePass changepass)
        {
            DataTable dt1 = new DataTable();
            string InBSCon = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(InBSCon))
            {
                using (SqlCommand cmd = new SqlCommand("ChangePass"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@Userid", changepass.Userid);
                    cmd.Parameters.AddWithValue("@OldPassWord", changepass.OldPassword);
                    cmd.Parameters.AddWithValue("@NewPassWord", changepass.NewPassword);
                    cmd.Parameters.AddWithValue("@OTP", changepass.OTP);
                    cmd.Parameters.AddWithValue("@VerifytimeST", DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@VerifytimeED", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }
                con.Close();
            }
            return dt1;
        }

        /// <summary>
        /// Executes the Query string verbatim as command text with no parameters, so every value
        /// must already be written into it by the caller. An empty constr selects a configured
        /// connection by Servername, and a null constr throws NullReferenceException on .Length
        /// before the try.
        /// </summary>
        public DataTable GetQueryData(string Query, string constr, string Servername = "")
        {
            DataTable dt1 = new DataTable();
            if (constr.Length == 0)
            {
                // "InsuranceCon" is assigned first as the default and then overridden. Servername
                // is compared case-sensitively, so only exactly "PRINEREX" or "CLOUD2" switch
                // databases, and any other value, including null, keeps the default.
                constr = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                if (Servername == "PRINEREX")
                    constr = System.Configuration.ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
                else if (Servername == "CLOUD2")
                    constr = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            }

            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query, con))
                    {
                        // Fill opens and closes the connection, and only the first result set of
                        // the query is loaded into the DataTable.
                        SqlDataAdapter sqlDA = new SqlDataAdapter(cmd);
                        sqlDA.Fill(dt1);
                    }

                    con.Close();
                }
                catch (Exception)
                {
                    // The exception is discarded and dt1 is returned with whatever rows were read
                    // before the failure, usually none.
                    con.Close();
                }
            }
            return dt1;
        }

        /// <summary>
        /// Reads userid and ReqType from the request object and runs GetMasterDataCommonForAPI. A
        /// null masterdatacls throws NullReferenceException when the parameters are built, and SQL
        /// errors also propagate.
        /// </summary>
        public DataTable GetMasterDBfromDB(MasterDataCls masterdatacls)
        {
            DataTable dt1 = new DataTable();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetMasterDataCommonForAPI"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", masterdatacls.userid);
                    cmd.Parameters.AddWithValue("@ReqType", masterdatacls.ReqType);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt1);
                    }
                }

                con.Close();
            }
            return dt1;
        }


        /// <summary>
        /// Runs GetCallDataByQueryType on the "outbound" connection for a comma-style user list and
        /// a query type. The start date is the most recent 1 April on or before today. The single
        /// result table is then wrapped in a new DataSet, so callers always see exactly one table.
        /// </summary>
        public DataSet GetDashBoardDataListItems(string QueryType, string UserList)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            string Lastyr = "";
            // April is month 4, so January to March still belong to the period that began the
            // previous April. For example, a call in February of year Y gives "(Y-1)-04-01", and a
            // call in April of Y gives "Y-04-01".
            if (DateTime.Now.Month < 4)
            {
                Lastyr = DateTime.Now.AddYears(-1).Year.ToString() + "-04-01";
            }
            else
            {
                Lastyr = DateTime.Now.Year.ToString() + "-04-01";
            }
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetCallDataByQueryType"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Users", UserList);
                    cmd.Parameters.AddWithValue("@QueryType", QueryType);
                    cmd.Parameters.AddWithValue("@today", DateTime.Now.ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@startdate", Lastyr);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        // Filling a DataTable keeps only the first result set, even if the
                        // procedure returns more.
                        da.Fill(dt);
                    }
                }

                con.Close();
            }
            ds.Tables.Add(dt);
            return ds;
        }

        /// <summary>
        /// Loads menu data from "CommonDB_For_UI" for a project type and user. The DataSet receives
        /// one table per result set the procedure returns.
        /// </summary>
        public DataSet GetMenuItems(int ProjectType, string UserID)
        {
            DataSet ds = new DataSet();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetMenuItems"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@ProjectType", ProjectType);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Identical to GetMenuItems except that it calls the GetMenuItemsNew procedure, so callers
        /// get whatever shape that procedure returns.
        /// </summary>
        public DataSet GetMenuItemsNew(int ProjectType, string UserID)
        {
            DataSet ds = new DataSet();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetMenuItemsNew"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@ProjectType", ProjectType);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs GetUIitems for one menu and user on "CommonDB_For_UI". Every result set becomes a
        /// table in the returned DataSet.
        /// </summary>
        public DataSet GetUIItems(int MenuID, string UserID)
        {

            DataSet ds = new DataSet();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetUIitems"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@MenuID", MenuID);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

                con.Close();
            }
            return ds;
        }


        /// <summary>
        /// Runs GetCounters with the search type and module id on "CommonDB_For_UI" and returns
        /// only the first result set. Errors propagate.
        /// </summary>
        public DataTable GetCountersForID(string IDTypeSearch, int ModuleID)
        {
            DataTable dt = new DataTable();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetCounters"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@IDTypeSearch", IDTypeSearch);
                    cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(dt);
                    }
                }

                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Works like GetQueryData but with a different fallback: an empty constr with no matching
        /// Servername uses "CommonDB_For_UI". The match is case-insensitive through ToUpper, so
        /// "cloud2" also selects CLOUD2. A null Servername throws NullReferenceException here, but
        /// only when constr is empty.
        /// </summary>
        public DataTable GetDataFromQuery(string str, string constr, string Servername = "")
        {
            if (constr.Length == 0)
            {
                if (Servername.ToUpper() == "PRINEREX")
                    constr = System.Configuration.ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
                else if (Servername.ToUpper() == "CLOUD2")
                    constr = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                else
                    constr = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            }
            DataTable dt1 = new DataTable();
            dt1.Reset();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    // The str text is sent unchanged as a text command with no parameters.
                    using (SqlCommand cmd = new SqlCommand(str, con))
                    {
                        SqlDataAdapter sqlDA = new SqlDataAdapter(cmd);
                        sqlDA.Fill(dt1);
                    }

                    con.Close();
                }
                catch (Exception)
                {
                    // Exceptions are swallowed, as in GetQueryData, and the possibly empty table
                    // is returned.
                    con.Close();
                }
            }
            return dt1;
        }

        /// <summary>
        /// Passes the field id, user and entered value to GetClickEvent and returns every result
        /// set as tables of the DataSet. Errors propagate to the caller.
        /// </summary>
        public DataSet GetClickEvent(int FieldID, string UserID, string Value)
        {
            DataSet ds = new DataSet();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("GetClickEvent"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@FieldID", FieldID);
                    cmd.Parameters.AddWithValue("@Value", Value);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs Getbuttonfield for one menu and user on "CommonDB_For_UI". The returned DataSet
        /// holds one table per result set.
        /// </summary>
        public DataSet Getbuttonfield(int MenuID, string UserID)
        {
            DataSet ds = new DataSet();
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("Getbuttonfield"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@MenuID", MenuID);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        da.Fill(ds);
                    }
                }

                con.Close();
            }
            return ds;
        }


        /// <summary>
        /// Inserts one log row through InsertIPLogs, stamped with the server's local time as
        /// yyyy-MM-dd HH:mm:ss text. Latitude and longitude are forwarded as the strings received.
        /// There is no try/catch, so a failed insert throws into the caller.
        /// </summary>
        public void SaveIPLogs(string Userid, string Apiused, string IPaddress, string remarks, string Lat, string lng)
        {
            string Dpconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(Dpconn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertIPLogs"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", Userid);
                    cmd.Parameters.AddWithValue("@ApiUsed", Apiused);
                    cmd.Parameters.AddWithValue("@IPAddress", IPaddress);
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@Remarks", remarks);
                    cmd.Parameters.AddWithValue("@Latitude", Lat);
                    cmd.Parameters.AddWithValue("@Longitude", lng);
                    // ExecuteNonQuery needs an open connection, so the connection is opened
                    // explicitly here rather than by an adapter.
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
    }
}
