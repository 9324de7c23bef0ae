/*
 * Reconciles the GST invoices reported in GSTR_2_Report_API for a company's own GSTIN against the
 * company's own records, and returns one table of rows with mismatch flags. GSTR2_diff_v2 looks up
 * the company's GSTIN, turns the date range into MMYYYY period filters, and pulls each API invoice
 * joined to agent_gst_entry, ApprovalsGST, HotelBookings and, in some variants, T_FLT_InvGST. Each
 * API row is matched against those sources in a fixed order; credit notes get an extra row. Three
 * later queries add own entries that have no counterpart in the API data.
 */
namespace AdminPanelAPI.Controllers
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web.Http;

    /// <summary>Defines the <see cref="PanelController" />.</summary>
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns TableC with one row per B2B invoice or credit-note invoice found in the API
        /// data, one more per credit note, and one per own entry missing from the API. A non-empty
        /// PGSTNUM narrows every query built here to that party GSTIN. Database failures and
        /// DateTime.Parse failures are not caught and propagate to the caller.
        /// </summary>
        protected DataTable GSTR2_diff_v2(string fromdate, string todate, string company, string PGSTNUM = "")
        {

            string new_loc_gstnumber = "";
            string gstquery = "select Gstnumber from INSURANCE.dbo.Products where company_name=@Value and Gstnumber is not null";
            DataTable gstinfo = new DataTable();
            UserAuthentication us = new UserAuthentication();
            // getdatafromquery receives company next to a query that refers to @Value. If no
            // Products row has a GSTIN, new_loc_gstnumber stays empty and the API rows are then
            // matched on an empty gstnumber. With several rows, the first one is used.
            gstinfo = us.getdatafromquery(gstquery, company, "");
            if (gstinfo.Rows.Count > 0)
                new_loc_gstnumber = gstinfo.Rows[0]["Gstnumber"].ToString();

            // Every value placed inside quoted SQL text below uses these escaped copies. The raw
            // values are only used for parsing and for parameter calls.
            string sqlCompany = EscapeSqlLiteral(company);
            string sqlPartyGst = EscapeSqlLiteral(PGSTNUM);
            string sqlGstNumber = EscapeSqlLiteral(new_loc_gstnumber);
            string sqlFromDate = EscapeSqlLiteral(fromdate);
            string sqlToDate = EscapeSqlLiteral(todate);

            // TableC is the only result. Main-loop rows fill the comparison columns (GSTR2P_*,
            // mismatch flags, GST differences), while rows for entries missing from the API fill
            // only the basic invoice columns.
            DataTable TableC = new DataTable();

            TableC.Reset();
            TableC.Columns.Add("GTID", typeof(string));
            TableC.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
            TableC.Columns.Add("Receiver Name", typeof(string));
            TableC.Columns.Add("Invoice Number", typeof(string));
            TableC.Columns.Add("Invoice date", typeof(string));
            TableC.Columns.Add("Invoice Value", typeof(string));
            TableC.Columns.Add("Place Of Supply", typeof(string));
            TableC.Columns.Add("Reverse Charge", typeof(string));
            TableC.Columns.Add("Type", typeof(string));
            TableC.Columns.Add("Invoice Type", typeof(string));
            TableC.Columns.Add("E-Commerce GSTIN", typeof(string));
            TableC.Columns.Add("Rate", typeof(string));
            TableC.Columns.Add("Taxable Value", typeof(string));
            TableC.Columns.Add("InvCgst", typeof(string));
            TableC.Columns.Add("InvSgst", typeof(string));
            TableC.Columns.Add("InvIgst", typeof(string));
            TableC.Columns.Add("Cess Amount", typeof(string));
            TableC.Columns.Add("Status", typeof(string));
            TableC.Columns.Add("FyPeriod", typeof(string));
            TableC.Columns.Add("FoundID", typeof(string));
            TableC.Columns.Add("Attachments", typeof(string));
            TableC.Columns.Add("GSTR2P_Invnumber", typeof(string));
            TableC.Columns.Add("GSTR2P_InvAmt", typeof(string));
            TableC.Columns.Add("GSTR2P_DATE", typeof(string));
            TableC.Columns.Add("GSTR2P_RATE", typeof(string));
            TableC.Columns.Add("GSTR2P_GSTON", typeof(string));
            TableC.Columns.Add("GSTR2P_TotalGST", typeof(string));
            TableC.Columns.Add("PeriodMismatch", typeof(string));
            TableC.Columns.Add("InvAmountMismatch", typeof(string));
            TableC.Columns.Add("RatePerMismatch", typeof(string));
            TableC.Columns.Add("InvoiceMismatch", typeof(string));
            TableC.Columns.Add("PdfAttached", typeof(string));
            TableC.Columns.Add("IsAttachManuallyCheck", typeof(string));
            TableC.Columns.Add("PartyAmountMismatch", typeof(string));
            TableC.Columns.Add("DifferenceNotin2A", typeof(string));
            TableC.Columns.Add("GTCalculatedGST", typeof(string));
            TableC.Columns.Add("GT_GST_CALC_DIFF", typeof(string));
            TableC.Columns.Add("API_GST_CALC", typeof(string));
            TableC.Columns.Add("GST_DIFFERENCE", typeof(string));
            TableC.Columns.Add("Message", typeof(string));
            UserAuthentication u = new UserAuthentication();

            string connStr = ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;

            // df is the month cursor for the period list. f and s take the first and last month
            // here, but f is reused as the row counter in the main loop.
            string df = fromdate, dt;
            dt = "";
            string i = "";
            int f, s;
            f = 0;
            DateTime dtt = DateTime.Parse(fromdate);

            f = dtt.Month;

            dtt = DateTime.Parse(todate);
            s = dtt.Month;
            string col = "";
            // Same month walk as in gstr_2_API: each month from fromdate through todate's month
            // adds " fyperiod='MMYYYY' or". Example: 2024-02-10 to 2024-04-05 gives 022024, 032024
            // and 042024. When fromdate's month is at or after todate's, only fromdate's month is
            // emitted.
            while (true)
            {
                col = "";
                dtt = DateTime.Parse(df);
                if (dtt.Year * 12 + dtt.Month >= DateTime.Parse(todate).Year * 12 + DateTime.Parse(todate).Month)
                {
                    int xs = 0;
                    dtt = DateTime.Parse(df);

                    xs = dtt.Month;
                    if (xs < 10)
                    {
                        // The "" start makes the month and year join as text: month 11 of 2023
                        // becomes "112023", and month 4 with a "0" prefix becomes "042024".
                        col = "0" + xs + DateTime.Parse(df).Year;
                    }
                    else
                    {
                        col = "" + xs + DateTime.Parse(df).Year;
                    }

                    i = i + " fyperiod='" + col + "' or";
                    break;
                }
                else
                {

                    int xs = 0;
                    dtt = DateTime.Parse(df);

                    xs = dtt.Month;
                    if (xs < 10)
                    {
                        col = "0" + xs + DateTime.Parse(df).Year;
                    }
                    else
                    {
                        col = "" + xs + DateTime.Parse(df).Year;
                    }

                    i = i + " fyperiod='" + col + "' or";
                    dtt = DateTime.Parse(df);

                    dtt = dtt.AddMonths(1);

                    df = dtt.ToString("yyyy-MM-dd");
                }




            }
            // Cuts the trailing " or" so i can sit inside "AND (...)" in each query; the same list
            // is reused by all the later queries.
            i = i.Substring(0, i.Length - 3);
            // There are four query variants: with or without a party GSTIN, and with a split form
            // when the company GSTIN equals one fixed value. Every variant keeps only active API
            // rows for the company GSTIN within the periods in i.
            if (PGSTNUM.Length == 0)
            {
                if (new_loc_gstnumber.ToUpper() == "07ZZZPZ9999Z1ZZ")
                {
                    // The first half handles API rows that carry an invoice number (LEN > 1). It
                    // joins agent entries, approvals and hotel bookings on that number and the
                    // party GSTIN. In this variant the approvals join also requires the same rate.
                    dt = "SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,gt.gst_on,gt.gst_rate,AP.gst_on as APGSTON,ap.gst_rate as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,GT.CGST as GTCGST,GT.SGST as GTSGST,GT.IGST as GTIGST,ap.CGST as APCGST,ap.SGST as APSGST,ap.IGST as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo, (select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' as Details,HTL.Vengstnumber AS HTLGSTNUMBER,HTL.VenSchg AS HTLVenSchg,HTL.vencgstper AS HTLvencgstper,HTL.vensgstper AS HTLvensgstper,HTL.venigstper AS HTLvenigstper,HTL.VenCGST AS HTLVenCGST,HTL.VenSGST AS HTLVenSGST,HTL.VenschgGst AS HTLVenschgGst,HTL.BookingRefno,HTL.BillDate as htlbilldate,HTL.AldevexBlivNo FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.INVNUMBER AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.INVNUMBER AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber and AP.gst_rate=API.rate LEFT JOIN PTS_B2B.DBO.HotelBookings HTL ON HTL.VenBlivno=API.InvNumber AND HTL.BillDate=API.InvDate AND HTL.Vengstnumber=API.PartyGSTNumber where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ") AND LEN(API.InvNumber)>1";

                    // UNION ALL pairs columns by position, so both halves must keep the same
                    // column count and order. Any column added to one half needs a matching
                    // placeholder in the other.
                    dt = dt + " UNION ALL ";
                    // The second half handles API rows with an empty invoice number (credit
                    // notes). These join on crnoteinvnum instead, nulls in the own-record columns
                    // become '0', and the hotel columns are filled with fixed placeholders ('0',
                    // '' and a 1900-01-01 date) to keep the shape. LEN of a NULL InvNumber is
                    // NULL, so such rows appear in neither half.
                    dt = dt + " SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,ISNULL(gt.gst_on,'0') AS gst_on,ISNULL(gt.gst_rate,'0') AS gst_rate,ISNULL(AP.gst_on,'0') as APGSTON,ISNULL(ap.gst_rate,'0') as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,ISNULL(GT.CGST,'0') as GTCGST,ISNULL(GT.SGST,'0') as GTSGST,ISNULL(GT.IGST,'0') as GTIGST,ISNULL(ap.CGST,'0') as APCGST,ISNULL(ap.SGST,'0') as APSGST,ISNULL(ap.IGST,'0') as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo, (select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' as Details,'' AS HTLGSTNUMBER,'0' AS HTLVenSchg,'0' AS HTLvencgstper,'0' AS HTLvensgstper,'0' AS HTLvenigstper,'0' AS HTLVenCGST,'0' AS HTLVenSGST,'0' AS HTLVenschgGst,'' as BookingRefno,'1900-01-01' as htlbilldate,'' as AldevexBlivNo FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.crnoteinvnum AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.crnoteinvnum AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber and AP.gst_rate=API.rate where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ") AND LEN(API.InvNumber)=0";


                }
                else
                    dt = "SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,gt.gst_on,gt.gst_rate,AP.gst_on as APGSTON,ap.gst_rate as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,GT.CGST as GTCGST,GT.SGST as GTSGST,GT.IGST as GTIGST,ap.CGST as APCGST,ap.SGST as APSGST,ap.IGST as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo,(select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' AS Details,HTL.Vengstnumber AS HTLGSTNUMBER,HTL.VenSchg AS HTLVenSchg,HTL.vencgstper AS HTLvencgstper,HTL.vensgstper AS HTLvensgstper,HTL.venigstper AS HTLvenigstper,HTL.VenCGST AS HTLVenCGST,HTL.VenSGST AS HTLVenSGST,HTL.VenschgGst AS HTLVenschgGst,HTL.BookingRefno,HTL.BillDate as htlbilldate,HTL.AldevexBlivNo,INVGST.InvGston,INVGST.invcgst,INVGST.invsgst,INVGST.invigst,INVGST.InvGSTRate,INVGST.Flt_header,INVGST.INVGSTINVNO FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.INVNUMBER AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.INVNUMBER AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber LEFT JOIN PTS_B2B.DBO.HotelBookings HTL ON HTL.VenBlivno=API.InvNumber AND HTL.BillDate=API.InvDate AND HTL.Vengstnumber=API.PartyGSTNumber LEFT JOIN PTS_B2B.DBO.T_FLT_InvGST INVGST ON INVGST.InvGstinvno=API.InvNumber AND INVGST.Company='" + sqlCompany + "' where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ")";

            }
            else
            {

                // Party-filtered form of the split query above: both halves gain the
                // partygstnumber condition, with the same join and placeholder rules.
                if (new_loc_gstnumber.ToUpper() == "07ZZZPZ9999Z1ZZ")
                {
                    dt = "SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,gt.gst_on,gt.gst_rate,AP.gst_on as APGSTON,ap.gst_rate as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,GT.CGST as GTCGST,GT.SGST as GTSGST,GT.IGST as GTIGST,ap.CGST as APCGST,ap.SGST as APSGST,ap.IGST as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo, (select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' as Details,HTL.Vengstnumber AS HTLGSTNUMBER,HTL.VenSchg AS HTLVenSchg,HTL.vencgstper AS HTLvencgstper,HTL.vensgstper AS HTLvensgstper,HTL.venigstper AS HTLvenigstper,HTL.VenCGST AS HTLVenCGST,HTL.VenSGST AS HTLVenSGST,HTL.VenschgGst AS HTLVenschgGst,HTL.BookingRefno,HTL.BillDate as htlbilldate,HTL.AldevexBlivNo FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.INVNUMBER AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN PTS_B2B.DBO.HotelBookings HTL ON HTL.VenBlivno=API.InvNumber AND HTL.BillDate=API.InvDate AND HTL.Vengstnumber=API.PartyGSTNumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.INVNUMBER AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber and AP.gst_rate=API.rate where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ") AND LEN(API.InvNumber)>1 and API.partygstnumber='" + sqlPartyGst + "'";

                    // As above, the two halves must stay column-aligned for UNION ALL.
                    dt = dt + " UNION ALL ";
                    dt = dt + " SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,ISNULL(gt.gst_on,'0') AS gst_on,ISNULL(gt.gst_rate,'0') AS gst_rate,ISNULL(AP.gst_on,'0') as APGSTON,ISNULL(ap.gst_rate,'0') as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,ISNULL(GT.CGST,'0') as GTCGST,ISNULL(GT.SGST,'0') as GTSGST,ISNULL(GT.IGST,'0') as GTIGST,ISNULL(ap.CGST,'0') as APCGST,ISNULL(ap.SGST,'0') as APSGST,ISNULL(ap.IGST,'0') as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo, (select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' as Details,'' AS HTLGSTNUMBER,'0' AS HTLVenSchg,'0' AS HTLvencgstper,'0' AS HTLvensgstper,'0' AS HTLvenigstper,'0' AS HTLVenCGST,'0' AS HTLVenSGST,'0' AS HTLVenschgGst,'' as BookingRefno,'1900-01-01' as htlbilldate,'' as AldevexBlivNo FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.crnoteinvnum AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.crnoteinvnum AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber and AP.gst_rate=API.rate where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ") AND LEN(API.InvNumber)=0 and API.partygstnumber='" + sqlPartyGst + "'";

                }
                else
                    dt = "SELECT API.InvoiceType,API.rate AS InvGSTRate,API.gston AS InvGston ,API.cgst AS invcgst,API.sgst AS INVSGST,API.igst AS INVIGST,(select isnull(sum(bill_amount),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineAmt,(select isnull(sum(gst_on),0) from approvalsgst where len(mainbillno)>1 and mainbillno=API.InvNumber) as APCombineGston,API.crnoteinvnum,API.creditnotedate, GT.invoice_id,API.PartyGSTNumber,API.invnumber,API.invdate,API.invval,API.placeofsupply,API.rchrg,API.inv_typ,API.gston,API.rate,API.fyperiod,gt.gst_on,gt.gst_rate,AP.gst_on as APGSTON,ap.gst_rate as APGSTRATE,gt.InvPeriodFrom,gt.invoice_id,gt.invoice_no, AP.gst_frm as APGSTPeriod,AP.app_id ,AP.billno as APINVOICENO,GT.CGST as GTCGST,GT.SGST as GTSGST,GT.IGST as GTIGST,ap.CGST as APCGST,ap.SGST as APSGST,ap.IGST as APIGST,AP.FilePeriodFrom,AP.FilePeriodTo,(select top(1)gst_name from other_gst_number_data where gst_number=API.PartyGSTNumber) as gstname,'' AS Details,HTL.Vengstnumber AS HTLGSTNUMBER,HTL.VenSchg AS HTLVenSchg,HTL.vencgstper AS HTLvencgstper,HTL.vensgstper AS HTLvensgstper,HTL.venigstper AS HTLvenigstper,HTL.VenCGST AS HTLVenCGST,HTL.VenSGST AS HTLVenSGST,HTL.VenschgGst AS HTLVenschgGst,HTL.BookingRefno,HTL.BillDate as htlbilldate,HTL.AldevexBlivNo,INVGST.InvGston,INVGST.invcgst,INVGST.invsgst,INVGST.invigst,INVGST.InvGSTRate,INVGST.Flt_header,INVGST.INVGSTINVNO FROM GSTR_2_Report_API API LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.INVNUMBER AND GT.GTInvoiceType=API.INVOICETYPE AND GT.report_type='GSTR-2P' AND GT.companyname='" + sqlCompany + "' and gst_number=API.partygstnumber LEFT JOIN PTS_B2B.DBO.HotelBookings HTL ON HTL.VenBlivno=API.InvNumber AND HTL.BillDate=API.InvDate AND HTL.Vengstnumber=API.PartyGSTNumber LEFT JOIN INSURANCE.DBO.ApprovalsGST AP ON AP.billno=API.INVNUMBER AND AP.report_type='GSTR-2' AND AP.account_of='" + sqlCompany + "' and AP.vengstnumber=API.partygstnumber LEFT JOIN PTS_B2B.DBO.T_FLT_InvGST INVGST ON INVGST.InvGstinvno=API.InvNumber AND INVGST.Company='" + sqlCompany + "' where API.isactive=1 and API.gstnumber='" + sqlGstNumber + "' AND (" + i + ") and API.partygstnumber='" + sqlPartyGst + "'";
            }
            DataTable afgstdt = new DataTable();

            afgstdt.Reset();
            // The query runs on its own connection from InsuranceCon. The values it uses are
            // already inside the text, so the parameters added here do not change which rows are
            // returned.
            using (SqlConnection sqlLiveB2bConnection = new SqlConnection(connStr))
            {

                using (SqlCommand cmd = new SqlCommand(dt, sqlLiveB2bConnection))
                {

                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    cmd.Parameters.AddWithValue("@frmdate", fromdate);
                    cmd.Parameters.AddWithValue("@todate", todate);
                    cmd.Parameters.AddWithValue("@gstnumber", new_loc_gstnumber);
                    da.Fill(afgstdt);
                }
            }
            // This block also runs when the API table has no rows, so the own entries missing
            // from it are still listed below.
            {
                DataTable amt;
                // Each API row is handled independently; all working totals are declared inside
                // the loop, so nothing carries over from the previous row.
                for (f = 0; f < afgstdt.Rows.Count; f++)
                {
                    string Attachments = "";
                    double inv_gston = 0, gt_gston = 0, gt_gstrate = 0, api_gston = 0, api_igst_rate = 0, api_gst_rate = 0, gtigst_per = 0, gtcgst_per = 0, gtsgst_per = 0, apcgst_per = 0, api_cgst_rate = 0, api_sgst_rate = 0, apigst_per = 0, apsgst_per = 0;
                    double gtigst = 0, gtgstdiff = 0;
                    double gttotgstamt = 0, api_totgstamt = 0, invoiceamt = 0;
                    double dbte = 0, comb_amt = 0, comb_gston = 0;
                    int condition = 0;
                    // A row enters the matching block when its type contains "B2B", or contains
                    // "CDN" and still has an invoice number. Rows of any other type produce no row
                    // in the main loop.
                    if ((afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper().Contains("B2B")))
                    {
                        condition = 1;
                    }
                    else if ((afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper().Contains("CDN")) && afgstdt.Rows[f]["InvNumber"].ToString().Length > 0)
                    {
                        condition = 1;
                    }

                    if (condition == 1)
                    {
                        DataRow tr = TableC.NewRow();

                        // APCombineAmt and APCombineGston add up approval bills whose mainbillno
                        // equals this invoice number, which is how several own bills filed against
                        // one API invoice are matched.
                        double.TryParse(afgstdt.Rows[f]["APCombineAmt"].ToString(), out comb_amt);
                        double.TryParse(afgstdt.Rows[f]["APCombineGston"].ToString(), out comb_gston);
                        // Several of these variables are parsed again further down from other
                        // columns. After those later parses, api_gston holds the approval's gst_on
                        // and api_igst_rate holds the approval's rate, not the API's IGST.
                        double.TryParse(afgstdt.Rows[f]["InvGSTRate"].ToString(), out api_gst_rate);
                        double.TryParse(afgstdt.Rows[f]["InvGston"].ToString(), out api_gston);
                        double.TryParse(afgstdt.Rows[f]["invcgst"].ToString(), out api_cgst_rate);
                        double.TryParse(afgstdt.Rows[f]["invsgst"].ToString(), out api_sgst_rate);
                        double.TryParse(afgstdt.Rows[f]["invigst"].ToString(), out api_igst_rate);
                        tr["GSTIN/UIN of Recipient"] = afgstdt.Rows[f]["PartyGSTNumber"].ToString();
                        tr["Receiver Name"] = afgstdt.Rows[f]["gstname"].ToString();
                        // The leading apostrophe becomes part of the stored Invoice Number, so
                        // anything that reads invoice numbers back from this table must strip it
                        // before comparing.
                        tr["Invoice Number"] = "'" + afgstdt.Rows[f]["InvNumber"].ToString();
                        tr["Invoice date"] = DateTime.Parse(afgstdt.Rows[f]["invdate"].ToString()).ToString("dd-MM-yyyy");
                        tr["Invoice Value"] = afgstdt.Rows[f]["InvVal"].ToString();
                        tr["Place Of Supply"] = (afgstdt.Rows[f]["placeofsupply"].ToString());
                        tr["Reverse Charge"] = (afgstdt.Rows[f]["rchrg"].ToString());
                        tr["Invoice Type"] = (afgstdt.Rows[f]["inv_typ"].ToString());
                        tr["Taxable Value"] = (afgstdt.Rows[f]["gston"].ToString());
                        tr["Rate"] = (afgstdt.Rows[f]["rate"].ToString());
                        tr["Attachments"] = Attachments;
                        // Fyperiod is stored with a leading backtick before the MMYYYY value.
                        tr["Fyperiod"] = ("`" + afgstdt.Rows[f]["fyperiod"].ToString());
                        // status takes the details column, which every query variant selects as an
                        // empty literal; branches below may overwrite it.
                        tr["status"] = afgstdt.Rows[f]["details"].ToString();
                        tr["invcgst"] = afgstdt.Rows[f]["invcgst"].ToString();
                        tr["invsgst"] = afgstdt.Rows[f]["invsgst"].ToString();
                        tr["invigst"] = afgstdt.Rows[f]["invigst"].ToString();

                        // GT* are the tax amounts stored on the agent entry, and AP* are the
                        // amounts on the approval. TryParse leaves 0 when the join found nothing.
                        double.TryParse(afgstdt.Rows[f]["GTCGST"].ToString(), out gtcgst_per);
                        double.TryParse(afgstdt.Rows[f]["GTSGST"].ToString(), out gtsgst_per);
                        double.TryParse(afgstdt.Rows[f]["GTIGST"].ToString(), out gtigst_per);
                        double.TryParse(afgstdt.Rows[f]["APCGST"].ToString(), out apcgst_per);
                        double.TryParse(afgstdt.Rows[f]["APSGST"].ToString(), out apsgst_per);
                        double.TryParse(afgstdt.Rows[f]["APIGST"].ToString(), out apigst_per);

                        double.TryParse(afgstdt.Rows[f]["gston"].ToString(), out inv_gston);
                        double.TryParse(afgstdt.Rows[f]["gst_on"].ToString(), out gt_gston);
                        // rate and InvGSTRate are the same API column under two aliases, so this
                        // parse confirms the API rate. APGSTON and APGSTRATE then replace the API
                        // values parsed above with the approval's values.
                        double.TryParse(afgstdt.Rows[f]["rate"].ToString(), out api_gst_rate);
                        double.TryParse(afgstdt.Rows[f]["gst_rate"].ToString(), out gt_gstrate);
                        double.TryParse(afgstdt.Rows[f]["APGSTON"].ToString(), out api_gston);
                        double.TryParse(afgstdt.Rows[f]["APGSTRATE"].ToString(), out api_igst_rate);
                        invoiceamt = 0;
                        double.TryParse(afgstdt.Rows[f]["InvVal"].ToString(), out invoiceamt);
                        // api_totgstamt is the GST implied by the API taxable value and rate.
                        // Example: 1000 at 18 gives 180. It is compared with the own calculated
                        // GST after the branches.
                        api_totgstamt = (inv_gston * api_gst_rate) / 100;

                        // Matching runs in a fixed order: agent entry (invoice_id), then approval
                        // (app_id), then combined approval bills, then hotel booking, and
                        // otherwise not found. An id of one character or less counts as absent.
                        if ((afgstdt.Rows[f]["invoice_id"].ToString().Length > 1))
                        {
                            // gtigst is the GST calculated from the own taxable value and rate.
                            // gttotgstamt is the sum of the tax amounts stored on the entry.
                            // gtgstdiff is API taxable value minus own taxable value.
                            gtigst = (gt_gston * gt_gstrate) / 100;
                            gttotgstamt = gtcgst_per + gtsgst_per + gtigst_per;
                            gtgstdiff = inv_gston - gt_gston;
                            tr["gtid"] = (afgstdt.Rows[f]["invoice_id"].ToString());
                            tr["FoundID"] = (afgstdt.Rows[f]["invoice_id"].ToString());

                            // The entry's InvPeriodFrom becomes MMYYYY for comparison with
                            // fyperiod. Example: 2024-03-05 gives "032024". DateTime.Parse throws
                            // if InvPeriodFrom is empty.
                            int dbt = DateTime.Parse(afgstdt.Rows[f]["InvPeriodFrom"].ToString()).Month;
                            int dbta = DateTime.Parse(afgstdt.Rows[f]["InvPeriodFrom"].ToString()).Year;
                            string sdbt = "";
                            if (dbt < 10)
                                sdbt = "0" + dbt + "" + dbta;
                            else
                                sdbt = "" + dbt + "" + dbta;
                            if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                            {
                                tr["PeriodMismatch"] = "";
                            }
                            else
                            {
                                // On a period difference, PeriodMismatch stays blank. Instead, the
                                // API period, the entry id and "GT" are passed to CreateDatefy,
                                // and the row gets the "File in Another Period by Client" message.
                                tr["PeriodMismatch"] = "";
                                CreateDatefy(afgstdt.Rows[f]["fyperiod"].ToString(), afgstdt.Rows[f]["invoice_id"].ToString(), "GT");

                                tr["Message"] = "File in Another Period by Client";
                            }
                            tr["GSTR2P_DATE"] = (afgstdt.Rows[f]["InvPeriodFrom"].ToString());
                            tr["GSTR2P_GSTON"] = (afgstdt.Rows[f]["gst_on"].ToString());
                            tr["GSTR2P_RATE"] = (afgstdt.Rows[f]["gst_rate"].ToString());
                            tr["GSTR2P_Invnumber"] = (afgstdt.Rows[f]["invoice_no"].ToString());
                            // Taxable values within 1 either way count as equal. Example: 1000
                            // against 999.5 leaves the flag blank, while 1000 against 995 gives
                            // "Amount Mismatch".
                            if (gtgstdiff == 0)
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff >= -1) && (gtgstdiff <= 1))
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff > 1) || gtgstdiff < -1)
                            {
                                tr["InvAmountMismatch"] = "Amount Mismatch";
                            }
                            if ((api_gst_rate != gt_gstrate) && ((afgstdt.Rows[f]["invoice_id"].ToString().Length) > 1))
                            {
                                tr["RatePerMismatch"] = "Rate Mismatch";
                            }
                            else
                            {
                                tr["RatePerMismatch"] = "";
                            }

                        }
                        else if ((afgstdt.Rows[f]["app_id"].ToString().Length > 1))
                        {
                            // For approvals, the calculated GST uses the approval's own taxable
                            // value and rate, and the stored total adds up its CGST, SGST and
                            // IGST.
                            gtigst = (api_gston * api_igst_rate) / 100;
                            gttotgstamt = apcgst_per + apsgst_per + apigst_per;
                            gtgstdiff = inv_gston - api_gston;
                            tr["gtid"] = (afgstdt.Rows[f]["app_id"].ToString());
                            tr["FoundID"] = (afgstdt.Rows[f]["app_id"].ToString());
                            // The approval period takes the month from FilePeriodFrom and the year
                            // from FilePeriodTo. Example: 2024-03-01 to 2024-03-31 gives "032024".
                            int dbt = DateTime.Parse(afgstdt.Rows[f]["FilePeriodFrom"].ToString()).Month;
                            int dbta = DateTime.Parse(afgstdt.Rows[f]["FilePeriodTo"].ToString()).Year;
                            string sdbt = "";
                            if (dbt < 10)
                                sdbt = "0" + dbt + "" + dbta;
                            else
                                sdbt = "" + dbt + "" + dbta;
                            if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                            {
                                tr["PeriodMismatch"] = "";
                            }
                            else
                            {
                                tr["PeriodMismatch"] = "";
                                CreateDatefy(afgstdt.Rows[f]["fyperiod"].ToString(), afgstdt.Rows[f]["app_id"].ToString(), "AP");
                                tr["Message"] = "File in Another Period by Client";

                            }
                            tr["GSTR2P_DATE"] = (afgstdt.Rows[f]["APGSTPeriod"].ToString());
                            tr["GSTR2P_GSTON"] = (api_gston.ToString());
                            // GSTR2P_RATE receives the parsed double; the string column stores its
                            // text form, so 18.0 appears as "18".
                            tr["GSTR2P_RATE"] = (api_igst_rate);
                            tr["GSTR2P_Invnumber"] = (afgstdt.Rows[f]["APINVOICENO"].ToString());
                            if (gtgstdiff == 0)
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff >= -1) && (gtgstdiff <= 1))
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff > 1) || gtgstdiff < -1)
                            {
                                tr["InvAmountMismatch"] = "Amount Mismatch";
                            }
                            // The rate check compares the API rate with the approval rate (held in
                            // api_igst_rate after the reparse).
                            if (api_gst_rate != api_igst_rate)
                            {
                                tr["RatePerMismatch"] = "Rate Mismatch";
                            }
                            else
                            {
                                tr["RatePerMismatch"] = "";
                            }

                        }
                        else if (comb_amt > 0)
                        {

                            // In this branch no single own record matched, but approval bills
                            // point at this invoice through mainbillno. Their summed amount and
                            // taxable value stand in for one record.
                            tr["GSTR2P_InvAmt"] = (comb_amt);
                            tr["GSTR2P_GSTON"] = (comb_gston);
                            double invdiiff = invoiceamt - comb_amt;
                            double gstconddiff = inv_gston - comb_gston;
                            string msgg = "";
                            // Invoice amounts within 2 either way pass. Example: 11800 against
                            // 11799 passes, and 11800 against 11700 gives "AMOUNT MISMATCH" with
                            // "Combined Amount not Match".
                            if ((invdiiff >= -2) && (invdiiff <= 2))
                            {
                                tr["PeriodMismatch"] = "";
                                tr["InvAmountMismatch"] = "";
                                tr["RatePerMismatch"] = "";
                                tr["InvoiceMismatch"] = "";

                            }
                            else
                            {
                                msgg = "Combined Amount not Match";
                                tr["PeriodMismatch"] = "";
                                tr["InvAmountMismatch"] = "AMOUNT MISMATCH";
                                tr["RatePerMismatch"] = "";
                                tr["InvoiceMismatch"] = "";
                            }

                            if ((gstconddiff >= -2) && (gstconddiff <= 2))
                            {
                                tr["gst_difference"] = "";
                            }
                            else
                            {
                                // When only the GST check fails, msgg starts as empty, so the
                                // message reads " | GST Difference" with a leading separator.
                                msgg = msgg + " | GST Difference";
                            }
                            tr["Status"] = msgg;
                            tr["Message"] = msgg;

                        }
                        else if ((afgstdt.Rows[f]["BookingRefno"].ToString().Length > 1))
                        {
                            // Hotel matches come from the HotelBookings join on vendor invoice
                            // number, bill date and party GSTIN.
                            double htlvenigst = 0, htlvencgst = 0, htlvensgst = 0, htlvengst = 0, htlvencgstamt = 0, htlvensgstamt = 0, htlvenigstamt = 0;
                            double.TryParse(afgstdt.Rows[f]["HTLvenigstper"].ToString(), out htlvenigst);
                            double.TryParse(afgstdt.Rows[f]["HTLvensgstper"].ToString(), out htlvensgst);
                            double.TryParse(afgstdt.Rows[f]["HTLvencgstper"].ToString(), out htlvencgst);
                            double.TryParse(afgstdt.Rows[f]["HTLVenSchg"].ToString(), out htlvengst);
                            // The three stored vendor tax amounts go into variables whose names do
                            // not follow their columns, but only their sum is used, so the total
                            // is unaffected.
                            double.TryParse(afgstdt.Rows[f]["HTLVenCGST"].ToString(), out htlvenigstamt);
                            double.TryParse(afgstdt.Rows[f]["HTLVenSGST"].ToString(), out htlvensgstamt);
                            double.TryParse(afgstdt.Rows[f]["HTLVenschgGst"].ToString(), out htlvencgstamt);
                            // The calculated GST is the service charge times the summed CGST, SGST
                            // and IGST percentages. Example: 2000 at 9+9+0 gives 360.
                            gtigst = htlvengst * (htlvenigst + htlvensgst + htlvencgst) / 100;
                            gttotgstamt = htlvenigstamt + htlvensgstamt + htlvencgstamt;
                            gtgstdiff = inv_gston - htlvengst;
                            tr["gtid"] = (afgstdt.Rows[f]["bookingrefno"].ToString());
                            tr["FoundID"] = (afgstdt.Rows[f]["bookingrefno"].ToString());
                            // The booking's bill date supplies the MMYYYY period compared with
                            // fyperiod.
                            int dbt = DateTime.Parse(afgstdt.Rows[f]["htlbilldate"].ToString()).Month;
                            int dbta = DateTime.Parse(afgstdt.Rows[f]["htlbilldate"].ToString()).Year;
                            string sdbt = "";
                            if (dbt < 10)
                                sdbt = "0" + dbt + "" + dbta;
                            else
                                sdbt = "" + dbt + "" + dbta;
                            if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                            {
                                tr["PeriodMismatch"] = "";
                            }
                            else
                            {
                                tr["PeriodMismatch"] = "";
                                CreateDatefy(afgstdt.Rows[f]["fyperiod"].ToString(), afgstdt.Rows[f]["app_id"].ToString(), "AP");
                                tr["Message"] = "File in Another Period by Client";

                            }
                            tr["GSTR2P_DATE"] = (afgstdt.Rows[f]["htlbilldate"].ToString());
                            tr["GSTR2P_GSTON"] = (htlvengst.ToString());
                            // The rate shown for a hotel match is the sum of the three vendor
                            // percentages, and the rate check compares it with the API rate.
                            tr["GSTR2P_RATE"] = (htlvenigst + htlvensgst + htlvencgst).ToString();
                            tr["GSTR2P_Invnumber"] = (afgstdt.Rows[f]["AldevexBlivNo"].ToString());
                            if (gtgstdiff == 0)
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff >= -1) && (gtgstdiff <= 1))
                            {
                                tr["InvAmountMismatch"] = "";
                            }
                            else if ((gtgstdiff > 1) || gtgstdiff < -1)
                            {
                                tr["InvAmountMismatch"] = "Amount Mismatch";
                            }
                            if (api_gst_rate != (htlvenigst + htlvensgst + htlvencgst))
                            {
                                tr["RatePerMismatch"] = "Rate Mismatch";
                            }
                            else
                            {
                                tr["RatePerMismatch"] = "";
                            }

                        }

                        else
                        {

                            // With no match in any source, all four mismatch flags are set and
                            // both Status and Message say the invoice is missing from GSTR-2P.
                            tr["Status"] = "Not Found in GSTR-2P";
                            tr["Message"] = "Not Found in GSTR-2P";
                            tr["PeriodMismatch"] = "PERIOD MISMATCH";
                            tr["InvAmountMismatch"] = "AMOUNT MISMATCH";
                            tr["RatePerMismatch"] = "RATE MISMATCH";
                            tr["InvoiceMismatch"] = "INVOICE MISMATCH";
                        }
                        // GT_GST_CALC_DIFF is stored GST minus calculated GST, with anything below
                        // 2 (negatives included) shown as 0. Example: 185 against 180 keeps 5,
                        // while 181 against 180 shows 0. In the combined and not-found branches
                        // both totals stay 0, so this is 0.
                        dbte = gttotgstamt - gtigst;

                        tr["GSTR2P_TotalGST"] = (gttotgstamt.ToString());
                        tr["GTCalculatedGST"] = (gtigst.ToString());
                        if (dbte < 2)
                            dbte = 0;
                        tr["GT_GST_CALC_DIFF"] = (dbte.ToString());
                        // GST_DIFFERENCE is the API-implied GST minus the own calculated GST,
                        // floored at 0. Example: 180 against 170 gives 10. When no own calculation
                        // was made, it equals api_totgstamt.
                        gtgstdiff = api_totgstamt - gtigst;
                        if (gtgstdiff < 0)
                            gtgstdiff = 0;
                        tr["GST_DIFFERENCE"] = (gtgstdiff.ToString());

                        tr["PdfAttached"] = "";
                        tr["IsAttachManuallyCheck"] = "";
                        tr["PartyAmountMismatch"] = "";
                        // A credit note's invoice row is reported as type B2B when the type is
                        // exactly "CDN". Other types are upper-cased as they are.
                        if ((afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper()) == "CDN")
                            tr["Type"] =  "B2B";
                        else
                            tr["Type"] =  (afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper());
                        TableC.Rows.Add(tr);
                    }
                    // Any type containing "CDN" adds a second row keyed on the credit-note number,
                    // so a credit note that also has an invoice number yields two rows.
                    if ((afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper().Contains("CDN")))
                    {

                        DataRow tr = TableC.NewRow();
                        tr["Type"] = (afgstdt.Rows[f]["InvoiceType"].ToString().ToUpper());
                        tr["GSTIN/UIN of Recipient"] = (afgstdt.Rows[f]["PartyGSTNumber"].ToString());
                        tr["Receiver Name"] = (afgstdt.Rows[f]["gstname"].ToString());
                        tr["Invoice Number"] = "'" + (afgstdt.Rows[f]["crnoteinvnum"].ToString());
                        // DateTime.Parse throws when creditnotedate is empty, which ends the whole
                        // method.
                        tr["Invoice date"] = DateTime.Parse(afgstdt.Rows[f]["creditnotedate"].ToString()).ToString("dd-MM-yyyy");
                        tr["Invoice Value"] = (afgstdt.Rows[f]["InvVal"].ToString());
                        tr["Place Of Supply"] = (afgstdt.Rows[f]["placeofsupply"].ToString());
                        tr["Reverse Charge"] = (afgstdt.Rows[f]["rchrg"].ToString());
                        tr["Invoice Type"] = (afgstdt.Rows[f]["inv_typ"].ToString());
                        tr["Taxable Value"] = (afgstdt.Rows[f]["gston"].ToString());
                        tr["invcgst"] = (afgstdt.Rows[f]["invcgst"].ToString());
                        tr["invsgst"] = (afgstdt.Rows[f]["invsgst"].ToString());
                        tr["invigst"] = (afgstdt.Rows[f]["invigst"].ToString());
                        tr["Rate"] = (afgstdt.Rows[f]["rate"].ToString());
                        tr["Attachments"] = Attachments;
                        tr["Fyperiod"] = ("`" + afgstdt.Rows[f]["fyperiod"].ToString());
                        tr["status"] = afgstdt.Rows[f]["details"].ToString();
                        // The rate and taxable variables are cleared and reparsed from the joined
                        // columns, so this row does not reuse values from the invoice row above.
                        inv_gston = 0;
                        gt_gston = 0;
                        api_gst_rate = 0;
                        gt_gstrate = 0;
                        api_gston = 0;
                        api_igst_rate = 0;
                        double.TryParse(afgstdt.Rows[f]["gston"].ToString(), out inv_gston);
                        double.TryParse(afgstdt.Rows[f]["gst_on"].ToString(), out gt_gston);
                        double.TryParse(afgstdt.Rows[f]["rate"].ToString(), out api_gst_rate);
                        double.TryParse(afgstdt.Rows[f]["gst_rate"].ToString(), out gt_gstrate);
                        double.TryParse(afgstdt.Rows[f]["APGSTON"].ToString(), out api_gston);
                        double.TryParse(afgstdt.Rows[f]["APGSTRATE"].ToString(), out api_igst_rate);
                        string abf = "";
                        // This runs a separate query per credit note, looking for an agent entry
                        // whose invoice number is the credit-note number for the same party GSTIN.
                        abf = "select * from PTS_B2B.dbo.agent_gst_entry where companyname='" + sqlCompany + "' and report_type='GSTR-2P' AND INVOICE_NO='" + EscapeSqlLiteral(afgstdt.Rows[f]["crnoteinvnum"].ToString()) + "' AND GST_NUMBER='" + EscapeSqlLiteral(afgstdt.Rows[f]["PartyGSTNumber"].ToString()) + "'";
                        DataTable abfr2p = new DataTable();
                        abfr2p = u.GetDataTravelsb2b(abf);
                        // When an entry exists but its invoice_id has one character or less, the
                        // row is added with only the API columns filled.
                        if (abfr2p.Rows.Count > 0)
                        {
                            if ((abfr2p.Rows[0]["invoice_id"].ToString().Length > 1))
                            {
                                tr["gtid"] = (abfr2p.Rows[0]["invoice_id"].ToString());
                                tr["FoundID"] = (abfr2p.Rows[0]["invoice_id"].ToString());
                                int dbt = DateTime.Parse(abfr2p.Rows[0]["InvPeriodFrom"].ToString()).Month;
                                int dbta = DateTime.Parse(abfr2p.Rows[0]["InvPeriodFrom"].ToString()).Year;
                                string sdbt = "";
                                if (dbt < 10)
                                    sdbt = "0" + dbt + "" + dbta;
                                else
                                    sdbt = "" + dbt + "" + dbta;
                                if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                                {
                                    tr["PeriodMismatch"] = "";
                                }
                                else
                                {
                                    // Unlike the main branches, this credit-note path sets
                                    // PeriodMismatch itself and does not call CreateDatefy.
                                    tr["PeriodMismatch"] = "Period Mismatch";
                                }
                                tr["GSTR2P_DATE"] = (abfr2p.Rows[0]["InvPeriodFrom"].ToString());
                                // The shown taxable value comes from the joined row's gst_on, not
                                // from the entry just found. Unlike the main branches, the amount
                                // and rate comparisons are exact, with no tolerance.
                                tr["GSTR2P_GSTON"] = (afgstdt.Rows[f]["gst_on"].ToString());
                                tr["GSTR2P_Invnumber"] = (abfr2p.Rows[0]["invoice_no"].ToString());
                                if ((inv_gston != gt_gston))
                                {
                                    tr["InvAmountMismatch"] = "Amount Mismatch";
                                }
                                else
                                {
                                    tr["InvAmountMismatch"] = "";
                                }
                                if ((api_gst_rate != gt_gstrate))
                                {
                                    tr["RatePerMismatch"] = "Rate Mismatch";
                                }
                                else
                                {
                                    tr["RatePerMismatch"] = "";
                                }
                            }
                        }
                        else
                        {
                            // With no direct agent entry for the credit note, the same
                            // agent/approval cascade as above runs on the joined columns. There is
                            // no combined-bill or hotel step here.
                            double.TryParse(afgstdt.Rows[f]["GTCGST"].ToString(), out gtcgst_per);
                            double.TryParse(afgstdt.Rows[f]["GTSGST"].ToString(), out gtsgst_per);
                            double.TryParse(afgstdt.Rows[f]["GTIGST"].ToString(), out gtigst_per);
                            double.TryParse(afgstdt.Rows[f]["APCGST"].ToString(), out apcgst_per);
                            double.TryParse(afgstdt.Rows[f]["APSGST"].ToString(), out apsgst_per);
                            double.TryParse(afgstdt.Rows[f]["APIGST"].ToString(), out apigst_per);

                            double.TryParse(afgstdt.Rows[f]["gston"].ToString(), out inv_gston);
                            double.TryParse(afgstdt.Rows[f]["gst_on"].ToString(), out gt_gston);
                            double.TryParse(afgstdt.Rows[f]["rate"].ToString(), out api_gst_rate);
                            double.TryParse(afgstdt.Rows[f]["gst_rate"].ToString(), out gt_gstrate);
                            double.TryParse(afgstdt.Rows[f]["APGSTON"].ToString(), out api_gston);
                            double.TryParse(afgstdt.Rows[f]["APGSTRATE"].ToString(), out api_igst_rate);
                            invoiceamt = 0;
                            double.TryParse(afgstdt.Rows[f]["InvVal"].ToString(), out invoiceamt);
                            api_totgstamt = (inv_gston * api_gst_rate) / 100;

                            if ((afgstdt.Rows[f]["invoice_id"].ToString().Length > 1))
                            {
                                gtigst = (gt_gston * gt_gstrate) / 100;
                                gttotgstamt = gtcgst_per + gtsgst_per + gtigst_per;
                                gtgstdiff = inv_gston - gt_gston;
                                tr["gtid"] = (afgstdt.Rows[f]["invoice_id"].ToString());
                                tr["FoundID"] = (afgstdt.Rows[f]["invoice_id"].ToString());

                                int dbt = DateTime.Parse(afgstdt.Rows[f]["InvPeriodFrom"].ToString()).Month;
                                int dbta = DateTime.Parse(afgstdt.Rows[f]["InvPeriodFrom"].ToString()).Year;
                                string sdbt = "";
                                if (dbt < 10)
                                    sdbt = "0" + dbt + "" + dbta;
                                else
                                    sdbt = "" + dbt + "" + dbta;
                                if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                                {
                                    tr["PeriodMismatch"] = "";
                                }
                                else
                                {
                                    tr["PeriodMismatch"] = "";
                                    // As in the main loop, a period difference is passed to
                                    // CreateDatefy with the entry id and "GT", and the flag itself
                                    // stays blank.
                                    CreateDatefy(afgstdt.Rows[f]["fyperiod"].ToString(), afgstdt.Rows[f]["invoice_id"].ToString(), "GT");

                                    tr["Message"] = "File in Another Period by Client";
                                }
                                tr["GSTR2P_DATE"] = (afgstdt.Rows[f]["InvPeriodFrom"].ToString());
                                tr["GSTR2P_GSTON"] = (afgstdt.Rows[f]["gst_on"].ToString());
                                tr["GSTR2P_RATE"] = (afgstdt.Rows[f]["gst_rate"].ToString());
                                tr["GSTR2P_Invnumber"] = (afgstdt.Rows[f]["invoice_no"].ToString());
                                if (gtgstdiff == 0)
                                {
                                    tr["InvAmountMismatch"] = "";
                                }
                                else if ((gtgstdiff >= -1) && (gtgstdiff <= 1))
                                {
                                    tr["InvAmountMismatch"] = "";
                                }
                                else if ((gtgstdiff > 1) || gtgstdiff < -1)
                                {
                                    tr["InvAmountMismatch"] = "Amount Mismatch";
                                }
                                if ((api_gst_rate != gt_gstrate) && ((afgstdt.Rows[f]["invoice_id"].ToString().Length) > 1))
                                {
                                    tr["RatePerMismatch"] = "Rate Mismatch";
                                }
                                else
                                {
                                    tr["RatePerMismatch"] = "";
                                }

                            }
                            else if ((afgstdt.Rows[f]["app_id"].ToString().Length > 1))
                            {
                                // The approval path is the same as in the main loop: the reparsed
                                // approval taxable value and rate feed the calculated GST.
                                gtigst = (api_gston * api_igst_rate) / 100;
                                gttotgstamt = apcgst_per + apsgst_per + apigst_per;
                                gtgstdiff = inv_gston - api_gston;
                                tr["gtid"] = (afgstdt.Rows[f]["app_id"].ToString());
                                tr["FoundID"] = (afgstdt.Rows[f]["app_id"].ToString());
                                int dbt = DateTime.Parse(afgstdt.Rows[f]["FilePeriodFrom"].ToString()).Month;
                                int dbta = DateTime.Parse(afgstdt.Rows[f]["FilePeriodTo"].ToString()).Year;
                                string sdbt = "";
                                if (dbt < 10)
                                    sdbt = "0" + dbt + "" + dbta;
                                else
                                    sdbt = "" + dbt + "" + dbta;
                                if (sdbt == afgstdt.Rows[f]["fyperiod"].ToString())
                                {
                                    tr["PeriodMismatch"] = "";
                                }
                                else
                                {
                                    tr["PeriodMismatch"] = "";
                                    CreateDatefy(afgstdt.Rows[f]["fyperiod"].ToString(), afgstdt.Rows[f]["app_id"].ToString(), "AP");
                                    tr["Message"] = "File in Another Period by Client";

                                }
                                tr["GSTR2P_DATE"] = (afgstdt.Rows[f]["APGSTPeriod"].ToString());
                                tr["GSTR2P_GSTON"] = (api_gston.ToString());
                                tr["GSTR2P_RATE"] = (api_igst_rate);
                                tr["GSTR2P_Invnumber"] = (afgstdt.Rows[f]["APINVOICENO"].ToString());
                                if (gtgstdiff == 0)
                                {
                                    tr["InvAmountMismatch"] = "";
                                }
                                else if ((gtgstdiff >= -1) && (gtgstdiff <= 1))
                                {
                                    tr["InvAmountMismatch"] = "";
                                }
                                else if ((gtgstdiff > 1) || gtgstdiff < -1)
                                {
                                    tr["InvAmountMismatch"] = "Amount Mismatch";
                                }
                                if (api_gst_rate != api_igst_rate)
                                {
                                    tr["RatePerMismatch"] = "Rate Mismatch";
                                }
                                else
                                {
                                    tr["RatePerMismatch"] = "";
                                }

                            }
                            else
                            {

                                tr["Status"] = "Not Found in GSTR-2P";
                                tr["Message"] = "Not Found in GSTR-2P";
                                tr["PeriodMismatch"] = "PERIOD MISMATCH";
                                tr["InvAmountMismatch"] = "AMOUNT MISMATCH";
                                tr["RatePerMismatch"] = "RATE MISMATCH";
                                tr["InvoiceMismatch"] = "INVOICE MISMATCH";
                            }
                            // The totals columns are filled only on this path. Credit-note rows
                            // resolved by the direct lookup above leave them null.
                            dbte = gttotgstamt - gtigst;

                            tr["GSTR2P_TotalGST"] = (gttotgstamt.ToString());
                            tr["GTCalculatedGST"] = (gtigst.ToString());
                            if (dbte < 2)
                                dbte = 0;
                            tr["GT_GST_CALC_DIFF"] = (dbte.ToString());
                            gtgstdiff = api_totgstamt - gtigst;
                            if (gtgstdiff < 0)
                                gtgstdiff = 0;
                            tr["GST_DIFFERENCE"] = (gtgstdiff.ToString());

                            tr["PdfAttached"] = "";
                            tr["IsAttachManuallyCheck"] = "";
                            tr["PartyAmountMismatch"] = "";
                        }
                        // The credit-note row is added whichever path ran, including when the
                        // lookup found an entry with a short id.
                        TableC.Rows.Add(tr);
                    }
                }

                // add gt where not found in api
                if (PGSTNUM.Length == 0)
                    dt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as gstname from PTS_B2B.dbo.agent_gst_entry agt where gst_on not like '%-%' and companyname='" + sqlCompany + "' and report_type='gstr-2p' and GTInvoiceType='B2B' and InvPeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and invoice_no not in (select InvNumber from INSURANCE.dbo.GSTR_2_Report_API where GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";
                else
                    dt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as gstname from PTS_B2B.dbo.agent_gst_entry agt where gst_number='" + sqlPartyGst + "' and gst_on not like '%-%' and GTInvoiceType='B2B' and companyname='" + sqlCompany + "' and report_type='gstr-2p' and InvPeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and invoice_no not in (select InvNumber from INSURANCE.dbo.GSTR_2_Report_API where partygstnumber='" + sqlPartyGst + "' and GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";

                // The query selected above adds back positive B2B agent entries (gst_on without
                // '-') whose period falls in the range but whose invoice number is absent from the
                // active API rows for these periods.
                amt = new DataTable();
                amt.Reset();
                amt = u.GetDataTravelsb2b(dt);
                if (amt.Rows.Count > 0)
                {

                    for (int p = 0; p < amt.Rows.Count; p++)
                    {
                        double totgst = 0;
                        // A negative totalgst marks the entry as CDN, and anything else, including
                        // a missing or unparseable value, marks it as BILL.
                        double.TryParse(amt.Rows[p]["totalgst"].ToString(), out totgst);
                        DataRow tr = TableC.NewRow();
                        tr["GSTIN/UIN of Recipient"] = (amt.Rows[p]["gst_number"].ToString());
                        tr["Receiver Name"] = (amt.Rows[p]["gstname"].ToString());
                        tr["Invoice Number"] = "'" + (amt.Rows[p]["invoice_no"].ToString());
                        tr["Invoice date"] = DateTime.Parse((amt.Rows[p]["invoice_date"].ToString())).ToString("dd-MM-yyyy");
                        // Rows added for entries missing from the API carry Invoice Value "0" and
                        // none of the comparison columns.
                        tr["Invoice Value"] = ("0");
                        tr["Place Of Supply"] = (amt.Rows[p]["place_of_supply"].ToString());
                        tr["Reverse Charge"] = ("");
                        if (totgst < 0)
                            tr["Invoice Type"] = "CDN";
                        else
                            tr["Invoice Type"] = "BILL";
                        tr["Taxable Value"] = (amt.Rows[p]["gst_on"].ToString());
                        tr["Rate"] = (amt.Rows[p]["gst_rate"].ToString());
                        tr["Attachments"] = "";
                        // Fyperiod here is the raw InvPeriodFrom value, not the backtick-prefixed
                        // MMYYYY form the main loop writes.
                        tr["Fyperiod"] = (amt.Rows[p]["invperiodfrom"].ToString());
                        tr["status"] = ("Not found In GSTR-2 API");
                        tr["foundid"] = amt.Rows[p]["invoice_id"].ToString();
                        tr["gtid"] = amt.Rows[p]["invoice_id"].ToString();

                        tr["Message"] = ("Not found In GSTR-2 API");
                        TableC.Rows.Add(tr);
                    }
                }
                // The second pass adds back CDN agent entries whose gst_on contains '-' and whose
                // invoice number appears as no crnoteinvnum in the active API rows.
                if (PGSTNUM.Length == 0)
                    dt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as gstname from PTS_B2B.dbo.agent_gst_entry agt where gst_on like '%-%' and companyname='" + sqlCompany + "' and GTInvoiceType='CDN' and report_type='gstr-2p' and InvPeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and invoice_no not in (select crnoteinvnum from INSURANCE.dbo.GSTR_2_Report_API where GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";
                else
                    dt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as gstname from PTS_B2B.dbo.agent_gst_entry agt where gst_number='" + sqlPartyGst + "' and gst_on like '%-%' and GTInvoiceType='CDN' and companyname='" + sqlCompany + "' and report_type='gstr-2p' and InvPeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and invoice_no not in (select crnoteinvnum from INSURANCE.dbo.GSTR_2_Report_API where partygstnumber='" + sqlPartyGst + "' and GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";

                amt.Reset();
                amt = u.GetDataTravelsb2b(dt);
                if (amt.Rows.Count > 0)
                {

                    for (int p = 0; p < amt.Rows.Count; p++)
                    {
                        double totgst = 0;
                        double.TryParse(amt.Rows[p]["totalgst"].ToString(), out totgst);
                        DataRow tr = TableC.NewRow();
                        tr["GSTIN/UIN of Recipient"] = (amt.Rows[p]["gst_number"].ToString());
                        tr["Receiver Name"] = (amt.Rows[p]["gstname"].ToString());
                        tr["Invoice Number"] = "'" + (amt.Rows[p]["invoice_no"].ToString());
                        tr["Invoice date"] = DateTime.Parse((amt.Rows[p]["invoice_date"].ToString())).ToString("dd-MM-yyyy");
                        tr["Invoice Value"] = ("0");
                        tr["Place Of Supply"] = (amt.Rows[p]["place_of_supply"].ToString());
                        tr["Reverse Charge"] = ("");
                        if (totgst < 0)
                            tr["Invoice Type"] = "CDN";
                        else
                            tr["Invoice Type"] = "BILL";
                        tr["Taxable Value"] = (amt.Rows[p]["gst_on"].ToString());
                        tr["Rate"] = (amt.Rows[p]["gst_rate"].ToString());
                        tr["Attachments"] = "";
                        tr["Fyperiod"] = (amt.Rows[p]["invperiodfrom"].ToString());
                        tr["status"] = ("Not found In GSTR-2 API");
                        tr["foundid"] = amt.Rows[p]["invoice_id"].ToString();
                        tr["gtid"] = amt.Rows[p]["invoice_id"].ToString();

                        tr["Message"] = ("Not found In GSTR-2 API");
                        TableC.Rows.Add(tr);
                    }
                }

                if (PGSTNUM.Length == 0)
                {
                    // The third pass adds back GSTR-2 approvals with gst_input 'yes' whose bill
                    // number matches no API invoice number, or no credit-note number where the
                    // invoice number is empty.
                    dt = "select (select top(1)gst_name from insurance.dbo.other_gst_number_data where ap.vengstnumber=gst_number) as gstname ,* from insurance.dbo.approvalsgst ap where account_of='" + sqlCompany + "' and gst_input='yes' and FilePeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and report_type='gstr-2' and billno not in (select case when InvNumber='' then crnoteinvnum else InvNumber end from INSURANCE.dbo.GSTR_2_Report_API where GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";


                    // Approvals whose mainbillno names an API invoice are excluded, since the
                    // combined-bill branch already matched them as a group.
                    dt = dt + " and app_id not in (select app_id from insurance.dbo.approvalsgst ap where account_of='" + sqlCompany + "' and gst_input='yes' and FilePeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and report_type='gstr-2' and len(mainbillno)>1 and mainbillno  in (select InvNumber from INSURANCE.dbo.GSTR_2_Report_API where GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + ")) )";
                }
                else
                {
                    dt = "select (select top(1)gst_name from insurance.dbo.other_gst_number_data where ap.vengstnumber=gst_number) as gstname ,* from insurance.dbo.approvalsgst ap where vengstnumber='" + sqlPartyGst + "' and account_of='" + sqlCompany + "' and gst_input='yes' and FilePeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and report_type='gstr-2' and billno not in (select case when InvNumber='' then crnoteinvnum else InvNumber end from INSURANCE.dbo.GSTR_2_Report_API where partygstnumber='" + sqlPartyGst + "' and GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + "))";


                    dt = dt + " and app_id not in (select app_id from insurance.dbo.approvalsgst ap where account_of='" + sqlCompany + "' and gst_input='yes' and FilePeriodFrom between '" + sqlFromDate + "' and '" + sqlToDate + "' and report_type='gstr-2' and len(mainbillno)>1 and mainbillno  in (select InvNumber from INSURANCE.dbo.GSTR_2_Report_API where partygstnumber='" + sqlPartyGst + "' and GstNumber='" + sqlGstNumber + "' and isactive=1 and (" + i + ")) )";
                }
                amt.Reset();
                // Approvals are read through GetDatainsurance, unlike the two agent-entry passes,
                // which use GetDataTravelsb2b.
                amt = u.GetDatainsurance(dt);
                if (amt.Rows.Count > 0)
                {

                    for (int p = 0; p < amt.Rows.Count; p++)
                    {
                        // totgst is never parsed here, so every approval row added in this pass
                        // gets Invoice Type "BILL".
                        double totgst = 0;
                        DataRow tr = TableC.NewRow();
                        tr["GSTIN/UIN of Recipient"] = (amt.Rows[p]["vengstnumber"].ToString());
                        tr["Receiver Name"] = (amt.Rows[p]["gstname"].ToString());
                        tr["Invoice Number"] = "'" + (amt.Rows[p]["billno"].ToString());
                        tr["Invoice date"] = DateTime.Parse((amt.Rows[p]["billdate"].ToString())).ToString("dd-MM-yyyy");
                        tr["Invoice Value"] = ("0");
                        tr["Place Of Supply"] = "";
                        tr["Reverse Charge"] = ("");
                        if (totgst < 0)
                            tr["Invoice Type"] = "CDN";
                        else
                            tr["Invoice Type"] = "BILL";
                        tr["Taxable Value"] = (amt.Rows[p]["gst_on"].ToString());
                        tr["Rate"] = (amt.Rows[p]["gst_rate"].ToString());
                        tr["Attachments"] = "";
                        // Fyperiod and the ids come from the approval's FilePeriodFrom and app_id.
                        tr["Fyperiod"] = (amt.Rows[p]["fileperiodfrom"].ToString());
                        tr["status"] = ("Not found In GSTR-2 API");
                        tr["foundid"] = amt.Rows[p]["app_id"].ToString();
                        tr["gtid"] = amt.Rows[p]["app_id"].ToString();

                        tr["Message"] = ("Not found In GSTR-2 API");
                        TableC.Rows.Add(tr);
                    }



                }
            }
            // Rows appear in this order: API-driven rows with their credit-note rows, then missing
            // B2B entries, missing CDN entries, and missing approvals.
            return TableC;
        }

    }
}
