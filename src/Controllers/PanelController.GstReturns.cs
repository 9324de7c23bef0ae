/*
 * Handles form-driven actions for bank account checks, a utility bill fetch and GST return
 * reports. Each action reads values from the PostDynamicRequest's PostedJson by field ID or field
 * name. It then calls the utility service through Hitthirdpartyapi, runs database lookups through
 * UserAuthentication, or uses GSTController, and answers with a DynamicPostResp whose fields,
 * messages and table drive the form. GST reporting takes two steps: GSTR2 and GSTRReport can
 * trigger an OTP and show an OTP field, and a later call verifies that OTP and refreshes monthly
 * GSTR data so the report can be built. Each method catches its own errors, and most copy the
 * exception text into Message and remarks.
 */
using MailKit.Net.Smtp;
using MimeKit;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using RestSharp;
using AdminPanelAPI.Models;
using System.Net;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Security.Cryptography.X509Certificates;
using ClosedXML.Excel;
using System.IO.Compression;
using System.Security.Cryptography;
using AdminPanelAPI.Models.GST;
using AdminPanelAPI.Models.Utility;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
      
        /// <summary>
        /// Checks a vendor's bank account against the utility service's CheckBankAccno endpoint.
        /// Field 2664 supplies the account number and field 2665 the IFSC code. The name on the
        /// account and the bank name come back in fields 2666 and 2667.
        /// </summary>
        protected DynamicPostResp CheckVendorbank(PostDynamicRequest myclass)
        {
            DynamicPostResp res = new DynamicPostResp();
            try
            {

                string AC_NUMBER = "";
                string AC_NAME = "";
                string IFSC_CODE = "";
                // Every row is tested against each ID, so if an ID repeats, the last row wins. An
                // ID that never appears leaves its variable as an empty string, and that empty
                // value is sent unchanged.
                foreach (PostedJson row in myclass.PostedJson)
                {
                    if (row.FieldID == "2664")
                        AC_NUMBER = row.FieldValue;
                    if (row.FieldID == "2665")
                        IFSC_CODE = row.FieldValue;
                    if (row.FieldID == "1122")
                        AC_NAME = row.FieldValue;
                }


                // The request reuses CheckPanRequest with blank name parts. Only the account
                // number and IFSC code carry data, along with the fixed flags IsUpdate false and
                // IsRaw true.
                CheckPanRequest req = new CheckPanRequest();
                req.Fname = "";
                req.Mname = "";
                req.Lname = "";
                req.Accountno = AC_NUMBER;
                req.IfscCode =IFSC_CODE;
                req.IsUpdate = false;
                req.IsRaw = true;
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                // The address is the UtilityURL app setting joined directly to the endpoint path,
                // so the setting must end with a slash for the path to land correctly. The reply
                // string is parsed straight into BankResp.
                string res2 = Hitthirdpartyapi(data, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckBankAccno");
                BankResp resp = new BankResp();
                resp = Newtonsoft.Json.JsonConvert.DeserializeObject<BankResp>(res2);
                // The reply is mapped onto two visible form fields. The service's Status text
                // becomes both remarks and Message, so the form shows whatever status the service
                // returned.
                res.fields = new List<RespFields>();
                RespFields obj = new RespFields();
                obj.FieldID = "2666";
                obj.FieldName = "nameonbank";
                obj.Value = resp.NameonBank;
                obj.Visibility = true;
                res.fields.Add(obj);
                RespFields obj2 = new RespFields();
                obj2.FieldID = "2667";
                obj2.FieldName = "Bankname";
                obj2.Visibility = true;
                obj2.Value = resp.Bankname;
                res.fields.Add(obj2);
                res.remarks = resp.Status;
                res.Message = resp.Status;

            }
            catch (Exception ex)
            {
                // Any failure lands here, including a reply that cannot be parsed or that lacks
                // the expected values. The full exception text, stack trace included, goes into
                // both remarks and Message, and any fields already added stay in the response.
                res.remarks = ex.ToString();
                res.Message = ex.ToString();
            }
            return res;
        }
        /// <summary>
        /// Runs the same bank-account check as CheckVendorbank, but for the party form. The account
        /// number and IFSC code come from fields 2709 and 2710, and the results go back in fields
        /// 2711 and 2712.
        /// </summary>
        protected DynamicPostResp CheckPartybank(PostDynamicRequest myclass)
        {
            DynamicPostResp res = new DynamicPostResp();
            try
            {

                string AC_NUMBER = "";
                string AC_NAME = "";
                string IFSC_CODE = "";

                foreach (PostedJson row in myclass.PostedJson)
                {
                    if (row.FieldID == "2709")
                        AC_NUMBER = row.FieldValue;
                    if (row.FieldID == "2710")
                        IFSC_CODE = row.FieldValue;
                }


                CheckPanRequest req = new CheckPanRequest();
                req.Fname = "";
                req.Mname = "";
                req.Lname = "";
                req.Accountno = AC_NUMBER;
                req.IfscCode = IFSC_CODE;
                req.IsUpdate = false;
                req.IsRaw = true;
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                string res2 = Hitthirdpartyapi(data, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckBankAccno");
                BankResp resp = new BankResp();
                resp = Newtonsoft.Json.JsonConvert.DeserializeObject<BankResp>(res2);
                // The output IDs differ from the input IDs read above, so a form that shows the
                // result must define fields 2711 and 2712.
                res.fields = new List<RespFields>();
                RespFields obj = new RespFields();
                obj.FieldID = "2711";
                obj.FieldName = "nameonbank";
                obj.Value = resp.NameonBank;
                obj.Visibility = true;
                res.fields.Add(obj);
                RespFields obj2 = new RespFields();
                obj2.FieldID = "2712";
                obj2.FieldName = "Bankname";
                obj2.Visibility = true;
                obj2.Value = resp.Bankname;
                res.fields.Add(obj2);
                res.remarks = resp.Status;
                res.Message = resp.Status;

            }
            catch (Exception ex)
            {
                res.remarks = ex.ToString();
                res.Message = ex.ToString();
            }
            return res;
        }
        /// <summary>
        /// Runs the same bank-account check as CheckPartybank, with the same input fields 2709 and
        /// 2710 and output fields 2711 and 2712. Its only outbound call is that check, and it
        /// returns the name on the account and the bank name for display.
        /// </summary>
        protected DynamicPostResp CreateParty(PostDynamicRequest myclass)
        {
            DynamicPostResp res = new DynamicPostResp();
            try
            {
                string AC_NUMBER = "";
                string AC_NAME = "";
                string IFSC_CODE = "";
                foreach (PostedJson row in myclass.PostedJson)
                {
                    if (row.FieldID == "2709")
                        AC_NUMBER = row.FieldValue;
                    if (row.FieldID == "2710")
                        IFSC_CODE = row.FieldValue;
                }


                CheckPanRequest req = new CheckPanRequest();
                req.Fname = "";
                req.Mname = "";
                req.Lname = "";
                req.Accountno = AC_NUMBER;
                req.IfscCode = IFSC_CODE;
                req.IsUpdate = false;
                req.IsRaw = true;
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                // Posts to the same CheckBankAccno endpoint as the two methods above, so a change
                // to that endpoint's contract affects all three.
                string res2 = Hitthirdpartyapi(data, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/CommonFunctions/CheckBankAccno");
                BankResp resp = new BankResp();
                resp = Newtonsoft.Json.JsonConvert.DeserializeObject<BankResp>(res2);
                res.fields = new List<RespFields>();
                RespFields obj = new RespFields();
                obj.FieldID = "2711";
                obj.FieldName = "nameonbank";
                obj.Value = resp.NameonBank;
                obj.Visibility = true;
                res.fields.Add(obj);
                RespFields obj2 = new RespFields();
                obj2.FieldID = "2712";
                obj2.FieldName = "Bankname";
                obj2.Visibility = true;
                obj2.Value = resp.Bankname;
                res.fields.Add(obj2);
                res.remarks = resp.Status;
                res.Message = resp.Status;

            }
            catch (Exception ex)
            {
                // As in the other bank checks, the exception text replaces any status, and fields
                // added before the failure remain.
                res.remarks = ex.ToString();
                res.Message = ex.ToString();
            }
            return res;
        }
        /// <summary>
        /// Fetches pending bills for a consumer from the utility service's FetchBillPlan endpoint
        /// and reports their total as the due amount. Biller details come from GetUtilityDetails,
        /// keyed by the vendor value the form sends.
        /// </summary>
        protected DynamicPostResp UtilityFetch(PostDynamicRequest myclass)
        {
            DynamicPostResp dynamicPostResp = new DynamicPostResp();
            try
            {
                string ConsumerNumber = "";
                string Sector = "";
                string UtilityProvider = "";
                string MobileNumber = "";
                // Form fields are matched by name, ignoring case. CAnumber gives the consumer
                // number, UtilityVendor the lookup key, CustomerName the first name and
                // CustomerNumber the mobile number. A row whose FieldName is null throws on
                // ToUpper, and the method ends in the catch.
                foreach (PostedJson formdata in myclass.PostedJson)
                {
                    if (formdata.FieldName.ToUpper() == "CAnumber".ToUpper())
                        ConsumerNumber = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "UtilityVendor".ToUpper())
                        Sector = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "CustomerName".ToUpper())
                        UtilityProvider = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "CustomerNumber".ToUpper())
                        MobileNumber = formdata.FieldValue;
                }

                UserAuthentication dL = new UserAuthentication();
                DataSet dSd = new DataSet();
                // Only the first table is read. Row 0 supplies the BillerID, and every row
                // supplies one parameter name. With no rows, the method returns a response with no
                // fields and no message.
                dSd = dL.GetUtilityDetails(Sector);
                if (dSd.Tables[0].Rows.Count > 0)
                {
                    utilityfetchreq objfetch = new utilityfetchreq();
                    objfetch.BillerID = dSd.Tables[0].Rows[0]["BillerID"].ToString();
                    objfetch.email = "";
                    objfetch.firstname = UtilityProvider;
                    objfetch.IPAddress = "203.0.113.10";
                    objfetch.lastname = "";
                    objfetch.MACAddress = "11-AC-58-21-1B-AA";
                    objfetch.mobile = MobileNumber;
                    // The pay date is the server's current local date in yyyy-MM-dd form.
                    objfetch.PayDate = DateTime.Now.ToString("yyyy-MM-dd");
                    objfetch.parametersLists = new List<ParametersList>();
                    // Each row yields one ParametersList carrying the same consumer number. For
                    // example, two rows named for two parameters send two entries, both holding
                    // that consumer number.
                    for (int i = 0; i < dSd.Tables[0].Rows.Count; i++)
                    {

                        ParametersList parametersList = new ParametersList();
                        parametersList.ParameterName= dSd.Tables[0].Rows[i]["Paramname"].ToString();
                        parametersList.ConnectionNumber = ConsumerNumber;
                        objfetch.parametersLists.Add(parametersList);
                    }

                    string data = Newtonsoft.Json.JsonConvert.SerializeObject(objfetch);
                    string res = Hitthirdpartyapi(data, System.Configuration.ConfigurationManager.AppSettings["UtilityURL"] + "api/UtilityAPI/FetchBillPlan");
                    utilResp objResp = new utilResp();
                    objResp= Newtonsoft.Json.JsonConvert.DeserializeObject<utilResp>(res);
                    decimal pendingamount = 0;
                    // The due amount is the sum of net_billamount over all returned bills. For
                    // example, bills of "120.50" and "79.50" give 200.00 and the message "Bill
                    // Fetch For Rs.200.00". An amount decimal.Parse cannot read, or a missing bill
                    // list, throws into the catch.
                    foreach (Billlist billlist in objResp.billlist)
                    {
                        pendingamount = pendingamount + decimal.Parse(billlist.net_billamount);
                    }
                    // Field 1746 carries the total. Its Visibility is not set here, so it keeps
                    // the RespFields default.
                    dynamicPostResp.fields = new List<RespFields>();
                    RespFields obj = new RespFields();
                    obj.FieldID = "1746";
                    obj.FieldName = "Due Amount";
                    obj.Value = pendingamount.ToString();
                    dynamicPostResp.fields.Add(obj);
                    dynamicPostResp.remarks = "Bill Fetch For Rs." + pendingamount.ToString();
                    dynamicPostResp.Message = "Bill Fetch For Rs." + pendingamount.ToString();
                }



            }
            catch (Exception ex)
            {
                // On failure, the exception text fills Message and remarks, and no due amount
                // field is returned.
                dynamicPostResp.Message = ex.ToString();
                dynamicPostResp.remarks = ex.ToString();
            }
            return dynamicPostResp;
        }
        /// <summary>
        /// Builds a GST report for one company over a date range. For GSTR2/DIFF and
        /// GSTR1/GSTR1DIFF, it first checks whether stored return data exists for every month in
        /// the range. If any month is missing, it requests an OTP from GSTController and shows OTP
        /// fields instead of a report.
        /// </summary>
        protected DynamicPostResp GSTR2(PostDynamicRequest myclass)
        {
            DynamicPostResp dynamicPostResp = new DynamicPostResp();
            try
            {
                string fdate = "";
                string toate = "";
                string company = "";
                string ReportType = "";
                DataTable DT = new DataTable();
                bool ISAPPLYOTP = false;
                string Gstnumber = "";
                string GstPanelID = "";
                string OTPFILTER = "";
                // Field 1608 gives the from date and 1609 the to date, both normalised to
                // yyyy-MM-dd. Field 1610 gives the company, 1611 the report type and 2778 the
                // filter passed to the GSTR-2P builder. A date that DateTime.Parse cannot read
                // throws into the catch.
                foreach (PostedJson row in myclass.PostedJson)
                {
                    if (row.FieldID == "1608")
                    {
                        fdate = DateTime.Parse(row.FieldValue).ToString("yyyy-MM-dd");
                    }
                    else if (row.FieldID == "1609")
                        toate = DateTime.Parse(row.FieldValue).ToString("yyyy-MM-dd"); 
                    else if (row.FieldID == "1610")
                        company = row.FieldValue;
                    else if (row.FieldID == "1611")
                        ReportType = row.FieldValue;
                    else if(row.FieldID == "2778")
                        OTPFILTER = row.FieldValue;

                }
                DT = new DataTable();

                ISAPPLYOTP = false;

                Gstnumber = "";
                GstPanelID = "";
                // The company name is bound to @Value, and only the first row found is used. If no
                // row matches, the GST number and panel ID stay empty, and the month checks below
                // run against an empty GST number.
                String query1 = "select Gstnumber,GstPanelID from INSURANCE.dbo.Products where company_name=@Value and Gstnumber is not null";
                DataTable DTgst = new DataTable();
                UserAuthentication DL2 = new UserAuthentication();
                DTgst = DL2.getdatafromquery(query1, company, "");
                if (DTgst.Rows.Count > 0)
                {
                    Gstnumber = DTgst.Rows[0]["Gstnumber"].ToString();
                    GstPanelID = DTgst.Rows[0]["GstPanelID"].ToString();
                }
                // CDate is a cursor moved forward one month at a time. EDate stays fixed as the
                // end of the walk.
                string CDate = fdate;
                string EDate = toate;
                int StartMonth = DateTime.Parse(CDate).Month;
                int EndMonth = DateTime.Parse(EDate).Month;

                // Only these report types check stored data, using the GSTR-2A rows in
                // GSTR_2_Report_API. Types such as GSTR-2P and GSTR1P skip the check, so
                // ISAPPLYOTP stays false and the report is built directly.
                if (ReportType.ToUpper() == "GSTR2" || ReportType.ToUpper() == "DIFF")
                {
                    while (true)
                    {
                        string HOLDPERIOD = "";
                        // Months are compared as year*12+month, so the day of the month is
                        // ignored. For 2023-11-15 to 2024-01-10, the indices 24287 and 24289 lead
                        // to checks of November, December and then January, where the equal index
                        // ends the walk. A from date later than the to date checks only the from
                        // month.
                        if (DateTime.Parse(CDate).Year * 12 + DateTime.Parse(CDate).Month >= DateTime.Parse(EDate).Year * 12 + DateTime.Parse(EDate).Month)
                        {
                            int mon1 = 0;
                            mon1 = DateTime.Parse(CDate).Month;
                            // The period key is a two-digit month followed by the four-digit year.
                            // For example, March 2024 gives "032024" and November 2023 gives
                            // "112023".
                            if (mon1 < 10)
                            {
                                HOLDPERIOD = "0" + mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            else
                            {
                                HOLDPERIOD = mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            

                            query1 = "select count(*) as Cnt from insurance.dbo.GSTR_2_Report_API where isactive=1 and gstnumber=@Value and fyperiod='" + HOLDPERIOD + "' and reporttype='GSTR-2A'";
                            DataTable DTgst2 = new DataTable();
                            DTgst2.Reset();
                            DTgst2 = DL2.getdatafromquery(query1, Gstnumber, "");
                            int cnt = 0;
                            int.TryParse(DTgst2.Rows[0]["Cnt"].ToString(), out cnt);
                            // A count of zero means the month has no active stored rows. That
                            // single gap is enough to require an OTP, and the walk stops there.
                            if (cnt == 0)
                            {
                                ISAPPLYOTP = true;
                                break;
                            }

                            // This is the last month in the range, so the walk ends after checking
                            // it, whatever the count.
                            break;
                        }
                        else
                        {
                            int mon1 = 0;
                            mon1 = DateTime.Parse(CDate).Month;
                            if (mon1 < 10)
                            {
                                HOLDPERIOD = "0" + mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            else
                            {
                                HOLDPERIOD = mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            query1 = "select count(*) as Cnt from insurance.dbo.GSTR_2_Report_API where isactive=1 and gstnumber=@Value and fyperiod='" + HOLDPERIOD + "' and reporttype='GSTR-2A'";
                            DataTable DTgst2 = DL2.getdatafromquery(query1, Gstnumber, "");
                            int cnt = 0;
                            int.TryParse(DTgst2.Rows[0]["Cnt"].ToString(), out cnt);
                            if (cnt == 0)
                            {
                                ISAPPLYOTP = true;
                                break;
                            }
                            // Advancing with AddMonths keeps the day where possible. For example,
                            // 2024-01-31 becomes 2024-02-29, which is harmless because only the
                            // month and year are compared.
                            CDate = DateTime.Parse(CDate).AddMonths(1).ToString("yyyy-MM-dd");
                        }
                    }
                }
                else if (ReportType.ToUpper() == "GSTR1" || ReportType.ToUpper() == "GSTR1DIFF")
                {
                    // The same month walk as above, but it counts GSTR-1 rows in
                    // GSTR_1_Report_API.
                    while (true)
                    {
                        string HOLDPERIOD = "";
                        if (DateTime.Parse(CDate).Year * 12 + DateTime.Parse(CDate).Month >= DateTime.Parse(EDate).Year * 12 + DateTime.Parse(EDate).Month)
                        {
                            int mon1 = 0;
                            mon1 = DateTime.Parse(CDate).Month;
                            if (mon1 < 10)
                            {
                                HOLDPERIOD = "0" + mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            else
                            {
                                HOLDPERIOD = mon1 + DateTime.Parse(CDate).Year.ToString();
                            }


                            query1 = "select count(*) as Cnt from insurance.dbo.GSTR_1_Report_API where isactive=1 and gstnumber=@Value and fyperiod='" + HOLDPERIOD + "' and reporttype='GSTR-1'";
                            DataTable DTgst2 = new DataTable();
                            DTgst2.Reset();
                            DTgst2 = DL2.getdatafromquery(query1, Gstnumber, "");
                            int cnt = 0;
                            int.TryParse(DTgst2.Rows[0]["Cnt"].ToString(), out cnt);
                            if (cnt == 0)
                            {
                                ISAPPLYOTP = true;
                                break;
                            }

                            break;
                        }
                        else
                        {
                            int mon1 = 0;
                            mon1 = DateTime.Parse(CDate).Month;
                            if (mon1 < 10)
                            {
                                HOLDPERIOD = "0" + mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            else
                            {
                                HOLDPERIOD = mon1 + DateTime.Parse(CDate).Year.ToString();
                            }
                            query1 = "select count(*) as Cnt from insurance.dbo.GSTR_1_Report_API where isactive=1 and gstnumber=@Value and fyperiod='" + HOLDPERIOD + "' and reporttype='GSTR-1'";
                            DataTable DTgst2 = DL2.getdatafromquery(query1, Gstnumber, "");
                            int cnt = 0;
                            int.TryParse(DTgst2.Rows[0]["Cnt"].ToString(), out cnt);
                            if (cnt == 0)
                            {
                                ISAPPLYOTP = true;
                                break;
                            }
                            CDate = DateTime.Parse(CDate).AddMonths(1).ToString("yyyy-MM-dd");
                        }
                    }
                }

                // Report types are dispatched to their builders. GSTR-2P, GSTR2 and DIFF are
                // matched with exact case, while the GSTR1 types ignore case. An unmatched type
                // leaves DT as the empty table created above but still reports "Report Generated".
                // GSTR1P_V2 can also return null here.
                if (!ISAPPLYOTP)
                {
                    if (ReportType == "GSTR-2P")
                        DT = gstr_2P_V2(fdate, toate, company, ReportType, myclass.Userid,OTPFILTER);
                    else if (ReportType == "GSTR2")
                        DT = gstr_2_API(fdate, toate, company, Gstnumber);
                    else if (ReportType == "DIFF")
                        DT = GSTR2_diff_v2(fdate, toate, company);
                    else if (ReportType.ToUpper() == "GSTR1P")
                        DT = GSTR1P_V2(fdate, toate, company);
                    else if (ReportType.ToUpper() == "GSTR1")
                        DT = GSTR1_V2(fdate, toate, company);
                    else if (ReportType.ToUpper() == "GSTR1DIFF")
                        DT = GSTR1Diff_V2(fdate, toate, company);

                    // Both outcomes tag the response with FieldID 2779 and use the report type as
                    // the file name.
                    dynamicPostResp.FieldID = 2779;
                    dynamicPostResp.Table = DT;
                    dynamicPostResp.Message = "Report Generated";
                    dynamicPostResp.remarks = "Report Generated";
                    dynamicPostResp.Filename = ReportType;
                }
                else
                {
                    // Requests an OTP for the company's GST number and panel ID on behalf of the
                    // calling user, so the stored data can be refreshed after verification.
                    GSTController GSTC = new GSTController();
                    gstoptclassreq reqD = new gstoptclassreq();
                    reqD.GstNum = Gstnumber;
                    reqD.GSTPanelID = GstPanelID;
                    reqD.Userid = myclass.Userid;
                    GSTC.GenerateGstOTP_v2(reqD);
                    // Shows fields 1612 (Enter OTP) and 1613 (Verify OTP). Verifygstotp reads the
                    // OTP from field 1612 and hides both fields again.
                    dynamicPostResp.fields = new List<RespFields>();
                    RespFields obj4 = new RespFields();
                    obj4.FieldID = "1612";
                    obj4.FieldName = "Enter OTP";
                    obj4.Value = "";
                    obj4.Visibility = true;
                    dynamicPostResp.fields.Add(obj4);
                    RespFields obj5 = new RespFields();
                    obj5.FieldID = "1613";
                    obj5.FieldName = "Verify OTP";
                    obj5.Value = "";
                    obj5.Visibility = true;
                    dynamicPostResp.fields.Add(obj5);
                    dynamicPostResp.FieldID = 2779;
                    // No report is built on this path, so the table is the empty DT.
                    dynamicPostResp.Table = DT;
                    dynamicPostResp.Message = "OTP Generated";
                    dynamicPostResp.remarks = "OTP Generated";
                    dynamicPostResp.Filename = ReportType;
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a missing date or a lookup that returns no rows, is
                // reported through the exception text.
                dynamicPostResp.Message = ex.ToString();
                dynamicPostResp.remarks = ex.ToString();
            }
            return dynamicPostResp;
        }
        /// <summary>
        /// Verifies the OTP entered in field 1612 for the company's GST number. It then refreshes
        /// GSTR-1 and GSTR-2 data for each month in the date range, so a later GSTR2 call can find
        /// the stored rows and build the report.
        /// </summary>
        public DynamicPostResp Verifygstotp(PostDynamicRequest myclass)
        {
            DynamicPostResp dynamicPostResp = new DynamicPostResp();
            try
            {
                string fdate = "";
                string toate = "";
                string company = "";
                string ReportType = "";
                string OTPFILTER = "";
                DataTable DT = new DataTable();
                bool ISAPPLYOTP = false;
                string Gstnumber = "";
                string GstPanelID = "";
                string OTP = "";
                // Reads the same fields as GSTR2, plus the OTP from field 1612. Each row sets at
                // most one value because of the else-if chain.
                foreach (PostedJson row in myclass.PostedJson)
                {
                    if (row.FieldID == "1608")
                    {
                        fdate = DateTime.Parse(row.FieldValue).ToString("yyyy-MM-dd");
                    }
                    else if (row.FieldID == "1609")
                        toate = DateTime.Parse(row.FieldValue).ToString("yyyy-MM-dd");
                    else if (row.FieldID == "1610")
                        company = row.FieldValue;
                    else if (row.FieldID == "1611")
                        ReportType = row.FieldValue;
                    else if (row.FieldID == "2778")
                        OTPFILTER = row.FieldValue;
                    else if (row.FieldID == "1612")
                        OTP = row.FieldValue;
                }
                DT = new DataTable();

                ISAPPLYOTP = false;

                Gstnumber = "";
                GstPanelID = "";
                String query1 = "select Gstnumber,GstPanelID from INSURANCE.dbo.Products where company_name=@Value and Gstnumber is not null";
                DataTable DTgst = new DataTable();
                UserAuthentication DL2 = new UserAuthentication();
                DTgst = DL2.getdatafromquery(query1, company, "");
                // All work happens only when the company has a GST number. Otherwise the response
                // is returned empty, with no message and no fields.
                if (DTgst.Rows.Count > 0)
                {
                    Gstnumber = DTgst.Rows[0]["Gstnumber"].ToString();
                    GstPanelID = DTgst.Rows[0]["GstPanelID"].ToString();

                    GSTController GSTC = new GSTController();
                    gstoptclassreq req = new gstoptclassreq();
                    req.GstNum = Gstnumber;
                    req.GSTPanelID = GstPanelID;
                    req.Userid = myclass.Userid;
                    req.OTP = OTP;
                    // The verification result text becomes the message. The monthly refresh below
                    // runs whatever text verification returns.
                    string messgae = GSTC.VerifyOTPForGST_v2(req);
                    dynamicPostResp.Message = messgae;
                    dynamicPostResp.remarks = messgae;
                    CommonCls OBJC = new CommonCls();
                    string curr_frmdate = fdate;
                    // This walk compares full dates and stops as soon as the cursor is not
                    // strictly before the to date. For 2024-01-15 to 2024-03-10, it refreshes
                    // January and February, then stops at 2024-03-15. Equal from and to dates
                    // refresh nothing.
                    while(true)
                    {
                        string MONTH = "";
                        if(DateTime.Parse(curr_frmdate)< DateTime.Parse(toate))
                        {
                            if (DateTime.Parse(curr_frmdate).Month<10)
                            {
                                MONTH = "0"+ DateTime.Parse(curr_frmdate).Month.ToString();
                            }
                            else
                            { MONTH = DateTime.Parse(curr_frmdate).Month.ToString(); }
                            // One CommonCls instance is reused for every month, and its GST
                            // number, month and year are overwritten on each pass.
                            OBJC.GstNum = Gstnumber;
                            OBJC.Month = MONTH;
                            OBJC.Year = DateTime.Parse(curr_frmdate).Year.ToString();
                            // GSTR-1 is updated before GSTR-2 for each month, and both use the
                            // two-digit month and four-digit year.
                            GSTC.UpdateGSTR1(Gstnumber, OBJC.Month, OBJC.Year, OBJC);
                            GSTC.UpdateGSTR2(Gstnumber, OBJC.Month, OBJC.Year, OBJC);
                            curr_frmdate = DateTime.Parse(curr_frmdate).AddMonths(1).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Returns fields 1612 and 1613 hidden, which removes the OTP prompt that GSTR2
                    // showed.
                    dynamicPostResp.fields = new List<RespFields>();
                    RespFields obj4 = new RespFields();
                    obj4.FieldID = "1612";
                    obj4.FieldName = "Enter OTP";
                    obj4.Value = "";
                    obj4.Visibility = false;
                    dynamicPostResp.fields.Add(obj4);
                    RespFields obj5 = new RespFields();
                    obj5.FieldID = "1613";
                    obj5.FieldName = "Verify OTP";
                    obj5.Value = "";
                    obj5.Visibility = false;
                    dynamicPostResp.fields.Add(obj5);
                }
            }
            catch (Exception ex)
            {

            }
            // The catch above keeps no exception text. A failure therefore returns whatever was
            // set before it, possibly only the verification message.
            return dynamicPostResp;
        }
        /// <summary>
        /// Builds GSTR1 or DIFF reports for a company. When "Fetch Report From GST" is YES, the
        /// first call requests an OTP and shows field 2001. A second call carrying the OTP verifies
        /// it, refreshes GSTR-1 data month by month and then returns the report table.
        /// </summary>
        protected DynamicPostResp GSTRReport(PostDynamicRequest myclass)
        {
            DynamicPostResp dynamicPostResp = new DynamicPostResp();
            try
            {
                string fromDate = "";
                string toDate = "";
                string Company = "";
                string ReportType = "";
                string ntf = "NO";
                string dbname = "";
                string otp = "";
                // Fields are matched by name, ignoring case. If no "Fetch Report From GST" field
                // is sent, ntf stays "NO" and no OTP step happens.
                foreach (PostedJson formdata in myclass.PostedJson)
                {
                    if (formdata.FieldName.ToUpper() == "From".ToUpper())
                    {
                        fromDate = DateTime.Parse(formdata.FieldValue).ToString("yyyy-MM-dd");
                    }
                    if (formdata.FieldName.ToUpper() == "To".ToUpper())
                    {
                        toDate = DateTime.Parse(formdata.FieldValue).ToString("yyyy-MM-dd");
                    }
                    if (formdata.FieldName.ToUpper() == "Company".ToUpper())
                        Company = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "ReportType".ToUpper())
                        ReportType = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "Fetch Report From GST".ToUpper())
                        ntf = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "dbname".ToUpper())
                        dbname = formdata.FieldValue;
                    if (formdata.FieldName.ToUpper() == "otp".ToUpper())
                        otp = formdata.FieldValue;

                }

                // Only the part before the first "|" is kept as the company name. For example,
                // "X|42" becomes "X".
                if (Company.Contains("|"))
                {
                    string[] vs = Company.Split('|');
                    Company = vs[0].ToString();
                }
                // A null OTP is turned into an empty string so the Length checks below cannot
                // throw.
                if (otp == null)
                    otp = "";
                // There are three cases. YES with no OTP requests one, NO hides the OTP field, and
                // YES with more than two characters verifies. YES with a one- or two-character
                // OTP, or any other ntf value, matches none of them.
                if (ntf.ToUpper() == "YES" && otp.Length == 0)
                {
                    UserAuthentication DL2 = new UserAuthentication();
                    string query1 = "select top(1)Gstnumber,GstPanelID from INSURANCE.dbo.Products where company_name=@Value and gstnumber is not null";
                    DataTable DTgst2 = new DataTable();
                    DTgst2 = DL2.getdatafromquery(query1, Company, "");
                    if (DTgst2.Rows.Count > 0)
                    {
                        GSTController GSTC = new GSTController();
                        // Uses the first product row's GST number and panel ID to request the OTP.
                        // Field 2001 is then shown for the user to enter it.
                        string OTPSTATUS = GSTC.GenerateOTPGST(DTgst2.Rows[0]["Gstnumber"].ToString(), DTgst2.Rows[0]["GstPanelID"].ToString());
                        dynamicPostResp.fields = new List<RespFields>();
                        RespFields obj = new RespFields();
                        obj.FieldID = "2001";
                        obj.FieldName = "Enter OTP";
                        obj.Value = "";
                        obj.Visibility = true;
                        dynamicPostResp.fields.Add(obj);
                    }
                    else
                    {
                        // The company has no product row with a GST number, so no OTP can be
                        // requested.
                        dynamicPostResp.Message = "GST PanelID Not Found";
                        dynamicPostResp.remarks = "GST PanelID Not Found";
                    }

                }
                else if (ntf.ToUpper() == "NO")
                {
                    // Hides field 2001 when fetching from GST is not wanted.
                    dynamicPostResp.fields = new List<RespFields>();
                    RespFields obj = new RespFields();
                    obj.FieldID = "2001";
                    obj.FieldName = "Enter OTP";
                    obj.Value = "";
                    obj.Visibility = false;
                    dynamicPostResp.fields.Add(obj);
                }
                else if (ntf.ToUpper() == "YES" && otp.Length > 2)
                {
                    UserAuthentication DL2 = new UserAuthentication();
                    string query1 = "select top(1)Gstnumber,GstPanelID from INSURANCE.dbo.Products where company_name=@Value and gstnumber is not null";
                    DataTable DTgst2 = new DataTable();
                    DTgst2 = DL2.getdatafromquery(query1, Company, "");
                    if (DTgst2.Rows.Count > 0)
                    {
                        GSTController GSTC = new GSTController();
                        GSTC.VerifyOTPForGST(DTgst2.Rows[0]["Gstnumber"].ToString(), DTgst2.Rows[0]["GstPanelID"].ToString(), otp, myclass.Userid);
                        CommonCls OBJC = new CommonCls();
                        GSTController GSTCV = new GSTController();

                        string curr_frmdate = fromDate;
                        while (true)
                        {
                            string MONTH = "";
                            // This uses the same strict full-date walk as Verifygstotp. For
                            // example, 2024-01-01 to 2024-03-31 refreshes January, February and
                            // March, then stops at 2024-04-01.
                            if (DateTime.Parse(curr_frmdate) < DateTime.Parse(toDate))
                            {
                                if (DateTime.Parse(curr_frmdate).Month < 10)
                                {
                                    MONTH = "0" + DateTime.Parse(curr_frmdate).Month.ToString();
                                }
                                else
                                { MONTH = DateTime.Parse(curr_frmdate).Month.ToString(); }
                                OBJC.GstNum = DTgst2.Rows[0]["Gstnumber"].ToString();
                                OBJC.Month = MONTH;
                                OBJC.Year = DateTime.Parse(curr_frmdate).Year.ToString();
                                GSTCV.UpdateGSTR1(DTgst2.Rows[0]["Gstnumber"].ToString(), OBJC.Month, OBJC.Year, OBJC);
                                curr_frmdate = DateTime.Parse(curr_frmdate).AddMonths(1).ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                DataTable DT = new DataTable();
                // GSTR1P builds nothing here, so the response carries no table.
                if (ReportType.ToUpper() == "GSTR1P")
                {
                }
                else if (ReportType.ToUpper() == "GSTR1")
                {

                    // ApplyOTP is 1 when ntf is anything other than YES, or when it is YES and the
                    // OTP has more than one character. For example, NO with an empty OTP builds
                    // the report, while YES with an empty OTP returns only the OTP prompt set
                    // above.
                    int ApplyOTP = 0;
                    if (ntf.ToUpper() != "YES")
                        ApplyOTP = 1;
                    else if(ntf.ToUpper() == "YES" && otp.Length>1)
                        ApplyOTP = 1;

                    if (ApplyOTP == 1)
                    {
                        DataTable DTROWITEM = new DataTable();
                        DTROWITEM = GSTR1(fromDate, toDate, Company);
                        // The table is placed in the nested REPORT tab, and the message carries
                        // the row count. For example, 12 rows give "12 Record(s) Found..".
                        dynamicPostResp.NestedTab = "REPORT";
                        dynamicPostResp.Table = DTROWITEM;
                        dynamicPostResp.Message = DTROWITEM.Rows.Count + " Record(s) Found..";
                        dynamicPostResp.remarks = DTROWITEM.Rows.Count + " Record(s) Found..";
                        dynamicPostResp.TabVisibility = true;
                        dynamicPostResp.NestedTabVisibility = true;
                    }
                }
                else if (ReportType.ToUpper() == "DIFF")
                {

                    // DIFF follows the same rule as GSTR1 but builds its table with GSTR1Diff.
                    int ApplyOTP = 0;
                    if (ntf.ToUpper() != "YES")
                        ApplyOTP = 1;
                    else if (ntf.ToUpper() == "YES" && otp.Length > 1)
                        ApplyOTP = 1;

                    if (ApplyOTP == 1)
                    {
                        DataTable DTROWITEM = new DataTable();
                        DTROWITEM = GSTR1Diff(fromDate, toDate, Company);
                        dynamicPostResp.NestedTab = "REPORT";
                        dynamicPostResp.Table = DTROWITEM;
                        dynamicPostResp.Message = DTROWITEM.Rows.Count + " Record(s) Found..";
                        dynamicPostResp.remarks = DTROWITEM.Rows.Count + " Record(s) Found..";
                        dynamicPostResp.TabVisibility = true;
                        dynamicPostResp.NestedTabVisibility = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Exceptions above are swallowed without adding text, so the caller receives whatever
            // fields or table were set before the failure.
            return dynamicPostResp;
        }
        /// <summary>
        /// Builds the GSTR-1P table by choosing a data source based on the company. PGSTNUMBER
        /// defaults to empty and is passed through unchanged, and GSTR2 calls this method without
        /// it.
        /// </summary>
        protected DataTable GSTR1P_V2(string Fromdate, string todate, string company, string PGSTNUMBER = "")
        {
            DataTable GST1v2 = new DataTable();
            DataTable DTGST1P_V2 = new DataTable();
            try
            {
                GST1v2 = new DataTable();
                // The company name is compared after uppercasing both sides, so only that one
                // name, in any case, uses get_tkt_data_newv2. Every other company uses
                // getothercompdatav2.
                if (company.ToUpper() == "Veltaza Tours(Regd.)".ToUpper())
                {
                    GST1v2 = get_tkt_data_newv2(Fromdate, todate, company, PGSTNUMBER);
                }
                else
                {
                    GST1v2 = getothercompdatav2(Fromdate, todate, company, PGSTNUMBER);
                }
                DTGST1P_V2 = GST1v2;
            }
            catch (Exception ex)
            {
                // On failure the method returns null rather than an empty table. GSTR2 places that
                // null directly into the response's Table.
                DTGST1P_V2 = null;
            }
            return DTGST1P_V2;
        }
       
       
    }
}
