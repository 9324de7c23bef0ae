/*
 * Stores and reads the menu, panel, header, section, form-field and button settings kept in SQL
 * Server by calling one stored procedure per method and passing the arguments as named parameters.
 * Each method reads a connection string from the application configuration, builds its own
 * SqlConnection and SqlCommand inside using blocks, and then either executes the command, reads
 * one scalar, or fills a DataTable or DataSet through SqlDataAdapter. Every method uses the
 * CommonDB_For_UI connection string except GetSuppliers, which uses InsuranceCon. Most writers
 * stamp their own creation or update time from the web server clock, while
 * Insert_UpdateDynamicFields takes it from the caller. No connection or command outlives a call.
 * Every method except GetSuppliers lets database errors reach the caller.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using System.Configuration;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable

    {

        /// <summary>
        /// Inserts or updates one main-menu row through the Add_UpdateMainMenuList procedure in the
        /// CommonDB_For_UI database; any database error is thrown to the caller.
        /// </summary>
        public void Add_UpdateMainMenuList(string Userid, int PanelID, int MainMenuID, string MainMenuName, string MainMenuLogopath, Boolean IsActive, string IconHeight, string IconWidth, string IconClassName, int MenuSequenceNo, int Headerid, string HeaderName, string DefaultDBname, string DefaultTableName, string ServerName)
        {

            // ConfigurationManager.ConnectionStrings returns null for a name that is not
            // configured, so reading .ConnectionString then throws NullReferenceException before
            // any database work begins; the same lookup pattern repeats in every method below.
            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            // With ADO.NET's default pooling, disposing the connection at the end of this block
            // returns it to the pool rather than tearing down the network session, so creating one
            // connection per call stays cheap.
            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // The command text is the bare procedure name; the CommandType.StoredProcedure
                // setting two lines down makes SqlClient send it as a procedure call rather than
                // as a SQL batch.
                using (SqlCommand sqlCommand = new SqlCommand("Add_UpdateMainMenuList"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    // With CommandType.StoredProcedure, SQL Server binds parameters by name, not
                    // by position. The order of these AddWithValue calls therefore does not
                    // matter, but each name must match a parameter the procedure declares, or the
                    // call fails.
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@PanelID", PanelID);
                    sqlCommand.Parameters.AddWithValue("@MainMenuID", MainMenuID);
                    // A null string creates a parameter whose Value is null rather than
                    // DBNull.Value. SqlClient then leaves it out, so the procedure either uses its
                    // declared default or fails with a "parameter not supplied" error.
                    sqlCommand.Parameters.AddWithValue("@MainMenuName", MainMenuName);
                    sqlCommand.Parameters.AddWithValue("@MainMenuLogopath", MainMenuLogopath);
                    // AddWithValue infers the SQL type from the CLR type: a Boolean is sent as
                    // bit, so true arrives as 1 and false as 0.
                    sqlCommand.Parameters.AddWithValue("@IsActive", IsActive);
                    // IconHeight and IconWidth are strings, so whatever text the caller gives
                    // reaches the procedure as nvarchar. This method does no numeric parsing or
                    // range check.
                    sqlCommand.Parameters.AddWithValue("@IconHeight", IconHeight);
                    sqlCommand.Parameters.AddWithValue("@IconWidth", IconWidth);
                    sqlCommand.Parameters.AddWithValue("@IconClassName", IconClassName);
                    // The timestamp is sent as a "yyyy-MM-dd HH:mm:ss" string in server local
                    // time; the format is culture-independent digits, e.g. 2024-01-05 09:03:07, so
                    // SQL Server can convert it regardless of the thread culture.
                    sqlCommand.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    // MenuSequenceNo and Headerid are sent as int without range checks, so 0 or
                    // negative values reach the procedure as given.
                    sqlCommand.Parameters.AddWithValue("@MenuSequenceNo", MenuSequenceNo);
                    sqlCommand.Parameters.AddWithValue("@Headerid", Headerid);
                    sqlCommand.Parameters.AddWithValue("@HeaderName", HeaderName);
                    // DefaultDBname, DefaultTableName and ServerName are ordinary string parameter
                    // values. They are never concatenated into SQL text in this method.
                    sqlCommand.Parameters.AddWithValue("@DefaultDBname", DefaultDBname);
                    sqlCommand.Parameters.AddWithValue("@DefaultTableName", DefaultTableName);
                    sqlCommand.Parameters.AddWithValue("@ServerName", ServerName);
                    // The connection opens only after all parameters are added and closes as soon
                    // as the statement runs; the using blocks still dispose it if ExecuteNonQuery
                    // throws.
                    dbConnection.Open();
                    // The affected-row count returned by ExecuteNonQuery is discarded, so the
                    // caller cannot tell an insert from an update, or from a call that changed
                    // nothing. Only an exception reports failure.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts or updates one sub-menu row through Add_UpdateSubMenuList; errors propagate to
        /// the caller.
        /// </summary>
        public void Add_UpdateSubMenuList(string Userid, int MainMenuID, int MenuID, string SubmenuName, Boolean IsActive, int PanelID, int SubMenuSequenceNo, int DeviceType, string IconPathUrl, string SubMenuIconClsName, string DefaultDbname, string DefaultTabname, string PathUrl, int HeadingID, string HeadingName, string Servername, string LinkURL)
        {
            // Here the connection string is read inline, with the same missing-name behaviour as
            // in Add_UpdateMainMenuList.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString))
            {
                using (SqlCommand comd = new SqlCommand("Add_UpdateSubMenuList"))
                {
                    comd.Connection = conn;
                    comd.CommandType = System.Data.CommandType.StoredProcedure;
                    comd.Parameters.AddWithValue("@Userid", Userid);
                    comd.Parameters.AddWithValue("@MainMenuID", MainMenuID);
                    comd.Parameters.AddWithValue("@MenuID", MenuID);
                    comd.Parameters.AddWithValue("@SubmenuName", SubmenuName);
                    comd.Parameters.AddWithValue("@IsActive", IsActive);
                    comd.Parameters.AddWithValue("@PanelID", PanelID);
                    comd.Parameters.AddWithValue("@SubMenuSequenceNo", SubMenuSequenceNo);
                    // DeviceType is an int forwarded unchanged; this method gives its values no
                    // meaning of its own.
                    comd.Parameters.AddWithValue("@DeviceType", DeviceType);
                    comd.Parameters.AddWithValue("@IconPathUrl", IconPathUrl);
                    comd.Parameters.AddWithValue("@SubMenuIconClsName", SubMenuIconClsName);
                    // The timestamp is taken while the parameters are being built, just before
                    // Open. It therefore reflects the web server's clock and time zone, not the
                    // database server's.
                    comd.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    comd.Parameters.AddWithValue("@DefaultDbname", DefaultDbname);
                    comd.Parameters.AddWithValue("@DefaultTabname", DefaultTabname);
                    comd.Parameters.AddWithValue("@PathUrl", PathUrl);
                    comd.Parameters.AddWithValue("@HeadingID", HeadingID);
                    comd.Parameters.AddWithValue("@HeadingName", HeadingName);
                    comd.Parameters.AddWithValue("@Servername", Servername);
                    // PathUrl and LinkURL are separate string parameters; the method does not
                    // derive one from the other.
                    comd.Parameters.AddWithValue("@LinkURL", LinkURL);
                    conn.Open();
                    // As in the main-menu writer, the row count is ignored and nothing is
                    // returned.
                    comd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// PanelID defaults to 0 and SortOrder to 99 when the caller omits them; those values are
        /// passed to the procedure unchanged.
        /// </summary>
        public void Add_UpdateHeader_Menu(string Userid, int MenuHeaderID, string MenuHeaderName, Boolean IsActive, int MenuID, int PanelID = 0, int SortOrder = 99)
        {
            // Optional arguments are filled in at the call site, so a caller that omits PanelID
            // and SortOrder still sends @PanelID = 0 and @SortOrder = 99. Any defaults declared
            // inside the procedure never take effect through this method.
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString))
            {
                using (SqlCommand comd = new SqlCommand("Add_UpdateHeader_Menu"))
                {
                    comd.Connection = conn;
                    comd.CommandType = System.Data.CommandType.StoredProcedure;
                    comd.Parameters.AddWithValue("@Userid", Userid);
                    comd.Parameters.AddWithValue("@MenuHeaderID", MenuHeaderID);
                    comd.Parameters.AddWithValue("@MenuHeaderName", MenuHeaderName);
                    comd.Parameters.AddWithValue("@MenuID", MenuID);
                    // IsActive is added after MenuID, unlike the signature's order; binding by
                    // name makes that harmless.
                    comd.Parameters.AddWithValue("@IsActive", IsActive);
                    comd.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    comd.Parameters.AddWithValue("@PanelID", PanelID);
                    comd.Parameters.AddWithValue("@SortOrder", SortOrder);
                    conn.Open();
                    // One call writes one header row; setting up several headers takes one call,
                    // and one connection, per header.
                    comd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Returns the rows of GetFieldID for a module; the table is empty when the procedure
        /// returns none, and errors propagate.
        /// </summary>
        public DataTable GetFieldID(string userid, int ModuleID)
        {
            string Userid = userid;
            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtDoctors = new DataTable();
            dtDoctors.Reset();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // Passing the connection to the SqlCommand constructor takes the place of the
                // separate Connection assignment used in the writers.
                using (SqlCommand sqlCommand = new SqlCommand("GetFieldID", dbConnection))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    // ModuleID on the next line is an int variable rather than the literal 0. It
                    // therefore binds to the SqlParameter(string, object) constructor and is sent
                    // as a value, not read as an SqlDbType.
                    sqlCommand.Parameters.Add(new SqlParameter("@Userid", userid));
                    sqlCommand.Parameters.Add(new SqlParameter("@ModuleID", ModuleID));

                    // Fill into a DataTable loads only the first result set the procedure returns,
                    // and any later selects are ignored. The columns come from that result's
                    // schema, so callers index them by the procedure's column names.
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                    // Fill opens the closed connection itself and closes it again once the rows
                    // are read.
                    sqlAdapter.Fill(dtDoctors);
                }
                dbConnection.Close();
            }
            // If the procedure's select matches nothing, the returned table still carries its
            // columns but has zero rows.
            return dtDoctors;
        }

        /// <summary>
        /// Stores one static value for a field through InsertStaticValues; errors propagate.
        /// </summary>
        public void InsertStaticValues(string Userid, int FieldID, Boolean IsActive, int Seqno, string Value)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("InsertStaticValues"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    // FieldID is forwarded unchecked; whether it refers to an existing field is
                    // left to the procedure.
                    sqlCommand.Parameters.AddWithValue("@FieldID", FieldID);
                    sqlCommand.Parameters.AddWithValue("@IsActive", IsActive);
                    sqlCommand.Parameters.AddWithValue("@Seqno", Seqno);
                    // Value is sent as nvarchar, so numbers or dates must already be formatted as
                    // text by the caller.
                    sqlCommand.Parameters.AddWithValue("@Value", Value);
                    sqlCommand.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    dbConnection.Open();
                    // One call stores one value, so saving a list of values means one call, and
                    // one connection, per item.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }



        /// <summary>
        /// Saves a dynamic form field through Insert_UpdateDynamicFields and returns the ID the
        /// procedure reports in the "FinalID" column of its first row.
        /// </summary>
        public int Insert_UpdateDynamicFields(string Userid, int ModuleID, Int32 FieldID, string FieldName, string inputtype, string PlaceHolder_Label, Boolean IsMandatory
            , Boolean IsAutoFill, Boolean IsCalender, Boolean DefaultVisibility, Int32 Row_IDX, Int32 Col_IDX, string DBColumnName, Boolean DependentCol, string Tabname, string DBName
            , Boolean IsActive, string CreatedBy, string CreatedOn, Int32 MainFieldID, Int32 Values_static_db_api_computed, string value_dbname, string value_tablename, string ValueColumnname
            , string SearchColumn, string SearchValueDropDown, Boolean AutoIDDisplay, Boolean IsClickEventAvailable, string FieldHeight, string FieldWidth, Boolean IsToolTip, string ToolTipText
            , Boolean IsCheckinDependentTable,string colspan,string Align,Boolean IsHeaderField,Boolean IsForMail)
        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            // This table only receives the procedure's result rows, from which FinalID is read
            // after the connection is released.
            DataTable dtDoctors = new DataTable();
            dtDoctors.Reset();
            // Stays 0 unless the procedure returns at least one row whose first "FinalID" value
            // parses as Int32; 0 is therefore the "no ID" result.
            int FinaleFieldid = 0;
            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // Any exception from opening, executing or filling propagates to the caller, as
                // in the void writers in this class.
                try
                {
                    using (SqlCommand sqlCommand = new SqlCommand("Insert_UpdateDynamicFields", dbConnection))
                    {
                        sqlCommand.CommandType = CommandType.StoredProcedure;
                        
                        // Each argument maps one-to-one to a procedure parameter of the same name.
                        // Boolean flags travel as bit, Int32 values as int, and the size,
                        // alignment and text settings as nvarchar.
                        sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                        sqlCommand.Parameters.AddWithValue("@ModuleID", ModuleID);
                        // This method does not branch on FieldID or MainFieldID; any
                        // insert-versus-update choice happens inside the procedure.
                        sqlCommand.Parameters.AddWithValue("@FieldID", FieldID);
                        sqlCommand.Parameters.AddWithValue("@FieldName", FieldName);
                        sqlCommand.Parameters.AddWithValue("@inputtype", inputtype);
                        sqlCommand.Parameters.AddWithValue("@PlaceHolder_Label", PlaceHolder_Label);
                        sqlCommand.Parameters.AddWithValue("@IsMandatory", IsMandatory);
                        sqlCommand.Parameters.AddWithValue("@IsAutoFill", IsAutoFill);
                        sqlCommand.Parameters.AddWithValue("@IsCalender", IsCalender);
                        sqlCommand.Parameters.AddWithValue("@DefaultVisibility", DefaultVisibility);
                        // Row_IDX and Col_IDX are passed unchecked, so zero or negative values
                        // reach the procedure as given.
                        sqlCommand.Parameters.AddWithValue("@Row_IDX", Row_IDX);
                        sqlCommand.Parameters.AddWithValue("@Col_IDX", Col_IDX);
                        sqlCommand.Parameters.AddWithValue("@DBColumnName", DBColumnName);
                        sqlCommand.Parameters.AddWithValue("@DependentCol", DependentCol);
                        sqlCommand.Parameters.AddWithValue("@Tabname", Tabname);
                        sqlCommand.Parameters.AddWithValue("@DBName", DBName);
                        sqlCommand.Parameters.AddWithValue("@IsActive", IsActive);
                        sqlCommand.Parameters.AddWithValue("@CreatedBy", CreatedBy);
                        // Unlike the other writers, the creation time is taken from the caller as
                        // a string rather than stamped here with DateTime.Now.
                        sqlCommand.Parameters.AddWithValue("@CreatedOn", CreatedOn);
                        sqlCommand.Parameters.AddWithValue("@MainFieldID", MainFieldID);
                        // Values_static_db_api_computed is forwarded as an int. The value_dbname,
                        // value_tablename, ValueColumnname and search strings that follow are
                        // plain parameter values and are not validated here.
                        sqlCommand.Parameters.AddWithValue("@Values_static_db_api_computed", Values_static_db_api_computed);
                        sqlCommand.Parameters.AddWithValue("@value_dbname", value_dbname);
                        sqlCommand.Parameters.AddWithValue("@value_tablename", value_tablename);
                        sqlCommand.Parameters.AddWithValue("@ValueColumnname", ValueColumnname);
                        sqlCommand.Parameters.AddWithValue("@SearchColumn", SearchColumn);
                        sqlCommand.Parameters.AddWithValue("@SearchValueDropDown", SearchValueDropDown);
                        sqlCommand.Parameters.AddWithValue("@AutoIDDisplay", AutoIDDisplay);
                        sqlCommand.Parameters.AddWithValue("@IsClickEventAvailable", IsClickEventAvailable);
                        // FieldHeight and FieldWidth are strings, so sizes reach the procedure as
                        // text exactly as the caller formatted them.
                        sqlCommand.Parameters.AddWithValue("@FieldHeight", FieldHeight);
                        sqlCommand.Parameters.AddWithValue("@FieldWidth", FieldWidth);
                        sqlCommand.Parameters.AddWithValue("@IsToolTip", IsToolTip);
                        sqlCommand.Parameters.AddWithValue("@ToolTipText", ToolTipText);
                        sqlCommand.Parameters.AddWithValue("@IsCheckinDependentTable", IsCheckinDependentTable);

                        // colspan is a string, so a span of two columns is sent as the text "2",
                        // not as an int.
                        sqlCommand.Parameters.AddWithValue("@colspan", colspan);
                        sqlCommand.Parameters.AddWithValue("@Align", Align);
                        sqlCommand.Parameters.AddWithValue("@IsHeaderField", IsHeaderField);
                        sqlCommand.Parameters.AddWithValue("@IsForMail", IsForMail);

                        // SqlDataAdapter.Fill opens the closed connection itself and closes it
                        // again afterwards, which is why no explicit Open is needed before this
                        // call.
                        SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                        sqlAdapter.Fill(dtDoctors);
                    }
                }
                catch(Exception ex)
                {
                    throw;
                }
                dbConnection.Close();
            }
            // An empty result set or a "FinalID" column value that does not parse as an integer
            // leaves the return value at 0; a failed save throws instead.
            if (dtDoctors.Rows.Count > 0)
                Int32.TryParse(dtDoctors.Rows[0]["FinalID"].ToString(), out FinaleFieldid);
            // Worked example: if the first row's FinalID holds 57, then 57 is returned. If it
            // holds DBNull, ToString gives no digits, TryParse fails and 0 is returned. If the
            // result has no FinalID column at all, the row indexer throws ArgumentException
            // instead.
            return FinaleFieldid;
        }

        /// <summary>
        /// Saves one dependency rule linking a main field's value to a sub-field's visibility;
        /// errors propagate.
        /// </summary>
        public void Insert_UpdateDependentFields(string Userid, Int32 MainfieldID, string Maincolvalue, Int32 ModuleID
            , int SubFieldid, Boolean FieldVisibile, Boolean Isactive)
        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("Insert_UpdateDependentFields"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    // ModuleID is added before MainfieldID although it comes after it in the
                    // signature; because binding is by name, the order is irrelevant.
                    sqlCommand.Parameters.AddWithValue("@ModuleID", ModuleID);
                    sqlCommand.Parameters.AddWithValue("@MainfieldID", MainfieldID);
                    // Maincolvalue travels as nvarchar text, whatever input type the main field
                    // has.
                    sqlCommand.Parameters.AddWithValue("@Maincolvalue", Maincolvalue);
                    sqlCommand.Parameters.AddWithValue("@SubFieldid", SubFieldid);
                    // FieldVisibile is sent as bit: 1 for true, 0 for false.
                    sqlCommand.Parameters.AddWithValue("@FieldVisibile", FieldVisibile);
                    sqlCommand.Parameters.AddWithValue("@CreatedOn", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sqlCommand.Parameters.AddWithValue("@Isactive", Isactive);

                    dbConnection.Open();
                    // Like the other void writers, this reports success only by not throwing.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }


        /// <summary>
        /// Saves one button definition through Insert_UpdateButtonFields and returns its id;
        /// errors propagate.
        /// </summary>
        public int Insert_UpdateButtonFields(string Userid, int ModuleID, Int32 buttonid, string buttonname,  string buttonoperation
            , Boolean isactive, string buttonheight, string buttonwidth, string buttoncolorcode, Int32 rowidx
            , Int32 colidx, Boolean isbuttonforfileupload, string uploadpathforfile,
            string colspan, string Align,Boolean IsHeaderfield,Boolean IsForMail)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("Insert_UpdateButtonFields"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;


                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@ModuleID", ModuleID);
                    // buttonid is sent unchanged; this method does not branch on it to choose
                    // between insert and update.
                    sqlCommand.Parameters.AddWithValue("@buttonid", buttonid);
                    sqlCommand.Parameters.AddWithValue("@buttonname", buttonname);
                    sqlCommand.Parameters.AddWithValue("@buttonoperation", buttonoperation);
                    sqlCommand.Parameters.AddWithValue("@isactive", isactive);
                    sqlCommand.Parameters.AddWithValue("@CreatedOn", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    // Height, width and colour code are strings passed without parsing, so their
                    // format is up to the caller.
                    sqlCommand.Parameters.AddWithValue("@buttonheight", buttonheight);
                    sqlCommand.Parameters.AddWithValue("@buttonwidth", buttonwidth);
                    sqlCommand.Parameters.AddWithValue("@buttoncolorcode", buttoncolorcode);
                    sqlCommand.Parameters.AddWithValue("@rowidx", rowidx);
                    sqlCommand.Parameters.AddWithValue("@colidx", colidx);
                    // isbuttonforfileupload and uploadpathforfile are always both sent. A path
                    // goes through even when the flag is false, because this method does not tie
                    // the two together.
                    sqlCommand.Parameters.AddWithValue("@isbuttonforfileupload", isbuttonforfileupload);
                    sqlCommand.Parameters.AddWithValue("@uploadpathforfile", uploadpathforfile);
                    sqlCommand.Parameters.AddWithValue("@colspan", colspan);
                    sqlCommand.Parameters.AddWithValue("@Align", Align);

                    // The C# argument IsHeaderfield is sent under the parameter name
                    // @IsHeaderField, which is what the procedure sees.
                    sqlCommand.Parameters.AddWithValue("@IsHeaderField", IsHeaderfield);
                    sqlCommand.Parameters.AddWithValue("@IsForMail", IsForMail);

                    dbConnection.Open();
                    // ExecuteScalar returns the first column of the first row of the first result
                    // set. Convert.ToInt32 turns a null result (no rows) into 0 and converts 12 or
                    // "12" to 12. It throws InvalidCastException for DBNull and FormatException
                    // for non-numeric text.
                    int FinalID = Convert.ToInt32(sqlCommand.ExecuteScalar());
                    dbConnection.Close();
                    // Returning from inside the using blocks still disposes the command and the
                    // connection on the way out.
                    return FinalID;
                }
            }
        }

        /// <summary>
        /// Saves one button-to-field dependency with its database, table and column names; errors
        /// propagate.
        /// </summary>
        public void Insert_UpdateButtonDependFields(string Userid, Int32 ModuleID, Int32 buttonid, int fieldid, Boolean isactive, string dbname, string tabname, string colname)
        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("Insert_UpdateButtonDependFields"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;


                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@ModuleID", ModuleID);
                    sqlCommand.Parameters.AddWithValue("@buttonid", buttonid);
                    sqlCommand.Parameters.AddWithValue("@fieldid", fieldid);
                    sqlCommand.Parameters.AddWithValue("@isactive", isactive);
                    // dbname, tabname and colname are passed as parameter values; this method
                    // never builds them into SQL text.
                    sqlCommand.Parameters.AddWithValue("@dbname", dbname);
                    sqlCommand.Parameters.AddWithValue("@tabname", tabname);
                    sqlCommand.Parameters.AddWithValue("@colname", colname);


                    dbConnection.Open();
                    // No id or row count comes back; the absence of an exception is the only sign
                    // of success.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Returns every result set of GetFieldIDDetails as a separate table in the DataSet, in the
        /// order the procedure emits them.
        /// </summary>
        public DataSet GetFieldIDDetails(string userid, Int32 ModuleID, int FieldID)
        {

            string Userid = userid;
            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet dtDoctors = new DataSet();
            dtDoctors.Reset();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("GetFieldIDDetails", dbConnection))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.Add(new SqlParameter("@Userid", userid));
                    sqlCommand.Parameters.Add(new SqlParameter("@ModuleID", ModuleID));
                    // The three ids are sent as given; the procedure decides which result sets to
                    // emit for them.
                    sqlCommand.Parameters.Add(new SqlParameter("@FieldID", FieldID));

                    // When filling a DataSet, the adapter names the tables Table, Table1, Table2
                    // and so on, in the order the procedure's selects run. Callers therefore read
                    // them by position or by those generated names.
                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                    sqlAdapter.Fill(dtDoctors);
                }
                dbConnection.Close();
            }
            // If the procedure emits no result set, the DataSet has no tables and reading
            // Tables[0] throws IndexOutOfRangeException. A result set with no rows still yields a
            // table with columns.
            return dtDoctors;
        }

        /// <summary>
        /// Deletes a field through DeleteFieldID, passing its input type along; errors propagate.
        /// </summary>
        public void DeleteFieldID(string Userid, int FieldID, int ModuleID, string InputType)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("DeleteFieldID"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@FieldID", FieldID);
                    sqlCommand.Parameters.AddWithValue("@ModuleID", ModuleID);
                    // This method does not branch on InputType; it only forwards it together with
                    // the ids.
                    sqlCommand.Parameters.AddWithValue("@InputType", InputType);

                    dbConnection.Open();
                    // The affected-row count is discarded, so deleting an id that matches nothing
                    // looks the same to the caller as a delete that removed rows.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }



        /// <summary>
        /// Returns every result set of GetPanelDetails as separate DataSet tables.
        /// </summary>
        public DataSet GetPanelDetails(string userid, int PanelID)
        {
            string Userid = userid;
            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet dtDoctors = new DataSet();
            dtDoctors.Reset();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("GetPanelDetails", dbConnection))
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.Add(new SqlParameter("@Userid", userid));
                    // Only the user and the panel id are sent; everything else about the panel
                    // comes back in the result sets.
                    sqlCommand.Parameters.Add(new SqlParameter("@PanelID", PanelID));

                    SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                    // Each result set becomes its own table, in the order the procedure selects
                    // them, so the meaning of Tables[0], Tables[1] and so on follows that order.
                    sqlAdapter.Fill(dtDoctors);
                }
                dbConnection.Close();
            }
            return dtDoctors;
        }

        /// <summary>
        /// Inserts or updates a panel and returns whatever rows the procedure selects.
        /// </summary>
        public DataTable Update_AddPanelDetails(string Userid, int PanelID, string PanelName, string Updateby, Boolean Isactive, Boolean Vertical, string MainLogoURL)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtDoctors = new DataTable();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // Failures close the connection and are rethrown, so an empty DataTable means the
                // procedure returned no rows.
                try
                {
                    using (SqlCommand sqlCommand = new SqlCommand("Update_AddPanelDetails", dbConnection))
                    {
                        sqlCommand.CommandType = CommandType.StoredProcedure;

                        sqlCommand.CommandType = CommandType.StoredProcedure;
                        sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                        sqlCommand.Parameters.AddWithValue("@PanelID", PanelID);
                        sqlCommand.Parameters.AddWithValue("@PanelName", PanelName);
                        // Updateby and Userid are separate strings; the method does not compare
                        // them or fill one from the other.
                        sqlCommand.Parameters.AddWithValue("@Updateby", Updateby);
                        // @UpdateTime uses the same local-time "yyyy-MM-dd HH:mm:ss" string that
                        // the other writers send as @Createdon.
                        sqlCommand.Parameters.AddWithValue("@UpdateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        sqlCommand.Parameters.AddWithValue("@Isactive", Isactive);
                        // Vertical is sent as bit alongside Isactive; the method gives it no
                        // meaning of its own.
                        sqlCommand.Parameters.AddWithValue("@Vertical", Vertical);
                        sqlCommand.Parameters.AddWithValue("@MainLogoURL", MainLogoURL);

                        SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                        // The write and the returned rows come from the same procedure call, and
                        // only the first result set is loaded into the table.
                        sqlAdapter.Fill(dtDoctors);
                        dbConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Close does nothing on a connection Fill has already closed. The bare throw
                    // then rethrows the original exception with its stack trace intact.
                    dbConnection.Close();
                    throw;
                }
            }
            return dtDoctors;
        }

        /// <summary>
        /// Inserts or updates a panel header item and returns whatever rows the procedure selects.
        /// </summary>
        public DataTable Update_AddPanelHeaderDetails(string Userid, int PanelID, int ItemID, string ItemName, string ItemType, string ItemIconPath, int Seqno, Boolean IsActive)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtDoctors = new DataTable();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // Failures are rethrown; an empty DataTable is returned only for "no rows".
                try
                {
                    using (SqlCommand sqlCommand = new SqlCommand("Update_AddPanelHeaderDetails", dbConnection))
                    {
                        sqlCommand.Connection = dbConnection;
                        sqlCommand.CommandType = CommandType.StoredProcedure;
                        sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                        sqlCommand.Parameters.AddWithValue("@PanelID", PanelID);
                        sqlCommand.Parameters.AddWithValue("@ItemID", ItemID);
                        sqlCommand.Parameters.AddWithValue("@ItemName", ItemName);
                        sqlCommand.Parameters.AddWithValue("@UpdateTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        sqlCommand.Parameters.AddWithValue("@IsActive", IsActive);
                        // ItemType is forwarded as text; this method does not restrict it to any
                        // set of values.
                        sqlCommand.Parameters.AddWithValue("@ItemType", ItemType);
                        sqlCommand.Parameters.AddWithValue("@ItemIconPath", ItemIconPath);
                        // Seqno is sent as int without range checks.
                        sqlCommand.Parameters.AddWithValue("@Seqno", Seqno);

                        SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                        // Only the first result set is loaded into the returned table; the
                        // procedure's write happens in the same call.
                        sqlAdapter.Fill(dtDoctors);
                        dbConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    dbConnection.Close();
                    throw;
                }
            }
            return dtDoctors;
        }

        /// <summary>
        /// Saves one value for a panel header item through Insert_UpdateHeaderItemValue; errors
        /// propagate.
        /// </summary>
        public void Insert_UpdateHeaderItemValue(string Userid, Int32 PanelID, int ItemID, int ValueID
            , string DisplayValue, Boolean isactive, string valueIConPathUrl)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("Insert_UpdateHeaderItemValue"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@PanelID", PanelID);
                    sqlCommand.Parameters.AddWithValue("@ItemID", ItemID);
                    // ValueID, ItemID and PanelID are passed as given; the method does not check
                    // that they belong together.
                    sqlCommand.Parameters.AddWithValue("@ValueID", ValueID);
                    sqlCommand.Parameters.AddWithValue("@DisplayValue", DisplayValue);
                    sqlCommand.Parameters.AddWithValue("@isactive", isactive);
                    sqlCommand.Parameters.AddWithValue("@CreatedOn", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sqlCommand.Parameters.AddWithValue("@valueIConPathUrl", valueIConPathUrl);
                    

                    dbConnection.Open();
                    // One call stores one value for one header item, and nothing is returned.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Inserts or updates a section of a module; errors propagate.
        /// </summary>
        public void Add_UpdateSectionDetails(string userid, Int32 ModuleID, Int32 SectionID, string SectionName, Boolean Isactive)

        {
            string Userid  = userid;
            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection conn = new SqlConnection(dbConnectionString))
            {

                using (SqlCommand comd = new SqlCommand("Add_UpdateSectionDetails"))
                {
                    comd.Connection = conn;
                    comd.CommandType = System.Data.CommandType.StoredProcedure;
                    // Parameter names are sent exactly as written. Whether @userid matches a
                    // procedure parameter declared with different casing depends on the database
                    // server's collation.
                    comd.Parameters.AddWithValue("@userid", userid);
                    // This method does not branch on SectionID; any insert-versus-update choice
                    // happens inside the procedure.
                    comd.Parameters.AddWithValue("@SectionID", SectionID);
                    comd.Parameters.AddWithValue("@SectionName", SectionName);
                    comd.Parameters.AddWithValue("@ModuleID", ModuleID);
                    comd.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    comd.Parameters.AddWithValue("@Isactive", Isactive);

                    conn.Open();
                    // Success is signalled only by the absence of an exception; the row count is
                    // dropped.
                    comd.ExecuteNonQuery();
                    conn.Close();
                }

            }

        }

        /// <summary>
        /// Saves one section-dependent value for a main field; errors propagate.
        /// </summary>
        public void InsertDependSectionValues(string Userid, int MainFieldID, Boolean IsActive, string Value, Int32 SectionID, string SectionName)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("InsertDependSectionValues"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@MainFieldID", MainFieldID);
                    sqlCommand.Parameters.AddWithValue("@IsActive", IsActive);
                    sqlCommand.Parameters.AddWithValue("@Value", Value);
                    // Both SectionID and SectionName come from the caller; this method does not
                    // derive one from the other.
                    sqlCommand.Parameters.AddWithValue("@SectionID", SectionID);
                    sqlCommand.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    
                    sqlCommand.Parameters.AddWithValue("@SectionName", SectionName);

                    dbConnection.Open();
                    // One call stores one value, so several values for one main field take one
                    // call each.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Links a field to a section with its row and column positions, which are passed as
        /// strings; errors propagate.
        /// </summary>
        public void InsertSectionList(string Userid, int SectionID, string SectionName, int ModuleId, int FieldID, string SecRowIDX, string SecColIDX)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("InsertSectionList"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    sqlCommand.Parameters.AddWithValue("@SectionName", SectionName);
                    // The C# arguments SecRowIDX and SecColIDX map to the underscored procedure
                    // parameters @Sec_RowIDX and @Sec_ColIDX.
                    sqlCommand.Parameters.AddWithValue("@Sec_RowIDX", SecRowIDX);
                    sqlCommand.Parameters.AddWithValue("@Sec_ColIDX", SecColIDX);
                    // @ModuleId keeps this casing, so the same collation note as in
                    // Add_UpdateSectionDetails applies.
                    sqlCommand.Parameters.AddWithValue("@ModuleId", ModuleId);
                    sqlCommand.Parameters.AddWithValue("@SectionID", SectionID);
                    // FieldID is passed as given, without checking that the field belongs to
                    // ModuleId.
                    sqlCommand.Parameters.AddWithValue("@FieldID", FieldID);
                    sqlCommand.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    dbConnection.Open();
                    // The row positions travel as text exactly as supplied; this method does no
                    // numeric parsing.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Runs DisableSectionList_on_Fields for one field; errors propagate.
        /// </summary>
        public void DisableSectionList_on_Fields(string Userid, int FielDID)

        {

            string dbConnectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                using (SqlCommand sqlCommand = new SqlCommand("DisableSectionList_on_Fields"))
                {
                    sqlCommand.Connection = dbConnection;
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Userid", Userid);
                    // The argument FielDID is sent under the parameter name @FieldID.
                    sqlCommand.Parameters.AddWithValue("@FieldID", FielDID);
                    dbConnection.Open();
                    // Like the other writers, this returns nothing and reports failure only by
                    // throwing.
                    sqlCommand.ExecuteNonQuery();
                    dbConnection.Close();
                }
            }
        }


        /// <summary>
        /// Returns the supplier list from the second database with no parameters.
        /// </summary>
        public DataSet GetSuppliers()
        {
            // Reads from the "InsuranceCon" connection string, not "CommonDB_For_UI" like every
            // other method here, so the GetSuppliers procedure must exist in that database.
            string dbConnectionString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            
            DataSet dtDoctors = new DataSet();

            using (SqlConnection dbConnection = new SqlConnection(dbConnectionString))
            {
                // Failures are caught and discarded; an empty DataSet (no tables) is returned when
                // the call fails.
                try
                {
                    using (SqlCommand sqlCommand = new SqlCommand("GetSuppliers", dbConnection))
                    {
                        sqlCommand.Connection = dbConnection;
                        // No parameters are added, so the procedure runs with its own defaults, if
                        // it declares any.
                        sqlCommand.CommandType = CommandType.StoredProcedure;

                        SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCommand);
                        // Each result set lands in its own table named Table, Table1 and so on, as
                        // with the other DataSet readers.
                        sqlAdapter.Fill(dtDoctors);
                        dbConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    dbConnection.Close();
                }
            }
            // A failed call and a procedure that emits no result set look the same here: both give
            // Tables.Count == 0. Callers reading Tables[0] must check the count first.
            return dtDoctors;
        }
    }
}
