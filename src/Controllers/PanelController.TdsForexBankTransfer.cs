/*
 * Serves three dynamic-form actions of the panel controller, each reading its inputs from
 * PostedJson by FieldID and answering with a DynamicPostResp. gettdsdata loads TDS rows and can
 * summarise them by section and date, then pairs each summary row with a challan and flags whether
 * that challan is already in the report table. Calforexgst works out a fee on a forex amount from
 * a slab row and returns a set of display fields. Updatebrokerforex stores brokerage for an
 * enquiry and rewrites the matching voucher pair. MakePaymentFino runs a two-call OTP-then-NEFT
 * flow, saving a transaction record at each step.
 */
namespace AdminPanelAPI.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Web.Http;
    using System.Data;
    using System.Data.SqlClient;
    using Models;
    using Google.Apis.Auth;
    using RestSharp;
    using Google.Apis.Auth.OAuth2;
    using Google.Apis.Services;
    using Newtonsoft.Json;
    using System.Net.Mail;
    using Newtonsoft.Json.Serialization;
    using ClosedXML.Excel;
    using System.Security.Cryptography;
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using Models.Fino;
    using System.IO.Compression;
    using MailKit.Net.Smtp;
    using MimeKit;
    using MailKit.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.IdentityModel.Tokens;
    using Org.BouncyCastle.Pkcs;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Asn1;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Parameters;
    using System.Security.Policy;
    using Org.BouncyCastle.Math.EC.Rfc8032;
    using Org.BouncyCastle.X509;
    using System.Security.Cryptography;
    using System.Security.Claims;
    using Newtonsoft.Json.Linq;
    using MimeKit.Utils;
    using System.Net.Http.Headers;
    using System.Web;
    using System.Web.UI;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    public partial class PanelController : ApiController
    {      

        /// <summary>
        /// Returns TDS rows for a company, date range and database name, either as the merged raw
        /// rows or as a per-section, per-date summary enriched with challan details and a status.
        /// It relies on UserAuthentication for the base data set and for each challan lookup.
        /// </summary>
        protected DynamicPostResp gettdsdata(PostDynamicRequest myclass)
        {
            DynamicPostResp response = new DynamicPostResp();
            try
            {
                DataSet ds = new DataSet();

                UserAuthentication ua = new UserAuthentication();

                string Company = ""; string frmdate = ""; string todate = ""; string dbname = "";

                // The else-if chain matches one FieldID per item; if an ID is posted twice, the
                // later value wins.
                foreach (var item in myclass.PostedJson)
                {
                    if (item.FieldID == "2884")
                    {
                        frmdate = item.FieldValue;
                    }
                    else if (item.FieldID == "2885")
                    {
                        todate = item.FieldValue;
                    }
                    else if (item.FieldID == "2886")
                    {
                        Company = item.FieldValue;
                    }
                    else if (item.FieldID == "2894")
                    {
                        dbname = item.FieldValue;
                    }
                }
                ds = ua.gettdsdata(Company, frmdate, todate, dbname);
                DataTable dt = new DataTable();
                // Each table of the data set is copied and merged into dt. Because dt has no
                // primary key, it gains the union of their columns and all of their rows one after
                // another.
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    DataTable d = new DataTable();
                    d = ds.Tables[i].Copy();
                    dt.Merge(d);
                }
                // ButtonID 2887 returns the merged rows unchanged, tagged with FieldID 2888. Any
                // other button builds the summary below.
                if (myclass.ButtonID == "2887")
                {
                    response.Table = dt;
                    response.FieldID = 2888;
                }
                else
                {
                    // Challanno, bsrcode, challanamt and Status are not filled by the grouping.
                    // They stay DBNull for any summary row that finds no challan on the same date.
                    DataTable dtsum = new DataTable();
                    dtsum.Columns.Add("SectionCode", typeof(string));
                    dtsum.Columns.Add("TdsDate", typeof(DateTime));
                    dtsum.Columns.Add("TDSON", typeof(decimal));
                    dtsum.Columns.Add("StoredTDS", typeof(decimal));
                    dtsum.Columns.Add("CalcTDS", typeof(decimal));
                    dtsum.Columns.Add("Challanno", typeof(string));
                    dtsum.Columns.Add("bsrcode", typeof(string));
                    dtsum.Columns.Add("challanamt", typeof(string));
                    dtsum.Columns.Add("Status", typeof(string));



                    // Groups on SectionCode plus TDSDate. The lambda writes to "TDSDate" while the
                    // column is declared as "TdsDate"; DataTable column lookup falls back to a
                    // case-insensitive match, so both refer to one column. A DBNull TDSDate makes
                    // Field<DateTime> throw, which ends in the catch below.
                    var results = dt.AsEnumerable()
                                  .GroupBy(r => new { SectionCode = r.Field<string>("SectionCode"), TDSDate = r.Field<DateTime>("TDSDate") })
                                  .Select(g =>
                                  {
                                      DataRow row = dtsum.NewRow();
                                      row["SectionCode"] = g.Key.SectionCode;
                                      row["TDSDate"] = g.Key.TDSDate;
                                      // Null amounts count as zero. For example, StoredTDS values
                                      // 100.00, null and 50.00 in one group sum to 150.00.
                                      row["TDSON"] = g.Sum(x => x.Field<decimal?>("TDSON") ?? 0);
                                      row["StoredTDS"] = g.Sum(x => x.Field<decimal?>("StoredTDS") ?? 0);
                                      row["CalcTDS"] = g.Sum(x => x.Field<decimal?>("CalcTDS") ?? 0);
                                      return row;
                                  });

                    // The Select is lazy, so NewRow runs during this loop, and each row is
                    // attached to dtsum only here.
                    foreach (DataRow dr in results)
                        dtsum.Rows.Add(dr);

                    // Single quotes are doubled so that these values stay inside the SQL string
                    // literals. A null value becomes an empty string.
                    string safeCompany = (Company ?? "").Replace("'", "''");
                    string safeFrmdate = (frmdate ?? "").Replace("'", "''");
                    for (int i = 0; i < dtsum.Rows.Count; i++)
                    {
                        // Finds challans for the company deposited strictly after the from-date
                        // whose tax equals this row's summed StoredTDS as text. A decimal keeps
                        // its scale, so a sum of 1500.00 is sent as '1500.00'.
                        string query8 = "select challanno,bsrcode,tax,taxdepdate from CommonDB_For_UI.dbo.TDSData where Company='" + safeCompany + "' and taxdepdate>'" + safeFrmdate + "' and tax='" + dtsum.Rows[i]["StoredTDS"].ToString() + "'";
                        DataTable dt2 = new DataTable();
                        dt2 = ua.GetDataFromQuery(query8, "", "");
                        if (dt2.Rows.Count > 0)
                        {
                            for (int j = 0; j < dt2.Rows.Count; j++)
                            {
                                // Dates are compared at day level through the yyyy-MM-dd text. If
                                // several challans match the same day, each later one overwrites
                                // the columns and Status set by the earlier one.
                                if (DateTime.Parse(dtsum.Rows[i]["TDSDate"].ToString()).ToString("yyyy-MM-dd") == DateTime.Parse(dt2.Rows[j]["taxdepdate"].ToString()).ToString("yyyy-MM-dd"))
                                {
                                    dtsum.Rows[i]["Challanno"] = dt2.Rows[j]["challanno"].ToString();
                                    dtsum.Rows[i]["bsrcode"] = dt2.Rows[j]["bsrcode"].ToString();
                                    dtsum.Rows[i]["challanamt"] = dt2.Rows[j]["tax"].ToString();


                                // A row in temptdsreports with the same challan number, BSR code
                                // and amount marks the summary row ADDED; otherwise it is PENDING.
                                string query9 = "select * from CommonDB_For_UI.dbo.temptdsreports  where challanno='" + dt2.Rows[j]["challanno"].ToString() + "' and bsrcode='" + dt2.Rows[j]["bsrcode"].ToString() + "' and Chlamt='" + dt2.Rows[j]["tax"].ToString() + "'";
                                DataTable dt3 = new DataTable();
                                dt3 = ua.GetDataFromQuery(query9, "", "");
                                if (dt3.Rows.Count > 0)
                                    dtsum.Rows[i]["Status"] = "ADDED";
                                else
                                    dtsum.Rows[i]["Status"] = "PENDING";
                                }
                            }
                        }
                    }



                    // The summary answers on FieldID 3091, separate from the 2888 used for raw
                    // rows.
                    response.Table = dtsum;
                    response.FieldID = 3091;
                }
                // Reached only when nothing above threw; after an exception the response goes back
                // with Message and remarks unset.
                response.Message = "Success";
                response.remarks = "Success";
            }
            catch (Exception)
            {
            }
            return response;
        }
        /// <summary>
        /// Computes a fee on an INR amount from a slab row and returns it with the final amount and
        /// echoed inputs as display fields. No totals are stored.
        /// </summary>
        protected DynamicPostResp Calforexgst(PostDynamicRequest myclass)
        {
            DynamicPostResp response = new DynamicPostResp();
            try
            {
                decimal forex = 0, deliverycharges = 0; string product = ""; string currencycode = ""; string currency = ""; decimal Markup = 0; decimal Paymentlinkcharge = 0; decimal Paymentgatewaycharge = 0;
                string forexamount = ""; string rate = "";
                // Each numeric field uses TryParse, so a missing or unparsable value leaves that
                // figure at 0. Later duplicates of a FieldID overwrite earlier ones.
                foreach (var item in myclass.PostedJson)
                {
                    if (item.FieldID == "2358")
                    {
                        decimal.TryParse(item.FieldValue, out forex);
                    }
                    if (item.FieldID == "2363")
                    {
                        decimal.TryParse(item.FieldValue, out deliverycharges);
                    }

                    if (item.FieldID == "2354")
                    {
                        product = item.FieldValue;
                    }
                    if (item.FieldID == "2353")
                    {
                        currencycode = item.FieldValue;
                    }
                    if (item.FieldID == "2355")
                    {
                        currency = item.FieldValue;
                    }
                    if (item.FieldID == "2360")
                    {
                        decimal.TryParse(item.FieldValue, out Markup);
                    }
                    if (item.FieldID == "2361")
                    {
                        decimal.TryParse(item.FieldValue, out Paymentlinkcharge);
                    }

                    if (item.FieldID == "2362")
                    {
                        decimal.TryParse(item.FieldValue, out Paymentgatewaycharge);
                    }
                    if (item.FieldID == "2357")
                    {
                        forexamount = item.FieldValue;
                    }
                    if (item.FieldID == "2359")
                    {
                        rate = item.FieldValue;
                    }
                }

                // Both values are built for display only and do not enter finalAmt. Markup 2, link
                // charge 1.5 and gateway charge 0.5 give "2/1.5/0.5" and, since decimal addition
                // keeps the largest scale, a sumfee of "4.0".
                string totalmargin = Markup.ToString() + "/" + Paymentlinkcharge + "/" + Paymentgatewaycharge;
                decimal gststate = 0;
                string sumfee = (Markup + Paymentlinkcharge + Paymentgatewaycharge).ToString();

                UserAuthentication ua = new UserAuthentication();
                DataTable dt = new DataTable();
                // The slab row for this amount supplies Mingst, Fixed, gstper and mintrans.
                // Unparsable cells read as 0.
                dt = ua.GetForexGSTPer(forex);
                // With no slab row or a zero amount, gststate stays 0, and finalAmt is then just
                // delivery charges plus the amount.
                if (dt.Rows.Count > 0 && forex != 0)
                {
                    decimal mingst = 0;
                    decimal fixedper = 0;
                    decimal gpper = 0;
                    decimal mintrans = 0;
                    decimal.TryParse(dt.Rows[0]["Mingst"].ToString(), out mingst);
                    decimal.TryParse(dt.Rows[0]["Fixed"].ToString(), out fixedper);
                    decimal.TryParse(dt.Rows[0]["gstper"].ToString(), out gpper);
                    decimal.TryParse(dt.Rows[0]["mintrans"].ToString(), out mintrans);
                    // Worked example: forex 150000, mintrans 100000, gstper 0.5, Fixed 500, Mingst
                    // 250. Then fee is 49999, and 49999 × 0.5 / 100 = 249.995 rounds away from
                    // zero to 250. Adding Fixed gives 750, which is above Mingst, and the last
                    // step gives 750 × 18 / 100 = 135.
                    decimal fee = forex - mintrans - 1;
                    gststate = Math.Round(fee * gpper / 100, 0, MidpointRounding.AwayFromZero);
                    gststate += fixedper;
                    // Mingst is a floor on the value before the final percentage is taken, not on
                    // the returned figure.
                    if (gststate < mingst)
                        gststate = mingst;
                    // The returned figure is 18 per cent of the floored value, rounded to a whole
                    // number with halves going away from zero.
                    gststate = Math.Round(gststate * 18 / 100, 0, MidpointRounding.AwayFromZero);
                }
                decimal finalAmt = gststate + deliverycharges + forex;
                // The same value appears under more than one FieldID: gststate under 2365 and
                // 2374, finalAmt under 2364 and 2376, and rate under 2368 and 2371. Any change to
                // one computation shows in both fields of its pair.
                response.fields = new List<RespFields>();
                RespFields myrespfld = new RespFields();
                myrespfld.FieldID = "2365";
                myrespfld.FieldName = "gstrate";
                myrespfld.Value = gststate.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2364";
                myrespfld.FieldName = "Final Price";
                myrespfld.Value = finalAmt.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2366";
                myrespfld.FieldName = "Product";
                myrespfld.Value = product;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2367";
                myrespfld.FieldName = "Currency";
                myrespfld.Value = currency;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2368";
                myrespfld.FieldName = "Rate";
                myrespfld.Value = rate;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2369";
                myrespfld.FieldName = "Margins";
                myrespfld.Value = totalmargin;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2370";
                myrespfld.FieldName = "Total Margins";
                myrespfld.Value = sumfee;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2371";
                myrespfld.FieldName = "Price Apply";
                myrespfld.Value = rate;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2372";
                myrespfld.FieldName = "Forex Amount";
                myrespfld.Value = forexamount;
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2373";
                myrespfld.FieldName = "Total INR";
                // "Total INR" shows the posted amount itself, before the fee and delivery charges
                // are added.
                myrespfld.Value = forex.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2374";
                myrespfld.FieldName = "GST";
                myrespfld.Value = gststate.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2375";
                myrespfld.FieldName = "Delivery Charges";
                myrespfld.Value = deliverycharges.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);
                myrespfld = new RespFields();
                myrespfld.FieldID = "2376";
                myrespfld.FieldName = "Final Amount";
                myrespfld.Value = finalAmt.ToString();
                myrespfld.Visibility = true;
                response.fields.Add(myrespfld);


                response.IscheckBoxReq = false;
            }
            catch (Exception)
            {
            }
            return response;
        }

        /// <summary>
        /// Saves a brokerage entry for an enquiry, updates the forex record, and, when AddBrokerage
        /// returns a bill, replaces that bill's two voucher lines in a year-specific database.
        /// Errors come back as the exception message.
        /// </summary>
        protected DynamicPostResp Updatebrokerforex(PostDynamicRequest myclass)
        {
            DynamicPostResp response = new DynamicPostResp();
            try
            {
                string enquiryno = "";
                string comapplyon = "";
                string comamt = "";
                string comon = "";
                string comper = "";
                string pvg = "";
                string partycode = ""; string partyname = "";
                foreach (var item in myclass.PostedJson)
                {
                    if (item.FieldID == "2028")
                    {
                        enquiryno = item.FieldValue;
                    }
                    if (item.FieldID == "2389")
                    {
                        comapplyon = item.FieldValue;
                    }
                    if (item.FieldID == "1651")
                    {
                        comamt = item.FieldValue;
                    }
                    if (item.FieldID == "1653")
                    {
                        comon = item.FieldValue;
                    }
                    if (item.FieldID == "1654")
                    {
                        comper = item.FieldValue;
                    }
                    if (item.FieldID == "1663")
                    {
                        pvg = item.FieldValue;
                    }
                    if (item.FieldID == "1652")
                    {
                        partycode = item.FieldValue;
                    }
                    if (item.FieldID == "2388")
                    {
                        partyname = item.FieldValue;
                    }
                }
                decimal brokerage = 0;
                // decimal.Parse throws on an empty or non-numeric percentage, which goes straight
                // to the catch before anything is saved. A value of "0.25" becomes 25.
                brokerage = decimal.Parse(comper) * 100;
                DataTable dtt = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                // AddBrokerage receives the scaled brokerage and returns the bill row.
                // UpdateBrokerageinforex receives the unscaled comper and runs whether or not a
                // bill came back.
                dtt = ua.AddBrokerage(enquiryno, comamt, comon, brokerage.ToString(), pvg, partycode, partyname, comapplyon);
                ua.UpdateBrokerageinforex(enquiryno, comamt, comon, comper, partycode, partyname, comapplyon, pvg);
                if (dtt.Rows.Count > 0)
                {
                    decimal b = 0;
                    // A commission amount that does not parse counts as 0, which sends the code to
                    // the delete-only branch.
                    decimal.TryParse(comamt, out b);
                    string bno = dtt.Rows[0]["Blivno"].ToString();
                    DateTime d = DateTime.Parse(dtt.Rows[0]["Billdate"].ToString());
                    string entrydate = d.ToString("yyyy-MM-dd");

                    string entrydate1 = "";
                    d = DateTime.Parse(entrydate);
                    // Bill months January to March belong to the year that began the previous
                    // April, so 2024-02-10 yields "2023" and 2024-04-01 yields "2024". The
                    // database name is the fixed prefix plus this year.
                    if (d.Month < 4)
                    {
                        d = DateTime.Parse(entrydate);
                        d = d.AddYears(-1);
                        entrydate1 = d.Year.ToString();
                    }
                    else
                    {
                        d = DateTime.Parse(entrydate);
                        entrydate1 = d.Year.ToString();
                    }
                    if (b > 0)
                    {
                        // The credit line on 162010 and the debit line on 320080 for this bill are
                        // removed first, so running the action again replaces the pair instead of
                        // adding a second one.
                        string q0 = "delete from GARNETO" + entrydate1 + ".dbo.Voucher where VC_TYPE='sol' and VC_VOUCHNO='" + bno + "' AND VC_DR_CR='C' AND VC_CODE='162010'";

                        ua.UpdateBillseries(q0);

                        q0 = "delete from GARNETO" + entrydate1 + ".dbo.Voucher where VC_TYPE='sol' and VC_VOUCHNO='" + bno + "' AND VC_DR_CR='D' AND VC_CODE='320080'";
                        ua.UpdateBillseries(q0);

                        // The new pair balances: a credit of −b against the party code and a debit
                        // of +b with no party. Both carry the bill number, the bill date and the
                        // enquiry number.
                        ua.InsertVoucher("GARNETO" + entrydate1, "SOL", "162010", bno, entrydate, "Brokerage Given on Forex", bno, entrydate, "C", b * -1, partycode, "001", enquiryno);
                        ua.InsertVoucher("GARNETO" + entrydate1, "SOL", "320080", bno, entrydate, "Brokerage Given on Forex", bno, entrydate, "D", b, "", "002", enquiryno);
                    }
                    else
                    {
                        // A zero or negative amount only clears the existing pair and inserts
                        // nothing.
                        string q0 = "delete from GARNETO" + entrydate1 + ".dbo.Voucher where VC_TYPE='sol' and VC_VOUCHNO='" + bno + "' AND VC_DR_CR='C' AND VC_CODE='162010'";

                        ua.UpdateBillseries(q0);

                        q0 = "delete from GARNETO" + entrydate1 + ".dbo.Voucher where VC_TYPE='sol' and VC_VOUCHNO='" + bno + "' AND VC_DR_CR='D' AND VC_CODE='320080'";

                        ua.UpdateBillseries(q0);
                    }
                    response.Message = "Added Successfully";
                }
                else
                    response.Message = "Not Added";
                response.fields = new List<RespFields>();
                response.IscheckBoxReq = false;

            }
            catch (Exception ex)
            {
                // Failures, including the Parse above, return the exception text; fields and
                // IscheckBoxReq are then not set.
                response.Message = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Runs a two-call transfer. A post with no OTP and no reference asks for an OTP and
        /// returns the reference. A post carrying both sends the NEFT. Each step first obtains
        /// tokens, encrypts the JSON body with ReqEncKey, and records progress through
        /// Create_UpdateTxnID keyed by the transfer ID.
        /// </summary>
        protected DynamicPostResp MakePaymentFino(PostDynamicRequest myclass)
        {
            DynamicPostResp response = new DynamicPostResp();
            try
            {
                string otp = "";
                string otprefno = "";
                string mobileno = "";
                string transferid = "";
                string amount = "";
                string ifsc = "";
                string bname = "";
                string acno = "";
                string cname = "";
                string transtype = "";
                string mmob = "";
                string remarks = "";

                // Later duplicates of a FieldID overwrite earlier ones. transferid is also the
                // ClientUniqueID that links the saved record to both steps.
                foreach (var item in myclass.PostedJson)
                {
                    if (item.FieldID == "2016")
                    {
                        otp = item.FieldValue;
                    }
                    if (item.FieldID == "2015")
                    {
                        otprefno = item.FieldValue;
                    }
                    if (item.FieldID == "2019")
                    {
                        transtype = item.FieldValue;
                    }
                    if (item.FieldID == "2008")
                    {
                        transferid = item.FieldValue;
                    }
                    if (item.FieldID == "2009")
                    {
                        mobileno = item.FieldValue;
                    }
                    if (item.FieldID == "2010")
                    {
                        cname = item.FieldValue;
                    }
                    if (item.FieldID == "2011")
                    {
                        ifsc = item.FieldValue;
                    }
                    if (item.FieldID == "2012")
                    {
                        acno = item.FieldValue;
                    }
                    if (item.FieldID == "2013")
                    {
                        bname = item.FieldValue;
                    }
                    if (item.FieldID == "2014")
                    {
                        amount = item.FieldValue;
                    }
                    if (item.FieldID == "2017")
                    {
                        mmob = item.FieldValue;
                    }
                    if (item.FieldID == "2018")
                    {
                        remarks = item.FieldValue;
                    }

                }
                DataTable dtt = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                // Credentials and endpoints come from the row GetCredFino returns for "UAT". Both
                // tokens are generated again on every call before any branch runs.
                dtt = ua.GetCredFino("UAT");
                if (dtt.Rows.Count > 0)
                {
                    string token = GenerateTokenFino(dtt.Rows[0]["clientid"].ToString(), dtt.Rows[0]["password"].ToString(), dtt.Rows[0]["username"].ToString(), dtt.Rows[0]["tokenURL"].ToString());
                    string ssotoken = GenerateAuthFino(int.Parse(dtt.Rows[0]["Authclientid"].ToString()), dtt.Rows[0]["AuthKey"].ToString(), dtt.Rows[0]["HeaderEncKey"].ToString());
                    // First step, chosen when both the OTP and the OTP reference are empty. If
                    // only one of them is filled, neither branch runs and the response returns
                    // with no fields or message.
                    if (otp.Length == 0 && otprefno.Length == 0)
                    {
                        // The checksum covers the mobile number followed by "1", the same value
                        // sent as OTPType.
                        OTPReq request = new OTPReq
                        {
                            BeneAccountNo = "",
                            BeneName = "",
                            CheckSum = ComputeChecksum(mobileno + "1"),
                            CustomerMobileNumber = mobileno,
                            CustomerName = cname,
                            Latitude = "",
                            longitude = "",
                            MerchantMobileNo = mmob,
                            OTPType = "1",
                            PublicIP = ""
                        };
                        string plaintext = JsonConvert.SerializeObject(request).ToString();
                        // The serialized request is encrypted with ReqEncKey at 256 and posted to
                        // TransOTPURL through GenerateOTPFinoTrans, together with both tokens and
                        // the client id.
                        string enc = OpenSSLEncrypt(plaintext, dtt.Rows[0]["ReqEncKey"].ToString(), 256);
                        string OtpResp = GenerateOTPFinoTrans(enc, ssotoken, dtt.Rows[0]["clientid"].ToString(), token, dtt.Rows[0]["TransOTPURL"].ToString());
                        // count(*) always returns one row, so Rows[0] is present. The transfer ID
                        // is passed to getdatafromquery to bind to @value.
                        string querytxn = "select count(*) as cnt from Fino.dbo.Transactions where ClientUniqueID=@value";
                        DataTable dttxn = new DataTable();
                        dttxn= ua.getdatafromquery(querytxn, transferid, "PRINEREX");
                        int cnt = 0;
                        int.TryParse(dttxn.Rows[0]["cnt"].ToString(),out cnt);
                        Savefinoresp r = new Savefinoresp();
                        r.ActCode = "";
                        r.Amount = amount;
                        r.BeneAccountNo = acno;
                        r.Benefnamepost = "";
                        r.BeneIFSCCode = ifsc;
                        r.BeneName = bname;
                        r.Charges = "0";
                        r.ClientUniqueID = transferid;
                        r.Createdon =DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        r.CustomerMobileNo = mobileno;
                        r.CustomerName = cname;
                        r.MerchantMobileNo = mmob;
                        r.OtpPin = "";
                        r.OtpRefrenceId = "";
                        r.Remarks = remarks;
                        r.RequestedAmount = "0";
                        r.Rfu1 = "";
                        r.Rfu2 = "";
                        r.Rfu3 = "";
                        r.TotalAmount = "0";
                        r.TransDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        r.TransMode = "";
                        r.TransType = transtype;
                        r.Txnid = "";
                        r.UserID = myclass.Userid;
                        // The record is inserted on first use of a transfer ID and updated on
                        // later tries. This happens before the OTP reply is read, so the row
                        // exists even if OTP generation fails.
                        if(cnt==0)
                            ua.Create_UpdateTxnID("INSERT", r);
                        else
                            ua.Create_UpdateTxnID("UPDATE", r);

                            finoEncResp enres = new finoEncResp();

                        // The reply is an envelope; a non-zero ResponseCode leaves the response
                        // without fields or message.
                        enres = JsonConvert.DeserializeObject<finoEncResp>(OtpResp);


                        if (enres.ResponseCode == 0)
                        {
                            string deccontent = enres.ResponseData;

                            // ResponseData is decrypted with the same key, and AvailBalResp is
                            // used only to read OtpRequestId.
                            string plaintextOTP = OpenSSLDecrypt(deccontent, dtt.Rows[0]["ReqEncKey"].ToString(), 256);

                            AvailBalResp otpResp = new AvailBalResp();

                            otpResp = JsonConvert.DeserializeObject<AvailBalResp>(plaintextOTP);

                            otprefno = otpResp.OtpRequestId;

                            // Field 2015 carries the reference and 2016 is an empty OTP box.
                            // Posting both back filled selects the second step.
                            response.fields = new List<RespFields>();
                            RespFields respfi = new RespFields();
                            respfi.FieldID = "2015";
                            respfi.FieldName = "OtpRefrenceId";
                            respfi.FieldType = "BOX";
                            respfi.IsAddMore = false;
                            respfi.Value = otprefno;
                            respfi.Visibility = true;
                            response.fields.Add(respfi);
                            respfi = new RespFields();
                            respfi.FieldID = "2016";
                            respfi.FieldName = "Enter OTP";
                            respfi.FieldType = "BOX";
                            respfi.IsAddMore = false;
                            respfi.Value = "";
                            respfi.Visibility = true;
                            response.fields.Add(respfi);
                            response.Message = "OTP Generated";
                            response.remarks = "OTP Generated";

                            // The saved record now carries the OTP reference. Amount fields stay
                            // "0" until the NEFT reply fills them.
                            r = new Savefinoresp();
                            r.ActCode = "";
                            r.Amount = amount;
                            r.BeneAccountNo = acno;
                            r.Benefnamepost = "";
                            r.BeneIFSCCode = ifsc;
                            r.BeneName = bname;
                            r.Charges = "0";
                            r.ClientUniqueID = transferid;
                            r.Createdon = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            r.CustomerMobileNo = mobileno;
                            r.CustomerName = cname;
                            r.MerchantMobileNo = mmob;
                            r.OtpPin = "";
                            r.OtpRefrenceId = otprefno;
                            r.Remarks = remarks;
                            r.RequestedAmount = "0";
                            r.Rfu1 = "";
                            r.Rfu2 = "";
                            r.Rfu3 = "";
                            r.TotalAmount = "0";
                            r.TransDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            r.TransMode = "";
                            r.TransType = transtype;
                            r.Txnid = "";
                            r.UserID = myclass.Userid;
                            ua.Create_UpdateTxnID("UPDATE", r);
                        }

                    }
                    else if (otp.Length > 0 && otprefno.Length > 0)
                    {
                        // Second step. int.Parse needs a whole-number amount, so "1500.50" throws,
                        // and the exception text is returned before anything is saved or sent.
                        NeftRequest request = new NeftRequest
                        {
                            Amount = int.Parse(amount),
                            BeneAccountNo = acno,
                            BeneIFSCCode = ifsc,
                            BeneName = bname,
                            ClientUniqueID = transferid,
                            CustomerMobileNo = mobileno,
                            CustomerName = cname,
                            EKYCFlag = "2",
                            Latitude = "",
                            longitude = "",
                            MerchantMobileNo = mmob,
                            OtpPin = otp,
                            OtpRefrenceId = otprefno,
                            PIDData = "",
                            PublicIP = "",
                            RFU1 = remarks,
                            RFU2 = "",
                            RFU3 = ""
                        };
                        // The OTP and reference are stored before the NEFT call, so the record
                        // reflects the attempt even if the call or its decoding fails.
                        Savefinoresp r = new Savefinoresp();
                        r.ActCode = "";
                        r.Amount = amount;
                        r.BeneAccountNo = acno;
                        r.Benefnamepost = "";
                        r.BeneIFSCCode = ifsc;
                        r.BeneName = bname;
                        r.Charges = "0";
                        r.ClientUniqueID = transferid;
                        r.Createdon = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        r.CustomerMobileNo = mobileno;
                        r.CustomerName = cname;
                        r.MerchantMobileNo = mmob;
                        r.OtpPin = otp;
                        r.OtpRefrenceId = otprefno;
                        r.Remarks = remarks;
                        r.RequestedAmount = "0";
                        r.Rfu1 = "";
                        r.Rfu2 = "";
                        r.Rfu3 = "";
                        r.TotalAmount = "0";
                        r.TransDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        r.TransMode = "";
                        r.TransType = transtype;
                        r.Txnid = "";
                        r.UserID = myclass.Userid;
                        ua.Create_UpdateTxnID("UPDATE", r);

                        string plaintext = JsonConvert.SerializeObject(request).ToString();

                        string enc = OpenSSLEncrypt(plaintext, dtt.Rows[0]["ReqEncKey"].ToString(), 256);

                        // The same sender as the OTP step is reused, aimed at NeftURL.
                        string neftRespText = GenerateOTPFinoTrans(enc, ssotoken, dtt.Rows[0]["clientid"].ToString(), token, dtt.Rows[0]["NeftURL"].ToString());

                        finoEncResp enres = new finoEncResp();

                        enres = JsonConvert.DeserializeObject<finoEncResp>(neftRespText);

                        // The raw reply text is the message by default and is replaced only when
                        // the envelope's ResponseCode is 0.
                        response.Message = neftRespText;
                        response.remarks= neftRespText;
                        if (enres.ResponseCode == 0)
                        {
                            string deccontent = enres.ResponseData;

                            // The decrypted body holds the NEFT result; its values replace the
                            // placeholders in the saved record.
                            string plaintextOTP = OpenSSLDecrypt(deccontent, dtt.Rows[0]["ReqEncKey"].ToString(), 256);

                            NeftResp neft = new NeftResp();

                            neft = JsonConvert.DeserializeObject<NeftResp>(plaintextOTP);

                            string acn = neft.ActCode;

                            r = new Savefinoresp();
                            r.ActCode = acn;
                            r.Amount = amount;
                            r.BeneAccountNo = acno;
                            r.Benefnamepost = neft.BeneName;
                            r.BeneIFSCCode = ifsc;
                            r.BeneName = bname;
                            r.Charges = neft.ChargesDeducted.ToString();
                            r.ClientUniqueID = transferid;
                            r.Createdon = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            r.CustomerMobileNo = mobileno;
                            r.CustomerName = cname;
                            r.MerchantMobileNo = mmob;
                            r.OtpPin = otp;
                            r.OtpRefrenceId = otprefno;
                            r.Remarks = remarks;
                            r.RequestedAmount = neft.AmountRequested.ToString();
                            r.Rfu1 =neft.Rfu1;
                            r.Rfu2 = neft.Rfu2;
                            r.Rfu3 = neft.Rfu3;
                            r.TotalAmount = neft.TotalAmount.ToString();
                            // The provider's TransactionDatetime must parse as a DateTime;
                            // otherwise the catch returns the exception text and this UPDATE is
                            // skipped.
                            r.TransDate = DateTime.Parse(neft.TransactionDatetime).ToString("yyyy-MM-dd HH:mm:ss");
                            r.TransMode = neft.TxnDescription;
                            r.TransType = transtype;
                            r.Txnid = neft.TxnID;
                            r.UserID = myclass.Userid;
                            ua.Create_UpdateTxnID("UPDATE", r);

                            response.fields = new List<RespFields>();
                            // ActCode "0" is reported as successful, "1" as pending and any other
                            // value as an error. Each message ends with the transaction id.
                            if (acn == "0")
                            { 
                                response.Message = "Neft Successful Transaction ID" + neft.TxnID;
                                response.remarks = "Neft Successful Transaction ID" + neft.TxnID; }
                            else if (acn == "1")
                            {
                                response.Message = "Neft Pending Transaction ID" + neft.TxnID;
                                response.remarks = "Neft Pending Transaction ID" + neft.TxnID;
                            }
                            else
                            {
                                response.Message = "Neft Error Transaction ID" + neft.TxnID;
                                response.remarks = "Neft Error Transaction ID" + neft.TxnID;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from parsing, decoding or the calls return the exception text in both
                // Message and remarks.
                response.Message = ex.Message;
                response.remarks = ex.Message;
            }
            return response;
        }
    }
}
