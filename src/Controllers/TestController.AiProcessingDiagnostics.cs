/*
 * Sends mail messages and stored files out for outside processing and records what comes back.
 * Processmail resolves the caller's inbox table and calls a configured utility endpoint once per
 * message number. processtds selects approvals that have a challan file link, downloads each file
 * through DownloadFilestds, passes it base64-encoded to ApplyAI and marks the approval done.
 * testsys returns a disk-space reading. saveurls parses saved model responses from disk and stores
 * one row per listed URL through inserturldata.
 */
using AdminPanelAPI.Models.Test;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Works only when the body's Userid matches the signed-in name; otherwise it returns 403
        /// "Invalid User". Each message gets one GET. The first unsuccessful response stops the
        /// loop with 502, so the messages before it have already been sent and those after it are
        /// never sent.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Processmail")]
        public HttpResponseMessage Processmail(AdminPanelAPI.Models.Mail.ProcessmailRequest myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            string x = "";
            string email = "";
            // Both sides are upper-cased, so "abc" matches "ABC". A null Userid in the body throws
            // before any check is made.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // A null or empty EmailID falls back to the caller's own Userid as the EmailList
                // key.
                if (myclass.EmailID == null || myclass.EmailID == "")
                    email = myclass.Userid;
                else
                    email = myclass.EmailID;
                foreach (Models.Mail.msgnums s in myclass.Msgnums)
                {
                    string msgnum = s.Msgnum;
                    string foldername = s.Foldername;
                    // The query depends only on email, so every pass gets the same table. If
                    // EmailList has no row for it, Rows[0] throws instead of producing a 502.
                    string qry = "select InboxTable from INSURANCE.dbo.EmailList where Userid=@value";
                    DataTable dt12 = new DataTable();
                    UserAuthentication ua = new UserAuthentication();
                    dt12 = ua.getdatafromquery(qry, email, "");
                    string table = dt12.Rows[0]["InboxTable"].ToString();
                    string param = "";
                    // Both values are URL-encoded. For msgnum "12" and table "InboxA" this gives
                    // msgnum=12&filpath&ai=YES&tablename=InboxA, where filpath is a bare key with
                    // no value.
                    param = "msgnum=" + HttpUtility.UrlEncode(msgnum) + "&filpath&ai=YES" + "&tablename=" + HttpUtility.UrlEncode(table);
                    // The path is appended straight onto the setting, so UtilityExampleURL has to
                    // end with a slash.
                    var testurl = System.Configuration.ConfigurationManager.AppSettings["UtilityExampleURL"] + "api/Test/testdata?" + param;
                    // This process-wide setting is applied before each call so the request can
                    // negotiate TLS 1.0 to 1.2.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    var client = new RestSharp.RestClient(testurl);
                    // A RestSharp timeout of -1 means no client timeout, so a slow endpoint keeps
                    // this request waiting.
                    client.Timeout = -1;
                    var request = new RestSharp.RestRequest(RestSharp.Method.GET);
                    RestSharp.IRestResponse response = client.Execute(request);
                    if (!response.IsSuccessful)
                        return Request.CreateResponse(HttpStatusCode.BadGateway, "Processing failed");
                }
                // Reached only when every call succeeded, which includes an empty Msgnums list.
                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }
            else
            {
                x = "Invalid User";
                return Request.CreateResponse(HttpStatusCode.Forbidden, x);
            }
        }
        /// <summary>
        /// A non-empty Company takes priority. Otherwise the single approval named by APID is used,
        /// and if both are empty that branch runs with an empty value. The result is 201 "Success"
        /// however many rows were found, downloaded or skipped.
        /// </summary>
        [HttpGet]
        [Route("processtds")]
        public HttpResponseMessage processtds(string Company="",string APID="")
        { 
            string qry = "";
            DataTable dt = new DataTable();
            UserAuthentication ua = new UserAuthentication();
            if(Company.Length>0)
            {
                // The Company query keeps government TDS payments after a fixed due-date cutoff
                // for that account, excluding rows whose fname is already 'done'. That exclusion
                // keeps a processed approval from being picked up again. The subquery takes one
                // CHALLAN link per approval, and isnull turns a missing link into ''.
                qry = "select company,app_id,isnull((SELECT TOP(1)FileLink FROM INSURANCE.DBO.approval_pdf WHERE app_id=AP.app_id AND type='CHALLAN'),'') AS filelink from INSURANCE.DBO.approvals AP WHERE payment_type LIKE '%GOVT%' AND company='TDS' AND due_date>'2024-04-01' AND account_of=@value and ap.fname<>'done' and ap.app_id<>'AP2026165054' ORDER BY due_date DESC";
                dt = ua.getdatafromquery(qry, Company, "");
            }
            else
            {
                qry = "select company,app_id,isnull((SELECT TOP(1)FileLink FROM INSURANCE.DBO.approval_pdf WHERE app_id=AP.app_id AND type='CHALLAN'),'') AS filelink from INSURANCE.DBO.approvals AP WHERE  ap.app_id=@value ORDER BY due_date DESC";
                dt = ua.getdatafromquery(qry, APID, "");
            }

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string filelink = dt.Rows[i]["filelink"].ToString();
                // Rows with an empty link are neither processed nor marked, so they come back on
                // the next run.
                if (filelink.Length > 0)
                {
                    byte[] filebts = DownloadFilestds(filelink);
                    // A failed download leaves the row unmarked and still eligible for the next
                    // run.
                    if (filebts == null)
                        continue;
                    string filecode = Convert.ToBase64String(filebts).ToString();
                    // The file goes to ApplyAI as base64 text with 80 and two empty strings. The
                    // row is marked only after ApplyAI returns.
                    ApplyAI(filecode, 80, "", "");
                    // Setting fname here is what removes the approval from later Company runs.
                    qry = "update insurance.dbo.approvals set fname='Done' where app_id='"+dt.Rows[i]["app_id"].ToString()+"'";
                    ua.UpdateBillseries(qry);
                }


            }

            return Request.CreateResponse(HttpStatusCode.Created,"Success");
        }
        /// <summary>
        /// Reads the whole file into memory. Any exception, such as a bad URL, an HTTP error or a
        /// network failure, is swallowed and returned as null, which processtds treats as "skip
        /// this row".
        /// </summary>
        public byte[] DownloadFilestds(string url)
        {
            try
            {
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                using (WebClient client = new WebClient())
                {
                    var data = client.DownloadData(url);
                    return data;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Uses the same case-insensitive Userid check as Processmail, but the request is bound
        /// from the query string. On a match it returns GetDiskSpace's Syseventresp with 201.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpGet]
        [Route("api/Login/testsys")]
        public HttpResponseMessage testsys([FromUri] AdminPanelAPI.Models.Mail.ProcessmailRequest myclass)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value);
            string x = "";
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                Models.Syseventresp st = new Models.Syseventresp();
                SystemEvents.Sysevent sy = new SystemEvents.Sysevent();
                st = sy.GetDiskSpace();
                return Request.CreateResponse(HttpStatusCode.Created, st);
            }
            else
            {
                x = "Invalid User";
                return Request.CreateResponse(HttpStatusCode.Forbidden, x);
            }
        }
        /// <summary>
        /// Reads every .txt file in the Response folder. Each file holds a chat-style response
        /// whose first choice's message content is a JSON array of per-URL entries. Every entry is
        /// inserted, tagged with the response id. Files stay where they are, so another call reads
        /// and inserts them again.
        /// </summary>
        [HttpGet]
        [Route("api/Login/saveurls")]
        public HttpResponseMessage saveurls()
        {
            UserAuthentication auth=new UserAuthentication();
            string filepath = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["FenravelPath"], "Deepseek", "Response");
            // Only the top folder is searched. A missing folder throws before any file is read.
            string[] txtFiles = Directory.GetFiles(filepath, "*.txt");
            foreach (string file in txtFiles)
            {
                Models.Deepseekresponse ds = new Models.Deepseekresponse();
                string rsp = File.ReadAllText(file);
                // The wrapper parse and the choices[0] read sit outside the per-file try, so a
                // malformed file or one with no choices fails the whole request instead of being
                // skipped.
                ds = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.Deepseekresponse>(rsp);
                string jsonresp = ds.choices[0].message.content.ToString();
                // Strips Markdown code fences so the content becomes a bare JSON array.
                jsonresp=jsonresp.Replace("```json", "");
                jsonresp =jsonresp.Replace("```", "");
                try
                {
                    List<fileresp> respns=new List<fileresp>();


                    try
                    {
                        respns = Newtonsoft.Json.JsonConvert.DeserializeObject<List<fileresp>>(jsonresp);
                    }
                    catch (Exception)
                    {
                        // Recovers from an array cut off partway through an entry by keeping text
                        // up to the last '}' and closing it with ']'. For example,
                        // [{"url":"a"},{"url":"b becomes [{"url":"a"}], keeping only complete
                        // entries. With no '}' at all the result is just "]", which fails again,
                        // and the outer catch skips the file.
                        int index = jsonresp.LastIndexOf('}');

                         jsonresp = jsonresp.Substring(0, index + 1);
                        jsonresp += "]";
                        respns = Newtonsoft.Json.JsonConvert.DeserializeObject<List<fileresp>>(jsonresp);
                    }
                    
                    foreach (fileresp res in respns)
                    {
                        // Each list field becomes a comma-joined string with a trailing comma:
                        // tags ["a","b"] gives "a,b,". A null or empty list gives "".
                        string key_entities = "";
                        string tags = "";
                        string related_docs = "";
                        string section_headers_sample = "";
                        if(res.key_entities?.Count>0)
                        {
                            foreach (string key in res.key_entities)
                                key_entities += key.ToString()+",";
                        }
                        if (res.tags?.Count > 0)
                        {
                            foreach (string key in res.tags)
                                tags += key.ToString() + ",";
                        }
                        if (res.related_docs?.Count > 0)
                        {
                            foreach (string key in res.related_docs)
                                related_docs += key.ToString() + ",";
                        }
                        if (res.section_headers_sample?.Count > 0)
                        {
                            foreach (string key in res.section_headers_sample)
                                section_headers_sample += key.ToString() + ",";
                        }
                        // If an insert throws, the outer catch drops the rest of that file's
                        // entries, but the rows inserted before it stay.
                        auth.inserturldata(ds.id, res.url,res.company_name, res.product_name, res.product_type, res.file_type, res.language, res.document_version_or_date, res.base_document_type, res.official_document_title, res.form_no, res.page_count.ToString(), res.upload_year,res.upload_month, res.url_status,key_entities,tags, res.readability_score.ToString(), related_docs, section_headers_sample,res.file_name,res.status,res.error);
                    }
                }
                catch(Exception)
                {
                    continue;
                }
            }

            // Always returns 202 "ok" once every file has been tried, even if all were skipped.
            return Request.CreateResponse(HttpStatusCode.Accepted, "ok");
        }
    }
}
