/*
 * Fetches GST return data from a remote compliance API, saves each raw JSON reply as a text file
 * under the hosting path, and flattens the parsed reply into database rows through
 * UserAuthentication. A sandbox access token from GenerateToken drives the OTP request and the OTP
 * verification, and verification stores the GST session token that comes back. The report actions
 * read a stored token with GetGSTRTOKEN and send it on GET requests through GSTReportGetAPI.
 * Report loads call DisableGSTRReport for the return type, GSTIN and period before inserting rows,
 * and insert a "No Transaction" placeholder row when a section is absent. The e-invoice helpers
 * authenticate a taxpayer, register an invoice and look up a GSTIN with the same API key setting.
 */
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.GST;
using AdminPanelAPI.Models.GSTEinvoice;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    /// <summary>
    /// Web API controller whose routed actions all sit under api/Login and need one of the listed
    /// roles. The public methods without routes are helpers for those actions. Each action compares
    /// the posted Userid with the authenticated name before doing any work. Every reply, whether
    /// success or failure text, is sent with status 201 (Created), so callers must read the body to
    /// tell outcomes apart.
    /// </summary>
    public class GSTController : ApiController
    {
        /// <summary>
        /// Loads GSTR-2A for the posted GSTIN, month and year. This action only checks that a
        /// stored GST token exists; UpdateGSTR2 reads the token again itself and does the fetch and
        /// the inserts. On this path the body is the empty string held in result. UpdateGSTR2
        /// catches every exception, so a failed fetch or insert still produces that same empty 201
        /// reply.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetCompleteGST2A")]
        public HttpResponseMessage GetCompleteGST2A(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            // Both sides are upper-cased, so the comparison ignores case. A Userid that differs
            // from the signed-in name gets the session message, and no data is loaded. A null
            // Userid throws NullReferenceException here before any work is done.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                // GetGRTOKEN is not what is called here: GetGSTRTOKEN returns a table and only the
                // GSTToken column of its first row is read. If several rows come back, the first
                // one wins. No rows leaves GSTRToken empty, which selects the "Unable To Generate
                // Token" reply below.
                dtGSTRToken = obj1.GetGSTRTOKEN(myclass.GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                if (GSTRToken.Length > 0)
                {
                    // Month and Year are passed separately, but UpdateGSTR2 builds its URL and
                    // file name from myclass.Year and myclass.Month. The two sets of values are
                    // the same fields here, so they agree.
                    UpdateGSTR2(myclass.GstNum, myclass.Month, myclass.Year, myclass);
                    return Request.CreateResponse(HttpStatusCode.Created, result);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, "Unable To Generate Token");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Asks the GST API to send an OTP for the posted GSTIN and panel username. The body is
        /// whatever GenerateOTPGST returns: the raw API reply, "Unable To Generate Token", or the
        /// text of an exception.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GenerateGstOTP")]
        public HttpResponseMessage GenerateGstOTP(gstoptclassreq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // GSTPanelID is sent to the API as the username field of the OTP request.
                string result = GenerateOTPGST(myclass.GstNum, myclass.GSTPanelID);
                return Request.CreateResponse(HttpStatusCode.Created, result);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }
        /// <summary>
        /// Runs the same OTP request as GenerateGstOTP, but without the identity comparison and
        /// without an HTTP response. The token record and the reply file that GenerateOTPGST
        /// produces are still written.
        /// </summary>
        public void GenerateGstOTP_v2(gstoptclassreq myclass)
        {
            string result = GenerateOTPGST(myclass.GstNum, myclass.GSTPanelID);
        }

        /// <summary>
        /// Gets a fresh sandbox access token and records it with update_getsandboxtoken against the
        /// GSTIN and panel ID. It then posts {gstin, username} to GSTBaseURL + "otp" through
        /// GSTAuth. The raw reply is written to OTP_&lt;PanelID&gt;.txt in the SandBox folder and
        /// returned. Any exception is turned into its ToString text and returned as an ordinary
        /// string. This covers a missing app setting, SandBoxPath rejecting the name and a failed
        /// file write.
        /// </summary>
        public string GenerateOTPGST(string GSTNum, string PanelID)
        {
            try
            {
                string result = "";
                string Token = "";
                Token = GenerateToken();
                UserAuthentication obj = new UserAuthentication();
                // This call runs before the length check, so it also receives the empty string
                // that GenerateToken returns on failure.
                obj.update_getsandboxtoken(GSTNum, PanelID, Token);
                if (Token.Length > 0)
                {
                    string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                    string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                    string URL = "";
                    // The segment is appended with no slash of its own, so GSTBaseURL must end
                    // with "/" for the result to read ".../otp".
                    URL = BaseURL + "otp";
                    GSTOTP_Req req = new GSTOTP_Req();
                    req.gstin = GSTNum;
                    req.username = PanelID;
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                    result = GSTAuth(Token, APIKey, URL, json);
                    // HostingPath must end with a separator, because "AdminPanelAPI\SandBox\" is
                    // appended directly. A PanelID that resolves outside the folder, such as one
                    // containing "..\", makes SandBoxPath throw, and that exception is returned as
                    // text below.
                    string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "OTP_" + PanelID + ".txt");

                    // WriteAllText creates the file or replaces it, so each OTP request overwrites
                    // the previous reply for the same panel ID. If the SandBox folder does not
                    // exist, the write throws DirectoryNotFoundException.
                    File.WriteAllText(filename, result);
                    return result;
                }
                else
                    return "Unable To Generate Token";
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, becomes the return value, and
                // GenerateGstOTP sends it as the response body.
                return ex.ToString();
            }
        }

        /// <summary>
        /// Verifies the OTP the user received after GenerateGstOTP and returns the raw API reply.
        /// When the reply carries data, the access token in it is stored for the GSTIN, panel ID
        /// and user.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/VerifyGstOTP")]
        public HttpResponseMessage VerifyGstOTP(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string result = "";
                // Userid is passed on so that InsertGSTToken receives it along with the GSTIN and
                // panel ID.
                result = VerifyOTPForGST(myclass.GstNum, myclass.GSTPanelID, myclass.OTP, myclass.Userid);
                return Request.CreateResponse(HttpStatusCode.Created, result);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }
        /// <summary>
        /// Runs verification for the Userid carried inside the request object, with no comparison
        /// against a signed-in identity.
        /// </summary>
        public string VerifyOTPForGST_v2(gstoptclassreq myclass)
        {
            string result = VerifyOTPForGST(myclass.GstNum, myclass.GSTPanelID, myclass.OTP, myclass.Userid);
            return result;
        }
        /// <summary>
        /// Posts the same {gstin, username} body as the OTP request to "otp/verify?otp=" plus the
        /// OTP, writes the reply to OTPVERIFY_&lt;panel&gt;.txt and returns it. When the parsed
        /// reply has data, data.access_token is saved through InsertGSTToken. Unlike GenerateOTPGST
        /// this method has no try/catch. A parse, file or database failure therefore propagates to
        /// the calling action or to the caller of VerifyOTPForGST_v2.
        /// </summary>
        public string VerifyOTPForGST(string GstNum, string GSTPanelID, string OTP, string Userid)
        {
            string result = "";
            string Token = "";
            UserAuthentication obj = new UserAuthentication();
            // A new sandbox token is requested for verification; the one GenerateOTPGST recorded
            // is not reused.
            Token = GenerateToken();
            if (Token.Length > 0)
            {
                string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                string URL = "";
                // The OTP travels in the query string, while the GSTIN and username go in the JSON
                // body.
                URL = BaseURL + "otp/verify?otp=" + OTP;
                GSTOTP_Req req = new GSTOTP_Req();
                req.gstin = GstNum;
                req.username = GSTPanelID;
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                result = GSTAuth(Token, APIKey, URL, json);
                Gst_Otp_Verify_Resp gstOTPVerify = new Gst_Otp_Verify_Resp();
                // Only data.access_token is read from the parsed reply. The rest of the reply is
                // kept only in the returned string and the file.
                gstOTPVerify = JsonConvert.DeserializeObject<Gst_Otp_Verify_Resp>(result);
                string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "OTPVERIFY_" + GSTPanelID + ".txt");
                File.WriteAllText(filename, result);
                // When data is absent, nothing is stored, but the raw reply is still written to
                // disk and returned, so the caller sees the API's own message.
                if (gstOTPVerify.data == null) { }
                else
                {
                    obj.InsertGSTToken(GstNum, GSTPanelID, gstOTPVerify.data.access_token, Userid);
                }
                return result;
            }
            else
                return "Unable To Generate Token";

        }

        /// <summary>
        /// Sends an authenticated POST with the given JSON body and returns the response text. The
        /// token goes into the Authorization header exactly as passed, with no scheme prefix. Any
        /// exception yields the empty string, so callers cannot tell a transport failure from an
        /// empty reply body.
        /// </summary>
        public string GSTAuth(string Token, string ApiKey, string URL, string Json)
        {
            string message = "";
            try
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this assignment sets
                // the allowed TLS versions for every later outgoing connection in the app domain.
                // Each HTTP helper here repeats the same assignment before its own request.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", ApiKey);
                request.AddHeader("x-api-version", "1.0");
                request.AddHeader("x-source", "primary");
                // The JSON string is sent as the raw request body with content type
                // application/json.
                request.AddParameter("application/json", Json, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                // Content holds the body text whatever the HTTP status. Error replies from the API
                // therefore come back here exactly like successes and are told apart only when
                // callers parse them.
                message = response.Content.ToString();
            }
            catch (Exception ex)
            {
            }
            return message;
        }
        /// <summary>
        /// Gets a sandbox access token by posting the SANDBOXAPIKEY and SANDBOXSECRETKEY values as
        /// headers to SANDBOXURL with no body, and returns the access_token field. Every failure
        /// returns the empty string, which is why callers test Token.Length before use. Failures
        /// include a missing setting, a network error, a non-JSON reply and a reply without
        /// access_token. A new token is requested on every call and nothing is cached.
        /// </summary>
        public string GenerateToken()
        {
            TokenRespSandbox obj = new TokenRespSandbox();
            try
            {
                string APIKEY = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                string SecretKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXSECRETKEY"].ToString();
                string URL = System.Configuration.ConfigurationManager.AppSettings["SANDBOXURL"].ToString();
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", APIKEY);
                request.AddHeader("x-api-secret", SecretKey);
                request.AddHeader("x-api-version", "1.0");
                IRestResponse response = client.Execute(request);
                // If access_token is null, ToString throws and the catch returns the empty string,
                // the same result as a failed request.
                obj = JsonConvert.DeserializeObject<TokenRespSandbox>(response.Content.ToString());
                return obj.access_token.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Sends the same request as GenerateToken, to the same SANDBOXURL with the same key and
        /// secret. It returns the access token, or the empty string on any failure.
        /// </summary>
        public string GenerateTokenUAT()
        {
            TokenRespSandbox obj = new TokenRespSandbox();
            try
            {
                string APIKEY = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                string SecretKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXSECRETKEY"].ToString();
                string URL = System.Configuration.ConfigurationManager.AppSettings["SANDBOXURL"].ToString();
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", APIKEY);
                request.AddHeader("x-api-secret", SecretKey);
                request.AddHeader("x-api-version", "1.0");
                IRestResponse response = client.Execute(request);
                obj = JsonConvert.DeserializeObject<TokenRespSandbox>(response.Content.ToString());
                return obj.access_token.ToString();
            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Fetches the GSTR-3B return for the posted month and year with the stored GST token and
        /// saves the raw reply as GSTR3_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. It then
        /// rebuilds the report rows and returns the raw reply as the body. When the reply has a
        /// ret_period, that period is disabled first. Rows are then inserted for sections 3.1(a) to
        /// 3.1(e), each ITC entry, the ITC net, interest and late fee, and four rows per tax
        /// payment line. There is no try/catch, so any exception ends the request.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetGSTR3")]
        public HttpResponseMessage GetGSTR3(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                dtGSTRToken = obj1.GetGSTRTOKEN(myclass.GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                if (GSTRToken.Length > 0)
                {
                    UserAuthentication obj = new UserAuthentication();
                    string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                    string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                    string URL = "";
                    // The URL uses the month exactly as posted, without padding, while Period
                    // below is padded. The GSTIN is not part of this path.
                    URL = BaseURL + "gstrs/gstr-3b/" + myclass.Year + "/" + myclass.Month;
                    result = GSTReportGetAPI(URL, APIKey, GSTRToken);
                    string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR3_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
                    System.IO.File.WriteAllText(filename, result);
                    GSTR_3B_Response response = new GSTR_3B_Response();
                    // Parsing happens after the file write, so the raw reply stays on disk even
                    // when deserialization or the inserts fail.
                    response = JsonConvert.DeserializeObject<GSTR_3B_Response>(result);
                    // Period is built as month digits followed by the year: a one-character month
                    // gets a leading zero. For example, Month "3" becomes "03" followed by Year,
                    // while "11" is used as is. Period only labels the No Transaction rows, which
                    // lack an API ret_period.
                    string Period = "";
                    if (myclass.Month.Length == 1)
                        Period = "0" + myclass.Month + myclass.Year;
                    else
                        Period = myclass.Month + myclass.Year;
                    // When the outer data object is absent, nothing is inserted and
                    // DisableGSTRReport is not called, so earlier rows stay as they were.
                    if (response.data == null) { }
                    else
                    {
                        // When the inner data or its ret_period is missing, one No Transaction row
                        // is inserted under the request-built Period and gstin. DisableGSTRReport
                        // is not called first in that case.
                        if (response.data.data != null)
                        {
                            if (response.data.data.ret_period != null)
                            {
                                // The disable call runs for the GSTR-3B type, GSTIN and reply
                                // period before any insert. If an insert below throws, the disable
                                // has already happened and only the rows written so far exist.
                                obj.DisableGSTRReport("GSTR-3B", myclass.GstNum, response.data.data.ret_period.ToString());
                                // Section rows pass taxable value, then camt, samt, iamt and
                                // csamt, then the user, three "0" values and the period. The last
                                // two slots hold the ledger id and transaction type on payment
                                // rows; here they are empty.
                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Outward taxable supplies (other than zero rated, nil rated and exempted)", "3.1(a)",
                            response.data.data.sup_details.osup_det.txval.ToString(), response.data.data.sup_details.osup_det.camt.ToString(),
                            response.data.data.sup_details.osup_det.samt.ToString(), response.data.data.sup_details.osup_det.iamt.ToString(),
                            response.data.data.sup_details.osup_det.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Outward taxable supplies (zero rated)", "3.1(b)", response.data.data.sup_details.osup_zero.txval.ToString(),
                            response.data.data.sup_details.osup_zero.camt.ToString(), response.data.data.sup_details.osup_zero.samt.ToString(),
                            response.data.data.sup_details.osup_zero.iamt.ToString(), response.data.data.sup_details.osup_zero.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Other outward supplies (nil rated, exempted)", "3.1(c)", response.data.data.sup_details.osup_nil_exmp.txval.ToString(),
                            response.data.data.sup_details.osup_nil_exmp.camt.ToString(), response.data.data.sup_details.osup_nil_exmp.samt.ToString(),
                            response.data.data.sup_details.osup_nil_exmp.iamt.ToString(), response.data.data.sup_details.osup_nil_exmp.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Inward supplies (liable to reverse charge)", "3.1(d)", response.data.data.sup_details.isup_rev.txval.ToString(),
                            response.data.data.sup_details.isup_rev.camt.ToString(), response.data.data.sup_details.isup_rev.samt.ToString(),
                            response.data.data.sup_details.isup_rev.iamt.ToString(), response.data.data.sup_details.isup_rev.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Non-GST outward supplies", "3.1(e)", response.data.data.sup_details.osup_nongst.txval.ToString(),
                            response.data.data.sup_details.osup_nongst.camt.ToString(), response.data.data.sup_details.osup_nongst.samt.ToString(),
                            response.data.data.sup_details.osup_nongst.iamt.ToString(), response.data.data.sup_details.osup_nongst.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");


                                // One row per eligible-ITC entry, labelled by its ty code, with
                                // "0" passed in the taxable-value slot.
                                foreach (var txitem in response.data.data.itc_elg.itc_avl)
                                {
                                    obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "ITC Available", txitem.ty, "0",
                                txitem.camt.ToString(), txitem.samt.ToString(),
                                txitem.iamt.ToString(), txitem.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");
                                }

                                foreach (var txitem in response.data.data.itc_elg.itc_rev)
                                {
                                    obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "ITC Reversed", txitem.ty, "0",
                                txitem.camt.ToString(), txitem.samt.ToString(),
                                txitem.iamt.ToString(), txitem.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");
                                }


                                // A single net ITC row labelled "Net" follows the available and
                                // reversed lists and precedes the ineligible list.
                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "ITC Net", "Net", "0",
                                response.data.data.itc_elg.itc_net.camt.ToString(), response.data.data.itc_elg.itc_net.samt.ToString(),
                                response.data.data.itc_elg.itc_net.iamt.ToString(), response.data.data.itc_elg.itc_net.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                foreach (var txitem in response.data.data.itc_elg.itc_inelg)
                                {
                                    obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "ITC InEligible", txitem.ty, "0",
                                txitem.camt.ToString(), txitem.samt.ToString(),
                                txitem.iamt.ToString(), txitem.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");
                                }

                                // Interest details can be absent. In that case the 5.1(a) row is
                                // still written with every amount "0", so the report always has an
                                // interest row.
                                if (response.data.data.intr_ltfee.intr_details == null)
                                    obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "Interest and Late Fee", "5.1(a) Interest Paid", "0",
                                "0", "0", "0",
                                "0", myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");
                                else
                                    obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                "Interest and Late Fee", "5.1(a) Interest Paid", "0",
                                response.data.data.intr_ltfee.intr_details.camt.ToString(), response.data.data.intr_ltfee.intr_details.samt.ToString(),
                                response.data.data.intr_ltfee.intr_details.iamt.ToString(), response.data.data.intr_ltfee.intr_details.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                // The late-fee row reads ltfee_details directly, with no null
                                // branch like the interest row above has.
                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                            "Interest and Late Fee", "5.1(b) Late Fee", "0",
                            response.data.data.intr_ltfee.ltfee_details.camt.ToString(), response.data.data.intr_ltfee.ltfee_details.samt.ToString(),
                            response.data.data.intr_ltfee.ltfee_details.iamt.ToString(), response.data.data.intr_ltfee.ltfee_details.csamt.ToString(), myclass.Userid, "0", "0", "0", response.data.data.ret_period.ToString(), "", "");

                                // When there are no tax payment lines, no payment rows are written
                                // and the method moves on to the reply.
                                if (response.data.data.tx_pmt.tx_py == null) { }
                                else
                                {
                                    // Each payment line produces four rows: IGST, CGST, SGST and
                                    // CESS. Cash figures come from the first pdcash entry whose
                                    // liab_ldg_id and trans_typ both match the line. ITC figures
                                    // come from pditc only when its own liab_ldg_id and trans_typ
                                    // match. Any figure that is not found stays "0".
                                    foreach (var txPy in response.data.data.tx_pmt.tx_py)
                                    {
                                        // The variables are declared inside the loop, so every
                                        // line starts from "0" and nothing found for an earlier
                                        // line carries over.
                                        string ipd = "0", i_intrpd = "0", i_lfeepd = "0";
                                        string cpd = "0", c_intrpd = "0", c_lfeepd = "0";
                                        string spd = "0", s_intrpd = "0", s_lfeepd = "0";
                                        string cspd = "0", cs_intrpd = "0", cs_lfeepd = "0";
                                        // The liability and ITC-paid figures stay "0" unless pditc
                                        // matches this line below.
                                        string iamt = "0", camt = "0", samt = "0", i_pdi = "0", i_pdc = "0", i_pds = "0", c_pdi = "0", c_pdc = "0", c_pds = "0", s_pdi = "0", s_pdc = "0", s_pds = "0", cs_pdcs = "0";
                                        foreach (var PdcTax in response.data.data.tx_pmt.pdcash)
                                        {
                                            // break keeps the first match, so a later pdcash entry
                                            // with the same ledger id and transaction type is
                                            // ignored.
                                            if (PdcTax.liab_ldg_id == txPy.liab_ldg_id && PdcTax.trans_typ == txPy.trans_typ)
                                            {
                                                ipd = PdcTax.ipd.ToString();
                                                i_intrpd = PdcTax.i_intrpd.ToString();
                                                i_lfeepd = PdcTax.i_lfeepd.ToString();
                                                cpd = PdcTax.cpd.ToString();
                                                c_intrpd = PdcTax.c_intrpd.ToString();
                                                c_lfeepd = PdcTax.c_lfeepd.ToString();
                                                spd = PdcTax.spd.ToString();
                                                s_intrpd = PdcTax.s_intrpd.ToString();
                                                s_lfeepd = PdcTax.s_lfeepd.ToString();
                                                cspd = PdcTax.cspd.ToString();
                                                cs_intrpd = PdcTax.cs_intrpd.ToString();
                                                cs_lfeepd = PdcTax.cs_lfeepd.ToString();
                                                break;
                                            }
                                        }

                                        // pditc is a single object compared against every line, so
                                        // all lines with that ledger id and transaction type pick
                                        // up the same ITC figures. The liability amounts set here
                                        // are copied from section 3.1(a) osup_det, not from the
                                        // payment line. c_pds and s_pdc are fixed at "0".
                                        if (response.data.data.tx_pmt.pditc.trans_typ == txPy.trans_typ && response.data.data.tx_pmt.pditc.liab_ldg_id == txPy.liab_ldg_id)
                                        {
                                            cs_pdcs = response.data.data.tx_pmt.pditc.cs_pdcs.ToString();
                                            iamt = response.data.data.sup_details.osup_det.iamt.ToString();
                                            i_pdi = response.data.data.tx_pmt.pditc.i_pdi.ToString();
                                            i_pdc = response.data.data.tx_pmt.pditc.i_pdc.ToString();
                                            i_pds = response.data.data.tx_pmt.pditc.i_pds.ToString();

                                            camt = response.data.data.sup_details.osup_det.camt.ToString();
                                            c_pdi = response.data.data.tx_pmt.pditc.c_pdi.ToString();
                                            c_pdc = response.data.data.tx_pmt.pditc.c_pdc.ToString();
                                            c_pds = "0";

                                            samt = response.data.data.sup_details.osup_det.samt.ToString();
                                            s_pdi = response.data.data.tx_pmt.pditc.s_pdi.ToString();
                                            s_pdc = "0";
                                            s_pds = response.data.data.tx_pmt.pditc.s_pds.ToString();
                                        }

                                        // Payment rows use a different slot order from the section
                                        // rows. The IGST row passes iamt, i_pdc, i_pds, i_pdi and
                                        // cs_pdcs, then the user, then ipd, i_intrpd and i_lfeepd,
                                        // the period, and the line's ledger id and transaction
                                        // type. So the same report columns hold different figures
                                        // depending on the row kind.
                                        obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                        "Payment of Tax " + txPy.tran_desc, "IGST PAID", iamt,
                                        i_pdc, i_pds,
                                        i_pdi, cs_pdcs, myclass.Userid, ipd, i_intrpd, i_lfeepd, response.data.data.ret_period, txPy.liab_ldg_id.ToString(), txPy.trans_typ.ToString());

                                        obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                        "Payment of Tax " + txPy.tran_desc, "CGST PAID", camt,
                                        c_pdc, c_pds,
                                        c_pdi, cs_pdcs, myclass.Userid, cpd, c_intrpd, c_lfeepd, response.data.data.ret_period, txPy.liab_ldg_id.ToString(), txPy.trans_typ.ToString());

                                        obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                        "Payment of Tax " + txPy.tran_desc, "SGST PAID", samt,
                                        s_pdc, s_pds,
                                        s_pdi, cs_pdcs, myclass.Userid, spd, s_intrpd, s_lfeepd, response.data.data.ret_period, txPy.liab_ldg_id.ToString(), txPy.trans_typ.ToString());

                                        // The cess row repeats cs_pdcs in all five amount slots,
                                        // followed by the cash cess, cess interest and cess late
                                        // fee.
                                        obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin,
                                        "Payment of Tax " + txPy.tran_desc, "CESS PAID", cs_pdcs,
                                        cs_pdcs, cs_pdcs,
                                        cs_pdcs, cs_pdcs, myclass.Userid, cspd, cs_intrpd, cs_lfeepd, response.data.data.ret_period, txPy.liab_ldg_id.ToString(), txPy.trans_typ.ToString());
                                    }
                                }
                            }
                            else
                                obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                            "No Transaction", "No Transaction", "0", "0", "0", "0", "0",
                        myclass.Userid, "0", "0", "0", Period, "", "");
                        }
                        else
                            obj.InsertGSTR3_Report(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                            "No Transaction", "No Transaction", "0", "0", "0", "0", "0",
                        myclass.Userid, "0", "0", "0", Period, "", "");
                    }
                    // The raw API text is returned whether or not any rows were written.
                    return Request.CreateResponse(HttpStatusCode.Created, result);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, "Unable To Generate Token");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// GET counterpart of GSTAuth. It sends the GST token in the Authorization header with the
        /// API key and version headers and returns the body text. On any exception it returns the
        /// empty string.
        /// </summary>
        public string GSTReportGetAPI(string URL, string APIkey, string Token)
        {
            string Message = "";
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", APIkey);
                request.AddHeader("x-api-version", "1.0");
                IRestResponse response = client.Execute(request);
                Message = response.Content.ToString();
            }
            catch (Exception ex)
            {
                Message = "";
            }
            return Message;
        }

        /// <summary>
        /// Returns the absolute path of fileName inside folder, or throws ArgumentException when
        /// that path would fall outside the folder. The comparison ignores case.
        /// </summary>
        private static string SandBoxPath(string folder, string fileName)
        {
            // Backslashes become the platform separator, and GetFullPath collapses "." and ".."
            // segments. Because folder ends with a separator, baseDir keeps it, so a sibling such
            // as "SandBox2\x.txt" does not match the prefix.
            string baseDir = Path.GetFullPath(folder.Replace('\\', Path.DirectorySeparatorChar));
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
            // "..\x.txt" resolves into the parent folder and fails this test. A rooted fileName
            // replaces baseDir in Path.Combine and fails it too.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.");
            return fullPath;
        }

        /// <summary>
        /// Fetches the GSTR-1 summary with the stored GST token and writes
        /// GSTR1A_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. When data is present, it disables
        /// the GSTR-1 rows for the reply's ret_period. It then inserts one summary row per section
        /// and one detail row per counterparty in that section. The raw reply is the body.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetGSTR1Summary")]
        public HttpResponseMessage GetGSTR1Summary(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                dtGSTRToken = obj1.GetGSTRTOKEN(myclass.GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                if (GSTRToken.Length > 0)
                {
                    string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                    string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                    string URL = "";
                    // This URL puts the GSTIN right after the base; GetGSTR3 and the UpdateGSTR1
                    // loaders omit it.
                    URL = BaseURL + myclass.GstNum + "/gstrs/gstr-1/" + myclass.Year + "/" + myclass.Month;
                    result = GSTReportGetAPI(URL, APIKey, GSTRToken);
                    string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR1A_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
                    // Savegstr1Summary writes to the same file name, so whichever runs last leaves
                    // its reply on disk.
                    System.IO.File.WriteAllText(filename, result);
                    UserAuthentication obj = new UserAuthentication();
                    GSTR1_SummaryResp response = new GSTR1_SummaryResp();
                    response = JsonConvert.DeserializeObject<GSTR1_SummaryResp>(result);
                    // When there is no data, nothing is disabled or inserted.
                    if (response.data == null) { }
                    else
                    {
                        // The period here comes from the reply, while UpdateGSTR1 disables by a
                        // period built from the request. Both paths use the "GSTR-1" type.
                        obj.DisableGSTRReport("GSTR-1", myclass.GstNum, response.data.ret_period);
                        foreach (var item in response.data.sec_sum)
                        {
                            obj.InsertGSTR_1_Summary(response.transaction_id, response.timestamp.ToString(), response.data.ret_period, response.data.gstin,
                                response.data.chksum, item.ttl_igst.ToString(), item.sec_nm, item.ttl_cgst.ToString(), item.ttl_cess.ToString(),
                                item.ttl_tax.ToString(), item.ttl_val.ToString(), item.chksum, item.ttl_rec.ToString(), item.ttl_sgst.ToString(),
                            item.ttl_doc_issued.ToString(), item.net_doc_issued.ToString(), item.ttl_doc_cancelled.ToString(), item.ttl_nilsup_amt.ToString(),
                            item.ttl_expt_amt.ToString(), item.ttl_ngsup_amt.ToString());
                            // A null cpty_sum skips the detail rows. Each detail row carries its
                            // parent sec_nm as the last argument.
                            if (item.cpty_sum != null)
                            {
                                foreach (var item1 in item.cpty_sum)
                                {
                                    obj.InsertGSTR_1_DetailsSummary(response.transaction_id, response.timestamp.ToString(), response.data.ret_period, response.data.gstin,
                                response.data.chksum, item1.ttl_igst.ToString(), item1.ttl_cgst.ToString(), item1.ctin, item1.ttl_cess.ToString(),
                                item1.ttl_tax.ToString(), item1.ttl_val.ToString(), item1.chksum, item1.ttl_rec.ToString(), item1.ttl_sgst.ToString(),
                            "1", "", item.sec_nm);
                                }
                            }
                        }
                    }
                    return Request.CreateResponse(HttpStatusCode.Created, result);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, "Unable To Generate Token");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Refreshes all GSTR-1 data for the posted period through UpdateGSTR1 and replies "Done".
        /// UpdateGSTR1 rethrows, so an exception from the B2B, CDNR or B2BA loaders escapes this
        /// action instead of producing "Done".
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GSTGSTR1")]
        public HttpResponseMessage GSTGSTR1(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                dtGSTRToken = obj1.GetGSTRTOKEN(myclass.GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                if (GSTRToken.Length > 0)
                {
                    // The GSTIN, Month and Year arguments are the same fields of myclass, which
                    // keeps the period UpdateGSTR1 disables in step with the URLs the loaders use.
                    UpdateGSTR1(myclass.GstNum, myclass.Month, myclass.Year, myclass);
                    return Request.CreateResponse(HttpStatusCode.Created, "Done");
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, "Unable To Generate Token");
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User/Session Expired");
            }
        }

        /// <summary>
        /// Disables the GSTR-1 rows for the request period, then runs four loaders in a fixed
        /// order: B2B, CDNR, B2BA and the summary. Each loader makes its own GET with the same
        /// token and key and writes its own reply file. The catch only rethrows. An exception from
        /// an earlier loader therefore stops the later ones after the disable has already run.
        /// </summary>
        public void UpdateGSTR1(string GstNum, string Month, string Year, CommonCls myclass)
        {
            try
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                dtGSTRToken = obj1.GetGSTRTOKEN(GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                // Without a stored token the method returns quietly, with nothing disabled or
                // written.
                if (GSTRToken.Length > 0)
                {
                    UserAuthentication obj = new UserAuthentication();
                    string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                    string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                    string URL = "";
                    string Period = "";
                    // Same padding as elsewhere: Month "3" gives "03" followed by Year. This keeps
                    // the disabled period identical to the Period each loader builds for its rows.
                    if (Month.Length == 1)
                        Period = "0" + Month + Year;
                    else
                        Period = Month + Year;
                    obj.DisableGSTRReport("GSTR-1", GstNum, Period);
                    // The B2B URL uses the Month and Year parameters, while the following URLs use
                    // myclass.Year and myclass.Month. GSTGSTR1 passes the same values for both.
                    URL = BaseURL + "gstrs/gstr-1/b2b/" + Year + "/" + Month;
                    Savegstr1b2b(myclass, GSTRToken, APIKey, URL);

                    URL = BaseURL + "gstrs/gstr-1/cdnr/" + myclass.Year + "/" + myclass.Month;
                    Savegstr1cdnr(myclass, GSTRToken, APIKey, URL);

                    URL = BaseURL + "gstrs/gstr-1/b2ba/" + myclass.Year + "/" + myclass.Month;
                    Savegstr1amended(myclass, GSTRToken, APIKey, URL);

                    // The summary comes from the GSTR-1 root path for the period. Savegstr1Summary
                    // does not disable anything itself and relies on the disable above.
                    URL = BaseURL + "gstrs/gstr-1/" + myclass.Year + "/" + myclass.Month;
                    Savegstr1Summary(myclass, GSTRToken, APIKey, URL);

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches GSTR-2A for the period and writes
        /// GSTR2A_ALL_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. When the reply has no error
        /// object, it disables the GSTR-2A rows for the reply's fp and inserts rows from the b2b,
        /// b2ba, cdn and cdna lists, stored as B2B, B2B_A, CDN and CDN_A. A present list gives one
        /// row per item of each invoice or note. A null list gives one No Transaction row. Every
        /// exception is discarded by the outer catch.
        /// </summary>
        public void UpdateGSTR2(string GstNum, string Month, string Year, CommonCls myclass)
        {
            try
            {
                string result = "";
                string GSTRToken = "";
                DataTable dtGSTRToken = new DataTable();
                UserAuthentication obj1 = new UserAuthentication();
                dtGSTRToken = obj1.GetGSTRTOKEN(GstNum);
                if (dtGSTRToken.Rows.Count > 0)
                    GSTRToken = dtGSTRToken.Rows[0]["GSTToken"].ToString();
                if (GSTRToken.Length > 0)
                {

                    string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                    string APIKey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                    string URL = "";
                    URL = BaseURL + "gstrs/gstr-2a/" + myclass.Year + "/" + myclass.Month;
                    result = GSTReportGetAPI(URL, APIKey, GSTRToken);
                    string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR2A_ALL_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
                    // The file is written before parsing, so the raw reply stays available even
                    // when parsing or the inserts fail.
                    System.IO.File.WriteAllText(filename, result);
                    UserAuthentication obj = new UserAuthentication();
                    GSTR2A_Response response = new GSTR2A_Response();
                    response = JsonConvert.DeserializeObject<GSTR2A_Response>(result);
                    // An error object inside data.data selects the error path, where no rows are
                    // disabled or inserted. Only the message "API Authorization Failed", compared
                    // without case, leads to a further POST of {gstin, username} to the bare base
                    // URL with the stored token.
                    if (response.data.data.error != null)
                    {
                        string Errormessage = "";
                        if (response.data.data.error.message.ToUpper() == "API Authorization Failed".ToUpper())
                        {
                            string path2a = "";
                            path2a = BaseURL;
                            GSTOTP_Req req = new GSTOTP_Req();
                            req.gstin = myclass.GstNum;
                            req.username = myclass.GSTPanelID;
                            string json = Newtonsoft.Json.JsonConvert.SerializeObject(req).ToString();
                            string TokenResponse = GSTAuth(GSTRToken, APIKey, path2a, json);
                            GSTR2A_Response TokenResponseMessage = new GSTR2A_Response();
                            TokenResponseMessage = JsonConvert.DeserializeObject<GSTR2A_Response>(TokenResponse);
                        }
                    }
                    else
                    {
                        // Rows are disabled by the reply's fp, and the inserts below use that same
                        // fp as their period, so the disable and the inserts target the same
                        // period.
                        obj.DisableGSTRReport("GSTR-2A", myclass.GstNum, response.data.data.fp);
                        if (response.data.data != null)
                        {
                            // A null b2b list writes one placeholder row. It has "No Transaction"
                            // in the invoice-number slot, today's server date as dd-MM-yyyy in the
                            // date slot, and "0" in the amount slots.
                            if (response.data.data.b2b != null)
                            {
                                foreach (var item in response.data.data.b2b)
                                {
                                    foreach (var inv in item.inv)
                                    {
                                        foreach (var itm in inv.itms)
                                        {
                                            // One row per line item. It holds the supplier fields
                                            // cfs, ctin, fldtr1, cfs3b, flprdr1 and dtcancel, then
                                            // the invoice fields chksum, inum, idt, val, pos,
                                            // rchrg, inv_typ, diff_percent and oidt. Next come
                                            // itm.num, rt, txval, csamt, iamt, camt and samt. The
                                            // nine trailing slots are for note fields and stay
                                            // empty.
                                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B",
                                                item.cfs, item.ctin, item.fldtr1, item.cfs3b, item.flprdr1, item.dtcancel, inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                                                inv.pos, inv.rchrg, inv.inv_typ, inv.diff_percent.ToString(), inv.oidt, itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(), "", "", "", "", "", "", "", "", "");
                                        }
                                    }
                                }
                            }
                            else
                                obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B",
                                    "", "", "", "", "", "", "", "No Transaction", DateTime.Now.ToString("dd-MM-yyyy"), "0", "",
                                       "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                        }
                        else
                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B",
                               "", "", "", "", "", "", "", "No Transaction",
                               DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");

                        // Same pattern for the b2ba list, stored under section "B2B_A" with the
                        // same slot layout as B2B.
                        if (response.data.data != null)
                        {
                            if (response.data.data.b2ba != null)
                            {
                                foreach (var item in response.data.data.b2ba)
                                {
                                    foreach (var inv in item.inv)
                                    {
                                        foreach (var itm in inv.itms)
                                        {
                                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B_A", item.cfs, item.ctin,
                                                item.fldtr1, item.cfs3b, item.flprdr1, item.dtcancel, inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                                                inv.pos, inv.rchrg, inv.inv_typ, inv.diff_percent.ToString(), inv.oidt, itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(), "", "", "", "", "", "", "", "", "");
                                        }
                                    }
                                }
                            }
                            else
                                obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B_A",
                                    "", "", "", "", "", "", "", "No Transaction",
                               DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                        }
                        else
                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "B2B_A",
                                "", "", "", "", "", "", "", "No Transaction",
                                DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");

                        // Notes come from item.nt rather than item.inv. The original-date slot is
                        // empty. The nine trailing slots take ntty, nt_num, nt_dt, p_gst, cflag,
                        // updby, d_flag, ont_num and ont_dt.
                        if (response.data.data != null)
                        {
                            if (response.data.data.cdn != null)
                            {
                                foreach (var item in response.data.data.cdn)
                                {
                                    foreach (var inv in item.nt)
                                    {
                                        foreach (var itm in inv.itms)
                                        {
                                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN", item.cfs,
                                                item.ctin, item.fldtr1, item.cfs3b, item.flprdr1, item.dtcancel, inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                                                inv.pos, inv.rchrg, inv.inv_typ, inv.diff_percent.ToString(), "", itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(),
                                            inv.ntty, inv.nt_num, inv.nt_dt, inv.p_gst, inv.cflag, inv.updby, inv.d_flag, inv.ont_num, inv.ont_dt);
                                        }
                                    }
                                }
                            }
                            else
                                obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN",
                                    "", "", "", "", "", "", "", "No Transaction",
                                DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                        }
                        else
                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN",
                                "", "", "", "", "", "", "", "No Transaction",
                                DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");

                        // Amended notes from the cdna list, stored under "CDN_A" with the same
                        // note slots as CDN.
                        if (response.data.data != null)
                        {
                            if (response.data.data.cdna != null)
                            {
                                foreach (var item in response.data.data.cdna)
                                {
                                    foreach (var inv in item.nt)
                                    {
                                        foreach (var itm in inv.itms)
                                        {
                                            // CDN_A rows pass empty strings where CDN rows pass
                                            // fldtr1, cfs3b, flprdr1 and dtcancel.
                                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN_A",
                                             item.cfs, item.ctin, "", "",
                            "", "", inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                            inv.pos, inv.rchrg, inv.inv_typ, inv.diff_percent.ToString(), "", itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(),
                            inv.ntty, inv.nt_num, inv.nt_dt, inv.p_gst, inv.cflag, inv.updby, inv.d_flag, inv.ont_num, inv.ont_dt);
                                        }
                                    }
                                }
                            }
                            else
                                obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN_A",
                                    "", "", "", "", "", "", "", "No Transaction",
                                DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                        }
                        else
                            obj.InsertGSTR_2(response.transaction_id, response.timestamp.ToString(), response.data.data.gstin, response.data.data.fp, "GSTR-2A", "CDN_A",
                                "", "", "", "", "", "", "", "No Transaction",
                                DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");




                    }

                }
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// Fetches GSTR-1 B2B invoices from URL, writes
        /// GSTR1_B2B_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt, and inserts one GSTR-1 row per
        /// invoice line item under the request-built period. Rows carry myclass.GstNum, not a GSTIN
        /// from the reply. With no data nothing is written. With data but no inner data or no b2b
        /// list, one No Transaction row dated today is written. Exceptions pass up to UpdateGSTR1,
        /// which rethrows them.
        /// </summary>
        public void Savegstr1b2b(CommonCls myclass, string Token, string ApiKey, string URL)
        {
            string result = GSTReportGetAPI(URL, ApiKey, Token);
            string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR1_B2B_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
            // The reply is saved before parsing, so it remains on disk when the parse or the
            // inserts fail.
            System.IO.File.WriteAllText(filename, result);
            UserAuthentication obj = new UserAuthentication();
            GSTR_1_Response response = new GSTR_1_Response();
            response = JsonConvert.DeserializeObject<GSTR_1_Response>(result);
            if (response.data == null) { }
            else
            {
                string Period = "";
                // Period comes from the request, not the reply, and matches the period UpdateGSTR1
                // has just disabled. For example, Month "3" gives "03" followed by Year.
                if (myclass.Month.Length == 1)
                    Period = "0" + myclass.Month + myclass.Year;
                else
                    Period = myclass.Month + myclass.Year;
                if (response.data.data != null)
                {
                    if (response.data.data.b2b != null)
                    {
                        foreach (var item in response.data.data.b2b)
                        {
                            foreach (var inv in item.inv)
                            {
                                foreach (var itm in inv.itms)
                                {
                                    // The four supplier filing slots are passed empty here, unlike
                                    // the GSTR-2A rows. The nine trailing note slots stay empty as
                                    // well.
                                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum, Period, "GSTR-1", "B2B",
                                        item.cfs, item.ctin, "", "", "", "", inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                                        inv.pos, inv.rchrg, inv.inv_typ, inv.diff_percent.ToString(), inv.oidt, itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(), "", "", "", "", "", "", "", "", "");
                                }
                            }
                        }
                    }
                    else
                        obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "B2B", "", "", "", "", "", "", "", "No Transaction", DateTime.Now.ToString("dd-MM-yyyy"), "0", "",
                    "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                }
                else
                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "B2B", "", "", "", "", "", "", "", "No Transaction",
                    DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Same flow as Savegstr1b2b for the b2ba list, stored as section "B2BA" and saved to
        /// GSTR1_B2BA_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. The same no-data and
        /// placeholder rules apply.
        /// </summary>
        public void Savegstr1amended(CommonCls myclass, string Token, string ApiKey, string URL)
        {
            string result = GSTReportGetAPI(URL, ApiKey, Token);
            string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR1_B2BA_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
            System.IO.File.WriteAllText(filename, result);
            UserAuthentication obj = new UserAuthentication();
            GSTR_1_Response response = new GSTR_1_Response();
            response = JsonConvert.DeserializeObject<GSTR_1_Response>(result);
            if (response.data == null) { }
            else
            {
                string Period = "";
                if (myclass.Month.Length == 1)
                    Period = "0" + myclass.Month + myclass.Year;
                else
                    Period = myclass.Month + myclass.Year;
                if (response.data.data != null)
                {
                    if (response.data.data.b2ba != null)
                    {
                        foreach (var item in response.data.data.b2ba)
                        {
                            foreach (var inv in item.inv)
                            {
                                foreach (var itm in inv.itms)
                                {
                                    // diff_percent is passed as "0", and inv.oinum goes into the
                                    // second-to-last slot, which stays empty on B2B rows.
                                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum, Period, "GSTR-1", "B2BA",
                                        item.cfs, item.ctin, "", "", "", "", inv.chksum, inv.inum, inv.idt, inv.val.ToString(),
                                        inv.pos, inv.rchrg, inv.inv_typ, "0", inv.oidt, itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(), "", "", "", "", "", "", "", inv.oinum, "");
                                }
                            }
                        }
                    }
                    else
                        obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "B2BA", "", "", "", "", "", "", "", "No Transaction", DateTime.Now.ToString("dd-MM-yyyy"), "0", "",
                    "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                }
                else
                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "B2BA", "", "", "", "", "", "", "", "No Transaction",
                    DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Same flow as Savegstr1b2b for the cdnr list, stored as section "CDNR" and saved to
        /// GSTR1_CDNR_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. Each line item of each note
        /// becomes one row.
        /// </summary>
        public void Savegstr1cdnr(CommonCls myclass, string Token, string ApiKey, string URL)
        {
            string result = GSTReportGetAPI(URL, ApiKey, Token);
            string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR1_CDNR_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
            System.IO.File.WriteAllText(filename, result);
            UserAuthentication obj = new UserAuthentication();
            GSTR_1_Response response = new GSTR_1_Response();
            response = JsonConvert.DeserializeObject<GSTR_1_Response>(result);
            if (response.data == null) { }
            else
            {
                string Period = "";
                if (myclass.Month.Length == 1)
                    Period = "0" + myclass.Month + myclass.Year;
                else
                    Period = myclass.Month + myclass.Year;
                if (response.data.data != null)
                {
                    if (response.data.data.cdnr != null)
                    {
                        foreach (var item in response.data.data.cdnr)
                        {
                            foreach (var inv in item.nt)
                            {
                                foreach (var itm in inv.itms)
                                {
                                    // nt_num and nt_dt fill the slots that B2B rows use for inum
                                    // and idt. diff_percent is "0", the original-date slot is
                                    // empty, and the note slots stay empty.
                                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum, Period, "GSTR-1", "CDNR",
                                        item.cfs, item.ctin, "", "", "", "", inv.chksum, inv.nt_num, inv.nt_dt, inv.val.ToString(),
                                        inv.pos, inv.rchrg, inv.inv_typ, "0", "", itm.num.ToString(), itm.itm_det.rt.ToString(), itm.itm_det.txval.ToString(), itm.itm_det.csamt.ToString(), itm.itm_det.iamt.ToString(), itm.itm_det.camt.ToString(), itm.itm_det.samt.ToString(), "", "", "", "", "", "", "", "", "");
                                }
                            }
                        }
                    }
                    else
                        obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "CDNR", "", "", "", "", "", "", "", "No Transaction", DateTime.Now.ToString("dd-MM-yyyy"), "0", "",
                    "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
                }
                else
                    obj.InsertGSTR_1(response.transaction_id, response.timestamp.ToString(), myclass.GstNum,
                    Period, "GSTR-1", "CDNR", "", "", "", "", "", "", "", "No Transaction",
                    DateTime.Now.ToString("dd-MM-yyyy"), "0", "", "", "", "0", "", "0", "0", "0", "0", "0", "0", "0", "", "", "", "", "", "", "", "", "");
            }
        }

        /// <summary>
        /// Loads the GSTR-1 summary from URL into summary rows and counterparty detail rows, and
        /// writes the reply to GSTR1A_&lt;gstin&gt;_&lt;year&gt;_&lt;month&gt;.txt. It calls no
        /// disable itself. All exceptions are discarded, so a summary failure never reaches
        /// UpdateGSTR1 or GSTGSTR1.
        /// </summary>
        public void Savegstr1Summary(CommonCls myclass, string Token, string ApiKey, string URL)
        {
            try
            {
                string result = GSTReportGetAPI(URL, ApiKey, Token);
                string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\", "GSTR1A_" + myclass.GstNum + "_" + myclass.Year + "_" + myclass.Month + ".txt");
                System.IO.File.WriteAllText(filename, result);
                UserAuthentication obj = new UserAuthentication();
                GSTR1_SummaryResp response = new GSTR1_SummaryResp();
                response = JsonConvert.DeserializeObject<GSTR1_SummaryResp>(result);
                if (response.data == null) { }
                else
                {
                    foreach (var item in response.data.sec_sum)
                    {
                        // One summary row per section, carrying both the return-level chksum and
                        // the section's own chksum, plus document and supply totals.
                        obj.InsertGSTR_1_Summary(response.transaction_id, response.timestamp.ToString(), response.data.ret_period, response.data.gstin,
                            response.data.chksum, item.ttl_igst.ToString(), item.sec_nm, item.ttl_cgst.ToString(), item.ttl_cess.ToString(),
                            item.ttl_tax.ToString(), item.ttl_val.ToString(), item.chksum, item.ttl_rec.ToString(), item.ttl_sgst.ToString(),
                        item.ttl_doc_issued.ToString(), item.net_doc_issued.ToString(), item.ttl_doc_cancelled.ToString(), item.ttl_nilsup_amt.ToString(),
                        item.ttl_expt_amt.ToString(), item.ttl_ngsup_amt.ToString());
                        if (item.cpty_sum != null)
                        {
                            foreach (var item1 in item.cpty_sum)
                            {
                                // Detail rows pass "1" and "" in two fixed slots ahead of the
                                // parent sec_nm, the same as GetGSTR1Summary does.
                                obj.InsertGSTR_1_DetailsSummary(response.transaction_id, response.timestamp.ToString(), response.data.ret_period, response.data.gstin,
                            response.data.chksum, item1.ttl_igst.ToString(), item1.ttl_cgst.ToString(), item1.ctin, item1.ttl_cess.ToString(),
                            item1.ttl_tax.ToString(), item1.ttl_val.ToString(), item1.chksum, item1.ttl_rec.ToString(), item1.ttl_sgst.ToString(),
                        "1", "", item.sec_nm);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Authenticates a taxpayer for e-invoicing. It posts username, password and GSTIN as JSON
        /// to the authenticate path with force=true, using Token as the Authorization header. It
        /// returns data.access_token, or the text "Error" when the reply has no data. There is no
        /// try/catch, so network, file and parse failures throw to the caller.
        /// </summary>
        public string GenerateGSTEinvoiceToken(string Token, string username, string password, string gstno)
        {
            EinvGenTokenReq obj = new EinvGenTokenReq();
            obj.username = username;
            obj.password = password;
            obj.gstin = gstno;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(obj).ToString();
            string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTEinvoiceURL"].ToString();
            string apikey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
            // This base is the GSTEinvoiceURL setting, not GSTBaseURL, and the appended path
            // starts with "/".
            string URL = BaseURL + "/gst/compliance/e-invoice/tax-payer/authenticate?force=true";
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            var client = new RestClient(URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", Token);
            request.AddHeader("accept", "application/json");
            request.AddHeader("x-api-key", apikey);
            request.AddHeader("x-api-version", "1.0");
            request.AddHeader("x-source", "primary");
            request.AddParameter("application/json", json, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            string message = response.Content.ToString();
            // The path is a fixed file name built by plain concatenation, so each call overwrites
            // the previous reply whatever the GSTIN.
            string filename = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\gstno_token.txt";
            System.IO.File.WriteAllText(filename, message);
            EinvGenTokenResp gstOTPResponse = new EinvGenTokenResp();
            gstOTPResponse = JsonConvert.DeserializeObject<EinvGenTokenResp>(message);
            string jwtToken = "";
            // Failure is signalled by the text "Error", not by an empty string, so callers must
            // compare against that text.
            if (gstOTPResponse.data == null)
                jwtToken = "Error";
            else
                jwtToken = gstOTPResponse.data.access_token.ToString();
            return jwtToken;
        }
        /// <summary>
        /// Posts the caller's invoice JSON to the e-invoice invoice path and writes the raw reply
        /// to EinvoiceResponse\&lt;enqno&gt;.txt. It then stores the returned IRN, status, signed
        /// QR code, acknowledgement number and date, and signed invoice against billno and enqno.
        /// This request sends no x-api-version header. Every exception is discarded and nothing is
        /// returned, so callers cannot tell whether a record was stored.
        /// </summary>
        public void GenerateGSTEinvoiceIRN(string Token, string json, string enqno, string billno, string Userid)
        {
            try
            {

                string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTEinvoiceURL"].ToString();
                string apikey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                string URL = BaseURL + "/gst/compliance/e-invoice/tax-payer/invoice";
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", apikey);
                request.AddParameter("application/json", json, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string message = response.Content.ToString();
                // enqno becomes the file name, so the same enquiry number overwrites its earlier
                // reply. A value that resolves outside the EinvoiceResponse folder throws before
                // anything is stored.
                string filename = SandBoxPath(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\EinvoiceResponse\", enqno + ".txt");
                System.IO.File.WriteAllText(filename, message);
                EinvResp gstIRNResponse = new EinvResp();
                gstIRNResponse = JsonConvert.DeserializeObject<EinvResp>(message);
                UserAuthentication obj = new UserAuthentication();
                // Both the inner Data.Status and the outer data.Status are stored. A reply without
                // data or Data throws here, and the catch then leaves no record.
                obj.InsertEinvoiceData(billno, gstIRNResponse.data.Data.Irn.ToString(), gstIRNResponse.data.Data.Status,
                    gstIRNResponse.data.Data.SignedQRCode, gstIRNResponse.data.Data.AckNo.ToString(), gstIRNResponse.data.Data.AckDt, gstIRNResponse.data.Data.SignedInvoice,
                    gstIRNResponse.data.Status.ToString(), "DEMOUSER", Userid, enqno);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Looks up a GSTIN through the public search path, using a freshly generated sandbox
        /// token. On any exception it returns the empty GstSearchResp created at the start.
        /// </summary>
        public GstSearchResp GetGstData(string gstnumber)
        {
            GstSearchResp Message = new GstSearchResp();
            try
            {
                string Token = GenerateToken();
                string BaseURL = System.Configuration.ConfigurationManager.AppSettings["GSTBaseURL"].ToString();
                string apikey = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();
                string URL = BaseURL + "/gst/compliance/public/" + gstnumber;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                var client = new RestClient(URL);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", Token);
                request.AddHeader("accept", "application/json");
                request.AddHeader("x-api-key", apikey);
                request.AddHeader("x-api-version", "1.0");
                IRestResponse response = client.Execute(request);
                // The body is parsed as it arrives. A body that is not JSON throws, and the empty
                // result from the start is returned.
                Message = JsonConvert.DeserializeObject<GstSearchResp>(response.Content.ToString());
            }
            catch (Exception ex)
            {
            }
            return Message;
        }

        /// <summary>
        /// Performs only the identity comparison and replies 201 with an empty body whether or not
        /// the user matches.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/SaveGSTR1")]
        public HttpResponseMessage SaveGSTR1(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {

            }
            return Request.CreateResponse(HttpStatusCode.Created, "");
        }
    }
}
