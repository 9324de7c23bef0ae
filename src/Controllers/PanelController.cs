/*
 * Serves a set of role-restricted POST endpoints that look up quote status, build reminder and
 * quote IDs, fetch email signatures, nest supplier data, store reminders, render lead data as an
 * HTML table and save or list dynamic reports. Each action first compares the posted Userid with
 * the signed-in identity's name, ignoring case, and only on a match calls a fresh
 * UserAuthentication instance for data access. Results come back as DataSets, which are either
 * renamed and returned as they are or reshaped into model objects. Every response, success or
 * failure, uses status 201 Created, so callers must read the body to tell outcomes apart.
 */
using AdminPanelAPI.Models;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        #region Check Quote ID and Generate Reminder ID
        /// <summary>
        /// Only callers whose identity carries one of the listed role claims reach this action.
        /// Every other action in this class repeats the same role list.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CheckQuoteID")]
        public HttpResponseMessage CheckQuoteID(CommonCls myclass)
        {
            // The identity's Name below must match the posted Userid, so a caller can only act
            // under the user ID in their own token.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // Both sides are upper-cased, so "jsmith" and "JSmith" match. A request without Userid
            // throws here instead of reaching the error branch.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet resultsave = new DataSet();
                UserAuthentication userauth = new UserAuthentication();
                // A missing InputType is replaced with an empty string, so the data layer always
                // receives a string.
                if (myclass.InputType == null) myclass.InputType = "";
                resultsave=userauth.CheckQuoteID(myclass.RecordID,myclass.InputType);
                // Renaming the first table makes it serialize under the key "LeadStatus". This
                // assumes CheckQuoteID returned a DataSet with at least one table.
                resultsave.Tables[0].TableName = "LeadStatus";
                return Request.CreateResponse(HttpStatusCode.Created, resultsave);
            }
            else
            {
                // A user mismatch still returns 201, with only this message to show it failed.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GenerateReminderID")]
        public HttpResponseMessage GenerateReminderID(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            // The result stays empty if GenerateID returns null, or if InputType is neither
            // REMINDER nor QUOTE. In those cases the caller receives an empty string.
            string resultsave = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet dsresult = new DataSet();
                UserAuthentication userauth = new UserAuthentication();
                // The "REMINDER" counter is requested for both reminder and quote IDs, so both
                // prefixes draw numbers from one sequence.
                dsresult = userauth.GenerateID("REMINDER");
                if (dsresult != null)
                {
                    int inscnt = 0;
                    // TryParse leaves inscnt at 0 when "cnt" is missing its digits or is not
                    // numeric. That case is reported as "Error" instead of building an ID.
                    int.TryParse(dsresult.Tables[0].Rows[0]["cnt"].ToString(), out inscnt);

                    if (inscnt == 0) resultsave = "Error";
                    else
                    {
                        string resultsave1 = "";
                        // The ID is the prefix, then the four-digit current year, then the count
                        // with no padding. With a count of 57 it reads RM, the year, then 57, so
                        // IDs grow longer as the count grows.
                        if (myclass.InputType.ToUpper() == "REMINDER") resultsave1 = "RM" + DateTime.Now.Year + inscnt;
                        else if (myclass.InputType.ToUpper() == "QUOTE") resultsave1 = "QT" + DateTime.Now.Year + inscnt;
                        resultsave = resultsave1;
                    }
                }
            }
            else
            {
                // The mismatch message uses the same 201 status as a generated ID.
                resultsave = "Invalid User/Session Expired";
            }
            return Request.CreateResponse(HttpStatusCode.Created, resultsave);
        }

        #endregion

        #region Email Signature

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetSignature")]
        public HttpResponseMessage GetSignature(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // The signature lookup key defaults to the caller's own Userid when EmailID is
                // null or empty. A non-empty EmailID looks up that address instead.
                string inpdata = "";
                if (myclass.EmailID == null) inpdata = myclass.Userid;
                else if (myclass.EmailID == "") inpdata = myclass.Userid;
                else inpdata = myclass.EmailID;
                DataSet dsresult = new DataSet();
                UserAuthentication userauth = new UserAuthentication();
                dsresult = userauth.GetSignature(inpdata);
                if (dsresult != null)
                {
                    // The first table is renamed so the JSON body exposes it as "Signature".
                    dsresult.Tables[0].TableName = "Signature";
                    return Request.CreateResponse(HttpStatusCode.Created, dsresult);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created,"ERROR");
            }
            else
            {
                // A user mismatch and a null DataSet both return "ERROR", so the two cases look
                // the same to the caller.
                return Request.CreateResponse(HttpStatusCode.Created, "ERROR");
            }
        }

        #endregion

        #region Get Suppliers
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetSuppliers")]
        public HttpResponseMessage GetSuppliers(CommonCls common)
        {
            // The response object is filled step by step. On a user mismatch only ErrorMessage is
            // set, and products stays unassigned.
            SupplierResp respsup = new SupplierResp();
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (common.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication objproc = new UserAuthentication();
                DataSet ds = new DataSet();
                ds = objproc.GetSuppliers();
                if (ds != null)
                {
                    DataTable dtsup = new DataTable();
                    DataTable dtper = new DataTable();
                    DataTable dtproduct = new DataTable();
                    dtsup.Reset();
                    dtper.Reset();
                    dtproduct.Reset();
                    // The DataSet must hold three tables in this order. Table 0 has supplier
                    // branch rows (supid, supname, supbranch, productname), table 1 has contact
                    // persons keyed by Supid and department, and table 2 has product rows
                    // (producttype, productname).
                    dtsup = ds.Tables[0];
                    dtper = ds.Tables[1];
                    dtproduct = ds.Tables[2];
                    respsup.ErrorMessage = "";
                    respsup.UserID = common.Userid;
                    respsup.products = new List<Products>();
                    // Only INSURANCE builds the nested tree. Any other InputType returns an empty
                    // products list with an empty ErrorMessage, and a null InputType throws here.
                    if (common.InputType.ToUpper() == "INSURANCE")
                    {
                        Products prod = new Products();
                        prod.product = common.InputType.ToUpper();
                        prod.productTypes = new List<ProductTypes>();
                        DataView view = new DataView(dtproduct);
                        // Passing true to ToTable keeps distinct values, so each product type
                        // appears once and becomes one ProductTypes node.
                        DataTable productTypes = view.ToTable(true, "producttype");
                        DataView vsupview = new DataView(dtsup);
                        // Distinct pairs of product name and supplier name mean each supplier is
                        // listed once per product name, however many branch rows it has.
                        DataTable dtsupview = vsupview.ToTable(true, "productname", "supname");
                        for (int prodtypei = 0; prodtypei < productTypes.Rows.Count; prodtypei++)
                        {
                            ProductTypes prodType = new ProductTypes();
                            prodType.producttype = productTypes.Rows[prodtypei]["producttype"].ToString();
                            prodType.productNames = new List<ProductNames>();
                            prodType.suppliers = new List<Suppliers>();
                            for (int j = 0; j < dtproduct.Rows.Count; j++)
                            {
                                // Every product row whose type matches, ignoring case, is added as
                                // a product name under this type.
                                if (dtproduct.Rows[j]["producttype"].ToString().ToUpper() == prodType.producttype.ToUpper())
                                {
                                    ProductNames p = new ProductNames();
                                    p.ProdName = dtproduct.Rows[j]["productname"].ToString();
                                    prodType.productNames.Add(p);
                                }
                            }

                            // Suppliers are matched where the supplier table's productname column
                            // equals the product type, so that column carries type values in this
                            // comparison.
                            for (int i = 0; i < dtsupview.Rows.Count; i++)
                            {
                                // inscount counts the branches found for one supplier. It restarts
                                // at 0 for each distinct supplier row.
                                int inscount = 0;
                                if (dtsupview.Rows[i]["productname"].ToString().ToUpper() == prodType.producttype.ToUpper())
                                {
                                    Suppliers sup = new Suppliers();
                                    sup.SupplierName = dtsupview.Rows[i]["supname"].ToString();
                                    sup.branches = new List<Branches>();


                                    // Each supplier-table row with the same supplier name and the
                                    // same product value becomes one branch. Its supid then keys
                                    // the people lookup.
                                    for (int k = 0; k < dtsup.Rows.Count; k++)
                                    {
                                        if (dtsup.Rows[k]["supname"].ToString().ToUpper() == sup.SupplierName.ToUpper() && dtsup.Rows[k]["productname"].ToString().ToUpper() == prodType.producttype.ToUpper())
                                        {
                                            int deptCount = 0;
                                            Branches branch = new Branches();
                                            branch.SupID = dtsup.Rows[k]["supid"].ToString();
                                            branch.BranchName =  dtsup.Rows[k]["supbranch"].ToString();
                                            branch.departmentTypes = new List<DepartmentTypes>();
                                            inscount++;
                                            // Clone copies only the columns. Importing the rows
                                            // whose Supid equals this branch's ID gives a table
                                            // holding only this branch's contacts.
                                            DataTable dtsuper = dtper.Clone();
                                            var rows = dtper.Select("Supid='" + branch.SupID + "'");
                                            foreach (var row in rows)
                                                dtsuper.ImportRow(row);
                                            DataView vdeptview = new DataView(dtsuper);
                                            // Distinct department names within the branch's
                                            // contacts become the DepartmentTypes nodes.
                                            DataTable dtdeptview = vdeptview.ToTable(true, "department");
                                            for (int m = 0; m < dtdeptview.Rows.Count; m++)
                                            {
                                                int personCount = 0;
                                                DepartmentTypes department = new DepartmentTypes();
                                                department.DepartmentName = dtdeptview.Rows[m]["department"].ToString();
                                                department.suppliersperson = new List<SuppliersPerson>();

                                                deptCount++;
                                                for (int l = 0; l < dtsuper.Rows.Count; l++)
                                                {
                                                    // Contacts are grouped under a department by a
                                                    // case-insensitive name match.
                                                    if (dtdeptview.Rows[m]["department"].ToString().ToUpper() == dtsuper.Rows[l]["department"].ToString().ToUpper() && dtsuper.Rows[l]["supid"].ToString().ToUpper() == branch.SupID.ToUpper())
                                                    {
                                                        SuppliersPerson person = new SuppliersPerson();
                                                        personCount++;
                                                        // PersonID is filled from the personemail column, so
                                                        // it holds the contact's email address.
                                                        person.PersonID = dtsuper.Rows[l]["personemail"].ToString();
                                                        person.PersonName = dtsuper.Rows[l]["personname"].ToString();
                                                        person.EmailSentType = dtsuper.Rows[l]["EmailSentType"].ToString();
                                                        person.PersonPhone = dtsuper.Rows[l]["PersonPhone"].ToString();
                                                        department.suppliersperson.Add(person);
                                                    }
                                                }
                                                // PersonCount equals the number of contacts added to
                                                // this department.
                                                department.PersonCount = personCount;
                                                branch.departmentTypes.Add(department);
                                            }
                                            // BranchCount holds the number of departments in this
                                            // branch, not a number of branches. For example, a
                                            // branch with Sales and Claims contacts gets 2.
                                            branch.BranchCount = deptCount;
                                            sup.branches.Add(branch);
                                        }
                                    }
                                    // BranchCountNew holds the branch count for the supplier. For
                                    // example, three matching branch rows give 3.
                                    sup.BranchCountNew = inscount;
                                    prodType.suppliers.Add(sup);
                                }
                            }
                            prod.productTypes.Add(prodType);

                        }
                        respsup.products.Add(prod);
                    }
                }
            }
            else
            {
                respsup.ErrorMessage = "Invalid Userid Please Check the Userid";
            }
            return Request.CreateResponse(HttpStatusCode.Created, respsup);
        }
        #endregion

        #region Reminders
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GenerateReminders")]
        public HttpResponseMessage GenerateReminders(AddReminderReq reminderReq)
        {
            // resp carries only a status word and an error message; the generated IDs are not
            // returned to the caller.
            CommonResp resp = new CommonResp();
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (reminderReq.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string resultsave = "";
                string resultsave1 = "0";

                // Records are written only when EntryType is empty, VENDOR or PARTY and InputType
                // is REMINDER or QUOTE. When that check fails, nothing is inserted, yet the
                // response below still says Success.
                if ((reminderReq.EntryType.ToUpper() == ""|| reminderReq.EntryType.ToUpper() == "VENDOR" || reminderReq.EntryType.ToUpper() == "PARTY") && (reminderReq.InputType.ToUpper() == "REMINDER" || reminderReq.InputType.ToUpper() == "QUOTE"))
                {
                    // Each reminderfor entry gets its own newly generated ID, reminder row and
                    // person rows.
                    foreach (ReminderFor rf1 in reminderReq.reminderfor)
                    {
                        resultsave = "";
                        // The loop repeats until GenerateID yields a DataSet and an ID string is
                        // built. Unlike GenerateReminderID, a count of 0 is accepted here, which
                        // gives the prefix and year followed by 0.
                        while (resultsave.Length == 0)
                        {
                            DataSet dsresult = new DataSet();
                            UserAuthentication userauth = new UserAuthentication();
                            dsresult = userauth.GenerateID("REMINDER");
                            if (dsresult != null)
                            {
                                int inscnt = 0;
                                int.TryParse(dsresult.Tables[0].Rows[0]["cnt"].ToString(), out inscnt);

                                if (reminderReq.InputType.ToUpper() == "REMINDER") resultsave ="RM"+ DateTime.Now.Year + inscnt;
                                else if (reminderReq.InputType.ToUpper() == "QUOTE") resultsave ="QT"+DateTime.Now.Year + inscnt;
                            }
                        }
                        string remtype = "";
                        string freqtype = "0";
                        // ONCE forces a frequency of 0. Any other type, REPEAT included, takes its
                        // frequency from Freq.
                        if (reminderReq.Reminder_Type.ToUpper() == "ONCE")
                        {
                            remtype = "Onetime";
                            freqtype = "0";
                        }
                        else if (reminderReq.Reminder_Type.ToUpper() == "REPEAT")
                        {
                            remtype = reminderReq.Reminder_Type;
                            freqtype = reminderReq.Freq.ToString();
                        }
                        else
                        {
                            remtype = reminderReq.Reminder_Type;
                            freqtype = reminderReq.Freq.ToString();
                        }
                        // Hour and minute are joined as given, with no padding, so values 9 and 5
                        // produce "9:5".
                        string remtime = reminderReq.Rem_Hour + ":" + reminderReq.Rem_Min;
                        // The next date is the reminder date moved forward by the frequency in
                        // days. With a frequency of 7, it falls seven days after the reminder
                        // date; ONCE keeps the same date. A Freq that is not a whole number makes
                        // int.Parse throw.
                        DateTime date1 = DateTime.Parse(reminderReq.reminder_date);
                        date1 = date1.AddDays(int.Parse(freqtype));
                        string nextdate = date1.ToString("yyyy-MM-dd");
                            // resultsave1 is set to the request's remind_id and passed to the
                            // insert alongside the newly generated ID.
                            resultsave1 = reminderReq.remind_id;
                            UserAuthentication userauth1 = new UserAuthentication();
                            // Both dates are re-formatted as yyyy-MM-dd before storage, so any
                            // format DateTime.Parse accepts is normalized. The reminder row is
                            // inserted before its person rows, which reference it through the same
                            // generated ID.
                            userauth1.InsertReminderData(resultsave, reminderReq.company, DateTime.Parse(reminderReq.reminder_date).ToString("yyyy-MM-dd"), DateTime.Parse(reminderReq.Task_date).ToString("yyyy-MM-dd"), reminderReq.Details,
                                reminderReq.Reminder_Type, remtime, freqtype, reminderReq.Subject, rf1.TaskFor, "0", reminderReq.dailyfreq, reminderReq.Comments, nextdate, reminderReq.Userid, resultsave1, reminderReq.Leadid, reminderReq.SendFrom, reminderReq.EntryType,reminderReq.InputType);

                        // Each contact is stored under the generated ID of the reminderfor entry
                        // it belongs to.
                        foreach (ReminderPerson rp1 in rf1.reminderpersons)
                        {
                            UserAuthentication userauth2 = new UserAuthentication();
                            userauth2.InsertReminderPerson(resultsave, rp1.PersonName, rp1.Mobile, rp1.EmailID, rp1.EmailSentType);
                        }
                    }
                }
                    // Success is reported whenever the user matches, including when the entry and
                    // input type check skipped every insert.
                    resp.Resp = "Success";
                resp.ErrorMessage = "";
            }
            else
            {
                resp.Resp = "Fail";
                resp.ErrorMessage = "Invalid UserID/Session Expired";
            }
            HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.Created, resp);
            return result;
        }

        #endregion

        #region Lead Template
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetLeadTemplateForMail")]
        public HttpResponseMessage GetLeadTemplateForMail(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            CommonResp resp = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet dsresult = new DataSet();
                UserAuthentication userauth = new UserAuthentication();
                resp.ErrorMessage = "";
                dsresult = userauth.GetLeadTemplateMail(myclass.RecordID);
                if (dsresult != null)
                {
                    // The lead data becomes one HTML table: a header row of column names, then one
                    // row per data row with cells in column order.
                    string s = "<table border='1'><tr>";
                    DataTable dtnew = new DataTable();
                    dtnew.Reset();
                    dtnew = dsresult.Tables[0];
                    for (int i = 0; i < dtnew.Columns.Count; i++)
                    {
                        // Column names are HTML-encoded, so markup characters in them show as text
                        // in the email.
                        s += "<th>" + HttpUtility.HtmlEncode(dtnew.Columns[i].ColumnName.ToString()) + "</th>";
                    }
                    s += "</tr>";
                    for (int j = 0; j < dtnew.Rows.Count; j++)
                    {
                        s += "<tr>";
                        for (int i = 0; i < dtnew.Columns.Count; i++)
                        {
                            string s1 = dtnew.Columns[i].ColumnName.ToString();
                            // Each cell value is HTML-encoded as well. For example, A&B is written
                            // as A&amp;B.
                            s += "<td>" + HttpUtility.HtmlEncode(dtnew.Rows[j][s1].ToString()) + "</td>";
                        }
                        s += "</tr>";
                    }
                    s += "</table>";
                    // The finished markup is returned in Resp. A null DataSet gives an empty Resp
                    // and an empty ErrorMessage.
                    resp.Resp = s;
                }
                else resp.Resp = "";
            }
            else
            {
                // On a user mismatch Resp is emptied and the error text is set, so a caller can
                // tell this apart from a lead with no data.
                resp.Resp = "";
                resp.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }

        #endregion

        #region Add Reports
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Add_UpdateReport")]
        public HttpResponseMessage Add_UpdateReport(DynamicReportRequest reportRequest)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            if (reportRequest.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // A reportid of 0 means a new report. AddReport creates it and returns a row whose
                // ReportID replaces the 0, so every later call in this method targets the new
                // report.
                if (reportRequest.reportid == 0)
                {
                    UserAuthentication userauthrep = new UserAuthentication();
                    DataTable dtreport0 = new DataTable();
                    dtreport0 = userauthrep.AddReport(reportRequest.reportid, reportRequest.reportName, reportRequest.Userid, reportRequest.IsActive,
                        reportRequest.MainMenuID.ToString(), reportRequest.MainMenuName, reportRequest.MenuID.ToString(), reportRequest.MenuName);
                    reportRequest.reportid = int.Parse(dtreport0.Rows[0]["ReportID"].ToString());
                }

                UserAuthentication userauthrep0 = new UserAuthentication();
                // DisableReport runs for new and existing reports alike, before the column rows
                // are saved again.
                userauthrep0.DisableReport(reportRequest.reportid,reportRequest.Userid);
                string MenuID = "";
                string MainMenuID = "";
                string MenuName = "";
                string MainMenuName = "";
                // The menu values are converted to strings once and reused for every column row
                // below.
                MainMenuID = reportRequest.MainMenuID.ToString();
                MainMenuName = reportRequest.MainMenuName; ;
                MenuID = reportRequest.MenuID.ToString();
                MenuName = reportRequest.MenuName;

                int FieldExist = userauthrep0.CheckDynamicModuleExist(int.Parse(MenuID));
                bool IsxlUpload = false;
                IsxlUpload = reportRequest.IsExcelUpload;
                DataTable dtss = new DataTable();
                // Each column entry is saved as one report row and one dynamic module field, both
                // carrying the same identity flag.
                foreach (ColumnsArray box in reportRequest.columnsArray)
                {
                    UserAuthentication usrdbCheck = new UserAuthentication();
                    dtss.Reset();
                    // IsIdentity becomes true only when the first returned row's IsIdentity column
                    // reads YES, ignoring case. An empty result leaves it false.
                    dtss = usrdbCheck.GetIdentityStatus(box.dbName, box.tableName, box.columnName);
                    bool IsIdentity = false;
                    if (dtss.Rows.Count > 0)
                    {
                        if (dtss.Rows[0]["IsIdentity"].ToString().ToUpper() == "YES") IsIdentity = true;
                    }

                    // Report-level values (name, headings, menus, Excel upload flag) are repeated
                    // on every column row, next to that column's own settings.
                    usrdbCheck.Add_UpdateReport(reportRequest.reportid, reportRequest.reportName, reportRequest.headings,
                    reportRequest.isMultipleChart, box.dbName, box.tableName, box.columnName,
                    box.IsChecked, box.seqNo, box.ischartColumn, box.chartColumnTypes,
                    box.joiningDb, box.joiningTable, box.joiningCol, reportRequest.Userid, MainMenuID, MainMenuName, MenuID, MenuName, box.Inputtype, box.MarkasFilter, box.ChartOperationType, box.AggFuncApplied, box.ChartjoinCols, box.IsMandtory, box.IsHyperlink, box.RecordLinkPath, box.ServerName, box.IsMaincol, IsxlUpload, box.ReadServerName, box.ReadDBName, box.ReadtableName, box.columnName, IsIdentity);

                    // The column is also registered as a dynamic module field under the report's
                    // MenuID.
                    usrdbCheck.InsertModuleFieldsDynamic(reportRequest.Userid, reportRequest.MenuID, reportRequest.reportName, box.columnName,
                        box.ServerName, box.dbName, box.tableName, box.columnName, box.seqNo, box.IsMaincol, IsxlUpload, box.Inputtype, IsIdentity);
                }
                // Every selected database and table pair is recorded against the report, one call
                // per table.
                foreach (dbnameList dbn in reportRequest.dbnameLists)
                {
                    foreach (TablenameList tbn in dbn.tablenameLists)
                    {
                        UserAuthentication userauthtbl = new UserAuthentication();
                        userauthtbl.AddReportSelectedDB(reportRequest.reportid, dbn.Dbname, tbn.Tablename, reportRequest.Userid);
                    }
                }
                // Success is returned once the loops finish; the results of the data-layer calls
                // are not checked.
                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetDynamicReports")]
        public HttpResponseMessage GetDynamicReports(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roleList = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            DynamicReportListResp resp = new DynamicReportListResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet dsresult = new DataSet();
                UserAuthentication userauth = new UserAuthentication();
                resp.ErrorMessage = "";
                // The data layer filters reports by main menu ID, menu ID and user.
                dsresult = userauth.GetDynamicReports(myclass.MainMenuID, myclass.MenuID, myclass.Userid);
                if (dsresult != null)
                {
                    // The list is created only when a DataSet is returned. On null it stays
                    // unassigned and ErrorMessage reads "No Records".
                    resp.reportLists = new List<ReportList>();
                    for (int i = 0; i < dsresult.Tables[0].Rows.Count; i++)
                    {
                        ReportList rep = new ReportList();
                        // int.Parse throws if a Reportid value is not a whole number.
                        rep.ReportID = int.Parse(dsresult.Tables[0].Rows[i]["Reportid"].ToString());
                        rep.Reportname = dsresult.Tables[0].Rows[i]["Reportname"].ToString();
                        resp.reportLists.Add(rep);
                    }
                }
                else
                {
                    resp.ErrorMessage = "No Records";
                }
            }
            else
            {
                // On a user mismatch only the error message is set, and the report list is left
                // unassigned.
                resp.ErrorMessage = "SESSION EXPIRED OR INVALID USER";
            }
            return Request.CreateResponse(HttpStatusCode.Created, resp);
        }
        #endregion
    }
}
