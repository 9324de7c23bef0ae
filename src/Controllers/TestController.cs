/*
 * Two role-restricted POST endpoints return a user's own account data, after checking that the
 * Userid in the posted body matches the name of the signed-in identity, ignoring case. Both load
 * the data through UserAuthentication.GetUserDetails and rename its first two tables UserDetails
 * and UserFiles. Post sends that DataSet back as indented JSON text. GetUserProfile maps the first
 * details row and every file row into a ProfileData object, then fetches commission rows with
 * GetcommissionData and groups them by product into two lists, commissions and Products. Each
 * request makes its own UserAuthentication instances, and nothing is shared between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Web API splits this role list at the commas and trims each name, so an authenticated
        /// caller holding any one of these roles reaches the action. Everyone else is turned away
        /// before the body runs.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetUserDetails")]
        public HttpResponseMessage Post(MyClass myclass)
        {
            // The cast needs the request principal to carry a ClaimsIdentity; any other identity
            // type makes the cast throw InvalidCastException. claims.Name is the value the posted
            // Userid is checked against.
            ClaimsIdentity claims = (ClaimsIdentity)User.Identity;
            // ds starts as an empty DataSet and is replaced by the query result only on the
            // matching branch. The mismatch branch returns early, so the empty set is never
            // serialized.
            IEnumerable<string> roles = claims.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value); DataSet ds = new DataSet();
            string json;
            // Both sides are upper-cased before the compare, so a posted "abc01" matches an
            // identity named "ABC01". A body without a Userid makes ToUpper throw, which ends the
            // request with a server error instead of the invalid-userid reply.
            if (myclass.Userid.ToUpper() == claims.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                // The caller may only ask for its own record, since the Userid passed here has
                // just been matched to the identity name. The code after this call needs the
                // returned set to hold at least two tables; with fewer, Tables[1] throws.
                ds = ua.GetUserDetails(myclass.Userid);
                // Json.NET writes a DataSet as an object keyed by table name, so these names
                // become the top-level keys of the reply, as in
                // {"UserDetails":[...],"UserFiles":[...]}.
                ds.Tables[0].TableName = "UserDetails";
                ds.Tables[1].TableName = "UserFiles";
            }
            else
            {
                // On a mismatch the posted object itself is sent back, with its identity fields
                // blanked so no user data is echoed. ErrorCode 1 and ErrorMsg carry the failure.
                myclass.Name = "";
                myclass.Role = "";
                myclass.ErrorMsg = "Invalid Userid Please Check the Userid";
                myclass.Mobile = "";
                myclass.EmailID = "";
                myclass.ErrorCode = 1;//Invalid Userid
                // The failure still goes out with HTTP 200, so callers must read ErrorCode, not
                // the status code, to tell a rejected Userid from a success.
                return Request.CreateResponse(HttpStatusCode.OK, myclass);
            }

            // Indented formatting only adds whitespace; the keys and values are the same as with
            // compact output.
            json = JsonConvert.SerializeObject(ds, Formatting.Indented);
            // The response starts with no body, and the JSON text is attached as StringContent.
            // Passing the string to CreateResponse would let the formatter serialize it again as
            // one quoted JSON string.
            var response = Request.CreateResponse(HttpStatusCode.OK);
            // The content type is set to application/json with UTF-8 encoding, so clients parse
            // the body as JSON and not as plain text.
            response.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return response;
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetUserProfile")]
        public HttpResponseMessage GetUserProfile(MyClass myclass)
        {
            ClaimsIdentity claims = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = claims.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value); DataSet ds = new DataSet();
            // pr is created before the Userid check so the mismatch branch can return it with only
            // ErrorMsg filled.
            AdminPanelAPI.Models.ProfileData pr = new Models.ProfileData();
            string json;
            // Same case-insensitive check as in Post: the body's Userid must equal the identity
            // name, or no data is loaded.
            if (myclass.Userid.ToUpper() == claims.Name.ToString().ToUpper())
            {
                UserAuthentication ua = new UserAuthentication();
                ds = ua.GetUserDetails(myclass.Userid);
                ds.Tables[0].TableName = "UserDetails";
                ds.Tables[1].TableName = "UserFiles";
                // The four sections and the file list must exist before any field is assigned
                // below. Assigning into a section that was never created would throw
                // NullReferenceException.
                pr.personalDetails = new Models.PersonalDetails();
                pr.financial = new Models.Financial();
                pr.hierarchy = new Models.Hierarchy();
                pr.HRStats = new Models.HRstats();
                pr.UserUploadedFiles = new List<Models.UserFiles>();
                // Each row of the UserFiles table becomes one UserFiles entry, in table order.
                // Zero rows leave an empty list, and a table missing the Type, FileLink or
                // Filename column makes the indexer throw.
                for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                {
                    Models.UserFiles uf = new Models.UserFiles();
                    uf.Type = ds.Tables[1].Rows[i]["Type"].ToString();
                    uf.FileLink = ds.Tables[1].Rows[i]["FileLink"].ToString();
                    uf.Filename = ds.Tables[1].Rows[i]["Filename"].ToString();
                    pr.UserUploadedFiles.Add(uf);
                }
                // These nested holders are all created, but later lines give values only to the
                // Boxitems objects and to personalDetails.calender. The remaining holders are
                // serialized with whatever defaults their constructors give.
                pr.personalDetails.Boxitems = new Models.PersonalDetails.boxitems();
                pr.personalDetails.calender = new Models.PersonalDetails.Calender();
                pr.personalDetails.checkboxitems = new Models.PersonalDetails.Checkboxitems();
                pr.personalDetails.Dropdownitems = new Models.PersonalDetails.dropdownitems();
                pr.personalDetails.radioItems = new Models.PersonalDetails.RadioItems();
                pr.financial.Boxitems = new Models.Financial.boxitems();
                pr.financial.calender = new Models.Financial.Calender();
                pr.financial.Dropdownitems = new Models.Financial.dropdownitems();
                pr.financial.radioItems = new Models.Financial.RadioItems();
                pr.hierarchy.Boxitems = new Models.Hierarchy.boxitems();
                pr.hierarchy.calender = new Models.Hierarchy.Calender();
                pr.hierarchy.Dropdownitems = new Models.Hierarchy.dropdownitems();
                pr.hierarchy.radioItems = new Models.Hierarchy.RadioItems();
                pr.HRStats.Boxitems = new Models.HRstats.boxitems();
                pr.HRStats.calender = new Models.HRstats.Calender();
                pr.HRStats.Dropdownitems = new Models.HRstats.dropdownitems();
                pr.HRStats.radioItems = new Models.HRstats.RadioItems();
                // Every profile field comes from row 0 of the details table, so an empty result
                // throws IndexOutOfRangeException here. The salary flag is set only for a UserType
                // equal to STAFF in any letter case: "Staff" gives true, while "STAFF " with a
                // trailing space gives false.
                if (ds.Tables[0].Rows[0]["UserType"].ToString().ToUpper() == "STAFF")
                    pr.IsDisplaySalaryinfo = true;
                else
                    pr.IsDisplaySalaryinfo = false;
                // Text fields are copied with ToString, so a database NULL (DBNull) becomes an
                // empty string instead of null. Column lookups fall back to a case-insensitive
                // match, which lets keys such as "age" and "branchname" resolve whatever their
                // case in the result set.
                pr.personalDetails.Boxitems.AadharNumber = ds.Tables[0].Rows[0]["AadharNumber"].ToString();
                pr.personalDetails.Boxitems.ADDRESS1 = ds.Tables[0].Rows[0]["Address1"].ToString();
                pr.personalDetails.Boxitems.ADDRESS2 = ds.Tables[0].Rows[0]["Address2"].ToString();
                pr.personalDetails.Boxitems.Age = ds.Tables[0].Rows[0]["age"].ToString();
                pr.personalDetails.Boxitems.AlternateNumber = ds.Tables[0].Rows[0]["AlternateNumber"].ToString();
                pr.financial.Boxitems.AvailableLimit = ds.Tables[0].Rows[0]["AvailableLimit"].ToString();
                pr.financial.Boxitems.Balance = ds.Tables[0].Rows[0]["Balance"].ToString();
                pr.personalDetails.Boxitems.BankAccountNumber = ds.Tables[0].Rows[0]["BankAccountNumber"].ToString();
                pr.personalDetails.Boxitems.BankName = ds.Tables[0].Rows[0]["BankName"].ToString();
                pr.personalDetails.Boxitems.BankVerified = ds.Tables[0].Rows[0]["BankVerified"].ToString(); ;
                // The five salary parts default to 0. Each TryParse below also sets its output to
                // 0 when the text does not parse, so a NULL column, which reads as "", gives 0,
                // while "15000.50" gives 15000.50. Parsing follows the current culture's number
                // format.
                decimal a = 0;
                decimal b = 0;
                decimal c = 0;
                decimal d = 0;
                decimal e = 0;
                decimal.TryParse(ds.Tables[0].Rows[0]["basic"].ToString(), out a);
                decimal.TryParse(ds.Tables[0].Rows[0]["bonus"].ToString(), out b);
                decimal.TryParse(ds.Tables[0].Rows[0]["conv"].ToString(), out c);
                decimal.TryParse(ds.Tables[0].Rows[0]["Gross"].ToString(), out d);
                decimal.TryParse(ds.Tables[0].Rows[0]["HRA"].ToString(), out e);
                pr.HRStats.Boxitems.Basic = a;
                pr.HRStats.Boxitems.bonus = b;
                pr.HRStats.Boxitems.bonusapply = ds.Tables[0].Rows[0]["bonusapply"].ToString();
                pr.personalDetails.Boxitems.BranchName = ds.Tables[0].Rows[0]["branchname"].ToString();
                pr.personalDetails.Boxitems.City = ds.Tables[0].Rows[0]["city"].ToString();
                pr.personalDetails.Boxitems.Company = ds.Tables[0].Rows[0]["Company"].ToString();
                pr.personalDetails.Boxitems.CompanyType = ds.Tables[0].Rows[0]["CompanyType"].ToString();
                pr.HRStats.Boxitems.Conv = c;
                pr.personalDetails.Boxitems.COUNTRY = ds.Tables[0].Rows[0]["Country"].ToString();
                pr.financial.Boxitems.CreditLimit = ds.Tables[0].Rows[0]["CreditLimit"].ToString();
                pr.hierarchy.Boxitems.Department = ds.Tables[0].Rows[0]["Department"].ToString();
                pr.personalDetails.Boxitems.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                pr.hierarchy.Boxitems.EmailHostedon = ds.Tables[0].Rows[0]["EmailHostedon"].ToString();
                pr.hierarchy.Boxitems.EmailPassword = ds.Tables[0].Rows[0]["EmailPassword"].ToString();
                pr.personalDetails.Boxitems.Firstname = ds.Tables[0].Rows[0]["FirstName"].ToString();
                pr.HRStats.Boxitems.Fortnightoff = ds.Tables[0].Rows[0]["Fortnightoff"].ToString();
                pr.personalDetails.Boxitems.Gender = ds.Tables[0].Rows[0]["Gender"].ToString();
                pr.HRStats.Boxitems.Gross = d;
                pr.financial.Boxitems.GroupName = ds.Tables[0].Rows[0]["GroupName"].ToString();
                pr.personalDetails.Boxitems.Gstname = ds.Tables[0].Rows[0]["Gstname"].ToString();
                pr.personalDetails.Boxitems.GstNumber = ds.Tables[0].Rows[0]["GstNumber"].ToString();
                pr.personalDetails.Boxitems.GSTVerified = ds.Tables[0].Rows[0]["GSTVerified"].ToString();
                pr.personalDetails.Boxitems.GuardianNumber = ds.Tables[0].Rows[0]["GuardianNumber"].ToString();
                pr.HRStats.Boxitems.Hra = e;
                pr.personalDetails.Boxitems.KycVerified = ds.Tables[0].Rows[0]["KycVerified"].ToString();
                pr.personalDetails.Boxitems.Lastname = ds.Tables[0].Rows[0]["Lastname"].ToString();
                pr.personalDetails.Boxitems.LicenseNumber = ds.Tables[0].Rows[0]["LicenseNumber"].ToString();
                pr.financial.Boxitems.MemberID = ds.Tables[0].Rows[0]["MemberID"].ToString();
                pr.personalDetails.Boxitems.Mobile = ds.Tables[0].Rows[0]["Mobile"].ToString();
                pr.HRStats.Boxitems.Monthlyoff = ds.Tables[0].Rows[0]["Monthlyoff"].ToString();
                pr.personalDetails.Boxitems.NameonBankAccount = ds.Tables[0].Rows[0]["NameonBankAccount"].ToString();
                pr.personalDetails.Boxitems.NAME_ON_PAN = ds.Tables[0].Rows[0]["NAME_ON_PAN"].ToString();
                pr.personalDetails.Boxitems.Panno = ds.Tables[0].Rows[0]["Panno"].ToString();
                pr.personalDetails.Boxitems.PanVerified = ds.Tables[0].Rows[0]["PanVerified"].ToString();
                pr.HRStats.Boxitems.payrolltype = ds.Tables[0].Rows[0]["payrolltype"].ToString();
                pr.hierarchy.Boxitems.PhoneLogin = ds.Tables[0].Rows[0]["PhoneLogin"].ToString();
                pr.hierarchy.Boxitems.PhonePass = ds.Tables[0].Rows[0]["PhonePass"].ToString();
                pr.hierarchy.Boxitems.SuperiorPhone = ds.Tables[0].Rows[0]["Superiorphone"].ToString();
                pr.personalDetails.Boxitems.Pincode = ds.Tables[0].Rows[0]["Pincode"].ToString();
                pr.personalDetails.Boxitems.RoleName = ds.Tables[0].Rows[0]["RoleName"].ToString();
                pr.HRStats.Boxitems.Salarytype = ds.Tables[0].Rows[0]["Salarytype"].ToString();
                pr.personalDetails.Boxitems.State = ds.Tables[0].Rows[0]["State"].ToString();
                pr.hierarchy.Boxitems.SUPERIORID = ds.Tables[0].Rows[0]["SUPERIORID"].ToString();
                pr.personalDetails.Boxitems.Title = ds.Tables[0].Rows[0]["Title"].ToString();
                pr.personalDetails.Boxitems.TradeName = ds.Tables[0].Rows[0]["TradeName"].ToString();
                pr.personalDetails.Boxitems.UserID = ds.Tables[0].Rows[0]["UserID"].ToString();
                pr.financial.Boxitems.UserType = ds.Tables[0].Rows[0]["UserType"].ToString();
                pr.hierarchy.Boxitems.ViciPass = ds.Tables[0].Rows[0]["ViciPass"].ToString();
                pr.hierarchy.Boxitems.ViciUser = ds.Tables[0].Rows[0]["ViciUser"].ToString();
                pr.financial.Boxitems.WalletBal = ds.Tables[0].Rows[0]["WalletBal"].ToString();
                pr.HRStats.Boxitems.Weekday = ds.Tables[0].Rows[0]["Weekday"].ToString();
                pr.HRStats.Boxitems.WeekDays = ds.Tables[0].Rows[0]["WeekDays"].ToString();
                pr.HRStats.Boxitems.Weeklyoff = ds.Tables[0].Rows[0]["Weeklyoff"].ToString();
                // Leave counts are parsed as whole numbers. A stored "2.5" fails int.TryParse and
                // becomes 0, as does an empty value, so only integer text carries through.
                int cl = 0;
                int el = 0;
                int BalanceLeaves = 0;
                int.TryParse(ds.Tables[0].Rows[0]["TotalCL"].ToString(), out cl);
                int.TryParse(ds.Tables[0].Rows[0]["TotalEL"].ToString(), out el);
                int.TryParse(ds.Tables[0].Rows[0]["BalanceLeaves"].ToString(), out BalanceLeaves);
                pr.HRStats.Boxitems.TotalCL = cl;
                pr.HRStats.Boxitems.TotalEL = el;
                pr.HRStats.Boxitems.BalanceLeaves = BalanceLeaves;
                pr.HRStats.Boxitems.MediclaimPolicyno = ds.Tables[0].Rows[0]["MediclaimPolicyNo"].ToString();
                // Unlike the numeric fields, these two dates use DateTime.Parse, which throws
                // FormatException on an empty or NULL value and so ends the request. A parsed date
                // is re-written as two-digit day, two-digit month and four-digit year, separated
                // by hyphens.
                pr.HRStats.Boxitems.ValidFrom = DateTime.Parse(ds.Tables[0].Rows[0]["ValidFrom"].ToString()).ToString("dd-MM-yyyy");
                pr.HRStats.Boxitems.ValidTo = DateTime.Parse(ds.Tables[0].Rows[0]["ValidTo"].ToString()).ToString("dd-MM-yyyy");
                pr.HRStats.Boxitems.PolicyType = ds.Tables[0].Rows[0]["PolicyType"].ToString();
                pr.HRStats.Boxitems.NoofPerson = ds.Tables[0].Rows[0]["Noofperson"].ToString();
                pr.HRStats.Boxitems.Suminsured = ds.Tables[0].Rows[0]["Suminsured"].ToString();
                pr.HRStats.Boxitems.CompanyName = ds.Tables[0].Rows[0]["CompanyName"].ToString();
                pr.HRStats.Boxitems.DailyJobHours = ds.Tables[0].Rows[0]["DailyJobHours"].ToString();
                pr.hierarchy.Boxitems.AldevexCode = ds.Tables[0].Rows[0]["AldevexCode"].ToString();
                // These date-like fields are passed through with plain ToString, not reformatted
                // like ValidFrom and ValidTo, so their text depends on the column type and the
                // current culture.
                pr.personalDetails.Boxitems.TrainingStdate = ds.Tables[0].Rows[0]["TrainingStdate"].ToString();
                pr.personalDetails.Boxitems.TrainingEnddate = ds.Tables[0].Rows[0]["TrainingEnddate"].ToString();
                pr.personalDetails.Boxitems.ExamDate = ds.Tables[0].Rows[0]["ExamDate"].ToString();
                pr.personalDetails.Boxitems.ActivationDate = ds.Tables[0].Rows[0]["ActivationDate"].ToString();
                pr.personalDetails.Boxitems.Status = ds.Tables[0].Rows[0]["Status"].ToString();
                pr.personalDetails.calender.DateofBirth = ds.Tables[0].Rows[0]["DateofBirth"].ToString();
                // Commission rows are grouped by product. Each product yields one Commission whose
                // commissionValues hold one or more entries per source row, depending on the
                // product and on its basic value.
                pr.commissions = new List<Models.Commission>();//------------Start
                DataTable dt_commission = new DataTable();
                UserAuthentication Ud = new UserAuthentication();
                // When the commission table has no rows, both commissions and Products stay as
                // empty lists rather than null.
                dt_commission = Ud.GetcommissionData(myclass.Userid);
                if (dt_commission.Rows.Count > 0)
                {
                    DataView dv = new DataView(dt_commission);
                    // ToTable with distinct set to true keeps one row per distinct Product value.
                    // For source rows AIRLINE, HOTEL, AIRLINE this yields two groups, so two
                    // Commission objects.
                    DataTable distinctValues = dv.ToTable(true, "Product");
                    for (int i = 0; i < distinctValues.Rows.Count; i++)
                    {
                        Models.Commission com = new Models.Commission();
                        string product = distinctValues.Rows[i]["Product"].ToString();
                        com.Productname = product;
                        com.commissionValues = new List<Models.CommissionValues>();
                        DataTable dt_product = new DataTable();
                        // Clone copies only the column layout, so dt_product starts empty with the
                        // same columns. ImportRow then copies in each row that matches the current
                        // product.
                        dt_product = dt_commission.Clone();
                        DataRow[] foundRows;
                        // Single quotes in the product are doubled so the filter stays a valid
                        // string literal; a value such as A'B becomes 'A''B'. Select compares
                        // without regard to case by default, which matches how the distinct values
                        // were taken.
                        foundRows = dt_commission.Select("product='" + distinctValues.Rows[i]["product"].ToString().Replace("'", "''") + "'");
                        foreach (DataRow df in foundRows)
                        {
                            dt_product.ImportRow(df);
                        }
                        // Only the AIRLINE product, in any letter case, gets the per-class split
                        // below. Every other product produces one "ALL" entry per row.
                        if (product.ToUpper() == "AIRLINE")
                        {
                            for (int j = 0; j < dt_product.Rows.Count; j++)
                            {
                                // decimal.Parse throws on an empty or non-numeric basic value,
                                // unlike the TryParse calls used for the salary fields. A zero
                                // basic sends the row down the per-class path, and any other value
                                // gives one "ALL" entry.
                                if (decimal.Parse(dt_product.Rows[j]["basic"].ToString()) == 0)
                                {
                                    DataTable dt_basic = new DataTable();
                                    dt_basic.Columns.Add("Value", typeof(string));
                                    DataTable dt_yq = new DataTable();
                                    dt_yq.Columns.Add("Value", typeof(string));
                                    DataTable dt_flat = new DataTable();
                                    dt_flat.Columns.Add("Value", typeof(string));
                                    // Every column whose upper-cased name contains _BASIC, except
                                    // exactly SC_BASIC, adds this row's value to dt_basic. The _YQ
                                    // and _FLAT checks fill their tables by the same rule.
                                    for (int k = 0; k < dt_product.Columns.Count; k++)
                                    {
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_BASIC") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_BASIC")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_basic.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_basic.Rows.Add(dr);
                                        }
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_YQ") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_YQ")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_yq.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_yq.Rows.Add(dr);
                                        }
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_FLAT") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_FLAT")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_flat.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_flat.Rows.Add(dr);
                                        }
                                    }
                                    DataView dv_basic = new DataView(dt_basic);
                                    // Per-class basic values are reduced to their distinct values,
                                    // so classes sharing a value are reported together. If
                                    // Y_BASIC=5, C_BASIC=3 and F_BASIC=5, the distinct values are
                                    // 5 and 3.
                                    DataTable dt_basic_distinct = dv_basic.ToTable(true, "Value");
                                    string ClsCategory = "";
                                    // For each distinct value, the loop collects the name prefix
                                    // before the first underscore of each _BASIC column holding
                                    // that value. Continuing the example, 5 gives ",Y,F" and 3
                                    // gives ",C", each with a leading comma because every prefix
                                    // is appended after a comma.
                                    for (int k = 0; k < dt_basic_distinct.Rows.Count; k++)
                                    {
                                        // The reset keeps class names from the previous distinct
                                        // value out of this one.
                                        ClsCategory = "";
                                        for (int l = 0; l < dt_product.Columns.Count; l++)
                                        {
                                            if (dt_product.Columns[l].ColumnName.ToUpper().Contains("_BASIC") && dt_product.Columns[l].ColumnName.ToUpper() != "SC_BASIC")
                                            {
                                                string columnname = dt_product.Columns[l].ColumnName;
                                                string[] clscat = columnname.Split('_');
                                                // The compare is on exact text, so "5" and "5.00"
                                                // count as different values and produce separate
                                                // entries.
                                                if (dt_product.Rows[j][columnname].ToString() == dt_basic_distinct.Rows[k]["value"].ToString())
                                                    ClsCategory = ClsCategory + "," + clscat[0].ToString();
                                            }
                                        }
                                        // Each distinct basic value becomes one entry for the same
                                        // airline code and trip, with YQPer and FlatCom left
                                        // empty. ClsCategory lists the classes that share the
                                        // value.
                                        Models.CommissionValues cv = new Models.CommissionValues();
                                        cv.BasicPer = dt_basic_distinct.Rows[k]["value"].ToString();
                                        cv.YQPer = "";
                                        cv.FlatCom = "";
                                        cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                        cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                        cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                        cv.ClsCategory = ClsCategory;
                                        com.commissionValues.Add(cv);
                                    }
                                }
                                else
                                {
                                    // A non-zero basic applies to every class, so the row's basic,
                                    // yq and com_flat values go into one entry marked "ALL".
                                    Models.CommissionValues cv = new Models.CommissionValues();
                                    cv.BasicPer = dt_product.Rows[j]["basic"].ToString();
                                    cv.YQPer = dt_product.Rows[j]["yq"].ToString();
                                    cv.FlatCom = dt_product.Rows[j]["com_flat"].ToString();
                                    cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                    cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                    cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                    cv.ClsCategory = "ALL";
                                    com.commissionValues.Add(cv);
                                }
                            }
                        }
                        else
                        {
                            // Non-airline products skip the class analysis and copy each row's
                            // columns straight across. The basic, yq, com_flat, commissionType,
                            // airlinecode and trip columns must therefore exist for every product.
                            for (int j = 0; j < dt_product.Rows.Count; j++)
                            {
                                Models.CommissionValues cv = new Models.CommissionValues();
                                cv.BasicPer = dt_product.Rows[j]["basic"].ToString();
                                cv.YQPer = dt_product.Rows[j]["yq"].ToString();
                                cv.FlatCom = dt_product.Rows[j]["com_flat"].ToString();
                                cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                cv.ClsCategory = "ALL";
                                com.commissionValues.Add(cv);
                            }
                        }
                        // The group is added after all its rows are processed, so groups appear in
                        // the order returned by the distinct-product query.
                        pr.commissions.Add(com);
                    }
                }
                //----------- end

                pr.Products = new List<Models.Commission>();//------------Start
                // Products is built by the same grouping steps over the same dt_commission. It
                // therefore ends up with the same content as commissions, but in separate object
                // instances, and any change to one block must be repeated in the other to keep the
                // two lists equal.
                if (dt_commission.Rows.Count > 0)
                {
                    DataView dv = new DataView(dt_commission);
                    DataTable distinctValues = dv.ToTable(true, "Product");
                    for (int i = 0; i < distinctValues.Rows.Count; i++)
                    {
                        Models.Commission com = new Models.Commission();
                        string product = distinctValues.Rows[i]["Product"].ToString();
                        com.Productname = product;
                        com.commissionValues = new List<Models.CommissionValues>();
                        DataTable dt_product = new DataTable();
                        dt_product = dt_commission.Clone();
                        DataRow[] foundRows;
                        foundRows = dt_commission.Select("product='" + distinctValues.Rows[i]["product"].ToString().Replace("'", "''") + "'");
                        foreach (DataRow df in foundRows)
                        {
                            dt_product.ImportRow(df);
                        }
                        if (product.ToUpper() == "AIRLINE")
                        {
                            for (int j = 0; j < dt_product.Rows.Count; j++)
                            {
                                // Same branch rule as for commissions: a zero basic triggers the
                                // per-class split, and a non-numeric basic throws.
                                if (decimal.Parse(dt_product.Rows[j]["basic"].ToString()) == 0)
                                {
                                    DataTable dt_basic = new DataTable();
                                    dt_basic.Columns.Add("Value", typeof(string));
                                    DataTable dt_yq = new DataTable();
                                    dt_yq.Columns.Add("Value", typeof(string));
                                    DataTable dt_flat = new DataTable();
                                    dt_flat.Columns.Add("Value", typeof(string));
                                    for (int k = 0; k < dt_product.Columns.Count; k++)
                                    {
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_BASIC") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_BASIC")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_basic.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_basic.Rows.Add(dr);
                                        }
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_YQ") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_YQ")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_yq.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_yq.Rows.Add(dr);
                                        }
                                        if (dt_product.Columns[k].ColumnName.ToUpper().Contains("_FLAT") && dt_product.Columns[k].ColumnName.ToUpper() != "SC_FLAT")
                                        {
                                            string columnname = dt_product.Columns[k].ColumnName;
                                            DataRow dr = dt_flat.NewRow();
                                            dr["Value"] = dt_product.Rows[j][columnname].ToString();
                                            dt_flat.Rows.Add(dr);
                                        }
                                    }
                                    DataView dv_basic = new DataView(dt_basic);
                                    DataTable dt_basic_distinct = dv_basic.ToTable(true, "Value");
                                    string ClsCategory = "";
                                    // Builds the leading-comma class lists exactly as in the
                                    // commissions block. For example, columns Y_BASIC=5 and
                                    // C_BASIC=5 give one entry with ClsCategory ",Y,C".
                                    for (int k = 0; k < dt_basic_distinct.Rows.Count; k++)
                                    {
                                        ClsCategory = "";
                                        for (int l = 0; l < dt_product.Columns.Count; l++)
                                        {
                                            if (dt_product.Columns[l].ColumnName.ToUpper().Contains("_BASIC") && dt_product.Columns[l].ColumnName.ToUpper() != "SC_BASIC")
                                            {
                                                string columnname = dt_product.Columns[l].ColumnName;
                                                string[] clscat = columnname.Split('_');
                                                if (dt_product.Rows[j][columnname].ToString() == dt_basic_distinct.Rows[k]["value"].ToString())
                                                    ClsCategory = ClsCategory + "," + clscat[0].ToString();
                                            }
                                        }
                                        Models.CommissionValues cv = new Models.CommissionValues();
                                        cv.BasicPer = dt_basic_distinct.Rows[k]["value"].ToString();
                                        cv.YQPer = "";
                                        cv.FlatCom = "";
                                        cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                        cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                        cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                        cv.ClsCategory = ClsCategory;
                                        com.commissionValues.Add(cv);
                                    }
                                }
                                else
                                {
                                    Models.CommissionValues cv = new Models.CommissionValues();
                                    cv.BasicPer = dt_product.Rows[j]["basic"].ToString();
                                    cv.YQPer = dt_product.Rows[j]["yq"].ToString();
                                    cv.FlatCom = dt_product.Rows[j]["com_flat"].ToString();
                                    cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                    cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                    cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                    cv.ClsCategory = "ALL";
                                    com.commissionValues.Add(cv);
                                }
                            }
                        }
                        else
                        {
                            for (int j = 0; j < dt_product.Rows.Count; j++)
                            {
                                Models.CommissionValues cv = new Models.CommissionValues();
                                cv.BasicPer = dt_product.Rows[j]["basic"].ToString();
                                cv.YQPer = dt_product.Rows[j]["yq"].ToString();
                                cv.FlatCom = dt_product.Rows[j]["com_flat"].ToString();
                                cv.CommissionType = dt_product.Rows[j]["commissionType"].ToString();
                                cv.ProductCode = dt_product.Rows[j]["airlinecode"].ToString();
                                cv.Sector = dt_product.Rows[j]["trip"].ToString();
                                cv.ClsCategory = "ALL";
                                com.commissionValues.Add(cv);
                            }
                        }
                        // Each product group is appended to Products in the same order as in
                        // commissions.
                        pr.Products.Add(com);
                    }
                }

                //----------- end
            }
            else
            {
                // On a mismatch only ErrorMsg is set. The sections, files and commission lists
                // stay null and serialize as nulls.
                pr.ErrorMsg = "Invalid Userid Please Check the Userid";
            }
            json = JsonConvert.SerializeObject(pr, Formatting.Indented);
            // pr is returned through content negotiation with status 201 on both branches, so the
            // client tells a rejected Userid apart from success by ErrorMsg and not by the status
            // code.
            return Request.CreateResponse(HttpStatusCode.Created, pr);
        }

    }
}
