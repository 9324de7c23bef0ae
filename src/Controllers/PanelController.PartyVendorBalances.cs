/*
 * Builds balance reports for party and vendor accounts from SQL queries and returns them to
 * callers in the listed roles. Both endpoints first require the request's Userid to match the
 * token's identity name. They then look up the company's base database name through
 * UserAuthentication.GetYatraname and derive a year-suffixed voucher database from the financial
 * year. The group-wise endpoint sums vouchers into ageing buckets for every account in one group.
 * The year-wise endpoint walks back a configured number of financial years for one account and
 * breaks each year down by voucher type. Both pass their SQL text to
 * UserAuthentication.GetPARTYVENData with one request value, and both reply with status 201
 * whatever the outcome.
 */
using AdminPanelAPI.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.UI.WebControls;

namespace AdminPanelAPI.Controllers
{
    public partial class PanelController : ApiController
    {
        /// <summary>
        /// Returns every party or vendor in one group with its opening balance, five date buckets
        /// of voucher totals and a closing balance, sorted by closing balance, highest first.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetPartyVendorDetailsGroupWise")]
        public HttpResponseMessage GetPartyVendorDetailsGroupWise (PartyVendorGroupWiseReq myclass)
        {
            // The token's Name is compared with the request Userid below, so a caller only gets
            // data when asking under their own user id.
            ClaimsIdentity tokenIdentity = (ClaimsIdentity)(User.Identity);

            // Returned as constructed, with no list assigned, when the user check or the company
            // lookup fails.
            partyvendorgroupwisedetailsresp res = new partyvendorgroupwisedetailsresp();

            // The comparison ignores case because both sides are upper-cased, so "abc" in the
            // request matches a token name "ABC".
            if (myclass.Userid.ToUpper() == tokenIdentity.Name.ToString().ToUpper())
            {
                UserAuthentication us = new UserAuthentication();
                DataTable tempname = new DataTable();
                string aldevex = "";
                string aldevex1 = "";
                string year = "";

                // The master tables are read from the aldevex database with no suffix. The vouchers
                // come from the aldevex1 database, which carries the financial-year suffix.
                tempname = us.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                // With no matching row no database name is known, and the empty response goes
                // back.
                if (tempname.Rows.Count > 0)
                {
                    // Only the first row is read, even if the lookup returns more.
                    aldevex = tempname.Rows[0]["Aldevex"].ToString();
                    // aldevex1 starts as a copy of the base name and gets the financial year
                    // appended just below.
                    aldevex1 = aldevex;
                    string s_fday, c_date, lt15f, lt15l, lt30f, lt30l, lt45f, lt45l, lt60f, lt60l, lgotf, lgotl;
                    // The financial year starts on 1 April, so January to March belong to the year
                    // that began in the previous calendar year. For example, in February 2024 year
                    // is "2023", aldevex1 is aldevex + "2023", and the oldest bucket starts at
                    // 2023-04-01.
                    if (DateTime.Now.Month < 4)
                    {
                        // AddYears(-1).Year is simply the previous calendar year here.
                        aldevex1 = aldevex1 + (DateTime.Now.AddYears(-1).Year).ToString();
                        year = (DateTime.Now.AddYears(-1).Year).ToString();

                    }
                    else
                    {
                        // From April onward the current calendar year is the financial year.
                        aldevex1 = aldevex1 + (DateTime.Now.Year).ToString();
                        year = (DateTime.Now.Year).ToString();

                    }


                    // The buckets are laid out backward from today in 15-day steps, and each SQL
                    // BETWEEN includes both ends. For 30 June 2024: LAST15DAYS covers 06-15 to
                    // 06-30, LAST30DAYS 05-31 to 06-14, LAST45DAYS 05-16 to 05-30, LAST60DAYS
                    // 05-01 to 05-15, and Above60Days 2024-04-01 to 04-15.
                    s_fday = (DateTime.Now.AddDays(-(15))).ToString("yyyy-MM-dd");
                    c_date = DateTime.Now.ToString("yyyy-MM-dd");
                    // Each bucket's first day is 15 days before the previous bucket's first day,
                    // and its last day is the day before that first day, so the buckets touch
                    // without overlapping. Dates pass through yyyy-MM-dd strings, which
                    // DateTime.Parse reads back.
                    lt15f = (DateTime.Parse(s_fday).AddDays(-(15))).ToString("yyyy-MM-dd");
                    lt15l = (DateTime.Parse(s_fday).AddDays(-(1))).ToString("yyyy-MM-dd");
                    lt30f = (DateTime.Parse(lt15f).AddDays(-(15))).ToString("yyyy-MM-dd");
                    lt30l = (DateTime.Parse(lt15f).AddDays(-(1))).ToString("yyyy-MM-dd");
                    lt45f = (DateTime.Parse(lt30f).AddDays(-(15))).ToString("yyyy-MM-dd");
                    lt45l = (DateTime.Parse(lt30f).AddDays(-(1))).ToString("yyyy-MM-dd");
                    lt60f = (DateTime.Parse(lt45f).AddDays(-(15))).ToString("yyyy-MM-dd");
                    lt60l = (DateTime.Parse(lt45f).AddDays(-(1))).ToString("yyyy-MM-dd");
                    // The oldest bucket starts at 1 April of the financial year rather than at a
                    // fixed distance before lgotl.
                    lgotf = year + "-04-01";
                    // Early in the financial year this end date can fall before lgotf. BETWEEN
                    // with a low end above its high end matches no rows, and ISNULL then turns the
                    // empty SUM into 0. For example, on 10 April 2024 lgotl is 2024-01-25, so
                    // Above60Days is 0.
                    lgotl = (DateTime.Parse(lt60f).AddDays(-(1))).ToString("yyyy-MM-dd");


                    // strfilter is placed straight after the closing-balance expression in a WHERE
                    // clause. "NOTZERO" keeps non-zero closings and "ZERO" keeps zero closings.
                    // Any other Value leaves it empty, which selects the query variant without
                    // that condition.
                    string strqr = "", strfilter = "";
                    if (myclass.Value.ToUpper() == "NOTZERO")
                        strfilter = "<>0";
                    else if (myclass.Value.ToUpper() == "ZERO")
                        strfilter = "=0";

                    // Each asset type has four query variants: ungrouped or named group, each with
                    // or without the closing filter. Party rows come from PARTY grouped by
                    // CS_TERITOR and vendor rows from VENDOR grouped by VN_GRP_CD, and each type
                    // sums vouchers under its own VC_CODE. Any other AssetName leaves strqr empty.
                    if (myclass.AssetName.ToUpper() == "PARTY")
                    {
                        // "NOGROUP" selects accounts whose group column is empty or null, the same
                        // rows the SELECT labels 'NOGROUP'. These variants contain no @CODE
                        // placeholder.
                        if (myclass.GroupName.ToUpper() == "NOGROUP")
                        {
                            // Closing is the financial year's opening column plus every voucher
                            // for the account in the year-suffixed database, with no date limit.
                            // In the filtered variant the closing expression is repeated inside
                            // WHERE because SQL Server does not allow a select alias there, while
                            // ORDER BY Closing can use the alias.
                            if (strfilter.Length == 0)
                                strqr = "SELECT PR.CODE, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + aldevex + ".DBO.PARTY PR WHERE  (PR.CS_TERITOR='' or PR.CS_TERITOR is null) order by Closing desc";
                            else
                                strqr = "SELECT PR.CODE, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + aldevex + ".DBO.PARTY PR WHERE PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') " + strfilter + " and (PR.CS_TERITOR='' or PR.CS_TERITOR is null) order by Closing desc";
                        }
                        else
                        {
                            // Named groups match the group column against @CODE, and the request's
                            // GroupName is passed alongside the query below.
                            if (strfilter.Length == 0)
                                strqr = "SELECT PR.CODE, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + aldevex + ".DBO.PARTY PR WHERE PR.CS_TERITOR=@CODE order by Closing desc";
                            else
                                strqr = "SELECT PR.CODE, PR.NAME,(CASE WHEN  PR.CS_TERITOR IS NULL OR  PR.CS_TERITOR = '' THEN 'NOGROUP' ELSE  PR.CS_TERITOR END) AS GroupName,PR.CS_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') AS Closing FROM " + aldevex + ".DBO.PARTY PR WHERE PR.CS_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '162010' AND VC_SUB_LED = PR.CODE), '0') " + strfilter + " and PR.CS_TERITOR=@CODE order by Closing desc";
                        }
                    }
                    else if (myclass.AssetName.ToUpper() == "VENDOR")
                    {
                        // Same layout as the party branch, with the vendor code and company name
                        // aliased to CODE and NAME so the row mapping below reads both asset types
                        // by the same column names.
                        if (myclass.GroupName.ToUpper() == "NOGROUP")
                        {
                            if (strfilter.Length == 0)
                                strqr = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + aldevex + ".DBO.VENDOR PR WHERE  VN_GRP_CD='' or VN_GRP_CD is null order by Closing desc";
                            else
                                strqr = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + aldevex + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') " + strfilter + " and (VN_GRP_CD='' or VN_GRP_CD is null) order by Closing desc";
                        }
                        else
                        {
                            if (strfilter.Length == 0)
                                strqr = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + aldevex + ".DBO.VENDOR PR WHERE  VN_GRP_CD=@CODE order by Closing desc";
                            else
                                strqr = "SELECT PR.VN_VEN_COD AS CODE, PR.VN_COMPANY AS NAME,  (CASE WHEN  PR.VN_GRP_CD IS NULL OR  PR.VN_GRP_CD = '' THEN 'NOGROUP' ELSE  PR.VN_GRP_CD END) AS GroupName,PR.VN_OB_" + year + " as Opening, ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + s_fday + "' AND '" + c_date + "'), '0') AS LAST15DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt15f + "' AND '" + lt15l + "'), '0') AS LAST30DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt30f + "' AND '" + lt30l + "'), '0') AS LAST45DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lt45f + "' AND '" + lt45l + "'), '0') AS LAST60DAYS,ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD AND VC_VOUCHDT BETWEEN '" + lgotf + "' AND '" + lgotl + "'), '0') AS Above60Days, PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS Closing FROM " + aldevex + ".DBO.VENDOR PR WHERE  PR.VN_OB_" + year + " + ISNULL((SELECT SUM(VC_AMOUNT) FROM " + aldevex1 + ".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') " + strfilter + " and VN_GRP_CD=@CODE order by Closing desc";
                        }
                    }

                    DataTable temp = new DataTable();
                    // GroupName is passed with every variant, including the NOGROUP ones that do
                    // not reference @CODE.
                    temp = us.GetPARTYVENData(myclass.GroupName, strqr);
                    // With zero rows accountNames is never assigned here.
                    if (temp.Rows.Count > 0)
                    {
                        res.accountNames = new List<AccountName>();
                        for (int i = 0; i < temp.Rows.Count; i++)
                        {
                            AccountName name = new AccountName();
                            // Lookups such as "code" and "closing" rely on DataTable falling back
                            // to matching column names without regard to case when there is no
                            // exact match.
                            name.Name = temp.Rows[i]["Name"].ToString();
                            name.Code = temp.Rows[i]["code"].ToString();
                            // Type and GroupName are copied from the request, not from the row's
                            // GroupName column, so they echo the caller's spelling.
                            name.Type = myclass.AssetName;
                            name.GroupName = myclass.GroupName;
                            // Amounts are passed on as the text form of each database value, with
                            // no parsing or rounding here.
                            name.Opening = temp.Rows[i]["Opening"].ToString();
                            name.Last15days = temp.Rows[i]["LAST15DAYS"].ToString();
                            name.Last16_30days = temp.Rows[i]["LAST30DAYS"].ToString();
                            name.Last31_45days = temp.Rows[i]["LAST45DAYS"].ToString();
                            name.Last46_60days = temp.Rows[i]["LAST60DAYS"].ToString();
                            name.Above60days = temp.Rows[i]["Above60Days"].ToString();
                            name.Closing = temp.Rows[i]["closing"].ToString();
                            res.accountNames.Add(name);
                        }

                    }
                }


            }

            // Status 201 is sent in every outcome, including a failed user check, and only the
            // contents of res differ.
            return Request.CreateResponse(HttpStatusCode.Created, res);
        }
        /// <summary>
        /// Returns a record per financial year for one party or vendor code, going back from the
        /// current year. Each record has opening and closing balances, voucher totals per voucher
        /// type and an "ALL" total.
        /// </summary>
        [Authorize(Roles = "MANAGER, EXECUTIVE, ADMINISTRATOR, MANAGER, SUPERVISIOR, TEAM LEADER, GM")]
        [HttpPost]
        [Route("api/Login/GetPartyVendorYearWise")]
        public HttpResponseMessage GetPartyVendorYearWise(Yearwisepartyvendordetailsreq myclass)
        {
            ClaimsIdentity tokenIdentity = (ClaimsIdentity)(User.Identity);

            YearWisePartyVendorResponse res = new YearWisePartyVendorResponse();
            // As in the group-wise endpoint, a Userid that differs from the token name yields an
            // empty response.
            if (myclass.Userid.ToUpper() == tokenIdentity.Name.ToString().ToUpper())
            {
                UserAuthentication us = new UserAuthentication();
                DataTable tempname = new DataTable();
                string aldevex = "";
                string aldevex1 = "";
                string year = "";
                // "PARTY" is passed for vendor requests too, so both types resolve the database
                // name and the year count through the same lookup.
                tempname = us.GetYatraname(myclass.Company, myclass.Userid, "PARTY");
                if (tempname.Rows.Count > 0)
                {
                    // Assigned before the loop, so a found company always yields a list, though it
                    // may be empty.
                    res.years = new List<Years>();
                    int no = 0;
                    // PrevYearDataView sets how many financial years to report, counting the
                    // current one. A blank or non-numeric value parses to 0, and then no years are
                    // returned.
                    int.TryParse(tempname.Rows[0]["PrevYearDataView"].ToString(),out no);
                    for (int i = 0; i < no; i++)
                    {
                        Years yr = new Years();
                        // k moves the clock back i whole years, and the April rule is then applied
                        // to that shifted date. In February 2024 with a count of 3 the years are
                        // 2023, 2022 and 2021. In June 2024 they are 2024, 2023 and 2022.
                        int k = i * -1;
                        aldevex = tempname.Rows[0]["Aldevex"].ToString();
                        // AddYears keeps the month, so this test gives the same answer on every
                        // pass and only the year shifts.
                        if (DateTime.Now.AddYears(k).Month < 4)
                        {
                            aldevex1 = aldevex + (DateTime.Now.AddYears(k-1).Year).ToString();
                            year = (DateTime.Now.AddYears(k-1).Year).ToString();

                        }
                        else
                        {
                            aldevex1 = aldevex + (DateTime.Now.AddYears(k).Year).ToString();
                            year = (DateTime.Now.AddYears(k).Year).ToString();

                        }
                        string S_Query = "";
                        if (myclass.Type.ToUpper() == "PARTY")
                        {
                            // Party query keyed by code. Opening is wrapped in ISNULL so a null
                            // opening balance reads as 0, and AMOUNT is the opening column plus
                            // all of that year's vouchers for the account.
                            S_Query = "select PR.CODE,PR.NAME,iSNULL(PR.CS_OB_"+year+",0) as Opening,PR.CS_OB_" + year+ "+ISNULL((SELECT SUM(VC_AMOUNT) FROM "+aldevex1+".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=PR.CODE),'0') AS AMOUNT from "+aldevex+".DBO.PARTY PR where code=@CODE";
                        }
                        else if (myclass.Type.ToUpper() == "VENDOR")
                        {
                            // The vendor query returns the same column names through aliases, so
                            // the reads below work for both types.
                            S_Query = "SELECT PR.VN_VEN_COD as Code, PR.VN_COMPANY as Name,Isnull(PR.VN_OB_" + year+ ",0) as Opening, PR.VN_OB_" + year+ " + ISNULL((SELECT SUM(VC_AMOUNT) FROM "+aldevex1+".DBO.Voucher WHERE VC_CODE = '250010' AND VC_SUB_LED = PR.VN_VEN_COD), '0') AS AMOUNT FROM "+ aldevex +".DBO.VENDOR PR WHERE  VN_VEN_COD=@CODE order by AMOUNT desc";
                        }
                        UserAuthentication us1 = new UserAuthentication();
                        DataTable dt = new DataTable();
                        // Any Type other than PARTY or VENDOR leaves the query empty, so every
                        // year is skipped and years stays empty.
                        if (S_Query.Length == 0)
                            continue;
                        // myclass.Code is passed with the query, and both balance queries filter
                        // on @CODE.
                        dt = us1.GetPARTYVENData(myclass.Code, S_Query);
                        // A year in which the code has no master row is left out rather than added
                        // with blanks.
                        if (dt.Rows.Count == 0)
                            continue;
                        yr.Year = year;
                        // Closing is taken from the AMOUNT column, and the lookup here also falls
                        // back to ignoring case.
                        yr.Closing = dt.Rows[0]["Amount"].ToString();
                        yr.Code = dt.Rows[0]["Code"].ToString();
                        yr.Name = dt.Rows[0]["Name"].ToString();
                        yr.Opening = dt.Rows[0]["Opening"].ToString();

                        // A second query for the same year splits the account's vouchers by
                        // VC_TYPE, giving one row per type with its summed amount.
                        if (myclass.Type.ToUpper() == "PARTY")
                        {
                            S_Query = "SELECT DISTINCT(VC_TYPE),SUM(VC_AMOUNT) AS AMOUNT FROM "+ aldevex1 + ".DBO.Voucher WHERE VC_CODE='162010' AND VC_SUB_LED=@CODE GROUP BY VC_TYPE";
                        }
                        else if (myclass.Type.ToUpper() == "VENDOR")
                        {
                            S_Query = "SELECT DISTINCT(VC_TYPE),SUM(VC_AMOUNT) AS AMOUNT FROM "+ aldevex1 + ".DBO.Voucher WHERE VC_CODE='250010' AND VC_SUB_LED=@CODE GROUP BY VC_TYPE";
                        }
                        dt.Reset();
                        // This query uses the same year-suffixed database, so the breakdown covers
                        // the same vouchers that were counted in Closing.
                        dt = us1.GetPARTYVENData(myclass.Code,S_Query);
                        // With no vouchers TransactionType is not assigned here, but the year is
                        // still added with its balances.
                        if (dt.Rows.Count > 0)
                        {
                            yr.TransactionType = new List<TransType>();
                            // Running total of the per-type sums, reported as the "ALL" entry.
                            decimal total = 0;
                            for (int j = 0; j < dt.Rows.Count; j++)
                            {
                                decimal d = 0;
                                TransType trans = new TransType();
                                trans.Amount = dt.Rows[j]["Amount"].ToString();
                                trans.TransactionType = dt.Rows[j]["vc_type"].ToString();
                                // An amount that does not parse as decimal adds 0 to the total,
                                // while its text is still kept on the entry.
                                decimal.TryParse(trans.Amount,out d);
                                total = total + d;
                                yr.TransactionType.Add(trans);
                            }
                            // "ALL" is appended last, after the per-type entries. For example,
                            // types summing to 500 and -200 give ALL 300.
                            TransType trans1 = new TransType();
                            trans1.Amount = total.ToString();
                            trans1.TransactionType = "ALL";
                            yr.TransactionType.Add(trans1);

                        }
                        // Years are added in loop order, newest financial year first.
                        res.years.Add(yr);
                    }
                }


            }

            // As in the other endpoint, 201 is returned whatever the outcome.
            return Request.CreateResponse(HttpStatusCode.Created, res);
        }
    }
}
