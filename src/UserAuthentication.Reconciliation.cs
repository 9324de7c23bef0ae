/*
 * Reads and writes reconciliation, e-invoice, Excel column mapping, auto-call, lead and log data
 * across several SQL Server databases, each picked by connection-string name from configuration.
 * Every method builds its own SqlConnection and SqlCommand inside using blocks, binds its
 * arguments with AddWithValue, and then either runs ExecuteNonQuery or fills a DataSet or
 * DataTable through a SqlDataAdapter. None of these methods touches a field of the class, so calls
 * share no state and need no particular order. Most lookups catch every exception and return an
 * empty result. The insert and update methods, CheckExistingTransaction and the up-front date
 * parsing let exceptions reach the caller.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Net.Mail;
using MimeKit;
using Newtonsoft.Json;
using System.Configuration;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Writes one e-invoice record through the InsertEinvoiceData procedure on TravelsMAIN.
        /// There is no try block here, so connection, parse and procedure errors all reach the
        /// caller.
        /// </summary>
        public void InsertEinvoiceData(string billno, string irnumber, string status, string qrcode, string ackno, string ackdate, string signeddata, string respstatus, string company, string userid, string Enqno)
        {
            // The connection string is looked up by name on every call. ConfigurationManager
            // returns null for a name it lacks, so a missing TravelsMAIN entry throws a
            // NullReferenceException here, outside any handler.
            string Query = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                // The command text is only the procedure name, and the CommandType set below makes
                // it run as a stored procedure. Each @ name added afterwards must match a
                // parameter the procedure declares.
                using (SqlCommand myCmd = new SqlCommand("InsertEinvoiceData"))
                {
                    myCmd.Connection = myCon;
                    myCmd.CommandType = CommandType.StoredProcedure;
                    // AddWithValue infers each parameter type from its .NET value, so every string
                    // argument here goes as nvarchar and the procedure converts to its declared
                    // types. A C# null is not turned into DBNull, so it counts as a value that was
                    // never supplied.
                    myCmd.Parameters.AddWithValue("@Billno", billno);
                    myCmd.Parameters.AddWithValue("@IRNnumber", irnumber);
                    myCmd.Parameters.AddWithValue("@Status", status);
                    myCmd.Parameters.AddWithValue("@QrCode", qrcode);
                    // The creation time is the web server's local clock sent as text, not the
                    // database server's clock.
                    myCmd.Parameters.AddWithValue("@createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    myCmd.Parameters.AddWithValue("@Ackno", ackno);
                    // ackdate is parsed with the current culture and then rewritten as yyyy-MM-dd
                    // HH:mm:ss. An unparseable or null value throws here, before the connection is
                    // opened, and nothing is inserted.
                    myCmd.Parameters.AddWithValue("@AckDate", DateTime.Parse(ackdate).ToString("yyyy-MM-dd HH:mm:ss"));
                    myCmd.Parameters.AddWithValue("@invdata", signeddata);
                    myCmd.Parameters.AddWithValue("@respstatus", respstatus);
                    myCmd.Parameters.AddWithValue("@Company", company);
                    myCmd.Parameters.AddWithValue("@createdby", userid);
                    myCmd.Parameters.AddWithValue("@Enqno", Enqno);
                    // The connection opens only after all parameters are bound, so a failure while
                    // building the command, such as the AckDate parse, never leaves a connection
                    // open.
                    myCon.Open();
                    // The affected-row count is not read. Reaching the next line means only that
                    // the procedure raised no error.
                    myCmd.ExecuteNonQuery();
                    // If ExecuteNonQuery throws, this line is skipped and disposing the using
                    // block closes the connection instead.
                    myCon.Close();
                }
            }
        }
        /// <summary>
        /// Returns pending entries from CLOUD2 for the period. Any failure is swallowed, so the
        /// caller gets an empty DataSet with no tables and cannot tell an error from "no rows".
        /// </summary>
        public DataSet GetPendingEntries(string Periodfrom, string Periodto)
        {
            // Each result set the procedure returns becomes one table in this DataSet, in the
            // order the procedure returns them.
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            // This is read before the date step and the try block, so a missing CLOUD2 entry
            // throws straight to the caller.
            string Query = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            // When both ends of the period are the same day, the upper bound is moved to the next
            // day, so a single date such as 2024-03-05 to 2024-03-05 is sent as 2024-03-05 to
            // 2024-03-06. Periodto must then be parseable by DateTime.Parse, or this throws before
            // the try block and the exception reaches the caller.
            if (Periodfrom == Periodto)
            {
                // This parse uses the current culture, so the accepted input format depends on the
                // server settings.
                DateTime dates = DateTime.Parse(Periodto);
                // Any time of day in Periodto survives AddDays and is dropped by the format below.
                // For example, 2024-03-05 10:30 becomes 2024-03-06 10:30 and is sent as
                // 2024-03-06.
                dates = dates.AddDays(1);
                // Periodfrom keeps the caller's text while the widened Periodto is always
                // yyyy-MM-dd. Under a day-first culture, 05/03/2024 to 05/03/2024 is sent as
                // 05/03/2024 to 2024-03-06.
                Periodto = dates.ToString("yyyy-MM-dd");
            }
            // Fill finds the connection closed, so it opens it and closes it again itself. This
            // path needs no explicit Open.
            using (SqlConnection myCon1 = new SqlConnection(Query))
            {
                try
                {
                    // Everything from here to the end of Fill, including connection and SQL
                    // errors, is caught by the empty handler below.
                    using (SqlCommand myCmd = new SqlCommand("GetPendingEntries"))
                    {
                        myCmd.Connection = myCon1;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        // A CommandTimeout of 0 means the command never times out, so a slow
                        // procedure blocks the request for as long as it runs.
                        myCmd.CommandTimeout = 0;
                        // Both bounds go as text. The procedure sees Periodfrom exactly as passed,
                        // and Periodto either as passed or as the widened yyyy-MM-dd value.
                        myCmd.Parameters.AddWithValue("@Periodfrom", Periodfrom);
                        myCmd.Parameters.AddWithValue("@Periodto", Periodto);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                // This runs after both a successful fill and a swallowed error, and disposing the
                // using block would close the connection anyway.
                myCon1.Close();
            }
            // A caller should check Tables.Count before reading Tables[0], because a failed call
            // returns a DataSet with no tables.
            return dsaccess;
        }
        public DataSet GetPendingEntriesReco(string Periodfrom, string Periodto, string Type)
        {
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            // This reads TravelsMAIN, while GetPendingEntries reads CLOUD2, so the two pending
            // lists come from different databases.
            string Query = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            // This uses the same single-day widening as GetPendingEntries: equal bounds become the
            // day and the day after, written as yyyy-MM-dd.
            if (Periodfrom == Periodto)
            {
                // As before, the parse uses the current culture and sits outside the try block, so
                // an unreadable Periodto reaches the caller as a FormatException.
                DateTime dates = DateTime.Parse(Periodto);
                dates = dates.AddDays(1);
                // The test is an exact string comparison, so 2024-03-05 against 2024-3-5 does not
                // count as one day and is sent unchanged.
                Periodto = dates.ToString("yyyy-MM-dd");
            }
            using (SqlConnection myCon1 = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetPendingEntriesReco"))
                    {
                        myCmd.Connection = myCon1;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        // With no command timeout, a long reconciliation run holds the request and
                        // the connection until the procedure finishes.
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@Periodfrom", Periodfrom);
                        myCmd.Parameters.AddWithValue("@Periodto", Periodto);
                        // Type is passed without any check, so the procedure alone decides which
                        // values it accepts.
                        myCmd.Parameters.AddWithValue("@RecoType", Type);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myCon1.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Looks up codes on InsuranceCon for a voucher. Every argument, including Amount and
        /// voucherDate, is sent as a string, so the procedure does any conversion. On error the
        /// result is an empty DataSet.
        /// </summary>
        public DataSet GetAldevexCode_SpendCode_RECO(string Transon, string accountcode, string spend, string Amount, string voucherDate, string Year)
        {
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            // InsuranceCon is looked up outside the try block, so a missing entry throws rather
            // than returning an empty DataSet.
            string Query = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetAldevexCode_SpendCode_RECO"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@Transon", Transon);
                        myCmd.Parameters.AddWithValue("@accountcode", accountcode);
                        myCmd.Parameters.AddWithValue("@spend", spend);
                        // Amount and voucherDate keep the caller's formatting, for example the
                        // decimal separator and the date order, when they reach the procedure.
                        myCmd.Parameters.AddWithValue("@Amount", Amount);
                        myCmd.Parameters.AddWithValue("@voucherDate", voucherDate);
                        myCmd.Parameters.AddWithValue("@Year", Year);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // If the procedure raises an error, the catch below leaves dsaccess
                            // with no tables.
                            sda.Fill(dsaccess);
                        }
                    }

                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Sets Status and Voucherno on every EmailTransaction row with the given recnumber. A
        /// recnumber that matches nothing changes no rows and raises no error.
        /// </summary>
        public void UpdateEmailRecoEntry(string billno, string recnumber, string status)
        {
            // The billno argument is stored in the Voucherno column through @Billno. Parameters
            // are matched by name, so the order in which they are added below does not matter.
            string Query = "Update EmailTransaction set Status=@status,Voucherno=@Billno where recnumber=@recnumber";
            string Connection = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            // This writes to CLOUD2, the same database GetPendingEntries reads from.
            using (SqlConnection myCon = new SqlConnection(Connection))
            {
                using (SqlCommand myCmd = new SqlCommand(Query))
                {
                    myCmd.Connection = myCon;
                    myCmd.CommandType = CommandType.Text;
                    myCmd.Parameters.AddWithValue("@Billno", billno);
                    myCmd.Parameters.AddWithValue("@recnumber", recnumber);
                    myCmd.Parameters.AddWithValue("@status", status);
                    // There is no handler, so failures to open or update reach the caller, and the
                    // using blocks still dispose the connection.
                    myCon.Open();
                    myCmd.ExecuteNonQuery();
                    myCon.Close();
                }
            }
        }
        /// <summary>
        /// Tables[0] is read after the catch block. If the procedure fails or returns no result
        /// set, the DataSet has no tables and this line throws an exception instead of returning an
        /// empty table.
        /// </summary>
        public DataTable CheckExcelMappinginDB(string UploadType, string Value)
        {
            // Mappings are read from CommonDB_For_UI, the same database InsertExcelMapping writes
            // to.
            string Query = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet dsaccess = new DataSet();
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    // Both arguments go as text, and the procedure decides what counts as a match.
                    using (SqlCommand myCmd = new SqlCommand("CheckExcelMappinginDB"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@uploadtype", UploadType);
                        myCmd.Parameters.AddWithValue("@Value", Value);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // An error in Fill is swallowed here, which leaves the DataSet without
                            // tables for the read after the catch.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            return dsaccess.Tables[0];
        }
        /// <summary>
        /// Inserts a mapping row without first checking for an existing one. Callers use
        /// CheckExcelMappinginDB beforehand if duplicates matter.
        /// </summary>
        public void InsertExcelMapping(string ourcolname, string ExcelColumn, string MappingType, string Bankname)
        {
            // All four column values come straight from the arguments as nvarchar parameters.
            string Query = "insert into EXCELMAPPEDCOLUMNS(ourcolname,ExcelColumn,MappingType,Bankname) values(@ourcolname,@ExcelColumn,@MappingType,@Bankname)";
            string Connection = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Connection))
            {
                using (SqlCommand myCmd = new SqlCommand(Query))
                {
                    myCmd.Connection = myCon;
                    myCmd.CommandType = CommandType.Text;
                    myCmd.Parameters.AddWithValue("@ourcolname", ourcolname);
                    myCmd.Parameters.AddWithValue("@ExcelColumn", ExcelColumn);
                    myCmd.Parameters.AddWithValue("@MappingType", MappingType);
                    myCmd.Parameters.AddWithValue("@Bankname", Bankname);
                    // Open and insert failures are not caught, so the caller sees them.
                    myCon.Open();
                    myCmd.ExecuteNonQuery();
                    myCon.Close();
                }
            }
        }
        /// <summary>
        /// Returns the uploaded-spreadsheet EmailTransaction rows whose Amount, AccountCode, CRDR
        /// and Transid equal the arguments, so a non-empty table means a matching row exists.
        /// Unlike most lookups here, any database error is passed on to the caller.
        /// </summary>
        public DataTable CheckExistingTransaction(string Msgnum, string Amount, string AccountCode, string CRDR, string Transid)
        {
            DataTable Dt = new DataTable();
            Dt.Reset();
            // The mailbox type is written into the SQL text itself, so only uploaded-spreadsheet
            // rows are compared.
            string Query = "select * from EmailTransaction where  MailboxType='EXCELUPLOAD' AND Amount=@Amount AND AccountCode=@AccountCode AND CRDR=@CRDR AND Transid=@Transid";
            // CLOUD2 holds EmailTransaction, the same table UpdateEmailRecoEntry updates.
            string Connection = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Connection))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand(Query))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.Text;
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@Msgnum", Msgnum);
                        myCmd.Parameters.AddWithValue("@MailboxType", "EXCELUPLOAD");
                        // The four compared values are bound as text, and SQL Server converts them
                        // to the column types when it compares.
                        myCmd.Parameters.AddWithValue("@Amount", Amount);
                        myCmd.Parameters.AddWithValue("@AccountCode", AccountCode);
                        myCmd.Parameters.AddWithValue("@CRDR", CRDR);
                        myCmd.Parameters.AddWithValue("@Transid", Transid);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Fill into a DataTable takes only the first result set, which is the
                            // single select above.
                            sda.Fill(Dt);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // A bare throw rethrows the same exception with its stack trace, and disposing
                    // the using block closes the connection.
                    throw;
                }
                myCon.Close();
            }
            // Errors never get here, so an empty table means no matching row was found.
            return Dt;
        }
        /// <summary>
        /// Runs CheckIDForApprove and returns the rows the procedure selects. Procedure errors are
        /// swallowed.
        /// </summary>
        public DataTable CheckIDForApprove(string vouchno, string type, string amount, string appid, string IDType, string Paymentdate, string Message, string Userid)
        {
            DataTable Dt = new DataTable();
            Dt.Reset();
            // The approval check runs on InsuranceCon, the same database as the code lookup and
            // the SMS logs.
            string Query = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("CheckIDForApprove"))
                    {
                        myCmd.Connection = myCon;
                        // No CommandTimeout is set, so the SqlClient default of 30 seconds
                        // applies, unlike the unlimited timeouts elsewhere in this class.
                        myCmd.CommandType = CommandType.StoredProcedure;
                        // All eight values, including amount and Paymentdate, go as text in
                        // whatever format the caller used.
                        myCmd.Parameters.AddWithValue("@vouchno", vouchno);
                        myCmd.Parameters.AddWithValue("@type", type);
                        myCmd.Parameters.AddWithValue("@amount", amount);
                        myCmd.Parameters.AddWithValue("@appid", appid);
                        myCmd.Parameters.AddWithValue("@IDType", IDType);
                        myCmd.Parameters.AddWithValue("@Paymentdate", Paymentdate);
                        myCmd.Parameters.AddWithValue("@Message", Message);
                        myCmd.Parameters.AddWithValue("@Userid", Userid);
                        // The connection is opened explicitly before Fill. Fill leaves a
                        // connection open when it finds it open, so the Close calls below are what
                        // end it.
                        myCon.Open();
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Only the first result set the procedure returns is loaded into Dt.
                            sda.Fill(Dt);
                        }
                        myCon.Close();
                    }

                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            // After a swallowed error, Dt has neither columns nor rows.
            return Dt;
        }
        /// <summary>
        /// Gets the portal-side ticket data for a billing date and ticket number from TravelsMAIN.
        /// On error it returns an empty DataSet.
        /// </summary>
        public DataSet GetTicketDataAldevex_Portal(string Blivdt, string ticketno)
        {
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            // All three ticket lookups read TravelsMAIN and differ only in the procedure they
            // call.
            string Query = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetTicketDataAldevex_Portal"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.CommandTimeout = 0;
                        // Blivdt goes as text, so the procedure decides how to read its date
                        // format.
                        myCmd.Parameters.AddWithValue("@Blivdt", Blivdt);
                        myCmd.Parameters.AddWithValue("@ticketno", ticketno);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Each result set becomes a table. On error, the empty catch returns
                            // the DataSet without any.
                            sda.Fill(dsaccess);
                        }
                    }

                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// This has the same inputs and error behaviour as GetTicketDataAldevex_Portal, but it
        /// calls the party-level procedure.
        /// </summary>
        public DataSet GetTicketDataAldevex_Portal_Party(string Blivdt, string ticketno)
        {
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            string Query = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    // Only the procedure name differs from GetTicketDataAldevex_Portal. The
                    // parameters and their names are the same.
                    using (SqlCommand myCmd = new SqlCommand("GetTicketDataAldevex_Portal_Party"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@Blivdt", Blivdt);
                        myCmd.Parameters.AddWithValue("@ticketno", ticketno);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Any failure here is swallowed, so the caller gets a DataSet with no
                            // tables.
                            sda.Fill(dsaccess);
                        }
                    }

                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// This has the same inputs and error behaviour as the other ticket lookups, and it calls
        /// the _Party_Aldevex procedure.
        /// </summary>
        public DataSet GetTicketDataAldevex_Portal_Party_Aldevex(string Blivdt, string ticketno)
        {
            DataSet dsaccess = new DataSet();
            dsaccess.Reset();
            string Query = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    // Same two parameters as the other ticket lookups. Only the procedure name
                    // changes.
                    using (SqlCommand myCmd = new SqlCommand("GetTicketDataAldevex_Portal_Party_Aldevex"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.CommandTimeout = 0;
                        myCmd.Parameters.AddWithValue("@Blivdt", Blivdt);
                        myCmd.Parameters.AddWithValue("@ticketno", ticketno);
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // As with the other lookups, a failed Fill leaves the DataSet without
                            // tables.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Query is caller-supplied SQL text. It may use any of the parameters bound below;
        /// parameters it leaves out are ignored. Errors close the connection and are passed on to
        /// the caller.
        /// </summary>
        public void updatereco(string Query, string vendoroc, string vendorgst, string amtdiff, string datediff, string gstdiff, string commdiff, string ccdiff, string vendor, string portaldate, string bliv_dt, string newportal, string yatraamt, string portalgst, string yatragst, string cc, string portaloc, string yatraoclbl, string Recno, string status)
        {
            // Query1 holds the connection string, while Query is the caller's SQL text.
            string Query1 = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query1))
            {
                try
                {
                    // The caller's SQL decides which rows change, and @record_no carries Recno for
                    // it to use.
                    using (SqlCommand myCmd = new SqlCommand(Query))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.Text;
                        // The parameter names differ from the argument names. For example, vendor
                        // is bound as @Aldevex_Vendor_code and yatraamt as @Aldevex_Total, so the
                        // caller's SQL must use the @ names.
                        myCmd.Parameters.AddWithValue("@airline_oc", vendoroc);
                        myCmd.Parameters.AddWithValue("@airline_gst", vendorgst);
                        myCmd.Parameters.AddWithValue("@Amount_diff", amtdiff);
                        myCmd.Parameters.AddWithValue("@Date_diff", datediff);
                        myCmd.Parameters.AddWithValue("@GST_diff", gstdiff);
                        myCmd.Parameters.AddWithValue("@Comm_diff", commdiff);
                        myCmd.Parameters.AddWithValue("@card_diff", ccdiff);
                        myCmd.Parameters.AddWithValue("@Aldevex_Vendor_code", vendor);
                        myCmd.Parameters.AddWithValue("@Portal_Booking_date", portaldate);
                        myCmd.Parameters.AddWithValue("@Aldevex_Billing_date", bliv_dt);
                        myCmd.Parameters.AddWithValue("@Portal_Total", newportal);
                        myCmd.Parameters.AddWithValue("@Aldevex_Total", yatraamt);
                        myCmd.Parameters.AddWithValue("@Portal_GST", portalgst);
                        myCmd.Parameters.AddWithValue("@Aldevex_GST", yatragst);
                        myCmd.Parameters.AddWithValue("@aldevex_cardno", cc);
                        myCmd.Parameters.AddWithValue("@portal_oc", portaloc);
                        myCmd.Parameters.AddWithValue("@aldevex_oc", yatraoclbl);
                        myCmd.Parameters.AddWithValue("@status", status);
                        myCmd.Parameters.AddWithValue("@record_no", Recno);
                        // The connection opens only after all nineteen parameters are bound.
                        myCon.Open();
                        // The row count is not read, so SQL that matches no row still completes
                        // without error.
                        myCmd.ExecuteNonQuery();
                        myCon.Close();
                    }

                }
                catch (Exception ex)
                {
                    // The connection is closed before the bare throw passes the original exception
                    // and stack trace to the caller.
                    myCon.Close();
                    throw;
                }
            }
        }
        public void updaterecoparty(string Query, string portalcuscod, string yatracuscod, string portalvencod, string yatravencod, string portalpartycom, string yatrapartycom, string portalpartytot, string yatrapartytot, string partydiff, string vendiff, string comdiff, string totaldiff, string status, string recordno)
        {
            string Query1 = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query1))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand(Query))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.Text;
                        // Every value, including the totals and differences, is sent as nvarchar,
                        // and the caller's SQL converts as needed.
                        myCmd.Parameters.AddWithValue("@portalcuscod", portalcuscod);
                        myCmd.Parameters.AddWithValue("@yatracuscod", yatracuscod);
                        myCmd.Parameters.AddWithValue("@portalvencod", portalvencod);
                        myCmd.Parameters.AddWithValue("@yatravencod", yatravencod);
                        myCmd.Parameters.AddWithValue("@portalpartycom", portalpartycom);
                        myCmd.Parameters.AddWithValue("@yatrapartycom", yatrapartycom);
                        myCmd.Parameters.AddWithValue("@portalpartytot", portalpartytot);
                        myCmd.Parameters.AddWithValue("@yatrapartytot", yatrapartytot);
                        myCmd.Parameters.AddWithValue("@partydiff", partydiff);
                        myCmd.Parameters.AddWithValue("@vendiff", vendiff);
                        myCmd.Parameters.AddWithValue("@comdiff", comdiff);
                        myCmd.Parameters.AddWithValue("@totaldiff", totaldiff);
                        myCmd.Parameters.AddWithValue("@status", status);
                        myCmd.Parameters.AddWithValue("@record_no", recordno);
                        // Open comes after binding, so a problem while building the command never
                        // leaves a connection open.
                        myCon.Open();
                        myCmd.ExecuteNonQuery();
                        myCon.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The connection is closed and the original exception rethrown, so the caller
                    // sees the failure.
                    myCon.Close();
                    throw;
                }
            }
        }
        /// <summary>
        /// When ModelModuleID is not supplied, 0 is passed to GetAutoCall. The DataSet is left
        /// without tables if the call fails.
        /// </summary>
        public DataSet GetAutoCalls(string Userid, int ModuleID, string Recordid, int ModelModuleID = 0)
        {
            DataSet dsaccess = new DataSet();
            // The auto-call procedures read CommonDB_For_UI, the same database as the Excel
            // mappings.
            string Query = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetAutoCall"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@Userid", Userid);
                        myCmd.Parameters.AddWithValue("@RecordID", Recordid);
                        // ModuleID and ModelModuleID are ints, so they are sent as int parameters
                        // rather than text.
                        myCmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        myCmd.Parameters.AddWithValue("@ModelModuleID", ModelModuleID);
                        // The timeout is set after the parameters. That order is fine because it
                        // only needs to be set before Fill runs the command.
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // A failure here is swallowed, and the caller gets a DataSet with no
                            // tables.
                            sda.Fill(dsaccess);
                        }
                    }

                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        public DataSet GetAutoCallsv3(string Userid, int ModuleID, string Recordid)
        {
            DataSet dsaccess = new DataSet();
            string Query = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    // Userid, RecordID and ModuleID are bound by name just as in GetAutoCalls.
                    using (SqlCommand myCmd = new SqlCommand("GetAutoCallV3"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@Userid", Userid);
                        myCmd.Parameters.AddWithValue("@RecordID", Recordid);
                        myCmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Each result set from GetAutoCallV3 becomes one table, in order.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Loads the nested call structure for one field of a module. On error it returns an empty
        /// DataSet.
        /// </summary>
        public DataSet GetAutoCallsNestedStructure(string Userid, int ModuleID, int Fieldid)
        {
            DataSet dsaccess = new DataSet();
            string Query = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString; ;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetAutoCallsNestedStructure"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@Userid", Userid);
                        // Fieldid is an int and is bound as @FieldID, so the name casing here is
                        // what the procedure receives.
                        myCmd.Parameters.AddWithValue("@FieldID", Fieldid);
                        myCmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // On error, the DataSet comes back with no tables.
                            sda.Fill(dsaccess);
                        }
                    }

                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Looks up lead data by phone number in the outbound database. The number is passed
        /// through exactly as given.
        /// </summary>
        public DataSet GetLeadIDByPhone(string number)
        {
            DataSet dsaccess = new DataSet();
            // The lead data lives in the outbound database, which GetEnquiryData and the reminder
            // and assignment queries also use.
            string Query = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetLeadID"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        // Because the number stays a string, leading zeros or a plus sign reach
                        // the procedure unchanged.
                        myCmd.Parameters.AddWithValue("@phone", number);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }
        /// <summary>
        /// Runs GetEnquiryData on the outbound database for one RecordID and returns every result
        /// set as a table. A failure gives a DataSet with no tables.
        /// </summary>
        public DataSet GetEnquiryData(string RecordID)
        {
            DataSet dsaccess = new DataSet();
            string Query = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetEnquiryData"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@RecordID", RecordID);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Fill opens and closes the connection itself, and any error is
                            // swallowed below.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }

        /// <summary>
        /// Reads mail logs for a record from the EmailCon database. Failures give an empty DataSet.
        /// </summary>
        public DataSet GetEmailLogs(string RecordID)
        {
            DataSet dsaccess = new DataSet();
            // Mail logs come from EmailCon, a separate connection string from every other method
            // in this class.
            string Query = ConfigurationManager.ConnectionStrings["EmailCon"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetMailLogs"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@RecordID", RecordID);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Each log result set becomes a table. On error, none is added.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }

        /// <summary>
        /// The SMS logs come from InsuranceCon, not from the email database.
        /// </summary>
        public DataSet GetSMSLogs(string RecordID)
        {
            DataSet dsaccess = new DataSet();
            // A missing InsuranceCon entry throws here, because this lookup is outside the try
            // block.
            string Query = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand("GetSMSLogs"))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.StoredProcedure;
                        myCmd.Parameters.AddWithValue("@RecordID", RecordID);
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Failures are swallowed, so an empty DataSet can mean either an error
                            // or no logs.
                            sda.Fill(dsaccess);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return dsaccess;
        }

        public DataTable GetRemindersData(string Query)
        {
            DataTable Dt = new DataTable();
            string Query1 = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query1))
            {
                try
                {
                    using (SqlCommand myCmd = new SqlCommand(Query))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.Text;
                        // The date comes from the web server's local clock with the time dropped,
                        // so a call at 23:50 on 2024-03-05 sends 2024-03-05 whatever the database
                        // server's date is.
                        myCmd.Parameters.AddWithValue("@Remind_Date", DateTime.Now.ToString("yyyy-MM-dd"));
                        myCmd.Parameters.AddWithValue("@status", "CALLBACK");
                        myCmd.Parameters.AddWithValue("@status1", "INFOLLOWUP");
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Only the first result set of the caller's SQL is loaded into Dt.
                            sda.Fill(Dt);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return Dt;
        }

        /// <summary>
        /// Runs caller-supplied SQL on the outbound database with no parameters bound. On error the
        /// result is an empty table.
        /// </summary>
        public DataTable GetAssignData(string Query)
        {
            DataTable Dt = new DataTable();
            string Query1 = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            using (SqlConnection myCon = new SqlConnection(Query1))
            {
                try
                {
                    // The SQL text is run exactly as given, with nothing bound, so any values it
                    // needs must already be inside the text.
                    using (SqlCommand myCmd = new SqlCommand(Query))
                    {
                        myCmd.Connection = myCon;
                        myCmd.CommandType = CommandType.Text;
                        myCmd.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(myCmd))
                        {
                            // Only the first result set is kept, and an error leaves Dt with no
                            // columns and no rows.
                            sda.Fill(Dt);
                        }
                    }
                }
                catch (Exception EX)
                {

                }
                myCon.Close();
            }
            return Dt;
        }
    }
}
