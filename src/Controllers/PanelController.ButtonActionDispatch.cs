/*
 * Serves one POST endpoint shared by the dynamic panel's buttons. It optionally decrypts the
 * request, requires the posted user id to match the signed-in identity, and logs the call and
 * client IP. It then routes on the ModuleID and ButtonID pair to a handler that builds a
 * DynamicPostResp. The same response is then decorated, in order, with column settings, PDF header
 * and footer rows, default table styling and popup settings, each read from configuration keyed by
 * module and button. Column settings are seeded from the handler's result table when the pair has
 * none. The reply is encrypted again when the encryption setting is on.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.IO;
using System.Net.Mail;
using MailKit.Net.Smtp;
using MimeKit;
using System.Security.Cryptography;
using ClosedXML.Excel;
using AdminPanelAPI.Models.TDS;
using static AdminPanelAPI.Controllers.TDSController;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Web API authorization rejects callers outside the listed roles before the method body
        /// runs, so every request that reaches the user-id check below already has an authenticated
        /// identity.
        /// </summary>
        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost, Route("api/Login/PostDynamic")]
        public HttpResponseMessage PostDynamic(PostDynamicRequest myclass, string tabid = "0")
        {
            var identity = (ClaimsIdentity)User.Identity;
            var userRoles = identity.Claims.Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/role").Select(c => c.Value);

            // The Isallapiencrypt key must exist in appSettings, because a missing key yields null
            // and ToString throws before any work is done. This one value controls both decrypting
            // the request here and encrypting the reply at the end.
            string Isapiencrypt = System.Configuration.ConfigurationManager.AppSettings["Isallapiencrypt"].ToString();
            // Request decryption runs only for the exact value YES.
            if (Isapiencrypt== "YES")
            {
                // The decrypted text must be a complete JSON request, because myclass is replaced
                // by it outright. Any plain fields sent next to EncryptedData are therefore
                // discarded.
                string Decryptstring = Decryptapidata(myclass.EncryptedData);
                myclass = JsonConvert.DeserializeObject<PostDynamicRequest>(Decryptstring);
            }
            // Branches that do not assign myresp work on this initial empty object. The
            // fixed-query tables and the TDS job buttons fill it in directly, and the firewall IP
            // button returns it unchanged. The Invalid User reply also carries it.
            DynamicPostResp myresp = new DynamicPostResp();
            // The posted Userid must equal the token's name ignoring case, so ab12 and AB12 match;
            // otherwise the request ends with 400 below. A null Userid throws here instead of
            // reaching that branch.
            if (myclass.Userid.ToUpper() == identity.Name.ToString().ToUpper())
            {
                // myobj is reused further down by the button 3337 branch for its schema query.
                UserAuthentication myobj = new UserAuthentication();
                TestController myip = new TestController();
                // The client IP comes from TestController's helper and is stored twice: in the
                // per-call report and in the IP store.
                string IP = myip.getIpAddress();
                string jsondata = JsonConvert.SerializeObject(myclass).ToString();
                // Each accepted call is logged before dispatch with the method name, the IP, the
                // full serialized request (already decrypted) and the module id. The log entry
                // therefore exists even when a handler later throws.
                myobj.InsertIPReport(myclass.Userid, "PostDynamic", IP, jsondata, myclass.ModuleID.ToString());
                myip.SaveIPInformation(IP, myclass.Userid);
                // Dispatch is a first-match if/else chain on exact, case-sensitive string
                // equality. A branch testing only ModuleID (292, 316, 336, 326, 338, 339, 341,
                // 344) takes every button of that module. The button 3337 branch takes that button
                // under any module, and any pair left unmatched falls through to TEMPDATA. Several
                // handlers are reached from more than one pair, so changing one affects all of its
                // pairs.
                if (myclass.ModuleID == "298" && (myclass.ButtonID == "853" || myclass.ButtonID == "881"))
                {
                    // Buttons 853 and 881 both lead to the same Refund handler.
                    myresp = Refund(myclass);
                }
                else if (myclass.ModuleID == "292")
                    myresp = FetchBilling(myclass);
                else if (myclass.ModuleID == "316")
                    myresp = LedgerDownload(myclass);
                else if (myclass.ModuleID == "324" && myclass.ButtonID == "1614")
                    myresp = GSTR2(myclass);
                else if (myclass.ModuleID == "324" && myclass.ButtonID == "1613")
                    myresp = Verifygstotp(myclass);
                else if (myclass.ModuleID == "336")
                    myresp = GSTRReport(myclass);
                else if (myclass.ModuleID == "326")
                    myresp = UtilityFetch(myclass);
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "1781")
                    myresp = CheckPAN(myclass);
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "1782")
                    myresp = CheckAadhar(myclass);
                else if (myclass.ModuleID == "338")
                    myresp = FetchBalance(myclass);
                else if (myclass.ModuleID == "339")
                    myresp = MakePaymentFino(myclass);
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2084")
                    myresp = GetForexStock(myclass);
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2083")
                    myresp = CreateForexSaleEntry(myclass);
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2111")
                    myresp = AssignPrepaidCard(myclass);
                else if (myclass.ModuleID == "341")
                    myresp = OpenVendor(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2145")
                    myresp = FLM8(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2153")
                    myresp = FLM1(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2156")
                    myresp = FLM2(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2164")
                    myresp = FLM4(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2172")
                    myresp = FLM6(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2660")
                    myresp = FLM7(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2168")
                    myresp = FLM5(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2160")
                    myresp = FLM3(myclass);
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2263")
                    myresp = LRS(myclass);
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2181")
                    myresp = UpdateForexDocApproveStatus(myclass);
                else if (myclass.ModuleID == "344")
                    myresp = GetForexQueueReport(myclass);
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2232")
                    myresp = CreateForexPurchaseEntry(myclass);
                else if (myclass.ModuleID == "345" && myclass.ButtonID == "2268")
                {
                    // Getblivwise also serves module 309 button 2738 below, and both pairs set the
                    // checkbox flag on the handler's result.
                    myresp = Getblivwise(myclass);
                    myresp.IscheckBoxReq = true;
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2738")
                {
                    myresp = Getblivwise(myclass);
                    myresp.IscheckBoxReq = true;
                }
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2310")
                {
                    // GetStock's result is likewise marked for checkbox rows after the handler
                    // returns.
                    myresp = GetStock(myclass);
                    myresp.IscheckBoxReq = true;
                }
                else if (myclass.ModuleID == "350" && myclass.ButtonID == "2345")
                {
                    // This query is fixed and takes no request input, so it returns at most 20
                    // rows whatever PostedJson holds. The result is attached to the initial
                    // response object rather than to a handler-built one.
                    string xx = "select top(20)VC_VOUCHNO,VC_VOUCHDT,VC_AMOUNT,VC_DR_CR,VC_CODE,vc_sub_led,vc_pay_to from sampledb2025.dbo.voucher";
                    DataTable dtt = new DataTable();
                    UserAuthentication vbb = new UserAuthentication();
                    dtt = vbb.GetBlivseries(xx);
                    myresp.Table = dtt;
                    // FieldID tags the field this table belongs to. It is passed with the module
                    // and button to GetTableWidth near the end, where default table styling is
                    // read.
                    myresp.FieldID = 2343;
                    myresp.tableproperty = new List<TabledataProperty>();
                    // One row property is created per data row, numbered from 1, each with a fixed
                    // height of "30". For example, 20 returned rows give rowindex 1 through 20,
                    // and an empty result gives an empty list.
                    for (int i = 0; i < dtt.Rows.Count; i++)
                    {
                        TabledataProperty bb = new TabledataProperty();
                        bb.rowindex = i + 1;
                        bb.RowHeight = "30";
                        myresp.tableproperty.Add(bb);
                    }
                }
                else if (myclass.ModuleID == "350" && myclass.ButtonID == "2346")
                {
                    // This follows the same row-property pattern as the voucher query above, here
                    // over ticket rows after a fixed cut-off.
                    string xx = "select top(20)tk_bliv_no,tk_tkt_no,tk_cus_cod,TK_PASSGER,TK_BLIV_DT,TK_FLG_NO, TK_FARE,TK_PS_FEE, tk_net_amt from sampledb.dbo.ticket where tk_bliv_dt>'2025-08-01'";
                    DataTable dtt = new DataTable();
                    UserAuthentication vbb = new UserAuthentication();
                    dtt = vbb.GetBlivseries(xx);
                    myresp.Table = dtt;
                    // Buttons 2346 and 2349 run the identical query and differ only in the FieldID
                    // they report, 2344 versus 2348.
                    myresp.FieldID = 2344;
                    myresp.tableproperty = new List<TabledataProperty>();
                    for (int i = 0; i < dtt.Rows.Count; i++)
                    {
                        TabledataProperty bb = new TabledataProperty();
                        bb.rowindex = i + 1;
                        bb.RowHeight = "30";
                        myresp.tableproperty.Add(bb);
                    }
                }
                else if (myclass.ModuleID == "350" && myclass.ButtonID == "2349")
                {
                    string xx = "select top(20)tk_bliv_no,tk_tkt_no,tk_cus_cod,TK_PASSGER,TK_BLIV_DT,TK_FLG_NO, TK_FARE,TK_PS_FEE, tk_net_amt from sampledb.dbo.ticket where tk_bliv_dt>'2025-08-01'";
                    DataTable dtt = new DataTable();
                    UserAuthentication vbb = new UserAuthentication();
                    dtt = vbb.GetBlivseries(xx);
                    myresp.Table = dtt;
                    myresp.FieldID = 2348;
                    myresp.tableproperty = new List<TabledataProperty>();
                    for (int i = 0; i < dtt.Rows.Count; i++)
                    {
                        TabledataProperty bb = new TabledataProperty();
                        bb.rowindex = i + 1;
                        bb.RowHeight = "30";
                        myresp.tableproperty.Add(bb);
                    }
                }
                

                else if (myclass.ModuleID == "351" && myclass.ButtonID == "2352")
                {
                    // The IP to allow comes from field 2351, and if that field repeats the last
                    // value wins. PostedJson must not be null, or the foreach throws.
                    string IPadd = "";
                    foreach (PostedJson vas in myclass.PostedJson)
                        if (vas.FieldID == "2351")
                            IPadd = vas.FieldValue;
                    // An empty or absent field skips the update. Either way this branch returns
                    // the initial empty response with no message.
                    if(IPadd.Length > 0)
                    {
                        UserAuthentication myobj1 = new UserAuthentication();
                        // UpdteFirewallIP receives the value exactly as posted, plus the caller's
                        // user id; this branch does no format check.
                        myobj1.UpdteFirewallIP(IPadd, myclass.Userid);
                    }
                }
                else if (myclass.ModuleID == "352" && myclass.ButtonID == "2377")
                {
                    myresp = Calforexgst(myclass);
                }
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2390")
                {
                    myresp = Updatebrokerforex(myclass);
                }
                else if (myclass.ModuleID == "54" && myclass.ButtonID == "2393")
                {
                    myresp = Brokerage(myclass);
                }
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2395")
                {
                    myresp = SendPaymentLink(myclass);
                }
                else if (myclass.ModuleID == "340" && myclass.ButtonID == "2402")
                {
                    myresp = SendKYCLink(myclass);
                }
                else if (myclass.ModuleID == "355" && myclass.ButtonID == "2410")
                {
                    myresp = DisplayNewsLetter(myclass);
                }
                else if (myclass.ModuleID == "355" && myclass.ButtonID == "2411")
                {
                    myresp = SendNewsLetter(myclass);
                }
                else if (myclass.ModuleID == "67" && myclass.ButtonID == "2413")
                {
                    myresp = SaveLeadCustomerDetails(myclass);
                }
                else if (myclass.ModuleID == "356" && myclass.ButtonID == "2511")
                {
                    myresp = SaveMotorQuotes(myclass);
                }
                else if (myclass.ModuleID == "67" && myclass.ButtonID == "2419")
                {
                    myresp = Whatsappsend(myclass);
                }
                else if (myclass.ModuleID == "67" && myclass.ButtonID == "2514")
                {
                    myresp = SaveMotorDetails(myclass);
                }
                else if (myclass.ModuleID == "67" && myclass.ButtonID == "2418")
                {
                    myresp = UpdateLeadComments(myclass);
                }
                else if (myclass.ModuleID == "357" && myclass.ButtonID == "2620")
                {
                    myresp = CompanyinsLogin(myclass);
                }
                else if (myclass.ModuleID == "357" && myclass.ButtonID == "2535")
                {
                    myresp = Vehicleinsfetch(myclass);
                }
                else if (myclass.ModuleID == "357" && myclass.ButtonID == "2535")
                {
                    myresp = VehicleinsQuotefetch(myclass);
                }
                else if (myclass.ModuleID == "343" && myclass.ButtonID == "2663")
                {
                    myresp = GetUploadedFiles(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2678")
                {
                    myresp = CheckVendorPAN(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2679")
                {
                    myresp = CheckVendorGST(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2677")
                {
                    myresp = CheckVendorbank(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "1135")
                {
                    // SavePostDynamicData is shared with module 354 button 2074 further down.
                    myresp = SavePostDynamicData(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "1128")
                {
                    myresp = RaisePayment(myclass);
                }
                else if (myclass.ModuleID == "334" && myclass.ButtonID == "2707")
                {
                    myresp = CreateVoucherbyap(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "1631")
                {
                    myresp = CheckPartyGST(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2713")
                {
                    myresp = CheckPartybank(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2074")
                {
                    myresp = SavePostDynamicData(myclass);
                }
                else if (myclass.ModuleID == "296" && myclass.ButtonID == "2725")
                {
                    myresp = entriesbyidforvoucher(myclass);
                }
                else if (myclass.ModuleID == "359" && myclass.ButtonID == "2749")
                {
                    myresp = staffpendingreport(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2761")
                {
                    myresp = getsupperson(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2765")
                {
                    // getledger, getdaywise, getaccountstatement and getyearwise each serve one
                    // module 309 button and one module 354 button, so both modules get the same
                    // output for them.
                    myresp = getledger(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2814")
                {
                    myresp = getledger(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2767")
                {
                    myresp = getdaywise(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2819")
                {
                    myresp = getdaywise(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2769")
                {
                    myresp = getaccountstatement(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2823")
                {
                    myresp = getaccountstatement(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2771")
                {
                    myresp = getyearwise(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2821")
                {
                    myresp = getyearwise(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2773")
                {
                    myresp = getmappingdata(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2775")
                {
                    myresp = getvendorproducts(myclass);
                }
                else if (myclass.ModuleID == "334" && myclass.ButtonID == "2777")
                {
                    myresp = getgstentries(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2783")
                {
                    // FetchEmail, GetCorres and GetGstEntries are likewise each shared between a
                    // module 309 button and a module 354 button.
                    myresp = FetchEmail(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2827")
                {
                    myresp = FetchEmail(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2786")
                {
                    myresp = GetAuxplans(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2790")
                {
                    myresp = GetCommissions(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2792")
                {
                    myresp = CommEntries(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2795")
                {
                    myresp = GetCorres(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2833")
                {
                    myresp = GetCorres(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2797")
                {
                    myresp = GetGstEntries(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2834")
                {
                    myresp = GetGstEntries(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2802")
                {
                    myresp = Updateemailtemplates(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2803")
                {
                    myresp = GetFixedDeparture(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2805")
                {
                    myresp = GetGifcards(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2807")
                {
                    myresp = GetSimCarddata(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2809")
                {
                    myresp = GetCurrencydata(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2815")
                {
                    myresp = GetVisa(myclass);
                }
                else if (myclass.ModuleID == "309" && myclass.ButtonID == "2824")
                {
                    myresp = GetCC(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2828")
                {
                    myresp = GetCom(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2830")
                {
                    myresp = Getpartycomentries(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2840")
                {
                    myresp = Getutilityassigned(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2842")
                {
                    myresp = GetTrainings(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2844")
                {
                    myresp = GetExams(myclass);
                }
                else if (myclass.ModuleID == "354" && myclass.ButtonID == "2845")
                {
                    // Module 354 button 2845 and module 324 button 2847 call TEMPDATA explicitly;
                    // it is the same handler used for any unmatched pair at the end.
                    myresp = TEMPDATA(myclass);
                }
                else if (myclass.ModuleID == "324" && myclass.ButtonID == "2847")
                {
                    myresp = TEMPDATA(myclass);
                }
                else if (myclass.ModuleID == "369" && myclass.ButtonID == "3700")
                {
                    myresp = GetPricing(myclass);
                }
                else if (myclass.ModuleID == "80" && myclass.ButtonID == "2887")
                {
                    // Buttons 2887 and 3090 share gettdsdata, and only 3090 marks the result for
                    // checkboxes here.
                    myresp = gettdsdata(myclass);
                }
                else if (myclass.ModuleID == "80" && myclass.ButtonID == "3090")
                {
                    myresp = gettdsdata(myclass);
                    myresp.IscheckBoxReq = true;
                }
                else if (myclass.ModuleID == "363" && myclass.ButtonID == "3364")
                {
                    // The template is read from disk under the HostingPath setting on every call,
                    // so a missing file throws from File.ReadAllBytes instead of returning a
                    // message. A fresh response replaces the initial one and carries only the file
                    // as Base64 plus its download name.
                    string filepath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + @"AdminPanel\Formats\comparformat.xlsx";
                    Byte[] bytes = File.ReadAllBytes(filepath);
                    myresp = new DynamicPostResp();
                    myresp.Base64string = Convert.ToBase64String(bytes);
                    myresp.Filename = "comparformat.xlsx";
                    myresp.IscheckBoxReq = true;
                }
                else if (myclass.ModuleID == "80" && myclass.ButtonID == "3089")
                {
                    // The company name comes from field 2886, with the last value winning. An
                    // absent field leaves it empty, which takes the else path below.
                    string cname = "";
                    foreach (PostedJson vas in myclass.PostedJson)
                        if (vas.FieldID == "2886")
                            cname = vas.FieldValue;
                    TDSController myobj2 = new TDSController();
                    CommonCls cls = new CommonCls();
                    cls.Company = cname;
                    // A case-insensitive substring match on the company name picks the input and
                    // calculation types. A match yields SALARY with 24Q; anything else, including
                    // an empty name, yields NON with 26Q.
                    if (cname.ToUpper().Contains("NAYSA"))
                    {
                        cls.InputType = "SALARY";
                        cls.CalcType = "24Q";
                    }
                    else
                    {
                        cls.InputType = "NON";
                        cls.CalcType = "26Q";
                    }
                    cls.Userid = myclass.Userid;
                    tdsjobresp ttt = new tdsjobresp();
                    // getchallanjson receives the company, both types and the user id, and returns
                    // a status and a job id.
                    ttt = myobj2.getchallanjson(cls);
                    // The job status is echoed as both Message and remarks whatever its value.
                    // Status must not be null, since it is upper-cased in the test below.
                    myresp.Message = ttt.Status;
                    myresp.remarks = ttt.Status;
                    myresp.fields = new List<RespFields>();
                    // Only a status equal to succeeded, ignoring case, returns the JobID in field
                    // 3093, which button 3092 then reads back from PostedJson.
                    if (ttt.Status.ToUpper() == "succeeded".ToUpper())
                    {
                        RespFields rr = new RespFields();
                        rr.FieldID = "3093";
                        rr.Value = ttt.JobID;
                        rr.FieldName = "JobID";
                        rr.Visibility = true;
                        myresp.fields.Add(rr);
                    }
                }
                else if (myclass.ModuleID == "80" && myclass.ButtonID == "3092")
                {
                    string cname = "";
                    string Orderid = "";
                    // Field 2886 carries the company and field 3093 the job id produced by button
                    // 3089; for either field the last occurrence wins.
                    foreach (PostedJson vas in myclass.PostedJson)
                        if (vas.FieldID == "2886")
                            cname = vas.FieldValue;
                        else if (vas.FieldID == "3093")
                            Orderid = vas.FieldValue;
                    // isnull turns a missing CSI URL into an empty string, so the length test
                    // below treats NULL and empty alike.
                    string query = "select isnull(csiurl,'') as csiurl from [CommonDB_For_UI].[dbo].[TDS_TXTReportstatus] where job_id=@value";
                    DataTable Useraccess = new DataTable();
                    UserAuthentication myobj1 = new UserAuthentication();
                    // The job id is handed over for the @value placeholder rather than being
                    // spliced into the SQL text.
                    Useraccess = myobj1.getdatafromquery(query, Orderid, "");
                    // When no status row exists for the job id, the response keeps the initial
                    // empty message.
                    if (Useraccess.Rows.Count > 0)
                    {
                        if(Useraccess.Rows[0]["csiurl"].ToString().Length > 0)
                        {
                            TDSController myobj2 = new TDSController();
                            // GenerateFVU runs only once a CSI URL is recorded for the job, and
                            // the text it returns becomes both the message and the remarks.
                            string dddd = myobj2.GenerateFVU(Orderid);
                            myresp.remarks = dddd;
                            myresp.Message = dddd;
                        }
                        else
                        {
                            // Without a CSI URL, the user is told to upload the CSI file named
                            // after the job id first.
                            myresp.remarks = "Upload CSI File with name jobid";
                            myresp.Message = "Upload CSI File with name jobid";
                        }
                        
                    }
                }

                else if (myclass.ButtonID == "3337")
                {
                    // This branch tests ButtonID alone, so it matches button 3337 under any module
                    // not caught by an earlier branch. It builds an Excel template whose header
                    // row lists every column of the DirectorDetails table.
                    string query = "select *from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@value";
                    DataTable Useraccess = new DataTable();
                    // The table name is passed for @value, and the result holds one row per column
                    // of that table.
                    Useraccess = myobj.getdatafromquery(query, "DirectorDetails", "");
                    DataTable dt = new DataTable();
                    // Each schema row becomes a string column named after Column_name, in the
                    // order the schema query returns them.
                    for (int i = 0; i < Useraccess.Rows.Count; i++)
                        dt.Columns.Add(Useraccess.Rows[i]["Column_name"].ToString(), typeof(string));
                    DataRow dr;
                    dr = dt.NewRow();
                    // At least one column is required, because with none Rows[0] throws. Setting
                    // one cell gives the sheet a single blank data row under the headers.
                    dr[Useraccess.Rows[0]["Column_name"].ToString()] = "";
                    dt.Rows.Add(dr);
                    string filepath = System.Configuration.ConfigurationManager.AppSettings["HostingPath"] + "AdminPanelAPI\\FILES\\directors.xlsx";
                    string url = "https://panel.example/FILES/directors.xlsx";
                    using (XLWorkbook wb = new XLWorkbook())
                    {
                        // ClosedXML writes the DataTable with its column names as the header row,
                        // and AdjustToContents then sizes each column to its content.
                        var worksheet = wb.Worksheets.Add(dt, "Sheet1");
                        worksheet.Columns().AdjustToContents();
                        // Every call writes to the same path under HostingPath, and the fixed
                        // address held in url is returned in field 3338.
                        wb.SaveAs(filepath);
                    }
                    myresp = new DynamicPostResp();
                    myresp.fields = new List<RespFields>();
                    RespFields bb = new RespFields();
                    bb.Visibility = true;
                    bb.FieldID = "3338";
                    bb.Value = url;
                    myresp.fields.Add(bb);
                }
                else
                {
                    // Any module and button pair not matched above is handled by TEMPDATA.
                    myresp = TEMPDATA(myclass);
                }
                // Single quotes are doubled so the ids can sit inside the single-quoted literals
                // of the text query below. A null id becomes an empty literal when concatenated.
                string safeModuleID = myclass.ModuleID == null ? null : myclass.ModuleID.Replace("'", "''");
                string safeButtonID = myclass.ButtonID == null ? null : myclass.ButtonID.Replace("'", "''");
                string cc = "select * from CommonDB_For_UI.dbo.TableWidths where moduleid='" + safeModuleID + "' and ButtonID='" + safeButtonID + "'";
                DataTable dt1 = new DataTable();
                UserAuthentication aa7 = new UserAuthentication();
                // Column settings for this module and button come from TableWidths. A null result
                // skips every column step, so TableWidth stays unset.
                dt1 = aa7.GetBlivseries(cc);
                if (dt1 != null)
                {
                    // This handles first use of a pair: when no settings exist and the handler
                    // returned a table, one default row is inserted per result column so later
                    // calls find settings. For example, a 7-column result with no stored rows
                    // triggers 7 InsertTableWidth calls, and the re-read below would then return 7
                    // rows.
                    if (dt1.Rows.Count == 0)
                    {
                        if (myresp.Table != null)
                        {
                            dt1 = myresp.Table;
                            for (int i = 0; i < dt1.Columns.Count; i++)
                            {
                                // ButtonID is used exactly as posted here, so a null ButtonID
                                // throws.
                                aa7.InsertTableWidth(myclass.ModuleID, dt1.Columns[i].ColumnName.ToString(), myclass.ButtonID.ToString(), myclass.Userid);
                            }
                        }
                    }
                    // Re-reading after the optional seeding lets freshly inserted defaults appear
                    // in this same response.
                    dt1 = new DataTable();
                    dt1 = aa7.GetBlivseries(cc);
                    myresp.TableWidth = new List<tabwidarray>();
                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        bool isLink = false;
                        // Islink is parsed leniently, so an empty or unrecognised value leaves
                        // IsLink false. IsDisplay below uses bool.Parse and throws on anything but
                        // true or false text, and ButtonID and ModuleID must be numeric for
                        // int.Parse.
                        bool.TryParse(dt1.Rows[i]["Islink"].ToString(), out isLink);
                        tabwidarray kk = new tabwidarray();
                        kk.ButtonID = int.Parse(dt1.Rows[i]["ButtonID"].ToString());
                        kk.Colname = dt1.Rows[i]["Colname"].ToString();
                        kk.height = dt1.Rows[i]["height"].ToString();
                        kk.ColWidth = dt1.Rows[i]["ColWidth"].ToString();
                        kk.Fieldname = dt1.Rows[i]["Fieldname"].ToString();
                        kk.Inputtype = dt1.Rows[i]["FieldType"].ToString();
                        kk.IsDisplay = bool.Parse(dt1.Rows[i]["IsDisplay"].ToString());
                        kk.ModuleID = int.Parse(dt1.Rows[i]["ModuleID"].ToString());
                        kk.UserID = dt1.Rows[i]["FieldType"].ToString();
                        kk.UpdateDate = dt1.Rows[i]["UpdateDate"].ToString();
                        kk.ReadServerName = dt1.Rows[i]["ReadServerName"].ToString();
                        kk.ReadDBName = dt1.Rows[i]["ReadDBName"].ToString();
                        kk.ReadtableName = dt1.Rows[i]["ReadtableName"].ToString();
                        kk.ReadcolumnName = dt1.Rows[i]["ReadcolumnName"].ToString();
                        kk.IsLink = isLink;
                        kk.Linkopencolumn = dt1.Rows[i]["LinkOpencolumn"].ToString();
                        kk.Colors = new List<tabcolor>();
                        // Only for module 54 button 2153, the TYPE and DESCRIPTION columns get two
                        // value-to-colour rules each, with the column name compared
                        // case-insensitively. Every other column keeps an empty Colors list.
                        if (myclass.ButtonID == "2153" && myclass.ModuleID == "54" && kk.Colname.ToUpper() == "TYPE")
                        {
                            tabcolor bb1 = new tabcolor();
                            bb1.Color = "#f01313";
                            bb1.Value = "PURCHASE";
                            kk.Colors.Add(bb1);
                            bb1 = new tabcolor();
                            bb1.Color = "#0ea41c";
                            bb1.Value = "SALE";
                            kk.Colors.Add(bb1);
                        }
                        if (myclass.ButtonID == "2153" && myclass.ModuleID == "54" && kk.Colname.ToUpper() == "DESCRIPTION")
                        {
                            tabcolor bb1 = new tabcolor();
                            bb1.Color = "#f01313";
                            bb1.Value = "Opening";
                            kk.Colors.Add(bb1);
                            bb1 = new tabcolor();
                            bb1.Color = "#0ea41c";
                            bb1.Value = "Closing Balance (Purchase-Sale)";
                            kk.Colors.Add(bb1);
                        }

                        myresp.TableWidth.Add(kk);
                    }
                }

                DataSet dpdf = new DataSet();
                // Header and footer layout comes as a DataSet whose first table holds header cells
                // and second holds footer cells. ModuleID and ButtonID must parse as integers
                // here, so a non-numeric id throws, even for the any-module button 3337.
                dpdf = aa7.GetPDFHeaderFooter(Int32.Parse(myclass.ModuleID), Int32.Parse(myclass.ButtonID));
                myresp.HeaderRows = new List<Rowscols>();
                myresp.FooterRows = new List<Rowscols>();
                // Header rows are built only when the header table has cells; otherwise HeaderRows
                // stays an empty list.
                if (dpdf.Tables[0].Rows.Count > 0)
                {
                    string fromdt = "";
                    string todt = "";
                    // From and to dates are gathered across the field ids of all date-bearing
                    // reports at once, and whichever matching field comes last wins. They are used
                    // only by the report-specific header cells added below.
                    foreach (PostedJson vas in myclass.PostedJson)
                    {
                        if (vas.FieldID == "2152" || vas.FieldID == "2155" || vas.FieldID == "2158" || vas.FieldID == "2170" || vas.FieldID == "2658" || vas.FieldID == "2166" || vas.FieldID == "2762")
                            fromdt = vas.FieldValue;
                        if (vas.FieldID == "2159" || vas.FieldID == "2171" || vas.FieldID == "2659" || vas.FieldID == "2167" || vas.FieldID == "2763")
                            todt = vas.FieldValue;
                    }
                    DataView view = new DataView(dpdf.Tables[0]);
                    // Distinct rowindex values give one header row each, and cells that share an
                    // index are grouped into it. For example, cells with rowindex 1, 1 and 2 yield
                    // two rows, the first holding two cells.
                    DataTable distinctValues = view.ToTable(true, "rowindex");
                    for (int j = 0; j < distinctValues.Rows.Count; j++)
                    {
                        Rowscols cls = new Rowscols();
                        cls.Index = Int32.Parse(distinctValues.Rows[j]["rowindex"].ToString());
                        cls.Data = new List<HeaderData>();
                        // Clone copies only the schema, and ImportRow then copies each matching
                        // cell into it, leaving the source table as it was.
                        DataTable d1 = dpdf.Tables[0].Clone();
                        DataRow[] foundRows;
                        foundRows = dpdf.Tables[0].Select("rowindex='" + cls.Index + "'");
                        foreach (DataRow dr in foundRows)
                        {
                            d1.ImportRow(dr);
                        }
                        for (int i = 0; i < d1.Rows.Count; i++)
                        {
                            HeaderData kk = new HeaderData();
                            kk.Align = d1.Rows[i]["Align"].ToString();
                            // HeaderBackground, InsideBorder and OutsideBorder are response-wide,
                            // so each cell overwrites them and the last cell processed wins. The
                            // footer loop overwrites them again when footer cells exist.
                            myresp.HeaderBackground = d1.Rows[i]["Background"].ToString();
                            kk.bgcolor = d1.Rows[i]["bgcolor"].ToString();
                            kk.Bordercolor = d1.Rows[i]["Bordercolor"].ToString();
                            kk.FontColor = d1.Rows[i]["FontColor"].ToString();
                            kk.FontName = d1.Rows[i]["FontName"].ToString();
                            kk.FontSize = d1.Rows[i]["FontSize"].ToString();
                            kk.ImgHeight = d1.Rows[i]["ImgHeight"].ToString();
                            kk.IMGUrl = d1.Rows[i]["IMGUrl"].ToString();
                            kk.ImgWidth = d1.Rows[i]["ImgWidth"].ToString();
                            // The border and style flags go through bool.Parse, so any stored
                            // value other than true or false text makes the whole request fail.
                            myresp.InsideBorder = bool.Parse(d1.Rows[i]["InsideBorder"].ToString());
                            kk.IsBold = bool.Parse(d1.Rows[i]["IsBold"].ToString());
                            kk.IsDisplay = bool.Parse(d1.Rows[i]["IsDisplay"].ToString());
                            kk.IsItallic = bool.Parse(d1.Rows[i]["IsItallic"].ToString());
                            kk.IsUnderline = bool.Parse(d1.Rows[i]["IsUnderline"].ToString());
                            kk.ItemValue = d1.Rows[i]["Value"].ToString();
                            myresp.OutsideBorder = bool.Parse(d1.Rows[i]["OutsideBorder"].ToString());
                            kk.Padbottom = d1.Rows[i]["Padbottom"].ToString();
                            kk.Padleft = d1.Rows[i]["Padleft"].ToString();
                            kk.Padright = d1.Rows[i]["Padright"].ToString();
                            kk.Padtop = d1.Rows[i]["Padtop"].ToString();
                            kk.Position = d1.Rows[i]["Position"].ToString();
                            cls.Data.Add(kk);
                        }
                        // Some module 54 reports get an extra date cell appended to a fixed header
                        // row. DateTime.Parse reads the posted date in the server's current
                        // culture and throws on an empty value, so these buttons need their date
                        // fields posted.
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2153" && cls.Index == 6)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "700";
                            ll.Align = "RIGHT";
                            ll.bgcolor = "";
                            // The date is reformatted as two-digit day, two-digit month and
                            // four-digit year, separated by hyphens.
                            ll.ItemValue = DateTime.Parse(fromdt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2160" && cls.Index == 5)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "0";
                            ll.Align = "CENTER";
                            ll.bgcolor = "";
                            // The period text joins both dates as "Period: from To to", so both
                            // fields must parse.
                            ll.ItemValue = "Period: "+DateTime.Parse(fromdt).ToString("dd-MM-yyyy") +" To "+ DateTime.Parse(todt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2168" && cls.Index == 4)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "0";
                            ll.Align = "CENTER";
                            ll.bgcolor = "";
                            ll.ItemValue = "Period: " + DateTime.Parse(fromdt).ToString("dd-MM-yyyy") + " To " + DateTime.Parse(todt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2172" && cls.Index == 5)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "0";
                            ll.Align = "CENTER";
                            ll.bgcolor = "";
                            ll.ItemValue = "Period: " + DateTime.Parse(fromdt).ToString("dd-MM-yyyy") + " To " + DateTime.Parse(todt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2660" && cls.Index == 5)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "0";
                            ll.Align = "CENTER";
                            ll.bgcolor = "";
                            ll.ItemValue = "Period: " + DateTime.Parse(fromdt).ToString("dd-MM-yyyy") + " To " + DateTime.Parse(todt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        if (myclass.ModuleID == "54" && myclass.ButtonID == "2156" && cls.Index == 6)
                        {
                            HeaderData ll = new HeaderData();
                            ll.Position = "70";
                            ll.Align = "LEFT";
                            ll.bgcolor = "";
                            ll.ItemValue = DateTime.Parse(fromdt).ToString("dd-MM-yyyy");
                            cls.Data.Add(ll);
                        }
                        myresp.HeaderRows.Add(cls);
                    }
                    // Button 2164 of module 54 reads its own date fields, 2162 and 2163. It
                    // appends a centred period row with index 5 after the table-driven rows, even
                    // if a row with that index already exists, and clears the shared
                    // HeaderBackground. This runs only when the header table had cells.
                    if (myclass.ModuleID == "54" && myclass.ButtonID == "2164")
                    {
                        string fromdt1 = "";
                        string todt1 = "";
                        foreach (PostedJson vas in myclass.PostedJson)
                        {
                            if (vas.FieldID == "2162")
                                fromdt1 = vas.FieldValue;
                            if (vas.FieldID == "2163")
                                todt1 = vas.FieldValue;

                        }
                        Rowscols cls1 = new Rowscols();
                        cls1.Index =5;
                        cls1.Data = new List<HeaderData>();
                        HeaderData ll = new HeaderData();
                        ll.Align = "CENTER";
                        myresp.HeaderBackground = "";
                        ll.bgcolor = "";
                        ll.ItemValue ="Period From "+ DateTime.Parse(fromdt1).ToString("dd-MM-yyyy") + " To " + DateTime.Parse(todt1).ToString("dd-MM-yyyy");
                        ll.Position = "600";
                        cls1.Data.Add(ll);
                        myresp.HeaderRows.Add(cls1);
                    }
                }
                // Footer rows are grouped the same way as header rows, but without report-specific
                // cells. The returned DataSet must contain this second table.
                if (dpdf.Tables[1].Rows.Count > 0)
                {
                    DataView view = new DataView(dpdf.Tables[1]);
                    DataTable distinctValues = view.ToTable(true, "rowindex");
                    for (int j = 0; j < distinctValues.Rows.Count; j++)
                    {
                        Rowscols cls = new Rowscols();
                        cls.Index = Int32.Parse(distinctValues.Rows[j]["rowindex"].ToString());
                        cls.Data = new List<HeaderData>();
                        DataTable d1 = dpdf.Tables[1].Clone();
                        DataRow[] foundRows;
                        foundRows = dpdf.Tables[1].Select("rowindex='" + cls.Index + "'");
                        foreach (DataRow dr in foundRows)
                        {
                            d1.ImportRow(dr);
                        }
                        for (int i = 0; i < d1.Rows.Count; i++)
                        {
                            HeaderData kk = new HeaderData();
                            kk.Align = d1.Rows[i]["Align"].ToString();
                            myresp.HeaderBackground = d1.Rows[i]["Background"].ToString();
                            kk.bgcolor = d1.Rows[i]["bgcolor"].ToString();
                            kk.Bordercolor = d1.Rows[i]["Bordercolor"].ToString();
                            kk.FontColor = d1.Rows[i]["FontColor"].ToString();
                            kk.FontName = d1.Rows[i]["FontName"].ToString();
                            kk.FontSize = d1.Rows[i]["FontSize"].ToString();
                            kk.ImgHeight = d1.Rows[i]["ImgHeight"].ToString();
                            kk.IMGUrl = d1.Rows[i]["IMGUrl"].ToString();
                            kk.ImgWidth = d1.Rows[i]["ImgWidth"].ToString();
                            myresp.InsideBorder = bool.Parse(d1.Rows[i]["InsideBorder"].ToString());
                            kk.IsBold = bool.Parse(d1.Rows[i]["IsBold"].ToString());
                            kk.IsDisplay = bool.Parse(d1.Rows[i]["IsDisplay"].ToString());
                            kk.IsItallic = bool.Parse(d1.Rows[i]["IsItallic"].ToString());
                            kk.IsUnderline = bool.Parse(d1.Rows[i]["IsUnderline"].ToString());
                            kk.ItemValue = d1.Rows[i]["Value"].ToString();
                            myresp.OutsideBorder = bool.Parse(d1.Rows[i]["OutsideBorder"].ToString());
                            kk.Padbottom = d1.Rows[i]["Padbottom"].ToString();
                            kk.Padleft = d1.Rows[i]["Padleft"].ToString();
                            kk.Padright = d1.Rows[i]["Padright"].ToString();
                            kk.Padtop = d1.Rows[i]["Padtop"].ToString();
                            kk.Position = d1.Rows[i]["Position"].ToString();
                            cls.Data.Add(kk);
                        }
                        myresp.FooterRows.Add(cls);
                    }
                }
                // Default table styling starts as an empty object and is filled only when stored
                // styling exists.
                myresp.tabledefaultcss = new Tableformatting();
                DataSet dpdf1 = new DataSet();
                // GetTableWidth is keyed by module, button and whatever FieldID the handler set.
                // The first row of its second table supplies the defaults, and any further rows
                // are ignored.
                dpdf1 = aa7.GetTableWidth(Int32.Parse(myclass.ModuleID), myclass.ButtonID, myresp.FieldID);
                if (dpdf1.Tables[1].Rows.Count > 0)
                {
                    DataTable dt2 = new DataTable();
                    dt2 = dpdf1.Tables[1];
                    myresp.tabledefaultcss.Align = dt2.Rows[0]["Align"].ToString();
                    myresp.tabledefaultcss.bgcolor = dt2.Rows[0]["bgcolor"].ToString();
                    myresp.tabledefaultcss.FontColor = dt2.Rows[0]["FontColor"].ToString();
                    myresp.tabledefaultcss.FontName = dt2.Rows[0]["FontName"].ToString();
                    myresp.tabledefaultcss.FontSize = dt2.Rows[0]["FontSize"].ToString();
                    // These style flags also use bool.Parse and throw on non-boolean text.
                    myresp.tabledefaultcss.IsBold = bool.Parse(dt2.Rows[0]["IsBold"].ToString());
                    myresp.tabledefaultcss.IsItallic = bool.Parse(dt2.Rows[0]["IsItallic"].ToString());
                    myresp.tabledefaultcss.IsUnderline = bool.Parse(dt2.Rows[0]["IsUnderline"].ToString());
                    myresp.tabledefaultcss.Clsicon = dt2.Rows[0]["Clsicon"].ToString();
                    myresp.tabledefaultcss.Clsiconcolor = dt2.Rows[0]["Clsiconcolor"].ToString();
                    myresp.tabledefaultcss.RowHeight = dt2.Rows[0]["RowHeight"].ToString();
                }
                // Every successful response leaves with the checkbox flag set and with popup
                // settings of a centred popup, not a side drawer, with height "50" and width "80".
                // This applies whatever the branch chose earlier.
                myresp.IscheckBoxReq = true;
                myresp.popupdrawersettings = new Popup_Drawer();
                myresp.popupdrawersettings.IsPopup = true;
                myresp.popupdrawersettings.IsSidedrawer = false;
                myresp.popupdrawersettings.popheight = "50";
                myresp.popupdrawersettings.popupwidth = "80";
                myresp.popupdrawersettings.Pos_Trans = "CENTER";
                // Here the setting is upper-cased before the check. When it reads YES, the whole
                // response is serialized, encrypted, and returned as a JSON string body.
                if (Isapiencrypt.ToUpper() == "YES")
                {
                    string encjsondata = Encryptapidata(JsonConvert.SerializeObject(myresp).ToString());
                    // Success uses 201 Created whether or not the body is encrypted.
                    return Request.CreateResponse(HttpStatusCode.Created, encjsondata);
                }
                else
                    return Request.CreateResponse(HttpStatusCode.Created, myresp);
            }
            else
            {
                // A user-id mismatch returns 400 with only this message, unencrypted even when
                // encryption is on.
                myresp.Message = "Invalid User";
                return Request.CreateResponse(HttpStatusCode.BadRequest, myresp);
            }
        }
    }
}
