/*
 * Serves the web endpoints for an online POS training course, its exam and a PAN status lookup.
 * Each endpoint is guarded by role attributes and by a check that the posted Userid matches the
 * signed-in identity. Training runs as GenerateTrainingOTP storing and mailing a six-digit code,
 * then VerifyTrainingOTP matching it and storing a 12-character session token. After that,
 * Starttraining and BindSlides refuse to serve slides unless the client's token equals the stored
 * one. The exam runs as StartExam issuing a fresh token, BindQuestion paging through questions and
 * FinishExam recording completion, with CheckLoginSession_exam gating the first two by token and
 * end time. All persistence goes through UserAuthentication, and every response built here uses
 * status 201 Created, errors included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Http;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using AdminPanelAPI.Models;
using System.Configuration;
using System.Net.Mail;
using System.Data;
using System.Net;
using RestSharp;
using static AdminPanelAPI.Models.POS.ExamResponse;
using Newtonsoft.Json;
using AdminPanelAPI.Models.POS;
using iTextSharp.text.pdf;
using iTextSharp.text;



namespace AdminPanelAPI.Controllers
{
    /// <summary>
    /// Keeps no fields. Every action creates its own UserAuthentication and TestController, so the
    /// only state carried between requests is what those calls persist, such as the OTP and the
    /// token read back through GetOTP.
    /// </summary>
    public class POSController : ApiController
    {
        #region Training


        

        /// <summary>
        /// Role names are matched against the caller's role claims before the body runs. The body
        /// separately demands that the posted Userid equals the identity name.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GenerateTrainingOTP")]
        public HttpResponseMessage GenerateTrainingOTP(CommonCls myclass)
        {
            // The cast throws InvalidCastException if the principal's identity is not a
            // ClaimsIdentity. The same pattern opens every action here.
            var identity = (ClaimsIdentity)User.Identity;
            CommonResp myresp = new CommonResp();
            // Posted Userid and authenticated name are compared case-insensitively. A null Userid
            // throws NullReferenceException here instead of reaching the else branch.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                //Generate OTP

                string otpgen = "";
                // GetSecureRandom excludes its upper bound, so the code falls in 100000 to 999998
                // and always has six digits.
                otpgen = GetSecureRandom(100000, 999999).ToString();

                UserAuthentication myuser = new UserAuthentication();
                DataTable dt2 = new DataTable();
                // The first row of this table supplies the contact value. With no row, the OTP is
                // neither stored nor sent.
                dt2 = myuser.GetUserinfo(myclass.Userid);
                string emailid = "";
                string Htmlstring = "";
                string mymessage = "";
                string err = "";
                int errcode = 1;
                if (dt2.Rows.Count > 0)
                {
                    var testController = new TestController();
                    string ipAddres = testController.getIpAddress();

                    // The value read from the Mobile column must be exactly 10 characters long.
                    // Otherwise nothing is stored or mailed, and errcode stays 1 with a
                    // profile-update message.
                    emailid = dt2.Rows[0]["Mobile"].ToString();
                    if (emailid.Length == 10)
                    {
                        // The OTP is stored before mailing so that VerifyTrainingOTP can read it
                        // back through GetOTP.
                        myuser.UpdateOTP(myclass.Userid, otpgen);

                        Htmlstring = "Dear User<br>Your OTP Code :<b>" + otpgen + "</b> For the Online POS Training <b><br>Regards<br>Contoso Advisory Desk<br>Email : admin@contoso.example</b>";
                        // sendmail swallows every exception, so a failed send still falls through
                        // to errcode 0 and the success message below. The recipient passed is the
                        // Userid itself.
                        sendmail(Htmlstring, myclass.Userid, "Your Verification Code For Online POS Training");
                        // The log gets the caller IP from TestController.getIpAddress and an empty
                        // token, since no session has been issued yet.
                        myuser.InsertAgentLogs(myclass.Userid, "OTP Generated For POS Training", "OTP VERIFICATION", "", ipAddres);
                        mymessage = "An OTP Has Been Sent to You Registered Email ID and Mobile No";
                        errcode = 0;
                    }
                    else
                        err = "Your Mobile is Invalid Please Update in Your Profile or Contact to Our Support Team";
                }
                else
                {
                    err = "No User found";
                }



                // Resp carries the success text and ErrorMessage the failure text. Only one of
                // them is non-empty, with ErrorCode 0 for success and 1 for failure.
                myresp.Resp = mymessage;
                myresp.ErrorMessage = err;
                myresp.ErrorCode = errcode;
                return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
            else
            {
                // A mismatch returns a bare string body rather than a CommonResp, so clients must
                // handle both shapes.
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/VerifyTrainingOTP")]
        public HttpResponseMessage VerifyTrainingOTP(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            CommonResp myresp = new CommonResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet dsUser = new DataSet();
                DataTable dt2 = new DataTable();
                UserAuthentication myuser = new UserAuthentication();
                // GetOTP supplies the stored OTP here and, as CheckLoginSession relies on, the
                // user's TrainingToken column.
                dt2 = myuser.GetOTP(myclass.Userid);
                string otpDB = "";
                if (dt2.Rows.Count > 0)
                    otpDB = dt2.Rows[0]["OTP"].ToString();

                var testController = new TestController();
                string ipAddres = testController.getIpAddress();

                // The length test keeps a missing row or an empty stored OTP from matching an
                // empty submitted OTP. The comparison is exact and case-sensitive.
                if (otpDB.Length > 0 && otpDB == myclass.OTP)
                {
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Token", typeof(string));
                    // Each of the 12 characters is drawn from this 62-symbol alphabet.
                    // GetSecureRandom(0, 62) yields 0 to 61, so every index is reachable and none
                    // is out of range.
                    const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
                    var token = new string(Enumerable.Repeat(chars, 12)
                      .Select(s => s[GetSecureRandom(0, s.Length)]).ToArray());
                    // Clients send the token returned below as TrainingToken, and
                    // CheckLoginSession compares it with the stored value read through GetOTP.
                    myuser.UpdateTrainingToken(myclass.Userid, token.ToString());
                    myuser.InsertAgentLogs(myclass.Userid, "OTP Verified For POS Training", "OTP VERIFICATION", "", ipAddres);
                    myuser.InsertAgentLogs(myclass.Userid, "SESSION CREATED : " + token + " For POS Training", "SESSION", token, ipAddres);

                    // Module 0 is passed here, unlike BindData, which passes the chosen module. An
                    // empty first table is treated as no training assigned.
                    dsUser = myuser.GetTrainingStatus(myclass.Userid, 0);
                    if (dsUser.Tables[0].Rows.Count > 0)
                    {
                        // The token travels back as a one-row table added to the status DataSet,
                        // so the client receives status and token in one serialized object.
                        DataRow dr = dt.NewRow();
                        dr["Token"] = token;
                        dt.Rows.Add(dr);
                        dsUser.Tables[0].TableName = "TrainingStatus";
                        dsUser.Tables.Add(dt);
                        // Index 1 is the token table only when the status set arrives with a
                        // single table. The two table names become the keys the client reads in
                        // the serialized DataSet.
                        dsUser.Tables[1].TableName = "TrainingToken";

                        return Request.CreateResponse(HttpStatusCode.Created, dsUser);
                    }
                    else
                    {
                        // By this point the token has already been saved and logged, even though
                        // the client is told no training is assigned.
                        return Request.CreateResponse(HttpStatusCode.Created, "Training Not Assigned Please Contact To Relationship Manager");
                    }
                }
                else
                {
                    // Wrong attempts are only logged. Nothing in this method changes the stored
                    // OTP.
                    myuser.InsertAgentLogs(myclass.Userid, "Wrong OTP Entered For POS Training", "OTP VERIFICATION", "", ipAddres);

                    return Request.CreateResponse(HttpStatusCode.Created, "Wrong OTP Entered");
                }
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Returns an integer in [minValue, maxValue) by rejection sampling. Values at or above the
        /// largest multiple of range are redrawn so each residue is equally likely. For range 62,
        /// uint.MaxValue % 62 is 3, so limit is 4294967292 and only the top four of the 2^32 values
        /// are redrawn. maxValue must exceed minValue: equal bounds make range 0, and the modulo
        /// throws DivideByZeroException.
        /// </summary>
        private static int GetSecureRandom(int minValue, int maxValue)
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                uint range = (uint)(maxValue - minValue);
                uint limit = uint.MaxValue - (uint.MaxValue % range);
                uint value;
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// Sends an HTML mail through the SMTP server, port, sender account and SSL switch read
        /// from app settings. Every exception is caught and discarded, so callers get no signal of
        /// failure. This includes a missing setting, a non-numeric port or an address that cannot
        /// be parsed.
        /// </summary>
        public void sendmail(string Htmlstring, string To, string Subject)
        {
            try
            {
                string body = Htmlstring;
                string receiver = To;

                string servername, sentport, senderemail,emailpassword;
                MailMessage message = new MailMessage();
                servername = ConfigurationManager.AppSettings["SmarterReadServer"].ToString();
                sentport = ConfigurationManager.AppSettings["SmarterSentPort"].ToString();
                senderemail = ConfigurationManager.AppSettings["SenderMail"].ToString();
                emailpassword = ConfigurationManager.AppSettings["SenderPassword"].ToString();
                SmtpClient client = new SmtpClient(servername);
                message.From = new MailAddress(senderemail);
                // To goes straight to MailAddressCollection.Add, which accepts one address or a
                // comma-separated list.
                message.To.Add(receiver); message.Subject = Subject;
                message.IsBodyHtml = true;
                message.Body = body;
                client.Port = int.Parse(sentport);
                client.UseDefaultCredentials = false;
                client.DeliveryMethod = SmtpDeliveryMethod.Network;
                client.Credentials = new NetworkCredential(senderemail, emailpassword);
                // SSL is enabled only when the SmarterSSL setting is exactly the string 1.
                client.EnableSsl = ConfigurationManager.AppSettings["SmarterSSL"].ToString() == "1";
                client.Send(message);
            }
            catch (Exception)
            {



            }
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/CheckPanOperativeStatus")]
        public HttpResponseMessage CheckPanOperativeStatus(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                

                #region GetPAN Status
                // The URL, the API key and a token from GSTController.GenerateToken are fetched
                // once and reused for every PAN in this request.
                string url = ConfigurationManager.AppSettings["PanStatusURL"].ToString();
                string Apikey = ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                GSTController gst = new GSTController();
                string TokenSandbox = gst.GenerateToken();
                // For a single PAN, resp stays NA unless the service answers with code 200.
                string resp = "NA";
                // A Value containing an underscore is read as several PANs separated by
                // underscores, and the answer is one string of PAN_STATUS| entries. For AAA_BBB,
                // where the first call returns 200 with status s1 and the second fails, resp
                // becomes AAA_S1|BBB_NA|. Empty segments, such as those from a trailing
                // underscore, are still sent as blank PANs.
                if (myclass.Value.Contains("_"))
                {
                    string[] arr = myclass.Value.Split('_');
                    resp = "";
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string item = arr[i].ToString();
                        PanStatusReq panreq = new PanStatusReq();
                        panreq.consent = "Y";
                        panreq.entity = "in.co.sandbox.tds.compliance.206ab_check.request";
                        panreq.pan = item;
                        panreq.reason = "TDS Verify";
                        string jsoninput = JsonConvert.SerializeObject(panreq).ToString();

                       

                        // Writes the request JSON under HostingPath in a SandBox folder, one file
                        // per PAN, replacing any earlier file for the same PAN. File errors are
                        // not caught in this method, so a missing folder ends the request with an
                        // exception.
                        File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\PANVERIFY_" + item + ".txt", jsoninput);
                        // HItPanAPI returns an empty string when its call throws. Json.NET turns
                        // an empty string into null, which the ?. checks below turn into NA.
                        string responseapi = HItPanAPI(TokenSandbox, Apikey, url, jsoninput);
                        PanStatusResp myresp = new PanStatusResp();
                        myresp = JsonConvert.DeserializeObject<PanStatusResp>(responseapi);
                        // With code 200, the status is read from data.pan_status directly, so such
                        // a response must carry both.
                        if (myresp?.code == 200)
                        {
                            resp = (resp + item + "_" + myresp.data.pan_status.ToUpper() + "|");
                        }
                        else
                            resp = (resp + item + "_" + (myresp?.data?.pan_status ?? "NA").ToUpper() + "|");


                    }

                }
                else
                {
                    PanStatusReq panreq = new PanStatusReq();
                    panreq.consent = "Y";
                    panreq.entity = "in.co.sandbox.tds.compliance.206ab_check.request";
                    panreq.pan = myclass.Value;
                    panreq.reason = "TDS Verify";
                    string jsoninput = JsonConvert.SerializeObject(panreq).ToString();
                    File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\PANVERIFY_" + myclass.Value + ".txt", jsoninput);
                    string responseapi = HItPanAPI(TokenSandbox, Apikey, url, jsoninput);
                    // The single-PAN branch also keeps the raw response body in a PANVERIFYRESP
                    // file beside the request file.
                    File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\PANVERIFYRESP_" + myclass.Value + ".txt", responseapi);
                    PanStatusResp myresp = new PanStatusResp();
                    myresp = JsonConvert.DeserializeObject<PanStatusResp>(responseapi);
                    if (myresp?.code == 200)
                    {
                        // Only a 200 answer replaces the initial NA. Unlike the list branch, a
                        // status inside a non-200 answer is ignored.
                        resp = myresp.data.pan_status.ToUpper();
                    }
                }

                #endregion

                // The result is a plain string: one upper-cased status for a single PAN, or the
                // pipe-terminated list.
                return Request.CreateResponse(HttpStatusCode.Created, resp);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Posts Json to URL with the token as Authorization, the key as x-api-key and a fixed
        /// version header, and returns the raw response body. Any exception yields an empty string.
        /// The HTTP status is not examined, so callers decide from the body alone.
        /// </summary>
        public string HItPanAPI(string Token, string ApiKey, string URL, string Json)
        {
            string Response = "";
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this setting also
                // applies to every later outgoing connection in the application.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", ApiKey);
                request.AddHeader("x-api-version", "1.0");
                request.AddParameter("application/json", Json, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                Response = response.Content.ToString();


            }
            catch (Exception ex)
            {
            }
            return Response;

        }

        /// <summary>
        /// Opens a module for the user. After the token check, it combines BindData's progress
        /// times with GetTrainingData's slide count, done and pending topics, resume slide and the
        /// content of the slide to show. Failures reported by the body travel in the ErrorMessage
        /// of the TrainingStartResponse.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Starttraining")]
        public HttpResponseMessage Starttraining(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            TrainingStartResponse myresp = new TrainingStartResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region
                UserAuthentication dbhandler = new UserAuthentication();
                // A ModuleID of 0 or below skips all work and reports No Training Selected.
                if (myclass.ModuleID > 0)
                {
                    var testController = new TestController();
                    string ipAddres = testController.getIpAddress();

                    // The start is logged before the session check, so a rejected attempt still
                    // leaves a training-started entry.
                    dbhandler.InsertAgentLogs(myclass.Userid, "POS Training Started", "TRAINING STARTED ID:" + myclass.Userid, myclass.TrainingToken, ipAddres);
                    // A result of 1 means the token differs from the stored one, no stored row
                    // exists, or the lookup threw. 0 is the only passing value.
                    int s = CheckLoginSession(myclass.Userid, myclass.TrainingToken, ipAddres);
                    if (s == 1)
                    {
                        myresp.ErrorMessage = "Duplicate Session Detected";
                    }
                    else
                    {

                        // BindData returns a new response object that replaces myresp. Its
                        // ErrorMessage, such as No Active Training, is kept while the slide fields
                        // below are added on top.
                        myresp = BindData(myclass.Userid, myclass.ModuleID);
                        DataSet ds = new DataSet();
                        // Slide 0 is requested, and tables 0 to 4 of the result are read by
                        // position. The set must hold at least five tables, or an
                        // IndexOutOfRangeException ends the request.
                        ds = dbhandler.GetTrainingData(myclass.Userid, myclass.ModuleID, 0);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The slideno column of the first row is taken as the module's slide
                            // count and must parse as an integer.
                            myresp.TotalSlides = int.Parse(ds.Tables[0].Rows[0]["slideno"].ToString());
                            myresp.ModuleCode = ds.Tables[0].Rows[0]["ModuleCode"].ToString();
                        }
                        else
                            myresp.TotalSlides = 0;
                        // Done topics carry integer Hours and Mins text. A non-numeric value
                        // throws FormatException, which nothing in this method catches.
                        myresp.TopicsDone = new List<Topics>();
                        for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                        {
                            Topics mydataitem = new Topics();
                            mydataitem.Topicname = ds.Tables[1].Rows[i]["topicname"].ToString();
                            mydataitem.Hours = int.Parse(ds.Tables[1].Rows[i]["Hours"].ToString());
                            mydataitem.Mins = int.Parse(ds.Tables[1].Rows[i]["Mins"].ToString());
                            myresp.TopicsDone.Add(mydataitem);

                        }
                        // Pending topics carry only a name, so their hours and minutes are set to
                        // zero.
                        myresp.TopicsPending = new List<Topics>();
                        for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                        {
                            Topics mydataitem = new Topics();
                            mydataitem.Topicname = ds.Tables[2].Rows[i]["PendingTopicName"].ToString();
                            mydataitem.Hours = 0;
                            mydataitem.Mins = 0;
                            myresp.TopicsPending.Add(mydataitem);

                        }
                        // The user resumes at the last slide viewed. Both fields start at 1 when
                        // there is no history.
                        if (ds.Tables[3].Rows.Count > 0)
                        {
                            myresp.LastSlideViewed = int.Parse(ds.Tables[3].Rows[0]["LastSlideViewed"].ToString());
                            myresp.SlideNumber = int.Parse(ds.Tables[3].Rows[0]["LastSlideViewed"].ToString());

                        }

                        else
                        {
                            myresp.LastSlideViewed = 1;
                            myresp.SlideNumber = 1;
                        }
                        if (ds.Tables[4].Rows.Count > 0)
                        {
                            bool isvideo = false;
                            // bool.TryParse accepts only True or False, in any case, so a column
                            // value of 1 leaves isvideo false and the slide is treated as an
                            // image. A bit column prints as True or False and parses as intended.
                            bool.TryParse(ds.Tables[4].Rows[0]["Isvideo"].ToString(), out isvideo);
                            if (isvideo)
                            {
                                myresp.Slide_Base64string = "";
                                myresp.Video_Path = ds.Tables[4].Rows[0]["SlidePath"].ToString();
                            }
                            else
                            {
                                byte[] images = null;
                                // A null SlideData prints as an empty string, so the image is then
                                // read from the file at SlidePath. A byte[] value prints as its
                                // type name, which is non-empty, so the stored bytes are used.
                                if (ds.Tables[4].Rows[0]["SlideData"].ToString().Length == 0)
                                {
                                    images = File.ReadAllBytes(ds.Tables[4].Rows[0]["SlidePath"].ToString());
                                }
                                else
                                    images = (byte[])ds.Tables[4].Rows[0]["SlideData"];
                                // Images go back inline as Base64 with an empty video path. Videos
                                // go back as a path with an empty Base64 string.
                                myresp.Slide_Base64string = Convert.ToBase64String(images);
                                myresp.Video_Path = "";

                            }
                            // If table 4 has no row, IsVideo, the Base64 string and the video path
                            // keep their defaults.
                            myresp.IsVideo = isvideo;

                        }
                    }

                }
                else
                {
                    myresp.ErrorMessage = "No Training Selected";
                }
                #endregion

            }
            else
            {
                myresp.ErrorMessage = "Invalid User/Session Expired";
            }
            return Request.CreateResponse(HttpStatusCode.Created, myresp);
        }

        /// <summary>
        /// Returns 0 only when a stored row exists and its TrainingToken equals Token exactly. A
        /// mismatch is logged with both tokens and returns 1, as do a missing row and any
        /// exception. Starttraining and BindSlides treat every non-zero result as a duplicate
        /// session.
        /// </summary>
        protected int CheckLoginSession(string Userid, string Token, string IP)
        {
            try
            {
                int success = 0;
                DataTable dt1 = new DataTable();
                dt1.Reset();
                UserAuthentication dbhandler = new UserAuthentication();
                dt1 = dbhandler.GetOTP(Userid);
                if (dt1.Rows.Count > 0)
                {
                    if (Token != dt1.Rows[0]["TrainingToken"].ToString())
                    {
                        dbhandler.InsertAgentLogs(Userid, "Duplicate Session Detected : " + Token + " And " + dt1.Rows[0]["TrainingToken"].ToString() + " For POS Training", "DUPLICATE SESSION", Token, IP);
                        success = 1;
                    }
                }
                else
                    success = 1;

                return success;
            }
            catch (Exception ex)
            {
                return 1;
            }
        }

        /// <summary>
        /// Builds the progress part of a TrainingStartResponse from the first row of
        /// GetTrainingStatus for the module. Completed time comes from HoursDone and MinutesDone,
        /// and pending time from duration minus that, both as hh:mm:00 strings. Any exception, such
        /// as a missing column or a non-numeric value, is caught and reported as Some Error Occured
        /// in the returned object.
        /// </summary>
        protected TrainingStartResponse BindData(string Userid, int Moduleid)
        {
            TrainingStartResponse myresp = new TrainingStartResponse();
            try
            {
                DataSet dsUser = new DataSet();
                UserAuthentication dbhandler = new UserAuthentication();
                dsUser = dbhandler.GetTrainingStatus(Userid, Moduleid);
                DataTable dt = new DataTable();
                dt = dsUser.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // ModuleID is set before the parsing below, so it can appear in a response
                    // that ends with the error message.
                    myresp.ModuleID =Moduleid.ToString();
                    int TotalDuration = 0;
                    int hrs = 0;
                    int mins = 0;
                    int sec = 0;
                    int hrsrem = 0;
                    int minrem = 0;
                    hrs = int.Parse(dt.Rows[0]["HoursDone"].ToString());
                    mins = int.Parse(dt.Rows[0]["MinutesDone"].ToString());
                    sec = int.Parse(dt.Rows[0]["SecondsDone"].ToString());
                    TotalDuration = int.Parse(dt.Rows[0]["duration"].ToString());
                    // With some hours done, one more hour is taken off and the minutes are counted
                    // back from 60. Example: duration 15 with 3 hours 20 minutes done gives 11
                    // hours 40 minutes pending, shown as 11:40:00, and completed 03:20:00. With no
                    // whole hour done, all duration hours remain and pending minutes are 0, so 45
                    // minutes done shows pending 15:00:00 and completed 00:45:00.
                    if(hrs>0)
                    {
                        hrsrem = TotalDuration - hrs - 1;
                        minrem = 60 - mins;
                    }
                    else
                    {
                        hrsrem = TotalDuration - hrs ;
                        minrem = 0;
                    }
                    string cmptime;
                    string remtime;
                    // Values below 10 get a leading zero to fill two digits. Larger hour counts
                    // print in full, so 120 hours shows as 120:00:00. The last field is always 00.
                    if (hrsrem > 9)
                    {
                        if (minrem > 9)
                        {
                            remtime = hrsrem.ToString() + ":" + minrem.ToString() + ":00";
                        }
                        else
                        {
                            remtime = hrsrem.ToString() + ":0" + minrem.ToString() + ":00";
                        }
                    }
                    else
                    {
                        if (minrem > 9)
                        {
                            remtime = "0" + hrsrem.ToString() + ":" + minrem.ToString() + ":00";
                        }
                        else
                        {
                            remtime = "0" + hrsrem.ToString() + ":0" + minrem.ToString() + ":00";
                        }
                    }

                    if (hrs > 9)
                    {
                        if (mins > 9)
                        {
                            cmptime = hrs.ToString() + ":" + mins.ToString() + ":00";
                        }
                        else
                        {
                            cmptime = hrs.ToString() + ":0" + mins.ToString() + ":00";
                        }
                    }
                    else
                    {
                        if (mins > 9)
                        {
                            cmptime = "0" + hrs.ToString() + ":" + mins.ToString() + ":00";
                        }
                        else
                        {
                            cmptime = "0" + hrs.ToString() + ":0" + mins.ToString() + ":00";
                        }
                    }

                    // TotalDuration is the raw duration text with Hrs appended, for example 15
                    // Hrs.
                    myresp.TotalDuration = dt.Rows[0]["duration"].ToString() + " Hrs";
                    myresp.CompletedTime = cmptime;
                    myresp.PendingTime = remtime;
                    myresp.ModuleName = dt.Rows[0]["modulename"].ToString();
                    myresp.ErrorMessage = "";

                }
                else
                {
                    myresp.ErrorMessage = "No Active Training";
                }


            }
            catch (Exception ex)
            {
                myresp.ErrorMessage = "Some Error Occured";
            }

            return myresp;

        }

        /// <summary>
        /// Moves to another slide of a module. After the token check, it computes the target slide
        /// from SlideNumber and InputType and returns that slide's content and progress as
        /// Starttraining does. It also logs time spent on the slide the client posted.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/BindSlides")]
        public HttpResponseMessage BindSlides(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            TrainingStartResponse myresp = new TrainingStartResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                #region
                UserAuthentication dbhandler = new UserAuthentication();
                // A ModuleID of 0 or below skips all work and reports No Training Selected.
                if (myclass.ModuleID > 0)
                {
                    var testController = new TestController();
                    string ipAddres = testController.getIpAddress();

                    int s = CheckLoginSession(myclass.Userid, myclass.TrainingToken, ipAddres);
                    if (s == 1)
                    {
                        myresp.ErrorMessage = "Duplicate Session Detected";
                    }
                    else
                    {

                        myresp = BindData(myclass.Userid, myclass.ModuleID);
                        int slideno;
                        slideno = myclass.SlideNumber;
                        // NEXT and PREV, in any case, move one slide, and any other InputType
                        // requests SlideNumber itself. No bounds are applied here, so PREV from
                        // slide 1 asks for slide 0. A null InputType throws
                        // NullReferenceException.
                        if (myclass.InputType.ToUpper() == "NEXT")
                            slideno = slideno + 1;
                        else if (myclass.InputType.ToUpper() == "PREV")
                            slideno = slideno - 1;
                        DataSet ds = new DataSet();
                        ds = dbhandler.GetTrainingData(myclass.Userid, myclass.ModuleID, slideno);
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            myresp.TotalSlides = int.Parse(ds.Tables[0].Rows[0]["slideno"].ToString());
                            myresp.ModuleCode = ds.Tables[0].Rows[0]["ModuleCode"].ToString();
                        }
                        else
                            myresp.TotalSlides = 0;
                        // SlideNumber reports the slide actually requested, while LastSlideViewed
                        // comes from stored history.
                        myresp.SlideNumber = slideno;
                        myresp.TopicsDone = new List<Topics>();
                        for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
                        {
                            Topics mydataitem = new Topics();
                            mydataitem.Topicname = ds.Tables[1].Rows[i]["topicname"].ToString();
                            mydataitem.Hours = int.Parse(ds.Tables[1].Rows[i]["Hours"].ToString());
                            mydataitem.Mins = int.Parse(ds.Tables[1].Rows[i]["Mins"].ToString());
                            myresp.TopicsDone.Add(mydataitem);

                        }
                        myresp.TopicsPending = new List<Topics>();
                        for (int i = 0; i < ds.Tables[2].Rows.Count; i++)
                        {
                            Topics mydataitem = new Topics();
                            mydataitem.Topicname = ds.Tables[2].Rows[i]["PendingTopicName"].ToString();
                            mydataitem.Hours = 0;
                            mydataitem.Mins = 0;
                            myresp.TopicsPending.Add(mydataitem);

                        }
                        if (ds.Tables[3].Rows.Count > 0)
                            myresp.LastSlideViewed = int.Parse(ds.Tables[3].Rows[0]["LastSlideViewed"].ToString());
                        else
                            myresp.LastSlideViewed = 1;
                        if (ds.Tables[4].Rows.Count > 0)
                        {
                            bool isvideo = false;
                            bool.TryParse(ds.Tables[4].Rows[0]["Isvideo"].ToString(), out isvideo);
                            if (isvideo)
                            {
                                myresp.Slide_Base64string = "";
                                myresp.Video_Path = ds.Tables[4].Rows[0]["SlidePath"].ToString();
                            }
                            else
                            {
                                byte[] images = null;
                                if (ds.Tables[4].Rows[0]["SlideData"].ToString().Length == 0)
                                {
                                    images = File.ReadAllBytes(ds.Tables[4].Rows[0]["SlidePath"].ToString());
                                }
                                else
                                    images = (byte[])ds.Tables[4].Rows[0]["SlideData"];
                                myresp.Slide_Base64string = Convert.ToBase64String(images);
                                myresp.Video_Path = "";

                            }
                            myresp.IsVideo = isvideo;
                            // The log uses the posted SlideNumber, taken before the NEXT or PREV
                            // step, along with the client-sent Min and Seconds. It is written only
                            // when table 4 returned slide content.
                            string slidenum = myclass.SlideNumber.ToString();
                            string moduleidnum = myclass.ModuleID.ToString();
                            InsertTrainingLog(slidenum, moduleidnum, ipAddres, myclass.Min, myclass.Seconds, myclass.Userid, myclass.TrainingToken);
                        }
                    }

                }
                else
                {
                    myresp.ErrorMessage = "No Training Selected";
                }
                #endregion

            }
            else
            {
                myresp.ErrorMessage = "Invalid User/Session Expired";
            }
            return Request.CreateResponse(HttpStatusCode.Created, myresp);
        }

        /// <summary>
        /// Adds a POS_TrainingsLogs row for a slide view, first looking up the topic name for the
        /// module and slide. An unmatched slide logs an empty topic name. Every exception is
        /// swallowed, so a logging failure never changes the slide response.
        /// </summary>
        protected void InsertTrainingLog(string slideno, string ModuleID, string ipaddress, string Min, string Sec, string Userid, string Token) {
            try
            {
                string sql;
                string topicname="";
                // The lookup query is built by concatenation, with single quotes doubled, which is
                // how SQL writes a quote inside a string literal.
                sql = "select * from POS_TrainingModuleTopics where moduleid='"+ ModuleID.Replace("'", "''") + "' and slideno='"+ slideno.Replace("'", "''") + "'";
                DataTable dt = new DataTable();
                dt.Reset();
                UserAuthentication dbhandler = new UserAuthentication();
                string connectionString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                dt = dbhandler.GetDataFromQuery(sql, connectionString, "");
                if (dt.Rows.Count > 0)
                {
                    topicname = dt.Rows[0]["TopicName"].ToString();
                }
                sql = "insert into POS_TrainingsLogs(Userid,ModuleID,TopicName,StartTime,CreationTime,SlideNo,SessionKey,IPAddress,hours,min,sec) values(@Userid,@ModuleID,@TopicName,@StartTime,@CreationTime,@SlideNo,@SessionKey,@IPAddress,@hours,@min,@sec)";

                // StartTime and CreationTime both get the server's local time as yyyy-MM-dd
                // HH:mm:ss. hours is fixed at 0, and min and sec are the client's values as sent.
                dbhandler.InserPosTraininglog(sql, Userid, ModuleID, topicname, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), slideno, Token, ipaddress, "0",Min,Sec);
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Exam

        /// <summary>
        /// Returns the raw DataSet from GetExamList, passing empty exam and module codes where
        /// StartExam and BindQuestion pass the posted ones. The client receives every table the set
        /// contains.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetExamList")]
        public HttpResponseMessage GetExamList(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication myuser = new UserAuthentication();
                DataSet ds = new DataSet();
                ds = myuser.GetExamList(myclass.Userid, "", "");

                return Request.CreateResponse(HttpStatusCode.Created, ds);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Starts or resumes an exam. It reads the exam row, issues and stores a new 12-character
        /// token and checks it with CheckLoginSession_exam. On success it logs the start, calls
        /// insertExamQuestions and returns question 1 with any answer already saved. The token is
        /// returned as Examtoken for BindQuestion to receive back as ExamToken.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/StartExam")]
        public HttpResponseMessage StartExam(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            ExamResponse myresp = new ExamResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string examcode = "";
                string modulecode = "";
                examcode = myclass.ExamRefCode;
                modulecode = myclass.ModuleCode;
                int totalQuestions = 0;
                DataSet ds = new DataSet();
                UserAuthentication myuser = new UserAuthentication();
                ds = myuser.GetExamList(myclass.Userid, myclass.ExamRefCode, myclass.ModuleCode);
                if (ds.Tables[0].Rows.Count > 0)
                    int.TryParse(ds.Tables[0].Rows[0]["TotalQuestions"].ToString(), out totalQuestions);
                const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
                var token = new string(Enumerable.Repeat(chars, 12)
                  .Select(s => s[GetSecureRandom(0, s.Length)]).ToArray());
                // The token is stored before the exam row is checked, so it is replaced even when
                // the lookup finds no exam and the response is Error.
                myuser.UpdateTrainingToken(myclass.Userid, token.ToString());
                DataTable dt = new DataTable();
                dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    // DateTime.Parse uses the server culture, so the examdate text must be in a
                    // form that culture accepts. It is then normalised to yyyy-MM-dd.
                    string examdate = DateTime.Parse(dt.Rows[0]["examdate"].ToString()).ToString("yyyy-MM-dd");

                    var testController = new TestController();
                    string ipAddres = testController.getIpAddress();
                    // The check receives the token just generated and the end time text from the
                    // exam row.
                    int s = CheckLoginSession_exam(myclass.Userid, token, ipAddres, myclass.ExamRefCode, dt.Rows[0]["Endtime"].ToString());
                    // Timing and question-count fields are filled before the status is tested, so
                    // they reach the client even alongside an error message.
                    myresp.Duration = dt.Rows[0]["duration"].ToString();
                    myresp.EndTime = dt.Rows[0]["EndTime"].ToString();
                    myresp.StartTime = dt.Rows[0]["ExamTime"].ToString();
                    myresp.TotalQuestion = dt.Rows[0]["totalQuestions"].ToString();
                    myresp.Examtoken = token;
                    if (s==0)
                    {
                        myuser.InsertExamAgentLogs(myclass.Userid,  myclass.ExamRefCode + " Exam Started", "EXAM STARTED", token, ipAddres);
                        // Runs only on a passing check, with the count from the exam row, or 0 if
                        // it did not parse.
                        myuser.insertExamQuestions(myclass.Userid, examdate, modulecode, examcode, totalQuestions);

                        myresp.ErrorMessage = "";

                        DataTable dt1 = new DataTable();
                        dt1 = myuser.BindQuestions(modulecode, "1", myclass.Userid);
                        if (dt1.Rows.Count > 0)

                        {
                          
                            string selectedanswer = "";
                            DataTable dt2=new DataTable();
                            // The saved answer for this question number in this exam is returned,
                            // so a resumed exam shows the earlier choice. With no saved row, it is
                            // empty.
                            dt2 = myuser.GetSelectedAnswer(dt1.Rows[0]["sno"].ToString(), examcode, myclass.Userid);
                            if (dt2.Rows.Count > 0)
                                selectedanswer = dt2.Rows[0]["AnswerSelected"].ToString();
                            myresp.QuestionID = dt1.Rows[0]["Recnumber"].ToString();
                            myresp.QuestionNumber = dt1.Rows[0]["sno"].ToString();
                            myresp.QuestionText = dt1.Rows[0]["Question"].ToString();
                            myresp.QuestionType = dt1.Rows[0]["QuestionType"].ToString();
                            myresp.OptionA = dt1.Rows[0]["optionA"].ToString();
                            myresp.OptionB = dt1.Rows[0]["optionB"].ToString();
                            myresp.OptionC = dt1.Rows[0]["optionC"].ToString();
                            myresp.OptionD = dt1.Rows[0]["optionD"].ToString();
                            myresp.SelectedAnswer = selectedanswer;


                        }


                    }
                    else
                    {
                        // Status codes from CheckLoginSession_exam: 1 means an empty token, 2 a
                        // token mismatch, 3 no staff row, 4 end time reached, and 5 an exception
                        // during the check.
                        if (s == 1)
                            myresp.ErrorMessage = "Session Expired";
                        else if (s == 2)
                            myresp.ErrorMessage = "Duplicate Session Detected";
                        else if (s == 3)
                            myresp.ErrorMessage = "No Session Found";
                        else if (s == 4)
                            myresp.ErrorMessage = "Exam Completed";
                        else if (s == 5)
                            myresp.ErrorMessage = "Some Error Occured";
                        else
                            myresp.ErrorMessage = "Some Error Occured";
                    }

                }
                else
                {
                    myresp.ErrorMessage = "Error";
                }

                return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
            else
            {
                myresp.ErrorMessage = "Invalid User/Session Expired";
                return Request.CreateResponse(HttpStatusCode.Created,myresp);
            }
        }

        /// <summary>
        /// Validates an exam session against the user's TrainingToken in the staff table and the
        /// exam's end time, returning 0 to pass or a code from 1 to 5. The token checks run first.
        /// The end-time test only turns a passing 0 into 4, so a token problem takes precedence
        /// over a finished exam.
        /// </summary>
        public int CheckLoginSession_exam(string Userid, string Token, string IP, string Examrefcode,string EndTime)
        {
            int success = 0;
            try
            {
                string sql;
                // Single quotes in Userid are doubled so they stay inside the SQL string literal.
                sql = "select TrainingToken as tokenno from staff where userid='" + Userid.Replace("'", "''") + "'";
                DataTable dt1 = new DataTable();
                dt1.Reset();
                UserAuthentication dbhandler = new UserAuthentication();
                string connectionString = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;
                dt1 = dbhandler.GetDataFromQuery(sql, connectionString, "");
                if (dt1.Rows.Count > 0)
                {
                    // An empty Token is reported as expired (1) before any comparison, so it is
                    // never counted as a duplicate.
                    if (Token == "")
                    {
                        dbhandler.InsertExamAgentLogs(Userid, "Session Expired For Exam", "SESSION EXPIRED", dt1.Rows[0]["tokenno"].ToString(), IP); success = 1;
                    }
                    else if (Token != dt1.Rows[0]["tokenno"].ToString())
                    {
                        // DataRow column lookup falls back to a case-insensitive match, so Tokenno
                        // and tokenno name the same column.
                        dbhandler.InsertExamAgentLogs(Userid, "Duplicate Session Detected : " + Token + " And " + dt1.Rows[0]["Tokenno"].ToString() + " For Exam " + Examrefcode, "DUPLICATE SESSION", Examrefcode, IP);

                        success = 2;
                    }
                }
                else
                {
                    dbhandler.InsertExamAgentLogs(Userid, "Session Expired For Exam", "SESSION EXPIRED", "NO SESSION", IP); success = 3;
                }

                // EndTime must start with hour and minute separated by a colon, and only today's
                // clock is compared, not the date. Example: 14:30:00 gives 14:30, and a passing
                // check at or after 14:30 becomes 4. Text like 2 PM, with no colon, or with
                // non-numeric parts throws and yields 5.
                string[] starttime = EndTime.Split(':');
                int endhr = int.Parse(starttime[0].ToString());
                int endmin = int.Parse(starttime[1].ToString());
                if (success == 0 && DateTime.Now.TimeOfDay >= new TimeSpan(endhr, endmin, 0))
                    success = 4;

            }
            catch (Exception ex)
            {
                success = 5;
            }

            return success;
        }

        /// <summary>
        /// Returns one exam question after the same session check as StartExam. It uses the
        /// ExamToken the client sends rather than issuing a new one.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/BindQuestion")]
        public HttpResponseMessage BindQuestion(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            ExamResponse myresp = new ExamResponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string examcode = "";
                string modulecode = "";
                examcode = myclass.ExamRefCode;
                modulecode = myclass.ModuleCode;
                DataSet ds = new DataSet();
                UserAuthentication myuser = new UserAuthentication();
                ds = myuser.GetExamList(myclass.Userid, myclass.ExamRefCode, myclass.ModuleCode);

                int qno = 0;
                // A missing or non-numeric QuestionNumber counts as 0, so NEXT then asks for
                // question 1. NEXT and PREV step by one, other InputType values fetch the posted
                // number itself, and no bounds are applied.
                int.TryParse(myclass.QuestionNumber, out qno);
                if (myclass.InputType.ToUpper() == "NEXT")
                    qno = qno + 1;
                else if (myclass.InputType.ToUpper() == "PREV")
                    qno = qno - 1;

                DataTable dt = new DataTable();
                dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    string examdate = DateTime.Parse(dt.Rows[0]["examdate"].ToString()).ToString("yyyy-MM-dd");

                    var testController = new TestController();
                    string ipAddres = testController.getIpAddress();
                    int s = CheckLoginSession_exam(myclass.Userid, myclass.ExamToken, ipAddres, myclass.ExamRefCode, dt.Rows[0]["Endtime"].ToString());
                    myresp.Duration = dt.Rows[0]["duration"].ToString();
                    myresp.EndTime = dt.Rows[0]["EndTime"].ToString();
                    myresp.StartTime = dt.Rows[0]["ExamTime"].ToString();
                    myresp.TotalQuestion = dt.Rows[0]["totalQuestions"].ToString();
                    if (s==0)
                    {
                        // Each view is logged with the computed question number before the
                        // question is fetched.
                        myuser.InsertExamAgentLogs(myclass.Userid, qno.ToString() + " View", "Question Viewed", myclass.ExamToken, ipAddres);

                        myresp.ErrorMessage = "";

                        DataTable dt1 = new DataTable();
                        dt1 = myuser.BindQuestions(modulecode, qno.ToString(), myclass.Userid);
                        // If no question matches the number, the response carries only the timing
                        // fields, with an empty ErrorMessage.
                        if (dt1.Rows.Count > 0)

                        {
                          
                            string selectedanswer = "";
                            DataTable dt2=new DataTable();
                            dt2 = myuser.GetSelectedAnswer(dt1.Rows[0]["sno"].ToString(), examcode, myclass.Userid);
                            if (dt2.Rows.Count > 0)
                                selectedanswer = dt2.Rows[0]["AnswerSelected"].ToString();
                            myresp.QuestionID = dt1.Rows[0]["Recnumber"].ToString();
                            myresp.QuestionNumber = dt1.Rows[0]["sno"].ToString();
                            myresp.QuestionText = dt1.Rows[0]["Question"].ToString();
                            // QuestionType is always reported as OBJECTIVE here, while StartExam
                            // passes the stored type.
                            myresp.QuestionType = "OBJECTIVE";
                            myresp.OptionA = dt1.Rows[0]["optionA"].ToString();
                            myresp.OptionB = dt1.Rows[0]["optionB"].ToString();
                            myresp.OptionC = dt1.Rows[0]["optionC"].ToString();
                            myresp.OptionD = dt1.Rows[0]["optionD"].ToString();
                            myresp.SelectedAnswer = selectedanswer;


                        }


                    }
                    else
                    {
                        if (s == 1)
                            myresp.ErrorMessage = "Session Expired";
                        else if (s == 2)
                            myresp.ErrorMessage = "Duplicate Session Detected";
                        else if (s == 3)
                            myresp.ErrorMessage = "No Session Found";
                        else if (s == 4)
                            myresp.ErrorMessage = "Exam Completed";
                        else if (s == 5)
                            myresp.ErrorMessage = "Some Error Occured";
                        else
                            myresp.ErrorMessage = "Some Error Occured";
                    }

                }
                else
                {
                    myresp.ErrorMessage = "Error";
                }

                return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
            else
            {
                myresp.ErrorMessage = "Invalid User/Session Expired";
                return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
        }


        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/FinishExam")]
        public HttpResponseMessage FinishExam(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            finishresponse myresp = new finishresponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                var testController = new TestController();
                string ipAddres = testController.getIpAddress();
                UserAuthentication myuser = new UserAuthentication();
                // Records completion through UserAuthentication.FinishExam, passing the caller IP
                // and exam code.
                myuser.FinishExam(myclass.Userid,ipAddres,myclass.ExamRefCode);

                myresp.Marksobtained = "20";
                myresp.Result = "Qualified";
                myresp.TrainingCertifcateURL = "https://portal.contoso.example/Files/training.jpg";
                myresp.ExamPassCertifcateURL = "https://portal.contoso.example/Files/exam.jpg";
            }
            else
                myresp.ErrorMessage = "Invalid User";
            return Request.CreateResponse(HttpStatusCode.Created, myresp);
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/AssignExam")]
        public HttpResponseMessage AssignExam(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            finishresponse myresp = new finishresponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {



            }
            else
                myresp.ErrorMessage = "Invalid User";
            return Request.CreateResponse(HttpStatusCode.Created,  "SUCCESS");
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/AuthenticateParty")]
        public HttpResponseMessage AuthenticateParty(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            finishresponse myresp = new finishresponse();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication dbhandler = new UserAuthentication();
                // Stores the posted Value for the user through UpdateAuth.
                dbhandler.UpdateAuth(myclass.Userid, myclass.Value);



            }
            else
                myresp.ErrorMessage = "Invalid User";
            return Request.CreateResponse(HttpStatusCode.Created, "SUCCESS");
        }

        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetAuthenticateParty")]
        public HttpResponseMessage GetAuthenticateParty(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            string status = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication dbhandler = new UserAuthentication();
                DataTable dt = new DataTable();
                dt.Reset();
                dt= dbhandler.GetAuthToken(myclass.Userid);
                // Reads AuthToken from the first row, so GetAuthToken must return at least one
                // row. An empty table throws IndexOutOfRangeException.
                status= dt.Rows[0]["AuthToken"].ToString();


            }
            else
                status = "Invalid User";
            return Request.CreateResponse(HttpStatusCode.Created, status);
        }
        /// <summary>
        /// Unlike the POST actions, this one takes Userid from the query string. On a mismatch the
        /// response is an empty DataTable rather than an error message, so the client sees no rows
        /// instead of an explanation.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpGet]
        [Route("api/CheckDigilockerDocs")]
        public HttpResponseMessage CheckDigilockerDocs(string Userid)
        {
            var identity = (ClaimsIdentity)User.Identity;
            DataTable dt = new DataTable();
            UserAuthentication dbhandler = new UserAuthentication();
            if (Userid.ToUpper() == identity.Name.ToString().ToUpper())
                dt = dbhandler.GetDigilockerDocstatus(Userid);
            return Request.CreateResponse(HttpStatusCode.Created, dt);

        }


        #endregion
    }
}
