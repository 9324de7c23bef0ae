/*
 * Data-access methods read and write reminder, lead, signature, e-mail and report-definition
 * records in SQL Server databases, with each server chosen by a named connection string from the
 * application config. Each method opens its own SqlConnection, runs one stored procedure or one
 * text command, and returns the result as a DataSet or DataTable, or nothing for writes. No state
 * is shared between calls, and no call order is enforced. The methods handle errors in three ways:
 * some swallow them and return whatever was loaded, the inserts close the connection and rethrow,
 * and the rest let errors propagate. distinctvalue builds lookup queries from table and column
 * names and uses QuoteSqlIdentifier to bracket those names.
 */
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Http;
using Google.Apis.Requests;
using MailKit.Net.Imap;
using MailKit.Security;
using MailKit.Search;
using MimeKit;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;
using System.Web.Caching;

namespace AdminPanelAPI
{
    public partial class UserAuthentication: IDisposable

    {
        /// <summary>
        /// Runs the CheckQuoteID procedure on the "outbound" database and returns every result set
        /// it produces, one DataTable per set. If the procedure fails, the exception is swallowed,
        /// so the caller gets an empty or partly filled DataSet, just as if no rows matched.
        /// </summary>
        public DataSet CheckQuoteID(string RecordID, string Type)
        {
            // ConnectionStrings returns null for a name that is not configured, so reading
            // ConnectionString then throws NullReferenceException. That happens before the try
            // block, so this one error reaches the caller.
            string strConn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection SQLConn = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand objSQLComm = new SqlCommand("CheckQuoteID", SQLConn))
                    {
                        objSQLComm.Connection = SQLConn;
                        objSQLComm.CommandType = CommandType.StoredProcedure;
                        objSQLComm.Parameters.AddWithValue("@RecordID", RecordID);
                        // The Type argument is sent as @TagType; the procedure sees only that
                        // parameter name.
                        objSQLComm.Parameters.AddWithValue("@TagType", Type);

                        // Fill opens the closed connection by itself and closes it again
                        // afterwards, which is why no explicit Open call is made here.
                        SqlDataAdapter da = new SqlDataAdapter(objSQLComm);
                        da.Fill(ds);
                        SQLConn.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure from the procedure or the fill ends here without a rethrow. The
                    // using block still disposes the connection.
                    SQLConn.Close();
                }
            }
            // The DataSet is returned in every case: filled on success, possibly empty after an
            // error.
            return ds;
        }

        /// <summary>
        /// Calls the GenerateID procedure on the InsuranceCon database, passing the requested input
        /// type. The shape of the result is whatever the procedure selects. Errors are swallowed
        /// the same way as in CheckQuoteID, so a failure returns an empty DataSet.
        /// </summary>
        public DataSet GenerateID(string InputType)
        {
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection SQLConn = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand objSQLComm = new SqlCommand("GenerateID", SQLConn))
                    {
                        objSQLComm.Connection = SQLConn;
                        objSQLComm.CommandType = CommandType.StoredProcedure;
                        objSQLComm.Parameters.AddWithValue("@InputType", InputType);

                        SqlDataAdapter da = new SqlDataAdapter(objSQLComm);
                        da.Fill(ds);
                        SQLConn.Close();
                    }
                }
                catch (Exception ex)
                {
                    SQLConn.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// Loads the signature data for one user through the GetSignature procedure. On any
        /// exception it returns an empty DataSet rather than throwing.
        /// </summary>
        public DataSet GetSignature(string UserID)
        {
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection SQLConn = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand objSQLComm = new SqlCommand("GetSignature", SQLConn))
                    {
                        objSQLComm.Connection = SQLConn;
                        objSQLComm.CommandType = CommandType.StoredProcedure;
                        objSQLComm.Parameters.AddWithValue("@UserID", UserID);

                        SqlDataAdapter da = new SqlDataAdapter(objSQLComm);
                        da.Fill(ds);
                        SQLConn.Close();
                    }
                }
                catch (Exception ex)
                {
                    SQLConn.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// Inserts one row into reminder_details with a parameterised INSERT. Every value is passed
        /// as a string, so SQL Server performs any conversion to the column types, and a value it
        /// cannot convert makes the insert throw. The entry timestamp comes from this machine's
        /// clock, and Entry_By is filled from UserID instead of a dedicated argument.
        /// </summary>
        public void InsertReminderData(string remind_id, string company, string reminder_date, string Task_date, string Details, string Reminder_Type, string Rem_Time, string Freq, string Subject, string TaskFor, string remindercount, string dailyfreq, string Comments, string stopdate, string UserID, string ReferID, string Leadid, string SendFrom, string EntryType, string InputType)
        {
            string strCommand = "";
            // Columns and values are matched by position, so adding or moving a column means
            // changing both lists in the same place. For example, the seventh column, Entry_date,
            // takes the seventh value, @Entry_date.
            strCommand = "insert into reminder_details(remind_id,company,reminder_date,Task_date,Details,Entry_By,Entry_date,Reminder_Type,Rem_Time,Freq,Subject,TaskFor,remindercount,dailyfreq,Comments,stopdate,Referid,Leadid,SendFrom,EntryType,InputType) values(@remind_id,@company,@reminder_date,@Task_date,@Details,@Entry_By,@Entry_date,@Reminder_Type,@Rem_Time,@Freq,@Subject,@TaskFor,@remindercount,@dailyfreq,@Comments,@stopdate,@referid,@Leadid,@SendFrom,@EntryType,@InputType)";
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand myCommand = new SqlCommand(strCommand))
                    {
                        myCommand.Connection = myConnection;
                        myCommand.Parameters.AddWithValue("@remind_id", remind_id);
                        myCommand.Parameters.AddWithValue("@company", company);
                        myCommand.Parameters.AddWithValue("@reminder_date", reminder_date);
                        myCommand.Parameters.AddWithValue("@Task_date", Task_date);
                        myCommand.Parameters.AddWithValue("@Details", Details);
                        myCommand.Parameters.AddWithValue("@Entry_By", UserID);
                        // The timestamp is local server time formatted as text, for example
                        // "yyyy-MM-dd HH:mm:ss" with the current values filled in. No time zone is
                        // recorded with it.
                        myCommand.Parameters.AddWithValue("@Entry_date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        myCommand.Parameters.AddWithValue("@Reminder_Type", Reminder_Type);
                        myCommand.Parameters.AddWithValue("@Rem_Time", Rem_Time);
                        myCommand.Parameters.AddWithValue("@Freq", Freq);
                        myCommand.Parameters.AddWithValue("@Subject", Subject);
                        myCommand.Parameters.AddWithValue("@TaskFor", TaskFor);
                        myCommand.Parameters.AddWithValue("@remindercount", remindercount);
                        myCommand.Parameters.AddWithValue("@dailyfreq", dailyfreq);
                        myCommand.Parameters.AddWithValue("@Comments", Comments);
                        myCommand.Parameters.AddWithValue("@stopdate", stopdate);
                        myCommand.Parameters.AddWithValue("@referid", ReferID);
                        myCommand.Parameters.AddWithValue("@Leadid", Leadid);
                        myCommand.Parameters.AddWithValue("@SendFrom", SendFrom);
                        myCommand.Parameters.AddWithValue("@EntryType", EntryType);
                        myCommand.Parameters.AddWithValue("@InputType", InputType);
                        // ExecuteNonQuery needs an open connection, unlike Fill, so it is opened
                        // explicitly right before execution.
                        myConnection.Open();
                        myCommand.ExecuteNonQuery();
                        myConnection.Close();

                    }
                }
                catch (Exception ex)
                {
                    // The connection is closed, and then the bare throw rethrows the original
                    // exception with its stack trace, so insert failures do reach the caller.
                    myConnection.Close();
                    throw;
                }

            }
        }


        /// <summary>
        /// Adds one contact row to reminder_person, keyed by remind_id. Nothing in this method
        /// checks that a matching reminder_details row exists, so callers insert the reminder first
        /// when they need the two to line up. Errors are rethrown after the connection is closed.
        /// </summary>
        public void InsertReminderPerson(string remindid, string name, string mobile, string email, string persontype)
        {
            string strCommand = "";
            strCommand = "insert into reminder_person(remind_id,name,mobile,email,person_type) values(@remind_id,@name,@mobile,@email,@person_type)";
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand myCommand = new SqlCommand(strCommand))
                    {
                        myCommand.Connection = myConnection;
                        myCommand.Parameters.AddWithValue("@remind_id", remindid);
                        myCommand.Parameters.AddWithValue("@name", name);
                        myCommand.Parameters.AddWithValue("@mobile", mobile);
                        myCommand.Parameters.AddWithValue("@email", email);
                        myCommand.Parameters.AddWithValue("@person_type", persontype);
                        myConnection.Open();
                        myCommand.ExecuteNonQuery();
                        myConnection.Close();

                    }
                }
                catch (Exception ex)
                {
                    myConnection.Close();
                    throw;
                }
            }
        }


        /// <summary>
        /// Fetches the lead template data for a record through the LeadTemplate procedure on the
        /// "outbound" database. Exceptions are swallowed, and an empty DataSet is returned instead.
        /// </summary>
        public DataSet GetLeadTemplateMail(string RecordID)
        {
            string strConn = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection SQLConn = new SqlConnection(strConn))
            {
                try
                {
                    using (SqlCommand objSQLComm = new SqlCommand("LeadTemplate", SQLConn))
                    {
                        objSQLComm.Connection = SQLConn;
                        objSQLComm.CommandType = CommandType.StoredProcedure;
                        objSQLComm.Parameters.AddWithValue("@RecordID", RecordID);

                        SqlDataAdapter da = new SqlDataAdapter(objSQLComm);
                        da.Fill(ds);
                        SQLConn.Close();
                    }
                }
                catch (Exception ex)
                {
                    SQLConn.Close();
                }
            }
            return ds;
        }

        /// <summary>
        /// Returns the e-mail credential rows for a user from the GetUseridEmailCredentials
        /// procedure. There is no try block here, so connection or procedure errors propagate to
        /// the caller. Only the first result set is loaded into the DataTable.
        /// </summary>
        public DataTable GetUseridEmailCredentials(string Userid)
        {
            DataTable dt = new DataTable();
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetUseridEmailCredentials"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    // A CommandTimeout of 0 means the command waits without limit instead of the
                    // default 30 seconds.
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(dt);
                    }
                }
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Runs GetUseridEmailList with a user, an input type and a value. All result sets come
        /// back as separate tables in the DataSet, and errors propagate.
        /// </summary>
        public DataSet GetUseridEmailList(string Userid,string InputType,string Value)
        {
            DataSet ds = new DataSet();
            string strConn = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetUseridEmailList"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@InputType", InputType);
                    myCommand.Parameters.AddWithValue("@Value", Value);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(ds);
                    }
                }
                myConnection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Reads the header rows for a panel and user from GetHeadersList on the CommonDB_For_UI
        /// database. Only the first result set is kept, and errors propagate.
        /// </summary>
        public DataTable GetHeadersList(int PanelID,string Userid)
        {
            DataTable dt = new DataTable();
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetHeadersList"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@PanelID", PanelID);
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(dt);
                    }
                }
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Executes the caller's SQL text exactly as given against CommonDB_For_UI, with no
        /// parameters attached. The caller therefore has to put every value into the text itself.
        /// Only the first result set fills the returned table.
        /// </summary>
        public DataTable GetDefDbtab(string Query)
        {
            DataTable dt = new DataTable();
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand(Query))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.Text;
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(dt);
                    }
                }
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Calls the DisableReport procedure for one report and user and returns nothing. Failures
        /// propagate because there is no catch.
        /// </summary>
        public void DisableReport(int ReportID,string Userid)
        {
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("DisableReport"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@ReportID", ReportID);
                    myCommand.Parameters.AddWithValue("@Userid", Userid);

                    // The connection is opened explicitly because ExecuteNonQuery does not open it
                    // the way Fill does.
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Saves one column definition of a dynamic report through the Add_UpdateReport procedure.
        /// Whether it inserts or updates is decided inside the procedure. The optional arguments
        /// let older callers omit the hyperlink, Excel-upload, read-source and auto-generate
        /// settings; they then send false or empty strings.
        /// </summary>
        public void Add_UpdateReport(int ReportID, string Reportname,string HeadingName,bool IsMultipleChart,string Dbname, string Tabname,string Colname, bool Ischecked,
            int Seqno,bool IsChartColumn,string ChartColumnType,string JoiningDbname,string JoiningTable,string JoiningCol,string Userid,string MenuID,
            string MenuName,string SubMenuID,string SubMenuName,string InputType,bool MarkasFilter,string ChartOperationType, string AggFuncApplied, string ChartjoinCols,bool Ismandatory,
            bool IsHyperlink=false,string RecordLinkPath="", string ServerName="",bool IsMaincol=false,
            bool IsExcelUpload=false, string Readservername = "", string ReadDbname = "",string readtablename="", string readcolname = "",bool IsAutoGenerateCol=false)
        {
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("Add_UpdateReport"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@ReportID", ReportID);
                    myCommand.Parameters.AddWithValue("@Reportname", Reportname);
                    myCommand.Parameters.AddWithValue("@HeadingName", HeadingName);
                    myCommand.Parameters.AddWithValue("@IsMultipleChart", IsMultipleChart);
                    myCommand.Parameters.AddWithValue("@Dbname", Dbname);
                    myCommand.Parameters.AddWithValue("@Tabname", Tabname);
                    myCommand.Parameters.AddWithValue("@Colname", Colname);
                    myCommand.Parameters.AddWithValue("@Ischecked", Ischecked);
                    myCommand.Parameters.AddWithValue("@Seqno", Seqno);
                    myCommand.Parameters.AddWithValue("@IsChartColumn", IsChartColumn);
                    myCommand.Parameters.AddWithValue("@ChartColumnType", ChartColumnType);
                    myCommand.Parameters.AddWithValue("@JoiningDbname", JoiningDbname);
                    myCommand.Parameters.AddWithValue("@JoiningTable", JoiningTable);
                    myCommand.Parameters.AddWithValue("@JoiningCol", JoiningCol);
                    // The creation time is taken from this machine's clock on every call,
                    // including calls that update an existing report.
                    myCommand.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    myCommand.Parameters.AddWithValue("@MenuID", MenuID);
                    myCommand.Parameters.AddWithValue("@MenuName", MenuName);
                    myCommand.Parameters.AddWithValue("@SubMenuID", SubMenuID);
                    myCommand.Parameters.AddWithValue("@SubMenuName", SubMenuName);
                    myCommand.Parameters.AddWithValue("@Inputtype", InputType);
                    myCommand.Parameters.AddWithValue("@MarkasFilter", MarkasFilter);
                    myCommand.Parameters.AddWithValue("@ChartOperationType", ChartOperationType);
                    myCommand.Parameters.AddWithValue("@AggFuncApplied", AggFuncApplied);
                    myCommand.Parameters.AddWithValue("@ChartjoinCols", ChartjoinCols);
                    // The C# argument Ismandatory is sent under the procedure parameter name
                    // @IsMandtory. Renaming the argument has no effect on the procedure, but the
                    // parameter name string has to match what the procedure declares.
                    myCommand.Parameters.AddWithValue("@IsMandtory", Ismandatory);
                    myCommand.Parameters.AddWithValue("@IsHyperlink", IsHyperlink);
                    myCommand.Parameters.AddWithValue("@RecordLinkPath", RecordLinkPath);
                    myCommand.Parameters.AddWithValue("@ServerName", ServerName);
                    myCommand.Parameters.AddWithValue("@IsMaincol", IsMaincol);
                    myCommand.Parameters.AddWithValue("@IsExcelUpload", IsExcelUpload);
                    // The read-source arguments are sent under differently cased names
                    // (@ReadServername, @ReadDBName and so on). Only these strings have to match
                    // the procedure's declarations.
                    myCommand.Parameters.AddWithValue("@ReadServername", Readservername);
                    myCommand.Parameters.AddWithValue("@ReadDBName", ReadDbname);
                    myCommand.Parameters.AddWithValue("@ReadTableName", readtablename);
                    myCommand.Parameters.AddWithValue("@ReadColname", readcolname);
                    myCommand.Parameters.AddWithValue("@IsAutoGenerateCol", IsAutoGenerateCol);
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Records which database and table a report draws from, through AddReportSelectedDB, and
        /// stamps the call with the local time. Errors propagate.
        /// </summary>
        public void AddReportSelectedDB(int ReportID, string Dbname, string Tablename,string Userid)
        {
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("AddReportSelectedDB"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@ReportID", ReportID);
                    myCommand.Parameters.AddWithValue("@Dbname",Dbname);
                    myCommand.Parameters.AddWithValue("@Tablename", Tablename);
                    myCommand.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                    myConnection.Close();
                }
            }
        }

        /// <summary>
        /// Creates or updates a report's list entry and its menu placement through the
        /// Add_UpdateReportList procedure. It returns the first result set that procedure selects,
        /// so the content of the returned table is defined by the procedure and not by this method.
        /// </summary>
        public DataTable AddReport(int ReportID, string ReportName,string Userid,bool Isactive,string MainMenuID,string MainMenuName,string MenuId,
            string MenuName)
        {
            DataTable dt = new DataTable();
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("Add_UpdateReportList"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@ReportID", ReportID);
                    myCommand.Parameters.AddWithValue("@Reportname", ReportName);
                    myCommand.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    myCommand.Parameters.AddWithValue("@isactive", Isactive);
                    myCommand.Parameters.AddWithValue("@MainMenuID", MainMenuID);
                    myCommand.Parameters.AddWithValue("@MainMenuName", MainMenuName);
                    myCommand.Parameters.AddWithValue("@MenuId", MenuId);
                    myCommand.Parameters.AddWithValue("@MenuName", MenuName);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(dt);
                    }
                }
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Asks the GetIdentityStatus procedure about a database, table and column. The connection
        /// is chosen from the database name: a name equal to TRAVELSAPI in any letter case uses the
        /// TravelsAPI connection string, and every other name uses CommonDB_For_UI.
        /// </summary>
        public DataTable GetIdentityStatus(string dbname,string tablename,string colname)
        {
            DataTable dt = new DataTable();
            string strConn = "";

            // ToUpper makes the match case-insensitive, so "travelsapi" is routed the same way as
            // "TRAVELSAPI". A null dbname throws NullReferenceException here.
            if (dbname.ToUpper() == "TRAVELSAPI")
                strConn = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
            else
                strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

                using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetIdentityStatus"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@dbname", dbname);
                    myCommand.Parameters.AddWithValue("@tablename", tablename);
                    myCommand.Parameters.AddWithValue("@colname", colname);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(dt);
                    }
                }
                myConnection.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns the dynamic reports under a main menu and menu for a user. Each result set of
        /// GetDynamicReports becomes its own table, and errors propagate.
        /// </summary>
        public DataSet GetDynamicReports(string MainMenuID, string MenuID,string Userid)
        {
            DataSet ds = new DataSet();
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetDynamicReports"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@MainMenuID", MainMenuID);
                    myCommand.Parameters.AddWithValue("@MenuID", MenuID);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(ds);
                    }
                }
                myConnection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Loads the full definition of one report for a user through GetDynamicReportDetails and
        /// returns every result set it produces.
        /// </summary>
        public DataSet GetDynamicReportDetails(int Reportid,string Userid)
        {
            DataSet ds = new DataSet();
            string strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                using (SqlCommand myCommand = new SqlCommand("GetDynamicReportDetails"))
                {
                    myCommand.Connection = myConnection;
                    myCommand.CommandType = CommandType.StoredProcedure;
                    myCommand.Parameters.AddWithValue("@Userid", Userid);
                    myCommand.Parameters.AddWithValue("@Reportid", Reportid);
                    myCommand.CommandTimeout = 0;

                    using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                    {
                        da.Fill(ds);
                    }
                }
                myConnection.Close();
            }
            return ds;
        }

        /// <summary>
        /// Builds and runs a search query that returns two columns. ColValue is a pipe-separated
        /// bundle of fields for the chosen row, and ColValue1 is the value to show. Known table and
        /// column pairs get hand-written queries, and every other pair gets a generic
        /// distinct-value search. A non-empty QRY bypasses all of that. Errors during the query are
        /// swallowed, so an empty table can mean either no matches or a failure.
        /// </summary>
        public DataTable distinctvalue(string dbname, string colname, string tabname, string Const = "", string ServerName = "CLOUD",
            string SearchText = "", int ModuleID = 0, string Trvldate = "1900-01-01", string AirCode = "", string triptype = "", string billdate = "1900-01-01",
            string QRY="")
        {
            DataTable dt = new DataTable();
           string strConn = "";
            // The server is chosen in this order: CommonDB_For_UI is the default, then a matching
            // ServerName value replaces it, and a non-empty Const, applied next, overrides both.
            strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            if (ServerName == "DLF")
                strConn = ConfigurationManager.ConnectionStrings["DLFServer"].ConnectionString;
            else if (ServerName == "CLOUD2")
                strConn = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            // Const is read as the name of a connection string; a name that is not configured
            // throws before the try block. A null Const throws NullReferenceException on the
            // Length check.
            if (Const.Length > 0)
                strConn = ConfigurationManager.ConnectionStrings[Const].ConnectionString;
            string fdbname = "";
            string FinYear;

            // This is the year before the current one, as four digits. It is appended to a fixed
            // database prefix in the GL union query, so that query always reads the previous
            // year's database, and a new year moves it to a different database automatically.
            FinYear = DateTime.Now.AddYears(-1).Year.ToString();
            fdbname = FinYear;
            string strCommand = "";
            // When QRY is supplied, it is run verbatim and the table and column arguments play no
            // part in the query text. The parameters below are still attached, so a custom query
            // can use @SearchText, @colname and the others.
            if (QRY.Length>0)
                strCommand = QRY;
            else
            {
                // The database, table and column names cannot be passed as SQL parameters, so they
                // are bracket-quoted with QuoteSqlIdentifier and concatenated into the text. The
                // search values, by contrast, go in as parameters.
                string qdb = QuoteSqlIdentifier(dbname);
                string qtab = QuoteSqlIdentifier(tabname);
                string qcol = QuoteSqlIdentifier(colname);
                // The branches are tried from top to bottom with case-insensitive name
                // comparisons, so the first match wins. The Party/Code and Vendor/VN_VEN_COD pairs
                // have variants that apply only when ModuleID is not 296, and later branches cover
                // those pairs when it is 296. A null tabname or colname throws
                // NullReferenceException here, outside the try block. For a party named Alpha with
                // code P01, ColValue is "Alpha|P01|P" and ColValue1 is "Alpha".
                if (tabname.ToUpper() == "PARTY" && colname.ToUpper() == "CODE" && ModuleID != 296)
                    strCommand = "select top(100) concat(name,'|',code,'|P') as ColValue,name as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and (" + qcol + " like '%' + @SearchText + '%' or name like '%' + @SearchText + '%')";
                else if (tabname.ToUpper() == "VENDOR" && colname.ToUpper() == "VN_VEN_COD" && ModuleID != 296)
                {
                    // Vendor rows are inner-joined to the due-date table on the vendor code, so a
                    // vendor with no row in that table does not appear. Each row yields four
                    // pipe-separated fields: code, company, GST number and the tag V.
                    strCommand = "select top(50) concat(VN_VEN_COD,'|',VN_COMPANY,'|',INS.GSTNumber,'|V') as ColValue,VN_COMPANY as ColValue1  from " + qdb + ".dbo." + qtab + " VN,INSURANCE.DBO.vendor_due_date INS WHERE INS.AldevexCode=VN.VN_VEN_COD AND @colname is not null and @colname<>'' and (" + qcol + " like '%' + @SearchText + '%' or VN_COMPANY like '%' + @SearchText + '%')";
                    // The GL rows are appended with an empty third field, as in "code|descrip||G",
                    // so every row in the union splits into the same four fields and a reader can
                    // switch on the last one. Each part of the union is capped separately at 50
                    // rows, so at most 150 rows come back.
                    strCommand = strCommand + " union all select top(50) concat((GL_MAIN+GL_SUBHEAD+GL_MINOR),'|',GL_DESCRIP,'||G') AS ColValue,GL_DESCRIP as ColValue1 from VELTAZA" + fdbname + ".dbo.GLMST WHERE GL_DESCRIP LIKE '%' + @SearchText + '%' OR (GL_MAIN+GL_SUBHEAD+GL_MINOR) LIKE '%' + @SearchText + '%'";
                    // The third part searches a fixed vendor table in another database directly,
                    // with no join. It also uses an empty third field and the tag V.
                    strCommand = strCommand + " union all select top(50) concat(VN_VEN_COD,'|',VN_COMPANY,'||V') as ColValue,VN_COMPANY as ColValue1  from [VELTAZA].dbo.[VENDOR] VN WHERE  VN_VEN_COD is not null and VN_VEN_COD<>'' and (VN_VEN_COD like '%' + @SearchText + '%' or VN_COMPANY like '%' + @SearchText + '%')";
                }
                else if (tabname.ToUpper() == "VENDOR" && colname.ToUpper() == "VN_VEN_COD")
                {
                    // This is the ModuleID 296 case of the same vendor pair. It returns only the
                    // joined vendor rows, with no GL rows and no unjoined vendor rows, and still
                    // at most 50 of them.
                    strCommand = "select top(50) concat(VN_VEN_COD,'|',VN_COMPANY,'|',INS.GSTNumber,'|V') as ColValue,VN_COMPANY as ColValue1  from " + qdb + ".dbo." + qtab + " VN,INSURANCE.DBO.vendor_due_date INS WHERE INS.AldevexCode=VN.VN_VEN_COD AND @colname is not null and @colname<>'' and (" + qcol + " like '%' + @SearchText + '%' or VN_COMPANY like '%' + @SearchText + '%')";
                }
                else if (tabname.ToUpper() == "party".ToUpper() && colname.ToUpper() == "code".ToUpper())
                    strCommand = "select concat(code,'|',NAME) as ColValue,code as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and (" + qcol + " like '%' + @SearchText + '%' or NAME like @SearchText + '%')";
                else if (tabname.ToUpper() == "BillingTypes".ToUpper() && colname.ToUpper() == "BillingIn".ToUpper())
                    strCommand = "select concat(Billingin,'|',billingcode,'|',billingtype,'|',invtype) as ColValue,Billingin as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and (" + qcol + " like '%' + @SearchText + '%')";
                else if (tabname.ToUpper() == "T_RegUser".ToUpper() && colname.ToUpper() == "Userid".ToUpper())
                    strCommand = "select distinct(concat(Userid,'|',party_code,'|P|',Mobile,'|',Emailid,'|',gst_name,'|',gst_number,'|',zipcode,'|',company,'|',(select top 1 concat(commissiontype,'|',basic,'|',yq) from PTS_B2B.DBO.PTS_Agent_comm_per WHERE STATUS='Y' AND @Trvldate between starttraveldate and endtraveldate and @billdate between startdate and enddate AND airlinecode=@AirCode AND userid=TT.Userid AND TRIP=@triptype))) as ColValue,Userid as ColValue1 from " + qdb + ".dbo." + qtab + " TT where @colname is not null and @colname<>'' and (userid like '%' + @SearchText + '%' or party_code like '%' + @SearchText + '%' or userid like '%' + @SearchText + '%')";
                else if (tabname.ToUpper() == "suppliers".ToUpper() && colname.ToUpper() == "airline_code".ToUpper())
                    strCommand = "select distinct(concat(airline_code,'|',sup_airline)) as ColValue,airline_code as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and (airline_code like '%' + @SearchText + '%' or sup_name like '%' + @SearchText + '%')";
                else if (tabname.ToUpper() == "Approvals".ToUpper() && colname.ToUpper() == "APP_ID".ToUpper())
                    strCommand = "SELECT top(100)CONCAT(APP_ID,'|',payment_type,'|',amount,'|',format(period_frm,'yyyy-MM-dd'),'|',format(period_to,'yyyy-MM-dd')) AS ColValue," + qcol + " as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and " + qcol + " like '%' + @SearchText + '%'";
                else if (tabname.ToUpper() == "Airport_Sectors".ToUpper() && colname.ToUpper() == "AirportCode".ToUpper())
                    strCommand = "select top(100)CONCAT(AirportCode+'|',AirportName) as ColValue,Airportcode as ColValue1 from " + qdb + ".dbo." + qtab + " where (@colname is not null and @colname<>'' and " + qcol + " like @SearchText + '%') or CityName like '%' + @SearchText + '%'";
                else if (tabname.ToUpper() == "glmst".ToUpper() && colname.ToUpper() == "GL_DESCRIP".ToUpper())
                    strCommand = "select concat((GL_MAIN+GL_SUBHEAD+GL_MINOR),'|',GL_DESCRIP) as ColValue,GL_DESCRIP as ColValue1 from " + qdb + ".dbo." + qtab + " where gl_Descrip like '%' + @SearchText + '%' or (GL_MAIN+GL_SUBHEAD+GL_MINOR) like @SearchText + '%'";
                else if (tabname.ToUpper() == "Products".ToUpper() && colname.ToUpper() == "company_name".ToUpper())
                    strCommand = "select concat(company_name,'|',aldevex_name) as ColValue,company_name as ColValue1 from " + qdb + ".dbo." + qtab + " where " + qcol + " like '%' + @SearchText + '%' AND " + qcol + " IS NOT NULL";
                else if(tabname.ToUpper() == "staff".ToUpper() && colname.ToUpper() == "Userid".ToUpper())
                    strCommand = "select concat(Userid,'|',Fname) as ColValue,Userid as ColValue1 from " + qdb + ".dbo." + qtab + " where " + qcol + " like '%' + @SearchText + '%' AND " + qcol + " IS NOT NULL and status='Active' and usertype='staff'";
                else
                    strCommand = "select  distinct top(100) " + qcol + " as ColValue," + qcol + " as ColValue1 from " + qdb + ".dbo." + qtab + " where @colname is not null and @colname<>'' and " + qcol + " like '%' + @SearchText + '%'";
            }
            // The connection string chosen above is used for whichever query text was built.
            using (SqlConnection myConnection = new SqlConnection(strConn))
            {
                // Only command creation and the fill are inside the try block, so errors from the
                // connection lookup or the name comparisons above still escape to the caller.
                try
                {
                    using (SqlCommand myCommand = new SqlCommand(strCommand))
                    {
                        myCommand.Connection = myConnection;
                        myCommand.CommandType = CommandType.Text;
                        // Every query receives all six parameters, whether or not its text refers
                        // to them. @colname carries the column name as a value, not the column
                        // itself.
                        myCommand.Parameters.AddWithValue("@colname", colname);
                        // A null argument is replaced with an empty string. With @SearchText
                        // empty, a pattern like '%' + @SearchText + '%' becomes '%', which matches
                        // every non-null value, so the TOP limits decide how many rows come back.
                        myCommand.Parameters.AddWithValue("@SearchText", SearchText ?? "");
                        // The date defaults are passed as text, and SQL Server converts them where
                        // a query compares them with date columns.
                        myCommand.Parameters.AddWithValue("@Trvldate", Trvldate ?? "");
                        myCommand.Parameters.AddWithValue("@billdate", billdate ?? "");
                        myCommand.Parameters.AddWithValue("@AirCode", AirCode ?? "");
                        myCommand.Parameters.AddWithValue("@triptype", triptype ?? "");
                        myCommand.CommandTimeout = 0;
                        using (SqlDataAdapter da = new SqlDataAdapter(myCommand))
                        {
                            // Only the first result set is loaded into the table. For the union
                            // query, that single set already holds all three parts.
                            da.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // The using block would dispose the connection anyway; this Close runs whether the
                // fill succeeded or the catch above swallowed an error.
                myConnection.Close();
            }
            // After a swallowed error, this returns an empty table with no columns, so callers
            // that read ColValue should check the row count first.
            return dt;
        }

        /// <summary>
        /// Wraps a name in square brackets for use as a SQL Server identifier and doubles any
        /// closing bracket inside it. For example, my]tab becomes [my]]tab], so the name stays a
        /// single identifier. A null name becomes [].
        /// </summary>
        private static string QuoteSqlIdentifier(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }
}
