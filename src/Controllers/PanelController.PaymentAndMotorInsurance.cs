/*
 * Partial panel controller handlers that each read a posted dynamic form, matched by numeric field
 * IDs, and answer with a DynamicPostResp that carries remarks, a message and optional field values
 * for the form. The payment handlers record an approval against a vendor found by reference
 * number, and later post journal vouchers into a year-specific database, with GST split lines when
 * the approval asks for them. The motor-insurance handlers write call data, update lead comments,
 * call an external utility service to log in or fetch vehicle data, and map the stored vehicle row
 * back onto form fields. SendEmail and SendWhatsapp are low-level senders that build an SMTP
 * message or a JSON POST from their arguments.
 */
using AdminPanelAPI.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Records a payment approval for the vendor whose due-date row matches the posted voucher
        /// reference, and reports "Vendor Not Found" when no row matches.
        /// </summary>
        protected DynamicPostResp RaisePayment(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                UserAuthentication objauth = new UserAuthentication();
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();
                string vouchno = "";
                string amount = "";

                // When a field ID is posted more than once, the last value wins, because each
                // match simply overwrites the variable.
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "1122")
                    {
                        vouchno = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2668")
                    {
                        amount = postjson.FieldValue;
                    }
                }
                string flquery = "";
                flquery = "select *  from insurance.dbo.vendor_due_date where refno=@value";
                DataTable flproductvalue = new DataTable();
                // The reference number is passed next to the query text, which names it through
                // the @value placeholder, so it does not appear in the SQL string itself.
                flproductvalue = objauth.getdatafromquery(flquery, vouchno, "");

                // Only the first matching row is used, so when several due-date rows share a
                // refno, the vendor comes from whichever row the query returns first.
                if (flproductvalue.Rows.Count > 0)
                {
                    // The amount goes through as the raw posted string, unparsed; AddApproval
                    // receives it together with the requesting user and the vendor name.
                    objauth.AddApproval(myclass.Userid, amount, flproductvalue.Rows[0]["vendor"].ToString());

                    objresp.remarks = "Success";
                    objresp.Message = "Success";
                    objresp.fields = new List<RespFields>();

                    objresp.FieldID = 0;
                    objresp.TabVisibility = true;
                }
                else
                {
                    objresp.remarks = "Vendor Not Found";
                    objresp.Message = "Vendor Not Found";
                    objresp.fields = new List<RespFields>();

                    objresp.FieldID = 0;
                    objresp.TabVisibility = true;
                }
            }
            catch (Exception ex)
            {

            }

            return objresp;
        }

        /// <summary>
        /// Turns a saved approval into journal ("JUR") vouchers. GetApprovalDetails_Voucher returns
        /// table 0 with the approval row, table 1 with the company and multi-voucher settings, and
        /// table 2 with GST settings. The path taken is multi-voucher, GST split, or a single plain
        /// voucher. If table 0 is empty, the user is told to save the approval first.
        /// </summary>
        protected DynamicPostResp CreateVoucherbyap(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                UserAuthentication objauth = new UserAuthentication();
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();
                string vouchno = "";

                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "1887")
                    {
                        vouchno = postjson.FieldValue;
                    }
                }
                string flquery = "";
                DataSet flds = new DataSet();
                // The later code indexes Tables[0], Tables[1] and Tables[2] directly, so it relies
                // on the result set always having these three tables.
                flds = objauth.GetApprovalDetails_Voucher(vouchno);
                DataTable flproductvalue = new DataTable();
                flproductvalue = flds.Tables[0];

                if (flproductvalue.Rows.Count > 0)
                {
                    string Narration = flproductvalue.Rows[0]["remarks"].ToString();
                    string Mfirsthead = "";
                    string Msecondhead = "";
                    string Creditledger = "";
                    string Debitledger = "";
                    string vouchertype = "";
                    string dbname = flproductvalue.Rows[0]["dbname"].ToString();
                    string yy;
                    // The due date is formatted as yyyy-MM-dd into yy, which becomes the voucher
                    // date string, and is parsed back into dt1. This drops any time part before
                    // the month test.
                    DateTime dt1 = DateTime.Parse(flproductvalue.Rows[0]["due_date"].ToString());
                    yy = dt1.ToString("yyyy-MM-dd");
                    string dbn1;
                    dbn1 = "";
                    vouchertype = flproductvalue.Rows[0]["yatravouchno"].ToString();
                    dt1 = DateTime.Parse(yy);
                    // Picks the year-suffixed database by financial year starting in month 4. A
                    // due date in month 2 of year Y gives dbname followed by Y-1, while a due date
                    // in month 6 of year Y gives dbname followed by Y.
                    if (dt1.Month < 4)
                    {
                        dbn1 = dbname + (dt1.AddYears(-1)).Year;
                    }
                    else
                    {
                        dbn1 = dbname + dt1.Year;
                    }
                    // For subtype V or P, the first head is a fixed code and the row's AldevexCode
                    // becomes the credit ledger. For any other subtype, AldevexCode is itself the
                    // head and Creditledger stays empty.
                    if (flproductvalue.Rows[0]["subtype"].ToString().ToUpper() == "V")
                    {
                        Mfirsthead = "250010";
                        Creditledger = flproductvalue.Rows[0]["AldevexCode"].ToString();
                    }
                    else if (flproductvalue.Rows[0]["subtype"].ToString().ToUpper() == "P")
                    {
                        Mfirsthead = "162010";
                        Creditledger = flproductvalue.Rows[0]["AldevexCode"].ToString();
                    }
                    else Mfirsthead = flproductvalue.Rows[0]["AldevexCode"].ToString();

                    // The second head follows the same rule for the debit side. VENDOR and CREDIT
                    // CARD share one fixed head, PARTY uses the other, and anything else makes
                    // SecondAldevexCode the head with an empty Debitledger.
                    if (flproductvalue.Rows[0]["SecondHeadType"].ToString().ToUpper() == "VENDOR" || flproductvalue.Rows[0]["SecondHeadType"].ToString().ToUpper() == "CREDIT CARD")
                    {
                        Msecondhead = "250010";
                        Debitledger = flproductvalue.Rows[0]["SecondAldevexCode"].ToString();

                    }
                    else if (flproductvalue.Rows[0]["SecondHeadType"].ToString().ToUpper() == "PARTY")
                    {
                        Msecondhead = "162010";
                        Debitledger = flproductvalue.Rows[0]["SecondAldevexCode"].ToString();
                    }
                    else Msecondhead = flproductvalue.Rows[0]["SecondAldevexCode"].ToString();
                    string jrno;
                    // With no company row in table 1, no voucher is posted on any path, and
                    // control falls through to the Success response.
                    if (flds.Tables[1].Rows.Count > 0)
                    {
                        string firstcompany = flds.Tables[1].Rows[0]["SecondAldevex"].ToString();
                        string firstcompanycode = flds.Tables[1].Rows[0]["SecondAldevexCode"].ToString();
                        string secondcompanycode = flds.Tables[1].Rows[0]["FirstcompanyCode"].ToString();
                        string Multi = flds.Tables[1].Rows[0]["Multivoucher"].ToString();
                        string vccode1 = flds.Tables[1].Rows[0]["vccode1"].ToString();
                        string vccode2 = flds.Tables[1].Rows[0]["vccode2"].ToString();
                        string gstapl = "NO";
                        // An empty GST table means GST is not configured for this approval, so
                        // only plain or multi-company vouchers are possible here.
                        if (flds.Tables[2].Rows.Count == 0)
                        {
                            // In multi-voucher mode, two vouchers are posted for the same amount
                            // and date. The first uses vccode2/vccode1 with the first company
                            // code, and the second uses the first head and vccode1 with the second
                            // company code. Only the first voucher's number is kept in jrno.
                            if (Multi.ToUpper() == "YES")
                            {
                                jrno = CreateVoucher(dbn1, Narration + dbname, vccode2, vccode1, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), firstcompanycode, Creditledger, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");
                                CreateVoucher(dbn1, Narration + firstcompany, Mfirsthead, vccode1, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), Creditledger, secondcompanycode, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");
                            }
                            else
                            {
                                jrno = CreateVoucher(dbn1, Narration + dbname, Mfirsthead,  Msecondhead, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), Creditledger, Debitledger, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");
                               
                            }
                        }
                        else
                        {
                            // gstinput from the first GST row decides the split path. The
                            // multi-voucher check below is made first, though, so Multi = YES wins
                            // over GST.
                            gstapl = flds.Tables[2].Rows[0]["gstinput"].ToString();
                            string jrper;
                            jrper = "";
                            if (Multi.ToUpper() == "YES")
                            {
                                jrper = CreateVoucher(dbn1, Narration + dbname, vccode2, vccode1, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), firstcompanycode, Creditledger, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");
                                CreateVoucher(dbn1, Narration + firstcompany, Mfirsthead, vccode1, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), Creditledger, secondcompanycode, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");
                            }
                            else if (gstapl.ToUpper() == "YES")
                            {
                                string billdate;
                                // When the approval row has an empty billdate, the due date yy
                                // stands in. Otherwise billdate is normalised to yyyy-MM-dd,
                                // reusing dt1.
                                if (flds.Tables[0].Rows[0]["billdate"].ToString().Length == 0)
                                    billdate = yy;
                                else
                                {
                                    dt1 = DateTime.Parse(flds.Tables[0].Rows[0]["billdate"].ToString());
                                    billdate = dt1.ToString("yyyy-MM-dd");
                                }
                                // Fetches the voucher number first, so that all the lines inserted
                                // below share jrper as both voucher number and reference.
                                jrper = createvouchergstinput(dbn1, vouchertype, "JUR");
                                string cgsthead = flds.Tables[2].Rows[0]["cgsthead"].ToString();
                                string sgsthead = flds.Tables[2].Rows[0]["sgsthead"].ToString();
                                string igsthead = flds.Tables[2].Rows[0]["igsthead"].ToString();
                                decimal cgst, sgst, igst;
                                cgst = 0;
                                sgst = 0;
                                igst = 0;
                                // TryParse leaves a tax at 0 when its text is empty or not
                                // numeric, and that 0 is what selects the branch below.
                                decimal.TryParse(flds.Tables[2].Rows[0]["cgst"].ToString(), out cgst);
                                decimal.TryParse(flds.Tables[2].Rows[0]["sgst"].ToString(), out sgst);
                                decimal.TryParse(flds.Tables[2].Rows[0]["igst"].ToString(), out igst);
                                string gston = flds.Tables[2].Rows[0]["gston"].ToString();

                                // Line "004" credits the first head with the full approval amount
                                // negated. For example, an Amount of 1180 is posted as -1180
                                // against Creditledger.
                                objauth.InsertVoucher(dbn1, "JUR", Mfirsthead,
                                    jrper, yy, Narration, jrper, billdate, "C",
                                    decimal.Parse(flds.Tables[0].Rows[0]["Amount"].ToString()) * -1,
                                    Creditledger, "004", vouchno);

                                // A zero IGST posts CGST and SGST as lines "001" and "002".
                                // Otherwise a zero CGST posts IGST alone as "001". When both are
                                // non-zero, no tax line is inserted.
                                if (igst == 0)
                                {
                                    objauth.InsertVoucher(dbn1, "JUR", cgsthead,
                                   jrper, yy, Narration, jrper, billdate, "D", cgst, "", "001", vouchno);
                                    objauth.InsertVoucher(dbn1, "JUR", sgsthead,
                                   jrper, yy, Narration, jrper, billdate, "D", sgst, "", "002", vouchno);
                                }
                                else if (cgst == 0)
                                {
                                    objauth.InsertVoucher(dbn1, "JUR", igsthead,
                                 jrper, yy, Narration, jrper, billdate, "D", igst, "", "001", vouchno);
                                }

                                // Line "003" debits the second head with the gston amount, the
                                // taxable base. For example, gston 1000 with CGST 90 and SGST 90
                                // gives debits of 1180 against the 1180 credit above.
                                objauth.InsertVoucher(dbn1, "JUR", Msecondhead,
                                jrper, yy, Narration, jrper, billdate, "D", decimal.Parse(gston), Debitledger, "003", vouchno);

                                // Marks the approval as done, using the new voucher number, the
                                // full amount re-rendered as text, the reference and the voucher
                                // date.
                                ApproveApproval(jrper, "JUR", decimal.Parse(flds.Tables[0].Rows[0]["Amount"].ToString()).ToString(),
                                        vouchno, yy, myclass.Userid);
                            }
                            else
                            {
                                // GST is present but gstinput is not YES, so a single plain
                                // voucher is posted between the two heads, as in the no-GST case.
                                jrper = CreateVoucher(dbn1, Narration + dbname, Mfirsthead, Msecondhead, yy, decimal.Parse(flproductvalue.Rows[0]["Amount"].ToString()), Creditledger, Debitledger, "JUR", myclass.Userid, vouchno, "", "", "D", vouchertype, 0, "");  
                            }

                        }
                    }

                    objresp.remarks = "Success";
                    objresp.Message = "Success";
                    objresp.fields = new List<RespFields>();

                    objresp.FieldID = 0;
                    objresp.TabVisibility = true;
                }
                else
                {
                    objresp.remarks = "Approval not Create please Save Approval then Create Voucher";
                    objresp.Message = "Approval not Create please Save Approval then Create Voucher";
                    objresp.fields = new List<RespFields>();

                    objresp.FieldID = 0;
                    objresp.TabVisibility = true;
                }
            }
            catch (Exception ex)
            {
                // On failure, the exception text is returned in both remarks and Message. Vouchers
                // inserted before the failure are not undone here.
                objresp.remarks = ex.Message;
                objresp.Message = ex.Message;
            }

            return objresp;
        }

        /// <summary>
        /// Updates one call_data row from the posted fields. Each field is looked up in the
        /// button's field definitions; non-key fields become col='value' assignments, and the field
        /// flagged Ismaincol supplies the key column and value for the WHERE clause.
        /// </summary>
        protected DynamicPostResp SaveMotorDetails(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();

                string stm = "";
                string fieldname = "";
                string fieldvalue = "";
                string keyname = "";
                UserAuthentication objauth = new UserAuthentication();
                // ModuleID and ButtonID are strings on the request, and int.Parse throws on
                // non-numeric text before any work is done.
                DataSet ds = objauth.GetFieldsforButtonPost(int.Parse(myclass.ModuleID),
                        int.Parse(myclass.ButtonID));
                DataTable ptable = ds.Tables[0];
                DataTable nestable = ds.Tables[1];
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    // Clone copies only the schema, so subfields ends up holding just the
                    // definition rows whose FieldID matches the posted ID. Posted fields with no
                    // definition are skipped.
                    DataTable subfields = ptable.Clone();
                    foreach (DataRow dr in ptable.Select("FieldID='" + postjson.FieldID + "'"))
                        subfields.ImportRow(dr);
                    if (subfields.Rows.Count > 0)
                    {
                        // Ismaincol must parse as a boolean ("True"/"False"). Any other text makes
                        // bool.Parse throw.
                        bool ismain = bool.Parse(subfields.Rows[0]["Ismaincol"].ToString());
                        if (!ismain)
                            fieldname = fieldname + subfields.Rows[0]["colname"].ToString() + "='" + (postjson.FieldValue ?? "").Replace("'", "''") + "',";
                        else
                        {
                            fieldvalue = postjson.FieldValue;
                            keyname = subfields.Rows[0]["colname"].ToString();
                        }
                    }
                }
                // Removes the trailing comma from the last assignment. When no non-key field was
                // posted, fieldname is empty and Substring throws, so no update runs.
                fieldname = fieldname.Substring(0, fieldname.Length - 1);
                // With several Ismaincol fields posted, the last one decides keyname and
                // fieldvalue. With none, keyname is empty.
                stm = "update OUTBOUNDCALLS.dbo.call_data set " + fieldname + " where " + keyname + "='" + (fieldvalue ?? "").Replace("'", "''") + "'";
                objauth.UpdateBillseries(stm);
                objresp.remarks = "Success";
                objresp.Message = "Success";
                objresp.fields = new List<RespFields>();

                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }

            return objresp;
        }

        /// <summary>
        /// Saves a lead comment and returns the lead's resulting comments in field 133. Field 112
        /// gives the lead, 2416 a chosen comment, and 2417 free text that is used only when the
        /// choice is OTHERS.
        /// </summary>
        protected DynamicPostResp UpdateLeadComments(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();

                string stm = "";
                string leadid = "";
                string fieldvalue = "";
                string fcomments = "";
                string comments = "";
                UserAuthentication objauth = new UserAuthentication();
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "112")
                    {
                        leadid = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2416")
                    {
                        fieldvalue = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2417")
                    {
                        fcomments = postjson.FieldValue;
                    }
                }
                // The comparison is case-insensitive on the chosen value. fieldvalue must be
                // non-null here, since ToUpper is called on it directly.
                if (fieldvalue.ToUpper() == "OTHERS")
                    stm = fcomments;
                else
                    stm = fieldvalue;
                DataSet ds = objauth.UpdateLeadcomments(myclass.Userid, leadid, stm, ip, myclass.ModuleID);
                // Reads Comments from the first row of the first returned table, so the stored
                // procedure is expected to return at least one row.
                comments = ds.Tables[0].Rows[0]["Comments"].ToString();

                objresp.remarks = "Success";
                objresp.Message = "Success";
                objresp.fields = new List<RespFields>();
                RespFields fields = new RespFields();
                fields.FieldID = "133";
                fields.Value = comments;
                fields.Visibility = true;
                objresp.fields.Add(fields);
                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }

            return objresp;
        }

        /// <summary>
        /// Calls the utility service's LoginCompany endpoint with an empty POST, and returns the
        /// raw response body as both remarks and Message.
        /// </summary>
        protected DynamicPostResp CompanyinsLogin(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();
               // SecurityProtocol is a static ServicePointManager setting, so this choice of TLS
               // versions applies to later outbound connections in the whole application domain.
               ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["TravelAgencyUtilityURL"] + "api/CommonFunctions/LoginCompany?Company=Future");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse response = client.Execute(request);
                string str = response.Content.ToString();

                objresp.remarks = str;
                objresp.Message = str;
                objresp.fields = new List<RespFields>();

                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }

            return objresp;
        }

        /// <summary>
        /// Asks the utility service to fetch vehicle data for the posted vehicle number (field
        /// 2520) and enquiry number (field 2515). When the service answers SUCCESS, the stored
        /// vehicle row is mapped onto the form's VEHICLE fields.
        /// </summary>
        protected DynamicPostResp Vehicleinsfetch(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                string Vehicleno = "";
                string Enquiryno = "";
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "2520")
                    {
                        Vehicleno = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2515")
                    {
                        Enquiryno = postjson.FieldValue;
                    }
                }
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();
               ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // Both values are appended to the query string as they were posted, with no
                // encoding applied.
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["TravelAgencyUtilityURL"] + "api/CommonFunctions/GetVehicleinfoIns?Vehicleno=" + Vehicleno + "&Enquiryno=" + Enquiryno);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse response = client.Execute(request);
                string str = response.Content.ToString();

                // Only a body equal to "SUCCESS", ignoring case, triggers the lookup. Any other
                // body is still passed back as the message, with no fields.
                if (str.ToUpper() == "SUCCESS")
                {
                    DataSet onlydetails = new DataSet();
                    UserAuthentication objauth = new UserAuthentication();
                    // The field definitions are fetched only to learn, for each VEHICLE field, the
                    // column holding its value.
                    onlydetails = objauth.GetFieldsforButtonPost(int.Parse(myclass.ModuleID),
                        int.Parse(myclass.ButtonID));
                    DataSet ds = new DataSet();
                    ds = objauth.Getvehicleinfoins(Enquiryno);
                    DataTable vehicledetails = ds.Tables[0];

                    objresp.fields = new List<RespFields>();
                    // A field is added only when its definition's Nestedtab is VEHICLE, ignoring
                    // case. Its value comes from the first vehicle row's column named by colname,
                    // so that column must exist in the row, and the row must exist.
                    for (int i = 0; i < onlydetails.Tables[0].Rows.Count; i++)
                    {
                        if (onlydetails.Tables[0].Rows[i]["Nestedtab"].ToString().ToUpper() == "VEHICLE")
                        {
                            RespFields fields = new RespFields();
                            fields.FieldID = onlydetails.Tables[0].Rows[i]["Fieldid"].ToString();
                            fields.FieldName = onlydetails.Tables[0].Rows[i]["Fieldname"].ToString();
                            fields.Value = vehicledetails.Rows[0][onlydetails.Tables[0].Rows[i]["colname"].ToString()].ToString();
                            fields.Visibility = true;
                            objresp.fields.Add(fields);
                        }

                    }
                }
                objresp.remarks = str;
                objresp.Message = str;


                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }

            catch (Exception ex)
            {
                // ex.ToString includes the exception type and stack trace, not just the message.
                objresp.remarks = ex.ToString();
                objresp.Message = ex.ToString();

            }

            return objresp;
        }

      
        /// <summary>
        /// Sends the same request to GetVehicleinfoIns and maps the VEHICLE fields exactly as
        /// Vehicleinsfetch does, with the same field IDs and response shape.
        /// </summary>
        protected DynamicPostResp VehicleinsQuotefetch(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {
                string Vehicleno = "";
                string Enquiryno = "";
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "2520")
                    {
                        Vehicleno = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2515")
                    {
                        Enquiryno = postjson.FieldValue;
                    }
                }
                TestController objtest = new TestController();
                string ip = objtest.getIpAddress();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["TravelAgencyUtilityURL"] + "api/CommonFunctions/GetVehicleinfoIns?Vehicleno=" + Vehicleno + "&Enquiryno=" + Enquiryno);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                IRestResponse response = client.Execute(request);
                string str = response.Content.ToString();

                if (str.ToUpper() == "SUCCESS")
                {
                    DataSet onlydetails = new DataSet();
                    UserAuthentication objauth = new UserAuthentication();
                    onlydetails = objauth.GetFieldsforButtonPost(int.Parse(myclass.ModuleID),
                        int.Parse(myclass.ButtonID));
                    DataSet ds = new DataSet();
                    ds = objauth.Getvehicleinfoins(Enquiryno);
                    DataTable vehicledetails = ds.Tables[0];

                    objresp.fields = new List<RespFields>();
                    for (int i = 0; i < onlydetails.Tables[0].Rows.Count; i++)
                    {
                        if (onlydetails.Tables[0].Rows[i]["Nestedtab"].ToString().ToUpper() == "VEHICLE")
                        {
                            RespFields fields = new RespFields();
                            fields.FieldID = onlydetails.Tables[0].Rows[i]["Fieldid"].ToString();
                            fields.FieldName = onlydetails.Tables[0].Rows[i]["Fieldname"].ToString();
                            fields.Value = vehicledetails.Rows[0][onlydetails.Tables[0].Rows[i]["colname"].ToString()].ToString();
                            fields.Visibility = true;
                            objresp.fields.Add(fields);
                        }

                    }
                }
                objresp.remarks = str;
                objresp.Message = str;


                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }

            catch (Exception ex)
            {
                objresp.remarks = ex.ToString();
                objresp.Message = ex.ToString();

            }

            return objresp;
        }
       

        /// <summary>
        /// Passes the posted record (field 112), message (field 2420) and type (field 2421) to
        /// SendFormatWhatsapp, then reports Success once that call returns without throwing.
        /// </summary>
        protected DynamicPostResp Whatsappsend(PostDynamicRequest myclass)
        {
            DynamicPostResp objresp = new DynamicPostResp();
            try
            {

                string recordid = "";
                string message = "";
                string emailtype = "";
                foreach (PostedJson postjson in myclass.PostedJson)
                {
                    if (postjson.FieldID == "112")
                    {
                        recordid = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2420")
                    {

                        message = postjson.FieldValue;
                    }
                    if (postjson.FieldID == "2421")
                    {
                        emailtype = postjson.FieldValue;
                    }
                }

                SendFormatWhatsapp(recordid, emailtype, message, myclass.Userid);

                objresp.remarks = "Success";
                objresp.Message = "Success";
                objresp.fields = new List<RespFields>();
              
                objresp.FieldID = 0;
                objresp.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }

            return objresp;
        }

        /// <summary>
        /// Sends an HTML email over SMTP with the given server, port, sender credentials and SSL
        /// flag. It does nothing when Html is empty.
        /// </summary>
        protected void SendEmail(string Html, string To, string CC,string Subject, string Sender, string Pass, string Server, string port, bool Isssl)
        {
            try
            {
                if (Html.Length > 0)
                {
                    string HtmlBody = Html;
                    string ToEmail = To;


                    string SmtpServer;
                    string Sendport;
                    string Senderemail;
                    string SenderPass;

                    MailMessage Emailmsg = new MailMessage();
                    SmtpServer = Server;
                    Sendport = port;
                    Senderemail = Sender;
                    SenderPass = Pass;

                    SmtpClient SmtpMail = new SmtpClient(SmtpServer);
                    Emailmsg.From = new MailAddress(Senderemail);
                    // MailAddressCollection.Add accepts a comma-separated list, so To and CC may
                    // each name several recipients.
                    Emailmsg.To.Add(ToEmail);
                    if (CC.Length > 0)
                        Emailmsg.CC.Add(CC);
                    Emailmsg.Subject = Subject;
                    Emailmsg.IsBodyHtml = true;
                    Emailmsg.Body = HtmlBody;

                    // The port arrives as text and is parsed here, so a non-numeric port throws
                    // before sending.
                    SmtpMail.Port = int.Parse(Sendport);
                    // Default credentials are turned off before the explicit sender credentials
                    // are set, so the SMTP login uses Sender and Pass rather than the process
                    // identity.
                    SmtpMail.UseDefaultCredentials = false;
                    SmtpMail.DeliveryMethod = SmtpDeliveryMethod.Network;
                    SmtpMail.Credentials = new System.Net.NetworkCredential(Senderemail, SenderPass);
                    SmtpMail.EnableSsl = Isssl;
                    SmtpMail.Send(Emailmsg);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Posts a text message for one phone number to the WascriptURL service, as a JSON body
        /// serialised from Whatsappmessage.
        /// </summary>
        protected void SendWhatsapp(string number, string Message)
        {
            try
            {
                // This overwrites the process-wide protocol setting, and unlike the other calls it
                // also enables SSL 3.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                Whatsappmessage waclass = new Whatsappmessage();
                waclass.message = Message;
                waclass.phone = number;
                string wajson = Newtonsoft.Json.JsonConvert.SerializeObject(waclass).ToString();

                var client = new RestClient(System.Configuration.ConfigurationManager.AppSettings["WascriptURL"] + "api/enviar-texto/YOUR_WASCRIPT_TOKEN");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("accept", "application/json");
                // Given the "application/json" name and ParameterType.RequestBody, RestSharp sends
                // the serialised JSON string as the raw request body with that content type.
                request.AddParameter("application/json", wajson, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string wstr = response.Content.ToString();
            }
            catch (Exception ex)
            {

            }


        }
    }
}
