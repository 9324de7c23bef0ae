/*
 * Builds the inward GST listing tables that the panel returns. gstr_2P_V2 gathers rows from
 * several sources in a fixed order and maps each into one shared column layout, so the result
 * lists them in that order: agent_gst_entry entries, then verified ApprovalsGST entries, then
 * flight invoice GST rows joined to a ticket table in the database named by dbname, and, for one
 * fixed company, hotel bookings. gstr_2_API reads GSTR_2_Report_API rows for one GSTIN over a
 * month range. It turns the date range into a list of MMYYYY period filters and copies each row
 * into its own wider layout.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns one DataTable in which each source row becomes one output row under the same
        /// fifteen columns. An empty GSTNUM means no GSTIN filter. A non-empty GSTNUM narrows the
        /// first three sources to that GSTIN; the hotel section takes no GSTIN filter. Any
        /// exception, including a failed number or date parse, leaves the method with no partial
        /// table returned.
        /// </summary>
        protected DataTable gstr_2P_V2(string frmdate, string todate, string company, string Type, string Userid, string dbname, string GSTNUM = "")
        {
            string Query = "";
            DataTable gstdt = new DataTable();
            gstdt.Reset();

            // dt_filtered is the single output table that all four sections append to, so every
            // section must write column names that exist here.
            DataTable dt_filtered = new DataTable();
            dt_filtered.Reset();

            dt_filtered.Columns.Add("APPID", typeof(string));
            dt_filtered.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
            dt_filtered.Columns.Add("Receiver Name", typeof(string));
            dt_filtered.Columns.Add("Invoice Number", typeof(string));
            dt_filtered.Columns.Add("Invoice date", typeof(string));
            dt_filtered.Columns.Add("Invoice Value", typeof(string));
            dt_filtered.Columns.Add("Place Of Supply", typeof(string));
            dt_filtered.Columns.Add("Reverse Charge", typeof(string));
            dt_filtered.Columns.Add("Invoice Type", typeof(string));
            dt_filtered.Columns.Add("E-Commerce GSTIN", typeof(string));
            dt_filtered.Columns.Add("Rate", typeof(string));
            dt_filtered.Columns.Add("Taxable Value", typeof(string));
            dt_filtered.Columns.Add("GST", typeof(string));
            dt_filtered.Columns.Add("Cess Amount", typeof(string));
            dt_filtered.Columns.Add("Attachments", typeof(string));

            try
            {
                // The partial_entry condition keeps main entries that have no partial entries,
                // plus every partial entry. A main entry that has been split is not listed itself;
                // its partial entries are listed instead. The two branches differ only in the
                // extra gst_number condition.
                if (GSTNUM.Length == 0)
                    Query = "select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as otgst  from agent_gst_entry agt where gst_frm between '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and companyname='" + SqlText(company) + "' AND REPORT_TYPE='" + SqlText(Type) + "' and ((partial_entry='MAIN' and no_of_partial_entry='0') or (partial_entry='partial'))";
                else
                    Query = ("select *,(select top(1)gst_name from other_gst_number_data where agt.gst_number=gst_number) as otgst  from agent_gst_entry agt where gst_frm between '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and companyname='" + SqlText(company) + "' AND REPORT_TYPE='" + SqlText(Type) + "' AND gst_number='" + SqlText(GSTNUM) + "' and ((partial_entry='MAIN' and no_of_partial_entry='0') or (partial_entry='partial'))");

                DataTable dt_sf = new DataTable();
                dt_sf.Reset();
                UserAuthentication ua = new UserAuthentication();
                // GetDataTravelsb2b runs the query text as given; the values in it went through
                // SqlText before they were concatenated.
                dt_sf = ua.GetDataTravelsb2b(Query);

                if (dt_sf.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_sf.Rows.Count; i++)
                    {
                        string attachments = "";
                        double amount = 0;
                        // Invoice Value is the taxable amount plus the three tax parts, and only
                        // when all four are non-empty. For example, 1000 + 90 + 90 + 0 gives
                        // "1180". If any of the four is empty the value stays 0. A non-numeric
                        // value makes double.Parse throw, which ends the whole method.
                        if (dt_sf.Rows[i]["gst_on"].ToString().Length > 0 && dt_sf.Rows[i]["cgst"].ToString().Length > 0 && dt_sf.Rows[i]["sgst"].ToString().Length > 0 && dt_sf.Rows[i]["igst"].ToString().Length > 0)
                        {
                            amount = double.Parse(dt_sf.Rows[i]["gst_on"].ToString()) + double.Parse(dt_sf.Rows[i]["cgst"].ToString()) + double.Parse(dt_sf.Rows[i]["sgst"].ToString()) + double.Parse(dt_sf.Rows[i]["igst"].ToString());
                        }
                        // Attachment names for agent entries come from getfilenames, keyed by
                        // invoice_id. The ApprovalsGST rows below use GetattachmentsName keyed by
                        // app_id instead.
                        attachments = getfilenames(dt_sf.Rows[i]["invoice_id"].ToString());
                        DataRow dr_ = dt_filtered.NewRow();
                        // The column was added as "APPID"; DataTable column lookup ignores case
                        // when the name is unique, so "appid" writes to that column.
                        dr_["appid"] = dt_sf.Rows[i]["invoice_id"].ToString();
                        dr_["GSTIN/UIN of Recipient"] = dt_sf.Rows[i]["gst_number"].ToString();
                        dr_["Receiver Name"] = dt_sf.Rows[i]["otgst"].ToString();
                        dr_["Invoice Number"] = dt_sf.Rows[i]["invoice_no"].ToString();
                        // DateTime.Parse throws on an empty or unparseable invoice_date. Unlike
                        // the ApprovalsGST section, there is no length guard here. Output dates
                        // use dd-MM-yyyy.
                        dr_["Invoice date"] = DateTime.Parse(dt_sf.Rows[i]["invoice_date"].ToString()).ToString("dd-MM-yyyy");
                        dr_["Invoice Value"] = amount.ToString();
                        dr_["Place Of Supply"] = dt_sf.Rows[i]["place_of_supply"].ToString();
                        // Reverse charge, invoice type, e-commerce GSTIN and cess are fixed values
                        // for every row of this section, not read from the entry.
                        dr_["Reverse Charge"] = "N";
                        dr_["Invoice Type"] = "Regular";
                        dr_["E-Commerce GSTIN"] = "";
                        dr_["Rate"] = dt_sf.Rows[i]["gst_rate"].ToString();
                        dr_["Taxable Value"] = dt_sf.Rows[i]["gst_on"].ToString();
                        dr_["Cess Amount"] = "0";
                        dr_["appid"] = dt_sf.Rows[i]["invoice_id"].ToString();
                        dr_["Attachments"] = attachments;
                        dt_filtered.Rows.Add(dr_);
                    }
                }

                // ApprovalsGST rows qualify only when they are GSTR-2 entries marked both
                // gst_input and gst_verify 'YES' for the company, with gst_frm inside the range.
                // VENGSTNUMBER carries the optional GSTIN filter.
                if (GSTNUM.Length == 0)
                    Query = "select gst_rate,billno,gst_on,gst_verify,gst_input,billdate,app_id,vengstnumber,account_of as Company_Name,cgst,sgst,igst,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from ApprovalsGST ap where report_type='GSTR-2' AND  gst_frm between '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and gst_input='YES' AND gst_verify='YES'  and account_of='" + SqlText(company) + "'  order by account_of";
                else
                    Query = ("select gst_rate,billno,gst_on,gst_verify,gst_input,billdate,app_id,vengstnumber,account_of as Company_Name,cgst,sgst,igst,(select top(1)gst_name from other_gst_number_data where gst_number=ap.vengstnumber) as otgst  from ApprovalsGST ap where report_type='GSTR-2' AND  gst_frm between '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and gst_input='YES' AND gst_verify='YES'  and account_of='" + SqlText(company) + "' AND VENGSTNUMBER='" + SqlText(GSTNUM) + "'  order by account_of");

                // GetDatainsurance is used for ApprovalsGST instead of GetDataTravelsb2b. gstdt is
                // reused below for the flight and hotel queries.
                gstdt = ua.GetDatainsurance(Query);
                if (gstdt.Rows.Count > 0)
                {
                    for (int i = 0; i < gstdt.Rows.Count; i++)
                    {
                        double amount = 0;
                        string attachments = "";
                        // Same rule as the agent section: the value is gst_on+cgst+sgst+igst only
                        // when all four are non-empty, otherwise 0.
                        if (gstdt.Rows[i]["gst_on"].ToString().Length > 0 && gstdt.Rows[i]["cgst"].ToString().Length > 0 && gstdt.Rows[i]["sgst"].ToString().Length > 0 && gstdt.Rows[i]["igst"].ToString().Length > 0)
                        {
                            amount = double.Parse(gstdt.Rows[i]["gst_on"].ToString()) + double.Parse(gstdt.Rows[i]["cgst"].ToString()) + double.Parse(gstdt.Rows[i]["sgst"].ToString()) + double.Parse(gstdt.Rows[i]["igst"].ToString());
                        }
                        attachments = GetattachmentsName(gstdt.Rows[i]["app_id"].ToString());
                        DataRow dr_insurance = dt_filtered.NewRow();

                        dr_insurance["GSTIN/UIN of Recipient"] = gstdt.Rows[i]["vengstnumber"].ToString();
                        dr_insurance["Receiver Name"] = gstdt.Rows[i]["otgst"].ToString();
                        dr_insurance["Invoice Number"] = gstdt.Rows[i]["billno"].ToString();
                        // An empty billdate is skipped rather than parsed, so such rows keep a
                        // null Invoice date instead of failing the method.
                        if (gstdt.Rows[i]["billdate"].ToString().Length > 1)
                        {
                            dr_insurance["Invoice date"] = DateTime.Parse(gstdt.Rows[i]["billdate"].ToString()).ToString("dd-MM-yyyy");
                        }
                        dr_insurance["Invoice Value"] = amount.ToString();
                        // Place of supply is a fixed string for every ApprovalsGST row; the
                        // table's own place value is not read.
                        dr_insurance["Place Of Supply"] = "07-DELHI";
                        dr_insurance["Reverse Charge"] = "N";
                        dr_insurance["Invoice Type"] = "Regular";
                        dr_insurance["E-Commerce GSTIN"] = "";
                        dr_insurance["Rate"] = gstdt.Rows[i]["gst_rate"].ToString();
                        dr_insurance["Taxable Value"] = gstdt.Rows[i]["gst_on"].ToString();
                        dr_insurance["Cess Amount"] = "0";
                        dr_insurance["appid"] = gstdt.Rows[i]["app_id"].ToString();
                        dr_insurance["Attachments"] = attachments;
                        dt_filtered.Rows.Add(dr_insurance);
                    }
                }

                // dbname is placed into the query as part of a three-part table name, not inside
                // quotes, so it cannot go through SqlText. It is restricted to letters, digits,
                // '_' and '.' instead. A null or any other character throws ArgumentException,
                // which the catch rethrows.
                if (dbname == null || dbname.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '.'))
                    throw new ArgumentException("Invalid database name", "dbname");

                // This step only collects distinct flight GST invoice numbers whose ticket bill
                // date falls in the range. The full rows are fetched one invoice number at a time
                // below.
                if (GSTNUM.Length == 0)
                    Query = "SELECT DISTINCT(GST.INVGSTINVNO) as billno FROM T_FLT_InvGST GST," + dbname + ".DBO.TICKET FLT WHERE FLT.TK_BLIV_NO=GST.FLT_HEADER AND FLT.TK_BLIV_DT BETWEEN '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and GST.company='" + SqlText(company) + "'";
                else
                    Query = "SELECT DISTINCT(GST.INVGSTINVNO) as billno FROM T_FLT_InvGST GST," + dbname + ".DBO.TICKET FLT WHERE FLT.TK_BLIV_NO=GST.FLT_HEADER AND FLT.TK_BLIV_DT BETWEEN '" + SqlText(frmdate) + "' and '" + SqlText(todate) + "' and GST.company='" + SqlText(company) + "' AND GST.InvGstno='" + SqlText(GSTNUM) + "'";

                DataTable dt_bill = new DataTable();
                dt_bill.Reset();

                dt_bill = ua.GetDataTravelsb2b(Query);

                if (dt_bill.Rows.Count > 0)
                {
                    for (int i = 0; i < dt_bill.Rows.Count; i++)
                    {
                        // This runs one query per bill number. It returns every T_FLT_InvGST row
                        // carrying that invoice number for the company, plus the party name, the
                        // ticket bill date and the ticket total from the first matching ticket.
                        Query = "select *,(select top(1)gst_name from pts_b2b.dbo.other_gst_number_data where gst_number=GST.invGSTNO) as gstname,(SELECT TOP(1)TK_BLIV_DT FROM " + dbname + ".DBO.TICKET WHERE TK_BLIV_NO=GST.FLT_HEADER) AS BILLDATE,(SELECT TOP(1)(TK_FARE+TK_PS_FEE+TK_INSURAN+TK_FS+TK_IATT) FROM " + dbname + ".DBO.TICKET WHERE tk_bliv_no=GST.FLT_HEADER) as Total from T_FLT_InvGST GST where INVGSTINVNO='" + SqlText(dt_bill.Rows[i]["billno"].ToString()) + "' and GST.company='" + SqlText(company) + "'";

                        // Reset clears the previous table before the variable is pointed at the
                        // new result, so earlier results held through gstdt are gone.
                        gstdt.Reset();
                        gstdt = ua.GetDataTravelsb2b(Query);
                        if (gstdt.Rows.Count > 0)
                        {
                            for (int k = 0; k < gstdt.Rows.Count; k++)
                            {
                                double cgst = 0;
                                double sgst = 0;
                                double igst = 0;
                                // TryParse leaves 0 when a tax part is empty or not numeric, so a
                                // bad value lowers the GST total instead of throwing.
                                double.TryParse(gstdt.Rows[k]["invcgst"].ToString(), out cgst);
                                double.TryParse(gstdt.Rows[k]["invsgst"].ToString(), out sgst);
                                double.TryParse(gstdt.Rows[k]["invigst"].ToString(), out igst);
                                DataRow dr_bill = dt_filtered.NewRow();
                                // For flight rows, the APPID column carries the ticket header
                                // number (flt_header), not an invoice id.
                                dr_bill["appid"] = gstdt.Rows[k]["flt_header"].ToString();
                                dr_bill["GSTIN/UIN of Recipient"] = gstdt.Rows[k]["invGSTNO"].ToString();
                                dr_bill["Receiver Name"] = gstdt.Rows[k]["gstname"].ToString();
                                dr_bill["Invoice Number"] = gstdt.Rows[k]["invgstinvno"].ToString();
                                // BILLDATE is a subquery on the ticket table. If no ticket
                                // matches, it is null, and DateTime.Parse on the empty string
                                // throws.
                                dr_bill["Invoice date"] = DateTime.Parse(gstdt.Rows[k]["BILLDATE"].ToString()).ToString("dd-MM-yyyy");
                                // Invoice Value here is the ticket total (fare and fee fields
                                // added in SQL), unlike the first two sections, which add up
                                // taxable value and tax.
                                dr_bill["Invoice Value"] = gstdt.Rows[k]["TOTAL"].ToString();
                                dr_bill["Place Of Supply"] = "";
                                dr_bill["Reverse Charge"] = "N";
                                dr_bill["Invoice Type"] = "Regular";
                                dr_bill["E-Commerce GSTIN"] = "";
                                dr_bill["Rate"] = gstdt.Rows[k]["invgstrate"].ToString();
                                dr_bill["Taxable Value"] = gstdt.Rows[k]["invgston"].ToString();
                                // GST is filled only by this section; the other sections leave it
                                // null. Example: cgst 45, sgst 45, igst 0 gives "90".
                                dr_bill["GST"] = (cgst + sgst + igst).ToString();
                                dr_bill["Cess Amount"] = "0";
                                dr_bill["Attachments"] = "";
                                dt_filtered.Rows.Add(dr_bill);
                            }
                        }
                    }
                }
                // The hotel section runs only for one fixed company name, compared without regard
                // to case.
                if (company.ToUpper() == "Veltaza Tours(Regd.)".ToUpper())
                {
                    // Rows are grouped per booking reference and vendor invoice, and kept only
                    // when some vendor tax amount is positive. Partyname is selected as an empty
                    // literal.
                    Query = "SELECT distinct(BookingRefno), sum(BFC) as bfc, netfare, '' AS Partyname, type, vendorcode, BillDate,'B2B' AS INVOICETYPE,isnull(vengstnumber,'') AS VendorGstnumber,venblivno as Invoicenumber,GstonMis,sum(TotalFare) as TotalFare,GSTPER,sum(venschggst) as venschggst,sum(vencgst) as vencgst,sum(vensgst) as vensgst,sum(venschg) as venschg FROM HotelBookings HTL where billdate between '" + frmdate + "' and '" + todate + "' and (venschggst>0 or vensgst>0 or vencgst>0) group by BookingRefno,netfare,type,vendorcode,billdate,vengstnumber,venblivno,GstonMis,totalfare,gstper ORDER BY billdate";

                    gstdt.Reset();
                    gstdt = ua.GetDataTravelsb2b(Query);
                    if (gstdt.Rows.Count > 0)
                    {
                        for (int k = 0; k < gstdt.Rows.Count; k++)
                        {
                            DataRow dr_bill = dt_filtered.NewRow();
                            dr_bill["GSTIN/UIN of Recipient"] = gstdt.Rows[k]["VendorGstnumber"].ToString();
                            // partyname comes from the query's empty literal, so Receiver Name is
                            // blank for every hotel row.
                            dr_bill["Receiver Name"] = gstdt.Rows[k]["partyname"].ToString();
                            dr_bill["Invoice Number"] = gstdt.Rows[k]["invoicenumber"].ToString();
                            dr_bill["Invoice date"] = DateTime.Parse(gstdt.Rows[k]["billdate"].ToString()).ToString("dd-MM-yyyy");
                            dr_bill["Invoice Value"] = gstdt.Rows[k]["netfare"].ToString();
                            dr_bill["Place Of Supply"] = "07-DELHI";
                            dr_bill["Reverse Charge"] = "N";
                            dr_bill["Invoice Type"] = "Regular";
                            // Hotel rows carry a fixed place of supply and a fixed e-commerce
                            // GSTIN rather than values from the booking.
                            dr_bill["E-Commerce GSTIN"] = "07ABCDE1234F1Z5";
                            dr_bill["Rate"] = gstdt.Rows[k]["gstper"].ToString();
                            // Taxable Value is venschg (the vendor service charge sum), not the
                            // booking fare.
                            dr_bill["Taxable Value"] = gstdt.Rows[k]["venschg"].ToString();
                            dr_bill["Cess Amount"] = "0";
                            dr_bill["appid"] = gstdt.Rows[k]["BookingRefno"].ToString();
                            dr_bill["Attachments"] = "";
                            dt_filtered.Rows.Add(dr_bill);
                        }
                    }
                }

            }
            catch (Exception)
            {
                // The catch rethrows unchanged, so callers see the original exception and stack.
                throw;
            }
            // The returned table is in section order: agent entries, approvals, flight invoices,
            // then hotel bookings.
            return dt_filtered;
        }

        /// <summary>
        /// Lists GSTR_2_Report_API rows for gstnum across every month from fromdate to todate.
        /// PGSTNUM, when non-empty, narrows the rows to one party GSTIN. Any exception, from date
        /// parsing to the database call or a missing column, makes the method return null rather
        /// than throw.
        /// </summary>
        protected DataTable gstr_2_API(string fromdate, string todate, string company, string gstnum, string PGSTNUM = "")
        {
            try
            {
                string query = "";
                DataTable gstdt = new DataTable();
                gstdt.Reset();

                DataTable dt_filtered = new DataTable();
                dt_filtered.Reset();

                dt_filtered.Columns.Add("ReturnPeriod", typeof(string));
                dt_filtered.Columns.Add("fldtr", typeof(string));
                dt_filtered.Columns.Add("flprdr", typeof(string));
                dt_filtered.Columns.Add("PartyFilingStatus", typeof(string));
                dt_filtered.Columns.Add("GSTIN/UIN of Recipient", typeof(string));
                dt_filtered.Columns.Add("Receiver Name", typeof(string));
                dt_filtered.Columns.Add("Invoice Number", typeof(string));
                dt_filtered.Columns.Add("Invoice date", typeof(string));
                dt_filtered.Columns.Add("Invoice Value", typeof(string));
                dt_filtered.Columns.Add("Place Of Supply", typeof(string));
                dt_filtered.Columns.Add("Reverse Charge", typeof(string));
                dt_filtered.Columns.Add("Invoice Type", typeof(string));
                dt_filtered.Columns.Add("E-Commerce GSTIN", typeof(string));
                dt_filtered.Columns.Add("Rate", typeof(string));
                dt_filtered.Columns.Add("Taxable Value", typeof(string));
                dt_filtered.Columns.Add("Cess Amount", typeof(string));
                dt_filtered.Columns.Add("CreditnoteDate", typeof(string));
                dt_filtered.Columns.Add("CrnNumber", typeof(string));
                dt_filtered.Columns.Add("CGST", typeof(string));
                dt_filtered.Columns.Add("SGST", typeof(string));
                dt_filtered.Columns.Add("IGST", typeof(string));
                dt_filtered.Columns.Add("TicketInv", typeof(string));
                dt_filtered.Columns.Add("AldevexBlivno", typeof(string));


                // This method opens its own SqlConnection from the InsuranceCon connection string
                // instead of going through UserAuthentication.
                string constring = System.Configuration.ConfigurationManager.ConnectionStrings["InsuranceCon"].ConnectionString;


                // The loop walks month by month from fromdate and appends " fyperiod='MMYYYY' or"
                // for each month up to and including todate's month. Example: from 2023-11-15 to
                // 2024-01-10 gives 112023, 122023 and 012024.
                string fmdate = fromdate;
                string tdate = todate;
                DateTime dt1 = DateTime.Parse(fmdate);
                int month = dt1.Month;
                dt1 = DateTime.Parse(tdate);
                int month2 = dt1.Month;
                string tfyp = "";
                while (true)
                {
                    string fyp = "";
                    dt1 = DateTime.Parse(fmdate);
                    // Months are compared as year*12+month, so the day does not matter. If
                    // fromdate's month is already at or after todate's, the loop emits that one
                    // period and stops.
                    if (dt1.Year * 12 + dt1.Month >= DateTime.Parse(tdate).Year * 12 + DateTime.Parse(tdate).Month)
                    {
                        int date = 0;
                        dt1 = DateTime.Parse(fmdate);
                        date = dt1.Month;
                        if (date < 10)
                        {
                            // A month below 10 is padded with "0", so March 2024 becomes "032024",
                            // matching the six-character fyperiod form.
                            fyp = "0" + date + DateTime.Parse(fmdate).Year;
                        }
                        else
                        {
                            fyp = date + "" + DateTime.Parse(fmdate).Year;
                        }

                        tfyp += " fyperiod='" + fyp + "' or";
                        break;
                    }
                    else
                    {
                        int date = 0;
                        dt1 = DateTime.Parse(fmdate);
                        date = dt1.Month;
                        if (date < 10)
                        {
                            fyp = "0" + date + "" + DateTime.Parse(fmdate).Year;
                        }
                        else
                        {
                            fyp = date + "" + DateTime.Parse(fmdate).Year;
                        }
                        tfyp += " fyperiod='" + fyp + "' or";
                    }
                    // AddMonths can shift the day (31 Jan becomes 29 Feb), but only month and year
                    // are read, so each month is still visited once.
                    dt1 = DateTime.Parse(fmdate);
                    dt1 = dt1.AddMonths(1);
                    fmdate = dt1.ToString("yyyy-MM-dd");
                }

                // Cuts the trailing " or" so the list can be placed inside the parentheses of the
                // WHERE clause.
                tfyp = tfyp.Substring(0, tfyp.Length - 3);

                string qr = "";
                // The period list is placed into the text, while the GSTINs are bound as
                // @gstnumber and @pgstnumber. The party branch adds the PartyGSTNumber condition.
                if (PGSTNUM.Length == 0)
                    if (gstnum.ToUpper() == "07ABCDE1234F1Z5")
                        qr = @"select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.PartyGSTNumber) as gstname,'' as Details from GSTR_2_Report_API ap where isactive=1 and gstnumber=@gstnumber AND (" + tfyp + ")";
                    else
                        qr = @"select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.PartyGSTNumber) as gstname,'' as Details from GSTR_2_Report_API ap where isactive=1 and gstnumber=@gstnumber AND (" + tfyp + ")";
                else
                        if (gstnum.ToUpper() == "07ABCDE1234F1Z5")
                            qr = @"select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.PartyGSTNumber) as gstname,'' as Details from GSTR_2_Report_API ap where PartyGSTNumber=@pgstnumber and isactive=1 and gstnumber=@gstnumber AND (" + tfyp + ")";
                        else
                            qr = @"select *,(select top(1)gst_name from other_gst_number_data where gst_number=ap.PartyGSTNumber) as gstname,'' as Details from GSTR_2_Report_API ap where PartyGSTNumber=@pgstnumber and isactive=1 and gstnumber=@gstnumber AND (" + tfyp + ")";


                using (System.Data.SqlClient.SqlConnection con = new System.Data.SqlClient.SqlConnection(constring))
                {
                    using (System.Data.SqlClient.SqlCommand cmd_ = new System.Data.SqlClient.SqlCommand(qr, con))
                    {
                        System.Data.SqlClient.SqlDataAdapter sda = new System.Data.SqlClient.SqlDataAdapter(cmd_);
                        cmd_.Parameters.AddWithValue("@frmdate", fromdate);
                        cmd_.Parameters.AddWithValue("@todate", todate);
                        cmd_.Parameters.AddWithValue("@gstnumber", gstnum);
                        cmd_.Parameters.AddWithValue("@pgstnumber", PGSTNUM);
                        // Fill opens and closes the connection itself; the using blocks dispose
                        // the command and connection afterward.
                        sda.Fill(gstdt);
                    }
                }

                
                if (gstdt.Rows.Count > 0)
                {
                    for (int i = 0; i < gstdt.Rows.Count; i++)
                    {
                        DataRow dr_filt = dt_filtered.NewRow();
                        // ReturnPeriod is the stored MMYYYY fyperiod. Invoice date is copied as
                        // the database gives it, not reformatted as in gstr_2P_V2.
                        dr_filt["ReturnPeriod"] = gstdt.Rows[i]["FyPeriod"].ToString();
                        dr_filt["fldtr"] = gstdt.Rows[i]["fldtr1"].ToString();
                        dr_filt["flprdr"] = gstdt.Rows[i]["flprdr1"].ToString();
                        dr_filt["PartyFilingStatus"] = gstdt.Rows[i]["PartyFilingStatus"].ToString();
                        dr_filt["GSTIN/UIN of Recipient"] = gstdt.Rows[i]["PartyGSTNumber"].ToString();
                        dr_filt["Receiver Name"] = gstdt.Rows[i]["gstname"].ToString();
                        dr_filt["Invoice Number"] = gstdt.Rows[i]["InvNumber"].ToString();
                        dr_filt["Invoice date"] = gstdt.Rows[i]["InvDate"].ToString();
                        dr_filt["Invoice Value"] = gstdt.Rows[i]["InvVal"].ToString();
                        dr_filt["Place Of Supply"] = gstdt.Rows[i]["placeofsupply"].ToString();
                        dr_filt["Reverse Charge"] = gstdt.Rows[i]["rchrg"].ToString();
                        dr_filt["Invoice Type"] = gstdt.Rows[i]["InvoiceType"].ToString();
                        // E-Commerce GSTIN here holds the row's GSTNumber value, the GSTIN the
                        // query filtered on.
                        dr_filt["E-Commerce GSTIN"] = gstdt.Rows[i]["GSTNumber"].ToString();
                        dr_filt["Rate"] = gstdt.Rows[i]["rate"].ToString();
                        dr_filt["Taxable Value"] = gstdt.Rows[i]["gston"].ToString();
                        dr_filt["Cess Amount"] = gstdt.Rows[i]["csamt"].ToString();
                        dr_filt["CreditnoteDate"] = gstdt.Rows[i]["creditnotedate"].ToString();
                        dr_filt["CrnNumber"] = gstdt.Rows[i]["crnoteinvnum"].ToString();
                        dr_filt["CGST"] = gstdt.Rows[i]["CGST"].ToString();
                        dr_filt["SGST"] = gstdt.Rows[i]["SGST"].ToString();
                        dr_filt["IGST"] = gstdt.Rows[i]["IGST"].ToString();
                        // When details holds '|', the text before the first bar goes to
                        // AldevexBlivno and the text after it goes to TicketInv. "A|B" gives A and
                        // B, "A|B|C" drops C, and "|B" gives an empty AldevexBlivno.
                        string details = gstdt.Rows[i]["details"].ToString();
                        if (details.Contains('|'))
                        {
                            string[] aa = details.Split('|');
                            dr_filt["TicketInv"] = aa[1].ToString();
                            dr_filt["AldevexBlivno"] = aa[0].ToString();
                        }
                       
                        dt_filtered.Rows.Add(dr_filt);
                    }
                }
                return dt_filtered;
            }
            catch {
                // Any failure yields null instead of a table, so callers must check for null
                // before reading rows.
                return null;
            }
        }
    }
}
