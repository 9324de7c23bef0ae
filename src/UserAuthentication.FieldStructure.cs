/*
 * Reads and writes field, module, report, billing and GST data through ADO.NET. Each public method
 * builds its own SqlConnection from a connection string named in the application configuration,
 * runs one stored procedure or SQL text, and returns the filled DataSet or its first DataTable.
 * Most methods use CommonDB_For_UI; specific ones use TravelsMAIN, InsuranceCon, MainAldevex,
 * Billdesk, PRINEREXServer or CLOUD2. These methods touch no fields, so they can be called in any
 * order, and each connection lasts for a single call and is disposed by its using block. Several
 * methods take whole SQL text from the caller and bind only fixed parameter names such as @value,
 * @type1, @Moduleid, @FieldID and @col2, so the text and the names must agree. Failures are
 * handled differently: most readers catch and discard the exception, getdatafromquery and
 * getcorres return null, GetDataTravelsb2b returns an empty table, and the three write methods let
 * the error reach the caller.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.GST;
using MimeKit;
using MimeKit.Text;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Writes one field's card layout (row, column, height and width) for a module through the
        /// UpdateFieldPropertyCARD stored procedure. There is no try block, so a connection or
        /// procedure error propagates to the caller, while the using blocks still dispose the
        /// command and connection. All four layout values are sent as strings, so any numeric
        /// conversion happens inside the procedure.
        /// </summary>
        public void UpdateFieldPropertyCARD(int Moduleid, int FieldID, string cardRownum, string cardColnum, string Height, string Width)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateFieldPropertyCARD"))
                {
                    cmd.Connection = con;
                    cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                    cmd.Parameters.AddWithValue("@FieldID", FieldID);
                    cmd.Parameters.AddWithValue("@cardRownum", cardRownum);
                    cmd.Parameters.AddWithValue("@cardColnum", cardColnum);
                    cmd.Parameters.AddWithValue("@Height", Height);
                    cmd.Parameters.AddWithValue("@Width", Width);
                    // CommandType only has to be set before execution. Setting it after the
                    // parameters are added still makes the name run as a procedure call that
                    // receives these six parameters.
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The connection is opened explicitly because ExecuteNonQuery needs an open
                    // connection, unlike SqlDataAdapter.Fill, which opens a closed one by itself.
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }

            }

        }

        /// <summary>
        /// Loads every result set of GetDynamicFieldProperty for a field and module into one
        /// DataSet, one table per result set, in the order the procedure returns them. The argument
        /// order here is FieldID first, then Moduleid, which is the reverse of
        /// UpdateFieldPropertyCARD. After a caught error the DataSet holds only what was filled
        /// before it, possibly no tables, so callers should check Tables.Count before indexing.
        /// </summary>
        public DataSet GetFieldProperty(int FieldID, int Moduleid)
        {
            DataSet ts = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))

            {
                string cmdText = "";
                try
                {
                    cmdText = "GetDynamicFieldProperty";
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@FieldID", FieldID);
                        cmd.Parameters.AddWithValue("@ModuleID", Moduleid);
                        // A CommandTimeout of 0 lets the command run with no time limit. Methods
                        // that leave it unset keep the SqlCommand default of 30 seconds.
                        cmd.CommandTimeout = 0;
                        // Fill opens the closed connection itself and closes it again when it
                        // finishes, so this path needs no explicit Open.
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ts);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                con.Close();
            }
            return ts;
        }

        /// <summary>
        /// Runs GetModuleTabstrucproc with no parameters and returns all its result sets as tables
        /// of one DataSet. After a caught error the DataSet may have no tables.
        /// </summary>
        public DataSet GetModuletabstructre()
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";
                cmdText = "GetModuleTabstrucproc";
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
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
                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Returns the distinct values of column Keyname in table Tabname as a one-column table
        /// whose column is named Value. The column's existence is checked first. When ColumnExists
        /// reports the table or column missing, a new DataTable with no columns is returned and the
        /// select never runs.
        /// </summary>
        public DataTable GetValueforFieldStructure(string Keyname, string Tabname)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";
                try
                {
                    // The connection is opened explicitly because ColumnExists uses ExecuteScalar,
                    // which needs an open connection. The later Fill reuses it as it is and leaves
                    // it open until Close below.
                    con.Open();
                    if (!ColumnExists(con, Tabname, Keyname))
                        return new DataTable();
                    // Only the column name is bracket-quoted through QuoteColumnName. Tabname is
                    // placed in the text as given, after the col_length check above has accepted
                    // it together with Keyname.
                    cmdText = "select distinct(" + QuoteColumnName(Keyname) + ") as Value from " + Tabname + " where len(@keyname)>0 and  @keyname is not null";
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@keyname", Keyname);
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Asks SQL Server's COL_LENGTH for the column's defined length, which comes back as NULL
        /// when the table or the column does not exist. A null table or column name is replaced
        /// with an empty string first, which also gives NULL and therefore false. The caller must
        /// pass an already open connection.
        /// </summary>
        private static bool ColumnExists(SqlConnection con, string table, string column)
        {
            using (SqlCommand cmd = new SqlCommand("select col_length(@table, @column)", con))
            {
                cmd.Parameters.AddWithValue("@table", table ?? string.Empty);
                cmd.Parameters.AddWithValue("@column", column ?? string.Empty);
                object result = cmd.ExecuteScalar();
                // ExecuteScalar surfaces a SQL NULL as DBNull.Value rather than null, so both are
                // tested. Either one means the column was not found.
                return result != null && result != DBNull.Value;
            }
        }

        /// <summary>
        /// Wraps a name in square brackets for T-SQL identifier quoting and doubles any closing
        /// bracket so it cannot end the identifier early. For example, "Order" becomes "[Order]"
        /// and "a]b" becomes "[a]]b]". A null column throws on Replace.
        /// </summary>
        private static string QuoteColumnName(string column)
        {
            return "[" + column.Replace("]", "]]") + "]";
        }

        public DataTable getdatafromquery(string Query, string value, string Servername = "")
        {
            DataSet ds = new DataSet();

            string CS = "";
            // ToUpper makes the match case-insensitive. "prinerex", "PRINEREX" and "DLFSERVER" all
            // select PRINEREXServer, "cloud2" selects CLOUD2, and anything else, including the
            // default empty string, selects CommonDB_For_UI. Servername must not be null, because
            // ToUpper is called on it before any check.
            if (Servername.ToUpper() == "PRINEREX" || Servername.ToUpper() == "DLFSERVER")
                CS = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
            else if(Servername.ToUpper() == "CLOUD2")
                CS = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else
                CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = Query;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        // @value is always bound, so the query text can refer to it. AddWithValue
                        // infers the SQL type from the .NET string, giving an NVarChar parameter.
                        cmd.Parameters.AddWithValue("@value", value);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
                con.Close();
            }
            return ds.Tables[0];
        }
        public DataTable getcorres(string Query, string value, string type)
        {
            DataSet ds = new DataSet();

            string CS = "";

            CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = Query;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@value", value);
                        cmd.Parameters.AddWithValue("@type1", type);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs GetBillingDataByEnq on TravelsMAIN for one enquiry number, returning one table per
        /// result set. It uses the same procedure, database and parameter as GetBillingDataByEnq
        /// further down, so both methods return the same DataSet for the same input.
        /// </summary>
        public DataSet GetBilldatafromenq(string Enquiryno)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetBillingDataByEnq"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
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
                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Reads the SubMenuID column of DynamicReports for one ReportID. The resulting table has
        /// one row per matching report row, and zero rows when the id is unknown.
        /// </summary>
        public DataTable GetModuleidFromReportID(int value)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = "select SubMenuID from DynamicReports where ReportID=@ReportID";
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@ReportID", value);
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs complete SQL text on TravelsMAIN with no parameters bound. When the command throws
        /// it returns a new DataTable with no columns or rows instead of null, so callers can read
        /// Rows.Count directly.
        /// </summary>
        public DataTable GetDataTravelsb2b(string Query)
        {
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    string cmdText = Query;
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                    // Returning inside try leaves through the using block, which disposes the
                    // connection. Fill has already closed it by this point.
                    return ds.Tables[0];
                }
                catch (Exception ex)
                {
                    return dt;
                }
            }
        }

        /// <summary>
        /// Runs complete SQL text on CommonDB_For_UI with nothing bound, so the text must carry
        /// every value it needs.
        /// </summary>
        public DataTable GetDataTravelscommon(string Query)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = Query;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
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
                con.Close();
            }
            return ds.Tables[0];
        }
        /// <summary>
        /// Has the same shape as GetDataTravelscommon but runs the text on the InsuranceCon
        /// database.
        /// </summary>
        public DataTable GetDatainsurance(string Query)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = Query;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Has the same shape as GetDataTravelscommon but runs the text on the MainAldevex
        /// database.
        /// </summary>
        public DataTable GetDataMainAldevex(string Query)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["MainAldevex"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = Query;
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns the Colname values of one report, renamed Maincol, taking only rows that are
        /// both active and flagged as main columns. The report id arrives as a string and is bound
        /// as a string parameter, so SQL Server handles any conversion during the ReportID
        /// comparison.
        /// </summary>
        public DataTable Getmaincolforreportview(string reportid)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                string cmdText = "";

                cmdText = "select Colname as Maincol from DynamicReports where ReportID=@ReportID and IsActive=1 and IsMaincol=1";
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdText))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.Parameters.AddWithValue("@ReportID", reportid);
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs complete SQL text against a database chosen by ServerName. The comparison here is
        /// exact and case-sensitive and has no DLFSERVER alias. So "prinerex" or "DLFSERVER" fall
        /// through to CommonDB_For_UI, whereas getdatafromquery sends both to PRINEREXServer. A
        /// null ServerName fails both comparisons without throwing and also selects
        /// CommonDB_For_UI.
        /// </summary>
        public DataTable GetDataDynamic(string Query, string ServerName)
        {

            string CS = "";

            if (ServerName == "PRINEREX")
                CS = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
            else if (ServerName == "CLOUD2")
                CS = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            else
                CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {


                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = System.Data.CommandType.Text;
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Passes a module id, a field id, and a server, database, table and column location to the
        /// GenerateFieldID procedure, then returns its first result table. Whatever the procedure
        /// creates or looks up is decided in SQL.
        /// </summary>
        public DataTable GenerateFieldID(int Moduleid, int FieldID, string Servername, string dbname, string tabname, string colname)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {

                try
                {
                    using (SqlCommand cmd = new SqlCommand("GenerateFieldID"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.Parameters.AddWithValue("@FieldID", FieldID);
                        cmd.Parameters.AddWithValue("@Servername", Servername);
                        cmd.Parameters.AddWithValue("@Dbname", dbname);
                        cmd.Parameters.AddWithValue("@Tabname", tabname);
                        cmd.Parameters.AddWithValue("@Colname", colname);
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
                con.Close();

            }
            return ds.Tables[0];
        }

        public void UpdateDataTemp(int Moduleid, int FieldID, string col2, string Query)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            // A null col2 becomes the string "0" so the parameter always carries a value. A plain
            // null given to AddWithValue is sent as a parameter that was not supplied, unlike
            // DBNull.Value.
            if (col2 == null)
                col2 = "0";
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query))
                    {
                        cmd.Connection = con;
                        cmd.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd.Parameters.AddWithValue("@FieldID", FieldID);
                        cmd.Parameters.AddWithValue("@col2", col2);
                        cmd.CommandType = System.Data.CommandType.Text;
                        con.Open();
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The connection is closed before throw; rethrows the same exception with its
                    // original stack trace, so the caller sees the database error.
                    con.Close();
                    throw;
                }


            }
        }

        /// <summary>
        /// Sends the module id, record id and ValueType to the GetNext_Previous procedure and
        /// returns its first result table. How ValueType steers the lookup is decided inside the
        /// procedure.
        /// </summary>
        public DataTable GetNext_Previous(int Moduleid, string RecordID, string ValueType)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetNext_Previous"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ModuleID", Moduleid);
                        cmd.Parameters.AddWithValue("@Recordid", RecordID);
                        cmd.Parameters.AddWithValue("@ValueType", ValueType);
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
                con.Close();

            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs GetTableWidth for a module, a button and a field, and returns all result sets.
        /// buttonid is a string placed between the two int ids, so callers must keep that argument
        /// order.
        /// </summary>
        public DataSet GetTableWidth(int Moduleid, string buttonid, int Fieldid)
        {
            DataSet ts = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetTableWidth"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@ModuleID", Moduleid);
                        cmd.Parameters.AddWithValue("@buttonid", buttonid);
                        cmd.Parameters.AddWithValue("@Fieldid", Fieldid);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(ts);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();

            }
            return ts;
        }

        /// <summary>
        /// Returns every result set of GetBillingDataByEnq from TravelsMAIN as tables of one
        /// DataSet. After a caught error the DataSet holds only what was filled before it.
        /// </summary>
        public DataSet GetBillingDataByEnq(string Enquiryno)
        {
            DataSet ds = new DataSet();

            string CS = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetBillingDataByEnq"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Enquiryno", Enquiryno);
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
                con.Close();
            }
            return ds;
        }

        public void Insert_K3_GST_by_bill(GST_Billing billing)
        {
            string CS = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;

            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("Insert_K3_GST_by_bill"))
                    {
                        cmd.Connection = con;
                        cmd.Parameters.AddWithValue("@PartyCode", billing.PartyCode);
                        cmd.Parameters.AddWithValue("@VendorCode", billing.VendorCode);
                        cmd.Parameters.AddWithValue("@invoiceno", billing.invoiceno);
                        cmd.Parameters.AddWithValue("@InvoiceDate", billing.InvoiceDate);
                        cmd.Parameters.AddWithValue("@Blivno", billing.Blivno);
                        cmd.Parameters.AddWithValue("@PeriodFrm", billing.PeriodFrm);
                        cmd.Parameters.AddWithValue("@PeriodTo", billing.PeriodTo);
                        cmd.Parameters.AddWithValue("@CGSTPer", billing.CGSTPer);
                        cmd.Parameters.AddWithValue("@SGSTPer", billing.SGSTPer);
                        cmd.Parameters.AddWithValue("@IGSTPer", billing.IGSTPer);
                        cmd.Parameters.AddWithValue("@CSGT", billing.CSGT);
                        cmd.Parameters.AddWithValue("@SGST", billing.SGST);
                        cmd.Parameters.AddWithValue("@IGST", billing.IGST);
                        cmd.Parameters.AddWithValue("@SCHGGSTon", billing.SCHGGSTon);
                        cmd.Parameters.AddWithValue("@EBTGston", billing.EBTGston);
                        cmd.Parameters.AddWithValue("@EBTGSTPer", billing.EBTGSTPer);
                        cmd.Parameters.AddWithValue("@EBT", billing.EBT);
                        cmd.Parameters.AddWithValue("@PartyGSTNumber", billing.PartyGSTNumber);
                        cmd.Parameters.AddWithValue("@VendorGSTNumber", billing.VendorGSTNumber);
                        cmd.Parameters.AddWithValue("@Company", billing.Company);
                        cmd.Parameters.AddWithValue("@Userid", billing.Userid);
                        cmd.CommandType = CommandType.StoredProcedure;
                        con.Open();
                        cmd.ExecuteNonQuery();
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    // throw; rethrows the same exception with its original stack trace, and the
                    // using block still disposes the connection on the way out.
                    throw;
                }
                con.Close();
            }
        }

        public DataTable GetGstrInvoices(string Ourgstnum, string Periodfrom, string Periodto, string ReportType, string Userid)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetGSTRInvoices"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Gstnum", Ourgstnum);
                        cmd.Parameters.AddWithValue("@UserID", Userid);
                        cmd.Parameters.AddWithValue("@ReportType", ReportType);
                        cmd.Parameters.AddWithValue("@PeriodFrom", Periodfrom);
                        cmd.Parameters.AddWithValue("@PeriodTo", Periodto);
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
                con.Close();
            }
            return ds.Tables[0];
        }

        public DataTable CheckGSTR2_APIstatus(string Ourgstnum, string Fyperiod)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("CheckGSTR2_APIstatus"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Gstnumber", Ourgstnum);
                        cmd.Parameters.AddWithValue("@Fyperiod", Fyperiod);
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
                con.Close();
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns all result sets of GetDbtabdetails_UploadExcel for one InputType, one table per
        /// result set.
        /// </summary>
        public DataSet GetDbtabdetails_UploadExcel(string InputType)
        {
            DataSet ds = new DataSet();
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetDbtabdetails_UploadExcel"))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@InputType", InputType);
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
                con.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs GenerateUniqueID for an InputType and returns every result set. No CommandTimeout
        /// is set here, so the 30-second SqlCommand default applies, unlike the earlier methods
        /// that remove the limit. After a caught error the DataSet holds only what was filled
        /// before it.
        /// </summary>
        public DataSet GenerateUniqueID(string InputType)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GenerateUniqueID", con))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@InputType", InputType);
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }

        /// <summary>
        /// Runs GetUtilityDetails for one vendor on the Billdesk database and returns all result
        /// sets. This is the only method here that uses that connection string.
        /// </summary>
        public DataSet GetUtilityDetails(string Vendor)
        {
            string CS = ConfigurationManager.ConnectionStrings["Billdesk"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetUtilityDetails", con))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Vendor", Vendor);
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }
        /// <summary>
        /// Runs GetParentFields for a single field id with no module id, and returns all result
        /// sets.
        /// </summary>
        public DataSet GetParentFields(int Fieldid)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetParentFields", con))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@FieldID", Fieldid);
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }
        /// <summary>
        /// Reads every column of the FetchBillingCharges rows that match both an airline code and a
        /// product code, and returns them as the first table. Both values are bound as parameters,
        /// and the table has zero rows when nothing matches.
        /// </summary>
        public DataTable GetFetchbillingCharges(int productcode, string Airlinecode)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            string cmdtext = "Select * from FetchBillingCharges where airlinecode=@aircode and ProductCode=@prodcode";
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdtext, con))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@aircode", Airlinecode);
                        cmd.Parameters.AddWithValue("@prodcode", productcode);
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds.Tables[0];
        }

        /// <summary>
        /// Calls the GetChildandsplitfields procedure, whose name differs from this method's, with
        /// a field id, a module id and a user id. Each result set becomes one table of the returned
        /// DataSet.
        /// </summary>
        public DataSet GetChildFields(int Fieldid, int moduleid,string Userid)
        {
            string CS = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(CS))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("GetChildandsplitfields", con))
                    {
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@FieldID", Fieldid);
                        cmd.Parameters.AddWithValue("@Moduleid", moduleid);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(ds);
                        con.Close();
                    }
                }
                catch (Exception ex)
                {
                    con.Close();
                }

            }
            return ds;
        }
    }
}
