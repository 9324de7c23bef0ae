/*
 * Wraps stored procedures and text queries spread over several configured databases, each data
 * method opening its own SqlConnection from a named connection string and running a single command
 * with bound parameters. Methods that return a DataSet discard exceptions, while those returning a
 * DataTable or nothing rethrow them, so callers face two failure styles. Where a table or database
 * name must be spliced into SQL text, the method first runs it through IsSafeSqlIdentifier and
 * returns nothing, or an empty DataTable, when the name is rejected. Updatehtmlbody writes a mail
 * body compressed into htmlbody_bin and fetchemail reads that column back decompressed, so both
 * rely on the same byte encoding. These methods touch no fields, so calls are independent and may
 * come in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Security.AccessControl;
using System.Net.Mail;
using System.Web;
using AdminPanelAPI.Models.TDS;
using AdminPanelAPI.Models.Fileupload;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        #region AlertMsg
        /// <summary>
        /// For Staff Code
        /// </summary>
        public DataSet Getstaffinfo(string userid)
        {
            // The pattern below is shared by the read methods in this file that return a DataSet. The
            // connection opens implicitly inside Fill, there is no command timeout, and any exception is discarded.
            // On failure the caller gets whatever had been filled, often an empty DataSet.
            string Procedure = "Getstaffinfo";
            DataSet ds = new DataSet();
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        // AddWithValue infers the SQL type from the .NET value, so a string
                        // arrives as nvarchar. A null userid is not turned into DBNull. The
                        // parameter goes without a value, and unless the procedure declares a
                        // default the call fails, which ends in the catch below and an empty
                        // DataSet.
                        cmd2.Parameters.AddWithValue("@Userid", userid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            // Fill adds one DataTable per result set, named Table, Table1 and so
                            // on, so callers have to pick results by position rather than by name.
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            // If nothing was filled, ds.Tables.Count is 0 and ds.Tables[0] throws
            // IndexOutOfRangeException, so callers need to check the count before reading a table.
            return ds;
        }

        /// <summary>
        /// Runs GetApprovalDetails_Voucher on the InsuranceCon database for one approval key.
        /// Database errors are swallowed as in Getstaffinfo, so an empty DataSet can mean either
        /// that nothing matched or that the call failed.
        /// </summary>
        public DataSet GetApprovalDetails_Voucher(string Appid)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("GetApprovalDetails_Voucher"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        // Appid stays a string. If the procedure declares a numeric parameter, SQL
                        // Server converts it there, and a non-numeric value fails the call, which
                        // the catch below turns into an empty result.
                        cmd2.Parameters.AddWithValue("@Appid", Appid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }

        /// <summary>
        /// Runs entriesbyidforvoucher on InsuranceCon with one record key and hands back every
        /// result set the procedure returns, or an empty DataSet on any error.
        /// </summary>
        public DataSet entriesbyidforvoucher(string recordid)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("entriesbyidforvoucher"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@recordid", recordid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }



        /// <summary>
        /// Replaces the stored HTML body of one mail row, matched on msgnum and folderpath, in a
        /// table whose name the caller supplies. It runs on the CLOUD2 database, the same one
        /// fetchemail reads from.
        /// </summary>
        public void Updatehtmlbody(string table, string msgnum, string folder, string htmlbody)
        {
            // The name must be non-empty and match a pattern of letters, digits, underscores, dots
            // and square brackets. For example, dbo.Inbox passes, while [My Inbox] fails because
            // of the space. A rejected name returns silently, so the caller cannot tell it apart
            // from a completed update.
            if (!IsSafeSqlIdentifier(table))
                return;

            string Query = "";
            // The table name is spliced into the text because SQL parameters cannot stand for
            // object names, while the other three values stay as parameters. The nvarchar body
            // becomes UTF-16 bytes and is then GZip-compressed by COMPRESS, which is why
            // fetchemail reverses it with DECOMPRESS followed by CONVERT to NVARCHAR(MAX).
            Query = "Update " + table + " set htmlbody_bin=COMPRESS(CONVERT(VARBINARY(MAX), @htmlbody)) where msgnum=@msgnum and folderpath=@folderpath";

            string consString2 = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    // The write methods open the connection explicitly, because ExecuteNonQuery,
                    // unlike Fill, does not open it. Errors are rethrown after the connection is
                    // closed, so callers see that the write failed.
                    using (SqlCommand cmd2 = new SqlCommand(Query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@msgnum", msgnum);
                        cmd2.Parameters.AddWithValue("@htmlbody", htmlbody);
                        cmd2.Parameters.AddWithValue("@folderpath", folder);
                        conn2.Open();
                        // The affected row count is not checked, so a msgnum and folderpath pair
                        // that matches no row finishes without error, and one that matches several
                        // rows updates them all. No CommandTimeout is set, so the SqlCommand
                        // default of 30 seconds applies.
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }
              

            
        }

        /// <summary>
        /// Runs GetApdata_headdetails on InsuranceCon with an approval key and a second selector
        /// value, both sent as strings. Errors are swallowed and give an empty DataSet.
        /// </summary>
        public DataSet GetApdata_headdetails(string Appid, string mainvalue)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("GetApdata_headdetails"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Appid", Appid);
                        cmd2.Parameters.AddWithValue("@mainvalue", mainvalue);

                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }
        
        /// <summary>
        /// Loads rows from the GetPrompt procedure on CLOUD2 for one Type value, following the same
        /// swallow-on-error pattern as Getstaffinfo.
        /// </summary>
        public DataSet GetPrompt(string Type)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("GetPrompt"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Type", Type);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }
        
        /// <summary>
        /// Looks up the two link columns for one enquiry number on the PRINEREXServer connection.
        /// The query names its database explicitly, so it does not depend on the default database
        /// of that connection string.
        /// </summary>
        public DataTable getlrslink(string enquiryno)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
            DataSet ds = new DataSet();

            // len(lrslink)>1 drops rows whose lrslink is NULL, empty or a single character,
            // because LEN of NULL is NULL and fails the comparison. A row with an empty Adformlink
            // still comes back if lrslink is filled.
            string query = "select lrslink,Adformlink from forex.dbo.ForexEnquiry where enquiryno=@enquiryno and len(lrslink)>1";

            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@enquiryno", enquiryno);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    // throw; keeps the original stack trace. The Close after the try is then
                    // skipped, but leaving the using block still disposes the connection.
                    throw;
                }
                conn2.Close();
            }
            // A SELECT always yields one result table, so Tables[0] exists even when no enquiry
            // matched. The caller then gets a table with zero rows, not null.
            return ds.Tables[0];
        }

        public DataTable getledger(string Query,string code)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();

            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@RecordID", code);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            // If the caller's text produces no result set, for example a bare UPDATE, Tables is
            // empty and this line throws IndexOutOfRangeException. With several result sets, only
            // the first is returned.
            return ds.Tables[0];
        }
        
        public DataTable getmappingdata(string Query,string company,string Type)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();

            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@company", company);
                        cmd2.Parameters.AddWithValue("@Type", Type);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            return ds.Tables[0];
        }


        /// <summary>
        /// Sends one bill-wise line to the updatebillwiseentry procedure on CommonDB_For_UI. All
        /// four values go as strings, so any numeric conversion of amount happens inside SQL
        /// Server, and a value it cannot convert fails the call and reaches the caller.
        /// </summary>
        public void updatebillwiseentry(string payid,string billno,string amount,string status)
        {
            
            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("updatebillwiseentry"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@payid", payid);
                        cmd2.Parameters.AddWithValue("@billno", billno);
                        cmd2.Parameters.AddWithValue("@amount", amount);
                        cmd2.Parameters.AddWithValue("@status", status);
                        conn2.Open();
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the StaffAccessRights rows on the B2B database that grant the given type to the
        /// given user on the given date. An empty table means no active row of that type covers
        /// that date for that user.
        /// </summary>
        public DataTable getvoucherpermission(string userid,string type,string date)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["B2B"].ConnectionString;
            DataSet ds = new DataSet();
            // BETWEEN includes both ends, so a date equal to startdate or enddate matches. Only
            // rows with status Y are considered, and that value is fixed in the code rather than
            // taken from the caller.
            string query = "select * from StaffAccessRights where type=@type and userid=@userid and @date between startdate and enddate and status=@status";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@type", type);
                        cmd2.Parameters.AddWithValue("@userid", userid);
                        // date is sent as an nvarchar string and converted by SQL Server to the
                        // type of startdate and enddate, so it must be in a format the server can
                        // parse. An unparseable string makes the query fail, and the exception is
                        // rethrown.
                        cmd2.Parameters.AddWithValue("@date", date);
                        cmd2.Parameters.AddWithValue("@status", "Y");
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            return ds.Tables[0];
        }
        
        public DataTable getapprovalsforvendor(string query,string type1,string type2,string type3,string type4,string yatracode)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet ds = new DataSet();
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@type1", type1);
                        cmd2.Parameters.AddWithValue("@type2", type2);
                        cmd2.Parameters.AddWithValue("@type3", type3);
                        cmd2.Parameters.AddWithValue("@type4", type4);
                        cmd2.Parameters.AddWithValue("@value", yatracode);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            return ds.Tables[0];
        }

        public void updateapprovalsgst(string app_id,string billno,string billdate,string billamount,string gston,string rate,string cgst,string sgst,string igst,string vengst,
                                       string gstfrm,string gstto,string gst_input,string report_type,string account_of,string fileperiodfrom,string fileperiodto,string mainbillno)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    // Only the part before the first '|' is kept. For example, "ACC01|Some label"
                    // is sent as "ACC01". A value without '|' is sent unchanged. A null account_of
                    // throws here, nothing is written and the exception reaches the caller.
                    if (account_of.Contains('|'))
                    {
                        string[] s = account_of.Split('|');
                        account_of = s[0].ToString();
                    }
                    using (SqlCommand cmd2 = new SqlCommand("updateapprovalsgst"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@app_id", app_id);
                        cmd2.Parameters.AddWithValue("@billno", billno);
                        cmd2.Parameters.AddWithValue("@billdate", billdate);
                        cmd2.Parameters.AddWithValue("@billamount", billamount);
                        cmd2.Parameters.AddWithValue("@gston", gston);
                        cmd2.Parameters.AddWithValue("@rate", rate);
                        cmd2.Parameters.AddWithValue("@cgst", cgst);
                        cmd2.Parameters.AddWithValue("@sgst", sgst);
                        cmd2.Parameters.AddWithValue("@igst", igst);
                        cmd2.Parameters.AddWithValue("@vengstnumber", vengst);
                        cmd2.Parameters.AddWithValue("@gst_frm", gstfrm);
                        cmd2.Parameters.AddWithValue("@gst_to", gstto);
                        cmd2.Parameters.AddWithValue("@gst_input", gst_input);
                        cmd2.Parameters.AddWithValue("@report_type", report_type);
                        cmd2.Parameters.AddWithValue("@account_of", account_of);
                        cmd2.Parameters.AddWithValue("@fileperiodfrom", fileperiodfrom);
                        cmd2.Parameters.AddWithValue("@fileperiodto", fileperiodto);
                        cmd2.Parameters.AddWithValue("@mainbillno", mainbillno);
                        conn2.Open();
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }

        }
        
        /// <summary>
        /// Returns up to 200 of the newest mails from one mail table on CLOUD2, in descending
        /// maildate order, with the body decompressed back into text.
        /// </summary>
        public DataTable fetchemail(string table,string domain,string fetchType)
        {
            // Uses the same name check as Updatehtmlbody. A rejected name gives a DataTable with
            // no columns and no rows instead of an exception.
            if (!IsSafeSqlIdentifier(table))
                return new DataTable();

            // The table name appears twice: once as a string literal, so each row carries its
            // source table in EmailTab, and once after FROM. Together with MSGNUM and FolderPath,
            // EmailTab supplies the three values Updatehtmlbody matches on.
            string query = "";
            // A null fetchType throws NullReferenceException here, before any query runs. DOM in
            // any letter case selects an exact match on emaildomains, and every other value
            // selects a contains match on FROMMAIL. For example, with domain abc, fetchType dom
            // finds rows whose emaildomains equals abc, and fetchType x finds rows whose FROMMAIL
            // has abc anywhere in it.
            if(fetchType.ToUpper() == "DOM")
                query = "SELECT top(200) '"+ table+ "' as EmailTab,SUBJECT,FolderPath,FROMMAIL,MAILDATE,MSGNUM,TOMAIL,CC,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) as HTMLBODY FROM " + table + " where emaildomains=@dom order by maildate desc";
            else
                query = "SELECT top(200) '" + table + "' as EmailTab,SUBJECT,FolderPath,FROMMAIL,MAILDATE,MSGNUM,TOMAIL,CC,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) as HTMLBODY FROM " + table + " where FROMMAIL like '%'+@dom+'%' order by maildate desc";
            
            string consString2 = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet ds = new DataSet();

            

            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        // In the LIKE branch, % and _ inside domain act as wildcards, because the
                        // value is placed between % signs without escaping.
                        cmd2.Parameters.AddWithValue("@dom", domain);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            // With no matching mail, the table still has its columns and zero rows.
            return ds.Tables[0];
        }
        
        /// <summary>
        /// Loads rows from the Getplans procedure on the AUX database for one company and one
        /// policy category, and rethrows any error.
        /// </summary>
        public DataTable GetAuxPlans(string companyid,string policycateg)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["AUX"].ConnectionString;
            DataSet ds = new DataSet();
            string Procedure = "Getplans";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@companyid", companyid);
                        cmd2.Parameters.AddWithValue("@policycateg", policycateg);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            // If Getplans returns no result set, this index throws IndexOutOfRangeException. If it
            // returns several, only the first is used.
            return ds.Tables[0];
        }
        /// <summary>
        /// Runs ProcessReport on CommonDB_For_UI for one user, module and button. Errors are
        /// swallowed, so an empty DataSet is the only sign that the procedure failed.
        /// </summary>
        public DataSet ProcessReport(string Userid,string Moduleid,string ButtonID)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            string Procedure = "ProcessReport";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Userid", Userid);
                        cmd2.Parameters.AddWithValue("@Moduleid", Moduleid);
                        cmd2.Parameters.AddWithValue("@ButtonID", ButtonID);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }
        
        /// <summary>
        /// Runs the GetTDSData procedure for one company, a date range and a database name. Dbname
        /// is passed as a parameter value and is not spliced into SQL here, so this method does no
        /// name check of its own.
        /// </summary>
        public DataSet gettdsdata(string Company,string FromDate,string ToDate,string Dbname)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            string Procedure = "GetTDSData";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Company", Company);
                        cmd2.Parameters.AddWithValue("@FromDate", FromDate);
                        cmd2.Parameters.AddWithValue("@ToDate", ToDate);
                        // The date range goes as two strings, so their format has to be one the
                        // procedure can convert. Any failure, including a bad date, yields an
                        // empty DataSet.
                        cmd2.Parameters.AddWithValue("@DbName", Dbname);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }

        /// <summary>
        /// This stores one challan response under the given user. Nothing is returned, and a
        /// failure reaches the caller as an exception.
        /// </summary>
        public void Updatechallandata(TdsChallanResp challan,string userid)
        {

            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("Updatechallandata"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        // Every nested member of challan.challan_details and tax_breakup is
                        // dereferenced here. If any of them is null, no row is written and the
                        // exception reaches the caller.
                        cmd2.Parameters.AddWithValue("@Enquiryno",challan.Enquiryno);
                        cmd2.Parameters.AddWithValue("@Sectioncode", challan.challan_details.nature_of_payment);
                        cmd2.Parameters.AddWithValue("@tax", challan.challan_details.tax_breakup.tax);
                        cmd2.Parameters.AddWithValue("@surcharge", challan.challan_details.tax_breakup.surcharge);
                        cmd2.Parameters.AddWithValue("@cess", challan.challan_details.tax_breakup.cess);
                        // @Highedu is always sent as the string 0 and is not read from the
                        // challan.
                        cmd2.Parameters.AddWithValue("@Highedu", "0");
                        cmd2.Parameters.AddWithValue("@interest", challan.challan_details.tax_breakup.interest);
                        cmd2.Parameters.AddWithValue("@penalty", challan.challan_details.tax_breakup.penalty);
                        cmd2.Parameters.AddWithValue("@FeeAmount", challan.challan_details.tax_breakup.fee_under_section_234E);
                        cmd2.Parameters.AddWithValue("@totalamount", challan.challan_details.tax_breakup.total_amount);
                        cmd2.Parameters.AddWithValue("@total_in_words", challan.challan_details.tax_breakup.total_in_words);
                        cmd2.Parameters.AddWithValue("@bsrcode", challan.challan_details.bsr_code);
                        // DateTime.Parse reads date_of_deposit using the current thread culture,
                        // and the result is sent as year-month-day text whatever input format was
                        // parsed. A null or unparseable string throws before the connection is
                        // opened, so nothing is written.
                        cmd2.Parameters.AddWithValue("@taxdepdate", DateTime.Parse(challan.challan_details.date_of_deposit).ToString("yyyy-MM-dd"));
                        cmd2.Parameters.AddWithValue("@challanno", challan.challan_details.challan_number);
                        cmd2.Parameters.AddWithValue("@MajorHead", challan.challan_details.major_head);
                        cmd2.Parameters.AddWithValue("@Minorhead", challan.challan_details.minor_head);
                        // Createdon is the server's local clock time at the moment of the call,
                        // formatted as text with a 24-hour clock, not a value from the challan.
                        cmd2.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd2.Parameters.AddWithValue("@Createdby",userid);
                        // payer_name is sent twice, as @Company and as @payer_name, just as
                        // nature_of_payment goes both as @Sectioncode and as @nature_of_payment.
                        cmd2.Parameters.AddWithValue("@Company", challan.challan_details.payer_name);
                        cmd2.Parameters.AddWithValue("@Dbname","");
                        cmd2.Parameters.AddWithValue("@BankName",challan.challan_details.bank_name);
                        cmd2.Parameters.AddWithValue("@Bankrefno", challan.challan_details.bank_reference_number);
                        cmd2.Parameters.AddWithValue("@tan", challan.challan_details.tan);
                        cmd2.Parameters.AddWithValue("@payer_name", challan.challan_details.payer_name);
                        cmd2.Parameters.AddWithValue("@assessment_year", challan.challan_details.assessment_year);
                        cmd2.Parameters.AddWithValue("@financial_year", challan.challan_details.financial_year);
                        cmd2.Parameters.AddWithValue("@nature_of_payment", challan.challan_details.nature_of_payment);
                        cmd2.Parameters.AddWithValue("@amount_in_rupees", challan.challan_details.amount_in_rupees);
                        cmd2.Parameters.AddWithValue("@amount_in_words", challan.challan_details.amount_in_words);
                        cmd2.Parameters.AddWithValue("@cin", challan.challan_details.cin);
                        cmd2.Parameters.AddWithValue("@mode_of_payment", challan.challan_details.mode_of_payment);
                        cmd2.Parameters.AddWithValue("@tender_date", challan.challan_details.tender_date);
                        conn2.Open();
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }


        }

        
        /// <summary>
        /// Saves the job identifiers and the file URLs from the text-report response, keyed by
        /// transaction_id. A null data member makes the call fail with an exception.
        /// </summary>
        public void updatetxtuploadurl(txtreportresp challan, string userid)
        {

            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("updatetxtuploadurl"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        // Every value after the transaction id comes from challan.data, with two
                        // names changed: tan is sent as @tannum and json_url as
                        // @txtjson_url_upload.
                        cmd2.Parameters.AddWithValue("@Transactionid", challan.transaction_id);
                        cmd2.Parameters.AddWithValue("@job_id", challan.data.job_id);
                        cmd2.Parameters.AddWithValue("@created_at", challan.data.created_at);
                        cmd2.Parameters.AddWithValue("@tannum", challan.data.tan);
                        cmd2.Parameters.AddWithValue("@form", challan.data.form);
                        cmd2.Parameters.AddWithValue("@quarter", challan.data.quarter);
                        cmd2.Parameters.AddWithValue("@financial_year", challan.data.financial_year);
                        cmd2.Parameters.AddWithValue("@status", challan.data.status);
                        cmd2.Parameters.AddWithValue("@txtjson_url_upload", challan.data.json_url);
                        cmd2.Parameters.AddWithValue("@txt_url", challan.data.txt_url);
                        cmd2.Parameters.AddWithValue("@updated_at", challan.data.updated_at);
                        cmd2.Parameters.AddWithValue("@validation_url", challan.data.validation_url);
                        conn2.Open();
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }


        }

        /// <summary>
        /// Sends the filing-job details from an FVU response to the updatefvuurl procedure and
        /// returns whatever rows it produces. Unlike the other writers, it swallows errors. A null
        /// challan or challan.data throws NullReferenceException inside the try, and the caller
        /// gets an empty DataSet rather than an exception.
        /// </summary>
        public DataSet updatefvuurl(FVUResp challan, string userid,string NewJobid="")
        {

            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            string Procedure = "updatefvuurl";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Transactionid", challan.transaction_id);
                        cmd2.Parameters.AddWithValue("@job_id", challan.data.job_id);
                        cmd2.Parameters.AddWithValue("@created_at", challan.data.created_at);
                        cmd2.Parameters.AddWithValue("@status", challan.data.status);
                        cmd2.Parameters.AddWithValue("@txtuploadurl", challan.data.txt_file_upload_url);
                        cmd2.Parameters.AddWithValue("@csiuploadurl", challan.data.csi_file_upload_url);
                        cmd2.Parameters.AddWithValue("@filing_type", challan.data.filing_type);
                        // NewJobid defaults to an empty string when the caller omits it and is
                        // always sent, so the procedure receives it on every call.
                        cmd2.Parameters.AddWithValue("@NewJobid", NewJobid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }
        
        /// <summary>
        /// Writes one TDS deduction row with its challan details through
        /// Updatetdsrecordwithchallan. sno is the only typed argument and is sent as an int. Every
        /// amount and date goes as a string for SQL Server to convert, and any failure is rethrown
        /// after the connection closes.
        /// </summary>
        public void Updatetdsrecordwithchallan(
            int sno,
            string pannum,
            string name,
            string company,
            string section,
            string tdson,
            string tds,
            string challanno,
            string bsrcode,
            string chalamt,
            string tdsdate)
        {

            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand("Updatetdsrecordwithchallan"))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@sno", sno);
                        cmd2.Parameters.AddWithValue("@pannum", pannum);
                        cmd2.Parameters.AddWithValue("@name",name);
                        cmd2.Parameters.AddWithValue("@company", company);
                        cmd2.Parameters.AddWithValue("@Section", section);
                        cmd2.Parameters.AddWithValue("@tdson", tdson);
                        cmd2.Parameters.AddWithValue("@tds", tds);
                        cmd2.Parameters.AddWithValue("@challanno", challanno);
                        cmd2.Parameters.AddWithValue("@bsrcode", bsrcode);
                        cmd2.Parameters.AddWithValue("@chalamt", chalamt);
                        cmd2.Parameters.AddWithValue("@tdsdate", tdsdate);
                        conn2.Open();
                        cmd2.ExecuteNonQuery();
                        conn2.Close();
                    }
                }
                catch (Exception e)
                {
                    conn2.Close();
                    throw;
                }
            }


        }

        /// <summary>
        /// Runs Gettabvisible on CommonDB_For_UI for one field and one module, returning every
        /// result set, or an empty DataSet on any error.
        /// </summary>
        public DataSet Gettabvisible(string fieldid,string moduleid)
        {
            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            string Procedure = "Gettabvisible";
            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(Procedure))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.StoredProcedure;
                        cmd2.Parameters.AddWithValue("@Fieldid", fieldid);
                        cmd2.Parameters.AddWithValue("@Moduleid", moduleid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {

                }
                conn2.Close();
            }
            return ds;
        }

        /// <summary>
        /// Finds the fieldid rows in the TabViewFields table of a caller-chosen database, matched
        /// on module, tab name and column name.
        /// </summary>
        public DataTable GetFieldID_Excel(string moduleid, string tabname, string colname, string dbname)
        {
            // dbname is spliced into the query, so it goes through the same character check first.
            // A rejected name returns a DataTable with no columns, so a caller looking for a
            // fieldid column finds no rows rather than an error.
            if (!IsSafeSqlIdentifier(dbname))
                return new DataTable();

            string consString2 = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet ds = new DataSet();
            // The three-part name lets the single CommonDB_For_UI connection read TabViewFields
            // from another database on the same server. For example, dbname Accounts gives select
            // fieldid from Accounts.dbo.TabViewFields with the three filters, and [Accounts]
            // passes the check too and names the same table.
            string query = "select fieldid from "+ dbname + ".dbo.TabViewFields where Tabname=@Tabname and colname=@colname and ModuleID=@ModuleID";

            using (SqlConnection conn2 = new SqlConnection(consString2))
            {
                try
                {
                    using (SqlCommand cmd2 = new SqlCommand(query))
                    {
                        cmd2.Connection = conn2;
                        cmd2.CommandType = CommandType.Text;
                        cmd2.Parameters.AddWithValue("@Tabname", tabname);
                        cmd2.Parameters.AddWithValue("@colname", colname);
                        cmd2.Parameters.AddWithValue("@ModuleID", moduleid);
                        cmd2.CommandTimeout = 0;
                        using (SqlDataAdapter sda = new SqlDataAdapter(cmd2))
                        {
                            sda.Fill(ds);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw;
                }
                conn2.Close();
            }
            // Zero matches give an empty table with a fieldid column. Several matches are all
            // returned, so the caller decides which row to use.
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns false for null or empty input. Otherwise the name is checked against an anchored
        /// pattern of ASCII letters, digits, underscores, dots and square brackets. Dots allow
        /// names like dbo.Inbox or Db.dbo.Inbox, and brackets allow quoted forms like [Inbox].
        /// Spaces, hyphens, quotes and semicolons inside the name fail the check, so Mail-Box
        /// returns false.
        /// </summary>
        private static bool IsSafeSqlIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[A-Za-z0-9_\.\[\]]+$");
        }
        #endregion
    }
}
