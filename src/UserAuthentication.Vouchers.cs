/*
 * Runs SQL against several databases, each picked by its connection-string name, for mail-read
 * flags, schema browsing, dynamic module fields, payment checks and voucher and banking records.
 * Each method builds its own connection and command on every call, and the methods share no
 * instance state. Most reads fill a DataSet through a SqlDataAdapter and swallow exceptions, so a
 * failure comes back as empty data. The plain writes let exceptions reach the caller. Voucher
 * numbers link several methods: Getvoucherno issues a six-character number, Checkvoucher counts
 * existing rows with a number, InsertVoucher writes one, and InsertBankingData marks DONE only a
 * six-character number.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace AdminPanelAPI
{
    public partial class UserAuthentication:IDisposable
    {
        /// <summary>
        /// Counts permission rows whose MailReadonOpen column equals Userid and returns that count
        /// as one table with a single row and a cnt column. Any exception is swallowed. A failed
        /// connection or query therefore yields a DataSet with no tables rather than a count of
        /// zero, and indexing Tables[0] on that result throws.
        /// </summary>
        public DataSet CheckMailReadPerm(string Userid)
        {
            // A missing InsuranceCon entry makes the indexer return null, so reading
            // ConnectionString throws NullReferenceException outside the try and reaches the
            // caller.
            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "select count(*) as cnt from permission where MailReadonOpen=@Userid";
            // The connection is not opened here because SqlDataAdapter.Fill opens a closed
            // connection itself and closes it when done. The using block still disposes it if Fill
            // throws.
            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        // Userid is bound as a parameter, so its text never becomes part of the
                        // SQL.
                        dd.Parameters.AddWithValue("@Userid", Userid);
                        // A CommandTimeout of 0 lets the query wait without limit instead of the
                        // default 30 seconds.
                        dd.CommandTimeout = 0;

                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Sets mailread to 1 in the table named by Tablename for the row matching both the message
        /// number and the folder path, so the same msgnum in another folder is left alone. A table
        /// name cannot be a SQL parameter, so it is spliced into the text after passing through
        /// QuoteName, while the two values are bound. Nothing is caught: connection or SQL errors,
        /// including a missing table, reach the caller, and matching zero rows is not reported.
        /// </summary>
        public void UpdateMailRead(string Tablename, string Foldername, string Msgnum)
        {
            string conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            string Cmdd = "";
            Cmdd = "update "+QuoteName(Tablename)+" set mailread=1 where msgnum=@msgnum and FolderPath=@folderpath";
            using (SqlConnection con = new SqlConnection(conName))
            {
                using(SqlCommand dd = new SqlCommand(Cmdd))
                {
                    dd.Connection = con;
                    dd.CommandType = System.Data.CommandType.Text;
                    dd.Parameters.AddWithValue("@msgnum", Msgnum);
                    dd.Parameters.AddWithValue("@folderpath", Foldername);
                    // Unlike the adapter-based reads, ExecuteNonQuery needs the connection opened
                    // explicitly first.
                    con.Open();
                    dd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Lists the database names on the chosen server, one row per database, under the
        /// DatabaseName column. The dbid&gt;4 filter drops the SQL Server system databases, which
        /// take ids 1 to 4. A failed query returns an empty DataSet.
        /// </summary>
        public DataSet LoadDatabase(string Servername)
        {

            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "select Name as DatabaseName from master.sys.sysdatabases where dbid>4";

            // Both sides are upper-cased, so "cloud2" and "Cloud2" both pick the CLOUD2 string.
            // Any unmatched name, including an empty one, keeps the InsuranceCon default. A null
            // Servername throws NullReferenceException here, before the try, so that error is not
            // swallowed.
            if (Servername.ToUpper() == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else if (Servername.ToUpper() == "PRINEREX".ToUpper())
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;
                       

                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Uses the same listing and server selection as LoadDatabase, but returns each name twice,
        /// as ColValue and ColValue1, and returns only the first table. If the query fails, the
        /// swallowed exception leaves the DataSet with no tables, and Tables[0] then throws
        /// IndexOutOfRangeException to the caller instead of returning an empty table.
        /// </summary>
        public DataTable LoadDatabaseNEW(string Servername)
        {

            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "select Name as ColValue,Name as ColValue1 from master.sys.sysdatabases where dbid>4";

            if (Servername.ToUpper() == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else if (Servername.ToUpper() == "PRINEREX".ToUpper())
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;


                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret.Tables[0];
        }
        /// <summary>
        /// Lists the base tables of database Dbname on the selected server; views are excluded by
        /// the TABLE_TYPE filter. Each name is duplicated into ColValue and ColValue1. Dbname goes
        /// through QuoteName and becomes the first part of a three-part name, so the query reads
        /// that database's INFORMATION_SCHEMA on whatever server the connection points at. A
        /// failure returns an empty DataSet.
        /// </summary>
        public DataSet LoadDatabaseTables(string Servername,string Dbname)
        {

            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "SELECT TABLE_NAME as ColValue,TABLE_NAME as ColValue1 FROM " + QuoteName(Dbname) + ".INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE'";

            if (Servername.ToUpper() == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else if (Servername.ToUpper() == "PRINEREX".ToUpper())
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;


                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Returns the database, table and column names from Dbname's INFORMATION_SCHEMA.COLUMNS,
        /// filtered by COND. COND is appended verbatim as the entire WHERE clause, so it must be a
        /// complete SQL predicate such as TABLE_NAME='X'. An empty COND leaves a bare WHERE, the
        /// query fails, and the swallowed error yields an empty DataSet.
        /// </summary>
        public DataSet LoadDatabaseTableColumns(string Servername, string Dbname,string COND)
        {

            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "SELECT table_catalog as Dbname, TABLE_NAME as TableName,Column_Name as ColumnName FROM " + QuoteName(Dbname) + ".INFORMATION_SCHEMA.COLUMNS WHERE "+COND;

            if (Servername.ToUpper() == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else if (Servername.ToUpper() == "PRINEREX".ToUpper())
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;


                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        public DataTable LoadDatabaseTableColumnsv2(string Servername, string Dbname,string TABLE_NAME)
        {

            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string Cmdd = "";
            Cmdd = "SELECT Column_Name as ColValue,Column_Name as ColValue1 FROM " + QuoteName(Dbname) + ".INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@TableName";

            if (Servername.ToUpper() == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else if (Servername.ToUpper() == "PRINEREX".ToUpper())
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {

                    using (SqlCommand dd = new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;
                        // A null TABLE_NAME is sent as DBNull. Under default null handling,
                        // TABLE_NAME=NULL is true for no row, so the result is an empty table
                        // rather than an error.
                        dd.Parameters.AddWithValue("@TableName", (object)TABLE_NAME ?? DBNull.Value);


                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret.Tables[0];
        }
        public DataSet GetOtherServerData(string Query, string RecordNo, string Servername)
        {

            string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            // Here the server name is compared exactly, without upper-casing, so only the exact
            // upper-case spellings move away from the CommonDB_For_UI default.
            if (Servername == "PRINEREX")
                conName = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
            else if (Servername == "CLOUD2")
                conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
           

            SqlConnection con = new SqlConnection(conName);
            DataSet toret = new DataSet();
            using (con)
            {
                try
                {



                    using (SqlCommand dd = new SqlCommand(Query))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;
                        dd.Parameters.AddWithValue("@RecordNo", RecordNo);
                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Adds one field definition for a dynamic module through the InsertModuleFieldsDynamic
        /// stored procedure on CommonDB_For_UI. Only the identity, source location, sequence and
        /// flag arguments come from the caller. Layout positions and sizes, the mandatory,
        /// dependent and visibility flags, the value type, the parent and the link column get fixed
        /// values. Exceptions are not caught, so a failed insert reaches the caller.
        /// </summary>
        public void InsertModuleFieldsDynamic(string Userid, int ModuleID, string ModuleName, string FieldName, string ServerName, string Dbname, string TabName, string Colname, int Seqno, bool IsMainCol,bool IsExcelUpload,string InputType,bool IsAutoGenerateCol)
        {
            string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(conName))
            {
                using (SqlCommand dd = new SqlCommand("InsertModuleFieldsDynamic"))
                {
                    dd.Connection = con;
                    dd.CommandType = System.Data.CommandType.StoredProcedure;
                    dd.Parameters.AddWithValue("@Userid", Userid);
                    dd.Parameters.AddWithValue("@ModuleID", ModuleID);
                    dd.Parameters.AddWithValue("@ModuleName", ModuleName);
                    dd.Parameters.AddWithValue("@FieldName",FieldName);
                    // InputType is stored as @FieldType.
                    dd.Parameters.AddWithValue("@FieldType", InputType);
                    dd.Parameters.AddWithValue("@ServerName", ServerName);
                    dd.Parameters.AddWithValue("@Dbname", Dbname);
                    dd.Parameters.AddWithValue("@TabName", TabName);
                    dd.Parameters.AddWithValue("@Colname", Colname);
                    dd.Parameters.AddWithValue("@IsActive", true);
                    // The creation time is the server's local time, sent as a yyyy-MM-dd HH:mm:ss
                    // string rather than as a DateTime value.
                    dd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    dd.Parameters.AddWithValue("@Seqno", Seqno);
                    dd.Parameters.AddWithValue("@IsMainCol", IsMainCol);
                    dd.Parameters.AddWithValue("@Width", "0");
                    dd.Parameters.AddWithValue("@IsMandatory", true);
                    dd.Parameters.AddWithValue("@ValueType", "TEXT");
                    dd.Parameters.AddWithValue("@LeftPos", "0");
                    dd.Parameters.AddWithValue("@TopPos", "0");
                    dd.Parameters.AddWithValue("@Height", "0");
                    dd.Parameters.AddWithValue("@IsDependent", false);
                    dd.Parameters.AddWithValue("@ParentID", "0");
                    dd.Parameters.AddWithValue("@DefaultVisibility", true);
                    dd.Parameters.AddWithValue("@LinkCol", "");
                    // The Read* values repeat the write location: the same server, database, table
                    // and column are passed again.
                    dd.Parameters.AddWithValue("@ReadServername", ServerName);
                    dd.Parameters.AddWithValue("@ReadDbname", Dbname);
                    dd.Parameters.AddWithValue("@ReadTabname",TabName);
                    dd.Parameters.AddWithValue("@ReadColname", Colname);
                    dd.Parameters.AddWithValue("@IsExcelUpload",IsExcelUpload);
                    dd.Parameters.AddWithValue("@IsAutoGenerateCol",IsAutoGenerateCol);
                    con.Open();
                    dd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }
        /// <summary>
        /// Returns how many active ModuleFieldID_New rows belong to ModuleID, so a positive result
        /// means the module already has fields. Any failure is swallowed and leaves CNT at 0, so an
        /// unreachable database looks the same as a module with no fields.
        /// </summary>
        public int CheckDynamicModuleExist(int ModuleID)
        {
            int CNT = 0;
            string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string Cmdd = "";
            Cmdd = "select count(*) as cnt from ModuleFieldID_New where ModuleID=@RecordNo and isactive=1";

            DataSet toret = new DataSet();
            SqlConnection con = new SqlConnection(conName);
            using (con)
            {
                try
                {
                    using (SqlCommand dd=new SqlCommand(Cmdd))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        dd.CommandTimeout = 0;
                        // ModuleID is bound to the parameter named @RecordNo, which the query text
                        // uses as its placeholder.
                        dd.Parameters.AddWithValue("@RecordNo",ModuleID);
                        using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                        {
                            bankRec.Fill(toret);
                        }
                    }

                    // count(*) always yields exactly one row, so Rows[0] exists whenever the query
                    // ran. TryParse keeps CNT at 0 if the value cannot be parsed.
                    int.TryParse(toret.Tables[0].Rows[0]["cnt"].ToString(),out CNT);
                    
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return CNT;
        }
        /// <summary>
        /// Calls the CheckPaymentRecord procedure with a date window centred on DueDate, plus the
        /// amount, description, transaction date and apid, and returns whatever result sets it
        /// gives. The window spans seven days either side. For example, a due date on day 15 of a
        /// month gives a start of day 8 and an end of day 22, both formatted yyyy-MM-dd. Query
        /// failures are swallowed and return an empty DataSet.
        /// </summary>
        public DataSet CheckAPRecord(string Amount,string DueDate,string descrip,string TransDate,string apid)
        {
            int CNT = 0;
            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            // DueDate is parsed before the try, using the current culture. An unparseable DueDate
            // therefore throws FormatException and a null one throws ArgumentNullException, both
            // reaching the caller. The date is parsed a second time so the end bound is computed
            // from the original date, not from the already shifted start.
            DateTime startdate = DateTime.Parse(DueDate);
            startdate = startdate.AddDays(-7);
            string StDate = startdate.ToString("yyyy-MM-dd");
            startdate = DateTime.Parse(DueDate);
            startdate = startdate.AddDays(7);
            string EndDate = startdate.ToString("yyyy-MM-dd");

            DataSet toret = new DataSet();
            SqlConnection con = new SqlConnection(conName);
            using (con)
            {
                try
                {
                    using (SqlCommand cmd=new SqlCommand("CheckPaymentRecord"))
                    {
                       cmd.Connection = con;
                       cmd.CommandType = System.Data.CommandType.StoredProcedure;
                       cmd.CommandTimeout = 0;
                       // The bounds travel as strings. Amount, descrip, TransDate and apid are
                       // passed through unchanged, leaving any conversion to the procedure.
                       cmd.Parameters.AddWithValue("@stdate",StDate);
                       cmd.Parameters.AddWithValue("@enddate",EndDate);
                       cmd.Parameters.AddWithValue("@amount", Amount);
                       cmd.Parameters.AddWithValue("@descrip", descrip);
                       cmd.Parameters.AddWithValue("@transdate", TransDate);
                       cmd.Parameters.AddWithValue("@apid",apid);


                        using (SqlDataAdapter bankRec = new SqlDataAdapter(cmd))
                        {
                            bankRec.Fill(toret);
                        }
                    }

                    
                    
                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Calls the GetExcelColumn procedure with the upload type and value and returns only its
        /// first result set. A failed call leaves no tables because the error is swallowed, so
        /// Tables[0] then throws.
        /// </summary>
        public DataTable GetExcelColumn(string UploadType,string Value)
        {
            string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            DataSet toret = new DataSet();
            SqlConnection con = new SqlConnection(conName);
            using (con)
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetExcelColumn"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@uploadtype", UploadType);
                        cmd.Parameters.AddWithValue("@Value", Value);

                        using (SqlDataAdapter bankRec = new SqlDataAdapter(cmd))
                        {
                            bankRec.Fill(toret);
                        }
                    }



                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret.Tables[0];
        }
        /// <summary>
        /// Returns the next voucher number for Type as a six-character zero-padded string, taken
        /// from the hpparam counter row with PAR_TYPE 'FA' in database dbname. An empty string
        /// comes back in three cases: no counter row matches, the number exceeds 999999, or
        /// anything fails, since every exception ends in the outer catch. InsertBankingData marks a
        /// six-character voucher number DONE and anything else, including this empty string,
        /// PENDING.
        /// </summary>
        public String Getvoucherno(string dbname, string Type)
        {
            string ret = "";
            DataSet toret = new DataSet();

            try
            {
                string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                // This single UPDATE increments the counter and, through OUTPUT deleted, returns
                // the value held before the increment. Each call that updates the row therefore
                // gets a different prior value. For example, a counter at 41 becomes 42 and the
                // query returns 41.
                string command = "update " + QuoteName(dbname) + ".dbo.hpparam set PAR_RM_TOT = PAR_RM_TOT + 1 output deleted.PAR_RM_TOT where PAR_TYPE = 'FA' and Par_ID = @Type";
                SqlConnection con = new SqlConnection(conName);
                using (con)
                {
                    try
                    {

                        using (SqlCommand dd = new SqlCommand(command))
                        {
                            dd.Connection = con;
                            dd.CommandType = System.Data.CommandType.Text;
                            dd.CommandTimeout = 0;
                            // Type is bound, but dbname is spliced in through QuoteName because a
                            // database name cannot be a parameter.
                            dd.Parameters.AddWithValue("@Type", Type);
                            using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                            {
                                bankRec.Fill(toret);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    con.Close();

                }
                // If the first update failed, its swallowed exception leaves toret with no tables,
                // so Tables[0] throws and the outer catch produces an empty string.
                if (toret != null)
                {
                    if (toret.Tables[0].Rows.Count > 0)
                    {
                        // value becomes the old counter plus one, which equals the counter's new
                        // value: 41 from the OUTPUT gives voucher number 42.
                        double value = 0;
                        value = double.Parse(toret.Tables[0].Rows[0]["PAR_RM_TOT"].ToString());
                        value++;
                        // The PAR_RM_TOT<@temp guard means this update can only raise the counter.
                        // The first statement already left the counter at value, so this changes
                        // nothing unless the counter fell below value in between.
                        string command1 = "update " + QuoteName(dbname) + ".dbo.hpparam set PAR_RM_TOT=@temp where PAR_TYPE='FA' and Par_ID=@Type and PAR_RM_TOT<@temp";
                        using (SqlConnection conn = new SqlConnection(conName))
                        {
                            using (SqlCommand cmd = new SqlCommand(command1))
                            {
                                cmd.Connection = conn;
                                cmd.CommandType = System.Data.CommandType.Text;
                                cmd.Parameters.AddWithValue("@temp", value);
                                cmd.Parameters.AddWithValue("@Type", Type);
                                conn.Open();
                                cmd.ExecuteNonQuery();
                                conn.Close();
                            }
                        }
                        // The branches pad to six digits: 7 gives 000007, 42 gives 000042, and
                        // 123456 stays 123456. A value above 999999 matches no branch and leaves
                        // ret empty.
                        if (value <= 9)
                        {
                            ret = "00000" + value.ToString();
                        }
                        else if (value >= 10 && value <= 99)
                        {
                            ret = "0000" + value.ToString();
                        }
                        else if (value >= 100 && value <= 999)
                        {
                            ret = "000" + value.ToString();
                        }
                        else if (value >= 1000 && value <= 9999)
                        {
                            ret = "00" + value.ToString();
                        }
                        else if (value >= 10000 && value <= 99999)
                        {
                            ret = "0" + value.ToString();
                        }
                        else if (value >= 100000 && value <= 999999)
                        {
                            ret = value.ToString();
                        }
                    }
                }
            }
            catch (Exception er)
            {
                string err = er.ToString();
            }
            return ret.ToString();
        }
        /// <summary>
        /// Returns how many voucher rows in dbname already have this type and voucher number. A
        /// result of 0 means the number is unused, 1 or more means it is taken, and -1 means the
        /// lookup failed. Every column is selected, but only the row count is used.
        /// </summary>
        public int Checkvoucher(string dbname, string type, string voucherno)
        {
            DataSet toret = new DataSet();
            int ret = 0;
            try
            {
                string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

                string command = "";
                command = "select * from " + QuoteName(dbname) + ".dbo.voucher where vc_type=@Type and vc_vouchno=@Vouchno";

                SqlConnection con = new SqlConnection(conName);
                using (con)
                {
                    try
                    {
                        using (SqlCommand dd = new SqlCommand(command))
                        {
                            dd.Connection = con;
                            dd.CommandType = System.Data.CommandType.Text;
                            dd.CommandTimeout = 0;
                            dd.Parameters.AddWithValue("@Type",type);
                            dd.Parameters.AddWithValue("@Vouchno",voucherno);
                            using (SqlDataAdapter bankRec = new SqlDataAdapter(dd))
                            {
                                bankRec.Fill(toret);
                            }
                        }
                        if (toret != null)
                        {
                            // The count includes every row matching both values, so a voucher
                            // stored twice reports 2 or more.
                            ret = toret.Tables[0].Rows.Count;
                        }
                    }
                    catch (Exception)
                    {
                        // The inner catch covers connection and query errors. The outer catch
                        // covers failures before the connection exists, such as a missing
                        // connection string. Both report -1.
                        ret = -1;
                    }
                    con.Close();

                }

            }
            catch (Exception er)
            {
                string err = er.ToString();
                ret = -1;
            }
            return ret;
        }
        /// <summary>
        /// Inserts one voucher line into dbname's voucher table and returns 0 on success or 1 when
        /// anything throws, including a null description or a null debit/credit flag. The caller's
        /// approvalid is stored in vc_pay_to, and the bill date doubles as the cheque date. The
        /// user, exchange-rate, cost-centre, currency, foreign-amount and branch columns get fixed
        /// values.
        /// </summary>
        public int InsertVoucher(string Dbname, string vc_type, string vc_code,
            string vc_vouchno, string vc_vouchdt, string vc_descrip, string vc_bliv_no,
            string vc_bliv_dt, string vc_dr_cr, decimal vc_amount, string vc_sub_led,
            string vc_srno, string approvalid)
        {
            string conName = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string CmD = "";
            CmD = "insert into " + QuoteName(Dbname) + ".dbo.voucher(vc_type,vc_code,vc_vouchno,vc_vouchdt,vc_descrip,vc_bliv_no,vc_bliv_dt,vc_cheq_no,vc_cheq_dt,vc_dr_cr,vc_amount,vc_sub_led,vc_srno,vc_user,vc_roe,VC_SYS_DAT,vc_cc,vc_cur_cod,vc_f_amt,VC_BRN_ID,vc_pay_to) values(@vc_type,@vc_code,@vc_vouchno,@vc_vouchdt,@vc_descrip,@vc_bliv_no,@vc_bliv_dt,@vc_cheq_no,@vc_cheq_dt,@vc_dr_cr,@vc_amount,@vc_sub_led,@vc_srno,@vc_user,@vc_roe,@VC_SYS_DAT,@vc_cc,@vc_cur_cod,@vc_f_amt,@VC_BRN_ID,@vc_pay_to)";
            using (SqlConnection con = new SqlConnection(conName))
            {
                try
                {
                    // Descriptions longer than 24 characters are cut to their first 24. A null
                    // description throws here and the method returns 1.
                    if (vc_descrip.Length > 24)
                        vc_descrip = vc_descrip.Substring(0, 24);

                    using (SqlCommand dd = new SqlCommand(CmD))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.Text;
                        // The cheque number is the voucher number prefixed by the side. A vc_dr_cr
                        // of "c" or "C" gives C000042 for voucher 000042. Any other flag,
                        // including "D" or an empty string, gives D000042.
                        string cheqno = "";
                        if (vc_dr_cr.ToUpper() == "C")
                            cheqno = "C" + vc_vouchno;
                        else
                            cheqno = "D" + vc_vouchno;
                        dd.Parameters.AddWithValue("@vc_type", vc_type);
                        dd.Parameters.AddWithValue("@vc_code", vc_code);
                        dd.Parameters.AddWithValue("@vc_vouchno", vc_vouchno);
                        dd.Parameters.AddWithValue("@vc_vouchdt", vc_vouchdt);
                        dd.Parameters.AddWithValue("@vc_descrip", vc_descrip);
                        dd.Parameters.AddWithValue("@vc_bliv_no", vc_bliv_no);
                        dd.Parameters.AddWithValue("@vc_bliv_dt", vc_bliv_dt);
                        dd.Parameters.AddWithValue("@vc_cheq_no", cheqno);
                        dd.Parameters.AddWithValue("@vc_cheq_dt", vc_bliv_dt);
                        dd.Parameters.AddWithValue("@vc_dr_cr", vc_dr_cr);
                        dd.Parameters.AddWithValue("@vc_amount", vc_amount);
                        dd.Parameters.AddWithValue("@vc_sub_led", vc_sub_led);
                        dd.Parameters.AddWithValue("@vc_srno", vc_srno);
                        dd.Parameters.AddWithValue("@vc_user", "AT");
                        dd.Parameters.AddWithValue("@vc_roe", "0");
                        // VC_SYS_DAT records the server's local time at insert, formatted as a
                        // string.
                        dd.Parameters.AddWithValue("@VC_SYS_DAT", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dd.Parameters.AddWithValue("@vc_cc", "");
                        dd.Parameters.AddWithValue("@vc_cur_cod", "");
                        dd.Parameters.AddWithValue("@vc_f_amt", "0");
                        dd.Parameters.AddWithValue("@VC_BRN_ID", "");
                        dd.Parameters.AddWithValue("@vc_pay_to", approvalid);
                        con.Open();
                        dd.ExecuteNonQuery();
                        con.Close();
                        // Returning from inside the using blocks still disposes the command and
                        // the connection. The return 1 below is reached only through the catch.
                        return 0;
                    }
                }
                catch (Exception er)
                {
                    string err = er.ToString();
                    con.Close();
                }
                return 1;
            }
        }
        /// <summary>
        /// Records a banking transaction keyed by Msgnum through the InsertEmailTransaction
        /// procedure on CLOUD2, tagged BANKING and with an empty filtered-email value. The catch
        /// only rethrows, so every failure reaches the caller with its stack intact. That includes
        /// an unparseable Transdate and a null vchno, which throws at the length check.
        /// </summary>
        public void InsertBankingData(string Msgnum, string Amount, string Transdate
            ,string Transid, string drcr, string vchno,string appid,string vccodedr,
            string vccodecr,string mailbox,string Accountcode)
        {
            try
            {
                string statuschk = "";
                // Status is DONE only when vchno is exactly six characters, the length
                // Getvoucherno returns. Any other length, such as an empty string or the
                // seven-character C000042, gives PENDING.
                if (vchno.Length == 6)
                    statuschk = "DONE";
                else
                    statuschk = "PENDING";
                string conName = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                using (SqlConnection con = new SqlConnection(conName))
                {
                    using (SqlCommand dd = new SqlCommand("InsertEmailTransaction"))
                    {
                        dd.Connection = con;
                        dd.CommandType = CommandType.StoredProcedure;
                        dd.Parameters.AddWithValue("@Msgnum", Msgnum);
                        dd.Parameters.AddWithValue("@FilteredEmail", "");
                        // Transdate is parsed with the current culture and re-sent as a yyyy-MM-dd
                        // HH:mm:ss string, so the procedure always receives one format whatever
                        // form the caller used.
                        dd.Parameters.AddWithValue("@TransDate", DateTime.Parse(Transdate).ToString("yyyy-MM-dd HH:mm:ss"));
                        dd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dd.Parameters.AddWithValue("@Transamt", Amount);
                        dd.Parameters.AddWithValue("@Status", statuschk);
                        dd.Parameters.AddWithValue("@TransactionOn", "BANKING");
                        dd.Parameters.AddWithValue("@CRDR", drcr);
                        dd.Parameters.AddWithValue("@Transid", Transid);
                        dd.Parameters.AddWithValue("@Vouchno", vchno);
                        dd.Parameters.AddWithValue("@appid", appid);
                        dd.Parameters.AddWithValue("@vccodedr",vccodedr);
                        dd.Parameters.AddWithValue("@vccodecr",vccodecr);
                        dd.Parameters.AddWithValue("@MailboxType", mailbox);
                        dd.Parameters.AddWithValue("@Accountcode", Accountcode);
                        con.Open();
                        dd.ExecuteNonQuery();
                        con.Close();
                    }



                }

            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes one entry through the InsertBankingRecoData procedure on TravelsMAIN. The catch
        /// rethrows, so all errors reach the caller.
        /// </summary>
        public void InsertBankingRecoData(string Accno, string Bankdate, string drcr, 
            string bank_amt, string vouchno, string vctype, string Entryby,string Transid
            ,string Descrip,string yatraname,string RefId)
        {
            try
            {
                string statuschk = "";
                // This status rule differs from InsertBankingData's. Any non-empty vouchno,
                // whatever its length, gives DONE, and only an empty one gives PENDING. A null
                // vouchno throws here.
                if (vouchno.Length == 0)
                    statuschk = "PENDING";
                else
                    statuschk = "DONE";
                string conName = System.Configuration.ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
                using (SqlConnection con = new SqlConnection(conName))
                {
                    using (SqlCommand dd = new SqlCommand("InsertBankingRecoData"))
                    {
                        dd.Connection = con;
                        dd.CommandType = System.Data.CommandType.StoredProcedure;
                        dd.Parameters.AddWithValue("@Accno", Accno);
                        // Bankdate is normalised the way Transdate is in InsertBankingData: parsed
                        // with the current culture, then re-sent as a yyyy-MM-dd HH:mm:ss string.
                        dd.Parameters.AddWithValue("@Bankdate", DateTime.Parse(Bankdate).ToString("yyyy-MM-dd HH:mm:ss"));
                        dd.Parameters.AddWithValue("@EntryDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        dd.Parameters.AddWithValue("@drcr", drcr);
                        dd.Parameters.AddWithValue("@status", statuschk);
                        dd.Parameters.AddWithValue("@Entryby", Entryby);
                        dd.Parameters.AddWithValue("@bank_amt", bank_amt);
                        dd.Parameters.AddWithValue("@Transid", Transid);
                        dd.Parameters.AddWithValue("@Vouchno", vouchno);
                        dd.Parameters.AddWithValue("@vctype", vctype);
                        dd.Parameters.AddWithValue("@Descrip", Descrip);
                        dd.Parameters.AddWithValue("@yatraname", yatraname);
                        dd.Parameters.AddWithValue("@RefId", RefId);
                        con.Open();
                        dd.ExecuteNonQuery();
                        con.Close();
                    }
                }

            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Looks up rows by number and type through a stored procedure on InsuranceCon and fills a
        /// DataTable directly, so only the first result set is kept. Failures are swallowed and
        /// give a table with no columns and no rows. Unlike the readers that index Tables[0], this
        /// method does not throw when the query fails.
        /// </summary>
        public DataTable GetAldevexCode(string number,string Type)
        {
            DataTable toret = new DataTable();
            toret.Reset();
            string conName = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


            SqlConnection con = new SqlConnection(conName);
            using (con)
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetAldevexCode"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Type", Type);
                        cmd.Parameters.AddWithValue("@Number", number);

                        using (SqlDataAdapter bankRec = new SqlDataAdapter(cmd))
                        {
                            bankRec.Fill(toret);
                        }
                    }



                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
        /// <summary>
        /// Fetches data for the period Periodfrom to Periodto through a stored procedure on
        /// TravelsMAIN. The bounds are passed as the caller's strings, without parsing or
        /// reformatting, so their format must be one the procedure accepts. Every result set is
        /// kept, and a failure returns an empty DataSet.
        /// </summary>
        public DataSet GetDataForGstEinvoice(string Periodfrom,string Periodto)
        {
            DataSet toret = new DataSet();
            toret.Reset();
            string conName = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;


            SqlConnection con = new SqlConnection(conName);
            using (con)
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDataForGstEinvoice"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Periodfrom", Periodfrom);
                        cmd.Parameters.AddWithValue("@Periodto",Periodto);

                        using (SqlDataAdapter bankRec = new SqlDataAdapter(cmd))
                        {
                            bankRec.Fill(toret);
                        }
                    }



                }
                catch (Exception)
                {
                }
                con.Close();
            }
            return toret;
        }
    }
}
