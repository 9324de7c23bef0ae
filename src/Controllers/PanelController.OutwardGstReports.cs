/*
 * Builds GSTR-1 outward-supply tables for one company and a date range. Each method writes SQL
 * text, fetches rows through UserAuthentication helpers and copies them into DataTables whose
 * columns are all strings. get_tkt_data_new builds the company's own invoice list from two
 * sources. GSTR1 and GSTR1Diff both look up the company's GSTIN in Products and turn the date
 * range into a list of MMYYYY month keys. GSTR1 returns the filed rows for those months, while
 * GSTR1Diff sets them against the company's own entries and flags differences. Caller-supplied
 * strings and the looked-up GSTIN pass through EscapeSql before they go into the SQL.
 */
using System;
using System.Data;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. A null input returns null, and concatenating null into the query
        /// adds nothing, so the literal ends up as two adjacent quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Lists outward supply invoices for the date range in a fixed column layout. Rows come
        /// first from agent_gst_entry, then from approvals bills starting with MC. Any exception
        /// ends the build and is passed on to the caller.
        /// </summary>
        protected DataTable get_tkt_data_new(string frmdate, string todate, string company)
        {
            DataTable dt = new DataTable();
            try
            {
                dt.Reset();
                
                dt.Columns.Add("GTID_APPID", typeof(string));
                dt.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
                dt.Columns.Add("Receiver Name", typeof(string));
                dt.Columns.Add("Invoice Number", typeof(string));
                dt.Columns.Add("Invoice date", typeof(string));
                dt.Columns.Add("Invoice Value", typeof(string));
                dt.Columns.Add("Place Of Supply", typeof(string));
                dt.Columns.Add("Reverse Charge", typeof(string));
                dt.Columns.Add("Applicable % of Tax Rate", typeof(string));
                dt.Columns.Add("Invoice Type", typeof(string));
                dt.Columns.Add("E-Commerce GSTIN", typeof(string));
                dt.Columns.Add("Rate", typeof(string));
                dt.Columns.Add("Taxable Value", typeof(string));
                dt.Columns.Add("SGST", typeof(string));
                dt.Columns.Add("CGST", typeof(string));
                dt.Columns.Add("IGST", typeof(string));
                dt.Columns.Add("Cess Amount", typeof(string));
                dt.Columns.Add("Attachments", typeof(string));

                DataTable dt1 = new DataTable();
                string strsql = "";
                // Takes GSTR-1 rows whose gst_frm lies in the range. A MAIN row is kept only when
                // its no_of_partial_entry is '0', and every partial row is kept. The receiver name
                // comes from a correlated top(1) lookup on the party GSTIN; when nothing matches
                // it is NULL, which ToString turns into an empty string.
                strsql = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.gst_number) as otgst " +
                        " from agent_gst_entry ap where gst_frm between '" + EscapeSql(frmdate) + "' and '" + EscapeSql(todate) + "' and " +
                        " companyname='" + EscapeSql(company) + "' and report_type='GSTR-1' and ((partial_entry='MAIN' and no_of_partial_entry='0') or" +
                        "(partial_entry='partial'))";
                DataTable dt2 = new DataTable();
                UserAuthentication User1 = new UserAuthentication();
                dt2.Reset();
                dt2 = User1.GetDataTravelsb2b(strsql);
                if (dt2.Rows.Count > 0)
                {
                    for (int k = 0; k < dt2.Rows.Count; k++)
                    {
                        string image = "";
                        double total1 = 0;
                        // Invoice Value is taxable value plus the three taxes, and only when all
                        // four are non-empty; otherwise it stays 0. For example, 1000 + 90 + 90 +
                        // 0 gives 1180. A non-numeric value makes double.Parse throw, which ends
                        // the whole build.
                        if (dt2.Rows[k]["gst_on"].ToString().Length > 0 && dt2.Rows[k]["cgst"].ToString().Length > 0 && dt2.Rows[k]["sgst"].ToString().Length > 0 && dt2.Rows[k]["igst"].ToString().Length > 0)
                        {
                            total1 = double.Parse(dt2.Rows[k]["gst_on"].ToString()) + double.Parse(dt2.Rows[k]["cgst"].ToString()) + double.Parse(dt2.Rows[k]["sgst"].ToString()) + double.Parse(dt2.Rows[k]["igst"].ToString());
                        }
                        DataRow dr1 = dt.NewRow();
                        // The column was added as GTID_APPID. The DataRow indexer still finds it
                        // because DataTable name lookup falls back to a case-insensitive match
                        // when there is no exact one.
                        dr1["gtid_appid"] = dt2.Rows[k]["invoice_id"].ToString();
                        dr1["GSTIN/UIN of Recipient"] = dt2.Rows[k]["gst_number"].ToString();
                        dr1["Receiver Name"] = dt2.Rows[k]["otgst"].ToString();
                        dr1["Invoice Number"] = dt2.Rows[k]["invoice_no"].ToString();
                        // Unlike the approvals rows below, this date is parsed with no length
                        // check, so an empty invoice_date throws.
                        dr1["Invoice date"] = DateTime.Parse(dt2.Rows[k]["invoice_date"].ToString()).ToString("dd-MM-yyyy");
                        dr1["Invoice Value"] = total1.ToString();
                        dr1["Place Of Supply"] = dt2.Rows[k]["place_of_supply"].ToString();
                        // Reverse Charge, Invoice Type, E-Commerce GSTIN and Cess are written as
                        // fixed values, not read from the row.
                        dr1["Reverse Charge"] = "N";
                        dr1["Invoice Type"] = "Regular";
                        dr1["E-Commerce GSTIN"] = "";
                        dr1["Rate"] = dt2.Rows[k]["gst_rate"].ToString();
                        dr1["Taxable Value"] = dt2.Rows[k]["gst_on"].ToString();
                        dr1["CGST"] = dt2.Rows[k]["CGST"].ToString();
                        dr1["SGST"] = dt2.Rows[k]["SGST"].ToString();
                        dr1["IGST"] = dt2.Rows[k]["IGST"].ToString();
                        dr1["Cess Amount"] = "0";
                        dr1["Attachments"] = image;
                        dt.Rows.Add(dr1);
                    }
                }
                // Second source: approvals rows for the same range where the company is matched on
                // account_of, bill numbers start with MC, and the recipient GSTIN comes from
                // vengstnumber.
                strsql = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from approvals ap where gst_frm between '" + EscapeSql(frmdate) + "' and '" + EscapeSql(todate) + "' and " +
                          "account_of='" + EscapeSql(company) + "' AND billno like 'MC%' and report_type='GSTR-1'";
                DataTable dt3 = new DataTable();
                UserAuthentication User = new UserAuthentication();
                dt3 = User.GetDatainsurance(strsql);
                if (dt3.Rows.Count > 0)
                {
                    for (int k = 0; k < dt3.Rows.Count; k++)
                    {
                        string image = "";
                        double total1 = 0;
                        if (dt3.Rows[k]["gst_on"].ToString().Length > 0 && dt3.Rows[k]["cgst"].ToString().Length > 0 && dt3.Rows[k]["sgst"].ToString().Length > 0 && dt3.Rows[k]["igst"].ToString().Length > 0)
                        {
                            total1 = double.Parse(dt3.Rows[k]["gst_on"].ToString()) + double.Parse(dt3.Rows[k]["cgst"].ToString()) + double.Parse(dt3.Rows[k]["sgst"].ToString()) + double.Parse(dt3.Rows[k]["igst"].ToString());
                        }
                        DataRow dr1 = dt.NewRow();
                        dr1["gtid_appid"] = dt3.Rows[k]["app_id"].ToString();
                        dr1["GSTIN/UIN of Recipient"] = dt3.Rows[k]["vengstnumber"].ToString();
                        dr1["Receiver Name"] = dt3.Rows[k]["otgst"].ToString();
                        dr1["Invoice Number"] = dt3.Rows[k]["billno"].ToString();
                        // A billdate of length 0 or 1 is skipped, which leaves Invoice date as
                        // DBNull for that row instead of throwing.
                        if (dt3.Rows[k]["billdate"].ToString().Length > 1)
                        {
                            dr1["Invoice date"] = DateTime.Parse(dt3.Rows[k]["billdate"].ToString()).ToString("dd-MM-yyyy");
                        }
                        dr1["Invoice Value"] = total1.ToString();
                        // Place of supply is a fixed value for approvals rows rather than read
                        // from the data.
                        dr1["Place Of Supply"] = "07-Delhi";
                        dr1["Reverse Charge"] = "N";
                        dr1["Invoice Type"] = "Regular";
                        dr1["E-Commerce GSTIN"] = "";
                        dr1["Rate"] = dt3.Rows[k]["gst_rate"].ToString();
                        dr1["Taxable Value"] = dt3.Rows[k]["gst_on"].ToString();
                        dr1["Cess Amount"] = "0";
                        dr1["Attachments"] = image;
                        dt.Rows.Add(dr1);
                    }
                }
                for (int b = 0; b < dt1.Rows.Count; b++)
                {
                    DataRow dr1 = dt.NewRow();
                    dr1["gtid_appid"] = dt1.Rows[b]["BookingRefno"].ToString();
                    dr1["GSTIN/UIN of Recipient"] = dt1.Rows[b]["PARTYGSTNUMBER"].ToString();
                    dr1["Receiver Name"] = dt1.Rows[b]["partyname"].ToString();
                    dr1["Invoice Number"] = dt1.Rows[b]["invoicenumber"].ToString();
                    dr1["Invoice date"] = DateTime.Parse(dt1.Rows[b]["billdate"].ToString()).ToString("dd-MM-yyyy");
                    dr1["Invoice Value"] = dt1.Rows[b]["netfare"].ToString();
                    if (dt1.Rows[b]["gstonmis"].ToString().Length > 0)
                    {
                        if (dt1.Rows[b]["gstonmis"].ToString().ToUpper() == "SCHG")
                            dr1["Taxable Value"] = dt1.Rows[b]["bfc"].ToString();
                        else
                            dr1["Taxable Value"] = dt1.Rows[b]["totalfare"].ToString();
                    }
                    else
                    {
                        dr1["Taxable Value"] = dt1.Rows[b]["BFC"].ToString();
                    }

                    dr1["Place Of Supply"] = "07-Delhi";
                    dr1["Reverse Charge"] = "N";
                    dr1["Invoice Type"] = "Regular";
                    dr1["E-Commerce GSTIN"] = "";
                    dr1["Rate"] = dt1.Rows[b]["gstper"].ToString();

                    dr1["CGST"] = dt1.Rows[b]["CGST"].ToString();
                    dr1["SGST"] = dt1.Rows[b]["SGST"].ToString();
                    dr1["IGST"] = dt1.Rows[b]["IGST"].ToString();

                    dr1["Cess Amount"] = "0";
                    dr1["Attachments"] = "";
                    dt.Rows.Add(dr1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Returns the active filed GSTR-1 rows for the company's GSTIN across every calendar month
        /// touched by the date range; fromdate is advanced on a local copy.
        /// </summary>
        protected DataTable GSTR1(string Fromdate, string Todate, string company)
        {
            string url = "";
            string gstnumber = "";
            UserAuthentication User1 = new UserAuthentication();
            // Only the first Products row that has a GSTIN is used. If none matches, gstnumber
            // keeps its initial value and goes into the filter as is.
            url = "select Gstnumber from Products where company_name='" + EscapeSql(company) + "' and gstnumber is not null";
            DataTable dt = new DataTable();
            dt = User1.GetDatainsurance(url);
            if (dt.Rows.Count > 0)
                gstnumber = dt.Rows[0]["Gstnumber"].ToString();

            string fromdate = Fromdate;
            string todate = Todate;
            string strwhere = "";
            // Emits one fyperiod clause per month as MMYYYY and advances a month each pass. The
            // loop stops after adding todate's month. For
            // example, 2023-11-15 to 2024-01-10 yields 112023, 122023 and 012024.
            while (true)
            {
                // The loop compares months as year*12+month, so days are ignored. For example,
                // 2023-11 is 24287 and 2024-01 is 24289. If Fromdate is already at or past
                // Todate's month, the first pass adds only Fromdate's month and stops.
                string period = "";
                // Adds todate's month and ends the loop.
                if (DateTime.Parse(fromdate).Year * 12 + DateTime.Parse(fromdate).Month >= DateTime.Parse(todate).Year * 12 + DateTime.Parse(todate).Month)
                {
                    int mnt = 0;
                    mnt = DateTime.Parse(fromdate).Month;
                    // Months 1 to 9 get a leading zero, so every key is six characters; for
                    // example, March 2024 becomes 032024.
                    if (mnt < 10)
                    {
                        period = "0" + mnt.ToString() + DateTime.Parse(fromdate).Year.ToString();
                    }
                    else
                    {
                        period = mnt.ToString() + DateTime.Parse(fromdate).Year.ToString();
                    }
                    strwhere = strwhere + " fyperiod='" + period + "' or";
                    break;
                }
                int mnt1 = 0;
                mnt1 = DateTime.Parse(fromdate).Month;
                if (mnt1 < 10)
                {
                    period = "0" + mnt1.ToString() + DateTime.Parse(fromdate).Year.ToString();
                }
                else
                {
                    period = mnt1.ToString() + DateTime.Parse(fromdate).Year.ToString();
                }
                strwhere = strwhere + " fyperiod='"+ period + "' or";
                // Written back as yyyy-MM-dd so the next DateTime.Parse reads it again. AddMonths
                // clamps the day, for example 2024-01-31 becomes 2024-02-29, which is harmless
                // because only year and month are used.
                fromdate = DateTime.Parse(fromdate).AddMonths(1).ToString("yyyy-MM-dd");
            }
            // Drops the trailing " or" (3 characters). The loop always adds at least one clause.
            strwhere = strwhere.Substring(0, strwhere.Length - 3);
            // The OR list is wrapped in parentheses so the gstnumber and isactive conditions apply
            // to every month key.
            url = "select gstnumber,Fyperiod,InvoiceType,PartyGSTNumber,InvNumber as InvoiceNumber,Invval as InvoiceValue,Placeofsupply,invoiceType,rate as GstRate,gston as GSTon,CGST,SGST,IGST,csamt as CESS,CRNOTEINVNUM AS CreditnoteNumber,creditnotedate as CreditNoteDate " +
               " FROM GSTR_1_Report_API where gstnumber='" + EscapeSql(gstnumber) + "' and isactive=1 and (" + strwhere + ")";

            DataTable dt1 = new DataTable();
            dt1.Reset();
            UserAuthentication User = new UserAuthentication();
            dt1 = User.GetDatainsurance(url);
            return dt1;
        }
        /// <summary>
        /// Builds the comparison report. Each filed row from GSTR_1_Report_API is matched to the
        /// company's own agent_gst_entry row, then own entries with no filed row are appended. Any
        /// exception ends the build and is passed on to the caller.
        /// </summary>
        protected DataTable GSTR1Diff(string frmdate, string todate, string company)
        {

            DataTable outdata = new DataTable();
            try
            {
                string url = "";
                string gstnumber = "";
                UserAuthentication User1 = new UserAuthentication();
                url = "select Gstnumber from Products where company_name='" + EscapeSql(company) + "' and gstnumber is not null";
                DataTable dt = new DataTable();
                dt = User1.GetDatainsurance(url);
                if (dt.Rows.Count > 0)
                    gstnumber = dt.Rows[0]["Gstnumber"].ToString();

                string fromdate = frmdate;
                string strwhere = "";
                // Same month-key loop as in GSTR1. Only the local fromdate advances, and todate is
                // read on each pass.
                while (true)
                {
                    string period = "";
                    if (DateTime.Parse(fromdate).Year * 12 + DateTime.Parse(fromdate).Month >= DateTime.Parse(todate).Year * 12 + DateTime.Parse(todate).Month)
                    {
                        int mnt = 0;
                        mnt = DateTime.Parse(fromdate).Month;
                        if (mnt < 10)
                        {
                            period = "0" + mnt.ToString() + DateTime.Parse(fromdate).Year.ToString();
                        }
                        else
                        {
                            period = mnt.ToString() + DateTime.Parse(fromdate).Year.ToString();
                        }
                        strwhere = strwhere + " fyperiod='" + period + "' or";
                        break;
                    }
                    int mnt1 = 0;
                    mnt1 = DateTime.Parse(fromdate).Month;
                    if (mnt1 < 10)
                    {
                        period = "0" + mnt1.ToString() + DateTime.Parse(fromdate).Year.ToString();
                    }
                    else
                    {
                        period = mnt1.ToString() + DateTime.Parse(fromdate).Year.ToString();
                    }
                    strwhere = strwhere + " fyperiod='" + period + "' or";
                    fromdate = DateTime.Parse(fromdate).AddMonths(1).ToString("yyyy-MM-dd");
                }
                // Drops the trailing " or". The loop always adds at least one clause.
                strwhere = strwhere.Substring(0, strwhere.Length - 3);

                // The first seventeen columns hold the filed values and the seven
                // GST1P_/InvPeriod-prefixed columns plus invoice_id and invoice_no hold the
                // matched own entry. The last four are the flags set below.
                outdata.Columns.Add("gstnumber", typeof(string));
                outdata.Columns.Add("Fyperiod", typeof(string));
                outdata.Columns.Add("InvoiceType", typeof(string));
                outdata.Columns.Add("PartyGSTNumber", typeof(string));
                outdata.Columns.Add("InvoiceNumber", typeof(string));
                outdata.Columns.Add("InvoiceValue", typeof(string));
                outdata.Columns.Add("Placeofsupply", typeof(string));
                outdata.Columns.Add("InvoiceDate", typeof(string));
                outdata.Columns.Add("invoiceType", typeof(string));
                outdata.Columns.Add("GstRate", typeof(string));
                outdata.Columns.Add("GSTon", typeof(string));
                outdata.Columns.Add("CGST", typeof(string));
                outdata.Columns.Add("SGST", typeof(string));
                outdata.Columns.Add("IGST", typeof(string));
                outdata.Columns.Add("CESS", typeof(string));
                outdata.Columns.Add("CreditnoteNumber", typeof(string));
                outdata.Columns.Add("CreditNoteDate", typeof(string));
                outdata.Columns.Add("invoice_id", typeof(string));
                outdata.Columns.Add("invoice_no", typeof(string));
                outdata.Columns.Add("InvPeriodFrom", typeof(string));
                outdata.Columns.Add("InvPeriodTo", typeof(string));
                outdata.Columns.Add("GST1P_CGST", typeof(string));
                outdata.Columns.Add("GST1P_SGST", typeof(string));
                outdata.Columns.Add("GST1P_IGST", typeof(string));
                outdata.Columns.Add("GST1P_INVDATE", typeof(string));
                outdata.Columns.Add("GST1P_GSTON", typeof(string));
                outdata.Columns.Add("GST1P_GSTRATE", typeof(string));
                outdata.Columns.Add("PeriodMismatch", typeof(string));
                outdata.Columns.Add("AmountMismatch", typeof(string));
                outdata.Columns.Add("RateMismatch", typeof(string));
                outdata.Columns.Add("Status", typeof(string));
                // The LEFT JOIN keeps every filed row even when no own entry matches; a match
                // needs the same invoice number, company, party GSTIN, report type and invoice
                // type. If several own rows match one filed row, that filed row appears once per
                // match.
                url = "select API.gstnumber,API.Fyperiod,API.InvoiceType,API.invDate as InvoiceDate,API.PartyGSTNumber,API.InvNumber as InvoiceNumber,API.Invval as InvoiceValue,API.Placeofsupply,API.invoiceType,API.rate as GstRate,API.gston as GSTon,API.CGST,API.SGST,API.IGST" +
                    ",API.csamt as CESS,API.CRNOTEINVNUM AS CreditnoteNumber,API.creditnotedate as CreditNoteDate,GT.invoice_id,GT.invoice_no,GT.InvPeriodFrom,GT.InvPeriodTo,gt.cgst as GST1P_CGST,gt.sgst as GST1P_SGST,gt.igst as GST1P_IGST,gt.invoice_date as GST1P_INVDATE,gt.gst_on as GST1P_GSTON,gt.gst_rate as GST1P_GSTRATE " +
                    " from insurance.dbo.GSTR_1_Report_API API" +
                    " LEFT JOIN PTS_B2B.DBO.agent_gst_entry GT ON GT.invoice_no=API.InvNumber AND GT.companyname='" + EscapeSql(company) + "' AND GT.gst_number=API.PartyGSTNumber AND GT.report_type='GSTR-1'  and GT.GTInvoiceType=API.InvoiceType" +
               " where gstnumber='" + EscapeSql(gstnumber) + "' and isactive=1 and (" + strwhere + ")";

                DataTable outdata1 = new DataTable();
                outdata1.Reset();
                UserAuthentication User = new UserAuthentication();
                outdata1 = User.GetDatainsurance(url);


                for (int i = 0; i < outdata1.Rows.Count; i++)
                {
                    double GSTonInv = 0;
                    double CgstInv = 0;
                    double SgstInv = 0;
                    double IgstInv = 0;
                    double gstAmount1 = 0;

                    double GSTonInv1 = 0;
                    double CgstInv1 = 0;
                    double SgstInv1 = 0;
                    double IgstInv1 = 0;
                    double gstAmount2 = 0;
                    double gstrateValue = 0;
                    double gstrateValue1 = 0;


                    // TryParse leaves 0 on an empty or non-numeric value, so an unmatched own side
                    // counts as all zeros in the arithmetic below.
                    double.TryParse(outdata1.Rows[i]["GSTon"].ToString(), out GSTonInv);
                    double.TryParse(outdata1.Rows[i]["CGST"].ToString(), out CgstInv);
                    double.TryParse(outdata1.Rows[i]["SGST"].ToString(), out SgstInv);
                    double.TryParse(outdata1.Rows[i]["IGST"].ToString(), out IgstInv);

                    // gstAmount1 is the filed tax total and gstAmount2 below is the own-entry tax
                    // total; each is the sum of CGST, SGST and IGST.
                    gstAmount1 = CgstInv + SgstInv + IgstInv;
                    double.TryParse(outdata1.Rows[i]["GST1P_GSTON"].ToString(), out GSTonInv1);
                    double.TryParse(outdata1.Rows[i]["GST1P_CGST"].ToString(), out CgstInv1);
                    double.TryParse(outdata1.Rows[i]["GST1P_SGST"].ToString(), out SgstInv1);
                    double.TryParse(outdata1.Rows[i]["GST1P_IGST"].ToString(), out IgstInv1);

                    gstAmount2 = CgstInv1 + SgstInv1 + IgstInv1;
                    double.TryParse(outdata1.Rows[i]["GstRate"].ToString(), out gstrateValue);
                    double.TryParse(outdata1.Rows[i]["GST1P_GSTRATE"].ToString(), out gstrateValue1);


                    // fyf is the MMYYYY month of the own invoice date and fyt that of the filed
                    // invoice date. Either stays empty when its date is empty.
                    string invperiodfrom = outdata1.Rows[i]["GST1P_INVDATE"].ToString();
                    string InvDataDate = outdata1.Rows[i]["InvoiceDate"].ToString();
                    string fyf = "";
                    string fyt = "";
                    if (invperiodfrom.Length > 0)
                    {
                        int InvMonth = DateTime.Parse(invperiodfrom).Month;
                        if (InvMonth < 10)
                        {
                            fyf = "0" + InvMonth.ToString() + DateTime.Parse(invperiodfrom).Year.ToString();
                        }
                        else
                        {
                            fyf = InvMonth.ToString() + DateTime.Parse(invperiodfrom).Year.ToString();
                        }
                    }
                    if (InvDataDate.Length > 0)
                    {
                        int InvMonth = DateTime.Parse(InvDataDate).Month;
                        if (InvMonth < 10)
                        {
                            fyt = "0" + InvMonth.ToString() + DateTime.Parse(InvDataDate).Year.ToString();
                        }
                        else
                        {
                            fyt = InvMonth.ToString() + DateTime.Parse(InvDataDate).Year.ToString();
                        }
                    }

                    DataRow dr = outdata.NewRow();
                    dr["gstnumber"] = outdata1.Rows[i]["gstnumber"].ToString();
                    // The filed period is stored with a leading backtick; the rows appended for
                    // unfiled entries later carry no such prefix.
                    dr["Fyperiod"] = "`" + outdata1.Rows[i]["Fyperiod"].ToString();
                    dr["InvoiceType"] = outdata1.Rows[i]["InvoiceType"].ToString();
                    dr["PartyGSTNumber"] = outdata1.Rows[i]["PartyGSTNumber"].ToString();
                    dr["InvoiceNumber"] = outdata1.Rows[i]["InvoiceNumber"].ToString();
                    dr["InvoiceValue"] = outdata1.Rows[i]["InvoiceValue"].ToString();
                    dr["Placeofsupply"] = outdata1.Rows[i]["Placeofsupply"].ToString();
                    // DateTime.Parse throws on an empty InvoiceDate. The exception then reaches
                    // the caller.
                    dr["InvoiceDate"] = DateTime.Parse(outdata1.Rows[i]["InvoiceDate"].ToString()).ToString("dd-MM-yyyy");
                    dr["invoiceType"] = outdata1.Rows[i]["invoiceType"].ToString();
                    dr["GstRate"] = outdata1.Rows[i]["GstRate"].ToString();
                    dr["GSTon"] = outdata1.Rows[i]["GSTon"].ToString();
                    dr["CGST"] = outdata1.Rows[i]["CGST"].ToString();
                    dr["SGST"] = outdata1.Rows[i]["SGST"].ToString();
                    dr["IGST"] = outdata1.Rows[i]["IGST"].ToString();
                    dr["CESS"] = outdata1.Rows[i]["CESS"].ToString();
                    dr["CreditnoteNumber"] = outdata1.Rows[i]["CreditnoteNumber"].ToString();
                    dr["CreditNoteDate"] = outdata1.Rows[i]["CreditNoteDate"].ToString();
                    dr["invoice_id"] = outdata1.Rows[i]["invoice_id"].ToString();
                    dr["invoice_no"] = outdata1.Rows[i]["invoice_no"].ToString();
                    dr["InvPeriodFrom"] = outdata1.Rows[i]["InvPeriodFrom"].ToString();
                    dr["InvPeriodTo"] = outdata1.Rows[i]["InvPeriodTo"].ToString();
                    dr["GST1P_CGST"] = outdata1.Rows[i]["GST1P_CGST"].ToString();
                    dr["GST1P_SGST"] = outdata1.Rows[i]["GST1P_SGST"].ToString();
                    dr["GST1P_IGST"] = outdata1.Rows[i]["GST1P_IGST"].ToString();
                    dr["GST1P_INVDATE"] = outdata1.Rows[i]["GST1P_INVDATE"].ToString();
                    dr["GST1P_GSTON"] = outdata1.Rows[i]["GST1P_GSTON"].ToString();
                    dr["GST1P_GSTRATE"] = outdata1.Rows[i]["GST1P_GSTRATE"].ToString();


                    // The three mismatch flags are set only for filed rows that found an own
                    // entry; unmatched rows leave them DBNull and get the "Not found GSTR1P"
                    // status instead.
                    string InvoiceNo = outdata1.Rows[i]["invoice_id"].ToString();
                    if (InvoiceNo.Length > 0)
                    {
                        // Only the own-side values are made positive before comparing; for
                        // example, an own taxable value of -1000 compares as 1000 against the
                        // filed value as read.
                        if (GSTonInv1 < 0)
                            GSTonInv1 = GSTonInv1 * -1;
                        if (gstrateValue1 < 0)
                            gstrateValue1 = gstrateValue1 * -1;
                        if (gstAmount2 < 0)
                            gstAmount2 = gstAmount2 * -1;

                        // Both differences are filed minus own. For example, filed GSTon 1000
                        // against own 998 gives AmountResult 2.
                        double AmountResult = GSTonInv - GSTonInv1;
                        double GstResult = gstAmount1 - gstAmount2;
                        // Months are compared, not exact dates. For example, own 2024-03-31
                        // (032024) against filed 2024-04-01 (042024) is flagged, and a matched row
                        // with an empty own date is flagged as well.
                        if (fyf != fyt)
                            dr["PeriodMismatch"] = "Period Mismatch";
                        else
                            dr["PeriodMismatch"] = "";
                        // A tax difference beyond plus or minus 1 always flags a mismatch.
                        // Otherwise a taxable-value difference within plus or minus 1 is
                        // tolerated. For example, GSTon 1000.4 against 1000 with equal tax gives
                        // no flag, while a tax difference of 1.5 does.
                        if (AmountResult == 0 && GstResult == 0)
                            dr["AmountMismatch"] = "";
                        else if (GstResult > 1 || GstResult < -1)
                            dr["AmountMismatch"] = "Amount Mismatch";
                        else if (AmountResult <= 1 && AmountResult >= -1)
                            dr["AmountMismatch"] = "";
                        else if (AmountResult > 1 || AmountResult < 1)
                            dr["AmountMismatch"] = "Amount Mismatch";
                        // The rates are compared as parsed doubles after the sign change, so 18
                        // and 18.00 are equal.
                        if (gstrateValue != gstrateValue1)
                            dr["RateMismatch"] = "Rate Mismatch";
                        else
                            dr["RateMismatch"] = "";
                    }
                    if (outdata1.Rows[i]["invoice_id"].ToString().Length == 0)
                        dr["Status"] = "Not found GSTR1P";
                    else
                        dr["Status"] = "";
                    outdata.Rows.Add(dr);
                }
                // Adds own GSTR-1 entries whose InvPeriodFrom lies in the date range and whose
                // invoice number is absent from the filed rows for the same month keys and GSTIN.
                // This side filters by exact dates, while the filed side filters by whole months.
                url = "select * from agent_gst_entry where companyname = '" + EscapeSql(company) + "' and report_type='gstr-1' and InvPeriodFrom between '" + EscapeSql(frmdate) + "' and '" + EscapeSql(todate) + "' and " +
                    "invoice_no not in (select InvNumber from insurance.dbo.GSTR_1_Report_API where gstnumber='" + EscapeSql(gstnumber) + "' and isactive=1 and (" + strwhere + "))";
                outdata1.Reset();
                UserAuthentication user2 = new UserAuthentication();
                outdata1 = user2.GetDataTravelsb2b(url);
                for (int i = 0; i < outdata1.Rows.Count; i++)
                {
                    DataRow dr = outdata.NewRow();
                    dr["gstnumber"] = gstnumber;
                    // For these rows Fyperiod holds the own InvPeriodFrom value as read, and all
                    // filed-side amounts are set to "0" or left empty.
                    dr["Fyperiod"] = outdata1.Rows[i]["invperiodfrom"].ToString();
                    dr["InvoiceType"] = "";
                    dr["PartyGSTNumber"] = outdata1.Rows[i]["gst_number"].ToString();
                    dr["InvoiceNumber"] = "";
                    dr["InvoiceValue"] = "0";
                    dr["Placeofsupply"] = outdata1.Rows[i]["Place_of_supply"].ToString();
                    dr["InvoiceDate"] = "";
                    dr["invoiceType"] = "";
                    dr["GstRate"] = "0";
                    dr["GSTon"] = "0";
                    dr["CGST"] = "0";
                    dr["SGST"] = "0";
                    dr["IGST"] = "0";
                    dr["CESS"] = "0";
                    dr["CreditnoteNumber"] = "";
                    dr["CreditNoteDate"] = "";
                    dr["invoice_id"] = outdata1.Rows[i]["invoice_id"].ToString();
                    dr["invoice_no"] = outdata1.Rows[i]["invoice_no"].ToString();
                    dr["InvPeriodFrom"] = outdata1.Rows[i]["InvPeriodFrom"].ToString();
                    dr["InvPeriodTo"] = outdata1.Rows[i]["InvPeriodTo"].ToString();
                    dr["GST1P_CGST"] = outdata1.Rows[i]["CGST"].ToString();
                    dr["GST1P_SGST"] = outdata1.Rows[i]["SGST"].ToString();
                    dr["GST1P_IGST"] = outdata1.Rows[i]["IGST"].ToString();
                    // DateTime.Parse throws on an empty Invoice_Date. That ends the build and
                    // the exception reaches the caller.
                    dr["GST1P_INVDATE"] = DateTime.Parse(outdata1.Rows[i]["Invoice_Date"].ToString()).ToString("dd-MM-yyyy");
                    dr["GST1P_GSTON"] = outdata1.Rows[i]["GST_ON"].ToString();
                    dr["GST1P_GSTRATE"] = outdata1.Rows[i]["GST_RATE"].ToString();
                    // Rows from this second pass carry this status, and their mismatch flags stay
                    // DBNull.
                    dr["Status"] = "Not Found in GSTR-1 API";
                    outdata.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return outdata;
        }
    }
}
