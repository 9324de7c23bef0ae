/*
 * Exposes four POST endpoints that read party, vendor, voucher and approval data for a signed-in
 * user and return it as an encrypted string. Each endpoint first checks that the request's Userid
 * matches the authenticated identity name, ignoring case. It then resolves a base database name
 * through UserAuthentication.GetYatraname, builds per-year database names by appending a year
 * suffix, and runs queries through UserAuthentication helpers. Every successful result is
 * serialized to JSON, passed through CompressData and then EncryptData with the PrivateKey app
 * setting, and sent as Base64 with status Created.
 */
using AdminPanelAPI.Models;
using Approvals = AdminPanelAPI.Models.Approvals;
using ClosedXML.Excel;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Net.Security;
using static Google.Apis.Requests.BatchRequest;
using System.Runtime.Remoting.Messaging;
using Google.Apis.Util;
using iTextSharp.text;
using Newtonsoft.Json.Linq;
using System.Web.Http.WebHost;
using System.Web.UI;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Builds one Years entry per year for a single party or vendor code, going back
        /// PrevYearDataView years from the current financial year. Each entry carries the opening
        /// balance, the closing amount (opening plus the year's voucher total), and a
        /// per-voucher-type breakdown with an extra "ALL" total.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetPartyVendorYearWiseENC")]
        public HttpResponseMessage GetPartyVendorYearWiseENC(Yearwisepartyvendordetailsreq myclass)
        {
            var usernameClaim = (ClaimsIdentity)User.Identity;
            var rolenameClaim = usernameClaim.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            DataSet ds = new DataSet();
            var res = new YearWisePartyVendorResponse();
            // The comparison is case-insensitive because both sides are upper-cased. On a mismatch
            // the caller gets the plain text "Invalid User", still with status Created and not
            // encrypted.
            if (myclass.Userid.ToUpper() == usernameClaim.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();
                DataTable dty = new DataTable();

                string yatraname = "";
                string oldyear = "";
                string newyear = "";

                // For one fixed demo account, the company name is remapped before lookup. The
                // second test runs on the already-remapped value, so "ABC LTD" becomes "Demo
                // Company One", because that name no longer contains LTD.
                if(myclass.Userid.ToUpper() == "demo@travelagency.example".ToUpper())
                {
                    if (myclass.Company.ToUpper().Contains("ABC"))
                        myclass.Company = "Demo Company One";
                    if (myclass.Company.ToUpper().Contains("LTD"))
                        myclass.Company = "Demo Company Two";
                }
                // The "PARTY" argument is fixed here even when the request Type is VENDOR. The
                // returned row supplies the base database name (Aldevex) and the year count
                // (PrevYearDataView).
                dty = auth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");

                if (dty.Rows.Count > 0)
                {
                    res.years = new List<Years>();
                    int prevyrs = 0;
                    // A missing or non-numeric PrevYearDataView leaves prevyrs at 0, so the loop
                    // is skipped and years stays an empty list.
                    Int32.TryParse(dty.Rows[0]["PrevYearDataView"].ToString(), out prevyrs);

                    // pyrs counts back from the current year: 0 is this financial year, 1 is the
                    // one before, and so on.
                    for (int pyrs = 0; pyrs < prevyrs; pyrs++)
                    {
                        Years yrs = new Years();
                        int myyr = pyrs * -1;
                        yatraname = dty.Rows[0]["Aldevex"].ToString();
                        
                        
                        DateTime date = DateTime.Now;
                        date = date.AddYears(myyr);
                        // A financial year starts in month 4. In months 1 to 3 the suffix is one
                        // year earlier. For example, if now is month 2 of year Y, pyrs 0 gives Y-1
                        // and pyrs 1 gives Y-2; in month 6, pyrs 0 gives Y. AddYears keeps the
                        // month, so testing date.Month is the same as testing the current month.
                        if (date.Month < 4)
                        {
                            date = DateTime.Now;
                            date = date.AddYears(myyr - 1);
                            int v1 = date.Year;
                            newyear = v1.ToString();

                        }
                        else
                        {
                            date = DateTime.Now;
                            date = date.AddYears(myyr);
                            int v = date.Year;
                            newyear = v.ToString();
                        }
                        
                        
                        // oldyear names the per-year database, the base name plus the year suffix.
                        // newyear also selects the matching opening-balance column, CS_OB_ or
                        // VN_OB_ followed by the year.
                        oldyear = yatraname + newyear;
                        string sql = "";
                        // PARTY and VENDOR each sum vouchers for their own fixed VC_CODE,
                        // excluding type PNT. Any other Type leaves sql empty.
                        if (myclass.Type.ToUpper() == "PARTY")
                            sql = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_" + newyear + ",0) as Opening, " +
                               "ISNULL(PR.CS_OB_" + newyear + ",0)+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + oldyear + ".DBO.Voucher WHERE VC_CODE='162010' and vc_type<>'PNT' AND VC_SUB_LED=PR.CODE),'0') AS AMOUNT" +
                               " from " + yatraname + ".DBO.PARTY PR where code=@CODE";
                        else if (myclass.Type.ToUpper() == "VENDOR")
                            sql = "SELECT PR.VN_VEN_COD as Code, PR.VN_COMPANY as Name,Isnull(PR.VN_OB_" + newyear + ",0) as Opening, " +
                               "ISNULL(PR.VN_OB_" + newyear + ",0) + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + oldyear + ".DBO.Voucher WHERE VC_CODE = '250010' and vc_type<>'PNT' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS AMOUNT " +
                               "FROM " + yatraname + ".DBO.VENDOR PR WHERE  VN_VEN_COD=@CODE order by AMOUNT desc";

                        UserAuthentication auth2 = new UserAuthentication();
                        DataTable dty1 = new DataTable();
                        // Only the first row is read, so the query must return at least one row
                        // for this code; an empty result throws on Rows[0]. Closing is Opening
                        // plus that year's voucher sum, with ISNULL turning a missing sum into 0.
                        dty1 = auth2.GetPARTYVENData(myclass.Code, sql);
                        yrs.Year = newyear;
                        yrs.Closing = dty1.Rows[0]["Amount"].ToString();
                        yrs.Code = dty1.Rows[0]["Code"].ToString();
                        yrs.Name = dty1.Rows[0]["Name"].ToString();
                        yrs.Opening = dty1.Rows[0]["Opening"].ToString();

                        // The breakdown query adds exclusions that the closing query lacks: rows
                        // with del_ind set and voucher numbers containing DELETED. Because of
                        // this, the "ALL" total can differ from Closing minus Opening.
                        if (myclass.Type.ToUpper() == "PARTY")
                            sql = "SELECT DISTINCT(VC_TYPE),SUM(VC_AMOUNT) AS AMOUNT FROM " + oldyear + ".DBO.Voucher WHERE vc_type<>'PNT' and VC_CODE='162010' AND VC_SUB_LED=@CODE and ISNULL(del_ind,0)=0 and VC_VOUCHNO NOT LIKE '%DELETED%' GROUP BY VC_TYPE";
                        else if (myclass.Type.ToUpper() == "VENDOR")
                            sql = "SELECT DISTINCT(VC_TYPE),SUM(VC_AMOUNT) AS AMOUNT FROM " + oldyear + ".DBO.Voucher WHERE vc_type<>'PNT' and VC_CODE='250010' AND VC_SUB_LED=@CODE and ISNULL(del_ind,0)=0 and VC_VOUCHNO NOT LIKE '%DELETED%' GROUP BY VC_TYPE";

                        // Reset clears the previous table, and the variable is then replaced by
                        // the new result.
                        dty1.Reset();
                        dty1 = auth2.GetPARTYVENData(myclass.Code, sql);

                        // If a year has no vouchers, TransactionType stays null for that year
                        // rather than becoming an empty list.
                        if (dty1.Rows.Count > 0)
                        {
                            yrs.TransactionType = new List<TransType>();
                            // An amount that does not parse counts as 0 in the total. For example,
                            // rows JV=100 and BR=-40 produce an extra entry ALL=60, appended after
                            // the per-type entries.
                            Decimal totalamt = 0;
                            for (int tp = 0; tp < dty1.Rows.Count; tp++)
                            {
                                Decimal amt = 0;
                                TransType types = new TransType();
                                types.Amount = dty1.Rows[tp]["Amount"].ToString();
                                types.TransactionType = dty1.Rows[tp]["vc_type"].ToString();
                                decimal.TryParse(types.Amount, out amt);
                                totalamt = totalamt + amt;
                                yrs.TransactionType.Add(types);
                            }
                            var types1 = new TransType();
                            types1.Amount = totalamt.ToString();
                            types1.TransactionType = "ALL";
                            yrs.TransactionType.Add(types1);
                        }
                        res.years.Add(yrs);
                    }
                }

                // When GetYatraname returns no rows, this still succeeds and sends an encrypted
                // response whose years field is null.
                string dataofsuccess = JsonConvert.SerializeObject(res).ToString();

                string key = ConfigurationManager.AppSettings["PrivateKey"].ToString();

                byte[] buffer = CompressData(dataofsuccess);

                byte[] encbuffer = EncryptData(buffer, key);

                string enctexttosend = Convert.ToBase64String(encbuffer);

                return Request.CreateResponse(HttpStatusCode.Created, enctexttosend);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }

        /// <summary>
        /// Returns the individual vouchers for one party or vendor code in a chosen year,
        /// optionally limited to a single voucher type. The rows come back as a DataSet table named
        /// "Transactions".
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetPartyVendorTransactionsENC")]
        public HttpResponseMessage GetPartyVendorTransactionsENC(Yearwisepartyvendordetailsreq myclass)
        {
            var usernameClaim = (ClaimsIdentity)User.Identity;
            var rolenameClaim = usernameClaim.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            DataSet ds = new DataSet();
            if (myclass.Userid.ToUpper() == usernameClaim.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();
                DataTable dty = new DataTable();

                string yatraname = "";

                string oldyear = ""; string newerpyear = "";

                dty = auth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");

                if (dty.Rows.Count > 0)
                {
                    yatraname = dty.Rows[0]["Aldevex"].ToString();
                    // Only the digits of Year are kept, so "FY2023" becomes "2023". A null Year
                    // gives an empty suffix, leaving oldyear equal to the base name alone.
                    newerpyear = new string((myclass.Year ?? "").Where(char.IsDigit).ToArray());
                    oldyear = yatraname + newerpyear;

                    string wheret = "";
                    string vchcode = "";
                    // Type selects the ledger code, using the same fixed values as the year-wise
                    // endpoint. It is passed as the @Code parameter and not concatenated into the
                    // query text.
                    if (myclass.Type.ToUpper() == "PARTY")
                        vchcode = "162010";
                    else if (myclass.Type.ToUpper() == "VENDOR")
                        vchcode = "250010";

                    // "ALL", in any letter case, drops the VC_TYPE filter. Any other value is
                    // matched exactly against VC_TYPE. Rows are ordered by date and then voucher
                    // number.
                    if (myclass.TransactionType.ToUpper() == "ALL")
                        wheret = "select VC_TYPE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_DR_CR,VC_AMOUNT,VC_SUB_LED,VC_PAY_TO   from " + oldyear + ".dbo.Voucher where vc_type<>'PNT' and VC_SUB_LED=@SubCode and ISNULL(del_ind,0)=0 and VC_VOUCHNO NOT LIKE '%DELETED%' AND VC_CODE=@Code ORDER BY VC_VOUCHDT,VC_VOUCHNO";
                    else
                        wheret = "select VC_TYPE,VC_VOUCHNO,VC_VOUCHDT,VC_DESCRIP,VC_DR_CR,VC_AMOUNT,VC_SUB_LED,VC_PAY_TO   from " + oldyear + ".dbo.Voucher where vc_type<>'PNT' and VC_TYPE=@TransType and VC_SUB_LED=@SubCode and ISNULL(del_ind,0)=0 and VC_VOUCHNO NOT LIKE '%DELETED%' AND VC_CODE=@Code ORDER BY VC_VOUCHDT,VC_VOUCHNO";

                    UserAuthentication auth2 = new UserAuthentication();
                    DataTable dty1 = new DataTable();

                    // The ledger code, the party or vendor code and the transaction type are
                    // handed over together with the query text, which refers to @Code, @SubCode
                    // and @TransType.
                    dty1 = auth2.GetPARTYVENTransData(vchcode, myclass.Code, myclass.TransactionType, wheret);

                    // The table is added only when the base database name was found. Otherwise an
                    // empty DataSet is serialized.
                    ds.Tables.Add(dty1);
                    ds.Tables[0].TableName = "Transactions";
                }

                var dataofsuccess = JsonConvert.SerializeObject(ds, Formatting.Indented);
                string key = ConfigurationManager.AppSettings["PrivateKey"].ToString();

                byte[] buffer = CompressData(dataofsuccess);

                byte[] encbuffer = EncryptData(buffer, key);

                string enctexttosend = Convert.ToBase64String(encbuffer);

                return Request.CreateResponse(HttpStatusCode.Created, enctexttosend);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }

        /// <summary>
        /// Lists every voucher under one ledger code (RecordID) in a single year's database, newest
        /// first, with the party name joined in. When no year is given, the current financial year
        /// is used.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetStatsTransDetailsENC")]
        public HttpResponseMessage GetStatsTransDetailsENC(CommonCls myclass)
        {
            var usernameClaim = (ClaimsIdentity)User.Identity;
            var rolenameClaim = usernameClaim.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            DataSet ds = new DataSet();
            if (myclass.Userid.ToUpper() == usernameClaim.Name.ToString().ToUpper())
            {
                DataTable dty = new DataTable();
                UserAuthentication auth = new UserAuthentication();
                dty = auth.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                // Rows[0] is read without a row check, so an unknown company or user throws here.
                string yatraname = dty.Rows[0]["Aldevex"].ToString();

                string yatraname1 = ""; string newyear = "";

                yatraname1 = yatraname;

                // An empty Year applies the same month-4 rule as the year-wise endpoint. In months
                // 1 to 3 the previous calendar year is used.
                if (myclass.Year == null || myclass.Year == "")
                {
                    DateTime date = DateTime.Now;
                    if (date.Month < 4)
                    {
                        yatraname1 = yatraname + (DateTime.Now.AddYears(-1).Year).ToString();
                        newyear = (DateTime.Now.AddYears(-1).Year).ToString();
                    }
                    else
                    {
                        yatraname1 = yatraname + (DateTime.Now.Year).ToString();
                        newyear = (DateTime.Now.Year).ToString();
                    }
                }
                else
                {
                    // Only the digits of Year go into the database name. newyear keeps the raw
                    // text.
                    yatraname1 = yatraname1 + new string(myclass.Year.Where(char.IsDigit).ToArray());
                    newyear = myclass.Year;
                }
                string str = "";
                str = ""; str = "";
                DataTable dty1 = new DataTable();

                // The left join keeps vouchers that have no matching party, and their PartyName
                // becomes an empty string. Maincol is a constant column that always holds the text
                // VC_VOUCHNO, and ModuleID comes from the database function GetModuleID applied to
                // each voucher type.
                str = "select VC_TYPE as Type,VC_VOUCHNO as VoucherNo,VC_VOUCHDT as VoucherDate,isnull(PR.NAME,'') as PartyName,VC_DESCRIP as Description,VC_DR_CR as DRCR,VC_AMOUNT as Amount,dbo.GetModuleID(VC_TYPE) as ModuleID,'VC_VOUCHNO' as Maincol,VC_PAY_TO as PayTo " +
                      "from " + yatraname1 + ".dbo.Voucher V Left outer join " + yatraname1 + ".dbo.PARTY PR " +
                      "on V.VC_SUB_LED=PR.CODE where VC_CODE=@CODE ORDER BY VC_VOUCHDT DESC,VC_VOUCHNO DESC";
                UserAuthentication auth2 = new UserAuthentication();
                // RecordID is the value passed with the query, which expects a @CODE parameter.
                dty1 = auth2.GetPARTYVENData(myclass.RecordID, str);
                ds.Tables.Add(dty1);
                ds.Tables[0].TableName = "Transactions";

                var dataofsuccess = JsonConvert.SerializeObject(ds, Formatting.Indented);
                string key = ConfigurationManager.AppSettings["PrivateKey"].ToString();

                byte[] buffer = CompressData(dataofsuccess);

                byte[] encbuffer = EncryptData(buffer, key);

                string enctexttosend = Convert.ToBase64String(encbuffer);

                return Request.CreateResponse(HttpStatusCode.Created, enctexttosend);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
        }

        /// <summary>
        /// Builds the approvals dashboard in three steps: status counts for "STATUS", status counts
        /// for "ALL", and a year-wise tree from the details call. Each status row is expanded with
        /// a per-company count list, which takes one GetApprovalsCompany call per row.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/ApprovalDashBoardENC")]
        public HttpResponseMessage ApprovalDashBoardENC(CommonCls myclass)
        {
            var usernameClaim = (ClaimsIdentity)User.Identity;
            var rolenameClaim = usernameClaim.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            DataSet ds = new DataSet();
            var apres = new Approvals.ApprovalsDashboardResp();
            if (myclass.Userid.ToUpper() == usernameClaim.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();

                // Rows from every returned table are flattened into one StatusApprovals list.
                // Tables with no rows add nothing.
                ds = auth.GetApprovalsDashboardData(myclass.Userid, "STATUS", myclass.SearchKey);

                if (ds != null)
                {
                    apres.StatusApprovals = new List<Approvals.ApprovalStatus>();
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        if (ds.Tables[i].Rows.Count > 0)
                        {
                            for (int j = 0; j < ds.Tables[i].Rows.Count; j++)
                            {
                                Approvals.ApprovalStatus approvalStatus = new Approvals.ApprovalStatus();
                                approvalStatus.Status = ds.Tables[i].Rows[j]["status"].ToString();
                                approvalStatus.Count = ds.Tables[i].Rows[j]["CNT"].ToString();

                                DataSet ds2 = new DataSet();
                                // The company breakdown is looked up by status alone, the same way
                                // for both the STATUS and ALL lists. Only ds2.Tables[0] is read.
                                ds2 = auth.GetApprovalsCompany(myclass.Userid, approvalStatus.Status);
                                if (ds2 != null)
                                {
                                    approvalStatus.companies = new List<Approvals.ApprovalsCompanies>();

                                    for (int k = 0; k < ds2.Tables[0].Rows.Count; k++)
                                    {
                                        Approvals.ApprovalsCompanies r1 = new Approvals.ApprovalsCompanies();
                                        r1.CompanyName = ds2.Tables[0].Rows[k]["COMPANY"].ToString();
                                        r1.Count = ds2.Tables[0].Rows[k]["cnt"].ToString();
                                        approvalStatus.companies.Add(r1);
                                    }
                                }
                                apres.StatusApprovals.Add(approvalStatus);
                            }
                        }
                    }
                }

                // The same variable is reused for the next call, so the status tables are cleared
                // first.
                if (ds != null)
                    ds.Reset();

                ds = auth.GetApprovalsDashboardData(myclass.Userid, "ALL", myclass.SearchKey);
                if (ds != null)
                {
                    apres.AllApprovals = new List<Approvals.ApprovalStatus>();

                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        if (ds.Tables[i].Rows.Count > 0)
                        {
                            for (int j = 0; j < ds.Tables[i].Rows.Count; j++)
                            {
                                Approvals.ApprovalStatus approvalStatus = new Approvals.ApprovalStatus();
                                approvalStatus.Status = ds.Tables[i].Rows[j]["status"].ToString();
                                approvalStatus.Count = ds.Tables[i].Rows[j]["CNT"].ToString();

                                DataSet ds2 = new DataSet();
                                ds2 = auth.GetApprovalsCompany(myclass.Userid, approvalStatus.Status);
                                if (ds2 != null)
                                {
                                    approvalStatus.companies = new List<Approvals.ApprovalsCompanies>();

                                    for(int k=0;k< ds2.Tables[0].Rows.Count; k++)
                                    {
                                        Approvals.ApprovalsCompanies r1 = new Approvals.ApprovalsCompanies();
                                        r1.CompanyName = ds2.Tables[0].Rows[k]["COMPANY"].ToString();
                                        r1.Count = ds2.Tables[0].Rows[k]["cnt"].ToString();
                                        approvalStatus.companies.Add(r1);
                                    }
                                }
                                apres.AllApprovals.Add(approvalStatus);
                            }
                        }
                    }
                }


                // The details DataSet must hold two tables: Tables[0] with the individual approval
                // rows and Tables[1] with one count per FinancialYear.
                ds = auth.GetApprovalsDetails(myclass.Userid, "ALL", "ALL", myclass.SearchKey);
                if (ds!=null)
                {
                    DataTable dtYearSelect = new DataTable();
                    dtYearSelect = ds.Tables[1];
                    apres.YearWise = new Approvals.ApprovalsDetailsResp();

                    apres.YearWise.years = new List<Approvals.ApprovalsYears>();
                    apres.YearWise.years = new List<Approvals.ApprovalsYears>();

                    DataTable dtApproval = new DataTable();
                    dtApproval = ds.Tables[0];
                    
                    for (int i = 0; i < dtYearSelect.Rows.Count; i++)
                    {
                        var years = new Approvals.ApprovalsYears();
                        // Int32.Parse throws if FinancialYear is not a whole number. The parsed
                        // value is turned back into a string to match rows, so "2023" matches but
                        // "02023" would not.
                        years.Year = Int32.Parse(dtYearSelect.Rows[i]["FinancialYear"].ToString());
                        years.YearCount = dtYearSelect.Rows[i]["cnt"].ToString();
                        years.subHeads = new List<Approvals.ApprovalSubHead>();

                        // The rows for this year are grouped by payment_type, and each group
                        // becomes one sub-head with its row count.
                        var filteredRows = dtApproval.AsEnumerable().Where(row => row.Field<string>("FinancialYear") == years.Year.ToString());
                        var groupedData = filteredRows
                .GroupBy(row => row.Field<string>("payment_type"))
                .Select(group => new
                {
                    paymentType = group.Key,
                    count = group.Count()
                });

                        foreach (var ye in groupedData)
                        {
                            Approvals.ApprovalSubHead approvalSub = new Approvals.ApprovalSubHead();
                            approvalSub.SubHead = ye.paymentType;
                            approvalSub.SubHeadCount = ye.count.ToString();

                            DataTable dtnew = new DataTable();
                            dtnew = dtApproval.Clone();
                            // Single quotes in the payment type are doubled so that the
                            // DataTable.Select filter expression stays well formed. The matching
                            // rows are copied into a table with the same columns.
                            DataRow[] drr = dtApproval.Select("payment_type='" + (approvalSub.SubHead ?? "").Replace("'", "''") + "' and FinancialYear='" + years.Year + "'");

                            foreach (DataRow d in drr)
                            {
                                dtnew.ImportRow(d);
                            }
                            DataView view = new DataView(dtnew);
                            DataTable distinctValues = view.ToTable(true, "paymentfor");
                            // Rows are counted by the combination of paymentfor, sub_drpdwn and
                            // label1. For example, three rows that share all three values give one
                            // entry with count 3.
                            var uniqueDrpdwn = dtnew.AsEnumerable().GroupBy(row => new { PaymentFore = row.Field<string>("paymentfor"), SubDrpdwn = row.Field<string>("sub_drpdwn"), Label1 = row.Field<string>("label1") }).Select(group => new { PaymentFor = group.Key.PaymentFore, SubDrpdwn = group.Key.SubDrpdwn,Label1=group.Key.Label1, Count = group.Count() });

                            approvalSub.approvalHeadData = new List<Approvals.ApprovalSubheadData>();
                            foreach (var ye1 in uniqueDrpdwn)
                            {
                                var appSubData = new Approvals.ApprovalSubheadData();
                                appSubData.PaymentFor = ye1.PaymentFor;
                                appSubData.Value1 = ye1.SubDrpdwn;
                                appSubData.Value2 = ye1.Label1;
                                appSubData.count = ye1.Count;
                                approvalSub.approvalHeadData.Add(appSubData);
                            }

                            years.subHeads.Add(approvalSub);
                        }

                            apres.YearWise.years.Add(years);
                    }
                }
            }
            else
            {
                // Unlike the other endpoints, an invalid user still receives an encrypted payload,
                // carrying only this ErrorMessage.
                apres.ErrorMessage = "Invalid User";                
            }
            // Lists that were never filled, because a call returned null, serialize as null.
            string dataofsuccess = JsonConvert.SerializeObject(apres).ToString();

            string key = ConfigurationManager.AppSettings["PrivateKey"].ToString();

            byte[] buffer = CompressData(dataofsuccess);

            byte[] encbuffer = EncryptData(buffer, key);

            string enctexttosend = Convert.ToBase64String(encbuffer);

            return Request.CreateResponse(HttpStatusCode.Created, enctexttosend);
        }
    }
}
