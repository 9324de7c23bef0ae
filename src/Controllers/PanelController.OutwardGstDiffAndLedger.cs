/*
 * Reconciles GSTR-1 invoice data against agent GST entries, lists attachment names, builds and
 * runs voucher ledger queries, and inserts vendors for the admin panel controller. GSTR1Diff_V2
 * finds the company's GSTIN and turns the date range into month periods. It then compares each API
 * invoice with its joined entry, and appends entries that have no API invoice in those periods.
 * LedgerDownload and OpenVendor read their inputs from the request's posted fields and return a
 * DynamicPostResp; its Message is "Success" only when every step completes. All SQL is built by
 * string concatenation, with user values passed through EscapeSqlLiteral.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Web;
using System.Web.Http;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Http;
using Google.Apis.Oauth2.v2;
using Google.Apis.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using ClosedXML.Excel;
using MimeKit;
using MailKit.Net.Smtp;
using ClosedXML.Excel.Drawings;
 
 namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {

        /// <summary>
        /// Builds one result table in two passes: first API invoices with any matching agent entry
        /// and their mismatch flags, then agent entries whose invoice number is absent from the API
        /// data for the same month periods. An empty PGSTNUM covers every party GSTIN; otherwise
        /// both passes are limited to that party.
        /// </summary>
        protected DataTable GSTR1Diff_V2(string fromdate, string todate, string company, string PGSTNUM = "")
        {
            try
            {
                // Every query here goes through a UserAuthentication instance, which returns
                // DataTables through its GetDatainsurance and GetDataTravelsb2b methods.
                UserAuthentication ua = new UserAuthentication();
                string QRY = "";
                string PrimaryGSTIN = "";

                // Takes the GSTIN from one Products row of the company that has a non-null
                // gstnumber. PrimaryGSTIN stays empty when no such row exists.
                QRY = "select top(1)Gstnumber,GstPanelID from Products where company_name='" + EscapeSqlLiteral(company) + "' and gstnumber is not null";
                DataTable dtSrc = new DataTable();
                dtSrc = ua.GetDatainsurance(QRY);

                if (dtSrc.Rows.Count > 0)
                    PrimaryGSTIN = dtSrc.Rows[0]["Gstnumber"].ToString();

               

                // FromDate is the copy that the month loop advances; fromdate keeps the original
                // value for the second-pass query's InvPeriodFrom range.
                string FromDate = fromdate;
                string ToDate = todate;
                DateTime date = DateTime.Parse(fromdate);
                int startmonth = date.Month;
                date = DateTime.Parse(todate);
                int endmonth = date.Month;

                string MonthPeriods = "";

                // Walks month by month from fromdate to todate and adds one fyperiod clause per
                // month. The loop stops once the current month and year reach or pass todate's,
                // so a fromdate in a later month than todate yields that single month.
                while (true)
                {
                    // Periods are month then four-digit year, with the month zero-padded:
                    // 2024-03-15 gives "032024" and 2024-11-02 gives "112024".
                    string fyperiod = "";
                    date = DateTime.Parse(FromDate);
                    if (date.Year * 12 + date.Month >= DateTime.Parse(ToDate).Year * 12 + DateTime.Parse(ToDate).Month)
                    {
                        int monthforsearch = 0;
                        date = DateTime.Parse(FromDate);
                        

                        monthforsearch = date.Month;

                        if (monthforsearch < 10)
                            fyperiod = "0" + monthforsearch.ToString() + DateTime.Parse(FromDate).Year.ToString();
                        else
                            fyperiod = monthforsearch.ToString() + DateTime.Parse(FromDate).Year.ToString();

                        MonthPeriods += " fyperiod='" + fyperiod + "' or";
                        break;
                    }
                    else
                    {
                        int monthforsearch = 0;
                        date = DateTime.Parse(FromDate);
                        monthforsearch = date.Month;
                        

                        if (monthforsearch < 10)
                            fyperiod = "0" + monthforsearch.ToString() + DateTime.Parse(FromDate).Year.ToString();
                        else
                            fyperiod = monthforsearch.ToString() + DateTime.Parse(FromDate).Year.ToString();

                        MonthPeriods += " fyperiod='" + fyperiod + "' or";
                        // AddMonths keeps the day where it can and otherwise clamps it, so
                        // 2024-01-31 becomes 2024-02-29. Only month and year feed the period, so
                        // the clamped day does not change the result.
                        date = DateTime.Parse(FromDate);
                        date = date.AddMonths(1);

                        FromDate = date.ToString("yyyy-MM-dd");
                    }

                }

                // Drops the trailing " or". The loop always adds at least one clause, so the
                // string is never shorter than three characters here. For January to March 2024
                // the result is " fyperiod='012024' or fyperiod='022024' or fyperiod='032024'".
                MonthPeriods = MonthPeriods.Substring(0, MonthPeriods.Length - 3);

                // Columns up to CreditNoteDate come from the API report. invoice_id through
                // GST1P_GSTRATE come from the agent entry. The last four hold the comparison
                // results and Status, all as strings.
                DataTable dt = new DataTable();

                dt.Columns.Add("gstnumber", typeof(string));
                dt.Columns.Add("Fyperiod", typeof(string));
                dt.Columns.Add("InvoiceType", typeof(string));
                dt.Columns.Add("PartyGSTNumber", typeof(string));
                dt.Columns.Add("InvoiceNumber", typeof(string));
                dt.Columns.Add("InvoiceValue", typeof(string));
                dt.Columns.Add("Placeofsupply", typeof(string));
                dt.Columns.Add("InvoiceDate", typeof(string));
                dt.Columns.Add("invoiceType", typeof(string));
                dt.Columns.Add("GstRate", typeof(string));
                dt.Columns.Add("GSTon", typeof(string));
                dt.Columns.Add("CGST", typeof(string));
                dt.Columns.Add("SGST", typeof(string));
                dt.Columns.Add("IGST", typeof(string));
                dt.Columns.Add("CESS", typeof(string));
                dt.Columns.Add("CreditnoteNumber", typeof(string));
                dt.Columns.Add("CreditNoteDate", typeof(string));
                dt.Columns.Add("invoice_id", typeof(string));
                dt.Columns.Add("invoice_no", typeof(string));
                dt.Columns.Add("InvPeriodFrom", typeof(string));
                dt.Columns.Add("InvPeriodTo", typeof(string));
                dt.Columns.Add("GST1P_CGST", typeof(string));
                dt.Columns.Add("GST1P_SGST", typeof(string));
                dt.Columns.Add("GST1P_IGST", typeof(string));
                dt.Columns.Add("GST1P_INVDATE", typeof(string));
                dt.Columns.Add("GST1P_GSTON", typeof(string));
                dt.Columns.Add("GST1P_GSTRATE", typeof(string));
                dt.Columns.Add("PeriodMismatch", typeof(string));
                dt.Columns.Add("AmountMismatch", typeof(string));
                dt.Columns.Add("RateMismatch", typeof(string));
                dt.Columns.Add("Status", typeof(string));

                // The LEFT JOIN keeps every active API row of the primary GSTIN in the chosen
                // periods. An agent entry joins only when its invoice type, invoice number, party
                // GSTIN, company name and report type 'GSTR-1' all match, so unmatched rows carry
                // empty entry columns.
                if (PGSTNUM.Length == 0)
                    QRY = "select API.gstnumber,API.Fyperiod,API.InvoiceType,API.invDate as InvoiceDate,API.PartyGSTNumber,API.InvNumber as InvoiceNumber,API.Invval as InvoiceValue,API.Placeofsupply,API.invoiceType,API.rate as GstRate,API.gston as GSTon,API.CGST,API.SGST,API.IGST,API.csamt as CESS,API.CRNOTEINVNUM AS CreditnoteNumber,API.creditnotedate as CreditNoteDate,GT.invoice_id,GT.invoice_no,GT.InvPeriodFrom,GT.InvPeriodTo,gt.cgst as GST1P_CGST,gt.sgst as GST1P_SGST,gt.igst as GST1P_IGST,gt.invoice_date as GST1P_INVDATE,gt.gst_on as GST1P_GSTON,gt.gst_rate as GST1P_GSTRATE from insurance.dbo.GSTR_1_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.gtinvoicetype=API.InvoiceType and GT.invoice_no=API.InvNumber AND GT.companyname='" + EscapeSqlLiteral(company) + "' AND GT.gst_number=API.PartyGSTNumber AND GT.report_type='GSTR-1' where gstnumber='" + EscapeSqlLiteral(PrimaryGSTIN) + "' and isactive=1 and (" + MonthPeriods + ")";
                else
                    QRY = "select API.gstnumber,API.Fyperiod,API.InvoiceType,API.invDate as InvoiceDate,API.PartyGSTNumber,API.InvNumber as InvoiceNumber,API.Invval as InvoiceValue,API.Placeofsupply,API.invoiceType,API.rate as GstRate,API.gston as GSTon,API.CGST,API.SGST,API.IGST,API.csamt as CESS,API.CRNOTEINVNUM AS CreditnoteNumber,API.creditnotedate as CreditNoteDate,GT.invoice_id,GT.invoice_no,GT.InvPeriodFrom,GT.InvPeriodTo,gt.cgst as GST1P_CGST,gt.sgst as GST1P_SGST,gt.igst as GST1P_IGST,gt.invoice_date as GST1P_INVDATE,gt.gst_on as GST1P_GSTON,gt.gst_rate as GST1P_GSTRATE from insurance.dbo.GSTR_1_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.gtinvoicetype=API.InvoiceType and GT.invoice_no=API.InvNumber AND GT.companyname='" + EscapeSqlLiteral(company) + "' AND GT.gst_number=API.PartyGSTNumber AND GT.report_type='GSTR-1' where partygstnumber='" + EscapeSqlLiteral(PGSTNUM) + "' and gstnumber='" + EscapeSqlLiteral(PrimaryGSTIN) + "' and isactive=1 and (" + MonthPeriods + ")";


                DataTable dtapidata = new DataTable();
                dtapidata = ua.GetDatainsurance(QRY);

                for (int i = 0; i < dtapidata.Rows.Count; i++)
                {
                    double APIGSTON = 0;
                    double APICGST = 0;
                    double APISGST = 0;
                    double APIIGST = 0;
                    double APITOTALTAX = 0;


                    double GTGSTON = 0;
                    double GTCGST = 0;
                    double GTSGST = 0;
                    double GTIGST = 0;
                    double GTTOTALTAX = 0;

                    double APIGSTRATE = 0;
                    double GTGSTRATE = 0;
                    // TryParse leaves the value at 0 for a blank or non-numeric cell, so an
                    // unmatched row compares as zero taxable value and zero tax on the entry side.
                    double.TryParse(dtapidata.Rows[i]["GSTon"].ToString(), out APIGSTON);
                    double.TryParse(dtapidata.Rows[i]["CGST"].ToString(), out APICGST);
                    double.TryParse(dtapidata.Rows[i]["SGST"].ToString(), out APISGST);
                    double.TryParse(dtapidata.Rows[i]["IGST"].ToString(), out APIIGST);
                    // Total tax is CGST plus SGST plus IGST; CESS is not part of it on either
                    // side.
                    APITOTALTAX = APICGST + APISGST + APIIGST;

                    double.TryParse(dtapidata.Rows[i]["GST1P_GSTON"].ToString(), out GTGSTON);
                    double.TryParse(dtapidata.Rows[i]["GST1P_CGST"].ToString(), out GTCGST);
                    double.TryParse(dtapidata.Rows[i]["GST1P_SGST"].ToString(), out GTSGST);
                    double.TryParse(dtapidata.Rows[i]["GST1P_IGST"].ToString(), out GTIGST);
                    GTTOTALTAX = GTCGST + GTSGST + GTIGST;

                    double.TryParse(dtapidata.Rows[i]["GstRate"].ToString(), out APIGSTRATE);
                    double.TryParse(dtapidata.Rows[i]["GST1P_GSTRATE"].ToString(), out GTGSTRATE);

                    string GTPeriod = "";
                    string APIPeriod = "";

                    string InvoicedateGT = dtapidata.Rows[i]["GST1P_INVDATE"].ToString();
                    string InvoicedateAPI = dtapidata.Rows[i]["InvoiceDate"].ToString();


                    // Both periods use the same MMyyyy form as fyperiod, so they compare as plain
                    // strings. A blank date leaves its period empty.
                    if (InvoicedateGT.Length > 0)
                    {
                        date = DateTime.Parse(InvoicedateGT);

                        int monthforsearch = date.Month;
                       

                        if (monthforsearch < 10)
                            GTPeriod = "0" + monthforsearch.ToString() + DateTime.Parse(InvoicedateGT).Year.ToString();
                        else
                            GTPeriod = monthforsearch.ToString() + DateTime.Parse(InvoicedateGT).Year.ToString();

                    }

                    if (InvoicedateAPI.Length > 0)
                    {
                        date = DateTime.Parse(InvoicedateAPI);

                        int monthforsearch = date.Month;

                        if (monthforsearch < 10)
                            APIPeriod = "0" + monthforsearch.ToString() + DateTime.Parse(InvoicedateAPI).Year.ToString();
                        else
                            APIPeriod = monthforsearch.ToString() + DateTime.Parse(InvoicedateAPI).Year.ToString();
                    }

                    DataRow dtrow = dt.NewRow();
                    dtrow["gstnumber"] = dtapidata.Rows[i]["gstnumber"].ToString();
                    // Only first-pass rows get a backtick in front of Fyperiod. Second-pass rows
                    // put InvPeriodFrom in this column unchanged.
                    dtrow["Fyperiod"] = "`" + dtapidata.Rows[i]["Fyperiod"].ToString();
                    dtrow["InvoiceType"] = dtapidata.Rows[i]["InvoiceType"].ToString();
                    dtrow["PartyGSTNumber"] = dtapidata.Rows[i]["PartyGSTNumber"].ToString();
                    dtrow["InvoiceNumber"] = dtapidata.Rows[i]["InvoiceNumber"].ToString();
                    dtrow["InvoiceValue"] = dtapidata.Rows[i]["InvoiceValue"].ToString();
                    dtrow["Placeofsupply"] = dtapidata.Rows[i]["Placeofsupply"].ToString();
                    // Unlike the period step above, this parse runs even when the date is blank. A
                    // blank or unparseable API invoice date throws, and the whole method then
                    // returns null.
                    dtrow["InvoiceDate"] = DateTime.Parse(dtapidata.Rows[i]["InvoiceDate"].ToString()).ToString("dd-MM-yyyy");
                    dtrow["invoiceType"] = dtapidata.Rows[i]["invoiceType"].ToString();
                    dtrow["GstRate"] = dtapidata.Rows[i]["GstRate"].ToString();
                    dtrow["GSTon"] = dtapidata.Rows[i]["GSTon"].ToString();
                    dtrow["CGST"] = dtapidata.Rows[i]["CGST"].ToString();
                    dtrow["SGST"] = dtapidata.Rows[i]["SGST"].ToString();
                    dtrow["IGST"] = dtapidata.Rows[i]["IGST"].ToString();
                    dtrow["CESS"] = dtapidata.Rows[i]["CESS"].ToString();
                    dtrow["CreditnoteNumber"] = dtapidata.Rows[i]["CreditnoteNumber"].ToString();
                    dtrow["CreditNoteDate"] = dtapidata.Rows[i]["CreditNoteDate"].ToString();
                    dtrow["invoice_id"] = dtapidata.Rows[i]["invoice_id"].ToString();
                    dtrow["invoice_no"] = dtapidata.Rows[i]["invoice_no"].ToString();
                    dtrow["InvPeriodFrom"] = dtapidata.Rows[i]["InvPeriodFrom"].ToString();
                    dtrow["InvPeriodTo"] = dtapidata.Rows[i]["InvPeriodTo"].ToString();
                    dtrow["GST1P_CGST"] = dtapidata.Rows[i]["GST1P_CGST"].ToString();
                    dtrow["GST1P_SGST"] = dtapidata.Rows[i]["GST1P_SGST"].ToString();
                    dtrow["GST1P_IGST"] = dtapidata.Rows[i]["GST1P_IGST"].ToString();
                    dtrow["GST1P_INVDATE"] = dtapidata.Rows[i]["GST1P_INVDATE"].ToString();
                    dtrow["GST1P_GSTON"] = dtapidata.Rows[i]["GST1P_GSTON"].ToString();
                    dtrow["GST1P_GSTRATE"] = dtapidata.Rows[i]["GST1P_GSTRATE"].ToString();

                    string invoiceid = dtapidata.Rows[i]["invoice_id"].ToString();

                    // Comparison runs only when the join found an entry, shown by a non-empty
                    // invoice_id. For unmatched rows the three mismatch columns are never assigned
                    // and only Status is set.
                    if (invoiceid.Length > 0)
                    {
                        // Only the entry side is made positive; the API values are used as read.
                        // An entry with GST on of -500 against an API value of 500 therefore gives
                        // diff 0.
                        if (GTGSTON < 0)
                            GTGSTON = GTGSTON * -1;

                        if (GTGSTRATE < 0)
                            GTGSTRATE = GTGSTRATE * -1;

                        if (GTTOTALTAX < 0)
                            GTTOTALTAX = GTTOTALTAX * -1;

                        // Both differences are API minus entry, so a positive value means the API
                        // figure is larger.
                        double diff = APIGSTON - GTGSTON;
                        double diffTotTax = APITOTALTAX - GTTOTALTAX;

                        // Compares the invoice months, not the days. An entry dated 31-03-2024
                        // against an API date of 01-04-2024 gives "032024" vs "042024" and a
                        // Period Mismatch.
                        if (GTPeriod != APIPeriod)
                            dtrow["PeriodMismatch"] = "Period Mismatch";
                        else
                            dtrow["PeriodMismatch"] = "";

                        // Amount rule: exact equality of taxable value and total tax clears the
                        // flag. A total-tax difference of more than 1 either way flags it. Otherwise
                        // a taxable-value difference within ±1 is tolerated; for example, 1000.00
                        // vs 999.40 gives diff 0.60 and no flag.
                        if (diff == 0 && diffTotTax == 0)
                        {
                            dtrow["AmountMismatch"] = "";
                        }
                        else if (diffTotTax > 1 || diffTotTax < -1)
                        {

                            dtrow["AmountMismatch"] = "Amount Mismatch";
                        }
                        else
                        {
                            if (diff <= 1 && diff >= -1)
                            {
                                dtrow["AmountMismatch"] = "";
                            }
                            else
                            {
                                if (diff > 1 || diff < 1)
                                {
                                    dtrow["AmountMismatch"] = "Amount Mismatch";
                                }
                            }

                        }
                        // Rates are compared as exact doubles after the entry rate is made
                        // positive, so 18 and 18.0 match but 18 and 18.01 do not.
                        if (APIGSTRATE != GTGSTRATE)
                            dtrow["RateMismatch"] = "Rate Mismatch";
                        else
                            dtrow["RateMismatch"] = "";
                    }


                    // Status marks API invoices that have no joined agent entry.
                    if (dtapidata.Rows[i]["invoice_id"].ToString().Length == 0)
                        dtrow["Status"] = "Not found GSTR1P";
                    else
                        dtrow["Status"] = "";
                    dt.Rows.Add(dtrow);
                }

                // Second pass: agent GSTR-1 entries for the company whose InvPeriodFrom falls in
                // the original range. An entry qualifies only when its invoice number is not among
                // the API invoice numbers for the same GSTIN and periods. Matching here uses the
                // invoice number alone, not invoice type or party as in the join.
                if (PGSTNUM.Length == 0)
                    QRY = "select * from PTS_B2B.dbo.agent_gst_entry where companyname = '" + EscapeSqlLiteral(company) + "' and report_type='gstr-1' and InvPeriodFrom between '" + EscapeSqlLiteral(fromdate) + "' and '" + EscapeSqlLiteral(todate) + "' and invoice_no not in (select InvNumber from insurance.dbo.GSTR_1_Report_API where gstnumber='" + EscapeSqlLiteral(PrimaryGSTIN) + "' and isactive=1 and (" + MonthPeriods + "))";
                else
                    QRY = "select * from PTS_B2B.dbo.agent_gst_entry where gst_number='" + EscapeSqlLiteral(PGSTNUM) + "' and companyname = '" + EscapeSqlLiteral(company) + "' and report_type='gstr-1' and InvPeriodFrom between '" + EscapeSqlLiteral(fromdate) + "' and '" + EscapeSqlLiteral(todate) + "' and invoice_no not in (select InvNumber from insurance.dbo.GSTR_1_Report_API where partygstnumber='" + EscapeSqlLiteral(PGSTNUM) + "' and gstnumber='" + EscapeSqlLiteral(PrimaryGSTIN) + "' and isactive=1 and (" + MonthPeriods + "))";

                // The table is cleared before the variable is pointed at the new query result from
                // GetDataTravelsb2b.
                dtapidata.Reset();
                dtapidata = ua.GetDataTravelsb2b(QRY);

                for (int i = 0; i < dtapidata.Rows.Count; i++)
                {
                    // These rows have no API counterpart. API amounts are set to "0" and API text
                    // fields are left blank, and the entry's own values fill the GST1P_ columns.
                    DataRow dtrow = dt.NewRow();
                    dtrow["gstnumber"] = PrimaryGSTIN;
                    dtrow["Fyperiod"] = dtapidata.Rows[i]["invperiodfrom"].ToString();
                    dtrow["InvoiceType"] = "";
                    dtrow["PartyGSTNumber"] = dtapidata.Rows[i]["gst_number"].ToString();
                    dtrow["InvoiceNumber"] = "";
                    dtrow["InvoiceValue"] = "0";
                    dtrow["Placeofsupply"] = dtapidata.Rows[i]["Place_of_supply"].ToString();
                    dtrow["InvoiceDate"] = "";
                    dtrow["invoiceType"] = "";
                    dtrow["GstRate"] = "0";
                    dtrow["GSTon"] = "0";
                    dtrow["CGST"] = "0";
                    dtrow["SGST"] = "0";
                    dtrow["IGST"] = "0";
                    dtrow["CESS"] = "0";
                    dtrow["CreditnoteNumber"] = "";
                    dtrow["CreditNoteDate"] = "";
                    dtrow["invoice_id"] = dtapidata.Rows[i]["invoice_id"].ToString();
                    dtrow["invoice_no"] = dtapidata.Rows[i]["invoice_no"].ToString();
                    dtrow["InvPeriodFrom"] = dtapidata.Rows[i]["InvPeriodFrom"].ToString();
                    dtrow["InvPeriodTo"] = dtapidata.Rows[i]["InvPeriodTo"].ToString();
                    dtrow["GST1P_CGST"] = dtapidata.Rows[i]["CGST"].ToString();
                    dtrow["GST1P_SGST"] = dtapidata.Rows[i]["SGST"].ToString();
                    dtrow["GST1P_IGST"] = dtapidata.Rows[i]["IGST"].ToString();
                    // The entry's Invoice_Date is reformatted to dd-MM-yyyy. A blank or
                    // unparseable value throws here, which also makes the method return null.
                    dtrow["GST1P_INVDATE"] = DateTime.Parse(dtapidata.Rows[i]["Invoice_Date"].ToString()).ToString("dd-MM-yyyy");
                    dtrow["GST1P_GSTON"] = dtapidata.Rows[i]["GST_ON"].ToString();
                    dtrow["GST1P_GSTRATE"] = dtapidata.Rows[i]["GST_RATE"].ToString();
                    dtrow["Status"] = "Not Found in GSTR-1 API";
                    dt.Rows.Add(dtrow);
                }
                // First-pass rows come first in the table, followed by the entries found only in
                // the agent data.
                return dt;

            }
            catch (Exception e)
            {
                // Any exception, whether from a query, a date parse or a missing column, makes the
                // caller get null instead of a partial table.
                return null;
            }
        }
        /// <summary>
        /// Returns the filename values of the invoice's PDF rows, each followed by a comma. Two
        /// files give "a.pdf,b.pdf," and no rows give an empty string.
        /// </summary>
        protected string getfilenames(string GTID)
        {
            string qry = "";
            string filena = "";
            qry = "select filename from agent_gst_entry_pdf where invoice_id='" + EscapeSqlLiteral(GTID) + "'";
            DataTable dtfil = new DataTable();
            dtfil.Reset();
            UserAuthentication ua = new UserAuthentication();
            // File names are read through GetBlivseries, unlike the attachment types below, which
            // use GetBlivseriesins.
            dtfil = ua.GetBlivseries(qry);
            for (int i = 0; i < dtfil.Rows.Count; i++)
            {

                filena += dtfil.Rows[i]["filename"].ToString() + ",";

            }
            return filena;
        }
        /// <summary>
        /// Returns the distinct type values recorded for the approval id, joined the same way with
        /// a trailing comma after each one.
        /// </summary>
        public string GetattachmentsName(string APPID)
        {
            string qry = "";
            string filena = "";
            DataTable dtfil = new DataTable();
            dtfil.Reset();
            UserAuthentication ua = new UserAuthentication();
            qry = "select distinct(type) from approval_pdf where app_id='" + EscapeSqlLiteral(APPID) + "'";
            dtfil = ua.GetBlivseriesins(qry);
            for (int i = 0; i < dtfil.Rows.Count; i++)
            {

                filena += dtfil.Rows[i]["type"].ToString() + ",";

            }
            return filena;
        }
        /// <summary>
        /// Reads ledger options from the posted fields, picks the year database and builds one
        /// voucher query. The result table goes into the response.
        /// </summary>
        protected DynamicPostResp LedgerDownload(PostDynamicRequest myclass)
        {
            // The same response object is returned on failure, with no Table and no Message,
            // because the catch below leaves it untouched.
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string q = "";
                string code = "";
                string periodfrom = "";
                string periodto = "";
                string outputtype = "";
                string billtype = "";
                string includeopening = "";
                string include = "";
                string orderby = "";
                string drcr = "";
                string groupcode = "";
                string hidevouchernumber = "";
                string bpv = "";
                string brv = "";
                string cpv = "";
                string crv = "";
                string jur = "";
                string con = "";
                string air = "";
                string crn = "";

                q = "select * from CommonDB_For_UI.dbo.TableWidths where moduleid='" + EscapeSqlLiteral(Convert.ToString(myclass.ModuleID)) + "'";
                DataTable dt_menu = new DataTable();
                UserAuthentication ua = new UserAuthentication();
                dt_menu = ua.GetBlivseries(q);
                // Names are matched by substring in this order, so order matters. A name
                // containing CODE is taken as code unless it contains GROUPCODE. INCLUDEOPENING is
                // tested before the broader INCLUDE. A later field that matches the same branch
                // overwrites an earlier one.
                foreach (PostedJson json in myclass.PostedJson)
                {
                    if (json.FieldName.ToUpper().Contains("CODE") && !json.FieldName.ToUpper().Contains("GROUPCODE"))
                        code = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("PERIODFROM"))
                        periodfrom = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("PERIODTO"))
                        periodto = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("OUTPUTTYPE"))
                        outputtype = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("BILLTYPE"))
                        billtype = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("INCLUDEOPENING"))
                        includeopening = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("INCLUDE"))
                        include = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("ORDERBY"))
                        orderby = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("DRCR"))
                        drcr = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("GROUPCODE"))
                        groupcode = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("HIDEVOUCHERNO"))
                        hidevouchernumber = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("BPV"))
                        bpv = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("BRV"))
                        brv = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("CPV"))
                        cpv = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("CRV"))
                        crv = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("JUR"))
                        jur = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("CON"))
                        con = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("AIR"))
                        air = json.FieldValue;
                    else if (json.FieldName.ToUpper().Contains("CRN"))
                        crn = json.FieldValue;


                }

                string append = "";
                string sorttype = "";
                // A posted FieldValue can be null. Turning these to empty strings keeps the
                // ToUpper and Length calls below from throwing.
                if (drcr == null)
                    drcr = "";
                if (bpv == null)
                    bpv = "";
                if (brv == null)
                    brv = "";
                if (cpv == null)
                    cpv = "";
                if (crv == null)
                    crv = "";
                if (jur == null)
                    jur = "";
                if (con == null)
                    con = "";
                if (air == null)
                    air = "";
                if (crn == null)
                    crn = "";

                if (hidevouchernumber == null)
                    hidevouchernumber = "";

                if (billtype == null)
                    billtype = "";
                if (orderby == null)
                    orderby = "";


                // Each condition in append starts with " and", so the whole string can be attached
                // after the date-range WHERE clause without further joining.
                if (drcr == "D")
                    append += " and vc_dr_cr='D'";
                else if (drcr == "C")
                    append += " and vc_dr_cr='C'";

                // Each voucher-type switch set to exactly "NO" removes that type. Any other value,
                // including empty, leaves the type in.
                if (bpv == "NO")
                    append += " and vc_type<>'BPV'";
                if (brv == "NO")
                    append += " and vc_type<>'BRV'";
                if (cpv == "NO")
                    append += " and vc_type<>'CPV'";
                if (crv == "NO")
                    append += " and vc_type<>'CRV'";
                if (jur == "NO")
                    append += " and vc_type<>'JUR'";
                if (con == "NO")
                    append += " and vc_type<>'CON'";
                if (air == "NO")
                    append += " and vc_type<>'AIR'";
                if (crn == "NO")
                    append += " and vc_type<>'CRN'";




                string finyear1 = "";
                // Both dates are parsed and rewritten as yyyy-MM-dd for the SQL literals. A
                // missing or unparseable date throws and ends in the empty response.
                periodfrom = DateTime.Parse(periodfrom).ToString("yyyy-MM-dd");
                periodto = DateTime.Parse(periodto).ToString("yyyy-MM-dd");

                // The financial year starts in April, and only periodfrom chooses the year
                // database. For example, 2024-02-10 gives finyear1 2023 and reads VELTAZA2023; a
                // range that crosses 1 April still reads only that one database.
                if (DateTime.Parse(periodfrom).Month < 4)
                    finyear1 = (DateTime.Parse(periodfrom).AddYears(-1).Year).ToString();
                else
                    finyear1 = (DateTime.Parse(periodfrom).Year).ToString();
                // A null code is blanked with no filter; an empty code also adds no filter. Only a
                // non-empty code limits the result to that sub-ledger.
                if (code == null)
                    code = "";
                else
                if (code.Length > 0)
                    append += " and Vc_sub_led='" + EscapeSqlLiteral(code) + "'";

                // With "YES" the Vouchno column is left out. Any other value includes it, and the
                // rest of the columns are the same.
                if (hidevouchernumber == "YES")
                {
                    // Each voucher amount goes to either DR or CR according to vc_dr_cr and is
                    // cast to text. The other column gets an empty string, so a debit of 250 shows
                    // DR "250" and CR "".
                    q = "SELECT VC_TYPE AS Type,format(vc_vouchdt,'dd/MM/yyyy') as Date,VC_DESCRIP as Description,VC_CHEQ_NO as Number,(case when VC_DR_CR='D' then cast(VC_AMOUNT as nvarchar)  else '' end) as DR,(case when VC_DR_CR='C' then cast(VC_AMOUNT as nvarchar)  else '' end) as CR FROM VELTAZA" + finyear1 + ".DBO.Voucher WHERE vc_vouchdt between '" + periodfrom + "' and '" + periodto + "'";

                }
                else
                {
                    q = "SELECT VC_TYPE AS Type,VC_VOUCHNO as Vouchno,format(vc_vouchdt,'dd/MM/yyyy') as Date,VC_DESCRIP as Description,VC_CHEQ_NO as Number,(case when VC_DR_CR='D' then cast(VC_AMOUNT as nvarchar)  else '' end) as DR,(case when VC_DR_CR='C' then cast(VC_AMOUNT as nvarchar)  else '' end) as CR FROM VELTAZA" + finyear1 + ".DBO.Voucher WHERE vc_vouchdt between '" + periodfrom + "' and '" + periodto + "'";

                }
                if (drcr.ToUpper() != "BOTH")
                    if (drcr.Length > 0)
                        append += " and vc_dr_cr='" + EscapeSqlLiteral(drcr) + "'";

                // "BILLS" keeps only AIR, MIS, HTL and CCC vouchers, and "NO BILLS" removes
                // exactly those four. Both tests ignore case, and other values add nothing.
                if (billtype.ToUpper() == "BILLS")
                    append += " and (vc_type='AIR' or vc_type='MIS' or vc_type='HTL' or vc_type='CCC')";
                else if (billtype.ToUpper() == "NO BILLS")
                    append += " and (vc_type<>'AIR' AND vc_type<>'MIS' AND vc_type<>'HTL' AND vc_type<>'CCC')";




                // The order options are compared without case. A value that matches none of them
                // leaves sorttype empty, so the query has no ORDER BY.
                if (orderby.ToUpper() == ("Amount").ToUpper())
                    sorttype = " Order by Vc_amount";
                if (orderby.ToUpper() == ("Bill Number").ToUpper())
                    sorttype = " Order by vc_vouchno";

                if (orderby.ToUpper() == ("cheqno").ToUpper())
                    sorttype = " Order by vc_cheq_no";

                if (orderby.ToUpper() == ("INVOICE DATE").ToUpper())
                    sorttype = " Order by vc_bliv_dt";

                if (orderby.ToUpper() == ("voucher type").ToUpper())
                    sorttype = " Order by vc_type";

                if (orderby.ToUpper() == ("voucherdate").ToUpper())
                    sorttype = " Order by vc_vouchdt";



                if (append.Length > 0)
                {

                    q = q + append;
                }

                // The ORDER BY is attached last, after every WHERE condition.
                q = q + sorttype;
                DataTable dtledger = new DataTable();
                UserAuthentication ualedger = new UserAuthentication();
                dtledger = ualedger.GetBlivseries(q);



                // Table and Message are set together, only after the query has returned.
                resp.Table = dtledger;
                resp.Message = "Success";
            }
            catch (Exception ex)
            {

            }
            return resp;
        }
        /// <summary>
        /// Creates a vendor row in the database named by the posted fields. The vendor code, either
        /// posted or derived, is sent back as field 2101.
        /// </summary>
        protected DynamicPostResp OpenVendor(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string q = "";
                string code = "";
                string mobile = "";
                string company = "";
                string database = "";

                // Inputs are matched by exact FieldID, and a repeated id keeps the last value.
                foreach (PostedJson json in myclass.PostedJson)
                {
                    if (json.FieldID == "2092")
                        code = json.FieldValue;
                    if (json.FieldID == "2110")
                        mobile = json.FieldValue;
                    if (json.FieldID == "2101")
                        company = json.FieldValue;
                    if (json.FieldID == "2099")
                        database = json.FieldValue;
                }


                // len and size select the last four characters of code. With mobile "9876543210"
                // and code "AB12345", len is 3, Substring(3, 4) is "2345", and the derived company
                // is "92345".
                int len = code.Length - 4;
                int size = code.Length;

                // Derivation runs only when no company was posted. A code shorter than four
                // characters or an empty mobile makes Substring throw, and the empty response is
                // returned.
                if (company.Length == 0)
                    company = mobile.Substring(0, 1) + code.Substring(len, size - len);
                string cname = mobile + code;
                // A combined name longer than 29 characters is cut to its first 28 characters.
                if (cname.Length > 29)
                    cname = cname.Substring(0, 28);
                // The database name is placed inside square brackets with any "]" doubled; a null
                // name becomes empty. The same trimmed name is stored as both VN_COMPANY and
                // VN_CHQ_NAM, and the status is 'A'.
                q = "Insert into [" + (database ?? "").Replace("]", "]]") + "].dbo.vendor(VN_VEN_COD,VN_COMPANY,VN_STATUS,VN_CHQ_NAM) values('" + EscapeSqlLiteral(company) + "','" + EscapeSqlLiteral(cname) + "','A','" + EscapeSqlLiteral(cname) + "')";
                UserAuthentication ua = new UserAuthentication();
                ua.UpdateBillseries(q);

                // The response reuses FieldID 2101, the id the company was read from, so the
                // caller receives the code that was actually inserted.
                resp.fields = new List<RespFields>();
                RespFields field = new RespFields();
                field.FieldID = "2101";
                field.FieldName = "Vendor";
                field.Value = company;
                field.Visibility = true;
                resp.fields.Add(field);
                resp.Message = "Success";
            }
            catch (Exception e)
            {
            }

            // On any exception the response comes back with no fields and no Message.
            return resp;
        }

      
    }



}
