/*
 * Serves the approval dashboard and ledger lookups as a set of Web API endpoints on
 * PanelController. Each action first compares the request's Userid with the authenticated identity
 * name, ignoring case, and only then calls a fresh UserAuthentication instance to fetch data. The
 * voucher endpoints build a per-year database name from the Aldevex value and query its Voucher
 * table. The approval endpoints reshape the returned tables into nested year, payment_type and
 * (paymentfor, sub_drpdwn, label1) counts. Every response in this file is sent with HTTP 201
 * Created, whether or not data was found or the user matched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Approvals;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns Voucher rows for one party or vendor sub-ledger, read from the database named by
        /// the company's Aldevex value plus the digits of the requested year.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetPartyVendorTransactions")]
        public HttpResponseMessage GetPartyVendorTransactions(Yearwisepartyvendordetailsreq myclass)
        {
            // The identity's Name is the value the request's Userid must match below; the cast
            // assumes the principal carries a ClaimsIdentity.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            DataSet ds = new DataSet();
            // Userid must be non-null because ToUpper is called on it directly. On a mismatch ds
            // stays empty, and the caller still gets 201 with an empty DataSet.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objauth = new UserAuthentication();
                DataTable dtYatradetails = new DataTable();
                // The lookup always passes "PARTY", whatever myclass.Type holds. Only the Aldevex
                // column of the first row is used, and with no rows nothing is queried.
                dtYatradetails = objauth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                string Aldevex = "", AldevexDB = "", Year = "";
                if (dtYatradetails.Rows.Count > 0)
                {
                    Aldevex = dtYatradetails.Rows[0]["Aldevex"].ToString();
                    // Only digits of Year survive, so "2023-24" becomes "202324" and null becomes
                    // empty. The caller must therefore send exactly the digits the database name
                    // ends with, since they are appended unchanged to Aldevex.
                    Year = new string((myclass.Year ?? "").Where(char.IsDigit).ToArray());
                    AldevexDB = Aldevex + Year;


                    string strQry = "";
                    string PartyVendorCode = "";

                    // Type is matched case-insensitively to a fixed account code. Any value other
                    // than PARTY or VENDOR leaves PartyVendorCode as an empty string.
                    if (myclass.Type.ToUpper() == "PARTY") { PartyVendorCode = "162010"; }
                    else if (myclass.Type.ToUpper() == "VENDOR") { PartyVendorCode = "250010"; }

                    // "ALL" drops the VC_TYPE condition, and any other value filters on
                    // @TransType. The database name is concatenated into the text because SQL
                    // identifiers cannot be passed as parameters. Rows come back ordered by
                    // voucher date, then voucher number.
                    if (myclass.TransactionType.ToUpper() == "ALL") 
                        strQry = "select VC_TYPE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_DR_CR,VC_AMOUNT,VC_SUB_LED,VC_PAY_TO from " + AldevexDB + ".dbo.Voucher where VC_SUB_LED=@SubCode AND VC_CODE=@Code ORDER BY VC_VOUCHDT,VC_VOUCHNO"; 
                    else strQry = "select VC_TYPE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_DR_CR,VC_AMOUNT,VC_SUB_LED,VC_PAY_TO from " + AldevexDB + ".dbo.Voucher where VC_TYPE=@TransType AND VC_SUB_LED=@SubCode AND VC_CODE=@Code ORDER BY VC_VOUCHDT,VC_VOUCHNO";
                    UserAuthentication objAuthentication = new UserAuthentication();
                    DataTable dtData = new DataTable();
                    // The helper receives the account code, the caller's sub-ledger Code, the
                    // transaction type and the finished query text.
                    dtData = objAuthentication.GetPARTYVENTransData(PartyVendorCode, myclass.Code, myclass.TransactionType, strQry);
                    ds.Tables.Add(dtData);
                    // The table is renamed so the serialized DataSet exposes it under the key
                    // "Transactions".
                    ds.Tables[0].TableName = "Transactions";
                }
            }
            return Request.CreateResponse(HttpStatusCode.Created, ds);
        }

        /// <summary>
        /// Returns every Voucher row for one VC_CODE from the database of the financial year that
        /// contains today.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetStatsTransDetails")]
        public HttpResponseMessage GetStatsTransDetails(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);

            DataSet ds = new DataSet();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataTable dtYatradetails = new DataTable();
                UserAuthentication objauth = new UserAuthentication();
                dtYatradetails = objauth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                // With no Aldevex row, the method returns an empty DataSet straight away instead
                // of building a query.
                if (dtYatradetails.Rows.Count == 0)
                    return Request.CreateResponse(HttpStatusCode.Created, ds);
                string Aldevex = dtYatradetails.Rows[0]["Aldevex"].ToString();

                string AldevexDB = "", Year = "";
                AldevexDB = Aldevex;
                // The financial year is taken to start in April. February 2025 gives suffix 2024,
                // while May 2025 gives 2025. AldevexDB is then Aldevex followed by that four-digit
                // year.
                if (DateTime.Now.Month < 4)
                {
                    AldevexDB = AldevexDB + DateTime.Now.AddYears(-1).Year.ToString();
                    Year = DateTime.Now.AddYears(-1).Year.ToString();
                }
                else
                {
                    AldevexDB = AldevexDB + DateTime.Now.Year.ToString();
                    Year = DateTime.Now.Year.ToString();
                }


                string StrSql;
                StrSql = "";
                StrSql = "";

                DataTable DtData;
                DtData = new DataTable();
                // This query filters only on VC_CODE, with no sub-ledger or voucher type
                // condition, and orders rows by date then voucher number.
                StrSql = "select VC_TYPE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_DR_CR,VC_AMOUNT,VC_SUB_LED,VC_PAY_TO from " + AldevexDB + ".dbo.Voucher where VC_CODE=@CODE ORDER BY VC_VOUCHDT,VC_VOUCHNO";

                UserAuthentication obj;
                obj = new UserAuthentication();
                // RecordID from the request is passed as the code value for the query.
                DtData = obj.GetPARTYVENData(myclass.RecordID, StrSql);


                ds.Tables.Add(DtData);
                ds.Tables[0].TableName = "Transactions";
            }
            return Request.CreateResponse(HttpStatusCode.Created, ds);
        }

        /// <summary>
        /// Builds the dashboard in three parts: counts per status, the same under the "ALL" filter,
        /// and a year-wise tree of payment types and their sub-groupings.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ApprovalDashBoard")]
        public HttpResponseMessage ApprovalDashBoard(CommonCls myclass)
        {
            // The roles sequence is lazy and is not evaluated anywhere in this method.
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet ds = new DataSet();
            ApprovalsDashboardResp resp = new ApprovalsDashboardResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();

                /* To Get StatusWise Dashboard Data */
                ds = userAuthentication.GetApprovalsDashboardData(myclass.Userid, "STATUS", myclass.SearchKey);
                // Every table in the returned DataSet is walked, and each row must carry "status"
                // and "CNT" columns. Tables with no rows add nothing.
                if (ds != null)
                {
                    resp.StatusApprovals = new List<ApprovalStatus>();
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        if (ds.Tables[i].Rows.Count > 0)
                        {
                            for (int j = 0; j < ds.Tables[i].Rows.Count; j++)
                            {
                                ApprovalStatus approvalStatus = new ApprovalStatus();
                                approvalStatus.Status = ds.Tables[i].Rows[j]["status"].ToString();
                                approvalStatus.Count = ds.Tables[i].Rows[j]["CNT"].ToString();

                                DataSet approvalsCompanies = new DataSet();
                                // A separate company breakdown is fetched for each status row, so
                                // the number of extra calls grows with the number of status rows.
                                approvalsCompanies = userAuthentication.GetApprovalsCompany(myclass.Userid, approvalStatus.Status);
                                if (approvalsCompanies != null)
                                {
                                    approvalStatus.companies = new List<ApprovalsCompanies>();
                                    // Only Tables[0] of the company result is read, and it must
                                    // exist whenever the DataSet is non-null. Each row supplies
                                    // COMPANY and cnt, which are kept as strings.
                                    for (int k = 0; k < approvalsCompanies.Tables[0].Rows.Count; k++)
                                    {
                                        ApprovalsCompanies Cmp = new ApprovalsCompanies();
                                        Cmp.CompanyName = approvalsCompanies.Tables[0].Rows[k]["COMPANY"].ToString();
                                        Cmp.Count = approvalsCompanies.Tables[0].Rows[k]["cnt"].ToString();
                                        approvalStatus.companies.Add(Cmp);

                                    }
                                }


                                resp.StatusApprovals.Add(approvalStatus);
                            }
                        }
                    }
                }

                // Reset empties the DataSet before the variable is pointed at the next result.
                ds.Reset();
                /* To Get AllApprovals Dashboard Data */
                ds = userAuthentication.GetApprovalsDashboardData(myclass.Userid, "ALL", myclass.SearchKey);
                // This block mirrors the status block but with the "ALL" filter. Company
                // breakdowns are still looked up by each row's status value, not by "ALL".
                if (ds != null)
                {
                    resp.AllApprovals = new List<ApprovalStatus>();
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        if (ds.Tables[i].Rows.Count > 0)
                        {
                            for (int j = 0; j < ds.Tables[i].Rows.Count; j++)
                            {
                                ApprovalStatus RespApprovalStatus = new ApprovalStatus();
                                RespApprovalStatus.Status = ds.Tables[i].Rows[j]["status"].ToString();
                                RespApprovalStatus.Count = ds.Tables[i].Rows[j]["CNT"].ToString();

                                DataSet ds1 = new DataSet();
                                // The lookup is keyed on this row's status, so two rows with the
                                // same status receive identical company lists.
                                ds1 = userAuthentication.GetApprovalsCompany(myclass.Userid, RespApprovalStatus.Status);
                                if (ds1 != null)
                                {
                                    RespApprovalStatus.companies = new List<ApprovalsCompanies>();
                                    for (int k = 0; k < ds1.Tables[0].Rows.Count; k++)
                                    {
                                        ApprovalsCompanies Cmp = new ApprovalsCompanies();
                                        Cmp.CompanyName = ds1.Tables[0].Rows[k]["COMPANY"].ToString();
                                        Cmp.Count = ds1.Tables[0].Rows[k]["cnt"].ToString();
                                        RespApprovalStatus.companies.Add(Cmp);

                                    }
                                }

                                resp.AllApprovals.Add(RespApprovalStatus);
                            }
                        }
                    }
                }


                /* To Get YearWise Data*/
                ds = userAuthentication.GetApprovalsDetails(myclass.Userid, "ALL", "ALL", myclass.SearchKey);
                // Both filters are "ALL" here. Tables[0] holds detail rows with FinancialYear,
                // payment_type, paymentfor, sub_drpdwn and label1, and Tables[1] holds one row per
                // FinancialYear with its cnt.
                if (ds != null)
                {
                    DataTable dt = ds.Tables[1];
                    resp.YearWise = new ApprovalsDetailsResp();
                    resp.YearWise.years = new List<ApprovalsYears>();

                    resp.YearWise.years = new List<ApprovalsYears>();
                    DataTable dtdata = ds.Tables[0];
                    // Years appear in the order of Tables[1]. FinancialYear must be integer text,
                    // otherwise int.Parse throws and the request fails.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var yearsData = new ApprovalsYears()
                        {

                            Year = int.Parse(dt.Rows[i]["FinancialYear"].ToString()),
                            YearCount = dt.Rows[i]["cnt"].ToString()
                        };
                        yearsData.subHeads = new List<ApprovalSubHead>();
                        // Detail rows are matched on exact string equality with the parsed year
                        // written back out. "2024" matches, but "02024" or " 2024" would not.
                        // Field<string> also requires the column to be typed as string.
                        var filterdata = dtdata.AsEnumerable().Where(row => row.Field<string>("FinancialYear") == yearsData.Year.ToString());
                        // Groups the year's detail rows by payment_type, and Count is the number
                        // of rows of that type within the year.
                        var groupedInfo = filterdata.GroupBy(row => row.Field<string>("payment_type"))
                              .Select(group => new
                              {
                                  Value = group.Key,
                                  Count = group.Count()
                              });

                        foreach (var subHead in groupedInfo)
                        {
                            ApprovalSubHead apsubHead = new ApprovalSubHead();
                            apsubHead.SubHead = subHead.Value;
                            apsubHead.SubHeadCount = subHead.Count.ToString();
                            DataTable FilteredTabledata = new DataTable();
                            // Clone copies only the schema, giving an empty table with matching
                            // columns into which ImportRow can copy the matched rows.
                            FilteredTabledata = dtdata.Clone();
                            //// Filter the rows based on the string column
                            DataRow[] filteredRows = dtdata.Select($"payment_type='{apsubHead.SubHead}' and FinancialYear='{yearsData.Year}'");

                            //// Add filtered rows to the new DataTable
                            foreach (DataRow row in filteredRows)
                            {
                                // ImportRow copies each row's values into the cloned table without
                                // detaching it from dtdata.
                                FilteredTabledata.ImportRow(row);
                            }

                            DataView view = new DataView(FilteredTabledata);
                            DataTable distinctValues = view.ToTable(true, "paymentfor", "sub_drpdwn", "label1");
                            // Rows are grouped by the three-field key, and the anonymous type
                            // compares all three values. Two rows with ("Rent","Office","A") and
                            // one with ("Rent","Office","B") give two entries, counting 2 and 1.
                            var data = FilteredTabledata.AsEnumerable()
                                     .GroupBy(row => new
                                     {
                                         PaymentFor = row.Field<string>("paymentfor"),
                                         SubDrpdwn = row.Field<string>("sub_drpdwn"),
                                         Label1 = row.Field<string>("label1")

                                     })
                                     .Select(group => new
                                     {
                                         PaymentFor = group.Key.PaymentFor,
                                         Value1 = group.Key.SubDrpdwn,
                                         Value2 = group.Key.Label1,
                                         count = group.Count()
                                     });
                            // The list is created even when the grouping yields nothing, so
                            // serialized output shows an empty array rather than null.
                            apsubHead.approvalHeadData = new List<ApprovalSubheadData>();
                            foreach (var item in data)
                            {
                                ApprovalSubheadData subheadData = new ApprovalSubheadData();
                                subheadData.PaymentFor = item.PaymentFor;
                                subheadData.Value1 = item.Value1;
                                subheadData.Value2 = item.Value2;
                                subheadData.count = item.count;
                                apsubHead.approvalHeadData.Add(subheadData);
                            }


                            yearsData.subHeads.Add(apsubHead);
                        }

                        // The year entry is added after all its payment types, carrying the
                        // YearCount from Tables[1] rather than a count of rows matched here.
                        resp.YearWise.years.Add(yearsData);
                    }
                }
            }
            else
                resp.ErrorMessage = "Invalid User";
              // Both the success and "Invalid User" paths reach this line, so the status code
              // alone does not tell the two apart.
              var message = Request.CreateResponse(HttpStatusCode.Created, resp);
            return message;

        }


        /// <summary>
        /// Builds the same year, payment_type and sub-grouping tree as the dashboard's year-wise
        /// part, but narrowed by the caller's InputType and Company, and returns it as the whole
        /// response.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ApprovalDetails")]
        public HttpResponseMessage ApprovalDetails(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet ds = new DataSet();
            ApprovalsDetailsResp resp = new ApprovalsDetailsResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

                /* To Get YearWise Data*/
                UserAuthentication userAuthentication = new UserAuthentication();
                // InputType, Company and SearchKey are passed through unchanged. The result must
                // again hold detail rows in Tables[0] and per-year totals in Tables[1].
                ds = userAuthentication.GetApprovalsDetails(myclass.Userid, myclass.InputType, myclass.Company, myclass.SearchKey);
                if (ds != null)
                {
                    // Indexing Tables[1] requires the result to have at least two tables whenever
                    // it is non-null.
                    DataTable dt = ds.Tables[1];
                    resp.years = new List<ApprovalsYears>();
                    DataTable dtdata = ds.Tables[0];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var yearsData = new ApprovalsYears()
                        {

                            Year = int.Parse(dt.Rows[i]["FinancialYear"].ToString()),
                            YearCount = dt.Rows[i]["cnt"].ToString()
                        };
                        yearsData.subHeads = new List<ApprovalSubHead>();
                        // Year matching uses string equality on the parsed year, so FinancialYear
                        // values must be plain integer text in both tables.
                        var filterdata = dtdata.AsEnumerable().Where(row => row.Field<string>("FinancialYear") == yearsData.Year.ToString());
                        var groupedInfo = filterdata.GroupBy(row => row.Field<string>("payment_type"))
                              .Select(group => new
                              {
                                  Value = group.Key,
                                  Count = group.Count()
                              });

                        foreach (var subHead in groupedInfo)
                        {
                            ApprovalSubHead apsubHead = new ApprovalSubHead();
                            apsubHead.SubHead = subHead.Value;
                            apsubHead.SubHeadCount = subHead.Count.ToString();
                            DataTable FilteredTabledata = new DataTable();
                            // The schema-only clone receives just the rows for this payment_type
                            // and year before they are grouped.
                            FilteredTabledata = dtdata.Clone();
                            //// Filter the rows based on the string column
                            DataRow[] filteredRows = dtdata.Select($"payment_type='{apsubHead.SubHead}' and FinancialYear='{yearsData.Year}'");

                            //// Add filtered rows to the new DataTable
                            foreach (DataRow row in filteredRows)
                            {
                                FilteredTabledata.ImportRow(row);
                            }

                            DataView view = new DataView(FilteredTabledata);
                            DataTable distinctValues = view.ToTable(true, "paymentfor", "sub_drpdwn", "label1");
                            // Each distinct (paymentfor, sub_drpdwn, label1) combination in the
                            // slice becomes one entry, with the number of rows sharing it.
                            var data = FilteredTabledata.AsEnumerable()
                                     .GroupBy(row => new
                                     {
                                         PaymentFor = row.Field<string>("paymentfor"),
                                         SubDrpdwn = row.Field<string>("sub_drpdwn"),
                                         Label1 = row.Field<string>("label1")

                                     })
                                     .Select(group => new
                                     {
                                         PaymentFor = group.Key.PaymentFor,
                                         Value1 = group.Key.SubDrpdwn,
                                         Value2 = group.Key.Label1,
                                         count = group.Count()
                                     });
                            apsubHead.approvalHeadData = new List<ApprovalSubheadData>();
                            foreach (var item in data)
                            {
                                ApprovalSubheadData subheadData = new ApprovalSubheadData();
                                subheadData.PaymentFor = item.PaymentFor;
                                subheadData.Value1 = item.Value1;
                                subheadData.Value2 = item.Value2;
                                subheadData.count = item.count;
                                apsubHead.approvalHeadData.Add(subheadData);
                            }


                            yearsData.subHeads.Add(apsubHead);
                        }

                        // Years are appended in Tables[1] order, with YearCount taken from that
                        // table.
                        resp.years.Add(yearsData);
                    }
                }

            }
            else
                resp.ErrorMessage = "Invalid User";
            var message = Request.CreateResponse(HttpStatusCode.Created, resp);
            return message;
        }

        /// <summary>
        /// Returns the raw approval rows behind one grouping. Its Year, SubHead, PaymentFor and
        /// Value1 arguments correspond to the fields filled in the ApprovalsYears, ApprovalSubHead
        /// and ApprovalSubheadData entries built above.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ApprovalRecords")] 
        public HttpResponseMessage ApprovalRecords(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet ds = new DataSet();
            ApprovalRecordsResp resp = new ApprovalRecordsResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                // All eight request fields are forwarded in this order to GetApprovalRecords.
                ds = userAuthentication.GetApprovalRecords(myclass.Userid, myclass.InputType, myclass.Company, myclass.Year, myclass.SubHead, myclass.PaymentFor, myclass.Value1, myclass.SearchKey);
                // The rename is guarded so an empty DataSet is returned as is. When a table
                // exists, its rows appear under "Approvals".
                if (ds.Tables.Count > 0)
                    ds.Tables[0].TableName = "Approvals";
                return Request.CreateResponse(HttpStatusCode.Created, ds);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }

        /// <summary>
        /// Applies a batch of approval edits one record at a time, collecting the ids of any that
        /// did not report success.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPut]
        [Route("api/Login/UpdateApproval")]
        public HttpResponseMessage UpdateApproval(UpdateApproval myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet ds = new DataSet();
            ApprovalRecordsResp resp = new ApprovalRecordsResp();
            // The message starts as "Success" and each failing app_id is appended with a trailing
            // comma. If ids 12 and 15 fail, the result is "Success12,15,", so callers must check
            // for text after "Success".
            string finalMessage = "Success";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                // approvalsDataLists must be non-null. Each item is sent separately, so items
                // updated before a failure stay updated.
                foreach (var data in myclass.approvalsDataLists)
                {
                    string strResult = "";
                    // Every field is forwarded by position, so this argument order must stay in
                    // step with the parameter list of UpdateApprovals. Swapping two arguments of
                    // the same type would still compile.
                    strResult = userAuthentication.UpdateApprovals(data.app_id, data.payment_type, data.amount, data.due_date, data.company, data.remarks, data.status, data.admin_comment, data.verifier, data.verifier_comment, data.account_of, data.person_id, data.person_comments, data.period_frm,
                        data.period_to, data.sub_drpdwn, data.label1, data.label2, data.label3, data.amount_paid, data.credit_point, data.close_point, data.gst_input, data.CGST, data.SGST, data.IGST,
                        data.Bank_chg_apply, data.Bank_charges, data.Month_chg_apply, data.Monthly_charges, data.gst_frm, data.gst_to, data.billno, data.billdate, data.vengstnumber,
                        data.yatravouchno, data.gst_verify, data.gst_verify_by, data.gst_verify_date, data.gst_on, data.yatravouchertype, data.gst_verifier_comments, data.gst_rate, data.report_type,
                        data.bill_amount, data.reco_type, data.aldevex_bal, data.gtnumber, data.JURVouchersApply,
                        data.AldevexCode, data.telephoneexpense, data.CCPass, data.FilePeriodFrom, data.FilePeriodTo);
                    // The result is compared case-insensitively, and any other text, including an
                    // empty string, counts as a failure for that app_id.
                    if (strResult.ToUpper() != "SUCCESS")
                        finalMessage += data.app_id+",";
                }


                // The batch response is 201 even when some or all items failed, so the message
                // text is the only signal.
                return Request.CreateResponse(HttpStatusCode.Created, finalMessage);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
        }

        /// <summary>
        /// Returns the attachment rows for one record, looked up by the caller's Userid and
        /// RecordID.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetAttachments")]
        public HttpResponseMessage GetAttachments(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            DataSet ds = new DataSet();
            ApprovalRecordsResp resp = new ApprovalRecordsResp();
            string finalMessage = "Success";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                // The result is used without a null check, so GetAttachments must return a DataSet
                // with at least one table.
                ds = userAuthentication.GetAttachments(myclass.Userid, myclass.RecordID);


                // The first table is renamed so it serializes under the key "Attachments".
                ds.Tables[0].TableName = "Attachments";
                return Request.CreateResponse(HttpStatusCode.Created, ds);
            }
            else
            {
                // As in the other endpoints, a user mismatch returns the string "Invalid User"
                // with status 201.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }

        }

    }
}
