/*
 * Data access helpers on the partial UserAuthentication class read and write mail transfers, IP
 * logs, starred flags, bulk tags, calendar data, company lists and ledger balances across several
 * SQL Server databases, each chosen by connection-string name from the application configuration.
 * The methods keep no state between calls: each builds its own SqlConnection, runs one or two
 * stored procedures or parameterized text commands, and returns a filled DataSet, a DataTable, a
 * string or nothing. Every method that returns data catches exceptions and hands back whatever was
 * filled before the failure, while all writers except InsertIPReport let exceptions reach the
 * caller. Table and database names cannot be SQL parameters, so they pass through QuoteName before
 * being concatenated into command text. Balances flow from GetBalancesAldevexAP, which works out
 * the period start, into getbalance, which adds an opening figure to a voucher total.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        #region for transfered mails

        /// <summary>
        /// Runs the ShiftTransferMail procedure on the CLOUD2 database with the mail, priority,
        /// user, receiving address and comment values, plus the current local time. There is no try
        /// block, so a connection or procedure error is thrown to the caller. Nothing is returned,
        /// so the only sign of success is the absence of an exception.
        /// </summary>
        public void ShiftTransferMail(string Msgnum, string EmailID, string Priority, string UserID, string RecEmailID, string TransferComments)
        {
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("ShiftTransferMail"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@EmailID", EmailID);
                    cmd.Parameters.AddWithValue("@Msgnum", Msgnum);
                    cmd.Parameters.AddWithValue("@Priority", Priority);
                    // The timestamp goes to the procedure as formatted text rather than as a
                    // DateTime value, so it carries the web server's local clock and no time zone.
                    cmd.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@RecEmailID", RecEmailID);
                    cmd.Parameters.AddWithValue("@TransferComments", TransferComments);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Returns the TransferCommentsLogs rows for one task, newest first. TransferComments is
        /// aliased to Comments, so callers read a column named Comments.
        /// </summary>
        public DataSet CommentThread(string TaskID)
        {
            string query = "select TaskID,TransferComments as Comments,CommentDate,UserID from TransferCommentsLogs where TaskID=@TaskID order by CommentDate desc";
            // A missing CLOUD2 entry makes this lookup throw before the try block, so that error
            // still reaches the caller even though query errors below are swallowed.
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                // Any exception inside this block is caught and ignored, so the caller gets an
                // empty DataSet and cannot tell a failure from a task that has no comments.
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        // A CommandTimeout of 0 removes the time limit on the query; most of the
                        // readers below set it the same way.
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@TaskID", TaskID);
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            // Fill opens the closed connection itself and returns it to the closed
                            // state afterwards, which is why no explicit Open call appears in the
                            // readers.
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
        /// Runs the DelTransferMail procedure on CLOUD2 for one task and mail address. Any result
        /// sets the procedure returns become tables of the DataSet, and a failure yields an empty
        /// DataSet.
        /// </summary>
        public DataSet DelTransferMail(string TaskID, string EmailID)
        {
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("DelTransferMail"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@EmailID", EmailID);
                        cmd.Parameters.AddWithValue("@TaskID", TaskID);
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
        /// Writes one row to ip_Log_ReportMail on CommonDB_For_UI. Type is stored in Foldername and
        /// Recordno in msgnum, the two columns GetMailReadLogs filters on, so these arguments must
        /// match what that reader is later called with. Errors are not caught.
        /// </summary>
        public void insertipdetailsmail(string ip1, string ip2, string userid, string Type, string remarks, string Recordno, string EmailID)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                // The command type keeps its default of Text, so this runs as a plain
                // parameterized insert.
                string query = "insert into ip_Log_ReportMail(ip_address,ip_address2,userid,Foldername,remarks,EntryDate,msgnum,EmailID) values(@ip_address,@ip_address2,@userid,@Type,@remarks,@EntryDate,@Recordno,@EmailID)";
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    cmd.Parameters.AddWithValue("@ip_address", ip1);
                    cmd.Parameters.AddWithValue("@ip_address2", ip2);
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@Type", Type);
                    cmd.Parameters.AddWithValue("@remarks", remarks);
                    cmd.Parameters.AddWithValue("@EntryDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@Recordno", Recordno);
                    cmd.Parameters.AddWithValue("@EmailID", EmailID);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Logs through the InsertIPLogsData procedure on CommonDB_For_UI. Unlike the other
        /// writers, it catches every exception, including a failed Open, so a logging failure never
        /// interrupts the caller and is never reported.
        /// </summary>
        public void InsertIPReport(string UserID, string Type, string IPAddress, string Remarks, string Recordno)
        {
            string constr = "";
            string query = "InsertIPLogsData";
            constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.Parameters.AddWithValue("@IPAddress", IPAddress);
                        cmd.Parameters.AddWithValue("@EntryDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd.Parameters.AddWithValue("@Remarks", Remarks);
                        cmd.Parameters.AddWithValue("@Recordno", Recordno);
                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {

                }
                conn.Close();
            }
        }
        /// <summary>
        /// Reads back the rows insertipdetailsmail wrote for one message number and folder name,
        /// newest first. ip_address is exposed as IPAddress, and the second address column is not
        /// selected.
        /// </summary>
        public DataSet GetMailReadLogs(string Msgnum, string Foldername)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string query = "Select ip_address as IPAddress,UserID,FolderName,Remarks,EntryDate,Msgnum,EmailID from ip_Log_ReportMail where msgnum=@msgnum and foldername=@foldername order by EntryDate desc";
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@msgnum", Msgnum);
                        cmd.Parameters.AddWithValue("@foldername", Foldername);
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
        /// Sets IsStarred on the rows that match both msgnum and folderpath in the table named by
        /// Tablename. The Foldername argument fills the folderpath condition. Errors propagate, and
        /// the affected-row count is discarded, so zero matches passes silently.
        /// </summary>
        public void UpdateStarredMail(string Msgnum, string Tablename, string Foldername, bool IsStarred)
        {
            string query = "";
            // The table name is bracket-quoted by QuoteName, so "dbo.Inbox" becomes
            // "[dbo].[Inbox]"; the values themselves stay as parameters.
            query = "update " + QuoteName(Tablename) + " set IsStarred=@IsStarred where msgnum=@msgnum and folderpath=@folderpath";
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    // AddWithValue infers a bit parameter from the bool, so true is sent as 1 and
                    // false as 0.
                    cmd.Parameters.AddWithValue("@IsStarred", IsStarred);
                    cmd.Parameters.AddWithValue("@msgnum", Msgnum);
                    cmd.Parameters.AddWithValue("@folderpath", Foldername);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Runs the GetBank_CCNumbers procedure on InsuranceCon with the caller's input type and
        /// value; a failure yields an empty DataSet.
        /// </summary>
        public DataSet GetBank_CCNumbers(string InputType, string Value)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetBank_CCNumbers"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@InputType", InputType);
                        cmd.Parameters.AddWithValue("@Value", Value);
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
        /// This reader has the same shape as GetBank_CCNumbers but calls the GetBalances procedure
        /// on InsuranceCon.
        /// </summary>
        public DataSet GetBalances(string InputType, string Value)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetBalances"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@InputType", InputType);
                        cmd.Parameters.AddWithValue("@Value", Value);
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
        /// Returns the balance from the start of the current April-based year up to today. Aldevex
        /// is passed to getbalance as the database name prefix and AldevexCode as the party code.
        /// </summary>
        public string GetBalancesAldevexAP(string Type, string Number, string Aldevex, string AldevexCode)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string bankbal = "";
            string frmtxt = "";
            // From January to March, the period started on 1 April of the previous calendar year.
            // From April onward, it started on 1 April of the current year.
            if (System.DateTime.Now.Month < 4)
            {
                frmtxt = DateTime.Now.AddYears(-1).Year.ToString() + "-04-01";
            }
            else
            {
                frmtxt = DateTime.Now.Year.ToString() + "-04-01";
            }
            // The end date is today as "yyyy-MM-dd", so voucher dates up to and including today
            // are counted. getbalance returns "0" if anything fails.
            bankbal = getbalance(AldevexCode, frmtxt, DateTime.Now.ToString("yyyy-MM-dd"), Aldevex, constr, Type);

            return bankbal;
        }

        /// <summary>
        /// Runs the GetAldevexBalance procedure on InsuranceCon and expects two result sets:
        /// Opening in the first row of table 0 and LedgerBal in the first row of table 1. It
        /// returns their decimal sum as a string.
        /// </summary>
        public string GetAldevexBalance(string Type, string PeriodTo, string Aldevex, string AldevexCode)
        {
            DataSet ds = new DataSet();
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            decimal Opening = 0;
            decimal LedgerBal = 0;
            decimal Balance = 0;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetAldevexBalance"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@InputType", Type);
                        cmd.Parameters.AddWithValue("@AldevexCode", AldevexCode);
                        cmd.Parameters.AddWithValue("@AldevexName", Aldevex);
                        cmd.Parameters.AddWithValue("@PeriodTo", PeriodTo);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(ds);
                        }
                        // TryParse leaves 0 when the text cannot be parsed, so a NULL value, which
                        // reads back as an empty string, counts as 0. If the procedure returns
                        // fewer than two tables or an empty table, the indexer throws and the
                        // catch keeps whatever was parsed before. For example, Opening "1000.50"
                        // with LedgerBal "-250.25" returns "750.25", but Opening "1000.50" with no
                        // second table returns "1000.50".
                        decimal.TryParse(ds.Tables[0].Rows[0]["Opening"].ToString(), out Opening);
                        decimal.TryParse(ds.Tables[1].Rows[0]["LedgerBal"].ToString(), out LedgerBal);
                    }
                }
                catch (Exception ex)
                {

                }
                conn.Close();
            }
            Balance = Opening + LedgerBal;
            return Balance.ToString();
        }
        /// <summary>
        /// Computes a party's balance as an opening figure from one query plus a voucher total from
        /// a second query. Both run on constr1 against databases whose names are built from DBNAME
        /// and a year value, and the result is returned as a string.
        /// </summary>
        protected string getbalance(string party_code, string frmtext, string totxt, string DBNAME, string constr1, string Type)
        {
            // op stays 0 until the final addition, so any exception reaching the outer catch makes
            // the method return "0".
            Double opening = 0;
            Double Amount = 0;
            Double op = 0;
            try
            {
                string Sqlstr0 = "";
                string Sqlstr1 = "";
                Double op1;
                Double op1n;
                DataTable dt0 = new DataTable();
                dt0.Reset();
                string YRVAL = "";
                // YRVAL is the calendar year in which frmtext's April-based year began: a frmtext
                // in February gives the previous year, and one in April or later gives the same
                // year. A frmtext that DateTime.Parse rejects sends control to the outer catch,
                // which returns "0".
                if (System.DateTime.Parse(frmtext).Month < 4) YRVAL = (System.DateTime.Parse(frmtext).Year - 1).ToString(); else YRVAL = System.DateTime.Parse(frmtext).Year.ToString();
                if (Type == "BANK")
                {
                    // For BANK, the opening comes from GLMST in a database named DBNAME plus
                    // YRVAL, matched on the three concatenated code columns. For example, DBNAME
                    // "Acc" with YRVAL "NNNN" reads [AccNNNN].dbo.GLMST.
                    Sqlstr0 = "select GL_OB_BAL as Opening from " + QuoteName(DBNAME + YRVAL) + ".dbo.GLMST where (GL_MAIN+GL_SUBHEAD+GL_MINOR)=@party_code";
                }
                else if (Type == "CC")
                {
                    // For CC, the opening comes from the Vendor table of the unsuffixed DBNAME
                    // database, and the column is chosen by the name vn_ob_ plus YRVAL. Any other
                    // Type leaves both query strings empty, both fills fail and are caught, and
                    // the method returns "0".
                    Sqlstr0 = "select vn_ob_" + YRVAL + " as Opening from " + QuoteName(DBNAME) + ".dbo.Vendor where VN_VEN_COD=@party_code";
                }

                using (SqlConnection conn = new SqlConnection(constr1))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(Sqlstr0))
                        {
                            cmd.Connection = conn;
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            // A null party code is sent as DBNull, so the parameter is still
                            // supplied to the query.
                            cmd.Parameters.AddWithValue("@party_code", (object)party_code ?? DBNull.Value);
                            using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                            {
                                sda.Fill(dt0);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    conn.Close();
                }

                if (dt0.Rows.Count > 0)
                {
                    // Looking up "opening" finds the alias "Opening" because DataTable falls back
                    // to a case-insensitive column match. A NULL opening reads back as an empty
                    // string, Double.Parse throws, and the outer catch returns "0" even when
                    // vouchers exist.
                    op1 = Double.Parse(dt0.Rows[0]["opening"].ToString());
                    opening = (op1);
                }
                else
                {
                    opening = 0;
                }
                // CC sums the vouchers posted to the party's sub-ledger under the fixed code. BANK
                // sums the vouchers whose vc_code equals the party code. Both are limited to the
                // inclusive range from frmtext to totxt in the year-suffixed database.
                if (Type == "CC")
                    Sqlstr1 = "select sum(vc_amount) as vc_amount from " + QuoteName(DBNAME + YRVAL) + ".dbo.voucher where vc_sub_led=@party_code and vc_code='250010' and vc_vouchdt between @frmtext and @totxt";
                else if (Type == "BANK")
                    Sqlstr1 = "select sum(vc_amount) as vc_amount from " + QuoteName(DBNAME + YRVAL) + ".dbo.voucher where vc_code=@party_code and vc_vouchdt between @frmtext and @totxt";

                // Reset clears both the rows and the columns left by the opening query, so the
                // second fill builds a fresh schema with vc_amount.
                dt0.Reset();
                using (SqlConnection conn = new SqlConnection(constr1))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(Sqlstr1))
                        {
                            cmd.Connection = conn;
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            cmd.Parameters.AddWithValue("@party_code", (object)party_code ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@frmtext", (object)frmtext ?? DBNull.Value);
                            cmd.Parameters.AddWithValue("@totxt", (object)totxt ?? DBNull.Value);
                            using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                            {
                                sda.Fill(dt0);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    conn.Close();
                }
                if (dt0.Rows.Count > 0)
                {
                    // SUM over no matching rows still returns one row holding NULL, which reads
                    // back as an empty string. This check turns it into 0 instead of letting
                    // Double.Parse throw.
                    if (dt0.Rows[0]["vc_amount"].ToString().Length > 0)
                    {
                        op1n = Double.Parse(dt0.Rows[0]["vc_amount"].ToString());
                        Amount = op1n;
                    }
                    else
                    {
                        Amount = 0;
                    }
                }
                else
                {
                    Amount = 0;
                }
                // For example, an opening of 5000 and a voucher total of -1200 give "3800".
                op = opening + Amount;
                return op.ToString();

            }
            catch (Exception ex)
            {
                return op.ToString();
            }
        }
        public DataSet GetCompanies(string Userid = "")
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CompaniesList"))
                    {
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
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
        /// Runs the GetAvailLimit procedure on CLOUD2 with a single value; a failure yields an
        /// empty DataSet.
        /// </summary>
        public DataSet GetAvailLimit(string Value)
        {
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetAvailLimit"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Value", Value);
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
        /// Runs the InsertfutureSupplier procedure on the Travels database, recording Userid as
        /// entry_by along with the current local time. Errors propagate to the caller.
        /// </summary>
        public void InsertfutureSupplier(string Msgnum, string TYPE, string company, string Userid, string DomainList, string frommail)
        {
            string constr = ConfigurationManager.ConnectionStrings["Travels"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand("InsertfutureSupplier"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@company", company);
                    cmd.Parameters.AddWithValue("@msgnum", Msgnum);
                    cmd.Parameters.AddWithValue("@TYPE", TYPE);
                    cmd.Parameters.AddWithValue("@entry_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@entry_by", Userid);
                    cmd.Parameters.AddWithValue("@DomainList", DomainList);
                    cmd.Parameters.AddWithValue("@FromMail", frommail);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Calls the GetTransactionsList procedure, choosing the database by InputType. Only the
        /// exact, case-sensitive value "CC" uses InsuranceCon; any other value, null included, uses
        /// CLOUD2. InputType is also passed to the procedure itself.
        /// </summary>
        public DataSet GetTransactions(string Value, string InputType)
        {
            string constr = "";
            if (InputType == "CC")
                constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            else
                constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTransactionsList"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Value", Value);
                        cmd.Parameters.AddWithValue("@InputType", InputType);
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
        /// Uses the same procedure and parameters as GetTransactions, but always on TravelsMAIN
        /// regardless of InputType.
        /// </summary>
        public DataSet GetTransactions2(string Value, string InputType)
        {
            string constr = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTransactionsList"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Value", Value);
                        cmd.Parameters.AddWithValue("@InputType", InputType);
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
        /// Runs the GetNotificationTransactions procedure on InsuranceCon. It adds today's date as
        /// "yyyy-MM-dd", so the procedure's notion of today follows the web server's clock, not the
        /// database server's.
        /// </summary>
        public DataSet GetNotificationTransactions(string Value, string InputType, string Userid)
        {
            string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetNotificationTransactions"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Value", Value);
                        cmd.Parameters.AddWithValue("@InputType", InputType);
                        cmd.Parameters.AddWithValue("Userid", Userid);
                        cmd.Parameters.AddWithValue("@Today", DateTime.Now.ToString("yyyy-MM-dd"));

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

        public DataSet GetCalenderDetails(string Value, string InputType)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetCalenderList"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@sno", Value);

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
        #endregion
        #region Tagging

        /// <summary>
        /// Lists the mails that UpdateBulkTagging would tag, because both use the same WHERE
        /// clause. Subject and sender are matched as substrings, only mails dated before today are
        /// included, and only rows whose MappingType is null or empty qualify.
        /// </summary>
        public DataSet GetMatchedMailForMapping(string subject, string Frommail, string Tablename)
        {
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            // The parameters sit inside LIKE patterns, so any % or _ in the subject or sender acts
            // as a wildcard. An empty subject becomes '%%', which matches every non-null subject.
            string query = "select * from " + QuoteName(Tablename) + " where subject like  '%'+@subject+'%' and frommail like '%'+ @frommail+'%' and maildate<@maildate and (MappingType is null or len(MappingType)=0)";
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@subject", subject);
                        cmd.Parameters.AddWithValue("@frommail", Frommail);
                        // Today's date is sent without a time part, so maildate < @maildate leaves
                        // out everything from midnight today onward.
                        cmd.Parameters.AddWithValue("@maildate", DateTime.Now.ToString("yyyy-MM-dd"));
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
        /// Tags every matching untagged mail with the vendor name, tag, mapping type and record ID,
        /// and sets MailRead to 1. Once MappingType is non-empty, those rows drop out of
        /// GetMatchedMailForMapping and of later calls; an empty MappingType leaves them matchable.
        /// Errors propagate, and the row count is discarded.
        /// </summary>
        public void UpdateBulkTagging(string subject, string Frommail, string tablename, string VendorName, string VendorTag, string MappingType, string RecordID)
        {
            string query = "";
            query = "Update " + QuoteName(tablename) + " set Vendorname=@Vendorname,VendorTag=@VendorTag,MappingType=@MappingType,RecordID=@RecordID,MailRead=1 where subject like  '%'+@subject+'%' and frommail like '%'+ @frommail+'%' and maildate<@maildate and (MappingType is null or len(MappingType)=0)";
            string constr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(constr))
            {
                using (SqlCommand cmd = new SqlCommand(query))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@Vendorname", VendorName);
                    cmd.Parameters.AddWithValue("@VendorTag", VendorTag);
                    cmd.Parameters.AddWithValue("@MappingType", MappingType);
                    cmd.Parameters.AddWithValue("@RecordID", RecordID);
                    cmd.Parameters.AddWithValue("@subject", subject);
                    cmd.Parameters.AddWithValue("@frommail", Frommail);
                    cmd.Parameters.AddWithValue("@maildate", DateTime.Now.ToString("yyyy-MM-dd"));
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        #endregion

        public DataSet GetCalenderData(string FrmDate, string Todate, string Userid)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetCalenderData"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@fromdate", FrmDate);
                        cmd.Parameters.AddWithValue("@EndDate", Todate);
                        cmd.Parameters.AddWithValue("@Userid", Userid);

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
        /// Runs the GetDetailsforCalender procedure on CommonDB_For_UI for a period and a user; a
        /// failure yields an empty DataSet.
        /// </summary>
        public DataSet GetDetailsforCalender(string FrmDate, string Todate, string Userid)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDetailsforCalender"))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Periodfrm", FrmDate);
                        cmd.Parameters.AddWithValue("@Periodto", Todate);
                        cmd.Parameters.AddWithValue("@Userid", Userid);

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
        /// Returns two tables in a fixed order, both read from the database named AldevexName
        /// through the CommonDB_For_UI connection. Table 0 holds the GLMST openings (Opening and
        /// Code) for the two fixed codes. Table 1 holds the voucher totals (Code and AMOUNT) for
        /// the same codes.
        /// </summary>
        public DataSet GetPartyVendorBalanceComanywise(string AldevexName)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string query = "";
            query = "SELECT GL_OB_BAL as Opening,(GL_MAIN + GL_SUBHEAD + GL_MINOR) as Code FROM " + QuoteName(AldevexName) + ".dbo.GLMST wHERE (GL_MAIN + GL_SUBHEAD + GL_MINOR) IN ('162010', '250010') order by Code";
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dt1 = new DataTable();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                // The table is added even when its fill failed, so the DataSet always has two
                // tables, possibly empty, and indexing Tables[0] or Tables[1] does not throw.
                ds.Tables.Add(dt);
                conn.Close();
            }

            // GROUP BY gives one row per code, and both queries sort by code, so the rows of the
            // two tables line up by position only when both codes appear in both. Callers should
            // match rows on Code.
            query = "SELECT DISTINCT(VC_CODE) as Code,SUM(VC_AMOUNT) AS AMOUNT FROM " + QuoteName(AldevexName)+".DBO.Voucher WHERE VC_CODE='162010' OR VC_CODE='250010' GROUP BY VC_CODE ORDER BY VC_CODE";
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                        {
                            sda.Fill(dt1);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                ds.Tables.Add(dt1);
                conn.Close();
            }


            return ds;
        }

        /// <summary>
        /// Makes a possibly dotted object name usable in SQL text by bracketing each dot-separated
        /// part and doubling any closing bracket inside it.
        /// </summary>
        private static string QuoteName(string name)
        {
            // For example, "db.dbo.T" becomes "[db].[dbo].[T]" and "a]b" becomes "[a]]b]". A null
            // name becomes "[]", and splitting also breaks a name that contains a dot inside one
            // part.
            return string.Join(".", (name ?? string.Empty).Split('.').Select(p => "[" + p.Replace("]", "]]") + "]"));
        }

        /// <summary>
        /// Runs Query unchanged as command text on CommonDB_For_UI and returns the first result set
        /// as a DataTable; any failure returns an empty table.
        /// </summary>
        public DataTable GetDataB2b(string Query)
        {
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = conn;
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandTimeout = 0;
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
    }
}
