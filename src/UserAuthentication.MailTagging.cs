/*
 * Reads and writes mail-tagging, draft, folder, transfer, notification and priority data across
 * several SQL Server databases, each picked by a named connection string from configuration. Every
 * method opens its own SqlConnection and builds one SqlCommand, either parameterised text or a
 * stored procedure. Reads are filled into a DataTable or DataSet through SqlDataAdapter, and
 * writes run through ExecuteNonQuery. Any table name a caller passes goes through QuoteTableName
 * before it is joined into SQL text, while row values are bound as parameters. The methods share
 * no state beyond configuration, so they can be called in any order. Some methods return an empty
 * or zero result when the database call fails, and others let the exception reach the caller.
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
        public DataTable distinctvaluev2(string QRY, string ServerName, string ReadColnameType, string searchtext)
        {
            DataTable dtdata = new DataTable();
            string connstr = "";
            // The common UI database is the default. ServerName is compared exactly and is
            // case-sensitive, so any value other than the two literals, including null, keeps this
            // default connection.
            connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            if (ServerName == "DLF")
                connstr = ConfigurationManager.ConnectionStrings["DLFServer"].ConnectionString;
            else if (ServerName == "CLOUD2")
                connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            // A null QRY throws a NullReferenceException here, before any connection is made. An
            // empty QRY skips the database and returns a table with no columns and no rows.
            if (QRY.Length > 0)
            {
                // The connection is never opened explicitly. SqlDataAdapter.Fill opens a closed
                // connection itself and closes it again when it finishes.
                using (SqlConnection PrirelioConn = new SqlConnection(connstr))
                {                   
                    // Every exception from the query is caught and dropped, whether it comes from
                    // a bad query, a missing object or a lost connection. The caller then gets
                    // whatever dtdata holds at that point, which is often empty, and has no way to
                    // tell a failure from an empty result.
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(QRY))
                        {
                            cmd.Connection = PrirelioConn;
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@ReadColnameType", ReadColnameType);
                            cmd.Parameters.AddWithValue("@searchtext", searchtext);
                            // A CommandTimeout of zero makes ADO.NET wait with no time limit, so a
                            // slow query blocks the calling thread until the server answers.
                            cmd.CommandTimeout = 0;

                            using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                            {
                                // Fill builds the table's columns from the schema of the first
                                // result set. The table therefore has no fixed shape and depends
                                // only on the query text.
                                ad1.Fill(dtdata);
                            }

                        }
                    }
                    catch (Exception)
                    {
                    }
                    PrirelioConn.Close();
                }
            }
            return dtdata;
        }        

        /// <summary>
        /// Returns every active row of UIDistinctValueMapping for one product name from the common
        /// UI database. There is no try block, so connection or SQL errors reach the caller. A
        /// product with no active mapping gives a table with columns but no rows.
        /// </summary>
        public DataTable GetMappingValue(string Productname)
        {
            DataTable dtdata = new DataTable();
            string connstr = "";
            connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;       
            string Qry = "";
            // Matching is exact on productname and limited to rows where isactive is 1, so rows
            // marked inactive are never returned.
            Qry = "Select * from UIDistinctValueMapping where productname=@product and isactive=1";         

             using (SqlConnection PrirelioConn = new SqlConnection(connstr))
                {                   
                        using (SqlCommand cmd = new SqlCommand(Qry))
                        {
                            cmd.Connection = PrirelioConn;
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@product", Productname);                            
                            cmd.CommandTimeout = 0;

                            using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                            {
                                ad1.Fill(dtdata);
                            }

                        }
                    PrirelioConn.Close();
                }
         
            return dtdata;
        }
        /// <summary>
        /// Marks the message keyed by msgnum and FolderPath in the given CLOUD2 mail table as read,
        /// and stores its vendor name, tag, mapping type and record id in that row. EmailData and
        /// UpdateTaskIDinMail use the same two-column key. A key that matches no row is not an
        /// error, because the affected-row count is ignored.
        /// </summary>
        public void UpdateVendorTag(string Tablename, string Vendorname, string Vendortag, string Foldername, string Msgnum, string MappingType, string RecordID = "")
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            string Updateqry = "";

                // Only the table name is joined into the text, after QuoteTableName brackets it.
                // When RecordID is omitted, its default empty string is written to the column, not
                // NULL.
                Updateqry = "update " + QuoteTableName(Tablename) + " set mailread=1,RecordID=@RecordID,VendorTag=@vendortag,VendorName=@vendorname,MappingType=@MappingType where msgnum=@msgnum and FolderPath=@folderpath";

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd1 = new SqlCommand(Updateqry))
                {
                    cmd1.Connection = PrirelioConn;
                    cmd1.CommandType = CommandType.Text;
                    cmd1.Parameters.AddWithValue("@msgnum", Msgnum);
                    cmd1.Parameters.AddWithValue("@vendortag", Vendortag);
                    cmd1.Parameters.AddWithValue("@vendorname", Vendorname);
                    cmd1.Parameters.AddWithValue("@folderpath", Foldername);
                    cmd1.Parameters.AddWithValue("@MappingType", MappingType);
                    cmd1.Parameters.AddWithValue("@RecordID", RecordID);

                    // The connection has to be opened here, because ExecuteNonQuery needs an open
                    // connection and does not open one the way Fill does.
                    PrirelioConn.Open();
                    cmd1.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }
        /// <summary>
        /// Calls the Insert_UpdateCommonVendorTag stored procedure on the MappedEmails database. It
        /// returns the integer in the "cnt" column of the first row of the first result set the
        /// procedure returns.
        /// </summary>
        public int Insert_UpdateCommonVendorTag(string Foldername, string Msgnum, string Userid, string VendorName,string VendorTag,string MappingType)
        {
            int Cnt=0;
            string connstr = ConfigurationManager.ConnectionStrings["MappedEmails"].ConnectionString;            
            DataTable dtdata = new DataTable();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                // The catch block only rethrows with "throw;", which keeps the original stack
                // trace. Every failure therefore still reaches the caller, just as if no try block
                // were there.
                try
                {
                    
                    using (SqlCommand cmd = new SqlCommand("Insert_UpdateCommonVendorTag"))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@msgnum", Msgnum);
                        cmd.Parameters.AddWithValue("@folderpath", Foldername);
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        cmd.Parameters.AddWithValue("@VendorName", VendorName);
                        cmd.Parameters.AddWithValue("@VendorTag", VendorTag);
                        cmd.Parameters.AddWithValue("@MappingType", MappingType);
                        cmd.CommandTimeout = 0;

                        using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                        {
                            ad1.Fill(dtdata);
                        }
                    }
                    // When the procedure returns no rows, Rows[0] throws IndexOutOfRangeException,
                    // and that exception is rethrown. When cnt is DBNull or not numeric, ToString
                    // gives text that TryParse rejects, so the method returns 0.
                    int.TryParse(dtdata.Rows[0]["cnt"].ToString(), out Cnt);
                }
                catch (Exception)
                {
                    throw;
                }
                PrirelioConn.Close();
            }
            return Cnt;
        }
        /// <summary>
        /// Fetches the full rows of one message from a CLOUD2 mail table, using one of two lookups
        /// chosen by Isoldmap. The default lookup matches on msgnum and FolderPath. The Isoldmap
        /// lookup matches an exact subject together with a sender address that contains Domain. All
        /// four parameters are always bound, and only the two that the chosen query uses have any
        /// effect.
        /// </summary>
        public DataTable EmailData(string msgnum, string Tablename,string foldername, bool Isoldmap =false, string Subject ="",string Domain="")
        {
            DataTable dt = new DataTable();

            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            string Qry = "";

            // When Isoldmap is true and Domain is "example.com", the filter becomes frommail LIKE
            // '%example.com%'. When Domain is empty, the pattern is '%%', which matches every
            // non-null frommail that has the given subject, so several rows can come back.
            if(Isoldmap)
                Qry = "Select * from " + QuoteTableName(Tablename) + " where subject=@subject and frommail like '%'+@domain+'%'";
            else
                Qry = "Select * from " + QuoteTableName(Tablename) + " where msgnum=@msgnum and FolderPath=@FolderPath";
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand(Qry))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@FolderPath", foldername);
                    cmd.Parameters.AddWithValue("@subject", Subject);
                    cmd.Parameters.AddWithValue("@domain", Domain);
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                    {
                        ad1.Fill(dt);
                    }
                }
                PrirelioConn.Close();
            }
            return dt;
        }
        /// <summary>
        /// Inserts one row into the MappedEmails table of the MappedEmails database. IsActive is
        /// fixed at 1 and CreatedOn is set to the server's local time. In the signature mappingtype
        /// comes before vendorname, while the column list ends with VendorName, VendorTag,
        /// RECORDID, MappingType, so each value is matched to its column by parameter name, not by
        /// position.
        /// </summary>
        public void Insertincommonmappingtable(string Userid,string cc,string tomail,string bcc,string subject,string htmlbody,string frommail,string maildate,string msgnum,string textbody ,string foldername,string mappingtype,string vendorname,string vendortag,string recordid)
        {           
            string conns = ConfigurationManager.ConnectionStrings["MappedEmails"].ConnectionString;
            string Qry = "";
            Qry = "INSERT INTO MappedEmails(IsActive,CreatedOn,UserID,CC,TOMAIL,BCC,SUBJECT,HTMLBODY,FROMMAIL,MAILDATE,MSGNUM,TEXTBODY,FOLDERPATH,VendorName,VendorTag,RECORDID,MappingType) " +
                " VALUES (1,@Createdon,@UserID,@CC,@To,@BCC,@subject,@htmlbody,@From,@Maildate,@Msgnum,@TextBody,@Mailfoldername,@Vendorname,@Vendortag,@RecordID,@MappingType)";

            using (SqlConnection cn = new SqlConnection(conns))
            {
                using (SqlCommand cmd = new SqlCommand(Qry))
                {
                    cmd.Connection = cn;
                    cmd.CommandType = CommandType.Text;
                    // The timestamp is sent as text in the form "yyyy-MM-dd HH:mm:ss" with a
                    // 24-hour clock, for example "14:05:09" for just after two in the afternoon.
                    // SQL Server converts it to the column's type.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@UserID", Userid);
                    cmd.Parameters.AddWithValue("@CC", cc);
                    cmd.Parameters.AddWithValue("@To", tomail);
                    cmd.Parameters.AddWithValue("@BCC", bcc);
                    cmd.Parameters.AddWithValue("@subject", subject);
                    cmd.Parameters.AddWithValue("@htmlbody", htmlbody);
                    cmd.Parameters.AddWithValue("@From", frommail);
                    cmd.Parameters.AddWithValue("@Maildate", maildate);
                    cmd.Parameters.AddWithValue("@Msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@TextBody", textbody);
                    cmd.Parameters.AddWithValue("@Mailfoldername", foldername);
                    cmd.Parameters.AddWithValue("@Vendorname", vendorname);
                    cmd.Parameters.AddWithValue("@Vendortag", vendortag);
                    cmd.Parameters.AddWithValue("@RecordID", recordid);
                    cmd.Parameters.AddWithValue("@MappingType", mappingtype);
                    cn.Open();
                    cmd.ExecuteNonQuery();
                    cn.Close();
                }
            }
        }
        /// <summary>
        /// Takes the same arguments as Insertincommonmappingtable and binds them under the same
        /// parameter names. It sends them to the InsertMappedEmails stored procedure instead of an
        /// inline INSERT. What that procedure stores is decided by the procedure, not by this
        /// method.
        /// </summary>
        public void Insertincommonmappingtable1(string Userid, string cc, string tomail, string bcc, string subject, string htmlbody, string frommail, string maildate, string msgnum, string textbody, string foldername, string mappingtype, string vendorname, string vendortag, string recordid)
        {
            string conns = ConfigurationManager.ConnectionStrings["MappedEmails"].ConnectionString;

            using (SqlConnection cn = new SqlConnection(conns))
            {
                using (SqlCommand cmd = new SqlCommand("InsertMappedEmails"))
                {
                    cmd.Connection = cn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@UserID", Userid);
                    cmd.Parameters.AddWithValue("@CC", cc);
                    cmd.Parameters.AddWithValue("@To", tomail);
                    cmd.Parameters.AddWithValue("@BCC", bcc);
                    cmd.Parameters.AddWithValue("@subject", subject);
                    cmd.Parameters.AddWithValue("@htmlbody", htmlbody);
                    cmd.Parameters.AddWithValue("@From", frommail);
                    cmd.Parameters.AddWithValue("@Maildate", maildate);
                    cmd.Parameters.AddWithValue("@Msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@TextBody", textbody);
                    cmd.Parameters.AddWithValue("@Mailfoldername", foldername);
                    cmd.Parameters.AddWithValue("@Vendorname", vendorname);
                    cmd.Parameters.AddWithValue("@Vendortag", vendortag);
                    cmd.Parameters.AddWithValue("@RecordID", recordid);
                    cmd.Parameters.AddWithValue("@MappingType", mappingtype);
                    cn.Open();
                    cmd.ExecuteNonQuery();
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Registers every distinct FolderPath found in the given CLOUD2 mail table in
        /// MailFolderPath for one user, with IsActive set to 1. Folders the user already has are
        /// skipped by the NOT IN subquery, so calling the method again with no new folders adds no
        /// rows.
        /// </summary>
        public void InsertFolders(string Tablename,string Userid)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            string Updateqry = "";

            // The subquery is filtered to the same @userid. A folder that is already registered
            // for another user is still added for this user.
            Updateqry = "insert into MailFolderPath(FolderPath,Userid,IsActive) select distinct(FolderPath),@userid,1 from " + QuoteTableName(Tablename) + " where FolderPath not in (select folderpath from MailFolderPath where userid=@userid)";

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd1 = new SqlCommand(Updateqry))
                {
                    cmd1.Connection = PrirelioConn;
                    cmd1.CommandType = CommandType.Text;
                    cmd1.Parameters.AddWithValue("@userid", Userid);

                    PrirelioConn.Open();
                    cmd1.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }

        /// <summary>
        /// Saves a draft in the "Drafts" folder of a CLOUD2 mail table. A msgnum of "0" means a new
        /// draft, and any other value updates the draft that has that msgnum. BodyText is written
        /// to both the HTML and the text body columns. The method returns 1 whenever it finishes
        /// without an exception, including when the update matches no row.
        /// </summary>
        public int Insert_UpdateDraftmail(string msgnum,string Tablename,string Tomail,string CCmail,string BCCmail,string Subject,string BodyText)
        {
            int res = 0;
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            string Updateqry = "";

            // The test is an exact string comparison, so a value such as "00" or " 0" takes the
            // update branch.
            if (msgnum == "0")
            {
                int cnt = 0;
                // A new draft's number is allocated as the highest msgnum already in Drafts plus
                // one. ISNULL turns an empty Drafts folder into 0, so the first draft gets 1. When
                // the highest existing number is 7, the new draft gets 8.
                Updateqry = "select isnull(Max(msgnum),0) as Msgnum from " + QuoteTableName(Tablename) + " where folderpath=@folderpath";
                DataTable dtdata = new DataTable();
                using (SqlConnection PrirelioConn = new SqlConnection(connstr))
                {
                    try
                    {
                        using (SqlCommand cmd = new SqlCommand(Updateqry))
                        {
                            cmd.Connection = PrirelioConn;
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@folderpath", "Drafts");
                            cmd.CommandTimeout = 0;

                            using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                            {
                                ad1.Fill(dtdata);
                            }
                        }
                        // An aggregate with no GROUP BY always yields exactly one row, so Rows[0]
                        // is present whenever the query succeeds.
                        int.TryParse(dtdata.Rows[0]["Msgnum"].ToString(), out cnt);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    PrirelioConn.Close();
                }
                cnt = cnt + 1;

                // The insert runs on a second connection, after the first one has closed. maildate
                // and createdon both get the same "now" format, and Isactive is bound as 1.
                Updateqry = "insert into " + QuoteTableName(Tablename) + "(Tomail,CC,BCC,subject,HTMLBODY,maildate,textbody,msgnum,createdon,Isactive,folderpath) " +
                "values(@Tomail,@CC,@BCC,@subject,@HTMLBODY,@maildate,@textbody,@msgnum,@createdon,@Isactive,@folderpath)";

                using (SqlConnection PrirelioConn = new SqlConnection(connstr))
                {
                    using (SqlCommand cmd1 = new SqlCommand(Updateqry))
                    {
                        cmd1.Connection = PrirelioConn;
                        cmd1.CommandType = CommandType.Text;
                        cmd1.Parameters.AddWithValue("@Tomail", Tomail);
                        cmd1.Parameters.AddWithValue("@CC", CCmail);
                        cmd1.Parameters.AddWithValue("@BCC", BCCmail);
                        cmd1.Parameters.AddWithValue("@HTMLBODY", BodyText);
                        cmd1.Parameters.AddWithValue("@maildate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd1.Parameters.AddWithValue("@textbody", BodyText);
                        // Here msgnum is bound as the computed int. The update branch binds the
                        // caller's string instead.
                        cmd1.Parameters.AddWithValue("@msgnum", cnt);
                        cmd1.Parameters.AddWithValue("@createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd1.Parameters.AddWithValue("@Isactive", 1);
                        cmd1.Parameters.AddWithValue("@subject", Subject);
                        cmd1.Parameters.AddWithValue("@folderpath", "Drafts");
                        PrirelioConn.Open();
                        cmd1.ExecuteNonQuery();
                        PrirelioConn.Close();
                    }
                }
                res= 1;
            }
            else
            {
                // The update overwrites the recipients, subject and both bodies, and it also
                // resets maildate and createdon to the current time. As a result, createdon
                // records the time of the last save, not the time of first creation.
                Updateqry = "Update " + QuoteTableName(Tablename) + " set Tomail=@Tomail,CC=@CC,BCC=@BCC,subject=@subject,HTMLBODY=@HTMLBODY,maildate=@maildate,textbody=@textbody,createdon=@createdon,Isactive=@Isactive where msgnum=@msgnum and folderpath=@folderpath";

                using (SqlConnection PrirelioConn = new SqlConnection(connstr))
                {
                    using (SqlCommand cmd1 = new SqlCommand(Updateqry))
                    {
                        cmd1.Connection = PrirelioConn;
                        cmd1.CommandType = CommandType.Text;
                        cmd1.Parameters.AddWithValue("@Tomail", Tomail);
                        cmd1.Parameters.AddWithValue("@CC", CCmail);
                        cmd1.Parameters.AddWithValue("@BCC", BCCmail);
                        cmd1.Parameters.AddWithValue("@HTMLBODY", BodyText);
                        cmd1.Parameters.AddWithValue("@maildate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd1.Parameters.AddWithValue("@textbody", BodyText);
                        cmd1.Parameters.AddWithValue("@msgnum", msgnum);
                        cmd1.Parameters.AddWithValue("@createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cmd1.Parameters.AddWithValue("@Isactive", 1);
                        cmd1.Parameters.AddWithValue("@subject", Subject);
                        cmd1.Parameters.AddWithValue("@folderpath", "Drafts");
                        PrirelioConn.Open();
                        cmd1.ExecuteNonQuery();
                        PrirelioConn.Close();
                    }
                }
                res = 1;
            }
            return res;
        }
        /// <summary>
        /// Deletes the row with the given msgnum, but only from the "Drafts" folder of the given
        /// CLOUD2 table. Messages with the same number in other folders are left alone. A number
        /// with no draft deletes nothing and raises no error.
        /// </summary>
        public void RemoveDraft(string Tablename, string msgnum)
        {

            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            string Updateqry = "";

              Updateqry = "delete from " + QuoteTableName(Tablename) + " where msgnum=@msgnum and folderpath=@folderpath";

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd1 = new SqlCommand(Updateqry))
                {
                    cmd1.Connection = PrirelioConn;
                    cmd1.CommandType = CommandType.Text;
                    cmd1.Parameters.AddWithValue("@msgnum", msgnum);
                    cmd1.Parameters.AddWithValue("@folderpath", "Drafts");
                    PrirelioConn.Open();
                    cmd1.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
           
        }
        /// <summary>
        /// Calls the Getmailsync stored procedure on the common UI database with an email id and
        /// the current time, and returns the integer in "Cnt" from the first row. Every failure
        /// returns 0, including a connection error, a procedure error, an empty result or a
        /// non-numeric value, so 0 alone cannot tell failure apart from a true zero.
        /// </summary>
        public int Getmailsync(string EmailID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            int Cnt = 0;
            DataTable dtdata = new DataTable();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                try
                {

                    // The connection is passed to the constructor and then assigned again on the
                    // next line. Both point to the same connection.
                    using (SqlCommand cmd = new SqlCommand("Getmailsync", PrirelioConn))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@EmailID", EmailID);
                        cmd.Parameters.AddWithValue("@UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        SqlDataAdapter sda = new SqlDataAdapter(cmd);
                        sda.Fill(dtdata);
                        PrirelioConn.Close();
                    }
                    int.TryParse(dtdata.Rows[0]["Cnt"].ToString(), out Cnt);
                }
                catch (Exception)
                {
                    PrirelioConn.Close();
                }
            }
            return Cnt;
        }
        /// <summary>
        /// Runs the GetTaggingAPI stored procedure on CLOUD2 with no parameters. The DataSet holds
        /// one DataTable for each result set, named Table, Table1 and so on in order. Errors reach
        /// the caller.
        /// </summary>
        public DataSet GetTaggingAPI()
        {
            DataSet ds = new DataSet();

            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("GetTaggingAPI"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandTimeout = 0;

                    using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                    {
                        ad1.Fill(ds);                        
                    }                   
                }
                PrirelioConn.Close();
            }
            return ds;
        }
        public void InsertTransferMail(string Sender, string Recemail, string msgnum, string fromemail, string tomail, string CC, string BCC, string Subject, string Htmlbody,string Textbody,string MailDate,
            string priority,string EndTime,string Transferby,string Foldername,string TaskID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("InsertTransferMail"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@SenderID", Sender);
                    cmd.Parameters.AddWithValue("@RecEmail", Recemail);
                    cmd.Parameters.AddWithValue("@FromMail", fromemail);
                    cmd.Parameters.AddWithValue("@Tomail", tomail);
                    cmd.Parameters.AddWithValue("@CC", CC);
                    cmd.Parameters.AddWithValue("@BCC", BCC);
                    cmd.Parameters.AddWithValue("@Subject", Subject);
                    cmd.Parameters.AddWithValue("@HTMLBody", Htmlbody);
                    cmd.Parameters.AddWithValue("@MailDate", MailDate);
                    cmd.Parameters.AddWithValue("@TransferTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@TextBody", Textbody);
                    cmd.Parameters.AddWithValue("@Priority", priority);
                    cmd.Parameters.AddWithValue("@EndTime", EndTime);
                    cmd.Parameters.AddWithValue("@TransferBy", Transferby);
                    cmd.Parameters.AddWithValue("@FolderName", Foldername);
                    cmd.Parameters.AddWithValue("@TaskID", TaskID);
                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }

        /// <summary>
        /// Records one attachment of a transferred message through the InsertTransferMailFiles
        /// stored procedure. Each file needs its own call. Sharing msgnum, Sender, Recemail and
        /// TaskID with the InsertTransferMail call links the file rows to the message. FileSize is
        /// passed as text, exactly as the caller gives it.
        /// </summary>
        public void InsertTransferMail_Files(string Sender,string Recemail, string msgnum,string Transferby, string Foldername, string Filename,string FilePath,string FileSize,string TaskID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("InsertTransferMailFiles"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@SenderID", Sender);
                    cmd.Parameters.AddWithValue("@RecEmail", Recemail);
                    cmd.Parameters.AddWithValue("@FolderName", Foldername);
                    cmd.Parameters.AddWithValue("@Filename",Filename);
                    cmd.Parameters.AddWithValue("@FilePath", FilePath);
                    cmd.Parameters.AddWithValue("@FileSize", FileSize);
                    cmd.Parameters.AddWithValue("@Transferdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@TransferBy", Transferby);
                    cmd.Parameters.AddWithValue("@TaskID", TaskID);
                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }
        public void InsertTranferCommentsLogs(string Sender, string TransferComments, string TaskID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("InsertTranferComments"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", Sender);
                    cmd.Parameters.AddWithValue("@Comments", TransferComments);
                    cmd.Parameters.AddWithValue("@TaskID", TaskID);
                    cmd.Parameters.AddWithValue("@CommentDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }
        /// <summary>
        /// Writes TaskID into the mail row keyed by msgnum and FolderPath in the given CLOUD2
        /// table. A key that matches nothing changes no row and raises no error.
        /// </summary>
        public void UpdateTaskIDinMail(string TableName,string msgnum,string foldername,string TaskID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            string Qry = "";
             Qry = "Update " + QuoteTableName(TableName) + " set TaskID=@TaskID where msgnum=@msgnum and FolderPath=@FolderPath";
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand(Qry))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@FolderPath", foldername);
                    cmd.Parameters.AddWithValue("@TaskID", TaskID);
                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }

        /// <summary>
        /// Makes a possibly dotted table name into a bracket-quoted identifier, so it can be joined
        /// into SQL text. The name is split on each '.', each part is trimmed, and each part is
        /// wrapped in brackets with any ']' doubled. For example, "dbo.Mails" becomes
        /// "[dbo].[Mails]". A null or empty name is returned unchanged, so the built SQL then has
        /// no table name and the server rejects it.
        /// </summary>
        private static string QuoteTableName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            return string.Join(".", name.Split('.').Select(part =>
            {
                string p = part.Trim();
                // A part that is already bracketed has one outer pair removed and its doubled "]]"
                // undone, so it is not wrapped twice. For example, "[My]]Tab]" becomes My]Tab and
                // then "[My]]Tab]" again. The length check stops a lone "[" from being treated as
                // a pair.
                if (p.Length >= 2 && p.StartsWith("[") && p.EndsWith("]"))
                    p = p.Substring(1, p.Length - 2).Replace("]]", "]");
                return "[" + p.Replace("]", "]]") + "]";
            }));
        }

        /// <summary>
        /// Runs the GetNotifications stored procedure on the common UI database for one user,
        /// passing today's local date as "yyyy-MM-dd". It returns one table per result set. On any
        /// failure the exception is dropped and the DataSet comes back empty or partly filled.
        /// </summary>
        public DataSet GetNotifications(string UserID)
        {

            string connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet dtdata = new DataSet();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("GetNotifications"))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@UserID", UserID);
                        cmd.Parameters.AddWithValue("@Today", DateTime.Now.ToString("yyyy-MM-dd"));
                        using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                        {
                            ad1.Fill(dtdata);
                        }
                    }
                }
                catch (Exception)
                {
                }
                PrirelioConn.Close();
            }
            return dtdata;
        }

        /// <summary>
        /// Runs the CalcNotification stored procedure on the InsuranceCon database with today's
        /// date and no user filter. Like GetNotifications, it drops any exception and returns
        /// whatever the DataSet holds.
        /// </summary>
        public DataSet CalcNotification()
        {

            string connstr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet dtdata = new DataSet();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                try
                {

                    using (SqlCommand cmd = new SqlCommand("CalcNotification"))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Today", DateTime.Now.ToString("yyyy-MM-dd"));
                        using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                        {
                            ad1.Fill(dtdata);
                        }
                    }
                }
                catch (Exception)
                {
                }
                PrirelioConn.Close();
            }            

            return dtdata;
        }

        public void InsertNotifications(string UserID, string NotificationType, string Category, int cnt)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;            
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("InsertNotifications"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@NotificationType", NotificationType);
                    cmd.Parameters.AddWithValue("@Category", Category);
                    cmd.Parameters.AddWithValue("@cnt", cnt);
                    // DateTime.Hour is an int from 0 to 23 and is bound as a number, not as text.
                    cmd.Parameters.AddWithValue("@RecieveHours", DateTime.Now.Hour);
                    cmd.Parameters.AddWithValue("@RecieveDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@TodayDate", DateTime.Now.ToString("yyyy-MM-dd"));

                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
           
        }
        /// <summary>
        /// Returns the result sets of the PriorityListProc stored procedure for a priority name
        /// from the common UI database. On failure it returns an empty DataSet.
        /// </summary>
        public DataSet PriorityList(string Priorname)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            DataSet ds = new DataSet();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("PriorityListProc"))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Priorname", Priorname);                        
                        using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                        {
                            ad1.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                PrirelioConn.Close();
            }
            return ds;
        }

        /// <summary>
        /// Updates one transferred message's status and priority through the UpdateTransferMail
        /// stored procedure on CLOUD2, stamped with the current local time. Errors reach the
        /// caller.
        /// </summary>
        public void UpdateTransferMail(string Msgnum, string EmailID,string Status,string Priority,string UserID)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                using (SqlCommand cmd = new SqlCommand("UpdateTransferMail"))
                {
                    cmd.Connection = PrirelioConn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@EmailID", EmailID);
                    cmd.Parameters.AddWithValue("@Msgnum",Msgnum);
                    cmd.Parameters.AddWithValue("@Status", Status);
                    cmd.Parameters.AddWithValue("@Priority", Priority);
                    cmd.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@UserID", UserID);

                    PrirelioConn.Open();
                    cmd.ExecuteNonQuery();
                    PrirelioConn.Close();
                }
            }
        }
        
        /// <summary>
        /// Same pattern as PriorityList, but it runs PriorityListStafwise on CLOUD2, filtered by
        /// user id. Any failure also returns an empty or partly filled DataSet.
        /// </summary>
        public DataSet PriorityListStafwise(string Userid)
        {
            string connstr = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            DataSet ds = new DataSet();
            using (SqlConnection PrirelioConn = new SqlConnection(connstr))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand("PriorityListStafwise"))
                    {
                        cmd.Connection = PrirelioConn;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@Userid", Userid);
                        using (SqlDataAdapter ad1 = new SqlDataAdapter(cmd))
                        {
                            ad1.Fill(ds);
                        }
                    }
                }
                catch (Exception)
                {
                }
                PrirelioConn.Close();
            }
            return ds;
        }
    }
}
