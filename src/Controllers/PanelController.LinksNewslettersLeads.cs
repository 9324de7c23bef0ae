/*
 * Controller actions for posted dynamic-form requests. Each one reads its inputs from PostedJson
 * by FieldID, calls a new UserAuthentication service for data or writes, and fills a
 * DynamicPostResp with a table, fields, a target FieldID and a message. Two actions build currency
 * reports from date-range queries. Two look up an enquiry and send a payment or KYC link by
 * WhatsApp and email. Two show or mail a product newsletter to its subscribers. The rest save lead
 * details, insert quote rows, insert or update rows in a table named by button metadata, or gather
 * voucher entries for comma-separated ids. Each action catches any exception and still returns the
 * response object it created.
 */
using AdminPanelAPI.Models;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web.Http;
using Google.Apis.Upload;
using RestSharp;
using MimeKit;
using System.Xml.Serialization;
namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {

        /// <summary>
        /// Builds a currency-wise purchase and sale statement for the range given by FieldIDs 2143
        /// (from) and 2144 (to). There is one column per currency after Type and Description. The
        /// rows come in this order: Opening, a purchase header, purchase rows, Total Purchase, a
        /// sale header, sale rows, Total Sale, and Closing. For example, a period with USD bought
        /// from the public for 500 and EUR sold to dealers for 200 yields USD and EUR columns. The
        /// "Purchase From Public" row then holds USD=500 with EUR left blank.
        /// </summary>
        protected DynamicPostResp FLM8(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string quer = ""; string fromdate = "";string todate = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    // If a FieldID is posted more than once, the later value overwrites the
                    // earlier one. A missing date stays as an empty string and is still passed to
                    // GetFLM8Data.
                    if (myjston.FieldID == "2143")
                        fromdate = myjston.FieldValue;
                    if (myjston.FieldID == "2144")
                        todate = myjston.FieldValue;                   
                }
                DataTable mytable = new DataTable();
                mytable.Columns.Add("Type",typeof(string));
                mytable.Columns.Add("Description", typeof(string));
                DataTable mybind = new DataTable();
                DataTable bindcurrencies = new DataTable();
                bindcurrencies.Reset();
                // Each of the six period queries returns one row per currency with its summed
                // amount. It adds constant Descrip and Type columns that later decide which
                // section the row lands in. The queries differ only in FM_PUR_SOL ('P' or 'S') and
                // FM_PU_SL_T ('D', 'P' or 'S').
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Dealer' as Descrip,'PURCHASE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='D' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                // mybind points at the first result table, and each later Merge appends rows to
                // it. The six queries share one column set and the table has no primary key, so
                // rows are added rather than matched.
                mybind = bindcurrencies;
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From Public' as Descrip,'PURCHASE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='P' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                mybind.Merge(bindcurrencies);
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Purchase From FFMC' as Descrip,'PURCHASE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='P' AND MS.FM_PU_SL_T='S' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                mybind.Merge(bindcurrencies);
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Dealer' as Descrip,'SALE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='D' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                mybind.Merge(bindcurrencies);
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Sale to Public' as Descrip,'SALE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='P' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                mybind.Merge(bindcurrencies);
                quer = "select DISTINCT(TR.FT_CURENCY),SUM(TR.FT_AMOUNT) AS Currency,'Surrender Sale' as Descrip,'SALE' as Type from PINKIAIRSERVICES.dbo.FLM_MAST MS,PINKIAIRSERVICES.DBO.FLM_TRAN TR where MS.FM_SERIAL=TR.FT_SERIAL AND TR.FT_PUR_SOL=FM_PUR_SOL AND MS.FM_DATE BETWEEN @Periodfrm AND @Periodto AND MS.FM_PUR_SOL='S' AND MS.FM_PU_SL_T='S' AND TR.FT_TYPE='C' GROUP BY TR.FT_CURENCY";
                bindcurrencies = service.GetFLM8Data(fromdate, todate, quer);
                mybind.Merge(bindcurrencies);

                // Opening balance per currency is the purchase amount minus the sale amount over
                // all transactions dated before the start date. Unlike the period queries, it
                // reads FLM_TRAN alone and does not filter on FT_TYPE.
                quer = "SELECT   FT_CURENCY, SUM(CASE WHEN FT_PUR_SOL = 'P' THEN FT_AMOUNT ELSE 0 END) - SUM(CASE WHEN FT_PUR_SOL = 'S' THEN FT_AMOUNT ELSE 0 END) AS Net_Amount FROM PINKIAIRSERVICES.dbo.FLM_TRAN WHERE FT_DATE < @Periodfrm  AND FT_PUR_SOL IN ('P','S') GROUP BY FT_CURENCY";
                DataTable dtop = new DataTable();
                dtop = service.GetFLM8Data(fromdate, todate, quer);
 
                

                 // Closing balance uses the same net formula but includes every transaction up to
                 // and including the end date.
                 quer = "SELECT   FT_CURENCY, SUM(CASE WHEN FT_PUR_SOL = 'P' THEN FT_AMOUNT ELSE 0 END) - SUM(CASE WHEN FT_PUR_SOL = 'S' THEN FT_AMOUNT ELSE 0 END) AS Net_Amount FROM PINKIAIRSERVICES.dbo.FLM_TRAN WHERE FT_DATE <= @Periodto  AND FT_PUR_SOL IN ('P','S') GROUP BY FT_CURENCY";
                DataTable dtclose = new DataTable();
                dtclose = service.GetFLM8Data(fromdate, todate, quer);

                // The distinct currencies found in the period rows decide which currency columns
                // the report gets. A currency that appears only in the opening or closing results
                // gets no column while the period has any rows.
                DataView dv = new DataView(mybind);
                DataTable mycur = dv.ToTable(true, new string[] { "FT_CURENCY" });
                // When the period has no transactions at all, the currencies are taken from the
                // opening balance instead, so the report still shows columns.
                if(mycur.Rows.Count==0)
                {
                    mycur.Reset();
                    DataView dv2 = new DataView(dtop);
                    mycur = dv2.ToTable(true, new string[] { "FT_CURENCY" });

                }
                for (int p = 0; p < mycur.Rows.Count; p++)
                {
                    mytable.Columns.Add(mycur.Rows[p]["FT_CURENCY"].ToString(), typeof(string));
                }
                DataRow myrows = mytable.NewRow();
                myrows["Type"] = "";
                myrows["Description"] = "Opening";
                // For each currency column, a linear scan finds the first opening row with the
                // same currency, ignoring case. If none matches, the cell is set to an empty
                // string.
                for (int u = 0; u < mycur.Rows.Count; u++)
                {
                    string numm = "";
                    for(int v=0;v<dtop.Rows.Count;v++)
                    { 
                    if (dtop.Rows[v]["FT_CURENCY"].ToString().ToUpper() == mycur.Rows[u]["FT_CURENCY"].ToString().ToUpper())
                    {
                        // The query aliases this column Net_Amount. The lowercase name still
                        // resolves because DataTable column lookup falls back to case-insensitive
                        // matching.
                        numm = dtop.Rows[v]["net_amount"].ToString();
                        break;
                    }
                    }
                    myrows[mycur.Rows[u]["FT_CURENCY"].ToString()] = numm;
                }
                mytable.Rows.Add(myrows);
                // Header and total rows carry only a Description, and their currency cells are not
                // assigned here.
                DataRow nrows = mytable.NewRow();
                nrows["Type"] = "";
                nrows["Description"] = "Purchase of Currency Notes";
                mytable.Rows.Add(nrows);
                DataView dv1 = new DataView(mybind);
                DataTable descrip = dv.ToTable(true, new string[] { "Descrip", "Type" });
                // Each purchase row fills only the column of its own currency. A category that has
                // two currencies therefore appears as two rows with the same description.
                for (int u = 0; u < mybind.Rows.Count; u++)
                {
                    if (mybind.Rows[u]["Type"].ToString().ToUpper() == "PURCHASE")
                    {
                        DataRow mrows = mytable.NewRow();
                        mrows["Type"] = mybind.Rows[u]["Type"].ToString();
                        mrows["Description"] = mybind.Rows[u]["Descrip"].ToString();                       
                        mrows[mybind.Rows[u]["FT_CURENCY"].ToString()] = mybind.Rows[u]["Currency"].ToString();
                        mytable.Rows.Add(mrows);
                    }
                }
                DataRow ntotal = mytable.NewRow();
                ntotal["Type"] = "";
                ntotal["Description"] = "Total Purchase";
                mytable.Rows.Add(ntotal);
                DataRow nempty = mytable.NewRow();
                nempty["Type"] = "";
                nempty["Description"] = "Sale of Currency Notes";
                mytable.Rows.Add(nempty);
                for (int u = 0; u < mybind.Rows.Count; u++)
                {
                        if (mybind.Rows[u]["Type"].ToString().ToUpper() == "SALE")
                        {
                            DataRow mrows = mytable.NewRow();
                            mrows["Type"] = mybind.Rows[u]["Type"].ToString();
                            mrows["Description"] = mybind.Rows[u]["Descrip"].ToString();
                            mrows[mybind.Rows[u]["FT_CURENCY"].ToString()] = mybind.Rows[u]["Currency"].ToString();
                            mytable.Rows.Add(mrows);
                        }
                }
                DataRow nsale = mytable.NewRow();
                nsale["Type"] = "";
                nsale["Description"] = "Total Sale";
                mytable.Rows.Add(nsale);
                DataRow nclose = mytable.NewRow();
                nclose["Type"] = "";
                nclose["Description"] = "Closing Balance (Purchase-Sale)";
                // The closing row is filled the same way as the opening row, but from the running
                // net up to the end date.
                for (int u = 0; u < mycur.Rows.Count; u++)
                {
                    string numm = "";
                    for (int v = 0; v < dtclose.Rows.Count; v++)
                    {
                        if (dtclose.Rows[v]["FT_CURENCY"].ToString().ToUpper() == mycur.Rows[u]["FT_CURENCY"].ToString().ToUpper())
                        {
                            numm = dtclose.Rows[v]["net_amount"].ToString();
                            break;
                        }
                    }
                    nclose[mycur.Rows[u]["FT_CURENCY"].ToString()] = numm;
                }
                mytable.Rows.Add(nclose);

                pst.fields = new List<RespFields>();
                pst.Table = mytable;
                pst.FieldID = 2146;
                pst.TabVisibility = true;
                pst.Message = "Success";
            }
            catch (Exception ec)
            {

            }
            return pst;
        }

        /// <summary>
        /// Lists sale bills in the range from FieldIDs 2391 and 2392 whose FM_COM_GVN is above
        /// zero. The query result is returned unchanged as the response table.
        /// </summary>
        protected DynamicPostResp Brokerage(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string quer = ""; string fromdate = ""; string todate = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "2391")
                        fromdate = myjston.FieldValue;
                    if (myjston.FieldID == "2392")
                        todate = myjston.FieldValue;
                }
                // Per bill, the correlated subqueries sum every FLM_TRAN amount for that serial
                // and join its currencies and rates with commas. STRING_AGG has no WITHIN GROUP
                // clause, so the order of items in those lists is not fixed. Comper is FM_COM_PER
                // divided by 100.
                quer = "select FM_SERIAL as Billno,FM_DATE as BillDate,FM_COM_GTO as PartyCode,(SELECT SUM(FT_AMOUNT) FROM PINKIAIRSERVICES.DBO.FLM_TRAN WHERE FT_SERIAL=FM.FM_SERIAL) as ForexAmount, (SELECT STRING_AGG(FT_CURENCY,',') FROM PINKIAIRSERVICES.DBO.FLM_TRAN WHERE FT_SERIAL=FM.FM_SERIAL) as Currency ,(SELECT STRING_AGG(FT_RATE,',') FROM PINKIAIRSERVICES.DBO.FLM_TRAN WHERE FT_SERIAL=FM.FM_SERIAL) as Rate ,  FM_COM_ON as Commissionon,(FM_COM_PER/100) as Comper,FM_COM_GVN as CommAmt from PINKIAIRSERVICES.dbo.FLM_MAST FM where FM_DATE between @Periodfrm and @Periodto and FM_PUR_SOL='S' and FM_COM_GVN>0";
                System.Data.DataTable boolval;
                boolval = new System.Data.DataTable();
                boolval = service.GetFLM8Data(fromdate, todate, quer);
                pst.fields = new List<RespFields>();
                pst.Table = boolval;
                pst.FieldID = 2394;
                pst.TabVisibility = true;
                pst.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return pst;
        }

        /// <summary>
        /// Sends a payment link for the enquiry in FieldID 2028. The customer, amount, product and
        /// user id come from the first row of the first table returned by GetForexSaleEntry. If
        /// that table has no row, the indexer throws and the response is returned without the
        /// Success message.
        /// </summary>
        protected DynamicPostResp SendPaymentLink(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string quer = ""; string enqid = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "2028")
                        enqid = myjston.FieldValue;
                }
                DataSet myds = new DataSet();
                myds = service.GetForexSaleEntry(enqid);
                string totalamount = myds.Tables[0].Rows[0]["TotalAmount"].ToString();
                string EmailID = myds.Tables[0].Rows[0]["EmailID"].ToString();
                string Phone = myds.Tables[0].Rows[0]["Phone"].ToString();
                string Customername = myds.Tables[0].Rows[0]["Customername"].ToString();
                string currencywant = myds.Tables[0].Rows[0]["currencywant"].ToString();
                string Product = myds.Tables[0].Rows[0]["Product"].ToString();

                // emulateId and returnUrl are sent empty, so the link payload carries only the
                // enquiry id, product and user id.
                Paymentlinkreq payload = new Paymentlinkreq();
                payload.enquiryId = enqid;
                payload.emulateId = "";
                payload.product = Product;
                payload.returnUrl = "";
                payload.userId =myds.Tables[0].Rows[0]["userid"].ToString();
                string Jsonlogresp = Newtonsoft.Json.JsonConvert.SerializeObject(payload).ToString();
                string privateKeyPem = System.Configuration.ConfigurationManager.AppSettings["PrivateKey"].ToString();
                
                // The JSON goes through CompressData, then EncryptData with the PEM key from the
                // PrivateKey app setting, then Base64, then URL encoding. Whatever reads the link
                // has to undo these steps in reverse order. URL encoding is needed because Base64
                // output can contain '+', '/' and '=', which are not safe as raw query-string
                // characters.
                byte[] compressed = CompressData(Jsonlogresp);
                byte[] encrypted = EncryptData(compressed, privateKeyPem);
                string str = System.Convert.ToBase64String(encrypted);
                string encodedJson = System.Net.WebUtility.UrlEncode(str);
                // The WhatsApp text is plain and uses the values as they are. The email version
                // below HTML-encodes the same values because they are placed inside markup.
                string msgadd = "Dear " + Customername + " Please Make Payment of Rs." + totalamount + " For Product: " + Product + " by click on Below Link ";
                string ls1 = "https://payments.example/?data="+ encodedJson;
                msgadd += ls1;
                // The phone number is passed exactly as stored, with no country prefix added.
                SendWhatsapp(Phone, msgadd);
                string body = "Dear " + WebUtility.HtmlEncode(Customername) + "<br> Please Make Payment of <b>Rs." + WebUtility.HtmlEncode(totalamount) + " For Product: " + WebUtility.HtmlEncode(Product) + "</b> by click on Below Link <br><br>";

                // The link is appended to the email body as bare text, not wrapped in an anchor.
                body = body + ls1 + "<br>Regards<br>VELTAZA CAPITAL SERVICES PVT LTD";
                // SendEmail receives the body, recipient, cc, subject, sender, password, SMTP
                // server and port from app settings, and an SSL flag, in that order. The argument
                // order matches the named variables in SendNewsLetter's call.
                SendEmail(body, EmailID, "operations@vendor.example", "Payment Link For " + Product, "reminders@mailer.example", "SMTP_APP_PASSWORD", System.Configuration.ConfigurationManager.AppSettings["GmailSentServer"], System.Configuration.ConfigurationManager.AppSettings["GmailSentPort"], true);
                pst.fields = new List<RespFields>();
                pst.FieldID = 2394;
                pst.TabVisibility = true;
                pst.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return pst;
        }

        /// <summary>
        /// Sends a KYC link for the enquiry in FieldID 2028 by WhatsApp and email. The link carries
        /// the enquiry's stored encrenq value directly as its Enq query parameter.
        /// </summary>
        protected DynamicPostResp SendKYCLink(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {

                string quer = ""; string enqid = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "2028")
                        enqid = myjston.FieldValue;
                }
                DataSet myds = new DataSet();
                myds = service.GetForexSaleEntry(enqid);
                string totalamount = myds.Tables[0].Rows[0]["TotalAmount"].ToString();
                string EmailID = myds.Tables[0].Rows[0]["EmailID"].ToString();
                string Phone = myds.Tables[0].Rows[0]["Phone"].ToString();
                string Customername = myds.Tables[0].Rows[0]["Customername"].ToString();
                string currencywant = myds.Tables[0].Rows[0]["currencywant"].ToString();
                string Product = myds.Tables[0].Rows[0]["Product"].ToString();
                string enc = myds.Tables[0].Rows[0]["encrenq"].ToString();
                // A bare 10-digit number gets the 91 country prefix, so 9876543210 becomes
                // 919876543210. Numbers of any other length are sent unchanged.
                if (Phone.Length == 10)
                    Phone = "91" + Phone;
                string msgadd = "Dear " + Customername + " Please Verify KYC For Product: " + Product + " by click on Below Link ";
                string ls1 = "https://kyc.example/2/kyc_page.html?Enq="+enc;
                msgadd += ls1;
                SendWhatsapp(Phone, msgadd);
                string body = "Dear " + WebUtility.HtmlEncode(Customername) + "<br> Please Verify KYC and Upload Document For Product: " + WebUtility.HtmlEncode(Product) + "</b> by click on Below Link <br><br>";

                // The link is HTML-encoded before going into the single-quoted href. Any quote
                // characters in it are escaped, so they cannot end the attribute early.
                body = body + "<a href='" + WebUtility.HtmlEncode(ls1) + "'>Click Here</a><br>Regards<br>VELTAZA CAPITAL SERVICES PVT LTD";
                SendEmail(body, EmailID, "operations@vendor.example", "KYC Link For " + Product, "reminders@mailer.example", "SMTP_APP_PASSWORD", System.Configuration.ConfigurationManager.AppSettings["GmailSentServer"], System.Configuration.ConfigurationManager.AppSettings["GmailSentPort"], true);
                pst.fields = new List<RespFields>();
                pst.FieldID = 2394;
                pst.TabVisibility = true;
                pst.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return pst;
        }

        /// <summary>
        /// Loads the subscriber list and the mail template for the product in FieldID 2408 so the
        /// client can preview both. The template goes back as field 2412 and the distinct email ids
        /// as the table.
        /// </summary>
        protected DynamicPostResp DisplayNewsLetter(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string quer = ""; string CurrentProduct = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "2408")
                        CurrentProduct = myjston.FieldValue;
                }
                quer = "select distinct(emailid) from CommonDB_For_UI.dbo.SubscribeList where Product=@value";
                DataTable mytable = new DataTable();
                mytable = service.getdatafromquery(quer, CurrentProduct, "");
                // The product value also serves as the Type key for MailCredentials, so each
                // product needs a matching template row.
                quer = "select EmailTemplate from MailCredentials where Type=@value";
                DataTable mydt = new DataTable();
                mydt = service.getdatafromquery(quer, CurrentProduct, "");
                // With no template row, this indexer throws. The response then returns without
                // fields or table.
                string bodyemail = mydt.Rows[0]["EmailTemplate"].ToString();
                pst.fields = new List<RespFields>();

                RespFields resp = new RespFields();
                resp.FieldID = "2412";
                resp.FieldName = "Email Template";
                resp.Value = bodyemail;
                resp.Visibility = true;
                pst.fields.Add(resp);
                pst.FieldID = 2409;
                pst.TabVisibility = true;
                pst.Table = mytable;
                pst.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return pst;
        }

        /// <summary>
        /// Mails the product's template to every distinct subscriber of the product in FieldID
        /// 2408. The sender, password, server, port, cc, subject and SSL flag all come from the
        /// first matching MailCredentials row.
        /// </summary>
        protected DynamicPostResp SendNewsLetter(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string quer = ""; string CurrentProduct = "";
                UserAuthentication service = new UserAuthentication();
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "2408")
                        CurrentProduct = myjston.FieldValue;
                }
                quer = "select distinct(emailid) from CommonDB_For_UI.dbo.SubscribeList where Product=@value";
                DataTable mytable = new DataTable();
                mytable = service.getdatafromquery(quer, CurrentProduct, "");
                DataTable maildt = new DataTable();
                quer = "select * from MailCredentials where Type=@value";
                maildt = service.getdatafromquery(quer, CurrentProduct, "");
                // Mail is sent only when there is at least one subscriber and a credentials row.
                // Otherwise the loop is skipped and the response is still built below.
                if (mytable.Rows.Count > 0 && maildt.Rows.Count>0)
                {
                    string bodyemail=maildt.Rows[0]["EmailTemplate"].ToString();
                    string bodyemail1=maildt.Rows[0]["EmailTemplate2"].ToString();
                    string subj = maildt.Rows[0]["Subject"].ToString();
                    string cc = maildt.Rows[0]["ccmail"].ToString();
                    string sendermail = maildt.Rows[0]["sender"].ToString();
                    string pass = maildt.Rows[0]["pass"].ToString();
                    string smtpserver = maildt.Rows[0]["smtpserver"].ToString();
                    string smtpport = maildt.Rows[0]["smtpport"].ToString();
                    // bool.Parse accepts only "True" or "False", ignoring case. A bit column
                    // converts to one of these, but any other text throws here before any mail
                    // goes out.
                    bool isssl=bool.Parse(maildt.Rows[0]["isssl"].ToString());
                    // Each recipient gets a separate SendEmail call. If one call throws, the
                    // recipients after it are not mailed and the response keeps its unset values.
                    for (int i = 0; i < mytable.Rows.Count; i++)
                    {
                        // The row is read as "Emailid" while the query selects emailid. DataRow
                        // lookup resolves this without regard to case.
                        SendEmail(bodyemail, mytable.Rows[i]["Emailid"].ToString(), cc, subj, sendermail, pass, smtpserver, smtpport, isssl);
                    }
                }
                // remarks stays "Emails Sent" whether or not the guard let any mail through.
                // Message is overwritten with "Success" further down.
                pst.remarks = "Emails Sent";
                pst.Message = "Emails Sent";
                pst.fields = new List<RespFields>();
                pst.FieldID = 0;
                pst.TabVisibility = true;
                pst.Table = mytable;
                pst.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return pst;
        }
        /// <summary>
        /// Saves lead customer details posted under FieldIDs 112 to 128 and 145, together with the
        /// caller's IP and the module id. The service's message becomes both remarks and Message.
        /// </summary>
        protected DynamicPostResp SaveLeadCustomerDetails(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                string ttl = "";
                string nm = "";
                string gender = "";
                string age = "";
                string city = "";
                string pin = "";
                string state = "";
                string dob = "";
                string mob = "";
                string email = "";
                string mcode = "";
                string pan = "";
                string aadhar = "";
                string nom = "";
                string relnom = "";
                string pid = "";
                string tid = "";
                string did = "";
                string uid = "";
                TestController mytes = new TestController();
                // getIpAddress is called on a new TestController instance, and its result is
                // handed to Leaddataupdate with the field values.
                string ip = mytes.getIpAddress();
                UserAuthentication service = new UserAuthentication();
                string msg = "";
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    if (myjston.FieldID == "112")
                        ttl = myjston.FieldValue;
                    if (myjston.FieldID == "113")
                        nm = myjston.FieldValue;
                    if (myjston.FieldID == "114")
                        gender = myjston.FieldValue;
                    if (myjston.FieldID == "115")
                        age = myjston.FieldValue;
                    if (myjston.FieldID == "116")
                        city = myjston.FieldValue;
                    if (myjston.FieldID == "117")
                        pin = myjston.FieldValue;
                    if (myjston.FieldID == "118")
                        state = myjston.FieldValue;
                    if (myjston.FieldID == "119")
                        dob = myjston.FieldValue;
                    if (myjston.FieldID == "120")
                        mob = myjston.FieldValue;
                    if (myjston.FieldID == "121")
                        email = myjston.FieldValue;
                    if (myjston.FieldID == "122")
                        mcode = myjston.FieldValue;
                    if (myjston.FieldID == "123")
                        pan = myjston.FieldValue;
                    if (myjston.FieldID == "124")
                        aadhar = myjston.FieldValue;
                    if (myjston.FieldID == "125")
                        nom = myjston.FieldValue;
                    if (myjston.FieldID == "126")
                        relnom = myjston.FieldValue;
                    if (myjston.FieldID == "127")
                        pid = myjston.FieldValue;
                    if (myjston.FieldID == "128")
                        tid = myjston.FieldValue;
                    if (myjston.FieldID == "145")
                        uid = myjston.FieldValue;
                }
                // The arguments are positional, so their order must match Leaddataupdate's
                // parameter list. did has no posted field and is always passed as an empty string.
                msg = service.Leaddataupdate(ttl, nm, gender, age, city, pin, state, dob, mob, email, mcode, pan, aadhar, nom, relnom, pid, tid, did, uid,ip,myclass.ModuleID);

                pst.remarks = msg;
                pst.Message = msg;
                pst.fields = new List<RespFields>();
                pst.FieldID = 0;
                pst.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }
            return pst;
        }

        /// <summary>
        /// Inserts one row into QuoteBreakupDetails. The columns come from the field-to-column map
        /// for the posted module and button. Posted fields with no mapping are skipped.
        /// </summary>
        protected DynamicPostResp SaveMotorQuotes(PostDynamicRequest myclass)
        {
            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                TestController mytes = new TestController();
                string ip = mytes.getIpAddress();
                string quer = ""; string colnames = ""; string colvalues = "";
                UserAuthentication service = new UserAuthentication();
                // Int32.Parse throws on a non-numeric ModuleID or ButtonID. Table 0 of the result
                // maps FieldID to colname.
                DataSet myds = service.GetFieldsforButtonPost(Int32.Parse(myclass.ModuleID), Int32.Parse(myclass.ButtonID));
                DataTable myFieldCols = myds.Tables[0];
                DataTable ButtonIDVal = myds.Tables[1];
                
                foreach (PostedJson myjston in myclass.PostedJson)
                {
                    // Clone copies only the schema, so mytable1 holds just the rows that match
                    // this FieldID. Only the first match's colname is used.
                    DataTable mytable1 = myFieldCols.Clone();
                 

                    foreach (DataRow row in myFieldCols.Select("FieldID='" + myjston.FieldID + "'"))
                        mytable1.ImportRow(row);
                    if (mytable1.Rows.Count > 0)
                    {
                        colnames = colnames + mytable1.Rows[0]["colname"].ToString() + ",";

                        // Each value is wrapped in single quotes with embedded quotes doubled, so
                        // O'Neil becomes 'O''Neil'. A null value becomes ''.
                        colvalues = colvalues + "'" + (myjston.FieldValue ?? "").Replace("'", "''") + "',";

                    }
                    
                }

                // This trims the trailing comma. If no posted field mapped to a column, the string
                // is empty, Substring throws, and nothing is inserted.
                colnames = colnames.Substring(0,colnames.Length-1);
                colvalues = colvalues.Substring(0, colvalues.Length - 1);
                quer = "insert into InsurancePortal.dbo.QuoteBreakupDetails(" + colnames + ") Values(" + colvalues + ")";
                // UpdateBillseries executes the assembled insert statement as given.
                service.UpdateBillseries(quer);

                pst.remarks = "Success";
                pst.Message = "Success";
                pst.fields = new List<RespFields>();
                pst.FieldID = 0;
                pst.TabVisibility = true;
            }
            catch (Exception ex)
            {

            }
            return pst;
        }
        /// <summary>
        /// Saves posted fields to the database and table named in the first row of table 1 from
        /// GetFieldsforButtonPost. It inserts a new row when no row holds the key value, and
        /// otherwise updates that row. Some module and button pairs then trigger a follow-up
        /// service call with the key value. Without button metadata, the response reports Fail.
        /// </summary>
        protected DynamicPostResp SavePostDynamicData(PostDynamicRequest myclass)
        {

            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                TestController mytes = new TestController();
                string ip = mytes.getIpAddress();
                string quer = ""; string colnames = ""; string colvalues = "";
                string dbname = ""; string tabname = "";
                UserAuthentication service = new UserAuthentication();
                DataSet myds = service.GetFieldsforButtonPost(Int32.Parse(myclass.ModuleID), Int32.Parse(myclass.ButtonID));
                DataTable myFieldCols = myds.Tables[0];
                DataTable ButtonIDVal = myds.Tables[1];

                if (ButtonIDVal.Rows.Count > 0)
                {
                    dbname = ButtonIDVal.Rows[0]["dbname"].ToString();
                    tabname = ButtonIDVal.Rows[0]["tabname"].ToString();
                    string primaryval = "";string primarycol = "";
                    foreach (PostedJson myjston in myclass.PostedJson)
                    {
                        DataTable mytable1 = myFieldCols.Clone();
                       

                        foreach (DataRow row in myFieldCols.Select("FieldID='" + myjston.FieldID + "'"))
                            mytable1.ImportRow(row);
                        if (mytable1.Rows.Count > 0)
                        {
                            colnames = colnames + mytable1.Rows[0]["colname"].ToString() + ",";

                            colvalues = colvalues + "'" + (myjston.FieldValue ?? "").Replace("'", "''") + "',";
                            // FieldID 1122 or 2724 supplies the key column and value. If both are
                            // posted, the later one wins. If neither maps to a column, primarycol
                            // stays empty, the lookup query is malformed, and the exception leaves
                            // the response without Success.
                            if(myjston.FieldID=="1122" || myjston.FieldID=="2724")
                            {
                                primaryval = myjston.FieldValue;
                                primarycol = mytable1.Rows[0]["colname"].ToString();
                            }
                        }
                        
                    }

                    colnames = colnames.Substring(0, colnames.Length - 1);
                    colvalues = colvalues.Substring(0, colvalues.Length - 1);
                   
                    // The key lookup passes the value as the @value parameter. The database, table
                    // and column names are concatenated into the text because parameters cannot
                    // stand for identifiers.
                    quer = "select * from "+ dbname + ".dbo."+ tabname+ " Where "+primarycol+"=@value";
                    DataTable prmrytable = new DataTable();
                    prmrytable= service.getdatafromquery(quer,primaryval,"");

                    // No row with that key means an insert of every mapped column, including the
                    // key itself.
                    if (prmrytable.Rows.Count == 0)
                        quer = "insert into " + dbname + ".dbo." + tabname + "(" + colnames + ") Values(" + colvalues + ")";
                    else {
                        quer = "Update " + dbname + ".dbo." + tabname + " Set ";                       
                        foreach (PostedJson myjston in myclass.PostedJson)
                        {
                            DataTable mytable1 = myFieldCols.Clone();
                            foreach (DataRow row in myFieldCols.Select("FieldID='" + myjston.FieldID + "'"))
                                mytable1.ImportRow(row);
                            if (mytable1.Rows.Count > 0)
                            {
                                // Columns flagged Ismaincol are left out of the SET list, so the
                                // key is not rewritten. The result looks like "Update db.dbo.tab
                                // Set A='x',B='y' Where ID='42'".
                                if(bool.Parse(mytable1.Rows[0]["Ismaincol"].ToString())==false)
                                {
                                quer = quer + mytable1.Rows[0]["colname"].ToString() + "='" + (myjston.FieldValue ?? "").Replace("'", "''") + "',";
                                }
                            }

                        }
                        // This drops the comma after the last SET pair before the WHERE clause is
                        // added.
                        quer = quer.Substring(0, quer.Length - 1);
                        quer += " Where "+primarycol+"='"+(primaryval ?? "").Replace("'", "''")+"'";
                    }
                    service.UpdateBillseries(quer);
                    // These follow-up calls run only after the insert or update statement has
                    // executed. They receive the key value, which can be empty when no key field
                    // was posted.
                    if(myclass.ModuleID=="309" && myclass.ButtonID=="1135")
                    {
                        service.Add_UpdatePortalVendor(primaryval);
                    }
                    else if (myclass.ModuleID == "354" && myclass.ButtonID == "2074")
                    {
                        service.Add_UpdatePortalParty(primaryval);
                    }

                    pst.remarks = "Success";
                    pst.Message = "Success";
                    pst.fields = new List<RespFields>();
                    pst.FieldID = 0;
                    pst.TabVisibility = true;
                } else
                {
                    pst.remarks = "Fail";
                    pst.Message = "Fail";
                    pst.fields = new List<RespFields>();
                    pst.FieldID = 0;
                    pst.TabVisibility = true;
                }
            }
            catch (Exception ex)
            {

            }
            return pst;
        }
        /// <summary>
        /// Collects voucher entries for one or more ids posted as the first PostedJson value. For
        /// example, "12,15" runs two lookups and returns their rows together. The combined rows
        /// come back with FieldID 2726, or the response reports Fail with FieldID 0 when no rows
        /// were found.
        /// </summary>
        protected DynamicPostResp entriesbyidforvoucher(PostDynamicRequest myclass)
        {

            DynamicPostResp pst = new DynamicPostResp();
            try
            {
                TestController mytes = new TestController();
                string ip = mytes.getIpAddress();
                DataTable mytable = new DataTable();
                UserAuthentication mydb = new UserAuthentication();

                // PostedJson must have at least one entry, or this indexer throws. The split does
                // not trim, so "12, 15" passes " 15" with its space, and "12,,15" passes an empty
                // id.
                if (myclass.PostedJson[0].FieldValue.ToString().Contains(","))
                {
                    string[] allcomma = myclass.PostedJson[0].FieldValue.Split(',');
                    for (int k = 0; k < allcomma.Length; k++)
                    {
                        DataSet myds = mydb.entriesbyidforvoucher(allcomma[k].ToString());
                        // Copy gives an independent table with the same schema and rows. Merge
                        // into the initially empty mytable takes that schema on the first pass and
                        // appends rows on later passes, since no primary key is set.
                        DataTable table1 = myds.Tables[0].Copy();

                        mytable.Merge(table1);
                    }
                }
                else
                {
                    DataSet myds = mydb.entriesbyidforvoucher(myclass.PostedJson[0].FieldValue);
                    DataTable table1 = myds.Tables[0].Copy();

                    mytable.Merge(table1);
                }

                if (mytable.Rows.Count > 0)
                {
                    pst.Table = mytable;
                    pst.remarks = "Success";
                    pst.Message = "Success";
                    pst.fields = new List<RespFields>();
                    pst.FieldID = 2726;
                    pst.TabVisibility = true;
                }
                else
                {
                    pst.remarks = "Fail";
                    pst.Message = "Fail";
                    pst.fields = new List<RespFields>();
                    pst.FieldID = 0;
                    pst.TabVisibility = true;
                }
            }
            catch (Exception ex)
            {

            }
            return pst;
        }
    }
}
