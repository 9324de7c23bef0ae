/*
 * Reads and writes mail, IP-location and UI-field data in SQL Server through ADO.NET. Each method
 * reads a connection string from configuration ("CommonDB_For_UI" or "CLOUD2") and opens its own
 * connection for each command, so no connection or state is shared between calls. The list methods
 * return a DataSet with two tables in a fixed order: first the requested page of rows, then a
 * one-row table with the total match count (CNT) and the page size (RecordsCount). The filter
 * methods build one WHERE suffix and append it to both the page query and the count query, and
 * bind the same named parameters to each command.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Configuration;

namespace AdminPanelAPI
{
    public partial class UserAuthentication : IDisposable
    {
        public void SaveIPinfo(Models.IpinfoReq ipinfo, string Userid)
        {
            string strConString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(strConString))
            {
                using (SqlCommand cmd = new SqlCommand("InsertIPInfo"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserID", Userid);
                    cmd.Parameters.AddWithValue("@Status", ipinfo.status);
                    cmd.Parameters.AddWithValue("@country", ipinfo.country);
                    cmd.Parameters.AddWithValue("@countrycode", ipinfo.countryCode);
                    cmd.Parameters.AddWithValue("@region", ipinfo.region);
                    cmd.Parameters.AddWithValue("@regionname", ipinfo.regionName);
                    cmd.Parameters.AddWithValue("@city", ipinfo.city);
                    cmd.Parameters.AddWithValue("@zip", ipinfo.zip);
                    cmd.Parameters.AddWithValue("@lat", ipinfo.lat);
                    cmd.Parameters.AddWithValue("@lng", ipinfo.lon);
                    cmd.Parameters.AddWithValue("@timezone", ipinfo.timezone);
                    cmd.Parameters.AddWithValue("@isp", ipinfo.isp);
                    cmd.Parameters.AddWithValue("@org", ipinfo.org);
                    // The @ prefix is needed because "as" is a C# keyword; the verbatim identifier
                    // reads the model's "as" member.
                    cmd.Parameters.AddWithValue("@asip", ipinfo.@as);
                    cmd.Parameters.AddWithValue("@IPaddress", ipinfo.query);
                    // The creation time is sent as a string of the server's local time in 24-hour
                    // "yyyy-MM-dd HH:mm:ss" form, not as a DateTime. SQL Server converts it to the
                    // procedure's parameter type.
                    cmd.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // The connection must be open before ExecuteNonQuery. The using block would
                    // close it even without the explicit Close.
                    con.Open();
                    cmd.ExecuteNonQuery();
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Runs the GetFieldsData stored procedure for one button ID. Every result set the
        /// procedure returns becomes its own table in the returned DataSet, in the order they were
        /// returned.
        /// </summary>
        public DataSet GetFieldsData(int buttonID)
        {
            DataSet dsAllTask = new DataSet();
            var _strConn = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            using (SqlConnection con = new SqlConnection(_strConn))
            {
                using (SqlCommand cmd = new SqlCommand("GetFieldsData"))
                {
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@ButtonID", buttonID);
                    // A timeout of 0 makes the command wait without limit instead of failing after
                    // the default 30 seconds.
                    cmd.CommandTimeout = 0;
                    // Fill opens the closed connection itself and closes it again afterwards, so
                    // this method never calls Open.
                    using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                    {
                        sda.Fill(dsAllTask);
                    }
                }
                con.Close();
            }
            return dsAllTask;
        }

        /// <summary>
        /// Returns one page of up to 25 active mails from the given folder in the given table,
        /// newest first, plus a count table. PageNumber is zero-based. When isstarmail is true,
        /// only starred mails are returned and counted.
        /// </summary>
        public DataSet GetEmailList(string userid, string FolderName, int PageNumber = 0, string Tablename = "", bool isstarmail = false)
        {
            DataTable objEmaildata = new DataTable();
            DataTable objrecords = new DataTable();
            string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet newDs = new DataSet();
            newDs.Reset();
            string s = "";
            // Sent-folder names are compared without regard to case by upper-casing both sides.
            // For these folders the query swaps the aliases, so the FROMMAIL column holds the
            // recipients and Tomail holds the sender.
            if (FolderName.ToUpper() == "[Gmail]/Sent Mail".ToUpper() || FolderName.ToUpper() == "Inbox/Sent".ToUpper() || FolderName.ToUpper() == "Sent Items".ToUpper())
            {
                // Tablename is placed into both the FROM clause and the join with the table of the
                // same name in the EmailHtml database. The left join on MSGNUM and FOLDERPATH
                // keeps mails that have no HTML row, and their HTMLBODY comes back null. The
                // constant columns such as Endtime and Priority give the rows the column names
                // that GetEmailListTransfer also returns.
                if (isstarmail)
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.TOMAIL as FROMMAIL,IBOX.FROMMAIL as Tomail,IBOX.cc,IBOX.bcc, ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred,ibox.TEXTBODY,HTML.HTMLBODY, IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime FROM " + Tablename + " ibox left join EmailHtml.dbo." + Tablename + " HTML on HTML.MSGNUM=ibox.MSGNUM and HTML.FOLDERPATH=ibox.FOLDERPATH where ibox.FolderPath=@FolderName and ibox.IsActive=1 and ibox.IsStarred=1 ORDER BY ibox.MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 25 ROWS ONLY";
                else
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.TOMAIL as FROMMAIL,IBOX.FROMMAIL as Tomail,IBOX.cc,IBOX.bcc, ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred,ibox.TEXTBODY,HTML.HTMLBODY, IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime FROM " + Tablename + " ibox left join EmailHtml.dbo." + Tablename + " HTML on HTML.MSGNUM=ibox.MSGNUM and HTML.FOLDERPATH=ibox.FOLDERPATH where ibox.FolderPath=@FolderName and ibox.IsActive=1 ORDER BY ibox.MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 25 ROWS ONLY";
            }
            else
            {
                // Non-sent folders use the stored FROMMAIL and Tomail columns without swapping
                // them. The starred and unstarred queries differ only in the IsStarred=1
                // condition.
                if (isstarmail)
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL as FROMMAIL,IBOX.Tomail ,IBOX.cc,IBOX.bcc,ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred,ibox.TEXTBODY,HTML.HTMLBODY, IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime FROM " + Tablename + " ibox left join EmailHtml.dbo." + Tablename + " HTML on HTML.MSGNUM=ibox.MSGNUM and HTML.FOLDERPATH=ibox.FOLDERPATH where ibox.FolderPath=@FolderName and ibox.IsActive=1 and ibox.IsStarred=1 ORDER BY ibox.MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 25 ROWS ONLY";
                else
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL as FROMMAIL,IBOX.Tomail ,IBOX.cc,IBOX.bcc,ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred,ibox.TEXTBODY,HTML.HTMLBODY, IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime FROM " + Tablename + " ibox left join EmailHtml.dbo." + Tablename + " HTML on HTML.MSGNUM=ibox.MSGNUM and HTML.FOLDERPATH=ibox.FOLDERPATH where ibox.FolderPath=@FolderName and ibox.IsActive=1 ORDER BY ibox.MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 25 ROWS ONLY";
            }

            using (SqlConnection con = new SqlConnection(strConString))
            {
                // If opening the connection or running the query throws, the exception is dropped.
                // objEmaildata then stays empty and the method still returns a DataSet.
                try
                {
                    using (SqlCommand cmd = new SqlCommand(s, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@userid", userid));
                        cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                        // The OFFSET is the zero-based page number times 25. For example, page 2
                        // skips 50 rows and fetches rows 51 to 75.
                        cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber * 25));
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objEmaildata);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }

            // The page table must be added before the count table, because the result is read by
            // position: table 0 holds the rows and table 1 holds the count.
            newDs.Tables.Add(objEmaildata);

            // The count applies the same folder, IsActive and optional starred conditions as the
            // page query, without OFFSET. For example, CNT 60 with RecordsCount 25 means three
            // pages (0 to 2).
            if (isstarmail)
                s = "SELECT COUNT(*) AS CNT,25 as RecordsCount FROM " + Tablename + " where FolderPath = @FolderName and IsActive = 1 and IsStarred=1";
            else
                s = "SELECT COUNT(*) AS CNT,25 as RecordsCount FROM " + Tablename + " where FolderPath = @FolderName and IsActive = 1";
            using (SqlConnection con = new SqlConnection(strConString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(s, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@userid", userid));
                        cmd.Parameters.Add(new SqlParameter("@FolderName", FolderName));
                        cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber * 10));
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objrecords);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }
            // The count table is added second. If the count query failed it is empty, and the
            // DataSet still has two tables.
            newDs.Tables.Add(objrecords);
            return newDs;
        }

        /// <summary>
        /// Lists TransferEmails rows where the user is either the recipient or the sender, that are
        /// active and that have exactly the given Priority, 25 per page, newest first. Priority is
        /// also returned as FolderName. With the default empty Priority, only rows whose Priority
        /// is an empty string match. This method has no catch blocks, so any SQL error is thrown to
        /// the caller.
        /// </summary>
        public DataSet GetEmailListTransfer(string userid, int PageNumber = 0,string Priority="")
        {
            DataTable objEmaildata = new DataTable();
            DataTable objrecords = new DataTable();
            string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet newDs = new DataSet();
            newDs.Reset();
            string s = "";
            s = "SELECT TaskID as MSGNUM,SUBJECT,RecEmail as ToMail,CC,BCC,SenderID as FROMMAIL,Priority as FolderName,TransferTime as RecieveDate,0 as Msgcnt,'' as Groupnum,ismailread as mailread,Endtime,Priority,status,UpdateBy,UpdateTime,0 as IsStarred,textbody,htmlbody,'' as VendorName,'' as VendorTag,'' as mappingType,EndTime,TaskID,TransferTime FROM TransferEmails where (recemail=@userid or SenderID=@userid) and IsActive=1 and Priority=@Priority  ORDER BY MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 25 ROWS ONLY";
            using (SqlConnection con = new SqlConnection(strConString))
            {
                using (SqlCommand cmd = new SqlCommand(s, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    // The offset is PageNumber × 25, the same paging as GetEmailList. For example,
                    // page 1 starts at row 26.
                    cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber*25));
                    cmd.Parameters.Add(new SqlParameter("@Priority", Priority));
                    SqlDataAdapter ds = new SqlDataAdapter(cmd);
                    ds.Fill(objEmaildata);
                }
                con.Close();
            }

            newDs.Tables.Add(objEmaildata);

            // The count uses the same user, active and priority conditions. RecordsCount is the
            // fixed page size 25.
            s = "SELECT COUNT(*) AS CNT,25 as RecordsCount FROM TransferEmails where (recemail=@userid or SenderID=@userid) and IsActive = 1 and Priority=@Priority ";
            using (SqlConnection con = new SqlConnection(strConString))
            {
                using (SqlCommand cmd = new SqlCommand(s, con))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqlParameter("@userid", userid));
                    cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber*10));
                    cmd.Parameters.Add(new SqlParameter("@Priority", Priority));
                    SqlDataAdapter ds = new SqlDataAdapter(cmd);
                    ds.Fill(objrecords);
                }
                con.Close();
            }
            newDs.Tables.Add(objrecords);
            return newDs;
        }

        public DataSet GetFilterEmailListNEW(string Tablename, FilterReq filterReq, int PageNumber = 0, string Tagname = "Inbox",string tabqry="")
        {
            DataTable objEmaildata = new DataTable();
            DataTable objrecords = new DataTable();
            string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
            DataSet newDs = new DataSet();
            newDs.Reset();
            string s = "";
            string whr = "";
            string searchWordsAnd = "";
            string searchSubjectAnd = "";
            List<string> vendorTags = new List<string>();

            // "1900-01-01" stands for "no date given". A non-empty date string is parsed with
            // DateTime.Parse and reduced to yyyy-MM-dd. A string that cannot be parsed throws
            // FormatException, which is outside any catch. A null StartDate or EndDate is replaced
            // by "" on the caller's filterReq object.
            string StartDate = "1900-01-01";
            string EndDate = "1900-01-01";
            if (filterReq.StartDate != null)
            {
                if (filterReq.StartDate.Length > 0) StartDate = DateTime.Parse(filterReq.StartDate).ToString("yyyy-MM-dd");
            }
            else filterReq.StartDate = "";
            if (filterReq.EndDate != null)
            {
                if (filterReq.EndDate.Length > 0) EndDate = DateTime.Parse(filterReq.EndDate).ToString("yyyy-MM-dd");
            }
            else filterReq.EndDate = "";
            // The date range is added only when both dates were given. A single start or end date
            // on its own filters nothing.
            if (StartDate != "1900-01-01" && EndDate != "1900-01-01") whr += " AND IBOX.MAILDATE BETWEEN  @StartDate  AND @EndDate ";
            if (filterReq.SearchWords != null)
            {
                if (filterReq.SearchWords.Length > 0)
                {
                    // A multi-word search becomes one full-text CONTAINS condition that needs all
                    // the words. For example, "red car" builds "red AND car AND ", and removing
                    // the last four characters leaves "red AND car ", which is bound to
                    // @SearchWordsAnd. A single word is passed to CONTAINS through @SearchWords as
                    // it is.
                    if (filterReq.SearchWords.Contains(' '))
                    {
                        string[] words = filterReq.SearchWords.Split(' ');
                        string aoWords = "";
                        for (int i = 0; i < words.Length; i++)
                        {
                            aoWords += words[i].ToString() + " AND ";
                        }
                        aoWords = aoWords.Substring(0, aoWords.Length - 4);
                        searchWordsAnd = aoWords;
                        whr += " AND (CONTAINS(IBOX.TEXTBODY, @SearchWordsAnd))";
                    }
                    else
                        whr += " AND (CONTAINS(IBOX.TEXTBODY, @SearchWords))";
                }
            }
            
            if (filterReq.SearchByFrom != null)
            {
                // The sender filter is a LIKE substring match with wildcards on both sides, not a
                // full-text match. The value is still passed as a parameter.
                if (filterReq.SearchByFrom.Length > 0) whr += " AND FROMMAIL like '%' + @FROMMAIL + '%'";
            }
            if (filterReq.SearchByTo_CC != null)
            {
                // One parameter is checked against both the To and CC columns. A match in either
                // column is enough.
                if (filterReq.SearchByTo_CC.Length > 0) whr += " AND (CONTAINS(IBOX.TOMAIL, @SearchByTo_CC) OR CONTAINS(IBOX.CC, @SearchByTo_CC))";
            }
            if (filterReq.SearchSubject != null)
            {
                if (filterReq.SearchSubject.Length > 0)
                {
                    // Subject words are joined in the same way as the body search words and bound
                    // to @SearchSubjectAnd. A single word uses @SearchSubject.
                    if (filterReq.SearchSubject.Contains(' '))
                    {
                        string[] words = filterReq.SearchSubject.Split(' ');
                        string aoWords = "";
                        for (int i = 0; i < words.Length; i++)
                        {
                            aoWords += words[i].ToString() + " AND ";
                        }
                        aoWords = aoWords.Substring(0, aoWords.Length - 4);
                        searchSubjectAnd = aoWords;
                        whr +=  " AND (CONTAINS(IBOX.SUBJECT, @SearchSubjectAnd))"; 
                    }
                    else
                        whr += " AND CONTAINS(IBOX.SUBJECT, @SearchSubject)";
                }
            }
            string SPVAR = "";
            // Each non-empty tag other than "PRIMARY" (in any case) gets a numbered parameter. The
            // number is taken from vendorTags.Count before the Add, so it matches the tag's index
            // in the list. For example, tags A, Primary, B give "VendorTag =@VendorTag0 OR
            // VendorTag =@VendorTag1". The trailing "OR " is cut off, and the whole condition is
            // put in parentheses so it stays inside the AND chain. If no tag qualifies, no tag
            // condition is added.
            if (filterReq.vendorTag != null)
            {
                foreach (VendorTag avt in filterReq.vendorTag)
                {
                    if (avt.Tagname != null)
                    {
                        if (avt.Tagname.ToUpper() != "PRIMARY" && avt.Tagname.Length > 0)
                        {
                            SPVAR += " VendorTag =@VendorTag" + vendorTags.Count + " OR ";
                            vendorTags.Add(avt.Tagname);
                        }
                    }
                }
                if (SPVAR.Length > 0)
                {
                    SPVAR = SPVAR.Substring(0, SPVAR.Length - 3);
                    whr += " AND (" + SPVAR + ") ";
                }
            }
            // The attachment filter keeps only mails whose MSGNUM appears in the companion table
            // named Tablename + "_Files".
            if (filterReq.HasAttachment) whr += " AND IBOX.MSGNUM IN (SELECT MSGNUM FROM " + Tablename + "_Files) "; 
            string fldtag = ""; 
            // Both branches set fldtag to Tagname. An empty Tagname then falls back to "Inbox",
            // and that value is what @FolderName is bound to.
            if (Tagname.ToUpper() != "INBOX")
            {
                fldtag = Tagname;

            }
            else
                fldtag = Tagname;
            if (fldtag.Length == 0) fldtag = "Inbox";

            // Sent folders get the swapped sender and recipient columns. The HTML body is read by
            // decompressing HTMLBODY_BIN with SQL Server's DECOMPRESS and converting it to
            // NVARCHAR(MAX), not by joining the EmailHtml table.
            if (filterReq.MailFolderName.ToUpper() == "[Gmail]/Sent Mail".ToUpper() || filterReq.MailFolderName.ToUpper() == "Inbox/Sent".ToUpper() || filterReq.MailFolderName.ToUpper() == "Sent Items".ToUpper())
            {
                if (filterReq.IsStarredMail)
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.TOMAIL as FROMMAIL,IBOX.FROMMAIL as Tomail,IBOX.cc,IBOX.bcc, ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred," +
                        "ibox.TEXTBODY,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY, " +
                        "IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime,ibox.IsAttachment FROM " + Tablename + " ibox " +
                        "where ibox.FolderPath=@FolderName and ibox.IsActive=1 and ibox.IsStarred=1 ";
                else
                    s = "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.TOMAIL as FROMMAIL,IBOX.FROMMAIL as Tomail,IBOX.cc,IBOX.bcc, ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred," +
                        "ibox.TEXTBODY,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY, " +
                        "IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime,ibox.IsAttachment FROM " + Tablename + " ibox " +
                        "where ibox.FolderPath=@FolderName and ibox.IsActive=1 ";
            }
            else
            {
                // Starred mail in non-sent folders is selected only by IsActive and IsStarred. The
                // folder condition is added afterwards.
                if (filterReq.IsStarredMail)
                    s =
                        "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL as FROMMAIL,IBOX.Tomail ,IBOX.cc,IBOX.bcc,ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred," +
                        "ibox.TEXTBODY,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY, " +
                        "IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime,ibox.IsAttachment FROM " + Tablename + " ibox " +
                        " where ibox.IsActive=1 and ibox.IsStarred=1";
                else
                {
                    // For any tag other than Inbox, TEXTBODY and HTMLBODY come back as empty
                    // strings, so the page does not carry message bodies. The Inbox query returns
                    // both the text body and the decompressed HTML body.
                    if (fldtag.ToUpper() != "INBOX")
                        s =
                       "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL as FROMMAIL,IBOX.Tomail ,IBOX.cc,IBOX.bcc,ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred," +
                       "'' as TEXTBODY,'' AS HTMLBODY, " +
                       "IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime,ibox.IsAttachment FROM " + Tablename + " ibox where ibox.IsActive=1" ;
                    else
                        s =
                      "SELECT ibox.MSGNUM,ibox.SUBJECT,ibox.FROMMAIL as FROMMAIL,IBOX.Tomail ,IBOX.cc,IBOX.bcc,ibox.FolderPath as FolderName,ibox.MAILDATE as RecieveDate,ibox.Groupcnt as Msgcnt,ibox.Groupnum,ibox.mailread,'1900-01-01' as Endtime,'' as Priority,'' as Status,'' as UpdateBy,'' as UpdateTime,ibox.IsStarred," +
                      "ibox.TEXTBODY,CONVERT(NVARCHAR(MAX), DECOMPRESS(HTMLBODY_BIN)) AS HTMLBODY, " +
                      "IBOX.VendorName,IBOX.VendorTag,IBOX.mappingType,isnull(IBOX.TaskID,'') as TaskID,'1900-01-01' as TransferTime,ibox.IsAttachment FROM " + Tablename + " ibox " +
                      "where ibox.IsActive=1";

                }
            }
            // With no tabqry, only mails in the @FolderName folder match. Otherwise the tabqry SQL
            // text is ORed with the folder match inside parentheses, so rows that satisfy either
            // one pass the other AND conditions.
            if (tabqry.Length == 0)
                s += " AND ibox.FolderPath=@FolderName";
            else
                s = s + " AND (ibox.FolderPath=@FolderName or " + tabqry + ")";
            // whr always begins with " AND", so it can be appended straight after the base
            // conditions.
            if (whr.Length > 1) s += whr;
            // The page size here is 50. For example, PageNumber 3 gives OFFSET 150 and returns
            // rows 151 to 200.
            s += " ORDER BY IBOX.MAILDATE desc OFFSET @PageNumber ROWS FETCH NEXT 50 ROWS ONLY";
            if (fldtag.Length == 0) fldtag = "Inbox";
            using (SqlConnection con = new SqlConnection(strConString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(s, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@StartDate", StartDate));
                        cmd.Parameters.Add(new SqlParameter("@EndDate", EndDate));
                        // When the search has several words, @SearchWords is not bound, because
                        // only @SearchWordsAnd appears in the query. The other filter parameters
                        // are bound even when their conditions are absent from the text.
                        if (filterReq.SearchWords != null && filterReq.SearchWords.Contains(' '))
                        { }
                        else
                            cmd.Parameters.Add(new SqlParameter("@SearchWords", filterReq.SearchWords));
                        cmd.Parameters.Add(new SqlParameter("@FROMMAIL", filterReq.SearchByFrom));
                        cmd.Parameters.Add(new SqlParameter("@SearchByTo_CC", filterReq.SearchByTo_CC));
                        cmd.Parameters.Add(new SqlParameter("@SearchSubject", filterReq.SearchSubject));
                        cmd.Parameters.Add(new SqlParameter("@SearchWordsAnd", searchWordsAnd));
                        cmd.Parameters.Add(new SqlParameter("@SearchSubjectAnd", searchSubjectAnd));
                        // Binds @VendorTag0 to @VendorTag{n-1} in the same order the names were
                        // written into whr.
                        for (int t = 0; t < vendorTags.Count; t++)
                            cmd.Parameters.Add(new SqlParameter("@VendorTag" + t, vendorTags[t]));
                        cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber * 50));
                        // @FolderName is bound to the Tagname-derived value, which defaults to
                        // "Inbox".
                        cmd.Parameters.Add(new SqlParameter("@FolderName", fldtag));
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objEmaildata);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }

            newDs.Tables.Add(objEmaildata);

            // The count repeats the folder or tabqry condition, the starred flag and whr, without
            // paging. RecordsCount is the fixed page size 50, the same as the page query.
            s = "SELECT COUNT(*) AS CNT,50 as RecordsCount FROM " + Tablename  + " IBOX where IsActive = 1 ";
            if (tabqry.Length == 0) s += " AND ibox.FolderPath=@FolderName";
            else s = s + " AND (ibox.FolderPath=@FolderName or " + tabqry + ")";
            if (filterReq.IsStarredMail) s += " and ibox.IsStarred=1";
            if (whr.Length > 1) s += whr;      
            using (SqlConnection con = new SqlConnection(strConString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(s, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@StartDate", StartDate));
                        cmd.Parameters.Add(new SqlParameter("@EndDate", EndDate));
                        cmd.Parameters.Add(new SqlParameter("@SearchWords", filterReq.SearchWords));
                        cmd.Parameters.Add(new SqlParameter("@FROMMAIL", filterReq.SearchByFrom));
                        cmd.Parameters.Add(new SqlParameter("@SearchByTo_CC", filterReq.SearchByTo_CC));
                        cmd.Parameters.Add(new SqlParameter("@SearchSubject", filterReq.SearchSubject));
                        cmd.Parameters.Add(new SqlParameter("@SearchWordsAnd", searchWordsAnd));
                        cmd.Parameters.Add(new SqlParameter("@SearchSubjectAnd", searchSubjectAnd));
                        for (int t = 0; t < vendorTags.Count; t++)
                            cmd.Parameters.Add(new SqlParameter("@VendorTag" + t, vendorTags[t]));
                        cmd.Parameters.Add(new SqlParameter("@PageNumber", PageNumber * 10));
                        cmd.Parameters.Add(new SqlParameter("@FolderName", fldtag));
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objrecords);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }
            newDs.Tables.Add(objrecords);
            return newDs;
        }

        public DataTable GetFilterEmailListNEW_TAG(string Query, int pagenum)
        {
            DataTable objEmaildata = new DataTable();
            string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.Add(new SqlParameter("@PageNo", pagenum));
                        cmd.Parameters.Add(new SqlParameter("@PageSize", 50));
                        cmd.Parameters.Add(new SqlParameter("@Offset", pagenum*50));
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objEmaildata);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }
            return objEmaildata;
        }

        /// <summary>
        /// Runs SQL text supplied by the caller, with no parameters, and returns the first result
        /// set as a table. Any error gives an empty table.
        /// </summary>
        public DataTable getmailfolcount(string Query)
        {
            DataTable objEmaildata = new DataTable();
            string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;

            using (SqlConnection con = new SqlConnection(strConString))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(Query, con))
                    {
                        cmd.CommandType = CommandType.Text;
                        
                        SqlDataAdapter ds = new SqlDataAdapter(cmd);
                        ds.Fill(objEmaildata);
                    }
                }
                catch (Exception )
                {

                }
                con.Close();
            }
            return objEmaildata;
        }

        /// <summary>
        /// Marks matching mails as deleted by setting IsActive to 0 on active rows, and returns
        /// "Success" or "Fail". Unlike the list filter, it reads the filter strings without null
        /// checks. A null StartDate, EndDate, SearchWords, SearchByFrom, SearchByTo_CC,
        /// SearchSubject or MailFolderName throws, and the catch turns that into "Fail".
        /// </summary>
        public string DeleteFilterEmailListNEW(string Tablename, FilterReq filterReq)
        {
            try
            {
                string strConString = ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                string s = "";
                string whr = "";

                string StartDate = "1900-01-01";
                string EndDate = "1900-01-01";
                // Here a date needs more than one character to count as given. As in the list
                // filter, the range applies only when both dates are present.
                if (filterReq.StartDate.Length > 1) StartDate = DateTime.Parse(filterReq.StartDate).ToString("yyyy-MM-dd");
                if (filterReq.EndDate.Length > 1) EndDate = DateTime.Parse(filterReq.EndDate).ToString("yyyy-MM-dd");
                if (StartDate != "1900-01-01" && EndDate != "1900-01-01") whr += " AND MAILDATE BETWEEN  @StartDate  AND @EndDate ";
                if (filterReq.SearchWords.Length > 0) whr += " AND CONTAINS(TEXTBODY, @SearchWords)";
                // Here the sender is matched with full-text CONTAINS rather than the LIKE
                // substring match used by GetFilterEmailListNEW.
                if (filterReq.SearchByFrom.Length > 0) whr += " AND CONTAINS(FROMMAIL, @FROMMAIL)";
                if (filterReq.SearchByTo_CC.Length > 0) whr += " AND (CONTAINS(TOMAIL, @SearchByTo_CC) OR CONTAINS(CC, @SearchByTo_CC))";
                if (filterReq.SearchSubject.Length > 0) whr += " AND CONTAINS(SUBJECT, @SearchSubject)";
                if (filterReq.HasAttachment) whr = whr + " AND MSGNUM IN (SELECT MSGNUM FROM " + Tablename + "_Files) ";
                if (filterReq.IsStarredMail) whr += " AND IsStarred=1 ";
                // The folder condition uses MailFolderName directly. If it is empty and no other
                // filter is set, whr stays empty, and every active row in Tablename is
                // deactivated.
                if (filterReq.MailFolderName.Length > 0) whr += " AND FolderPath=@FolderName";
                string SPVAR = "";
                List<string> vendorTags = new List<string>();
                if (filterReq.vendorTag != null)
                {
                    foreach (VendorTag avt in filterReq.vendorTag)
                    {
                        if (avt.Tagname != null && avt.Tagname.ToUpper() != "PRIMARY" && avt.Tagname.Length > 0)
                        {
                            SPVAR += " VendorTag =@VendorTag" + vendorTags.Count + " OR ";
                            vendorTags.Add(avt.Tagname);
                        }
                    }
                    // The vendor tags are built the same way as in GetFilterEmailListNEW: numbered
                    // parameters joined with OR, with the last "OR " removed.
                    if (SPVAR.Length > 0) whr += " AND (" + SPVAR.Substring(0, SPVAR.Length - 3) + ") ";
                }
                s = "UPDATE " + Tablename + " SET iSACTIVE=0 WHERE ISACTIVE=1 ";
                if (whr.Length > 1) s += whr;
                using (SqlConnection con = new SqlConnection(strConString))
                {
                    using (SqlCommand cmd = new SqlCommand(s, con))
                    {
                            cmd.Connection = con;
                            cmd.Parameters.Add(new SqlParameter("@StartDate", StartDate));
                            cmd.Parameters.Add(new SqlParameter("@EndDate", EndDate));
                            cmd.Parameters.Add(new SqlParameter("@SearchWords", filterReq.SearchWords));
                            cmd.Parameters.Add(new SqlParameter("@FROMMAIL", filterReq.SearchByFrom));
                            cmd.Parameters.Add(new SqlParameter("@SearchByTo_CC", filterReq.SearchByTo_CC));
                            cmd.Parameters.Add(new SqlParameter("@SearchSubject", filterReq.SearchSubject));
                            cmd.Parameters.Add(new SqlParameter("@FolderName", filterReq.MailFolderName));
                            for (int t = 0; t < vendorTags.Count; t++)
                                cmd.Parameters.Add(new SqlParameter("@VendorTag" + t, vendorTags[t]));

                            con.Open();
                            // "Success" is returned whether or not any row was updated. For
                            // example, a filter that matches nothing still reports success.
                            cmd.ExecuteNonQuery();

                            con.Close();
                            return "Success";
                    }
                }
            }
            catch (Exception )
            {
                // Any exception in parsing, in connecting or in the update is reported as "Fail",
                // and the exception details are discarded.
                return "Fail";
            }
        }


    }
}
