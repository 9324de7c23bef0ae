/*
 * Exposes POST endpoints for transfer-mail priorities and comments, mail read logs and starring,
 * and per-company bank and credit-card balances and yearly ledger statistics. Each action first
 * compares the request's user ID with the authenticated identity's name, both upper-cased. On a
 * match it calls a fresh UserAuthentication instance and reshapes the DataSet or DataTable it
 * returns; otherwise it replies with an error string or an empty result. Actions that read an
 * EmailID fall back to the caller's user ID when it is null or empty. Every response, success or
 * error, is sent with status 201 Created, so clients must read the body to tell them apart.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns the whole priority list from the data layer as a DataSet, passing an empty
        /// filter; a caller whose Userid does not match the token name gets the error string
        /// instead.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/PriorityList")]

        public HttpResponseMessage PriorityList(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            DataSet dataSet = new DataSet();
            string ErrorMessage = "";
            // The caller may act only as the user named in the token; both sides are upper-cased,
            // so a Userid that differs only in letter case is accepted.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                dataSet = userAuthentication.PriorityList("");
                return Request.CreateResponse(HttpStatusCode.Created, dataSet);
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }

        }
        /// <summary>
        /// Updates a transferred mail's address, status and priority, then logs the caller's
        /// comments against the same message number, in that order, and returns the literal
        /// "Success" without inspecting either result.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateTransfermail")]

        public HttpResponseMessage UpdateTransfermail(UpdateTransferMailReq myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            DataSet dataSet = new DataSet();
            string ErrorMessage = "";
            if (myclass.UserID.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                // A null or empty EmailID means the caller's own mailbox, so the user ID stands in
                // as the address; e.g. EmailID "" with UserID U resolves to U.
                if (myclass.EmailID == null)
                    EmailID = myclass.UserID;
                else if (myclass.EmailID == "")
                    EmailID = myclass.UserID;
                else
                    EmailID = myclass.EmailID;
                UserAuthentication userAuthentication = new UserAuthentication();
                userAuthentication.UpdateTransferMail(myclass.Msgnum, EmailID, myclass.Status, myclass.Priority, myclass.UserID);
                UserAuthentication userAuthentication1 = new UserAuthentication();
                // The comment log call is made unconditionally after the update and is keyed by
                // the same Msgnum, so each update produces a log entry whether or not Comments has
                // text.
                userAuthentication1.InsertTranferCommentsLogs(myclass.UserID, myclass.Comments, myclass.Msgnum);
                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }

        }

        /// <summary>
        /// Groups the staff-wise transfer-mail rows for the resolved address under each known
        /// priority name, giving per priority a row count and one entry per recipient with that
        /// row's count.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/TransferMailPriorityWiseStaffList")]

        public HttpResponseMessage TransferMailPriorityWiseStaffList(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            TranferPanelMailListResp transferPanelMail = new TranferPanelMailListResp();
            DataSet dataSet = new DataSet();
            string ErrorMessage = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                if (myclass.EmailID == null)
                    EmailID = myclass.Userid;
                else if (myclass.EmailID == "")
                    EmailID = myclass.Userid;
                else
                    EmailID = myclass.EmailID;
                UserAuthentication userAuthentication = new UserAuthentication();
                // Each row of the first table is expected to carry Priority, RecEmail and cnt
                // columns.
                dataSet = userAuthentication.PriorityListStafwise(EmailID);
                // When the data layer returns null, the response is the empty
                // TranferPanelMailListResp with priorityNames left unset.
                if (dataSet != null)

                {
                    // An exception here, such as a missing column or an empty Tables collection,
                    // is caught, and the response holds whatever priorities were added before it.
                    try
                    {
                        transferPanelMail.priorityNames = new List<PriorityNames>();
                        DataTable Dt = dataSet.Tables[0];
                        DataView Dv = new DataView(Dt);
                        DataTable Dt1 = Dv.ToTable(true, new[] { "RecEmail" });
                        DataSet dataSet1 = new DataSet();
                        UserAuthentication userAuthentication1 = new UserAuthentication();
                        // The fixed priority list sets the output order, and rows whose Priority
                        // matches no name in it are left out of the response.
                        dataSet1 = userAuthentication1.PriorityList("");
                        DataTable Dt2 = new DataTable();
                        Dt2 = dataSet1.Tables[0];
                        for (int i = 0; i < Dt2.Rows.Count; i++)
                        {
                            PriorityNames priority = new PriorityNames();
                            priority.Priority = Dt2.Rows[i]["PriorityName"].ToString();

                            // Counts matching rows rather than summing cnt: three rows with
                            // Priority "high" and cnt 4, 2 and 1 under the name "HIGH" give
                            // Priorcount 3, while the EmailList entries carry 4, 2 and 1.
                            int count = (from x in Dt.AsEnumerable()
                                         where x["Priority"].ToString().ToUpper() == priority.Priority.ToUpper()
                                         select x).ToList().Count;
                            priority.Priorcount = count;
                            priority.EmailList = new List<EmailsID>();
                            for (int j = 0; j < Dt.Rows.Count; j++)
                            {
                                if (Dt.Rows[j]["Priority"].ToString().ToUpper() == priority.Priority.ToUpper())
                                {
                                    EmailsID emailsID = new EmailsID();
                                    emailsID.Email = Dt.Rows[j]["RecEmail"].ToString();
                                    int unreadcount = 0;
                                    // TryParse leaves unreadcount at 0 when cnt is empty, DBNull
                                    // or not an integer, so such rows still appear with a count of
                                    // 0.
                                    int.TryParse(Dt.Rows[j]["cnt"].ToString(), out unreadcount);
                                    emailsID.MailCount = unreadcount;
                                    priority.EmailList.Add(emailsID);
                                }
                            }
                            transferPanelMail.priorityNames.Add(priority);

                        }
                    }
                    catch (Exception ex)
                    {
                        string ss = ex.ToString();
                    }
                }
                return Request.CreateResponse(HttpStatusCode.Created, transferPanelMail);
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }
        }

        /// <summary>
        /// Returns the comment thread stored for Msgnum as a DataSet.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetCommentsThread")]

        public HttpResponseMessage GetCommentsThread(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            DataSet dataSet = new DataSet();
            string ErrorMessage = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                if (myclass.EmailID == null)
                    EmailID = myclass.Userid;
                else if (myclass.EmailID == "")
                    EmailID = myclass.Userid;
                else
                    EmailID = myclass.EmailID;
                UserAuthentication userAuthentication = new UserAuthentication();
                dataSet = userAuthentication.CommentThread(myclass.Msgnum);
                // Renaming the first table sets the key under which its rows appear in the
                // serialized JSON; this needs the data layer to return at least one table.
                dataSet.Tables[0].TableName = "CommentsThread";
                return Request.CreateResponse(HttpStatusCode.Created, dataSet);
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }

        }
        /// <summary>
        /// Deletes the transfer task named by TaskID for the resolved address and passes back the
        /// data layer's message. On a user mismatch it sends the same CommonResp shape, with
        /// ErrorMessage set and Resp left unset.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DeleteTransferMail")]

        public HttpResponseMessage DeleteTransferMail(DeleteTransfermailReq myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            CommonResp result = new CommonResp();
            if (myclass.UserID.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string UserEmail = "";
                if (myclass.EmailID == null)
                    UserEmail = myclass.UserID;
                else if (myclass.EmailID == "")
                    UserEmail = myclass.UserID;
                else
                    UserEmail = myclass.EmailID;

                DataSet dataSet = new DataSet();

                UserAuthentication userAuthentication = new UserAuthentication();
                dataSet = userAuthentication.DelTransferMail(myclass.TaskID, UserEmail);
                result.ErrorMessage = "";
                // RespMsg is read from the first row of the first table, so the delete call must
                // return at least one row or this line throws.
                result.Resp = dataSet.Tables[0].Rows[0]["RespMsg"].ToString();
            }
            else
            {
                result.ErrorMessage = "SESSION EXPIRED OR INVALID USER";

            }
            return Request.CreateResponse(HttpStatusCode.Created, result);

        }
        /// <summary>
        /// Returns the read log for one message in a folder, but only to two fixed user IDs; every
        /// other caller gets the same shape with no rows.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetMailReadLog")]

        public HttpResponseMessage GetMailReadLog(GetmailreadReq myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            string ErrorMessage = "";
            if (myclass.UserID.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                if (myclass.EmailID == null)
                    EmailID = myclass.UserID;
                else if (myclass.EmailID == "")
                    EmailID = myclass.UserID;
                else
                    EmailID = myclass.EmailID;

                DataSet dataSet = new DataSet();
                DataTable dataTable = new DataTable();
                // The comparison uses the upper-cased UserID, so the listed IDs must stay in upper
                // case to match.
                if (myclass.UserID.ToUpper() == "ADMIN.ONE@COMPANY-A.EXAMPLE" || myclass.UserID.ToUpper() == "ADMIN.TWO@COMPANY-B.EXAMPLE")
                {
                    UserAuthentication userAuthentication = new UserAuthentication();
                    dataSet = userAuthentication.GetMailReadLogs(myclass.Msgnum, myclass.Foldername);
                    dataSet.Tables[0].TableName = "MailLogs";
                }
                else
                {
                    // An empty table named MailLogs keeps the JSON shape identical to the
                    // privileged branch, so clients read the same key either way.
                    dataSet.Tables.Add(dataTable);
                    dataSet.Tables[0].TableName = "MailLogs";
                }
                return Request.CreateResponse(HttpStatusCode.Created, dataSet);
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }
        }


        /// <summary>
        /// Sets or clears the starred flag on a message. It first looks up the address's inboxtable
        /// value and passes that to the update instead of the address.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateStaredMail")]

        public HttpResponseMessage UpdateStaredMail(UpdateStarredEmailReq myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);
            string ErrorMessage = "";
            if (myclass.UserID.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string EmailID = "";
                if (myclass.EmailID == null)
                    EmailID = myclass.UserID;
                else if (myclass.EmailID == "")
                    EmailID = myclass.UserID;
                else
                    EmailID = myclass.EmailID;
                UserAuthentication userAuthentication = new UserAuthentication();
                DataTable dataTable = new DataTable();
                dataTable = userAuthentication.GetUseridEmailCredentials(EmailID);
                // Rows[0] must exist: an address with no credentials row makes this line throw
                // instead of returning an error message.
                string UseridName = dataTable.Rows[0]["inboxtable"].ToString();
                UserAuthentication userAuthentication1 = new UserAuthentication();
                userAuthentication1.UpdateStarredMail(myclass.Msgnum, UseridName, myclass.Foldername, myclass.IsStarred);
                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }
            else
            {
                ErrorMessage = "SESSION EXPIRED OR INVALID USER";
                return Request.CreateResponse(HttpStatusCode.Created, ErrorMessage);
            }

        }

        /// <summary>
        /// Lists accounts of the given InputType for Value; GetBalances below calls the same lookup
        /// with "CC" or "BANK" and a company name. On a user mismatch the response is an empty
        /// DataSet with no error text.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetBank_CCNumbers")]
        public HttpResponseMessage GetBank_CCNumbers(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            DataSet dataset = new DataSet();

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();
                dataset = userAuthentication.GetBank_CCNumbers(myclass.InputType, myclass.Value);
                if (dataset != null)
                {
                    // Null and table-less results pass through unrenamed; otherwise the first
                    // table is exposed under the key List.
                    if (dataset.Tables.Count > 0)
                        dataset.Tables[0].TableName = "List";
                }
            }

            return Request.CreateResponse(HttpStatusCode.Created, dataset);
        }


        /// <summary>
        /// Builds a dashboard tree of companies, each with a CREDIT CARD group followed by a BANK
        /// group, and fills each account with approval, AP and limit figures. Calls grow with
        /// account count: one GetBalances and one GetBalancesAldevexAP per account, plus one
        /// GetAvailLimit per card.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetBalances")]

        public HttpResponseMessage GetBalances(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            DataSet dataset = new DataSet();
            NewDashboardResp newDashboardResp = new NewDashboardResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication userAuthentication = new UserAuthentication();

                dataset = userAuthentication.GetCompanies("");
                newDashboardResp.companiesLists = new List<CompaniesList>();
                for (int i = 0; i < dataset.Tables[0].Rows.Count; i++)
                {
                    string Company = dataset.Tables[0].Rows[i]["Company"].ToString();
                    CompaniesList companiesList = new CompaniesList();
                    companiesList.Companyname = Company;
                    companiesList.assetTypes = new List<AssetTypes>();
                    AssetTypes assetTypes = new AssetTypes();
                    assetTypes.Assetname = "CREDIT CARD";
                    DataSet dataSetCC = new DataSet();
                    // Card accounts for this company; Bank, Holder and AccountNumber fill the
                    // display fields, and AccountNumber is the key for every later lookup on that
                    // account.
                    dataSetCC = userAuthentication.GetBank_CCNumbers("CC", Company);
                    assetTypes.assetValues = new List<AssetValues>();
                    for (int j = 0; j < dataSetCC.Tables[0].Rows.Count; j++)
                    {
                        AssetValues assetValues = new AssetValues();
                        assetValues.AssetName = dataSetCC.Tables[0].Rows[j]["Bank"].ToString();
                        assetValues.Name = dataSetCC.Tables[0].Rows[j]["Holder"].ToString();
                        assetValues.Value = dataSetCC.Tables[0].Rows[j]["AccountNumber"].ToString();

                        DataSet dataSetCCbalances = new DataSet();
                        UserAuthentication userAuthentication1 = new UserAuthentication();
                        dataSetCCbalances = userAuthentication1.GetBalances("CC", assetValues.Value);
                        // A non-null result must still hold a row, since Rows[0] is read directly;
                        // its AldevexName and AldevexCode select where the AP balance is looked
                        // up.
                        if (dataSetCCbalances != null)
                        {
                            string AldevexName = dataSetCCbalances.Tables[0].Rows[0]["AldevexName"].ToString();
                            string AldevexCode = dataSetCCbalances.Tables[0].Rows[0]["AldevexCode"].ToString();
                            string ApAmount = dataSetCCbalances.Tables[0].Rows[0]["ApAmount"].ToString();

                            string AldevexAPBal = userAuthentication.GetBalancesAldevexAP("CC", assetValues.Value, AldevexName, AldevexCode);

                            assetValues.ApprovalBalance = ApAmount;
                            assetValues.AldevexBalance = AldevexAPBal;//ap balance
                            // AldevexBalance and CurrentAldevexBalance both receive the same AP
                            // balance string.
                            assetValues.CurrentAldevexBalance = AldevexAPBal;
                        }

                        //ADD Limit
                        DataSet dataSetCCLimit = new DataSet();
                        UserAuthentication userAuthentication2 = new UserAuthentication();
                        dataSetCCLimit = userAuthentication2.GetAvailLimit(assetValues.Value);
                        if (dataSetCCLimit != null)
                        {
                            // Card limits come from GetAvailLimit; when it returns null or no
                            // rows, Limit stays unset.
                            if (dataSetCCLimit.Tables[0].Rows.Count > 0)
                                assetValues.Limit = dataSetCCLimit.Tables[0].Rows[0]["Limit"].ToString();
                        }
                        assetTypes.assetValues.Add(assetValues);
                    }
                    companiesList.assetTypes.Add(assetTypes);

                    AssetTypes assetBanks = new AssetTypes();
                    assetBanks.Assetname = "BANK";
                    DataSet dataSetBank = new DataSet();
                    // Bank accounts use the same lookup with type "BANK" and fill the same
                    // AssetValues shape.
                    dataSetBank = userAuthentication.GetBank_CCNumbers("BANK", Company);
                    assetBanks.assetValues = new List<AssetValues>();
                    for (int j = 0; j < dataSetBank.Tables[0].Rows.Count; j++)
                    {
                        AssetValues assetValues = new AssetValues();
                        assetValues.AssetName = dataSetBank.Tables[0].Rows[j]["Bank"].ToString();
                        assetValues.Name = dataSetBank.Tables[0].Rows[j]["Holder"].ToString();
                        assetValues.Value = dataSetBank.Tables[0].Rows[j]["AccountNumber"].ToString();

                        DataSet dataSetCCbalances = new DataSet();
                        UserAuthentication userAuthentication1 = new UserAuthentication();
                        dataSetCCbalances = userAuthentication1.GetBalances("BANK", assetValues.Value);
                        if (dataSetCCbalances != null)
                        {
                            string AldevexName = dataSetCCbalances.Tables[0].Rows[0]["AldevexName"].ToString();
                            string AldevexCode = dataSetCCbalances.Tables[0].Rows[0]["AldevexCode"].ToString();
                            string ApAmount = dataSetCCbalances.Tables[0].Rows[0]["ApAmount"].ToString();
                            string StatementAmount = dataSetCCbalances.Tables[0].Rows[0]["StatementAmount"].ToString();
                            string APPeriod = dataSetCCbalances.Tables[0].Rows[0]["APPeriod"].ToString();
                            string StatementPeriod = dataSetCCbalances.Tables[0].Rows[0]["StatementPeriod"].ToString();
                            string UpdateDate = dataSetCCbalances.Tables[0].Rows[0]["UpdateDate"].ToString();

                            string AldevexAPBal = userAuthentication.GetBalancesAldevexAP("BANK", assetValues.Value, AldevexName, AldevexCode);
                            assetValues.ApprovalBalance = ApAmount;
                            assetValues.AldevexBalance = AldevexAPBal;
                            assetValues.CurrentAldevexBalance = AldevexAPBal;
                            // For banks, Limit carries StatementAmount from the balance row
                            // instead of a separate limit query, alongside the AP and statement
                            // periods and the update date.
                            assetValues.Limit = StatementAmount;
                            assetValues.ApPeriod = APPeriod;
                            assetValues.StatementPeriod = StatementPeriod;
                            assetValues.UpdateDate = UpdateDate;
                        }
                        assetBanks.assetValues.Add(assetValues);
                    }
                    companiesList.assetTypes.Add(assetBanks);

                    newDashboardResp.companiesLists.Add(companiesList);
                }
            }
            // On a user mismatch the empty NewDashboardResp is returned, with companiesLists
            // unset.
            return Request.CreateResponse(HttpStatusCode.Created, newDashboardResp);
        }

        /// <summary>
        /// Reports Assets, Liabilities, Income and Expenses totals for each year and each company.
        /// Each figure comes from a ledger database whose name is the company's AldevexName
        /// followed by the year.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetStats")]

        public HttpResponseMessage GetStats(CommonCls myclass)
        {

            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
               .Where(c => c.Type == ClaimTypes.Role)
               .Select(c => c.Value);

            DataSet dataset = new DataSet();
            StatsYearWiseResp statsResp = new StatsYearWiseResp();
            statsResp.Years = new List<YearsList>();

            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                int ymaxV = 0;
                // January to March count toward the previous year: in February 2025 the loop runs
                // from 2024 down to 2020 (five years), and in June 2025 it runs from 2025 down to
                // 2020 (six years).
                if (DateTime.Now.Month < 4)
                    ymaxV = DateTime.Now.Year - 1;
                else
                    ymaxV = DateTime.Now.Year;
                for (int yi = ymaxV; yi >= DateTime.Now.AddYears(-5).Year; yi--)
                {
                    YearsList yearsList = new YearsList();
                    yearsList.YearName = yi.ToString();
                    UserAuthentication userAuthentication = new UserAuthentication();
                    // The company list is fetched again for every year, so each year lists the
                    // companies as returned by that call.
                    dataset = userAuthentication.GetCompanies("");
                    yearsList.companiesNames = new List<CompaniesName>();
                    for (int i = 0; i < dataset.Tables[0].Rows.Count; i++)
                    {
                        CompaniesName companiesName = new CompaniesName();
                        string Company = dataset.Tables[0].Rows[i]["Company"].ToString();
                        string yataradb = dataset.Tables[0].Rows[i]["AldevexName"].ToString();
                        string iLedgerDBName = "";
                        string DBName = "";

                        // E.g. AldevexName "LEDG" and year 2023 give the database name "LEDG2023".
                        iLedgerDBName = yataradb + yi.ToString();
                        DBName = yi.ToString();

                        companiesName.Companyname = Company;
                        companiesName.stats = new List<Stats>();

                        string sqlqueryPartyVen = "";
                        // Each row of the BL dropdown list yields one stat: Col1 names the type
                        // and Col2 is the code. The amount is the GLMST opening-balance sum for
                        // that GL_MAIN plus the sum of vouchers whose code starts with Col2, each
                        // taken as 0 when nothing matches.
                        sqlqueryPartyVen = "select Col1 as StatType,Col2 as StatCode," +
                              "(isnull((select sum(gl_ob_bal) from " + iLedgerDBName + ".dbo.GLMST where GL_MAIN=CM.Col2),0)" +
                              "+isnull((select sum(vc_amount) from " + iLedgerDBName + ".dbo.Voucher where left(VC_CODE,1)=CM.Col2),0))" +
                              " as Amount FROM CommonDB_For_UI.dbo.DropdownItemsValue CM where CM.SearchType = 'BL'";

                        DataTable dataTable = new DataTable();
                        dataTable = userAuthentication.GetPARTYVENData("", sqlqueryPartyVen);
                        // When the query returns no rows, four zero stats with codes 1 to 4 are
                        // added instead, so every company keeps the same shape.
                        if (dataTable.Rows.Count > 0)
                        {
                            double Liabilities = 0;
                            double Income = 0;
                            double Expenses = 0;

                            for (int k = 0; k < dataTable.Rows.Count; k++)
                            {
                                // double.Parse throws on an empty or non-numeric Amount; the
                                // isnull wrappers in the query turn a missing sum into 0.
                                if (dataTable.Rows[k]["StatType"].ToString().ToUpper() == "Income".ToUpper())
                                    Income = double.Parse(dataTable.Rows[k]["Amount"].ToString());

                                if (dataTable.Rows[k]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                    Liabilities = double.Parse(dataTable.Rows[k]["Amount"].ToString());

                                if (dataTable.Rows[k]["StatType"].ToString().ToUpper() == "Expenses".ToUpper())
                                    Expenses = double.Parse(dataTable.Rows[k]["Amount"].ToString());

                            }
                            // Negative totals are made positive before combining: Income -500,
                            // Expenses 200 and Liabilities -1000 become 500, 200 and 1000.
                            if (Income < 0)
                                Income *= -1;
                            if (Expenses < 0)
                                Expenses *= -1;

                            if (Liabilities < 0)
                                Liabilities *= -1;

                            // Continuing the example, Liabilities becomes 1000 + 500 - 200 = 1300,
                            // and only the Liabilities row reports this adjusted figure.
                            Liabilities = Liabilities + Income - Expenses;


                            for (int kk = 0; kk < dataTable.Rows.Count; kk++)
                            {
                                Stats stats = new Stats();
                                stats.StatCode = dataTable.Rows[kk]["StatCode"].ToString();
                                stats.StatName = dataTable.Rows[kk]["StatType"].ToString();


                                // Other rows report their raw amount with every minus sign
                                // removed, so -500.25 is shown as 500.25.
                                if (dataTable.Rows[kk]["StatType"].ToString().ToUpper() == "Liabilities".ToUpper())
                                    stats.Amount = Liabilities.ToString();
                                else
                                    stats.Amount = dataTable.Rows[kk]["Amount"].ToString().Replace("-", "");

                                companiesName.stats.Add(stats);
                            }
                        }
                        else
                        {
                            Stats stat = new Stats();
                            stat.StatName = "Assets";
                            stat.StatCode = "1";
                            stat.Amount = "0";
                            companiesName.stats.Add(stat);
                            Stats stat1 = new Stats();
                            stat1.StatName = "Liabilities";
                            stat1.StatCode = "2";
                            stat1.Amount = "0";
                            companiesName.stats.Add(stat1);
                            Stats stat2 = new Stats();
                            stat2.StatName = "Income";
                            stat2.StatCode = "3";
                            stat2.Amount = "0";
                            companiesName.stats.Add(stat2);
                            Stats stat3 = new Stats();
                            stat3.StatName = "Expenses";
                            stat3.StatCode = "4";
                            stat3.Amount = "0";
                            companiesName.stats.Add(stat3);
                        }
                        yearsList.companiesNames.Add(companiesName);
                    }
                    statsResp.Years.Add(yearsList); ;
                }
                string ss = Newtonsoft.Json.JsonConvert.SerializeObject(statsResp).ToString();
                // A caller whose Userid does not match gets a plain error string, worded
                // differently from the other actions.
                return Request.CreateResponse(HttpStatusCode.Created, statsResp);
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Token Expired");

        }
    }
}
