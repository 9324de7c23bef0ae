/*
 * Exposes four POST endpoints that drive an agent's dialer session through the dialer's
 * agc/api.php HTTP interface: pause or resume, dial a lead, dial manually, and hang up. Each
 * action checks that the Userid in the body matches the signed-in name, ignoring case. It then
 * looks up the agent's dialer user through UserAuthentication.getleaddata and builds a
 * query-string URL on the ViciDialURL app setting. It posts that URL with RestSharp and returns
 * the dialer's reply text as the body. The only state the actions share is the process-wide
 * ServicePointManager.SecurityProtocol, which each one sets before its calls.
 */
using AdminPanelAPI.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.Http;
namespace AdminPanelAPI.Controllers
{
    public class ViciDialerController : ApiController
    {
        /// <summary>
        /// Authorize splits Roles on commas, so a caller holding any one listed role passes; a name
        /// listed twice has no further effect.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Setstatus")]
        public HttpResponseMessage Setstatus(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            string strresp = "";
            // The Userid in the body must name the caller, ignoring case; a null body or null
            // Userid throws here, before any dialer call is made.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet ds = new DataSet();
                UserAuthentication objUserAuthentication = new UserAuthentication();
                // Table 0 must hold at least one row with the agent's dialer columns; an empty
                // table makes Rows[0] throw IndexOutOfRangeException.
                ds = objUserAuthentication.getleaddata(myclass.Userid, myclass.RecordID);
                String strdialuser = ds.Tables[0].Rows[0]["ViciUser"].ToString();
                String vicidalpassword = ds.Tables[0].Rows[0]["Vicipass"].ToString();
                String campauser = ds.Tables[0].Rows[0]["PhoneLogin"].ToString();
                String vicicmpapass = ds.Tables[0].Rows[0]["PhonePass"].ToString();
                // SecurityProtocol is process-wide, and it is reassigned to TLS 1.2 alone before
                // Execute, so that is the value the dialer call runs under.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // Value is URL-escaped and a null becomes empty, so Value "PAUSE" produces
                // ...&function=external_pause&value=PAUSE; the agent user is appended as read from
                // the table.
                var startclient = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_pause&value=" + Uri.EscapeDataString(myclass.Value ?? ""));
                startclient.Timeout = -1;
                var startrequest = new RestRequest(Method.POST);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                IRestResponse startresponse = startclient.Execute(startrequest);
                // The dialer's reply text is passed back unchanged; the response labels it
                // application/json whatever its actual format.
                strresp = startresponse.Content.ToString();
            }
            // The status is 200 in every case; a failed identity check is seen only as an empty
            // body.
            HttpResponseMessage response = Request.CreateResponse(HttpStatusCode.OK);
            response.Content = new StringContent(strresp, Encoding.UTF8, "application/json");
            return response;
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/DialLead")]
        public HttpResponseMessage DialLead(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            string strresp = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet ds = new DataSet();
                UserAuthentication objUserAuthentication = new UserAuthentication();
                string strphone = "";
                // With no RecordID, Value serves both as the lookup key and as the fallback
                // number. For example, RecordID "" and Value "5550100" calls getleaddata(user,
                // "5550100").
                if (myclass.RecordID == null || myclass.RecordID == "")
                    strphone = myclass.Value;
                else
                    strphone = myclass.RecordID;
                ds = objUserAuthentication.getleaddata(myclass.Userid, strphone);
                String strdialuser = ds.Tables[0].Rows[0]["ViciUser"].ToString();
                String vicidalpassword = ds.Tables[0].Rows[0]["Vicipass"].ToString();
                String campauser = ds.Tables[0].Rows[0]["PhoneLogin"].ToString();
                String vicicmpapass = ds.Tables[0].Rows[0]["PhonePass"].ToString();
                String diallcalla = "";
                // Table 1 carries the lead's phone1 when the key matched a lead; with no rows, the
                // lookup key itself is dialled.
                if (ds.Tables[1].Rows.Count > 0)
                    diallcalla = ds.Tables[1].Rows[0]["phone1"].ToString();
                else
                    diallcalla = strphone;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // The agent is paused before the dial request is sent, and the pause reply is not
                // inspected.
                var startclient = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_pause&value=PAUSE");
                startclient.Timeout = -1;
                var startrequest = new RestRequest(Method.POST);
                IRestResponse startresponse = startclient.Execute(startrequest);

                // vendor_lead_code carries the escaped RecordID, so it is sent empty when the
                // number came from Value; phone_code is fixed at 1.
                String strdialcall = System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_dial&value=" + Uri.EscapeDataString(diallcalla ?? "") + "&phone_code=1&search=YES&preview=NO&focus=YES&vendor_lead_code="+ Uri.EscapeDataString(myclass.RecordID ?? "") + "";
                var client = new RestClient(strdialcall);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                IRestResponse response = client.Execute(request);
                // Only the dial reply reaches the caller; the earlier pause reply is dropped.
                strresp = response.Content.ToString();
            }
            HttpResponseMessage response1 = Request.CreateResponse(HttpStatusCode.OK);
            response1.Content = new StringContent(strresp, Encoding.UTF8, "application/json");
            return response1;
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ManualDial")]
        public HttpResponseMessage ManualDial(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            string strresp = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet ds = new DataSet();
                UserAuthentication objUserAuthentication = new UserAuthentication();
                ds = objUserAuthentication.getleaddata(myclass.Userid, myclass.RecordID);
                String strdialuser = ds.Tables[0].Rows[0]["ViciUser"].ToString();
                String vicidalpassword = ds.Tables[0].Rows[0]["Vicipass"].ToString();
                String campauser = ds.Tables[0].Rows[0]["PhoneLogin"].ToString();
                String vicicmpapass = ds.Tables[0].Rows[0]["PhonePass"].ToString();
                // Unlike DialLead, there is no fallback here: table 1 must have a row, or Rows[0]
                // throws. No pause is sent first and no vendor_lead_code is attached.
                String diallcalla = ds.Tables[1].Rows[0]["phone1"].ToString();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                String strdialcall = System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_dial&value=" + Uri.EscapeDataString(diallcalla ?? "") + "&phone_code=1&search=YES&preview=NO&focus=YES";
                var client = new RestClient(strdialcall);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                IRestResponse response = client.Execute(request);
                strresp = response.Content.ToString();
            }
            HttpResponseMessage response1 = Request.CreateResponse(HttpStatusCode.OK);
            response1.Content = new StringContent(strresp, Encoding.UTF8, "application/json");
            return response1;
        }
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/HangUp")]
        public HttpResponseMessage HangUp(CommonCls myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);
            string strresp = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                DataSet ds = new DataSet();
                UserAuthentication objUserAuthentication = new UserAuthentication();
                // A null RecordID is replaced by an empty string so getleaddata still receives a
                // string key.
                if (myclass.RecordID == null)
                    myclass.RecordID = "";
                ds = objUserAuthentication.getleaddata(myclass.Userid, myclass.RecordID);
                String strdialuser = ds.Tables[0].Rows[0]["ViciUser"].ToString();
                String vicidalpassword = ds.Tables[0].Rows[0]["Vicipass"].ToString();
                String campauser = ds.Tables[0].Rows[0]["PhoneLogin"].ToString();
                String vicicmpapass = ds.Tables[0].Rows[0]["PhonePass"].ToString();

                // The hangup request always sends value=1 for the agent.
                String strdialcall = System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_hangup&value=1";
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(strdialcall);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                IRestResponse response = client.Execute(request);
                strresp = response.Content.ToString();
                // The reply is split on ':' and the first piece is trimmed and upper-cased. For
                // example, "SUCCESS: external_hangup ..." yields "SUCCESS", which opens the
                // follow-up steps.
                string[] status = response.Content.ToString().Split(':');
                if (status[0].ToString().ToUpper().Trim() == "SUCCESS")
                {
                    // Call status

                    System.Threading.Thread.Sleep(500);
                    // Each 500 ms Sleep blocks the request thread, so a successful hangup adds at
                    // least 1.5 seconds before the response returns.
                    var statusclient = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_status&value=A");
                    statusclient.Timeout = -1;
                    var statusrequest = new RestRequest(Method.POST);
                    IRestResponse statusresponse = statusclient.Execute(statusrequest);
                    string[] statusa = statusresponse.Content.ToString().Split(':');
                    if (status[0].ToString().ToUpper().Trim() == "SUCCESS")
                    {
                        //RESUME AND PAUSE TO SET UNPAUSE THE USER
                        System.Threading.Thread.Sleep(500);
                        // Resume is sent, then pause after a further 500 ms; neither reply is
                        // checked. The body returned below still holds the hangup reply.
                        var Resumeclient = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_pause&value=RESUME");
                        Resumeclient.Timeout = -1;
                        var Resumerequest = new RestRequest(Method.POST);
                        IRestResponse Resumeresponse = Resumeclient.Execute(Resumerequest);
                        string[] Resumestatusa = Resumeresponse.Content.ToString().Split(':');
                        //After Reusme user upause
                        //------------------------------------------
                        System.Threading.Thread.Sleep(500);
                        var PauseToggleclient = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ViciDialURL"] + "agc/api.php?source=test&user=API_USER&pass=API_PASSWORD&agent_user=" + strdialuser + "&function=external_pause&value=PAUSE");
                        PauseToggleclient.Timeout = -1;
                        var PauseTogglerequest = new RestRequest(Method.POST);
                        IRestResponse PauseToggleresponse = PauseToggleclient.Execute(PauseTogglerequest);
                        //-----------------------------------------
                    }
                    else
                    {
                    }
                }
                //HangUp Done
            }
            // The caller sees only the hangup reply, never the replies to the status, resume or
            // pause requests.
            HttpResponseMessage response1 = Request.CreateResponse(HttpStatusCode.OK);
            response1.Content = new StringContent(strresp, Encoding.UTF8, "application/json");
            return response1;
        }
    }
}
