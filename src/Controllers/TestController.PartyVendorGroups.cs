/*
 * Builds an aging report of party or vendor balances for one group and returns it as compressed,
 * encrypted, Base64-encoded JSON. The caller must hold one of the listed roles and may only ask
 * for its own user id. GetYatraname supplies the database-name prefix. The days before today are
 * cut into five 15-day windows, and each window is mapped to the financial-year database or
 * databases it touches, with years starting in April. One SQL string is then assembled and run
 * through GetPARTYVENData, and each row becomes an AccountName in the response object, which is
 * serialized, compressed, encrypted and returned.
 */
using AdminPanelAPI.Models;
using ClosedXML.Excel;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web.Http;

namespace AdminPanelAPI.Controllers
{
    public partial class TestController : ApiController
    {
       
        
        /// <summary>
        /// POST endpoint. Only principals whose role claims match one of these names, spelled as
        /// listed, reach the body. Every other caller is refused by the authorization filter before
        /// any database work.
        /// </summary>
        [System.Web.Http.Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("api/Login/GetPartyVendorDetailsGroupWiseENC")]
        public HttpResponseMessage GetPartyVendorDetailsGroupWiseENC(PartyVendorGroupWiseReq myclass)
        {
            // The cast expects the authenticated principal to carry a ClaimsIdentity. Its Name is
            // compared with the user id in the request below.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            IEnumerable<string> roles = identity.Claims
            .Where(c => c.Type == ClaimTypes.Role)
            .Select(c => c.Value);
            DataSet ds = new DataSet();
            // mobj is serialized and returned on every authorized path. If no prefix row or no
            // account rows are found, it goes out without an account list assigned.
            partyvendorgroupwisedetailsresp mobj = new partyvendorgroupwisedetailsresp();
            // Both sides are upper-cased, so the match ignores case, and a caller can only fetch
            // data for its own user id. A mismatch takes the else branch, which answers with the
            // same 201 status and the plain, unencrypted text "Invalid User". A null Userid throws
            // here.
            if (myclass.Userid.ToUpper()==identity.Name.ToString().ToUpper())
            {
                UserAuthentication user = new UserAuthentication();
                DataTable dt = new DataTable();
                
                // ALDEVEX alone names the database that holds the PARTY and VENDOR tables. ALDEVEX
                // followed by a four-digit financial-year start year names each yearly database
                // whose Voucher table the queries sum.
                string ALDEVEX = "";
                string year = "";
                // Holds the start year of the financial year that contains today, for example
                // "2024" on 2025-02-10 or on 2024-07-01. It is the suffix of the Opening column
                // (CS_OB_ or VN_OB_) and of the Closing balance column.
                string LASTYEARINTOSTR = "";
                // Each ...END database name stays empty unless its window spans 1 April. In that
                // case it names the database of the financial year on the other side of that date
                // from the window's main database.
                string YEAR1TO15END = "";
                // YEARMOINUS31, YEARMOINUS46, YEARMOINUS61 and YEARMOINUS76 name the main database
                // for windows two to five, which cover days 16 to 30, 31 to 45, 46 to 60 and 61 to
                // 75 before today.
                string YEARMOINUS31 = "";
                string YEAR16TO30END = "";
                string YEARMOINUS46 = "";
                string YEAR31TO45END = "";
                string YEARMOINUS61 = "";
                string YEAR46TO60END = "";
                string YEARMOINUS76 = "";
                string YEARABOVE60END = "";
                // The LAST and LASTVEN fragments are SQL text that begins with "+ISNULL(" and is
                // appended right after a window's main sum. They stay empty unless the window
                // spans 1 April; then the same date range is also summed from the second database
                // and added. LAST fragments use party columns, and LASTVEN fragments use vendor
                // columns.
                string LAST1TO15 = "";
                string LAST16TO30 = "";
                string LAST31TO45 = "";
                string LAST46TO60 = "";
                string LASTABOVE60 = "";
                string LASTVEN1TO15 = "";
                string LASTVEN16TO30 = "";
                string LASTVEN31TO45 = "";
                string LASTVEN46TO60 = "";
                string LASTVENABOVE60 = "";
                // Start year of the previous financial year as text. It is the suffix of the
                // LASTOPENING column and of the database whose full voucher sum gives ClosingLAST.
                string LASTTEN1TO15 = "";
                // Window bounds are kept as yyyy-MM-dd strings and embedded as SQL date literals.
                // BETWEEN includes both ends, so each older window starts 15 days before the
                // previous start and ends one day before it, leaving no gap and no overlap.
                string DATE1TO15 = "";
                string DATEEXCEED60 = "";
                string DATE16TO30 = "";
                string DATE16TO30END = "";
                string DATE31TO45 = "";
                string DATE31TO45END = "";
                string DATE46TO60 = "";
                string DATE46TO60END = "";
                string DATEABOVE60 = "";
                string DATEABOVE60END = "";

                // The third argument is the fixed text PARTY for both asset types. If the returned
                // table is empty, all query work is skipped and the empty response object is still
                // encrypted and returned.
                dt = user.GetYatraname(myclass.Company,myclass.Userid, "PARTY");
                if (dt.Rows.Count > 0)
                {
                    // Only the first row's Aldevex value is used; any further rows are ignored.
                    ALDEVEX = dt.Rows[0]["Aldevex"].ToString();
                    // year begins as ALDEVEX plus the current financial year's start year. The
                    // bucket checks below may replace it with the database for the first aging
                    // window.
                    year = ALDEVEX;
                    // Worked example: on 2025-02-10 the month is below 4, so year becomes
                    // ALDEVEX2024. On 2025-04-10 it becomes ALDEVEX2025.
                    if (DateTime.Now.Month < 4)
                    {
                        year += (DateTime.Now.AddYears(-1).Year).ToString();
                        LASTYEARINTOSTR =  (DateTime.Now.AddYears(-1).Year).ToString();
                    }
                    else
                    {
                        year += (DateTime.Now.Year).ToString();
                        LASTYEARINTOSTR = (DateTime.Now.Year).ToString();
                    }
                   // LASTYEARINT is the start year of the previous financial year. It becomes
                   // LASTTEN1TO15 and serves as the suffix for last year's opening-balance column
                   // and database. Example: current start year 2024 gives CS_OB_2023 and
                   // ALDEVEX2023.
                   int LASTYEARINT = int.Parse(LASTYEARINTOSTR)-1;
                   
                    LASTTEN1TO15 = LASTYEARINT.ToString();
                    // The first window is 16 calendar days including today, e.g. today 2025-04-10
                    // gives 2025-03-26 to 2025-04-10.
                    DATE1TO15 = DateTime.Now.AddDays(-15).ToString("yyyy-MM-dd");
                    DATEEXCEED60 = DateTime.Now.ToString("yyyy-MM-dd");

                    // The financial year starts in April, so a date in January to March belongs to
                    // the year that began the previous April. The database for a period is ALDEVEX
                    // followed by that start year. Here the first bucket runs from 15 days ago to
                    // today. If both ends fall in January to March, the previous calendar year's
                    // database is used. If both fall in April or later, the same year's database
                    // is used.
                    if (DateTime.Parse(DATE1TO15).Month < 4 && DateTime.Parse(DATEEXCEED60).Month < 4)
                    {
                        // Fifteen days before a date in January 1 to 15 falls in December, so when
                        // both ends are in January to March they share a calendar year.
                        // Subtracting one year gives the same start year that year already held.
                        year = ALDEVEX + (DateTime.Parse(DATE1TO15).AddYears(-1).Year).ToString();
                    }
                    else if (DateTime.Parse(DATE1TO15).Month > 3 && DateTime.Parse(DATEEXCEED60).Month > 3)
                    {
                        // Both ends in April to December cannot straddle 1 January, so this also
                        // matches the value year already held. A window from December into January
                        // matches no branch, e.g. 2024-12-22 to 2025-01-06. In that case year
                        // keeps ALDEVEX2024 from today's date, which covers both ends.
                        year = ALDEVEX + (DateTime.Parse(DATE1TO15).Year).ToString();
                    }
                    else if (DateTime.Parse(DATE1TO15).Month < 4 && DateTime.Parse(DATEEXCEED60).Month > 3)
                    {
                        // The window crosses 1 April, e.g. 2025-03-26 to 2025-04-10. year becomes
                        // ALDEVEX2025 from the end date and YEAR1TO15END becomes ALDEVEX2024 from
                        // the start date. Checked case by case, year always ends up naming the
                        // database of the financial year containing today, which the Closing
                        // column and the balance filter also read.
                        year = ALDEVEX + (DateTime.Parse(DATEEXCEED60).Year).ToString();
                        YEAR1TO15END = ALDEVEX + (DateTime.Parse(DATE1TO15).AddYears(-1).Year).ToString();
                        // The leading plus joins this sum onto the main ISNULL sum for LAST15DAYS.
                        // The fallback '0' keeps a database with no matching vouchers from turning
                        // the total into NULL.
                        LAST1TO15 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR1TO15END + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')";
                        // The vendor fragment differs from the party one only in the voucher code
                        // and in matching the sub-ledger against PR.VN_VEN_COD.
                        LASTVEN1TO15 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR1TO15END + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')";
                    }

                    // Second window: 30 to 16 days before today, e.g. today 2025-04-10 gives
                    // 2025-03-11 to 2025-03-25. Here both ends fall in March, so the database is
                    // ALDEVEX2024.
                    DATE16TO30 = DateTime.Parse(DATE1TO15).AddDays(-15).ToString("yyyy-MM-dd");
                    DATE16TO30END = DateTime.Parse(DATE1TO15).AddDays(-1).ToString("yyyy-MM-dd");
                    if (DateTime.Parse(DATE16TO30).Month < 4 && DateTime.Parse(DATE16TO30END).Month < 4)
                    {
                        YEARMOINUS31 = ALDEVEX + (DateTime.Parse(DATE16TO30).AddYears(-1).Year).ToString();
                    }
                    else if (DateTime.Parse(DATE16TO30).Month > 3 && (DateTime.Parse(DATE16TO30END).Month > 3 || DateTime.Parse(DATE16TO30END).Month == 1))
                    {
                        // The Month == 1 test covers a window running from December into January.
                        // Its start year, e.g. 2024 for 2024-12-20 to 2025-01-03, is the financial
                        // year of both ends.
                        YEARMOINUS31 = ALDEVEX + (DateTime.Parse(DATE16TO30).Year).ToString();
                    }
                    else
                    {
                        // Reached only when the start is in January to March and the end is in
                        // April or later, that is, across 1 April. Example: today 2025-04-20 gives
                        // a window of 2025-03-21 to 2025-04-04. YEARMOINUS31 becomes ALDEVEX2024
                        // from the start, and YEAR16TO30END becomes ALDEVEX2025 from the end.
                        YEARMOINUS31 = ALDEVEX + (DateTime.Parse(DATE16TO30).AddYears(-1).Year).ToString();
                        YEAR16TO30END = ALDEVEX + (DateTime.Parse(DATE16TO30END).Year).ToString();
                        // Unlike the first window, here the main sum reads the older database and
                        // this fragment adds the newer one. Either way, both databases are summed
                        // over the full date range.
                        LAST16TO30 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR16TO30END + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')";
                        LASTVEN16TO30 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR16TO30END + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')";
                    }

                    // Third window: 45 to 31 days before today. It is chained from the second
                    // window's start, so its three-way database choice follows the same rules.
                    DATE31TO45 = DateTime.Parse(DATE16TO30).AddDays(-15).ToString("yyyy-MM-dd");
                    DATE31TO45END = DateTime.Parse(DATE16TO30).AddDays(-1).ToString("yyyy-MM-dd");

                    if (DateTime.Parse(DATE31TO45).Month < 4 && DateTime.Parse(DATE31TO45END).Month < 4)
                    {
                        YEARMOINUS46 = ALDEVEX + (DateTime.Parse(DATE31TO45).AddYears(-1).Year).ToString();
                    }
                    else if (DateTime.Parse(DATE31TO45).Month > 3 && (DateTime.Parse(DATE31TO45END).Month > 3 || DateTime.Parse(DATE31TO45END).Month == 1))
                    {
                        YEARMOINUS46 = ALDEVEX + (DateTime.Parse(DATE31TO45).Year).ToString();
                    }
                    else
                    {
                        YEARMOINUS46 = ALDEVEX + (DateTime.Parse(DATE31TO45).AddYears(-1).Year).ToString();
                        YEAR31TO45END = ALDEVEX + (DateTime.Parse(DATE31TO45END).Year).ToString();
                        LAST31TO45 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR31TO45END + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')";
                        LASTVEN31TO45 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR31TO45END + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')";
                    }

                    // Fourth window: 60 to 46 days before today.
                    DATE46TO60 = DateTime.Parse(DATE31TO45).AddDays(-15).ToString("yyyy-MM-dd");
                    DATE46TO60END = DateTime.Parse(DATE31TO45).AddDays(-1).ToString("yyyy-MM-dd");

                    if (DateTime.Parse(DATE46TO60).Month < 4 && DateTime.Parse(DATE46TO60END).Month < 4)
                    {
                        YEARMOINUS61 = ALDEVEX + (DateTime.Parse(DATE46TO60).AddYears(-1).Year).ToString();
                    }
                    else if (DateTime.Parse(DATE46TO60).Month > 3 && (DateTime.Parse(DATE46TO60END).Month > 3 || DateTime.Parse(DATE46TO60END).Month == 1))
                    {
                        YEARMOINUS61 = ALDEVEX + (DateTime.Parse(DATE46TO60).Year).ToString();
                    }
                    else
                    {
                        YEARMOINUS61 = ALDEVEX + (DateTime.Parse(DATE46TO60).AddYears(-1).Year).ToString();
                        YEAR46TO60END = ALDEVEX + (DateTime.Parse(DATE46TO60END).Year).ToString();
                        LAST46TO60 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR46TO60END + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')";
                        LASTVEN46TO60 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEAR46TO60END + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')";
                    }

                    // Fifth window: 75 to 61 days before today. Above60Days is therefore the sum
                    // of these 15 days only, not of everything older.
                    DATEABOVE60 = DateTime.Parse(DATE46TO60).AddDays(-15).ToString("yyyy-MM-dd");
                    DATEABOVE60END = DateTime.Parse(DATE46TO60).AddDays(-1).ToString("yyyy-MM-dd");

                    if (DateTime.Parse(DATEABOVE60).Month < 4 && DateTime.Parse(DATEABOVE60END).Month < 4)
                    {
                        YEARMOINUS76 = ALDEVEX + (DateTime.Parse(DATEABOVE60).AddYears(-1).Year).ToString();
                    }
                    else if (DateTime.Parse(DATEABOVE60).Month > 3 && (DateTime.Parse(DATEABOVE60END).Month > 3 || DateTime.Parse(DATEABOVE60END).Month == 1))
                    {
                        YEARMOINUS76 = ALDEVEX + (DateTime.Parse(DATEABOVE60).Year).ToString();
                    }
                    else
                    {
                        YEARMOINUS76 = ALDEVEX + (DateTime.Parse(DATEABOVE60).AddYears(-1).Year).ToString();
                        YEARABOVE60END = ALDEVEX + (DateTime.Parse(DATEABOVE60END).Year).ToString();
                        LASTABOVE60 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARABOVE60END + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')";
                        LASTVENABOVE60 = "+ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARABOVE60END + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')";
                    }

                    // Value is overwritten before it is read, so condition becomes "<>0" whatever
                    // the request sent.
                    myclass.Value = "NOTZERO";
                    string tempquery = "";
                    string condition = "";
                    // A non-empty condition is appended after the closing-balance expression in
                    // the WHERE clause. With "<>0", only accounts whose current closing balance
                    // differs from zero come back.
                    if (myclass.Value.ToUpper() == "NOTZERO")
                        condition = "<>0";
                    else if (myclass.Value.ToUpper() == "ZERO")
                        condition = "=0";
                    // PARTY reads the PARTY table with CS_ columns, and VENDOR reads the VENDOR
                    // table with VN_ columns. Any other AssetName leaves tempquery empty, and it
                    // is still passed to GetPARTYVENData.
                    if (myclass.AssetName.ToUpper() == "PARTY")
                    {
                        // NOGROUP selects accounts whose territory is empty or null. Any other
                        // group name is matched through the @CODE placeholder.
                        if (myclass.GroupName.ToUpper() == "NOGROUP")
                        {
                            // LASTOPENING is the previous year's opening column, and ClosingLAST
                            // adds every voucher in the previous year's database to it. Opening is
                            // this year's opening column, the five window sums follow, and Closing
                            // adds every voucher in today's database to Opening. A NULL opening
                            // column makes its sum NULL under SQL addition. Rows are ordered by
                            // Closing, descending.
                            if(condition.Length==0)
                            tempquery = "SELECT PR.CODE,PR.CS_OB_" + LASTTEN1TO15 + " AS LASTOPENING,PR.CS_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS ClosingLAST, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LAST1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LAST16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LAST31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LAST46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTABOVE60 + " AS Above60Days, PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + ALDEVEX + ".DBO.PARTY PR WHERE  (PR.CS_TERITOR='' or PR.CS_TERITOR is null) order by Closing desc";
                            else
                                tempquery = "SELECT PR.CODE,PR.CS_OB_" + LASTTEN1TO15 + " AS LASTOPENING,PR.CS_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS ClosingLAST, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LAST1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LAST16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LAST31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LAST46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTABOVE60 + " AS Above60Days, PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + ALDEVEX + ".DBO.PARTY PR WHERE PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') " + condition + " and (PR.CS_TERITOR='' or PR.CS_TERITOR is null) order by Closing desc";

                        }
                        else
                        {
                            // Same columns as the ungrouped party query; only the WHERE clause
                            // differs, filtering on CS_TERITOR equal to @CODE.
                            if (condition.Length == 0)
                                tempquery = "SELECT PR.CODE,PR.CS_OB_" + LASTTEN1TO15 + " AS LASTOPENING,PR.CS_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS ClosingLAST, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LAST1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LAST16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LAST31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LAST46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTABOVE60 + " AS Above60Days, PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + ALDEVEX + ".DBO.PARTY PR WHERE PR.CS_TERITOR=@CODE order by Closing desc";
                            else
                                tempquery = "SELECT PR.CODE,PR.CS_OB_" + LASTTEN1TO15 + " AS LASTOPENING,PR.CS_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS ClosingLAST, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LAST1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LAST16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LAST31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LAST46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTABOVE60 + " AS Above60Days, PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + ALDEVEX + ".DBO.PARTY PR WHERE PR.CS_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') " + condition + " and PR.CS_TERITOR=@CODE order by Closing desc";

                        }
                    }
                    else if (myclass.AssetName.ToUpper() == "VENDOR")
                    {

                        // The vendor queries alias VN_VEN_COD as CODE and VN_COMPANY as NAME, so
                        // one row-mapping loop serves both asset types. Column order varies
                        // between vendor variants, but the loop reads columns by name.
                        if (myclass.GroupName.ToUpper() == "NOGROUP")
                        {
                            // In the filtered variant the empty-or-null group test is wrapped in
                            // parentheses, so the AND with the balance test applies to both
                            // alternatives.
                            if (condition.Length == 0)
                                tempquery = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + LASTTEN1TO15 + " as LASTOPENING,PR.VN_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS ClosingLAST, PR.VN_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LASTVEN1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LASTVEN16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LASTVEN31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LASTVEN46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTVENABOVE60 + " AS Above60Days, PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + ALDEVEX + ".DBO.VENDOR PR WHERE  VN_GRP_CD='' or VN_GRP_CD is null order by Closing desc";
                            else
                                tempquery = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + LASTTEN1TO15 + " as LASTOPENING,PR.VN_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS ClosingLAST,PR.VN_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LASTVEN1TO15 + " AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LASTVEN16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LASTVEN31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LASTVEN46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTVENABOVE60 + " AS Above60Days, PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + ALDEVEX + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') " + condition + " and (VN_GRP_CD='' or VN_GRP_CD is null) order by Closing desc";

                        }
                        else
                        {
                            // Grouped vendor queries filter on VN_GRP_CD equal to @CODE.
                            if (condition.Length == 0)
                                tempquery = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + LASTTEN1TO15 + " as LASTOPENING,PR.VN_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS ClosingLAST,PR.VN_OB_" + LASTYEARINTOSTR + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LASTVEN1TO15 + "  AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LASTVEN16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LASTVEN31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LASTVEN46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTVENABOVE60 + " AS Above60Days, PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + ALDEVEX + ".DBO.VENDOR PR WHERE  VN_GRP_CD=@CODE order by Closing desc";
                            else
                                tempquery = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + LASTTEN1TO15 + " as LASTOPENING,PR.VN_OB_" + LASTYEARINTOSTR + " as Opening,PR.VN_OB_" + LASTTEN1TO15 + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + ALDEVEX + LASTTEN1TO15 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS ClosingLAST, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE1TO15 + "' AND '" + DATEEXCEED60 + "'), '0')" + LASTVEN1TO15 + "  AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS31 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE16TO30 + "' AND '" + DATE16TO30END + "'), '0')" + LASTVEN16TO30 + " AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS46 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE31TO45 + "' AND '" + DATE31TO45END + "'), '0')" + LASTVEN31TO45 + " AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS61 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATE46TO60 + "' AND '" + DATE46TO60END + "'), '0')" + LASTVEN46TO60 + " AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + YEARMOINUS76 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + DATEABOVE60 + "' AND '" + DATEABOVE60END + "'), '0')" + LASTVENABOVE60 + " AS Above60Days, PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + ALDEVEX + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + LASTYEARINTOSTR + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + year + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') " + condition + " and VN_GRP_CD=@CODE order by Closing desc";

                        }


                    }
                    DataTable dt3 = new DataTable();
                    // The group name travels with the query; the grouped queries expect it as the
                    // @CODE value, while the NOGROUP queries contain no placeholder.
                    dt3 = user.GetPARTYVENData(myclass.GroupName, tempquery);
                    // With no rows, accountNames is left unassigned on the response.
                    if (dt3.Rows.Count > 0)
                    {
                        mobj.accountNames = new List<AccountName>();
                        // One AccountName per row, in the Closing-descending order set by the
                        // query.
                        for (int j = 0; j < dt3.Rows.Count; j++)
                        {
                            AccountName mobj1 = new AccountName();
                            // DataRow lookup by name falls back to a case-insensitive match, so
                            // "Name", "code" and "closing" find NAME, CODE and Closing.
                            mobj1.Name = dt3.Rows[j]["Name"].ToString();
                            mobj1.Code = dt3.Rows[j]["code"].ToString();
                            // Type and GroupName are copied from the request, not from the
                            // GroupName column the query computes.
                            mobj1.Type = myclass.AssetName;
                            mobj1.GroupName = myclass.GroupName;
                            // Amounts are copied as text. A NULL from the database becomes an
                            // empty string, not zero.
                            mobj1.LastOpening = dt3.Rows[j]["LASTOPENING"].ToString();
                            mobj1.LastClosing = dt3.Rows[j]["ClosingLAST"].ToString();
                            mobj1.Opening = dt3.Rows[j]["Opening"].ToString();
                            mobj1.Last15days = dt3.Rows[j]["LAST15DAYS"].ToString();
                            mobj1.Last16_30days = dt3.Rows[j]["LAST30DAYS"].ToString();
                            mobj1.Last31_45days = dt3.Rows[j]["LAST45DAYS"].ToString();
                            mobj1.Last46_60days = dt3.Rows[j]["LAST60DAYS"].ToString();
                            mobj1.Above60days = dt3.Rows[j]["Above60Days"].ToString();
                            mobj1.Closing = dt3.Rows[j]["closing"].ToString();
                            mobj.accountNames.Add(mobj1);
                        }
                    }
                }
                // The object is serialized whether or not any rows were found.
                string Data1 = JsonConvert.SerializeObject(mobj).ToString();
                    // If the PrivateKey setting is missing, AppSettings returns null and ToString
                    // throws, so the request fails with an exception.
                    string pkey = ConfigurationManager.AppSettings["PrivateKey"].ToString();
                    // Compression comes before encryption. A client reverses the steps:
                    // Base64-decode, decrypt with the matching key, then decompress to read the
                    // JSON.
                    byte[] zipData = CompressData(Data1);
                    byte[] dataEncernyted = EncryptData(zipData, pkey);
                    string dataENC = Convert.ToBase64String(dataEncernyted);
                    // Success also uses 201 Created, the same status as the "Invalid User" reply,
                    // so clients have to tell the two apart by the body.
                    return Request.CreateResponse(System.Net.HttpStatusCode.Created, dataENC);
            }
            else
                return Request.CreateResponse(System.Net.HttpStatusCode.Created, "Invalid User");
        }
    }
}
