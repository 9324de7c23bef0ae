/*
 * Reads and writes database rows for GST returns, approvals, OTP lookup and activity logging, one
 * stored procedure or SQL text per method. Every method builds its own SqlConnection from a named
 * connection string in the configuration file, so the methods share no state and can be called in
 * any order. Readers fill a DataTable or DataSet and catch every exception raised inside their try
 * block, so a failed query returns an empty or partly filled result. Most writers run
 * ExecuteNonQuery and let exceptions reach the caller; InsertAgentLogs catches and discards every
 * error. Dates go to SQL as strings, either date-only "yyyy-MM-dd" or "yyyy-MM-dd HH:mm:ss" built
 * from local DateTime.Now.
 */
using System;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net.Configuration;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using RestSharp;
using System.Dynamic;
using RestSharp.Serialization.Json;
using System.Globalization;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Runs the stored procedure GetYatraname with the company, user and a type that defaults
        /// to "PARTY", and returns its first result set as a DataTable. Any error raised while
        /// building or running the command is caught and discarded, so the caller cannot tell a
        /// failed query from a query with no rows; both come back as a DataTable with no rows.
        /// </summary>
        public DataTable GetYatraname(string Company, string Userid, string Type="PARTY")
        {
            // The connection string lookup sits outside the try block, so a missing "InsuranceCon"
            // entry throws a NullReferenceException to the caller instead of returning an empty
            // table.
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            // The table is created before the query runs so the method can return it with no rows
            // if the query fails.
            DataTable dt = new DataTable();
            // The using block disposes the connection on every path, including a swallowed
            // exception.
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    // The command text is the procedure name, which works only because CommandType
                    // is set to StoredProcedure before Fill runs.
                    using (SqlCommand cmd = new SqlCommand("GetYatraname"))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@CompanyName", Company);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A timeout of 0 lets the command run with no time limit.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // SqlDataAdapter.Fill opens the closed connection itself and closes it
                            // again afterwards, so no explicit Open call is needed here.
                            da.Fill(dt);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                // Fill has already closed the connection it opened, so this call leaves it closed
                // on both the success and the failure path.
                connection.Close();
            }
            // Returns the result set when Fill succeeds; after a failure it is the empty table
            // created above.
            return dt;
        }
        public DataTable GetPARTYVENData(string Code, string Query)
        {
            // This method and GetPARTYVENTransData use "CommonDB_For_UI"; every other method here
            // uses "InsuranceCon".
            var conn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dt = new DataTable();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    // The command text comes from the caller unchanged; only the code value is
                    // passed as a parameter.
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = connection;
                        // If Code is null, AddWithValue stores a null Value, and ADO.NET does not
                        // send such a parameter, so a query that uses @CODE fails, and that
                        // failure is swallowed.
                        cmd.Parameters.AddWithValue("@CODE", Code);
                        // Text mode runs Query as an ad hoc batch rather than looking up a
                        // procedure by name.
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return dt;
        }
        public DataTable GetPARTYVENTransData(string Code, string subcode,string Type, string Query)
        {
            // The missing-entry behaviour matches the other readers: a lookup failure here throws
            // before the try block starts.
            var conn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dt = new DataTable();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    // The same connection and adapter pattern as GetPARTYVENData, with one extra
                    // filter pair.
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@Code", Code);
                        cmd.Parameters.AddWithValue("@SubCode", subcode);
                        // The Type argument is bound to the name @TransType, not @Type.
                        cmd.Parameters.AddWithValue("@TransType", Type);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dt);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return dt;
        }
        /// <summary>
        /// Stores a GST token for a GST number and GST user through the InsertGSTToken procedure,
        /// recording who generated it and today's local date. There is no try block, so connection
        /// or procedure errors reach the caller.
        /// </summary>
        public void InsertGSTToken(string GSTNmber, string GSTUserid, string Token, string UserID)
        {
            // This writer, like the other GST writers, opens the connection explicitly because
            // ExecuteNonQuery needs an open connection, unlike Fill.
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTToken"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Gstnumber", GSTNmber);
                    cmd.Parameters.AddWithValue("@GstUsername", GSTUserid);
                    cmd.Parameters.AddWithValue("@GSTToken", Token);
                    cmd.Parameters.AddWithValue("@GenerateBy", UserID);
                    // Only the date part is sent, for example "2024-03-15", with no time of day.
                    cmd.Parameters.AddWithValue("@TokenGenerated", DateTime.Now.ToString("yyyy-MM-dd"));
                    // The connection is opened only after every parameter has been added, which
                    // keeps it open for the single call alone.
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Runs the DisableGSTRReport procedure for one report type, GST number and FyPeriod and
        /// returns nothing. Exceptions from the database propagate to the caller.
        /// </summary>
        public void DisableGSTRReport(string Type, string GSTNumber, string FyPeriod)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("DisableGSTRReport"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // All three values go through unchanged as strings, and any conversion to
                    // column types happens inside the procedure.
                    cmd.Parameters.AddWithValue("@Type", Type);
                    cmd.Parameters.AddWithValue("@GSTNumber", GSTNumber);
                    cmd.Parameters.AddWithValue("@FyPeriod", FyPeriod);
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one GSTR-2 invoice line through the InsertGSTR_2 procedure, passing every field
        /// as a string. Before connecting, the three dates InvDate, oidt and creditnotedate are
        /// converted from "dd-MM-yyyy" to "yyyy-MM-dd". The same conversion code appears in
        /// InsertGSTR_1, so a change to one should be made in both.
        /// </summary>
        public void InsertGSTR_2(string transaction_id, string timestamp, string GstNumber, string FyPeriod, string ReportType, string InvoiceType,
            string PartyFilingStatus, string PartyGSTNumber, string fldtr1, string cfs3b, string flprdr1, string dtcancel, string chksum, string InvNumber,
            string InvDate, string InvVal, string placeofsupply, string rchrg, string inv_typ, string diff_percent, string oidt, string num, string rate,
            string gston, string csamt, string igst, string cgst, string sgst, string ntty, string crnoteinvnum, string creditnotedate, string p_gst, string cflag,
            string updby, string d_flag, string ont_num, string ont_dt)
        {


            // An empty string becomes the placeholder "1900-01-01". A null InvDate throws a
            // NullReferenceException here because Length is read before any null check.
            if(InvDate.Length==0)
                InvDate = "1900-01-01";
            else
            {
                // ParseExact accepts only the day-month-year form with dashes: "05-07-2021"
                // becomes "2021-07-05". A value such as "2021-07-05" or "5/7/2021" throws a
                // FormatException before any database work happens.
                InvDate = DateTime.ParseExact(InvDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                             .ToString("yyyy-MM-dd");
            }
            
            // The original invoice date follows the same rule: empty becomes 1900-01-01, otherwise
            // dd-MM-yyyy is required.
            if(oidt.Length==0)
                oidt = "1900-01-01";
            else {
                oidt = DateTime.ParseExact(oidt, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                       .ToString("yyyy-MM-dd");
            }
            // The credit note date has the same three outcomes: empty becomes the placeholder,
            // dd-MM-yyyy is converted, anything else throws.
            if(creditnotedate.Length==0)
                creditnotedate = "1900-01-01";
            else {
                creditnotedate = DateTime.ParseExact(creditnotedate, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                       .ToString("yyyy-MM-dd");
            }
            // The connection is created only after all three dates have converted, so a bad date
            // leaves the database untouched.
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTR_2"))
                {
                    cmd.Connection=connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The parameter names must match the InsertGSTR_2 procedure's declared names;
                    // order does not matter for a stored procedure call.
                    cmd.Parameters.AddWithValue("@transaction_id", transaction_id);
                    cmd.Parameters.AddWithValue("@timestamp", timestamp);
                    cmd.Parameters.AddWithValue("@GstNumber", GstNumber);
                    cmd.Parameters.AddWithValue("@FyPeriod", FyPeriod);
                    cmd.Parameters.AddWithValue("@ReportType", ReportType);
                    cmd.Parameters.AddWithValue("@InvoiceType", InvoiceType);
                    cmd.Parameters.AddWithValue("@PartyFilingStatus", PartyFilingStatus);
                    cmd.Parameters.AddWithValue("@PartyGSTNumber", PartyGSTNumber);
                    cmd.Parameters.AddWithValue("@fldtr1", fldtr1);
                    cmd.Parameters.AddWithValue("@cfs3b", cfs3b);
                    cmd.Parameters.AddWithValue("@flprdr1", flprdr1);
                    // dtcancel is passed as received, with no date conversion, unlike the three
                    // dates above.
                    cmd.Parameters.AddWithValue("@dtcancel", dtcancel);
                    cmd.Parameters.AddWithValue("@chksum", chksum);
                    cmd.Parameters.AddWithValue("@InvNumber", InvNumber);
                    // The value is already "yyyy-MM-dd", so DateTime.Parse reads it back and
                    // ToString writes out the same text, for example "2021-07-05".
                    cmd.Parameters.AddWithValue("@InvDate", DateTime.Parse(InvDate).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@InvVal", InvVal);
                    cmd.Parameters.AddWithValue("@placeofsupply", placeofsupply);
                    cmd.Parameters.AddWithValue("@rchrg", rchrg);
                    cmd.Parameters.AddWithValue("@inv_typ", inv_typ);
                    cmd.Parameters.AddWithValue("@diff_percent", diff_percent);
                    // The same parse and reformat is applied to oidt, so 1900-01-01 stays
                    // 1900-01-01.
                    cmd.Parameters.AddWithValue("@oidt", DateTime.Parse(oidt).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@num", num);
                    cmd.Parameters.AddWithValue("@rate", rate);
                    cmd.Parameters.AddWithValue("@gston", gston);
                    cmd.Parameters.AddWithValue("@csamt", csamt);
                    cmd.Parameters.AddWithValue("@igst", igst);
                    cmd.Parameters.AddWithValue("@cgst", cgst);
                    cmd.Parameters.AddWithValue("@sgst", sgst);
                    cmd.Parameters.AddWithValue("@ntty", ntty);
                    cmd.Parameters.AddWithValue("@crnoteinvnum", crnoteinvnum);
                    // The credit note date goes through the same round trip as InvDate and oidt.
                    cmd.Parameters.AddWithValue("@creditnotedate", DateTime.Parse(creditnotedate).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@p_gst", p_gst);
                    cmd.Parameters.AddWithValue("@cflag", cflag);
                    cmd.Parameters.AddWithValue("@updby", updby);
                    cmd.Parameters.AddWithValue("@d_flag", d_flag);
                    cmd.Parameters.AddWithValue("@ont_num", ont_num);
                    // ont_dt is passed as received, with no date conversion.
                    cmd.Parameters.AddWithValue("@ont_dt", ont_dt);
                    // The creation time is the server's local clock at call time, with seconds,
                    // for example "2024-03-15 14:05:09".
                    cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // IsActive is always sent as the integer 1 for a new row.
                    cmd.Parameters.AddWithValue("@IsActive", 1);
                    // ExecuteNonQuery runs once per invoice line, so a caller loading many lines
                    // makes one connection and one round trip per line.
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();

                }
            }
        }
        /// <summary>
        /// Inserts one GSTR-1 invoice line through the InsertGSTR_1 procedure. The parameter list,
        /// the date conversions and the constant IsActive of 1 are the same as in InsertGSTR_2;
        /// only the procedure name differs.
        /// </summary>
        public void InsertGSTR_1(string transaction_id, string timestamp, string GstNumber, string FyPeriod, string ReportType, string InvoiceType,
            string PartyFilingStatus, string PartyGSTNumber, string fldtr1, string cfs3b, string flprdr1, string dtcancel, string chksum, string InvNumber,
            string InvDate, string InvVal, string placeofsupply, string rchrg, string inv_typ, string diff_percent, string oidt, string num, string rate,
            string gston, string csamt, string igst, string cgst, string sgst, string ntty, string crnoteinvnum, string creditnotedate, string p_gst, string cflag,
            string updby, string d_flag, string ont_num, string ont_dt)
        {
            // An empty InvDate becomes 1900-01-01; a null InvDate throws a NullReferenceException
            // on Length.
            if (InvDate.Length == 0)
                InvDate = "1900-01-01";
            else
            {
                // This conversion requires dd-MM-yyyy; for example "31-12-2022" becomes
                // "2022-12-31", and "2022-12-31" throws a FormatException.
                InvDate = DateTime.ParseExact(InvDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                             .ToString("yyyy-MM-dd");
            }

            if (oidt.Length == 0)
                oidt = "1900-01-01";
            else
            {
                oidt = DateTime.ParseExact(oidt, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                       .ToString("yyyy-MM-dd");
            }
            if (creditnotedate.Length == 0)
                creditnotedate = "1900-01-01";
            else
            {
                creditnotedate = DateTime.ParseExact(creditnotedate, "dd-MM-yyyy", CultureInfo.InvariantCulture)
                                                       .ToString("yyyy-MM-dd");
            }
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTR_1"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@transaction_id", transaction_id);
                    cmd.Parameters.AddWithValue("@timestamp", timestamp);
                    cmd.Parameters.AddWithValue("@GstNumber", GstNumber);
                    cmd.Parameters.AddWithValue("@FyPeriod", FyPeriod);
                    cmd.Parameters.AddWithValue("@ReportType", ReportType);
                    cmd.Parameters.AddWithValue("@InvoiceType", InvoiceType);
                    cmd.Parameters.AddWithValue("@PartyFilingStatus", PartyFilingStatus);
                    cmd.Parameters.AddWithValue("@PartyGSTNumber", PartyGSTNumber);
                    cmd.Parameters.AddWithValue("@fldtr1", fldtr1);
                    cmd.Parameters.AddWithValue("@cfs3b", cfs3b);
                    cmd.Parameters.AddWithValue("@flprdr1", flprdr1);
                    cmd.Parameters.AddWithValue("@dtcancel", dtcancel);
                    cmd.Parameters.AddWithValue("@chksum", chksum);
                    cmd.Parameters.AddWithValue("@InvNumber", InvNumber);
                    // Parsing the already converted "yyyy-MM-dd" text gives back the same text.
                    cmd.Parameters.AddWithValue("@InvDate", DateTime.Parse(InvDate).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@InvVal", InvVal);
                    cmd.Parameters.AddWithValue("@placeofsupply", placeofsupply);
                    cmd.Parameters.AddWithValue("@rchrg", rchrg);
                    cmd.Parameters.AddWithValue("@inv_typ", inv_typ);
                    cmd.Parameters.AddWithValue("@diff_percent", diff_percent);
                    cmd.Parameters.AddWithValue("@oidt", DateTime.Parse(oidt).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@num", num);
                    cmd.Parameters.AddWithValue("@rate", rate);
                    cmd.Parameters.AddWithValue("@gston", gston);
                    cmd.Parameters.AddWithValue("@csamt", csamt);
                    cmd.Parameters.AddWithValue("@igst", igst);
                    cmd.Parameters.AddWithValue("@cgst", cgst);
                    cmd.Parameters.AddWithValue("@sgst", sgst);
                    cmd.Parameters.AddWithValue("@ntty", ntty);
                    cmd.Parameters.AddWithValue("@crnoteinvnum", crnoteinvnum);
                    cmd.Parameters.AddWithValue("@creditnotedate", DateTime.Parse(creditnotedate).ToString("yyyy-MM-dd"));
                    cmd.Parameters.AddWithValue("@p_gst", p_gst);
                    cmd.Parameters.AddWithValue("@cflag", cflag);
                    cmd.Parameters.AddWithValue("@updby", updby);
                    cmd.Parameters.AddWithValue("@d_flag", d_flag);
                    cmd.Parameters.AddWithValue("@ont_num", ont_num);
                    cmd.Parameters.AddWithValue("@ont_dt", ont_dt);
                    // CreatedOn is local server time in "yyyy-MM-dd HH:mm:ss" form.
                    cmd.Parameters.AddWithValue("@CreatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@IsActive", 1);
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();

                }
            }
        }

        /// <summary>
        /// Inserts one GSTR-3 line through InsertGSTR3_Report, with supply amounts, tax paid in
        /// cash, the return period and a ledger reference. No date conversion is done here:
        /// Timestamp and ReturnPeriod pass through as received, and errors propagate to the caller.
        /// </summary>
        public void InsertGSTR3_Report(string TransID, string Timestamp, string GSTNumber, string SupplyType, string SupplyNumber,
            string TotTaxValue, string CGST, string SGST, string IGST, string CESS,string Userid, string TaxPaidInCash, string InterestPaidInCash, 
            string LateFeePaidinCash,string ReturnPeriod, string LedgerID, string TransType)
        {
            // The connection string comes from "InsuranceCon", like every GST writer in this
            // class.
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTR3_Report"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // TransID is bound to @transaction_id, matching the name used by the GSTR_1
                    // and GSTR_2 procedures.
                    cmd.Parameters.AddWithValue("@transaction_id", TransID);
                    cmd.Parameters.AddWithValue("@timestamp", Timestamp);
                    cmd.Parameters.AddWithValue("@GSTNumber", GSTNumber);
                    cmd.Parameters.AddWithValue("@SupplyType", SupplyType);
                    cmd.Parameters.AddWithValue("@SupplyNumber", SupplyNumber);
                    cmd.Parameters.AddWithValue("@TotTaxValue", TotTaxValue);
                    cmd.Parameters.AddWithValue("@CGST", CGST);
                    cmd.Parameters.AddWithValue("@SGST", SGST);
                    cmd.Parameters.AddWithValue("@IGST", IGST);
                    cmd.Parameters.AddWithValue("@Cess", CESS);
                    // The creation time is generated here from the local clock and is not taken
                    // from the caller.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // The Userid argument is stored as @Createdby.
                    cmd.Parameters.AddWithValue("@Createdby", Userid);
                    cmd.Parameters.AddWithValue("@TaxPaidInCash", TaxPaidInCash);
                    cmd.Parameters.AddWithValue("@InterestPaidInCash", InterestPaidInCash);
                    cmd.Parameters.AddWithValue("@LateFeePaidinCash", LateFeePaidinCash);
                    cmd.Parameters.AddWithValue("@ReturnPeriod", ReturnPeriod);
                    cmd.Parameters.AddWithValue("@LedgerID", LedgerID);
                    // TransType is passed through as received, after the ledger reference.
                    cmd.Parameters.AddWithValue("@TransType", TransType);
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();

                }
            }
        }

        /// <summary>
        /// Runs GetApprovalsDashboardData for a user, a type and a search key, and returns every
        /// result set of the procedure as tables of one DataSet. Errors are caught and give an
        /// empty DataSet.
        /// </summary>
        public DataSet GetApprovalsDashboardData(string UserID, string Type,string SearchKey)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetApprovalsDashboardData"))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        // EndDate is always today's local date, so callers cannot ask for another
                        // cutoff date.
                        cmd.Parameters.AddWithValue("@EndDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.Parameters.AddWithValue("@SearchKey", SearchKey);
                        cmd.CommandType = CommandType.StoredProcedure;
                        // A timeout of 0 means the dashboard query is never cancelled for taking
                        // too long.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // Filling a DataSet rather than a DataTable keeps every result set the
                            // procedure returns, in order, as Tables[0], Tables[1] and so on.
                            da.Fill(ds);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs GetApprovalsCompany for a user and a status with today's date and returns all
        /// result sets; failures give an empty DataSet.
        /// </summary>
        public DataSet GetApprovalsCompany(string UserID,string status)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetApprovalsCompany"))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        // The cutoff is today's date in local time, in "yyyy-MM-dd" form.
                        cmd.Parameters.AddWithValue("@EndDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@Status", status);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return ds;
        }
        /// <summary>
        /// Runs GetApprovalsDetails for a user, status, company and search key, again with today's
        /// date as EndDate; failures are caught and give an empty DataSet.
        /// </summary>
        public DataSet GetApprovalsDetails(string UserID,string status,string Company, string SearchKey)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetApprovalsDetails"))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        // The same local-date EndDate as the other approval readers.
                        cmd.Parameters.AddWithValue("@EndDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@Status", status);
                        cmd.Parameters.AddWithValue("@Company", Company);
                        cmd.Parameters.AddWithValue("@SearchKey", SearchKey);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return ds;
        }
        /// <summary>
        /// Runs GetApprovalRecords for one company and financial year, filtered by subhead, payment
        /// type, Value1 and a search key. The financial year runs from 1 April of Year to 31 March
        /// of the next year.
        /// </summary>
        public DataSet GetApprovalRecords(string UserID, string status, string Company,string Year, string Subhead, string PaymentFor, string Value1, string SearchKey)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    // int.Parse sits inside the try, so a non-numeric or empty Year throws a
                    // FormatException that is swallowed, and the caller gets an empty DataSet.
                    int Next = (int.Parse(Year) + 1);
                    using (SqlCommand cmd = new SqlCommand("GetApprovalRecords"))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        cmd.Parameters.AddWithValue("@EndDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@Status", status);
                        cmd.Parameters.AddWithValue("@Company", Company);
                        cmd.Parameters.AddWithValue("@Year", Year);
                        cmd.Parameters.AddWithValue("@Subhead", Subhead);
                        cmd.Parameters.AddWithValue("@PaymentFor", PaymentFor);
                        // For Year "2023" the start date is "2023-04-01".
                        cmd.Parameters.AddWithValue("@finstdate", Year+ "-04-01");
                        // Next is Year plus one, so Year "2023" gives the end date "2024-03-31";
                        // the year string itself is also passed as @Year.
                        cmd.Parameters.AddWithValue("@finenddate", Next + "-03-31");
                        cmd.Parameters.AddWithValue("@Value1", Value1);
                        cmd.Parameters.AddWithValue("@SearchKey", SearchKey);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return ds;
        }


        /// <summary>
        /// Inserts one section total of a GSTR-1 summary through InsertGSTR_1_Summary, including
        /// document counts and the nil, exempt and non-GST supply amounts. Values are passed as
        /// received strings, and errors propagate to the caller.
        /// </summary>
        public void InsertGSTR_1_Summary(string TransactionID,string Timestamp,string ret_period,string gstin,string chksum,
            string ttl_igst,string sec_nm,string ttl_cgst,string ttl_cess, string ttl_tax, string ttl_val, string chksum1, 
            string ttl_rec, string ttl_sgst,string ttl_doc_issued, string net_doc_issued, string ttl_doc_cancelled, 
            string ttl_nilsup_amt, string ttl_expt_amt, string ttl_ngsup_amt)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTR_1_Summary"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The parameters are bound by name, so the order of this list does not need to
                    // match the procedure's declaration.
                    cmd.Parameters.AddWithValue("@TransactionID", TransactionID);
                    cmd.Parameters.AddWithValue("@TimeStamp", Timestamp);
                    cmd.Parameters.AddWithValue("@ret_period", ret_period);
                    cmd.Parameters.AddWithValue("@gstin", gstin);
                    cmd.Parameters.AddWithValue("@chksum", chksum);
                    cmd.Parameters.AddWithValue("@ttl_igst", ttl_igst);
                    cmd.Parameters.AddWithValue("@sec_nm", sec_nm);
                    cmd.Parameters.AddWithValue("@ttl_cgst", ttl_cgst);
                    cmd.Parameters.AddWithValue("@ttl_cess", ttl_cess);
                    cmd.Parameters.AddWithValue("@ttl_tax", ttl_tax);
                    cmd.Parameters.AddWithValue("@ttl_val", ttl_val);
                    cmd.Parameters.AddWithValue("@chksum1", chksum1);
                    cmd.Parameters.AddWithValue("@ttl_rec", ttl_rec);
                    cmd.Parameters.AddWithValue("@ttl_sgst", ttl_sgst);
                    cmd.Parameters.AddWithValue("@ttl_doc_issued", ttl_doc_issued);
                    cmd.Parameters.AddWithValue("@net_doc_issued", net_doc_issued);
                    cmd.Parameters.AddWithValue("@ttl_doc_cancelled", ttl_doc_cancelled);
                    cmd.Parameters.AddWithValue("@ttl_nilsup_amt", ttl_nilsup_amt);
                    cmd.Parameters.AddWithValue("@ttl_expt_amt", ttl_expt_amt);
                    cmd.Parameters.AddWithValue("@ttl_ngsup_amt", ttl_ngsup_amt);
                    // A new summary row is always marked active with 1.
                    cmd.Parameters.AddWithValue("@IsActive", 1);
                    // The creation time is taken from the local clock at insert time.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts one per-counterparty GSTR-1 total, keyed by ctin, through
        /// InsertGSTR_1_DetailsSummary. Errors from the database reach the caller.
        /// </summary>
        public void InsertGSTR_1_DetailsSummary(string TransactionID,string TimeStamp,string ret_period,string gstin,string chksum,string ttl_igst,string ttl_cgst,
            string ctin,string ttl_cess,string ttl_tax,string ttl_val,string chksum1,string ttl_rec,string ttl_sgst,string IsActive,string Createdon,string Sec_nm)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection connection = new SqlConnection(conn))
            {
                using (SqlCommand cmd = new SqlCommand("InsertGSTR_1_DetailsSummary"))
                {
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@TransactionID", TransactionID);
                    cmd.Parameters.AddWithValue("@TimeStamp", TimeStamp);
                    cmd.Parameters.AddWithValue("@ret_period", ret_period);
                    cmd.Parameters.AddWithValue("@gstin", gstin);
                    cmd.Parameters.AddWithValue("@chksum", chksum);
                    cmd.Parameters.AddWithValue("@ttl_igst", ttl_igst);
                    cmd.Parameters.AddWithValue("@ttl_cgst", ttl_cgst);
                    cmd.Parameters.AddWithValue("@ctin", ctin);
                    cmd.Parameters.AddWithValue("@ttl_cess", ttl_cess);
                    cmd.Parameters.AddWithValue("@ttl_tax", ttl_tax);
                    cmd.Parameters.AddWithValue("@ttl_val", ttl_val);
                    cmd.Parameters.AddWithValue("@chksum1", chksum1);
                    cmd.Parameters.AddWithValue("@ttl_rec", ttl_rec);
                    cmd.Parameters.AddWithValue("@ttl_sgst", ttl_sgst);
                    // @IsActive is sent as the constant 1 and @Createdon as the current local
                    // time.
                    cmd.Parameters.AddWithValue("@IsActive", 1);
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // The section name is added last; binding by name means its position in the
                    // list has no effect.
                    cmd.Parameters.AddWithValue("@sec_nm", Sec_nm);
                    connection.Open();
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }
        /// <summary>
        /// Looks up the OTP and TrainingToken columns of the staff row whose Userid matches, using
        /// parameterised SQL text. An unknown user gives an empty table, and query errors are
        /// swallowed and also give an empty table.
        /// </summary>
        public DataTable GetOTP(string Userid)
        {
            var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            // The user id is bound as a parameter, so its value is never inserted into the SQL
            // text.
            string Query = "Select OTP,TrainingToken from staff where Userid=@Userid";
            DataTable dt = new DataTable();
            using (SqlConnection connection = new SqlConnection(conn))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = connection;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // If more than one staff row has the same Userid, every matching row
                            // is returned.
                            da.Fill(dt);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                connection.Close();
            }
            return dt;
        }
        /// <summary>
        /// Writes one row to POS_ActivityLogs with the user, remarks, activity type, training
        /// session and IP address, stamped with the current date and time. The whole body is inside
        /// a try that discards every exception, so logging failures never reach the caller.
        /// </summary>
        public void InsertAgentLogs(string userid, string Remarks, string ActivityType, string trainingsession, string IP)
        {
            // The try covers the connection string lookup too, so even a missing "InsuranceCon"
            // entry is ignored silently, unlike in the other methods.
            try
            {
                string InsertQuery = "";
                InsertQuery = "Insert into POS_ActivityLogs(userid,CreationDate,DateTimeStamp,IPAddress,Remarks,ActivityType,TrainingSession) values(@userid,@CreationDate,@DateTimeStamp,@IPAddress,@Remarks,@ActivityType,@TrainingSession)";
                // ConnectionStringSettings.ToString returns the connection string, which gives the
                // same result as reading ConnectionString in the other methods.
                var conn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ToString();
                using (SqlConnection con = new SqlConnection(conn))
                {
                    using (SqlCommand cmd = new SqlCommand(InsertQuery))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@userid", userid);
                        // CreationDate holds only the date, for grouping logs by day.
                        cmd.Parameters.AddWithValue("@CreationDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        // DateTimeStamp holds the full local time to the second, read separately
                        // from CreationDate, so the two can differ if the call falls exactly at
                        // midnight.
                        cmd.Parameters.AddWithValue("@DateTimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@IPAddress", IP);
                        cmd.Parameters.AddWithValue("@Remarks", Remarks);
                        cmd.Parameters.AddWithValue("@ActivityType", ActivityType);
                        cmd.Parameters.AddWithValue("@TrainingSession", trainingsession);
                        con.Open();
                        cmd.ExecuteNonQuery();
                        // If ExecuteNonQuery throws, this Close is skipped, but disposing the
                        // using block still closes the connection.
                        con.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
