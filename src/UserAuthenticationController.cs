/*
 * Runs database operations for an admin panel, one public method per operation, against several
 * named connection strings from the application configuration. Each method builds a SqlCommand for
 * a stored procedure or an inline SQL statement, passes every value as a parameter, and then
 * either executes it for its side effect or fills a DataSet through a SqlDataAdapter. The methods
 * read only their arguments, configuration and the server clock, so they can be called in any
 * order and share nothing but the databases. Failure handling differs by method: some discard
 * exceptions and return an empty or partial result, some let them propagate, and some return the
 * exception message as a string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Saves a column setting for a module, button and user through the InsertTableWidth
        /// procedure on the CommonDB_For_UI database. Errors from opening the connection or running
        /// the procedure are caught and discarded, so the caller gets no sign that the write
        /// failed.
        /// </summary>
        public void InsertTableWidth(string Moduleid, string colname, string ButtonID,string Userid)
        {
            string SquserID = "";
            string spName = "InsertTableWidth";

            // The connection string is looked up before the try block. An unknown name therefore
            // throws here, and this failure is not caught by the catch below.
            SquserID = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(SquserID))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(spName))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.Parameters.AddWithValue("@colname", colname);
                        cmd.Parameters.AddWithValue("@ButtonID", ButtonID);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        
                        // The connection is opened only after the command is fully built, so it is
                        // held open just for the execute.
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception e)
                {
                }
                // Calling Close on a connection that is already closed does nothing, so this
                // second call after the try is harmless on both the success and the error path.
                conn.Close();
            }
        }

        /// <summary>
        /// Returns every result set the GetPayID procedure produces for a pay ID and user from the
        /// B2B database, one DataTable per result set in order. If an error occurs it is discarded,
        /// and the DataSet holds whatever Fill loaded before the failure. Tables.Count can
        /// therefore be zero.
        /// </summary>
        public DataSet GetPayIDData(string PayID, string Userid)
        {

            string constr = ConfigurationManager.ConnectionStrings["B2B"].ConnectionString;
            string Qry = "GetPayID";

            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry, conn))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@PayID", PayID);
                        cmd.Parameters.AddWithValue("@Userid", Userid);

                        // SqlDataAdapter.Fill opens a closed connection itself and closes it again
                        // afterwards, which is why no Open call appears before it.
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();

                }
            }
            return ds;
        }

        /// <summary>
        /// All amounts, percentages and dates arrive as strings and are converted by the procedure,
        /// so their format must be one SQL Server accepts. An error reaches the caller.
        /// </summary>
        public void CreateIR(string Comid, string party, string com_type, string basic, string Total, string st_date, string end_date, string party_tds, string final_com_amt, string TDS_PER, string SectionCode)
        {

            string constr = "";
            string Qry = "CreateIR";

            constr = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                // The catch only rethrows, so the original exception and its stack trace reach the
                // caller. The using blocks still dispose the command and the connection on the way
                // out.
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ComID", Comid);
                        cmd.Parameters.AddWithValue("@party", party);
                        cmd.Parameters.AddWithValue("@com_type", com_type);
                        cmd.Parameters.AddWithValue("@basic", basic);
                        cmd.Parameters.AddWithValue("@Total", Total);
                        cmd.Parameters.AddWithValue("@st_date", st_date);
                        cmd.Parameters.AddWithValue("@end_date", end_date);
                        cmd.Parameters.AddWithValue("@party_tds", party_tds);
                        cmd.Parameters.AddWithValue("@final_com_amt", final_com_amt);
                        cmd.Parameters.AddWithValue("@TDS_PER", TDS_PER);
                        cmd.Parameters.AddWithValue("@SectionCode", SectionCode);


                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                // This Close is reached only on success, because the catch rethrows. On the error
                // path, disposing the connection at the end of the using block closes it.
                conn.Close();
            }

        }

        /// <summary>
        /// Writes the given bytes into col3 of testtable2 with a plain text statement. The
        /// statement has no WHERE clause, so every row in the table gets the same value. On an
        /// empty table nothing changes and no error is raised. There is no try block, so connection
        /// and SQL errors go to the caller.
        /// </summary>
        public void updatebyte(byte[] bytes)
        {
            string constr = "update testtable2 set col3=@col3";
            string SquserID = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(SquserID))
            {
                using (SqlCommand cmd = new SqlCommand(constr))
                {
                    cmd.Connection = conn;

                    cmd.CommandType = CommandType.Text;
                    // A byte[] value makes AddWithValue infer a binary parameter type, so the
                    // bytes are sent as they are and not converted to text.
                    cmd.Parameters.AddWithValue("@col3", bytes);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }



        /// <summary>
        /// Returns a single Amount column: the given currency's CurrAmount divided by the USD
        /// CurrAmount on the same date. For example, a stored 90 for the target currency and 80 for
        /// USD gives 1.125. Each matching row for the target currency produces one result row. If
        /// no USD row exists for the date, the subquery yields NULL and so does Amount. Dates on or
        /// before the fixed lower bound return no rows.
        /// </summary>
        public DataTable GetUSDRates(string Date, string Currcode)
        {
            string constr = ConfigurationManager.ConnectionStrings["FOREX"].ConnectionString;
            // top(1) has no ORDER BY, so if several USD rows share the date, the server returns
            // whichever it reads first. Both the outer query and the subquery filter on the same
            // date and cutoff, so the two amounts always come from the same day.
            string Qry = "select (CurrAmount/(select top(1)CurrAmount from ForexCurrencyHistory where CurrCode=@Curr and  CurrDate=@transdate and CurrDate>@initdate )) as Amount from ForexCurrencyHistory where CurrCode=@TCURR and CurrDate=@transdate and CurrDate>@initdate";

            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry, conn))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Curr", "USD");
                        // The date travels as a string and SQL Server converts it when comparing
                        // it with CurrDate, so it must be in a form the server accepts, such as
                        // yyyy-MM-dd.
                        cmd.Parameters.AddWithValue("@transdate", Date);
                        // This lower bound is fixed in code, not taken from the caller, so every
                        // call applies the same cutoff.
                        cmd.Parameters.AddWithValue("@initdate", "2025-07-31");
                        cmd.Parameters.AddWithValue("@TCURR", Currcode);

                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();

                }
            }
            return ds.Tables[0];
        }


        /// <summary>
        /// Fills a DataSet from the mobileprofiledata procedure on InsuranceCon for one user ID.
        /// Errors are discarded in the same way as in GetPayIDData, so the result may be empty.
        /// </summary>
        public DataSet mobileprofiledata(string userid)
        {

            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("mobileprofiledata", conn))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@UserID", userid);


                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();

                }
            }
            return ds;
        }

        /// <summary>
        /// Returns the result sets of GetSMSData for the given Type from CommonDB_For_UI. A failure
        /// yields an empty or partially filled DataSet rather than an exception.
        /// </summary>
        public DataSet GetSMSData(string Type)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetSMSData", conn))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@Type", Type);

                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();

                }
            }
            return ds;
        }

        /// <summary>
        /// Loads the header and footer data for a module button from GetPDFHeaderFooter. The IDs
        /// are ints, so AddWithValue sends them as int parameters rather than strings. Errors are
        /// discarded, so an empty DataSet can mean either that nothing is configured or that the
        /// call failed.
        /// </summary>
        public DataSet GetPDFHeaderFooter(int ModuleID, int ButtonID)
        {
            DataSet dt = new DataSet();

            string SquserID = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(SquserID))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetPDFHeaderFooter"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ButtonID", ButtonID);
                        cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        // A CommandTimeout of 0 removes the default 30-second limit, so the call
                        // waits as long as the procedure runs. Most of the adapter-based reads
                        // below use the same setting.
                        cmd.CommandTimeout = 0;
                        // The adapter sits in its own using block, so it is disposed as soon as
                        // Fill returns, before the connection is closed.
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return dt;
        }

        /// <summary>
        /// Records an IP address against a user through the UpdteFirewallIP procedure, stamped with
        /// the server's local time. There is no try block, so any error reaches the caller.
        /// </summary>
        public void UpdteFirewallIP(string IPAddress, string Userid)
        {
            string SquserID = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(SquserID))
            {
                using (SqlCommand cmd = new SqlCommand("UpdteFirewallIP"))
                {
                    cmd.Connection = conn;

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", Userid);
                    // The timestamp is sent as a yyyy-MM-dd HH:mm:ss string rather than a
                    // DateTime, and SQL Server converts it to the column's type.
                    cmd.Parameters.AddWithValue("@Createdon",  System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@IPAddress", IPAddress);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Finds the rows in ForexGSTPer whose mintrans to maxtrans range contains Amount. BETWEEN
        /// includes both ends, so an amount equal to a boundary shared by two bands matches both
        /// rows. For example, 100000 matches one band ending at 100000 and the next starting at
        /// 100000. An amount outside every band gives an empty table.
        /// </summary>
        public DataTable GetForexGSTPer(decimal Amount)

        {
            string Qry = "select * from ForexGSTPer where @Amount between mintrans and maxtrans";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["B2B"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.Text;
                        // The decimal is passed as it is, so the comparison with mintrans and
                        // maxtrans is numeric and involves no string conversion.
                        cmd.Parameters.AddWithValue("@Amount", Amount);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs AddBrokerage on CommonDB_For_UI with the enquiry, commission and party details, all
        /// as strings. Returns the first result set the procedure produces. Errors are discarded
        /// before the table is read.
        /// </summary>
        public DataTable AddBrokerage(string Enquiryno, string Comamt,string Comon, string Comper,string Pvg, string Partycode, string Partyname,string Comapplyon)
        {
            string Qry = "AddBrokerage";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        cmd.Parameters.AddWithValue("@Comamt", Comamt);
                        cmd.Parameters.AddWithValue("@Comon", Comon);
                        
                        cmd.Parameters.AddWithValue("@Comper", Comper);

                        cmd.Parameters.AddWithValue("@Pvg", Pvg);
                        cmd.Parameters.AddWithValue("@Partycode", Partycode);
                        cmd.Parameters.AddWithValue("@Partyname", Partyname);

                        cmd.Parameters.AddWithValue("@Comapplyon", Comapplyon);

                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Writes brokerage details onto every ForexEnquiry row with the given enquiry number. The
        /// argument names do not all match the columns: comamt goes to FM_COM_GVN, partycode to
        /// FM_COM_GTO, partyname to brokerpartyname and adjustin to comapplyon. The row count from
        /// ExecuteNonQuery is not checked, so an unknown enquiry number changes nothing and returns
        /// normally. Errors propagate, since there is no try block.
        /// </summary>
        public void UpdateBrokerageinforex(string Enquiryno, string comamt, string comon, string comper, string partycode, string partyname, string adjustin, string pvg)
        {

            string qry = "Update ForexEnquiry set FM_COM_GVN=@FM_COM_GVN,FM_COM_GTO=@FM_COM_GTO,FM_COM_ON=@FM_COM_ON,FM_COM_PER=@FM_COM_PER,FM_COM_PVG=@FM_COM_PVG,brokerpartyname=@brokerpartyname,comapplyon=@comapplyon where Enquiryno=@Enquiryno";

            string constr = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(qry))
                {
                    cmd.Connection = conn;


                    cmd.Parameters.AddWithValue("@FM_COM_GVN", comamt);
                    cmd.Parameters.AddWithValue("@FM_COM_GTO", partycode);
                    cmd.Parameters.AddWithValue("@FM_COM_ON", comon);
                    cmd.Parameters.AddWithValue("@FM_COM_PER", comper);
                    cmd.Parameters.AddWithValue("@FM_COM_PVG", pvg);
                    cmd.Parameters.AddWithValue("@brokerpartyname", partyname);
                    cmd.Parameters.AddWithValue("@comapplyon", adjustin);
                    cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);

                    // CommandType is set after the parameters here. The order does not matter,
                    // because both are read only when the command executes.
                    cmd.CommandType = CommandType.Text;
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns every result set of Getpurchasebill for one enquiry number from CommonDB_For_UI.
        /// Errors are discarded, so the DataSet may come back empty.
        /// </summary>
        public DataSet Getpurchasebill(string Enquiryno)
        {

            string Qry = "Getpurchasebill";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Sums inramount over every ForexEnquiry row with the enquiry number and takes the largest
        /// deliverycharges. For example, rows of 1000 and 2500 with delivery charges 0 and 150 give
        /// INRAmount 3500 and DeliveryCharges 150. An aggregate without GROUP BY returns exactly
        /// one row when the query runs, so an unknown enquiry gives one row with both columns NULL,
        /// not an empty table.
        /// </summary>
        public DataTable GetForexamount(string Enquiryno)

        {
            string Qry = "select sum(inramount) as INRAmount,max(deliverycharges) as DeliveryCharges from ForexEnquiry  where Enquiryno=@Enquiryno";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Stores the GST amount and the total on every Forexenquiry row with the enquiry number.
        /// Both values arrive as strings that SQL Server converts to the column types. There is no
        /// try block, so a conversion or connection error reaches the caller.
        /// </summary>
        public void UpdateForexgstandamount(string enq, string gst, string amount)
        {

            string qry = "update Forexenquiry set gstamount=@gst,Totalamount=@total where Enquiryno=@enq";

            string constr= ConfigurationManager.ConnectionStrings["Forex"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(qry))
                {
                    cmd.Connection = conn;

                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@gst",gst);
                    cmd.Parameters.AddWithValue("@total",amount);
                    cmd.Parameters.AddWithValue("@enq",enq);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Updates a lead record through the Leaddataupdate procedure on the outbound database.
        /// Returns "Success" after the execute, or the exception's message on failure, so callers
        /// tell the outcomes apart by comparing the string. The connection string lookup happens
        /// outside the try, so an unknown name throws instead of returning a message.
        /// </summary>
        public string Leaddataupdate(string Record_ID, string Caller_name, string Caller_ID, string Manager_ID, string Cust_Name, string Cust_Company, string Phone1, string Phone2, string Phone3, string Email, string Provider, string AgentID, string License, string Address, string City, string State, string Pan_No, string Lead_Type, string IpAddress, string Moduleid)
        {
            string Qry = "Leaddataupdate";
            string constr = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Record_ID", Record_ID);
                        cmd.Parameters.AddWithValue("@Caller_name", Caller_name);
                        cmd.Parameters.AddWithValue("@Caller_ID", Caller_ID);
                        cmd.Parameters.AddWithValue("@Manager_ID", Manager_ID);
                        cmd.Parameters.AddWithValue("@Cust_Name", Cust_Name);
                        cmd.Parameters.AddWithValue("@Cust_Company", Cust_Company);
                        cmd.Parameters.AddWithValue("@Phone1", Phone1);
                        cmd.Parameters.AddWithValue("@Phone2", Phone2);
                        cmd.Parameters.AddWithValue("@Phone3", Phone3);
                        cmd.Parameters.AddWithValue("@Email", Email);
                        cmd.Parameters.AddWithValue("@Provider", Provider);
                        cmd.Parameters.AddWithValue("@AgentID", AgentID);
                        cmd.Parameters.AddWithValue("@License", License);
                        cmd.Parameters.AddWithValue("@Address", Address);
                        cmd.Parameters.AddWithValue("@City", City);
                        cmd.Parameters.AddWithValue("@State", State);
                        cmd.Parameters.AddWithValue("@Pan_No", Pan_No);
                        cmd.Parameters.AddWithValue("@Lead_Type", Lead_Type);
                        cmd.Parameters.AddWithValue("@IpAddress", IpAddress);
                        // LastUpdate comes from the server clock, not from the caller, so each
                        // update carries the time it reached this method.
                        cmd.Parameters.AddWithValue("@LastUpdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                        // Returning from inside the using blocks still disposes the command and
                        // the connection.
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

        /// <summary>
        /// Returns the field definitions that GetFieldsforButtonPost produces for a module button.
        /// Both IDs are sent as int parameters. Errors are discarded, leaving an empty DataSet.
        /// </summary>
        public DataSet GetFieldsforButtonPost(int Moduleid, int ButtonID)
        {
            string Qry = "GetFieldsforButtonPost";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.Parameters.AddWithValue("@buttonID", ButtonID);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Calls the getvehicleinfo procedure on the Quote database for an enquiry number. The
        /// method name and the procedure name differ, so a search for one will not find the other.
        /// </summary>
        public DataSet Getvehicleinfoins(string Enquiryno)
        {
            string Qry = "getvehicleinfo";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["Quote"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Returns the result sets of Get_Data_TDSSheet for a Type and Company from
        /// CommonDB_For_UI. Any error is discarded, leaving an empty or partial DataSet.
        /// </summary>
        public DataSet Get_Data_TDSSheet(string Type, string Company)
        {
            string Qry = "Get_Data_TDSSheet";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.Parameters.AddWithValue("@Company", Company);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        public string AddCalenderEntry(Models.AddCalenderEntryReq req, string Userid)
        {


            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("AddCalenderEntryProc"))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Month", req.Month);
                        cmd.Parameters.AddWithValue("@Date", req.Date);
                        cmd.Parameters.AddWithValue("@Year", req.Year);
                        cmd.Parameters.AddWithValue("@Timing", req.Timing);
                        cmd.Parameters.AddWithValue("@Description", req.Description);
                        cmd.Parameters.AddWithValue("@Type", req.Type);
                        cmd.Parameters.AddWithValue("@SubType", req.SubType);
                        cmd.Parameters.AddWithValue("@Regulatation", req.Regulatation);
                        cmd.Parameters.AddWithValue("@Company_Name", req.Company_Name);
                        cmd.Parameters.AddWithValue("@Remarks", req.Remarks);
                        cmd.Parameters.AddWithValue("@colname", req.colname);
                        cmd.Parameters.AddWithValue("@EventDate", req.EventDate);
                        cmd.Parameters.AddWithValue("@CalenderType", req.CalenderType);
                        cmd.Parameters.AddWithValue("@instructions", req.instructions);
                        cmd.Parameters.AddWithValue("@entryby", Userid);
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

        public DataSet getleaddata(string Userid, string recorid)
        {
            string Qry = "getleaddata";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;


                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@RecordID", recorid);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs Add_UpdatePortalVendor on InsuranceCon for a reference number and returns whatever
        /// result sets it produces. Errors are discarded.
        /// </summary>
        public DataSet Add_UpdatePortalVendor(string refno)
        {
            string Qry = "Add_UpdatePortalVendor";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@refno", refno);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

        public DataSet Add_UpdatePortalParty(string refno)
        {
            string Qry = "Add_UpdatePortalParty";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["B2B"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Userid", refno);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }



        public void AddApproval(string userid, string amount, string vendor)
        {

            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("AddApproval"))
                {
                    string date;
                    // Months 1 to 9 get a leading zero so the string keeps the yyyy-MM shape.
                    // Month 3 becomes "-03", and after the "-01" suffix the value reads as the
                    // first day of that month.
                    if (DateTime.Now.Month < 10)
                    {
                        date = DateTime.Now.Year + "-0" + DateTime.Now.Month;
                    }
                    else
                    {
                        date = DateTime.Now.Year + "-" + DateTime.Now.Month;
                    }
                    date += "-01";
                    cmd.Connection = conn;

                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Userid", userid);
                    cmd.Parameters.AddWithValue("@Amount", amount);
                    cmd.Parameters.AddWithValue("@date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@duedate", DateTime.Now.ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@periodfrm", date);
                    // Adding one month to the first day and stepping back one day always lands on
                    // the month's last day. Month 4 gives the 30th, and month 2 gives the 28th, or
                    // the 29th in a leap year.
                    cmd.Parameters.AddWithValue("@periodto", DateTime.Parse(date).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@vendor", vendor);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        public DataSet UpdateLeadcomments(string userid,string recorid,string comments, string IpAddress, string Moduleid)
        {
            string Qry = "UpdateLeadcomments";
            DataSet ds = new DataSet();

            string constr = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Qry))
                    {
                        cmd.Connection = conn;

                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Caller_ID", userid);
                        cmd.Parameters.AddWithValue("@Record_ID", recorid);
                        cmd.Parameters.AddWithValue("@LastUpdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@comments", comments);
                        cmd.Parameters.AddWithValue("@IpAddress",IpAddress);
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                conn.Close();
            }
            return ds;
        }

    }
}
