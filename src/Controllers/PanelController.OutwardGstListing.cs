/*
 * Builds GSTR-1 outward-supply listings for a date range as DataTables whose columns are all
 * strings. get_tkt_data_newv2 and getothercompdatav2 each read agent_gst_entry through
 * GetDataTravelsb2b and approvalsgst through GetDatainsurance, optionally filtered to one
 * recipient GSTIN. They map both result sets onto one shared 18-column layout and append agent
 * rows before insurance rows. GSTR1_V2 instead looks up the company's own GSTIN in Products and
 * expands the date range into month period codes. It then returns the matching GSTR_1_Report_API
 * rows as they come back. The two builders turn any exception into a null result, while GSTR1_V2
 * lets exceptions reach its caller.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using System;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Caching;
using System.Web;
using System.Web.Http;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Net.Http;
using ClosedXML.Excel;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data.SqlClient;
using System.Web.Http.Results;
using System.Net.Mail;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        #region Verision.2
        /// <summary>
        /// Returns the combined outward rows for fromdate to todate. Agent rows come from
        /// agent_gst_entry for one fixed company name, and insurance rows from approvalsgst whose
        /// account_of equals company. When PGSTNUMBER is non-empty, both queries also match that
        /// recipient GSTIN. A null PGSTNUMBER throws at the length check and, like any parse
        /// failure below, is caught, so the method returns null instead of a partial table.
        /// </summary>
        protected DataTable get_tkt_data_newv2(string fromdate, string todate, string company, string PGSTNUMBER)
        {
            try
            {
                Double TOTALGST = 0, otherchargesitems = 0;
                DataTable ss = new DataTable();
                ss.Reset();
                // Every column is typed string, so amounts and rates are kept as the text ToString
                // produced, not as numbers.
                ss.Columns.Add("GTID_APPID", typeof(string));
                ss.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
                ss.Columns.Add("Receiver Name", typeof(string));
                ss.Columns.Add("Invoice Number", typeof(string));
                ss.Columns.Add("Invoice date", typeof(string));
                ss.Columns.Add("Invoice Value", typeof(string));
                ss.Columns.Add("Place Of Supply", typeof(string));
                ss.Columns.Add("Reverse Charge", typeof(string));
                ss.Columns.Add("Applicable % of Tax Rate", typeof(string));
                ss.Columns.Add("Invoice Type", typeof(string));
                ss.Columns.Add("E-Commerce GSTIN", typeof(string));
                ss.Columns.Add("Rate", typeof(string));
                ss.Columns.Add("Taxable Value", typeof(string));
                ss.Columns.Add("Cess Amount", typeof(string));
                ss.Columns.Add("CGST", typeof(string));
                ss.Columns.Add("SGST", typeof(string));
                ss.Columns.Add("IGST", typeof(string));
                ss.Columns.Add("Attachments", typeof(string));
                DataTable dt = new DataTable();
                string myquerytkt = "";
                UserAuthentication checkpass = new UserAuthentication();
                // The gst_frm bounds use between, so rows dated exactly fromdate or todate are
                // included. A MAIN entry is taken only when no_of_partial_entry is '0', while
                // every entry marked 'partial' is taken, so a MAIN entry with a nonzero part count
                // is left out.
                if (PGSTNUMBER.Length == 0)
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.gst_number) as otgst  from agent_gst_entry ap where gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and  companyname='Veltaza Tours(Regd.)' and report_type='GSTR-1' and ((partial_entry='MAIN' and no_of_partial_entry='0') or(partial_entry='partial'))";
                else
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.gst_number) as otgst  from agent_gst_entry ap where gst_number='" + SqlText(PGSTNUMBER) + "' and gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and  companyname='Veltaza Tours(Regd.)' and report_type='GSTR-1' and ((partial_entry='MAIN' and no_of_partial_entry='0') or(partial_entry='partial'))";
                DataTable ds = new DataTable();
                ds.Reset();
                ds = checkpass.GetDataTravelsb2b(myquerytkt);
                // Each source row produces exactly one output row; an empty result skips straight
                // to the insurance query.
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        String attachments = "";
                        double dis1 = 0;
                        // Invoice Value is the taxable amount plus all three tax heads, computed
                        // only when all four fields are non-empty, otherwise it stays 0. For
                        // example gst_on 1000, cgst 90, sgst 90 and igst 0 give 1180. Text that
                        // double.Parse cannot read throws, and the whole method returns null.
                        if (ds.Rows[i]["gst_on"].ToString().Length > 0 && ds.Rows[i]["cgst"].ToString().Length > 0 && ds.Rows[i]["sgst"].ToString().Length > 0 && ds.Rows[i]["igst"].ToString().Length > 0)
                        {
                            dis1 = (double.Parse(ds.Rows[i]["gst_on"].ToString()) + double.Parse(ds.Rows[i]["cgst"].ToString()) + double.Parse(ds.Rows[i]["sgst"].ToString()) + double.Parse(ds.Rows[i]["igst"].ToString()));
                        };

                        // Attachment names for agent entries are looked up by invoice_id through
                        // getfilenames; insurance rows below use GetattachmentsName keyed by
                        // app_id instead.
                        attachments = getfilenames(ds.Rows[i]["invoice_id"].ToString());
                        DataRow dr = ss.NewRow();
                        // DataTable column lookup by name falls back to a case-insensitive match,
                        // so this lower-case name writes the GTID_APPID column.
                        dr["gtid_appid"] = ds.Rows[i]["invoice_id"].ToString();
                        dr["GSTIN/UIN of Recipient"] = ds.Rows[i]["gst_number"].ToString();
                        dr["Receiver Name"] = ds.Rows[i]["otgst"].ToString();
                        dr["Invoice Number"] = ds.Rows[i]["invoice_no"].ToString();
                        // Unlike the insurance branch, invoice_date is parsed without a guard, so
                        // an empty or unreadable date throws and the method returns null.
                        dr["Invoice date"] = DateTime.Parse(ds.Rows[i]["invoice_date"].ToString()).ToString("dd-MM-yyyy");
                        dr["Invoice Value"] = dis1.ToString();
                        dr["Place Of Supply"] = ds.Rows[i]["place_of_supply"].ToString();
                        // Reverse Charge, Invoice Type, E-Commerce GSTIN and Cess Amount are the
                        // same constants for every row, whatever the source data holds.
                        dr["Reverse Charge"] = "N";
                        dr["Invoice Type"] = "Regular";
                        dr["E-Commerce GSTIN"] = "";
                        dr["Rate"] = ds.Rows[i]["gst_rate"].ToString();
                        dr["Taxable Value"] = ds.Rows[i]["gst_on"].ToString();
                        dr["Cess Amount"] = "0";
                        dr["Attachments"] = attachments;
                        // These reads use upper-case CGST, SGST and IGST while the sum above used
                        // lower case; both reach the same source column because row lookup by name
                        // is case-insensitive too.
                        dr["CGST"] = ds.Rows[i]["CGST"].ToString();
                        dr["SGST"] = ds.Rows[i]["SGST"].ToString();
                        dr["IGST"] = ds.Rows[i]["IGST"].ToString();
                        ss.Rows.Add(dr);

                    }
                }
                //Insurance Approvals
                if (PGSTNUMBER.Length == 0)
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from approvalsgst ap where gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and account_of='" + SqlText(company) + "' AND report_type='GSTR-1'";
                else
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from approvalsgst ap where gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and account_of='" + SqlText(company) + "' AND report_type='GSTR-1' and VENGSTNUMBER='" + SqlText(PGSTNUMBER) + "'";
                // Insurance approvals are read through GetDatainsurance and filtered by account_of
                // equal to company; the optional recipient filter here matches VENGSTNUMBER rather
                // than gst_number.
                ds = checkpass.GetDatainsurance(myquerytkt);
                if (ds.Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Rows.Count; i++)
                    {
                        double dis1 = 0;

                        // The same all-four-present rule decides whether Invoice Value is the sum
                        // of gst_on and the three tax heads or stays 0.
                        if (ds.Rows[i]["gst_on"].ToString().Length > 0 && ds.Rows[i]["cgst"].ToString().Length > 0 && ds.Rows[i]["sgst"].ToString().Length > 0 && ds.Rows[i]["igst"].ToString().Length > 0)
                        {
                            dis1 = (double.Parse(ds.Rows[i]["gst_on"].ToString()) + double.Parse(ds.Rows[i]["cgst"].ToString()) + double.Parse(ds.Rows[i]["sgst"].ToString()) + double.Parse(ds.Rows[i]["igst"].ToString()));
                        };

                        // Insurance attachments are looked up by app_id, which is also what fills
                        // the GTID_APPID column for these rows.
                        String attachments = GetattachmentsName(ds.Rows[i]["app_id"].ToString());
                        DataRow dr = ss.NewRow();
                        dr["gtid_appid"] = ds.Rows[i]["app_id"].ToString();
                        dr["GSTIN/UIN of Recipient"] = ds.Rows[i]["vengstnumber"].ToString();
                        dr["Receiver Name"] = ds.Rows[i]["otgst"].ToString();
                        dr["Invoice Number"] = ds.Rows[i]["billno"].ToString();
                        // billdate is parsed only when its text is longer than one character;
                        // otherwise Invoice date is left unset on the row instead of throwing.
                        if (ds.Rows[i]["billdate"].ToString().Length > 1)
                        {
                            dr["Invoice date"] = DateTime.Parse(ds.Rows[i]["billdate"].ToString()).ToString("dd-MM-yyyy");
                        }
                        dr["Invoice Value"] = dis1.ToString();
                        // For insurance rows Place Of Supply is a fixed string rather than a value
                        // read from the source row.
                        dr["Place Of Supply"] = "07-Delhi";
                        dr["Reverse Charge"] = "N";
                        dr["Invoice Type"] = "Regular";
                        dr["E-Commerce GSTIN"] = "";
                        dr["Rate"] = ds.Rows[i]["gst_rate"].ToString();
                        dr["Taxable Value"] = ds.Rows[i]["gst_on"].ToString();
                        dr["Cess Amount"] = "0";
                        dr["Attachments"] = attachments;
                        dr["CGST"] = ds.Rows[i]["CGST"].ToString();
                        dr["SGST"] = ds.Rows[i]["SGST"].ToString();
                        dr["IGST"] = ds.Rows[i]["IGST"].ToString();
                        ss.Rows.Add(dr);

                    }
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = ss.NewRow();
                    dr["gtid_appid"] = dt.Rows[i]["BookingRefno"].ToString();
                    dr["GSTIN/UIN of Recipient"] = dt.Rows[i]["PARTYGSTNUMBER"].ToString();
                    dr["Receiver Name"] = dt.Rows[i]["partyname"].ToString();
                    dr["Invoice Number"] = dt.Rows[i]["invoicenumber"].ToString();
                    dr["Invoice date"] = DateTime.Parse(dt.Rows[i]["billdate"].ToString()).ToString("dd-MM-yyyy");
                    dr["Invoice Value"] = dt.Rows[i]["netfare"].ToString();
                    if (dt.Rows[i]["gstonmis"].ToString().Length > 0)
                    {
                        if (dt.Rows[i]["gstonmis"].ToString().ToUpper() == "SCHG")
                            dr["Taxable Value"] = dt.Rows[i]["bfc"].ToString();
                        else
                            dr["Taxable Value"] = dt.Rows[i]["totalfare"].ToString();
                    }
                    else
                    {
                        dr["Taxable Value"] = dt.Rows[i]["BFC"].ToString();
                    }
                    dr["Place Of Supply"] = "07-Delhi";
                    dr["Reverse Charge"] = "N";
                    dr["Invoice Type"] = "Regular";
                    dr["E-Commerce GSTIN"] = "";
                    dr["Rate"] = dt.Rows[i]["gstper"].ToString();
                    dr["Cess Amount"] = "0";
                    dr["Attachments"] = "";
                    ss.Rows.Add(dr);

                }


                // Rows appear in source order: agent entries first, then insurance approvals.
                return ss;
            }
            catch (Exception ex)
            {
                // Any exception discards the partly built table, so callers receive null rather
                // than the rows gathered so far.
                return null;

            }
        }

        /// <summary>
        /// Builds the same two-source listing as get_tkt_data_newv2, except that agent_gst_entry is
        /// filtered by companyname equal to company instead of a fixed name. PGSTNUMBER defaults to
        /// empty, which applies no recipient filter. An explicit null throws inside the try and
        /// yields null.
        /// </summary>
        protected DataTable getothercompdatav2(string fromdate, string todate, string company, string PGSTNUMBER = "")
        {
            try
            {
                DataTable dtv1 = new DataTable();
                dtv1.Reset();
                dtv1.Columns.Add("GTID_APPID", typeof(string));
                dtv1.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
                dtv1.Columns.Add("Receiver Name", typeof(string));
                dtv1.Columns.Add("Invoice Number", typeof(string));
                dtv1.Columns.Add("Invoice date", typeof(string));
                dtv1.Columns.Add("Invoice Value", typeof(string));
                dtv1.Columns.Add("Place Of Supply", typeof(string));
                dtv1.Columns.Add("Reverse Charge", typeof(string));
                dtv1.Columns.Add("Applicable % of Tax Rate", typeof(string));
                dtv1.Columns.Add("Invoice Type", typeof(string));
                dtv1.Columns.Add("E-Commerce GSTIN", typeof(string));
                dtv1.Columns.Add("Rate", typeof(string));
                dtv1.Columns.Add("Taxable Value", typeof(string));
                dtv1.Columns.Add("Cess Amount", typeof(string));
                dtv1.Columns.Add("CGST", typeof(string));
                dtv1.Columns.Add("SGST", typeof(string));
                dtv1.Columns.Add("IGST", typeof(string));
                dtv1.Columns.Add("Attachments", typeof(string));
                UserAuthentication checkpass = new UserAuthentication();
                String myquerytkt = "";
                // As above, a MAIN entry counts only when no_of_partial_entry is '0', every
                // 'partial' entry counts, and the gst_frm bounds are inclusive; the recipient
                // filter matches gst_number.
                if (PGSTNUMBER.Length == 0)
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as otgst  from agent_gst_entry agt where gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and companyname='" + SqlText(company) + "' AND REPORT_TYPE='GSTR-1' and ((partial_entry='MAIN' and no_of_partial_entry='0') or(partial_entry='partial'))";
                else
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as otgst  from agent_gst_entry agt where gst_number='" + SqlText(PGSTNUMBER) + "' and gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and companyname='" + SqlText(company) + "' AND REPORT_TYPE='GSTR-1' and ((partial_entry='MAIN' and no_of_partial_entry='0') or(partial_entry='partial'))";

                DataTable gettktdata = new DataTable();
                gettktdata.Reset();
                gettktdata = checkpass.GetDataTravelsb2b(myquerytkt);
                if (gettktdata.Rows.Count > 0)
                {
                    for (int i = 0; i < gettktdata.Rows.Count; i++)
                    {
                        String attachments = "";
                        Double dis1 = 0;
                        // Invoice Value is gst_on plus cgst, sgst and igst when all four are
                        // non-empty, else 0. For example 500 + 0 + 0 + 90 gives 590. A value
                        // double.Parse cannot read makes the method return null.
                        if (gettktdata.Rows[i]["gst_on"].ToString().Length > 0 && gettktdata.Rows[i]["cgst"].ToString().Length > 0 && gettktdata.Rows[i]["sgst"].ToString().Length > 0 && gettktdata.Rows[i]["igst"].ToString().Length > 0)
                        {
                            dis1 = (double.Parse(gettktdata.Rows[i]["gst_on"].ToString()) + double.Parse(gettktdata.Rows[i]["cgst"].ToString()) + double.Parse(gettktdata.Rows[i]["sgst"].ToString()) + double.Parse(gettktdata.Rows[i]["igst"].ToString()));
                        };
                        // Agent attachments are fetched by invoice_id, matching the identifier
                        // written to GTID_APPID on the next lines.
                        attachments = getfilenames(gettktdata.Rows[i]["invoice_id"].ToString());
                        DataRow dr = dtv1.NewRow();
                        dr["GTID_APPID"] = gettktdata.Rows[i]["invoice_id"].ToString();
                        dr["GSTIN/UIN of Recipient"] = gettktdata.Rows[i]["gst_number"].ToString();
                        dr["Receiver Name"] = gettktdata.Rows[i]["otgst"].ToString();
                        dr["Invoice Number"] = gettktdata.Rows[i]["invoice_no"].ToString();
                        // invoice_date is parsed with no emptiness check, so a missing agent date
                        // ends the whole call with null.
                        dr["Invoice date"] = DateTime.Parse(gettktdata.Rows[i]["invoice_date"].ToString()).ToString("dd-MM-yyyy");
                        dr["Invoice Value"] = dis1.ToString();
                        dr["Place Of Supply"] = gettktdata.Rows[i]["place_of_supply"].ToString();
                        dr["Reverse Charge"] = "N";
                        dr["Invoice Type"] = "Regular";
                        dr["E-Commerce GSTIN"] = "";
                        dr["Rate"] = gettktdata.Rows[i]["gst_rate"].ToString();
                        dr["Taxable Value"] = gettktdata.Rows[i]["gst_on"].ToString();
                        dr["Cess Amount"] = "0";
                        dr["Attachments"] = attachments;
                        dr["CGST"] = gettktdata.Rows[i]["CGST"].ToString();
                        dr["SGST"] = gettktdata.Rows[i]["SGST"].ToString();
                        dr["IGST"] = gettktdata.Rows[i]["IGST"].ToString();
                        dtv1.Rows.Add(dr);
                    }
                }
                //Insurance Approvals
                if (PGSTNUMBER.Length == 0)
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from approvalsgst ap where gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and account_of='" + SqlText(company) + "' and report_type='GSTR-1'";
                else
                    myquerytkt = "select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from approvalsgst ap where VENGSTNUMBER='" + SqlText(PGSTNUMBER) + "' and gst_frm between '" + SqlText(fromdate) + "' and '" + SqlText(todate) + "' and account_of='" + SqlText(company) + "' and report_type='GSTR-1'";
                gettktdata.Reset();
                // Insurance approvals are filtered by account_of equal to company and, when
                // PGSTNUMBER is given, by VENGSTNUMBER.
                gettktdata = checkpass.GetDatainsurance(myquerytkt);
                if (gettktdata.Rows.Count > 0)
                {
                    for (int i = 0; i < gettktdata.Rows.Count; i++)
                    {
                        String attachments = "";
                        Double dis1 = 0;
                        if (gettktdata.Rows[i]["gst_on"].ToString().Length > 0 && gettktdata.Rows[i]["cgst"].ToString().Length > 0 && gettktdata.Rows[i]["sgst"].ToString().Length > 0 && gettktdata.Rows[i]["igst"].ToString().Length > 0)
                        {
                            dis1 = (double.Parse(gettktdata.Rows[i]["gst_on"].ToString()) + double.Parse(gettktdata.Rows[i]["cgst"].ToString()) + double.Parse(gettktdata.Rows[i]["sgst"].ToString()) + double.Parse(gettktdata.Rows[i]["igst"].ToString()));
                        };
                        // Insurance attachments are fetched by app_id, which also becomes this
                        // row's GTID_APPID.
                        attachments = GetattachmentsName(gettktdata.Rows[i]["app_id"].ToString());
                        DataRow dr = dtv1.NewRow();
                        dr["GTID_APPID"] = gettktdata.Rows[i]["app_id"].ToString();
                        dr["GSTIN/UIN of Recipient"] = gettktdata.Rows[i]["vengstnumber"].ToString();
                        dr["Receiver Name"] = gettktdata.Rows[i]["otgst"].ToString();
                        dr["Invoice Number"] = gettktdata.Rows[i]["billno"].ToString();
                        // billdate is converted only when its text is longer than one character;
                        // otherwise the Invoice date cell stays unset.
                        if (gettktdata.Rows[i]["billdate"].ToString().Length > 1)
                        {
                            dr["Invoice date"] = DateTime.Parse(gettktdata.Rows[i]["billdate"].ToString()).ToString("dd-MM-yyyy");
                        }
                        dr["Invoice Value"] = dis1.ToString();
                        // Insurance rows get a fixed Place Of Supply string regardless of the
                        // source record.
                        dr["Place Of Supply"] = "07-Delhi";
                        dr["Reverse Charge"] = "N";
                        dr["Invoice Type"] = "Regular";
                        dr["E-Commerce GSTIN"] = "";
                        dr["Rate"] = gettktdata.Rows[i]["gst_rate"].ToString();
                        dr["Taxable Value"] = gettktdata.Rows[i]["gst_on"].ToString();
                        dr["Cess Amount"] = "0";
                        dr["Attachments"] = attachments;
                        dr["CGST"] = gettktdata.Rows[i]["CGST"].ToString();
                        dr["SGST"] = gettktdata.Rows[i]["SGST"].ToString();
                        dr["IGST"] = gettktdata.Rows[i]["IGST"].ToString();
                        dtv1.Rows.Add(dr);
                    }
                }
                // Agent rows come first, then insurance rows; when both queries return no rows,
                // the table is empty rather than null.
                return dtv1;
            }
            catch (Exception ex)
            {
                // Any failure returns null and drops rows already built.
                return null;
            }
        }

        /// <summary>
        /// Returns stored GSTR-1 rows for the company's own GSTIN over every calendar month from
        /// fromdate's month to todate's month, optionally narrowed to one PartyGSTNumber. It has no
        /// try block, unlike the builders above, so an unreadable date or a null PGSTNUM throws to
        /// the caller.
        /// </summary>
        protected DataTable GSTR1_V2(string fromdate, string todate, string company, string PGSTNUM = "")
        {
            UserAuthentication checkpass = new UserAuthentication();
            String MYQUERY = "";
            String GSTNUMBER = "";
            // The company's own GSTIN is taken from one Products row with a non-null gstnumber.
            // top(1) has no order by, so when several rows match, the query does not fix which one
            // is used.
            MYQUERY = "select top(1)Gstnumber,GstPanelID from Products where company_name='" + SqlText(company) + "' and gstnumber is not null";
            DataTable dt1 = new DataTable();
            dt1 = checkpass.GetDatainsurance(MYQUERY);
            if (dt1.Rows.Count > 0)
                GSTNUMBER = dt1.Rows[0]["Gstnumber"].ToString();
            string startdate = fromdate;
            string enddate = todate;
            int M1 = DateTime.Parse(fromdate).Month;
            int M2 = DateTime.Parse(todate).Month;
            String MonthwiseGSTR1 = "";

            /*  For Loop Period Wise Data Start*/


            while (true)
            {
                {
                    // value holds one period code: the two-digit month followed by the four-digit
                    // year, so month 3 gives '03' followed by the year and month 11 gives '11'
                    // followed by the year.
                    string value = "";
                    // The loop ends once startdate reaches or passes the month and year of
                    // enddate. That final month is added before the break, so both end months are
                    // included.
                    if (DateTime.Parse(startdate).Year * 12 + DateTime.Parse(startdate).Month >= DateTime.Parse(enddate).Year * 12 + DateTime.Parse(enddate).Month)
                    {
                        // If startdate already lies in or after the end month on the first pass,
                        // only fromdate's month is emitted, so a reversed range yields exactly one
                        // period.
                        int xx = 0;
                        xx = DateTime.Parse(startdate).Month;
                        if (xx < 10)
                        {
                            value = "0" + xx.ToString() + DateTime.Parse(startdate).Year.ToString();
                        }
                        else
                        {
                            value = xx.ToString() + DateTime.Parse(startdate).Year.ToString();
                        }
                        // Each clause ends in ' or' so clauses can be chained without a separate
                        // first-item case; the surplus trailing ' or' is trimmed after the loop.
                        MonthwiseGSTR1 = MonthwiseGSTR1 + " fyperiod='" + value + "' or";
                        break;
                    }
                    else
                    {
                        int x = 0;
                        x = DateTime.Parse(startdate).Month;
                        if (x < 10)
                        {
                            value = "0" + x.ToString() + DateTime.Parse(startdate).Year.ToString();
                        }
                        else
                        {
                            value = x.ToString() + DateTime.Parse(startdate).Year.ToString();
                        }
                        MonthwiseGSTR1 = MonthwiseGSTR1 + " fyperiod='" + value + "' or";
                    }
                    // AddMonths keeps the day where it can and clamps it to the month's last day
                    // otherwise. A start on day 31 may drift to 30 or 28, but it still moves
                    // exactly one month per pass, and only month and year are compared.
                    startdate = DateTime.Parse(startdate).AddMonths(1).ToString("yyyy-MM-dd");
                }
            }
            // Drops the last three characters, the final ' or', leaving a chain like fyperiod='A'
            // or fyperiod='B'. The loop always appends at least one clause, so the string is never
            // too short, and the query wraps the chain in parentheses so it stays under the
            // gstnumber and isactive conditions.
            MonthwiseGSTR1 = MonthwiseGSTR1.Substring(0, MonthwiseGSTR1.Length - 3);
            /*  For Loop Period Wise Data End*/



            if (PGSTNUM.Length == 0)
                MYQUERY = "select gstnumber,Fyperiod,InvoiceType,PartyGSTNumber,InvNumber as InvoiceNumber,Invval as InvoiceValue,Placeofsupply,invoiceType,rate as GstRate,gston as GSTon,CGST,SGST,IGST,csamt as CESS,CRNOTEINVNUM AS CreditnoteNumber,creditnotedate as CreditNoteDate " +
                                                                         " FROM [INSURANCE].[dbo].[GSTR_1_Report_API] where gstnumber='" + SqlText(GSTNUMBER) + "' and isactive=1 and (" + MonthwiseGSTR1 + ")";
            else
                MYQUERY = "select gstnumber,Fyperiod,InvoiceType,PartyGSTNumber,InvNumber as InvoiceNumber,Invval as InvoiceValue,Placeofsupply,invoiceType,rate as GstRate,gston as GSTon,CGST,SGST,IGST,csamt as CESS,CRNOTEINVNUM AS CreditnoteNumber,creditnotedate as CreditNoteDate " +
                                                                          " FROM [INSURANCE].[dbo].[GSTR_1_Report_API] where PartyGSTNumber='" + SqlText(PGSTNUM) + "' and gstnumber='" + SqlText(GSTNUMBER) + "' and isactive=1 and (" + MonthwiseGSTR1 + ")";
            // The GetDatainsurance result is returned as is, with the select's column aliases
            // rather than the 18-column layout the builders above produce.
            DataTable dt2 = new DataTable();
            dt2.Reset();
            dt2 = checkpass.GetDatainsurance(MYQUERY);
            return dt2;
        }


        #endregion

    }
}
