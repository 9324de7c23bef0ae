/*
 * Data-access methods of UserAuthentication, each reading a named connection string from
 * configuration, running exactly one SQL command (a stored procedure or text) on its own
 * SqlConnection, and returning a DataTable, a DataSet or a status string. The methods share no
 * fields, so they can be called in any order and each call opens and disposes its own connection.
 * Readers fill through a SqlDataAdapter, which opens and closes the connection itself. Writers
 * open the connection explicitly before ExecuteNonQuery. Most readers swallow exceptions and
 * return whatever was filled, usually an empty result; writers turn failures into fixed strings.
 * CheckBookingLimit rethrows, and DynamicQuery returns the exception message.
 */
namespace AdminPanelAPI
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Runtime.Caching;
    using System.Security.Policy;
    using System.Web;
    public partial class UserAuthentication : IDisposable
    {


        #region Last Value
        /// <summary>
        /// Runs the caller's SQL text exactly as given against CommonDB_For_UI and returns only its
        /// first result set. The caller writes the whole statement; nothing is parameterised here.
        /// On any error inside the try the catch is empty, so the caller gets the rows loaded
        /// before the failure, usually none, and cannot tell an error from an empty result.
        /// </summary>
        public DataTable GetLastValue(string str)
        {
            // This lookup sits outside the try, so a missing "CommonDB_For_UI" entry makes the
            // indexer return null and the NullReferenceException reaches the caller instead of
            // yielding an empty table.
            string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(constr))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(str))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.Text;
                        // A CommandTimeout of 0 makes ADO.NET wait without limit, so a slow or
                        // blocked statement holds the calling thread until the server answers.
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            // Fill opens the closed connection and restores it to closed
                            // afterwards; with a DataTable target only the first result set is
                            // loaded and later ones are dropped.
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // Reached even after a swallowed error; the enclosing using still disposes the
                // connection afterwards.
                con.Close();
            }
            return dt;
        }
        #endregion

        /// <summary>
        /// Overwrites the listed columns of the approvals rows whose app_id matches, in the
        /// InsuranceCon database. Every value travels as a string, so SQL Server converts it to the
        /// column type, and a conversion failure ends in the inner catch. There are three results:
        /// "Success", "Fail" for an error while opening or executing, and "Some Error Occured" for
        /// an error outside the inner try, such as a missing connection string. The affected-row
        /// count is ignored, so an app_id that matches nothing still returns "Success".
        /// </summary>
        public string UpdateApprovals(string app_id,string payment_type,string amount,string due_date, string company, string remarks, string status,string admin_comment,string verifier,
            string verifier_comment,string account_of,string person_id,string person_comments,string period_frm,string period_to,string sub_drpdwn,string label1,
            string label2,string label3,string amount_paid,string credit_point,string close_point,string gst_input,string CGST,string SGST,string IGST,string Bank_chg_apply,
            string Bank_charges,string Month_chg_apply,string Monthly_charges,string gst_frm,string gst_to,string billno,string billdate,string vengstnumber,string yatravouchno,
            string gst_verify,string gst_verify_by,string gst_verify_date,string gst_on,string yatravouchertype,string gst_verifier_comments,string gst_rate,string report_type, string bill_amount, 
            string reco_type, string aldevex_bal, string gtnumber, string JURVouchersApply, string AldevexCode, string telephoneexpense, string CCPass, string FilePeriodFrom, string FilePeriodTo)
        {
            try
            {
                string sqlquery;

                // Every @name in this text needs a matching AddWithValue below, or SQL Server
                // reports an undeclared variable and the method returns "Fail". When adding a
                // column, add it to both the SET list and the parameter list.
                sqlquery = "Update approvals set payment_type=@payment_type,amount=@amount,due_date=@due_date,company=@company,remarks=@remarks,status=@status,admin_comment=@admin_comment,verifier=@verifier,verifier_comment=@verifier_comment,account_of=@account_of,person_id=@person_id,person_comments=@person_comments,period_frm=@period_frm,period_to=@period_to,sub_drpdwn=@sub_drpdwn,label1=@label1,label2=@label2,label3=@label3,amount_paid=@amount_paid,credit_point=@credit_point,close_point=@close_point,gst_input=@gst_input,CGST=@CGST,SGST=@SGST,IGST=@IGST,Bank_chg_apply=@Bank_chg_apply,Bank_charges=@Bank_charges,Month_chg_apply=@Month_chg_apply,Monthly_charges=@Monthly_charges,gst_frm=@gst_frm,gst_to=@gst_to,billno=@billno,billdate=@billdate,vengstnumber=@vengstnumber,yatravouchno=@yatravouchno,gst_verify=@gst_verify,gst_verify_by=@gst_verify_by,gst_verify_date=@gst_verify_date,gst_on=@gst_on,yatravouchertype=@yatravouchertype,gst_verifier_comments=@gst_verifier_comments,gst_rate=@gst_rate,report_type=@report_type,bill_amount=@bill_amount,reco_type=@reco_type,aldevex_bal=@aldevex_bal,gtnumber=@gtnumber,JURVouchersApply=@JURVouchersApply,AldevexCode=@AldevexCode,telephoneexpense=@telephoneexpense,CCPass=@CCPass,FilePeriodFrom=@FilePeriodFrom,FilePeriodTo=@FilePeriodTo where app_id=@app_id";


                // Read inside the outer try, so a missing "InsuranceCon" entry produces "Some
                // Error Occured" rather than "Fail".
                string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    try
                    {
                        using (SqlCommand cm = new SqlCommand(sqlquery))
                        {
                            cm.Connection = con;
                            cm.CommandType = CommandType.Text;

                            // Parameters bind by name, not position, so the order of these calls
                            // need not follow the SET list. A null argument leaves its parameter
                            // without a value, which SQL Server rejects as not supplied, so the
                            // method returns "Fail".
                            cm.Parameters.AddWithValue("@app_id", app_id);
                            cm.Parameters.AddWithValue("@payment_type", payment_type);
                            cm.Parameters.AddWithValue("@amount", amount);
                            cm.Parameters.AddWithValue("@due_date", due_date);
                            cm.Parameters.AddWithValue("@company", company);
                            cm.Parameters.AddWithValue("@remarks", remarks);
                            cm.Parameters.AddWithValue("@status", status);
                            cm.Parameters.AddWithValue("@admin_comment", admin_comment);
                            cm.Parameters.AddWithValue("@verifier", verifier);
                            cm.Parameters.AddWithValue("@verifier_comment", verifier_comment);
                            cm.Parameters.AddWithValue("@account_of", account_of);
                            cm.Parameters.AddWithValue("@person_id", person_id);
                            cm.Parameters.AddWithValue("@person_comments", person_comments);
                            cm.Parameters.AddWithValue("@period_frm", period_frm);
                            cm.Parameters.AddWithValue("@period_to", period_to);
                            cm.Parameters.AddWithValue("@sub_drpdwn", sub_drpdwn);
                            cm.Parameters.AddWithValue("@label1", label1);
                            cm.Parameters.AddWithValue("@label2", label2);
                            cm.Parameters.AddWithValue("@label3", label3);
                            cm.Parameters.AddWithValue("@amount_paid", amount_paid);
                            cm.Parameters.AddWithValue("@credit_point", credit_point);
                            cm.Parameters.AddWithValue("@close_point", close_point);
                            cm.Parameters.AddWithValue("@gst_input", gst_input);
                            cm.Parameters.AddWithValue("@CGST", CGST);
                            cm.Parameters.AddWithValue("@SGST", SGST);
                            cm.Parameters.AddWithValue("@IGST", IGST);
                            cm.Parameters.AddWithValue("@Bank_chg_apply", Bank_chg_apply);
                            cm.Parameters.AddWithValue("@Bank_charges", Bank_charges);
                            cm.Parameters.AddWithValue("@Month_chg_apply", Month_chg_apply);
                            cm.Parameters.AddWithValue("@Monthly_charges", Monthly_charges);
                            cm.Parameters.AddWithValue("@gst_frm", gst_frm);
                            cm.Parameters.AddWithValue("@gst_to", gst_to);
                            cm.Parameters.AddWithValue("@billno", billno);
                            cm.Parameters.AddWithValue("@billdate", billdate);
                            cm.Parameters.AddWithValue("@vengstnumber", vengstnumber);
                            cm.Parameters.AddWithValue("@yatravouchno", yatravouchno);
                            cm.Parameters.AddWithValue("@gst_verify", gst_verify);
                            cm.Parameters.AddWithValue("@gst_verify_by", gst_verify_by);
                            cm.Parameters.AddWithValue("@gst_verify_date", gst_verify_date);
                            cm.Parameters.AddWithValue("@gst_on", gst_on);
                            cm.Parameters.AddWithValue("@yatravouchertype", yatravouchertype);
                            cm.Parameters.AddWithValue("@gst_verifier_comments", gst_verifier_comments);
                            cm.Parameters.AddWithValue("@gst_rate", gst_rate);
                            cm.Parameters.AddWithValue("@report_type", report_type);
                            cm.Parameters.AddWithValue("@bill_amount", bill_amount);
                            cm.Parameters.AddWithValue("@reco_type", reco_type);
                            cm.Parameters.AddWithValue("@aldevex_bal", aldevex_bal);
                            cm.Parameters.AddWithValue("@gtnumber", gtnumber);
                            cm.Parameters.AddWithValue("@JURVouchersApply", JURVouchersApply);
                            cm.Parameters.AddWithValue("@AldevexCode", AldevexCode);
                            cm.Parameters.AddWithValue("@telephoneexpense", telephoneexpense);
                            cm.Parameters.AddWithValue("@CCPass", CCPass);
                            cm.Parameters.AddWithValue("@FilePeriodFrom", FilePeriodFrom);
                            cm.Parameters.AddWithValue("@FilePeriodTo", FilePeriodTo);


                            // Unlike the adapter-based readers, ExecuteNonQuery needs an already
                            // open connection, so Open must come before it.
                            con.Open();
                            cm.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                    catch (Exception e) 
                    {
                        // The connection may not have opened yet; Close on a closed SqlConnection
                        // does nothing, and the using disposes it anyway.
                        con.Close();
                        return "Fail"; 
                    }

                }
                // Reached only when the inner try finished without throwing.
                return "Success";
            }
            catch (Exception ex)
            {
                // The message stays local; callers see only the fixed text.
                string ex1 = ex.Message;
                return "Some Error Occured";
            }
        }



        /// <summary>
        /// Calls a stored procedure on CommonDB_For_UI with the user, module and record number and
        /// returns every result set. Fill on a DataSet adds one table per result set, named Table,
        /// Table1, Table2 and so on, so callers index them by position. Errors are swallowed,
        /// leaving a DataSet with fewer or no tables.
        /// </summary>
        public DataSet GetDynamicFieldsModuleWiseData(string Userid, int ModuleID, string RecordNo)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "GetDynamicFieldsModuleWiseData";

            // Eight fixed module IDs are routed to the _AUTO procedure with the same three
            // parameters. For example, ModuleID 290 calls GetDynamicFieldsModuleWiseData_AUTO,
            // while ModuleID 100 keeps the default procedure. Both procedures must accept @Userid,
            // @ModuleID and @RecordNo.
            if (ModuleID == 67 || ModuleID ==289 || ModuleID ==290 || ModuleID == 291 || ModuleID == 292 || ModuleID == 301 || ModuleID== 296 || ModuleID ==298)
                {
                procedurename = "GetDynamicFieldsModuleWiseData_AUTO";
            }
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        // ModuleID is an int here, so it is sent as an integer parameter. The
                        // sibling methods that take ModuleID as a string send text and leave the
                        // conversion to the server.
                        cm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cm.Parameters.AddWithValue("@RecordNo", RecordNo);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns the active TabViewFieldsSideDrawer rows for one module as the single table of a
        /// DataSet. Despite its name, procedurename holds SELECT text, which is why CommandType is
        /// Text.
        /// </summary>
        public DataSet GetTabsFields(string Userid, int ModuleID)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            // isactive=1 filters out deactivated rows, so a module with only inactive rows gives
            // an empty table, just as an error does.
            string procedurename = "select * from TabViewFieldsSideDrawer where moduleid=@ModuleID and isactive=1";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.Text;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Loads attachment data for one record from the InsuranceCon database rather than
        /// CommonDB_For_UI. Errors are swallowed and an empty DataSet is returned.
        /// </summary>
        public DataSet GetAttachments(string Userid, string RecordNo)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string procedurename = "GetAttachmentsofrecords";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@RecordNo", RecordNo);

                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Forwards the four strings unchanged to the GetSearchData procedure on InsuranceCon. How
        /// InputType selects the search and how Value is matched is decided entirely in the
        /// procedure. A failure returns an empty DataSet.
        /// </summary>
        public DataSet GetSearchData(string Userid,string Aldevex,string InputType,string Value)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
            string procedurename = "GetSearchData";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@Aldevex", Aldevex);
                        cm.Parameters.AddWithValue("@InputType", InputType);
                        cm.Parameters.AddWithValue("@Value", Value);

                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Returns only the first result set of GetFieldsNewStatusNew as a DataTable. ModuleID is
        /// sent as a string, so the server converts it to the procedure's parameter type, and a
        /// non-numeric value fails quietly into an empty table.
        /// </summary>
        public DataTable GetFieldsNewStatusNew(string ModuleID)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "GetFieldsNewStatusNew";
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Takes the same input as GetFieldsNewStatusNew but keeps every result set, because it
        /// fills a DataSet instead of a DataTable.
        /// </summary>
        public DataSet GetFieldsInfo(string ModuleID)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "GetFieldsInfo";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }
        /// <summary>
        /// Looks up the GetControlsVal procedure by product name on CommonDB_For_UI and returns all
        /// its result sets. Errors give an empty DataSet.
        /// </summary>
        public DataSet GetControlsVal(string Productname)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "GetControlsVal";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.CommandTimeout = 0;
                        cm.Parameters.AddWithValue("@Productname", Productname);
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Executes the SQL text passed in Str with a fixed set of 29 named parameters taken from
        /// the other arguments. Str may use any of these names, so the same method can serve
        /// several statements over one field row. The bool arguments go to SQL Server as bit
        /// values. Any failure, including a missing connection string or a bad Str, returns "Some
        /// Error Occured"; otherwise it returns "Success", whatever the row count.
        /// </summary>
        public string UpdateDynamicFieldsModuleWise(string FieldID, string ModuleID, string ModuleName, string FieldName, string FieldType, string ServerName, string Dbname, string TabName, string Colname, bool IsActive, string Seqno, bool IsMainCol, string Width, bool IsMandatory, string ValueType, string LeftPos, string TopPos,string Str, string Height,bool IsDependent,string ParentID, bool Defaultvisible, string Formula ,bool IsFormulaApply, string ReadServername, string ReadDbname, string ReadTablename, string Readcolname,bool IsWatermarkPrint,bool IsFieldNamePrint,string WatermarkText)
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    // Str is the whole command text; this method does not build or check it, so
                    // the names it uses must match the parameter names bound below.
                    using (SqlCommand cm = new SqlCommand(Str))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.Text;
                        cm.Parameters.AddWithValue("@FieldName", FieldName);
                        cm.Parameters.AddWithValue("@FieldType", FieldType);
                        cm.Parameters.AddWithValue("@ServerName", ServerName);
                        cm.Parameters.AddWithValue("@Dbname", Dbname);
                        // The parameter name is "@Tabname" although the argument is TabName; Str
                        // has to use the names exactly as written in these calls.
                        cm.Parameters.AddWithValue("@Tabname", TabName);
                        cm.Parameters.AddWithValue("@Colname", Colname);
                        cm.Parameters.AddWithValue("@isActive", IsActive);
                        cm.Parameters.AddWithValue("@Seqno", Seqno);
                        cm.Parameters.AddWithValue("@IsMainCol", IsMainCol);
                        cm.Parameters.AddWithValue("@Width", Width);
                        cm.Parameters.AddWithValue("@IsMandatory", IsMandatory);
                        cm.Parameters.AddWithValue("@ValueType", ValueType);
                        cm.Parameters.AddWithValue("@LeftPos", LeftPos);
                        cm.Parameters.AddWithValue("@TopPos", TopPos);
                        cm.Parameters.AddWithValue("@ModuleID", ModuleID);
                        cm.Parameters.AddWithValue("@FieldID", FieldID);
                        cm.Parameters.AddWithValue("@Height", Height);
                        cm.Parameters.AddWithValue("@IsDependent", IsDependent);
                        cm.Parameters.AddWithValue("@ParentID", ParentID);
                        cm.Parameters.AddWithValue("@Defaultvisible", Defaultvisible);
                        cm.Parameters.AddWithValue("@Formula",Formula);
                        cm.Parameters.AddWithValue("@IsFormulaApply",IsFormulaApply);
                        cm.Parameters.AddWithValue("@ReadServerName",ReadServername);
                        cm.Parameters.AddWithValue("@ReadTabName", ReadTablename);
                        cm.Parameters.AddWithValue("@ReadDbname", ReadDbname);
                        cm.Parameters.AddWithValue("@ReadColname",Readcolname);
                        cm.Parameters.AddWithValue("@IsFieldNamePrint",IsFieldNamePrint);
                        cm.Parameters.AddWithValue("@IsWatermarkPrint",IsWatermarkPrint);
                        cm.Parameters.AddWithValue("@WatermarkText",WatermarkText);
                        // Open must come before ExecuteNonQuery. If the statement fails, the
                        // exception skips Close, and disposal at the end of the using releases the
                        // connection.
                        con.Open();
                        cm.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                string ex1 = ex.Message;
                return "Some Error Occured";
            }
        }

        /// <summary>
        /// Returns the active TabViewFields rows that pair this field with this module, so a caller
        /// can test Rows.Count &gt; 0. Because errors are swallowed, a failed query also returns
        /// zero rows and looks the same as "field not in a tab".
        /// </summary>
        public DataTable CheckFieldinTab(string  Fieldid, string Moduleid)
        {
            string Str = "select * from TabViewFields where FieldID=@FieldID and ModuleID=@ModuleID and isactive=1";

            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(Str))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.Text;
                        cm.Parameters.AddWithValue("@FieldID", Fieldid);
                        cm.Parameters.AddWithValue("@ModuleID", Moduleid);
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Calls UpdateDynamicFare on the TravelsAPI database with the enquiry, user, amount,
        /// calculation type, add-in and air code, plus a creation timestamp made here. It returns
        /// "Success", or "Some Error Occured" for any exception.
        /// </summary>
        public string UpdateDynamicFaredb(string Enquiryno, string amount, string Userid, string Addin, string Calctype, string AirCode)
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    using (SqlCommand cm = new SqlCommand("UpdateDynamicFare"))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@Enquiryno", Enquiryno);
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@Amount", amount);
                        // The timestamp comes from the web server's local clock and is formatted
                        // as 24-hour text with seconds, not sent as a DateTime, so the procedure
                        // receives a string in that layout.
                        cm.Parameters.AddWithValue("@Createdon", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.Parameters.AddWithValue("@CalcType", Calctype);
                        cm.Parameters.AddWithValue("@AddIn", Addin);
                        cm.Parameters.AddWithValue("@AirCode", AirCode);



                        con.Open();
                        cm.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                string ex1 = ex.Message;
                return "Some Error Occured";
            }
        }

        public DataSet GetCorpStaff(string Userid, string RecordID)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["TravelsMAIN"].ConnectionString;
            string procedurename = "GetCorpStaff";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@userid", Userid);
                        cm.Parameters.AddWithValue("@recordid", RecordID);
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Calls GetEnquiryList on TravelsAPI with the user, the enquiry number and a time window
        /// that ends at the moment of the call. Errors are swallowed and an empty DataSet is
        /// returned.
        /// </summary>
        public DataSet GetEnquiryList(string Userid,string Type,string enquiryno)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["TravelsAPI"].ConnectionString;
            string procedurename = "GetEnquiryList";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@userid", Userid);
                        cm.Parameters.AddWithValue("@Enquiryno", enquiryno);
                        // @t1 is 15 minutes before @t2. For example, a call at 10:20:00 sends
                        // 10:05:00 and 10:20:00, both as local-clock text. The two DateTime.Now
                        // reads are separate, so the gap can be a few microseconds over 15
                        // minutes.
                        cm.Parameters.AddWithValue("@t1", System.DateTime.Now.AddMinutes(-15).ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.Parameters.AddWithValue("@t2", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        public string SaveOTP(string Userid,string OTP,string Product,string EmulateBy)
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    using (SqlCommand cm = new SqlCommand("SaveOTP"))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@OTPSent", OTP);
                        cm.Parameters.AddWithValue("@Product", Product);
                        cm.Parameters.AddWithValue("@CreationTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.Parameters.AddWithValue("@Createdby", EmulateBy);


                        con.Open();
                        cm.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Success";
            }
            catch (Exception ex)
            {
                string ex1 = ex.Message;
                return "Some Error Occured";
            }
        }

        /// <summary>
        /// Calls VerifyOTP_LoadData with the OTP the user entered and a one-minute window ending
        /// now. Whatever the procedure returns comes back as the DataSet, and the caller reads the
        /// outcome from those tables. An error yields an empty DataSet.
        /// </summary>
        public DataSet VerifyOTP_LoadData(string Userid,string Product,string OTP,string EmulateBy)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "VerifyOTP_LoadData";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@Product", Product);
                        cm.Parameters.AddWithValue("@OTP", OTP);
                        cm.Parameters.AddWithValue("@EmulateBy", EmulateBy);
                        cm.Parameters.AddWithValue("@VerifyTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The window start is one minute before @VerifyTime, in the same
                        // local-clock text format that SaveOTP writes. For example, a call at
                        // 10:01:10 sends 10:00:10 as the start.
                        cm.Parameters.AddWithValue("@VerifyTimestart", System.DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                con.Close();
            }
            return dt;
        }

        /// <summary>
        /// Sends the user, booking type and amount to CheckBookingLimit and returns its result
        /// sets. Amount is a decimal, so it is sent as a numeric parameter rather than text.
        /// </summary>
        public DataSet CheckBookingLimit(string Userid, string Type, decimal Amount)
        {
            string connectionString = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
            string procedurename = "CheckBookingLimit";
            DataSet dt = new DataSet();
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                try
                {
                    using (SqlCommand cm = new SqlCommand(procedurename))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@userid", Userid);
                        cm.Parameters.AddWithValue("@Type", Type);
                        cm.Parameters.AddWithValue("@Amount", Amount);
                        
                        cm.CommandTimeout = 0;
                        using (SqlDataAdapter adp = new SqlDataAdapter(cm))
                        {
                            adp.Fill(dt);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the other readers, errors are rethrown, so connection or procedure
                    // failures reach the caller. The Close below is then skipped, and the using
                    // still disposes the connection.
                    throw;
                }
                con.Close();
            }
            return dt;
        }
        /// <summary>
        /// Records a booking-limit request through RequestBookingLimit with the booking amount, the
        /// difference amount, the product and a local-clock creation time. On success it returns
        /// the text "Request Generated For Approval" rather than "Success", so callers comparing
        /// against "Success" will not match it. Any failure returns "Some Error Occured".
        /// </summary>
        public string RequestBookingLimit(string Userid, decimal BookAmount,string Product,decimal Diffamt)
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["CommonDB_For_UI"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    using (SqlCommand cm = new SqlCommand("RequestBookingLimit"))
                    {
                        cm.Connection = con;
                        cm.CommandType = CommandType.StoredProcedure;
                        cm.Parameters.AddWithValue("@Userid", Userid);
                        cm.Parameters.AddWithValue("@BookAmount", BookAmount);
                        cm.Parameters.AddWithValue("@Product", Product);
                        cm.Parameters.AddWithValue("@CreationTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        cm.Parameters.AddWithValue("@Diffamt", Diffamt);

                        con.Open();
                        cm.ExecuteNonQuery();
                        con.Close();
                    }
                }
                return "Request Generated For Approval";
            }
            catch (Exception ex)
            {
                string ex1 = ex.Message;
                return "Some Error Occured";
            }
        }
        /// <summary>
        /// Runs arbitrary SQL text on a server chosen by name. It returns "Success" when
        /// ExecuteNonQuery completes, and otherwise returns the exception's message text, so any
        /// other returned string is error text. No CommandType or timeout is set, so the command
        /// runs as text with ADO.NET's default 30-second timeout.
        /// </summary>
        public string DynamicQuery(string Query, string Servername)
        {
            try
            {
                string constr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                // Matching ignores case. For example, "cloud2" selects CLOUD2, and "prinerex" or
                // "PrinerexServer" selects PRINEREXServer. Any other name falls back to
                // InsuranceCon. A null Servername throws here, and the outer catch returns that
                // message.
                if(Servername.ToUpper()=="CLOUD2")
                    constr= ConfigurationManager.ConnectionStrings["CLOUD2"].ConnectionString;
                else if(Servername.ToUpper()=="PRINEREXServer".ToUpper() || Servername.ToUpper() == "PRINEREX".ToUpper())
                    constr = ConfigurationManager.ConnectionStrings["PRINEREXServer"].ConnectionString;
                using (SqlConnection con = new SqlConnection(constr))
                {
                    try
                    {
                        using (SqlCommand cm = new SqlCommand(Query))
                        {
                            cm.Connection = con;
                            
                            con.Open();
                            cm.ExecuteNonQuery();
                            // Returning inside the using still disposes the command and the
                            // connection, so no explicit Close is needed on this path.
                            return "Success";
                        }
                    }
                    catch(Exception ex)
                    {
                        string ex1 = ex.Message;
                        // The inner catch covers open and execute failures and hands back the raw
                        // server or driver message.
                        return ex1;
                    }
                    
                }
              
            }
            catch (Exception ex)
            {
                string ex1 = ex.Message;
                // Reached by failures outside the inner try, such as a null Servername or a
                // missing connection string entry.
                return ex1;
            }
        }
    }
}
