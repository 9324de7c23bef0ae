/*
 * Backs a group of panel actions that each turn one posted form (a PostDynamicRequest) into a
 * single DynamicPostResp carrying a data grid. Each method pulls its inputs out of PostedJson by
 * field ID, or simply takes the first posted value, and picks a query or helper, sometimes by
 * ModuleID. It then runs that through a UserAuthentication instance or a sibling GST method. On
 * success the response gets remarks and Message "Success", the DataTable, a fixed result FieldID,
 * TabVisibility and IscheckBoxReq set to true. Any exception is caught and returned as remarks
 * "Fail" with the full exception text in Message, FieldID 0 and no table.
 */
using AdminPanelAPI.Models;
using ClosedXML.Excel;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using MailKit.Net.Smtp;
using MimeKit;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Serializers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Web.Http;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {


        #region Get MyEntries V2
        /// <summary>
        /// Searches five mailboxes in parallel for one posted domain and returns every hit in one
        /// table. The search mode is "DOM" for module 309 and "EMAIL" for any other module, and the
        /// result grid goes to field 2784 or 2826 to match.
        /// </summary>
        protected DynamicPostResp FetchEmail(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                // The domain can arrive under either of two field IDs depending on the form. If
                // both are posted, the one later in the list wins because each match overwrites
                // the last.
                var domain = "";
                foreach (PostedJson json in myclass.PostedJson)
                {
                    if (json.FieldID == "2759" || json.FieldID == "2719")
                        domain = json.FieldValue;
                }
                // Only module 309 gets the domain-style search; every other module ID, including
                // an empty one, falls through to "EMAIL".
                string fetchType = "";
                if (myclass.ModuleID == "309")
                    fetchType = "DOM";
                else
                    fetchType = "EMAIL";
                DataTable dtData = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                List<Task<DataTable>> taskList = new List<Task<DataTable>>();
                // Each mailbox query runs on its own thread-pool task, so the five lookups overlap
                // and do not run one after another; only the mailbox name argument differs.
                Task<DataTable> tas1 = Task.Run(() => userAuthentication.fetchemail("alex_gmail_inbox", domain, fetchType));
                taskList.Add(tas1);
                Task<DataTable> tas2 = Task.Run(() => userAuthentication.fetchemail("ben_gmail_inbox", domain, fetchType));
                taskList.Add(tas2);
                Task<DataTable> tas3 = Task.Run(() => userAuthentication.fetchemail("chris_gmail_inbox", domain, fetchType));
                taskList.Add(tas3);
                Task<DataTable> tas4 = Task.Run(() => userAuthentication.fetchemail("dana_gmail_inbox", domain, fetchType));
                taskList.Add(tas4);
                Task<DataTable> tas5 = Task.Run(() => userAuthentication.fetchemail("eve_gmail_inbox", domain, fetchType));
                taskList.Add(tas5);

                // Blocks until all five tasks finish. If any one of them throws, WaitAll raises an
                // AggregateException after the others complete, and the catch below turns the
                // whole call into a Fail response even if the other mailboxes succeeded.
                Task.WaitAll(taskList.ToArray());
                // Clone copies only the first result's columns, not its rows, so the output starts
                // empty with the shared schema. The loop below then adds the first table's rows
                // along with the rest, each exactly once.
                DataTable dtOutput = taskList[0].Result.Clone();

                // Merge folds each mailbox's rows into the output in task order. For example,
                // results of 3, 0, 2, 1 and 4 rows would give one table of 10 rows when no primary
                // key is set on the schema.
                foreach (Task<DataTable> item in taskList)
                {
                    dtOutput.Merge(item.Result);
                }
                // The result field ID follows the same module 309 check as fetchType, so the grid
                // lands on the form that asked for it.
                int fieldid = 0;
                if (myclass.ModuleID == "309")
                    fieldid = 2784;
                else
                    fieldid = 2826;
                resp.remarks = "Success";
                resp.Table = dtOutput;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = fieldid;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                // On failure Message carries ex.ToString(), the full exception text with its stack
                // trace, and resp.Table is left unset.
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        /// <summary>
        /// Looks up aux plans for a posted company and type and returns them as the grid for field
        /// 2787.
        /// </summary>
        protected DynamicPostResp GetAuxplans(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string type = "";
                string company = "";
                // Both inputs default to empty strings when their fields are missing, and they are
                // passed on to GetAuxPlans as they are.
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "2785")//type
                        type = pj.FieldValue;
                    else if (pj.FieldID == "2789")//company
                        company = pj.FieldValue;
                }

                DataTable dt = new DataTable();
                UserAuthentication userAuthentication = new UserAuthentication();
                // The table from GetAuxPlans replaces the empty one made just above; only its
                // result is returned.
                dt = userAuthentication.GetAuxPlans(company, type);

                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 2787;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        /// <summary>
        /// Returns active commission rows for one of two sources chosen by the posted type, shown
        /// in field 2791. Both queries alias their columns to a similar shape (StartDate, EndDate,
        /// BasicPer, YQPer, Flat, CommType, Type), so the same grid can display either one.
        /// </summary>
        protected DynamicPostResp GetCommissions(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string company = "";
                string type = "";
                string agentwise = "";
                // Three inputs are read, but only one of them is used per call: agentwise for the
                // travel branch and company for every other type.
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "1127")//Company
                        company = pj.FieldValue;
                    else if (pj.FieldID == "2758") //type
                        type = pj.FieldValue;
                    else if (pj.FieldID == "1134") // aldevex code
                        agentwise = pj.FieldValue;
                }

                DataTable dt = new DataTable();
                UserAuthentication ua = new UserAuthentication();

                // The type check ignores case, so "travels" or "Travels" both pick the airline
                // commission table filtered by vendor code. Any other value, including an empty
                // one, selects the insurance supplier commission table filtered by company.
                if (type.ToUpper() == "TRAVELS")
                {
                    string query = "select AirlineCode as CompanyCode,StartDate,EndDate,BasicPer,YQPer,Flat,CommType,Journey as Type from PTS_B2B.DBO.Vendor_AirLineCommission WHERE STATUS='Y' AND VendorCode=@value";
                    dt = ua.getdatafromquery(query, agentwise, "");
                }
                else
                {
                    // This branch also returns a product column, which the airline query does not
                    // have, so the two result grids differ by one column.
                    string query = "select sup_id as Code,start_date as StartDate,end_date as EndDate,basic_per as BasicPer, tp_per as YQPer,flat_com as Flat,com_type as CommType,com_rec_type as Type,product from INSURANCE.dbo.sup_commission where company=@value and status='Y'";
                    dt = ua.getdatafromquery(query, company, "");
                }


                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 2791;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        /// <summary>
        /// Lists the business rows for one company and one vendor or branch code, newest start date
        /// first, for field 2793.
        /// </summary>
        protected DynamicPostResp CommEntries(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string company = "";
                string agentwise = "";
                string vendorcode = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "1127")//Company
                        company = pj.FieldValue;
                    else if (pj.FieldID == "1134") // aldevex code
                        agentwise = pj.FieldValue;
                    else if (pj.FieldID == "2794")
                        vendorcode = pj.FieldValue;
                }

                DataTable dt = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                // The company goes into the query text as a literal after passing through
                // EscapeSqlLiteral, while the posted vendor code is handed to getdatafromquery
                // together with the @value filter on branch.
                string query = "select Business_ID ,basic as Basic,tp as TP_YQ,tax as Taxes,Type,Status,com_amt as ComAmt,TDS_per as TDSPER, tds_amt as TDS,net_com_amt as NetCom,gst_per as GSTPer, Gst_Amt as GST,Total_Com as TotalCom" +
                " from INSURANCE.dbo.insurance_vendor_business where company_name='" + EscapeSqlLiteral(company) + "' and branch=@value order by st_date desc";
                dt = ua.getdatafromquery(query, vendorcode, "");

                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 2793;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        /// <summary>
        /// Lists correspondence records for a posted code, ordered by due date, and adds two
        /// columns of attached file names. Module 309 also filters by the posted company and uses
        /// grid field 2796; any other module skips the company filter and uses 2832.
        /// </summary>
        protected DynamicPostResp GetCorres(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string company = "";
                string yatracode = "";
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "2669")//Company
                        company = pj.FieldValue;
                    else if (pj.FieldID == "1134" || pj.FieldID == "2817") // aldevex code
                        yatracode = pj.FieldValue;
                }
                // Letter collects the file names of every attachment whose Type equals @type1 into
                // one comma-separated string, and Others does the same for every other Type.
                // ISNULL turns "no attachments" into an empty string instead of NULL, so each row
                // gets both columns.
                string strLetter = "isnull((select STRING_AGG(Filename,',') from INSURANCE.dbo.approval_pdf where app_id=cr.app_id and Type=@type1),'') as Letter";
                string strOthers = "isnull((select STRING_AGG(Filename,',') from INSURANCE.dbo.approval_pdf where app_id=cr.app_id and Type<>@type1),'') as Others";
                // This is the value the query expects for @type1, passed to getcorres as its third
                // argument, so it decides which attachments count as the Letter column.
                string strType1 = "Letter";
                DataTable dt = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                var query = "";
                // The two query forms differ only in the extra account_of filter. For module 309,
                // a company of "" would match only rows whose account_of is an empty string, not
                // all rows.
                if (myclass.ModuleID == "309")
                    query = "select app_id as CorresID,checker as UploadBy,payment_type as AgreementType,Amount,date as EntryDate,due_date as AgreementDate,company as Type,account_of as Company,Subject,first_party as FirstParty,second_party as SecondParty," +
                 strLetter + "," + strOthers +
                " from INSURANCE.dbo.correspondance cr where yatracode=@value and account_of='" + EscapeSqlLiteral(company) + "' order by due_date";
                else
                    query = "select app_id as CorresID,checker as UploadBy,payment_type as AgreementType,Amount,date as EntryDate,due_date as AgreementDate,company as Type,account_of as Company,Subject,first_party as FirstParty,second_party as SecondParty," +
                 strLetter + "," + strOthers +
                " from INSURANCE.dbo.correspondance cr where yatracode=@value order by due_date";

                // getcorres is used here instead of getdatafromquery because this query carries a
                // second parameter, @type1, besides @value.
                dt = ua.getcorres(query, yatracode, strType1);
                int fieldid = 0;
                if (myclass.ModuleID == "309")
                    fieldid = 2796;
                else
                    fieldid = 2832;

                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = fieldid;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        /// <summary>
        /// Builds one of six GST reports for a date range, company and branch, chosen by the posted
        /// report type. It first looks up the company's GST number. The grid goes to field 2835 for
        /// module 354 and 2798 otherwise.
        /// </summary>
        protected DynamicPostResp GetGstEntries(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string gstvalue = "";
                string gstfrom = "";
                string gstto = "";
                string company = "";
                string dbname = "";
                string branch = "";
                string gstnumber = "";
                string panelvalue = "";
                // Each input can come from one of two field IDs, so the same method serves both
                // form layouts. When both are posted, the later one wins.
                foreach (PostedJson pj in myclass.PostedJson)
                {
                    if (pj.FieldID == "2799" || pj.FieldID== "2836")//Gst sel type
                        gstvalue = pj.FieldValue;
                    else if (pj.FieldID == "2800" || pj.FieldID == "2837")
                        gstfrom = pj.FieldValue;
                    else if (pj.FieldID == "2801" || pj.FieldID == "2838")
                        gstto = pj.FieldValue;
                    else if (pj.FieldID == "2674" || pj.FieldID == "1684") // aldevex code
                        branch = pj.FieldValue;
                    else if (pj.FieldID == "2669")
                        company = pj.FieldValue;
                    else if (pj.FieldID == "2670")
                        dbname = pj.FieldValue;
                }
                // Module 354 always reports on one fixed company and database, whatever was posted
                // for those fields.
                if (myclass.ModuleID == "354")
                {
                    company = "Veltaza Tours(Regd.)";
                    dbname = "VELTAZA";
                }
                //GST Number
                string gstquery = "select Gstnumber,GstPanelID from INSURANCE.dbo.Products where company_name=@Value and Gstnumber is not null";
                // Looks up the company's GST number and panel ID from the product table. Only rows
                // with a non-null GST number are considered.
                DataTable gstdt = new DataTable();
                UserAuthentication ua1 = new UserAuthentication();
                gstdt = ua1.getdatafromquery(gstquery, company, "");
                // Only the first matching row is used. With no match, gstnumber stays "" and is
                // still passed to the GSTR2 report below.
                if (gstdt.Rows.Count > 0)
                {
                    gstnumber = gstdt.Rows[0]["Gstnumber"].ToString();
                    panelvalue = gstdt.Rows[0]["GstPanelID"].ToString();
                }

                DataTable dt = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                // The report type picks exactly one builder. "GSTR-2P", "GSTR2" and "DIFF" must
                // match case exactly, while "GSTR1P", "GSTR1" and "GSTR1DIFF" are compared after
                // ToUpper. For example, "gstr1" runs GSTR1_V2 but "gstr2" matches nothing. An
                // unknown type leaves dt as the empty table made above and still returns Success.
                if (gstvalue == "GSTR-2P")//GSTR-2P
                {
                    // The GSTR-2P builder is the only one that also gets the report type, the
                    // requesting user ID and the database name.
                    dt = gstr_2P_V2(gstfrom, gstto, company, gstvalue, myclass.Userid, dbname, branch);
                }
                else if (gstvalue.ToUpper() == "GSTR1P")
                {
                    dt = GSTR1P_V2(gstfrom, gstto, company, branch);
                }
                else if (gstvalue.ToUpper() == "GSTR1")
                {
                    dt = GSTR1_V2(gstfrom, gstto, company, branch);
                }
                else if (gstvalue == "GSTR2")//GSTR-2
                {
                    // GSTR2 is the only report that uses the GST number found above.
                    dt = gstr_2_API(gstfrom, gstto, company, gstnumber, branch);

                }
                else if (gstvalue == "DIFF")
                {
                    dt = GSTR2_diff_v2(gstfrom, gstto, company, branch);
                }
                else if (gstvalue.ToUpper() == "GSTR1DIFF")
                {
                    dt = GSTR1Diff_V2(gstfrom, gstto, company, branch);
                }
                // The grid field follows the same module 354 check that fixed the company above.
                int fieldid = 0;
                if (myclass.ModuleID == "354")
                    fieldid = 2835;
                else
                    fieldid = 2798;

                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>() { };
                resp.FieldID = fieldid;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;

        }

        #endregion

        #region Update Email Templates
        /// <summary>
        /// Saves one posted record into a table defined by the button's configuration. It inserts a
        /// new row when no row has the key value yet, and otherwise updates the existing row's
        /// non-key columns.
        /// </summary>
        protected DynamicPostResp Updateemailtemplates(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                // Both IDs must be numeric strings; Int32.Parse throws on anything else, which the
                // catch reports as Fail. The returned set is read as two tables: per-field column
                // mappings (FieldID, colname, Ismaincol) and the target definition (dbname,
                // tabname, the key Fieldid and its colname).
                DataSet dss = ua.GetFieldsforButtonPost(Int32.Parse(myclass.ModuleID), Int32.Parse(myclass.ButtonID));
                DataTable dt = dss.Tables[0];
                DataTable dt1 = dss.Tables[1];
                string dbname = "";
                string tablename = "";
                string paramvalues = "";
                string colname = "";
                string parampostvalue = "";
                // With no target definition row, nothing is written and the response is a plain
                // Fail, not an exception.
                if (dt1.Rows.Count > 0)
                {
                    dbname = dt1.Rows[0]["dbname"].ToString();
                    tablename = dt1.Rows[0]["tabname"].ToString();

                    string checkquery = "";
                    string value1 = "";
                    string value1name = "";
                    // Finds the posted value of the configured key field and the column it maps
                    // to. The loop stops at the first match, so a repeated key field uses its
                    // first value.
                    foreach (PostedJson post in myclass.PostedJson)
                    {
                        if (post.FieldID == dt1.Rows[0]["Fieldid"].ToString())
                        {
                            value1 = post.FieldValue;
                            value1name = dt1.Rows[0]["colname"].ToString();
                            break;
                        }
                    }

                    // Builds parallel lists of column names and quoted values from every posted
                    // field that has a mapping. Posted fields with no mapping are skipped, so the
                    // two lists stay the same length.
                    foreach (PostedJson post in myclass.PostedJson)
                    {

                        // Select filters the mapping table by FieldID, and the matches are copied
                        // into an empty clone with the same schema; only the first match is used
                        // as the mapping.
                        DataTable dt3 = dt.Clone();
                        foreach (DataRow ss11 in dt.Select("FieldID='" + EscapeSqlLiteral(post.FieldID) + "'"))
                            dt3.ImportRow(ss11);
                        if (dt3.Rows.Count > 0)
                        {
                            // For example, posted fields mapped to Subject and Body with values
                            // "Hi" and "Text" build "Subject,Body," and "'Hi','Text'," here. After
                            // the trailing commas are trimmed, the insert reads "insert into
                            // db.dbo.tab(Subject,Body) Values('Hi','Text')".
                            paramvalues = paramvalues + dt3.Rows[0]["colname"].ToString() + ",";
                            parampostvalue = parampostvalue + "'" + EscapeSqlLiteral(post.FieldValue) + "',";
                        }
                    }
                    // Both lists end in one extra comma that is cut here. If no posted field had a
                    // mapping, the strings are empty, Substring(0, -1) throws, and the catch turns
                    // that into Fail.
                    paramvalues = paramvalues.Substring(0, paramvalues.Length - 1);
                    parampostvalue = parampostvalue.Substring(0, parampostvalue.Length - 1);
                    // The existence check matches on the key column, with the key value passed in
                    // to fill @value.
                    checkquery = "select * from " + dbname + ".dbo." + tablename + " Where " + value1name + "=@value";
                    DataTable dt1a = new DataTable();
                    dt1a = ua.getdatafromquery(checkquery, value1, "");
                    // No existing row means an insert with every mapped column, including the key.
                    // Otherwise an update is built that sets only the columns that are not main
                    // columns and matches rows on the key value.
                    if (dt1a.Rows.Count == 0)
                        colname = "insert into " + dbname + ".dbo." + tablename + "(" + paramvalues + ") Values(" + parampostvalue + ")";
                    else
                    {
                        colname = "Update " + dbname + ".dbo." + tablename + " Set ";
                        foreach (PostedJson post in myclass.PostedJson)
                        {
                            DataTable dt2 = dt.Clone();
                            foreach (DataRow ss11 in dt.Select("FieldID='" + EscapeSqlLiteral(post.FieldID) + "'"))
                                dt2.ImportRow(ss11);
                            if (dt2.Rows.Count > 0)
                            {
                                // Ismaincol must hold text that bool.Parse accepts, "True" or
                                // "False" in any case; other text throws into the catch. Main
                                // columns are left out of SET, so the key is never rewritten by
                                // the update.
                                if (!bool.Parse(dt2.Rows[0]["Ismaincol"].ToString()))
                                {
                                    colname = colname + dt2.Rows[0]["colname"].ToString() + "='" + EscapeSqlLiteral(post.FieldValue) + "',";
                                }
                            }

                        }
                        // Cuts the trailing comma left by the last SET item before the WHERE
                        // clause is appended.
                        colname = colname.Substring(0, colname.Length - 1);
                        colname = colname + " Where " + value1name + "='" + EscapeSqlLiteral(value1) + "'";
                    }
                    // The finished insert or update statement is handed to UpdateBillseries to
                    // run; its outcome is not checked here, and Success is reported once it
                    // returns.
                    ua.UpdateBillseries(colname);
                    resp.remarks = "Success";
                    resp.Message = "Success";
                    resp.fields = new List<RespFields>() { };
                    resp.FieldID = 0;
                    resp.TabVisibility = true;
                }
                else
                {
                    // Reached only when the button has no target definition row; Message is the
                    // literal "Fail" and not an exception text.
                    resp.remarks = "Fail";
                    resp.Message = "Fail";
                    resp.fields = new List<RespFields>() { };
                    resp.FieldID = 0;
                    resp.TabVisibility = true;
                }

            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }


        #endregion

        #region Get fixed Departure

        /// <summary>
        /// Returns every fixed-departure row for one vendor source as the grid for field 2804.
        /// </summary>
        protected DynamicPostResp GetFixedDeparture(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                // Uses the first posted value whatever its field ID. An empty PostedJson makes the
                // index throw, which the catch reports as Fail.
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string param = "select * from TRAVELSAPI.dbo.FixedDepartures where VendorSource=@value";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(param, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2804;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Giftcards
        /// <summary>
        /// Lists gift card products from one of two catalogue tables, picked by the first posted
        /// value, for field 2806.
        /// </summary>
        protected DynamicPostResp GetGifcards(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;
                string query = "";
                // The check ignores case, so "pinelb" also picks GiftProducts; every other value,
                // including "", reads GiftProducts_razorpay.
                if (vendorcode.ToUpper() == "PINELB")
                    query = "select ProductID,ProductName,MinQty,MaxQty,ImageURL from GiftCard.dbo.GiftProducts";
                else
                    query = "select ProductID,ProductName,MinQty,MaxQty,ImageURL from GiftCard.dbo.GiftProducts_razorpay";
                DataTable dt = new DataTable();

                // This uses the GetDataFromQuery variant with an empty second argument and "DLF"
                // as the third, because the query has no @value parameter.
                dt = ua.GetDataFromQuery(query, "", "DLF");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2806;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Simcard
        /// <summary>
        /// Lists SIM card plans for the company given as the first posted value, as the grid for
        /// field 2808.
        /// </summary>
        protected DynamicPostResp GetSimCarddata(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                // The company goes into the query text as a literal after EscapeSqlLiteral, not as
                // @value, which fits the empty second argument passed to GetDataFromQuery below.
                query = "select CountryName,PlanAmount,Planname,PlanDescription,Currency from forex.dbo.SimCardData where Company='" + EscapeSqlLiteral(vendorcode) + "'";

                DataTable dt = new DataTable();
                dt = ua.GetDataFromQuery(query, "", "DLF");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2808;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }

        #endregion

        #region Get Currency Data
        /// <summary>
        /// Lists currencies and prices for the vendor code given as the first posted value, as the
        /// grid for field 2810.
        /// </summary>
        protected DynamicPostResp GetCurrencydata(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                // Rows come back in DisplayOrder, so the grid follows the configured display
                // sequence and not alphabetical order.
                query = "select Currencyname,CurrencyCode,Price,LastUpdate,Vendor from FOREX.DBO.CurrencyList where VendorCode='" + EscapeSqlLiteral(vendorcode) + "' order by DisplayOrder ";

                DataTable dt = new DataTable();
                dt = ua.GetDataFromQuery(query, "", "DLF");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2810;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }

        #endregion

        #region Get Visa
        /// <summary>
        /// Returns every visa type row for the vendor code given as the first posted value, as the
        /// grid for field 2816.
        /// </summary>
        protected DynamicPostResp GetVisa(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                query = "select * from  VISA.dbo.VisaTypes where vendorcode=@value";

                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2816;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get CC
        /// <summary>
        /// Lists the credit card records tied to the code given as the first posted value, as the
        /// grid for field 2825.
        /// </summary>
        protected DynamicPostResp GetCC(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                query = "select owner,card_no,Bank,Category,limit,status,ifsc_code,aldevex_code,company_name,Accno,benef from INSURANCE.dbo.credit_cards where aldevex_code=@value";

                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2825;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }

        #endregion

        #region Annexure
        /// <summary>
        /// Returns one agent's active commission terms from two tables stacked into one grid for
        /// field 2829. Airline terms come first and the other product terms follow.
        /// </summary>
        protected DynamicPostResp GetCom(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                // Both SELECTs produce 15 columns in the same order, which UNION ALL needs. The
                // column names shown come from this first SELECT, so the aliases in the second one
                // only line the values up.
                query = "select userid,Product,airlinecode as Company,trip,startdate,enddate,commissiontype,basic,yq as YQ_TP,com_flat,service_charge,sc_type,sc_basic,sc_yq as sc_yq_tp,sc_flat from PTS_B2B.dbo.PTS_Agent_comm_per where status='y' and userid=@value";
                query += " union all";
                // This table has no service charge column, so 0 fills that slot. UNION ALL keeps
                // duplicate rows instead of removing them, and @value in both branches gets the
                // same posted user ID.
                query += " select userid,product,company as Company,code as Trip,stdate as startdate,enddate,com_type as commissiontype,basic_per as basic,tp_per as YQ_TP,flat_com as com_flat,0 as service_charge ,sc_type,basic_per_sc as sc_basic,tp_per_sc as  sc_yq_tp,flat_sc as sc_flat from INSURANCE.dbo.agentwisecomm where status='y' and userid=@value";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2829;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Party comm entries
        /// <summary>
        /// Lists one party's commission entries in start-date order for field 2831, using the first
        /// posted value as the party.
        /// </summary>
        protected DynamicPostResp Getpartycomentries(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                query = "select com_id,party,com_type,basic,tp,tax,Total,status,st_date,end_date,party_tds,TDS_PER,final_com_amt from INSURANCE.dbo.insurance_agent_comm where party=@value order by st_date";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2831;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Utilities assigned
        /// <summary>
        /// Lists the numbers and connections assigned to the user given as the first posted value,
        /// as the grid for field 2839.
        /// </summary>
        protected DynamicPostResp Getutilityassigned(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                query = "SELECT number,connection,utilitytype,company  FROM insurance.dbo.phone where assignto=@value";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2839;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Training
        /// <summary>
        /// Returns training module progress rows (hours, minutes and seconds completed, and status)
        /// for the user given as the first posted value, as the grid for field 2841.
        /// </summary>
        protected DynamicPostResp GetTrainings(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                query = "select ModuleName,Duration,Completed_Hours,Completed_Mins,Completed_Secs,Status from INSURANCE.dbo.POS_ModulesAssigned where UserID=@value";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2841;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

        #region Get Exams
        /// <summary>
        /// Lists the exams shared with one user together with each exam's date, time, duration and
        /// end time, as the grid for field 2843.
        /// </summary>
        protected DynamicPostResp GetExams(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                UserAuthentication ua = new UserAuthentication();
                string vendorcode = myclass.PostedJson[0].FieldValue;

                string query = "";
                // The comma join with the ExamRefCode condition acts as an inner join, so a shared
                // exam with no matching row in ExamLists is left out of the result.
                query = "select pos.*,exm.ExamDate,exm.ExamTime,exm.Duration,exm.EndTime from INSURANCE.dbo.ExamsSharedWithPOS pos,INSURANCE.dbo.ExamLists exm where exm.ExamRefCode=pos.ExamRefCode and Userid=@value";
                DataTable dt = new DataTable();
                dt = ua.getdatafromquery(query, vendorcode, "");
                resp.remarks = "Success";
                resp.Message = "Success";
                resp.FieldID = 2843;
                resp.fields = new List<RespFields>() { };
                resp.TabVisibility = true;
                resp.Table = dt;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>() { };
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }

            return resp;


        }
        #endregion

    }
}
