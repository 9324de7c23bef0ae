/*
 * Reads and writes SQL Server data for field and tab layout setup, URL document rows, pricing,
 * subscription requests and email templates. Each method reads a named connection string from
 * configuration (CommonDB_For_UI, InsuranceCon or MasterDB) and opens and disposes its own
 * connection, so the calls share no state and need no order. Many insert methods run SQL text
 * supplied by the caller and only bind values, so that text must use the exact parameter names
 * each method adds. Most failures are rethrown, but Insertdropdownvalues_excel, GetPricing and
 * insertsoftwarepurchasereq swallow them.
 */
using System;
using System.Data;

namespace AdminPanelAPI
{


    public partial class UserAuthentication : IDisposable
    {
        /// <summary>
        /// Looks up the fieldid of one field in the TabViewFields table of the database named by
        /// dbname, matching nested tab, field name, module and field type. A database name cannot
        /// be a parameter, so it is wrapped in brackets with each ']' doubled: "a]b" becomes
        /// "[a]]b]" and stays one identifier. A null dbname is treated as empty text.
        /// </summary>
        public DataTable GetFieldID_tab_button_Excel(string moduleid,string Fieldname,string Nestedtab, string dbname,string Fieldtype)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            System.Data.DataSet tasks = new DataSet();

            string cmdText = "select fieldid from [" + (dbname ?? "").Replace("]", "]]") + "].dbo.TabViewFields where NestedTab=@NestedTab and Fieldname=@Fieldname and ModuleID=@ModuleID and fieldtype=@fieldtype";
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(cmdText))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        // The field values go in as parameters, so quotes in them need no
                        // escaping; only the database name is spliced into the text.
                        comm.Parameters.AddWithValue("@NestedTab", Nestedtab);
                        comm.Parameters.AddWithValue("@Fieldname", Fieldname);
                        comm.Parameters.AddWithValue("@ModuleID", moduleid);
                        comm.Parameters.AddWithValue("@fieldtype", Fieldtype);

                        // Zero removes the command time limit; the other methods that set it mean
                        // the same.
                        comm.CommandTimeout = 0;
                        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(comm))
                        {
                            // Fill opens the closed connection itself and closes it again, which
                            // is why no Open call appears here.
                            da.Fill(tasks);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The bare throw passes the error on with its original stack trace.
                    throw;
                }
                conn.Close();
            }
            // The query yields one result set, so Tables[0] is that table. It has no rows when
            // nothing matches and several when more than one row matches.
            return tasks.Tables[0];
        }
        public void Insertdropdownvalues_excel(string ReadcolumnType, string Fieldvalue, string Fieldvalue1, string fieldvalue2, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@ReadColnameType", ReadcolumnType);
                        comm.Parameters.AddWithValue("@FieldValue", Fieldvalue);
                        comm.Parameters.AddWithValue("@FieldValue1", Fieldvalue1);
                        comm.Parameters.AddWithValue("@FieldValue2", fieldvalue2);
                        // The connection opens just before the write and closes right after it;
                        // each insert method below follows the same pattern.
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a bad query, only closes the connection and the
                    // method returns normally, so the caller cannot tell whether the row was
                    // written.
                    conn.Close();
                }
            }
        }
        public void Insertdependent_excel(string MainFieldID, string MainColValue, string ModuleID, string SubcolID, string SubFieldName, string Updateby, bool FieldVisible, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@MainFieldID", MainFieldID);
                        comm.Parameters.AddWithValue("@MainColValue", MainColValue);
                        comm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        comm.Parameters.AddWithValue("@SubcolID", SubcolID);
                        comm.Parameters.AddWithValue("@SubFieldName", SubFieldName);
                        comm.Parameters.AddWithValue("@Updateby", Updateby);
                        comm.Parameters.AddWithValue("@FieldVisible", FieldVisible);
                        // The update date is the server's local date as yyyy-MM-dd text, with no
                        // time part.
                        comm.Parameters.AddWithValue("@UpdateDate", DateTime.Now.ToString("yyyy-MM-dd"));
                        // Every row written through this method is bound as active.
                        comm.Parameters.AddWithValue("@IsActive", 1);
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    // The connection is closed first and the error is then passed on unchanged to
                    // the caller.
                    throw;
                }
            }
        }
        /// <summary>
        /// Runs caller-supplied SQL that stores whether a tab is visible for a given field and
        /// value. Visibility and IsOuter are bound as booleans and so arrive as bit values; the
        /// other four go as text.
        /// </summary>
        public void Insert_tabvisbility_excel(string Fieldid, string Moduleid, string tabname, string FieldValue,Boolean Visibility, Boolean IsOuter, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@Fieldid", Fieldid);
                        comm.Parameters.AddWithValue("@Moduleid", Moduleid);
                        comm.Parameters.AddWithValue("@tabname", tabname);
                        comm.Parameters.AddWithValue("@FieldValue", FieldValue);
                        comm.Parameters.AddWithValue("@Visibility", Visibility);
                        comm.Parameters.AddWithValue("@IsOuter", IsOuter);
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw;
                }
            }
        }
        /// <summary>
        /// Runs caller-supplied SQL that saves one tab group's layout and look: group and
        /// nested-tab names and sequence numbers, colours, fonts, icons, sizes, feature flags, an
        /// API URL and tab types. All 46 values are bound as strings, flags and sizes included, so
        /// any conversion to numbers or bits is left to the query or the target columns.
        /// </summary>
        public void Insert_tabviewseq_excel(string ModuleID, string GroupName, string GroupSeq, string NestedTab, string NestedSeq, string Bgcolor, string fontcolor, string FontSize, string ClsIcon, string Nest_Bgcolor, string Nest_fontcolor, string Nest_FontSize, string Nest_ClsIcon, string IsShowYearlyBalance, string IsAddMore, string IsAccordion, string IsStepper, string IsUpdateTabWise, string IsTableDisplay, string IsTimeLine, string Height, string Width, string SubMenuHeight, string SubMenuWidth, string IsFileUpload, string IsReport, string LinkedFieldID, string IsAPICall, string APIUrl, string TabType, string Activecolor, string InActivecolor, string OuterActiveColor, string OuterInactiveColor,string outertabtype,string Fontname,string Nest_fontname,string Isbold,string IsItalic,string IsUnderline,string Nest_Isbold,string Nest_IsItalic,string Nest_IsUnderline,string Hovercolor,string Nest_Hovercolor,string nestdtabsecbgcolor, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        // Each name bound below must match the name used in Query; a mismatch on
                        // either side leaves the value unused or makes the command fail.
                        comm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        comm.Parameters.AddWithValue("@GroupName", GroupName);
                        comm.Parameters.AddWithValue("@GroupSeq", GroupSeq);
                        comm.Parameters.AddWithValue("@NestedTab", NestedTab);
                        comm.Parameters.AddWithValue("@NestedSeq", NestedSeq);
                        comm.Parameters.AddWithValue("@Bgcolor", Bgcolor);
                        comm.Parameters.AddWithValue("@fontcolor", fontcolor);
                        comm.Parameters.AddWithValue("@FontSize", FontSize);
                        comm.Parameters.AddWithValue("@ClsIcon", ClsIcon);
                        comm.Parameters.AddWithValue("@Nest_Bgcolor", Nest_Bgcolor);
                        comm.Parameters.AddWithValue("@Nest_fontcolor", Nest_fontcolor);
                        comm.Parameters.AddWithValue("@Nest_FontSize", Nest_FontSize);
                        comm.Parameters.AddWithValue("@Nest_ClsIcon", Nest_ClsIcon);
                        comm.Parameters.AddWithValue("@IsShowYearlyBalance", IsShowYearlyBalance);
                        comm.Parameters.AddWithValue("@IsAddMore", IsAddMore);
                        comm.Parameters.AddWithValue("@IsAccordion", IsAccordion);
                        comm.Parameters.AddWithValue("@IsStepper", IsStepper);
                        comm.Parameters.AddWithValue("@IsUpdateTabWise", IsUpdateTabWise);
                        comm.Parameters.AddWithValue("@IsTableDisplay", IsTableDisplay);
                        comm.Parameters.AddWithValue("@IsTimeLine", IsTimeLine);
                        comm.Parameters.AddWithValue("@Height", Height);
                        comm.Parameters.AddWithValue("@Width", Width);
                        comm.Parameters.AddWithValue("@SubMenuHeight", SubMenuHeight);
                        comm.Parameters.AddWithValue("@SubMenuWidth", SubMenuWidth);
                        comm.Parameters.AddWithValue("@IsFileUpload", IsFileUpload);
                        comm.Parameters.AddWithValue("@IsReport", IsReport);
                        comm.Parameters.AddWithValue("@LinkedFieldID", LinkedFieldID);
                        comm.Parameters.AddWithValue("@IsAPICall", IsAPICall);
                        comm.Parameters.AddWithValue("@APIUrl", APIUrl);
                        comm.Parameters.AddWithValue("@TabType", TabType);
                        comm.Parameters.AddWithValue("@Activecolor", Activecolor);
                        comm.Parameters.AddWithValue("@InActivecolor", InActivecolor);
                        comm.Parameters.AddWithValue("@OuterActiveColor", OuterActiveColor);
                        comm.Parameters.AddWithValue("@OuterInactiveColor", OuterInactiveColor);
                        comm.Parameters.AddWithValue("@outertabtype", outertabtype);
                        comm.Parameters.AddWithValue("@Fontname", Fontname);
                        comm.Parameters.AddWithValue("@Nest_fontname", Nest_fontname);
                        comm.Parameters.AddWithValue("@Isbold", Isbold);
                        comm.Parameters.AddWithValue("@IsItalic", IsItalic);
                        comm.Parameters.AddWithValue("@IsUnderline", IsUnderline);
                        comm.Parameters.AddWithValue("@Nest_Isbold", Nest_Isbold);
                        comm.Parameters.AddWithValue("@Nest_IsItalic", Nest_IsItalic);
                        comm.Parameters.AddWithValue("@Nest_IsUnderline", Nest_IsUnderline);
                        comm.Parameters.AddWithValue("@Hovercolor", Hovercolor);
                        comm.Parameters.AddWithValue("@Nest_Hovercolor", Nest_Hovercolor);
                        comm.Parameters.AddWithValue("@nestdtabsecbgcolor", nestdtabsecbgcolor);
                        // The single ExecuteNonQuery runs the whole statement. Nothing is
                        // returned, and any error is rethrown after the connection closes.
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw;
                }
            }
        }
        public void Insertparent_excel(string ModuleID, string FieldID, string ParentID, string ParentColname, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        comm.Parameters.AddWithValue("@FieldID", FieldID);
                        comm.Parameters.AddWithValue("@ParentID", ParentID);
                        comm.Parameters.AddWithValue("@ParentColname", ParentColname);
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw;
                }
            }
        }
        public void Insertsplitfields_excel(string ModuleID, string FieldID, string PrintinFieldid, string index, string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;


            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@Moduleid", ModuleID);
                        comm.Parameters.AddWithValue("@Fieldid", FieldID);
                        comm.Parameters.AddWithValue("@PrintinFieldid", PrintinFieldid);
                        // The index argument is bound as @PrintIndex, as text.
                        comm.Parameters.AddWithValue("@PrintIndex", index);
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    conn.Close();
                    throw;
                }
            }
        }
        public DataSet GetDynamicCond(string moduleid, string btn_tabid)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataSet regest = new DataSet();

            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("GetDynamicCond"))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.StoredProcedure;
                        comm.Parameters.AddWithValue("@Moduleid", moduleid);
                        comm.Parameters.AddWithValue("@Button_tabid", btn_tabid);

                        comm.CommandTimeout = 0;
                        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(comm))
                        {
                            // The adapter adds one table per result set, named Table, Table1 and
                            // so on.
                            da.Fill(regest);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                conn.Close();
            }
            return regest;
        }

        /// <summary>
        /// Adds one row of document details to URLDATA unless a row with the same url already
        /// exists. All 23 values are passed as text parameters.
        /// </summary>
        public void inserturldata(
            string EnquiryNo,
            string url,
            string company_name,
            string product_name,
            string product_type,
            string file_type,
            string languagedoc,
            string document_version_or_date,
            string base_document_type,
            string official_document_title,
            string form_no,
            string page_count,
            string upload_year,
            string upload_month,
            string url_status,
            string key_entities,
            string tags,
            string readability_score,
            string related_docs,
            string section_headers_sample,
            string file_name,
            string status,
            string error
        )
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;

            // INSERT ... SELECT with WHERE NOT EXISTS does the duplicate check and the insert in
            // one statement: when the url is already stored, the SELECT returns no row and nothing
            // is written. The single @url value serves both as the stored value and as the lookup
            // key.
            string cmdText = @"
        INSERT INTO URLDATA
        (
            EnquiryNo, url, company_name, product_name, product_type, file_type,
            languagedoc, document_version_or_date, base_document_type,
            official_document_title, form_no, page_count, upload_year,
            upload_month, url_status, key_entities, tags, readability_score,
            related_docs, section_headers_sample, file_name,status,error
        )
SELECT
    @EnquiryNo, @url, @company_name, @product_name, @product_type, @file_type,
    @languagedoc, @document_version_or_date, @base_document_type,
    @official_document_title, @form_no, @page_count, @upload_year,
    @upload_month, @url_status, @key_entities, @tags, @readability_score,
    @related_docs, @section_headers_sample, @file_name,@status,@error
WHERE NOT EXISTS (
    SELECT 1 FROM URLDATA WHERE URL = @url
)";

            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                // With no try block, a failure in Open or in the insert reaches the caller
                // directly, while the using blocks still dispose the command and the connection.
                using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(cmdText))
                {
                    comm.Connection = conn;
                    comm.CommandType = System.Data.CommandType.Text;

                    comm.Parameters.AddWithValue("@EnquiryNo", EnquiryNo);
                    comm.Parameters.AddWithValue("@url", url);
                    comm.Parameters.AddWithValue("@company_name", company_name);
                    comm.Parameters.AddWithValue("@product_name", product_name);
                    comm.Parameters.AddWithValue("@product_type", product_type);
                    comm.Parameters.AddWithValue("@file_type", file_type);
                    comm.Parameters.AddWithValue("@languagedoc", languagedoc);
                    comm.Parameters.AddWithValue("@document_version_or_date", document_version_or_date);
                    comm.Parameters.AddWithValue("@base_document_type", base_document_type);
                    comm.Parameters.AddWithValue("@official_document_title", official_document_title);
                    comm.Parameters.AddWithValue("@form_no", form_no);
                    comm.Parameters.AddWithValue("@page_count", page_count);
                    comm.Parameters.AddWithValue("@upload_year", upload_year);
                    comm.Parameters.AddWithValue("@upload_month", upload_month);
                    comm.Parameters.AddWithValue("@url_status", url_status);
                    comm.Parameters.AddWithValue("@key_entities", key_entities);
                    comm.Parameters.AddWithValue("@tags", tags);
                    comm.Parameters.AddWithValue("@readability_score", readability_score);
                    comm.Parameters.AddWithValue("@related_docs", related_docs);
                    comm.Parameters.AddWithValue("@section_headers_sample", section_headers_sample);
                    comm.Parameters.AddWithValue("@file_name", file_name);
                    comm.Parameters.AddWithValue("@status", status);
                    comm.Parameters.AddWithValue("@error", error);

                    conn.Open();
                    // The affected-row count is discarded: it is 1 for a new url and 0 for a
                    // duplicate. The caller is therefore not told which case happened.
                    comm.ExecuteNonQuery();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Calls the update_getsandboxtoken stored procedure on the InsuranceCon database with the
        /// gstnumber, gstusername and sandboxtoken values, and returns whatever result sets it
        /// yields.
        /// </summary>
        public DataSet update_getsandboxtoken(string gstnumber, string gstusername, string sandboxtoken)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            DataSet tasks = new DataSet();

            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("update_getsandboxtoken"))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.StoredProcedure;
                        comm.Parameters.AddWithValue("@gstnumber", gstnumber);
                        comm.Parameters.AddWithValue("@gstusername", gstusername);
                        comm.Parameters.AddWithValue("@sandboxtoken", sandboxtoken);
                        comm.CommandTimeout = 0;
                        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(comm))
                        {
                            da.Fill(tasks);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
                conn.Close();
            }
            // If the procedure produces no result set, the returned DataSet holds no tables.
            return tasks;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged against MasterDB, with no parameters, and returns
        /// the filled DataSet.
        /// </summary>
        public DataSet GetPricing(string Query)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["MasterDB"].ConnectionString;
            DataSet tasks = new DataSet();

            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(Query))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;

                        comm.CommandTimeout = 0;
                        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(comm))
                        {
                            da.Fill(tasks);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
                // Exceptions are swallowed above, so a failed query can return a DataSet with no
                // tables. Callers need to check Tables.Count before reading Tables[0].
                conn.Close();
            }
            return tasks;
        }

        /// <summary>
        /// Records a software subscription request in SoftwareSubscription. The user id is stored
        /// as ClientID and the status is always "PENDING". The creation time is the server's local
        /// time as yyyy-MM-dd HH:mm:ss text, so five past two in the afternoon ends in 14:05:00.
        /// </summary>
        public void insertsoftwarepurchasereq(string ProductCode, string Userid, string Price, string enquiryno)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["MasterDB"].ConnectionString;

            string cmdText = "insert into SoftwareSubscription(Productcode,ClientID,Price,Createdon,Status,enquiryno) values(@Productcode,@ClientID,@Price,@Createdon,@Status,@enquiryno)";
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(cmdText))
                    {
                        comm.Connection = conn;
                        comm.CommandType = System.Data.CommandType.Text;
                        comm.Parameters.AddWithValue("@Productcode", ProductCode);
                        comm.Parameters.AddWithValue("@ClientID", Userid);
                        comm.Parameters.AddWithValue("@Price", Price);
                        comm.Parameters.AddWithValue("@Createdon", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        comm.Parameters.AddWithValue("@Status", "PENDING");
                        comm.Parameters.AddWithValue("@enquiryno", enquiryno);
                        conn.Open();
                        comm.ExecuteNonQuery();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Errors only close the connection and are not reported, so a failed insert
                    // looks the same to the caller as a successful one.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reads every column of the EmailTemplates rows whose templateType equals product and
        /// returns the first table. The table is empty when no template matches and has several
        /// rows when more than one does, so a caller needing one template must pick a row itself.
        /// </summary>
        public DataTable Getmailtemplate(string product)
        {
            string strconn = System.Configuration.ConfigurationManager.ConnectionStrings["MasterDB"].ConnectionString;
            DataSet regest = new DataSet();

            string cmdText = "select * from EmailTemplates where templateType=@templateType";

            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(strconn))
            {
                try
                {
                    using (System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand(cmdText))
                    {
                        comm.Connection = conn;
                        comm.Parameters.AddWithValue("@templateType", product);
                        comm.CommandType = System.Data.CommandType.Text;

                        comm.CommandTimeout = 0;
                        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter(comm))
                        {
                            da.Fill(regest);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is rethrown with its original stack trace, so a caller never
                    // receives a half-filled table.
                    throw;
                }
                conn.Close();
            }
            return regest.Tables[0];
        }
    }
}
