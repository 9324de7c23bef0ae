/*
 * Builds one month's calendar for one user. It first checks the bearer token's session, then
 * checks that the requested user matches the signed-in identity. GetCalenderData supplies the
 * calendar rows (table 0), company flag columns (1), calendar types (2), color settings (3) and
 * subtype colors (5). GetDetailsforCalender supplies the execution records: uploads (0), due-date
 * payments (1), transaction closes (2) and bank records (3). Each calendar row first gets a color
 * code written back into its Colorcode column, and only then are rows grouped by calendar type and
 * event date into a CalenderResp. The response is serialized to JSON and returned through
 * Encryptapidata.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.Hosting;
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Configuration;
using System.Web.Http.Filters;
using ClosedXML.Excel;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {

        /// <summary>
        /// Only callers holding one of the listed role claims reach the body.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetCalenderENC")]
        public HttpResponseMessage GetCalenderENC(CommonCls myclass)
        {

            // The identity's Name is compared later, case-insensitively, with the Userid from the
            // request body.
            var Claimsidentity = (ClaimsIdentity)User.Identity;
            var roles = Claimsidentity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            UserAuthentication Authent = new UserAuthentication();
            // Headers come from HttpContext.Current rather than the Web API request message, so
            // this needs the ASP.NET pipeline to be present.
            NameValueCollection reqheaders = HttpContext.Current.Request.Headers;

            string token = "";
            string reffurl = "";
            // Header names are matched case-insensitively by upper-casing both sides. When no
            // Authorization header is sent, token stays an empty string and is still passed to
            // checksession.
            foreach (string var in reqheaders.AllKeys)
            {

                if (var.ToUpper() == "Authorization".ToUpper())
                {
                    token = reqheaders[var];
                    // Removes the "Bearer " prefix so that only the raw token reaches
                    // checksession. Replace is case-sensitive and removes every occurrence of the
                    // text.
                    token = token.Replace("Bearer ", "");
                }
                if (var.ToUpper() == "Referer".ToUpper())
                {
                    reffurl = reqheaders[var];
                }
            }

            {
                DataSet Dslogin = new DataSet();
                // The session check runs before any decryption, so it uses the Userid of the body
                // exactly as received. It expects a first table with at least one row that carries
                // an ErrorCode column.
                Dslogin = Authent.checksession(token, myclass.Userid);

                // Only the value "1" ends the request here; any other ErrorCode lets the request
                // go on.
                if (Dslogin.Tables[0].Rows[0]["ErrorCode"].ToString() == "1")
                {
                    return Request.CreateResponse(HttpStatusCode.Unauthorized, "Session Expired");
                }
            }
            
            DataSet Calender_data = new DataSet();
            // The Isallapiencrypt setting must exist in the app settings. Here it is matched
            // against "YES" exactly and with case.
            string IsEncrypt = ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            if (IsEncrypt == "YES")
            {
                
                // When encryption is on, the real request arrives as JSON in EncryptedData. The
                // deserialized object replaces myclass entirely, so Userid, Year and Month all
                // come from the decrypted payload from here on.
                string decryptdata = Decryptapidata(myclass.EncryptedData);
                myclass = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonCls>(decryptdata);
                
            }
    
            CalenderResp response = new CalenderResp();
            // Users may only read their own calendar. The comparison ignores case, so "abc" and
            // "ABC" match.
            if (myclass.Userid.ToUpper() == Claimsidentity.Name.ToString().ToUpper())
            {
                response.MenuID= 229;
                string fromdate = "";
                string todate = "";
                // Year and Month are concatenated without zero padding. For example, Year Y and
                // Month 4 give "Y-4-01"; adding a month and taking away a day yields the last day,
                // so todate becomes "Y-04-30". DateTime.Parse follows the current culture.
                fromdate = myclass.Year + "-" + myclass.Month + "-01";
                DateTime madate = DateTime.Parse(fromdate);
                madate = madate.AddMonths(1);
                madate = madate.AddDays(-1);
                todate = madate.ToString("yyyy-MM-dd").ToString();
                UserAuthentication ua = new UserAuthentication();
                // Execution records for the date range, read below by table position.
                DataSet Executed_Details = new DataSet(); // only for executed url
                Executed_Details = ua.GetDetailsforCalender(fromdate,todate,myclass.Userid);
                // Calendar rows plus the lookup tables used for grouping and coloring, all for the
                // same range and user.
                Calender_data = ua.GetCalenderData(fromdate, todate,myclass.Userid);
                
                // Only null is checked here; the code below assumes that every indexed table
                // exists.
                if (Calender_data != null)
                {
                    response.MenuID = 229;
                    response.calenders = new List<CalenderData>();
                    // First pass: works out a color for every calendar row. This must finish
                    // before the grouping loop below, which reads the colors back.
                    for (int i = 0; i < Calender_data.Tables[0].Rows.Count; i++)
                    {
                        string ColorCodestatus = "";

                        // The stored colorcode is the starting value. Rows whose CalenderType is
                        // neither COMPLIANCE nor Reconciliation keep it unchanged.
                        ColorCodestatus = Calender_data.Tables[0].Rows[i]["colorcode"].ToString();

                        if (Calender_data.Tables[0].Rows[i]["CalenderType"].ToString().ToUpper() == "COMPLIANCE")
                            {
                              
                                string CalenderType = Calender_data.Tables[0].Rows[i]["Type"].ToString();
                                string CalenderSubtype = Calender_data.Tables[0].Rows[i]["Subtype"].ToString();
                                // dateflag is normalized to yyyy-MM-dd so that it can be compared
                                // as a string inside the DataTable.Select filters below.
                                DateTime da = DateTime.Parse(Calender_data.Tables[0].Rows[i]["dateflag"].ToString());
                                string dateflag = da.ToString("yyyy-MM-dd");
                                string company_name = Calender_data.Tables[0].Rows[i]["company_name"].ToString();

                                // RBI rows are matched against the upload table by upload date and
                                // report subtype; only the first matching row is used.
                                if (CalenderType.ToUpper() == "RBI")
                                {
                                    DataTable dt_RBI_Daily_upload = new DataTable();

                                    // Clone copies only the schema, and ImportRow then copies each
                                    // matching row into the new table.
                                    dt_RBI_Daily_upload = Executed_Details.Tables[0].Clone();
                                    foreach (DataRow dr in Executed_Details.Tables[0].Select("Uploaddate='" + dateflag + "' and ReportType='" + CalenderSubtype + "'"))
                                    {
                                        dt_RBI_Daily_upload.ImportRow(dr);
                                    }
                                    if (dt_RBI_Daily_upload.Rows.Count > 0)
                                    {

                                        int screenshot = 0;
                                        int ReportUpload = 0;
                                        // TryParse leaves the value at 0 when the column is not an
                                        // integer, so a non-numeric count counts as nothing
                                        // uploaded.
                                        Int32.TryParse(dt_RBI_Daily_upload.Rows[0]["ReportUpload"].ToString(), out ReportUpload);
                                        Int32.TryParse(dt_RBI_Daily_upload.Rows[0]["Screenshot"].ToString(), out screenshot);
                                        // Checks run in order: report and screenshot gives
                                        // #0ea41c; report only gives #f0df13; a future date gives
                                        // #f08c13; neither gives #f01313; screenshot only gives
                                        // #f0df13. For example, ReportUpload 2 with Screenshot 0
                                        // gives #f0df13 whatever the date is.
                                        if (ReportUpload > 0 && screenshot > 0)
                                        {
                                            ColorCodestatus = @"#0ea41c";
                                        }
                                        else if (ReportUpload > 0)
                                        {
                                            ColorCodestatus = @"#f0df13";
                                        }
                                        else if (DateTime.Parse(Calender_data.Tables[0].Rows[i]["dateflag"].ToString()) > DateTime.Now)
                                        {
                                            ColorCodestatus = @"#f08c13";
                                        }
                                        else if (ReportUpload == 0 && screenshot == 0)
                                        {
                                            ColorCodestatus = @"#f01313";
                                        }
                                        else if (screenshot > 0)
                                        {
                                            ColorCodestatus = @"#f0df13";
                                        }
                                        else
                                        {
                                            ColorCodestatus = @"#BF40BF";
                                        }
                                    }
                                    else if (DateTime.Parse(Calender_data.Tables[0].Rows[i]["dateflag"].ToString()) > DateTime.Now)
                                    {
                                        ColorCodestatus = "#f08c13";
                                    }
                                    else
                                    {
                                        ColorCodestatus = "#f01313";
                                    }
                                }
                                else if (CalenderType.ToUpper() == "TDS")
                                {
                                    DataTable dt_Duedate = new DataTable();
                                    dt_Duedate = Executed_Details.Tables[1].Clone();
                                foreach (DataRow dr in Executed_Details.Tables[1].Select("due_date='" + dateflag + "' and company='" + CalenderType.ToUpper() + "' and payment_type='Govt. Tax' and account_of='"+company_name+"'"))
                                    {
                                        dt_Duedate.ImportRow(dr);
                                    }
                                    if (dt_Duedate.Rows.Count > 0)
                                    {

                                        // The status of the first matching payment decides the
                                        // color, ignoring case: Approved gives #0ea41c, Verified
                                        // gives #f0df13, NA gives #f08c13, and anything else gives
                                        // #BF40BF.
                                        if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Approved".ToUpper())
                                        {
                                            ColorCodestatus = "#0ea41c";

                                        }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Verified".ToUpper())
                                    {
                                        ColorCodestatus = "#f0df13";
                                        }
                                        else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "NA".ToUpper())
                                        {
                                        ColorCodestatus = "#f08c13";

                                        }
                                        else
                                        {
                                            ColorCodestatus = "#BF40BF";
                                        }
                                    }
                                    else
                                    {
                                        // For TDS only, when there is no payment row, the upload
                                        // table is checked by date and subtype. Any match gives
                                        // #0ea41c; no match gives #f01313.
                                        dt_Duedate.Reset();
                                        dt_Duedate = Executed_Details.Tables[0].Clone();
                                    foreach (DataRow dr in Executed_Details.Tables[0].Select("Uploaddate='" + dateflag + "' and ReportType='" + CalenderSubtype + "'"))
                                        {
                                            dt_Duedate.ImportRow(dr);
                                        }
                                        if (dt_Duedate.Rows.Count > 0)
                                        {
                                            ColorCodestatus = "#0ea41c";
                                        }
                                        else
                                        {
                                            ColorCodestatus = "#f01313";
                                        }
                                    }

                                }
                                else if (CalenderType.ToUpper() == "ESIC")
                                    {
                                    DataTable dt_Duedate = new DataTable();

                                    dt_Duedate = Executed_Details.Tables[1].Clone();
                                    foreach (DataRow dr in Executed_Details.Tables[1].Select("due_date='" + dateflag + "' and company='" + CalenderType.ToUpper() + "' and payment_type='Govt. Tax' and account_of='" + company_name + "'"))
                                    {
                                        dt_Duedate.ImportRow(dr);
                                    }
                                    if (dt_Duedate.Rows.Count > 0)
                                    {

                                    if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Approved".ToUpper())
                                    {
                                        ColorCodestatus = "#0ea41c"; 

                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Verified".ToUpper())
                                    {
                                        ColorCodestatus = "#f0df13";
                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "NA".ToUpper())
                                    {
                                        ColorCodestatus = "#f08c13";

                                    }
                                    else
                                    {
                                        ColorCodestatus = "#BF40BF";
                                    }
                                }
                                else
                                    {
                                        ColorCodestatus = "#f01313";
                                    }
                                    

                                }
                                else if (CalenderType.ToUpper() == "EPF")
                                {
                                    DataTable dt_Duedate = new DataTable();

                                    dt_Duedate = Executed_Details.Tables[1].Clone();
                                    foreach (DataRow dr in Executed_Details.Tables[1].Select("due_date='" + dateflag + "' and company='" + CalenderType.ToUpper() + "' and payment_type='Govt. Tax' and account_of='" + company_name + "'"))
                                    {
                                        dt_Duedate.ImportRow(dr);
                                    }
                                    if (dt_Duedate.Rows.Count > 0)
                                    {

                                    if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Approved".ToUpper())
                                    {
                                        ColorCodestatus = "#0ea41c";

                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Verified".ToUpper())
                                    {
                                        ColorCodestatus = "#f0df13";
                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "NA".ToUpper())
                                    {
                                        ColorCodestatus = "#f08c13";

                                    }
                                    else
                                    {
                                        ColorCodestatus = "#BF40BF";
                                    }
                                }
                                else
                                    {
                                        ColorCodestatus = "#f01313";
                                    }
                                    

                                }
                                else if (CalenderType.ToUpper() == "IATA")
                                {
                                DataTable dt_Duedate = new DataTable();

                                dt_Duedate = Executed_Details.Tables[1].Clone();
                                foreach (DataRow dr in Executed_Details.Tables[1].Select("due_date='" + dateflag + "' and company='IATA ANNUAL FEE" +"' and payment_type='Fees And Subscription' and account_of='" + company_name + "'"))
                                    {
                                        dt_Duedate.ImportRow(dr);
                                    }
                                    if (dt_Duedate.Rows.Count > 0)
                                    {

                                    if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Approved".ToUpper())
                                    {
                                        ColorCodestatus = "#0ea41c";

                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "Verified".ToUpper())
                                    {
                                        ColorCodestatus = "#f0df13";
                                    }
                                    else if (dt_Duedate.Rows[0]["status"].ToString().ToUpper() == "NA".ToUpper())
                                    {
                                        ColorCodestatus = "#f08c13";

                                    }
                                    else
                                    {
                                        ColorCodestatus = "#BF40BF";
                                    }
                                }
                                else
                                    {
                                        ColorCodestatus = "#f01313";
                                    }

                                }
                                else
                                {
                                    DataTable dt_Duedate = new DataTable();

                                    dt_Duedate = Executed_Details.Tables[0].Clone();
                                    // LIKE with '%name%' matches any company that contains the
                                    // name, so an empty company_name matches every company.
                                    foreach (DataRow dr in Executed_Details.Tables[0].Select("Uploaddate='" + dateflag + "' and ReportType='" + CalenderSubtype + "' and company like '%" + company_name + "%'"))
                                    {
                                        dt_Duedate.ImportRow(dr);
                                    }
                                    // When an upload exists, the color comes from table 5's
                                    // Calendercolor for the subtype, or #f01313 when the subtype
                                    // has no entry there.
                                    if (dt_Duedate.Rows.Count > 0)
                                    {


                                    DataTable dt_calendertype = new DataTable();
                                    dt_calendertype = Calender_data.Tables[5].Clone();
                                    foreach(DataRow dr in Calender_data.Tables[5].Select("calendersubtype='"+ CalenderSubtype + "'"))
                                    {
                                        dt_calendertype.ImportRow(dr);    
                                    }

                                    if (dt_calendertype.Rows.Count > 0)
                                    {
                                        ColorCodestatus = dt_calendertype.Rows[0]["Calendercolor"].ToString();
                                    }
                                    else
                                    {
                                        ColorCodestatus = "#f01313";
                                    }
                                    }
                                    else
                                    {
                                        // With no upload, a subtype listed in table 5 gives
                                        // #f01313, and an unlisted subtype gives #BF40BF.
                                        DataTable dt_calendertype = new DataTable();
                                        dt_calendertype = Calender_data.Tables[5].Clone();
                                        foreach (DataRow dr in Calender_data.Tables[5].Select("calendersubtype='" + CalenderSubtype + "'"))
                                        {
                                            dt_calendertype.ImportRow(dr);
                                        }
                                        if (dt_calendertype.Rows.Count > 0)
                                        {
                                            ColorCodestatus = "#f01313";
                                        }
                                        else
                                        {
                                            ColorCodestatus = "#BF40BF";
                                        }
                                    
                                    }
                            }
                            }
                            else if (Calender_data.Tables[0].Rows[i]["CalenderType"].ToString().ToUpper() == "Reconciliation".ToUpper())
                            {
                                // For reconciliation rows, Type holds the airline or bank name and
                                // Subtype holds the login id or account number used in the filters
                                // below.
                                string CalenderType = Calender_data.Tables[0].Rows[i]["Type"].ToString();

                                string CalenderSubtype = Calender_data.Tables[0].Rows[i]["Subtype"].ToString();

                                DateTime da = DateTime.Parse(Calender_data.Tables[0].Rows[i]["dateflag"].ToString());

                                string dateflag = da.ToString("yyyy-MM-dd");
                                string company_name = Calender_data.Tables[0].Rows[i]["company_name"].ToString();
                                

                                    DataTable dt_Updateclose = new DataTable();
                                dt_Updateclose = Executed_Details.Tables[2].Clone();
                                // Transaction closes in table 2 are matched by date, airline and
                                // login id.
                                foreach (DataRow dr in Executed_Details.Tables[2].Select("Transaction_date='" + dateflag + "' and Airline='" + CalenderType + "' and Login_id='" + CalenderSubtype + "'"))
                                    {
                                        dt_Updateclose.ImportRow(dr);
                                    }
                                    if (dt_Updateclose.Rows.Count > 0)
                                    {

                                        // A status of DONE gives #0ea41c whatever the ticket type;
                                        // any other status gives #f08c13. The status is
                                        // upper-cased before comparing.
                                        if (dt_Updateclose.Rows[0]["Status"].ToString().ToUpper() == "DONE" && dt_Updateclose.Rows[0]["Ticket_Type"].ToString().ToUpper() != "No Transactions".ToUpper())
                                        {
                                            ColorCodestatus = "#0ea41c";


                                        }
                                        else if (dt_Updateclose.Rows[0]["Status"].ToString().ToUpper() == "DONE" && dt_Updateclose.Rows[0]["Ticket_Type"].ToString().ToUpper() == "No Transactions".ToUpper())
                                        {
                                            ColorCodestatus = "#0ea41c";

                                        }
                                        else if (dt_Updateclose.Rows[0]["Status"].ToString().ToUpper() != "DONE".ToUpper())
                                        {
                                            ColorCodestatus = "#f08c13";
                                        }
                                        else
                                        {
                                            ColorCodestatus = "#BF40BF";
                                        }
                                    }
                                    else
                                    {
                                        // With no transaction close, bank records in table 3 are
                                        // matched by bank date, bank name and account number. DONE
                                        // gives #0ea41c, another status gives #f08c13, and no
                                        // record gives #f01313.
                                        dt_Updateclose.Reset();
                                        dt_Updateclose = Executed_Details.Tables[3].Clone();
                                    foreach (DataRow dr in Executed_Details.Tables[3].Select("bank_date='" + dateflag + "' and bank_name='" + CalenderType + "' and acc_no='" + CalenderSubtype + "'"))
                                        {
                                            dt_Updateclose.ImportRow(dr);
                                        }
                                        if (dt_Updateclose.Rows.Count > 0)
                                        {
                                            if (dt_Updateclose.Rows[0]["Status"].ToString().ToUpper() == "DONE")
                                            {
                                                ColorCodestatus = "#0ea41c";
                                            }
                                            else if (dt_Updateclose.Rows[0]["Status"].ToString().ToUpper() != "DONE")
                                            {
                                                ColorCodestatus = "#f08c13";
                                            }
                                            else
                                            {
                                                ColorCodestatus = "#BF40BF";
                                            }
                                        }
                                        else
                                        {
                                            ColorCodestatus = "#f01313";
                                        }
                                    }

                            }
                        // Any row still without a color, including one whose stored colorcode was
                        // empty, falls back to #BF40BF.
                        if (ColorCodestatus.Length == 0)
                            {
                                ColorCodestatus = "#BF40BF";
                            }
                        // DataTable column lookup falls back to a case-insensitive match, so
                        // "Colorcode" here and "colorcode" above name the same column. The
                        // grouping below reads this value.
                        Calender_data.Tables[0].Rows[i]["Colorcode"] = ColorCodestatus;
                        }
                    // Second pass: each calendar type in table 2 becomes one CalenderData entry,
                    // even when it has no rows this month.
                    DataTable dtcalenderType = Calender_data.Tables[2];
                    for (int i = 0; i < dtcalenderType.Rows.Count; i++)
                    {

                        DataTable Cal_sender = new DataTable();
                        Cal_sender = Calender_data.Tables[0].Clone();
                        DataRow[] foundRows = Calender_data.Tables[0].Select("CalenderType='" + dtcalenderType.Rows[i]["CalenderType"].ToString() + "'");
                        foreach (DataRow row in foundRows)
                        {
                            Cal_sender.ImportRow(row);
                        }
                        CalenderData Calderev = new CalenderData();
                        Calderev.CalenderType = dtcalenderType.Rows[i]["CalenderType"].ToString();
                        // ReportID comes from the calendar-type table, not from the calendar rows.
                        Calderev.ReportID = dtcalenderType.Rows[i]["ReportID"].ToString();
                        Calderev.eventDates=new List<EventDates>();

                    // Rows of this type are grouped by distinct EventDate, and each date becomes
                    // one EventDates entry.
                    if (Cal_sender.Rows.Count > 0)
                        {
                            DataTable dt_columns = new DataTable();
                            dt_columns = Calender_data.Tables[1];
                            DataView view = new DataView(Cal_sender);
                            // ToTable with distinct set to true returns one row for each different
                            // EventDate value.
                            DataTable distinctValues = view.ToTable(true, "EventDate");
                            for (int k = 0; k < distinctValues.Rows.Count; k++)
                            {
                                EventDates eventDates = new EventDates();
                                // Dates in the response use dd-MM-yyyy, while EventDateUTC below
                                // keeps the full value converted to UTC.
                                eventDates.EventDate = DateTime.Parse(distinctValues.Rows[k]["EventDate"].ToString()).ToString("dd-MM-yyyy");
                                DataTable dt_eventtype = new DataTable();
                                dt_eventtype = Cal_sender.Clone();
                                DataRow[] foundRows1 = Cal_sender.Select("EventDate='" + distinctValues.Rows[k]["EventDate"].ToString() + "'");
                                foreach (DataRow row in foundRows1)
                                {
                                    dt_eventtype.ImportRow(row);
                                }
                                if (dt_eventtype.Rows.Count > 0)
                                {
                                    eventDates.eventTypes = new List<EventTypes>();
                                    DataView view1 = new DataView(dt_eventtype);
                                    // Rows that agree on all listed columns collapse into one
                                    // event type; differences in any other column do not add
                                    // entries.
                                    DataTable Eventtype = view1.ToTable(true,"EventDate", "Type", "Description", "Company_name","Colname","sno", "dateflag", "Colorcode");
                                    for (int e = 0; e < Eventtype.Rows.Count; e++)
                                    {
                                        EventTypes eventTypes = new EventTypes();
                                        // DateTime.Parse gives an unspecified Kind, which
                                        // ToUniversalTime treats as local time.
                                        eventTypes.EventDateUTC= DateTime.Parse(Eventtype.Rows[e]["EventDate"].ToString()).ToUniversalTime();
                                        eventTypes.Description = Eventtype.Rows[e]["Description"].ToString();
                                    eventTypes.companiesNames = new List<EventCompaniesNames>();
                                    string comnames = "";
                                    string Description = Eventtype.Rows[e]["Description"].ToString();
                                    // With no company on the row, companies come from table 1:
                                    // each company whose column named by Colname is true gets one
                                    // entry with the row's sno. An empty or unknown Colname leaves
                                    // the list empty.
                                    if (Eventtype.Rows[e]["Company_name"].ToString().Length == 0)
                                    {
                                        string colname = Eventtype.Rows[e]["Colname"].ToString();
                                        if (colname.Length > 0)
                                        {
                                            
                                            DataTable dt_comp = new DataTable();
                                            dt_comp = dt_columns.Clone();
                                            if(dt_columns.Columns.Contains(colname))
                                            {
                                                // The filter expects Colname to be a boolean column
                                                // of table 1, and the name is placed into the
                                                // expression as is.
                                                DataRow[] foundRows2 = dt_columns.Select(colname+"=true");
                                                foreach (DataRow row in foundRows2)
                                                {
                                                    dt_comp.ImportRow(row);
                                                }
                                            }
                                            for (int cn = 0; cn < dt_comp.Rows.Count; cn++)
                                            {
                                                EventCompaniesNames eventcom = new EventCompaniesNames();
                                                eventcom.Company = dt_comp.Rows[cn]["Company_name"].ToString();
                                                comnames= comnames+ eventcom.Company+",";
                                                eventcom.Sno = Eventtype.Rows[e]["sno"].ToString();
                                                eventTypes.companiesNames.Add(eventcom);
                                            }


                                        }
                                    }
                                    else
                                    {
                                        // A row that names its company yields exactly one company
                                        // entry.
                                        EventCompaniesNames eventcom = new EventCompaniesNames();
                                        eventcom.Company = Eventtype.Rows[e]["Company_name"].ToString();
                                        comnames = eventcom.Company;
                                        eventcom.Sno = Eventtype.Rows[e]["sno"].ToString();
                                        eventTypes.companiesNames.Add(eventcom);

                                    }

                                    // The label joins Type, description and Company_name with
                                    // spaces. For example, "RBI", "Daily" and an empty company
                                    // give "RBI Daily " with a trailing space.
                                    eventTypes.EventType = Eventtype.Rows[e]["Type"].ToString()+" "+Eventtype.Rows[e]["description"].ToString()+" "+Eventtype.Rows[e]["Company_name"].ToString();
                                    // The color is the one written into Colorcode in the first
                                    // pass.
                                    eventTypes.ColorCode = Eventtype.Rows[e]["Colorcode"].ToString();
                                        eventDates.eventTypes.Add(eventTypes);
                                    }
                                }
                                Calderev.eventDates.Add(eventDates);
                            }

                        }
                        else
                        {
                            // A type with no rows gets one placeholder date, "01-M-YYYY" with
                            // Month not zero-padded, holding a single empty event type so that the
                            // client still receives the month.
                            EventDates eventDates = new EventDates();
                            eventDates.EventDate = "01-"+myclass.Month.ToString()+"-"+myclass.Year;
                            eventDates.eventTypes = new List<EventTypes>();
                            EventTypes eventTypes = new EventTypes();
                            eventTypes.Description = "";
                            eventTypes.EventType = "";
                            eventTypes.ColorCode = "";
                            // The placeholder string is parsed with the current culture's date
                            // rules before conversion to UTC.
                            eventTypes.EventDateUTC = DateTime.Parse(eventDates.EventDate.ToString()).ToUniversalTime();
                            eventDates.eventTypes.Add(eventTypes);
                            Calderev.eventDates.Add(eventDates);
                            
                        }
                        // Color settings from table 3 are attached when their CalenderType matches
                        // this entry, ignoring case.
                        Calderev.colorsconfig = new List<ColorConfiguration>();
                        for (int u= 0; u<Calender_data.Tables[3].Rows.Count; u++)
                        {
                            if (Calender_data.Tables[3].Rows[u]["CalenderType"].ToString().ToUpper() == Calderev.CalenderType.ToUpper())
                            {
                                ColorConfiguration cc = new ColorConfiguration();
                                cc.CalenderType = Calender_data.Tables[3].Rows[u]["CalenderType"].ToString();
                                cc.ColorCode = Calender_data.Tables[3].Rows[u]["ColorCode"].ToString();
                                cc.ColorName= Calender_data.Tables[3].Rows[u]["ColorName"].ToString();
                                cc.CondName= Calender_data.Tables[3].Rows[u]["CondName"].ToString();
                                Calderev.colorsconfig.Add(cc);
                            }
                        }
                        response.calenders.Add(Calderev);
                    }
                }
                // The response is serialized to JSON, encrypted with Encryptapidata and returned
                // as a string with status Created.
                if (IsEncrypt.ToUpper() == "YES")
                {
                    string encrypteddata = Encryptapidata(Newtonsoft.Json.JsonConvert.SerializeObject(response).ToString());
                    return Request.CreateResponse(HttpStatusCode.Created, encrypteddata);
                }
                else
                {
                    string encrypteddata = Encryptapidata(Newtonsoft.Json.JsonConvert.SerializeObject(response).ToString());
                    return Request.CreateResponse(HttpStatusCode.Created, encrypteddata);
                }
            }
            else
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");

        }


    }
}
