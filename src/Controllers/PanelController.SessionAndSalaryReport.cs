/*
 * Exposes a login endpoint in a plain form-post variant and an encrypted variant, plus a
 * salary-sheet generator. Both login routes call Login, which posts the credentials to the token
 * URL from the MainURL setting. On success, Login records a login log through UserAuthentication
 * and turns the returned rows and an error code of 0, 1 or 2 into a LoginResponse. The v2 route
 * wraps that call in a Base64, decrypt, decompress and JSON round trip, then reverses it for the
 * reply using the same PrivateKey. salaryreport runs SalaryReport, which gathers daily login rows
 * for a date range, computes payable days and net pay for each active staff member, saves one
 * sheet row per employee and creates IR and expense entries.
 */
using AdminPanelAPI.Models;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Reads username, password and sessionid from the posted form and calls Login with an
        /// empty device type, so mobile detection relies only on the sec-ch-ua-mobile header. The
        /// reply is 201 with the LoginResponse even when the login fails; the ErrorCode and error
        /// fields in the body signal the failure.
        /// </summary>
        [Route("disablesession"), HttpPost]
        public HttpResponseMessage disablesession()
        {
            var form = HttpContext.Current.Request.Form;
            string Userid = form["username"];
            string password = form["password"];
            string sessionid = form["sessionid"];
            LoginResponse _loginresponse = new LoginResponse();
            _loginresponse = Login(Userid, password, sessionid, "");
            return Request.CreateResponse(HttpStatusCode.Created, _loginresponse);
        }
        /// <summary>
        /// Performs the same login as disablesession, but the body's EncryptedData holds Base64 of
        /// encrypted, compressed JSON for a LoginReq. Any exception in decoding, decrypting,
        /// parsing or the login itself, including a null enc, ends in the catch. That path returns
        /// 400 with fixed text instead of an EncData.
        /// </summary>
        [Route("disablesessionv2"), HttpPost]
        public HttpResponseMessage disablesessionv2(EncData enc)
        {
            EncData _result = new EncData() { };
            try
            {
                string data = enc.EncryptedData;
                // The same PrivateKey decrypts the request and encrypts the response, so the
                // client must use that one key both ways. A missing setting throws at ToString and
                // ends in the 400 path.
                string KEY = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                var hashValue = (data);
                // FromBase64String throws FormatException on text that is not valid Base64; the
                // catch below turns that into a 400.
                byte[] value = Convert.FromBase64String(hashValue);
                byte[] DecryptedData = DecryptData(value, KEY);
                // Decryption runs before decompression, the reverse of the response path below,
                // which compresses first and then encrypts.
                string ORGData = Decompress(DecryptedData);
                LoginReq _loginreq = new LoginReq();
                // If the decrypted JSON is the literal null, _loginreq becomes null and the next
                // line throws, giving a 400.
                _loginreq = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginReq>(ORGData);
                string Userid = _loginreq.Userid;
                string password = _loginreq.password;
                string sessionid = _loginreq.sessionid;
                LoginResponse _loginresponse = new LoginResponse();
                _loginresponse = Login(Userid, password, sessionid, "");
                // Reverses the request pipeline: the LoginResponse is serialized to JSON,
                // compressed, encrypted with the same key, and then Base64-encoded into
                // EncryptedData.
                byte[] pass = CompressData(Newtonsoft.Json.JsonConvert.SerializeObject(_loginresponse).ToString());
                byte[] encoded = EncryptData(pass, KEY);
                string finalString = Convert.ToBase64String(encoded);
                _result.EncryptedData = finalString;
                // Message is Success whenever this pipeline completes, even when the LoginResponse
                // inside carries a non-zero ErrorCode.
                _result.Message = "Success";
                return Request.CreateResponse(HttpStatusCode.Created, _result);
            }
            catch (Exception ex)
            {

                return Request.CreateResponse(HttpStatusCode.BadRequest, "Error Occured"); ;
            }

        }
        /// <summary>
        /// Gets a token from the configured endpoint. On success it logs the session through
        /// Get_SaveLoginLogs and builds the reply from the returned DataSet; on failure it copies
        /// the token error. DeviceType must not be null because it is upper-cased; both routes here
        /// pass an empty string. The single return at the end hands back whatever fields the chosen
        /// branch filled.
        /// </summary>
        public LoginResponse Login(string Userid, string password, string sessionid, string DeviceType)
        {
            LoginResponse result = new LoginResponse();
            string URL = ConfigurationManager.AppSettings["MainURL"].ToString();
            // This assignment changes the process-wide ServicePointManager setting on every call.
            // It enables TLS 1.0, 1.1 and 1.2 for all later outgoing connections in the app
            // domain, not just this request.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            var client = new RestClient(URL);
            // A Timeout of -1 leaves the token request without a time limit.
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            // Sends an OAuth 2 password grant as form fields, which matches the form-urlencoded
            // Content-Type header.
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("username", Userid);
            request.AddParameter("password", password);
            request.AddParameter("grant_type", "password");
            IRestResponse response = client.Execute(request);
            TokenResponse TK = new TokenResponse();
            // The body is deserialized whatever the HTTP status. If the body is empty,
            // DeserializeObject returns null and the error_description check below throws.
            TK = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponse>(response.Content.ToString());
            // Success is judged only by the absence of error_description in the token body, not by
            // the HTTP status code.
            if (TK.error_description == null)
            {
                var httpRequest = HttpContext.Current.Request;
                var headers = HttpContext.Current.Request.Headers;
                TestController _TC = new TestController();
                DataSet SaveLoginLog = new DataSet();
                UserAuthentication UA = new UserAuthentication();
                // _TC is a TestController created here only to call getIpAddress.
                string IpAddress = _TC.getIpAddress();
                string PlaformUsed = httpRequest.Browser.Browser;
                string BrowserVersion = httpRequest.Browser.Version.ToString();
                string OriginURL = "";
                string Platform = "";
                string IsMobile = "";
                string UserAgent = "";
                DataSet ds = new DataSet();
                // Getstaffinfo must return a row in its first table, because the four dialer
                // values are read from row 0. A user with a valid token but no staff row makes
                // Rows[0] throw IndexOutOfRangeException.
                ds = UA.Getstaffinfo(Userid);
                string viciuser = ds.Tables[0].Rows[0]["viciuser"].ToString();
                string vicipass = ds.Tables[0].Rows[0]["vicipass"].ToString();
                string phonelogin = ds.Tables[0].Rows[0]["phonelogin"].ToString();
                string phonepass = ds.Tables[0].Rows[0]["phonepass"].ToString();

                string headerstr = "";
                // Header names are compared upper-cased, so Origin, sec-ch-ua-platform and
                // sec-ch-ua-mobile are found in any casing.
                foreach (string key in headers.AllKeys)
                {
                    string val = headers[key];
                    if (key.ToUpper() == "origin".ToUpper())
                        OriginURL = val;
                    if (key.ToUpper() == "sec-ch-ua-platform".ToUpper())
                        Platform = val;
                    if (key.ToUpper() == "sec-ch-ua-mobile".ToUpper())
                        IsMobile = val;
                    headerstr += key.ToUpper() + "^" + val + "|";
                }
                bool ISMob = false;
                // Client hints send sec-ch-ua-mobile as ?1 on mobile browsers. A DeviceType of
                // MOBILE in any casing also sets the flag.
                if (IsMobile == "?1" || DeviceType.ToUpper() == "MOBILE")
                    ISMob = true;

                UserAgent = httpRequest.UserAgent;
                // Stores the token, its expiry and the collected client details with the
                // sessionid. In the returned DataSet, table 0 row 0 holds ErrorCode and Message,
                // the 0 and 2 branches read every row of table 0 as session data, and table 1 row
                // 0 holds page styling.
                SaveLoginLog = UA.Get_SaveLoginLogs(Userid, TK.access_token.ToString(), IpAddress, PlaformUsed, OriginURL, Platform, ISMob, TK.expires_in, BrowserVersion, UserAgent, sessionid);
                // ErrorCode 1 returns only the message. A code other than 0, 1 or 2 matches none
                // of the branches, so the error fields stay at their defaults, but the styling
                // below is still read.
                if (SaveLoginLog.Tables[0].Rows[0]["ErrorCode"].ToString() == "1")
                {
                    result.error = SaveLoginLog.Tables[0].Rows[0]["Message"].ToString();
                    // The column is named Errorcode here, in a different case from the ErrorCode
                    // check above. DataRow lookup by name falls back to a case-insensitive match,
                    // so both read the same column.
                    result.ErrorCode = int.Parse(SaveLoginLog.Tables[0].Rows[0]["Errorcode"].ToString());
                    result.error_description = SaveLoginLog.Tables[0].Rows[0]["Message"].ToString();
                }
                else if (SaveLoginLog.Tables[0].Rows[0]["ErrorCode"].ToString() == "0")
                {
                    result.error = "";
                    // Places the staff record's viciuser, phonelogin, phonepass and vicipass into
                    // the query string as VD_login, phone_login, phone_pass and VD_pass, inserted
                    // as they are. The rest of the link is fixed text.
                    result.IframeURL = "https://dialer.example/agc/vicidial.php?relogin=YES&session_epoch=1580115277&session_id=8600061&session_name=1580115274_610112861720&VD_login=" + viciuser + "&VD_campaign=AIRBULK&phone_login=" + phonelogin + "&phone_pass=" + phonepass + "&VD_pass=" + vicipass + "&LOGINvarONE=&LOGINvarTWO=&LOGINvarTHREE=&LOGINvarFOUR=&LOGINvarFIVE=";
                    result.ErrorCode = int.Parse(SaveLoginLog.Tables[0].Rows[0]["Errorcode"].ToString());
                    result.error_description = "";
                    // Only this branch copies the token into the reply; codes 1 and 2 return no
                    // access_token.
                    result.access_token = TK.access_token;
                    result.expires_in = TK.expires_in;
                    result.token_type = TK.token_type;
                    result.loginsessiondetails = new List<LoginSessionDetails>();
                    // Maps every row of table 0, including row 0 that also carries ErrorCode, to a
                    // LoginSessionDetails entry.
                    for (int i = 0; i < SaveLoginLog.Tables[0].Rows.Count; i++)
                    {
                        LoginSessionDetails LS = new LoginSessionDetails();
                        LS.Browser = SaveLoginLog.Tables[0].Rows[i]["Browser"].ToString();
                        LS.BrowserVersion = SaveLoginLog.Tables[0].Rows[i]["BrowserVersion"].ToString();
                        // Dates are parsed with the server culture and written as dd-MM-yyyy
                        // HH:mm:ss. IsMobile must parse as True or False and Recnumber as an
                        // integer, or the whole call throws.
                        LS.ExpireTime = DateTime.Parse(SaveLoginLog.Tables[0].Rows[i]["ExpireDate"].ToString()).ToString("dd-MM-yyyy HH:mm:ss");
                        LS.IPAddress = SaveLoginLog.Tables[0].Rows[i]["IpAddress"].ToString();
                        LS.IsMobile = bool.Parse(SaveLoginLog.Tables[0].Rows[i]["IsMobile"].ToString());
                        LS.LoginTime = DateTime.Parse(SaveLoginLog.Tables[0].Rows[i]["CreationDate"].ToString()).ToString("dd-MM-yyyy HH:mm:ss");
                        LS.Platform = SaveLoginLog.Tables[0].Rows[i]["PlaformUsed"].ToString();
                        LS.SessionActiveon = SaveLoginLog.Tables[0].Rows[i]["OriginURL"].ToString();
                        LS.UserAgent = SaveLoginLog.Tables[0].Rows[i]["UserAgent"].ToString();
                        LS.SessionID = int.Parse(SaveLoginLog.Tables[0].Rows[i]["Recnumber"].ToString());
                        result.loginsessiondetails.Add(LS);
                    }
                }
                else if (SaveLoginLog.Tables[0].Rows[0]["ErrorCode"].ToString() == "2")
                {
                    // Code 2 fills the message and the same session list as code 0, but no token
                    // and no dialer link.
                    result.error = SaveLoginLog.Tables[0].Rows[0]["Message"].ToString(); ;
                    result.ErrorCode = int.Parse(SaveLoginLog.Tables[0].Rows[0]["Errorcode"].ToString());
                    result.error_description = SaveLoginLog.Tables[0].Rows[0]["Message"].ToString();
                    result.loginsessiondetails = new List<LoginSessionDetails>();
                    for (int i = 0; i < SaveLoginLog.Tables[0].Rows.Count; i++)
                    {
                        LoginSessionDetails LS = new LoginSessionDetails();
                        LS.Browser = SaveLoginLog.Tables[0].Rows[i]["Browser"].ToString();
                        LS.BrowserVersion = SaveLoginLog.Tables[0].Rows[i]["BrowserVersion"].ToString();
                        LS.ExpireTime = DateTime.Parse(SaveLoginLog.Tables[0].Rows[i]["ExpireDate"].ToString()).ToString("dd-MM-yyyy HH:mm:ss");
                        LS.IPAddress = SaveLoginLog.Tables[0].Rows[i]["IpAddress"].ToString();
                        LS.IsMobile = bool.Parse(SaveLoginLog.Tables[0].Rows[i]["IsMobile"].ToString());
                        LS.LoginTime = DateTime.Parse(SaveLoginLog.Tables[0].Rows[i]["CreationDate"].ToString()).ToString("dd-MM-yyyy HH:mm:ss");
                        LS.Platform = SaveLoginLog.Tables[0].Rows[i]["PlaformUsed"].ToString();
                        LS.SessionActiveon = SaveLoginLog.Tables[0].Rows[i]["OriginURL"].ToString();
                        LS.UserAgent = SaveLoginLog.Tables[0].Rows[i]["UserAgent"].ToString();
                        LS.SessionID = int.Parse(SaveLoginLog.Tables[0].Rows[i]["Recnumber"].ToString());
                        result.loginsessiondetails.Add(LS);
                    }
                }
                // This styling is read after every outcome of the log call, so table 1 must always
                // hold a row or the method throws after the branches.
                result.PageBackground = SaveLoginLog.Tables[1].Rows[0]["Bgcolor"].ToString();
                result.PageBackgroundURL = SaveLoginLog.Tables[1].Rows[0]["Bgimgurl"].ToString();
            }
            else
            {
                // A token failure is reported as ErrorCode 1 with the endpoint's own error text,
                // and no login log is written.
                result.ErrorCode = 1;
                result.error = TK.error;
                result.error_description = TK.error_description;
            }

            return result;
        }

        /// <summary>
        /// GET trigger that runs SalaryReport from frmtext to totxt with a fixed generator address.
        /// It answers 201 OK once the run finishes; an exception rethrown by SalaryReport surfaces
        /// as a server error instead.
        /// </summary>
        [Route("salaryreport"), HttpGet]
        public HttpResponseMessage salaryreport(string frmtext, string totxt)
        {
            SalaryReport(frmtext, totxt, "payroll.admin@company.example");
            return Request.CreateResponse(HttpStatusCode.Created, "OK");
        }
        /// <summary>
        /// Builds and saves one salary row for each active staff member over stdate to enddate
        /// inclusive. It first collects daily login rows and weekday counts. For each employee it
        /// then sums login time, derives payable days, prices basic pay by salary type and
        /// subtracts advance, TDS, PF and ESI. Finally it saves the rows and creates IR and expense
        /// entries. Both dates must parse with DateTime.Parse.
        /// </summary>
        protected void SalaryReport(string stdate, string enddate, string Generateby)
        {
            try
            {
                string CreateBy = Generateby;
                string Actual = "";

                // dt collects login report rows for every day in the range. Merge adds any further
                // columns that GetLoginReportTable returns beyond these four.
                DataTable dt = new DataTable();
                dt.Columns.Add("ViciUser");
                dt.Columns.Add("PortalID");
                dt.Columns.Add("LoginDate");
                dt.Columns.Add("LoginTime");
                // Weekday tallies for the range. Only SundayCnt is read later, as the extra days
                // granted at 23 or more worked days.
                double SundayCnt = 0;
                double MondayCnt = 0;
                double TuesdayCnt = 0;
                double WednesDayCnt = 0;
                double ThursdayCnt = 0;
                double FridayCnt = 0;
                double SaturdayCnt = 0;
                string targetdate = stdate;
                double holi = 0;
                DataTable dt1 = new DataTable();
                UserAuthentication UA = new UserAuthentication();
                dt1 = UA.gethoildays(stdate, enddate);
                // holi is the cnt value from gethoildays for the whole range, and it is later
                // added to every employee's salary days.
                holi = double.Parse(dt1.Rows[0]["cnt"].ToString());
                // Walks day by day from stdate, fetching that day's report for all users and
                // counting its weekday. The exit test comes after the work, so the end date is
                // included: a Monday stdate with enddate two days later gives three passes.
                do
                {
                    DataTable dt2 = new DataTable();
                    dt2.Reset();
                    dt2 = GetLoginReportTable("ALL", targetdate, targetdate);
                    dt.Merge(dt2);
                    DateTime _startdate = DateTime.Parse(targetdate);
                    string day = _startdate.DayOfWeek.ToString();
                    if (day.ToUpper() == "SUNDAY")
                        SundayCnt += 1;
                    if (day.ToUpper() == "MONDAY")
                        MondayCnt += 1;
                    if (day.ToUpper() == "TUESDAY")
                        TuesdayCnt += 1;
                    if (day.ToUpper() == "WEDNESDAY")
                        WednesDayCnt += 1;
                    if (day.ToUpper() == "THURSDAY")
                        ThursdayCnt += 1;
                    if (day.ToUpper() == "FRIDAY")
                        FridayCnt += 1;
                    if (day.ToUpper() == "SATURDAY")
                        SaturdayCnt += 1;
                    // Compares date parts only. If enddate is before stdate, the loop still exits
                    // after processing the first day.
                    if (_startdate.Date >= DateTime.Parse(enddate).Date)
                        break;
                    _startdate = DateTime.Parse(targetdate);
                    _startdate = _startdate.AddDays(1);
                    // Later passes send GetLoginReportTable dates in yyyy-MM-dd whatever format
                    // stdate was written in.
                    targetdate = _startdate.ToString("yyyy-MM-dd");
                } while (1 > 0);

                int TotalCount = dt.Rows.Count;

                // dt4 is the salary sheet, one row per staff member, read back by column name when
                // saving. Its untyped columns default to string, so numbers assigned later are
                // stored as text.
                DataTable dt4 = new DataTable();
                dt4.Reset();

                dt4.Columns.Add("Sno");

                dt4.Columns.Add("EmployeeName");
                dt4.Columns.Add("SalaryType");

                dt4.Columns.Add("Days");

                dt4.Columns.Add("WDays");
                dt4.Columns.Add("LoginDays");
                dt4.Columns.Add("LateEntryDays");
                dt4.Columns.Add("LoginTime");
                dt4.Columns.Add("MiscTime");
                dt4.Columns.Add("Gross");
                dt4.Columns.Add("Basic");
                dt4.Columns.Add("TDS");
                dt4.Columns.Add("HRA");
                dt4.Columns.Add("Conv");
                dt4.Columns.Add("Advance");
                dt4.Columns.Add("Bonus");
                dt4.Columns.Add("ESI");
                dt4.Columns.Add("PF");
                dt4.Columns.Add("Actual");
                dt4.Columns.Add("PortalID");
                dt4.Columns.Add("AccountNo");
                dt4.Columns.Add("Bank");
                dt4.Columns.Add("Branch");
                dt4.Columns.Add("IFSCCode");
                dt4.Columns.Add("Company");
                dt4.Columns.Add("EmpPFShare");
                dt4.Columns.Add("StaffPfShare");
                dt4.Columns.Add("ESIShare");
                string searchstr = "";


                // Selects ACTIVE users of type STAFF with pay components, bank details, PF and ESI
                // percentages and leave balance as BL. TDS is the sum of stafftdsdeductions inside
                // the range, or 0 when there are none. Both dates are rewritten as yyyy-MM-dd
                // inside the query text.
                searchstr = "select userid,nameonbank,basic,hra,conv,gross,accountno,bankname,branchname,ifsccode,Salarytype,Weeklyoff,Fortnightoff,Monthlyoff,Weekday,company,TotalCL,BalanceLeaves as BL,EmpPFShare,StaffPfShare,ESIShare,isnull((select sum(tdsamount)  from stafftdsdeductions where userid=ST.userid and tdsdate between '" + DateTime.Parse(stdate).ToString("yyyy-MM-dd") + "' and '" + DateTime.Parse(enddate).ToString("yyyy-MM-dd") + "'),0) as TDS from staff ST where status='ACTIVE' AND USERTYPE='STAFF' order by nameonbank";
                DataTable dt1_N = new DataTable();
                dt1_N.Reset();
                UserAuthentication UA1 = new UserAuthentication();
                dt1_N = UA1.GetStaffDataSalary(searchstr);
                for (int i = 0; i < dt1_N.Rows.Count; i++)
                {
                    string holidays = "0";
                    DataRow dr = dt4.NewRow();
                    DateTime FromDate = DateTime.Parse(stdate);
                    DateTime ToDate = DateTime.Parse(enddate);
                    // Counts both ends of the range: the 1st to the 30th of a month gives 29 + 1 =
                    // 30 days.
                    double TotalDays = (ToDate - FromDate).TotalDays + 1;
                    double BL = 0;
                    double TDS = 0;
                    double BASIC = 0;
                    double PFSB = 0;
                    double PFAB = 0;
                    double ESIP = 0;
                    double PFSHAREExp = 0;
                    double PFAHAREExp = 0;
                    double ESIExp = 0;
                    // TryParse leaves a value at 0 for an empty or non-numeric cell, so a missing
                    // pay field counts as zero instead of failing the run.
                    double.TryParse(dt1_N.Rows[i]["BL"].ToString(), out BL);
                    double.TryParse(dt1_N.Rows[i]["TDS"].ToString(), out TDS);
                    double.TryParse(dt1_N.Rows[i]["Basic"].ToString(), out BASIC);
                    double.TryParse(dt1_N.Rows[i]["EmpPFShare"].ToString(), out PFSB);
                    double.TryParse(dt1_N.Rows[i]["StaffPfShare"].ToString(), out PFAB);
                    double.TryParse(dt1_N.Rows[i]["ESIShare"].ToString(), out ESIP);
                    dr["sno"] = (i + 1).ToString();
                    dr["EmployeeName"] = dt1_N.Rows[i]["nameonbank"].ToString();
                    dr["Days"] = TotalDays.ToString();
                    dr["Basic"] = dt1_N.Rows[i]["basic"].ToString();
                    dr["TDS"] = TDS.ToString();
                    dr["HRA"] = dt1_N.Rows[i]["hra"].ToString();
                    dr["Conv"] = dt1_N.Rows[i]["conv"].ToString();
                    dr["EmpPFShare"] = PFSB.ToString();
                    dr["StaffPfShare"] = PFAB.ToString();
                    dr["ESIShare"] = ESIP.ToString();
                    dr["PortalID"] = dt1_N.Rows[i]["userid"].ToString();
                    dr["AccountNo"] = "'" + dt1_N.Rows[i]["accountno"].ToString();
                    dr["Bank"] = dt1_N.Rows[i]["bankname"].ToString();
                    dr["Branch"] = dt1_N.Rows[i]["branchname"].ToString();
                    dr["IFSCCode"] = dt1_N.Rows[i]["ifsccode"].ToString();

                    DataTable dtn = new DataTable();
                    dtn.Reset();
                    dtn = dt.Clone();
                    // Copies this employee's rows, matched by portalid, from every day's report
                    // into dtn.
                    DataRow[] rows = dt.Select("portalid='" + dt1_N.Rows[i]["userid"].ToString() + "'");
                    foreach (DataRow row in rows)
                    {
                        dtn.ImportRow(row);
                    }

                    #region Attendance
                    int logintimehr = 0;
                    int logintimemin = 0;
                    int logintimesec = 0;
                    for (int j = 0; j < dtn.Rows.Count; j++)
                    {
                        // Each logintime must have three numeric parts separated by colons. Hours,
                        // minutes and seconds are summed separately and normalised only after the
                        // misc time is added.
                        string[] times = dtn.Rows[j]["logintime"].ToString().Split(':');
                        logintimehr += int.Parse(times[0].ToString());
                        logintimemin += int.Parse(times[1].ToString());
                        logintimesec += int.Parse(times[2].ToString());
                    }
                    int LoginTimehr = 0;
                    int LoginTimemin = 0;
                    int LoginTimesec = 0;
                    double TotalSalary = 0;
                    double TotalSalary3 = 0;
                    string miscdetails = "";
                    string ADV = "0";
                    string BNUS = "0";
                    string logdays = "0";
                    string miscytm = "";

                    // Getotherdetails returns pipe-separated text read by position: holidays,
                    // advance, bonus, login days, then misc time as hours:minutes. Fewer than five
                    // parts, or a misc time without a colon, throws.
                    miscdetails = Getotherdetails(stdate, dt1_N.Rows[i]["userid"].ToString(), enddate);
                    string[] mis = miscdetails.Split('|');
                    holidays = mis[0].ToString();
                    ADV = mis[1].ToString();
                    BNUS = mis[2].ToString();
                    logdays = mis[3].ToString();
                    miscytm = mis[4].ToString();
                    string[] miscarr = miscytm.Split(':');
                    int hr = 0;
                    int mn = 0;
                    // An empty hour or minute part counts as zero, so a misc time of a bare colon
                    // adds nothing.
                    if (miscarr[0].Length > 0)
                    {
                        hr = int.Parse(miscarr[0].ToString());
                    }
                    if (miscarr[1].Length > 0)
                    {
                        mn = int.Parse(miscarr[1].ToString());
                    }
                    logintimehr = logintimehr + hr;
                    logintimemin = logintimemin + mn;

                    // Carries seconds into minutes and minutes into hours. Example: 7 h 50 m 130 s
                    // plus misc 1:15 gives 130 % 60 = 10 seconds and 50 + 15 + 2 = 67 minutes, so
                    // 7 minutes and 8 + 1 = 9 hours, written 9:7:10 without zero padding.
                    LoginTimesec = logintimesec % 60;
                    logintimemin = logintimemin + logintimesec / 60;
                    LoginTimemin = logintimemin % 60;
                    LoginTimehr = logintimehr + logintimemin / 60;


                    dr["LoginTime"] = LoginTimehr.ToString() + ":" + LoginTimemin.ToString() + ":" + LoginTimesec.ToString();

                    // GetLateDays supplies Present and LateDays as text that must parse as
                    // numbers. The user id is upper-cased only for this call.
                    Attendancecls ldc = GetLateDays(stdate, enddate, dt1_N.Rows[i]["userid"].ToString().ToUpper());

                    double Presentdays = 0;
                    double SalaryDays = 0;
                    double LateDays = 0;

                    Presentdays = double.Parse(ldc.Present);

                    // When Getotherdetails gives no holiday value, worked days come from Present
                    // for FIXED staff and from login hours for the rest. A non-zero holidays value
                    // replaces the whole calculation, tier bonus included.
                    if (holidays == "" || holidays == "0")
                    {
                        if (dt1_N.Rows[i]["salarytype"].ToString().ToUpper() == "FIXED")
                        {
                            TotalSalary3 = Presentdays;
                        }
                        else
                        {
                            // Grants one day per 8 login hours by integer division, plus one more
                            // when the remainder is over 4 hours. Example: 109 hours gives 13 with
                            // remainder 5, so 14 days.
                            TotalSalary3 = (LoginTimehr / 8);
                            int SS = LoginTimehr % 8;
                            if (SS > 4)
                                TotalSalary3++;
                        }

                        // Adds bonus days by tier: 23 or more adds the range's Sunday count, 18 up
                        // to 23 adds 3, 13 up to 18 adds 2, 6 up to 13 adds 1, and below 6 adds
                        // nothing. The 14 days above become 16.
                        if (TotalSalary3 >= 23)
                        {
                            TotalSalary3 = TotalSalary3 + SundayCnt;
                        }
                        else if (TotalSalary3 >= 18)
                        {
                            TotalSalary3 = TotalSalary3 + 3;
                        }
                        else if (TotalSalary3 >= 13)
                        {
                            TotalSalary3 = TotalSalary3 + 2;
                        }
                        else if (TotalSalary3 >= 6)
                        {
                            TotalSalary3 = TotalSalary3 + 1;
                        }
                    }
                    else
                    {
                        TotalSalary3 = double.Parse(holidays);
                    }

                    LateDays = double.Parse(ldc.LateDays);

                    // A positive count is used as it is; otherwise the larger of Presentdays and
                    // TotalSalary3 is taken.
                    if (TotalSalary3 > 0)
                        SalaryDays = TotalSalary3;
                    else
                    {
                        if (Presentdays > TotalSalary3)
                            SalaryDays = Presentdays;
                        else
                            SalaryDays = TotalSalary3;
                    }

                    // Adds the range holidays for everyone, then subtracts one day per full three
                    // late days once there are at least three. Example: 16 days, 2 holidays and 7
                    // late days give 16 + 2 - 2 = 16.
                    SalaryDays = SalaryDays + holi;

                    double LDC = 0;
                    if (LateDays > 2)
                        LDC = Math.Truncate(LateDays / 3);

                    SalaryDays -= LDC;

                    // Caps salary days at the range length. When they fall short and the leave
                    // balance BL is positive, one day is added and updatestaffcl is called for
                    // this user and range.
                    if (SalaryDays >= TotalDays)
                        SalaryDays = TotalDays;
                    else if (SalaryDays < TotalDays && BL > 0)
                    {
                        SalaryDays += 1;
                        //update the clbalance
                        UserAuthentication updc = new UserAuthentication();
                        updc.updatestaffcl(dt1_N.Rows[i]["userid"].ToString(), stdate, enddate);
                    }
                    // TotalSalary3 is capped separately because non-fixed pay below is priced from
                    // it, not from SalaryDays.
                    if (TotalSalary3 > TotalDays)
                        TotalSalary3 = TotalDays;

                    double GrossSalary = 0;

                    // FIXED pay deducts basic for each missing salary day: basic 30000 over 30
                    // days with 27 salary days gives 30000 - 1000 * 3 = 27000. Other types pay
                    // basic per day times TotalSalary3, rounded half away from zero, so holidays,
                    // late deductions and the leave day do not affect them.
                    if (dt1_N.Rows[i]["salarytype"].ToString().ToUpper() == "FIXED")
                    {
                        double GS22 = BASIC;
                        TotalSalary = GS22 - ((GS22 / (TotalDays)) * (TotalDays - SalaryDays));
                        // Applies the EmpPFShare and StaffPfShare percentages to pay before bonus,
                        // rounds each to whole units and adds them: 27000 at 12 and 12 percent
                        // gives 3240 + 3240 = 6480. ESI follows the same pattern with ESIShare.
                        PFAHAREExp = (Math.Round(TotalSalary * PFSB / 100, 0, MidpointRounding.AwayFromZero)) + (Math.Round(TotalSalary * PFAB / 100, 0, MidpointRounding.AwayFromZero));
                        ESIExp = Math.Round(TotalSalary * ESIP / 100, 0, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        TotalSalary = Math.Round((BASIC / (TotalDays) * TotalSalary3), 0, MidpointRounding.AwayFromZero);
                        PFAHAREExp = (Math.Round(TotalSalary * PFSB / 100, 0, MidpointRounding.AwayFromZero)) + (Math.Round(TotalSalary * PFAB / 100, 0, MidpointRounding.AwayFromZero));
                        ESIExp = Math.Round(TotalSalary * ESIP / 100, 0, MidpointRounding.AwayFromZero);
                    }
                    // Bonus is added after PF and ESI are computed, so it is in gross but not in
                    // their base. BNUS and ADV must be numeric text or the run throws.
                    TotalSalary = TotalSalary + double.Parse(BNUS);
                    GrossSalary = TotalSalary;

                    TotalSalary = TotalSalary - double.Parse(ADV) - TDS - PFAHAREExp - ESIExp;

                    // Math.Round without a mode uses banker's rounding, unlike the away-from-zero
                    // rounding above, so a value of 2.5 becomes 2.
                    TotalSalary = Math.Round(TotalSalary, 0);
                    GrossSalary = Math.Round(GrossSalary, 0);
                    dr["LateEntryDays"] = ldc.LateDays;
                    // Gross, ESI and PF are assigned as doubles into string columns and stored as
                    // their text form.
                    dr["Gross"] = GrossSalary;
                    dr["wdays"] = SalaryDays.ToString();
                    dr["actual"] = TotalSalary.ToString();
                    dr["MiscTime"] = miscytm;
                    dr["LoginDays"] = logdays;
                    dr["Advance"] = ADV;
                    dr["bonus"] = BNUS;
                    dr["SalaryType"] = dt1_N.Rows[i]["salarytype"].ToString();
                    dr["company"] = dt1_N.Rows[i]["company"].ToString();
                    dr["ESI"] = ESIExp;
                    dr["PF"] = PFAHAREExp;
                    #endregion

                    dt4.Rows.Add(dr);
                }

                // When no active staff rows were found, nothing is disabled or saved.
                if (dt4.Rows.Count > 0)
                {
                    UserAuthentication UA2 = new UserAuthentication();
                    // DisableSalary runs once for stdate, before any sheet row of this run is
                    // saved.
                    UA2.DisableSalary(stdate);
                    // One Random serves every code in the run. A code is a prefix, the year, the
                    // month without zero padding, and a number from 11111 to 99998.
                    Random IRRandom = new Random();

                    for (int i = 0; i < dt4.Rows.Count; i++)
                    {
                        string empname = dt4.Rows[i]["EmployeeName"].ToString();
                        string salarytype = dt4.Rows[i]["SalaryType"].ToString();
                        string days = dt4.Rows[i]["Days"].ToString();
                        string wdays = dt4.Rows[i]["WDays"].ToString();
                        string logindays = dt4.Rows[i]["LoginDays"].ToString();
                        string latedetrydays = dt4.Rows[i]["LateEntryDays"].ToString();
                        string logintime = dt4.Rows[i]["LoginTime"].ToString();
                        string misctime = dt4.Rows[i]["MiscTime"].ToString();
                        string gross = dt4.Rows[i]["Gross"].ToString();
                        string basic = dt4.Rows[i]["Basic"].ToString();
                        string hra = dt4.Rows[i]["HRA"].ToString();
                        string conv = dt4.Rows[i]["Conv"].ToString();
                        string advance = dt4.Rows[i]["Advance"].ToString();
                        string bonus = dt4.Rows[i]["Bonus"].ToString();
                        string actual = dt4.Rows[i]["Actual"].ToString();
                        string portalid = dt4.Rows[i]["PortalID"].ToString();
                        string accountno = dt4.Rows[i]["AccountNo"].ToString();
                        string bank = dt4.Rows[i]["Bank"].ToString();
                        string branch = dt4.Rows[i]["Branch"].ToString();
                        string ifsccode = dt4.Rows[i]["IFSCCode"].ToString();
                        string company = dt4.Rows[i]["Company"].ToString();
                        string tds = dt4.Rows[i]["TDS"].ToString();
                        string esi = dt4.Rows[i]["ESI"].ToString();
                        string pf = dt4.Rows[i]["PF"].ToString();

                        #region appending zero if no value present in decimal
                        // Empty text becomes 0 so the save receives numeric strings. logintime,
                        // misctime, the bank fields, tds, esi and pf are passed unchanged.
                        if (latedetrydays.Length == 0) latedetrydays = "0";
                        if (days.Length == 0) days = "0";
                        if (wdays.Length == 0) wdays = "0";
                        if (logindays.Length == 0) logindays = "0";
                        if (gross.Length == 0) gross = "0";
                        if (basic.Length == 0) basic = "0";
                        if (hra.Length == 0) hra = "0";
                        if (conv.Length == 0) conv = "0";
                        if (advance.Length == 0) advance = "0";
                        if (bonus.Length == 0) bonus = "0";
                        if (actual.Length == 0) actual = "0";
                        #endregion


                        // Generateby is stored on each sheet row, and the expense calls below pass
                        // the same value through CreateBy.
                        UA2.SaveSalarySheet(empname, salarytype, days, wdays, logindays, latedetrydays, logintime, misctime, gross, basic, hra, conv, advance, bonus, actual, portalid, accountno, bank, branch, ifsccode, company, stdate, Generateby, tds, esi, pf);
                        string Code = "";
                        // TDS, ESI and PF each create an IR only when positive. decimal.Parse
                        // reads text written from doubles earlier in this method, so the server
                        // culture must parse it back the same way.
                        if (decimal.Parse(tds) > 0)
                        {
                            Code = "SALIR" + DateTime.Now.Year + DateTime.Now.Month + IRRandom.Next(11111, 99999);
                            // For TDS, the amount argument is actual less tds, and 10 and 92B are
                            // passed as fixed trailing arguments.
                            UA2.CreateIR(Code, portalid, "SALARY", basic, (decimal.Parse(actual) - decimal.Parse(tds)).ToString(), stdate, enddate, tds, actual, "10", "92B");
                        }
                        if (decimal.Parse(esi) > 0)
                        {
                            // ESI passes the ESIShare percentage where TDS passes 10. It also gets
                            // a Govt. Tax expense entry built from the sheet rows with this portal
                            // id.
                            string esiemppes = dt4.Rows[i]["ESIShare"].ToString();
                            Code = "ESIR" + DateTime.Now.Year + DateTime.Now.Month + IRRandom.Next(11111, 99999);
                            UA2.CreateIR(Code, portalid, "ESI", basic, (decimal.Parse(actual) - decimal.Parse(esi)).ToString(), stdate, enddate, esi.ToString(), actual, esiemppes, "92B");
                            DataTable tt2 = dt4.Clone();
                            DataRow[] rows2 = dt4.Select("portalid='" + portalid + "'");
                            foreach (DataRow row in rows2)
                                tt2.ImportRow(row);
                            CreateAPIDForSalary(CreateBy, stdate, enddate, esi.ToString(), company, tt2, "Govt. Tax", "", empname);
                        }
                        if (decimal.Parse(pf) > 0)
                        {
                            // PF passes the sum of both PF percentages in that same slot and, like
                            // ESI, gets a Govt. Tax expense entry from this employee's rows.
                            decimal emppf = decimal.Parse(dt4.Rows[i]["StaffPfShare"].ToString()) + decimal.Parse(dt4.Rows[i]["EmpPFShare"].ToString());
                            Code = "PFIR" + DateTime.Now.Year + DateTime.Now.Month + IRRandom.Next(11111, 99999);
                            DataTable tt2 = dt4.Clone();
                            DataRow[] rows2 = dt4.Select("portalid='" + portalid + "'");
                            foreach (DataRow row in rows2)
                                tt2.ImportRow(row);

                            UA2.CreateIR(Code, portalid, "PF", basic, (decimal.Parse(actual) - decimal.Parse(pf)).ToString(), stdate, enddate, pf.ToString(), actual, emppf.ToString(), "92B");

                            CreateAPIDForSalary(CreateBy, stdate, enddate, pf.ToString(), company, tt2, "Govt. Tax", "", empname);
                        }
                    }

                    // Groups sheet rows by Company and sums Gross, which must be numeric text for
                    // Convert.ToDecimal.
                    var groupingTable = dt4.AsEnumerable().GroupBy(row => row.Field<string>("Company"))
                               .Select(group => new
                               {
                                   Company = group.Key,
                                   TotalActual = group.Sum(row => Convert.ToDecimal(row["Gross"]))
                               }).ToList();


                    // Each company gets one Salary Expense entry for its summed gross, with 254001
                    // as a fixed argument and that company's sheet rows attached.
                    foreach (var val in groupingTable)
                    {
                        DataTable tt = dt4.Clone();
                        foreach (DataRow row in dt4.Select("company='" + val.Company + "'"))
                            tt.ImportRow(row);
                        CreateAPIDForSalary(CreateBy, stdate, enddate, val.TotalActual.ToString(), val.Company, tt, "Salary Expense", "254001", "");
                    }
                }
            }
            catch (Exception ex)
            { throw; }
        }

        protected void CreateIRTDS()
        {
            try
            {

            }
            catch (Exception ex)
            { }
        }
    }
}
