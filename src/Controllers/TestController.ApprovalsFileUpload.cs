/*
 * Serves approval summaries and records as compressed, encrypted Base64 payloads. It also accepts
 * Base64 file uploads, checks their leading bytes, stores them under a generated path, registers
 * them in the database and can send PDF text to an AI service. Each endpoint first requires the
 * body's Userid to match the authenticated identity name, ignoring case. UploadFile takes the
 * fullest route: decode, GetMimeType check (plus a company-name check for .CSI files under module
 * 80), path build, IsStoragePath guard, uploadfileondropbox, InsertUploadFile, then ApplyAI, which
 * calls getpdftext and the AI endpoint and passes the parsed reply to module-specific handlers.
 * The ENC endpoints share one serialize, CompressData, EncryptData, Base64 sequence, so clients
 * must undo it in reverse order. Each call creates its own UserAuthentication for database work.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Text;
using System.Configuration;
using System.Collections.Generic;
using Newtonsoft.Json;
using AdminPanelAPI.Models;
using AdminPanelAPI.Models.Approvals;
using System.Security.Claims;
using RestSharp;
using AdminPanelAPI.Models.Flight;
using AdminPanelAPI.Models.Fileupload;
using AdminPanelAPI.Models.Dynamic;
namespace AdminPanelAPI.Controllers
{
    
    public partial class TestController : ApiController
    {
        /// <summary>
        /// Builds a year, then payment type, then payment-for tree of approval counts for the
        /// caller and returns it encrypted. Table 1 of GetApprovalsDetails supplies one row per
        /// financial year with its count, and table 0 supplies the detail rows grouped beneath each
        /// year. A user mismatch still returns an encrypted body, whose only content is
        /// ErrorMessage.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ApprovalDetailsENC")]
        public HttpResponseMessage ApprovalDetailsENC(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
.Where(c => c.Type == ClaimTypes.Role)
.Select(c => c.Value);
            DataSet ds = new System.Data.DataSet();
            AdminPanelAPI.Models.Approvals.ApprovalsDetailsResp response = new Models.Approvals.ApprovalsDetailsResp();
            // Ownership check: the body's Userid must equal the token's name ignoring case, so
            // "abc" matches "ABC"; otherwise no data is read.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication user = new UserAuthentication();
                ds = user.GetApprovalsDetails(myclass.Userid, myclass.InputType, myclass.Company, myclass.SearchKey);
                // When GetApprovalsDetails returns null, years stays null and the encrypted body
                // carries neither data nor an error message.
                if (ds != null)
                {

                    DataTable dtyears = new DataTable();
                    dtyears = ds.Tables[1];
                    response.years = new List<ApprovalsYears>();
                   
                    DataTable dtdetails = new DataTable();
                    dtdetails = ds.Tables[0];


                    for (int i = 0; i < dtyears.Rows.Count; i++)
                    {
                        ApprovalsYears years = new ApprovalsYears();
                        // FinancialYear must parse as an integer, and a non-numeric value throws
                        // and fails the whole request; cnt is passed through as text.
                        years.Year = int.Parse(dtyears.Rows[i]["FinancialYear"].ToString());
                        years.YearCount = dtyears.Rows[i]["cnt"].ToString();
                        years.subHeads = new List<ApprovalSubHead> { };


                        // Step 1: Filter rows for the current financial year
                        var filteredRows = dtdetails.AsEnumerable().Where(row => row.Field<string>("FinancialYear") == years.Year.ToString());

                        // Step 2: Group by payment_type and count
                        var paymentTypeCounts = filteredRows
                            .GroupBy(row => row.Field<string>("payment_type"))
                            .Select(group => new
                            {
                                PaymentType = group.Key,
                                Count = group.Count()
                            });
                        
                        // Each distinct payment_type within the year becomes one sub-head whose
                        // SubHeadCount is its number of detail rows; rows CASH, CASH, BANK give
                        // CASH=2 and BANK=1.
                        foreach (var item in paymentTypeCounts)
                        {
                            ApprovalSubHead sub = new ApprovalSubHead();
                            sub.SubHead = item.PaymentType;
                            sub.SubHeadCount = item.Count.ToString();

                            DataTable dtrecords = new DataTable();
                            // Clone copies only the schema, so dtrecords starts empty with the
                            // same columns and ImportRow can copy the matching rows into it.
                            dtrecords = dtdetails.Clone();

                            // Select reapplies the same year and payment_type filter as the LINQ
                            // query above, in DataTable expression syntax, so dtrecords holds only
                            // this sub-head's rows.
                            DataRow[] filrow = dtdetails.Select("payment_type='" + sub.SubHead + "'"+" and FinancialYear='"+years.Year+"'");
                            foreach (DataRow row in filrow)
                            {
                                dtrecords.ImportRow(row);
                            }
                            DataView dvrecords = new DataView(dtrecords);
                            DataTable distinctRecords = dvrecords.ToTable(true, "paymentfor", "sub_drpdwn", "label1");
                        


                            /*** Paymentfor wise group and count **/
                            var paymentForCounts = dtrecords
                    .AsEnumerable()
                    .GroupBy(row => new
                    {
                        PaymentFor = row.Field<string>("paymentfor"),
                        SubDrpdwn = row.Field<string>("sub_drpdwn"),
                        Label1 = row.Field<string>("label1")
                    })
                    .Select(group => new
                    {
                        PaymentFor = group.Key.PaymentFor,
                        SubDrpdwn = group.Key.SubDrpdwn,
                        Label1 = group.Key.Label1,
                        Count = group.Count()
                    });
                            // approvalHeadData gets one entry per distinct paymentfor, sub_drpdwn
                            // and label1 combination in dtrecords, with its row count; rows
                            // (A,x,y), (A,x,y), (B,x,z) yield (A,x,y,2) and (B,x,z,1).
                            sub.approvalHeadData = new List<ApprovalSubheadData>
                            {

                            };

                            foreach (var item2 in paymentForCounts)
                            {
                                ApprovalSubheadData apsubdata = new ApprovalSubheadData();
                                apsubdata.PaymentFor = item2.PaymentFor;
                                // sub_drpdwn and label1 are exposed as Value1 and Value2;
                                // ApprovalRecordsENC accepts Value1 back as one of its filters.
                                apsubdata.Value1 = item2.SubDrpdwn;
                                apsubdata.Value2 = item2.Label1;
                                apsubdata.count = item2.Count;
                                sub.approvalHeadData.Add(apsubdata);
                            }
                            years.subHeads.Add(sub);
                        }
                        response.years.Add(years);
                    }
                }
            }
            else
            {
                response.ErrorMessage = "Invalid User";
            }
            ///////Encryption
            string EncryptedData;
            // The response is serialized to JSON, passed through CompressData, then EncryptData
            // with the key from the PrivateKey app setting, and Base64-encoded so it travels as a
            // JSON string. Clients must decode, decrypt and decompress in that reverse order.
            var mydata = JsonConvert.SerializeObject(response).ToString();
            // A missing PrivateKey setting makes the indexer return null, so ToString throws here
            // after the data work is already done.
            string publicKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
            byte[] arr = CompressData(mydata);
            byte[] arrencdata = EncryptData(arr, publicKey);
            EncryptedData = Convert.ToBase64String(arrencdata);
            // Status is 201 Created for both success and a user mismatch, so callers can tell them
            // apart only by the decrypted content.
            var msg = Request.CreateResponse(HttpStatusCode.Created, EncryptedData);
            return msg;
        }

        /// <summary>
        /// Returns the detail rows behind one node of the ApprovalDetailsENC tree as an encrypted
        /// serialized DataSet. The rows are filtered by year, sub-head, payment-for, Value1 and
        /// search key.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/ApprovalRecordsENC")]
        public HttpResponseMessage ApprovalRecordsENC(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
.Where(c => c.Type == ClaimTypes.Role)
.Select(c => c.Value);
            DataSet ds = new System.Data.DataSet();
            AdminPanelAPI.Models.Approvals.ApprovalRecordsResp response = new AdminPanelAPI.Models.Approvals.ApprovalRecordsResp();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                UserAuthentication user = new UserAuthentication();
                ds = user.GetApprovalRecords(myclass.Userid, myclass.InputType,myclass.Company,myclass.Year,myclass.SubHead,myclass.PaymentFor,myclass.Value1,myclass.SearchKey);
                // Renaming the first table sets the property name it gets in the serialized
                // DataSet JSON, so clients can read the rows under "Approvals".
                if (ds.Tables.Count > 0)
                    ds.Tables[0].TableName = "Approvals";
                // Indented formatting adds whitespace before compression; the encoding steps that
                // follow match ApprovalDetailsENC.
                string sdata = JsonConvert.SerializeObject(ds, Newtonsoft.Json.Formatting.Indented).ToString();
                string publicKey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                byte[] arr = CompressData(sdata);
                byte[] arrencdata = EncryptData(arr, publicKey);
                string EncrytedData1 = Convert.ToBase64String(arrencdata);
                var msg = Request.CreateResponse(HttpStatusCode.Created, EncrytedData1);
                return msg;
            }
            else
            {
                // Unlike ApprovalDetailsENC, a user mismatch here returns the plain, unencrypted
                // string "Invalid User".
                var msg = Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
                return msg;
            }
        }

        /// <summary>
        /// Validates and stores one Base64 file for a module record, registers it and may trigger
        /// AI extraction. It then returns the full upload list for RecordID and ModuleID. A body
        /// with no Base64string skips the upload and works as a listing request, with ErrorMsg left
        /// unset.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UploadFile")]
        public HttpResponseMessage UploadFile(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
.Where(c => c.Type == ClaimTypes.Role)
.Select(c => c.Value);
            DataSet ds = new System.Data.DataSet();
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                AdminPanelAPI.Models.Dynamic.UploadFileResponse response = new AdminPanelAPI.Models.Dynamic.UploadFileResponse();
                UserAuthentication user = new UserAuthentication();
                // Convert.FromBase64String throws a FormatException on malformed input, which is
                // not caught and fails the request.
                if (myclass.Base64string != null && myclass.Base64string.Length != 0)
                {
                    byte[] bytes = Convert.FromBase64String(myclass.Base64string);
                    var mimeType = GetMimeType(bytes);
                    int valid = 0;
                    string challanid = "";
                    // Only unrecognized content (octet-stream) whose name contains ".CSI",
                    // compared in upper case, gets the special check. It is accepted only for
                    // ModuleID 80 and only if the file text contains the company tied to the job.
                    // Other unrecognized content is rejected, and anything GetMimeType recognizes
                    // is accepted.
                    if (mimeType.ToUpper() == "application/octet-stream".ToUpper() && myclass.FileName.ToUpper().Contains(".CSI"))
                    {
                        if (myclass.ModuleID==80)
                        {
                            string[] parts1 = myclass.FileName.Split('.');
                            // The job id is the text before the first dot, so "12345.csi" gives
                            // "12345". It is kept in challanid for the later status update and to
                            // keep ApplyAI from running.
                            challanid = parts1[0].ToString();
                            // The job id is bound through @value rather than concatenated, and the
                            // query maps the job's TAN to a company name.
                            string qry = "select cmp.Company from CommonDB_For_UI.dbo.TDS_TXTReportstatus txt,CommonDB_For_UI.dbo.CompanyProfile cmp where cmp.Tan=txt.tannum and txt.job_id=@value";
                            DataTable dt = new DataTable();
                            dt=user.getdatafromquery(qry,challanid,"");
                            string cmpname = "";
                            if (dt.Rows.Count > 0)
                            {
                                cmpname = dt.Rows[0]["Company"].ToString().ToUpper();
                                String str1= System.Text.Encoding.UTF8.GetString(bytes);
                                // The whole file is decoded as UTF-8 and searched
                                // case-insensitively for the company name; when no company row is
                                // found, valid stays 0.
                                if (str1.ToUpper().Contains(cmpname)) valid = 1;
                            }
                        }
                    }
                    else if (mimeType.ToUpper() == "application/octet-stream".ToUpper()) valid = 0;
                    else valid = 1;
                    if (valid == 0)
                    {
                        response.ErrorMsg = "Invalid File Format";
                    }
                    else
                    {
                        // ErrorMsg is cleared for an accepted file, but a path rejection below
                        // overwrites it.
                        response.ErrorMsg = "";
                        string filepath = "";
                        string mn = "";
                        string dt = "";
                        string yr = "";
                        // Month and day are zero-padded by hand so the folder reads yyyy/MM/dd;
                        // month 3 and day 7 become "03" and "07".
                        if (DateTime.Now.Month < 10) mn = "0" + DateTime.Now.Month; else mn = DateTime.Now.Month.ToString();
                        if (DateTime.Now.Day < 10) dt = "0" + DateTime.Now.Day; else dt = DateTime.Now.Day.ToString();
                        yr = DateTime.Now.Year.ToString();


                        string folder = yr + "/" + mn + "/" + dt;

                        string filetype = "";
                        // InputType takes precedence over FileType, and with neither set the name
                        // prefix is "Uploaded File".
                        if (myclass.InputType == null && myclass.FileType == null) filetype = "Uploaded File";
                        else if (myclass.InputType != null) filetype = myclass.InputType;
                        else if (myclass.FileType != null) filetype = myclass.FileType;

                        // ModuleID 0 is a staff profile file kept per user with no date folder.
                        // Every other module stores under
                        // <ModuleID>/yyyy/MM/dd/<type>_<RecordID>_<FileName>.
                        if (myclass.ModuleID == 0)
                        {
                            filepath = "/JAIPURSERVER/INSURANCE/StaffProfile/" + myclass.Userid + "/" + filetype + "_" + myclass.FileName;
                        }
                        else
                            filepath = "/JAIPURSERVER/INSURANCE/" + myclass.ModuleID + "/" + folder + "/" + filetype + "_" + myclass.RecordID + "_" + myclass.FileName;
                        // The check runs on the assembled path, so "." or ".." segments arriving
                        // through Userid, InputType, RecordID or FileName are caught before
                        // anything is written.
                        if (!IsStoragePath(filepath))
                        {
                            response.ErrorMsg = "Invalid File Name";
                        }
                        else
                        {
                            // The file is stored before any database row exists. FileLink points
                            // at the GetFile endpoint of the MailReadFilesURL service, with the
                            // storage path as its FilePath query value.
                            uploadfileondropbox(myclass.Base64string, myclass.FileName, filepath);
                            string FileLink = System.Configuration.ConfigurationManager.AppSettings["MailReadFilesURL"] + "api/proposal/GetFile?FilePath=" + filepath;
                            // Both the upload row and the job status update need a non-null
                            // RecordID. An empty RecordID skips the insert but can still reach the
                            // status update.
                            if (myclass.RecordID != null)
                            {
                                if (myclass.RecordID.Length > 0)
                                {
                                    // The row records user, type prefix, original name, record,
                                    // storage path, link and module id. The listing below comes
                                    // from GetUploadFiles for the same RecordID and ModuleID.
                                    user.InsertUploadFile(myclass.Userid, filetype, myclass.FileName, myclass.RecordID, filepath, FileLink, (myclass.ModuleID).ToString());
                                }
                                if(challanid.Length>0 && myclass.ModuleID == 80)
                                {
                                    // Single quotes are doubled in both values so they stay inside
                                    // the SQL string literals; this stores the uploaded file's
                                    // link against the job.
                                    string updateqry = "update CommonDB_For_UI.dbo.TDS_TXTReportstatus set csiurl='" + FileLink.Replace("'", "''") + "' where job_id='" + challanid.Replace("'", "''") + "'";
                                    user.UpdateBillseries(updateqry);
                                }
                            }
                           
                            // ApplyAI runs synchronously, so the response waits for PDF text
                            // extraction and the AI call. Module 80 reaches it only for non-CSI
                            // uploads, where challanid is empty.
                            if (myclass.ModuleID == 334 || myclass.ModuleID == 292)   ApplyAI(myclass.Base64string, myclass.ModuleID, myclass.RecordID, myclass.Userid);
                            else if (myclass.ModuleID == 80 && challanid.Length==0) ApplyAI(myclass.Base64string, myclass.ModuleID, myclass.RecordID, myclass.Userid);
                        }

                    }

                }
                DataTable dtUploadFiles = new DataTable();
                // The listing runs even after a rejected or absent upload, so the response always
                // shows what is already stored for this record.
                dtUploadFiles=user.GetUploadFiles(myclass.RecordID, myclass.ModuleID);
                response.files = new List<FileList>
                {
                    
                };
                for (int i = 0; i < dtUploadFiles.Rows.Count; i++)
                {
                    FileList filedet = new FileList();
                    filedet.FileLink =dtUploadFiles.Rows[i]["Filelink"].ToString();
                    filedet.Filename = dtUploadFiles.Rows[i]["Filename"].ToString();
                    filedet.Type = dtUploadFiles.Rows[i]["Type"].ToString();
                    filedet.UploadedBy = dtUploadFiles.Rows[i]["UploadedBy"].ToString();
                    filedet.Uploadedon = dtUploadFiles.Rows[i]["Uploadedon"].ToString();
                    // Dellink is the same fixed delete endpoint for every row; no per-file data is
                    // added to it here.
                    filedet.Dellink = "https://logpanel.panel.example/api/Login/DeleteFile";
                    
                    response.files.Add(filedet);
                }
                return Request.CreateResponse(HttpStatusCode.Created, response);
            }
            else
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }

           
        }
      /// <summary>
      /// Looks up the prompt and key for the module (334, 292 or 80; any other id passes an empty
      /// source to GetPrompt). It extracts the PDF's text, sends prompt and text to the AI endpoint
      /// and routes the parsed reply. The catch swallows every exception, so a missing prompt row,
      /// failed extraction, unparsable JSON or empty choices list just ends the step without
      /// affecting the upload response.
      /// </summary>
      protected void ApplyAI(String Base64string,int moduleid,string recorid,string userid)
        {
            try
            {
                DataSet ds = new System.Data.DataSet();
                UserAuthentication user = new UserAuthentication();
                string source = "";
                string Prompt = "";
                string AIKey = "";
                string AISource = "";
                if (moduleid == 334) source = "Approval";
                else if (moduleid == 292) source = "AIRBILLING";
                else if (moduleid == 80) source = "CHALLAN";
                // Only the first row of the first table is read for the prompt, key and source.
                ds = user.GetPrompt(source);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    Prompt = ds.Tables[0].Rows[0]["AiPrompt"].ToString();
                    AIKey = ds.Tables[0].Rows[0]["AIKey"].ToString();
                    AISource = ds.Tables[0].Rows[0]["AISource"].ToString();

                    string data = "";
                    PdfResponse pdfresp = new PdfResponse();
                    // No password is passed, so only PDFs that open without one can be read; a
                    // nonzero Errorcode skips the AI call.
                    pdfresp = getpdftext(Base64string, "");
                    if (pdfresp.Errorcode == 0)
                    {
                        data = pdfresp.Resp;
                        UI_AIReq ai = new UI_AIReq();
                        ai.dkey = AIKey;
                        ai.Source = source;
                        ai.Recordno = recorid;
                        ai.IsSourcelocal = false;
                        ai.PathURL = "";
                        // The request carries one question, the stored prompt, and one content
                        // entry, the extracted text.
                        ai.Questions = new List<Question>
                    {
                    };
                        ai.Content = new List<Question>
                    {
                    };
                        Question quest = new Question();
                        quest.Value = Prompt;
                        ai.Questions.Add(quest);
                        Question cont = new Question();
                        cont.Value = data;
                        ai.Content.Add(cont);
                        string aids = JsonConvert.SerializeObject(ai).ToString();
                        // SecurityProtocol is a process-wide setting, so this assignment affects
                        // every outgoing HTTPS call in the application.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                        var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["UtilityServicesURL"] + "api/CommonFunctions/CheckDeepseek");
                        client.Timeout = -1;
                        var request = new RestRequest(Method.POST);
                        request.AddHeader("Content-Type", "application/json");
                        request.AddParameter("application/json", aids, ParameterType.RequestBody);
                        IRestResponse response = client.Execute(request);
                        string strjson = response.Content.ToString();
                        // Code-fence markers are stripped so a reply wrapped in a fenced json
                        // block still deserializes.
                        strjson = strjson.Replace("```json", "");
                        strjson = strjson.Replace("```", "");
                        Deepseekresponse res = new Deepseekresponse();
                        res = JsonConvert.DeserializeObject<Deepseekresponse>(strjson);
                        if (moduleid == 80)
                        {
                            TdsChallanResp aitxtresp = new TdsChallanResp();
                            // The first choice's message content is itself JSON and is parsed into
                            // the module's result type; Enquiryno gets a new GUID on each call.
                            aitxtresp = JsonConvert.DeserializeObject<TdsChallanResp>(res.choices[0].message.content);
                            aitxtresp.Enquiryno = Guid.NewGuid().ToString();
                            user.Updatechallandata(aitxtresp, userid);
                        }
                        if (moduleid == 292)
                        {
                            // For module 292 the parsed bill is tagged with the AI response id and
                            // forwarded to the fetchbill endpoint. For module 334 nothing further
                            // is done with the reply here.
                            BillingAIResponse airbil = new BillingAIResponse();
                            airbil = JsonConvert.DeserializeObject<BillingAIResponse>(res.choices[0].message.content);
                            airbil.ID = res.id;
                            string biljson = JsonConvert.SerializeObject(airbil).ToString();
                            hitapicommon(System.Configuration.ConfigurationManager.AppSettings["UtilityServicesURL"] + "api/Test/fetchbill", biljson);

                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Posts a JSON body to the given URL and reads the reply text. Errors are not caught here
        /// and propagate to the caller, which in ApplyAI ends in its catch.
        /// </summary>
        protected void hitapicommon(string URL, string Json)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            var client = new RestClient(URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", Json, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            string responsedata = response.Content.ToString();
        }
        /// <summary>
        /// Sends the Base64 file and password to the ReadPDF endpoint and returns its deserialized
        /// PdfResponse. Any exception leaves the freshly constructed PdfResponse as the result. An
        /// empty reply body deserializes to null, which ApplyAI then dereferences when reading
        /// Errorcode, ending in its catch.
        /// </summary>
        public static AdminPanelAPI.Models.PdfResponse getpdftext(string Base64,string pass)
        {
            PdfResponse Json = new PdfResponse();

            try
            {
                AdminPanelAPI.Models.pdfrequest request = new AdminPanelAPI.Models.pdfrequest();
                request.base64string = Base64;
                request.Password = pass;
                string json = JsonConvert.SerializeObject(request).ToString();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["ReadPDFURL"] + "api/Proposal/ReadPDF");
                client.Timeout = -1;
                var request1 = new RestRequest(Method.POST);
                request1.AddHeader("Content-Type", "application/json");

                request1.AddParameter("application/json", json, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request1);
                string sdata = response.Content.ToString();

                Json = JsonConvert.DeserializeObject<PdfResponse>(sdata);







            }

            catch (Exception ex)
            {

            }
            return Json;


        }
        /// <summary>
        /// Simpler upload variant. It rejects all unrecognized content outright, including .CSI
        /// files, and stores under a per-user folder with no date. It registers the file when
        /// RecordID is non-empty and returns only a status string, without calling ApplyAI or
        /// listing existing files.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/UploadFile1")]
        public HttpResponseMessage UploadFile1(CommonCls myclass)
        {
            var identity = (ClaimsIdentity)User.Identity;
            if (myclass.Userid.ToUpper() != identity.Name.ToString().ToUpper())
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid User");
            }
            DataSet ds = new System.Data.DataSet();
            // Base64string is not checked first, so null or malformed input throws from
            // Convert.FromBase64String.
            byte[] bytes = Convert.FromBase64String(myclass.Base64string);
            var mimeType = GetMimeType(bytes);
            if (mimeType.ToUpper() == "application/octet-stream".ToUpper())
            {
                return Request.CreateResponse(HttpStatusCode.Created, "Invalid File Format");
            }
            else
            {
                UserAuthentication user = new UserAuthentication();
                string downlink = "";
                if (myclass.ModuleID == 0)
                {
                    // InputType is used directly as the prefix, so a null InputType makes the
                    // stored name start with "_".
                    downlink = "/JAIPURSERVER/INSURANCE/StaffProfile/" + myclass.Userid + "/" + myclass.InputType + "_" + myclass.FileName;
                }
                else
                    downlink = "/JAIPURSERVER/INSURANCE/" + myclass.ModuleID + "/" + myclass.Userid + "/" + myclass.InputType + "_" + myclass.FileName; ;
                if (!IsStoragePath(downlink))
                {
                    return Request.CreateResponse(HttpStatusCode.Created, "Invalid File Name");
                }
                uploadfileondropbox(myclass.Base64string, myclass.FileName, downlink);
                string shpath = System.Configuration.ConfigurationManager.AppSettings["MailReadFilesURL"] + "api/proposal/GetFile?FilePath=" + downlink;
                if (myclass.RecordID != null)
                {
                    if (myclass.RecordID.Length > 0)
                    {
                        user.InsertUploadFile(myclass.Userid, myclass.InputType, myclass.FileName, myclass.RecordID, downlink, shpath, (myclass.ModuleID).ToString());
                    }

                }
                // Every outcome, including rejections, is 201 Created with a plain string body.
                return Request.CreateResponse(HttpStatusCode.Created, "Success");
            }


        }

        /// <summary>
        /// Returns the file types for an input type as a DataSet whose first table is named
        /// DocumentType, which becomes its key in the serialized JSON. A result with no tables
        /// makes Tables[0] throw.
        /// </summary>
        [HttpGet]
        [Route("api/Login/GetFileType")]
        public HttpResponseMessage GetFileType(string InputType)
        {
            DataSet ds = new System.Data.DataSet();

            UserAuthentication user = new UserAuthentication();

            ds = user.GetFileTypes(InputType);
            ds.Tables[0].TableName = "DocumentType";


            return Request.CreateResponse(HttpStatusCode.Created, ds);
        }
        /// <summary>
        /// Splits on both separators and rejects the path when any trimmed segment is "." or "..",
        /// so "/A/ ../B" fails on " ..". Empty segments from a leading or doubled slash pass.
        /// </summary>
        private static bool IsStoragePath(string path)
        {
            return path.Split('/', '\\').All(s => s.Trim() != ".." && s.Trim() != ".");
        }
        /// <summary>
        /// Identifies content by comparing its first bytes with each signature in the table. It
        /// returns the first key that matches, or application/octet-stream when none does, and
        /// callers only test whether the result is octet-stream. Entries with identical signatures
        /// resolve to whichever key is enumerated first.
        /// </summary>
        protected string GetMimeType(byte[] fileBytes)
        {
            var magicBytes = new Dictionary<string, List<byte[]>>
    {
        { "image/png", new List<byte[]> { new byte[] { 0x89, 0x50, 0x4E, 0x47 } } }, // PNG
        { "image/jpeg", new List<byte[]> { new byte[] { 0xFF, 0xD8, 0xFF } } }, // JPEG
        { "image/gif", new List<byte[]> { new byte[] { 0x47, 0x49, 0x46, 0x38 } } }, // GIF
        { "application/pdf", new List<byte[]> { new byte[] { 0x25, 0x50, 0x44, 0x46 } } }, // PDF
        { "application/msword", new List<byte[]> { new byte[] { 0xD0, 0xCF, 0x11, 0xE0 } } }, // DOC
        { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } }, // DOCX
        { "application/vnd.ms-excel", new List<byte[]> { new byte[] { 0xD0, 0xCF, 0x11, 0xE0 } } }, // XLS
        { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } }, // XLSX
        { "application/zip", new List<byte[]> { new byte[] { 0x50, 0x4B, 0x03, 0x04 } } }, // ZIP
        { "image/bmp", new List<byte[]> { new byte[] { 0x42, 0x4D } } } // BMP
    };


            foreach (var kvp in magicBytes)
            {
                foreach (var magicByte in kvp.Value)
                {
                    // Files shorter than a signature skip it, so an empty array falls through to
                    // octet-stream.
                    if (fileBytes.Length >= magicByte.Length)
                    {
                        bool match = true;
                        for (int i = 0; i < magicByte.Length; i++)
                        {
                            if (fileBytes[i] != magicByte[i])
                            {
                                match = false;
                                break;
                            }
                        }

                        if (match)
                        {
                        String mime = kvp.Key;
                            // For the shared OOXML signature, the whole file is decoded as UTF-8
                            // and searched for the content-types entry name and a word/ or xl/
                            // folder name, which appear as plain text in the archive. If neither
                            // folder name is found, the matched key is kept.
                            if (mime == "application/vnd.openxmlformats-officedocument.wordprocessingml.document" ||
                                kvp.Key == "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                            {
                                string fileContents = System.Text.Encoding.UTF8.GetString(fileBytes);
                                if (fileContents.Contains("[Content_Types].xml"))
                                {
                                    if (fileContents.Contains("word/"))
                                        mime= "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                                    else if (fileContents.Contains("xl/"))
                                        mime= "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                                }
                            }

                            return mime;
                        }

                    }
                }
            }

            return "application/octet-stream"; // Default MIME type for unknown files
        }
    }
}
