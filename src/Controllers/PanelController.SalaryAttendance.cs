/*
 * Builds salary and attendance data for staff and files salary payouts as approval records.
 * CreateAPIDForSalary picks a company label, creates an approval record through UserAuthentication
 * and renders the given DataTable to a workbook with GenerateExcelBytes. It then uploads the
 * workbook to a file server and links the stored path to the approval id. GetLoginReportTable
 * reads a pipe-delimited agent stats export and maps each agent to a portal id through
 * GetCallerid. Getotherdetails and GetLateDays gather a user's working days, advances, incentives,
 * present days, extra time and late logins for a period.
 */
using ClosedXML.Excel;
using AdminPanelAPI.Models;
using System;
using System.Net;
using System.IO;
using RestSharp;
using System.Security.Cryptography;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using iTextSharp.text.pdf;
using System.Configuration;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {

        /// <summary>
        /// The company is inferred from accountof only when the caller passes an empty string. The
        /// checks run in order, so an account naming both "REGD" and "LTD" gets "SALARY REGD". If
        /// no keyword matches, company stays empty.
        /// </summary>
        protected void CreateAPIDForSalary(string Userid, string Stdate, string Enddate, string Amount, string accountof, DataTable dt, string Payhead, string AldevexCode, string company)
        {
            string Notifydate = "";
            if (company.Length == 0)
            {
                if (accountof.ToUpper().Contains("REGD"))
                    company = "SALARY REGD";
                else if (accountof.ToUpper().Contains("CAPITAL"))
                    company = "SALARY CAPITAL";
                else if (accountof.ToUpper().Contains("INSURANCE"))
                    company = "SALARY DAYINS";
                else if (accountof.ToUpper().Contains("NAYSA"))
                    company = "SALARY NAYSA";
                else if (accountof.ToUpper().Contains("LTD"))
                    company = "SALARY LTD";
            }

            // The notify date is nine days after the start date, so a start on the 1st notifies on
            // the 10th. DateTime.Parse throws on an unparseable Stdate before any record is
            // created.
            DateTime date = DateTime.Parse(Stdate);
            date = date.AddDays(9);
            Notifydate = date.ToString("yyyy-MM-dd");
            UserAuthentication dbobj = new UserAuthentication();
            // The returned approval id is the prefix of the file name and the key for
            // InsertApFile, so this call must come before the file is named and uploaded.
            string apid = dbobj.CreateAP("approver@corp.example", Payhead, Amount, Notifydate, company, "NA", accountof, Userid, Stdate, Enddate, "No", "No", "No", Stdate, Enddate, "Yes", "NONE", "0", AldevexCode, Stdate, Enddate);
            var fileBytes = GenerateExcelBytes(dt);

            // Dots, commas and ampersands are stripped before the extension is added, so the
            // extension holds the only dot. For example, apid "12", Payhead "Basic" and accountof
            // "A.B & Co," give "12_Basic_AB  Co.xls".
            string fname = apid + "_" + Payhead + "_" + accountof;
            fname = fname.Replace(".", "").Replace(",", "").Replace("&", "");
            fname = fname + ".xls";

            string fname2 = "/JAIPURSERVER/INSURANCE/approval_pdf/" + fname;

            UploadFileReq uploadFileReq = new UploadFileReq();
            // These protocol flags are process-wide, so they also apply to later outgoing
            // connections.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // fname2 is both the upload target path and the path inside this download URL, which
            // is stored with the approval.
            var file = $"https://fileserver.example/api/proposal/GetFile?FilePath={fname2}";
            var base64String = Convert.ToBase64String(fileBytes);

            uploadFileReq.Base64string = base64String;
            uploadFileReq.FilePath = fname2;
            string jsonString = JsonConvert.SerializeObject(uploadFileReq).ToString();
            // The base URL comes from the FileServerURL setting and is joined without a separator,
            // so the setting must end with a slash. A timeout of -1 lets the request wait without
            // limit.
            var clientss = new RestClient(System.Configuration.ConfigurationManager.AppSettings["FileServerURL"] + "api/proposal/UploadFilesOnDropboxNEW");
            clientss.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", jsonString, ParameterType.RequestBody);
            IRestResponse responses = clientss.Execute(request);

            dbobj.InsertApFile(apid, fname2, file, fname);
        }


        /// <summary>
        /// ClosedXML cells are 1-based, so headers go in row 1 and data rows start at row 2. Every
        /// value is written through ToString, so numbers land as text. An empty table gives a sheet
        /// with headers only.
        /// </summary>
        private static byte[] GenerateExcelBytes(DataTable dataTable)
        {
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("SalaryData");

                // Write headers
                for (int i = 0; i < dataTable.Columns.Count; i++)
                {
                    worksheet.Cell(1, i + 1).Value = dataTable.Columns[i].ColumnName;
                }

                // Write rows
                for (int row = 0; row < dataTable.Rows.Count; row++)
                {
                    for (int col = 0; col < dataTable.Columns.Count; col++)
                    {
                        worksheet.Cell(row + 2, col + 1).Value = dataTable.Rows[row][col].ToString();
                    }
                }

                // Auto-fit columns
                worksheet.Columns().AdjustToContents();

                // Save to memory stream
                using (var stream = new MemoryStream())
                {
                    // The workbook is saved to memory and returned as bytes, so nothing touches
                    // disk.
                    workbook.SaveAs(stream);
                    return stream.ToArray();
                }
            }
        }

        /// <summary>
        /// A userid of "ALL", in any case, leaves out agent_user so the export covers every agent.
        /// The dates get fixed start and end times so that whole days are covered. The API
        /// credentials come from app settings.
        /// </summary>
        protected DataTable GetLoginReportTable(string userid, string stdate, string enddate)
        {
            string weboffUrl = System.Configuration.ConfigurationManager.AppSettings["viciurl"];
            string viciuser = System.Configuration.ConfigurationManager.AppSettings["viciadmin"];
            string vicipass = System.Configuration.ConfigurationManager.AppSettings["vicipass"]; ;
            string url = "";
            if (userid.ToUpper() == "ALL")
            {
                url = weboffUrl + "/vicidial/non_agent_api.php?source=test&function=agent_stats_export&time_format=M&stage=pipe&user=" + viciuser + "&pass=" + vicipass + "&datetime_start=" + HttpUtility.UrlEncode(stdate) + "+00:00:00&datetime_end=" + HttpUtility.UrlEncode(enddate) + "+23:59:59&header=YES";
            }
            else
            {
                url = weboffUrl + "/vicidial/non_agent_api.php?source=test&function=agent_stats_export&time_format=M&stage=pipe&user=" + viciuser + "&pass=" + vicipass + "&agent_user=" + HttpUtility.UrlEncode(userid) + "&datetime_start=" + HttpUtility.UrlEncode(stdate) + "+00:00:00&datetime_end=" + HttpUtility.UrlEncode(enddate) + "+23:59:59&header=YES";
            }
            var client = new RestClient(url);
            client.Timeout = -1;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            RestRequest request = new RestRequest(Method.POST);
            IRestResponse response = client.Execute(request);
            string[] Lines = response.Content.ToString().Split('\n');
            DataTable dt = new DataTable();
            dt.Columns.Add("ViciUser", typeof(System.String));
            dt.Columns.Add("PortalID", typeof(System.String));
            dt.Columns.Add("LoginDate", typeof(System.String));
            dt.Columns.Add("LoginTime", typeof(System.String));

            // Field 4 is read as total minutes and seconds because time_format=M was requested.
            // For example, "135:20" becomes 2 hours, 15 minutes and 20 seconds, giving "2:15:20".
            // The parts are not zero-padded, and LoginDate is always stdate.
            for (int i = 0; i < Lines.Length - 1; i++)
            {
                String Line = Lines[i].ToString();
                String[] Pieces = Line.Split('|');
                if (i > 0)
                {
                    string user = Pieces[0].ToString();
                    // Each report line triggers its own staff lookup, so the database is queried
                    // once per agent.
                    string PortalID = GetCallerid(user);
                    var row = dt.NewRow();
                    row["ViciUser"] = user;
                    row["PortalID"] = PortalID;
                    row["LoginDate"] = stdate;

                    string[] hrs = Pieces[4].ToString().Split(':');
                    int hrs1 = 0;
                    int mins = 0;
                    int secs = 0;
                    hrs1 = int.Parse(hrs[0].ToString()) / 60;
                    mins = int.Parse(hrs[0].ToString()) % 60;
                    secs = int.Parse(hrs[1].ToString());
                    row["LoginTime"] = hrs1.ToString() + ":" + mins.ToString() + ":" + secs.ToString();
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }

        /// <summary>
        /// Returns the userid of the first staff row whose viciuser matches, or an empty string
        /// when none does.
        /// </summary>
        protected string GetCallerid(string viciuser)
        {
            String strsql = "";
            string empcode = "";
            DataTable dt = new DataTable();
            dt.Reset();

            UserAuthentication dbobj = new UserAuthentication();

            strsql = "select userid,Weeklyoff,Weekday from staff where viciuser='" + SqlText(viciuser) + "'";
            dt = dbobj.GetStaffDataSalary(strsql);
            if (dt.Rows.Count > 0)
            {
                empcode = dt.Rows[0]["userid"].ToString().ToString();

            }
            return empcode;
        }

        /// <summary>
        /// Returns five values joined by pipes in the order
        /// wdays|Advance|Incentive|presentdays|misctime, for example "26|0|500|22|3:45". The first
        /// four default to "0" and misctime to empty when no row is found, and callers depend on
        /// that order.
        /// </summary>
        protected string Getotherdetails(string frmdate, string Userid, string enddate)
        {
            String strsql = "";
            string wdays = "0";
            string Advance = "0";
            string Incentive = "0";
            string presentdays = "0";
            string misctime = "";
            UserAuthentication dbobj = new UserAuthentication();
                     
            // Working days and bonus come from the first period row that contains frmdate.
            strsql = "select * from Staff_Working_Days where '" + SqlText(frmdate) + "' between period_frm and period_to and userid='" + SqlText(Userid) + "'";
            DataTable dt = new DataTable();
            dt.Reset();
            dt = dbobj.GetStaffDataSalary(strsql);
            if (dt.Rows.Count > 0)
            {
                wdays = dt.Rows[0]["wdays"].ToString();
                Incentive = dt.Rows[0]["bonus"].ToString();
                
            }
            // Counts distinct calendar days that have a login entry. The upper bound is the day
            // after enddate, exclusive, so every time on enddate is included. Rows[0] is read
            // without a check because an aggregate query returns one row.
            strsql = "select count(distinct(convert(varchar, EntryDate, 23))) as cnt  from ip_Log_Report where Recordno='login' and userid='" + SqlText(Userid) + "' and EntryDate >= '" + SqlText(frmdate) + "' and EntryDate < dateadd(day, 1, convert(date, '" + SqlText(enddate) + "'))";
            dt.Reset();
            dt = dbobj.GetStaffDataSalary(strsql);
            presentdays = dt.Rows[0]["cnt"].ToString();

            // Advances are matched where the company column equals the user id, and only the first
            // match's amount is used.
            strsql = "select * from approvals where payment_type='Salary Advance' and  '" + SqlText(frmdate) + "' between period_frm and period_to and company='" + SqlText(Userid) + "'";
            dt.Reset();
            dt = dbobj.GetStaffDataSalary(strsql);
            if (dt.Rows.Count > 0)
            {
                Advance = dt.Rows[0]["amount"].ToString();

            }
            // Hours and minutes are summed separately, so minutes can exceed 59, as in "3:95".
            // Because this is an aggregate, a row comes back even when no timings match.
            strsql = "select concat(sum(hours),':',sum(mins)) as misctime from StaffMiscTimings where status='Y' and userid='" + SqlText(Userid) + "' and meetdate between '" + SqlText(frmdate) + "' and '" + SqlText(enddate) + "'";
            dt.Reset();
            dt = dbobj.GetStaffDataSalary(strsql);
            if (dt.Rows.Count > 0)
            {
                misctime = dt.Rows[0]["misctime"].ToString();

            }
            return wdays + "|" + Advance + "|" + Incentive + "|" + presentdays + "|" + misctime;
        }


        /// <summary>
        /// Table 0 holds the logins per day and table 1 holds the reference login time in its first
        /// row. A day counts as late only when its time is strictly later than the reference.
        /// Present is the row count of table 0, which includes rows whose time has no colon. Any
        /// exception is rethrown to the caller.
        /// </summary>
        protected AdminPanelAPI.Models.Attendancecls GetLateDays(string frmdate, string Todate, string Userid)
        {
            AdminPanelAPI.Models.Attendancecls row = new AdminPanelAPI.Models.Attendancecls();
            try
            {

                string holidaydt = "0";

                DataSet ds = new DataSet();
                UserAuthentication dbobj = new UserAuthentication();

                ds = dbobj.GetattandanceData(Userid, frmdate, Todate);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    int latecnt = 0;
                    // For example, "09:30" parses to 9 hours 30 minutes. An empty table 1 throws
                    // here and the exception reaches the caller.
                    var rownew = ds.Tables[1].Rows[0]["LoginTime"].ToString();
                    TimeSpan timeSpan = TimeSpan.Parse(rownew);
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        var rw = ds.Tables[0].Rows[i]["LoginTime"].ToString();
                        if (rw.Contains(":"))
                        {
                            TimeSpan todorobj = TimeSpan.Parse(rw);
                            if (todorobj > timeSpan)
                            {
                                latecnt++;
                            }
                        }
                    }
                    row.LateDays = latecnt.ToString();
                    row.Present = ds.Tables[0].Rows.Count.ToString();
                }
                else
                {
                    row.LateDays = "0";
                    row.Present = "0";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return row;
        }

        protected void HotelBillingMap()
        {
            try
            {
            }
            catch (Exception ex)
            {

            }

        }
    }
}
