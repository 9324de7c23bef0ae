/*
 * Serves encrypted dashboard data for a signed-in user: card and bank balances for each company,
 * stat totals for the current or recent financial years, a sub-head and head breakdown for one
 * stat code, and raw transaction tables. Each action first checks that the Userid in the body
 * matches the authenticated identity, then reads rows through UserAuthentication and builds a
 * response model or DataSet. The result is serialized to JSON, passed to CompressData and then to
 * EncryptData with the PrivateKey app setting, and returned as Base64, so a client must decode,
 * decrypt and decompress in that order. Financial years are taken to start in April, and per-year
 * ledger databases are named by a base name with the starting year appended.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Principal;
using RestSharp;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using ClosedXML.Excel;
using System.Xml;
using System.Configuration;
using iTextSharp.text.pdf;
using iTextSharp.text;
using MimeKit;
using MailKit.Net.Smtp;
using AdminPanelAPI.Models;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Builds a CREDIT CARD list and a BANK list of accounts for each company linked to the
        /// user, with approval, ledger and current balances. If the user has no companies, an empty
        /// companiesLists is still encrypted and returned.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetBalancesENC")]
        public HttpResponseMessage GetBalancesENC(CommonCls myclass)
        {
            // The cast expects the principal to carry a ClaimsIdentity, and identity.Name is the
            // value that the body's Userid is compared against.
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet d1 = new DataSet();
            NewDashboardResp response = new NewDashboardResp();
            // Both sides are upper-cased, so the comparison ignores case, and a null Userid throws
            // here. On a mismatch the else branch returns a plain message with status 201 rather
            // than an error code, so callers must inspect the body.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();

                d1 = ua.GetCompanies(myclass.Userid);

                response.companiesLists = new List<CompaniesList>();

                for (int i = 0; i < d1.Tables[0].Rows.Count; i++)
                {
                    string Company = d1.Tables[0].Rows[i]["Company"].ToString();
                    // For one fixed demo account, company names containing REGD or LTD are
                    // replaced by generic display names. The checks run in order, so a name
                    // containing both gets the second replacement. The replaced name is also what
                    // GetBank_CCNumbers receives below.
                    if (myclass.Userid.ToUpper() == "demo@sampleagency.example".ToUpper()) {
                        if (Company.ToUpper().Contains("REGD")) Company = "ABC Company";
                        if (Company.ToUpper().Contains("LTD")) Company = "XYZ Company";
                    }

                    CompaniesList c1 = new CompaniesList();
                    c1.Companyname = Company;
                    c1.assetTypes = new List<AssetTypes>();

                    // Each company gets exactly two asset types, built the same way but filled
                    // from different balance columns.
                    AssetTypes at = new AssetTypes();
                    at.Assetname = "CREDIT CARD";

                    DataSet d2 = new DataSet();
                    // The CC type selects card accounts for this company, and each row is read for
                    // its Bank, Holder, AccountNumber and Limit columns.
                    d2 = ua.GetBank_CCNumbers("CC", Company);
                    at.assetValues = new List<AssetValues>();
                    for (int j = 0; j < d2.Tables[0].Rows.Count; j++)
                    {
                        AssetValues av = new AssetValues();
                        av.AssetName = d2.Tables[0].Rows[j]["Bank"].ToString();
                        av.Name = d2.Tables[0].Rows[j]["Holder"].ToString();
                        av.Value = d2.Tables[0].Rows[j]["AccountNumber"].ToString();
                        // This Limit is provisional, because GetAvailLimit further down overwrites
                        // it when it returns a row.
                        av.Limit = d2.Tables[0].Rows[j]["Limit"].ToString();

                        DataSet d3 = new DataSet();
                        UserAuthentication ua1 = new UserAuthentication();
                        // GetBalances is keyed by the card's account number. A null result skips
                        // every balance field, leaving them unset in the JSON. A non-null result
                        // has its first row read directly, so the table must hold at least one
                        // row.
                        d3 = ua1.GetBalances("CC", av.Value);
                        if (d3 != null)
                        {
                            string yatraname = d3.Tables[0].Rows[0]["AldevexName"].ToString();
                            string yatracode = d3.Tables[0].Rows[0]["AldevexCode"].ToString();
                            string apbal = d3.Tables[0].Rows[0]["ApAmount"].ToString();
                            // The current balance comes from a separate lookup that uses the name
                            // and code from the balance row, and it does not depend on the period
                            // computed below.
                            string CurrentBalance = ua.GetBalancesAldevexAP("CC", av.Value, yatraname, yatracode);
                            av.ApPeriod = d3.Tables[0].Rows[0]["ApPeriod"].ToString();
                            av.ApprovalBalance = apbal;
                            string Year = "";
                            DateTime dt = DateTime.Now;
                            // The period defaults to today in yyyy-MM-dd and is replaced only when
                            // ApPeriod contains a colon.
                            string period = dt.ToString("yyyy-MM-dd");
                            if (av.ApPeriod.Contains(":"))
                            {
                                // The second colon-separated part must be a dd-MM-yyyy date, or
                                // ParseExact throws. It is reformatted to yyyy-MM-dd so that
                                // DateTime.Parse and GetAldevexBalance receive the same form; for
                                // example 05-02-YYYY becomes YYYY-02-05.
                                string[] par = av.ApPeriod.Split(':');
                                period = par[1].ToString();
                                period = DateTime.ParseExact(period, "dd-MM-yyyy", null).ToString("yyyy-MM-dd");
                            }

                            dt = DateTime.Parse(period);
                            // January to March belong to the financial year that began the
                            // previous April. A period in February of year N therefore gives Year
                            // N-1, while a period in May of year N gives N. Each branch parses
                            // period again before adjusting dt.
                            if (dt.Month < 4)
                            {
                                dt = DateTime.Parse(period);
                                dt = dt.AddYears(-1);
                                Year = dt.Year.ToString();
                            }
                            else
                            {
                                dt = DateTime.Parse(period);
                                Year = dt.Year.ToString();
                            }
                            // The year is appended to the ledger name, so the balance is read for
                            // the financial year that contains the period, while period itself is
                            // passed unchanged.
                            string Balance = ua.GetAldevexBalance("CC", period, yatraname + Year, yatracode);
                            av.AldevexBalance = Balance;
                            av.CurrentAldevexBalance = CurrentBalance;
                            av.AppID = d3.Tables[0].Rows[0]["APPID"].ToString();
                        }

                        UserAuthentication ua2 = new UserAuthentication();
                        DataSet avail = new DataSet();
                        // An available-limit row, when present, replaces the Limit taken from the
                        // account list; a null or empty result keeps the earlier value.
                        avail = ua2.GetAvailLimit(av.Value);
                        if (avail != null)
                        {
                            if (avail.Tables[0].Rows.Count > 0)
                                av.Limit = avail.Tables[0].Rows[0]["Limit"].ToString();
                        }

                        at.assetValues.Add(av);
                    }

                    // The card list is added before the bank list, so CREDIT CARD comes first in
                    // assetTypes.
                    c1.assetTypes.Add(at);


                    AssetTypes at1 = new AssetTypes();
                    at1.Assetname = "BANK";

                    DataSet d4 = new DataSet();
                    // The BANK type returns the company's bank accounts with the same three
                    // identifying columns as the card list, but without a Limit column.
                    d4 = ua.GetBank_CCNumbers("BANK", Company);
                    at1.assetValues = new List<AssetValues>();
                    for (int k = 0; k < d4.Tables[0].Rows.Count; k++)
                    {
                        AssetValues av1 = new AssetValues();
                        av1.AssetName = d4.Tables[0].Rows[k]["Bank"].ToString();
                        av1.Name = d4.Tables[0].Rows[k]["Holder"].ToString();
                        av1.Value = d4.Tables[0].Rows[k]["AccountNumber"].ToString();
                        DataSet d3 = new DataSet();
                        UserAuthentication ua1 = new UserAuthentication();
                        // The same rule applies as for cards: a null result leaves the balance
                        // fields unset, and a non-null result must hold at least one row.
                        d3 = ua1.GetBalances("BANK", av1.Value);
                        if (d3 != null)
                        {
                            string yatraname = d3.Tables[0].Rows[0]["AldevexName"].ToString();
                            string yatracode = d3.Tables[0].Rows[0]["AldevexCode"].ToString();
                            string apbal = d3.Tables[0].Rows[0]["ApAmount"].ToString();
                            string statementbal = d3.Tables[0].Rows[0]["StatementAmount"].ToString();
                            string apperiod = d3.Tables[0].Rows[0]["APPeriod"].ToString();
                            string statementperiod = d3.Tables[0].Rows[0]["StatementPeriod"].ToString();
                            string updatedate = d3.Tables[0].Rows[0]["UpdateDate"].ToString();
                            string CurrentBalance = ua.GetBalancesAldevexAP("BANK", av1.Value, yatraname, yatracode);
                            string Year = "";
                            DateTime dt = DateTime.Now;
                            string period = dt.ToString("yyyy-MM-dd");
                            // The period rule is the same as in the card branch, but it reads the
                            // APPeriod column from this row.
                            if (apperiod.Contains(":"))
                            {
                                string[] par = apperiod.Split(':');
                                period = par[1].ToString();                              
                                period = DateTime.ParseExact(period, "dd-MM-yyyy", null).ToString("yyyy-MM-dd");
                            }

                            dt = DateTime.Parse(period);
                            if (dt.Month < 4)
                            {
                                dt = DateTime.Parse(period);
                                dt = dt.AddYears(-1);
                                Year = dt.Year.ToString();
                            }
                            else
                            {
                                dt = DateTime.Parse(period);
                                Year = dt.Year.ToString();
                            }
                            string Balance = ua.GetAldevexBalance("BANK", period, yatraname + Year, yatracode);
                            av1.ApprovalBalance = apbal;
                            av1.AldevexBalance = Balance;
                            av1.CurrentAldevexBalance = CurrentBalance;
                            // For bank accounts, Limit carries the statement amount rather than a
                            // credit limit. ApPeriod, StatementPeriod and UpdateDate are copied
                            // through as raw strings.
                            av1.Limit = statementbal;
                            av1.ApPeriod = apperiod;
                            av1.StatementPeriod = statementperiod;
                            av1.UpdateDate = updatedate;
                            av1.AppID = d3.Tables[0].Rows[0]["APPID"].ToString();
                        }                       

                        at1.assetValues.Add(av1);
                    }

                    c1.assetTypes.Add(at1);
                    response.companiesLists.Add(c1);
                }

                // Serialization runs once, after all companies are built. Compression comes before
                // encryption, and the bytes are Base64 encoded so they can travel as a JSON
                // string.
                string orgstring = JsonConvert.SerializeObject(response).ToString();
                string privatekey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] bytes = CompressData(orgstring);
                byte[] encryptedString = EncryptData(bytes, privatekey);
                string encryptedString1 = Convert.ToBase64String(encryptedString);
                return Request.CreateResponse(HttpStatusCode.Created, encryptedString1);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Token Expired");
        }

        /// <summary>
        /// Returns one stat per configured BL category for each of the user's companies, with an
        /// amount summed from that company's ledger for the current financial year.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetStatsENC")]
        public HttpResponseMessage GetStatsENC(CommonCls myclass)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet d1 = new DataSet();
            StatsResponse response = new StatsResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();

                d1 = ua.GetCompanies(myclass.Userid);

                response.companiesNames = new List<CompaniesName>();

                for (int i = 0; i < d1.Tables[0].Rows.Count; i++)
                {
                    CompaniesName c1 = new CompaniesName();
                    string Company = d1.Tables[0].Rows[i]["Company"].ToString();
                    // AldevexName is the base of the per-year database name used in the query
                    // below.
                    string Aldevex = d1.Tables[0].Rows[i]["AldevexName"].ToString();
                    if (myclass.Userid.ToUpper() == "demo@sampleagency.example".ToUpper()){
                        if (Company.ToUpper().Contains("REGD")) Company = "ABC Company";
                        if (Company.ToUpper().Contains("LTD")) Company = "XYZ Company";
                    }
                    string fyyear = "";
                    string ncyear = "";
                    fyyear = Aldevex;
                    DateTime dt = DateTime.Now;
                    // fyyear becomes the base name plus the starting year of the current financial
                    // year: run in March of year N it appends N-1, and run in April it appends N.
                    if (dt.Month < 4)
                    {
                        fyyear = fyyear + (DateTime.Now.AddYears(-1).Year).ToString();
                        dt = DateTime.Now;
                        dt = dt.AddYears(-1);
                        int year = 0;
                        year = dt.Year;
                        ncyear = year.ToString();
                    }
                    else
                    {
                        fyyear = fyyear + DateTime.Now.Year.ToString();
                        dt = DateTime.Now;
                        int year = 0;
                        year = dt.Year;
                        ncyear = year.ToString();
                    }

                    c1.Companyname = Company;
                    c1.stats = new List<Stats>();
                    string query = "";
                    // For each DropdownItemsValue row of SearchType BL, Col1 is the category name
                    // and Col2 its code. Amount adds the opening balances of GLMST rows whose
                    // GL_MAIN equals the code to the sum of vouchers whose code starts with it,
                    // and ISNULL turns a missing sum into 0. The database name is spliced into the
                    // text, so fyyear must name an existing database or the query fails.
                    query = "select Col1 as StatType,Col2 as StatCode,(isnull((select sum(gl_ob_bal) from " + fyyear + ".dbo.GLMST where GL_MAIN=CM.Col2),0)+isnull((select sum(vc_amount) from " + fyyear + ".dbo.Voucher where left(VC_CODE,1)=CM.Col2),0)) as Amount FROM CommonDB_For_UI.dbo.DropdownItemsValue CM where CM.SearchType = 'BL'";

                    DataTable d11 = new DataTable();
                    // An empty first argument is passed with this query, and the rows come back as
                    // a single DataTable.
                    d11 = ua.GetPARTYVENData("", query);
                    if (d11.Rows.Count > 0)
                    {
                        // The first pass picks out Income, Liabilities and Expenses by name,
                        // ignoring case. If a name appears on several rows the last one wins, and
                        // a name that never appears stays 0.
                        double liabilities = 0, income = 0, expenses = 0;
                        for (int k = 0; k < d11.Rows.Count; k++)
                        {
                            if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Income".ToUpper())
                                income = double.Parse(d11.Rows[k]["Amount"].ToString());
                            if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                liabilities = double.Parse(d11.Rows[k]["Amount"].ToString());
                            if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Expenses".ToUpper())
                                expenses = double.Parse(d11.Rows[k]["Amount"].ToString());

                        }
                        // Signs are dropped and then net profit is folded into liabilities. For
                        // example, income -500, expenses 300 and liabilities -1000 give 1000 +
                        // (500 - 300) = 1200.
                        if (income < 0) income = income * -1;
                        if (expenses < 0) expenses = expenses * -1;
                        if (liabilities < 0) liabilities = liabilities * -1;
                        liabilities = liabilities + (income - expenses);
                        
                        // The second pass emits every row in query order. Only Liabilities gets
                        // the adjusted figure; the others keep the database text with any minus
                        // sign removed, so they are not reformatted through double.
                        for (int j = 0; j < d11.Rows.Count; j++)
                        {
                            Stats st = new Stats();
                            st.StatCode = d11.Rows[j]["StatCode"].ToString();
                            st.StatName = d11.Rows[j]["StatType"].ToString();
                            if (d11.Rows[j]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                st.Amount = liabilities.ToString();
                            else
                                st.Amount = d11.Rows[j]["Amount"].ToString().Replace("-", "");
                            c1.stats.Add(st);
                        }
                    }

                    // A company with no BL rows is still added, with an empty stats list.
                    response.companiesNames.Add(c1);
                }

                string orgstring = JsonConvert.SerializeObject(response).ToString();
                string privatekey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] bytes = CompressData(orgstring);
                byte[] encryptedString = EncryptData(bytes, privatekey);
                string encryptedString1 = Convert.ToBase64String(encryptedString);
                return Request.CreateResponse(HttpStatusCode.Created, encryptedString1);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Token Expired");
        }

        /// <summary>
        /// Produces the same per-company stats as GetStatsENC, repeated for a range of financial
        /// years and grouped by year, newest first.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetStatsENC1")]
        public HttpResponseMessage GetStatsENC1(CommonCls myclass)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet d1 = new DataSet();
            StatsYearWiseResp response = new StatsYearWiseResp();
            response.Years = new List<YearsList>();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
				// preyear is the starting year of the current financial year: N-1 from January to
				// March, and N otherwise.
				int preyear =0;
                DateTime tod = DateTime.Now;
				if(tod.Month < 4)
				preyear = DateTime.Now.Year - 1;
				else
                preyear = DateTime.Now.Year;
				
                // The lower bound is the calendar year five years back, not five financial years
                // back. The loop therefore yields five years when run from January to March and
                // six otherwise; in May of year N it covers N down to N-5.
                for (int ptl = preyear; ptl >= (DateTime.Now.AddYears(-5)).Year; ptl--)
                {
                    YearsList y1 = new YearsList();
                    y1.YearName = ptl.ToString();
                    UserAuthentication ua = new UserAuthentication();

                    // Companies are fetched again on every year pass, and each pass builds a fresh
                    // company list for that year.
                    d1 = ua.GetCompanies(myclass.Userid);

                    y1.companiesNames = new List<CompaniesName>();

                    for (int i = 0; i < d1.Tables[0].Rows.Count; i++)
                    {
                        CompaniesName c1 = new CompaniesName();
                        string Company = d1.Tables[0].Rows[i]["Company"].ToString();
                        string Aldevex = d1.Tables[0].Rows[i]["AldevexName"].ToString();

                        if (myclass.Userid.ToUpper() == "demo@sampleagency.example".ToUpper()){
                        if (Company.ToUpper().Contains("REGD")) Company = "ABC Company";
                        if (Company.ToUpper().Contains("LTD")) Company = "XYZ Company";
                    }
                        string fyyear = "";
                        string ncyear = "";
                        // Here the year comes from the loop rather than today's date, so each pass
                        // queries a different per-year database.
                        fyyear = Aldevex+ptl.ToString();
                        ncyear = ptl.ToString();

                        c1.Companyname = Company;
                        c1.stats = new List<Stats>();
                        string query = "";
                        query = "select Col1 as StatType,Col2 as StatCode,(isnull((select sum(gl_ob_bal) from " + fyyear + ".dbo.GLMST where GL_MAIN=CM.Col2),0)+isnull((select sum(vc_amount) from " + fyyear + ".dbo.Voucher where left(VC_CODE,1)=CM.Col2),0)) as Amount FROM CommonDB_For_UI.dbo.DropdownItemsValue CM where CM.SearchType = 'BL'";

                        DataTable d11 = new DataTable();
                        d11 = ua.GetPARTYVENData("", query);
                        if (d11.Rows.Count > 0)
                        {
                            // Signs and the folding of net profit into Liabilities follow the same
                            // rule as in GetStatsENC.
                            double liabilities = 0, income = 0, expenses = 0;                           
                            for (int k = 0; k < d11.Rows.Count; k++)
                            {
                                if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Income".ToUpper())
                                    income = double.Parse(d11.Rows[k]["Amount"].ToString());
                                if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                    liabilities = double.Parse(d11.Rows[k]["Amount"].ToString());
                                if (d11.Rows[k]["StatType"].ToString().ToUpper() == "Expenses".ToUpper())
                                    expenses = double.Parse(d11.Rows[k]["Amount"].ToString());

                            }
                            if (income < 0) income = income * -1;
                            if (expenses < 0) expenses = expenses * -1;
                            if (liabilities < 0) liabilities = liabilities * -1;
                            liabilities = liabilities + (income - expenses);
                            for (int j = 0; j < d11.Rows.Count; j++)
                            {
                                Stats st = new Stats();
                                st.StatCode = d11.Rows[j]["StatCode"].ToString();
                                st.StatName = d11.Rows[j]["StatType"].ToString();
                                if (d11.Rows[j]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                    st.Amount = liabilities.ToString();
                                else
                                    st.Amount = d11.Rows[j]["Amount"].ToString().Replace("-", "");
                                c1.stats.Add(st);
                            }

                        }
                        else
                        {
                            // When a year has no rows, four zero stats with codes 1 to 4 are
                            // emitted so that every year keeps the same shape; GetStatsENC has no
                            // such fallback.
                            Stats st = new Stats();
                            st.StatName = "Assets";
                            st.StatCode = "1";
                            st.Amount = "0";
                            c1.stats.Add(st);
                            Stats st1 = new Stats();
                            st1.StatName = "Liabilities";
                            st1.StatCode = "2";
                            st1.Amount = "0";
                            c1.stats.Add(st1);
                            Stats st2 = new Stats();
                            st2.StatName = "Income";
                            st2.StatCode = "3";
                            st2.Amount = "0";
                            c1.stats.Add(st2);
                            Stats st3 = new Stats();
                            st3.StatName = "Expenses";
                            st3.StatCode = "4";
                            st3.Amount = "0";
                            c1.stats.Add(st3);
                        }

                        y1.companiesNames.Add(c1);
                    }
                    response.Years.Add(y1);

                }

                string orgstring = JsonConvert.SerializeObject(response).ToString();
                string privatekey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] bytes = CompressData(orgstring);
                byte[] encryptedString = EncryptData(bytes, privatekey);
                string encryptedString1 = Convert.ToBase64String(encryptedString);
                return Request.CreateResponse(HttpStatusCode.Created, encryptedString1);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Token Expired");
        }


        /// <summary>
        /// Breaks one stat code, given in RecordID, into its sub-heads for one company and year,
        /// and breaks each sub-head into heads with amounts.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetStatsDetailsENC")]
        public HttpResponseMessage GetStatsDetailsENC(CommonCls myclass)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet d1 = new DataSet();
            Statdetailsresponse st = new Statdetailsresponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataTable d11 = new DataTable();
                UserAuthentication ua1 = new UserAuthentication();
                // The PARTY lookup maps the company and user to a base ledger name. Its first row
                // is read directly, so at least one row must come back.
                d11 = ua1.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                string Aldevex = d11.Rows[0]["Aldevex"].ToString();
                string fy = "";
                string py = "";

                fy = Aldevex;
                // Year is used only when it is a non-empty string of digits; otherwise the current
                // financial year is derived as in the other actions. A valid Year is appended as
                // given, so it must match the year suffix of an existing database.
                if (myclass.Year == null || myclass.Year == "" || !myclass.Year.All(char.IsDigit))
                {
                    DateTime dt = DateTime.Now;
                    if (dt.Month < 4)
                    {
                        fy = fy + (DateTime.Now.AddYears(-1).Year).ToString();
                        dt = DateTime.Now;
                        dt = dt.AddYears(-1);
                        int year = 0;
                        year = dt.Year;
                        py = year.ToString();
                    }
                    else
                    {
                        fy = fy + DateTime.Now.Year.ToString();
                        dt = DateTime.Now;
                        int year = 0;
                        year = dt.Year;
                        py = year.ToString();
                    }
                }
                else
                {
                    fy = fy + myclass.Year;
                    py = myclass.Year;
                }

                string query = "";
                // Sub-heads are GLMST rows under the main code @CODE that have a sub-head but no
                // minor code. Code is GL_MAIN plus GL_SUBHEAD, and Amount sums the vouchers whose
                // first three characters equal that code. RecordID is passed as the first argument
                // next to this query.
                query = "SELECT DISTINCT(GL_MAIN+GL_SUBHEAD) AS Code,GL_DESCRIP as Name,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + fy + ".DBO.Voucher WHERE LEFT(VC_CODE,3)=(GL.GL_MAIN+GL.GL_SUBHEAD)),0) AS AMOUNT FROM " + fy + ".DBO.GLMST GL WHERE GL_MINOR='' AND GL_MAIN=@CODE AND GL_SUBHEAD<>''";

                st.subHeadDetails = new List<SubHeadDetail>();
                DataTable d2 = new DataTable();
                d2 = ua1.GetPARTYVENData(myclass.RecordID, query);
                if (d2.Rows.Count > 0)
                {
                    for (int j = 0; j < d2.Rows.Count; j++)
                    {
                        SubHeadDetail sh = new SubHeadDetail();
                        sh.SubheadCode = d2.Rows[j]["Code"].ToString();
                        sh.SubheadName = d2.Rows[j]["Name"].ToString();
                        sh.SubheadAmount = d2.Rows[j]["Amount"].ToString();
                        // The query is rebuilt on each pass, with the sub-head code passed as the
                        // first argument. Vouchers are grouped by full code, and each group takes
                        // its name and opening balance from the first GLMST row whose joined main,
                        // sub-head and minor codes equal it; the opening balance defaults to 0.
                        query = "SELECT DISTINCT(VC_CODE) as Code,isnull(SUM(VC_AMOUNT),0) as Amount,(SELECT TOP(1)GL_DESCRIP FROM " + fy + ".DBO.GLMST WHERE (GL_MAIN+GL_SUBHEAD+GL_MINOR)=VC.VC_CODE) as Name,Isnull((SELECT TOP(1)GL_OB_BAL FROM " + fy + ".DBO.GLMST WHERE (GL_MAIN+GL_SUBHEAD+GL_MINOR)=VC.VC_CODE),0) as Opening FROM " + fy + ".DBO.Voucher VC WHERE LEFT(VC_CODE,3)=@CODE GROUP BY VC_CODE";
                        DataTable d3 = new DataTable();
                        d3 = ua1.GetPARTYVENData(sh.SubheadCode, query);
                        sh.headDetails = new List<StatHeadDetail>();
                        for (int k = 0; k < d3.Rows.Count; k++)
                        {
                            StatHeadDetail ss = new StatHeadDetail();
                            ss.HeadCode = d3.Rows[k]["Code"].ToString();
                            ss.Headname = d3.Rows[k]["name"].ToString();
                            // A head's amount is its voucher total plus its opening balance, both
                            // parsed as double; a voucher sum of 250 and an opening of 1000 give
                            // 1250.
                            ss.Amount = (double.Parse(d3.Rows[k]["Amount"].ToString()) + double.Parse(d3.Rows[k]["Opening"].ToString())).ToString();
                            sh.headDetails.Add(ss);
                        }

                        // A sub-head with no vouchers is still added, with an empty head list.
                        // When no sub-heads match, subHeadDetails stays empty but is still
                        // returned.
                        st.subHeadDetails.Add(sh);
                    }
                }

                string orgstring = JsonConvert.SerializeObject(st).ToString();
                string privatekey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] bytes = CompressData(orgstring);
                byte[] encryptedString = EncryptData(bytes, privatekey);
                string encryptedString1 = Convert.ToBase64String(encryptedString);
                return Request.CreateResponse(HttpStatusCode.Created, encryptedString1);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Token Expired");
        }

        /// <summary>
        /// Returns a transaction DataSet chosen by InputType and keyed by Value, serialized
        /// directly instead of being mapped to a model.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/GetTransactionsENC")]
        public HttpResponseMessage GetTransactionsENC(CommonCls myclass)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            DataSet d1 = new DataSet();

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                // InputType is matched ignoring case. CALENDER, NOTIFICATION (which also passes
                // the user id) and BANK each have their own reader, and any other value falls
                // through to GetTransactions. A null InputType throws.
                if (myclass.InputType.ToUpper() == "CALENDER")
                    d1 = ua.GetCalenderDetails(myclass.Value, myclass.InputType);
                else if (myclass.InputType.ToUpper() == "NOTIFICATION")
                    d1 = ua.GetNotificationTransactions(myclass.Value, myclass.InputType,myclass.Userid);
                else if (myclass.InputType.ToUpper() == "BANK")
                    d1 = ua.GetTransactions2(myclass.Value, myclass.InputType);
                else
                    d1 = ua.GetTransactions(myclass.Value, myclass.InputType);
                // Renaming the first table sets the key under which Json.NET writes its rows, so
                // clients read a Transactions array; the DataSet must hold at least one table.
                d1.Tables[0].TableName = "Transactions";
                // Indented formatting only adds whitespace before compression and leaves the
                // content unchanged.
                string orgstring = JsonConvert.SerializeObject(d1, Newtonsoft.Json.Formatting.Indented).ToString();
                string privatekey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] bytes = CompressData(orgstring);
                byte[] encryptedString = EncryptData(bytes, privatekey);
                string encryptedString1 = Convert.ToBase64String(encryptedString);
                // The DataSet JSON goes through the same compress, encrypt and Base64 steps as the
                // other actions, so one client decoder handles every response here.
                return Request.CreateResponse(HttpStatusCode.Created, encryptedString1);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid UserID/Token Expired");
        }
    }
}
