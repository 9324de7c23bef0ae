/*
 * Sends WhatsApp messages to a call record's customer, refreshes agents' PAN details from two
 * verification services, and runs a condition routine over approval records. SendFormatWhatsapp
 * reads the customer's name and phone from the "outbound" database. It then posts either a text or
 * a base64 image to a gateway URL built from app settings, and logs the send on a background
 * thread. updatepan feeds each matching agent to Updatepandetails, which merges a name lookup and
 * a status lookup into response fields and an UPDATE on the agent table. testcond and CheckCond
 * build the same three field values, for every qualifying approval or for one APPID, and hand them
 * to Execcond.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

using System.Configuration;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Threading;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;
using System.Net.Http;
using System.Net;
using System.IO;
using RestSharp;
using RestSharp.Authenticators;
using System.Configuration;
using System.Net.Mail;
using System.Net;
using System.Web.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Web;
using System.Data;
using System.Configuration;
using Newtonsoft.Json;
using System.Net;
using AdminPanelAPI.Models.POS;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {




        /// <summary>
        /// Sends at most one WhatsApp message, chosen by EmailType, and always returns an empty
        /// string. recordid must match a call_data row: with no match, Rows[0] throws before
        /// anything is sent.
        /// </summary>
        protected string SendFormatWhatsapp(string recordid, string EmailType, string data, string Userid)
        {
            String connectionString = ConfigurationManager.ConnectionStrings["outbound"].ConnectionString;
            DataTable dt99 = new DataTable();
            dt99.Reset();
            using (SqlConnection objconn = new SqlConnection(connectionString))
            {

                // The record id is bound as a parameter, and only email, phone1 and cust_name are
                // fetched.
                using (SqlCommand sqlcmd = new SqlCommand("select email,phone1,cust_name from call_data where record_id=@record_id", objconn))
                {
                    sqlcmd.Parameters.AddWithValue("@record_id", recordid);
                    SqlDataAdapter dad = new SqlDataAdapter(sqlcmd);
                    dad.Fill(dt99);
                }

            }

            // The templated text is built for every call, but only the FOREX PROFILE branch sends
            // it.
            string message = "Dear " + dt99.Rows[0]["cust_name"].ToString() + " Thanks For Showing Interest in Veltaza Capital Service Pvt Ltd For Further Details Please Click on Below Link :- https://dravabex.example/1/" + recordid + ".html  ";

            string phonewhat = dt99.Rows[0]["phone1"].ToString();
            // A bare 10-digit number gets the country prefix, e.g. 9876543210 becomes
            // 919876543210. Any other length, including numbers that already carry the prefix, is
            // sent unchanged.
            if (phonewhat.Length == 10)
                phonewhat = "91" + phonewhat;
            // EmailType is upper-cased before the comparison, so any casing matches; a null
            // EmailType throws here.
            if (EmailType.ToUpper() == "FOREX PROFILE")
            {
                // ServicePointManager is process-wide, so this forces TLS 1.2 for every later
                // outbound connection in the application, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var whatsappregistred = ConfigurationManager.AppSettings["whatsappapi"];
                Models.Whatsappmessage whats = new Models.Whatsappmessage();
                whats.message = message;
                whats.phone = phonewhat;
                string somejson = Newtonsoft.Json.JsonConvert.SerializeObject(whats).ToString();
                // The endpoint is WascriptURL + "api/enviar-texto/" + the whatsappapi setting, so
                // WascriptURL must end with a slash.
                var client1 = new RestClient(System.Configuration.ConfigurationManager.AppSettings["WascriptURL"] + "api/enviar-texto/" + whatsappregistred + "");
                // RestSharp treats -1 as no timeout, so a stalled gateway blocks this request
                // thread indefinitely.
                client1.Timeout = -1;
                var request1 = new RestRequest(RestSharp.Method.POST);
                request1.AddHeader("accept", "application/json");
                request1.AddParameter("application/json", somejson, ParameterType.RequestBody);
                IRestResponse response = client1.Execute(request1);
                var jsonres = response.Content.ToString();
                TestController t = new TestController();

                string staffid = Userid;
                // The IP is read on the request thread and then captured by the closure, along
                // with staffid, remarks and recordid, before the logging thread starts.
                string ip1 = t.getIpAddress();
                string message1 = "";
                string remarks;
                // For example, "Whatsapp Sent FREEFLOW To919876543210"; no space is placed between
                // "To" and the number.
                remarks = message1 = "Whatsapp Sent " + EmailType + " To" + phonewhat;
                UserAuthentication ath = new UserAuthentication();
                // The log is written on a background thread so the HTTP reply is not held up.
                // Background threads do not keep the process alive, so a pending log entry can be
                // lost at shutdown.
                Thread nThreadq = new Thread(delegate () { ath.InsertIPReport(staffid, "WHATSAPP", ip1, remarks, recordid); });
                nThreadq.IsBackground = true;
                nThreadq.Start();
            }
            else if (EmailType.ToUpper() == "FREEFLOW")
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var whatsappregistred = ConfigurationManager.AppSettings["whatsappapi"];
                Models.Whatsappmessage whats = new Models.Whatsappmessage();
                // FREEFLOW sends the caller-supplied data verbatim instead of the template.
                whats.message = data;
                whats.phone = phonewhat;
                string somejson = Newtonsoft.Json.JsonConvert.SerializeObject(whats).ToString();
                var client1 = new RestClient(System.Configuration.ConfigurationManager.AppSettings["WascriptURL"] + "api/enviar-texto/" + whatsappregistred + "");
                client1.Timeout = -1;
                var request1 = new RestRequest(RestSharp.Method.POST);
                request1.AddHeader("accept", "application/json");
                request1.AddParameter("application/json", somejson, ParameterType.RequestBody);
                IRestResponse response = client1.Execute(request1);
                var jsonres = response.Content.ToString();
                TestController t = new TestController();
                string staffid = Userid;
                string ip1 = t.getIpAddress();
                string message1 = "";
                string remarks;
                remarks = message1 = "Whatsapp Sent " + EmailType + " To" + phonewhat;
                UserAuthentication ath = new UserAuthentication();
                Thread nThreadq = new Thread(delegate () { ath.InsertIPReport(staffid, "WHATSAPP", ip1, remarks, recordid); });
                nThreadq.IsBackground = true;
                nThreadq.Start();
            }
            else if (EmailType.ToUpper() == "FOREX Details".ToUpper())
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // The image is read from HostingPath on each call. If the file is missing,
                // File.ReadAllBytes throws and nothing is sent.
                byte[] imageArray = File.ReadAllBytes(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"Dravabex\assets\ForexProduct.jpg");
                string base64ImageRepresentation = Convert.ToBase64String(imageArray);
                var whatsappregistred = ConfigurationManager.AppSettings["whatsappapi"];
                Models.Whatsappmessageimg whats = new Models.Whatsappmessageimg();
                // The caption is a fixed string, and the image travels as base64 inside the JSON
                // body.
                whats.message = "VELTAZA CAPITAL SERVICES PVT LTD";
                whats.phone = phonewhat;
                whats.base64 = base64ImageRepresentation;
                string somejson = Newtonsoft.Json.JsonConvert.SerializeObject(whats).ToString();
                // Images use the enviar-imagem route rather than enviar-texto; the
                // registered-number suffix is the same.
                var client1 = new RestClient(System.Configuration.ConfigurationManager.AppSettings["WascriptURL"] + "api/enviar-imagem/" + whatsappregistred + "");
                client1.Timeout = -1;
                var request1 = new RestRequest(RestSharp.Method.POST);
                request1.AddHeader("accept", "application/json");
                request1.AddParameter("application/json", somejson, ParameterType.RequestBody);
                IRestResponse response = client1.Execute(request1);
                var jsonres = response.Content.ToString();
                TestController t = new TestController();
                string staffid = Userid;
                string ip1 = t.getIpAddress();
                string message1 = "";
                string remarks;
                remarks = message1 = "Whatsapp Sent " + EmailType + " To" + phonewhat;
                UserAuthentication ath = new UserAuthentication();
                Thread nThreadq = new Thread(delegate () { ath.InsertIPReport(staffid, "WHATSAPP", ip1, remarks, recordid); });
                nThreadq.IsBackground = true;
                nThreadq.Start();
            }

            // Any other EmailType falls through to here without sending or logging anything.
            string successmessagewhatsapp = "";
            return successmessagewhatsapp;
        }




        /// <summary>
        /// Re-verifies, one at a time, every agent whose PAN appears in testtable. The reply is
        /// always 201 "done", because Updatepandetails swallows its own errors and its result is
        /// discarded.
        /// </summary>
        [HttpGet]
        [Route("updatepan")]
        public HttpResponseMessage updatepan(Models.CommonCls myclass)

        {
            string resp = "";
            // Implicit join: an agent whose PAN matches several testtable rows is returned, and
            // re-verified, once per match.
            string MyQuery = "select agt.fname,agt.lname,agt.panNo from INSURANCE.dbo.agent agt,INSURANCE.dbo.testtable tt where tt.col1=agt.panNo";
            DataTable dt = new DataTable();
            UserAuthentication ath = new UserAuthentication();
            dt = ath.GetDataFromQuery(MyQuery, "", "");
            for (int k = 0; k < dt.Rows.Count; k++)
            {
                string fname = dt.Rows[k]["fname"].ToString();
                string lname = dt.Rows[k]["lname"].ToString();
                string panno = dt.Rows[k]["panNo"].ToString();
                Updatepandetails(panno, fname, lname);
            }
            return Request.CreateResponse(HttpStatusCode.Created, "done");
        }



        /// <summary>
        /// Combines a name lookup (CheckPan) with a status lookup (PanStatusURL) for one PAN.
        /// Fields are filled, and the agent row updated, only when the name lookup returns data.
        /// Otherwise resp comes back with fields left null. Any exception is caught, so resp can
        /// also come back partly filled.
        /// </summary>
        protected Models.DynamicPostResp Updatepandetails(string Panno = "", string fname = "", string lname = "")
        {
            Models.DynamicPostResp resp = new Models.DynamicPostResp();

            try
            {
                Models.CheckPanRequest aa = new Models.CheckPanRequest();
                aa.Fname = fname;
                aa.Mname = "";
                aa.Lname = lname;
                aa.Pannum = Panno;
                aa.IsUpdate = false;
                aa.IsRaw = true;
                var json1 = Newtonsoft.Json.JsonConvert.SerializeObject(aa).ToString();
                // Hitthirdpartyapi posts the serialized request to UtilityExampleURL +
                // "api/CommonFunctions/CheckPan", and the reply is read as PanRespRaw.
                var jsonret = Hitthirdpartyapi(json1, System.Configuration.ConfigurationManager.AppSettings["UtilityExampleURL"] + "api/CommonFunctions/CheckPan");
                Models.PanRespRaw  pr = new Models.PanRespRaw();
                pr = JsonConvert.DeserializeObject<Models.PanRespRaw>(jsonret);


                // If either setting is missing, ToString() throws, and the catch turns that into
                // an empty resp.
                string ConfigURL = System.Configuration.ConfigurationManager.AppSettings["PanStatusURL"].ToString();
                string CONFIGKEY = System.Configuration.ConfigurationManager.AppSettings["SANDBOXAPIKEY"].ToString();


                GSTController gcc = new GSTController();
                // The token from GSTController and the SANDBOXAPIKEY setting are both passed to
                // HItPanAPI together with the status request body.
                string token = gcc.GenerateToken();

                string Pan1 = Panno;

                PanStatusReq pdr = new PanStatusReq();
                pdr.consent = "Y";
                pdr.entity = "in.co.sandbox.tds.compliance.206ab_check.request";
                pdr.pan = Pan1;
                pdr.reason = "TDS Verify";
                json1 = Newtonsoft.Json.JsonConvert.SerializeObject(pdr).ToString();

                // The request body is written to a file named after the PAN, overwriting any
                // earlier file for the same PAN. The SandBox folder must already exist, or this
                // throws.
                File.WriteAllText(System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanelAPI\SandBox\PANVERIFYReq_" + Pan1 + ".txt", json1);

                POSController boc = new POSController();
                jsonret = boc.HItPanAPI(token, CONFIGKEY, ConfigURL, json1);

                PanStatusResp psdr = new PanStatusResp();
                psdr= JsonConvert.DeserializeObject<PanStatusResp>(jsonret);

                // Only the name lookup's data is checked. If the status lookup returns no data,
                // the first psdr.data access throws, leaving resp with the name fields already
                // added.
                if (pr.data != null)
                {
                    // The full name is split into a first word and the rest, e.g. "RAVI KUMAR
                    // SHARMA" gives fname "RAVI" and lname "KUMAR SHARMA". A single-word name
                    // replaces fname and keeps the lname passed in.
                    if (pr.data.full_name.Contains(" " ))
                    {
                        string[] kkk = pr.data.full_name.Split(' ');
                        fname = kkk[0].ToString();

                        lname = "";
                        for (int m = 1; m < kkk.Length; m++)
                            lname = lname + kkk[m].ToString() + " ";
                        lname = lname.Trim();


                    }
                    else
                        fname = pr.data.full_name;
                    // Fields are added in a fixed order: first name, surname, name on PAN, status,
                    // financial year, allotment date.
                    resp.fields = new List<Models.RespFields>();
                    Models.RespFields rf = new Models.RespFields();

                    rf.FieldID = "1623";
                    rf.FieldName = "FirstName";
                    rf.Value = fname;
                    rf.Visibility = true;
                    resp.fields.Add(rf);



                    rf = new Models.RespFields();
                    rf.FieldID = "1670";
                    rf.FieldName = "Surname";
                    rf.Visibility = true;
                    rf.Value = lname;
                    resp.fields.Add(rf);
                    rf = new Models.RespFields();
                    rf.FieldID = "2714";
                    rf.FieldName = "Name on Pan";
                    rf.Visibility = true;
                    rf.Value = pr.data.full_name;
                    resp.fields.Add(rf);
                    rf = new Models.RespFields();
                    rf.FieldID = "2715";
                    rf.FieldName = "PAN Status";
                    rf.Visibility = true;
                    rf.Value = psdr.data.pan_status;
                    resp.fields.Add(rf);
                    rf = new Models.RespFields();
                    rf.FieldID = "2716";
                    rf.FieldName = "Financial Year";
                    rf.Visibility = true;
                    rf.Value = psdr.data.financial_year;
                    resp.fields.Add(rf);
                    // The allotment date arrives as Unix milliseconds, e.g. 1000000000000 becomes
                    // 2001-09-09 in UTC; a value of 0 gives 1970-01-01.
                    long aa1 = psdr.data.pan_allotment_date;
                    DateTime dd1 = DateTimeOffset.FromUnixTimeMilliseconds(aa1).UtcDateTime;
                    rf = new Models.RespFields();
                    rf.FieldID = "2717";
                    rf.FieldName = "PAN Alotment Date";
                    rf.Visibility = true;
                    rf.Value = dd1.ToString("yyyy-MM-dd");
                    resp.fields.Add(rf);
                    // Single quotes in each value are doubled so it fits inside the SQL literals.
                    // The statement sets PanVerified=1 on every agent row carrying this PAN.
                    string MyQuery = "Update INSURANCE.dbo.agent set PanStatus='" + Convert.ToString(psdr.data.pan_status).Replace("'", "''") +
                        "',PanFinYear='" + Convert.ToString(psdr.data.financial_year).Replace("'", "''") + "',PanAlotDate='" + dd1.ToString("yyyy-MM-dd") + "'," +
                        "nameonpan='" + Convert.ToString(pr.data.full_name).Replace("'", "''") + "',PanVerified=1 where panNo='" + Convert.ToString(Pan1).Replace("'", "''") + "'";
                UserAuthentication ath = new UserAuthentication();

                // The built statement is handed to UpdateBillseries.
                ath.UpdateBillseries(MyQuery);
                }

            }
            catch (Exception ex)
            {
            }
            // Returns whatever fields were added before success or an exception.
            return resp;
        }



        /// <summary>
        /// Runs CheckCond with the query-string values and always answers 201 "done" if it does not
        /// throw.
        /// </summary>
        [HttpGet]
        [Route("testcond")]
        public HttpResponseMessage testcond(string APPID = "", string Period = "")

        {
            CheckCond(APPID, Period);
            return Request.CreateResponse(HttpStatusCode.Created, "done");
        }

        /// <summary>
        /// An empty APPID processes every qualifying approval, and a non-empty one processes only
        /// that approval with the given Period. Both paths send the same three field ids to
        /// Execcond under the same pair of ids.
        /// </summary>
        protected void CheckCond(string APPID = "", string Period = "")
        {
            if (APPID.Length == 0)
            {

                // Selects approvals due after the cut-off whose account_of contains "regd".
                string MyQuery = "select * from INSURANCE.dbo.approvals where due_date>@value and account_of like '%regd%'";
                DataTable dt = new DataTable();
                UserAuthentication ath = new UserAuthentication();
                // The cut-off value is passed as the argument after the query text; the third
                // argument is left empty.
                dt = ath.getdatafromquery(MyQuery, "2025-12-31", "");


                for (int k = 0; k < dt.Rows.Count; k++)
                {
                    string APPID1 = dt.Rows[k]["app_id"].ToString();

                    // The batch path uses one fixed name for every row, while the single path
                    // looks the name up from Products.
                    string AldevexName1 = "VELTAZA";
                    // period_frm is parsed with the current culture and normalised to yyyy-MM-dd.
                    // An empty or unparsable value throws, and no catch here stops it, so the loop
                    // ends and the request fails.
                    string Period1 = DateTime.Parse(dt.Rows[k]["period_frm"].ToString()).ToString("yyyy-MM-dd");
                    List<Models.PostedJson> Postedjson1 = new List<Models.PostedJson>();
                    Models.PostedJson obj1 = new Models.PostedJson();
                    obj1.FieldID = "1887";
                    obj1.FieldValue = APPID1;
                    Postedjson1.Add(obj1);
                    obj1 = new Models.PostedJson();
                    obj1.FieldID = "2685";
                    obj1.FieldValue = AldevexName1;
                    Postedjson1.Add(obj1);
                    obj1 = new Models.PostedJson();
                    obj1.FieldID = "1903";
                    obj1.FieldValue = Period1;
                    Postedjson1.Add(obj1);

                    // Execcond runs once per approval, in query order.
                    Execcond("334", "1951", Postedjson1);
                }
            }
            else
            {
                string AldevexName = "";
                // Returns one row per approval with this app_id. The subquery takes the first
                // matching product name for that approval's company.
                string MyQuery33 = "select (select top(1)aldevex_name from INSURANCE.dbo.Products where company_name=ap.account_of) as AldevexName From INSURANCE.dbo.approvals ap where app_id=@value";
                DataTable dt33 = new DataTable();
                dt33.Reset();
                UserAuthentication ath = new UserAuthentication();
                dt33 = ath.getdatafromquery(MyQuery33, APPID, "");

                // With no matching approval the name stays empty, and Execcond is still called.
                if (dt33.Rows.Count > 0)
                    AldevexName = dt33.Rows[0]["AldevexName"].ToString();

                string APPID11 = APPID;

                string AldevexName11 = AldevexName;
                // Period is required in this mode: an empty or unparsable value throws before
                // Execcond runs.
                string Period11 = DateTime.Parse(Period).ToString("yyyy-MM-dd");
                List<Models.PostedJson> Postedjson11 = new List<Models.PostedJson>();
                Models.PostedJson obj11 = new Models.PostedJson();
                obj11.FieldID = "1887";
                obj11.FieldValue = APPID11;
                Postedjson11.Add(obj11);
                obj11 = new Models.PostedJson();
                obj11.FieldID = "2685";
                obj11.FieldValue = AldevexName11;
                Postedjson11.Add(obj11);
                obj11 = new Models.PostedJson();
                obj11.FieldID = "1903";
                obj11.FieldValue = Period11;
                Postedjson11.Add(obj11);
                // Same ids and field layout as the batch path, built from the caller's APPID and
                // Period.
                Execcond("334", "1951", Postedjson11);

            }
        }
    }

}
