/*
 * Builds report tables for a party or vendor code taken from posted dynamic-form fields and wraps
 * each one in a DynamicPostResp. Each method scans PostedJson for the field IDs it needs and
 * composes a SQL string. It hands that string, with the extracted value, to a new
 * UserAuthentication helper and returns the resulting table with a module-dependent FieldID. The
 * ageing and year-wise reports read per-year databases named by a sanitized prefix followed by a
 * four-digit year that rolls over in April, so they work out that year before building any SQL. On
 * any exception a method returns remarks "Fail", the exception text as Message and FieldID 0
 * instead of throwing.
 */
using AdminPanelAPI.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns an ageing breakdown for one code: opening and closing balances for the current
        /// and previous fiscal year, plus voucher sums over five consecutive 15-day windows
        /// counting back from today. A window can straddle the April rollover, so each one needs
        /// its own database name and sometimes a second one. The method therefore works out dates
        /// and names window by window before assembling a single SQL statement.
        /// </summary>
        protected DynamicPostResp getdaywise(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                // PartyCode feeds the @CODE filter, fieldAnswer is the database-name prefix, and
                // fieldAnswer1 and Aldevex become the current and previous fiscal years. Each
                // window pairs a primary database name (yearDb, vendfields, casetable, ledgerDb,
                // aboveDb) with a second name and an extra SQL term (the names ending in 1,
                // MISfilter*, vendfilter*). These extras stay empty unless that window crosses
                // into a new fiscal year.
                string PartyCode = "";
                string fieldAnswer = "";
                string fieldAnswer1 = "";
                string Aldevex = "";
                string yearDb = "";
                string yearDb1 = "";
                string vendfields = "";
                string vendfields1 = "";
                string casetable = "";
                string casetable1 = "";
                string ledgerDb = "";
                string ledgerDb1 = "";
                string aboveDb = "";
                string aboveDb1 = "";
                string MISfilter = "";
                string MISfilter1 = "";
                string MISfilter2 = "";
                string MISfilter3 = "";
                string MISfilter4 = "";
                string vendfilter = "";
                string vendfilter1 = "";
                string vendfilter2 = "";
                string vendfilter3 = "";
                string vendfilter4 = "";
                string fromdate = "";
                string todate = "";
                string fromdate1 = "";
                string todate1 = "";
                string fromdate2 = "";
                string todate2 = "";
                string fromdate3 = "";
                string todate3 = "";
                string fromdate4 = "";
                string todate4 = "";
                // Later entries overwrite earlier ones, so when a matching field ID repeats, the
                // last value wins. If no entry matches, the values stay empty strings.
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1134" || Info.FieldID == "2817")
                    {
                        PartyCode = Info.FieldValue;
                    }
                    else if (Info.FieldID == "2670")
                    {
                        fieldAnswer = Info.FieldValue;
                    }
                }
                // Only ASCII letters, digits and underscore survive, because the prefix is spliced
                // straight into database names in the SQL text. A null FieldValue skips the regex,
                // which would throw on null, but then fails at ToUpper further down and ends in
                // the Fail response.
                if (fieldAnswer != null)
                    fieldAnswer = Regex.Replace(fieldAnswer, "[^A-Za-z0-9_]", "");
                // Module 354 ignores the posted prefix and uses a fixed one. It is set after
                // sanitizing, so it is never altered.
                if (myclass.ModuleID == "354")
                    fieldAnswer = "ORVANE";

                yearDb = fieldAnswer;
                DateTime dt = DateTime.Now;
                // The fiscal year starts in April, so January to March belong to the previous
                // calendar year. Example: a run in February of year Y gives fieldAnswer1 = Y-1 and
                // Aldevex = Y-2, while a run in May gives Y and Y-1. yearDb is set here but is
                // replaced below for the first window in most cases.
                if (dt.Month < 4)
                {
                    dt = DateTime.Now;
                    dt = dt.AddYears(-1);
                    yearDb = yearDb + dt.Year.ToString();
                    fieldAnswer1 = dt.Year.ToString();
                }
                else
                {
                    dt = DateTime.Now;
                    yearDb = yearDb + dt.Year.ToString();
                    fieldAnswer1 = dt.Year.ToString();
                }
                // Aldevex is the previous fiscal year, used for LASTOPENING and ClosingLAST. The
                // parse cannot fail because fieldAnswer1 comes from DateTime.Year.
                Aldevex=(int.Parse(fieldAnswer1) - 1).ToString();

                // The first window runs from 15 days ago through today. Dates are kept as
                // yyyy-MM-dd strings because they are embedded in the SQL and also parsed back to
                // derive the next window, which drops the time of day.
                dt = DateTime.Now;
                dt = dt.AddDays(-15);
                fromdate = dt.ToString("yyyy-MM-dd");
                dt = DateTime.Now;
                todate = dt.ToString("yyyy-MM-dd");

                dt = DateTime.Parse(fromdate);
                // Picks the fiscal-year database for the window from its start and end months.
                // Both before April: the start's previous calendar year. Both from April: the
                // start year. Start before April and end from April: the start's previous-year
                // database plus a second term for the end year's database. A window that starts
                // from April and ends before April matches no branch, so yearDb keeps the value
                // computed from today above.
                if (dt.Month<4 && DateTime.Parse(todate).Month<4)
                {
                    dt = DateTime.Parse(fromdate);
                    dt=dt.AddYears(-1);
                    yearDb = fieldAnswer + dt.Year.ToString();
                }
                else if(dt.Month>3 && DateTime.Parse(todate).Month>3)
                {
                    dt = DateTime.Parse(fromdate);
                    yearDb = fieldAnswer + dt.Year.ToString();
                }
                else if (dt.Month < 4 && DateTime.Parse(todate).Month > 3)
                {
                    dt = DateTime.Parse(fromdate);
                    dt = dt.AddYears(-1);
                    yearDb = fieldAnswer + dt.Year.ToString();

                    dt = DateTime.Parse(todate);
                    yearDb1 = fieldAnswer + dt.Year.ToString();
                    // The extra term starts with '+' so it can be appended straight after the
                    // first ISNULL sum, adding both databases' totals. The same BETWEEN range is
                    // applied to both databases, and each contributes only the vouchers it holds
                    // in that range. Example: a window from late March to early April of Y sums
                    // the Y-1 database and the Y database.
                    MISfilter = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + yearDb1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate + "' AND '" + todate + "'), '0')";
                    // The vendor variant uses the other voucher code and VN_VEN_COD as the
                    // sub-ledger key, matching the vendor query below.
                    vendfilter = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + yearDb1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate + "' AND '" + todate + "'), '0')";
                }


                // The second window ends the day before the first one begins and spans the 15 days
                // before that: today minus 30 through today minus 16. BETWEEN includes both ends,
                // so consecutive windows neither overlap nor leave gaps.
                dt = DateTime.Parse(fromdate);
                dt = dt.AddDays(-15);
                fromdate1 = dt.ToString("yyyy-MM-dd");
                dt = DateTime.Parse(fromdate);
                dt = dt.AddDays(-1);
                todate1 = dt.ToString("yyyy-MM-dd");

                dt = DateTime.Parse(fromdate1);
                // Same year selection as the first bucket. Here a period starting from April uses
                // its start year, and one starting before April and ending from April falls into
                // the else branch, which also adds a second database term.
                if (dt.Month < 4 && DateTime.Parse(todate1).Month < 4)
                {
                    dt = DateTime.Parse(fromdate1);
                    dt = dt.AddYears(-1);
                    vendfields = fieldAnswer + dt.Year.ToString();
                }
                else if (dt.Month > 3)
                {
                    dt = DateTime.Parse(fromdate1);
                    vendfields = fieldAnswer + dt.Year.ToString();
                }
                else
                {
                    dt = DateTime.Parse(fromdate1);
                    dt = dt.AddYears(-1);
                    vendfields = fieldAnswer + dt.Year.ToString();
                    dt = DateTime.Parse(todate1);
                    vendfields1 = fieldAnswer + dt.Year.ToString();
                    MISfilter1 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + vendfields1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate1 + "' AND '" + todate1 + "'), '0')";
                    vendfilter1 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + vendfields1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate1 + "' AND '" + todate1 + "'), '0')";
                }

                // The third window covers today minus 45 through today minus 31 and feeds
                // LAST45DAYS. It repeats the second window's year choice, writing casetable, and
                // on an April crossing also casetable1 with MISfilter2 and vendfilter2.
                dt = DateTime.Parse(fromdate1);
                dt = dt.AddDays(-15);
                fromdate2 = dt.ToString("yyyy-MM-dd");
                dt = DateTime.Parse(fromdate1);
                dt = dt.AddDays(-1);
                todate2 = dt.ToString("yyyy-MM-dd");

                dt = DateTime.Parse(fromdate2);
                if (dt.Month < 4 && DateTime.Parse(todate2).Month < 4)
                {
                    dt = DateTime.Parse(fromdate2);
                    dt = dt.AddYears(-1);
                    casetable = fieldAnswer + dt.Year.ToString();
                }
                else if (dt.Month > 3)
                {
                    dt = DateTime.Parse(fromdate2);
                    casetable = fieldAnswer + dt.Year.ToString();
                }
                else
                {
                    dt = DateTime.Parse(fromdate2);
                    dt = dt.AddYears(-1);
                    casetable = fieldAnswer + dt.Year.ToString();
                    dt = DateTime.Parse(todate2);
                    casetable1 = fieldAnswer + dt.Year.ToString();
                    MISfilter2 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + casetable1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate2 + "' AND '" + todate2 + "'), '0')";
                    vendfilter2 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + casetable1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate2 + "' AND '" + todate2 + "'), '0')";
                }


                // The fourth window covers today minus 60 through today minus 46 and feeds
                // LAST60DAYS, using ledgerDb and ledgerDb1.
                dt = DateTime.Parse(fromdate2);
                dt = dt.AddDays(-15);
                fromdate3 = dt.ToString("yyyy-MM-dd");
                dt = DateTime.Parse(fromdate2);
                dt = dt.AddDays(-1);
                todate3 = dt.ToString("yyyy-MM-dd");

                dt = DateTime.Parse(fromdate3);
                if (dt.Month < 4 && DateTime.Parse(todate3).Month < 4)
                {
                    dt = DateTime.Parse(fromdate3);
                    dt = dt.AddYears(-1);
                    ledgerDb = fieldAnswer + dt.Year.ToString();
                }
                else if (dt.Month > 3)
                {
                    dt = DateTime.Parse(fromdate3);
                    ledgerDb = fieldAnswer + dt.Year.ToString();
                }
                else
                {
                    dt = DateTime.Parse(fromdate3);
                    dt = dt.AddYears(-1);
                    ledgerDb = fieldAnswer + dt.Year.ToString();
                    dt = DateTime.Parse(todate3);
                    ledgerDb1 = fieldAnswer + dt.Year.ToString();
                    MISfilter3 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ledgerDb1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate3 + "' AND '" + todate3 + "'), '0')";
                    vendfilter3 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ledgerDb1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate3 + "' AND '" + todate3 + "'), '0')";
                }

                // The fifth window covers today minus 75 through today minus 61 and is reported as
                // Above60Days. Like the other windows it is bounded on both sides, so vouchers
                // older than that appear in no window column, only in the full-year Closing sums.
                dt = DateTime.Parse(fromdate3);
                dt = dt.AddDays(-15);
                fromdate4 = dt.ToString("yyyy-MM-dd");
                dt = DateTime.Parse(fromdate3);
                dt = dt.AddDays(-1);
                todate4 = dt.ToString("yyyy-MM-dd");

                dt = DateTime.Parse(fromdate4);
                // Same year choice again, filling aboveDb, and on an April crossing also aboveDb1
                // with MISfilter4 and vendfilter4.
                if (dt.Month < 4 && DateTime.Parse(todate4).Month < 4)
                {
                    dt = DateTime.Parse(fromdate4);
                    dt = dt.AddYears(-1);
                    aboveDb = fieldAnswer + dt.Year.ToString();
                }
                else if (dt.Month > 3)
                {
                    dt = DateTime.Parse(fromdate4);
                    aboveDb = fieldAnswer + dt.Year.ToString();
                }
                else
                {
                    dt = DateTime.Parse(fromdate4);
                    dt = dt.AddYears(-1);
                    aboveDb = fieldAnswer + dt.Year.ToString();
                    dt = DateTime.Parse(todate4);
                    aboveDb1 = fieldAnswer + dt.Year.ToString();
                    MISfilter4 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aboveDb1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate4 + "' AND '" + todate4 + "'), '0')";
                    vendfilter4 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aboveDb1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate4 + "' AND '" + todate4 + "'), '0')";
                }

                // Chooses between the party layout and the vendor layout. The PARTY table, CS_
                // columns and the first voucher code are used when the sanitized prefix contains
                // DAYINSURANCE in any letter case, or for module 354. Every other request reads
                // the VENDOR table with VN_ columns and the other voucher code.
                string query = "";
                // Opening columns are chosen by year (CS_OB_ or VN_OB_ plus the year), so the
                // table needs one column for the current year and one for the previous year.
                // Closing and ClosingLAST add that opening to every voucher in the whole year
                // database. Each window column is its ISNULL sum plus any second-database term,
                // and ISNULL turns a window with no vouchers into 0. The WHERE clause limits the
                // output to the @CODE row.
                if (fieldAnswer.ToUpper().Contains("DAYINSURANCE") || myclass.ModuleID == "354")
                    query = "SELECT PR.CODE,PR.NAME,PR.CS_OB_" + Aldevex +
                                  " AS LASTOPENING,PR.CS_OB_" + Aldevex +
                                  " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + fieldAnswer + Aldevex + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS ClosingLAST," +
                                  " (CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName" +
                                  ",PR.CS_OB_" + fieldAnswer1 + " as Opening," +
                                  " ISNULL((SELECT SUM(VC_AMOUNT) FROM " + yearDb + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate + "' AND '" + todate + "'), '0')" + MISfilter + " AS LAST15DAYS," +
                                  "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + vendfields + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate1 + "' AND '" + todate1 + "'), '0')" + MISfilter1 + " AS LAST30DAYS," +
                                  "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + casetable + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate2 + "' AND '" + todate2 + "'), '0')" + MISfilter2 + " AS LAST45DAYS," +
                                  "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ledgerDb + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate3 + "' AND '" + todate3 + "'), '0')" + MISfilter3 + " AS LAST60DAYS," +
                                  "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aboveDb + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + fromdate4 + "' AND '" + todate4 + "'), '0')" + MISfilter4 + " AS Above60Days, " +
                                  "PR.CS_OB_" + fieldAnswer1 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + fieldAnswer + fieldAnswer1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing " +
                                  "FROM " + fieldAnswer + ".DBO.PARTY PR WHERE  PR.CODE=@CODE order by Closing desc";
                else
                    query = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME, " +
                                   " (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName" +
                                   ",PR.VN_OB_" + Aldevex + " as LASTOPENING,PR.VN_OB_" + fieldAnswer1 + " as Opening," +
                                   "PR.VN_OB_" + Aldevex + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + fieldAnswer + Aldevex + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS ClosingLAST, " +
                                   "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + yearDb + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate + "' AND '" + todate + "'), '0')" + vendfilter + "  AS LAST15DAYS," +
                                   "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + vendfields + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate1 + "' AND '" + todate1 + "'), '0')" + vendfilter1 + " AS LAST30DAYS," +
                                   "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + casetable + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate2 + "' AND '" + todate2 + "'), '0')" + vendfilter2 + " AS LAST45DAYS," +
                                   "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ledgerDb + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate3 + "' AND '" + todate3 + "'), '0')" + vendfilter3 + " AS LAST60DAYS," +
                                   "ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aboveDb + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + fromdate4 + "' AND '" + todate4 + "'), '0')" + vendfilter4 + " AS Above60Days, " +
                                   "PR.VN_OB_" + fieldAnswer1 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + fieldAnswer + fieldAnswer1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing " +
                                   "FROM " + fieldAnswer + ".DBO.VENDOR PR WHERE   vn_ven_cod=@CODE order by Closing desc";

                // PartyCode is passed to the helper alongside the query text. The SQL refers to
                // the code only through the @CODE placeholder, while every other value has already
                // been concatenated into the text.
                UserAuthentication us = new UserAuthentication();
                DataTable dt1 = new DataTable();
                dt1 = us.GetPARTYVENData(PartyCode, query);
                int FieldID = 0;
                if (myclass.ModuleID == "354")
                    FieldID = 2818;
                else
                    FieldID = 2766;
                    
                // On success the response carries the table exactly as the helper returned it and
                // an empty fields list. TabVisibility is true on both the success and failure
                // paths.
                resp.remarks = "Success";
                resp.Table = dt1;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = FieldID;
                resp.TabVisibility = true;
            }
            catch (Exception ex)
            {
                // Any failure, including one raised inside the helper or a null prefix, produces
                // Fail with the full exception text in Message and FieldID 0. The exception is not
                // rethrown.
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }

        /// <summary>
        /// Returns the approval records for one code, latest due date first. Each record has its
        /// attached file links grouped into four named document-type columns plus Others. The query
        /// text, type labels and FieldIDs are identical to those built by getapprovalsforvendor
        /// below.
        /// </summary>
        protected DynamicPostResp getaccountstatement(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string PartyCode = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1134" || Info.FieldID == "2817")
                    {
                        PartyCode = Info.FieldValue;
                    }
                }
                DataTable finalData = new DataTable();
                UserAuthentication us = new UserAuthentication();
                string type1 = "";
                string type2 = "";
                string type3 = "";
                string type4 = "";

                // These four labels go to the helper separately from the SQL, which refers to them
                // only as @type1 to @type4.
                string vendLedger = "Vendor Ledger";
                string ourLedger = "Our Ledger";
                string Invoice = "Invoice";
                string vendmis = "Vendor MIS";
                // STRING_AGG joins all links of one type into a comma-separated string. It yields
                // NULL when an approval has no file of that type, and isnull turns that into an
                // empty string.
                type1 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type1),'') as VendorLedger";
                type2 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type2),'') as OurLedger";
                type3 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type3),'') as Invoice";
                type4 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type4),'') as VendorMis";
                // Others collects links whose Type differs from all four labels. Under SQL
                // comparison rules a NULL Type passes none of the <> tests, so such a link appears
                // in no column.
                string ats = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type<>@type1 and type<>@type2 and type<>@type3 and type<>@type4),'') as Others";
                // MainCol and Moduleid are constant literal columns repeated on every row.
                // AldevexCode is matched against @value, the code passed last to the helper.
                string query = "select app_id,payment_type, due_date,amount,status,'app_id' as MainCol,'334' as Moduleid," + type1 + "," + type2 + "," + type3 + "," + type4 + "," + ats + " from INSURANCE.DBO.approvals ap WHERE AldevexCode=@value ORDER BY due_date DESC";
                finalData = us.getapprovalsforvendor(query, vendLedger, ourLedger, Invoice, vendmis, PartyCode);
                int FieldID = 0;
                // Module 354 answers with 2822, and every other module with 2768.
                if (myclass.ModuleID == "354")
                    FieldID = 2822;
                else
                    FieldID = 2768;

                resp.remarks = "Success";
                resp.Table = finalData;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = FieldID;
                resp.TabVisibility = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }
        /// <summary>
        /// Returns one row of per-year voucher totals for a code: a Code column followed by one
        /// column per fiscal year, from the current fiscal year back five years. Example: with
        /// current fiscal year Y the columns are Code, Y, Y-1, Y-2, Y-3, Y-4, Y-5.
        /// </summary>
        protected DynamicPostResp getyearwise(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string PartyCode = "";
                string fieldAnswer = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1134" || Info.FieldID == "2817")
                    {
                        PartyCode = Info.FieldValue;
                    }
                    else if (Info.FieldID == "2670")
                    {
                        fieldAnswer = Info.FieldValue;
                    }
                }
                // Same sanitizing as in getdaywise, since the prefix becomes part of each yearly
                // database name. For module 354 the fixed prefix set below replaces it.
                if (fieldAnswer != null)
                    fieldAnswer = Regex.Replace(fieldAnswer, "[^A-Za-z0-9_]", "");
                DataTable finalData = new DataTable();
                finalData.Columns.Add("Code", typeof(string));
                if (myclass.ModuleID == "354")
                    fieldAnswer = "ORVANE";
                DataTable dt = new DataTable();
                UserAuthentication us = new UserAuthentication();
                int year = 0;
                DateTime dtn = DateTime.Now;

                // Same April rollover as in getdaywise: January to March count toward the previous
                // calendar year.
                if (dtn.Month < 4)
                {
                    dtn = DateTime.Now;
                    dtn = dtn.AddYears(-1);
                    year = dtn.Year;
                }
                else
                {
                    dtn = DateTime.Now;
                    year = dtn.Year;
                }

                // A single row is filled across all iterations and added only after the loop. An
                // exception in any year therefore leaves no row, and the whole call returns Fail.
                DataRow drow = finalData.NewRow();
                drow["Code"] = PartyCode;
                for (int i = year; i >= year - 5; i--)
                {
                    string cmmonquery = "";
                    cmmonquery = fieldAnswer + i.ToString();
                    // Each year queries a different database, named by the prefix plus the year.
                    // The sum covers every voucher for the code in that database, whatever its
                    // voucher code.
                    string query = "select sum(vc_amount) as Amount from " + cmmonquery + ".DBO.Voucher WHERE VC_SUB_LED=@value";
                    dt = us.getdatafromquery(query, PartyCode, "");
                    // Column names are the year strings, which differ on every iteration, so Add
                    // never clashes. A null table from the helper is shown as "0". A SUM with no
                    // matching vouchers still returns one row holding NULL, whose ToString is an
                    // empty string, so such a year shows blank rather than 0.
                    finalData.Columns.Add(i.ToString(), typeof(string));
                    if (dt == null)
                        drow[i.ToString()] = "0";
                    else
                        drow[i.ToString()] = dt.Rows[0]["Amount"].ToString();
                }
                finalData.Rows.Add(drow);
                int FieldID = 0;
                if (myclass.ModuleID == "354")
                    FieldID = 2820;
                else
                    FieldID = 2770;
                    
                resp.remarks = "Success";
                resp.Table = finalData;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = FieldID;
                resp.TabVisibility = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }
        /// <summary>
        /// Returns the email filter rules for one company where both mapping type and type equal
        /// VENDOR. Each rule carries one matching prompt from FilterPrompts, picked by top(1) with
        /// no ordering, or an empty string. Here field 1134 is read as the company value, and the
        /// response enables checkboxes.
        /// </summary>
        protected DynamicPostResp getmappingdata(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string fieldAnswer = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1134")
                    {
                        fieldAnswer = Info.FieldValue;
                    }
                }
                DataTable dt = new DataTable();
                UserAuthentication us = new UserAuthentication();
                // @Type appears three times but is a single parameter, so the helper needs only
                // the company value and the literal VENDOR.
                string query = "select *,isnull((select top(1)AIPrompt from FilterPrompts where mappingtype=@Type and Type=@Type),'') as Prompt  from EmailFilterRules EM where company=@company and mappingtype=@Type and Type=@Type";
                dt = us.getmappingdata(query, fieldAnswer, "VENDOR");
                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = 2772;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }

        /// <summary>
        /// Lists approvals for one code with their grouped file links. The query, labels and
        /// FieldIDs are the same as in getaccountstatement.
        /// </summary>
        protected DynamicPostResp getapprovalsforvendor(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string PartyCode = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1134" || Info.FieldID == "2817")
                    {
                        PartyCode = Info.FieldValue;
                    }
                }
                DataTable finalData = new DataTable();
                UserAuthentication us = new UserAuthentication();
                string type1 = "";
                string type2 = "";
                string type3 = "";
                string type4 = "";

                string vendLedger = "Vendor Ledger";
                string ourLedger = "Our Ledger";
                string Invoice = "Invoice";
                string vendmis = "Vendor MIS";
                type1 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type1),'') as VendorLedger";
                type2 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type2),'') as OurLedger";
                type3 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type3),'') as Invoice";
                type4 = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type=@type4),'') as VendorMis";
                // Others gathers links whose type matches none of the four labels, under the same
                // NULL comparison rule as in getaccountstatement.
                string ats = "isnull((select STRING_AGG(FileLink,',') from INSURANCE.dbo.approval_pdf where app_id=ap.app_id and Type<>@type1 and type<>@type2 and type<>@type3 and type<>@type4),'') as Others";
                string query = "select app_id,payment_type, due_date,amount,status,'app_id' as MainCol,'334' as Moduleid,"+type1+","+type2+","+type3+","+type4+","+ats + " from INSURANCE.DBO.approvals ap WHERE AldevexCode=@value ORDER BY due_date DESC";
                finalData = us.getapprovalsforvendor(query,vendLedger, ourLedger, Invoice, vendmis,PartyCode);
                int FieldID = 0;
                if (myclass.ModuleID == "354")
                    FieldID = 2822;
                else
                    FieldID = 2768;
                    
                resp.remarks = "Success";
                resp.Table = finalData;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = FieldID;
                resp.TabVisibility = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }
        /// <summary>
        /// Returns every product row for the supplier id taken from field 1122, with checkboxes
        /// enabled and FieldID 2774. If that field is absent, an empty string is passed as the
        /// value.
        /// </summary>
        protected DynamicPostResp getvendorproducts(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string fieldAnswer = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1122")
                    {
                        fieldAnswer = Info.FieldValue;
                    }
                }
                DataTable dt = new DataTable();
                UserAuthentication us = new UserAuthentication();
                string query = "select * from pts_b2b.dbo.supplierproducts where supid=@value";
                dt = us.getdatafromquery(query, fieldAnswer, "");
                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = 2774;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }

        /// <summary>
        /// Returns the GST entries recorded for the approval id read from field 1887, with
        /// checkboxes enabled and FieldID 2776. If that field is absent, an empty string is passed
        /// as the value.
        /// </summary>
        protected DynamicPostResp getgstentries(PostDynamicRequest myclass)
        {
            DynamicPostResp resp = new DynamicPostResp();
            try
            {
                string fieldAnswer = "";
                foreach (var Info in myclass.PostedJson)
                {
                    if (Info.FieldID == "1887")
                    {
                        fieldAnswer = Info.FieldValue;
                    }
                }
                DataTable dt = new DataTable();
                UserAuthentication us = new UserAuthentication();
                string query = "select * from insurance.dbo.approvalsgst where app_id=@value";
                dt = us.getdatafromquery(query, fieldAnswer, "");
                resp.remarks = "Success";
                resp.Table = dt;
                resp.Message = "Success";
                resp.fields = new List<RespFields>();
                resp.FieldID = 2776;
                resp.TabVisibility = true;
                resp.IscheckBoxReq = true;
            }
            catch (Exception ex)
            {
                resp.remarks = "Fail";
                resp.Message = ex.ToString();
                resp.fields = new List<RespFields>();
                resp.FieldID = 0;
                resp.TabVisibility = true;
            }
            return resp;
        }

    }
}
