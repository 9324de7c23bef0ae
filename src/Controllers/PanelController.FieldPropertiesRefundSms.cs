/*
 * Handles several admin-panel calls: flight refund checks and cancellations through an outside
 * travel service, saving field layout and field property values, listing field properties with
 * their allowed values, switching report columns on or off, and sending SMS. Each authorized
 * endpoint first compares the posted Userid with the signed-in name, ignoring case, and returns
 * 403 "Invalid User" on a mismatch. All database work goes through a fresh UserAuthentication
 * instance per call. Outbound calls go through RestSharp or HttpWebRequest and set the
 * process-wide TLS protocol list before sending. Successful endpoints answer with status 201
 * Created, even for reads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security.Claims;
using System.Web.Http;
using AdminPanelAPI.Models;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using AdminPanelAPI.Models.Dynamic;
using FieldData = AdminPanelAPI.Models.Dynamic.FieldData;
using ColumnsList = AdminPanelAPI.Models.Dynamic.ColumnsList;
using RestSharp;
using System.Net.Http.Headers; 
using Google.Apis.Auth;
using System.Text.RegularExpressions;
using static System.Collections.Specialized.BitVector32;
using System.Net.Mail;
using static System.Net.WebRequestMethods;
using File = System.IO.File;
using RestClient = RestSharp.RestClient;
using System.Security.Cryptography;
using AdminPanelAPI.Models.Refunds;
using static Google.Apis.Requests.RequestError;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
      
   
        /// <summary>
        /// Builds a refund request from posted form fields and, depending on the button pressed,
        /// either asks the travel service what a cancellation would cost or runs the cancellation
        /// itself, mapping the answer back onto response fields.
        /// </summary>
        protected DynamicPostResp Refund( PostDynamicRequest myclass)
        {
            DynamicPostResp res = new DynamicPostResp();
            string enquno = "";
            string sector = "";
            string paxkey = "";

           

            // The field with ID 768 supplies the enquiry number and 737 the sector; if either
            // appears more than once, the last value wins.
            foreach (PostedJson obj in myclass.PostedJson)
            {
                string fieldid = obj.FieldID;
                string fieldvalue = obj.FieldValue;
                if (fieldid == "768")
                    enquno = obj.FieldValue;
                if (fieldid == "737")
                    sector = obj.FieldValue;

            }

            // Both values must be non-empty, or the caller gets "Invalid Request" and no outbound
            // call is made.
            if (enquno.Length > 0 && sector.Length > 0)
            {

                string qry = "select PassengerKey as paxkey from FlightEnquiryPaxDetail where EnquiryNo=@value";

                UserAuthentication auth = new UserAuthentication();
                DataTable result = new DataTable();

                // The enquiry number is passed alongside the query, whose text refers to it as
                // @value.
                result = auth.getdatafromquery(qry, enquno, "");

                // Only the first passenger row is used; with no rows, paxkey stays "" and an empty
                // passenger key is still sent in the request.
                if (result.Rows.Count > 0)
                {
                    paxkey = result.Rows[0]["paxkey"].ToString();
                }


                // IsFull is always true and Userid is always empty, so the request covers one
                // sector holding one passenger key.
                RefunccheckReq request = new RefunccheckReq();
                request.EnquiryNo = enquno;
                request.IsFull = true;
                request.Userid = "";

                request.Sectors = new List<Sector1>();
                Sector1 obj = new Sector1();
                obj.Sector = sector;
                obj.PaxIds = new List<string>();
                obj.PaxIds.Add(paxkey);
                request.Sectors.Add(obj);

                string Json = JsonConvert.SerializeObject(request).ToString();

                string URL = "";

                // Button 853 is the cost check and 881 the actual cancellation; any other button
                // ID sets neither a message nor fields here.
                if(myclass.ButtonID=="853")
                {
                    URL = System.Configuration.ConfigurationManager.AppSettings["FlightTravelURL"] + "api/TravelAPI/Refund";

                    RefundCheckResponse refundCheckResponse = new RefundCheckResponse();
                    string Resp = Hitthirdpartyapi(Json, URL);
                    refundCheckResponse = JsonConvert.DeserializeObject<RefundCheckResponse>(Resp);
                    // A missing body, missing details list, empty list or null first entry all end
                    // in "Refund check failed" before any amount is read.
                    if (refundCheckResponse == null || refundCheckResponse.details == null || !refundCheckResponse.details.Any() || refundCheckResponse.details[0] == null)
                    {
                        res.Message = "Refund check failed";
                        return res;
                    }
                    // Only the first detail entry counts; an amount of 150 yields field 852 =
                    // "150" and the remark "Rs.150 Cancellation To be Charge".
                    string cancelamt = refundCheckResponse.details[0].CancelAmount.ToString();

                    res.fields = new System.Collections.Generic.List<RespFields>();

                    RespFields obj1 = new RespFields();

                    obj1.FieldID = "852";

                    obj1.Value = cancelamt;
                    res.fields.Add(obj1);



                    // Field 770 is sent as an add-more group of two fixed rows, for field IDs 770
                    // and 771 with ValIndex 1 and 2, rather than as a plain value.
                    RespFields obj2 = new RespFields();

                    obj2.FieldID = "770";
                    obj2.Value = "";
                    obj2.IsAddMore= true;
                    obj2.AddMoreGroup = "T_FLT_FlightInfo";
                    obj2.addmorevalues = new System.Collections.Generic.List<AddMoreValues>();


                    AddMoreValues ad = new AddMoreValues();
                    ad.FieldID_N = 770;
                    ad.FieldName_N = "AirlineCode";
                    ad.FieldValue = "6E";
                    ad.ValIndex = 1;
                    obj2.addmorevalues.Add(ad);

                    AddMoreValues ad1 = new AddMoreValues();
                    ad1.FieldID_N = 771;
                    ad1.FieldName_N = "AirlineName";
                    ad1.FieldValue = "Indigo Airline";
                    ad1.ValIndex = 2;
                    obj2.addmorevalues.Add(ad1);


                    res.fields.Add(obj2);

                    res.Message = "Success";
                    res.remarks = "Rs." + cancelamt.ToString() + " Cancellation To be Charge"; 

                }
                else if(myclass.ButtonID=="881")
                {
                    URL = System.Configuration.ConfigurationManager.AppSettings["FlightTravelURL"] + "api/TravelAPI/Cancel";

                    FinalRefundResp finalRefundResp = new FinalRefundResp();
                    string Resp = Hitthirdpartyapi(Json, URL);
                    finalRefundResp = JsonConvert.DeserializeObject<FinalRefundResp>(Resp);
                    // The refunded amount fills field 852 whether or not the service also returned
                    // an error.
                    string cancelamt = finalRefundResp.RefundAmount.ToString();

                    res.fields = new System.Collections.Generic.List<RespFields>();

                    RespFields obj1 = new RespFields();

                    obj1.FieldID = "852";

                    obj1.Value = cancelamt;
                    res.fields.Add(obj1);

                    // A null Error means success; otherwise the service's error text becomes the
                    // message, while the remark still quotes the amount.
                    if(finalRefundResp.Error==null)
                        res.Message = "Success";
                    else
                        res.Message = finalRefundResp.Error;

                    res.remarks = "Ticket Cancelled You Will Get Rs."+cancelamt.ToString()+" Back";
                }

            }
            else
                res.Message = "Invalid Request";

            return res;

        }

        /// <summary>
        /// Posts the JSON string as the request body to the given URL and returns the raw response
        /// text; the caller does its own deserializing.
        /// </summary>
        protected string Hitthirdpartyapi(string Json, string URL)
        {
            // SecurityProtocol is a static setting, so this affects every later outbound
            // connection in the process, not just this call.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var client = new RestClient(URL);
            // A timeout of -1 is handed to the client as its request timeout, so this call has no
            // fixed time limit.
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", Json, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }
        /// <summary>
        /// Same as Hitthirdpartyapi but posts with no body or content-type header; any data must
        /// already be in the URL.
        /// </summary>
        protected string Hitthirdpartyapi_WithoutJSON(string URL)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;


            var client = new RestClient(URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            
            IRestResponse response = client.Execute(request);
            return response.Content.ToString();
        }

        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Updatefieldproperty")]
        public HttpResponseMessage Updatefieldproperty(FieldPropertyReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            string message = "";


            // Userid and Type are upper-cased directly, so both must be present in the request.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();

                if (myclass.Type.ToUpper() == "PDF")
                {
                    foreach (FieldData obj in myclass.fields)
                    {
                        auth.UpdateFieldPropertyPDF(myclass.ModuleId, obj.FieldID, obj.PDFRownum, obj.PDFColnum, obj.PDFHeight, obj.PDFWidth);
                    }
                }
                else if (myclass.Type.ToUpper() == "CARD")
                {
                    foreach (FieldData obj in myclass.fields)
                    {
                        // Card row and column numbers are turned into strings here, while height
                        // and width go through as they are.
                        auth.UpdateFieldPropertyCARD(myclass.ModuleId, obj.FieldID, obj.CardRownum.ToString(), obj.CardColnum.ToString(), obj.Height, obj.Width);
                    }
                }
                else
                {
                    foreach (FieldData obj in myclass.fields)
                    {

                        bool searchnull = false;

                        // Missing z-index, PDF flag and PDF positions default to 0, false, "0" and
                        // "0" so the update always gets concrete values.
                        if (obj.Zindex == null)
                            obj.Zindex = 0;
                        if (obj.IsPDFCol == null)
                            obj.IsPDFCol = false;
                        if (obj.PDFRownum == null)
                            obj.PDFRownum = "0";
                        if (obj.PDFColnum == null)
                            obj.PDFColnum = "0";



                        // A field with no grid row is flagged with searchnull = true and still
                        // sent, along with its search-layout values.
                        if (obj.Rownum == null)
                        {
                            searchnull = true;
                        }
                        auth.UpdateFieldProperty(myclass.ModuleId, obj.FieldID, obj.Rownum, obj.Colnum, obj.Height, obj.Width, obj.Zindex.ToString(), obj.PDFRownum, obj.PDFColnum, obj.IsPDFCol, myclass.Userid, obj.SearchRownum, obj.SearchColnum, obj.SearchHeight, obj.SearchWidth, searchnull);
                    }
                }

                message = "Success";

                return Request.CreateResponse(HttpStatusCode.Created, message);
            }
            else
            {
                message = "Invalid User";

                return Request.CreateResponse(HttpStatusCode.Forbidden, message);
            }

        }


        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/Updatefieldpropertyv2")]
        public HttpResponseMessage Updatefieldpropertyv2(UpdateFieldPropReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            string message = "";


            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();

                int Moduleid = 0;
                int FieldID = 0;

                string SName = "";
                string DBName = "";
                string Tabname = "";
                string Colname = "";

                // Key names match without regard to case; an unparsable FIELDID or MODULEID leaves
                // that number at 0.
                foreach (FieldProp obj in myclass.fieldProperty)
                {
                    if (obj.Keyname.ToUpper() == "FIELDID")
                        int.TryParse(obj.KeyValue,out FieldID);
                    if (obj.Keyname.ToUpper() == "MODULEID")
                        int.TryParse(obj.KeyValue, out Moduleid);
                    if (obj.Keyname.ToUpper() == "SERVERNAME")
                        SName = obj.KeyValue;
                    if (obj.Keyname.ToUpper() == "DBNAME")
                        DBName = obj.KeyValue;
                    if (obj.Keyname.ToUpper() == "TABNAME")
                        Tabname = obj.KeyValue;
                    if (obj.Keyname.ToUpper() == "COLNAME")
                        Colname = obj.KeyValue;
                }

                DataTable dt = new DataTable();
                // The returned table's first FieldID is the ID that all updates below target,
                // which may differ from the posted one.
                dt = auth.GenerateFieldID(Moduleid, FieldID, SName, DBName, Tabname, Colname);

                int dtFieldID = 0;

                if (dt.Rows.Count > 0)
                {
                    int.TryParse(dt.Rows[0]["FieldID"].ToString(), out dtFieldID);
                }

                // If no row comes back, or its FieldID is 0 or not a number, nothing is updated
                // and the answer is "Fail" with status 201.
                if (dtFieldID != 0)
                {
                    foreach (FieldProp obj in myclass.fieldProperty)
                    {
                        // SERVERNAME, DBNAME, TABNAME and COLNAME are not excluded here, so they
                        // are also written as columns of the same name.
                        if (obj.Keyname.ToUpper() != "FIELDID" && obj.Keyname.ToUpper() != "MODULEID")
                        {
                            // The key name is joined into the SQL text as a column name, so only
                            // letters, digits and underscores pass; other keys are silently
                            // skipped.
                            if (!Regex.IsMatch(obj.Keyname, "^[A-Za-z0-9_]+$"))
                                continue;

                            // A null value is stored as an empty string; e.g. key Label with null
                            // value runs "Update TabviewFields set Label=@col2 ..." with "".
                            if (obj.KeyValue == null)
                                obj.KeyValue = "";
                            string qry = "Update TabviewFields set " + obj.Keyname + "=@col2 where FieldID=@Fieldid and Moduleid=@Moduleid";

                            auth.UpdateDataTemp(Moduleid, dtFieldID, obj.KeyValue,qry);
                        }
                    }

                    message = "Success";

                }
                else
                    message = "Fail";

                return Request.CreateResponse(HttpStatusCode.Created, message);
            }
            else
            {
                message = "Invalid User";

                return Request.CreateResponse(HttpStatusCode.Forbidden, message);
            }

        }


        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetAutocallFields")]
        public HttpResponseMessage GetAutocallFields(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            string message = "";


            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication auth = new UserAuthentication();
                DataSet ds = new DataSet();

                ds.Reset();
              
                // Tables[0] lists tab names in column FieldTabname; Tables[1] lists fields, each
                // carrying its tab name and optional Read* source settings.
                ds = auth.GetModuletabstructre();

                FieldPropertyResponse prop = new FieldPropertyResponse();
                prop.Tabdata = new System.Collections.Generic.List<Tabnames>();


                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    Tabnames tb = new Tabnames();
                    tb.Tabname = ds.Tables[0].Rows[i]["FieldTabname"].ToString();
                    tb.fieldProperty = new System.Collections.Generic.List<FieldProp>();

                    // Clone copies only the schema, giving an empty table of the same shape to
                    // collect this tab's rows into.
                    DataTable dtfilterTab = ds.Tables[1].Clone();

                    // Single quotes are doubled so a tab name such as O'Hare becomes the filter
                    // literal 'O''Hare' instead of ending the string early.
                    DataRow[] resultrws = ds.Tables[1].Select("fieldtabname='" + tb.Tabname.Replace("'", "''") + "'");

                    foreach (DataRow dr in resultrws)
                    {
                        dtfilterTab.ImportRow(dr);
                    }


                    for (int j = 0; j < dtfilterTab.Rows.Count; j++)
                    {
                        FieldProp fp = new FieldProp();
                        fp.KeyGroup = tb.Tabname;
                        fp.Keyname = dtfilterTab.Rows[j]["FieldName"].ToString();
                        fp.KeyType = dtfilterTab.Rows[j]["ValueType"].ToString();
                        fp.KeyValue = "";

                        string readservername = dtfilterTab.Rows[j]["ReadServername"].ToString();
                        string DBname = dtfilterTab.Rows[j]["ReadDbname"].ToString();
                        string Tablename = dtfilterTab.Rows[j]["ReadTabname"].ToString();
                        string Columnname = dtfilterTab.Rows[j]["Readcolname"].ToString();
                        fp.values = new System.Collections.Generic.List<ValuesArray>();

                        // Values are loaded only when server, database, table and column are all
                        // set; otherwise the field gets an empty values list.
                        if (readservername.Length > 0 && DBname.Length > 0 && Tablename.Length > 0 && Columnname.Length > 0)
                        {
                            // Doubling ']' keeps each name inside its square brackets, e.g. column
                            // a]b becomes [a]]b].
                            string safeColumn = Columnname.Replace("]", "]]");
                            string safeDB = DBname.Replace("]", "]]");
                            string safeTable = Tablename.Replace("]", "]]");
                            // Nulls are left out and results come back distinct and sorted, so
                            // each option appears once in order.
                            string qry = "select Distinct([" + safeColumn + "]) as Value from [" + safeDB + "].dbo.[" + safeTable + "] where [" + safeColumn + "] is not null order by [" + safeColumn + "]";

                            DataTable dtvalues = new DataTable();
                            dtvalues = auth.GetDataDynamic(qry, readservername);

                            for (int l = 0; l < dtvalues.Rows.Count; l++)
                            {
                                ValuesArray val = new ValuesArray();

                                val.Value = dtvalues.Rows[l]["Value"].ToString();
                                fp.values.Add(val);
                            }

                        }

                        tb.fieldProperty.Add(fp);

                    }


                    prop.Tabdata.Add(tb);
                }


                

                return Request.CreateResponse(HttpStatusCode.Created, prop);
            }
            else
            {
                message = "Invalid User";

                return Request.CreateResponse(HttpStatusCode.Forbidden, message);
            }


        }

        /// <summary>
        /// Returns 1 if any row of ds.Tables[1] has both the given field name and tab name, else 0;
        /// null names are searched as empty strings.
        /// </summary>
        public int CheckKeyExist(string Keyname, string Tabname, DataSet ds)
        {
            int b = 0;

            // ds must have the layout produced for GetAutocallFields, with fieldname and
            // fieldtabname columns in its second table.
            DataTable dt = ds.Tables[1].Clone();
            DataRow[] resultrws = ds.Tables[1].Select("fieldname='" + (Keyname ?? "").Replace("'", "''") + "' and fieldtabname='" + (Tabname ?? "").Replace("'", "''") + "'");

            foreach (DataRow dr in resultrws)
            {
                dt.ImportRow(dr);
            }

            if (dt.Rows.Count > 0)
                b = 1;

            return b;
        }


        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UpdateReportColumn")]
        public HttpResponseMessage UpdateReportColumn(UpdateTabcolvisibleReq myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims.Where(c => c.Type == ClaimTypes.Role).Select(c => c.Value);

            string message = "";


            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // A missing button ID is stored as 0 so the per-column update always has a number.
                if (myclass.ButtonID == null)
                    myclass.ButtonID = 0;
                UserAuthentication auth = new UserAuthentication();
                foreach (ColumnsList obj in myclass.columnslist)
                {
                    auth.UpdateReportcolvisbile(myclass.ModuleID, obj.colname, myclass.ButtonID, obj.IsDisplay, myclass.Userid);
                }

                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }
            else
            {
                message = "Invalid User";

                return Request.CreateResponse(HttpStatusCode.Forbidden, message);
            }
        }


        [HttpGet]
        [Route("api/Login/testc")]
        public HttpResponseMessage testc()
        {
            // The client timestamp is sent as UTC in ISO form with milliseconds and a trailing Z,
            // e.g. 2024-01-02T03:04:05.678Z.
            string dateTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            string apiURL = System.Configuration.ConfigurationManager.AppSettings["WoohooURL"] + "rest/v3/catalog/categories?q=121";

            // Allow this application to specify security protocols.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var client = new RestClient(apiURL);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);

            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Accept", "*/*");

            request.AddHeader("dateAtClient", dateTime);
            request.AddHeader("signature", "YOUR_SIGNATURE");
            request.AddHeader("Authorization", "Bearer YOUR_ACCESS_TOKEN");

            IRestResponse response = client.Execute(request);
            return Request.CreateResponse(HttpStatusCode.Created, response.Content);
        }

        /// <summary>
        /// Sends one SMS through the provider settings stored for the given type and returns the
        /// provider's reply text.
        /// </summary>
        protected string send_sms(string to, string type, string Message)
        {
            try
            {
                UserAuthentication auth = new UserAuthentication();
                DataSet ds = new DataSet();

                ds = auth.GetSMSData(type);

                // The first row of Tables[0] supplies the endpoint and login, and the first row of
                // Tables[1] the sender header and template ID.
                string APIuRL = ds.Tables[0].Rows[0]["APIURL"].ToString();
                string username = ds.Tables[0].Rows[0]["Username"].ToString();
                string passwords = ds.Tables[0].Rows[0]["Pass"].ToString();
                string headerid = ds.Tables[1].Rows[0]["Headerid"].ToString();

                Hashtable objRS = new Hashtable();
                objRS.Add("username", username);
                objRS.Add("password", passwords);
                objRS.Add("sender", headerid);
                objRS.Add("to", to);
                objRS.Add("message", Message);
                objRS.Add("priority", "1");
                objRS.Add("dnd", "1");
                objRS.Add("unicode", "0");
                objRS.Add("dlttemplateid", ds.Tables[1].Rows[0]["TemplateID"].ToString());

                string Post_Data = string.Empty;
                // Each variable value is URL-encoded so characters such as & or spaces in the text
                // cannot break the form data.
                Post_Data = "username=" + WebUtility.UrlEncode(username);
                Post_Data = Post_Data + "&password=" + WebUtility.UrlEncode(passwords);
                Post_Data = Post_Data + "&sender=" + WebUtility.UrlEncode(headerid);
                Post_Data = Post_Data + "&to=" + WebUtility.UrlEncode(to);
                Post_Data = Post_Data + "&message=" + WebUtility.UrlEncode(Message);
                Post_Data = Post_Data + "&priority=1";
                Post_Data = Post_Data + "&dnd=1";
                Post_Data = Post_Data + "&unicode=0";
                Post_Data = Post_Data + "&dlttemplateid=" + WebUtility.UrlEncode(ds.Tables[1].Rows[0]["TemplateID"].ToString());

                string Response = "";
                string URL_ = APIuRL + "";
                // The encoded data is appended to the URL as a query string and also written as
                // the request body below.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL_ + "?" + Post_Data);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentLength = Post_Data.Length;
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";

                StreamWriter stOut = null;
                // The body must be written and the writer closed before GetResponse is called,
                // otherwise the request is not complete.
                stOut = new System.IO.StreamWriter(httpWebRequest.GetRequestStream());
                stOut.Write(Post_Data);
                stOut.Close();

                string ResponseFromServer = "";
                var resp = (HttpWebResponse)httpWebRequest.GetResponse();
                using (var reader = new System.IO.StreamReader(resp.GetResponseStream()))
                {
                    ResponseFromServer = reader.ReadToEnd();
                    reader.Close();
                }
                Response = ResponseFromServer;


                return Response;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        [HttpPost]
        [Route("api/Login/SendSMS")]
        public HttpResponseMessage SendSMS(CommonCls myclass)
        {
            string Message = "";

            string response = send_sms(myclass.RecordID, myclass.InputType, myclass.Value);

            // The provider's reply, or "" on failure, is returned with status 201 either way, so
            // callers must inspect the text.
            return Request.CreateResponse(HttpStatusCode.Created, response);
        }


       

        
    }

   
}
