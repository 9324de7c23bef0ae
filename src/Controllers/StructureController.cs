/*
 * Builds a SQL Server database, one table and its UI metadata from a workbook read from the
 * FenravelPath folder. CreateStructure checks the posted Userid against the signed-in name and
 * loads every sheet through Generatedatatablefromexcel. It handles the Structure sheet first:
 * CreateDB makes the database when sys.databases lacks it, then createtable creates or widens the
 * table, its key and indexes, and records the fields in TabViewFields. A second pass sends each
 * other known sheet to its own Insert helper. Inserts and schema changes are guarded by existence
 * checks, so rerunning one workbook skips rows whose key already exists.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    /// <summary>
    /// Web API controller whose only routed action is CreateStructure; the other methods are
    /// helpers it calls. CreateDB, CheckTable, createtable and the Insert helpers catch exceptions
    /// into a StructureResp, while the schema steps let exceptions propagate to createtable.
    /// </summary>
    public class StructureController : ApiController
    {
        /// <summary>
        /// A caller needs any one of these roles; the attribute splits the list on commas and trims
        /// each name, so the spaces after the commas do not matter.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/CreateStructure")]
        public HttpResponseMessage CreateStructure(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleClaims = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);

            // Both sides are upper-cased, so the posted Userid must equal the authenticated name
            // ignoring case. A mismatch returns the session message without touching files or
            // databases. A null Userid throws here.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // The setting is concatenated without a separator, so it must end with one for
                // structure.xlsx to resolve inside that folder.
                var physicalPath = System.Configuration.ConfigurationManager.AppSettings["FenravelPath"] + "structure.xlsx";
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                // Each sheet becomes one DataTable named after the sheet with its $ removed. On
                // any read failure the method returns null instead.
                ds = Generatedatatablefromexcel(physicalPath);
                // myresp starts empty and is replaced first by CreateDB's result and then by
                // createtable's.
                StructureResp myresp = new StructureResp();

                string Servername = "";
                string Databasename = ""; string Tablename = "";
                // Constr, the connection string for the new database, is filled only when a
                // non-empty Structure sheet is found and CreateDB succeeds. constr is the literal
                // CommonDB_For_UI, which several helpers use as a database name in three-part
                // table names and in their field lookups.
                string Constr = ""; string constr = "CommonDB_For_UI";
                // First pass: only the sheet named Structure is used, so the database and table
                // exist and Constr is known before the second pass writes rows through it.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    // TableName is the sheet name without its $, compared upper-cased, so a sheet
                    // called structure or STRUCTURE also matches.
                    if (ds.Tables[i].TableName.ToUpper() == "Structure".ToUpper())
                    {
                        dt = ds.Tables[i];
                        // Only the first row supplies the server alias, database and table names.
                        // Every row is still passed to createtable as a column definition.
                        if (dt.Rows.Count > 0)
                        {
                            Servername = dt.Rows[0]["Servername"].ToString();
                            Databasename = dt.Rows[0]["database_name"].ToString();
                            Tablename = dt.Rows[0]["table_name"].ToString();
                            // CREATE DATABASE resolves these paths on the database server's disk,
                            // under the fixed folder C:\MDF_LDF and named after the database; for
                            // example, database Sales gives Sales.mdf and Sales_log.ldf.
                            string mdfPath = @"C:\MDF_LDF\" + Databasename + ".mdf";
                            var ldfPath = @"C:\MDF_LDF\" + Databasename + "_log.ldf";

                            // CreateDB receives the alias, not an address, and resolves it to a
                            // connection string itself.
                            myresp = CreateDB(Databasename, mdfPath, ldfPath, Servername);

                            // createtable runs only when the database already existed or was just
                            // created, and its result replaces myresp.
                            if (myresp.Issuccess == true)
                            {
                                myresp = createtable(Servername, Databasename, Tablename, dt);
                                string ServerIP = ""; string password = "";
                                // Server aliases map to appSettings keys: CLOUD, CLOUD2, and
                                // PRINEREXServer (which reads the DLFSERVER keys). Any other name
                                // leaves ServerIP empty.
                                if (Servername.ToUpper() == "CLOUD")
                                {
                                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["CLOUD"].ToString();
                                    password = System.Configuration.ConfigurationManager.AppSettings["CLOUD_PASS"].ToString();
                                }
                                else if (Servername.ToUpper() == "CLOUD2")
                                {
                                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["CLOUD2"].ToString();
                                    password = System.Configuration.ConfigurationManager.AppSettings["CLOUD2_PASS"].ToString();
                                }
                                else if (Servername.ToUpper() == "PRINEREXServer".ToUpper())
                                {
                                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["DLFSERVER"].ToString();
                                    password = System.Configuration.ConfigurationManager.AppSettings["DLFSERVER_PASS"].ToString();
                                }
                                // Connects with SQL authentication as sa to the new database.
                                // connection timeout=0 makes opening wait without a limit, and an
                                // unmatched alias leaves Data Source empty.
                                Constr = "Data Source=" + ServerIP + ";Initial Catalog=" + Databasename + ";User ID=sa;Password=" + password + ";connection timeout=0;Max Pool Size = 1000;Pooling = True";
                            }
                        }
                    }
                }
                // Second pass: each sheet is dispatched by its upper-cased name, in the order the
                // DataSet holds the sheets. Sheets with other names, and the Structure sheet
                // itself, fall through every branch. Empty sheets are skipped.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    if (ds.Tables[i].TableName.ToUpper() == "Dropdownvalue".ToUpper())
                    {
                        DataTable dt1 = new DataTable();
                        dt1 = ds.Tables[i];
                        if (dt1.Rows.Count > 0)
                        {
                            // The dropdown, dependent, tab-visibility, parent-field and split
                            // sheets receive only constr. They work against the CommonDB_For_UI
                            // names whichever database the Structure sheet created.
                            InsertDropdownvalues(dt1, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "DEPENDENT".ToUpper())
                    {
                        DataTable dt2 = new DataTable();
                        dt2 = ds.Tables[i];
                        if (dt2.Rows.Count > 0)
                        {
                            Insertdepedent(dt2, myclass.Userid, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "TABVISIBILITY".ToUpper())
                    {
                        DataTable dt2 = new DataTable();
                        dt2 = ds.Tables[i];
                        if (dt2.Rows.Count > 0)
                        {
                            InsertTABvisbility(dt2, myclass.Userid, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "TABS".ToUpper())
                    {
                        DataTable dt3 = new DataTable();
                        dt3 = ds.Tables[i];
                        if (dt3.Rows.Count > 0)
                        {
                            // Tabs, bar buttons, table formatting, button fields, button response
                            // fields and report structure also take Constr and insert through it
                            // into the new database. When Constr is empty, opening the connection
                            // throws and the helper returns a failed StructureResp.
                            InsertTabsdata(dt3, myclass.Userid, Constr, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "PARENTFIELDS".ToUpper())
                    {
                        DataTable dt4 = new DataTable();
                        dt4 = ds.Tables[i];
                        if (dt4.Rows.Count > 0)
                        {
                            Insertparentfield(dt4, myclass.Userid, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "DROPDOWNSPLIT".ToUpper())
                    {
                        DataTable dt5 = new DataTable();
                        dt5 = ds.Tables[i];
                        if (dt5.Rows.Count > 0)
                        {
                            InsertDropdownsplit(dt5, myclass.Userid, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "BarbuttonMaster".ToUpper())
                    {
                        DataTable dt6 = new DataTable();
                        dt6 = ds.Tables[i];
                        if (dt6.Rows.Count > 0)
                        {
                            InsertBarButtons(dt6, myclass.Userid, Constr, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "TableFormatting".ToUpper())
                    {
                        DataTable dt7 = new DataTable();
                        dt7 = ds.Tables[i];
                        if (dt7.Rows.Count > 0)
                        {
                            InsertTableformatting(dt7, myclass.Userid, Constr, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "ButtonFields".ToUpper())
                    {
                        DataTable dt8 = new DataTable();
                        dt8 = ds.Tables[i];
                        if (dt8.Rows.Count > 0)
                        {
                            InsertbuttonFields(dt8, myclass.Userid, Constr, constr);
                        }
                    }

                    else if (ds.Tables[i].TableName.ToUpper() == "ButtonResponseFields".ToUpper())
                    {
                        DataTable dt9 = new DataTable();
                        dt9 = ds.Tables[i];
                        if (dt9.Rows.Count > 0)
                        {
                            InsertbuttonResponseFields(dt9, myclass.Userid, Constr, constr);
                        }
                    }
                    else if (ds.Tables[i].TableName.ToUpper() == "ReportStructure".ToUpper())
                    {
                        DataTable dt10 = new DataTable();
                        dt10 = ds.Tables[i];
                        if (dt10.Rows.Count > 0)
                        {
                            InsertReportStructure(dt10, myclass.Userid, Constr, constr);
                        }
                    }


                }

                // Once the user check passes, the reply carries Issuccess true and an empty
                // message, whatever CreateDB, createtable or the helpers returned.
                myresp.Issuccess = true;
                myresp.Message = "";
                // Both outcomes use status 201 Created, so callers tell them apart by the body: a
                // StructureResp here, a plain string on rejection.
                return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }



        /// <summary>
        /// Copies the workbook to a timestamped file under HostingPath plus AdminPanelAPI\FILES and
        /// reads that copy through the ACE OLE DB provider, producing one DataTable per sheet. Any
        /// exception is swallowed and null is returned, whether it comes from a missing file, the
        /// provider or a duplicate table name.
        /// </summary>
        protected DataSet Generatedatatablefromexcel(string Filepath)
        {
            DataSet dataset = new DataSet();
            try
            {


                // The whole file is read first and then written back out, so the OLE DB provider
                // opens the copy rather than the source workbook.
                byte[] data = System.IO.File.ReadAllBytes(Filepath);

                string a = DateTime.Now.ToString();
                // The copy's name is DateTime.Now in the current culture's format with colons,
                // hyphens, slashes and spaces removed, plus .xlsx. Two calls that format to the
                // same string share one name, and the later write overwrites the earlier copy.
                a = a.Replace(":", "").Replace("-", "").Replace("/", "").Replace(" ", "") + ".xlsx";

                System.IO.File.WriteAllBytes(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\" + a, data);

                // HDR=Yes makes the first row of each sheet supply the column names that the rest
                // of the class indexes by. IMEX=1 asks the provider to read mixed-type columns as
                // text, which fits the ToString comparisons used throughout.
                string path = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0 Xml;HDR={1};IMEX=1'";
                var physicalPath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\" + a;
                path = String.Format(path, physicalPath, "Yes");

                // One connection and one command are reused. The connection is opened for the
                // schema read and again for each sheet, and closed after each.
                OleDbConnection objConn = new OleDbConnection(path);
                OleDbCommand cmd1 = new OleDbCommand();
                OleDbDataAdapter oleda = new OleDbDataAdapter();
                cmd1.Connection = objConn;

                objConn.Open();
                // The Tables schema lists each worksheet as a TABLE_NAME ending in $, such as
                // Structure$, and can also list named ranges.
                DataTable dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                objConn.Close();
                // The bound is Rows.Count - 1 inclusive. An empty schema table leaves the DataSet
                // without tables, and CreateStructure then processes nothing and still reports
                // success.
                for (int i = 0; i <= dt.Rows.Count - 1; i++)
                {
                    DataTable dtresult = new DataTable();
                    String tabName = dt.Rows[i]["TABLE_NAME"].ToString();

                    objConn.Open();
                    // The brackets let sheet names that contain spaces be used as table names in
                    // the SELECT.
                    cmd1.CommandText = "SELECT * From [" + tabName + "]";
                    oleda = new OleDbDataAdapter(cmd1);
                    // Fill reads every row below the header into dtresult, using the header cells
                    // as column names.
                    oleda.Fill(dtresult);
                    objConn.Close();

                    dataset.Tables.Add(dtresult);
                    // Each iteration adds exactly one table, so Tables[i] is the one just added.
                    // Every $ is removed, so Structure$ becomes Structure. Two entries that end up
                    // with the same name raise a duplicate-name exception, and the whole read
                    // returns null.
                    dataset.Tables[i].TableName = tabName.Replace("$", "");
                }
                return dataset;
            }
            catch (Exception)
            {
                // On failure callers get null, not an empty DataSet.
                return null;
            }
        }


        /// <summary>
        /// Returns one T-SQL batch. It holds a guarded CREATE DATABASE with fixed file sizes,
        /// full-text enabling when the feature is installed, and then 31 ALTER DATABASE SET
        /// statements. dbName, mdf and ldf are inserted into the text as given.
        /// </summary>
        static string BuildDatabaseScript(
string dbName,
string mdf,
string ldf)
        {
            var sb = new StringBuilder();

            // Both files start at 8192KB (8 MB) and grow by 65536KB (64 MB). The data file has no
            // ceiling and the log stops at 2048GB. The IF DB_ID guard makes the CREATE do nothing
            // when the name already exists.
            sb.AppendLine($@"
IF DB_ID(N'{dbName}') IS NULL
BEGIN
    CREATE DATABASE [{dbName}]
    CONTAINMENT = NONE
    ON PRIMARY
    (
        NAME = N'{dbName}',
        FILENAME = N'{mdf}',
        SIZE = 8192KB,
        MAXSIZE = UNLIMITED,
        FILEGROWTH = 65536KB
    )
    LOG ON
    (
        NAME = N'{dbName}_log',
        FILENAME = N'{ldf}',
        SIZE = 8192KB,
        MAXSIZE = 2048GB,
        FILEGROWTH = 65536KB
    )
    WITH CATALOG_COLLATION = DATABASE_DEFAULT;
END
");

            // Full-text is enabled only when the server reports it as installed. The procedure is
            // called by a three-part name because the batch runs in the connection's database, not
            // the new one.
            sb.AppendLine($@"
IF (1 = FULLTEXTSERVICEPROPERTY('IsFullTextInstalled'))
BEGIN
    EXEC [{dbName}].[dbo].[sp_fulltext_database] @action = 'enable';
END
");

            // Final ALTERs
            string[] alters =
            {
"ANSI_NULL_DEFAULT OFF",
"ANSI_NULLS OFF",
"ANSI_PADDING OFF",
"ANSI_WARNINGS OFF",
"ARITHABORT OFF",
"AUTO_CLOSE OFF",
"AUTO_SHRINK OFF",
"AUTO_UPDATE_STATISTICS ON",
"CURSOR_CLOSE_ON_COMMIT OFF",
"CURSOR_DEFAULT GLOBAL",
"CONCAT_NULL_YIELDS_NULL OFF",
"NUMERIC_ROUNDABORT OFF",
"QUOTED_IDENTIFIER OFF",
"RECURSIVE_TRIGGERS OFF",
"DISABLE_BROKER",
"AUTO_UPDATE_STATISTICS_ASYNC OFF",
"DATE_CORRELATION_OPTIMIZATION OFF",
"TRUSTWORTHY OFF",
"ALLOW_SNAPSHOT_ISOLATION OFF",
"PARAMETERIZATION SIMPLE",
"READ_COMMITTED_SNAPSHOT OFF",
"HONOR_BROKER_PRIORITY OFF",
"RECOVERY FULL",
"MULTI_USER",
"PAGE_VERIFY CHECKSUM",
"DB_CHAINING OFF",
"FILESTREAM (NON_TRANSACTED_ACCESS = OFF)",
"TARGET_RECOVERY_TIME = 60 SECONDS",
"DELAYED_DURABILITY = DISABLED",
"QUERY_STORE = OFF",
"READ_WRITE"
};

            // Each option becomes its own ALTER DATABASE statement outside the IF, so all 31 run
            // even when DB_ID finds the database. CreateDB builds this script only after
            // sys.databases shows no match. For example, READ_WRITE yields ALTER DATABASE [Sales]
            // SET READ_WRITE;
            foreach (var a in alters)
            {
                sb.AppendLine($"ALTER DATABASE [{dbName}] SET {a};");
            }

            // The result contains no GO separators and is sent as a single batch.
            return sb.ToString();
        }




        /// <summary>
        /// Checks sys.databases on the aliased server and, when no database has that name, runs the
        /// BuildDatabaseScript batch there. Both outcomes report Issuccess true. Any exception,
        /// including a failed CREATE, returns Issuccess false with the exception text in Message.
        /// </summary>
        protected StructureResp CreateDB(string Dbname, string mdfPath, string ldfPath, string Servername)
        {
            StructureResp resp = new StructureResp();
            try
            {
                // Despite its name, ServerIP holds a full connection string taken from the
                // ConnectionStrings section.
                string ServerIP = "";


                // Server aliases map to connection-string entries: CLOUD uses CommonDB_For_UI,
                // while CLOUD2 and PRINEREXServer use their own names. An unknown name leaves the
                // string empty, so Fill throws and the catch returns Issuccess false.
                if (Servername.ToUpper() == "CLOUD") ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                else if (Servername.ToUpper() == "CLOUD2") ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                else if (Servername.ToUpper() == "PRINEREXServer".ToUpper()) ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;


                // Parameterised lookup by exact name. A returned row means the database exists,
                // and nothing else runs.
                string query = "select * from sys.databases where name=@name";

                DataTable dtord = new DataTable();
                using (SqlConnection objConn = new SqlConnection(ServerIP))
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = objConn;
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@name", Dbname);
                        // CommandTimeout 0 removes the time limit for this query and, further
                        // down, for the creation script.
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            // Fill opens and closes the connection itself, so this read needs no
                            // explicit Open.
                            da.Fill(dtord);
                        }
                    }
                    objConn.Close();
                }
                // When the name is already taken, the existing database's settings are neither
                // checked nor changed.
                if (dtord.Rows.Count > 0)
                {
                    resp.Issuccess = true;
                    resp.Message = "";
                }
                else
                {

                    // mdfPath and ldfPath are used only by the CREATE statement inside the script.
                    var sql = BuildDatabaseScript(Dbname, mdfPath, ldfPath);

                    using (SqlConnection conn = new SqlConnection(ServerIP))
                    {
                        conn.Open();

                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            // The whole script goes in one round trip. A SQL error raised by the
                            // script surfaces as a SqlException caught below.
                            cmd.ExecuteNonQuery();
                        }

                        conn.Close(); // optional (using already closes)
                    }

                    resp.Issuccess = true;
                    resp.Message = "";


                }

            }
            catch (Exception ex)
            {
                resp.Issuccess = false;
                // Exception.ToString puts the full exception text, stack trace included, into
                // Message.
                resp.Message = ex.ToString();
            }
            return resp;
        }

        /// <summary>
        /// Reports whether a dbo table named Tablename exists in database dbname on the aliased
        /// server. It returns Issuccess true for yes, false with Table Not Exist for no, and false
        /// with the exception text on error.
        /// </summary>
        private static StructureResp CheckTable(string Servername, string dbname, string Tablename)
        {
            int tableexists = 0;

            StructureResp resp = new StructureResp();
            try
            {
                string ServerIP = "";


                // Same alias-to-connection-string mapping as CreateDB; an unknown alias leaves the
                // string empty, and Fill throws into the catch.
                if (Servername.ToUpper() == "CLOUD") ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                else if (Servername.ToUpper() == "CLOUD2") ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                else if (Servername.ToUpper() == "PRINEREXServer".ToUpper()) ServerIP = System.Configuration.ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;




                // dbname is spliced into three-part catalog names, so the check runs against that
                // database while connected to another. The IF/ELSE always returns one row whose
                // TableExists is 1 or 0.
                string query = "IF EXISTS (SELECT 1 " +
    " FROM " + dbname + ".sys.tables t " +
    " JOIN " + dbname + ".sys.schemas s ON t.schema_id = s.schema_id " +
    " WHERE s.name = 'dbo'  AND t.name = @tabname) " +
    " SELECT 1 AS TableExists; ELSE    SELECT 0 AS TableExists;";

                DataTable dtord = new DataTable();
                using (SqlConnection objConn = new SqlConnection(ServerIP))
                {
                    using (SqlCommand cmd = new SqlCommand(query))
                    {
                        cmd.Connection = objConn;
                        cmd.CommandType = CommandType.Text;

                        cmd.Parameters.AddWithValue("@tabname", Tablename);
                        cmd.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                        {
                            da.Fill(dtord);
                        }
                    }
                    objConn.Close();
                }
                if (dtord.Rows.Count > 0)
                {
                    // Only a returned value of exactly 1 counts as the table existing.
                    tableexists = int.Parse(dtord.Rows[0]["TableExists"].ToString());
                    if (tableexists == 1)
                    {
                        resp.Issuccess = true;
                        resp.Message = "";
                    }
                    else
                    {
                        resp.Issuccess = false;
                        resp.Message = "Table Not Exist";
                    }
                }
                else
                {
                    resp.Issuccess = false;
                    resp.Message = "Table Not Exist";
                }
            }
            catch (Exception ex)
            {
                resp.Issuccess = false;
                resp.Message = ex.ToString();
            }
            return resp;
        }


        /// <summary>
        /// Creates or extends one table in database Dbname from the Structure sheet, then records
        /// its fields in that database's TabViewFields. It connects using AppSettings, not the
        /// ConnectionStrings CreateDB uses, so both sources must point at the same server for a
        /// given alias.
        /// </summary>
        protected StructureResp createtable(string Servername, string Dbname, string Tablename, DataTable dt)
        {
            StructureResp resp = new StructureResp();
            try
            {
                string Constr = "";
                // Same aliases as CreateStructure, read from AppSettings with their _PASS
                // companions. A missing key makes ToString throw into the catch below.
                string ServerIP = ""; string pass = "";
                if (Servername.ToUpper() == "CLOUD")
                {
                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["CLOUD"].ToString();
                    pass = System.Configuration.ConfigurationManager.AppSettings["CLOUD_PASS"].ToString();
                }
                else if (Servername.ToUpper() == "CLOUD2")
                {
                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["CLOUD2"].ToString();
                    pass = System.Configuration.ConfigurationManager.AppSettings["CLOUD2_PASS"].ToString();
                }
                else if (Servername.ToUpper() == "PRINEREXServer".ToUpper())
                {
                    ServerIP = System.Configuration.ConfigurationManager.AppSettings["DLFSERVER"].ToString();
                    pass = System.Configuration.ConfigurationManager.AppSettings["DLFSERVER_PASS"].ToString();
                }
                // Initial Catalog is the new database, so the unqualified sys.tables, sys.columns
                // and OBJECT_ID references in the schema steps resolve there.
                Constr = "Data Source=" + ServerIP + ";Initial Catalog=" + Dbname + ";User ID=sa;Password=" + pass + ";connection timeout=0;Max Pool Size = 1000;Pooling = True";
                using (SqlConnection conn = new SqlConnection(Constr))
                {
                    conn.Open();

                    // Order matters. The table must exist before columns are added, and the
                    // placeholder column is dropped inside AddColumnsIfNotExists once a real
                    // column exists. The key and the indexes need their columns present. The four
                    // steps share this open connection and catch nothing, so the first failure
                    // skips the rest and lands in the catch below, with earlier changes kept.
                    CreateTableIfNotExists(conn, Tablename, dt);
                    AddColumnsIfNotExists(conn, Tablename, dt);
                    AddPrimaryKeyIfNotExists(conn, Tablename, dt);
                    CreateIndexesIfNotExists(conn, Tablename, dt);

                    conn.Close();
                    // Addentriestabstruct opens its own connection for each row using the same
                    // string. An exception from it is reported as a createtable failure even
                    // though the table changes above have already taken effect.
                    Addentriestabstruct(dt, Constr);
                }
                resp.Issuccess = true;
                resp.Message = "";
            }
            catch(Exception ex)
            {
                resp.Issuccess = false;
                resp.Message = ex.ToString();
            }
            return resp;
        }

        /// <summary>
        /// Creates the table with a single INT placeholder column, because SQL Server will not
        /// create a table without columns. The name check covers sys.tables in every schema, so a
        /// table of the same name in another schema also counts as existing.
        /// </summary>
        static void CreateTableIfNotExists(SqlConnection con, string tableName, DataTable dt)
        {
            string sql = $@"IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '{tableName}') BEGIN
    CREATE TABLE [{tableName}] ( DummyInitColumn INT  ) END";
         
            var cmd = new SqlCommand(sql, con);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Adds one column for each Structure row with a non-empty column_name and skips names
        /// already in sys.columns for the table. Existing columns are never altered, so a changed
        /// type or nullability in the sheet has no effect on them. Flags are compared to exact
        /// upper-case text: only NO makes a column NOT NULL, and only YES turns on identity,
        /// computed, compressed or encrypted handling.
        /// </summary>
        static void AddColumnsIfNotExists(SqlConnection con, string tableName, DataTable dt)
        {
            foreach (DataRow r in dt.Rows)
            {
                string col = r["column_name"].ToString();
                if (col.Length > 0)
                {
                    // For example, data_type nvarchar with length_precision 100 becomes
                    // NVARCHAR(100), and decimal with 18,2 becomes DECIMAL(18,2). An empty length
                    // leaves the type bare.
                    string type = r["data_type"].ToString().ToUpper();
                    string size = r["length_precision"].ToString();
                    string nullable = r["allow_nulls"].ToString() == "NO" ? "NOT NULL" : "NULL";
                    string identity = r["is_identity"].ToString() == "YES" ? "IDENTITY(1,1)" : "";
                    string defValue = r["default_value"].ToString();

                    bool isComputed = r["IsComputed"].ToString() == "YES";
                    string formula = r["Formula"].ToString();

                    // Compressed wins over encrypted: a row marked YES for both becomes
                    // varbinary(MAX). An encrypted-only row becomes nvarchar(MAX), whatever
                    // data_type says.
                    if (r["IsCompressed"].ToString() == "YES") { type = "varbinary"; size = "MAX"; }
                    else if (r["IsEncrypted"].ToString() == "YES") { type = "nvarchar"; size = "MAX"; }

                    string sql;

                    // 🔹 If computed column
                    if (isComputed && !string.IsNullOrWhiteSpace(formula))
                    {
                        sql = $@"
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE name = '{col}' AND object_id = OBJECT_ID('{tableName}')
)
BEGIN
    ALTER TABLE [{tableName}]
    ADD [{col}] AS ({formula})
END";
                    }
                    else
                    {
                        string fullType = type; // Start with SQL datatype like 'nvarchar'
                        if (!string.IsNullOrEmpty(size))
                            fullType += $"({size})";

                        string constraint = "";
                        // A default constraint is named DF_<table>_<column>; for example, table
                        // Orders, column Qty and default 0 give CONSTRAINT DF_Orders_Qty DEFAULT
                        // (0). default_value is inserted as written, so text defaults need their
                        // own quotes in the sheet.
                        if (!string.IsNullOrEmpty(defValue))
                            constraint = $"CONSTRAINT DF_{tableName}_{col} DEFAULT ({defValue})";

                        // SQL Server refuses to add a NOT NULL column without a default to a table
                        // that already has rows. Rerunning against a filled table therefore needs
                        // a default, or NULL, for any new column.
                        sql = $@"
IF NOT EXISTS (
    SELECT 1 FROM sys.columns
    WHERE name = '{col}' AND object_id = OBJECT_ID('{tableName}')
)
BEGIN
    ALTER TABLE [{tableName}]
    ADD [{col}] {fullType} {identity} {nullable} {constraint}
END";
                    }

                    // Each statement runs on the shared open connection with the default 30-second
                    // command timeout, unlike the CommandTimeout 0 used elsewhere.
                    new SqlCommand(sql, con).ExecuteNonQuery();
                }
                // This check sits inside the row loop, so it runs after every row, blank
                // column_name rows included, and the placeholder disappears as soon as one real
                // column exists. SQL Server will not drop a table's only column, so for a new
                // table the first row must name a column.
                string sql1 = $@"
IF EXISTS (
    SELECT 1 FROM sys.columns
    WHERE name = 'DummyInitColumn' AND object_id = OBJECT_ID('{tableName}')
)
BEGIN
    ALTER TABLE [{tableName}] DROP COLUMN DummyInitColumn
END";

                new SqlCommand(sql1, con).ExecuteNonQuery();


            }
        }

        /// <summary>
        /// Builds the key from rows whose is_pk is exactly PK, in sheet order; for example, rows Id
        /// and LineNo give PRIMARY KEY ([Id],[LineNo]) named PK_&lt;table&gt;. Nothing runs when no
        /// row is marked, and an existing primary key of any shape is left as it is. SQL Server
        /// requires key columns to be NOT NULL, so those rows need allow_nulls NO.
        /// </summary>
        static void AddPrimaryKeyIfNotExists(SqlConnection con, string tableName, DataTable dt)
        {
            var pkCols = dt.AsEnumerable()
                .Where(r => r["is_pk"].ToString() == "PK")
                .Select(r => $"[{r["column_name"]}]")
                .ToList();

            if (!pkCols.Any()) return;

            string sql = $@"
IF NOT EXISTS (
    SELECT 1 FROM sys.key_constraints 
    WHERE type = 'PK' AND parent_object_id = OBJECT_ID('{tableName}')
)
BEGIN
    ALTER TABLE [{tableName}]
    ADD CONSTRAINT PK_{tableName}
    PRIMARY KEY ({string.Join(",", pkCols)})
END";

            new SqlCommand(sql, con).ExecuteNonQuery();
        }

        /// <summary>
        /// Creates one nonclustered index for each distinct non-blank indexname, and rows sharing a
        /// name become that index's key columns. An index of the same name already on the table is
        /// kept as it is, even if the sheet now lists other columns.
        /// </summary>
        static void CreateIndexesIfNotExists(SqlConnection con, string tableName, DataTable dt)
        {
            var indexGroups = dt.AsEnumerable()
                .Where(r => !string.IsNullOrWhiteSpace(r["indexname"].ToString()))
                .GroupBy(r => r["indexname"].ToString());

            foreach (var grp in indexGroups)
            {
                string indexName = grp.Key;

                // The case-insensitive set drops repeats; for example, column_name Code with
                // multiindexcol 'Region, code' yields only Code and Region.
                var columnSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var row in grp)
                {

                    columnSet.Add(row["column_name"].ToString());

                    // Handle Multiindex columns
                    if (dt.Columns.Contains("Ismultiindex") &&
                        row["Ismultiindex"].ToString() == "YES" &&
                        dt.Columns.Contains("multiindexcol") &&
                        !string.IsNullOrWhiteSpace(row["multiindexcol"].ToString()))
                    {
                        var extraCols = row["multiindexcol"].ToString()
                            .Split(',')
                            .Select(c => c.Trim());

                        foreach (var c in extraCols)
                            columnSet.Add(c);
                    }
                }

                // Each name is bracketed and the names are comma-joined, such as [Code],[Region].
                string colList = string.Join(",", columnSet.Select(c => $"[{c}]"));

                string sql = $@"
IF NOT EXISTS (
    SELECT 1
    FROM sys.indexes
    WHERE name = '{indexName}'
      AND object_id = OBJECT_ID('{tableName}')
)
BEGIN
    CREATE NONCLUSTERED INDEX [{indexName}]
    ON [{tableName}] ({colList});
END";

                // Index creation also runs with the default 30-second command timeout.
                new SqlCommand(sql, con).ExecuteNonQuery();
            }
        }



        /// <summary>
        /// Adds one TabViewFields row for each Structure row with a non-empty FieldName, in the
        /// database named by constr, unless a row with the same FieldName and ModuleID already
        /// exists. FieldID is MAX(FieldID)+1 over the whole table, computed inside the same INSERT;
        /// an empty table gives 1.
        /// </summary>
        private static void Addentriestabstruct(DataTable dt, string constr)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i]["FieldName"].ToString().Length > 0)
                {
                    string qry1 = @"
                IF NOT EXISTS
                (
                     SELECT 1 FROM TabViewFields WHERE FieldName = @FieldName AND ModuleID = @ModuleID
                )
                BEGIN
                    INSERT INTO TabViewFields (FieldID,ServerName,Dbname,Tabname,Colname,FieldName,FieldType,GroupName,NestedTab,IsMainCol,ModuleID,ValueType,ReadServername,ReadDbname,ReadTabname,ReadColname,IsFormulaApply,Formula,IsEncrypted,IsAPICall,APIURL)  
                    SELECT ISNULL(MAX(FieldID), 0) + 1,@ServerName,@Dbname,@Tabname,@Colname,@FieldName,@FieldType,@GroupName,@NestedTab,@IsMainCol,@ModuleID,@ValueType,@ReadServername,@ReadDbname,@ReadTabname,@ReadColname,@IsFormulaApply,@Formula,@IsEncrypted,@IsAPICall,@APIURL FROM TabViewFields;END";
                    bool ismain = false;
                    // IsMainCol is true for primary-key rows. PK is matched ignoring case here,
                    // while AddPrimaryKeyIfNotExists needs exactly PK.
                    if (dt.Rows[i]["is_pk"].ToString().ToUpper() == "PK") ismain = true;

                    bool IsFormulaApply = false;
                    // A formula counts as applied whenever the Formula cell is non-empty, whether
                    // or not IsComputed is YES.
                    if (dt.Rows[i]["Formula"].ToString().ToUpper().Length > 0) IsFormulaApply = true;

                    bool IsEncrypted = false;
                    if (dt.Rows[i]["IsEncrypted"].ToString().ToUpper() == "YES") IsEncrypted = true;

                    bool IsAPICall = false;
                    if (dt.Rows[i]["IsAPICall"].ToString().ToUpper() == "YES") IsAPICall = true;

                    // Each row uses its own connection and command. A missing sheet column or a
                    // SQL error throws out to createtable's catch, and rows already inserted stay.
                    using (SqlConnection objConn = new SqlConnection(constr))
                    {
                        objConn.Open();

                        using (SqlCommand cmd = new SqlCommand(qry1, objConn))
                        {
                            // ServerName, database_name and table_name come from each row itself,
                            // not from the first row that CreateStructure used.
                            cmd.Parameters.AddWithValue("@ServerName", dt.Rows[i]["ServerName"].ToString()); cmd.Parameters.AddWithValue("@Dbname", dt.Rows[i]["database_name"].ToString());
                            cmd.Parameters.AddWithValue("@Tabname", dt.Rows[i]["table_name"].ToString()); cmd.Parameters.AddWithValue("@Colname", dt.Rows[i]["column_name"].ToString());

                            cmd.Parameters.AddWithValue("@FieldName", dt.Rows[i]["FieldName"].ToString()); cmd.Parameters.AddWithValue("@FieldType", dt.Rows[i]["FieldType"].ToString());

                            cmd.Parameters.AddWithValue("GroupName", dt.Rows[i]["GroupName"].ToString());
                            cmd.Parameters.AddWithValue("@NestedTab", dt.Rows[i]["NestedTab"].ToString()); cmd.Parameters.AddWithValue("@IsMainCol", ismain);
                            cmd.Parameters.AddWithValue("@ModuleID", dt.Rows[i]["ModuleID"].ToString()); cmd.Parameters.AddWithValue("@ValueType", dt.Rows[i]["ValueType"].ToString());

                            cmd.Parameters.AddWithValue("@ReadServername", dt.Rows[i]["ReadServername"].ToString()); cmd.Parameters.AddWithValue("@ReadDbname", dt.Rows[i]["ReadDbname"].ToString());

                            cmd.Parameters.AddWithValue("@ReadTabname", dt.Rows[i]["ReadTabname"].ToString()); cmd.Parameters.AddWithValue("@ReadColname", dt.Rows[i]["ReadColname"].ToString());
                            cmd.Parameters.AddWithValue("@IsFormulaApply", IsFormulaApply); cmd.Parameters.AddWithValue("@Formula", dt.Rows[i]["Formula"].ToString()); cmd.Parameters.AddWithValue("@IsEncrypted", IsEncrypted);
                            cmd.Parameters.AddWithValue("@IsAPICall", IsAPICall); cmd.Parameters.AddWithValue("@APIURL", dt.Rows[i]["APIURL"].ToString());
                            // CommandTimeout 0 removes the time limit for each insert.
                            cmd.CommandType = CommandType.Text; cmd.CommandTimeout = 0; cmd.ExecuteNonQuery();
                        }
                        objConn.Close();
                    }




                }
            }
        }
        /// <summary>
        /// Inserts dropdown values for each (Moduleid, table_name, column_name) group into
        /// Dbname.dbo.DropdownMaster. A group is written only when GetFieldID_Excel returns a row
        /// for it; otherwise its table_column name is appended to Message. Issuccess stays true in
        /// that case, so Message is the only sign of skipped groups.
        /// </summary>
        static StructureResp InsertDropdownvalues(DataTable dt, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();
                DataView view = new DataView(dt);
                // ToTable(true, ...) returns the distinct combinations of the three columns.
                // dt.Select below then gathers every row of one combination into dtdistinct, an
                // empty clone with the same schema.
                DataTable distinctValues = view.ToTable(true, "Moduleid", "table_name", "column_name");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    string moduleid = distinctValues.Rows[i]["Moduleid"].ToString();
                    string tablename = distinctValues.Rows[i]["table_name"].ToString();
                    string columnname = distinctValues.Rows[i]["column_name"].ToString();
                    DataTable dtdistinct = dt.Clone();
                    foreach (DataRow row in dt.Select("Moduleid='" + moduleid + "' and table_name='" + tablename + "' and column_name='" + columnname + "'"))
                        dtdistinct.ImportRow(row);


                    DataTable dtfld = new DataTable();
                    // The lookup gets the group's module, table and column plus Dbname. Here only
                    // whether it returns rows matters, not their values.
                    dtfld = ua.GetFieldID_Excel(moduleid, tablename, columnname, Dbname);
                    // Skipped groups are appended with no separator; for example, groups
                    // Orders/Status and Items/Type give Orders_Status Field ID Not
                    // CreatedItems_Type Field ID Not Created.
                    if (dtfld.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtdistinct.Rows.Count; j++)
                        {
                            // The insert-if-absent text names the database through Dbname and keys
                            // on all four values, so a row that differs in any one of them is
                            // added.
                            string query1 = "INSERT INTO " + Dbname + ".dbo.DropdownMaster (ReadColnameType, FieldValue, FieldValue1,FieldValue2) SELECT @ReadColnameType, @FieldValue, @FieldValue1, @FieldValue2 " +
                                "WHERE NOT EXISTS ( SELECT 1  FROM " + Dbname + ".dbo.DropdownMaster " +
                       "WHERE ReadColnameType   = @ReadColnameType AND FieldValue    = @FieldValue  AND FieldValue1 = @FieldValue1 and FieldValue2=@FieldValue2);";



                            // Sheet columns ReadColnameType, FieldValue1, FieldValue2 and
                            // FieldValue3 are passed in that order with query1, whose parameters
                            // are @ReadColnameType, @FieldValue, @FieldValue1 and @FieldValue2.
                            ua.Insertdropdownvalues_excel(dtdistinct.Rows[j]["ReadColnameType"].ToString(), dtdistinct.Rows[j]["FieldValue1"].ToString(), dtdistinct.Rows[j]["FieldValue2"].ToString(), dtdistinct.Rows[j]["FieldValue3"].ToString(),
                                query1);
                        }
                    }
                    else { message = message + tablename + "_" + columnname + " Field ID Not Created"; }
                }

                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }

        /// <summary>
        /// Writes DynamicModuleDependfields rows linking a main field and one of its values to a
        /// sub-column field. Grouping and the missing-field message work as in
        /// InsertDropdownvalues. The Subcolumn lookup is read at Rows[0] without a count check, so
        /// an unknown Subcolumn throws and ends the sheet through the catch, keeping rows already
        /// inserted.
        /// </summary>
        static StructureResp Insertdepedent(DataTable dt, string USERID, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();
                DataView view = new DataView(dt);
                DataTable distinctValues = view.ToTable(true, "Moduleid", "table_name", "column_name");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    string moduleid = distinctValues.Rows[i]["Moduleid"].ToString();
                    string tablename = distinctValues.Rows[i]["table_name"].ToString();
                    string columnname = distinctValues.Rows[i]["column_name"].ToString();
                    DataTable dtdistinct = dt.Clone();
                    foreach (DataRow row in dt.Select("Moduleid='" + moduleid + "' and table_name='" + tablename + "' and column_name='" + columnname + "'"))
                        dtdistinct.ImportRow(row);


                    DataTable dtfld = new DataTable();
                    // The main field's Fieldid, from the first row of this lookup, is stored as
                    // MainFieldID for every row in the group.
                    dtfld = ua.GetFieldID_Excel(moduleid, tablename, columnname, Dbname);
                    if (dtfld.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtdistinct.Rows.Count; j++)
                        {
                            string subcol = dtdistinct.Rows[j]["Subcolumn"].ToString();
                            DataTable dtsubcol = new DataTable();
                            // Subcolumn is resolved within the same module and table as the main
                            // column.
                            dtsubcol = ua.GetFieldID_Excel(moduleid, tablename, subcol, Dbname);

                            bool isactive = false;
                            // FieldVisible YES, in any case, sets isactive; any other text,
                            // including blank, leaves it false.
                            if (dtdistinct.Rows[j]["FieldVisible"].ToString().ToUpper() == "YES") isactive = true;

                            // A row is skipped when the module, main field, main value and
                            // sub-column already match. SubFieldName and the flags are not part of
                            // that key.
                            string query1 = "INSERT INTO " + Dbname + ".dbo.DynamicModuleDependfields (MainFieldID,MainColValue,ModuleID,SubcolID,SubFieldName,IsActive,Updateby,UpdateDate,FieldVisible) SELECT @MainFieldID,@MainColValue,@ModuleID,@SubcolID,@SubFieldName,@IsActive,@Updateby,@UpdateDate,@FieldVisible " +
                                "WHERE NOT EXISTS ( SELECT 1  FROM " + Dbname + ".dbo.DynamicModuleDependfields " +
                       "WHERE ModuleId   = @ModuleId AND MainFieldID    = @MainFieldID  AND MainColValue = @MainColValue and SubcolID=@SubcolID);";



                            ua.Insertdependent_excel(dtfld.Rows[0]["Fieldid"].ToString(), dtdistinct.Rows[j]["MainColValue"].ToString(), dtdistinct.Rows[j]["Moduleid"].ToString(), dtsubcol.Rows[0]["fieldid"].ToString(),
                                dtdistinct.Rows[j]["SubFieldName"].ToString(), USERID, isactive,
                                query1);
                        }
                    }
                    else { message = message + tablename + "_" + columnname + " Field ID Not Created"; }
                }

                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }

        /// <summary>
        /// Writes TabVisibility rows that say whether a tab shows for a given field value. Grouping
        /// and the missing-field message follow InsertDropdownvalues, and the key is module, field,
        /// value and tab name.
        /// </summary>
        static StructureResp InsertTABvisbility(DataTable dt, string USERID, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();
                DataView view = new DataView(dt);
                DataTable distinctValues = view.ToTable(true, "Moduleid", "table_name", "column_name");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    string moduleid = distinctValues.Rows[i]["Moduleid"].ToString();
                    string tablename = distinctValues.Rows[i]["table_name"].ToString();
                    string columnname = distinctValues.Rows[i]["column_name"].ToString();
                    DataTable dtdistinct = dt.Clone();
                    foreach (DataRow row in dt.Select("Moduleid='" + moduleid + "' and table_name='" + tablename + "' and column_name='" + columnname + "'"))
                        dtdistinct.ImportRow(row);


                    DataTable dtfld = new DataTable();
                    // The field's Fieldid from the first lookup row is stored for every row of the
                    // group.
                    dtfld = ua.GetFieldID_Excel(moduleid, tablename, columnname, Dbname);
                    if (dtfld.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtdistinct.Rows.Count; j++)
                        {
                            bool isvisiblity = false;
                            bool isouter = false;
                            // Visibility and IsOuter become true only for YES in any case; blanks
                            // give false.
                            if (dtdistinct.Rows[j]["Visibility"].ToString().ToUpper() == "YES") isvisiblity = true;
                            if (dtdistinct.Rows[j]["IsOuter"].ToString().ToUpper() == "YES") isouter = true;

                            string query1 = "INSERT INTO " + Dbname + ".dbo.TabVisibility (Fieldid,Moduleid,tabname,FieldValue,Visibility,IsOuter) SELECT @Fieldid,@Moduleid,@tabname,@FieldValue,@Visibility,@IsOuter " +
                                "WHERE NOT EXISTS ( SELECT 1  FROM " + Dbname + ".dbo.TabVisibility " +
                       "WHERE ModuleId   = @Moduleid AND FieldID = @Fieldid  AND FieldValue = @FieldValue and tabname=@tabname);";


                            ua.Insert_tabvisbility_excel(dtfld.Rows[0]["Fieldid"].ToString(), dtdistinct.Rows[j]["Moduleid"].ToString(), dtdistinct.Rows[j]["tabname"].ToString()
                                , dtdistinct.Rows[j]["FieldValue"].ToString(), isvisiblity, isouter,
                                query1);
                        }
                    }
                    else { message = message + tablename + "_" + columnname + " Field ID Not Created"; }
                }

                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }





        /// <summary>
        /// Adds one TabViewSequence row for each Tabs row, through Constr into the new database,
        /// unless the module already has that GroupName and NestedTab. Each row stands alone, with
        /// no grouping or field lookup. Every value is sent as a string and converted by SQL Server
        /// to the column type, so non-numeric text in a numeric column fails that row and ends the
        /// sheet through the catch.
        /// </summary>
        static StructureResp InsertTabsdata(DataTable dt, string USERID, string Constr, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string moduleid = dt.Rows[i]["ModuleID"].ToString();
                    string groupname = dt.Rows[i]["GroupName"].ToString();
                    string grploupseq = dt.Rows[i]["GroupSeq"].ToString();
                    string nestedtab = dt.Rows[i]["NestedTab"].ToString();
                    string nestedseq = dt.Rows[i]["NestedSeq"].ToString();
                    string bgcolor = dt.Rows[i]["Bgcolor"].ToString();
                    string fontcolor = dt.Rows[i]["fontcolor"].ToString();
                    string fontsize = dt.Rows[i]["FontSize"].ToString();
                    string clsicon = dt.Rows[i]["ClsIcon"].ToString();
                    string Nest_bgcolor = dt.Rows[i]["Nest_Bgcolor"].ToString();
                    string Nest_fontcolor = dt.Rows[i]["Nest_fontcolor"].ToString();
                    string Nest_fontsize = dt.Rows[i]["Nest_FontSize"].ToString();
                    string Nest_clsicon = dt.Rows[i]["Nest_ClsIcon"].ToString();
                    string IsShowYearlyBalance = dt.Rows[i]["IsShowYearlyBalance"].ToString();
                    string IsAddMore = dt.Rows[i]["IsAddMore"].ToString();
                    string IsAccordion = dt.Rows[i]["IsAccordion"].ToString();
                    string IsStepper = dt.Rows[i]["IsStepper"].ToString();
                    string IsUpdateTabWise = dt.Rows[i]["IsUpdateTabWise"].ToString();
                    string IsTableDisplay = dt.Rows[i]["IsTableDisplay"].ToString();
                    string IsTimeLine = dt.Rows[i]["IsTimeLine"].ToString();
                    string Height = dt.Rows[i]["Height"].ToString();
                    string Width = dt.Rows[i]["Width"].ToString();
                    string SubMenuHeight = dt.Rows[i]["SubMenuHeight"].ToString();
                    string SubMenuWidth = dt.Rows[i]["SubMenuWidth"].ToString();
                    string IsFileUpload = dt.Rows[i]["IsFileUpload"].ToString();
                    string IsReport = dt.Rows[i]["IsReport"].ToString();
                    string LinkedFieldID = dt.Rows[i]["LinkedFieldID"].ToString();
                    string IsAPICall = dt.Rows[i]["IsAPICall"].ToString();
                    string APIUrl = dt.Rows[i]["APIUrl"].ToString();
                    string TabType = dt.Rows[i]["TabType"].ToString();
                    string Activecolor = dt.Rows[i]["Activecolor"].ToString();
                    string InActiveColor = dt.Rows[i]["InActivecolor"].ToString();
                    string OuterActiveColor = dt.Rows[i]["OuterActiveColor"].ToString();
                    string OuterInActiveColor = dt.Rows[i]["OuterInactiveColor"].ToString();
                    string OuterTabType = dt.Rows[i]["outertabtype"].ToString();
                    string Fontname = dt.Rows[i]["Fontname"].ToString();
                    string nest_fontname = dt.Rows[i]["Nest_fontname"].ToString();
                    string Isbold = dt.Rows[i]["Isbold"].ToString();
                    string IsItalic = dt.Rows[i]["IsItalic"].ToString();
                    string IsUnderline = dt.Rows[i]["IsUnderline"].ToString();
                    string Nest_Isbold = dt.Rows[i]["Nest_Isbold"].ToString();
                    string Nest_IsItalic = dt.Rows[i]["Nest_IsItalic"].ToString();
                    string Nest_IsUnderline = dt.Rows[i]["Nest_IsUnderline"].ToString();
                    string Hovercolor = dt.Rows[i]["Hovercolor"].ToString();
                    string Nest_Hovercolor = dt.Rows[i]["Nest_Hovercolor"].ToString();
                    string nestdtabsecbgcolor = dt.Rows[i]["nestdtabsecbgcolor"].ToString();




                    // UPDLOCK and HOLDLOCK keep the existence check and the MAX(tabid) read locked
                    // until COMMIT, so a concurrent run waits instead of reading the same maximum.
                    // For example, a highest tabid of 12 gives TabID 13, and an empty table gives
                    // 1.
                    string query1 = @"BEGIN TRAN;
IF NOT EXISTS (
    SELECT 1
    FROM TabViewSequence WITH (UPDLOCK, HOLDLOCK)
    WHERE ModuleID = @moduleid
      AND GroupName = @groupname
      AND NestedTab = @nestedtab
)
BEGIN
    DECLARE @id NUMERIC;

    SELECT @id = ISNULL(MAX(tabid), 0)
    FROM TabViewSequence WITH (UPDLOCK, HOLDLOCK);

    INSERT INTO TabViewSequence (ModuleID,GroupName,GroupSeq,NestedTab,NestedSeq,Bgcolor,fontcolor,FontSize,ClsIcon,Nest_Bgcolor,Nest_fontcolor,Nest_FontSize,Nest_ClsIcon,IsShowYearlyBalance,IsAddMore,IsAccordion,IsStepper,IsUpdateTabWise,IsTableDisplay,IsTimeLine,Height,Width,SubMenuHeight,SubMenuWidth,IsFileUpload,IsReport,LinkedFieldID,IsAPICall,APIUrl,TabID,TabType,Activecolor,InActivecolor,OuterActiveColor,OuterInactiveColor,outertabtype,Fontname,Nest_fontname,Isbold,IsItalic,IsUnderline,Nest_Isbold,Nest_IsItalic,Nest_IsUnderline,Hovercolor,Nest_Hovercolor,nestdtabsecbgcolor)
    VALUES (@ModuleID,@GroupName,@GroupSeq,@NestedTab,@NestedSeq,@Bgcolor,@fontcolor,@FontSize,@ClsIcon,@Nest_Bgcolor,@Nest_fontcolor,@Nest_FontSize,@Nest_ClsIcon,@IsShowYearlyBalance,@IsAddMore,@IsAccordion,@IsStepper,@IsUpdateTabWise,@IsTableDisplay,@IsTimeLine,@Height,@Width,@SubMenuHeight,@SubMenuWidth,@IsFileUpload,@IsReport,@LinkedFieldID,@IsAPICall,@APIUrl,@id+1,@TabType,@Activecolor,@InActivecolor,@OuterActiveColor,@OuterInactiveColor,@outertabtype,@Fontname,@Nest_fontname,@Isbold,@IsItalic,@IsUnderline,@Nest_Isbold,@Nest_IsItalic,@Nest_IsUnderline,@Hovercolor,@Nest_Hovercolor,@nestdtabsecbgcolor);
END

COMMIT TRAN;";

                    // A new connection is used for each row, so each tab commits on its own before
                    // the next row is read.
                    using (SqlConnection objConn = new SqlConnection(Constr))
                    {
                        objConn.Open();

                        using (SqlCommand cmd = new SqlCommand(query1, objConn))
                        {

                            cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                            cmd.Parameters.AddWithValue("@GroupName", groupname);
                            cmd.Parameters.AddWithValue("@GroupSeq", grploupseq);
                            cmd.Parameters.AddWithValue("@NestedTab", nestedtab);
                            cmd.Parameters.AddWithValue("@NestedSeq", nestedseq);
                            cmd.Parameters.AddWithValue("@Bgcolor", bgcolor);
                            cmd.Parameters.AddWithValue("@fontcolor", fontcolor);
                            cmd.Parameters.AddWithValue("@FontSize", fontsize);
                            cmd.Parameters.AddWithValue("@ClsIcon", clsicon);
                            cmd.Parameters.AddWithValue("@Nest_Bgcolor", Nest_bgcolor);
                            cmd.Parameters.AddWithValue("@Nest_fontcolor", Nest_fontcolor);
                            cmd.Parameters.AddWithValue("@Nest_FontSize", Nest_fontsize);
                            cmd.Parameters.AddWithValue("@Nest_ClsIcon", Nest_clsicon);
                            cmd.Parameters.AddWithValue("@IsShowYearlyBalance", IsShowYearlyBalance);
                            cmd.Parameters.AddWithValue("@IsAddMore", IsAddMore);
                            cmd.Parameters.AddWithValue("@IsAccordion", IsAccordion);
                            cmd.Parameters.AddWithValue("@IsStepper", IsStepper);
                            cmd.Parameters.AddWithValue("@IsUpdateTabWise", IsUpdateTabWise);
                            cmd.Parameters.AddWithValue("@IsTableDisplay", IsTableDisplay);
                            cmd.Parameters.AddWithValue("@IsTimeLine", IsTimeLine);
                            cmd.Parameters.AddWithValue("@Height", Height);
                            cmd.Parameters.AddWithValue("@Width", Width);
                            cmd.Parameters.AddWithValue("@SubMenuHeight", SubMenuHeight);
                            cmd.Parameters.AddWithValue("@SubMenuWidth", SubMenuWidth);
                            cmd.Parameters.AddWithValue("@IsFileUpload", IsFileUpload);
                            cmd.Parameters.AddWithValue("@IsReport", IsReport);
                            cmd.Parameters.AddWithValue("@LinkedFieldID", LinkedFieldID);
                            cmd.Parameters.AddWithValue("@IsAPICall", IsAPICall);
                            cmd.Parameters.AddWithValue("@APIUrl", APIUrl);
                            cmd.Parameters.AddWithValue("@TabType", TabType);
                            cmd.Parameters.AddWithValue("@Activecolor", Activecolor);
                            cmd.Parameters.AddWithValue("@InActivecolor", InActiveColor);
                            cmd.Parameters.AddWithValue("@OuterActiveColor", OuterActiveColor);
                            cmd.Parameters.AddWithValue("@OuterInactiveColor", OuterInActiveColor);
                            cmd.Parameters.AddWithValue("@outertabtype", OuterTabType);
                            cmd.Parameters.AddWithValue("@Fontname", Fontname);
                            cmd.Parameters.AddWithValue("@Nest_fontname", nest_fontname);
                            cmd.Parameters.AddWithValue("@Isbold", Isbold);
                            cmd.Parameters.AddWithValue("@IsItalic", IsItalic);
                            cmd.Parameters.AddWithValue("@IsUnderline", IsUnderline);
                            cmd.Parameters.AddWithValue("@Nest_Isbold", Nest_Isbold);
                            cmd.Parameters.AddWithValue("@Nest_IsItalic", Nest_IsItalic);
                            cmd.Parameters.AddWithValue("@Nest_IsUnderline", Nest_IsUnderline);
                            cmd.Parameters.AddWithValue("@Hovercolor", Hovercolor);
                            cmd.Parameters.AddWithValue("@Nest_Hovercolor", Nest_Hovercolor);
                            cmd.Parameters.AddWithValue("@nestdtabsecbgcolor", nestdtabsecbgcolor);
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            // When the existence check finds a row nothing is inserted, but COMMIT
                            // still ends the transaction.
                            cmd.ExecuteNonQuery();
                        }
                        objConn.Close();

                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }


        /// <summary>
        /// Writes DynamicParentFields rows that tie a field to its parent field. The parent is
        /// looked up from parentcolname and read at Rows[0] without a count check, so an unknown
        /// parent ends the sheet through the catch.
        /// </summary>
        static StructureResp Insertparentfield(DataTable dt, string USERID, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();
                DataView view = new DataView(dt);
                DataTable distinctValues = view.ToTable(true, "Moduleid", "table_name", "column_name");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    string moduleid = distinctValues.Rows[i]["Moduleid"].ToString();
                    string tablename = distinctValues.Rows[i]["table_name"].ToString();
                    string columnname = distinctValues.Rows[i]["column_name"].ToString();
                    DataTable dtdistinct = dt.Clone();
                    foreach (DataRow row in dt.Select("Moduleid='" + moduleid + "' and table_name='" + tablename + "' and column_name='" + columnname + "'"))
                        dtdistinct.ImportRow(row);


                    DataTable dtfld = new DataTable();
                    dtfld = ua.GetFieldID_Excel(moduleid, tablename, columnname, Dbname);
                    if (dtfld.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtdistinct.Rows.Count; j++)
                        {
                            string parentcol = dtdistinct.Rows[j]["parentcolname"].ToString();
                            DataTable dtparentcol = new DataTable();
                            // The parent must belong to the same module and table as the child
                            // column.
                            dtparentcol = ua.GetFieldID_Excel(moduleid, tablename, parentcol, Dbname);


                            string query1 = "INSERT INTO " + Dbname + ".dbo.DynamicParentFields (ModuleID,FieldID,ParentID,ParentColname) SELECT @ModuleID,@FieldID,@ParentID,@ParentColname " +
                                "WHERE NOT EXISTS ( SELECT 1  FROM " + Dbname + ".dbo.DynamicParentFields " +
                       "WHERE ModuleId  = @ModuleID AND FieldID = @FieldID  AND ParentID = @ParentID);";



                            // DataRow column lookup falls back to ignoring case when no exact
                            // match exists, so ParentColname here reads the same sheet column as
                            // parentcolname above.
                            ua.Insertparent_excel(dtdistinct.Rows[j]["Moduleid"].ToString(), dtfld.Rows[0]["Fieldid"].ToString(), dtparentcol.Rows[0]["Fieldid"].ToString(),
                                dtdistinct.Rows[j]["ParentColname"].ToString(),

                                query1);
                        }
                    }
                    else { message = message + tablename + "_" + columnname + " Field ID Not Created"; }
                }

                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }



        /// <summary>
        /// Writes FieldsSplitPrint rows: for each field, the other field (othercolname) it prints
        /// into and the position taken from colindex. The key is module, field and target field, so
        /// a changed colindex for an existing pair is not applied. An unknown othercolname ends the
        /// sheet through the catch.
        /// </summary>
        static StructureResp InsertDropdownsplit(DataTable dt, string USERID, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();
                DataView view = new DataView(dt);
                DataTable distinctValues = view.ToTable(true, "Moduleid", "table_name", "column_name");
                for (int i = 0; i < distinctValues.Rows.Count; i++)
                {
                    string moduleid = distinctValues.Rows[i]["Moduleid"].ToString();
                    string tablename = distinctValues.Rows[i]["table_name"].ToString();
                    string columnname = distinctValues.Rows[i]["column_name"].ToString();
                    DataTable dtdistinct = dt.Clone();
                    foreach (DataRow row in dt.Select("Moduleid='" + moduleid + "' and table_name='" + tablename + "' and column_name='" + columnname + "'"))
                        dtdistinct.ImportRow(row);


                    DataTable dtfld = new DataTable();
                    dtfld = ua.GetFieldID_Excel(moduleid, tablename, columnname, Dbname);
                    if (dtfld.Rows.Count > 0)
                    {
                        for (int j = 0; j < dtdistinct.Rows.Count; j++)
                        {
                            string printincol = dtdistinct.Rows[j]["othercolname"].ToString();
                            DataTable dtprintincol = new DataTable();
                            // The target field is resolved within the same module and table as the
                            // source column.
                            dtprintincol = ua.GetFieldID_Excel(moduleid, tablename, printincol, Dbname);


                            string query1 = "INSERT INTO " + Dbname + ".dbo.FieldsSplitPrint (Moduleid,Fieldid,PrintinFieldid,PrintIndex) SELECT @Moduleid,@Fieldid,@PrintinFieldid,@PrintIndex " +
                                "WHERE NOT EXISTS ( SELECT 1  FROM " + Dbname + ".dbo.FieldsSplitPrint " +
                       "WHERE Moduleid  = @Moduleid AND FieldID = @Fieldid  AND PrintinFieldid = @PrintinFieldid);";



                            ua.Insertsplitfields_excel(dtdistinct.Rows[j]["Moduleid"].ToString(), dtfld.Rows[0]["Fieldid"].ToString(), dtprintincol.Rows[0]["Fieldid"].ToString(),
                                dtdistinct.Rows[j]["colindex"].ToString(),

                                query1);
                        }
                    }
                    else { message = message + tablename + "_" + columnname + " Field ID Not Created"; }
                }

                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }

        /// <summary>
        /// Adds one BarButtonsMaster row for each sheet row unless the module already has a button
        /// with the same ValueType. ButtonID is the table-wide maximum plus one, not a per-module
        /// count; for example, buttons 1 to 7 spread over two modules make the next one 8.
        /// </summary>
        static StructureResp InsertBarButtons(DataTable dt, string USERID, string Constr, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string moduleid = dt.Rows[i]["ModuleID"].ToString();
                    string buttontext = dt.Rows[i]["ButtonText"].ToString();
                    string Iconclass = dt.Rows[i]["Iconclass"].ToString();
                    string ApiURL = dt.Rows[i]["ApiURL"].ToString();
                    string ValueType = dt.Rows[i]["ValueType"].ToString();
                    string seqno = dt.Rows[i]["Seqno"].ToString();
                    string popupheight = dt.Rows[i]["PopupHeight"].ToString();
                    string popupwidth = dt.Rows[i]["PopupWidth"].ToString();
                    string FontSize = dt.Rows[i]["FontSize"].ToString();
                    string FontName = dt.Rows[i]["FontName"].ToString();
                    string Bgcolor = dt.Rows[i]["Bgcolor"].ToString();
                    string FontColor = dt.Rows[i]["FontColor"].ToString();
                    string IsBold = dt.Rows[i]["IsBold"].ToString();
                    string IsUnderline = dt.Rows[i]["IsUnderline"].ToString();
                    string IsItalic = dt.Rows[i]["IsItalic"].ToString();







                    // Uses the same locked check-then-insert pattern as the Tabs sheet. ButtonText
                    // is not part of the key, so when a module has two rows with one ValueType,
                    // only the first is kept.
                    string query1 = @"BEGIN TRAN;

IF NOT EXISTS (
    SELECT 1
    FROM BarButtonsMaster WITH (UPDLOCK, HOLDLOCK)
    WHERE ModuleID = @ModuleID
      AND ValueType = @ValueType
     
)
BEGIN
    DECLARE @id NUMERIC;

    SELECT @id = ISNULL(MAX(ButtonID), 0)
    FROM BarButtonsMaster WITH (UPDLOCK, HOLDLOCK);

    INSERT INTO BarButtonsMaster (ModuleID,ButtonID,ButtonText,Iconclass,ApiURL,ValueType,Seqno,PopupHeight,PopupWidth,FontSize,FontName,Bgcolor,FontColor,IsBold,IsUnderline,IsItalic)
    VALUES (@ModuleID,@id+1,@ButtonText,@Iconclass,@ApiURL,@ValueType,@Seqno,@PopupHeight,@PopupWidth,@FontSize,@FontName,@Bgcolor,@FontColor,@IsBold,@IsUnderline,@IsItalic);
END

COMMIT TRAN;";

                    using (SqlConnection objConn = new SqlConnection(Constr))
                    {
                        objConn.Open();

                        using (SqlCommand cmd = new SqlCommand(query1, objConn))
                        {

                            cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                            cmd.Parameters.AddWithValue("@ButtonText", buttontext);
                            cmd.Parameters.AddWithValue("@Iconclass", Iconclass);
                            cmd.Parameters.AddWithValue("@ApiURL", ApiURL);
                            cmd.Parameters.AddWithValue("@ValueType", ValueType);
                            cmd.Parameters.AddWithValue("@Seqno", seqno);
                            cmd.Parameters.AddWithValue("@PopupHeight", popupheight);
                            cmd.Parameters.AddWithValue("@PopupWidth", popupwidth);
                            cmd.Parameters.AddWithValue("@FontSize", FontSize);
                            cmd.Parameters.AddWithValue("@FontName", FontName);
                            cmd.Parameters.AddWithValue("@Bgcolor", Bgcolor);
                            cmd.Parameters.AddWithValue("@FontColor", FontColor);
                            cmd.Parameters.AddWithValue("@IsBold", IsBold);
                            cmd.Parameters.AddWithValue("@IsUnderline", IsUnderline);
                            cmd.Parameters.AddWithValue("@IsItalic", IsItalic);
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                        objConn.Close();

                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }

        /// <summary>
        /// Adds TableFormatting rows keyed by module and field. The field is found by
        /// GetFieldID_tab_button_Excel from Fieldname and Nestedtab with the TABLE kind. Rows it
        /// cannot resolve are skipped without a message.
        /// </summary>
        static StructureResp InsertTableformatting(DataTable dt, string USERID, string Constr, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string fieldId = "";

                    DataTable dtfld = new DataTable();
                    dtfld = ua.GetFieldID_tab_button_Excel(dt.Rows[i]["Moduleid"].ToString(), dt.Rows[i]["Fieldname"].ToString(), dt.Rows[i]["Nestedtab"].ToString(), Dbname,"TABLE");
                    if (dtfld.Rows.Count > 0)
                    {
                         // Only the first matching row's Fieldid is used.
                         fieldId = dtfld.Rows[0]["Fieldid"].ToString();
                    string moduleid = dt.Rows[i]["Moduleid"].ToString();
                    string fontsize = dt.Rows[i]["fontsize"].ToString();
                    string align = dt.Rows[i]["Align"].ToString();
                    string IsBold = dt.Rows[i]["IsBold"].ToString();
                    string IsItallic = dt.Rows[i]["IsItallic"].ToString();
                    string IsUnderLine = dt.Rows[i]["IsUnderLine"].ToString();
                    string FontName = dt.Rows[i]["FontName"].ToString();
                    string bgcolor = dt.Rows[i]["bgcolor"].ToString();
                    string fontcolor = dt.Rows[i]["fontcolor"].ToString();
                    string clsicon = dt.Rows[i]["Clsicon"].ToString();
                    string clsiconcolor = dt.Rows[i]["Clsiconcolor"].ToString();
                    string RowHeight = dt.Rows[i]["RowHeight"].ToString();
                    string IsCheckboxreq = dt.Rows[i]["IsCheckboxreq"].ToString();




                    // No ID is generated here; the locks only hold the existence check and the
                    // insert together.
                    string query1 = @"BEGIN TRAN;

IF NOT EXISTS (
    SELECT 1
    FROM TableFormatting WITH (UPDLOCK, HOLDLOCK)
    WHERE Moduleid = @Moduleid
      AND FieldID = @FieldID
     
)
BEGIN
    

    INSERT INTO TableFormatting (FieldID,Moduleid,fontsize,Align,IsBold,IsItallic,IsUnderLine,FontName,bgcolor,fontcolor,Clsicon,Clsiconcolor,RowHeight,IsCheckboxreq)
    VALUES (@FieldID,@Moduleid,@fontsize,@Align,@IsBold,@IsItallic,@IsUnderLine,@FontName,@bgcolor,@fontcolor,@Clsicon,@Clsiconcolor,@RowHeight,@IsCheckboxreq);
END

COMMIT TRAN;";

                    using (SqlConnection objConn = new SqlConnection(Constr))
                    {
                        objConn.Open();

                        using (SqlCommand cmd = new SqlCommand(query1, objConn))
                        {

                            cmd.Parameters.AddWithValue("@FieldID", fieldId);
                            cmd.Parameters.AddWithValue("@Moduleid", moduleid);
                            cmd.Parameters.AddWithValue("@fontsize", fontsize);
                            cmd.Parameters.AddWithValue("@Align", align);
                            cmd.Parameters.AddWithValue("@IsBold", IsBold);
                            cmd.Parameters.AddWithValue("@IsItallic", IsItallic);
                            cmd.Parameters.AddWithValue("@IsUnderLine", IsUnderLine);
                            cmd.Parameters.AddWithValue("@FontName", FontName);
                            cmd.Parameters.AddWithValue("@bgcolor", bgcolor);
                            cmd.Parameters.AddWithValue("@fontcolor", fontcolor);
                            cmd.Parameters.AddWithValue("@Clsicon", clsicon);
                            cmd.Parameters.AddWithValue("@Clsiconcolor", clsiconcolor);
                            cmd.Parameters.AddWithValue("@RowHeight", RowHeight);
                            cmd.Parameters.AddWithValue("@IsCheckboxreq", IsCheckboxreq);
                           
                           
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                        }
                        objConn.Close();

                    }
                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }


        /// <summary>
        /// Links a button to a form field in ButtonFields. The button comes from
        /// GetFieldID_tab_button_Excel with the BUTTON kind, and the field from GetFieldID_Excel
        /// using table_name and Field_column_name. Both must resolve; otherwise the row is skipped
        /// without a message.
        /// </summary>
        static StructureResp InsertbuttonFields(DataTable dt, string USERID, string Constr, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string buttonId = "";

                    DataTable dtfld = new DataTable();
                    dtfld = ua.GetFieldID_tab_button_Excel(dt.Rows[i]["ModuleID"].ToString(), dt.Rows[i]["Fieldname"].ToString(), dt.Rows[i]["Nestedtab"].ToString(), Dbname,"BUTTON");
                    if (dtfld.Rows.Count > 0)
                    {
                        // The resolved button's Fieldid is stored as buttonID.
                        buttonId = dtfld.Rows[0]["Fieldid"].ToString();
                        string moduleid = dt.Rows[i]["ModuleID"].ToString();

                        DataTable dtfld2 = new DataTable();
                        dtfld2 = ua.GetFieldID_Excel(moduleid, dt.Rows[i]["table_name"].ToString(), dt.Rows[i]["Field_column_name"].ToString(), Dbname);
                        if (dtfld2.Rows.Count > 0)
                        {
                            string fieldId = dtfld2.Rows[0]["Fieldid"].ToString();


                            // The key is module, button and field, so a link repeated in the sheet
                            // is inserted once.
                            string query1 = @"BEGIN TRAN;

IF NOT EXISTS (
    SELECT 1
    FROM ButtonFields WITH (UPDLOCK, HOLDLOCK)
    WHERE ModuleID = @ModuleID
      AND buttonID = @buttonID
	  AND FieldID = @FieldID
     
)
BEGIN
    

    INSERT INTO ButtonFields (ModuleID,buttonID,FieldID)
    VALUES (@ModuleID,@buttonID,@FieldID);
END

COMMIT TRAN;";

                            using (SqlConnection objConn = new SqlConnection(Constr))
                            {
                                objConn.Open();

                                using (SqlCommand cmd = new SqlCommand(query1, objConn))
                                {

                                    cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                                    cmd.Parameters.AddWithValue("@buttonID", buttonId);
                                    cmd.Parameters.AddWithValue("@FieldID", fieldId);



                                    cmd.CommandType = CommandType.Text;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();
                                }
                                objConn.Close();

                            }
                        }
                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }



        /// <summary>
        /// Works like InsertbuttonFields, but writes to ButtonResponseFields. It also stores
        /// colindex as readcolindexindt and stores the row's Fieldname, which is the same button
        /// name used in the lookup.
        /// </summary>
        static StructureResp InsertbuttonResponseFields(DataTable dt, string USERID, string Constr, string Dbname)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string buttonId = "";

                    DataTable dtfld = new DataTable();
                    dtfld = ua.GetFieldID_tab_button_Excel(dt.Rows[i]["ModuleID"].ToString(), dt.Rows[i]["Fieldname"].ToString(), dt.Rows[i]["Nestedtab"].ToString(), Dbname,"BUTTON");
                    if (dtfld.Rows.Count > 0)
                    {
                        buttonId = dtfld.Rows[0]["Fieldid"].ToString();
                        string moduleid = dt.Rows[i]["ModuleID"].ToString();

                        DataTable dtfld2 = new DataTable();
                        dtfld2 = ua.GetFieldID_Excel(moduleid, dt.Rows[i]["table_name"].ToString(), dt.Rows[i]["Field_column_name"].ToString(), Dbname);
                        if (dtfld2.Rows.Count > 0)
                        {
                            string fieldId = dtfld2.Rows[0]["Fieldid"].ToString();


                            // colindex and Fieldname are not part of the key, so a rerun with a
                            // new colindex leaves the stored value unchanged.
                            string query1 = @"BEGIN TRAN;

IF NOT EXISTS (
    SELECT 1
    FROM ButtonResponseFields WITH (UPDLOCK, HOLDLOCK)
    WHERE ModuleID = @ModuleID
      AND buttonID = @buttonID
	  AND FieldID = @FieldID
     
)
BEGIN
    

    INSERT INTO ButtonResponseFields (ModuleID,buttonID,FieldID,readcolindexindt,Fieldname)
    VALUES (@ModuleID,@buttonID,@FieldID,@readcolindexindt,@Fieldname);
END

COMMIT TRAN;";

                            using (SqlConnection objConn = new SqlConnection(Constr))
                            {
                                objConn.Open();

                                using (SqlCommand cmd = new SqlCommand(query1, objConn))
                                {

                                    cmd.Parameters.AddWithValue("@ModuleID", moduleid);
                                    cmd.Parameters.AddWithValue("@buttonID", buttonId);
                                    cmd.Parameters.AddWithValue("@FieldID", fieldId);
                                    cmd.Parameters.AddWithValue("@readcolindexindt", dt.Rows[i]["colindex"].ToString());
                                    cmd.Parameters.AddWithValue("@Fieldname", dt.Rows[i]["Fieldname"].ToString());
                                    cmd.CommandType = CommandType.Text;
                                    cmd.CommandTimeout = 0;
                                    cmd.ExecuteNonQuery();
                                }
                                objConn.Close();

                            }
                        }
                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString();
            }
            return result;


        }

        /// <summary>
        /// Adds Reports_Structure rows from the ReportStructure sheet through Constr. dbname1, the
        /// CommonDB_For_UI literal from CreateStructure, is used only for the two lookups; the
        /// row's own Dbname, Servername and Tablename are stored as given.
        /// </summary>
        static StructureResp InsertReportStructure(DataTable dt, string USERID, string Constr, string dbname1)
        {
            StructureResp result = new StructureResp();
            try
            {
                string message = "";
                UserAuthentication ua = new UserAuthentication();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string fieldId = "";
                    string moduleid = dt.Rows[i]["Moduleid"].ToString();

                    // FieldID stays empty when Field_column_name is blank. When it is set, the
                    // lookup is read at Rows[0] without a count check, so an unknown column ends
                    // the sheet through the catch.
                    if (dt.Rows[i]["Field_column_name"].ToString().Length > 0)
                    {
                        DataTable dtfld2 = new DataTable();
                        dtfld2 = ua.GetFieldID_Excel(moduleid, dt.Rows[i]["table_name"].ToString(), dt.Rows[i]["Field_column_name"].ToString(), dbname1);

                        fieldId = dtfld2.Rows[0]["Fieldid"].ToString();
                    }

                    string button_tbid = "";
                    string Commonfield = dt.Rows[i]["Fieldname"].ToString();
                    string nestedtabname = dt.Rows[i]["NestedTab"].ToString();
                    string buttonortab = dt.Rows[i]["Buttonortab"].ToString();

                    DataTable dtfld6 = new DataTable();
                    // Buttonortab selects the kind of item GetFieldID_tab_button_Excel resolves.
                    // With no match button_tbid stays an empty string, which is also stored and
                    // compared in the key.
                    dtfld6 = ua.GetFieldID_tab_button_Excel(moduleid, Commonfield, nestedtabname, dbname1, buttonortab);
                    if (dtfld6.Rows.Count > 0)
                    {
                        button_tbid = dtfld6.Rows[0]["Fieldid"].ToString();
                    }

                    string reportname = dt.Rows[i]["Reportname"].ToString();
                    string dbname = dt.Rows[i]["Dbname"].ToString();
                    string tablename = dt.Rows[i]["Tablename"].ToString();
                    string colname = dt.Rows[i]["Colname"].ToString();
                    string joinformula = dt.Rows[i]["JoinFormula"].ToString();
                    string joinname = dt.Rows[i]["JoinName"].ToString();
                    string tabseq = dt.Rows[i]["Tabseq"].ToString();
                    string formfields = dt.Rows[i]["Formfields"].ToString();
                    string isbasetable = dt.Rows[i]["IsBaseTable"].ToString();
                    string alias = dt.Rows[i]["Alias"].ToString();
                    string isfiltercondition = dt.Rows[i]["IsFilterCondition"].ToString();
                    string isusedefaultvaluefilter = dt.Rows[i]["IsUseDefaultValueFilter"].ToString();
                    string defaultvaluefilter = dt.Rows[i]["DefaultValueFilter"].ToString();
                    string OperationPerform = dt.Rows[i]["OperationPerform"].ToString();
                    string isCalcApply = dt.Rows[i]["IsCalcApply"].ToString();
                    string calcField = dt.Rows[i]["CalcField"].ToString();
                    string calcapplytype = dt.Rows[i]["CalcApplyType"].ToString();
                    string calcrangefrom = dt.Rows[i]["CalcRangefrom"].ToString();
                    string CalcRangeto = dt.Rows[i]["CalcRangeto"].ToString();
                    string Remarks = dt.Rows[i]["Remarks"].ToString();
                    string isChartColumn = dt.Rows[i]["IsChartColumn"].ToString();
                    string islegend = dt.Rows[i]["IsLegend"].ToString();
                    string chartcolname = dt.Rows[i]["ChartColumnname"].ToString();
                    string chartcolor = dt.Rows[i]["ChartColor"].ToString();
                    string servername = dt.Rows[i]["Servername"].ToString();
                    string IsorderBy = dt.Rows[i]["IsorderBy"].ToString();
                    string IsDescending = dt.Rows[i]["IsDescending"].ToString();

                    string IsDbnameDynamic = dt.Rows[i]["IsDbnameDynamic"].ToString();
                    string DbnameFieldId = dt.Rows[i]["DbnameFieldId"].ToString();
                    string IsYearaddinDb = dt.Rows[i]["IsYearaddinDb"].ToString();
                    string IsDBYearisFin = dt.Rows[i]["IsDBYearisFin"].ToString();
                    string PeriodFieldforDb = dt.Rows[i]["PeriodFieldforDb"].ToString();

                    string IsAggFuncApply = dt.Rows[i]["IsAggFuncApply"].ToString();
                    string IsSum = dt.Rows[i]["IsSum"].ToString();
                    string IsMax = dt.Rows[i]["IsMax"].ToString();
                    string IsMin = dt.Rows[i]["IsMin"].ToString();
                    string IsAvg = dt.Rows[i]["IsAvg"].ToString();
                    string IsCount = dt.Rows[i]["IsCount"].ToString();

                    string IsCaseApply = dt.Rows[i]["IsCaseApply"].ToString();
                    string CaseApputy = dt.Rows[i]["CaseApplied"].ToString();
                    string Casediffcolname = dt.Rows[i]["Casediffcolname"].ToString();
                    string IsStaticcol = dt.Rows[i]["IsStaticcol"].ToString();
                    string IsNestedQuery = dt.Rows[i]["IsNestedQuery"].ToString();




                    // The key spans module, report, database, table, column, tab sequence and
                    // button_tbid. Seq is the table-wide MAX(Seq)+1 under the same locks as the
                    // Tabs sheet; for example, 40 gives 41.
                    string query1 = @"BEGIN TRAN;

IF NOT EXISTS (
    SELECT 1
    FROM Reports_Structure WITH (UPDLOCK, HOLDLOCK)
    WHERE ModuleID = @Moduleid
      AND Reportname = @Reportname
      AND Dbname = @Dbname
	  AND Tablename=@Tablename
	  AND Colname=@Colname
	  AND Tabseq=@Tabseq
	  AND button_tbid=@button_tbid
)
BEGIN
    DECLARE @id NUMERIC;

    SELECT @id = ISNULL(MAX(Seq), 0)
    FROM Reports_Structure WITH (UPDLOCK, HOLDLOCK);

    INSERT INTO Reports_Structure (Reportname,Dbname,Tablename,Colname,JoinFormula,JoinName,Seq,Tabseq,Formfields,IsBaseTable,Alias,IsFilterCondition,IsUseDefaultValueFilter,DefaultValueFilter,FieldID,OperationPerform,IsCalcApply,CalcField,CalcApplyType,CalcRangefrom,CalcRangeto,Remarks,IsChartColumn,IsLegend,ChartColumnname,ChartColor,Servername,Moduleid,button_tbid,IsorderBy,IsDescending,IsDbnameDynamic,DbnameFieldId,IsYearaddinDb,IsDBYearisFin,PeriodFieldforDb,IsAggFuncApply,IsSum,IsMax,IsMin,IsAvg,IsCount,IsCaseApply,CaseApplied,Casediffcolname,IsStaticcol,IsNestedQuery)
    VALUES (@Reportname,@Dbname,@Tablename,@Colname,@JoinFormula,@JoinName,@id+1,@Tabseq,@Formfields,@IsBaseTable,@Alias,@IsFilterCondition,@IsUseDefaultValueFilter,@DefaultValueFilter,@FieldID,@OperationPerform,@IsCalcApply,@CalcField,@CalcApplyType,@CalcRangefrom,@CalcRangeto,@Remarks,@IsChartColumn,@IsLegend,@ChartColumnname,@ChartColor,@Servername,@Moduleid,@button_tbid,@IsorderBy,@IsDescending,@IsDbnameDynamic,@DbnameFieldId,@IsYearaddinDb,@IsDBYearisFin,@PeriodFieldforDb,@IsAggFuncApply,@IsSum,@IsMax,@IsMin,@IsAvg,@IsCount,@IsCaseApply,@CaseApplied,@Casediffcolname,@IsStaticcol,@IsNestedQuery);
END

COMMIT TRAN;
";

                    using (SqlConnection objConn = new SqlConnection(Constr))
                    {
                        objConn.Open();

                        using (SqlCommand cmd = new SqlCommand(query1, objConn))
                        {

                            cmd.Parameters.AddWithValue("@Reportname", reportname);
                            cmd.Parameters.AddWithValue("@Dbname", dbname);
                            cmd.Parameters.AddWithValue("@Tablename", tablename);
                            cmd.Parameters.AddWithValue("@Colname", colname);
                            cmd.Parameters.AddWithValue("@JoinFormula", joinformula);
                            cmd.Parameters.AddWithValue("@JoinName", joinname);
                            cmd.Parameters.AddWithValue("@Tabseq", tabseq);
                            cmd.Parameters.AddWithValue("@Formfields", formfields);
                            cmd.Parameters.AddWithValue("@IsBaseTable", isbasetable);
                            cmd.Parameters.AddWithValue("@Alias", alias);
                            cmd.Parameters.AddWithValue("@IsFilterCondition", isfiltercondition);
                            cmd.Parameters.AddWithValue("@IsUseDefaultValueFilter", isusedefaultvaluefilter);
                            cmd.Parameters.AddWithValue("@DefaultValueFilter", defaultvaluefilter);
                            cmd.Parameters.AddWithValue("@FieldID", fieldId);
                            cmd.Parameters.AddWithValue("@OperationPerform", OperationPerform);
                            cmd.Parameters.AddWithValue("@IsCalcApply", isCalcApply);
                            cmd.Parameters.AddWithValue("@CalcField", calcField);
                            cmd.Parameters.AddWithValue("@CalcApplyType", calcapplytype);
                            cmd.Parameters.AddWithValue("@CalcRangefrom", calcrangefrom);
                            cmd.Parameters.AddWithValue("@CalcRangeto", CalcRangeto);
                            cmd.Parameters.AddWithValue("@Remarks", Remarks);
                            cmd.Parameters.AddWithValue("@IsChartColumn", isChartColumn);
                            cmd.Parameters.AddWithValue("@IsLegend", islegend);
                            cmd.Parameters.AddWithValue("@ChartColumnname", chartcolname);
                            cmd.Parameters.AddWithValue("@ChartColor", chartcolor);
                            cmd.Parameters.AddWithValue("@Servername", servername);
                            cmd.Parameters.AddWithValue("@Moduleid", moduleid);
                            cmd.Parameters.AddWithValue("@button_tbid", button_tbid);
                            cmd.Parameters.AddWithValue("@IsorderBy", IsorderBy);
                            cmd.Parameters.AddWithValue("@IsDescending", IsDescending);
                            cmd.Parameters.AddWithValue("@IsDbnameDynamic", IsDbnameDynamic);
                            cmd.Parameters.AddWithValue("@DbnameFieldId", DbnameFieldId);
                            cmd.Parameters.AddWithValue("@IsYearaddinDb", IsYearaddinDb);
                            cmd.Parameters.AddWithValue("@IsDBYearisFin", IsDBYearisFin);
                            cmd.Parameters.AddWithValue("@PeriodFieldforDb", PeriodFieldforDb);
                            cmd.Parameters.AddWithValue("@IsAggFuncApply", IsAggFuncApply);
                            cmd.Parameters.AddWithValue("@IsSum", IsSum);
                            cmd.Parameters.AddWithValue("@IsMax", IsMax);
                            cmd.Parameters.AddWithValue("@IsMin", IsMin);
                            cmd.Parameters.AddWithValue("@IsAvg", IsAvg);
                            cmd.Parameters.AddWithValue("@IsCount", IsCount);
                            cmd.Parameters.AddWithValue("@IsCaseApply", IsCaseApply);
                            cmd.Parameters.AddWithValue("@CaseApplied", CaseApputy);
                            cmd.Parameters.AddWithValue("@Casediffcolname", Casediffcolname);
                            cmd.Parameters.AddWithValue("@IsStaticcol", IsStaticcol);
                            cmd.Parameters.AddWithValue("@IsNestedQuery", IsNestedQuery);

                            cmd.CommandType = CommandType.Text;
                            cmd.CommandTimeout = 0;
                            // Each row is its own transaction, so a failing row leaves earlier
                            // rows committed and stops the rest through the catch.
                            cmd.ExecuteNonQuery();
                        }
                        objConn.Close();

                    }
                }


                result.Issuccess = true;
                result.Message = message;
            }
            catch (Exception ex)
            {
                result.Issuccess = false;
                result.Message = ex.ToString(); 
            }
            return result;


        }



    }

}
