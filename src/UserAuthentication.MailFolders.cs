/*
 * Reads and updates mail folders, messages, staff lists and the panel, module and menu setup in
 * SQL Server. Each public method looks up a named connection string, opens its own SqlConnection
 * and runs one or two commands, either a stored procedure or a text query, then returns a
 * DataTable, a DataSet or nothing. Calls share no state, so they can run in any order. Methods
 * that take a table name pass it through SanitizeTableName and splice it into the SQL text, with
 * attachments in a sibling table named with "_files" appended. Every other input travels as a
 * SqlParameter.
 */
using AdminPanelAPI.Models;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Keeps only word characters and the symbols @ # $ . [ ] and removes everything else,
        /// including spaces, quotes, semicolons and dashes. For example "dbo.[Inbox 7]; --x"
        /// becomes "dbo.[Inbox7]x". A null name becomes "", which leaves a query like "from  IBOX"
        /// that SQL Server rejects when the command runs.
        /// </summary>
        private static string SanitizeTableName(string tableName)
        {
            return Regex.Replace(tableName ?? "", @"[^\w@#$.\[\]]", "");
        }

        /// <summary>
        /// Runs GetEmailFolderList for the user and returns its first result set as one table.
        /// </summary>
        public DataTable GetemailFoldername(string userid)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetEmailFolderList", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    // Fill opens the closed connection and closes it again afterwards, which is
                    // why no explicit Open appears in the read methods.
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }
        /// <summary>
        /// Returns a DataSet with two tables. Table 0 holds the message rows for one folder and
        /// message number in Tablename, newest first. Table 1 holds that message's attachment rows
        /// from Tablename + "_files".
        /// </summary>
        public DataSet GetMessageDetails(string userid, string FolderName, string msgnum, string Tablename)
        {
            Tablename = SanitizeTableName(Tablename);
            DataTable dtResult = new DataTable();
            DataTable dtResult2 = new DataTable();
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet dsResult = new DataSet();
            dsResult.Reset();
            // HTMLBODY_BIN is expanded with DECOMPRESS and converted to NVARCHAR(MAX), so callers
            // get readable HTML in the HTMLBODY column. Columns are aliased to names that
            // GetMessageDetailsTransfer also returns, such as FolderName, RecieveDate and TaskID.
            // A null TaskID comes back as ''.
            string SQry = "select IBOX.MSGNUM,IBOX.SUBJECT,IBOX.ToMail,IBOX.cc,IBOX.bcc,IBOX.FROMMAIL,IBOX.TEXTBODY,IBOX.FolderPath as FolderName,IBOX.MAILDATE as RecieveDate,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY,IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime from " + Tablename + " IBOX where IBOX.FolderPath=@FolderName and IBOX.msgnum=@msgnum order by IBOX.MAILDATE desc";
            // ADO.NET does not send a parameter whose Value is null, so the query would fail for a
            // missing @msgnum. Replacing null with "" lets the query run; it then matches only
            // rows whose MSGNUM is the empty string. This runs after SQry is built, which is
            // harmless because the number travels as a parameter and is not part of the text.
            if (msgnum == null) msgnum = "";
            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                    cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            // The message table is added before the attachment query, so the caller can rely on
            // index 0 being messages and index 1 being attachments.
            dsResult.Tables.Add(dtResult);
            //------------Attachment-------------
            SQry = "select filename, FILEPATH,FileSize from " + Tablename + "_files where msgnum = @msgnum and FolderPath = @FolderName";
            // A second connection reads attachments from the sibling table, matched on the same
            // message number and folder path. For example, Tablename "Inbox_u1" reads
            // "Inbox_u1_files".
            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                    cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult2);
                }
                connection.Close();
            }
            dsResult.Tables.Add(dtResult2);


            return dsResult;
        }
        /// <summary>
        /// Works in two modes chosen by GroupNum. When GroupNum is empty, it returns one message,
        /// matched by number and folder. Otherwise it returns every message sharing that group
        /// number, capped at the 100 newest by MAILDATE. Table 0 holds the messages and table 1
        /// holds their attachments.
        /// </summary>
        public DataSet GetMessageDetailsConversation(string userid, string FolderName, string msgnum, string Subject, string GroupNum = "", string Tabname = "")
        {
            Tabname = SanitizeTableName(Tabname);
            string SQry = "";
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet dsResult = new DataSet();
            dsResult.Reset();
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            // Only an exact empty string selects the single-message query. Any other value,
            // including whitespace, switches to the group query, which ignores msgnum and
            // FolderName.
            if (GroupNum == "")
                SQry = "select top(100) IBOX.MSGNUM,IBOX.SUBJECT,IBOX.ToMail,IBOX.cc,IBOX.bcc,IBOX.FROMMAIL,IBOX.TEXTBODY,IBOX.FolderPath as FolderName,IBOX.MAILDATE as RecieveDate,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY,IBOX.VendorName,IBOX.VendorTag,IBOX.MappingType from " + Tabname + " IBOX  where IBOX.msgnum=@msgnum and folderpath=@foldername  order by IBOX.MAILDATE desc";
            else
                SQry = "select top(100) IBOX.MSGNUM,IBOX.SUBJECT,IBOX.ToMail,IBOX.cc,IBOX.bcc,IBOX.FROMMAIL,IBOX.TEXTBODY,IBOX.FolderPath as FolderName,IBOX.MAILDATE as RecieveDate,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY,IBOX.VendorName,IBOX.VendorTag,IBOX.MappingType from " + Tabname + " IBOX where IBOX.groupnum=@groupnum  order by IBOX.MAILDATE desc";

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(SQry, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        // All three parameters are added whichever query was chosen. SQL Server
                        // accepts the unused ones because they are only declared, never
                        // referenced.
                        cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                        cmd.Parameters.Add(new SqlParameter("@groupnum", GroupNum));
                        cmd.Parameters.Add(new SqlParameter("@foldername", FolderName));
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        adapter.Fill(dtResult);
                    }
                }
                catch (Exception e)
                {
                    // A failure in the message query propagates to the caller unchanged, so no
                    // partial DataSet is returned.
                    throw;
                }
                connection.Close();
            }
            dsResult.Tables.Add(dtResult);

            // The attachment query follows the same mode. In group mode it joins the "_files"
            // table to the message table on MSGNUM and FolderPath. It therefore returns
            // attachments for every message in the group, without the 100-row cap used above.
            DataTable dtResult2 = new DataTable();
            dtResult2.Reset();
            //------------Attachment-------------
            if (GroupNum == "")
                SQry = "select MSGNUM, filename,FILEPATH from " + Tabname + "_files where MSGNUM =@msgnum and FolderPath=@FolderPath";
            else
                SQry = "select FILES.MSGNUM, FILES.filename,FILES.FILEPATH from " + Tabname + "_files FILES, " + Tabname + " IBOX where FILES.MSGNUM=IBOX.MSGNUM and FILES.FolderPath=IBOX.FolderPath and IBOX.GroupNum =@groupnum";

            // An exception while reading attachments is caught and dropped. The DataSet still
            // gains its second table, which may then be empty or partly filled.
            using (SqlConnection connection = new SqlConnection(myDB))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(SQry, connection))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                        cmd.Parameters.Add(new SqlParameter("@groupnum", GroupNum));
                        cmd.Parameters.Add(new SqlParameter("@FolderPath", FolderName));
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        adapter.Fill(dtResult2);
                    }
                }
                catch (Exception e)
                {
                }
                connection.Close();
            }
            dsResult.Tables.Add(dtResult2);
            return dsResult;
        }

        /// <summary>
        /// Reads a transferred email from the fixed TransferEmails table rather than a mail table.
        /// The msgnum argument is matched against TaskID, FolderName is compared with the Priority
        /// column, and the user must be either the receiver or the sender. It returns messages in
        /// table 0 and attachments in table 1, like GetMessageDetails.
        /// </summary>
        public DataSet GetMessageDetailsTransfer(string userid, string FolderName, string msgnum)
        {
            DataTable dtResult = new DataTable();
            DataTable dtResult2 = new DataTable();
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet dsResult = new DataSet();
            dsResult.Reset();
            // Columns are renamed to the mail-detail shape: TaskID as Msgnum, RecEmail as ToMail,
            // SenderID as FROMMAIL and TransferTime as RecieveDate. The vendor and mapping columns
            // are empty strings. TaskID and TransferTime also appear under their own names, so
            // callers can read either name.
            string SQry = "select TaskID as Msgnum,SUBJECT,RecEmail as ToMail,CC,BCC,SenderID as FROMMAIL,TEXTBODY,Priority as FolderName,TransferTime as RecieveDate,HTMLBODY,'' as VendorName,'' as VendorTag,'' as mappingType,EndTime,TaskID,TransferTime from TransferEmails where TaskID=@msgnum and (RecEmail=@userid or senderid=@userid) and Priority=@FolderName";
            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                    cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            dsResult.Tables.Add(dtResult);
            //------------Attachment-------------
            SQry = "select filename, FILEPATH,FileSize from TransferEmail_Files where TaskID=@msgnum and (RecEmail=@userid or senderid=@userid)";
            // Attachments come from TransferEmail_Files, matched by task id and by the user as
            // receiver or sender. No folder or priority filter applies here.
            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                    cmd.Parameters.Add(new SqlParameter("@msgnum", msgnum));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult2);
                }
                connection.Close();
            }
            dsResult.Tables.Add(dtResult2);
            return dsResult;
        }
        /// <summary>
        /// Turns the filter request into parameters for GetFilterMailData. Dates are normalised to
        /// "yyyy-MM-dd" text, and the other filter fields pass through as given.
        /// </summary>
        public DataTable GetFilterMailData(string userid, FilterReq filterReq)
        {

            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();
            // "1900-01-01" is sent when a date is not supplied, so the procedure always receives
            // both date parameters.
            string StartDate = "1900-01-01";
            string EndDate = "1900-01-01";
            // Only strings longer than one character are parsed, so "" or a single character keeps
            // the default. A null StartDate or EndDate throws NullReferenceException on Length.
            // Text that DateTime.Parse cannot read in the current culture throws FormatException.
            // The time part is discarded by the format.
            if (filterReq.StartDate.Length > 1)
                StartDate = DateTime.Parse(filterReq.StartDate).ToString("yyyy-MM-dd");

            if (filterReq.EndDate.Length > 1)
                EndDate = DateTime.Parse(filterReq.EndDate).ToString("yyyy-MM-dd");

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetFilterMailData", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@StartDate", StartDate));
                    cmd.Parameters.Add(new SqlParameter("@EndDate", EndDate));
                    cmd.Parameters.Add(new SqlParameter("@SearchByFrom", filterReq.SearchByFrom));
                    cmd.Parameters.Add(new SqlParameter("@SearchByTo_CC", filterReq.SearchByTo_CC));
                    cmd.Parameters.Add(new SqlParameter("@SearchSubject", filterReq.SearchSubject));
                    cmd.Parameters.Add(new SqlParameter("@SearchWords", filterReq.SearchWords));
                    cmd.Parameters.Add(new SqlParameter("@HasAttachment", filterReq.HasAttachment));
                    cmd.Parameters.Add(new SqlParameter("@AttachmentSize", filterReq.AttachmentSize));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }
        /// <summary>
        /// Passes the keyword to GetAutoFillData and returns its first result set.
        /// </summary>
        public DataTable GetAutoFillData(string userid, string SearchKeyWord)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetAutoFillData", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@SearchKeyWord", SearchKeyWord));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }
        /// <summary>
        /// Does not remove rows. It moves one message into a deleted folder by rewriting FolderPath
        /// where the current folder and MSGNUM both match. If nothing matches, nothing changes and
        /// no error is raised.
        /// </summary>
        public void DelMail(string userid, string msgnum, string MailFolderName, string Tabname)
        {
            Tabname = SanitizeTableName(Tabname);
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            string SQry = "";


            // The target folder depends on the upper-cased user id. If it contains the fixed text
            // in the check, messages go to '[Gmail]/Trash'; otherwise they go to 'Deleted Items'.
            // A null userid throws NullReferenceException before any SQL runs.
            if (userid.ToUpper().Contains("DRARAREL"))
                SQry = "update " + Tabname + " set FolderPath='[Gmail]/Trash' where  FolderPath=@MailFolderName and MSGNUM=@msgnum";
            else
                SQry = "update " + Tabname + " set FolderPath='Deleted Items' where  FolderPath=@MailFolderName and MSGNUM=@msgnum";

            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@msgnum", msgnum);      
                    cmd.Parameters.AddWithValue("@MailFolderName", MailFolderName);
                    // ExecuteNonQuery does not open the connection itself, unlike Fill, so Open
                    // must come first.
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }              
            }
        }
        /// <summary>
        /// Hands the user, message number and folder to InsertSentMail and returns nothing.
        /// </summary>
        public void InsertSentMail(string userid, string msgnum, string MailFolderName)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("InsertSentMail"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@MailFolderName", MailFolderName);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Creates a folder through CreateMailFolder.
        /// </summary>
        public void CreateMailFolder(string userid, string MailFolderName)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("CreateMailFolder"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@MailFolderName", MailFolderName);                    
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Renames a folder in two steps on separate connections. First the MoveMailFolder
        /// procedure runs, then an update rewrites FolderPath on every message in Tabname whose
        /// path equals oldfolderpath. The steps share no transaction, so if the second fails, the
        /// first one's change stays in place.
        /// </summary>
        public void MoveMailFolder(string userid, string oldfolderpath, string newfolderpath, string Tabname)
        {
            Tabname = SanitizeTableName(Tabname);
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            // The match is exact equality, so only messages directly in the folder move. For
            // example, renaming "Old" to "New" leaves "Old/Sub" unchanged.
            string SQry = "update " + Tabname + " set FolderPath=@newfolderpath where FolderPath=@oldfolderpath";
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("MoveMailFolder"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@oldfolderpath", oldfolderpath);
                    cmd.Parameters.AddWithValue("@newfolderpath", newfolderpath);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@oldfolderpath", oldfolderpath);
                    cmd.Parameters.AddWithValue("@newfolderpath", newfolderpath);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Deletes a folder in two steps. First the DeleteMailFolder procedure runs. Then every
        /// message with IsActive = 1 still in that folder is moved to a trash folder, chosen by the
        /// user-id test. Messages with another IsActive value keep the old folder path.
        /// </summary>
        public void DeleteMailFolder(string userid, string MailFolderName, string Tabname)
        {
            Tabname = SanitizeTableName(Tabname);
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            string SQry = "";
            // Users whose upper-cased id contains the fixed text get 'Trash'; everyone else gets
            // 'Deleted Items'.
            if (userid.ToUpper().Contains("DRARARELS"))
                SQry = "UPDATE " + Tabname + " SET FolderPath='Trash' where  FolderPath=@MailFolderName and IsActive=1";
            else
                SQry = "UPDATE " + Tabname + " SET FolderPath='Deleted Items' where  FolderPath=@MailFolderName and IsActive=1";
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("DeleteMailFolder"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@MailFolderName", MailFolderName);                 
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@MailFolderName", MailFolderName);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Moves one message from one folder to another by rewriting its FolderPath. The row must
        /// match both msgnum and the source folder.
        /// </summary>
        public void Shiftmail(string userid, string msgnum, string OlderFoldername, string Newfoldername, string Tablename)
        {
            // For user ids containing the fixed text, a source folder whose name contains "DELETED
            // ITEMS" in any case is rewritten to '[Gmail]/Trash', which is where DelMail puts such
            // users' messages. For example, "Deleted Items" becomes '[Gmail]/Trash'. A null userid
            // or OlderFoldername throws here.
            if (userid.ToUpper().Contains("DRARARELS") && OlderFoldername.ToUpper().Contains("DELETED ITEMS"))
            {
                OlderFoldername = "[Gmail]/Trash";
            }

            Tablename = SanitizeTableName(Tablename);
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            string SQry = "";
            SQry = "update " + Tablename + " set FolderPath=@Newfoldername where  FolderPath=@OlderFoldername and MSGNUM=@msgnum";

            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand(SQry))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@msgnum", msgnum);
                    cmd.Parameters.AddWithValue("@OlderFoldername", OlderFoldername);
                    cmd.Parameters.AddWithValue("@Newfoldername", Newfoldername);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Uses the InsuranceCon connection. Filling a DataSet makes every result set returned by
        /// GetStaffListAPI a separate table, named Table, Table1 and so on.
        /// </summary>
        public DataSet GetUserList(string userid)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet dsResult = new DataSet();
            dsResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetStaffListAPI", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dsResult);
                }
                connection.Close();
            }
            return dsResult;
        }

        /// <summary>
        /// Fill into a DataTable keeps only the first result set that GetAssignedStaff returns for
        /// the user and lead type.
        /// </summary>
        public DataTable GetAutoAssignedstaff(string userid,string Leadtype)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetAssignedStaff", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@LeadType", Leadtype));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }


        /// <summary>
        /// Reads from the CommonDB_For_UI connection, as do the module, panel and menu methods
        /// below.
        /// </summary>
        public DataTable GetModules(string userid)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetModules", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Userid", userid));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }


        /// <summary>
        /// Returns the first result set of GetModulesDetails for one module id, passed as text.
        /// </summary>
        public DataTable GetModulesDetails(string userid, string Moduleid)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetModulesDetails", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@Moduleid", Moduleid));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }

        /// <summary>
        /// Sends every module field to Add_UpdateModuleDetails, with PanelID and the Seo fields
        /// included.
        /// </summary>
        public void Add_UpdateModuleDetails(string userid, int ModuleID, bool DisplayTabular, string IDPrefix, string IDTypeSearch, bool IsActive, bool IsIDGenerate, int MenuID, string ModuleName, string SeoCharset, string SeoContentType, string SeoCopyRight, string SeoMetaDescription, string SeoMetaKeywords, string SeoPageTitle, string SeoRobots, string SeoViewPort, int PanelID, bool IsPhysicalPage, string PhysicalPagePath,bool IsForMail)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("Add_UpdateModuleDetails"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // AddWithValue infers each SQL type from the CLR value: bool becomes bit, int
                    // becomes int and string becomes nvarchar. A null string is not sent at all,
                    // which the procedure sees as a missing argument.
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@PanelID", PanelID);
                    cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                    cmd.Parameters.AddWithValue("@DisplayTabular", DisplayTabular);
                    cmd.Parameters.AddWithValue("@IDPrefix", IDPrefix);
                    cmd.Parameters.AddWithValue("@IDTypeSearch", IDTypeSearch);
                    cmd.Parameters.AddWithValue("@IsActive", IsActive);
                    cmd.Parameters.AddWithValue("@IsIDGenerate", IsIDGenerate);
                    cmd.Parameters.AddWithValue("@MenuID", MenuID);
                    cmd.Parameters.AddWithValue("@ModuleName", ModuleName);
                    cmd.Parameters.AddWithValue("@SeoCharset", SeoCharset);
                    cmd.Parameters.AddWithValue("@SeoContentType", SeoContentType);
                    cmd.Parameters.AddWithValue("@SeoCopyRight", SeoCopyRight);
                    cmd.Parameters.AddWithValue("@SeoMetaDescription", SeoMetaDescription);
                    cmd.Parameters.AddWithValue("@SeoMetaKeywords", SeoMetaKeywords);
                    cmd.Parameters.AddWithValue("@SeoPageTitle", SeoPageTitle);
                    cmd.Parameters.AddWithValue("@SeoRobots", SeoRobots);
                    cmd.Parameters.AddWithValue("@SeoViewPort", SeoViewPort);
                    // Createdon is local server time formatted as "yyyy-MM-dd HH:mm:ss" and passed
                    // as text, not as a DateTime, so the procedure converts it.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    cmd.Parameters.AddWithValue("@IsPhysicalPage", IsPhysicalPage);
                    cmd.Parameters.AddWithValue("@PhysicalPagePath", PhysicalPagePath);
                    cmd.Parameters.AddWithValue("@IsForMail", IsForMail);

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// Returns the first result set of GetPanelList for the user.
        /// </summary>
        public DataTable GetPanelList(string userid)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetPanelList", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Userid", userid));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }


        /// <summary>
        /// Sends the panel fields to Add_UpdatePanelList, with the same text-formatted local
        /// Createdon as the module update.
        /// </summary>
        public void Add_UpdatePanelList(string userid, int PanelID,string PanelName, bool IsActive, bool Vertical, string MainLogoURL)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection conn = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("Add_UpdatePanelList"))
                {
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@userid", userid);
                    cmd.Parameters.AddWithValue("@PanelID", PanelID);
                    cmd.Parameters.AddWithValue("@PanelName", PanelName);
                    cmd.Parameters.AddWithValue("@IsActive", IsActive);
                    cmd.Parameters.AddWithValue("@Vertical", Vertical);
                    cmd.Parameters.AddWithValue("@MainLogoURL", MainLogoURL);
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                    conn.Open();
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns the first result set of GetMainMenuList for one panel, with PanelID sent as an
        /// int parameter.
        /// </summary>
        public DataTable GetMainMenuList(string userid,int PanelID)
        {
            string userId = userid;
            string myDB = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dtResult = new DataTable();
            dtResult.Reset();

            using (SqlConnection connection = new SqlConnection(myDB))
            {
                using (SqlCommand cmd = new SqlCommand("GetMainMenuList", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@Userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@PanelID", PanelID));
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtResult);
                }
                connection.Close();
            }
            return dtResult;
        }

    }
}
